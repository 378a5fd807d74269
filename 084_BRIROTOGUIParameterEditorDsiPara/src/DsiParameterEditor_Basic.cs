/*
 * Edits one DSI parameter value through two linked text boxes: a scaled value and an internal
 * value shown in decimal, hex or binary as the radio buttons choose. Assigning Item loads the
 * default, minimum, maximum, unit and last-read internal value, and sets the read-only state. An
 * edit in either box is parsed and range-checked, stored in currentInternalValData and mirrored
 * into the other box, and the outcome sets Valid and the error icons. m_currentTask guards against
 * reentry: writing to the mirrored box raises its TextChanged, and that handler returns early
 * while a task is running. WriteValue sends currentInternalValData synchronously.
 */
using System;
using System.Windows.Forms;

using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.StdDrive.DPI;
using BRIROTO.GUI.ParameterEditor.DsiParameterEditor.Properties;
using BRIROTO.StdDrive.DSI;
using BRIROTO.GUI.Utilities;
using ElnoVan;

namespace BRIROTO.GUI.ParameterEditor.DsiParameterEditor
{
    public partial class DsiParameterEditor_Basic : UserControl, IDsiParameterValueEditor, IDsiParameterEditor
    {
        #region Public Properties

        /// <summary>
        /// Sets/Gets the URL that the Help Icon points to when clicked.
        /// </summary>
        public string ParameterHelp
        {
            get { return helpIcon1.URL; }
            set { helpIcon1.URL = value; }
        }

        /// <summary>
        /// Holds the fixed context string that the constructor assigns.
        /// </summary>
        public string HelpContext
        {
            get { return m_sHelpContext; }
        }

        #endregion

        #region Internal Members

        /// <summary>
        /// This is a member that parameter value editors will use to alter and attach more editors
        /// depending on the context of the parameter item.
        /// </summary>
        protected IDsiParameterItem paramItem;
        #endregion

        #region Events
        public event EventHandler<EventArgs> ValueChanged;
        #endregion
        /// <summary>
        /// The value WriteValue sends. It is seeded from the last read in SetParamItemInfo and
        /// replaced by accepted edits, by the InternalValue setter, and also by a parseable but
        /// out-of-range internal edit.
        /// </summary>
        protected DsiInternalValue currentInternalValData;

        protected string m_sHelpContext = "";
        /// <summary>
        /// Set and cleared under lock (this) by the three Update methods. While it is not None, any
        /// nested TextChanged or CheckedChanged that a programmatic text write raises is ignored.
        /// </summary>
        private CurrentTask m_currentTask = CurrentTask.None; //only one of these tasks can be performed at one time

        protected bool paramReadOnly = false;
        /// <summary>
        /// Computed from the descriptor's parameter type each time Item is assigned.
        /// </summary>
        protected bool isScaledValueSigned;

        /// <summary>
        /// Used to indicate whether the form has been drawn and value text has been focused
        /// </summary>
        protected bool setInitialFocus = false;

        /// <summary>
        /// Also sets the help context that HelpContext returns.
        /// </summary>
        public DsiParameterEditor_Basic()
        {
            InitializeComponent();
            m_sHelpContext = "EditValueParameter";
        }

        #region Public Properties

        /// <summary>
        /// paramItem must be stored before SetParamItemInfo runs, because that method and both
        /// checks read it through Item. When the item is read-only, both boxes are disabled and the
        /// reason shows as an info icon on the unit label. Diagnostic items have their help topic
        /// offset, so item number 5 gets topic 196613.
        /// </summary>
        public IDsiParameterItem Item
        {
            get { return paramItem; }
            set
            {
                paramItem = value;
                SetParamItemInfo();
                isScaledValueSigned = CheckIfScaledIsSigned();
                paramReadOnly = CheckIfReadOnly();

                txtInternalVal.Enabled = !(paramReadOnly);
                txtValue.Enabled = !(paramReadOnly);
                if (paramReadOnly)
                {
                    infoProvider.SetError(lblUnit, Resources.ValueEditNotChangeable);
                }

                int topicNum = Item.Number;
                if (Item is IDsiDiagnosticItem)
                {
                    topicNum += 196608;
                }
                helpIcon1.TopicID = topicNum;
            }
        }

        #endregion

        #region Public Methods
        /// <summary>
        /// Requires Item to be set. It fills only the min/max control and the unit label; the value
        /// boxes stay unchanged until an edit or an InternalValue assignment.
        /// </summary>
        public void SetParamItemInfo()
        {
            IDsiParameterItem item = Item;
            //Sets the text boxes for the display value
            minMaxCtl.Default = item.DefaultScaledData.Value_String;
            minMaxCtl.Max = item.MaximumScaledData.Value_String;
            minMaxCtl.Min = item.MinimumScaledData.Value_String;
            lblUnit.Text = item.Units.ToString();

            currentInternalValData = item.InternalValue.LastRead.Value_Data;
        }

