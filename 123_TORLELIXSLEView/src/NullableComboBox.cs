/*
 * Adds an attached IsNullable flag that lets a selector control's clear button reset its combo
 * box. Setting the flag to true wires the control's ClearSelectionButton to a handler. The handler
 * finds the combo box named "ioComboBox" through the button's parent Grid and sets SelectedIndex
 * to −1. Setting the flag to false unhooks nothing.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace TORLELIX.SLE.View
{
    /// <summary>
    /// Can't derive from ComboBox because of .Net Bug in .Net 4.0 (DataBinding of SelectedIndex doesn't go back to view).
    /// Use a AttachedProperty instead
    /// </summary>
    public class NullableComboBox
    {
        public static readonly DependencyProperty IsNullableProperty = DependencyProperty.RegisterAttached("IsNullable", typeof(bool), typeof(NullableComboBox), new UIPropertyMetadata(false, OnIsNullableChanged));
        public static bool GetIsNullable(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsNullableProperty);
        }
        public static void SetIsNullable(DependencyObject obj, bool value)
        {
            obj.SetValue(IsNullableProperty, value);
        }

        static void OnIsNullableChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                // The cast throws InvalidCastException if the property is set to true on anything
                // other than a NullableSelectorCtrl.
                NullableSelectorCtrl ctrl = (NullableSelectorCtrl)d;
                ApplyIsNullable(ctrl);
            }
        }

        private static void ApplyIsNullable(NullableSelectorCtrl comboBox)
        {
            Button btn = comboBox.ClearSelectionButton;
            // If the button is not yet available, nothing is wired.
            if (btn != null)
            {
                // Removing before adding keeps exactly one subscription when the flag is set to
                // true more than once.
                btn.Click -= new RoutedEventHandler(ClearButton_Click);
                btn.Click += new RoutedEventHandler(ClearButton_Click);
            }
        }

        static void ClearButton_Click(object sender, RoutedEventArgs e)
        {
            Button btn = (Button)sender;

            // This relies on the button sitting directly in a Grid whose name scope contains
            // "ioComboBox"; otherwise grid or comboBox is null and the next access throws.
            Grid grid = btn.Parent as Grid;
            TextCustomizableCombobox comboBox = grid.FindName("ioComboBox") as TextCustomizableCombobox;
            comboBox.SelectedIndex = -1;
        }
    }
}
