/*
 * A grid cell that edits a bit-typed parameter through BitEditDgvControl. Values are read back
 * from the cell as strings. When editing starts, a string is wrapped in a BitEditValue built with
 * the item held in the row's Tag. On commit, a BitEditValue is turned back into its ScaledValue.
 * The cell also follows the grid it belongs to and forwards that grid's Scroll events to the
 * active editing control.
 */
namespace BRIROTO.GUI.ParameterList.DpiParameterList.InlineBitEdit
{
    using System;
    using System.ComponentModel;
    using System.Drawing.Design;
    using System.Windows.Forms;

    using BRIROTO.StdDrive.DPI.BasicParameters;
    using ElnoVan;

    public class BitEditDgvCell : DataGridViewComboBoxCell
    {
        /// <summary>
        /// The grid whose Scroll event is currently subscribed, kept so the handler can be removed
        /// when the cell moves to another grid or leaves one.
        /// </summary>
        private DataGridView scrollGrid;

        public BitEditDgvCell()
        {
        }

        public override void InitializeEditingControl(int rowIndex, object initialFormattedValue, DataGridViewCellStyle dataGridViewCellStyle)
        {
            base.InitializeEditingControl(rowIndex, initialFormattedValue, dataGridViewCellStyle);
            
            BitEditDgvControl ctl = this.DataGridView.EditingControl as BitEditDgvControl;
            // With no cell value, the editor keeps only what the base initialization set.
            if (this.Value == null)
            {
                return;
            }
            var dgv = this.DataGridView as BasicParameterDataGridView;
            // When editing was entered by clicking the cell, the editor opens its popup on first
            // focus.
            if ((dgv).IsNotNull() && dgv.EnterEditByCellClick)
            {
                ctl.ShowDropDownImmediately = true;
            }

            // Read-only is inferred from the cell style's back color being the system Control
            // color.
            ctl.ReadOnly = this.Style.BackColor == System.Drawing.SystemColors.Control;

            object value = base.GetValue(this.RowIndex);
            // A raw string is wrapped together with the row's Tag item, so the editor knows the
            // bit layout.
            if (value is string)
            {
                value = new BitEditValue((IDpiBasicParameterItemBit)this.DataGridView.Rows[this.RowIndex].Tag, (string)value);
            }
            ctl.EditingControlFormattedValue = value;
        }

        public override object ParseFormattedValue(object formattedValue, DataGridViewCellStyle cellStyle, TypeConverter formattedValueTypeConverter, TypeConverter valueTypeConverter)
        {
            // Committing a BitEditValue stores its ScaledValue. Any other formatted value goes to
            // the combo-box base parsing.
            if (formattedValue is BitEditValue)
            {
                return ((BitEditValue)formattedValue).ScaledValue;
            }
            return base.ParseFormattedValue(formattedValue, cellStyle, formattedValueTypeConverter, valueTypeConverter);
        }

        protected override object GetValue(int rowIndex)
        {
            object value = base.GetValue(rowIndex);
            // Any stored value is reported to the grid as its string form, and null stays null.
            return value == null ? null : value.ToString();
        }

        public override Type EditType
        {
            // return the type of the editing contol that this cell uses.
            get
            {
                return typeof(BitEditDgvControl);
            }
        }

        public override Type ValueType
        {
            // return the type associated with this cell
            get
            {
                return typeof(BitEditValue);
            }
        }

        public override object DefaultNewRowValue
        {
            get
            {
                // New rows start with an eight-zero text and no item.
                return new BitEditValue(null, "00000000");
            }
        }

        protected override void OnDataGridViewChanged()
        {
            base.OnDataGridViewChanged();
            // Unsubscribes from the previous grid before subscribing to the current one, so a cell
            // never listens to two grids.
            if (scrollGrid != null)
            {
                scrollGrid.Scroll -= new ScrollEventHandler(DataGridView_Scroll);
            }
            scrollGrid = DataGridView;
            if (DataGridView.IsNotNull())
            {
                DataGridView.Scroll += new ScrollEventHandler(DataGridView_Scroll);
            }
        }

        private void DataGridView_Scroll(object sender, ScrollEventArgs e)
        {
            if (DataGridView.IsNotNull())
            {
                BitEditDgvControl ctl = DataGridView.EditingControl as BitEditDgvControl;
                if (ctl != null)
                {
                    // Lets the open editor react to the grid scrolling.
                    ctl.DataGridScroll();
                }
            }
        }
    }
}