        public bool CheckIfReadOnly()
        {
            // Read-only comes only from the item's descriptor; SetReadOnly can override the boxes
            // afterwards.
            return Item.Descriptor.ReadOnly;              
        }

        public bool CheckIfScaledIsSigned()
        {
            return Item.Descriptor.ParameterType == DsiParameterType.Signed;
        }
        #endregion

        #region UI Events
        /// <summary>
        /// Event to change the parameter value when the value text box changes.
        /// </summary>
        private void TxtValue_TextChanged(object sender, EventArgs e)
        {
            // do not return any values if we are in design mode 
            if (this.DesignMode == true)
                return;
            
            UpdateValueForTextChange();
        }
        /// <summary>
        /// If another update is already running, the method returns without parsing. This is what
        /// stops the txtValue write from ProcessChangeToInternalValue from looping back.
        /// ValueChanged is raised even when the new text is invalid.
        /// </summary>
        private void UpdateValueForTextChange()
        {
            lock (this)
            {
                if (m_currentTask != CurrentTask.None)
                {
                    return;
                }
                else
                {
                    m_currentTask = CurrentTask.UpdatingValue;
                }
            }

            try
            {
                ProcessChangeToScaledValue(txtValue.Text);
                ThreadInvoker.InvokeEvent(ValueChanged, this, EventArgs.Empty);
            }
            finally
            {
                lock (this)
                {
                    m_currentTask = CurrentTask.None;
                }
            }
        }


        /// <summary>
        /// Event to change the parameter value when the value text box changes.
        /// </summary>
        private void TxtInternalVal_TextChanged(object sender, EventArgs e)
        {
            // do not return any values if we are in design mode 
            if (this.DesignMode == true)
                return;

            UpdateInternalValueForTextChange();
        }
        /// <summary>
        /// Parses the scaled text and converts it to an internal value, then range-checks the
        /// internal value. On either failure the internal box shows the invalid marker, the message
        /// goes on txtValue, and currentInternalValData keeps its previous value. The finally block
        /// sets Valid on every exit.
        /// </summary>
        private bool ProcessChangeToScaledValue(string newScaledVal)
        {
            bool valid = true;
            try
            {
                KindredData<DsiInternalValue> intData;
                ResultInfo conversionResult;
                conversionResult = ConvertScaledToInternal(newScaledVal, out intData);

                //if input scaled value unable to be conveted to internal value
                if (!conversionResult.IsSuccess)
                {
                    SetInvalidText(txtInternalVal);
                    errorProvider1.SetError(txtValue, conversionResult.ErrorMessage.Message);
                    valid = false;
                    return false;
                }

                //if internal value is not in range display error and show that it was invalid
                conversionResult = IsValueInRange(intData);
                if (!conversionResult.IsSuccess)
                {
                    SetInvalidText(txtInternalVal);
                    errorProvider1.SetError(txtValue, conversionResult.ErrorMessage.Message);
                    valid = false;
                    return false;
                }
                //else if the converted val is in range, update the internal val text to match the internal value
                SetCurrentInternalValueData(intData);
                // Re-formats the accepted value in the selected base so the internal box matches
                // the scaled entry.
                string newVal = ApplyBaseFormattingToInternalValue(currentInternalValData);
                SetValueText(txtInternalVal, newVal);

                // Clears both boxes because an earlier failure may have left its message on either
                // one.
                errorProvider1.SetError(txtValue, string.Empty);
                errorProvider1.SetError(txtInternalVal, string.Empty);
                return true;
            }
            finally
            {
                this.Valid = valid;
            }
        }
        /// <summary>
        /// Parses the text in the base currently selected, so the same text reads differently in
        /// hex and in decimal. Unlike the scaled path, a value that parses but is out of range is
        /// still stored in currentInternalValData while Valid becomes false.
        /// </summary>
        private bool ProcessChangeToInternalValue(string newIntVal)
        {
            bool valid = true;
            try
            {
                KindredData<DsiInternalValue> intData;
                KindredData<DsiScaledValue> scaledData;
                ResultInfo conversionResult;
                conversionResult = paramItem.TryParseInternal(newIntVal, Format, out intData);
                if (!conversionResult.IsSuccess)
                {
                    SetInvalidText(txtValue);
                    errorProvider1.SetError(txtInternalVal, conversionResult.ErrorMessage.Message);
                    valid = false;
                    return false;
                }
                conversionResult = IsValueInRange(intData);
                if (!conversionResult.IsSuccess)
                {
                    SetInvalidText(txtValue);
                    errorProvider1.SetError(txtInternalVal, conversionResult.ErrorMessage.Message);
                    SetCurrentInternalValueData(intData);
                    valid = false;
                    return false;
                }

                SetCurrentInternalValueData(intData);
                // If converting back to scaled fails, the text and error icons stay as they were
                // and the method still returns true.
                if (ConvertInternalToScaled(intData, out scaledData))
                {
                    SetValueText(txtValue, scaledData.Value_String);
                    errorProvider1.SetError(txtValue, string.Empty);
                    errorProvider1.SetError(txtInternalVal, string.Empty);
                }

                return true;
            }
            finally
            {
                this.Valid = valid;
            }
        }

