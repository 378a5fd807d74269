/*
 * Adds enum helpers: case-insensitive parsing by name, and tests of whether two enum values share
 * set bits or are equal. The tests convert both values to an unsigned integer of a chosen width
 * with Convert.ChangeType.
 */
namespace ElnoVan
{
	#region using Directives...

	using System;
	using System.Globalization;

	#endregion

	public static class EnumHelper
	{
		public static bool TryParseValueEnum<T>(this string valueToParse, out T theEnum)where T : struct
		{
			#region Loop all values...

			// Only names are compared, with an ordinal case-insensitive match, so "red" finds Red
			// but a numeric string such as "1" never matches.
			foreach (var value in Enum.GetNames(typeof(T)))
			{
				if (value.Equals(valueToParse, StringComparison.OrdinalIgnoreCase))
				{
					theEnum = (T)Enum.Parse(typeof(T), value);

					return true;
				}
			}

			#endregion

			// No match leaves theEnum at its default value, which is 0.
			theEnum = default(T);

			return false;
		}

		#region Cast Enums For Easer Code

		public static bool IsBitSetUInt08(this Enum value, Enum bit)
		{
			#region Bits

			// A value outside the byte range, such as 256 or a negative member, makes
			// Convert.ChangeType throw instead of being truncated; the wider versions below follow
			// the same rule.
			if (((byte)Convert.ChangeType(value, typeof(byte), CultureInfo.InvariantCulture) &
				(byte)Convert.ChangeType(bit, typeof(byte), CultureInfo.InvariantCulture)) != 0) return true;

			#endregion

			return false;
		}

		/// <summary>The same test on a value already cut to 16 bits (099 DsiUploadActionButton).</summary>
		public static bool IsBitSetUInt16(this ushort value, ushort bit)
		{
			return (value & bit) != 0;
		}

		public static bool IsBitSetUInt16(this Enum value, Enum bit)
		{
			#region Bits

			if (((ushort)Convert.ChangeType(value, typeof(ushort), CultureInfo.InvariantCulture) &
				(ushort)Convert.ChangeType(bit, typeof(ushort), CultureInfo.InvariantCulture)) != 0) return true;

			#endregion

			return false;
		}

		public static bool IsBitSetUInt32(this Enum value, Enum bit)
		{
			#region Bits

			if (((uint)Convert.ChangeType(value, typeof(uint), CultureInfo.InvariantCulture) &
				(uint)Convert.ChangeType(bit, typeof(uint), CultureInfo.InvariantCulture)) != 0) return true;

			#endregion

			return false;
		}

		public static bool IsBitSetUInt64(this Enum value, Enum bit)
		{
			#region Bits

			if (((ulong)Convert.ChangeType(value, typeof(ulong), CultureInfo.InvariantCulture) &
				(ulong)Convert.ChangeType(bit, typeof(ulong), CultureInfo.InvariantCulture)) != 0) return true;

			#endregion

			return false;
		}

		/// <summary>
		/// True when value and bit share any set bit, whatever the width of the enum.
		/// </summary>
		public static bool IsBitSet(this Enum value, Enum bit)
		{
			return value.IsBitSetUInt64(bit);
		}

		/// <summary>
		/// Checks whether two enumeration values are exactly equal.
		/// </summary>
		/// <param name="toCheck">Enum value to check</param>
		/// <param name="value">Enum value to compare with</param>
		public static bool IsExactly(this Enum toCheck, Enum value)
		{
			// Only the numbers are compared, so members of different enum types with equal values
			// count as exactly equal.
			var toCheckValue = (ulong)Convert.ChangeType(toCheck, typeof(ulong), CultureInfo.InvariantCulture);
			var valueValue = (ulong)Convert.ChangeType(value, typeof(ulong), CultureInfo.InvariantCulture);

			return toCheckValue == valueValue;
		}

		public static bool HasBit(this Enum toCheck, Enum bit)
		{
			// Same test as IsBitSetUInt64: true when any bit of bit is set in toCheck, as with
			// 0b0110 and 0b0010.
			var toCheckValue = (ulong)Convert.ChangeType(toCheck, typeof(ulong), CultureInfo.InvariantCulture);
			var bitValue = (ulong)Convert.ChangeType(bit, typeof(ulong), CultureInfo.InvariantCulture);

			return (toCheckValue & bitValue) != 0;
		}

		#endregion
	}
}
