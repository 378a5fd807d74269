/*
 * Opens a modal dialog for editing a string property, passing it the current text and the tag list
 * from the global data service. The dialog's result replaces the value only when the user confirms
 * with OK.
 */
using System;
using JALROTIX.PVcCommonLibrary.Designtime;
using System.Windows.Forms;
using System.Drawing.Design;
using System.ComponentModel;
using JALROTIX.PVcGlobalDataService.Interfaces;
using System.Collections.Generic;
using System.Security.Permissions;

namespace JALROTIX.PanelDeviceLibrary.Designtime
{
    public class VariableTextEditor : System.Drawing.Design.UITypeEditor
    {
        public override System.Drawing.Design.UITypeEditorEditStyle GetEditStyle(System.ComponentModel.ITypeDescriptorContext context)
        {
            return System.Drawing.Design.UITypeEditorEditStyle.Modal;
        }

        public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, 
			                             System.IServiceProvider provider, 
			                             object value)
        {

            string _oldValue = string.Empty;

            if (value != null)
            {
                // Non-string values are handed back untouched without showing the dialog; a null
                // value is edited as an empty string.
                if (value.GetType() != typeof(string))
                    return value;
                _oldValue = value as string;
            }

            IPVcGlobalDataService pPVCGS = context.GetService(typeof(SPVcGlobalDataService))
                              as IPVcGlobalDataService;

            List<string> _tags;
            if (pPVCGS != null)
                pPVCGS.GetTagList(out _tags);
            else
                _tags = new List<string>();


            VariableTextDialog pVariableTextDlg = new VariableTextDialog(_oldValue, _tags);
            // The dialog is disposed on both paths. Cancelling returns the original value object,
            // so a null stays null rather than becoming empty.
            if (pVariableTextDlg.ShowDialog() == DialogResult.OK)
            {
                string result = pVariableTextDlg.Result;
                pVariableTextDlg.Dispose();
                return result;
            }
            else
            {
                pVariableTextDlg.Dispose();
                return value;
            }
        }
    }
}