        /// <summary>
        /// internalValue stays null when the scaled text fails to parse, and that failure result is
        /// returned unchanged.
        /// </summary>
        public ResultInfo ConvertScaledToInternal(string newScaledValue, out KindredData<DsiInternalValue> internalValue)
        {
            internalValue = null;
            KindredData<DsiScaledValue> scaledVal;

            ResultInfo result = paramItem.ScaledValue.TryParse(newScaledValue, out scaledVal);
            if (result.IsSuccess == false)
            {
                return result;
            }
            return paramItem.TryConvertScaledToInternal(scaledVal, out internalValue);
        }

        public bool ConvertInternalToScaled(KindredData<DsiInternalValue> internalValue, out KindredData<DsiScaledValue> scaledValue)
        {
            return paramItem.TryConvertInternalToScaled(internalValue, out scaledValue).IsSuccess;
        }

        public ResultInfo IsValueInRange(KindredData<DsiInternalValue> value)
        {
            return paramItem.IsValueInRange(value);
        }

        /// <summary>
        /// Overload for scaled values that reduces the item's result to a bool.
        /// </summary>
        public bool IsValueInRange(KindredData<DsiScaledValue> value)
        {
            return this.Item.IsValueInRange(value).IsSuccess;
        }

        public void SetCurrentInternalValueData(KindredData<DsiInternalValue> internalValue)
        {
            currentInternalValData = internalValue.Value_Data;
        }

        /// <summary>
        /// Writes the text only when it differs, so no redundant TextChanged is raised. It then
        /// clears that box's error, so only the box the user edited carries the message.
        /// </summary>
        private void SetInvalidText(TextBox txtBox)
        {
            string newValue = Resources.Invalid_Value;
            if (txtBox.Text != newValue)
            {
                txtBox.Text = newValue;
            }
            errorProvider1.SetError(txtBox, string.Empty);
        }

        private void SetValueText(TextBox txtBox, string textToSet)
        {
            if (txtBox.Text != textToSet)
            {
                txtBox.Text = textToSet;
            }
        }

        /// <summary>
        /// CheckedChanged fires for the button being unchecked and for the one being checked.
        /// Acting only on the checked one re-formats once per switch.
        /// </summary>
        private void OptDecHexBin_CheckedChanged(object sender, EventArgs e)
        {
            // do not return any values if we are in design mode
            if (this.DesignMode == true)

                return;

            if ((sender as RadioButton).Checked == true)
            {
                UpdateTextForInternalValueChange();
            }
        }

        private void UpdateTextForInternalValueChange()
        {
            lock (this)
            {
                if (m_currentTask != CurrentTask.None)
                {
                    return;
                }
                else
                {
                    m_currentTask = CurrentTask.UpdatingText;
                }
            }

            try
            {
                UpdateControlsForInternalValueChange();
            }
            finally
            {
                lock (this)
                {
                    m_currentTask = CurrentTask.None;
                }
            }
        }

        /// <summary>
        /// Re-formats only when neither box has an error. For example, switching to hex with a
        /// valid value rewrites the internal box in hex, then parses it back so the scaled box and
        /// Valid are refreshed. Otherwise the box just shows the invalid marker, and the task guard
        /// stops that write from being parsed.
        /// </summary>
        private void UpdateControlsForInternalValueChange()
        {
            if (string.IsNullOrEmpty(errorProvider1.GetError(txtInternalVal)) && string.IsNullOrEmpty(errorProvider1.GetError(txtValue)))
            {
                string newVal = ApplyBaseFormattingToInternalValue(currentInternalValData);
                SetValueText(txtInternalVal, newVal);
                ProcessChangeToInternalValue(txtInternalVal.Text);
            }
            else
            {
                txtInternalVal.Text = Resources.Invalid_Value;
            }
        }

