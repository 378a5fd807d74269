/*
 * Turns a CIP general status byte, plus optional additional status bytes, into a result object. A
 * zero status marks success through the base constructor and stops there. Any other status stores
 * the additional bytes and fills the error caption and message text. GetErrorText builds that
 * text: it picks a resource string per status through GetGeneralStatus, swaps the additional bytes
 * in for an EXTENDEDSTATUS placeholder, and can append the originating CipMessage. HelpTopic maps
 * the same status values to help page names, and LoggingMessage adds the raw status in hex.
 */
using System;
using System.Text;
using System.Globalization;
using BRIROTO.Comm.Message.Properties;
using BRIROTO.BasicObjects;

namespace BRIROTO.Comm.Message
{
    /// <summary>
    /// The Cip Result Info for Cip Messages
    /// </summary>
    public sealed class CipResultInfo : BasicObjects.ResultInfo
    {
        /// <summary>
        /// The general status portion of the result
        /// </summary>
        public Byte GeneralStatus
        {
            // Only the constructor assigns this, so the status a caller sees is the one the result
            // was built with.
            get;
            // The private setter keeps outside code from changing the status after the error text
            // has been built from it.
            private set;
        }


        /// <summary>
        /// The additional status portion of the result, if any
        /// </summary>
        public Byte[] AdditionalStatus
        {
            // Stays null for a success, because the constructor returns before assigning it. For a
            // failure it holds exactly the array the caller passed, which may be null or empty.
            get;
            // Only the constructor assigns this, and it does so before GetErrorText reads it.
            private set;
        }


        /// <summary>
        /// Builds the user-facing error text from GeneralStatus and AdditionalStatus, which must
        /// both already be set. An optional message is appended on a new line. Example: a status
        /// whose resource text holds EXTENDEDSTATUS, with additional bytes {0x05, 0xFF}, gets "
        /// 0x05 0xFF" in place of the placeholder.
        /// </summary>
        private string GetErrorText(CipMessage originalMessage)
        {
            // A successful or canceled result has no error to describe, so the text is empty.
            if (this.IsSuccess || this.IsCanceled)
            {
                // Empty rather than null, so callers can use the result directly as a string.
                return string.Empty;
            }

            // The resource text may contain the literal EXTENDEDSTATUS placeholder, which the next
            // steps replace.
            string errorText = GetGeneralStatus();

            // fill in the extended status, if any
            if (this.AdditionalStatus != null && this.AdditionalStatus.Length != 0)
            {
                // Accumulates one " 0xNN" group per additional status byte, in array order.
                string extendedStatus = string.Empty;
                // Each byte is appended in turn; an array of n bytes yields n groups.
                foreach (byte status in this.AdditionalStatus)
                {
                    // Formats as two uppercase hex digits with a leading space and "0x", e.g. 0x0A
                    // becomes " 0x0A".
                    extendedStatus = extendedStatus + " 0x" + status.ToString("X2", CultureInfo.InvariantCulture);
                }
                // String.Replace swaps every occurrence of the placeholder. If the resource text
                // has none, the extended status does not appear in the message.
                errorText = errorText.Replace("EXTENDEDSTATUS", extendedStatus);
            }
            else
            {
                // With no additional status the placeholder is removed, so the literal word
                // EXTENDEDSTATUS never reaches the user.
                errorText = errorText.Replace("EXTENDEDSTATUS", string.Empty);
            }

            // append the originating message, if provided
            if (!object.ReferenceEquals(originalMessage, null))
            {
                // The OriginalMessage resource text refers to {0} for the message text, as for DPI
                // and PCCC.
                errorText = errorText + Environment.NewLine + string.Format(CultureInfo.InvariantCulture, Resources.OriginalMessage,
                    originalMessage.ToString());
            }

            // Holds the status text, the substituted extended status, and the original message
            // text if one was given.
            return errorText;
        }


