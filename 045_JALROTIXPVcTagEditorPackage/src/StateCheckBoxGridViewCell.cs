/*
 * Check-box cell that locks itself based on its row's "Type" value. Whenever the grid asks for its
 * formatted value, it maps that value through VM.DataTypes.FromDesc. Boolean and String types make
 * the cell read-only, shown unchecked on a light gray background. Every other type makes the cell
 * editable again. A row with index -1 skips the check and formats normally.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using JALROTIX.PVcTagEditorPackage.VM;
using System.Drawing;



namespace JALROTIX.PVcTagEditorPackage
{
    class StateCheckBoxGridViewCell : DataGridViewCheckBoxCell
    {
        protected override object GetFormattedValue(object value, int rowIndex, ref DataGridViewCellStyle cellStyle,
                                                                                TypeConverter valueTypeConverter,
                                                                                TypeConverter formattedValueTypeConverter,
                                                                                DataGridViewDataErrorContexts context)
        {
            // Ignore the formatted value processing if the owning row is not part of the grid
            if (this.OwningRow.Index == -1)
            {

                return base.GetFormattedValue(value, rowIndex, ref cellStyle, valueTypeConverter, formattedValueTypeConverter, context);
            }

            string DataType = (string)OwningRow.Cells["Type"].Value;

            if (VM.DataTypes.FromDesc(DataType) == VM.DataType.Boolean || VM.DataTypes.FromDesc(DataType) == VM.DataType.String)
            {
                this.ReadOnly = true;
                // Replacing the value only for this formatting call makes the box render unchecked
                // whatever it holds; the stored cell value is not assigned here.
                value = false;
                cellStyle.BackColor = Color.LightGray;
            }
            else
            {
                this.ReadOnly = false;
            }

            return base.GetFormattedValue(value, rowIndex, ref cellStyle, valueTypeConverter, formattedValueTypeConverter, context);
        }
    }
}
