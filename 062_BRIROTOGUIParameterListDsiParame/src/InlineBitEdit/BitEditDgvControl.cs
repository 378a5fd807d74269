using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace BRIROTO.GUI.ParameterList.DsiParameterList.InlineBitEdit
{
    /// <summary>
    /// Windows Forms grid editing control that hosts the WPF bit editor in an ElementHost.
    /// </summary>
    public class BitEditDgvControl : UserControl, IDataGridViewEditingControl
    {
        public bool ShowDropDownImmediately
        {
            get
            {
                return this.bitEditControl1.ShowDropDownImmediately;
            }
            set
            {
                this.bitEditControl1.ShowDropDownImmediately = value;
            }
        }

        public bool ReadOnly
        {
            get
            {
                return bitEditControl1.IsReadOnly;
            }
            set
            {
                bitEditControl1.IsReadOnly = value;
            }
        }

        public BitEditDgvControl()
        {
            InitializeComponent();
            this.bitEditControl1.Owner = this;
            this.bitEditControl1.ValueChanged += new EventHandler<EventArgs>(bitEditControl1_ValueChanged);
        }

        /// <summary>
        /// Passes Escape and Tab, including Shift+Tab, back to the grid, because the hosted WPF
        /// control keeps those keys. Shift is read from the WPF keyboard, since that is where the
        /// key was pressed.
        /// </summary>
        public void ProcessKeyDown(Keys key)
        {
            BasicParameterDataGridView owner = this.EditingControlDataGridView as BasicParameterDataGridView;
            if (owner == null)
            {
                return;
            }
            if (key == Keys.Escape)
            {
                owner.ProcessKey(new KeyEventArgs(Keys.Escape));
                return; 
            }

            if (key == Keys.Tab)
            {
                Keys code = Keys.Tab;
                if ((System.Windows.Input.Keyboard.Modifiers & System.Windows.Input.ModifierKeys.Shift) != 0)
                {
                    code |= Keys.Shift;
                }
                owner.ProcessKey(new KeyEventArgs(code));
            }
        }

        protected override void OnLeave(EventArgs e)
        {
            bitEditControl1.ProcessFocusChange(BitEditControl.FocusChangeActions.CloseAll); // when focus leaves this control, close the opened dialogs
            base.OnLeave(e); 
        }

        private void bitEditControl1_ValueChanged(object sender, EventArgs e)
        {
            this.EditingControlValueChanged = true;
            // Marks the cell dirty on every change, so the grid commits the edit when the cell is
            // left.
            this.EditingControlDataGridView.NotifyCurrentCellDirty(true);
        }

        #region IDataGridViewEditingControl Members

        public void ApplyCellStyleToEditingControl(DataGridViewCellStyle dataGridViewCellStyle)
        {
        }

        #region Properties
        public DataGridView EditingControlDataGridView
        {
            get;
            set;
        }

        public int EditingControlRowIndex
        {
            get;
            set;
        }

        public bool EditingControlValueChanged
        {
            get;
            set;
        }

        /// <summary>
        /// Keeps Left, Right, F4 and Alt+Up or Alt+Down for the editor. Up and Down without Alt go
        /// to the grid, to move between rows.
        /// </summary>
        public bool EditingControlWantsInputKey(Keys keyData, bool dataGridViewWantsInputKey)
        {
            switch (keyData & Keys.KeyCode)
            {
                case Keys.Up:
                case Keys.Down:
                    if ((keyData & Keys.Alt) == Keys.Alt)
                    {
                        return true;
                    }
                    return false;
                case Keys.Left:
                case Keys.Right:
                case Keys.F4:

                    return true;
            }

            return false;
        }

        // Specify the editing control's cursor.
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
                return false;
            }
        }
        #endregion

        public object EditingControlFormattedValue
        {
            get
            {
                return new BitEditValue(this.bitEditControl1.Item, this.bitEditControl1.FormattedValue);
            }
            // A string value carries no item, so it is ignored and the editor keeps its current
            // state. Only a BitEditValue re-initialises the editor.
            set
            {
                if (value is string)
                {
                    value = new BitEditValue(null, (string)value);
                    return;
                }
                this.bitEditControl1.Initialize((value as BitEditValue).Item);
            }
        }
        #endregion

        internal void DataGridScroll()
        {
            this.bitEditControl1.ProcessFocusChange(BitEditControl.FocusChangeActions.CloseAll); // when the grid is scrolled, close the opened dialogs
        }

        #region Desginer Windows Forms generated code
        private IContainer components;
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
            // The hosted WPF control is disposed here, after the base dispose, because the
            // components container does not own it.
            if (disposing)
            {
                this.bitEditControl1.Dispose();
            }
        }
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BitEditDgvControl));
            this.elementHost1 = new System.Windows.Forms.Integration.ElementHost();
            this.bitEditControl1 = new BRIROTO.GUI.ParameterList.DsiParameterList.InlineBitEdit.BitEditControl();
            this.SuspendLayout();
            // 
            // elementHost1
            // 
            resources.ApplyResources(this.elementHost1, "elementHost1");
            this.elementHost1.Name = "elementHost1";
            this.elementHost1.Child = this.bitEditControl1;
            // 
            // BitEditDgvControl
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.Controls.Add(this.elementHost1);
            this.Name = "BitEditDgvControl";
            resources.ApplyResources(this, "$this");
            this.ResumeLayout(false);

        }

        private System.Windows.Forms.Integration.ElementHost elementHost1;
        private BitEditControl bitEditControl1;
        #endregion
    }
}