        /// <summary>
        /// Maps each known general status to its localized resource string, with a generic fallback
        /// for any value not listed.
        /// </summary>
        private string GetGeneralStatus()
        {
            // The cases compare the status byte against the CIPGeneralStatus constants. HelpTopic
            // switches over the same list, so a new status should be added to both.
            switch (this.GeneralStatus)
            {
                // Each case returns the resource text for one status; the text may hold the
                // EXTENDEDSTATUS placeholder that GetErrorText fills.
                case CIPGeneralStatus.ConnectionFailure:
                    return Resources.CipError_ConnectionFailure;

                case CIPGeneralStatus.ResourceUnavailable:
                    return Resources.CipError_ResourceUnavailable;

                case CIPGeneralStatus.InvalidParameterValue:
                    return Resources.CipError_InvalidParameterValue;

                case CIPGeneralStatus.PathSegmentError:
                    return Resources.CipError_PathSegmentError;

                case CIPGeneralStatus.PathDestinationUnknown:
                    return Resources.CipError_PathDestinationUnknown;

                case CIPGeneralStatus.PartialTransfer:
                    return Resources.CipError_PartialTransfer;

                case CIPGeneralStatus.ConnectionLost:
                    return Resources.CipError_ConnectionLost;

                case CIPGeneralStatus.ServiceNotSupported:
                    return Resources.CipError_ServiceNotSupported;

                case CIPGeneralStatus.InvalidAttributeValue:
                    return Resources.CipError_InvalidAttributeValue;

                case CIPGeneralStatus.AttributeListError:
                    return Resources.CipError_AttributeListError;

                case CIPGeneralStatus.AlreadyInRequestedModeOrState:
                    return Resources.CipError_AlreadyInRequestedModeOrState;

                case CIPGeneralStatus.ObjectStateConflict:
                    return Resources.CipError_ObjectStateConflict;

                case CIPGeneralStatus.ObjectAlreadyExists:
                    return Resources.CipError_ObjectAlreadyExists;

                case CIPGeneralStatus.AttributeNotSettable:
                    return Resources.CipError_AttributeNotSettable;

                case CIPGeneralStatus.PrivilegeViolation:
                    return Resources.CipError_PrivilegeViolation;

                case CIPGeneralStatus.DeviceStateConflict:
                    return Resources.CipError_DeviceStateConflict;

                case CIPGeneralStatus.ReplyDataTooLarge:
                    return Resources.CipError_ReplyDataTooLarge;

                case CIPGeneralStatus.FragmentationOfAPrimitiveValue:
                    return Resources.CipError_FragmentationOfAPrimitiveValue;

                case CIPGeneralStatus.NotEnoughData:
                    return Resources.CipError_NotEnoughData;

                case CIPGeneralStatus.AttributeNotSupported:
                    return Resources.CipError_AttributeNotSupported;

                case CIPGeneralStatus.TooMuchData:
                    return Resources.CipError_TooMuchData;

                case CIPGeneralStatus.ObjectDoesNotExist:
                    return Resources.CipError_ObjectDoesNotExist;

                case CIPGeneralStatus.ServiceFragmentationSequenceNotInProgress:
                    return Resources.CipError_ServiceFragmentationSequenceNotInProgress;

                case CIPGeneralStatus.NoStoredAttributeData:
                    return Resources.CipError_NoStoredAttributeData;

                case CIPGeneralStatus.StoreOperationFailure:
                    return Resources.CipError_StoreOperationFailure;

                case CIPGeneralStatus.RoutingFailure_RequestPacketTooLarge:
                    return Resources.CipError_RoutingFailure_RequestPacketTooLarge;

                case CIPGeneralStatus.RoutingFailure_ResponsePacketTooLarge:
                    return Resources.CipError_RoutingFailure_ResponsePacketTooLarge;

                case CIPGeneralStatus.MissingAttributeListEntryData:
                    return Resources.CipError_MissingAttributeListEntryData;

                case CIPGeneralStatus.InvalidAttributeValueList:
                    return Resources.CipError_InvalidAttributeValueList;

                case CIPGeneralStatus.EmbeddedServiceError:
                    return Resources.CipError_EmbeddedServiceError;

                case CIPGeneralStatus.VendorSpecificError:
                    return Resources.CipError_VendorSpecificError;

                case CIPGeneralStatus.InvalidParameter:
                    return Resources.CipError_InvalidParameter;

                case CIPGeneralStatus.WriteOnceValueOrMediumAlreadyWritten:
                    return Resources.CipError_WriteOnceValueOrMediumAlreadyWritten;

                case CIPGeneralStatus.InvalidReplyReceived:
                    return Resources.CipError_InvalidReplyReceived;

                case CIPGeneralStatus.BufferOverflow:
                    return Resources.CipError_BufferOverflow;

                case CIPGeneralStatus.MessageFormatError:
                    return Resources.CipError_MessageFormatError;

                case CIPGeneralStatus.KeyFailureInPath:
                    return Resources.CipError_KeyFailureInPath;

                case CIPGeneralStatus.PathSizeInvalid:
                    return Resources.CipError_PathSizeInvalid;

                case CIPGeneralStatus.UnexpectedAttributeInList:
                    return Resources.CipError_UnexpectedAttributeInList;

                case CIPGeneralStatus.InvalidMemberID:
                    return Resources.CipError_InvalidMemberID;

                case CIPGeneralStatus.MemberNotSettable:
                    return Resources.CipError_MemberNotSettable;

                case CIPGeneralStatus.Group2OnlyServerGeneralFailure:
                    return Resources.CipError_Group2OnlyServerGeneralFailure;

                case CIPGeneralStatus.UnknownModbusError:
                    return Resources.CipError_UnknownModbusError;

                case CIPGeneralStatus.AttributeNotGettable:
                    return Resources.CipError_AttributeNotGettable;

                default:
                    // An unlisted status uses the generic text with GENERALSTATUS replaced by the
                    // value in lowercase hex. For example, 0xAB becomes "0xab", unlike the
                    // uppercase hex used for the extended status and logging.
                    return Resources.CipError_Status.Replace("GENERALSTATUS", "0x" + this.GeneralStatus.ToString("x2", CultureInfo.InvariantCulture));
            }
        }


