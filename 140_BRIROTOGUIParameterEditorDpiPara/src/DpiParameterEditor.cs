/*
 * Edits one drive parameter through two linked editors: a hosted control that shows the scaled
 * value and a DpiParameterInternal control that shows the internal value. When the user edits
 * either side, the matching handler converts the value through the parameter item and puts the
 * result in the other editor. It then sets the error and info indicators, records validity and
 * raises ValueChanged. ParameterItem wires both editors, fills the default, minimum and maximum,
 * and computes the help topic. EditControl must be assigned before load or before any member that
 * reads ScaledValueEdit, because that property only casts the hosted control.
 */
namespace BRIROTO.GUI.ParameterEditor.DpiParameterEditor
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    using BRIROTO.GUI.ParameterEditor.Editors.Base;
    using BRIROTO.GUI.Utilities;

    using BRIROTO.BasicObjects;
    using BRIROTO.StdDrive.DPI;
    using BRIROTO.StdDrive.DPI.BasicParameters;
    using ElnoVan;


    public class DpiParameterEditor : UserControl, IDpiParameterValueEditor, IDpiParameterEditor
    {
        #region Fields
        /// <summary>
        /// Supplies the conversions, the default, minimum and maximum data, validation and the
        /// write target. It stays null until ParameterItem is set, and most members dereference it
        /// without a check.
        /// </summary>
        private IDpiBasicParameterItem m_parameterItem;
        /// <summary>
        /// Kept so UpdateErrorsForExternalValue can show the read-only cause again while the
        /// editors are read-only.
        /// </summary>
        private string m_readOnlyCause = string.Empty;
        /// <summary>
        /// Holds the outcome of the last user edit; IsValid ignores it while the scaled editor is
        /// read-only.
        /// </summary>
        private bool m_valid;
        private Control m_paramEditControl;
        /// <summary>
        /// Re-entry flag for the InternalValue setter; a set that arrives while one is running
        /// returns without doing anything.
        /// </summary>
        private bool m_updating = false;
        /// <summary>
        /// Captured on the constructing thread; indicator updates outside the user-edit handlers
        /// are posted through it.
        /// </summary>
        private ThreadInvoker m_mainInvoker;
        /// <summary>
        /// Records which side the user edited last, so UpdateErrorsForExternalValue reports only
        /// that editor's own error. It starts true, so the first check looks at the scaled editor.
        /// </summary>
        private bool m_lastEditWasScaled = true;

        private System.ComponentModel.IContainer components;
        private BRIROTO.GUI.ParameterEditor.Editors.Base.BaseParameterMinMax minMaxControl;
        private System.Windows.Forms.ErrorProvider errorProvider1;
        protected System.Windows.Forms.GroupBox boxValue;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private BRIROTO.GUI.Utilities.HelpIcon helpIcon1;
        protected DpiParameterInternal internalValue;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private System.Windows.Forms.ErrorProvider infoProvider;
        private System.Windows.Forms.Panel scaledValuePanel;
        #endregion

        #region Constructors
        public DpiParameterEditor()
        {
            this.InitializeComponent();
            this.m_mainInvoker = ThreadInvoker.Current;
            this.IsValid = true;
        }
        #endregion

        #region Events

        #region OnLoad
        protected override void OnLoad(EventArgs e)
        {
            if (!this.DesignMode)
            {
                // Handlers are attached at load rather than in the constructor, so EditControl can
                // be assigned after construction. If it is still unset here, ScaledValueEdit is
                // null and this line throws.
                this.internalValue.UserChangedValue += new EventHandler<ResponseMessage<DpiParameterData>>(this.internalValue_UserChangedValue);
                this.ScaledValueEdit.UserChangedValue += new EventHandler<ResponseMessage<DpiParameterData>>(this.ScaledValueEdit_UserChangedValue);
            }
            base.OnLoad(e);
        }
        #endregion OnLoad

        #region EditorValueChanged
        /// <summary>
        /// On a failed scaled edit, the internal value is cleared and the message goes on the
        /// scaled panel. Otherwise the scaled value is converted to internal: success fills the
        /// internal editor, and failure clears it and shows the conversion error on it. The finally
        /// block runs on every path, including the early return, so IsValid is always updated and
        /// ValueChanged is always raised.
        /// </summary>
        private void ScaledValueEdit_UserChangedValue(object sender, ResponseMessage<DpiParameterData> e)
        {
            bool success = true;             
            this.m_lastEditWasScaled = true;
            try
            {
                if (!e.ResultInfo.IsSuccess)
                {
                    this.internalValue.Value = null;
                    success = false;
                    this.errorProvider1.SetError(this.scaledValuePanel, e.ResultInfo.ErrorMessage.Message);
                    this.errorProvider1.SetError(this.internalValue, string.Empty);
                    this.infoProvider.SetError(this.scaledValuePanel, string.Empty);
                    return;
                }

                KindredData<DpiParameterData> convertedValue;
                ResultInfo conversionResult = this.m_parameterItem.TryConvertScaledToInternal(new KindredData<DpiParameterData>(e.ResponseData), false, out convertedValue);
                if (conversionResult.IsSuccess)
                {
                    // A successful conversion can still be out of range, so the next lines show
                    // whatever the internal editor now reports for this value.
                    this.internalValue.Value = convertedValue.Value_Data;
                    this.errorProvider1.SetError(this.scaledValuePanel, string.Empty);
                    this.errorProvider1.SetError(this.internalValue, this.internalValue.ErrorForCurrentValue.ErrorMessage.Message);
                }
                else
                {
                    success = false;
                    this.internalValue.Value = null;
                    this.errorProvider1.SetError(this.scaledValuePanel, string.Empty);
                    this.errorProvider1.SetError(this.internalValue, conversionResult.ErrorMessage.Message);
                }

                // Any user edit clears the read-only info message.
                this.infoProvider.SetError(this.scaledValuePanel, string.Empty);
            }
            finally
            {
                // Validity reflects only the edit and the conversion; an error reported by
                // ErrorForCurrentValue does not make it false.
                this.IsValid = success;
                this.ValueChanged.InvokeEvent(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Mirrors the scaled handler in the other direction: internal input is converted to
        /// scaled, and each error is shown on the side it belongs to.
        /// </summary>
        private void internalValue_UserChangedValue(object sender, ResponseMessage<DpiParameterData> e)
        {
            bool success = true;
            this.m_lastEditWasScaled = false;

            try
            {
                if (!e.ResultInfo.IsSuccess)
                {
                    this.ScaledValueEdit.Value = null;
                    success = false;
                    this.errorProvider1.SetError(this.scaledValuePanel, string.Empty);
                    this.errorProvider1.SetError(this.internalValue, e.ResultInfo.ErrorMessage.Message);
                    this.infoProvider.SetError(this.scaledValuePanel, string.Empty);
                    return;
                }

                KindredData<DpiParameterData> convertedValue;
                ResultInfo conversionResult = this.m_parameterItem.TryConvertInternalToScaled(new KindredData<DpiParameterData>(e.ResponseData), false, out convertedValue);
                if (conversionResult.IsSuccess)
                {
                    this.ScaledValueEdit.Value = convertedValue.Value_Data;
                    this.errorProvider1.SetError(this.scaledValuePanel, this.ScaledValueEdit.ErrorForCurrentValue.ErrorMessage.Message);
                    this.errorProvider1.SetError(this.internalValue, string.Empty);
                }
                else
                {
                    success = false;
                    this.ScaledValueEdit.Value = null;
                    this.errorProvider1.SetError(this.scaledValuePanel, conversionResult.ErrorMessage.Message);
                    this.errorProvider1.SetError(this.internalValue, string.Empty);
                }
                this.infoProvider.SetError(this.scaledValuePanel, string.Empty);
            }
            finally
            {
                this.IsValid = success;
                this.ValueChanged.InvokeEvent(this, EventArgs.Empty);
            }
        }
        #endregion // EditorValueChanged
        #endregion Events

        #region Properties

        #region ParameterHelp
        public string ParameterHelp 
        {
            get
            {
                return this.helpIcon1.URL;
            }
            set
            {
                this.helpIcon1.URL = value;
            }
        }
        #endregion

        #region ParameterItem
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IDpiBasicParameterItem ParameterItem
        {
            get
            {
                return this.m_parameterItem;
            }
            set
            {
                if (this.DesignMode)
                {
                    return;
                }
                this.m_parameterItem = value;
                // The help topic starts from the parameter number, and Convert.ToInt16 throws if
                // that number does not fit in 16 bits. Example: number 100 on a dual-port virtual
                // device that is a diagnostic instance gives 100 + 327680 = 327780.
                int topic = Convert.ToInt16(this.m_parameterItem.Number);
                if(m_parameterItem.Owner.Port.IsDual && m_parameterItem.Owner.IsVirtualDevice)
                {
                    if(this.ParameterItem is IDpiDiagnosticInstance)
                    {
                        topic += 327680;
                    }
                    else
                    {
                        topic += 262144;
                    }
                }
                else if (this.ParameterItem is IDpiDiagnosticInstance)
                {
                    topic += 196608;
                }

                this.helpIcon1.TopicID = topic;

                // Both editors receive the item before the limits and errors below are read.
                this.internalValue.Item = value;
                this.ScaledValueEdit.Item = value;



                // Limits come from the last-read scaled data as strings; nothing is read from the
                // device here.
                this.minMaxControl.Default = value.DefaultScaledData.LastRead.Value_String;
                this.minMaxControl.Min = value.MinimumScaledData.LastRead.Value_String;
                this.minMaxControl.Max = value.MaximumScaledData.LastRead.Value_String;

                // Errors are checked against the last-read scaled value, not against what the
                // editors currently hold.
                this.UpdateErrorsForExternalValue(value.ScaledValue.LastRead.Value_Data);
            }
        }
        #endregion

        #region IsValid
        public bool IsValid
        {
            get
            {
                // A read-only editor always counts as valid, whatever the last edit left in
                // m_valid.
                if (this.ScaledValueEdit.IsReadOnly)
                {
                    return true;
                }

                return this.m_valid;
            }
            private set
            {
                this.m_valid = value;
            }
        }
        #endregion

        #region DefaultSize
        protected override Size DefaultSize
        {
            get
            {
                return new Size(256, 62);
            }
        }
        #endregion

        #region EditControl
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Control EditControl
        {
            get
            {
                return this.m_paramEditControl;
            }
            set
            {
                // The control becomes the scaled editor. It must implement IDpiParamEdit, or the
                // cast in ScaledValueEdit throws when it is used.
                this.m_paramEditControl = value;
                value.Padding = new Padding(0);
                this.scaledValuePanel.Controls.Add(this.m_paramEditControl);
            }
        }
        #endregion

        #region SetReadOnly
        /// <summary>
        /// Applies read-only to both editors and the min/max control. Indicator changes are posted
        /// through the main invoker, so they take effect later on that thread.
        /// </summary>
        public void SetReadOnly(bool readOnly, string readOnlyCause)
        {
            this.ScaledValueEdit.IsReadOnly = readOnly;
            this.internalValue.IsReadOnly = readOnly;
            this.minMaxControl.SetReadOnly(readOnly);

            this.m_readOnlyCause = readOnlyCause;
            // The cause is shown exactly as passed, whether readOnly is true or false.
            this.m_mainInvoker.BeginThreadInvoke((Action<string>)(s => this.infoProvider.SetError(this.scaledValuePanel, s)), readOnlyCause);
            if (readOnly)
            {
                this.m_mainInvoker.BeginThreadInvoke(() =>
                {
                    this.errorProvider1.SetError(this.scaledValuePanel, string.Empty);
                    this.errorProvider1.SetError(this.internalValue, string.Empty);
                });                
            }
            else
            {
                // Errors were cleared when the editors became read-only, so when they become
                // editable again only the editors that currently fail get their error shown again.
                if (!this.ScaledValueEdit.ErrorForCurrentValue.IsSuccess)
                {
                    this.m_mainInvoker.BeginThreadInvoke((Action<string>)(s => this.errorProvider1.SetError(this.scaledValuePanel, s)), this.ScaledValueEdit.ErrorForCurrentValue.ErrorMessage.Message);
                }
                if (!this.internalValue.ErrorForCurrentValue.IsSuccess)
                {
                    this.m_mainInvoker.BeginThreadInvoke((Action<string>)(s => this.errorProvider1.SetError(this.internalValue, s)), this.internalValue.ErrorForCurrentValue.ErrorMessage.Message);
                }
            }
        }
        public bool ReadOnly
        {
            get
            {
                return this.ScaledValueEdit.IsReadOnly;
            }
        }
        #endregion

        #region WriteValue
        /// <summary>
        /// Writes whatever the internal editor holds synchronously and returns the write's result.
        /// That value can be null after a failed conversion.
        /// </summary>
        public ResultInfo WriteValue()
        {
            return m_parameterItem.InternalValue.SynchronousWrite(this.internalValue.Value).ResultInfo;
        }
        #endregion

        #region InternalValue
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public DpiParameterData InternalValue
        {
            get
            {
                return this.internalValue.Value;
            }
            set
            {
                // The lock guards only the flag; the conversion and the editor updates run outside
                // it. A competing set is dropped, not queued.
                lock (this)
                {
                    if (this.m_updating)
                    {
                        return;
                    }
                    this.m_updating = true;
                }
                try
                {
                    // A value set from outside resets validity to true and does not raise
                    // ValueChanged.
                    this.IsValid = true;
                    this.internalValue.Value = value;
                    KindredData<DpiParameterData> scaledValue;
                    // The converted value is used both for the scaled editor and for the error
                    // check below.
                    this.m_parameterItem.TryConvertInternalToScaled(new KindredData<DpiParameterData>(value), false, out scaledValue);
                    this.ScaledValueEdit.Value = scaledValue.Value_Data;
                    this.UpdateErrorsForExternalValue(scaledValue.Value_Data);
                }
                finally
                {
                    lock (this)
                    {
                        this.m_updating = false;
                    }
                }
            }
        }
        #endregion


        #region ScaledValueEdit
        protected virtual IDpiParamEdit ScaledValueEdit
        {
            get
            {
                // A direct cast, so it returns null until EditControl has been assigned.
                return (IDpiParamEdit)this.m_paramEditControl;
            }
        }
        #endregion

        #region ScaledValueControl
        protected virtual Control ScaledValueControl
        {
            get
            {
                return this.m_paramEditControl;
            }
        }
        #endregion

        #endregion // Properties

        #region Methods

        #region minMaxControl_SelectDefault
        /// <summary>
        /// Loads the last-read default data into both editors. ValueChanged is raised only when
        /// isInternalDifferent is true. Errors are then checked again against the default scaled
        /// value. IsValid and m_lastEditWasScaled are not touched here, although the error check
        /// may set the latter.
        /// </summary>
        private void minMaxControl_SelectDefault(object sender, EventArgs e)
        {
            bool isInternalDifferent = this.m_parameterItem.DefaultInternalData.LastRead.Value_Data != this.ScaledValueEdit.Value;
            this.ScaledValueEdit.Value = this.m_parameterItem.DefaultScaledData.LastRead.Value_Data;
            this.internalValue.Value = this.m_parameterItem.DefaultInternalData.LastRead.Value_Data;
            if (isInternalDifferent)
            {
                this.ValueChanged.InvokeEvent(this, EventArgs.Empty);
            }
            this.UpdateErrorsForExternalValue(this.m_parameterItem.DefaultScaledData.LastRead.Value_Data);
            
        }
        #endregion // minMaxControl_SelectDefault

        #region UpdateErrorsForExternalValue
        /// <summary>
        /// Builds three messages and posts all three, so an empty message clears its indicator.
        /// When editable, the error header of the last-edited side is used first; only when neither
        /// editor reports one is the given scaled value validated by the parameter item. Example:
        /// the last edit was internal, the internal editor is fine and validation fails. Then
        /// editError gets the message, iEditError stays empty, and m_lastEditWasScaled becomes
        /// true. When read-only, only the cause is shown and both error indicators are cleared.
        /// </summary>
        private void UpdateErrorsForExternalValue(DpiParameterData scaledValue)
        {
            string editError = string.Empty;
            string iEditError = string.Empty;
            string readOnlyMessage = string.Empty;
            if (!this.ReadOnly)
            {
                if (this.m_lastEditWasScaled)
                {
                    if (!this.ScaledValueEdit.ErrorForCurrentValue.IsSuccess)
                    {
                        editError = this.ScaledValueEdit.ErrorForCurrentValue.ErrorMessage.Header;
                    }
                }
                else
                {
                    if (!this.internalValue.ErrorForCurrentValue.IsSuccess)
                    {
                        iEditError = this.internalValue.ErrorForCurrentValue.ErrorMessage.Header;
                    }
                }
                if (editError == string.Empty && iEditError == string.Empty)
                {
                    ValidateResponse<DpiParameterData> validate = this.m_parameterItem.ScaledValue.Validate(scaledValue);
                    if (!validate.ResultInfo.IsSuccess)
                    {
                        // A validation failure is shown on the scaled side, so later checks treat
                        // the scaled editor as the one last edited.
                        this.m_lastEditWasScaled = true;
                        editError = validate.ResultInfo.ErrorMessage.Message;
                    }
                }
            }
            else 
            {
                readOnlyMessage = this.m_readOnlyCause;
            }
            // Posted through the invoker so the indicators are set on the thread captured at
            // construction.
            this.m_mainInvoker.BeginThreadInvoke((Action<string>)(s => this.infoProvider.SetError(this.scaledValuePanel, s)), readOnlyMessage);
            this.m_mainInvoker.BeginThreadInvoke((Action<string>)(s => this.errorProvider1.SetError(this.scaledValuePanel, s)), editError);
            this.m_mainInvoker.BeginThreadInvoke((Action<string>)(s => this.errorProvider1.SetError(this.internalValue, s)), iEditError);
        }
        #endregion//UpdateErrorsForExternalValue

        #region Dispose.
        protected override void Dispose(bool disposing)
        {
            // components holds both error providers, so disposing it disposes them.
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region InitializeComponent
        /// <summary>
        /// The group box's inner table puts the scaled panel and the help icon in its first row and
        /// the internal editor across its second row. The outer table places the min/max control
        /// below the group box. Both error providers are bound to this control, and the info
        /// provider never blinks.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DpiParameterEditor));
            this.errorProvider1 = new System.Windows.Forms.ErrorProvider(this.components);
            this.helpIcon1 = new BRIROTO.GUI.Utilities.HelpIcon();
            this.boxValue = new System.Windows.Forms.GroupBox();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.scaledValuePanel = new System.Windows.Forms.Panel();
            this.minMaxControl = new BRIROTO.GUI.ParameterEditor.Editors.Base.BaseParameterMinMax();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.infoProvider = new System.Windows.Forms.ErrorProvider(this.components);
            this.internalValue = new BRIROTO.GUI.ParameterEditor.DpiParameterEditor.DpiParameterInternal();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).BeginInit();
            this.boxValue.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.infoProvider)).BeginInit();
            this.SuspendLayout();
            // 
            // errorProvider1
            // 
            this.errorProvider1.ContainerControl = this;
            // 
            // helpIcon1
            // 
            resources.ApplyResources(this.helpIcon1, "helpIcon1");
            this.helpIcon1.Name = "helpIcon1";
            this.helpIcon1.TopicID = 0;
            this.helpIcon1.URL = null;
            // 
            // boxValue
            // 
            resources.ApplyResources(this.boxValue, "boxValue");
            this.boxValue.BackColor = System.Drawing.SystemColors.Control;
            this.boxValue.Controls.Add(this.tableLayoutPanel1);
            this.boxValue.Name = "boxValue";
            this.boxValue.TabStop = false;
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.BackColor = System.Drawing.SystemColors.Control;
            this.tableLayoutPanel1.Controls.Add(this.helpIcon1, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.internalValue, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.scaledValuePanel, 0, 0);
            this.tableLayoutPanel1.MinimumSize = new System.Drawing.Size(321, 90);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // scaledValuePanel
            // 
            resources.ApplyResources(this.scaledValuePanel, "scaledValuePanel");
            this.scaledValuePanel.Name = "scaledValuePanel";
            // 
            // minMaxControl
            // 
            resources.ApplyResources(this.minMaxControl, "minMaxControl");
            this.minMaxControl.MinimumSize = new System.Drawing.Size(321, 90);
            this.minMaxControl.Name = "minMaxControl";
            this.minMaxControl.SelectDefault += new System.EventHandler<System.EventArgs>(this.minMaxControl_SelectDefault);
            // 
            // tableLayoutPanel2
            // 
            resources.ApplyResources(this.tableLayoutPanel2, "tableLayoutPanel2");
            this.tableLayoutPanel2.BackColor = System.Drawing.SystemColors.Control;
            this.tableLayoutPanel2.Controls.Add(this.boxValue, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this.minMaxControl, 0, 1);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            // 
            // infoProvider
            // 
            this.infoProvider.BlinkStyle = System.Windows.Forms.ErrorBlinkStyle.NeverBlink;
            this.infoProvider.ContainerControl = this;
            resources.ApplyResources(this.infoProvider, "infoProvider");
            // 
            // internalValue
            // 
            resources.ApplyResources(this.internalValue, "internalValue");
            this.tableLayoutPanel1.SetColumnSpan(this.internalValue, 2);
            this.internalValue.Name = "internalValue";
            // 
            // DpiParameterEditor
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.tableLayoutPanel2);
            this.Name = "DpiParameterEditor";
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).EndInit();
            this.boxValue.ResumeLayout(false);
            this.boxValue.PerformLayout();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.infoProvider)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion


        #endregion  // Methods

        #region IDpiParameterEditor Members

        /// <summary>
        /// Raised after every user edit in either editor, and by the default selection when the
        /// values differ. Setting InternalValue or ParameterItem does not raise it.
        /// </summary>
        public event EventHandler<EventArgs> ValueChanged;

        #endregion     
    }
}
