using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using TORLELIX.SLE.Interfaces;
using TORLELIX.SLE.ViewModel;

namespace TORLELIX.SLE.View.Helpers
{
    public static class UIHelper
    {
        /// <summary>
        /// The nearest ancestor of the type in the visual tree; null when there is none.
        /// </summary>
        public static T FindVisualParent<T>(this DependencyObject child) where T : DependencyObject
        {
            DependencyObject parent = child == null ? null : VisualTreeHelper.GetParent(child);
            while (parent != null && !(parent is T))
            {
                parent = VisualTreeHelper.GetParent(parent);
            }
            return parent as T;
        }

        /// <summary>
        /// The first descendant of the type in the visual tree, depth first; null when none.
        /// </summary>
        public static T FindVisualChild<T>(this DependencyObject parent) where T : DependencyObject
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                T found = child as T ?? child.FindVisualChild<T>();
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        /// <summary>
        /// The runs of neighbouring values, as first and last value of each run, where
        /// isAdjacent(previous, next) tells whether next continues the run.
        /// </summary>
        public static List<KeyValuePair<int, int>> GetAdjacentValueRanges(this List<int> values, Func<int, int, bool> isAdjacent)
        {
            var ranges = new List<KeyValuePair<int, int>>();
            for (int i = 0; i < values.Count; i++)
            {
                int first = values[i];
                while (i + 1 < values.Count && isAdjacent(values[i], values[i + 1]))
                {
                    i++;
                }
                ranges.Add(new KeyValuePair<int, int>(first, values[i]));
            }
            return ranges;
        }
    }

    /// <summary>
    /// A pin that can take a line shows the hand cursor.
    /// </summary>
    public class CursorStyleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool && (bool)value ? Cursors.Hand : Cursors.Arrow;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }

    /// <summary>
    /// A test source terminal number (a byte of the parameters) to the embedded multi-function
    /// item of the editor given as parameter, and back; 0 is no terminal.
    /// </summary>
    public class ByteToTerminalItemConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var editorVm = parameter as SafetyEditorVM;
            if (editorVm == null || !(value is byte) || (byte)value == 0)
            {
                return null;
            }
            return editorVm.IOVm.TerminalItemList.FirstOrDefault(t => t.Source == IOSource.Embedded && t.Type == IOPinType.Multifunction && t.Number == (byte)value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var item = value as TerminalItemVM;
            return item == null ? (byte)0 : item.Number;
        }
    }
}
