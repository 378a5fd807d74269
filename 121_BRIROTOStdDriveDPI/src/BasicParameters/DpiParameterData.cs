/*
 * Defines the abstract DPI parameter value and the factory that turns raw bytes and a descriptor
 * into the matching concrete kind. Create reads the type code from the descriptor and builds a
 * DpiInvalid, DpiBitArray, DpiInteger, DpiChar or DpiReal. Diagnostic descriptors are cast to
 * parameter descriptors before this happens. Subclasses supply scaling, byte encoding, printing
 * and the numeric views that the explicit IKindredHelper members forward to. Equality is defined
 * as Compare returning zero.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using log4net;

using BRIROTO.BasicObjects;
using BRIROTO.DataModel;

namespace BRIROTO.StdDrive.DPI.BasicParameters {

	[DebuggerDisplay("{DebuggerDisplayString,nq}")]
	public abstract class DpiParameterData : BaseMultiTypeValue<DpiParameterData>, IKindredHelper {
		/// <summary>
		/// Applies the base, multiplier, divisor and offset factors and the decimal places to
		/// produce a scaled value; TryUnscaleValue goes the other way and can fail.
		/// </summary>
		public abstract DpiParameterData ScaleValue(ushort baseScale, ushort multScale, ushort divScale, short offsetScale, byte decimalPlaces);
		public abstract ResultInfo TryUnscaleValue(ushort baseScale, ushort multScale, ushort divScale, short offsetScale, byte decimalPlaces, out DpiParameterData unscaledValue);

		public abstract byte[] GetBytesToWrite();
		public abstract uint GetUIntToWrite();
		public abstract double GetValueAsDouble();

		

		/// <summary>
		/// Returns 1 byte for Bool_8, Byte and Char, 2 for Bool_16 and Int16, and 4 for Bool_32,
		/// Int32 and Single. Any other type, Invalid included, falls back to 1, whereas the
		/// descriptor-based GetDataSize extension returns 0 for these.
		/// </summary>
		public static byte GetDataSize(DpiParameterType type) {
			switch (type) {
				case DpiParameterType.Bool_8:		// Bool_ (8-bit)
				case DpiParameterType.Byte:		// Byte
				case DpiParameterType.Char:		// Char
					return 1;
				case DpiParameterType.Bool_16:		// Bool_ (16-bit)
				case DpiParameterType.Int16:		// Int16
					return 2;
				case DpiParameterType.Bool_32:		// Bool_ (32-bit)
				case DpiParameterType.Int32:		// Int32
				case DpiParameterType.Single:		// Real
					return 4;
				default:
					return 1;
			}
		}

		public DpiParameterType DataType {
			// The base class stores the type as a uint, which is the value the constructor passes
			// it, so the cast recovers the enum.
			get { return (DpiParameterType)CurrentBaseType; }
		}

		public bool IsInternal { get; private set; }
		public bool IsSigned { get; private set; }

		public byte DataSize { get; protected set; }


		static protected ILog Logger = LogManager.GetLogger(typeof(DpiParameterData));

		internal DpiParameterData(DpiParameterType dataType, byte dataSize, bool isInternal, bool isSigned) 
			: base((uint)dataType) {

			DataSize = dataSize;
			IsInternal = isInternal;
			IsSigned = isSigned;
		} // constructor

		/// <summary>
		/// Casting to ushort or short asks the subclass for its scaler, which matches the ushort
		/// factors and the short offset that ScaleValue takes.
		/// </summary>
		public static explicit operator ushort(DpiParameterData value) {
			return value.GetGeometricScaler();
		} // ushort
		public static explicit operator short(DpiParameterData value) {
			return value.GetArithmaticScaler();
		} // short

		
		protected abstract ushort GetGeometricScaler();
		protected abstract short GetArithmaticScaler();

		/// <summary>
		/// Sealed so that every subclass parses through the culture-taking overload, whose result
		/// is returned unchanged.
		/// </summary>
		public sealed override ResultInfo TryCreateFromString(string value, out DpiParameterData result) {
			// Use the current culture.
			var firstAttempt = TryCreateFromString(value, CultureInfo.CurrentCulture, out result);
			return firstAttempt;
		} // TryCreateFromString

		#region IKindredHelper Members

		/// <summary>
		/// The explicit interface members forward to protected abstract members, so subclasses
		/// implement them without exposing them publicly.
		/// </summary>
		DataUsage IKindredHelper.DataUsage {
			get { return DataUsage; }
		}

		protected abstract DataUsage DataUsage { get; }

		string IKindredHelper.GetPrintedValue(decimal value) {
			return GetPrintedValue(value);
		}

		string IKindredHelper.GetPrintedValue(double value) {
			return GetPrintedValue(value);
		}

		protected abstract string GetPrintedValue(decimal value);
		protected abstract string GetPrintedValue(double value);

		double IKindredHelper.Value_Real {
			get { return Value_Real; }
		}

		public abstract double Value_Real { get; }

		decimal IKindredHelper.Value_Integer {
			get { return Value_Integer; }
		}

		public abstract decimal Value_Integer { get; }

		#endregion

		[EditorBrowsable(EditorBrowsableState.Never)]
		public abstract string DebuggerDisplayString { get; }
		
		/// <summary>
		/// Because equality rests on Compare, subclasses must make GetHashCode give equal hashes
		/// for values that compare as zero.
		/// </summary>
		protected override bool Equal(DpiParameterData other) {
			return Compare(other) == 0;
		} // Equal

		public abstract override int GetHashCode();

		/// <summary>
		/// BitConverter produces the bytes in the machine's byte order, and they are then decoded
		/// from index 0 by the byte-array overload.
		/// </summary>
		public static DpiParameterData Create(uint data, DpiParameterDescriptor descriptor) {
			return Create(BitConverter.GetBytes(data), 0, descriptor);
		}

		// A diagnostic item's descriptor keeps its type, sign and decimal bits where a parameter's does.
		public static DpiParameterData Create(uint data, Diagnostics.DpiDiagnosticDescriptor descriptor) {
			return Create(data, (DpiParameterDescriptor)descriptor);
		}

		public static DpiParameterData Create(byte[] data, int startIndex, Diagnostics.DpiDiagnosticDescriptor descriptor) {
			return Create(data, startIndex, (DpiParameterDescriptor)descriptor);
		}

		/// <summary>
		/// Boolean types become bit arrays and integer widths share DpiInteger. A type outside the
		/// switch throws ArgumentException, which the descriptor-based ParameterType never
		/// produces.
		/// </summary>
		public static DpiParameterData Create(byte[] data, int startIndex, DpiParameterDescriptor descriptor) {
			var type = descriptor.ParameterType();

			switch (type) {
				case DpiParameterType.Invalid:
					return new DpiInvalid(true);
				case DpiParameterType.Bool_8:
				case DpiParameterType.Bool_16:
				case DpiParameterType.Bool_32:
					return new DpiBitArray(data, startIndex, descriptor);
				case DpiParameterType.Byte:
				case DpiParameterType.Int16:
				case DpiParameterType.Int32:
					return new DpiInteger(data, startIndex, descriptor);
				case DpiParameterType.Char:
					return new DpiChar(data, startIndex);
				case DpiParameterType.Single:
					return new DpiReal(data, startIndex);
				default:
					throw new ArgumentException("Descriptor has incorrect data type.  It should at least be \"Invalid\"");
			}
		} // Create
	} // DpiParameterData



}
