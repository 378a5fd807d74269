/*
 * Combo-box cell that becomes read-only with a light gray background when its row's "AccType" cell
 * equals PVcTagEditorPkgStrRes.Read, and editable otherwise. The check runs on every formatting
 * pass, so it follows the current row value.
 */
using System.ComponentModel;
using System.Windows.Forms;
using JALROTIX.PVcTagEditorPackage.VM;
using System.Drawing;

namespace JALROTIX.PVcTagEditorPackage
{
    class StateComboBoxGridViewCell : DataGridViewComboBoxCell
    {
        protected override object GetFormattedValue(object value, int rowIndex, ref DataGridViewCellStyle cellStyle,
                                                                                TypeConverter valueTypeConverter,
                                                                                TypeConverter formattedValueTypeConverter,
                                                                                DataGridViewDataErrorContexts context)
        {
            // A row index of -1 reads no cell here, and the else branch repeats the index check,
            // so such a row never has ReadOnly cleared.
            string AccType = OwningRow.Index != -1 ? (string)OwningRow.Cells["AccType"].Value : null;
            if (AccType == PVcTagEditorPkgStrRes.Read)
            {
                this.ReadOnly = true;
                cellStyle.BackColor = Color.LightGray;
            }
            else if (OwningRow.Index != -1)
            {
                this.ReadOnly = false;
            }
            return base.GetFormattedValue(value, rowIndex, ref cellStyle, valueTypeConverter, formattedValueTypeConverter, context);
        }
    }
}
