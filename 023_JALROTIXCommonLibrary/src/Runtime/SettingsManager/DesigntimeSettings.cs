using JALROTIX.PVcCommonLibrary.Designtime.Enumerations;
using JALROTIX.CommonLibrary.Designtime.ComponentModel;

namespace JALROTIX.CommonLibrary.Runtime.SettingsManager
{
    /// <summary>
    /// Default text and screen appearance for new screens. The attribute names are the keys in the
    /// runtime, so renaming a property leaves them unchanged, but changing a Name changes the key
    /// that is stored.
    /// </summary>
    public class DesigntimeSettings
    {
        /// <summary>
        /// Gets or sets the default size of the font.
        /// </summary>
        /// <value>The default size of the font.</value>
        [RuntimeProperty(Name = "ScreenDefaultFontSize")]
        public uint DefaultFontSize { get; set; }

        /// <summary>
        /// Gets or sets the default screen background color.
        /// </summary>
        /// <value>The default screen background color.</value>
        [RuntimeProperty(Name = "ScreenDefaultBackgroundColor")]
        public uint DefaultScreenBackgroundColor { get; set; }

        /// <summary>
        /// Gets or sets the name of the default font.
        /// </summary>
        /// <value>The name of the default font.</value>
        [RuntimeProperty(Name = "DefaultFontName")]
        public string DefaultFontName { get; set; }

        /// <summary>
        /// Gets or sets the default alignment.
        /// </summary>
        /// <value>The default alignment.</value>
        [RuntimeProperty(Name = "DefaultFontAlign")]
        public EnumAlignment DefaultAlignment { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [default font bold].
        /// </summary>
        /// <value><c>true</c> if [default font bold]; otherwise, <c>false</c>.</value>
        [RuntimeProperty(Name = "DefaultFontBold")]
        public bool DefaultFontBold { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [default font italic].
        /// </summary>
        /// <value><c>true</c> if [default font italic]; otherwise, <c>false</c>.</value>
        [RuntimeProperty(Name = "DefaultFontItalic")]
        public bool DefaultFontItalic { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [default font underline].
        /// </summary>
        /// <value><c>true</c> if [default font underline]; otherwise, <c>false</c>.</value>
        [RuntimeProperty(Name = "DefaultFontUnderline")]
        public bool DefaultFontUnderline { get; set; }

        /// <summary>
        /// Gets or sets the default color of the font.
        /// </summary>
        /// <value>The default color of the font.</value>
        [RuntimeProperty(Name = "DefaultFontColor")]
        public uint DefaultFontColor { get; set; }
    }
}
