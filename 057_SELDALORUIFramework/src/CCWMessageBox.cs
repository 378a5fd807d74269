using System.Windows.Forms;
using TorvaZa.ConnectedComponentsWorkbench.CCWUtilities;

namespace SELDALOR.UI.Framework
{
  /// <summary>
  /// Message boxes parented to the main window so they stay over it and are modal to it.
  /// </summary>
  public static class CCWMessageBox    
  {
    /// <summary>
    /// Display The specified message in a messagebox
    /// and use our main window asdialog's parent window.
    /// If MainWindow is not set,  no parent is set  for the message box.
    /// </summary>
    /// <param name="text">The text to display.</param>
    /// <param name="caption">The caption for the message box.</param>
    /// <param name="buttons">One of the MessageBoxButtons values that specifies which buttons to display on the message box. </param>
    /// <param name="icon">One of the MessageBoxIcon values that specifies which icon to display on the message box. </param>
    /// <param name="defaultButton">One of the MessageBoxDefaultButton values that specifies the default button for the message box. </param>
    /// <returns>One of the System.Windows.Forms.DialogResult values. </returns>
    public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton)
    {      
      // When the main window is not set the box is shown with no owner.
      return MessageBox.Show(MainWindowWrapper.GetMainWindow(), text, caption, buttons, icon, defaultButton);
    }

    /// <summary>
    /// Display The specified message in a messagebox
    /// and use our main window asdialog's parent window.
    /// If MainWindow is not set,  no parent is set  for the message box.
    /// </summary>
    /// <param name="text">The text to display.</param>
    /// <param name="caption">The caption for the message box.</param>
    /// <param name="buttons">One of the MessageBoxButtons values that specifies which buttons to display on the message box. </param>
    /// <param name="icon">One of the MessageBoxIcon values that specifies which icon to display on the message box. </param>
    /// <returns>One of the System.Windows.Forms.DialogResult values. </returns>    
    public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
    {
      return MessageBox.Show(MainWindowWrapper.GetMainWindow(), text, caption, buttons, icon, MessageBoxDefaultButton.Button1);      
    }

    /// <summary>
    /// Display information message dialog
    /// </summary>
    /// <param name="message">information message</param>
    /// <param name="caption">CCW</param>
    public static DialogResult ShowInfo(string message, string caption)
    {
      // The Info, Warning and Error helpers all show a single OK button.
      return Show(message,caption, MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);            
    }

    /// <summary>
    /// Display Warning message dialog
    /// </summary>
    /// <param name="message">Warning message</param>
    /// <param name="caption">CCW</param>    
    public static DialogResult ShowWarning(string message, string caption)
    {
      return Show(message,caption , MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);            
    }
    
    /// <summary>
    /// Display Error message dialog
    /// </summary>
    /// <param name="message">Error message</param>
    /// <param name="caption">CCW</param>    
    public static DialogResult ShowError(string message, string caption)
    {
      return Show(message,caption, MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);            
    }

    /// <summary>
    /// Display Question message dialog
    /// </summary>
    /// <param name="message">Question message</param>
    /// <param name="caption">CCW</param>    
    public static DialogResult ShowQuestion(string message, string caption)
    {
      // Yes is the default button, so pressing Enter answers Yes.
      return Show(message,caption, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
    }
  }
}
