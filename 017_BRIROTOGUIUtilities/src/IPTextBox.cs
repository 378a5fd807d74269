using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;

namespace BRIROTO.GUI.Utilities
{
  /// <summary>
  /// Derivative of the Wpf TextBox which restricts input ot only address fields
  /// </summary>
  public class IPTextBox : System.Windows.Controls.TextBox
  {

    public IPTextBox( )
    {
      // Three digits cover 0 to 255.
      MaxLength = 3;
      AcceptsTab = true;
      // Sized to five digits at the current font, leaving room beyond the three allowed digits.
      Width = MeasureString( "00000" ).Width;
    }

    private Size MeasureString( string candidate )
    {
      var formattedText = new System.Windows.Media.FormattedText(
          candidate ,
          System.Globalization.CultureInfo.CurrentCulture ,
          System.Windows.FlowDirection.LeftToRight ,
          new System.Windows.Media.Typeface( this.FontFamily ,
              this.FontStyle , this.FontWeight , this.FontStretch ) ,
          this.FontSize ,
          System.Windows.Media.Brushes.Black );

      return new Size( formattedText.Width , formattedText.Height );
    }

    /// <summary>
    /// OnLostFocus if we are null make sure to set to 0 (minimum address section)
    /// </summary>
    /// <param name="e"></param>
    protected override void OnLostFocus( RoutedEventArgs e )
    {
      // Keeps a box from being left empty; 0 is the lowest section value.
      if( Text.Length == 0 )
      {
        byte b = 0;
        Text = b.ToString( );
      }
      base.OnLostFocus( e );
    }

    /// <summary>
    /// going to place special key handling here
    /// </summary>
    /// <param name="e"></param>
    protected override void OnPreviewKeyDown( KeyEventArgs e )
    {
      // The base runs first, so setting Handled below does not stop it; it only stops later
      // handling of the key.
      base.OnPreviewKeyDown( e );
      if( e.Key == Key.Back )
      {
        // Backspace at the very start moves to the previous box and deletes there rather than
        // doing nothing.
        if( SelectionStart == 0 && SelectionLength == 0 )
        {
          e.Handled = true;
          OnPrevSectionEvent( new GoToSection( false , true ) );
        }
      }
      else if( e.Key >= Key.D0 && e.Key <= Key.D9 )
      {
        //base
      }
      else if( e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9 )
      {
        //numpad keys are normal as well.
      }
      else if( e.Key == Key.Decimal || e.Key == Key.OemPeriod )
      {
        e.Handled = true;
        // A period moves to the next box only when something has been typed before the caret; the
        // period itself is never inserted.
        if( SelectionStart != 0 && SelectionLength == 0 )//special case only for start
        {
          OnNextSectionEvent( new GoToSection( true , false ) );
        }
      }
      else if( e.Key == Key.Right || e.Key == Key.Down )
      {
        // e.Key is Right or Down in this branch, so the Ctrl and Shift tests are always false; in
        // effect the move happens only at the end of the text with nothing selected.
        if( ( e.Key == Key.LeftCtrl || e.Key == Key.RightCtrl || //force it over
             ( SelectionStart == Text.Length && SelectionLength == 0 &&
             ( e.Key != Key.LeftShift && e.Key != Key.RightShift ) ) ) ) //fancy but works
        {
          e.Handled = true;
          OnNextSectionEvent( new GoToSection( ( e.Key == Key.LeftCtrl || e.Key == Key.RightCtrl ) , false ) );
        }
      }
      else if( e.Key == Key.Left || e.Key == Key.Up )
      {
        // Same as the forward case: only a caret at position 0 with no selection moves back.
        if( ( e.Key == Key.LeftCtrl || e.Key == Key.RightCtrl || //force it over
             ( SelectionStart == 0 && SelectionLength == 0 &&
             ( e.Key != Key.LeftShift && e.Key != Key.RightShift ) ) ) ) //fancy but works
        {
          e.Handled = true;
          OnPrevSectionEvent( new GoToSection( ( e.Key == Key.LeftCtrl || e.Key == Key.RightCtrl ) , false ) );
        }
      }
      else if( e.Key == Key.Home )
      {
        e.Handled = true;
        OnFirstSectionEvent( new GoToSection( ) );
      }
      else if( e.Key == Key.End )
      {
        e.Handled = true;
        OnLastSectionEvent( new GoToSection( ) );
      }
      else if( e.Key == Key.Tab )
      {
        // Tab leaves the whole group rather than stepping between boxes.
        e.Handled = true;
        MoveFocus( new TraversalRequest( FocusNavigationDirection.Next ) );
      }
      else if( e.Key == Key.RightCtrl ||
          e.Key == Key.LeftCtrl ||
          e.Key == Key.RightAlt ||
          e.Key == Key.LeftAlt ||
          e.Key == Key.Tab ||
          e.Key == Key.Delete )
      {
        //let the key through
      }
      else
      {
        // Every other key, such as letters, is swallowed, so only digits and editing keys reach
        // the text.
        e.Handled = true;
      }

      // Passes the event on to the key-down handler as well, after Handled may already be set.
      base.OnKeyDown( e );
    }

