using System;
using System.ComponentModel;
using System.Globalization;

namespace JALROTIX.PVcCommonLibrary.Designtime.TypeConverters
{
    /// <summary>
    /// Shows a 0x00BBGGRR colour value as "R, G, B" (or its known colour name) and reads that
    /// text back.
    /// </summary>
    public class ColorConverter : UInt32Converter
    {
        private static readonly System.Drawing.ColorConverter s_DrawingConverter = new System.Drawing.ColorConverter();

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            // The uint is shown through ColorPalette.TranslateColor as a System.Drawing.Color, so
            // the text is whatever System.Drawing.ColorConverter gives, which is a name for a
            // known colour.
            if (destinationType == typeof(string) && value is uint)
                return s_DrawingConverter.ConvertToString(null, culture, ColorPalette.TranslateColor((uint)value));
            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            string text = value as string;
            // Every string goes to the colour parser and never reaches the base UInt32 parse, so
            // text it cannot read raises its exception here.
            if (text != null)
                return ColorPalette.TranslateColor((System.Drawing.Color)s_DrawingConverter.ConvertFromString(null, culture, text));
            return base.ConvertFrom(context, culture, value);
        }
    }
}