        /// <summary>
        /// Same guard as UpdateValueForTextChange, but for edits to the internal box. It blocks the
        /// txtInternalVal writes made while the scaled box is being processed.
        /// </summary>
        private void UpdateInternalValueForTextChange()
        {
            lock (this)
            {
                if (m_currentTask != CurrentTask.None)
                {
                    return;
                }
                else
                {
                    m_currentTask = CurrentTask.UpdatingValue;
                }
            }

            try
            {
                ProcessChangeToInternalValue(txtInternalVal.Text);
                ThreadInvoker.InvokeEvent(ValueChanged, this, EventArgs.Empty);
            }
            finally
            {
                lock (this)
                {
                    m_currentTask = CurrentTask.None;
                }
            }
        }

        /// <summary>
        /// Formats through the item in the selected base, so the result depends on the radio
        /// buttons at call time.
        /// </summary>
        public string ApplyBaseFormattingToInternalValue(DsiInternalValue intValue)
        {
            return paramItem.GetFullInternalData(intValue, Format).Value_String;
        }

        /// <summary>
        /// Hex and binary are checked explicitly. Any other state, including the designer default
        /// with optDec checked, gives decimal.
        /// </summary>
        public DpiParStrFormat Format
        {
            get
            {
                if (optHex.Checked == true)
                {
                    return DpiParStrFormat.Hex;
                }
                else if (optBin.Checked == true)
                {
                    return DpiParStrFormat.Binary;
                }
                else
                {
                    return DpiParStrFormat.Decimal;
                }
            }
        }

        /// <summary>
        /// Selects and focuses the value text on the first paint only; the flag stops later
        /// repaints from taking focus back.
        /// </summary>
        private void BaseParameterEditor_Basic_Paint(object sender, PaintEventArgs e)
        {
            if (setInitialFocus == false)
            {
                txtValue.Select(0, txtValue.Text.Length);
                txtValue.Focus();
                setInitialFocus = true;
            }
        }

        #endregion

        #region IDsiParameterValueEditor Members
        /// <summary>
        /// Set only in the finally blocks of the two Process methods, so it keeps its default false
        /// until a value has been processed.
        /// </summary>
        public bool Valid
        {
            get;
            private set;
        }

        /// <summary>
        /// Writes the stored internal value, not the box text, so it sends whatever the last
        /// processed edit or assignment left there.
        /// </summary>
        public ResultInfo WriteValue()
        {
            return paramItem.InternalValue.SynchronousWrite(currentInternalValData, MessagePriority.AboveNormal).ResultInfo;
        }

        #endregion

        #region IDsiParameterEditor Members
        /// <summary>
        /// Setting txtValue runs the scaled path, which fills the internal box under the guard. The
        /// next assignment then runs with the guard clear and processes the default's internal text
        /// as well.
        /// </summary>
        private void minMaxCtl_SelectDefault(object sender, EventArgs e)
        {
                bool defaultIsDifferentFromCurrent = paramItem.DefaultInternalData.Value_Data != paramItem.InternalValue.LastRead.Value_Data;
                txtValue.Text = paramItem.DefaultScaledData.Value_String;
                txtInternalVal.Text = ApplyBaseFormattingToInternalValue(paramItem.DefaultInternalData.Value_Data);
        }

        /// <summary>
        /// Overrides the read-only state that Item set: it toggles both boxes and the min/max
        /// control, and shows the given reason on the unit label.
        /// </summary>
        public void SetReadOnly(bool valueReadOnly, string valueReadOnlyReason)
        {
            txtInternalVal.Enabled = txtValue.Enabled = !(valueReadOnly);
            minMaxCtl.SetReadOnly(valueReadOnly);
            infoProvider.SetError(lblUnit, valueReadOnlyReason);
        }

        /// <summary>
        /// The setter stores the value before refreshing the boxes through the guarded update. If
        /// either box already shows an error, the internal box shows the invalid marker instead of
        /// the new value.
        /// </summary>
        public DsiInternalValue InternalValue
        {
            get
            {
                return currentInternalValData;
            }

            set
            {
                KindredData<DsiScaledValue> scaledVal;
                this.paramItem.TryConvertInternalToScaled(new KindredData<DsiInternalValue>(value), out scaledVal);
                this.currentInternalValData = value;
                UpdateTextForInternalValueChange();
            }
        }
        #endregion

        /// <summary>
        /// Only one of these may run at a time; None means a handler is free to start.
        /// </summary>
        private enum CurrentTask
        {
            None,
            UpdatingValue,
            UpdatingText
        };


    }
}
