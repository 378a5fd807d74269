/*
 * Design-time property model for a numeric entry panel device. Each property setter stores its
 * value through the base SetValue and throws with the SetValueError resource when SetValue returns
 * false. Some setters also check ranges or ask the user before changing a related limit. MaxVal,
 * MinVal and NumericKeypadType work together so that, with the integer keypad, a negative minimum
 * and a maximum above 2147483647 (Int32.MaxValue) are resolved by a prompt: either the other limit
 * is adjusted through its own setter, or the edit is dropped. DecPtPos and FieldWidth check each
 * other so the decimal places stay at least two below the field width. GetProperties passes the
 * reflected descriptors through CheckPropertiesDependency, which marks DecType and DecPtPos
 * read-only while the integer keypad is selected.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using JALROTIX.CommonLibrary.Designtime.ComponentModel;
using JALROTIX.PVcCommonLibrary.Designtime;
using ColorEditor = JALROTIX.PVcCommonLibrary.Designtime.ColorEditor;
using JALROTIX.PVcCommonLibrary.Designtime.Enumerations;
using JALROTIX.PVcCommonLibrary.Designtime.TypeConverters;

namespace JALROTIX.PanelDeviceLibrary.MetaObjects
{
    /// <summary>
    /// Property-grid object for a numeric entry device; the device control is handed to the Entry
    /// base, which supplies SetValue, the validators, UpdateRuntime and m_DevDataSvc.
    /// </summary>
    public class MONumericEntry : Entry
    {
        #region Private Member Variables

        private bool m_TouchIndicationEnabled = true;
        private uint m_TouchHighlightColor;
        private uint m_TouchHighlightWidth = 2;
        /// <summary>
        /// The default limits of plus and minus 9999999 are well inside the Int32 range, so a new
        /// object never starts in the state the integer-keypad prompts guard against.
        /// </summary>
        private double m_MaxVal = 9999999;
        private double m_MinVal = -9999999;
        private EnumDecPtType m_DecType;
        private uint m_DecPtPos;
        /// <summary>
        /// A width of 6 with zero decimal places meets the two-apart rule that DecPtPos and
        /// FieldWidth enforce on each other.
        /// </summary>
        private uint m_FieldWidth = 6;
        private EnumGroupDigits m_GroupDigits;
        private EnumNegativeNumberFormats m_NegativeNumFormats = EnumNegativeNumberFormats.AsMinus;
        private EnumKeypadType m_NumericKeypadType = EnumKeypadType.NumericKeypad;

        #endregion

        #region Constructor

        public MONumericEntry(UserControl device)
            : base(device)
        {
        }

        #endregion

        #region Public Properties

        [RuntimeProperty(Name = "TouchIndicationEnabled")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Navigation")]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "EnableTouchIndication")]
        [TypeConverter(typeof(BooleanStringConverter))]
        public bool TouchIndicationEnabled
        {
            get
            {
                return m_TouchIndicationEnabled;
            }
            set
            {
                // Every setter in this class follows this pattern: a false result from SetValue
                // becomes an exception, so the grid sees a failed edit instead of a silent no-op.
                if (!SetValue<bool>(ref m_TouchIndicationEnabled, value, "TouchIndicationEnabled"))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
            }
        }

        [RuntimeProperty(Name = "TouchHighlightColor")]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "TouchIndicationColor")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Navigation")]
        [TypeConverter(typeof(ColorConverter))]
        [Editor(typeof(ColorEditor), typeof(UITypeEditor))]
        public uint TouchHighlightColor
        {
            get
            {
                return m_TouchHighlightColor;
            }
            set
            {
                // ValidateColor runs before SetValue, so the colour is checked before anything is
                // stored.
                ValidateColor(value);
                if (!SetValue<uint>(ref m_TouchHighlightColor, value, "TouchHighlightColor"))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
            }
        }

        [RuntimeProperty(Name = "TouchHighlightWidth")]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "TouchIndicationWidth")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Navigation")]
        public uint TouchHighlightWidth
        {
            get
            {
                return m_TouchHighlightWidth;
            }
            set
            {
                // Only widths from 1 to 8 pass ValidateWholeNumber; it runs before the store.
                ValidateWholeNumber<uint>(1, 8, value);
                if (!SetValue<uint>(ref m_TouchHighlightWidth, value, "TouchHighlightWidth"))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
            }
        }

        [RuntimeProperty(Name = "MaxVal")]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "MaximumValue")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Format")]
        public double MaxVal
        {
            get
            {
                return m_MaxVal;
            }
            set
            {
                // Conflict case: integer keypad, a new maximum above Int32.MaxValue, and a minimum
                // that is still negative.
                if (m_NumericKeypadType == EnumKeypadType.IntegerKeypad && value > 2147483647 && m_MinVal < 0)
                {
                    // Answering No leaves both limits unchanged.
                    if (MessageBox.Show(PVcPanelDeviceLibStrRes.NumericEntryModifyMinVal, PVcPanelDeviceLibStrRes.Confirm, MessageBoxButtons.YesNo) == DialogResult.No)
                    {
                        return;
                    }
                    // Goes through the MinVal setter, which asks its own confirmation because the
                    // minimum is moving from negative to non-negative; a No there leaves m_MinVal
                    // negative.
                    MinVal = 0;
                    // Re-checks after the nested setter, so a refusal in the second prompt also
                    // abandons the new maximum. Example: MinVal -5, MaxVal set to 3000000000; Yes
                    // then No keeps -5 and the old maximum.
                    if (m_MinVal < 0)
                        return;
                }

                if (!SetValue<double>(ref m_MaxVal, value, "MaxVal"))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
                // Refreshes the selected devices' properties only when UpdateRuntime is set.
                if (UpdateRuntime)
                    m_DevDataSvc.RefreshSelectedPanelDevicesProperties();
            }
        }

        [RuntimeProperty(Name = "MinVal")]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "MinimumValue")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Format")]
        public double MinVal
        {
            get
            {
                return m_MinVal;
            }
            set
            {
                // Only the integer keypad ties the minimum to the maximum.
                if (m_NumericKeypadType == EnumKeypadType.IntegerKeypad)
                {
                    if (value < 0 )
                    {
                        // Example: MaxVal 9999999 is below Int32.MaxValue, so a negative minimum
                        // is accepted without a prompt.
                        if(m_MaxVal > 2147483647)
                        {
                            if (MessageBox.Show(PVcPanelDeviceLibStrRes.NumericEntryModifyMaxVal, PVcPanelDeviceLibStrRes.Confirm, MessageBoxButtons.YesNo) == DialogResult.No)
                            {
                                return;
                            }
                            // Lowering the maximum goes through the MaxVal setter; 2147483647 is
                            // not above the limit, so that setter stores it without asking.
                            MaxVal = 2147483647;
                        }
                    }
                    else if (m_MinVal < 0 && MessageBox.Show(PVcPanelDeviceLibStrRes.NumericEntryModifyMaxVal, PVcPanelDeviceLibStrRes.Confirm, MessageBoxButtons.YesNo) == DialogResult.No)
                    {   //Changing from negative to non-negative
                        // The minimum stays negative and nothing is stored.
                        return;
                    }
                }


                if (!SetValue<double>(ref m_MinVal, value, "MinVal"))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
                // Refresh is gated on UpdateRuntime, as in MaxVal.
                if (UpdateRuntime)
                    m_DevDataSvc.RefreshSelectedPanelDevicesProperties();
            }
        }

        [RuntimeProperty(Name = "DecType")]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "DecimalPoint")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Format")]
        public EnumDecPtType DecType
        {
            get
            {
                return m_DecType;
            }
            set
            {
                if (!SetValue<EnumDecPtType>(ref m_DecType, value, "DecType"))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
            }
        }

        [RuntimeProperty(Name = "DecPtPos")]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "NumberOfDecimalPlaces")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Format")]
        public uint DecPtPos
        {
            get
            {
                return m_DecPtPos;
            }
            set
            {
                // The cross-check against FieldWidth is skipped for the integer keypad and when
                // UpdateRuntime is false, for example while stored values are applied.
                if (UpdateRuntime && m_NumericKeypadType != EnumKeypadType.IntegerKeypad)
                {
                    // Both tests are needed because the operands are uint: with width 6 and value
                    // 8, 6 - 8 wraps to a huge number in C#'s default unchecked context and passes
                    // the first test, so 6 < 8 catches it. Width 6 allows at most 4 places (6 - 4
                    // = 2); 5 fails because 6 - 5 = 1.
                    if (m_FieldWidth - value < 2 || m_FieldWidth < value)
                    {
                        throw new Exception(PVcPanelDeviceLibStrRes.DecimalPointPositionMustBe2LessThanFieldWidth);
                    }
                }
                // The 0 to 7 range check runs after the cross-check, so a value can fail either
                // one.
                ValidateWholeNumber<uint>(0, 7, value);

                if (!SetValue<uint>(ref m_DecPtPos, value, "DecPtPos"))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
            }
        }

        [RuntimeProperty(Name = "FieldWidth")]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "NumericFieldWidth")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Format")]
        public uint FieldWidth
        {
            get
            {
                return m_FieldWidth;
            }
            set
            {
                // Mirror of the DecPtPos check, with the same skip conditions.
                if (UpdateRuntime && m_NumericKeypadType != EnumKeypadType.IntegerKeypad)
                {
                    // Example with DecPtPos 2: width 3 fails (3 - 2 = 1), width 4 passes; the
                    // second test covers the uint wrap when the width is below DecPtPos.
                    if (value - m_DecPtPos < 2 || value < m_DecPtPos)
                    {
                        throw new Exception(PVcPanelDeviceLibStrRes.DecimalPointPositionMustBe2LessThanFieldWidth);
                    }
                }
                // Widths outside 1 to 12 are checked by ValidateWholeNumber after the cross-check.
                ValidateWholeNumber<uint>(1, 12, value);

                if (!SetValue<uint>(ref m_FieldWidth, value, "FieldWidth"))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
            }
        }

        [RuntimeProperty(Name = "GroupDigits")]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "GroupSeparator")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Format")]
        public EnumGroupDigits GroupDigits
        {
            get
            {
                return m_GroupDigits;
            }
            set
            {
                if (!SetValue<EnumGroupDigits>(ref m_GroupDigits, value, "GroupDigits"))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
            }
        }

        /// <summary>
        /// The runtime name differs from the property name; SetValue is still given
        /// "NegativeNumFormats".
        /// </summary>
        [RuntimeProperty(Name = "DataVE.NegativeNumFormats")]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "NegativeNumberFormats")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Format")]
        public EnumNegativeNumberFormats NegativeNumFormats
        {
            get
            {
                return m_NegativeNumFormats;
            }
            set
            {
                if (!SetValue<EnumNegativeNumberFormats>(ref m_NegativeNumFormats, value, "NegativeNumFormats"))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
            }
        }

        [RuntimeProperty(Name = "KeypadType")]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "KeypadType")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Format")]
        [TypeConverter(typeof(PanelDeviceLibrary.Designtime.TypeConverters.NumericKeypadTypeEnumConverter))]
        public EnumKeypadType NumericKeypadType
        {
            get
            {
                return m_NumericKeypadType;
            }
            set
            {
                // Changing the keypad type also changes which properties CheckPropertiesDependency
                // marks read-only, so the grid is refreshed.
                // Asked only on a user's edit (UpdateRuntime set), not while stored values are
                // loaded or an undo is applied.
                if (UpdateRuntime && value == EnumKeypadType.IntegerKeypad && m_NumericKeypadType != EnumKeypadType.IntegerKeypad && m_MinVal < 0 && m_MaxVal > 2147483647)
                {
                    // On No the keypad type is not changed.
                    if (MessageBox.Show(PVcPanelDeviceLibStrRes.NumericEntryModifyMaxVal, PVcPanelDeviceLibStrRes.Confirm, MessageBoxButtons.YesNo) == DialogResult.No)
                    {
                        return;
                    }
                    // This runs while m_NumericKeypadType still holds the old type, so the MaxVal
                    // setter's integer-keypad branch does not fire and no second prompt appears.
                    MaxVal = 2147483647;
                }
                // The new type is stored only after the maximum has been lowered.
                if (!SetValue<EnumKeypadType>(ref m_NumericKeypadType, value, "NumericKeypadType"))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
                if (UpdateRuntime)
                    m_DevDataSvc.RefreshSelectedPanelDevicesProperties();
            }
        }

        #endregion

        #region Public Methods

        public override string GetComponentName()
        {
            return PVcPanelDeviceLibStrRes.MONumericEntry;
        }

        public override PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            // Passing true for noCustomTypeDesc makes TypeDescriptor reflect the class directly
            // instead of calling back into this override, which would recurse.
            return CheckPropertiesDependency(TypeDescriptor.GetProperties(this, attributes, true));
        }

        public override PropertyDescriptorCollection GetProperties()
        {
            return CheckPropertiesDependency(TypeDescriptor.GetProperties(this, true));
        }

        /// <summary>
        /// Copies every descriptor in order and replaces only DecType and DecPtPos with read-only
        /// wrappers while the integer keypad is selected, so those two cannot be edited then.
        /// </summary>
        private PropertyDescriptorCollection CheckPropertiesDependency(PropertyDescriptorCollection properties)
        {
            List<PropertyDescriptor> newProperties = new List<PropertyDescriptor>();
            foreach (PropertyDescriptor property in properties)
            {
                if (property.Name == "DecType" || property.Name == "DecPtPos")
                {
                    if (m_NumericKeypadType == EnumKeypadType.IntegerKeypad)
                    {
                        newProperties.Add(new ReadOnlyPropertyDescriptor(property));
                    }
                    else
                    {
                        newProperties.Add(property);
                    }
                }
                else
                {
                    newProperties.Add(property);
                }
            }
            // The second argument makes the returned collection read-only.
            return new PropertyDescriptorCollection(newProperties.ToArray(), true);
        }

        #endregion
    }
}
