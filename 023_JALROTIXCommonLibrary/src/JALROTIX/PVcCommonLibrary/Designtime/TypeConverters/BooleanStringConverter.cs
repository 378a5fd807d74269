using System;
using System.ComponentModel;
using System.Globalization;
using JALROTIX.CommonLibrary;

namespace JALROTIX.PVcCommonLibrary.Designtime.TypeConverters
{
    /// <summary>
    /// Shows a boolean property as the localized words for true and false, and reads them back.
    /// </summary>
    public class BooleanStringConverter : BooleanConverter
    {
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            // Only a bool shown as a string gets the localized words; every other value or target
            // type goes to BooleanConverter.
            if (destinationType == typeof(string) && value is bool)
                return (bool)value ? PVcCommonLibraryStrRes.True : PVcCommonLibraryStrRes.False;
            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            string text = value as string;
            if (text != null)
            {
                // The match ignores case under the current culture, not the culture argument. Text
                // that matches neither word falls through to the base parse.
                if (string.Equals(text, PVcCommonLibraryStrRes.True, StringComparison.CurrentCultureIgnoreCase))
                    return true;
                if (string.Equals(text, PVcCommonLibraryStrRes.False, StringComparison.CurrentCultureIgnoreCase))
                    return false;
            }
            return base.ConvertFrom(context, culture, value);
        }
    }
}
