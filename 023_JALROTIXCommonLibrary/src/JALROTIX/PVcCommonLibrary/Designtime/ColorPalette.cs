using System.Drawing;

namespace JALROTIX.PVcCommonLibrary.Designtime
{
    /// <summary>
    /// Converts between Color and the 0x00BBGGRR value the runtime engine stores, and tells
    /// whether a colour is one the terminal palette holds.
    /// </summary>
    public static class ColorPalette
    {
        /// <summary>True when the current platform shows black and white only.</summary>
        public static bool IsMono { get; set; }

        public static uint TranslateColor(Color color)
        {
            return (uint)(color.R | (color.G << 8) | (color.B << 16));
        }

        public static Color TranslateColor(uint color)
        {
            return Color.FromArgb((int)(color & 0xFF), (int)((color >> 8) & 0xFF), (int)((color >> 16) & 0xFF));
        }

        public static bool IsValidColor(Color color)
        {
            if (IsMono)
                return TranslateColor(color) == 0 || TranslateColor(color) == TranslateColor(Color.White);
            return ColorSwatch.InPalette(color);
        }
    }
}
