/*
 * Adds a parameter-link column to a DataGridView. LinkEditDgvCell is a combo box cell whose
 * editing control is LinkEditDgvControl, which hosts the WPF LinkEditControl in an ElementHost.
 * When editing starts, the cell initialises the control from the parameter instance in the row's
 * Tag, and edits mark the cell dirty. The chosen LinkValue is read back as the formatted value and
 * stored in the cell as its display string. The control closes its drop-down on grid scroll and on
 * losing focus, and passes Escape and Tab back to BasicParameterDataGridView.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using BRIROTO.BasicObjects;
using BRIROTO.GUI.Utilities;
using BRIROTO.StdDrive.DPI.BasicParameters;
using BRIROTO.StdDrive.DPI.Parameters;
using ElnoVan;

namespace BRIROTO.GUI.ParameterList.DpiParameterList.LinkEdit
{
    public class LinkEditDgvCell : DataGridViewComboBoxCell
    {
        /// <summary>
        /// The grid whose Scroll event this cell is subscribed to, kept so the handler can be
        /// removed when the cell moves to another grid.
        /// </summary>
        private DataGridView scrollGrid;

        /// <summary>
        /// Base initialisation runs first so the grid's editing control exists. With a null cell
        /// value the control is left uninitialised. The cell counts as read-only when its back
        /// colour equals SystemColors.Control, and the row's Tag must hold the
        /// IDpiParameterInstance being edited.
        /// </summary>
        public override void InitializeEditingControl(int rowIndex, object initialFormattedValue, DataGridViewCellStyle dataGridViewCellStyle)
        {
            base.InitializeEditingControl(rowIndex, initialFormattedValue, dataGridViewCellStyle);
            LinkEditDgvControl ctl = this.DataGridView.EditingControl as LinkEditDgvControl;

            if (this.Value == null)
            {
                return;
            }

            ctl.ReadOnly = this.Style.BackColor == SystemColors.Control;
            ctl.Initialize((IDpiParameterInstance)this.DataGridView.Rows[this.RowIndex].Tag);
        }

        public override object ParseFormattedValue(object formattedValue, DataGridViewCellStyle cellStyle, TypeConverter formattedValueTypeConverter, TypeConverter valueTypeConverter)
        {
            if (formattedValue is LinkValue)
            {
                // A LinkValue is stored as its display text, such as "12 - name"; any other value
                // goes through the base combo box parsing.
                return ((LinkValue)formattedValue).ToString();
            }
            return base.ParseFormattedValue(formattedValue, cellStyle, formattedValueTypeConverter, valueTypeConverter);
        }

        protected override object GetValue(int rowIndex)
        {
            // Hands back a string, or null if no value is stored yet.
            object value = base.GetValue(rowIndex);
            // Turns any stored object into its ToString text before the grid sees it.
            return value == null ? null : value.ToString();
        }

        public override Type EditType
        {
            get
            {
                return typeof(LinkEditDgvControl);
            }
        }

        public override Type ValueType
        {
            get
            {
                return typeof(LinkValue);
            }
        }

        /// <summary>
        /// New rows start with a link to 0.
        /// </summary>
        public override object DefaultNewRowValue
        {
            get 
            {
                return new LinkValue(0);
            }
        }

        protected override void OnDataGridViewChanged()
        {
            base.OnDataGridViewChanged();
            // Unsubscribing from the previous grid first keeps a single handler per cell and none
            // on a grid the cell has left.
            if (scrollGrid != null)
            {
                scrollGrid.Scroll -= new ScrollEventHandler(DataGridView_Scroll);
            }
            scrollGrid = this.DataGridView;
            if (this.DataGridView.IsNotNull())
            {
                // Subscribes to the grid the cell is now in, so that scrolling closes any open
                // drop-down.
                this.DataGridView.Scroll += new ScrollEventHandler(DataGridView_Scroll);
            }
        }

        /// <summary>
        /// Acts only while the grid's current editing control is a LinkEditDgvControl.
        /// </summary>
        private void DataGridView_Scroll(object sender, ScrollEventArgs e)
        {
            if (this.DataGridView.IsNotNull())
            {
                LinkEditDgvControl ctl = this.DataGridView.EditingControl as LinkEditDgvControl;
                if (ctl != null)
                {
                    ctl.DataGridScroll();
                }
            }
        }
    }

    public class LinkEditDgvControl
        :
        UserControl, IDataGridViewEditingControl, IFilterDropDownOwner
    {
        /// <summary>
        /// The read-only state lives in the inner control, where InitializeEditingControl sets it
        /// from the cell colour.
        /// </summary>
        public bool ReadOnly
        {
            get
            {
                return linkEditControl1.IsReadOnly;
            }
            set
            {
                linkEditControl1.IsReadOnly = value;
            }
        }

        #region Constructor and initialize
        public LinkEditDgvControl()
        {
            InitializeComponent();
            linkEditControl1.Owner = this;
            linkEditControl1.ValueChanged += new EventHandler<EventArgs>(linkEditControl1_ValueChanged);
        }

        protected override void OnLeave(EventArgs e)
        {
            // Closes the drop-down's popup when focus leaves, so it does not stay open outside the
            // cell.
            this.linkEditControl1.filterDropDownBox.ClosePopup();
            base.OnLeave(e);
        }

        private void linkEditControl1_ValueChanged(object sender, EventArgs e)
        {
            // The flag plus NotifyCurrentCellDirty make the grid treat the cell as modified so the
            // chosen link is committed.
            this.EditingControlValueChanged = true;
            this.EditingControlDataGridView.NotifyCurrentCellDirty(true);
        }
        #endregion

        #region IDataGridViewEditingControl Members

        /// <summary>
        /// Cell styles are not applied; the hosted WPF control keeps its own look.
        /// </summary>
        public void ApplyCellStyleToEditingControl(DataGridViewCellStyle dataGridViewCellStyle)
        {
        }


        #region Properties
        public DataGridView EditingControlDataGridView
        {
            get;
            set;
        }

        /// <summary>
        /// The getter returns the control's current LinkValue. The setter ignores values, because
        /// the cell fills the control through Initialize instead.
        /// </summary>
        public object EditingControlFormattedValue
        {
            get
            {
                return this.linkEditControl1.Value;
            }
            set
            {
            }
        }

        public void Initialize(IDpiParameterInstance item)
        {
            linkEditControl1.Initialize(item);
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
        /// Modifiers are masked off, so each listed navigation key stays with the drop-down, plain
        /// or combined; every other key goes to the grid.
        /// </summary>
        public bool EditingControlWantsInputKey(Keys keyData, bool dataGridViewWantsInputKey)
        {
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
                    return true;
                default:
                    return false;
            }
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
        #endregion

        /// <summary>
        /// Called from LinkEditDgvCell when the grid scrolls.
        /// </summary>
        internal void DataGridScroll()
        {
            this.linkEditControl1.filterDropDownBox.ClosePopup();
        }

        /// <summary>
        /// Does nothing when the grid is not a BasicParameterDataGridView. Escape is forwarded
        /// unchanged, and Tab is forwarded with Shift added when the WPF keyboard reports Shift
        /// held; other keys are ignored.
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

        #region IFilterDropDownOwner Members

        /// <summary>
        /// True once the grid has no active editing control, meaning this control is no longer the
        /// cell's editor.
        /// </summary>
        public bool ForceClose
        {
            get 
            {
                return this.EditingControlDataGridView.EditingControl == null;
            }
        }
        #endregion

        /// <summary>
        /// When the control is not read-only, a typed character is passed to the drop-down's
        /// FocusOnTextBox so it lands in the drop-down's text box.
        /// </summary>
        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            base.OnKeyPress(e);
            if (!ReadOnly)
            {
                linkEditControl1.filterDropDownBox.FocusOnTextBox(e.KeyChar.ToString());
            }
        }

        #region Desginer Windows Forms generated code
        private IContainer components;
        /// <summary>
        /// Disposes the components container and then the base control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// Makes the WPF control the ElementHost's child; sizes and layout come from the resource
        /// file.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LinkEditDgvControl));
            this.elementHost1 = new System.Windows.Forms.Integration.ElementHost();
            this.linkEditControl1 = new BRIROTO.GUI.ParameterList.DpiParameterList.LinkEdit.LinkEditControl();
            this.SuspendLayout();
            // 
            // elementHost1
            // 
            resources.ApplyResources(this.elementHost1, "elementHost1");
            this.elementHost1.Name = "elementHost1";
            this.elementHost1.Child = this.linkEditControl1;
            // 
            // LinkEditDgvControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.Controls.Add(this.elementHost1);
            this.Name = "LinkEditDgvControl";
            this.ResumeLayout(false);

        }

        private System.Windows.Forms.Integration.ElementHost elementHost1;
        private LinkEditControl linkEditControl1;
        #endregion
    }
}
