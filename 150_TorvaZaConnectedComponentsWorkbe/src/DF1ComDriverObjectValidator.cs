/*
 * Range-checks the settings of a DF1 serial driver object and records each failure in the shared
 * ValidationResults. Mode-style fields are compared with the nested enums of DF1ComDriverObject,
 * while counts, timeouts and addresses get fixed inclusive bounds. Both polled-node windows are
 * also checked for order, so a minimum above its maximum is reported under both member names. The
 * checks run one after another with no early return, so several failures can be logged in one
 * pass.
 */
using System.Collections.Specialized;

using TorvaZa.ConnectedComponentsWorkbench.Utilities;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;

using Microsoft.Practices.EnterpriseLibrary.Validation;
using Microsoft.Practices.EnterpriseLibrary.Common.Configuration;
using Microsoft.Practices.EnterpriseLibrary.Validation.Configuration;
using Microsoft.Practices.EnterpriseLibrary.Validation.Validators;

namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsValidators
{
	/// <summary>
	/// Registered as a custom validator so Enterprise Library configuration can create it through
	/// the NameValueCollection constructor.
	/// </summary>
	[ConfigurationElementType(typeof(CustomValidatorData))]
    public class DF1ComDriverObjectValidator : CIPObjectValidator<DF1ComDriverObject>
    {
        /// <summary>
        /// Instances built in code pass their tag to CIPObjectValidator unchanged.
        /// </summary>
        public DF1ComDriverObjectValidator(string tag)
            : base(tag)
        {
        }

        /// <summary>
        /// Attributes from configuration are ignored, and the base gets an empty tag.
        /// </summary>
        public DF1ComDriverObjectValidator(NameValueCollection attributes)
            : base(string.Empty)
        {
        }

        /// <summary>
        /// Every call receives the same valResults and currentTarget. ValidateRange takes the
        /// maximum first, so 32767u, 0u allows 0 through 32767. StationAddress stops at 254, while
        /// the polled-node fields go up to 255.
        /// </summary>
        protected override void DoValidate(DF1ComDriverObject objectToValidate, object currentTarget, string key, ValidationResults valResults)
        {
            //ErrorDetection
            ValidateEnumValue(valResults,
                      currentTarget,
                      "ErrorDetection",
                      objectToValidate.ErrorDetection,
                      typeof(DF1ComDriverObject.eErrorDetection));
            // EmbeddedResponseEnable and DF1Mode follow the same enum pattern as ErrorDetection,
            // each against its own nested enum.
            ValidateEnumValue(valResults,
                      currentTarget,
                      "EmbeddedResponseEnable",
                      objectToValidate.EmbeddedResponseEnable,
                      typeof(DF1ComDriverObject.eEmbeddedResponse));
            ValidateEnumValue(valResults,
                      currentTarget,
                      "DF1Mode",
                      objectToValidate.DF1Mode,
                      typeof(DF1ComDriverObject.eDF1Mode));

            //AckTimeout
            ValidateRange(valResults,
                          currentTarget,
                          "AckTimeout",
                          objectToValidate.AckTimeout,
                          32767u,
                          0u);
            //NakReceiveLimit
            ValidateRange(valResults,
                          currentTarget,
                          "NakReceiveLimit",
                          objectToValidate.NakReceiveLimit,
                          127,
                          0);
            //DF1ENQTransmitLimit
            ValidateRange(valResults,
                          currentTarget,
                          "DF1ENQTransmitLimit",
                          objectToValidate.DF1ENQTransmitLimit,
                          127,
                          0);

            //TransmitRetries
            ValidateRange(valResults,
                          currentTarget,
                          "TransmitRetries",
                          objectToValidate.TransmitRetries,
                          127,
                          0);

            //StationAddress
            ValidateRange(valResults,
                          currentTarget,
                          "StationAddress",
                          objectToValidate.StationAddress,
                          254,
                          0);

			//ReplyMessageWait
			ValidateRange(valResults,
						  currentTarget,
						  "ReplyMessageWait",
						  objectToValidate.ReplyMessageWait,
						  65535u,
						  0u);

            //PollingMode
            ValidateEnumValue(valResults,
                      currentTarget,
                      "PollingMode",
                      objectToValidate.PollingMode,
                      typeof(DF1ComDriverObject.ePollingMode));

            //NormalPollGroupSize
            ValidateRange(valResults,
                          currentTarget,
                          "NormalPollGroupSize",
                          objectToValidate.NormalPollGroupSize,
                          255,
                          0);

            //SlavePollTimeout
            ValidateRange(valResults,
                          currentTarget,
                          "SlavePollTimeout",
                          objectToValidate.SlavePollTimeout,
                          32767u, 
                          0u);

            //MaxPriorityPolledNode
            ValidateRange(valResults,
                          currentTarget,
                          "MaxPriorityPolledNode",
                          objectToValidate.MaxPriorityPolledNode,
                          255,
                          0);

            //MinPriorityPolledNode
            ValidateRange(valResults,
                          currentTarget,
                          "MinPriorityPolledNode",
                          objectToValidate.MinPriorityPolledNode,
                          255,
                          0);

            // Order check for the priority window, run after both bounds. Equal values pass, and
            // Max 10 with Min 200 fails here even though each value alone lies in 0 to 255.
            if (objectToValidate.MaxPriorityPolledNode < objectToValidate.MinPriorityPolledNode)
            {
                // The message carries both names and both values, minimum first.
                string errMsg = GetInvalidMinMaxValueMessage("MinPriorityPolledNode", objectToValidate.MinPriorityPolledNode,
                                                             "MaxPriorityPolledNode", objectToValidate.MaxPriorityPolledNode);
                // Logged once under the names joined by ValUtils.JoinMembers, so the result refers
                // to both fields rather than to one.
                base.LogValidationResult(valResults, errMsg, currentTarget, ValUtils.JoinMembers("MinPriorityPolledNode", "MaxPriorityPolledNode"));
            }

            //MaxNormalPolledNode
            ValidateRange(valResults,
                          currentTarget,
                          "MaxNormalPolledNode",
                          objectToValidate.MaxNormalPolledNode,
                          255,
                          0);

            //MinNormalPolledNode
            ValidateRange(valResults,
                          currentTarget,
                          "MinNormalPolledNode",
                          objectToValidate.MinNormalPolledNode,
                          255,
                          0);

            // The normal polling window follows the same order rule: Min 5 with Max 5 passes,
            // while Min 6 with Max 5 is reported.
            if (objectToValidate.MaxNormalPolledNode < objectToValidate.MinNormalPolledNode)
            {
                // Built exactly like the priority-window message, using this window's names and
                // values.
                string errMsg = GetInvalidMinMaxValueMessage("MinNormalPolledNode", objectToValidate.MinNormalPolledNode,
                                                             "MaxNormalPolledNode", objectToValidate.MaxNormalPolledNode);
                // The joined key names both members of the normal window.
                base.LogValidationResult(valResults, errMsg, currentTarget, ValUtils.JoinMembers("MinNormalPolledNode", "MaxNormalPolledNode"));
            }
        }
    }
}
