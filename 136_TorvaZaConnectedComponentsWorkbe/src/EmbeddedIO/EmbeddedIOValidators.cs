/*
 * Validators for embedded analog input calibration values. Each returns a localized error message,
 * or null or empty when the value is acceptable. ValidateAnalogInputOffset picks the signed (R7)
 * or unsigned (R6) offset range from the connected controller's firmware major revision. The gain
 * check uses a fixed unsigned range. Every check parses value.ToString(), so a value that fails to
 * parse gets the same range message as one outside the range. The two entry points log and swallow
 * exceptions and then return null, which callers that test IsNullOrEmpty read as no error.
 */
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
using System;
using System.Reflection;

namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.EmbeddedIO
{
	/// <summary>
	/// This holds all the validator functions for the Embedded I/O for Micro800 Devices
	/// </summary>
	public static class EmbeddedIOValidators
	{
		#region member variables

		/// <summary>
		/// Cached logger, created by the Logger property on first use.
		/// </summary>
		static SELDALOR.Logger.CCWLogger logger;
		static SELDALOR.Logger.CCWLogger Logger
		{
			get
			{
				if (logger == null)
					logger = SELDALOR.Logger.CCWLogger.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
				return logger;
			}
		}

		#endregion

		#region Property Validators

		/// <summary>
		/// Function called to validate the Analog Input Offset
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public static string ValidateAnalogInputOffset(object value)
		{
			string errorString = null;

			try
			{
				// Major revision 7 and above uses the R7 range; 6 and below uses the R6 range. For
				// example, MajorRev 7 selects R7 and MajorRev 6 selects R6. A null anywhere in the
				// DeviceInfo chain throws here, and the method then returns null.
				if (DeviceInfo.Instance.Controller.FWOSRevision.MajorRev > 6)
				{
					errorString = ValidateAnalogInputOffsetR7(value);
				}
				else
				{
					errorString = ValidateAnalogInputOffsetR6(value);
				}
			}
			catch (Exception e)
			{
				// Only the message is logged, and errorString stays null, as if there were no
				// error.
				Logger.Error(e.Message);
			}

			return errorString;
		}

		/// <summary>
		/// Function called to validate the Analog Input Gain
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public static string ValidateAnalogInputGain(object value)
		{
			string errorString = null;

			try
			{
				byte sValue = 0;
				// Negative numbers, fractions and numbers above 255 fail Byte.TryParse, so they
				// get the range message too.
				if (Byte.TryParse(value.ToString(), out sValue))
				{
					if (sValue < PPICDConstants.ANALOG_INPUT_CALIBRATION_MULTIPLIER_MIN || sValue > PPICDConstants.ANALOG_INPUT_CALIBRATION_MULTIPLIER_MAX)
					{
						errorString = string.Format(SELDALOR.Micro800.Globalization.PresentationAndUIRes.EmbeddedIOInputCalibrationGainError, PPICDConstants.ANALOG_INPUT_CALIBRATION_MULTIPLIER_MIN, PPICDConstants.ANALOG_INPUT_CALIBRATION_MULTIPLIER_MAX);
					}
				}
				else
				{
					errorString = string.Format(SELDALOR.Micro800.Globalization.PresentationAndUIRes.EmbeddedIOInputCalibrationGainError, PPICDConstants.ANALOG_INPUT_CALIBRATION_MULTIPLIER_MIN, PPICDConstants.ANALOG_INPUT_CALIBRATION_MULTIPLIER_MAX);
				}
			}
			catch (Exception e)
			{
				Logger.Error(e.Message);
			}
			return errorString;
		}

		#endregion Property Validators

		#region Revision Specific Validators

 		/// <summary>
		/// Function called to validate the Analog Input Offset
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public static string ValidateAnalogInputOffsetR6(object value)
		{
			// Starts as empty rather than null, so a valid value returns an empty string.
			string errorString = "";
			byte sValue = 0;

			// Negative text fails the unsigned parse and gets the range message, whatever the
			// lower bound is.
			if (Byte.TryParse(value.ToString(), out sValue))
			{
				if (sValue < PPICDConstants.ANALOG_INPUT_CALIBRATION_OFFSET_MIN || sValue > PPICDConstants.ANALOG_INPUT_CALIBRATION_OFFSET_MAX)
				{
					errorString = string.Format(SELDALOR.Micro800.Globalization.PresentationAndUIRes.EmbeddedIOInputCalibrationOffsetError, PPICDConstants.ANALOG_INPUT_CALIBRATION_OFFSET_MIN, PPICDConstants.ANALOG_INPUT_CALIBRATION_OFFSET_MAX);
				}
			}
			else
			{
				errorString = string.Format(SELDALOR.Micro800.Globalization.PresentationAndUIRes.EmbeddedIOInputCalibrationOffsetError, PPICDConstants.ANALOG_INPUT_CALIBRATION_OFFSET_MIN, PPICDConstants.ANALOG_INPUT_CALIBRATION_OFFSET_MAX);
			}
			return errorString;
		}

		/// <summary>
		/// Function called to validate the Analog Input Offset
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public static string ValidateAnalogInputOffsetR7(object value)
		{
			string errorString = "";
			// A signed byte admits -128 to 127 before the range check, so negative offsets can
			// pass from revision 7 on.
			sbyte sValue = 0;

			// Text outside -128 to 127 fails SByte.TryParse and gets the same message as a value
			// outside the range.
			if (SByte.TryParse(value.ToString(), out sValue))
			{
				if (sValue < PPICDConstants.ANALOG_INPUT_CALIBRATION_OFFSET_R7_MIN || sValue > PPICDConstants.ANALOG_INPUT_CALIBRATION_OFFSET_R7_MAX)
				{
					errorString = string.Format(SELDALOR.Micro800.Globalization.PresentationAndUIRes.EmbeddedIOInputCalibrationOffsetError, PPICDConstants.ANALOG_INPUT_CALIBRATION_OFFSET_R7_MIN, PPICDConstants.ANALOG_INPUT_CALIBRATION_OFFSET_R7_MAX);
				}
			}
			else
			{
				errorString = string.Format(SELDALOR.Micro800.Globalization.PresentationAndUIRes.EmbeddedIOInputCalibrationOffsetError, PPICDConstants.ANALOG_INPUT_CALIBRATION_OFFSET_R7_MIN, PPICDConstants.ANALOG_INPUT_CALIBRATION_OFFSET_R7_MAX);
			}
			return errorString;
		}

		#endregion Revision Specific Validators
	}
}
