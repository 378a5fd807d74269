using System.Collections.Generic;
using ElnoVan;
using Xunit;

namespace ElnoVan.Tests
{
    public class StringExtensionsTests
    {
        [Fact]
        public void TryParseFormattedString_GivesThePlaceholderValuesOrFails()
        {
            IList<string> sections, values;
            // Sections are the literal text around the placeholders, one more than the values; the
            // last is empty because {1} ends the format.
            Assert.True("Port 3 P120".TryParseFormattedString("Port {0} P{1}", out sections, out values));
            Assert.Equal(new[] { "3", "120" }, values);
            Assert.Equal(new[] { "Port ", " P", "" }, sections);

            Assert.False("Slot 3 P120".TryParseFormattedString("Port {0} P{1}", out sections, out values));
            // On a mismatch values comes back empty, not null.
            Assert.Empty(values);
        }

        [Fact]
        public void DeviceTextHelpers_CleanAndFormatDriveData()
        {
            Assert.Equal("Motor Amps", " Motor Amps\0\0 ".TrimNullWhite());
            Assert.Equal("A B", "A\u0001B".ReplaceBadCharacters());
            Assert.Equal("a b", "a\u0002b".BlankOutInvalidXmlChars());
            // 'x' at index 2 is the first character that is neither '0' nor '1'.
            Assert.Equal(2, "10x1".IndexNotOfAny('0', '1'));
            // Only the first two bytes are formatted, as upper-case two-digit hex.
            Assert.Equal("01 A2", new byte[] { 1, 0xA2, 3 }.ToByteString(2));

            byte b;
            Assert.True("a2".TryParseHex(out b));
            Assert.Equal(0xA2, b);
        }

        [Fact]
        public void NaturalStringComparer_SortsTheStringWithFewerTokensFirst()
        {
            // As long as each other, with equal tokens until "a01" runs out.
            Assert.True(NaturalStringComparer.InvariantInstance.Compare("a01", "a1b") < 0);
            Assert.True(NaturalStringComparer.InvariantInstance.Compare("a1b", "a01") > 0);
        }
    }
}
