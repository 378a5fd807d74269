/*
 * Binding converter that turns a connect-line point view model into a WPF Point built from its
 * XPos and YPos. It throws if the target type is not Point or the value is not that view model.
 */
using System;
using System.Windows.Data;
using System.Windows;
using TORLELIX.SLE.ViewModel;

namespace TORLELIX.SLE.View.Helpers
{
    class ConnectLinePointConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (targetType != typeof(Point))
                throw new InvalidOperationException(String.Format("ConnectLinePointConverter received target of {0}.  The target must be Point!", targetType.ToString()));
            
            // A null value fails this check and then reaches value.GetType() in the message, so it
            // surfaces as a NullReferenceException.
            if (!(value is ConnectLinePointVM))
                throw new InvalidOperationException(String.Format("ConnectLinePointConverter received value of {0}.  The value must be ConnectLinePointVM.", value.GetType().ToString()));

            ConnectLinePointVM linePoint = value as ConnectLinePointVM;

            return new Point(linePoint.XPos, linePoint.YPos);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // No reverse conversion exists, so only one-way bindings can use this converter.
            throw new NotSupportedException();
        }
    }
}
