/*
 * Shows one checkbox for each available bit of a bit-typed parameter inside the owner's popup, and
 * keeps an integer value in step with those checkboxes. Initialize builds the list from the item's
 * available-bit mask and bit width. The Value setter pushes an integer onto the checkboxes, and a
 * user toggle updates the integer and notifies the owner through BitList_ValueChanged.
 * m_stopHandlingCheckChange guards against re-entry, so programmatic changes and read-only reverts
 * do not loop back into the toggle handler. Owner must be set before Initialize, because
 * Initialize reads the owner's text box.
 */
namespace BRIROTO.GUI.ParameterList.DpiParameterList.InlineBitEdit
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using BRIROTO.GUI.ParameterList.DpiParameterList.Properties;

    using BRIROTO.StdDrive.DPI.BasicParameters;
    using ElnoVan;

    /// <summary>
    /// Interaction logic for BitEditBitList.xaml
    /// </summary>
    public partial class BitEditBitList : UserControl
    {
        private IDpiBasicParameterItemBit m_item;
        /// <summary>
        /// Bit i mirrors the checkbox tagged i. Bits that have no checkbox keep whatever was last
        /// assigned through Value.
        /// </summary>
        private int m_value;
        /// <summary>
        /// The width of the parameter (8, 16 or 32), taken from its DPI type in Initialize.
        /// </summary>
        private int m_bitCount;
        /// <summary>
        /// Set while checkboxes are changed by code, so BitEditBitList_Checked ignores the events
        /// this raises.
        /// </summary>
        private bool m_stopHandlingCheckChange;

        internal BitEditControl Owner { get; set; }

        public BitEditBitList()
        {
            InitializeComponent();

            // Forwards every key press reaching this list to the owner, which closes the popup on
            // Alt+Up or Alt+Down.
            this.AddHandler(Keyboard.KeyDownEvent, new KeyEventHandler(KeyboardKeyDownEvent));

            this.listView1.SnapsToDevicePixels = true;
            this.listView1.BorderBrush = SystemColors.WindowTextBrush;
        }

        public int Value
        {
            get { return m_value; }
            set
            {
                m_stopHandlingCheckChange = true;
                try
                {
                    m_value = value;
                    // Only available bits have items, so only those bits are written to the
                    // checkboxes.
                    foreach (ListViewItem listViewItem in this.listView1.Items)
                    {
                        var checkbox = listViewItem.Content as CheckBox;
                        // Tag holds the bit index. For example, value 5 (binary 101) checks the
                        // boxes tagged 0 and 2 and clears the rest.
                        checkbox.IsChecked = (value & (1 << (int)checkbox.Tag)) != 0;
                    }
                }
                finally
                {
                    m_stopHandlingCheckChange = false;
                }
            }
        }

        public void Initialize(IDpiBasicParameterItemBit item)
        {
            m_item = item;
            this.listView1.Items.Clear();
            int availableBits = item.AvailableBits.Data;
            string description;
            // The list is colored gray when the owner's text box is read-only, so Owner must
            // already be assigned.
            var background = this.Owner.textBox1.IsReadOnly ? SystemColors.ControlBrush : SystemColors.WindowBrush;
            this.Background = background;
            this.listView1.Background = background;

            switch (item.Descriptor.ParameterType())
            {
                case DpiParameterType.Uint16:
                    m_bitCount = 16;
                    break;
                case DpiParameterType.Uint32:
                    m_bitCount = 32;
                    break;
                case DpiParameterType.Uint8:
                    m_bitCount = 8;
                    break;
                default:
                    // Any parameter type other than the three unsigned widths is rejected.
                    throw new ArgumentException();
            }

            for (int i = 0; i < m_bitCount; i++)
            {
                // Builds items only for bits set in the mask. For example, mask 0x0005 on a Uint16
                // gives two items, for bits 0 and 2.
                if ((availableBits & (1 << i)) != 0)
                {
                    // The label is the bit's name from EnumValues, looked up by the bit index as a
                    // byte, or else a generic "bit X" text.
                    if (!item.EnumValues.TryGetValue((byte)i, out description))
                    {
                        description = string.Format(Properties.Resources.BitX, i);
                    }

                    // The item itself cannot take focus, so keyboard focus lands on the checkbox
                    // inside it.
                    var listViewItem = new ListViewItem
                    {
                        Focusable = false,
                        Background = background,
                        Content = new CheckBox { Content = description, Tag = i, Background = background }
                    };
                    ((CheckBox)listViewItem.Content).Checked += BitEditBitList_Checked;
                    ((CheckBox)listViewItem.Content).Unchecked += BitEditBitList_Checked;
                    this.listView1.Items.Add(listViewItem);
                }
            }
        }

        /// <summary>
        /// Handles both Checked and Unchecked.
        /// </summary>
        void BitEditBitList_Checked(object sender, RoutedEventArgs e)
        {
            if (m_stopHandlingCheckChange)
            {
                return;
            }

            m_stopHandlingCheckChange = true;
            try
            {
                var checkbox = sender as CheckBox;
                // When read-only, the toggle is undone while the guard is set, so the revert does
                // not recurse. m_value stays as it was and the owner is not notified.
                if (this.Owner.textBox1.IsReadOnly)
                {
                    if (checkbox.IsChecked.GetValueOrDefault(false))
                    {
                        checkbox.IsChecked = false;
                    }
                    else
                    {
                        checkbox.IsChecked = true;
                    }

                    e.Handled = true;

                    return;
                }

                if (checkbox.IsChecked.GetValueOrDefault(false))
                {
                    // For example, m_value 0x01 with bit 3 checked becomes 0x09.
                    m_value |= (1 << (int)checkbox.Tag);
                }
                else
                {
                    m_value &= ~(1 << (int)checkbox.Tag);
                }
                // The owner copies Value into its text box and raises its ValueChanged event.
                this.Owner.BitList_ValueChanged();
            }
            finally
            {
                m_stopHandlingCheckChange = false;
            }
        }

        /// <summary>
        /// Up on the first checkbox and Down on the last are marked handled, so arrow keys never
        /// move focus out of the list.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            // keep system from changing the focus
            if ((e.Key == Key.Right) || (e.Key == Key.Left))
            {
                e.Handled = true;
            }

            // keep focus within this control
            // only supports vertical navigation
            if (this.listView1.Items.Count > 0)
            {
                var firstItem = this.listView1.Items[0] as ListViewItem;
                var cb = firstItem.Content as CheckBox;
                if ((e.Key == Key.Up) && cb.IsFocused)
                {
                    e.Handled = true;
                }
                else
                {
                    var lastItem = this.listView1.Items[this.listView1.Items.Count - 1] as ListViewItem;
                    cb = lastItem.Content as CheckBox;
                    if ((e.Key == Key.Down) && cb.IsFocused)
                    {
                        e.Handled = true;
                    }
                }
            }

            base.OnKeyDown(e);
        }

        /// <summary>
        /// Called by the owner right after it opens the popup. Does nothing when the list is empty.
        /// </summary>
        public void FocusOnItem()
        {
            if (this.listView1.Items.Count > 0)
            {
                var item = this.listView1.Items[0] as ListViewItem;
                var cb = item.Content as CheckBox;
                cb.Focus();
            }
        }

        private void KeyboardKeyDownEvent(object sender, KeyEventArgs e)
        {
            this.Owner.KeyboardDown_Popup(e);
        }
    }
}
