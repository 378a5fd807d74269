using System.Collections.Generic;
using System.IO;
using System.Xml;
using ElnoVan;
using Xunit;

namespace ElnoVan.Tests
{
    public class XmlReaderExTests
    {
        private const string Xml =
            "<Port Number='1' Kind='DPI'>" +
            "  <Name>Drive</Name>" +
            "  <Skipped><Deep>x</Deep></Skipped>" +
            "  <Parameters>" +
            "    <Parameter Id='0A'/>" +
            "    <!-- comment -->" +
            "    <Parameter Id='0B'><Unit>Hz</Unit></Parameter>" +
            "  </Parameters>" +
            "  <Last>end</Last>" +
            "</Port>";

        [Fact]
        public void ChildNodes_WalksChildrenWhetherTheCallerReadsThemOrNot()
        {
            var seen = new List<string>();
            using (var reader = new XmlReaderEx(XmlReader.Create(new StringReader(Xml))))
            {
                // Value is read while the attribute enumeration has the reader on that attribute.
                foreach (string attribute in reader.Attributes)
                    seen.Add(attribute + "=" + reader.Value);

                foreach (string name in reader.ChildNodes)
                {
                    Assert.True(seen.Count < 20, "ChildNodes repeats a child");
                    // Skipped and its Deep child are never read; ChildNodes must still step over
                    // them.
                    switch (name)
                    {
                        case "Name":
                        case "Last":
                            // ReadElementContentAsString already moves past the element, and
                            // ChildNodes must not then skip the next sibling.
                            seen.Add(name + ":" + reader.ReadElementContentAsString());
                            break;
                        case "Parameters":
                            foreach (string parameter in reader.ChildNodes)
                            {
                                seen.Add(parameter + "@" + reader.GetAttribute("Id"));
                                // Parameter 0A is empty and 0B has one Unit; the comment between
                                // them is never yielded.
                                foreach (string unit in reader.ChildNodes)
                                    seen.Add(unit + ":" + reader.ReadElementContentAsString());
                            }
                            break;
                    }
                }
                // Walking the root's children to the end leaves the reader at end of file.
                Assert.True(reader.EOF);
            }

            Assert.Equal(new[]
            {
                "Number=1", "Kind=DPI", "Name:Drive", "Parameter@0A", "Parameter@0B", "Unit:Hz", "Last:end"
            }, seen);
        }
    }
}
