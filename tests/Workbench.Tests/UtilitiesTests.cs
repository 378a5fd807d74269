using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using TorvaZa.ConnectedComponentsWorkbench.CCWUtilities;
using TorvaZa.ConnectedComponentsWorkbench.Utilities;
using Xunit;

namespace Workbench.Tests
{
    // Parse and compare helpers of the CCW utilities (158) as their XML readers use them.
    public class UtilitiesTests
    {
        [Fact]
        public void Attribute_values_parse_decimal_and_hex_and_fall_back_on_bad_text()
        {
            var el = XElement.Parse("<M Slot=\"3\" Code=\"0x1F\" Bad=\"x1\" Empty=\"\" />");

            // The default is given as text and parsed the same way as the attribute.
            Assert.Equal(3, el.GetAttributeValue("Slot", "9"));
            Assert.Equal(31, el.GetAttributeValue("Code", "9"));
            Assert.Equal(9, el.GetAttributeValue("Missing", "9"));
            // An empty attribute falls back to the default, like a missing one.
            Assert.Equal(9, el.GetAttributeValue("Empty", "9"));
            // Text that does not parse gives 0, not the default.
            Assert.Equal(0, el.GetAttributeValue("Bad", "9"));
        }

        [Fact]
        public void Attribute_compare_matches_numbers_not_text_and_never_matches_bad_text()
        {
            var el = XElement.Parse("<M A=\"0x10\" B=\"junk\" />");

            Assert.True(el.AttributeEquals("A", 16));
            Assert.False(el.AttributeEquals("A", 10));
            // Unparsable text never matches, not even the 0 that GetAttributeValue returns for it.
            Assert.False(el.AttributeEquals("B", 0));
            Assert.False(el.AttributeEquals("B", -1));
            // A missing attribute matches no value.
            Assert.False(el.AttributeEquals("Missing", 0));
        }

        [Fact]
        public void Collections_compare_splits_items_by_side_with_the_given_comparer()
        {
            IList<string> aOnly, bOnly, common;
            // Items match by the given comparer. Common items keep the first sequence's spelling
            // and order.
            new[] { "IF4", "OF2", "TC2" }.Compare(new[] { "of2", "RTD2", "tc2" }, out aOnly, out bOnly, out common,
                StringComparer.OrdinalIgnoreCase);

            Assert.Equal(new[] { "IF4" }, aOnly);
            Assert.Equal(new[] { "RTD2" }, bOnly);
            Assert.Equal(new[] { "OF2", "TC2" }, common);
            // A null predicate throws ArgumentNullException.
            Assert.Throws<ArgumentNullException>(() => new[] { 1 }.IndexOfFirst(null));
        }

        [Fact]
        public void Next_project_name_is_found_in_a_destination_folder_whose_name_holds_braces()
        {
            // Braces in the folder name must not disturb the search for existing names.
            string folder = Path.Combine(Path.GetTempPath(), "Projects {old}");
            // A_1 already exists, so the next free name is A_2.
            Directory.CreateDirectory(Path.Combine(folder, "A_1"));

            Assert.Equal("A_2", ProjectNameGenerator.NextAvailableProjectName("A", folder, null));
        }
    }
}
