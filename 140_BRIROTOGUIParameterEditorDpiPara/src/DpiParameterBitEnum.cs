/*
 * Shows one checkbox per bit of an 8, 16 or 32-bit hex DPI parameter and keeps a uint bit mask in
 * step with the parameter value in both directions. Setting Item rebuilds the labels and
 * checkboxes, and setting Value copies the raw value into the mask and ticks the matching boxes. A
 * click sets or clears one bit in the mask. The mask is then parsed as a binary string, validated
 * through the item's ScaledValue, stored as the new Value and reported through UserChangedValue.
 * The m_currentTask flag keeps each direction from feeding back into the other, and Item should be
 * set before Value and IsReadOnly, since rebuilt boxes start unchecked and enabled.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using BRIROTO.BasicObjects;
using BRIROTO.GUI.InfoControls.DpiInfoControls;
using BRIROTO.StdDrive.DPI.BasicParameters;
using ElnoVan;
using Conv = System.Convert;

namespace BRIROTO.GUI.ParameterEditor.DpiParameterEditor
{
    /// <summary>
    /// <see cref="UserControl"/> for 8, 16, or 32-bit DPI drive parameters that are edited bit by bit.
    /// </summary>
    public partial class DpiParameterBitEnum : UserControl, IDpiParamEdit
    {
        /// <summary>
        /// Parallel to m_checkboxes: index i holds the bit-number label for bit i.
        /// </summary>
        private List<Label> m_labels = new List<Label>{};
        /// <summary>
        /// The update that is currently in progress.
        /// </summary>
        CurrentTask m_currentTask;
        private DpiParameterData m_value;
        private IDpiBasicParameterItem m_item;
        /// <summary>
        /// Raw bit mask behind the checkboxes; seeded from Value and changed bit by bit by clicks.
        /// </summary>
        private uint m_checkedValue;
        /// <summary>
        /// Index i holds the checkbox for bit i, whose Tag is the single-bit mask 1 &lt;&lt; i.
        /// </summary>
        private List<CheckBox> m_checkboxes;
        private bool m_isReadOnly;
        public DpiParameterBitEnum()
        {
            InitializeComponent();
            m_checkboxes = new List<CheckBox>();

            // Assume no error.
            ErrorForCurrentValue = ResultInfo.GetSuccessResult();
        }
        /// <summary>
        /// Raised when the user has changed the value.
        /// </summary>
        public event EventHandler<ResponseMessage<DpiParameterData>> UserChangedValue;
        public string HelpContext
        {
            get
            {
                return "EditBinaryParameter";
            }
        }
        /// <summary>
        /// Gets or sets whether the bits can be edited.
        /// </summary>
        public bool IsReadOnly
        {
            get { return m_isReadOnly; }
            set
            {
                m_isReadOnly = value;

                IDpiBasicParameterItemBit itemBit = m_item as IDpiBasicParameterItemBit;
                bool isEnabled;
                for (int i = 0; i < m_checkboxes.Count; ++i)
                {
                    // A box is editable only when the control is not read-only and either the item
                    // has no per-bit data or AvailableBits allows that bit, looked up by mask (bit
                    // 3 uses key 8). This touches only the boxes that exist now.
                    isEnabled = !value && (object.ReferenceEquals(itemBit, null) || itemBit.AvailableBits[1 << i]);

                    m_checkboxes[i].Enabled = isEnabled;
                    m_labels[i].Enabled = isEnabled;
                }
            }
        }
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public DpiParameterData Value
        {
            get
            {
                return m_value;
            }
            set
            {
                m_value = value;
                // A null value is stored, but the previous mask is kept.
                if (!object.ReferenceEquals(value, null))
                {
                    m_checkedValue = value.GetUIntToWrite();
                }

                if (DesignMode)
                    return;

                // While checkboxes are being ticked here, the CheckedChanged handlers still update
                // the mask but do not turn it back into a new value.
                UpdateCheckBoxesForValueChange();
            }
        }
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public IDpiBasicParameterItem Item
        {
            get { return m_item; }
            set
            {
                // Item must not be null, because SetupDisplay reads its Descriptor. Old controls
                // are removed from the table and disposed before new ones are built.
                m_item = value;
                foreach (CheckBox oldCheckbox in m_checkboxes)
                {
                    tableLayoutPanel2.Controls.Remove(oldCheckbox);
                    oldCheckbox.Dispose();
                }
                foreach (Label oldLabel in m_labels)
                {
                    tableLayoutPanel2.Controls.Remove(oldLabel);
                    oldLabel.Dispose();
                }
                m_checkboxes.Clear();
                m_labels.Clear();
                SetupDisplay();
            }
        }
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public ResultInfo ErrorForCurrentValue { get; private set; }
        private void SetupDisplay()
        {
            int x = 0;
            int y = 0;

            // How many checkboxes to show.  (Bits in parameter).
            int bitsCount = 0;

            // How many boxes to show in each row.
            int boxesPerRow = 0;

            IDpiBasicParameterItemBit itemBit = m_item as IDpiBasicParameterItemBit;
            // Any other parameter type leaves bitsCount at 0, so no boxes are created.
            switch (m_item.Descriptor.ParameterType())
            {
                case DpiParameterType.Hex_8:
                    {
                        bitsCount = 8;
                        boxesPerRow = 8;
                    }
                    break;
                case DpiParameterType.Hex_16:
                    {
                        bitsCount = 16;
                        boxesPerRow = 8;
                    }
                    break;
                case DpiParameterType.Hex_32:
                    {
                        bitsCount = 32;
                        boxesPerRow = 8;
                    }
                    break;
            }

            // Each group of eight bits fills one pair of table columns, with the label on the left
            // and the checkbox on the right. For example, bit 10 gets y=1 and x=2, so its label
            // goes in column 2 and its checkbox in column 3, both in row 2.
            for (int i = 0; i < bitsCount; ++i)
            {
                if (x >= boxesPerRow)
                {
                    x = 0;
                    ++y;
                }

                Label label = new Label
                {
                    Text = i.ToString(),
                    AutoSize = true,
                    TextAlign = System.Drawing.ContentAlignment.MiddleRight,
                    Margin = new Padding(),
                    Anchor = AnchorStyles.Right
                };
                CheckBox checkbox = new CheckBox
                {
                    AutoSize = true,
                    Tag = (uint)(1 << i),
                    Text = string.Format(Properties.Resources.Bit_Enum, i),
                    Margin = new Padding(1, 1, 10, 1),
                    MinimumSize = new System.Drawing.Size(100, 0),
                    UseVisualStyleBackColor = true,
                    Anchor = AnchorStyles.Left
                };
                checkbox.CheckedChanged += checkbox_CheckedChanged;

                if (!object.ReferenceEquals(itemBit, null))
                {
                    string bitDescriptionOverride;
                    // A missing key leaves the override null, and an empty override keeps the
                    // default "Bit n" text.
                    itemBit.EnumValues.TryGetValue((byte)i, out bitDescriptionOverride);
                    if (!object.ReferenceEquals(bitDescriptionOverride, null) && bitDescriptionOverride.Length > 0)
                    {
                        checkbox.Text = bitDescriptionOverride;
                    }
                }
                m_checkboxes.Add(checkbox);
                m_labels.Add(label);
                tableLayoutPanel2.Controls.Add(label, (y * 2), x);
                tableLayoutPanel2.Controls.Add(checkbox, (y * 2) + 1, x);
                ++x;
            }
        }
        private void checkbox_CheckedChanged(object sender, EventArgs e)
        {
            if (DesignMode)
                return;

            CheckBox checkbox = sender as CheckBox;
            if (checkbox.Checked)
            {
                // With a mask of 0b1010 and Tag 4, checking gives 0b1110 and unchecking gives
                // 0b1010 again.
                m_checkedValue |= (uint)checkbox.Tag;
            }
            else
            {
                m_checkedValue &= ~(uint)checkbox.Tag;
            }

            UpdateValueForCheckBoxChange();
        }
        private void UpdateValueForCheckBoxChange()
        {
            // If the checkboxes are being ticked from a new Value, this call returns without doing
            // anything. Otherwise it claims the flag, so its own work cannot start a checkbox
            // refresh.
            lock (this)
            {
                // Prevent checkbox updating the value while the value is being updated.
                if (m_currentTask != CurrentTask.None)
                    return;

                m_currentTask = CurrentTask.UpdatingValue;
            }

            ResponseMessage<DpiParameterData> responseMessage = new ResponseMessage<DpiParameterData>(
                responseData: m_value,
                receiveTimeStamp: DateTime.MinValue);

            DpiParameterData scaledValue = null;
            try
            {
                KindredData<DpiParameterData> convertedValue;
                // The mask is turned into base-2 digits without leading zeros (5 becomes "101", 0
                // becomes "0") and parsed by the item's scaling.
                var convertResult = m_item.ScaledValue.TryParse(Conv.ToString(m_checkedValue, 2), out convertedValue);
                if (convertResult.IsSuccess)
                {
                    scaledValue = convertedValue.Value_Data;
                }

                if (convertResult.IsSuccess)
                {
                    // Validation produces a ValidateResponse, and its ResponseData replaces the
                    // parsed value.
                    responseMessage = m_item.ScaledValue.Validate(scaledValue);
                    scaledValue = ((ValidateResponse<DpiParameterData>)responseMessage).ResponseData;
                }
                else
                {
                    // If parsing fails, the response carries the failure result and null data.
                    responseMessage = new ResponseMessage<DpiParameterData>(
                        userToken: null,
                        resultInfo: convertResult,
                        responseData: scaledValue,
                        receiveTimeStamp: DateTime.UtcNow);
                }

                // After a failed parse Value becomes null, while m_checkedValue keeps the clicked
                // bits.
                m_value = scaledValue;
            }
            finally
            {
                lock (this)
                {
                    m_currentTask = CurrentTask.None;
                }
                // The error is recorded even if conversion throws. In that case it comes from the
                // initial response built around the old value.
                ErrorForCurrentValue = responseMessage.ResultInfo;
            }

            // The event is raised only after the flag is cleared and only when nothing threw. So a
            // handler that sets Value will refresh the boxes.
            ThreadInvoker.InvokeEvent(UserChangedValue, this, responseMessage);
        }
        private void UpdateCheckBoxesForValueChange()
        {
            lock (this)
            {
                // Prevent value updating the checkbox while the value is being updated.
                if (m_currentTask != CurrentTask.None)
                    return;

                m_currentTask = CurrentTask.UpdatingCheckBoxes;
            }

            try
            {
                if (!object.ReferenceEquals(m_value, null))
                {
                    UpdateCheckedBoxes();
                }
            }
            finally
            {
                lock (this)
                {
                    m_currentTask = CurrentTask.None;
                }
                // A value that comes from outside always clears any earlier error.
                ErrorForCurrentValue = ResultInfo.GetSuccessResult();
            }
        }
        private void UpdateCheckedBoxes()
        {
            uint checkboxTag;
            uint curValue = m_value.GetUIntToWrite();

            foreach (CheckBox checkbox in m_checkboxes)
            {
                checkboxTag = (uint)checkbox.Tag;
                // Each tag is a single bit, so this is a plain bit test. Setting Checked raises
                // CheckedChanged, which updates the mask but does not create a value, because the
                // flag is UpdatingCheckBoxes.
                if ((curValue & checkboxTag) == checkboxTag)
                {
                    if (!checkbox.Checked)
                    {
                        checkbox.Checked = true;
                    }
                }
                else
                {
                    checkbox.Checked = false;
                }
            }
        }
        #region Internal Enums
        /// <summary>
        /// Marks which sync direction is running, so the other direction can skip its work until it
        /// finishes.
        /// </summary>
        private enum CurrentTask
        {
            None,
            UpdatingValue,
            UpdatingCheckBoxes
        }
        #endregion Internal Enums
    }
}
