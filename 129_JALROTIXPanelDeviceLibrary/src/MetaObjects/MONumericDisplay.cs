/*
 * Holds the format and connection settings of a numeric display on a panel and validates each
 * change as it is set. Every setter passes the new value to SetValue along with the property name
 * and throws SetValueError if SetValue returns false. The FieldWidth and
 * NumDigitsAfterDecimalPoint setters check each value against the other, so the field always keeps
 * at least two positions in front of the decimal places. Because of this, callers must change the
 * two values in the right order. For example, raising the decimal places from 0 to 5 while the
 * width is 6 fails, so widen the field to 7 first.
 */
namespace JALROTIX.PanelDeviceLibrary.MetaObjects
{
	using System;
	using System.ComponentModel;
	using JALROTIX.CommonLibrary.Designtime.ComponentModel;

	/// <summary>
	/// Numeric Display MetaObject Class
	/// </summary>
	public class MONumericDisplay : JALROTIX.PanelDeviceLibrary.MetaObjects.TextDisplay
	{
		/// <summary>
		/// MONumericDisplay constructor
		/// </summary>
		/// <param name="device">User control display panel which contains this meta object</param>
		public MONumericDisplay(System.Windows.Forms.UserControl device) : base (device)
		{
		}

		#region Private Fields

		/// <summary>
		/// The defaults of width 6 and no decimal places meet the rule that width minus decimal
		/// places is at least 2.
		/// </summary>
		private uint m_FieldWidth = 6;
		private uint m_NumDigitsAfterDecimalPoint = 0;
		private JALROTIX.PVcCommonLibrary.Designtime.Enumerations.EnumGroupDigits m_GroupDigits = JALROTIX.PVcCommonLibrary.Designtime.Enumerations.EnumGroupDigits.egdNone;
		private JALROTIX.PVcCommonLibrary.Designtime.Enumerations.EnumFillType m_FillType = JALROTIX.PVcCommonLibrary.Designtime.Enumerations.EnumFillType.fillZerosNonSignificant;
		private JALROTIX.PVcCommonLibrary.Designtime.Enumerations.EnumNegativeNumberFormats m_NegativeNumFormats = JALROTIX.PVcCommonLibrary.Designtime.Enumerations.EnumNegativeNumberFormats.nnfMinusBefore;
		private string m_ReadTag = string.Empty;
		private string m_VisibilityTag = string.Empty;
		#endregion

		#region "Properties"

		[RuntimePropertyAttribute(Name = "FieldWidth")]
		[CategoryExAttribute(typeof(PVcPanelDeviceLibStrRes), "Format")]
		[DisplayNameExAttribute(typeof(PVcPanelDeviceLibStrRes), "NumberOfDigits")]
		public uint FieldWidth
		{
			get { return m_FieldWidth; }
			set
			{
				// Both values are uint, so the subtraction wraps when value is below the decimal
				// places. For example, value 1 with 2 decimal places gives 4294967295, which is
				// not below 2, and the second test catches that case. Value 3 with 2 decimal
				// places gives 1, which is below 2 and throws.
				if (((value - m_NumDigitsAfterDecimalPoint) < 2) || (value < m_NumDigitsAfterDecimalPoint))
				{
					throw new Exception(PVcPanelDeviceLibStrRes.DisplayNumberDecimalPointPositionMustBe2LessThanFieldWidth);
				}

				// The width rule is checked before this call, so an invalid width relative to the
				// decimal places is reported with the decimal-point message even if it is also out
				// of range.
				ValidateWholeNumber(1u, 12u, value);

				// The field is only assigned through SetValue, so a failed set throws here instead
				// of returning quietly.
				if (!SetValue(ref m_FieldWidth, value, "FieldWidth"))
				{
					throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
				}
			}
		}

