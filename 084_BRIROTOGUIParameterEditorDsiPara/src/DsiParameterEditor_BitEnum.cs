/*
 * Edits a 16-bit parameter value as a row of bit check boxes plus a text box that shows the same
 * value in decimal, hex or binary, chosen by three radio buttons. Assigning Item loads limits, the
 * last-read value and enum labels into the control. After that, ticking a box rebuilds the number
 * and rewrites the text, typing parses the text and re-ticks the boxes, and switching base
 * reformats the text. These paths share currentInternalValData, the value WriteValue sends, and
 * m_currentTask, which makes the change each path causes in the other control return at once
 * instead of echoing back.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Windows.Forms;

using BRIROTO.BasicObjects;
using BRIROTO.GUI.ParameterEditor.Editors.Base;
using BRIROTO.GUI.Utilities;
using BRIROTO.StdDrive.DPI;
using BRIROTO.StdDrive.DSI;
using ElnoVan;

namespace BRIROTO.GUI.ParameterEditor.DsiParameterEditor
{
    public class DsiParameterEditor_BitEnum : UserControl, IDsiParameterValueEditor
    {
        /// <summary>
        /// Guard state for re-entrancy: while any value other than None is set, every guarded entry
        /// point returns at once, so a change one path makes to the text box or check boxes does
        /// not start the opposite path.
        /// </summary>
        private enum CurrentTask
        {
            None,
            UpdatingValue,
            UpdatingText
        }

        /// <summary>
        /// Value that WriteValue sends and every reformat starts from; it is replaced only by the
        /// last read in SetParamItemInfo, by the InternalValue setter, or by an edit that both
        /// parsed and passed the range check.
        /// </summary>
        protected DsiInternalValue currentInternalValData;
        protected bool paramReadOnly;
        /// <summary>
        /// List index equals bit number: checkBoxes[0] is bit 0 (value 1) and checkBoxes[15] is bit
        /// 15 (value 32768).
        /// </summary>
        protected List<CheckBox> checkBoxes;
        protected IDsiParameterItem paramItem;
        protected bool isInternalValueFloating;
        protected bool isInternalValueSigned;
        private CurrentTask m_currentTask = CurrentTask.None;

        public DsiParameterEditor_BitEnum()
        {
            // InitializeComponent must run before CreateCheckBoxes, which reads the
            // designer-created checkBox1 to checkBox16 fields.
            InitializeComponent();
            // Set after InitializeComponent, so this size replaces any size that applying the
            // resources gave the control.
            Height = 352;
            Width = 346;

            isInternalValueFloating = false;
            isInternalValueSigned = false;

            CreateCheckBoxes(16);
        }

        public string ParameterHelp
        {
            [DebuggerStepThrough]
            get => helpIcon1.URL;
            set => helpIcon1.URL = value;
        }

        public string HelpContext => "EditBinaryParameter";

        /// <summary>
        /// Builds the bit list from the sixteen designer boxes in order, gives box i the Bit_Enum
        /// resource text formatted with i, and subscribes each box to ChkBit_CheckedChanged; the
        /// constructor calls it once, and each further call would subscribe the handler again.
        /// </summary>
        public void CreateCheckBoxes(int numberOfCheckboxes) {
            checkBoxes = new List<CheckBox>(new[] { checkBox1, checkBox2, checkBox3, checkBox4, checkBox5, checkBox6, checkBox7, checkBox8, checkBox9, checkBox10, checkBox11, checkBox12, checkBox13, checkBox14, checkBox15, checkBox16 });
            for (int i = 0; i < checkBoxes.Count; i++) {
                checkBoxes[i].Text = String.Format(Properties.Resources.Bit_Enum, i);
                checkBoxes[i].CheckedChanged += ChkBit_CheckedChanged;
            }
        }

        #region IParameterValueEditor Members

        public IDsiParameterItem Item
        {
            [DebuggerStepThrough]
            get
            {
                Debug.Assert(paramItem != null);
                return paramItem;
            }
            set
            {
                //We have to set this up before calling CheckIfReadOnly and SetParamItemInfo
                paramItem = value;
                // A read-only item disables the text box and shows the resource message beside
                // checkBox9 through infoProvider.
                paramReadOnly = CheckIfReadOnly();
                txtInternalVal.Enabled = !paramReadOnly;
                if (paramReadOnly)
                {
                    infoProvider.SetError(checkBox9, Properties.Resources.ValueEditNotChangeable);
                }
                SetParamItemInfo();

                // The help topic is the item's number, with 0x30000 added for diagnostic items, so
                // a diagnostic and a parameter with the same number get different topic ids.
                int topic = Item.Number;
                if (Item is IDsiDiagnosticItem)
                    topic += 0x30000;
                helpIcon1.TopicID = topic;
            }
        }

        /// <summary>
        /// Fills the min/max/default display from the item's scaled limits, copies the last-read
        /// internal value into currentInternalValData and sets box labels and enabling; it does not
        /// tick boxes or write the text box. If another task holds the guard, the whole load is
        /// skipped, and the finally block frees the guard even when an item property throws.
        /// </summary>
        public void SetParamItemInfo()
        {
            lock (this)
            {
                if (m_currentTask != CurrentTask.None)
                    return;
                m_currentTask = CurrentTask.UpdatingText;
            }

            try {
                IDsiParameterItem paramItemInfo = Item;
                //Default
                minMaxCtl.Default = paramItemInfo.DefaultScaledData.Value_String;
                minMaxCtl.Max = paramItemInfo.MaximumScaledData.Value_String;
                minMaxCtl.Min = paramItemInfo.MinimumScaledData.Value_String;
                currentInternalValData = paramItemInfo.InternalValue.LastRead.Value_Data;

                SetupCheckboxes();
            }
            finally {
                lock (this)
                    m_currentTask = CurrentTask.None;
            }
        }

        /// <summary>
        /// Writes val onto the boxes: Convert.ToString gives the binary digits, PadLeft makes at
        /// least 16 of them, and box i takes the character i places from the right. For val 5 the
        /// string is 0000000000000101, so boxes 0 and 2 are ticked and the rest cleared. Only boxes
        /// whose state differs are touched, so unchanged boxes raise no CheckedChanged.
        /// </summary>
        private void SetCheckBoxesCheckState(long val)
        {
            string valBits = Convert.ToString(val, 2);
            valBits = valBits.PadLeft(16, '0');

            for (int i = 0; i < valBits.Length; i++)
            {
                var valueCheckForBit = valBits.Substring(valBits.Length - 1 - i, 1) == "1";
                if (valueCheckForBit != checkBoxes[i].Checked)
                {
                    checkBoxes[i].Checked = valueCheckForBit;
                }
            }

        }

        /// <summary>
        /// Determines if a parameter item is read only,
        /// from the access flag of its descriptor.
        /// </summary>
        /// <returns>If the parameter item is read only</returns>
        public bool CheckIfReadOnly()
        {
            // If the items flag says it is read only, 
            // we believe it.
            return Item.Descriptor.ReadOnly;
        }

        /// <summary>
        /// The cast throws InvalidCastException if the item is not an IDsiParameterEnumItem. A box
        /// is enabled only when the item is writable and its bit value does not exceed the item's
        /// internal maximum: with maximum 255, bits 0 to 7 (1 to 128) are enabled and bit 8 (256)
        /// is not.
        /// </summary>
        private void SetupCheckboxes()
        {
            IDsiParameterEnumItem enumItem = (IDsiParameterEnumItem)Item;

            // With no enum entries every box keeps its Bit_Enum label and only enabling is
            // updated.
            if (enumItem.EnumList.Count == 0)
            {
                for (int i = 0; i < checkBoxes.Count; i++)
                {
                    checkBoxes[i].Enabled = (!paramReadOnly && ((1 << i) <= paramItem.MaximumInternalData.Value_Data.Value));
                }
                return;
            }

            // Enum entries label boxes by position, entry 0 naming bit 0; boxes past the last
            // entry keep their Bit_Enum label but still follow the enabling rule.
            int count = 0;
            for (; count < enumItem.EnumList.Count; count++)
            {
                checkBoxes[count].Text = enumItem.EnumList[count].Value;
                checkBoxes[count].Enabled = (!paramReadOnly && ((1 << count) <= paramItem.MaximumInternalData.Value_Data.Value));
            }

            for (; count < checkBoxes.Count; count++)
            {
                checkBoxes[count].Enabled = (!paramReadOnly && ((1 << count) <= paramItem.MaximumInternalData.Value_Data.Value));
            }
        }

        private void TxtInternalVal_TextChanged(object sender, EventArgs e)
        {
            if (DesignMode)
                return;

            // Every TextChanged, whether from typing or from code, goes through the guarded
            // update; when this class sets the text while holding the guard, the call returns
            // without parsing.
            UpdateInternalValueForTextChange();
        }

        /// <summary>
        /// Setting UpdatingValue before parsing makes the CheckedChanged events caused by
        /// SetNewCheckBoxes return at once instead of recomputing the value from half-updated
        /// boxes.
        /// </summary>
        void UpdateInternalValueForTextChange()
        {
            lock (this)
            {
                if (m_currentTask != CurrentTask.None)
                    return;
                m_currentTask = CurrentTask.UpdatingValue;
            }

            try
            {
                ProcessChangeToInternalValue(txtInternalVal.Text);
                // Raised whether or not the text parsed, after Valid has been updated to say
                // which.
                ThreadInvoker.InvokeEvent(ValueChanged, this, EventArgs.Empty);
            }
            finally
            {
                lock (this)
                    m_currentTask = CurrentTask.None;
            }
        }

        private void ChkBit_CheckedChanged(object sender, EventArgs e)
        {
            if (DesignMode)
                return;

            UpdateValueForCheckChange();
        }

        /// <summary>
        /// Holding the guard stops the TextChanged from SetValueText or SetInvalidText from parsing
        /// the text back and re-ticking boxes.
        /// </summary>
        private void UpdateValueForCheckChange()
        {
            lock (this)
            {
                if (m_currentTask != CurrentTask.None)
                    return;
                m_currentTask = CurrentTask.UpdatingValue;
            }

            try
            {
                KindredData<DsiInternalValue> newIntVal;

                // Valid stays false through both early returns below; only a value that converts
                // and is in range sets it true.
                Valid = false;
                long intVal = ConvertCheckBoxesToValue();
                // The box value goes to the item's plain TryParse as a decimal string, independent
                // of the base the radio buttons select.
                ResultInfo result = ConvertToInternal(intVal.ToString(), out newIntVal);
                if (!result.IsSuccess)
                {
                    // A failure shows the Invalid_Value resource text in the box and leaves
                    // currentInternalValData at its previous value.
                    SetInvalidText(txtInternalVal);
                    return;
                }

                result = IsValueInRange(newIntVal);
                if (!result.IsSuccess)
                {
                    SetInvalidText(txtInternalVal);
                    return;
                }

                SetCurrentInternalValueData(newIntVal);
                Valid = true;
                // The accepted value is reformatted in the selected base, so the text follows the
                // radio buttons rather than the decimal string parsed above.
                string successString = ApplyBaseFormattingToInternalValue(currentInternalValData);

                SetValueText(txtInternalVal, successString, true);
                errorProvider1.SetError(txtInternalVal, string.Empty);
            }
            finally
            {
                lock (this)
                    m_currentTask = CurrentTask.None;
                // Raised in finally, so listeners hear of every box change, including ones whose
                // value was rejected.
                ThreadInvoker.InvokeEvent(ValueChanged, this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Processes a change to the internal value text
        /// and updates the check boxes from it.
        /// </summary>
        private bool ProcessChangeToInternalValue(string newIntVal)
        {
            // Parses in the base the radio buttons select, then checks the range; only when both
            // pass are the value stored and the boxes re-ticked. A parse failure shows the
            // parser's message and a range failure the range message, both on errorProvider1
            // beside the text box, and either leaves currentInternalValData and the boxes as they
            // were.
            bool validState = true;
            try
            {
                KindredData<DsiInternalValue> newInternalValue;

                ResultInfo result = paramItem.TryParseInternal(newIntVal, Format, out newInternalValue);
                if (!result.IsSuccess)
                {
                    errorProvider1.SetError(txtInternalVal, result.ErrorMessage.Message);
                    validState = false;
                    return false;
                }

                result = IsValueInRange(newInternalValue);
                if (!result.IsSuccess)
                {
                    SetInvalidValue(result.ErrorMessage.Message);
                    validState = false;
                    return validState;
                }

                SetCurrentInternalValueData(newInternalValue);
                SetNewCheckBoxes(newInternalValue.Value_Data.Value);
                errorProvider1.SetError(txtInternalVal, string.Empty);
                return true;
            }
            finally
            {
                // Set in finally so Valid matches this call's outcome on each return path.
                Valid = validState;
            }
        }

        /// <summary>
        /// Converts the value of the check boxes to an
        /// integer value.
        /// </summary>
        /// <returns>The interger value of the check box values</returns>
        private long ConvertCheckBoxesToValue()
        {
            long val = 0;
            string bitVal = String.Empty;
            Convert.ToString(val, 2);

            // Prepending each digit puts bit 0 last: boxes 0 and 2 ticked give 0000000000000101,
            // which Convert.ToInt32 reads as 5. With sixteen boxes the result lies between 0 and
            // 65535.
            for (int i = 0; i < checkBoxes.Count; i++)
            {
                bitVal = (checkBoxes[i].Checked) ? "1" + bitVal : "0" + bitVal;
            }
            val = Convert.ToInt32(bitVal, 2);

            return val;
        }

        #region Private Methods

        /// <summary>
        /// Converts a string to an internal value.
        /// </summary>
        /// <param name="newInternalValue">The string of the new internal value.</param>
        /// <param name="internalValue">The new internal value in an object</param>
        /// <returns>True if the new value is an internal value, otherwise false.</returns>
        public ResultInfo ConvertToInternal(string newInternalValue, out KindredData<DsiInternalValue> internalValue)
        {
            // internalValue stays null unless parsing succeeds; the returned ResultInfo tells
            // which.
            internalValue = null;
            KindredData<DsiInternalValue> theInternalValue;
            ResultInfo resultInfo = null;
            IDsiParameterItem item = Item;

            resultInfo = item.InternalValue.TryParse(newInternalValue, out theInternalValue);

            if (resultInfo.IsSuccess)
            {
                internalValue = theInternalValue;
            }

            return resultInfo;
        }

        public ResultInfo IsValueInRange(KindredData<DsiInternalValue> value)
        {
            return Item.IsValueInRange(value.Value_Data);
        }

        /// <summary>
        /// Sets the currently selected internal value.  This is used when the user is
        /// modifying a parameter, so we can read far out this value is when the user
        /// decides to write it.  The internal value has to be set in all future
        /// operations, since it contains the most information about the value, other
        /// representations can be derived from the internal value.
        /// </summary>
        /// <param name="internalValue">New internal value to use</param>
        public void SetCurrentInternalValueData(object internalValue)
        {
            // The cast throws InvalidCastException for anything other than
            // KindredData<DsiInternalValue>, and only its Value_Data part is kept.
            KindredData<DsiInternalValue> parsedValue = (KindredData<DsiInternalValue>)internalValue;
            currentInternalValData = parsedValue.Value_Data;
        }

        #region Backend Manipulation Of Text Methods

        /// <summary>
        /// This is called when a value has been determined to be
        /// invalid for setting.
        /// </summary>
        /// <param name="txtBox">The textbox to set</param>
        private void SetInvalidText(TextBox txtBox)
        {
            // Text is written only when it differs, so a repeated failure raises no further
            // TextChanged; the error icon is cleared because the text itself shows the failure.
            string invalidValue = Properties.Resources.Invalid_Value;
            if (txtBox.Text != invalidValue)
            {
                txtBox.Text = invalidValue;
            }
            errorProvider1.SetError(txtBox, string.Empty);
        }

        /// <summary>
        /// Sets the invalid value error.
        /// </summary>
        /// <param name="error">The error to set</param>
        private void SetInvalidValue(string error)
        {
            errorProvider1.SetError(txtInternalVal, error);
        }

        /// <summary>
        /// Rewrites the boxes only when their current value differs from the target, so no
        /// CheckedChanged events occur when text and boxes already agree.
        /// </summary>
        private void SetNewCheckBoxes(int valueToSet) {
            long currentValue = ConvertCheckBoxesToValue();
            if (currentValue != valueToSet)
                SetCheckBoxesCheckState(valueToSet);
        }

        /// <summary>
        /// Sets the txtBox to a specific text, without
        /// updating the current value.
        /// </summary>
        /// <param name="txtBox">The textbox to be set</param>
        /// <param name="textToSet">The text that is being set</param>
        /// <param name="changesValue">If this call changes the underlying value or not</param>
        private void SetValueText(TextBox txtBox, string textToSet, bool changesValue)
        {
            // Same-value writes are skipped so no extra TextChanged is raised.
            if (txtBox.Text != textToSet)
            {
                txtBox.Text = textToSet;
            }
        }

        #endregion

        #endregion Private Methods

        private void TxtInternalVal_KeyPress(object sender, KeyPressEventArgs e)
        {
            char newChar = Convert.ToChar(e.KeyChar);
            if (!char.IsControl(newChar))
            {
                if (optHex.Checked)
                {
                    if (!char.IsLetter(newChar) &&
                        !char.IsNumber(newChar))
                    {
                        e.Handled = true;
                        return;
                    }
                }
                else if (optBin.Checked)
                {
                    if (!newChar.Equals(Convert.ToChar("0")) &&
                        !newChar.Equals(Convert.ToChar("1")))
                    {
                        e.Handled = true;
                        return;
                    }
                }
                else
                {
                    NumberFormatInfo numberInfo = new NumberFormatInfo();
                    if (!char.IsNumber(newChar))
                    {
                        if (!isInternalValueFloating)
                        {
                            e.Handled = true;
                            return;
                        }
                        else
                        {
                            if (!newChar.Equals(Convert.ToChar(numberInfo.NumberDecimalSeparator)))
                            {
                                e.Handled = true;
                                return;
                            }
                        }
                    }
                }
            }
        }

        private void OptHex_CheckedChanged(object sender, EventArgs e)
        {
            if (DesignMode)
                return;

            // CheckedChanged fires both for the radio button being cleared and for the one being
            // set; reacting only when Checked is true reformats once per switch.
            if (optHex.Checked)
            {
                UpdateTextForInternalValueChange();
            }
        }

        private void OptBin_CheckedChanged(object sender, EventArgs e)
        {
            if (DesignMode)
                return;

            if (optBin.Checked)
            {
                UpdateTextForInternalValueChange();
            }
        }

        private void OptDec_CheckedChanged(object sender, EventArgs e)
        {
            if (DesignMode)
                return;

            if (optDec.Checked)
            {
                UpdateTextForInternalValueChange();
            }
        }

        /// <summary>
        /// Holding UpdatingText means the text assignment's TextChanged raises no ValueChanged and
        /// the CheckedChanged events from re-ticking boxes do not recompute the value.
        /// </summary>
        void UpdateTextForInternalValueChange()
        {
            lock (this)
            {
                if (m_currentTask != CurrentTask.None)
                    return;
                m_currentTask = CurrentTask.UpdatingText;
            }

            try
            {
                UpdateControlsForInternalValueChange();
            }
            finally
            {
                lock (this)
                    m_currentTask = CurrentTask.None;
            }
        }

        /// <summary>
        /// With no error shown, currentInternalValData is formatted in the newly selected base and
        /// parsed back with that same base, which refreshes the boxes and Valid; for value 10,
        /// switching to hex writes its hex text and parsing that yields 10 again. With an error
        /// shown there is no accepted text to convert, so the Invalid_Value text is written and the
        /// error stays.
        /// </summary>
        private void UpdateControlsForInternalValueChange()
        {
            if (string.IsNullOrEmpty(errorProvider1.GetError(txtInternalVal)))
            {
                string internalValuesString = ApplyBaseFormattingToInternalValue(currentInternalValData);
                SetValueText(txtInternalVal, internalValuesString, false);
                ProcessChangeToInternalValue(txtInternalVal.Text);
            }
            else
            {
                txtInternalVal.Text = Properties.Resources.Invalid_Value;
            }
        }

        public string ApplyBaseFormattingToInternalValue(DsiInternalValue intValue)
        {
            return paramItem.GetFullInternalData(intValue, Format).Value_String;
        }

        /// <summary>
        /// Gets the number format selected by the radio buttons.
        /// </summary>
        public DpiParStrFormat Format
        {
            // Hex is tested before Bin and Bin before Dec; the designer starts with optDec
            // checked, so Dec is the initial base.
            get
            {
                if (optHex.Checked)
                    return DpiParStrFormat.Hex;
                if (optBin.Checked)
                    return DpiParStrFormat.Bin;
                return DpiParStrFormat.Dec;
            }
        }

        public event EventHandler<EventArgs> ValueChanged;

        /// <summary>
        /// Set only by check-box edits and text parsing; a new control starts with false.
        /// </summary>
        public bool Valid { get; private set; }

        public ResultInfo WriteValue()
        {
            // Writes currentInternalValData synchronously without consulting Valid; rejected edits
            // never reach that field, so it holds the last accepted, read or assigned value.
            return paramItem.InternalValue.SynchronousWrite(currentInternalValData).ResultInfo;
        }

        private void minMaxCtl_SelectDefault(object sender, EventArgs e)
        {
            // No guard is held here, so each box that SetCheckBoxesCheckState flips runs the full
            // check-change path on partly updated boxes and raises ValueChanged. The text
            // assignment then runs the text path, which parses the default in the selected base
            // and stores it if it is in range.
            SetCheckBoxesCheckState((long)paramItem.DefaultInternalData.Value_Integer);
            txtInternalVal.Text = ApplyBaseFormattingToInternalValue(paramItem.DefaultInternalData.Value_Data);
        }

        /// <summary>
        /// Applies a caller-supplied read-only state: checkBox9 carries the reason through
        /// infoProvider, and the boxes follow the same maximum-bit rule as SetupCheckboxes with
        /// valueReadOnly in place of the descriptor flag.
        /// </summary>
        public void SetReadOnly(bool valueReadOnly, string valueReadOnlyReason)
        {
            txtInternalVal.Enabled = !valueReadOnly;
            infoProvider.SetError(checkBox9, valueReadOnlyReason);
            minMaxCtl.SetReadOnly(valueReadOnly);
            for (int i = 0; i < checkBoxes.Count; i++) {
                checkBoxes[i].Enabled = (!valueReadOnly && ((1 << i) <= paramItem.MaximumInternalData.Value_Data.Value));
            }
        }

        public DsiInternalValue InternalValue
        {
            set
            {
                paramItem.TryConvertInternalToScaled(new KindredData<DsiInternalValue>(value), out KindredData<DsiScaledValue> scaled);
                // The value is stored, then the text is reformatted and reparsed in the current
                // base, which re-ticks the boxes without raising ValueChanged; if another update
                // holds the guard, only the stored value changes.
                currentInternalValData = value;

                UpdateTextForInternalValueChange();
            }
            get { return currentInternalValData; }
        }
        #endregion

        #region Component Designer generated code

        private IContainer components;
        public BaseParameterMinMax minMaxCtl;
        private GroupBox boxValue;
        private RadioButton optBin;
        private RadioButton optHex;
        private RadioButton optDec;
        public TextBox txtInternalVal;
        private Label lblInternalVal;
        private CheckBox checkBox16;
        private CheckBox checkBox8;
        private CheckBox checkBox15;
        private CheckBox checkBox7;
        private CheckBox checkBox14;
        private CheckBox checkBox6;
        private CheckBox checkBox13;
        private CheckBox checkBox5;
        private CheckBox checkBox12;
        private CheckBox checkBox4;
        private CheckBox checkBox11;
        private CheckBox checkBox3;
        private CheckBox checkBox10;
        private CheckBox checkBox2;
        /// <summary>
        /// Besides being bit 8, this box is where infoProvider shows read-only messages.
        /// </summary>
        private CheckBox checkBox9;
        private CheckBox checkBox1;
        private HelpIcon helpIcon1;
        /// <summary>
        /// infoProvider, set never to blink, carries read-only notes; errorProvider1 carries parse
        /// and range errors beside the text box.
        /// </summary>
        private ErrorProvider infoProvider;
        private ErrorProvider errorProvider1;

        /// <summary>
        /// The components container holds both error providers, so disposing it releases them
        /// before the base class releases the controls.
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
        /// Texts and positions come from resources; only the text box, the radio buttons and
        /// minMaxCtl.SelectDefault are wired here, while the bit boxes are wired by
        /// CreateCheckBoxes.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(DsiParameterEditor_BitEnum));
            boxValue = new GroupBox();
            helpIcon1 = new HelpIcon();
            checkBox16 = new CheckBox();
            checkBox8 = new CheckBox();
            checkBox15 = new CheckBox();
            checkBox7 = new CheckBox();
            checkBox14 = new CheckBox();
            checkBox6 = new CheckBox();
            checkBox13 = new CheckBox();
            checkBox5 = new CheckBox();
            checkBox12 = new CheckBox();
            checkBox4 = new CheckBox();
            checkBox11 = new CheckBox();
            checkBox3 = new CheckBox();
            checkBox10 = new CheckBox();
            checkBox2 = new CheckBox();
            checkBox9 = new CheckBox();
            checkBox1 = new CheckBox();
            optBin = new RadioButton();
            optHex = new RadioButton();
            optDec = new RadioButton();
            txtInternalVal = new TextBox();
            lblInternalVal = new Label();
            infoProvider = new ErrorProvider(components);
            minMaxCtl = new BaseParameterMinMax();
            errorProvider1 = new ErrorProvider(components);
            boxValue.SuspendLayout();
            ((ISupportInitialize)infoProvider).BeginInit();
            ((ISupportInitialize)errorProvider1).BeginInit();
            SuspendLayout();
            // 
            // boxValue
            // 
            boxValue.Controls.Add(helpIcon1);
            boxValue.Controls.Add(checkBox16);
            boxValue.Controls.Add(checkBox8);
            boxValue.Controls.Add(checkBox15);
            boxValue.Controls.Add(checkBox7);
            boxValue.Controls.Add(checkBox14);
            boxValue.Controls.Add(checkBox6);
            boxValue.Controls.Add(checkBox13);
            boxValue.Controls.Add(checkBox5);
            boxValue.Controls.Add(checkBox12);
            boxValue.Controls.Add(checkBox4);
            boxValue.Controls.Add(checkBox11);
            boxValue.Controls.Add(checkBox3);
            boxValue.Controls.Add(checkBox10);
            boxValue.Controls.Add(checkBox2);
            boxValue.Controls.Add(checkBox9);
            boxValue.Controls.Add(checkBox1);
            resources.ApplyResources(boxValue, "boxValue");
            boxValue.Name = "boxValue";
            boxValue.TabStop = false;
            // 
            // helpIcon1
            // 
            resources.ApplyResources(helpIcon1, "helpIcon1");
            helpIcon1.Name = "helpIcon1";
            helpIcon1.TabStop = false;
            helpIcon1.TopicID = 0;
            helpIcon1.URL = null;
            // 
            // checkBox16
            // 
            resources.ApplyResources(checkBox16, "checkBox16");
            checkBox16.Name = "checkBox16";
            checkBox16.UseVisualStyleBackColor = true;
            // 
            // checkBox8
            // 
            resources.ApplyResources(checkBox8, "checkBox8");
            checkBox8.Name = "checkBox8";
            checkBox8.UseVisualStyleBackColor = true;
            // 
            // checkBox15
            // 
            resources.ApplyResources(checkBox15, "checkBox15");
            checkBox15.Name = "checkBox15";
            checkBox15.UseVisualStyleBackColor = true;
            // 
            // checkBox7
            // 
            resources.ApplyResources(checkBox7, "checkBox7");
            checkBox7.Name = "checkBox7";
            checkBox7.UseVisualStyleBackColor = true;
            // 
            // checkBox14
            // 
            resources.ApplyResources(checkBox14, "checkBox14");
            checkBox14.Name = "checkBox14";
            checkBox14.UseVisualStyleBackColor = true;
            // 
            // checkBox6
            // 
            resources.ApplyResources(checkBox6, "checkBox6");
            checkBox6.Name = "checkBox6";
            checkBox6.UseVisualStyleBackColor = true;
            // 
            // checkBox13
            // 
            resources.ApplyResources(checkBox13, "checkBox13");
            checkBox13.Name = "checkBox13";
            checkBox13.UseVisualStyleBackColor = true;
            // 
            // checkBox5
            // 
            resources.ApplyResources(checkBox5, "checkBox5");
            checkBox5.Name = "checkBox5";
            checkBox5.UseVisualStyleBackColor = true;
            // 
            // checkBox12
            // 
            resources.ApplyResources(checkBox12, "checkBox12");
            checkBox12.Name = "checkBox12";
            checkBox12.UseVisualStyleBackColor = true;
            // 
            // checkBox4
            // 
            resources.ApplyResources(checkBox4, "checkBox4");
            checkBox4.Name = "checkBox4";
            checkBox4.UseVisualStyleBackColor = true;
            // 
            // checkBox11
            // 
            resources.ApplyResources(checkBox11, "checkBox11");
            checkBox11.Name = "checkBox11";
            checkBox11.UseVisualStyleBackColor = true;
            // 
            // checkBox3
            // 
            resources.ApplyResources(checkBox3, "checkBox3");
            checkBox3.Name = "checkBox3";
            checkBox3.UseVisualStyleBackColor = true;
            // 
            // checkBox10
            // 
            resources.ApplyResources(checkBox10, "checkBox10");
            checkBox10.Name = "checkBox10";
            checkBox10.UseVisualStyleBackColor = true;
            // 
            // checkBox2
            // 
            resources.ApplyResources(checkBox2, "checkBox2");
            checkBox2.Name = "checkBox2";
            checkBox2.UseVisualStyleBackColor = true;
            // 
            // checkBox9
            // 
            resources.ApplyResources(checkBox9, "checkBox9");
            checkBox9.Name = "checkBox9";
            checkBox9.UseVisualStyleBackColor = true;
            // 
            // checkBox1
            // 
            resources.ApplyResources(checkBox1, "checkBox1");
            checkBox1.Name = "checkBox1";
            checkBox1.UseVisualStyleBackColor = true;
            // 
            // optBin
            // 
            resources.ApplyResources(optBin, "optBin");
            optBin.Name = "optBin";
            optBin.TabStop = true;
            optBin.UseVisualStyleBackColor = true;
            optBin.CheckedChanged += new EventHandler(OptBin_CheckedChanged);
            // 
            // optHex
            // 
            resources.ApplyResources(optHex, "optHex");
            optHex.Name = "optHex";
            optHex.TabStop = true;
            optHex.UseVisualStyleBackColor = true;
            optHex.CheckedChanged += new EventHandler(OptHex_CheckedChanged);
            // 
            // optDec
            // 
            resources.ApplyResources(optDec, "optDec");
            optDec.Checked = true;
            optDec.Name = "optDec";
            optDec.TabStop = true;
            optDec.UseVisualStyleBackColor = true;
            optDec.CheckedChanged += new EventHandler(OptDec_CheckedChanged);
            // 
            // txtInternalVal
            // 
            txtInternalVal.HideSelection = false;
            resources.ApplyResources(txtInternalVal, "txtInternalVal");
            txtInternalVal.Name = "txtInternalVal";
            txtInternalVal.TextChanged += new EventHandler(TxtInternalVal_TextChanged);
            // 
            // lblInternalVal
            // 
            resources.ApplyResources(lblInternalVal, "lblInternalVal");
            lblInternalVal.Name = "lblInternalVal";
            // 
            // infoProvider
            // 
            infoProvider.BlinkStyle = ErrorBlinkStyle.NeverBlink;
            infoProvider.ContainerControl = this;
            resources.ApplyResources(infoProvider, "infoProvider");
            // 
            // minMaxCtl
            // 
            resources.ApplyResources(minMaxCtl, "minMaxCtl");
            minMaxCtl.Name = "minMaxCtl";
            minMaxCtl.SelectDefault += new EventHandler<EventArgs>(minMaxCtl_SelectDefault);
            // 
            // errorProvider1
            // 
            errorProvider1.ContainerControl = this;
            // 
            // DsiParameterEditor_BitEnum
            // 
            AutoScaleMode = AutoScaleMode.Inherit;
            Controls.Add(optBin);
            Controls.Add(optHex);
            Controls.Add(optDec);
            Controls.Add(txtInternalVal);
            Controls.Add(lblInternalVal);
            Controls.Add(minMaxCtl);
            Controls.Add(boxValue);
            Name = "DsiParameterEditor_BitEnum";
            resources.ApplyResources(this, "$this");
            boxValue.ResumeLayout(false);
            boxValue.PerformLayout();
            ((ISupportInitialize)infoProvider).EndInit();
            ((ISupportInitialize)errorProvider1).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion

    }
}
