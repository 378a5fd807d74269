/*
 * Checks an Ethernet link object: the packed interface control bits must fall within 0 to 115, and
 * the forced interface speed and the admin state must be defined values of their enums.
 */
using Microsoft.Practices.EnterpriseLibrary.Validation;
using Microsoft.Practices.EnterpriseLibrary.Validation.Configuration;
using Microsoft.Practices.EnterpriseLibrary.Common.Configuration;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
using SELDALOR.Micro800.Globalization;
using TorvaZa.ConnectedComponentsWorkbench.Utilities;
using System.Collections.Specialized;

namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsValidators
{
    [ConfigurationElementType(typeof(CustomValidatorData))]
    public class EthernetLinkObjectValidator : CIPObjectValidator<EthernetLinkObject>
    {
        public EthernetLinkObjectValidator(string tag)
            : base(tag)
        {
        }

        public EthernetLinkObjectValidator(NameValueCollection attributes)
            : base(string.Empty)
        {
        }

        protected override void DoValidate(EthernetLinkObject objectToValidate, object currentTarget, string key, ValidationResults valResults)
        {
            // The whole control-bits value is checked as one number against the range, not bit by
            // bit.
            ValidateRange(valResults, currentTarget, "ControlBits", objectToValidate.InterfaceControl.ControlBits.ControlBitsValue, 115, 0);
            ValidateEnumValue(valResults, currentTarget, "ForcedInfSpeed", objectToValidate.InterfaceControl.ForcedInfSpeed, typeof(EthernetLinkObject.eInfSpeed)); 
            ValidateEnumValue(valResults, currentTarget, "AdminState", objectToValidate.AdminState, typeof(EthernetLinkObject.eAdminState));         
        }
    }
}
