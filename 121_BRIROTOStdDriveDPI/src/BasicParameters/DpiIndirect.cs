using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.StdDrive.DPI.Node;
using BRIROTO.StdDrive.DPI.Parameters;
using BRIROTO.StdDrive.DPI.Properties;
using ElnoVan;
using System;

namespace BRIROTO.StdDrive.DPI.BasicParameters
{
	/// <summary>
	/// Provides identification information for a parameter that has indirection.
	/// </summary>
	public class DpiIndirect
	{
		/// <summary>
		/// Provides the port/parameter determination and the offset applied to the parameter.
		/// </summary>
		private const uint ParamOffset = 10000;

		/// <summary>
		/// Provides the full conversion from Bit to Number.
		/// </summary>
		private const uint BitOffset = 100;

		/// <summary>
		/// The port number
		/// </summary>
		private ushort m_Slot;

		/// <summary>
		/// The parameter object. This is an int so that an (invalid) negative value can be used.
		/// </summary>
		private int m_Parameter;

		/// <summary>
		/// Which bit is in use
		/// </summary>
		private byte? m_Bit;

		/// <summary>
		/// The name of the parameter that this instance represents.
		/// </summary>
		private string m_Name;

		/// <summary>
		/// Gets the name of this instance.
		/// </summary>
		public override string ToString()
		{
			return m_Name;
		}

