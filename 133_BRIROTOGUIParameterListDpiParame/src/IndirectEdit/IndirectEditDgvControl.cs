using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using BRIROTO.StdDrive.DPI.BasicParameters;
using BRIROTO.StdDrive.DPI.Parameters;
using ElnoVan;

namespace BRIROTO.GUI.ParameterList.DpiParameterList.IndirectEdit
{
    /// <summary>
    /// Grid cell that edits an indirect (parameter reference) value through IndirectEditDgvControl.
    /// </summary>
    public class IndirectEditDgvCell : DataGridViewTextBoxCell
    {
        public override void InitializeEditingControl(int rowIndex, object initialFormattedValue, DataGridViewCellStyle dataGridViewCellStyle)
        {
            base.InitializeEditingControl(rowIndex, initialFormattedValue, dataGridViewCellStyle);
            // If the grid hosts some other editing control, nothing is set up.
            IndirectEditDgvControl ctl = this.DataGridView.EditingControl as IndirectEditDgvControl;
            if (ctl == null)
            {
                return;
            }

            // A cell painted in the system control colour is treated as read-only.
            ctl.Enabled = this.Style.BackColor != SystemColors.Control;
            // The row's Tag holds the parameter instance that is being edited.
            ctl.Initialize((IDpiParameterInstance)this.DataGridView.Rows[this.RowIndex].Tag);
        }

        public override object ParseFormattedValue(object formattedValue, DataGridViewCellStyle cellStyle, TypeConverter formattedValueTypeConverter, TypeConverter valueTypeConverter)
        {
            // The picker returns a DpiIndirect, which is stored as its text. Any other value goes
            // through the default parsing.
            if (formattedValue is DpiIndirect)
            {
                return formattedValue.ToString();
            }
            return base.ParseFormattedValue(formattedValue, cellStyle, formattedValueTypeConverter, valueTypeConverter);
        }

        public override Type EditType
        {
            get
            {
                return typeof(IndirectEditDgvControl);
            }
        }
    }

    /// <summary>
    /// Windows Forms grid editing control that hosts the WPF indirect value picker.
    /// </summary>
    public class IndirectEditDgvControl : UserControl, IDataGridViewEditingControl
    {
        private System.Windows.Forms.Integration.ElementHost elementHost1;
        private IndirectEditPopupControl indirectEditPopupControl1;

        public IndirectEditDgvControl()
        {
            this.elementHost1 = new System.Windows.Forms.Integration.ElementHost();
            this.indirectEditPopupControl1 = new IndirectEditPopupControl();
            this.SuspendLayout();
            // The host fills the control, so the WPF picker covers the whole cell.
            this.elementHost1.Dock = DockStyle.Fill;
            this.elementHost1.Child = this.indirectEditPopupControl1;
            this.BorderStyle = BorderStyle.Fixed3D;
            this.Controls.Add(this.elementHost1);
            this.Name = "IndirectEditDgvControl";
            this.ResumeLayout(false);

            // The picker gets this control as its Owner, and its ValueChanged marks the cell as
            // changed.
            indirectEditPopupControl1.Owner = this;
            indirectEditPopupControl1.ValueChanged += new EventHandler<EventArgs>(indirectEditPopupControl1_ValueChanged);
        }

        private void indirectEditPopupControl1_ValueChanged(object sender, EventArgs e)
        {
            this.EditingControlValueChanged = true;
            // Marking the current cell dirty makes the grid validate and commit the picker's value
            // when the edit ends.
            this.EditingControlDataGridView.NotifyCurrentCellDirty(true);
        }

        public void Initialize(IDpiParameterInstance item)
        {
            indirectEditPopupControl1.Initialize(item);
        }

        public void ApplyCellStyleToEditingControl(DataGridViewCellStyle dataGridViewCellStyle)
        {
        }

        public DataGridView EditingControlDataGridView { get; set; }

        public object EditingControlFormattedValue
        {
            get
            {
                // The picker's value goes to ParseFormattedValue. Nothing is pushed in from the
                // grid here; the picker takes its state from Initialize.
                return this.indirectEditPopupControl1.Value;
            }
            set
            {
            }
        }

        public int EditingControlRowIndex { get; set; }

        public bool EditingControlValueChanged { get; set; }

        public bool EditingControlWantsInputKey(Keys keyData, bool dataGridViewWantsInputKey)
        {
            // Tab moves between the slot, parameter and bit boxes before it leaves the cell.
            if ((keyData & Keys.KeyCode) == Keys.Tab)
            {
                // When ProcessTab returns false, the grid takes the Tab and leaves the cell.
                return indirectEditPopupControl1.ProcessTab();
            }
            switch (keyData & Keys.KeyCode)
            {
                case Keys.PageUp:
                case Keys.PageDown:
                case Keys.End:
                case Keys.Home:
                case Keys.F4:
                case Keys.Left:
                case Keys.Right:
                case Keys.Up:
                case Keys.Down:
                    // These navigation keys stay with the picker instead of moving the grid's
                    // current cell. All other keys go to the grid.
                    return true;
                default:
                    return false;
            }
        }

        public Cursor EditingPanelCursor
        {
            get
            {
                return this.Cursor;
            }
        }

        public object GetEditingControlFormattedValue(DataGridViewDataErrorContexts context)
        {
            return this.EditingControlFormattedValue;
        }

        public void PrepareEditingControlForEdit(bool selectAll)
        {
        }

        public bool RepositionEditingControlOnValueChange
        {
            get
            {
                // The control stays in place when its value changes.
                return false;
            }
        }
    }
}
