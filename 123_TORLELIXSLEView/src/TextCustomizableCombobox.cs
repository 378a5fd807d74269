/*
 * Combo box set to editable but read-only with text search off, so its text box shows the
 * selection's text while typing is blocked. It records whether anything is selected in the
 * HasSelectedValue dependency property, which styles and triggers can react to. After the template
 * is applied it gives the inner text box an arrow cursor, opens the drop-down when the text box is
 * clicked, and passes focus from the text box to the combo box itself.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;


namespace TORLELIX.SLE.View
{
    public class TextCustomizableCombobox : ComboBox
    {
        public TextCustomizableCombobox()
        {
            IsTextSearchEnabled = false;
            IsEditable = true;
            // Editable mode supplies the text box, and read-only stops it from accepting typed
            // input.
            IsReadOnly = true;
            
            SelectionChanged += TextCustomizableCombobox_SelectionChanged;
        }

        // True when an item is selected
        public bool HasSelectedValue
        {
            // Backed by HasSelectValueProperty, which defaults to false until a selection change
            // sets it.
            get { return (bool)GetValue(HasSelectValueProperty); }
            set { SetValue(HasSelectValueProperty, value); }
        }
        /// <summary>
        /// Registered under the name "HasSelectedValue", matching the CLR property name
        /// HasSelectedValue, so triggers and bindings resolve to this property.
        /// </summary>
        public static readonly DependencyProperty HasSelectValueProperty = DependencyProperty.Register("HasSelectedValue",
                                                                                                         typeof(bool),
                                                                                                         typeof(TextCustomizableCombobox),
                                                                                                         new UIPropertyMetadata(false)
                                                                                                         );

        // EditableTextBox: The portion of the ComboBox that contains the text.
        protected TextBox EditableTextBox
        {
            get
            {
                if (editableTextBox == null)
                {
                    // Looked up from the applied template on first use and cached. It stays null
                    // if the template has no part with that name.
                    editableTextBox = GetTemplateChild("PART_EditableTextBox") as TextBox;
                }
                return editableTextBox;
            }
        }
        private TextBox editableTextBox;
            
        
        void TextCustomizableCombobox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A SelectedIndex of -1 means nothing is selected: clearing the selection sets false,
            // and picking item 0 sets true.
            HasSelectedValue =
                    SelectedIndex == -1
                   ? false
                   : true;
        }

        #region events.

        /// <summary>
        /// apply the template
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Templates without the text box part keep default combo box behaviour.
            if (EditableTextBox != null)
            {
                EditableTextBox.Cursor = System.Windows.Input.Cursors.Arrow;
                // redirect the focus event from editableTextBox to the combobox.
                EditableTextBox.GotFocus += EditableTextBox_GotFocus;
                EditableTextBox.MouseLeftButtonUp += EditableTextBox_MouseLeftButtonUp;
            }
        }

        void EditableTextBox_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Clicking the read-only text area opens the list, as a non-editable combo box would.
            IsDropDownOpen = true;
        }

        void EditableTextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            // Turning off the text box's focusability while the combo box takes focus moves focus
            // away from it. Focusability is restored afterwards so the text box can be focused
            // again later.
            EditableTextBox.Focusable = false;
            Focus();
            EditableTextBox.Focusable = true;
        }

        #endregion
    }
}
