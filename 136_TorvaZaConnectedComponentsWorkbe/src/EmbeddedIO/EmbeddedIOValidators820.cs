using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
using System;
using System.Reflection;

namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.EmbeddedIO
{
	/// <summary>
	/// This holds all the validator functions for the Embedded I/O for Micro820 Devices
	/// </summary>
	public static class EmbeddedIOValidators820
	{
		#region member variables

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
		/// Function called to validate the Digital Input filter
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public static string ValidateDigitalInputFilter(object value)
		{
			string errorString = null;

			try
			{
				// Byte.Parse throws on text that is not a number, and that exception is caught
				// below. So non-numeric input yields the filter error message.
				PPICDConstants.MICRO820_InputDebounceFilter filterValue = (PPICDConstants.MICRO820_InputDebounceFilter)Byte.Parse(value.ToString());

				// Rejects byte values with no named enum member. The message shows the Default and
				// Value_7 names as the allowed bounds.
				if (!Enum.IsDefined(typeof(PPICDConstants.MICRO820_InputDebounceFilter), filterValue))
				{
					errorString = string.Format(SELDALOR.Micro800.Globalization.PresentationAndUIRes.EmbeddedIOInputFilterError, PPICDConstants.MICRO820_InputDebounceFilter.Default, PPICDConstants.MICRO820_InputDebounceFilter.Value_7);
				}
			}
			catch (Exception e)
			{
				Logger.Error(e.Message);
				errorString = string.Format(SELDALOR.Micro800.Globalization.PresentationAndUIRes.EmbeddedIOInputFilterError, PPICDConstants.MICRO820_InputDebounceFilter.Default, PPICDConstants.MICRO820_InputDebounceFilter.Value_7);
			}

			return errorString;
		}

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
				// Same firmware split as EmbeddedIOValidators, and it reuses its per-revision
				// parsers, so both controller families share one offset rule.
				if (DeviceInfo.Instance.Controller.FWOSRevision.MajorRev > 6)
				{
					errorString = EmbeddedIOValidators.ValidateAnalogInputOffsetR7(value);
				}
				else
				{
					errorString = EmbeddedIOValidators.ValidateAnalogInputOffsetR6(value);
				}
			}
			catch (Exception e)
			{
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
				if (Byte.TryParse(value.ToString(), out sValue))
				{
					// Uses Micro820-specific multiplier bounds instead of the general Micro800
					// ones.
					if (sValue < PPICDConstants.MICRO820_ANALOG_INPUT_CALIBRATION_MULTIPLIER_MIN || sValue > PPICDConstants.MICRO820_ANALOG_INPUT_CALIBRATION_MULTIPLIER_MAX)
					{
						errorString = string.Format(SELDALOR.Micro800.Globalization.PresentationAndUIRes.EmbeddedIOInputCalibrationGainError, PPICDConstants.MICRO820_ANALOG_INPUT_CALIBRATION_MULTIPLIER_MIN, PPICDConstants.MICRO820_ANALOG_INPUT_CALIBRATION_MULTIPLIER_MAX);
					}
				}
				else
				{
					errorString = string.Format(SELDALOR.Micro800.Globalization.PresentationAndUIRes.EmbeddedIOInputCalibrationGainError, PPICDConstants.MICRO820_ANALOG_INPUT_CALIBRATION_MULTIPLIER_MIN, PPICDConstants.MICRO820_ANALOG_INPUT_CALIBRATION_MULTIPLIER_MAX);
				}
			}
			catch (Exception e)
			{
				Logger.Error(e.Message);
			}

			return errorString;
		}

		#endregion Property Validators
	}
}
