using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace TorvaZa.ConnectedComponentsWorkbench.ControllerChange
{

    /// <summary>
    /// This class implements IMultiValueConverter interface.
    /// It returns true only when all bound values are set and non-blank,
    /// for CCW Controller Change.
    /// </summary>
    public class MultiValueConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values == null)
            {
                return false;
            }

            // Strings count as set only if non-blank after trimming, so "  " is rejected; any
            // other value only needs to be non-null. An empty array returns true.
            return values.All(c => c is string ? !string.IsNullOrEmpty(((string)c).Trim()) : c != null);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // One-way binding only.
            throw new NotSupportedException();
        }
    }
}
