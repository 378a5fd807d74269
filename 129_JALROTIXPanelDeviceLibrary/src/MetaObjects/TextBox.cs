/*
 * A text display meta object that holds one text string capped at 255 characters. Its editor is a
 * dialog that lists the available tags. The Text setter turns null into an empty string, truncates
 * and warns on overlong input, then stores the value through SetValue; ShowEditor sends the
 * dialog's result back through that same setter.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing.Design;
using JALROTIX.CommonLibrary.Designtime.ComponentModel;
using JALROTIX.PVcCommonLibrary.Designtime;
using JALROTIX.PanelDeviceLibrary.Designtime;
using JALROTIX.PanelDeviceLibrary.Designtime.TypeConverters;

namespace JALROTIX.PanelDeviceLibrary.MetaObjects
{
  public class TextBox : TextDisplay
  {
    /// <summary>
    /// An upper limit on Text length. For example, a 300-character input keeps its first 255
    /// characters and drops the other 45.
    /// </summary>
    private const int TEXT_MAXLENGTH = 255;

    #region Private Members

    String m_Text;

    #endregion Private Members

    #region Constructors

    public TextBox(UserControl device)
      : base( device )
    {
    }

    #endregion Constructors

    #region Public Properties

    [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance")]
    [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "Text")]
    [RuntimeProperty(Name="TextVE.TextElement.Text")]
    [Editor(typeof(VariableTextEditor), typeof(UITypeEditor))]
    public String Text
    {
      get
      {
        return m_Text;
      }
      set
      {
        // max 255 characters are accepted.
        String strText = (value == null) ? string.Empty : value;
        if (strText.Length > TEXT_MAXLENGTH)
        {
          String msg = String.Format(PVcPanelDeviceLibStrRes.TextLengthExceedAndTruncate,
            PVcPanelDeviceLibStrRes.Text, TEXT_MAXLENGTH);
          // The text is shortened before the modal warning appears, so the stored value is the
          // truncated text whatever the user does with the message box.
          strText = strText.Substring(0, TEXT_MAXLENGTH);
          MessageBox.Show( msg, PVcPanelDeviceLibStrRes.Warning, MessageBoxButtons.OK, MessageBoxIcon.Warning );
        }
        if (!SetValue( ref m_Text, strText, "Text" ))
        {
          throw new Exception( PVcPanelDeviceLibStrRes.SetValueError );
        }
      }
    }

    #endregion Public Properties

    #region Behaviors

    public override void ShowEditor()
    {
      // show the VariableTextDialog with the available tags.
      List<String> tagList;

      // Without a global data service, the dialog still opens, but with an empty tag list.
      if (m_GlobalDataSvc != null)
      {
        m_GlobalDataSvc.GetTagList( out tagList );  // retrieve the available Tags.
      }
      else
      {
        tagList = new List<string>();
      }

      VariableTextDialog editor = new VariableTextDialog( Text, tagList );

      if (editor.ShowDialog() == DialogResult.OK)
      {
        // received the OK button.
        try
        {
          // Assigning through Text reuses its null handling, truncation and SetValue logic. Any
          // exception raised by that assignment is caught here, so the dialog is still disposed
          // below.
          string text = editor.Result;
          Text = text;
        }
        catch (System.Exception)
        {
        }
      }

      // destroy the Form.
      editor.Dispose();
    }
    #endregion Behaviors
  }
}
