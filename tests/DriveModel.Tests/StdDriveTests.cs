using System;
using System.Collections.Generic;
using BRIROTO.DataModel;
using BRIROTO.StdDrive;
using Xunit;

namespace DriveModel.Tests
{
    public class StdDriveTests
    {
        /// <summary>
        /// Splits on single spaces. Every part must parse, and a failing part is shown as the
        /// assertion message.
        /// </summary>
        static List<ModuleCatalogIdPart> Parts(string text)
        {
            var parts = new List<ModuleCatalogIdPart>();
            foreach (var s in text.Split(' '))
            {
                ModuleCatalogIdPart part;
                Assert.True(ModuleCatalogIdPart.TryParse(s, out part), s);
                parts.Add(part);
            }
            return parts;
        }

        [Fact]
        public void DpiIdParsesAndFormatsItsParts()
        {
            // F2A gives family 0x2A, G5 gives config 5, M4 m2 gives normal version 4.2 and R103
            // gives custom version 1.3. The parts format back to the same text in the same order.
            var id = DpiId.CreateId(Parts("T3 S1 B1 F2A C0 G5 R103 M4 m2"));
            Assert.Equal(RaStdDrvBrandCode.AB, id.BrandCode);
            Assert.Equal(0x2Au, id.FamilyCode);
            Assert.Equal(5u, id.ConfigCode);
            Assert.Equal(new Version(4, 2), id.NormalVersion);
            Assert.Equal(new Version(1, 3), id.CustomVersion);
            Assert.Equal("T3 S1 B1 F2A C0 G5 R103 M4 m2", string.Join(" ", id.AllIdParts));
        }

        [Fact]
        public void IdOfAnotherDriveTypeIsRefused()
        {
            // Refusal is an ArgumentException, not a null. The first id differs from the valid one
            // only in S2, and the second is given to the DSI creator.
            Assert.Throws<ArgumentException>(() => DpiId.CreateId(Parts("T3 S2 B1 F2A C0 G5 R103 M4 m2")));
            Assert.Throws<ArgumentException>(() => DsiId.CreateId(Parts("T3 S1 B1 F2A G5 M4 m2")));
        }

        [Fact]
        public void LanguagesMapToLcidsAndBack()
        {
            StdDrvLanguage language;
            // Full LCIDs map to a language, but the way back gives only the primary language: 1031
            // is 0x407, and 0x407 & 0x3FF = 7.
            Assert.True(StdDrvHelper.TryGetLanguageForLcid(1033, out language));
            Assert.Equal(StdDrvLanguage.English, language);
            Assert.True(StdDrvHelper.TryGetLanguageForLcid(1031, out language));
            Assert.Equal(StdDrvLanguage.Deutsch, language);
            int lcid;
            Assert.True(StdDrvHelper.TryGetLcidForLang(StdDrvLanguage.Deutsch, out lcid));
            Assert.Equal(7, lcid);
            Assert.False(StdDrvHelper.TryGetLanguageForLcid(0x7F, out language));
            Assert.Equal("Lang English", StdDrvLanguage.English.ToLocalString());
        }

        [Fact]
        public void NumbersParseAsDecimalOrHex()
        {
            uint value;
            // A 0x prefix reads as hex, so 0x409 is 1033. An empty string fails rather than giving
            // zero.
            Assert.True(StdDrvHelper.TryParseUInt("0x409", out value));
            Assert.Equal(1033u, value);
            Assert.False(StdDrvHelper.TryParseUInt("", out value));
        }
    }
}
