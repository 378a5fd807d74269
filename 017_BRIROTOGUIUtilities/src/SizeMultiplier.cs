/*
 * WPF value converter that scales a bound number by a factor taken from the converter parameter
 * and divides by it on the way back. The parameter is parsed with the invariant culture, so "1.5"
 * reads the same under any UI culture. Each branch matches the boxed value's exact runtime type
 * and returns that same type. Any other value, null included, yields a boxed int 1 whatever
 * targetType asks for.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace BRIROTO.GUI.Utilities
{
	public class SizeMultiplier : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			double multiplicator = System.Convert.ToDouble(parameter, CultureInfo.InvariantCulture);

			if (value is double)
			{
				double val = (double)value;
				return val * multiplicator;
			}

			// Integer types are multiplied as double and cast back, which truncates toward zero:
			// an int 5 with parameter "1.5" gives 7.5, returned as 7.
			if (value is byte)
			{
				byte val = (byte)value;
				return (byte)(val * multiplicator);
			}

			if (value is sbyte)
			{
				sbyte val = (sbyte)value;
				return (sbyte)(val * multiplicator);
			}

			if (value is ushort)
			{
				ushort val = (ushort)value;
				return (ushort)(val * multiplicator);
			}

			if (value is short)
			{
				short val = (short)value;
				return (short)(val * multiplicator);
			}

			if (value is uint)
			{
				uint val = (uint)value;
				return (uint)(val * multiplicator);
			}

			if (value is int)
			{
				int val = (int)value;
				return (int)(val * multiplicator);
			}

			if (value is ulong)
			{
				ulong val = (ulong)value;
				return (ulong)(val * multiplicator);
			}

			if (value is long)
			{
				long val = (long)value;
				return (long)(val * multiplicator);
			}

			if (value is float)
			{
				float val = (float)value;
				return (float)(val * multiplicator);
			}

			// The factor is cast to decimal for this branch, and that cast throws
			// OverflowException if the factor is NaN, infinite or outside decimal's range.
			if (value is decimal)
			{
				decimal val = (decimal)value;
				return val * (decimal)multiplicator;
			}
			return 1;
		}

		/// <summary>
		/// Mirrors Convert by dividing instead of multiplying. Truncation means integers need not
		/// round-trip: 7 back through factor 1.5 gives 4.67, returned as 4, not the original 5.
		/// </summary>
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			double multiplicator = System.Convert.ToDouble(parameter, CultureInfo.InvariantCulture);

			if (value is double)
			{
				double val = (double)value;
				return val / multiplicator;
			}

			if (value is byte)
			{
				byte val = (byte)value;
				return (byte)(val / multiplicator);
			}

			if (value is sbyte)
			{
				sbyte val = (sbyte)value;
				return (sbyte)(val / multiplicator);
			}

			if (value is ushort)
			{
				ushort val = (ushort)value;
				return (ushort)(val / multiplicator);
			}

			if (value is short)
			{
				short val = (short)value;
				return (short)(val / multiplicator);
			}

			if (value is uint)
			{
				uint val = (uint)value;
				return (uint)(val / multiplicator);
			}

			if (value is int)
			{
				int val = (int)value;
				return (int)(val / multiplicator);
			}

			if (value is ulong)
			{
				ulong val = (ulong)value;
				return (ulong)(val / multiplicator);
			}

			if (value is long)
			{
				long val = (long)value;
				return (long)(val / multiplicator);
			}

			if (value is float)
			{
				float val = (float)value;
				return (float)(val / multiplicator);
			}

			if (value is decimal)
			{
				decimal val = (decimal)value;
				return val / (decimal)multiplicator;
			}
			return 1;
		}
	}
}
