/*
 * A WPF user control for editing a device name. When its text box loses focus, the typed text is
 * checked, and if it is rejected it is replaced by the OriginalName dependency property. Text is
 * rejected when IsTextValid fails or IsNameUsed reports the name as taken.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace SELDALOR.DeviceManager.Utilities
{
    /// <summary>
    /// Interaction logic for DeviceNameView.xaml
    /// </summary>
    public partial class DeviceNameView : UserControl
    {
        public DeviceNameView()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Value restored into textBox1 whenever the edited text is rejected; as a dependency
        /// property it can be set by binding from XAML.
        /// </summary>
        public string OriginalName
        {
            get { return (string)GetValue(OriginalNameProperty); }
            set { SetValue(OriginalNameProperty, value); }
        }

        public List<string> UsedList
        {
            get { return (List<string>)GetValue(UsedListProperty); }
            set { SetValue(UsedListProperty, value); }
        }

        // Using a DependencyProperty as the backing store for OriginalName. 
        public static readonly DependencyProperty OriginalNameProperty =
            DependencyProperty.Register("OriginalName", typeof(string), typeof(DeviceNameView));

        // Using a DependencyProperty as the backing store for UsedList. 
        public static readonly DependencyProperty UsedListProperty =
            DependencyProperty.Register("UsedList", typeof(List<string>), typeof(DeviceNameView));

        /// <summary>
        /// Characters a name may not contain. A single occurrence of any of them makes IsTextValid
        /// fail: "Pump/1" is rejected because of the '/'.
        /// </summary>
        char[] invalidChars = new char[] { '<', '>', ':', '/', '\\', '|', '?', '*' };



        /// <summary>
        /// Instead of reporting an error, this silently reverts the text, so the box never keeps a
        /// rejected name once focus has left it.
        /// </summary>
        private void TextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            if (!IsTextValid(this.textBox1.Text) || IsNameUsed(this.textBox1.Text))
            {
                this.textBox1.Text = OriginalName;
            }
        }


        private bool IsTextValid(string name)
        {
            // An empty name is rejected before the character scan runs.
            if (name.Length == 0)
            {
                return false;
            }

            for (int i = 0; i < this.invalidChars.Length; i++)
            {
                if (name.Contains(this.invalidChars[i].ToString()))
                {
                    return false;
                }
            }

            return true;
        }


        private bool IsNameUsed(string name)
        {
            return false;
        }
    }
}