		[RuntimePropertyAttribute(Name = "NumDigitsAfterDecimalPoint")]
		[CategoryExAttribute(typeof(PVcPanelDeviceLibStrRes), "Format")]
		[DisplayNameExAttribute(typeof(PVcPanelDeviceLibStrRes), "NumberOfDecimalPlaces")]
		public uint NumDigitsAfterDecimalPoint
		{
			get
			{
				return m_NumDigitsAfterDecimalPoint;
			}
			set
			{
				// This mirrors the FieldWidth test from the other side. With width 6, a value of 5
				// gives 1 and throws, and a value of 7 wraps and is caught by the second test.
				if (((m_FieldWidth - value) < 2) || (m_FieldWidth < value))
				{
					throw new Exception(PVcPanelDeviceLibStrRes.DisplayNumberDecimalPointPositionMustBe2LessThanFieldWidth);
				}

				// Any value that passes the width rule still has to pass this call with the bounds
				// 0 and 7.
				ValidateWholeNumber(0u, 7u, value);

				if (!SetValue(ref m_NumDigitsAfterDecimalPoint, value, "NumDigitsAfterDecimalPoint"))
				{
					throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
				}
			}
		}

		[CategoryExAttribute(typeof(PVcPanelDeviceLibStrRes), "Format")]
		[RuntimePropertyAttribute(Name = "FillType")]
		[DisplayNameExAttribute(typeof(PVcPanelDeviceLibStrRes), "FillWith")]
		public JALROTIX.PVcCommonLibrary.Designtime.Enumerations.EnumFillType FillType
		{
			get { return m_FillType; }
			set
			{
				if (!SetValue(ref m_FillType, value, "FillType"))
				{
					throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
				}
			}
		}

		[CategoryExAttribute(typeof(PVcPanelDeviceLibStrRes), "Format")]
		[RuntimePropertyAttribute(Name = "GroupDigits")]
		[DisplayNameExAttribute(typeof(PVcPanelDeviceLibStrRes), "GroupSeparator")]
		public JALROTIX.PVcCommonLibrary.Designtime.Enumerations.EnumGroupDigits GroupDigits
		{
			get { return m_GroupDigits; }
			set
			{
				if (!SetValue(ref m_GroupDigits, value, "GroupDigits"))
				{
					throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
				}
			}
		}

		[CategoryExAttribute(typeof(PVcPanelDeviceLibStrRes), "Format")]
		[RuntimePropertyAttribute(Name = "NegativeNumFormats")]
		[DisplayNameExAttribute(typeof(PVcPanelDeviceLibStrRes), "NegativeNumberFormats")]
		public JALROTIX.PVcCommonLibrary.Designtime.Enumerations.EnumNegativeNumberFormats NegativeNumFormats
		{
			get { return m_NegativeNumFormats; }
			set
			{
				if (!SetValue(ref m_NegativeNumFormats, value, "NegativeNumFormats"))
				{
					throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
				}
			}
		}

		[TypeConverter(typeof(JALROTIX.PanelDeviceLibrary.Designtime.TypeConverters.TagConverter))]
		[CategoryExAttribute(typeof(PVcPanelDeviceLibStrRes), "Connections")]
		[RuntimePropertyAttribute(Name = "ReadTag")]
		[DisplayNameExAttribute(typeof(PVcPanelDeviceLibStrRes), "ReadTag")]
		public string ReadTag
		{
			get { return m_ReadTag; }
			set
			{
				if (!SetValue(ref m_ReadTag, value, "ReadTag"))
				{
					throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
				}
			}
		}

		[TypeConverter(typeof(JALROTIX.PanelDeviceLibrary.Designtime.TypeConverters.TagConverter))]
		[CategoryExAttribute(typeof(PVcPanelDeviceLibStrRes), "Connections")]
		[RuntimePropertyAttribute(Name = "Visible..snk")]
		[DisplayNameExAttribute(typeof(PVcPanelDeviceLibStrRes), "VisibilityTag")]
		public string VisibilityTag
		{
			get { return m_VisibilityTag; }
			set
			{
				if (!SetValue(ref m_VisibilityTag, value, "VisibilityTag"))
				{
					throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
				}
			}
		}

		#endregion

		/// <summary>
		/// Returns resource string for MetaObject name
		/// </summary>
		/// <returns>Resource string defined for MetaObject name</returns>
		public override string GetComponentName()
		{
			// The display name comes from the resource class, not from the type name.
			return PVcPanelDeviceLibStrRes.MONumericDisplay;
		}
	}
}