        /// <summary>
        /// File name for help.
        /// </summary>
        /// <remarks>If there is no help associated with a given result this is string.empty.</remarks>
        public override string HelpFileName
        {
            // The getter never depends on status: there is no help file for any result, even
            // failures that have a HelpTopic.
            get
            {
                // Returned for every result, success or failure.
                return string.Empty;
            }
        }


        /// <summary>
        /// Topic name for help.
        /// </summary>
        /// <remarks>If there is no help associated with a given result this is string.empty.</remarks>
        public override string HelpTopic
        {
            // Gives the help page name for a failed result, keyed on the same status values as
            // GetGeneralStatus.
            get
            {
                // As in GetErrorText, successful or canceled results have no topic.
                if (this.IsSuccess || this.IsCanceled)
                {
                    // Empty rather than null, matching HelpFileName.
                    return string.Empty;
                }

                // Each listed status maps to a page named after its CIPGeneralStatus member plus
                // ".htm".
                switch (this.GeneralStatus)
                {
                    // Page names follow the member names exactly, so renaming a member does not
                    // rename its page.
                    case CIPGeneralStatus.ConnectionFailure:
                        {
                            return "ConnectionFailure.htm";
                        }
                    case CIPGeneralStatus.ResourceUnavailable:
                        {
                            return "ResourceUnavailable.htm";
                        }
                    case CIPGeneralStatus.InvalidParameterValue:
                        {
                            return "InvalidParameterValue.htm";
                        }
                    case CIPGeneralStatus.PathSegmentError:
                        {
                            return "PathSegmentError.htm";
                        }
                    case CIPGeneralStatus.PathDestinationUnknown:
                        {
                            return "PathDestinationUnknown.htm";
                        }
                    case CIPGeneralStatus.PartialTransfer:
                        {
                            return "PartialTransfer.htm";
                        }
                    case CIPGeneralStatus.ConnectionLost:
                        {
                            return "ConnectionLost.htm";
                        }
                    case CIPGeneralStatus.ServiceNotSupported:
                        {
                            return "ServiceNotSupported.htm";
                        }
                    case CIPGeneralStatus.InvalidAttributeValue:
                        {
                            return "InvalidAttributeValue.htm";
                        }
                    case CIPGeneralStatus.AttributeListError:
                        {
                            return "AttributeListError.htm";
                        }
                    case CIPGeneralStatus.AlreadyInRequestedModeOrState:
                        {
                            return "AlreadyInRequestedModeOrState.htm";
                        }
                    case CIPGeneralStatus.ObjectStateConflict:
                        {
                            return "ObjectStateConflict.htm";
                        }
                    case CIPGeneralStatus.ObjectAlreadyExists:
                        {
                            return "ObjectAlreadyExists.htm";
                        }
                    case CIPGeneralStatus.AttributeNotSettable:
                        {
                            return "AttributeNotSettable.htm";
                        }
                    case CIPGeneralStatus.PrivilegeViolation:
                        {
                            return "PrivilegeViolation.htm";
                        }
                    case CIPGeneralStatus.DeviceStateConflict:
                        {
                            return "DeviceStateConflict.htm";
                        }
                    case CIPGeneralStatus.ReplyDataTooLarge:
                        {
                            return "ReplyDataTooLarge.htm";
                        }
                    case CIPGeneralStatus.FragmentationOfAPrimitiveValue:
                        {
                            return "FragmentationOfAPrimitiveValue.htm";
                        }
                    case CIPGeneralStatus.NotEnoughData:
                        {
                            return "NotEnoughData.htm";
                        }
                    case CIPGeneralStatus.AttributeNotSupported:
                        {
                            return "AttributeNotSupported.htm";
                        }
                    case CIPGeneralStatus.TooMuchData:
                        {
                            return "TooMuchData.htm";
                        }
                    case CIPGeneralStatus.ObjectDoesNotExist:
                        {
                            return "ObjectDoesNotExist.htm";
                        }
                    case CIPGeneralStatus.ServiceFragmentationSequenceNotInProgress:
                        {
                            return "ServiceFragmentationSequenceNotInProgress.htm";
                        }
                    case CIPGeneralStatus.NoStoredAttributeData:
                        {
                            return "NoStoredAttributeData.htm";
                        }
                    case CIPGeneralStatus.StoreOperationFailure:
                        {
                            return "StoreOperationFailure.htm";
                        }
                    case CIPGeneralStatus.RoutingFailure_RequestPacketTooLarge:
                        {
                            return "RoutingFailure_RequestPacketTooLarge.htm";
                        }
                    case CIPGeneralStatus.RoutingFailure_ResponsePacketTooLarge:
                        {
                            return "RoutingFailure_ResponsePacketTooLarge.htm";
                        }
                    case CIPGeneralStatus.MissingAttributeListEntryData:
                        {
                            return "MissingAttributeListEntryData.htm";
                        }
                    case CIPGeneralStatus.InvalidAttributeValueList:
                        {
                            return "InvalidAttributeValueList.htm";
                        }
                    case CIPGeneralStatus.EmbeddedServiceError:
                        {
                            return "EmbeddedServiceError.htm";
                        }
                    case CIPGeneralStatus.VendorSpecificError:
                        {
                            return "VendorSpecificError.htm";
                        }
                    case CIPGeneralStatus.InvalidParameter:
                        {
                            return "InvalidParameter.htm";
                        }
                    case CIPGeneralStatus.WriteOnceValueOrMediumAlreadyWritten:
                        {
                            return "WriteOnceValueOrMediumAlreadyWritten.htm";
                        }
                    case CIPGeneralStatus.InvalidReplyReceived:
                        {
                            return "InvalidReplyReceived.htm";
                        }
                    case CIPGeneralStatus.BufferOverflow:
                        {
                            return "BufferOverflow.htm";
                        }
                    case CIPGeneralStatus.MessageFormatError:
                        {
                            return "MessageFormatError.htm";
                        }
                    case CIPGeneralStatus.KeyFailureInPath:
                        {
                            return "KeyFailureInPath.htm";
                        }
                    case CIPGeneralStatus.PathSizeInvalid:
                        {
                            return "PathSizeInvalid.htm";
                        }
                    case CIPGeneralStatus.UnexpectedAttributeInList:
                        {
                            return "UnexpectedAttributeInList.htm";
                        }
                    case CIPGeneralStatus.InvalidMemberID:
                        {
                            return "InvalidMemberID.htm";
                        }
                    case CIPGeneralStatus.MemberNotSettable:
                        {
                            return "MemberNotSettable.htm";
                        }
                    case CIPGeneralStatus.Group2OnlyServerGeneralFailure:
                        {
                            return "Group2OnlyServerGeneralFailure.htm";
                        }
                    case CIPGeneralStatus.UnknownModbusError:
                        {
                            return "UnknownModbusError.htm";
                        }
                    case CIPGeneralStatus.AttributeNotGettable:
                        {
                            return "AttributeNotGettable.htm";
                        }
                    default:
                        {
                            // Any status not listed above shares one generic page, in the same way
                            // unlisted statuses share the generic error text.
                            return "UnknownError.htm";
                        }
                }
            }
        }


        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="generalStatus">The general status</param>
        public CipResultInfo(byte generalStatus)
            : this(generalStatus, null)
        {
        }


        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="generalStatus">The general status</param>
        /// <param name="additionalStatus">The additional status</param>
        public CipResultInfo(byte generalStatus, byte[] additionalStatus)
            : this(generalStatus, additionalStatus, null)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="generalStatus">The general status</param>
        /// <param name="additionalStatus">The additional status</param>
        /// <param name="originalMessage">The originating message - can be added to the error text</param>
        public CipResultInfo(byte generalStatus, byte[] additionalStatus,CipMessage originalMessage)
            : base((generalStatus == 0))
        {
            // Stored first so that the success check and the later GetErrorText call both read it.
            this.GeneralStatus = generalStatus;
            // Zero is the only success value, matching the flag passed to the base constructor.
            if (this.GeneralStatus == 0)
            {
                // success, don't need to set anything else.
                return;
            }

            // Must come before GetErrorText, which reads AdditionalStatus to fill the
            // EXTENDEDSTATUS placeholder.
            this.AdditionalStatus = additionalStatus;
            // The caption is the same resource string for every CIP error; only the message text
            // varies with the status.
            this.ErrorMessage.Caption = Resources.CipErrorCaption;
            // A null originalMessage leaves the text without the appended original message.
            this.ErrorMessage.Message = GetErrorText(originalMessage);
        }


        /// <summary>
        /// Logging message for the ResultInfo
        /// </summary>
        protected override string LoggingMessage
        {
            // Builds the log text on each read; nothing is cached.
            get
            {
                // A success is logged as a fixed string without calling the base logging text.
                if (this.IsSuccess)
                {
                    // The same text for every successful CIP result.
                    return "CIP Message Success";
                }

                // Log the error
                StringBuilder sb = new StringBuilder(base.LoggingMessage);
                // The status is appended straight after the base logging text, as two uppercase
                // hex digits; e.g. status 5 gives "CIP Error: 0x05".
                sb.AppendFormat("CIP Error: 0x{0:X2}", (Int32)this.GeneralStatus);

                // Holds the base text followed by the CIP status.
                return sb.ToString();
            }
        }
    }
}
