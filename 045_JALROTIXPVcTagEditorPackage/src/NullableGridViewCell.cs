/*
 * Formats a grid text cell according to the value in its row's "Type" column. When that
 * description maps to Boolean or String, the cell becomes read-only, is shaded light gray and
 * shows a single space. Otherwise it is editable and formatted normally, so the ReadOnly state
 * follows each row's current type.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using JALROTIX.PVcTagEditorPackage.VM;

namespace JALROTIX.PVcTagEditorPackage
{
    class NullableGridViewCell : DataGridViewTextBoxCell
    {
        protected override object GetFormattedValue(object value, int rowIndex,
            ref DataGridViewCellStyle cellStyle,
            TypeConverter valueTypeConverter,
            TypeConverter formattedValueTypeConverter,
            DataGridViewDataErrorContexts context)
        {
            // Shared rows report an index of -1, so they get default formatting without reading
            // the row's Type cell.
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
            else
            {
                this.ReadOnly = false;
                return base.GetFormattedValue(value, rowIndex, ref cellStyle,
                    valueTypeConverter, formattedValueTypeConverter, context);
            }
        }        
    }
}
