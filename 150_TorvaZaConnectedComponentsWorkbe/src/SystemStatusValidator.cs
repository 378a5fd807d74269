/*
 * Validates a controller status object under rules that depend on which controller the
 * DeviceInfo.Instance singleton currently describes, so the same object can pass for one
 * controller and fail for another. Nine single-bit settings and PwdProtect are limited to 0 or 1
 * for every controller. Micro810 limits InternalCM to 0..9 minus five named modes and requires
 * MechSW to equal Protection. Micro830 and Micro850 get plain ranges plus FreeRunClock and
 * ForcesInstalled checks, and any other controller gets only the common checks. Every failure is
 * appended, and none stops validation.
 */
using System.Collections.Specialized;
using Microsoft.Practices.EnterpriseLibrary.Common.Configuration;
using Microsoft.Practices.EnterpriseLibrary.Validation;
using Microsoft.Practices.EnterpriseLibrary.Validation.Configuration;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
using Resources = SELDALOR.Micro800.Globalization.ValidationRes;

namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsValidators
{
    /// <summary>
    /// Validator for SystemStatus type.
    /// </summary>
    [ConfigurationElementType(typeof(CustomValidatorData))]
    public class SystemStatusValidator : CIPObjectValidator<SystemStatus>
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="tag">The tag for the validation.</param>
        public SystemStatusValidator(string tag) : base(tag) { }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="attributes">the config attributes.</param>
        public SystemStatusValidator(NameValueCollection attributes) : base(string.Empty) { }

        /// <summary>
        /// Do validate for SystemStatus type.
        /// </summary>
        /// <param name="objectToValidate">The object to validate.</param>
        /// <param name="currentTarget">The target object to validate.</param>
        /// <param name="key">The lookup key.</param>
        /// <param name="valResults">The result of the validation.</param>
        protected override void DoValidate(SystemStatus objectToValidate, object currentTarget, string key, ValidationResults valResults)
        {
            // Some labels passed as member names differ from the property names; for example,
            // RunOnPowerUp is reported as "ModeBehavior". Messages and result keys use these
            // labels.
            this.ValidateRange(valResults, currentTarget, "ModeBehavior", objectToValidate.RunOnPowerUp, 0x01, 0x00);
            this.ValidateRange(valResults, currentTarget, "FaultOverride", objectToValidate.OverrideFaultOnPowerUp, 0x01, 0x00);
            this.ValidateRange(valResults, currentTarget, "StartUpProtection", objectToValidate.RunStartupProtectionPOU, 0x01, 0x00);
            this.ValidateRange(valResults, currentTarget, "MajorErrorHalted", objectToValidate.MajorErrorHalted, 0x01, 0x00);
            this.ValidateRange(valResults, currentTarget, "MajorErrorDuringRunningUserFaultRoutine", objectToValidate.MajorErrorDuringRunningUserFaultRoutine, 0x01, 0x00);
            this.ValidateRange(valResults, currentTarget, "MMLoadAlways", objectToValidate.MMLoadAlways, 0x01, 0x00);
            this.ValidateRange(valResults, currentTarget, "MMLoadError", objectToValidate.MMLoadOnError, 0x01, 0x00);
            this.ValidateRange(valResults, currentTarget, "MMPwdMismatch", objectToValidate.MMPasswordMismatch, 0x01, 0x00);
            this.ValidateRange(valResults, currentTarget, "EmbeddedInputFilterModified", objectToValidate.EmbeddedInputFilterModified, 0x01, 0x00);

            // The controller type is read from shared global state at validation time, so it must
            // be set before validation runs.
            if (DeviceInfo.Instance.Controller.IsMicro810())
            {
                bool isValuesValid = true;
                if (objectToValidate.InternalCM > 9 || objectToValidate.InternalCM < 0)
                {
                    isValuesValid = false;
                }
                else
                {
                    // Within 0..9, Micro810 rejects the five named modes and accepts every other
                    // value. For example, a mode equal to USB_Boot fails, while a value matching
                    // none of the five cases passes.
                    switch (objectToValidate.InternalCM)
                    {
                        case (byte)SystemStatus.eInternalCM.EtherNet:
                        case (byte)SystemStatus.eInternalCM.USB_Controller:
                        case (byte)SystemStatus.eInternalCM.USB_Boot:
                        case (byte)SystemStatus.eInternalCM.USB_Disable:
                        case (byte)SystemStatus.eInternalCM.USB_Server:
                            isValuesValid = false;
                            break;

                        default:
                            isValuesValid = true;
                            break;
                    }
                }

                if (!isValuesValid)
                {
                    // The message shows the numeric mode and the fixed text "Micro810". It is
                    // keyed "SystemStatus.InternalCM", while the other results here use
                    // unqualified labels.
                    string msg = string.Format(Resources.SystemStatusInvalidInternalControllerModeMessage, objectToValidate.InternalCM.ToString(), "Micro810");
                    this.LogValidationResult(valResults, msg, currentTarget, "SystemStatus.InternalCM");
                }

                // The minimum and maximum are both Protection, so any other switch position is
                // reported.
                this.ValidateRange(valResults, currentTarget, "MechSW", objectToValidate.MechSW, (byte)SystemStatus.eMechSW.Protection, (byte)SystemStatus.eMechSW.Protection);
            }
            else if (DeviceInfo.Instance.Controller.IsMicro830() || DeviceInfo.Instance.Controller.IsMicro850())
            {
                this.ValidateRange(valResults, currentTarget, "FreeRunClock", objectToValidate.FreeRunClock, 65535, 0);
                this.ValidateRange(valResults, currentTarget, "ForceInstalled", objectToValidate.ForcesInstalled, 0x01, 0x00);
                // For these controllers InternalCM is only range-checked, so the five modes
                // refused on Micro810 are accepted here.
                this.ValidateRange(valResults, currentTarget, "InternalCM", objectToValidate.InternalCM, 0x09, 0x00);
                // MechSW may be any value from 0 up to and including Protection.
                this.ValidateRange(valResults, currentTarget, "MechSW", objectToValidate.MechSW, (byte)SystemStatus.eMechSW.Protection, 0x00);
            }

            // Runs after either branch, and also for controllers that match neither.
            this.ValidateRange(valResults, currentTarget, "PwdProtect", objectToValidate.PwdProtect, 0x01, 0x00);
        }
    }
}
