/*
 * A popup list with one checkbox per bit of an integer value, owned by a BitEditControl.
 * Initialize builds the checkboxes from the enum item. The Value setter pushes a number into the
 * boxes, and ticking a box updates m_value and calls Owner.BitList_ValueChanged.
 * m_stopHandlingCheckChange stops Checked and Unchecked events from echoing back while the code
 * itself changes boxes. Owner must be set before Initialize, because Initialize reads the owner's
 * text box read-only state.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using BRIROTO.StdDrive.DSI;
using ElnoVan;
using BRIROTO.BasicObjects;
using BRIROTO.GUI.ParameterList.DsiParameterList.Properties;

namespace BRIROTO.GUI.ParameterList.DsiParameterList.InlineBitEdit
{
	/// <summary>
	/// Interaction logic for BitEditBitList.xaml
	/// </summary>
	public partial class BitEditBitList : UserControl
	{
		#region Private Data

        IDsiParameterEnumItem m_item;
		/// <summary>
		/// The current bit mask, kept in step with the checkboxes by the Value setter and the check
		/// handler.
		/// </summary>
		int m_value = 0x00;
				                
        /// <summary>
        /// Set while the code changes checkboxes itself, so the resulting events do not rewrite
        /// m_value or notify the owner.
        /// </summary>
        bool m_stopHandlingCheckChange = false;    

        /// <summary>
        /// At most this many checkboxes are built, for bits 0 to 15.
        /// </summary>
        int m_bitCount = 16;

		internal BitEditControl Owner { get; set; }        
        #endregion

        public BitEditBitList()
		{
			InitializeComponent();

            // for keyboard navigation
            this.AddHandler(Keyboard.KeyDownEvent, new KeyEventHandler(KeyboardKeyDownEvent)); 

            listView1.SnapsToDevicePixels = true;
            listView1.BorderBrush = SystemColors.WindowTextBrush;
		}

		//-----------------------------------------------------
		public int Value 
		{
            get 
            {
                return m_value;
            }
			set
			{
                try
                {
                    m_stopHandlingCheckChange = true;

                    m_value = value;
                    // Each checkbox's Tag holds its bit index; for example value 0x0005 checks the
                    // boxes tagged 0 and 2 and clears the rest.
                    for (int i = 0; i < listView1.Items.Count; i++)
                    {
                        CheckBox cb = ((ListViewItem)listView1.Items[i]).Content as CheckBox;

                        cb.IsChecked =
                            (value & (1 << (int)cb.Tag)) != 0;                        
                    }
                }
                finally
                {
                    // Reset in finally so an exception cannot leave later user clicks ignored.
                    m_stopHandlingCheckChange = false;
                }
			}
		}

        public void Initialize(IDsiParameterEnumItem item)
        {
            m_item = item;

            listView1.Items.Clear();

            string val;            
            ListViewItem newItem;
            // A read-only owner gives the list the control colour so it looks disabled.
            Brush bitBg = (Owner.textBox1.IsReadOnly) ? SystemColors.ControlBrush : SystemColors.WindowBrush;
            this.Background = bitBg;
            listView1.Background = bitBg;
            for (int i = 0; i < m_bitCount; i++)
            {
                // Stops at the first bit whose weight exceeds the maximum; for example a maximum
                // of 63 builds bits 0 to 5 and breaks at 64, and a maximum of 0 builds no boxes.
                if (1 << i > item.MaximumInternalData.Value_Integer)
                    break;

                if (!item.EnumValues.TryGetValue((byte)i, out val))
                    val = String.Format(Properties.Resources.BitX, i);

                // Both Checked and Unchecked go to one handler, which reads IsChecked to decide
                // whether to set or clear the bit.
                newItem = new ListViewItem ()
                {
                    Focusable = false,
                    Background = bitBg,
                    Content =
                            new CheckBox()
                            {
                                Content = val,
                                Tag = i,
                                Background = bitBg
                            }
                };
                
                ((CheckBox)newItem.Content).Checked += new RoutedEventHandler(BitEditBitList_Checked);
                ((CheckBox)newItem.Content).Unchecked += new RoutedEventHandler(BitEditBitList_Checked); 

                listView1.Items.Add(
                    newItem);
            }
        }

        void BitEditBitList_Checked(object sender, RoutedEventArgs e)
        {
            // Ignores events caused by the Value setter or by the read-only revert below.
            if (m_stopHandlingCheckChange)
                return;

            try
            {
                m_stopHandlingCheckChange = true;

                CheckBox cb = sender as CheckBox;

                // In read-only mode the box is flipped back with the guard still set, so m_value
                // stays unchanged and the owner is not notified.
                if (Owner.textBox1.IsReadOnly)
                {
                    if (cb.IsChecked.GetValueOrDefault() &&
                        cb.IsChecked.HasValue)
                        cb.IsChecked = false;
                    else
                        cb.IsChecked = true;

                    e.Handled = true;                    

                    return;
                }

                // Sets or clears the box's bit; for example ticking Tag 3 ORs in 8, and unticking
                // it masks 8 out.
                if (cb.IsChecked.GetValueOrDefault() &&
                    cb.IsChecked.HasValue)
                    m_value |= (1 << (int)cb.Tag);
                else
                    m_value &= ~(1 << (int)cb.Tag);

                // The owner copies m_value into its text box and raises its ValueChanged event.
                Owner.BitList_ValueChanged();
            }
            finally
            {
                m_stopHandlingCheckChange = false;
            }
        }

        #region Keyboard Navigation

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Left and Right are consumed. Up on the first box and Down on the last box are also
            // consumed, so arrow keys do not move focus out of the list.
            if (e.Key == Key.Right || e.Key == Key.Left)
                e.Handled = true;

            if (listView1.Items.Count > 0)
            {
                ListViewItem lvi = listView1.Items[0] as ListViewItem;
                CheckBox cb = lvi.Content as CheckBox;
                if (e.Key == Key.Up && cb.IsFocused)
                    e.Handled = true;

                lvi = listView1.Items[listView1.Items.Count - 1] as ListViewItem;
                cb = lvi.Content as CheckBox;
                if (e.Key == Key.Down && cb.IsFocused)
                    e.Handled = true;
            }

            base.OnKeyDown(e);
        }

        /// <summary>
        /// Called when the popup opens so keyboard input starts on the first bit.
        /// </summary>
        public void FocusOnItem()
        {
            if (listView1.Items.Count > 0)
                ((CheckBox)((ListViewItem)listView1.Items[0]).Content).Focus();
        }
        #endregion

        /// <summary>
        /// Routed key-downs are passed to the owner, which closes the popup on Alt+Up or Alt+Down.
        /// </summary>
        void KeyboardKeyDownEvent(object sender, KeyEventArgs e)
        {
            Owner.KeyboardDown_Popup(e);
        }
    }
}
