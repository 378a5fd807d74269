/*
 * Design-time property model for a numeric increment/decrement panel device. Each setter stores
 * through the base SetValue and throws with the SetValueError resource when SetValue returns
 * false. DataType governs DecPtPos. Only with DataType Hex are DecPtPos and FieldWidth checked
 * against each other, and only then does CheckPropertiesDependency leave DecPtPos editable;
 * otherwise it wraps DecPtPos in a read-only descriptor. A DataType change refreshes the selected
 * devices' properties so the grid picks up that change. The limits and step sizes are stored
 * without cross-checks.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using JALROTIX.CommonLibrary.Designtime.ComponentModel;
using JALROTIX.PVcCommonLibrary.Designtime;
using JALROTIX.PVcCommonLibrary.Designtime.Enumerations;
using JALROTIX.PVcCommonLibrary.Designtime.TypeConverters;

namespace JALROTIX.PanelDeviceLibrary.MetaObjects
{
    /// <summary>
    /// Property-grid object for an increment/decrement device; the device control goes to the Entry
    /// base, which supplies SetValue, ValidateWholeNumber, UpdateRuntime and m_DevDataSvc.
    /// </summary>
    public class MONumericIncrDecr : Entry
    {
        #region Private Member Variables

        /// <summary>
        /// The default Hex value makes DecPtPos editable and cross-checked on a new object.
        /// </summary>
        private EnumDEDataType m_DataType = EnumDEDataType.Hex;
        private double m_MaxVal = 9999999;
        private double m_MinVal = -9999999;
        private uint m_DecPtPos;
        /// <summary>
        /// A width of 6 with zero decimal places meets the two-apart rule checked in DecPtPos and
        /// FieldWidth.
        /// </summary>
        private uint m_FieldWidth = 6;
        private EnumGroupDigits m_GroupDigits;
        private EnumNegativeNumberFormats m_NegativeNumFormats = EnumNegativeNumberFormats.AsMinus;
        /// <summary>
        /// Step defaults of 10 and 5; no setter validates them or compares them with each other or
        /// with the limits.
        /// </summary>
        private double m_CoarseStep = 10;
        private double m_FineStep = 5;
        private bool m_MaxMinVal;
        private bool m_Wrap;

        #endregion

        #region Constructor

        public MONumericIncrDecr(UserControl device)
            : base(device)
        {
        }

        #endregion

        #region Public Properties

        [RuntimeProperty(Name = "DataType")]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "DataType")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Format")]
        public EnumDEDataType DataType
        {
            get
            {
                return m_DataType;
            }
            set
            {
                // A false result from SetValue becomes an exception; every setter here uses this
                // pattern.
                if (!SetValue<EnumDEDataType>(ref m_DataType, value, "DataType"))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
                // Refreshing matters here because DataType decides whether
                // CheckPropertiesDependency shows DecPtPos as read-only.
                if (UpdateRuntime)
                    m_DevDataSvc.RefreshSelectedPanelDevicesProperties();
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
                // No range or ordering check against MinVal is made here, so the maximum may be
                // set below the minimum.
                if (!SetValue<double>(ref m_MaxVal, value, "MaxVal"))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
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
                if (!SetValue<double>(ref m_MinVal, value, "MinVal"))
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
                // The cross-check with FieldWidth runs only for Hex and only when UpdateRuntime is
                // set.
                if(UpdateRuntime && m_DataType == EnumDEDataType.Hex)
                {
                    // Both comparisons are needed with uint: with width 6 and value 9, 6 - 9 wraps
                    // to a large value in the default unchecked context and slips past the first
                    // test, so 6 < 9 rejects it. With width 6, 4 places pass and 5 fail.
                    if (m_FieldWidth - value < 2 || m_FieldWidth < value)
                    {
                        throw new Exception(PVcPanelDeviceLibStrRes.DecimalPointPositionMustBe2LessThanFieldWidth);
                    }
                }

                // After the cross-check, values outside 0 to 7 are checked by ValidateWholeNumber.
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
                // Same conditions as the DecPtPos check, seen from the width side.
                if (UpdateRuntime && m_DataType == EnumDEDataType.Hex)
                {
                    // Example with DecPtPos 3: width 4 fails (4 - 3 = 1), width 5 passes.
                    if (value - m_DecPtPos < 2 || value < m_DecPtPos)
                    {
                        throw new Exception(PVcPanelDeviceLibStrRes.DecimalPointPositionMustBe2LessThanFieldWidth);
                    }
                }
                // The width range is 1 to 12.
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

        [RuntimeProperty(Name = "CoarseStep")]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "CoarseStep")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Format")]
        public double CoarseStep
        {
            get
            {
                return m_CoarseStep;
            }
            set
            {
                if (!SetValue<double>(ref m_CoarseStep, value, "CoarseStep"))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
            }
        }

        [RuntimeProperty(Name = "FineStep")]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "FineStep")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Format")]
        public double FineStep
        {
            get
            {
                return m_FineStep;
            }
            set
            {
                // Stored as given, like CoarseStep; zero or negative steps are not rejected here.
                if (!SetValue<double>(ref m_FineStep, value, "FineStep"))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
            }
        }

        [RuntimeProperty(Name = "MaxMinVal")]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "HomeEndMode")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Format")]
        [TypeConverter(typeof(BooleanStringConverter))]
        public bool MaxMinVal
        {
            get
            {
                return m_MaxMinVal;
            }
            set
            {
                // Plain flag with a string converter for the grid; nothing else in this class
                // reads it.
                if (!SetValue<bool>(ref m_MaxMinVal, value, "MaxMinVal"))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
            }
        }

        [RuntimeProperty(Name = "Wrap")]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "WrapMode")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Format")]
        [TypeConverter(typeof(BooleanStringConverter))]
        public bool Wrap
        {
            get
            {
                return m_Wrap;
            }
            set
            {
                // Stored without interaction with the limits or steps.
                if (!SetValue<bool>(ref m_Wrap, value, "Wrap"))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
            }
        }

        #endregion

        #region Public Methods

        public override string GetComponentName()
        {
            return PVcPanelDeviceLibStrRes.MONumericIncrDecr;
        }

        public override PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            // noCustomTypeDesc is true so the reflection does not call back into this override.
            return CheckPropertiesDependency(TypeDescriptor.GetProperties(this, attributes, true));
        }

        public override PropertyDescriptorCollection GetProperties()
        {
            return CheckPropertiesDependency(TypeDescriptor.GetProperties(this, true));
        }

        /// <summary>
        /// Copies the descriptors in order and wraps only DecPtPos in a read-only descriptor when
        /// DataType is not Hex.
        /// </summary>
        private PropertyDescriptorCollection CheckPropertiesDependency(PropertyDescriptorCollection properties)
        {
            List<PropertyDescriptor> newProperties = new List<PropertyDescriptor>();
            foreach (PropertyDescriptor property in properties)
            {
                if (property.Name == "DecPtPos")
                {
                    if (m_DataType == EnumDEDataType.Hex)
                    {
                        newProperties.Add(property);
                    }
                    else
                    {
                        newProperties.Add(new ReadOnlyPropertyDescriptor(property));
                    }
                }
                else
                {
                    newProperties.Add(property);
                }
            }
            // The collection is built read-only.
            return new PropertyDescriptorCollection(newProperties.ToArray(), true);
        }


        #endregion
    }
}
