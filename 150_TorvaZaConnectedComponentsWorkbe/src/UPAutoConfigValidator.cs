/*
 * Checks the universal-port auto-configuration. The number of modules must match both the
 * controller's universal-port count and the count stored in the object. Each module is then
 * checked for a valid module ID, where and on which controller the memory-backup RTC module sits,
 * that there is at most one real-time clock module, and that the controller supports universal
 * ports. Module-level failures are logged under the caller's key, with messages naming the module
 * and the controller's catalog ID.
 */
using System.Collections.Specialized;
using Microsoft.Practices.EnterpriseLibrary.Common.Configuration;
using Microsoft.Practices.EnterpriseLibrary.Validation.Configuration;
using SELDALOR.Micro800.Globalization;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;

namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsValidators
{
    [ConfigurationElementType(typeof(CustomValidatorData))]
    public class UPAutoConfigValidator : CIPObjectValidator<UPAutoConfig>
    {
        public UPAutoConfigValidator(string tag) : base(tag) { }

        /// <summary>
        /// This constructor ignores the configuration attributes and leaves the tag empty.
        /// </summary>
        public UPAutoConfigValidator(NameValueCollection attributes) : base(string.Empty) { }

        protected override void DoValidate(UPAutoConfig objectToValidate, object currentTarget, string key, Microsoft.Practices.EnterpriseLibrary.Validation.ValidationResults valResults)
        {
            // Modules.Length must equal both NumberOfUPMs and NumberOfUniversalPort. If both
            // counts are 2 and there is one module, each check fails, logging two results under
            // NumberOfUPMs.
            ValidateRange(valResults, currentTarget, "NumberOfUPMs", (byte)objectToValidate.Modules.Length, DeviceInfo.Instance.Controller.NumberOfUPMs, DeviceInfo.Instance.Controller.NumberOfUPMs);
            ValidateRange(valResults, currentTarget, "NumberOfUPMs", (byte)objectToValidate.Modules.Length, objectToValidate.NumberOfUniversalPort, objectToValidate.NumberOfUniversalPort);

            // The first real-time clock module sets this flag, and each later one logs a duplicate
            // result, so three RTC modules give two results.
            bool upRealTimeClockValidity = false;
            for(int index = 0; index < objectToValidate.Modules.Length; index++)
            {
                if(!PPICDConstants.IsValidUP(objectToValidate.Modules[index].ModuleID))
                {
                    LogValidationResult(valResults, string.Format(ValidationRes.UPInvalidUPModuleTypeMessage, UniversalPortConfig.GetModuleNameString(objectToValidate.Modules[index].ModuleID), DeviceInfo.Instance.Controller.CatalogID), currentTarget, key);
                }
                // The memory-backup RTC module is allowed only at index 0, which the message
                // reports as slot 1.
                if(objectToValidate.Modules[index].ModuleID == PPICDConstants.UPM_2080_MEMBAK_RTC && index != 0)
                {
                    LogValidationResult(valResults, string.Format(ValidationRes.UPInvalidSlotNumberOfUPModuleMessage, UniversalPortConfig.GetModuleNameString(PPICDConstants.UPM_2080_MEMBAK_RTC), 1), currentTarget, key);
                }
                // That module is also rejected on a Micro810 whatever its slot, so a misplaced one
                // on a Micro810 logs two results.
                if(objectToValidate.Modules[index].ModuleID == PPICDConstants.UPM_2080_MEMBAK_RTC && DeviceInfo.Instance.Controller.IsMicro810())
                {
                    LogValidationResult(valResults, string.Format(ValidationRes.UPInvalidUPModuleTypeMessage, UniversalPortConfig.GetModuleNameString(PPICDConstants.UPM_2080_MEMBAK_RTC), DeviceInfo.Instance.Controller.CatalogID), currentTarget, key);
                }
                if(PPICDConstants.IsUPRealTimeClock(objectToValidate.Modules[index].ModuleID))
                {
                    if(upRealTimeClockValidity)
                    {
                        LogValidationResult(valResults, string.Format(ValidationRes.UPMoreThanOneRTCFoundMessage, DeviceInfo.Instance.Controller.CatalogID), currentTarget, key);
                    }
                    else
                    {
                        upRealTimeClockValidity = true;
                    }
                }
                // Any module with a non-empty name is reported when the controller lacks
                // universal-port support. A module whose name string is empty is not reported by
                // this check.
                if(UniversalPortConfig.GetModuleNameString(objectToValidate.Modules[index].ModuleID) != string.Empty && !DeviceInfo.Instance.Controller.SupportUPM())
                {
                    LogValidationResult(valResults, string.Format(ValidationRes.UPInvalidUPModuleTypeMessage, UniversalPortConfig.GetModuleNameString(objectToValidate.Modules[index].ModuleID), DeviceInfo.Instance.Controller.CatalogID), currentTarget, key);
                }
            }
        }
    }
}