		/// <summary>
		/// Compares one <see cref="DpiIndirect"/> with another to see if they are equal.
		/// </summary>
		public override bool Equals(object obj)
		{
			DpiIndirect other = obj as DpiIndirect;
			if (ReferenceEquals(other, null))
			{
				return false;
			}
			// HasValue is compared as well as the value so that "no bit" and "bit 0" stay unequal;
			// GetHashCode hashes the same three fields.
			if (m_Slot == other.m_Slot && m_Parameter == other.m_Parameter &&
			    m_Bit.GetValueOrDefault() == other.m_Bit.GetValueOrDefault() &&
			    m_Bit.HasValue == other.m_Bit.HasValue)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Gets the hash-code for this <see cref="DpiIndirect"/>.
		/// </summary>
		public override int GetHashCode()
		{
			return IntHashAlgorithm.GetHashCode(m_Slot, m_Parameter, m_Bit);
		}

		/// <summary>
		/// Gets the internal representation of this instance.
		/// </summary>
		public KindredData<DpiParameterData> InternalValue
		{
			get
			{
				uint value = NumericValue;
				return new KindredData<DpiParameterData>(DateTime.MinValue, new DpiInteger(value), value.ToString(), value);
			}
		}

		/// <summary>
		/// Gets the internal numeric value of this instance.
		/// </summary>
		public uint NumericValue
		{
			get
			{
				// Packs as slot*10000 + parameter, e.g. slot 2, parameter 145 gives 20145; the
				// cast keeps only the low 16 bits, so an invalid instance's -1 becomes 65535.
				uint result = m_Slot * ParamOffset + (ushort)m_Parameter;
				if (m_Bit.HasValue)
				{
					// With a bit the packed value gains two decimal digits, e.g. 20145 with bit 3
					// gives 2014503; the constructor taking a uint undoes this in reverse order.
					result = result * BitOffset + m_Bit.Value;
				}
				return result;
			}
		}

		/// <summary>
		/// Gets the scaled representation of this instance.
		/// </summary>
		public KindredData<DpiParameterData> ScaledValue
		{
			get
			{
				KindredData<DpiParameterData> innerValue = InternalValue;
				byte decimalPlacesToAdd = 0;
				if (m_Bit.HasValue)
				{
					// Two decimal places turn the packed number back into slot/parameter with the
					// bit as the fraction, e.g. 2014503 shown as 20145.03.
					decimalPlacesToAdd = 2;
				}
				DpiParameterData scaledData = innerValue.Value_Data.ScaleValue(1, 1, 1, 0, decimalPlacesToAdd);
				return new KindredData<DpiParameterData>(DateTime.MinValue, scaledData, m_Name, scaledData.Value_Real, innerValue.Value_Integer);
			}
		}

		/// <summary>
		/// Gets whether a bit number is in use
		/// </summary>
		public bool BitValueIsUsed
		{
			get
			{
				return m_Bit != null;
			}
		}

		/// <summary>
		/// Gets whether this instance represents a parameter that isn't properly specified.
		/// </summary>
		/// <remarks>
		/// This is provided for when the DPI drive's indirection parameters are all zero.
		/// </remarks>
		public bool IsDisabled
		{
			get
			{
				// An invalid instance has parameter -1, so it never reports as disabled.
				return m_Slot == 0 && m_Parameter == 0;
			}
		}

		/// <summary>
		/// Gets the object that this instance refers to.
		/// </summary>
		public IDpiBasicParameterItem ParameterItem { get; private set; }

		/// <summary>
		/// Gets the port number.
		/// </summary>
		public ushort Slot
		{
			get
			{
				return m_Slot;
			}
		}

		/// <summary>
		/// Gets the parameter number.
		/// </summary>
		public ushort Parameter
		{
			get
			{
				return (ushort)m_Parameter;
			}
		}

		/// <summary>
		/// Gets the bit number, or 0 when no bit is in use.
		/// </summary>
		public byte Bit
		{
			get
			{
				if (m_Bit.HasValue)
				{
					return m_Bit.Value;
				}
				return 0;
			}
		}

		/// <summary>
		/// Gets whether this instance was created as an invalid instance.
		/// </summary>
		public bool IsInvalid
		{
			get
			{
				// Only the constructor taking a name sets a negative parameter, because every
				// other constructor takes unsigned numbers.
				return m_Parameter < 0;
			}
		}

		#region FromParameterInstance

		/// <summary>
		/// Initializes a new instance of the <see cref="DpiIndirect"/> class based on a <see cref="IDpiBasicParameterItem"/>.
		/// </summary>
		/// <param name="targetItem">The parameter object that this instance represents.</param>
		public DpiIndirect(IDpiBasicParameterItem targetItem)
			: this(targetItem, null)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DpiIndirect"/> class based on a <see cref="IDpiBasicParameterItem"/>
		/// and optional bit value.
		/// </summary>
		/// <param name="bit">Which bit to use, 0-15, or null</param>
		/// <param name="targetItem">The parameter object that this instance represents.</param>
		public DpiIndirect(IDpiBasicParameterItem targetItem, byte? bit)
		{
			if (ReferenceEquals(targetItem, null))
			{
				throw new ArgumentNullException("targetItem", "if value is 'disabled', use constructor that takes a string");
			}

			// Owner and Port must be non-null here; only targetItem itself is checked.
			m_Slot = targetItem.Owner.Port.Number;
			m_Parameter = targetItem.Number;
			m_Bit = bit;

			ParameterItem = targetItem;
			if (targetItem is IDpiDiagnosticInstance)
			{
				// In IDpiDiagnosticClass, IDpiDiagnosticInstance start at 9001,
				// unlike the parameters of IDpiParameterClass.
				m_Parameter += 9000;
			}

			// generate the name string
			m_Name = string.Format(Resources.IndirectString, m_Slot, targetItem.Name.OfflineValue.Value_Data.TrimNullWhite());
		}
		#endregion

		#region FromInts
		/// <summary>
		/// Initializes a new instance of the <see cref="DpiIndirect"/> class based on its parts.
		/// </summary>
		/// <param name="node">The node for this drive.</param>
		/// <param name="slot">The slot number (aproximately 0-63).</param>
		/// <param name="parameter">The parameter number (0-65534).</param>
		/// <param name="bit">Which bit to use, 0-15, or null</param>
		/// <param name="disabledText">The disabled text to use when all components are zero</param>
		public DpiIndirect(IDpiNode node, ushort slot, ushort parameter, byte? bit, string disabledText)
		{
			m_Slot = slot;
			m_Parameter = parameter;
			m_Bit = bit;

			CreateName(node, disabledText);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DpiIndirect"/> class based on an integer representation.
		/// </summary>
		/// <param name="node">The node for this drive.</param>
		/// <param name="value">The value stored in the parameter.</param>
		/// <param name="bitValueIsUsed">Whether the bit part of the value is in use.</param>
		/// <param name="disabledText">The disabled text to use when all components are zero</param>
		public DpiIndirect(IDpiNode node, uint value, bool bitValueIsUsed, string disabledText)
		{
			// The bit is taken off first because it occupies the lowest two digits; e.g. 2014503
			// gives bit 3, then 20145.
			if (bitValueIsUsed)
			{
				// get the portion of the value representing the bit number,
				// then remove that amount of value.
				m_Bit = (byte)(value % BitOffset);
				value /= BitOffset;
			}
			else
			{
				m_Bit = null;
			}

			// get the portion of the value representing the Param number,
			// then remove that amount of value.
			m_Parameter = (ushort)(value % ParamOffset);
			value /= ParamOffset;

			// what remains is the slot number.
			m_Slot = (ushort)value;

			// name the state based on its values
			CreateName(node, disabledText);
		}

		/// <summary>
		/// Initializes a new invalid instance of the <see cref="DpiIndirect"/> class.
		/// </summary>
		/// <param name="name">The name to use for this new instance.</param>
		public DpiIndirect(string name)
		{
			m_Slot = 0;
			m_Parameter = -1;
			m_Bit = null;
			// name must be non-null; this is the only path that leaves ParameterItem null by
			// design.
			m_Name = name.TrimNullWhite();
		}

		/// <summary>
		/// Fills-in the name string for this instance.
		/// </summary>
		/// <param name="node">The node for this drive.</param>
		/// <param name="disabledText">The disabled text to use when all components are zero</param>
		private void CreateName(IDpiNode node, string disabledText)
		{
			DpiPort port = null;
			Module moduleData;
			IDpiBasicParameters parameterSource;
			IDpiDiagnosticClass diagnosticSource;
			IDpiParameterClass parameterClass;
			IDpiBasicParameterItem targetItem;
			IDpiBasicParameterItemBit bitItem;
			// start out assuming a parameter-only technique.
			ushort offset = (ushort)m_Parameter;
			string parameterText = offset.ToString();
			string bitText = string.Empty;

			// The disabled text is used whatever the bit is, matching IsDisabled.
			if (m_Parameter == 0 && m_Slot == 0)
			{
				// all components are 0, so use the disabled text
				m_Name = disabledText.TrimNullWhite();
				return;
			}
			else if (m_Bit != null)
			{
				bitText = m_Bit.ToString();
			}

			// some things may use an internally defined version of the parameter,
			// so we need to try to locate the parameter actually used.
			if (node.IsNotNull())
			{
				// Without a node, or when the port or module data is missing, the name falls back
				// to the numeric parameter and bit text.
				port = node.GetPort(m_Slot);
			}
			if (port != null)
			{
				// we're not assuming everything is on the same port; slot 0 (main) has a different data source than others.
				if (m_Slot == 0)
				{
					// Slot 0 reads from the real module data and every other slot from the virtual
					// one.
					moduleData = port.Real;
				}
				else
				{
					moduleData = port.Virtual;
				}

				if (moduleData != null)
				{
					// 9000 itself is still treated as an ordinary parameter; only 9001 and above
					// count as diagnostic numbers.
					if (offset > 9000)
					{
						// try to retrieve it from a diagnostics instance; offset the value by what was done when storing this object.
						moduleData.Data_TryGetValue<IDpiDiagnosticClass>(out diagnosticSource);
						parameterSource = diagnosticSource;
						offset -= 9000;
					}
					else
					{
						// the old style, parameter param
						moduleData.Data_TryGetValue<IDpiParameterClass>(out parameterClass);
						parameterSource = parameterClass;
					}

					// now, for whatever source we have, try to get the parameter being used.
					if ((parameterSource != null) && parameterSource.Parameters.TryGetValue(offset, out targetItem))
					{
						ParameterItem = targetItem;
						parameterText = targetItem.Name.OfflineValue.Value_Data.TrimNullWhite();

						if (m_Bit != null)
						{
							bitItem = targetItem as IDpiBasicParameterItemBit;
							// If the item has no text for this bit, the bit number stays in the
							// name.
							if ((bitItem != null) && (bitItem.EnumValues.TryGetValue(m_Bit.Value, out string bitValue)))
							{
								bitText = bitValue.TrimNullWhite();
							}
						}

					}
				}
			}

			if (m_Bit == null)
			{
				m_Name = string.Format(Resources.IndirectString, m_Slot, parameterText);
			}
			else
			{
				m_Name = string.Format(Resources.IndirectStringWithBit, m_Slot, parameterText, bitText);
			}
		}
		#endregion
	}
}
