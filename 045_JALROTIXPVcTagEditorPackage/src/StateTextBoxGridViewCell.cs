/*
 * Formats a grid text cell that is editable only for numeric rows with scaling turned on. A
 * Boolean or String row type, or a false "Scaling" cell, makes the cell read-only, shades it light
 * gray and shows a single space. The checks run on every format request, so toggling Scaling or
 * Type re-locks or unlocks the cell.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using JALROTIX.PVcTagEditorPackage.VM;

namespace JALROTIX.PVcTagEditorPackage
{
    class StateTextBoxGridViewCell : DataGridViewTextBoxCell
    {
        protected override object GetFormattedValue(object value, int rowIndex,
            ref DataGridViewCellStyle cellStyle,
            TypeConverter valueTypeConverter,
            TypeConverter formattedValueTypeConverter,
            DataGridViewDataErrorContexts context)
        {
            if (this.OwningRow.Index == -1)
                return base.GetFormattedValue(value, rowIndex, ref cellStyle,
                    valueTypeConverter, formattedValueTypeConverter, context);

            string type = (string)(this.OwningRow.Cells["Type"].Value);
            if ((DataTypes.FromDesc(type) == DataType.Boolean) ||
                (DataTypes.FromDesc(type) == DataType.String))
            {
                this.ReadOnly = true;
                cellStyle.BackColor = Color.LightGray;
                return " ";                
            }

            // This is reached only for types other than Boolean and String. The Scaling cell value
            // is cast straight to bool, so that column must hold a boolean for such rows.
            bool bScaling = (bool)(this.OwningRow.Cells["Scaling"].Value);
            if (bScaling)
            {
                this.ReadOnly = false;
                return base.GetFormattedValue(value, rowIndex, ref cellStyle,
                    valueTypeConverter, formattedValueTypeConverter, context);
            }
            else
            {
                this.ReadOnly = true;
                cellStyle.BackColor = Color.LightGray;
                return " ";
            }

        }
    }
}
