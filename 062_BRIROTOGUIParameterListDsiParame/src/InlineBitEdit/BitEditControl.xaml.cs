/*
 * A WPF bit editor made of a text box, a drop-down button and a popup BitEditBitList, hosted by a
 * BitEditDgvControl in a grid cell. Values flow both ways. The popup's checkboxes write into the
 * text box through BitList_ValueChanged, and opening the popup copies the text box value into the
 * list. Either change raises ValueChanged unless m_updatingValue marks the copy as internal.
 * Popup, focus and tooltip changes all go through ProcessFocusChange, which ignores nested calls.
 * Tab and Escape are handed to the owning grid control, so Owner must be set before key or focus
 * events arrive.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using BRIROTO.StdDrive.DSI;
using System.Windows.Controls.Primitives;
using ElnoVan;
using BRIROTO.GUI.ParameterList.DsiParameterList.Properties;
using BRIROTO.BasicObjects;


namespace BRIROTO.GUI.ParameterList.DsiParameterList.InlineBitEdit
{
    /// <summary>
    /// Interaction logic for BitEditControl.xaml
    /// </summary>
    public partial class BitEditControl : UserControl, IDisposable
    {
		#region Public Properties

		/// <summary>
		/// Exposes the text box's formatted text to the hosting grid control.
		/// </summary>
		public string FormattedValue { get { return this.textBox1.FormattedText; } }        
        
        #endregion

        #region Private Data

        Popup m_popup;
        BitEditBitList m_bitList;

        /// <summary>
        /// Shows the name of the bit under the text caret, placed to the right of the control.
        /// </summary>
        ToolTip m_toolTip = new ToolTip();

        public IDsiParameterEnumItem Item { get; private set; }

		internal BitEditDgvControl Owner { get; set; }
        internal bool IsReadOnly { get; set; }
        
        /// <summary>
        /// True while one side of the text box/bit list pair is being copied into the other, so the
        /// copy raises no second ValueChanged.
        /// </summary>
        bool m_updatingValue = false;

        #endregion

        public BitEditControl()
        {
            InitializeComponent();

			// tooltips
			m_toolTip.IsOpen = false;
			m_toolTip.Placement = PlacementMode.Right;
            m_toolTip.SnapsToDevicePixels = true;
			m_toolTip.PlacementTarget = this;

			//textBox
			textBox1.Owner = this;

			// The button takes a scrollbar's width, and the text box's right margin reserves that
			// width so the two do not overlap.
			button1.Width = SystemParameters.VerticalScrollBarWidth;

			textBox1.Margin = new Thickness (0, 0, button1.Width, 0);

			// popup
			m_bitList = new BitEditBitList();
			m_bitList.Owner = this;
			// Keys pressed inside the popup are filtered by m_bitList_PreviewKeyDown before the
			// list sees them.
			m_bitList.PreviewKeyDown += new KeyEventHandler(m_bitList_PreviewKeyDown);
			
			m_popup = new Popup();
            m_popup.Child = m_bitList;
			m_popup.Placement = PlacementMode.Bottom;
			m_popup.PlacementTarget = this;                        
			// The popup closes by itself on an outside click; its Closed handler then sends focus
			// back to the text box.
			m_popup.StaysOpen = false;
            m_popup.Closed += new EventHandler(m_popup_Closed);

			// for keyboard navigation
			this.AddHandler(Keyboard.KeyDownEvent, new KeyEventHandler (KeyboardKeyDownEvent));
            button1.Pressed += new EventHandler<EventArgs>(button1_Pressed);
        }

        void m_popup_Closed(object sender, EventArgs e)
        {
            // because sometimes when we press Tab the popup will close but we don't know it
            ProcessFocusChange(FocusChangeActions.FocusOnTextBox);
        }
		
		public void Initialize (IDsiParameterEnumItem item)
        {
            Item = item;

            // IsReadOnly must be set before Initialize, since it is only applied here.
            if (IsReadOnly)
            {
                textBox1.IsReadOnly = true;
                textBox1.Background = SystemColors.ControlBrush;
            }
            else
            {
                textBox1.IsReadOnly = false;
                textBox1.Background = SystemColors.WindowBrush;
            }

            // Passing true makes ProcessFocusChange rebuild both the text box and the bit list for
            // the new item before refreshing the tooltip.
            ProcessFocusChange (FocusChangeActions.ToolTipOnly, true);

            m_popup.Width = m_bitList.Width;
            m_popup.Height = m_bitList.Height;
        }

        //-VALUE---------------------------------------------------		
        #region event ValueChanged
		public event EventHandler<EventArgs> ValueChanged;
		protected internal virtual void OnValueChanged ()
		{
            ThreadInvoker.InvokeEvent<EventArgs> (ValueChanged, this, EventArgs.Empty);
		}
		#endregion event ValueChanged					

        //===========================================

		private void textBox1_TextChanged(object sender, TextChangedEventArgs e)
		{
			// Text written by BitList_ValueChanged is skipped here, because that method raises the
			// event itself.
			if (m_updatingValue)
				return;

			OnValueChanged();
		}

		public void BitList_ValueChanged()
		{
			if (m_updatingValue)
				return;

			try
			{
				m_updatingValue = true;

				// Written under the guard so TextChanged stays silent; ValueChanged is then raised
				// once, below.
				textBox1.Value = m_bitList.Value;
			}
			finally
			{
				m_updatingValue = false;
			}

			OnValueChanged();
		}

       private void button1_Pressed(object sender, EventArgs e)
       {
           // The button toggles the popup: it opens when hidden and returns to the text box when
           // shown.
           if (!m_bitList.IsVisible)
           {
               ProcessFocusChange(FocusChangeActions.OpenPopup);
           }
           else
           {
               ProcessFocusChange(FocusChangeActions.FocusOnTextBox);
           }
       }

        #region KEYBOARD NAVIGATION

        protected override void OnPreviewKeyDown(KeyEventArgs e)
		{
			// F4, Alt+Up and Alt+Down open the popup. While it is open, every other key is
			// swallowed here. Tab and Escape are converted to Windows Forms keys and passed to the
			// grid control to move or cancel the edit.
			if (e.Key == Key.F4 || //this is the right behavior for a combobox
				e.Key == Key.Up && Keyboard.Modifiers == ModifierKeys.Alt ||
				e.Key == Key.Down && Keyboard.Modifiers == ModifierKeys.Alt)
			{
				e.Handled = true;

                ProcessFocusChange(FocusChangeActions.OpenPopup);
			}
            else if (m_popup.IsOpen)
            { 
                e.Handled = true; 
            }
			else if (e.Key == Key.Tab)
			{
				e.Handled = true;
				Owner.ProcessKeyDown(System.Windows.Forms.Keys.Tab);
			}
			else if (e.Key == Key.Escape)
			{
				e.Handled = true;
				Owner.ProcessKeyDown(System.Windows.Forms.Keys.Escape);
			}

			base.OnPreviewKeyDown(e);
		}

        void KeyboardKeyDownEvent(object sender, KeyEventArgs e)
        {
            KeyboardDown_Self (e);
        }
        
        void KeyboardDown_Self(KeyEventArgs e)
        {
            // Alt combinations arrive as Key.System with the real key in SystemKey, so both forms
            // are checked.
            Key key = e.Key == Key.System ? e.SystemKey : e.Key;
            if (key == Key.Up && Keyboard.Modifiers == ModifierKeys.Alt ||
              key == Key.Down && Keyboard.Modifiers == ModifierKeys.Alt)
            {
                e.Handled = true;
                ProcessFocusChange(FocusChangeActions.OpenPopup);                            
            }  
        }

        public void KeyboardDown_Popup(KeyEventArgs e)
        {
            // Called by the popup list for its routed key-downs; the same Alt combinations close
            // the popup and refocus the text box.
            Key key = e.Key == Key.System ? e.SystemKey : e.Key;
            if (key == Key.Up && Keyboard.Modifiers == ModifierKeys.Alt ||
              key == Key.Down && Keyboard.Modifiers == ModifierKeys.Alt)
            {
                e.Handled = true;
                ProcessFocusChange(FocusChangeActions.FocusOnTextBox);                
            }    
        }

        #endregion

        #region STATE UPDATES

        /// <summary>
        /// The requests ProcessFocusChange understands; ToolTipOnly only refreshes the bit tooltip.
        /// </summary>
        public enum FocusChangeActions : uint
        {
            None = 0,
            OpenPopup = 1,
            FocusOnTextBox = 2,
            CloseAll = 3,      
			ToolTipOnly = 4
        }

		/// <summary>
		/// Reentrancy flag for ProcessFocusChange, so a focus change triggered from inside one is
		/// ignored.
		/// </summary>
		bool m_processingFocus = false;

		public void ProcessFocusChange(FocusChangeActions action)
		{
			// The public overload never rebuilds; only Initialize passes true.
			ProcessFocusChange(action, false);
		}

        private void textBox1_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // The tooltip stays open when focus has moved into the bit list, and closes otherwise.
            if (!m_bitList.IsKeyboardFocusWithin)
                m_toolTip.IsOpen = false;
        }

        public bool ShowDropDownImmediately { get; set; }

        private void textBox1_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // A one-shot request, set by the cell when editing began with a click; clearing it
            // means only the first focus opens the popup.
            if (this.ShowDropDownImmediately)
            {
                e.Handled = true;
                this.ShowDropDownImmediately = false;
                ProcessFocusChange(FocusChangeActions.OpenPopup);
                return;
            }

            // Without an active editing control in the grid, focus arriving here is marked handled
            // and ignored.
            if (Owner.EditingControlDataGridView.EditingControl == null)
            {
                e.Handled = true;
                return;
            }

            ProcessFocusChange(FocusChangeActions.FocusOnTextBox);
		}

		private void textBox1_GotFocus(object sender, RoutedEventArgs e)
		{
			
		}

		private void textBox1_SelectionChanged(object sender, RoutedEventArgs e)
		{
            // Moving the caret changes which bit the tooltip describes.
            ProcessFocusChange(FocusChangeActions.ToolTipOnly);
		}

		private void m_bitList_PreviewKeyDown(object sender, KeyEventArgs e)
		{
            // From inside the popup, Escape, F4, Alt+Up and Alt+Down close it and return to the
            // text box, while Tab is forwarded to the grid.
            if (e.Key == Key.Escape ||
                e.Key == Key.F4 || //this is the right behavior for a combobox
                e.Key == Key.Up && Keyboard.Modifiers == ModifierKeys.Alt ||
				e.Key == Key.Down && Keyboard.Modifiers == ModifierKeys.Alt)
			{
				e.Handled = true;

                ProcessFocusChange(FocusChangeActions.FocusOnTextBox);
			}
			else if (e.Key == Key.Tab)
			{
				e.Handled = true;
				Owner.ProcessKeyDown(System.Windows.Forms.Keys.Tab);
			}
        }

		private void ProcessFocusChange(FocusChangeActions action, bool initialize)
		{
			// The check and set of the flag happen under one lock, so only the first of
			// overlapping calls proceeds; the flag is cleared in finally.
			lock (this)
			{
				if (m_processingFocus)
					return;

				m_processingFocus = true;
			}

			try
			{

				if (initialize)
				{
					this.textBox1.Initialize(Item);
					this.m_bitList.Initialize(this.Item);
				}

				switch (action)
				{
					case FocusChangeActions.FocusOnTextBox:
						// A pending drop-down request turns a text-box focus into opening the
						// popup.
						if (this.ShowDropDownImmediately)
						{
							this.ShowDropDownImmediately = false;
							goto case FocusChangeActions.OpenPopup;
						}

						// If the grid is no longer editing, the popup and tooltip are closed
						// instead of refocusing.
						if (Owner.EditingControlDataGridView.EditingControl == null)
						{
							goto case FocusChangeActions.CloseAll;
						}

						m_popup.IsOpen = false;                        

						if (!textBox1.IsFocused)
							textBox1.Focus();

                        UpdateToolTip();

						break;
					case FocusChangeActions.OpenPopup:
						m_toolTip.IsOpen = false;

						// If the popup is already open this returns, and finally still clears the
						// reentrancy flag.
						if (m_popup.IsOpen)
							return;

						// Copies the text box value into the checkboxes under the guard; the
						// list's own guard also keeps its check handler quiet.
						m_updatingValue = true;
						try
						{
							m_bitList.Value = textBox1.Value;
						}
						finally
						{
							m_updatingValue = false;
						}

						m_popup.IsOpen = true;
						m_bitList.FocusOnItem();
						break;
					case FocusChangeActions.CloseAll:
						m_toolTip.IsOpen = false;

						m_popup.IsOpen = false;
						
						break;
					case FocusChangeActions.ToolTipOnly:                        
						UpdateToolTip();
						break;
				}
			}
			finally
			{
				lock (this)
				{
					m_processingFocus = false;
				}
			}
		}

        private void UpdateToolTip()
        {
            // The tooltip only shows for a focused, editable text box that has an item.
            if (!this.textBox1.IsFocused ||
                this.Item == null ||
                this.textBox1.IsReadOnly)
            {
                m_toolTip.IsOpen = false;
                return;
            }

            byte index;
            if (!this.textBox1.TryGetCurrentBitIndex(out index))
            {
                m_toolTip.IsOpen = false;
                return;
            }

            string bit;

            // For example, if bit index 3 has a name in EnumValues, the BitXName format receives 3
            // and that name; otherwise the BitX format receives only 3.
            if (this.Item.EnumValues.TryGetValue(index, out bit))
                bit = String.Format(Properties.Resources.BitXName, index, bit);
            else
                bit = String.Format(Properties.Resources.BitX, index);

            m_toolTip.Content = bit; 

            m_toolTip.IsOpen = true;
        }

        #endregion

        #region IDispose

		public void Dispose ()
		{
            try
            {
                // Dispose only closes the tooltip, and any exception from doing so is ignored.
                m_toolTip.IsOpen = false;
            }
            catch { }
		}
		#endregion
    }

    
}
