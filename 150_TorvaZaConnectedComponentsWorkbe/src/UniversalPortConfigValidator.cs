/*
 * Checks the universal plug-in module list against the controller currently described by
 * DeviceInfo.Instance. When Modules is null, nothing is checked and no result is added. Otherwise
 * the module count must not exceed the controller's NumberOfUPMs. Each module is then tested for a
 * valid ID, for the slot and controller of the memory-backup RTC module, for a second real-time
 * clock, and for controllers without plug-in support. All per-module results are logged under the
 * caller's key rather than a member name, so one module can add several entries.
 */
using System.Collections.Specialized;
using Microsoft.Practices.EnterpriseLibrary.Common.Configuration;
using Microsoft.Practices.EnterpriseLibrary.Validation;
using Microsoft.Practices.EnterpriseLibrary.Validation.Configuration;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
using Resources = SELDALOR.Micro800.Globalization.ValidationRes;

namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsValidators
{
    /// <summary>
    /// Validator for UniversalPortConfig type.
    /// </summary>
    [ConfigurationElementType(typeof(CustomValidatorData))]
    public class UniversalPortConfigValidator : CIPObjectValidator<UniversalPortConfig>
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="tag">The tag of the validation.</param>
        public UniversalPortConfigValidator(string tag) : base(tag) { }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="attributes">The config attributes.</param>
        public UniversalPortConfigValidator(NameValueCollection attributes) : base(string.Empty) { }

        /// <summary>
        /// Do validate for UniversalPortConfig type.
        /// </summary>
        /// <param name="objectToValidate">The object to validate.</param>
        /// <param name="currentTarget">The current target.</param>
        /// <param name="key">The lookup key.</param>
        /// <param name="valResults">The validation result.</param>
        protected override void DoValidate(UniversalPortConfig objectToValidate, object currentTarget, string key, ValidationResults valResults)
        {
            if (null != objectToValidate.Modules)
            {
                // The length is cast to byte to match the byte overload. The lower bound of 0
                // means an empty array passes.
                this.ValidateRange(valResults, currentTarget, "NumberOfUPMs", (byte)objectToValidate.Modules.Length, DeviceInfo.Instance.Controller.NumberOfUPMs, 0);

                bool foundRTC = false;
                for (int i = 0; i < objectToValidate.Modules.Length; i++)
                {
                    // The message names the module through GetModuleNameString and the controller
                    // through its catalog ID.
                    if (!PPICDConstants.IsValidUP(objectToValidate.Modules[i].ModuleID))
                    {
                        this.LogValidationResult(valResults,
                            string.Format(Resources.UPInvalidUPModuleTypeMessage, UniversalPortConfig.GetModuleNameString(objectToValidate.Modules[i].ModuleID), DeviceInfo.Instance.Controller.CatalogID),
                            currentTarget,
                            key);
                    }

                    // The memory-backup RTC module is accepted only at index 0, and the message
                    // states slot 1, so slots are shown counting from one. For example, the module
                    // at index 2 is reported here.
                    if (objectToValidate.Modules[i].ModuleID == PPICDConstants.UPM_2080_MEMBAK_RTC && i != 0)
                    {
                        this.LogValidationResult(valResults,
                            string.Format(Resources.UPInvalidSlotNumberOfUPModuleMessage, UniversalPortConfig.GetModuleNameString(PPICDConstants.UPM_2080_MEMBAK_RTC), 1),
                            currentTarget,
                            key);
                    }

                    // On Micro810 this module is refused in any slot, so at index 0 it still logs
                    // here, and at any other index it logs twice.
                    if (objectToValidate.Modules[i].ModuleID == PPICDConstants.UPM_2080_MEMBAK_RTC && DeviceInfo.Instance.Controller.IsMicro810())
                    {
                        this.LogValidationResult(valResults,
                            string.Format(Resources.UPInvalidUPModuleTypeMessage, UniversalPortConfig.GetModuleNameString(PPICDConstants.UPM_2080_MEMBAK_RTC), DeviceInfo.Instance.Controller.CatalogID),
                            currentTarget,
                            key);
                    }

                    //Validate RTC exist number
                    if (PPICDConstants.IsUPRealTimeClock(objectToValidate.Modules[i].ModuleID))
                    {
                        // foundRTC carries across the loop. The first clock module sets it, and
                        // every later one logs a message; for example, clocks at indexes 0, 1 and
                        // 3 yield two messages.
                        if (foundRTC)
                        {
                            this.LogValidationResult(valResults,
                                string.Format(Resources.UPMoreThanOneRTCFoundMessage, DeviceInfo.Instance.Controller.CatalogID),
                                currentTarget,
                                key);
                        }
                        else
                        {
                            foundRTC = true;
                        }
                    }

                    // A module with a non-empty name is refused outright on controllers where
                    // SupportUPM returns false. An empty name skips this test.
                    if (UniversalPortConfig.GetModuleNameString(objectToValidate.Modules[i].ModuleID) != string.Empty && !DeviceInfo.Instance.Controller.SupportUPM())
                    {
                        this.LogValidationResult(valResults,
                            string.Format(Resources.UPInvalidUPModuleTypeMessage, UniversalPortConfig.GetModuleNameString(objectToValidate.Modules[i].ModuleID), DeviceInfo.Instance.Controller.CatalogID),
                            currentTarget,
                            key);
                    }
                }
            }
        }
    }
}
