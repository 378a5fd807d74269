/*
 * Decodes fields packed into DPI descriptor bit masks: access level, decimal places,
 * floating-point maximum decimals, the indirect flags, and the parameter type with its byte size.
 * Diagnostic, reference and feedback descriptors are cast to the parameter descriptor types and
 * decoded by the same methods.
 */
using System;

using BRIROTO.BasicObjects;
using BRIROTO.DataModel;

namespace BRIROTO.StdDrive.DPI.BasicParameters {
	/// <summary>
	/// Provides extension methods to use a ParameterData.Descriptor as a regular object.
	/// </summary>
	public static class DpiParameterExtensions {

		/// <summary>
		/// Access level is held in bits 22 to 24, range 0 to 7; for example 0x00C00000 masks and
		/// shifts to 3.
		/// </summary>
		public static byte GetAccessLevel(this DpiParameterDescriptor descriptor) {
			return (byte)(((uint)descriptor & 0x01C00000u) >> 22);
		} // AccessLevel

		/// <summary>
		/// Decimal places are held in bits 12 to 15, range 0 to 15; for example 0x3000 gives 3.
		/// </summary>
		public static byte GetDecimalPlaces(this DpiParameterDescriptor descriptor) {
			return (byte)(((uint)descriptor & 0x00F000u) >> 12);
		} // DecimalPlaces




		// A diagnostic item's descriptors keep these bits where a parameter's do.
		public static byte GetAccessLevel(this Diagnostics.DpiDiagnosticDescriptor descriptor) {
			return ((DpiParameterDescriptor)descriptor).GetAccessLevel();
		}
		public static byte GetDecimalPlaces(this Diagnostics.DpiDiagnosticDescriptor descriptor) {
			return ((DpiParameterDescriptor)descriptor).GetDecimalPlaces();
		}

		public static DpiParameterType ParameterType(this Diagnostics.DpiDiagnosticDescriptor descriptor) {
			return ((DpiParameterDescriptor)descriptor).ParameterType();
		}

		public static DpiParameterType ParameterType(this PeripheralPorts.ReferenceDescriptorFlags descriptor) {
			return ((DpiParameterDescriptor)descriptor).ParameterType();
		}

		public static DpiParameterType ParameterType(this PeripheralPorts.FeedbackDescriptorFlags descriptor) {
			return ((DpiParameterDescriptor)descriptor).ParameterType();
		}

		public static byte GetFPMaxDecimals(this Diagnostics.DpiDiagnosticExtendedDescriptor descriptor) {
			return ((DpiParameterExtendedDescriptor)descriptor).GetFPMaxDecimals();
		}

		/// <summary>
		/// Floating-point maximum decimals are held in bits 16 to 19 of the extended descriptor;
		/// for example 0x20000 gives 2.
		/// </summary>
		public static byte GetFPMaxDecimals(this DpiParameterExtendedDescriptor descriptor) {
			return (byte)(((uint)descriptor & 0x0F0000u) >> 16);
		}

		/// <summary>
		/// Returns true when any one of the fifteen indirect flags is set.
		/// </summary>
		public static bool IsIndirect(this DpiParameterExtendedDescriptor descriptor) {
			const DpiParameterExtendedDescriptor indirectStatusBits = DpiParameterExtendedDescriptor.Indirect00_AnalogInput
																	| DpiParameterExtendedDescriptor.Indirect01_DigitalInput
																	| DpiParameterExtendedDescriptor.Indirect02_Feedback
																	| DpiParameterExtendedDescriptor.Indirect03_AnalogOutput
																	| DpiParameterExtendedDescriptor.Indirect04_DigitalOutput
																	| DpiParameterExtendedDescriptor.Indirect05
																	| DpiParameterExtendedDescriptor.Indirect06
																	| DpiParameterExtendedDescriptor.Indirect07
																	| DpiParameterExtendedDescriptor.Indirect08
																	| DpiParameterExtendedDescriptor.Indirect09
																	| DpiParameterExtendedDescriptor.Indirect10
																	| DpiParameterExtendedDescriptor.Indirect11
																	| DpiParameterExtendedDescriptor.Indirect12
																	| DpiParameterExtendedDescriptor.Indirect13
																	| DpiParameterExtendedDescriptor.Indirect14_ParamSpecific;
			return (descriptor & indirectStatusBits) != 0;
		}
			

		/// <summary>
		/// The type code is built from the low three bits of the descriptor plus bits 16 and 17
		/// shifted down by 13 into bits 3 and 4. For example, 0x00010007 gives 7 OR 8, which is 15
		/// and maps to Bool_32, while 0x4 gives Int32. Codes such as 7 or 8 map to Invalid.
		/// </summary>
		public static DpiParameterType ParameterType(this DpiParameterDescriptor descriptor) {
			byte value = (byte)((uint)descriptor & 7);
			value |= (byte)(((uint)descriptor & 0x030000u) >> 13);
			switch (value) {
				case 0:
					return DpiParameterType.Bool_8;
				case 1:
					return DpiParameterType.Bool_16;
				case 2:
					return DpiParameterType.Byte;
				case 3:
					return DpiParameterType.Int16;
				case 4:
					return DpiParameterType.Int32;
				case 5:
					return DpiParameterType.Char;
				case 6:
					return DpiParameterType.Single;
				case 15:
					return DpiParameterType.Bool_32;
				default:
					return DpiParameterType.Invalid;
			}
		}

		/// <summary>
		/// Uses the same type-code decoding as ParameterType, so the two must change together.
		/// Codes with no listed type give 0 bytes.
		/// </summary>
		public static byte GetDataSize(this DpiParameterDescriptor descriptor) {
			byte value = (byte)((uint)descriptor & 7);
			value |= (byte)(((uint)descriptor & 0x030000u) >> 13);
			switch (value) {
				case 0:		// Bool_ (8-bit)
				case 2:		// Byte
				case 5:		// Char
					return 1;
				case 1:		// Bool_ (16-bit)
				case 3:		// Int16
					return 2;
				case 15:		// Bool_ (32-bit)
				case 4:		// Int32
				case 6:		// Real
					return 4;
				default:
					return 0;
			}
		}
	} // DpiParameterExtensions
}
