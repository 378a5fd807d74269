using System;
using System.Windows.Data;
using TORLELIX.SLE.Globalization;

namespace TORLELIX.SLE.View.Helpers
{
    /// <summary>
    /// This converter returns the correct time-related label based off of FB.DataMember.SOFType Bitfield
    /// E.g. if SOFType == SingleSpeed, then time related label is "Maximum jog time", not "Time delay"
    /// </summary>
    public class SOFTypeToTimeLableConverter : IValueConverter
    {
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (targetType != typeof(string))
                throw new InvalidOperationException("The target must be a string!");

            // The unboxing cast needs a boxed byte; a null or another numeric type throws.
            Byte sofType = (Byte)value;

            switch (sofType)
            {
                // Types 9 and 10 get the max jog time label, and every other value gets time
                // delay.
                case 9:
                case 10:
                    return SafetyLogicEditorViewRes.MaxJogTimeLabel;
                default:
                    return SafetyLogicEditorViewRes.TimeDelayLabel;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
