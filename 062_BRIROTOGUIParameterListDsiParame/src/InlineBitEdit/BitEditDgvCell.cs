/*
 * A grid cell that edits bit values through a BitEditDgvControl. It reports BitEditValue as its
 * value type and wraps stored string values into BitEditValue for the editor, using the enum item
 * kept in the row's Tag. Edits are parsed back by taking ScaledValue. It also follows the grid's
 * Scroll event so an open editor can react to scrolling, moving that subscription when the cell
 * changes grids.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using BRIROTO.StdDrive.DSI;
using ElnoVan;

namespace BRIROTO.GUI.ParameterList.DsiParameterList.InlineBitEdit
{
	public class BitEditDgvCell : DataGridViewComboBoxCell
	{
		private DataGridView scrollGrid;

		public BitEditDgvCell ()
		{
		}

        public override void InitializeEditingControl(int rowIndex, object initialFormattedValue, DataGridViewCellStyle dataGridViewCellStyle)
		{
			base.InitializeEditingControl (rowIndex, initialFormattedValue, dataGridViewCellStyle);
			
			BitEditDgvControl ctl = this.DataGridView.EditingControl as BitEditDgvControl;
			// With a null value the editor keeps what the base initialization gave it.
			if(this.Value == null)
				return;
            DsiParameterDataGridView dgv = this.DataGridView as DsiParameterDataGridView;
            // An edit started by clicking the cell opens the popup as soon as the editor gets
            // focus.
            if (dgv.IsNotNull() && dgv.EnterEditByCellClick)
            {
                ctl.ShowDropDownImmediately = true;
            }            
            // A cell styled with the control background colour is treated as read-only.
            ctl.ReadOnly = (Style.BackColor == SystemColors.Control);
            // GetValue below returns a string, so the value is normally wrapped with the row's Tag
            // item before reaching the editor.
            object var = base.GetValue(base.RowIndex);
            if (var is String)
                var = new BitEditValue((IDsiParameterEnumItem)DataGridView.Rows[RowIndex].Tag, (String)var);
			ctl.EditingControlFormattedValue = var;            
		}
        
        public override object ParseFormattedValue(object formattedValue, DataGridViewCellStyle cellStyle, TypeConverter formattedValueTypeConverter, TypeConverter valueTypeConverter)
		{
			// Editor results arrive as BitEditValue and are stored as their ScaledValue; anything
			// else goes to the combo box parsing.
			if (formattedValue is BitEditValue)
				return ((BitEditValue) formattedValue).ScaledValue;
            return base.ParseFormattedValue(formattedValue, cellStyle, formattedValueTypeConverter, valueTypeConverter);
		}

        protected override object GetValue(int rowIndex)
        {
            object obj = base.GetValue(rowIndex);
            // A null stored value is shown as two groups of eight zeros.
            if (!obj.IsNull())
                return obj.ToString();
            return "00000000 00000000";
        }

        public override Type EditType
        {
            get
            {
                return typeof(BitEditDgvControl);
            }
        }
        
        // this is necessary to return the right value type for DataGridViewRow.GetValues
        // otherwise, it will think returning a DataGridViewComboBoxCell is correct because
        // by default, it's the parent class of this class
        public override Type ValueType
        {
            get
            {
                return typeof(BitEditValue);
            }
        }

        public override object DefaultNewRowValue
        {
            get
            {
                // New rows start with that all-zero text and no enum item.
                return new BitEditValue (null, "00000000 00000000");
            }
        }

        protected override void OnDataGridViewChanged()
        {
            base.OnDataGridViewChanged();

            // scrollGrid remembers the grid the handler was added to, because DataGridView already
            // refers to the new grid at this point.
            if (scrollGrid != null)
            {
                scrollGrid.Scroll -= new ScrollEventHandler(DataGridView_Scroll);
            }
            scrollGrid = this.DataGridView;
            if (this.DataGridView.IsNotNull())
            {
                // The handler moves with the cell: it is taken off the grid the cell left.
                this.DataGridView.Scroll += new ScrollEventHandler(DataGridView_Scroll);
            }
        }

        void DataGridView_Scroll(object sender, ScrollEventArgs e)
        {
            if (this.DataGridView.IsNotNull())
            {
                // Only a BitEditDgvControl editor is told about the scroll; other editors are
                // ignored.
                BitEditDgvControl ctl = DataGridView.EditingControl as BitEditDgvControl;
                if (ctl != null)
                    ctl.DataGridScroll();
            }
        }
    }
}
