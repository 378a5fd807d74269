using JALROTIX.CommonLibrary.Designtime;
using JALROTIX.CommonLibrary.Runtime.SystemInfo;
using JALROTIX.PVcCommonLibrary.Designtime.Enumerations;
using JALROTIX.PVcCommonLibrary.Designtime.TypeConverters;
using Xunit;

namespace PanelDesigner.Tests
{
    public class CommonLibraryTests
    {
        [Fact]
        public void PlatformsAreFoundByNameAndType()
        {
            Platform byName = PlatformList.FindPlatform("2711R-T10T_L");
            Assert.Equal(PlatformTypeEnum.PVc_2711R_T10T, byName.PlatformType);
            // Both lookups must return the same instance, not equal copies.
            Assert.Same(byName, PlatformList.FindPlatform(PlatformTypeEnum.PVc_2711R_T10T));
            Assert.Null(PlatformList.FindPlatform("no such terminal"));
        }

        [Fact]
        public void UndoStackKeepsTheNewestItemsUpToItsSize()
        {
            var stack = new UndoRedoStack<string>(2);
            stack.Push("a");
            stack.Push("b");
            // Pushing past the size of 2 drops the oldest item, so "a" is lost.
            stack.Push("c");
            Assert.Equal(2, stack.Count);
            Assert.Equal("c", stack.Pop());
            Assert.Equal("b", stack.Pop());
            // Popping an empty stack gives null instead of throwing.
            Assert.Null(stack.Pop());
        }

        [Fact]
        public void LanguagesShowLocalizedNamesAndParseBack()
        {
            var converter = new LanguageEnumConverter();
            string text = (string)converter.ConvertTo(EnumLanguage.GERMAN_GERMANY, typeof(string));
            // Only non-empty is checked so the text can be whatever the language table gives; the
            // round trip is what must hold.
            Assert.False(string.IsNullOrEmpty(text));
            Assert.Equal(EnumLanguage.GERMAN_GERMANY, converter.ConvertFrom(text));
        }
    }
}
