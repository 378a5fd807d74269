/*
 * A WinForms control that edits an indirect DPI parameter value as separate slot, parameter and
 * optional bit fields, with a read-only box showing the combined text. Item must be set before
 * Value, because the Value setter reads the node, the zero text and the bit mode from the item.
 * Setting Value decodes the raw data into a DpiIndirect and pushes its fields into the up-down
 * controls. Typing in any up-down rebuilds the DpiIndirect from the three fields, converts it back
 * to raw data, validates it and raises UserChangedValue. The m_updating flag keeps these two
 * directions from feeding back into each other.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using BRIROTO.BasicObjects;
using BRIROTO.StdDrive.DPI.BasicParameters;
using BRIROTO.StdDrive.DPI.Parameters;
using ElnoVan;
using BRIROTO.DataModel;

namespace BRIROTO.GUI.ParameterEditor.DpiParameterEditor
{
    /// <summary>
    /// User control for numeric entry control for DPI indirect parameter data
    /// </summary>
    public class DpiParameterIndirectNumeric : UserControl, IDpiParamEdit
    {
        //true if currently updating values in gui controls
        private bool m_updating;
        /// <summary>
        /// Raw data being edited; a null reference makes the GUI show minimums and an empty text
        /// box.
        /// </summary>
        private DpiParameterData m_value;
        /// <summary>
        /// indirect value corresponding to m_value
        /// </summary>
        private DpiIndirect m_indValue;
        /// <summary>
        /// Set only through Item, which casts it; it supplies the node, the zero text and the
        /// validator used on every change.
        /// </summary>
        private IDpiParameterInstanceIndirect m_item;
        bool m_isReadOnly = false;
        /// <summary>
        /// Copied from the item's IsDigitalIndirect; it decides whether a bit is passed to
        /// DpiIndirect and whether the bit controls are visible.
        /// </summary>
        bool m_usesBits;

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label labelValue;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.NumericUpDown portUpDown;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.NumericUpDown parameterUpDown;
        private System.Windows.Forms.TextBox fullValueTextBox;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.NumericUpDown bitUpDown;
        private System.Windows.Forms.Label bitLabel;

        public DpiParameterIndirectNumeric()
        {
            InitializeComponent();

            // Starts as success so callers reading ErrorForCurrentValue before any value is set
            // get a result rather than null.
            ErrorForCurrentValue = ResultInfo.GetSuccessResult();

            // TextChanged fires on each keystroke as well as on programmatic value changes, so
            // every edit rebuilds the value.
            portUpDown.TextChanged += UpDown_TextChanged;
            parameterUpDown.TextChanged += UpDown_TextChanged;
            bitUpDown.TextChanged += UpDown_TextChanged;
        }

        #region Implementation of IHelpTopic

        /// <summary>
        /// get name of the help topic 
        /// </summary>
        public string HelpContext
        {
            get
            {
                // Constant key used to look up this editor's help topic.
                return "EditIndirectParameter";
            }
        }

        #endregion Implementation of IHelpTopic

        #region Implementation of IDpiParamEdit

        /// <summary>
        /// value to edit
        /// </summary>
        public DpiParameterData Value
        {
            get { return m_value; }
            set {

                m_value = value;

                //create indirect value based on value
                if (m_value.IsNull())
                    m_indValue = null;
                else
                    m_indValue = new DpiIndirect(m_item.Owner.Node, m_value.GetUIntToWrite(), m_usesBits, m_item.GetTextForZero());

                // In the designer no item or real data exists, so the GUI refresh is skipped.
                if (this.DesignMode)
                    return;

                UpdateGuiForValueChange();
            }
        }

        /// <summary>
        /// item with defaults, constraints, and allow null instructions
        /// </summary>
        public IDpiBasicParameterItem Item
        {
            get { return m_item; }
            set { 

                // The cast throws if the item is not an indirect parameter instance.
                m_item = (IDpiParameterInstanceIndirect)value;
                m_usesBits = m_item.IsDigitalIndirect;

                if (this.DesignMode)
                    return;

                bitUpDown.Visible = m_usesBits;
                bitLabel.Visible = m_usesBits;
            }
        }

        /// <summary>
        /// update the gui elements when the dpi value changes
        /// </summary>
        void UpdateGuiForValueChange()
        {
            // The flag is checked and set under a lock, then cleared in finally, so a re-entrant
            // call made while controls are being set returns at once.
            lock (this)
            {
                //exit if already updating
                if (m_updating)
                    return;

                //set flag prevent feedback
                m_updating = true;
            }

            try
            {
                // ReSharper disable ExpressionIsAlwaysNull
                if (m_value == null)
                {
                    // Setting Value raises TextChanged, which reaches UpdateValueForGuiChange and
                    // returns there because m_updating is true.
                    portUpDown.Value = portUpDown.Minimum;
                    parameterUpDown.Value = parameterUpDown.Minimum;
                    
                    bitUpDown.Value = bitUpDown.Minimum;

                    fullValueTextBox.Text = string.Empty;

                    ErrorForCurrentValue = ResultInfo.GetSuccessResult();
                    return;
                }
                // ReSharper restore ExpressionIsAlwaysNull

                //extend up down limits to accommodate the current limits
                //in cases when the current limits are out of what is expected 
                //this will happen when reading a file/topology that has a value written
                //in a different context
                portUpDown.Maximum = Math.Max(m_indValue.Slot, (ushort)15);
                // Maximum is raised before Value is assigned, because a NumericUpDown rejects a
                // Value above its Maximum; for example, parameter 12000 raises the maximum from
                // 10000 to 12000.
                parameterUpDown.Maximum = Math.Max(m_indValue.Parameter, (ushort)10000);
                bitUpDown.Maximum = Math.Max(m_indValue.Bit, (byte)31);

                //set values to display to match m_indValue
                portUpDown.Value = m_indValue.Slot;
                parameterUpDown.Value = m_indValue.Parameter;
                bitUpDown.Value = m_indValue.Bit;
                fullValueTextBox.Text = m_indValue.ToString();


                // Validation uses the item's scaled value rules, so an out-of-range stored value
                // shows an error without being changed.
                ErrorForCurrentValue = m_item.ScaledValue.Validate(m_value).ResultInfo;
      
            }
            finally
            {
                // Cleared in finally so an exception does not leave the control ignoring all later
                // updates.
                m_updating = false;
            }
        }
        /// <summary>
        /// update the value when the gui elements change
        /// </summary>
        void UpdateValueForGuiChange()
        {
            lock (this)
            {
                //exit if already updating
                if (m_updating)
                    return;

                //set flag prevent feedback
                m_updating = true;
            }

            try
            {
                //extend up-down limits, that way typing a large number doesn't result in the control
                //clamping the value
                portUpDown.Maximum = Math.Max(portUpDown.Value, 15m);
                parameterUpDown.Maximum = Math.Max(parameterUpDown.Value, 10000m);
                bitUpDown.Maximum = Math.Max(bitUpDown.Value, 31m);

                var slot = (ushort)portUpDown.Value;
                var parameter = (ushort)parameterUpDown.Value;
                // Non-digital items pass a null bit, so the bit field is ignored.
                var bit = m_usesBits ? (byte?)bitUpDown.Value : null;

                m_indValue = new DpiIndirect(m_item.Owner.Node, slot, parameter, bit, m_item.GetTextForZero());
                // m_value is taken back from the rebuilt indirect so the stored data matches what
                // the text box shows.
                m_value = m_indValue.ScaledValue.Value_Data;
                fullValueTextBox.Text = m_indValue.ToString();

                ResponseMessage<DpiParameterData> response = m_item.ScaledValue.Validate(m_value);
                ErrorForCurrentValue = response.ResultInfo;

                // Raised even when validation fails; listeners read the outcome from the response.
                ThreadInvoker.InvokeEvent(UserChangedValue, this, response);

            }
            finally
            {
                m_updating = false;
            }
        }

        /// <summary>
        /// event that signals user changed value
        /// </summary>
        public event EventHandler<ResponseMessage<DpiParameterData>> UserChangedValue;

        /// <summary>
        /// result info for current value
        /// </summary>
        public ResultInfo ErrorForCurrentValue { get; private set; }

        /// <summary>
        /// sets if the control is read only
        /// </summary>
        public bool IsReadOnly
        {
            get { 
                return m_isReadOnly;
            }
            set { 
                m_isReadOnly = value;
                portUpDown.ReadOnly = value;
                parameterUpDown.ReadOnly = value;
                bitUpDown.ReadOnly = value;

                // A zero increment makes the arrow buttons do nothing, while ReadOnly blocks
                // typing.
                portUpDown.Increment = value ? 0 : 1;
                parameterUpDown.Increment = value ? 0 : 1;
                bitUpDown.Increment = value ? 0 : 1;
            }
        }

        #endregion Implementation of IDpiParamEdit

        #region UI Event Handlers

        private void UpDown_ValueChanged(object sender, EventArgs e)
        {
            UpdateValueForGuiChange();
        }
        private void UpDown_TextChanged(object sender, EventArgs e)
        {
            UpdateValueForGuiChange();
        }
        #endregion

        /// <summary>
        /// Disposes designer components along with the control.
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
        /// Stacks label/field pairs in one column of the table: rows 0–6 hold the labels, slot,
        /// parameter and bit, and row 7 holds the combined value text box.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DpiParameterIndirectNumeric));
            this.labelValue = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.portUpDown = new System.Windows.Forms.NumericUpDown();
            this.label2 = new System.Windows.Forms.Label();
            this.parameterUpDown = new System.Windows.Forms.NumericUpDown();
            this.fullValueTextBox = new System.Windows.Forms.TextBox();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.bitUpDown = new System.Windows.Forms.NumericUpDown();
            this.bitLabel = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.portUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.parameterUpDown)).BeginInit();
            this.tableLayoutPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.bitUpDown)).BeginInit();
            this.SuspendLayout();
            // 
            // labelValue
            // 
            resources.ApplyResources(this.labelValue, "labelValue");
            this.labelValue.Name = "labelValue";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // portUpDown
            // 
            resources.ApplyResources(this.portUpDown, "portUpDown");
            this.portUpDown.Maximum = new decimal(new int[] { 15, 0, 0, 0 });
            this.portUpDown.Name = "portUpDown";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // parameterUpDown
            // 
            resources.ApplyResources(this.parameterUpDown, "parameterUpDown");
            this.parameterUpDown.Maximum = new decimal(new int[] { 10000, 0, 0, 0 });
            this.parameterUpDown.Name = "parameterUpDown";
            // 
            // fullValueTextBox
            // 
            resources.ApplyResources(this.fullValueTextBox, "fullValueTextBox");
            this.fullValueTextBox.Name = "fullValueTextBox";
            this.fullValueTextBox.ReadOnly = true;
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.labelValue, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.fullValueTextBox, 0, 7);
            this.tableLayoutPanel1.Controls.Add(this.label1, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.parameterUpDown, 0, 4);
            this.tableLayoutPanel1.Controls.Add(this.portUpDown, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.label2, 0, 3);
            this.tableLayoutPanel1.Controls.Add(this.bitUpDown, 0, 6);
            this.tableLayoutPanel1.Controls.Add(this.bitLabel, 0, 5);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // bitUpDown
            // 
            resources.ApplyResources(this.bitUpDown, "bitUpDown");
            this.bitUpDown.Maximum = new decimal(new int[] { 31, 0, 0, 0 });
            this.bitUpDown.Name = "bitUpDown";
            // 
            // bitLabel
            // 
            resources.ApplyResources(this.bitLabel, "bitLabel");
            this.bitLabel.Name = "bitLabel";
            // 
            // DpiParameterIndirectNumeric
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "DpiParameterIndirectNumeric";
            ((System.ComponentModel.ISupportInitialize)(this.portUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.parameterUpDown)).EndInit();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.bitUpDown)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
