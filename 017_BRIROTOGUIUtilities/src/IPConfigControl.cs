/*
 * Shows an IPv4 address as four IPTextBox sections, IPText1 to IPText4, and converts between them
 * and an IPv4Address. Navigation handlers take GoToSection arguments and move focus within
 * m_IPTextBoxes, which holds the boxes in address order. ControlTextChanged caps each section at
 * 255, moves on to the next box once a section is full, and raises ValueChangedEvent. Each handler
 * that indexes the list calls EnsureTBArraysFilled first.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Collections.Generic;
using BasicObjects=BRIROTO.BasicObjects;

namespace BRIROTO.GUI.Utilities
{
  public partial class IPConfigControl : UserControl
  {
    /// <summary>
    /// the allowed ip text size
    /// </summary>
    private const int DefaultTextSize = 24;
    private const int DefaultPointSize = 3;

    /// <summary>
    /// all the events 
    /// </summary>
    public event EventHandler ValueChangedEvent;
    /// <summary>
    /// Filled on first use rather than in the constructor; index 0 is IPText1 and index 3 is
    /// IPText4.
    /// </summary>
    List<IPTextBox> m_IPTextBoxes = new System.Collections.Generic.List<IPTextBox>( );

    public IPConfigControl( )
    {
      InitializeComponent();
    }

    /// <summary>
    /// get or set the current representation as an IPv4Address
    /// </summary>
    public BasicObjects.IPv4Address IPAddress
    {
      get
      {
        byte bt;
        // A section that fails to parse as a byte, such as empty text, becomes 0: sections 192,
        // 168, empty and 7 give 192.168.0.7.
        byte.TryParse( IPText1.Text , out bt );
        byte bt2;
        byte.TryParse( IPText2.Text , out bt2 );
        byte bt3;
        byte.TryParse( IPText3.Text , out bt3 );
        byte bt4;
        byte.TryParse( IPText4.Text , out bt4 );
        return new BasicObjects.IPv4Address( bt , bt2 , bt3 , bt4 );
      }
      set
      {
        // A null address sets every section to 0 rather than leaving the old text.
        if( value != null )
        {
          IPText1.Text = value.IPAddressByte0.ToString();
          IPText2.Text = value.IPAddressByte1.ToString( );
          IPText3.Text = value.IPAddressByte2.ToString( );
          IPText4.Text = value.IPAddressByte3.ToString( );
        }
        else
        {
          int i = 0;
          IPText1.Text = i.ToString( );
          IPText2.Text = i.ToString( );
          IPText3.Text = i.ToString( );
          IPText4.Text = i.ToString( );
        }
      }
    }

    /// <summary>
    /// onvalue changedevent
    /// </summary>
    public virtual void OnValueChangedEvent( )
    {
      if( ValueChangedEvent != null )
      {
        ValueChangedEvent( this , EventArgs.Empty );
      }
    }

    /// <summary>
    /// make sure we have our t box arrays filled
    /// </summary>
    void EnsureTBArraysFilled( )
    {
      // An empty list is the only trigger, so the four boxes are added once and never duplicated.
      if( m_IPTextBoxes.Count == 0 )
      {
        m_IPTextBoxes.AddRange(new IPTextBox[]{IPText1,IPText2,IPText3,IPText4 });
      }
    }

    #region Event Handlers
    private void FirstSelectionEvent( object sender , EventArgs e )
    {
      EnsureTBArraysFilled( );
      m_IPTextBoxes[ 0 ].Focus( );
      m_IPTextBoxes[ 0 ].SelectAll( );
    }

    public bool ReadOnly
    {
      get { return IPText1.IsReadOnly; }
      set
      {
        // Only the first box is checked, since the setter always changes all four together.
        if( IPText1.IsReadOnly == value )
        {
          return;
        }
        EnsureTBArraysFilled( );
        for( int i = 0 ; i < m_IPTextBoxes.Count ; i++ )
        {
          m_IPTextBoxes[ i ].IsReadOnly = value;
        }
        UpdateBackColor( );
      }
    }

    private void UpdateBackColor( )
    {
      Brush myBrush = System.Windows.SystemColors.WindowBrush;
      // A read-only or disabled control gets the control brush; only IPText1 is checked.
      if( IPText1.IsReadOnly || !IPText1.IsEnabled )
      {
        myBrush = System.Windows.SystemColors.ControlBrush;
      }
      this.Background = myBrush;
    }

    private void ControlLastSectionEvent( object sender , GoToSection e )
    {
      EnsureTBArraysFilled( );
      // The last section is at index Count - 1; the caret goes to the end of its text with nothing
      // selected.
      IPTextBox ipTxtBox = m_IPTextBoxes[ m_IPTextBoxes.Count - 1 ];
      ipTxtBox.Focus( );
      ipTxtBox.SelectionStart = ipTxtBox.Text.Length;
      ipTxtBox.SelectionLength = 0;
    }

    private void ControlNextSectionEvent( object sender , GoToSection e )
    {
      EnsureTBArraysFilled( );
      IPTextBox ipTxtBox = null;
      // IndexOf returns -1 for a sender that isn't one of the boxes, giving 0, which the lower
      // bound rejects; from the last box next is 4 and nothing moves.
      int next = m_IPTextBoxes.IndexOf(sender as IPTextBox) + 1;
      if( next < 1 || next >= m_IPTextBoxes.Count )
      {
        return;
      }
      ipTxtBox = m_IPTextBoxes[ next ];

      ipTxtBox.Focus( );
      ipTxtBox.SelectionStart = 0;
      // A Highlight request selects the whole section; otherwise the caret sits at its start.
      if( e.Highlight )
      {
        ipTxtBox.SelectAll( );
      }
      else
      {
        ipTxtBox.SelectionLength = 0;
      }
    }

    private void ControlPrevSectionEvent( object sender , GoToSection e )
    {
      EnsureTBArraysFilled( );
      IPTextBox ipTxtBox = null;
      // A sender outside the list gives -2 and the first box gives -1, so neither moves focus.
      int prev = m_IPTextBoxes.IndexOf(sender as IPTextBox) - 1;
      if( prev < 0 || prev >= ( m_IPTextBoxes.Count - 1 ) )
      {
        return;
      }
      ipTxtBox = m_IPTextBoxes[ prev ];

      ipTxtBox.Focus( );
      // If Focus did not take effect, the caret and text of the other box are left alone.
      if( !ipTxtBox.IsFocused )
      {
        return;
      }
      ipTxtBox.SelectionStart = ipTxtBox.Text.Length;
      if( e.Highlight )
      {
        ipTxtBox.SelectAll( );
      }
      else
      {
        ipTxtBox.SelectionLength = 0;
      }
      // A Backspace request also deletes the previous section's last character: backspacing at the
      // start of box two turns 168 in box one into 16, with the caret at its end.
      if( e.Backspace && ipTxtBox.Text.Length > 0 )
      {
        ipTxtBox.Text = ipTxtBox.Text.Remove( ipTxtBox.Text.Length - 1 );
        ipTxtBox.SelectionStart = ipTxtBox.Text.Length;
      }
    }

    private void ControlLeaveFocus( object sender , EventArgs e )
    {
      IPTextBox ipTxtBox = sender as IPTextBox;
      if( ipTxtBox == null )
      {
        return;
      }
      // An emptied box is shown as 0, matching what the IPAddress getter reads for it.
      if( ipTxtBox.Text.Length == 0 )
      {
        byte b = 0;
        ipTxtBox.Text = b.ToString( );
      }
    }

    private void ControlTextChanged( object sender , TextChangedEventArgs e )
    {
      IPTextBox ipTxtBox = sender as IPTextBox;
      if( ipTxtBox == null ) return; //this handles the designer issue

      // Advances only when the box is full (MaxLength is 3 on IPTextBox) and the caret is at the
      // end, so typing the third digit of 192 moves to the next section with its text selected.
      if( ipTxtBox.Text.Length >= ipTxtBox.MaxLength
         && ipTxtBox.SelectionStart == ipTxtBox.Text.Length )
      {
        ControlNextSectionEvent( sender , new GoToSection( true , false ) );
      }
      int i;
      // Text that doesn't parse leaves i at 0 and the text unchanged; 300 is rewritten as 255, and
      // setting Text raises TextChanged again.
      int.TryParse( ipTxtBox.Text , out i );
      if( i > 255 )
      {
        i = 255;
        ipTxtBox.Text = i.ToString( );
      }
      OnValueChangedEvent( );
    }

    private void ControlFirstSectionEvent( object sender , GoToSection e )
    {
      EnsureTBArraysFilled( );
      IPTextBox ipTxtBox = m_IPTextBoxes[ 0 ];
      ipTxtBox.Focus( );
      ipTxtBox.SelectionStart = 0;
      // Home sends a GoToSection without Highlight, so the caret lands at the start with no
      // selection.
      if( e.Highlight )
      {
        ipTxtBox.SelectionLength = ipTxtBox.Text.Length;
      }
      else
      {
        ipTxtBox.SelectionLength = 0;
      }
    }
    #endregion
  }
}