    #region Event Handlers

    /// <summary>
    /// raised when moving to the next section
    /// all this work is so ctrl keys and arrow keys all enable the output to allow for
    /// some form of handling outside
    /// </summary>
    public event EventHandler<GoToSection> NextSectionEvent;
    [System.Diagnostics.DebuggerStepThrough]
    protected virtual void OnNextSectionEvent( GoToSection e )
    {
      if( NextSectionEvent != null )
      {
        NextSectionEvent( this , e );
      }
    }

    /// <summary>
    /// all this work is so ctrl keys and arrow keys all enable the output to allow for
    /// some form of handling outside
    /// </summary>
    public event EventHandler<GoToSection> PrevSectionEvent;
    [System.Diagnostics.DebuggerStepThrough]
    protected virtual void OnPrevSectionEvent( GoToSection e )
    {
      if( PrevSectionEvent != null )
      {
        PrevSectionEvent( this , e );
      }
    }

    /// <summary>
    /// all this work is so ctrl keys and arrow keys all enable the output to allow for
    /// some form of handling outside
    /// </summary>
    public event EventHandler<GoToSection> FirstSectionEvent;
    [System.Diagnostics.DebuggerStepThrough]
    protected virtual void OnFirstSectionEvent( GoToSection e )
    {
      if( FirstSectionEvent != null )
      {
        FirstSectionEvent( this , e );
      }
    }

    /// <summary>
    /// all this work is so ctrl keys and arrow keys all enable the output to allow for
    /// some form of handling outside
    /// </summary>
    public event EventHandler<GoToSection> LastSectionEvent;
    [System.Diagnostics.DebuggerStepThrough]
    protected virtual void OnLastSectionEvent( GoToSection e )
    {
      if( LastSectionEvent != null )
      {
        LastSectionEvent( this , e );
      }
    }
    #endregion
  }

  /// <summary>
  /// Tells navigation handlers whether to select the target text and whether a backspace moved the
  /// caret.
  /// </summary>
  [System.Diagnostics.DebuggerStepThrough]
  public class GoToSection : EventArgs
  {
    private bool m_Highlight;
    private bool m_Backspace;

    public bool Highlight
    {
      get
      {
        return m_Highlight;
      }
    }

                public bool Backspace
    {
      get
      {
        return m_Backspace;
      }
    }

    /// <param name="highlight"></param>
    /// <param name="backspace"></param>
    public GoToSection( bool highlight , bool backspace )
    {
      m_Backspace = backspace;
      m_Highlight = highlight;
    }

    /// <summary>
    /// Plain move: no highlight and no backspace.
    /// </summary>
    public GoToSection( )
    {
      m_Backspace = false;
      m_Highlight = false;
    }
  }
}
