namespace BRIROTO.Comm.Message.Properties
{
    [System.CodeDom.Compiler.GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [System.Diagnostics.DebuggerNonUserCode]
    internal class Resources
    {
        private static System.Resources.ResourceManager resourceMan;

        private static System.Globalization.CultureInfo resourceCulture;

        internal static System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    resourceMan = new System.Resources.ResourceManager("BRIROTO.Comm.Message.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static System.Globalization.CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static string CipErrorCaption
        {
            get { return ResourceManager.GetString("CipErrorCaption", resourceCulture); }
        }

        internal static string CipError_AlreadyInRequestedModeOrState
        {
            get { return ResourceManager.GetString("CipError_AlreadyInRequestedModeOrState", resourceCulture); }
        }

        internal static string CipError_AttributeListError
        {
            get { return ResourceManager.GetString("CipError_AttributeListError", resourceCulture); }
        }

        internal static string CipError_AttributeNotGettable
        {
            get { return ResourceManager.GetString("CipError_AttributeNotGettable", resourceCulture); }
        }

        internal static string CipError_AttributeNotSettable
        {
            get { return ResourceManager.GetString("CipError_AttributeNotSettable", resourceCulture); }
        }

        internal static string CipError_AttributeNotSupported
        {
            get { return ResourceManager.GetString("CipError_AttributeNotSupported", resourceCulture); }
        }

        internal static string CipError_BufferOverflow
        {
            get { return ResourceManager.GetString("CipError_BufferOverflow", resourceCulture); }
        }

        internal static string CipError_ConnectionFailure
        {
            get { return ResourceManager.GetString("CipError_ConnectionFailure", resourceCulture); }
        }

        internal static string CipError_ConnectionLost
        {
            get { return ResourceManager.GetString("CipError_ConnectionLost", resourceCulture); }
        }

        internal static string CipError_DeviceStateConflict
        {
            get { return ResourceManager.GetString("CipError_DeviceStateConflict", resourceCulture); }
        }

        internal static string CipError_EmbeddedServiceError
        {
            get { return ResourceManager.GetString("CipError_EmbeddedServiceError", resourceCulture); }
        }

        internal static string CipError_FragmentationOfAPrimitiveValue
        {
            get { return ResourceManager.GetString("CipError_FragmentationOfAPrimitiveValue", resourceCulture); }
        }

        internal static string CipError_Group2OnlyServerGeneralFailure
        {
            get { return ResourceManager.GetString("CipError_Group2OnlyServerGeneralFailure", resourceCulture); }
        }

        internal static string CipError_InvalidAttributeValue
        {
            get { return ResourceManager.GetString("CipError_InvalidAttributeValue", resourceCulture); }
        }

        internal static string CipError_InvalidAttributeValueList
        {
            get { return ResourceManager.GetString("CipError_InvalidAttributeValueList", resourceCulture); }
        }

        internal static string CipError_InvalidMemberID
        {
            get { return ResourceManager.GetString("CipError_InvalidMemberID", resourceCulture); }
        }

        internal static string CipError_InvalidParameter
        {
            get { return ResourceManager.GetString("CipError_InvalidParameter", resourceCulture); }
        }

        internal static string CipError_InvalidParameterValue
        {
            get { return ResourceManager.GetString("CipError_InvalidParameterValue", resourceCulture); }
        }

        internal static string CipError_InvalidReplyReceived
        {
            get { return ResourceManager.GetString("CipError_InvalidReplyReceived", resourceCulture); }
        }

        internal static string CipError_KeyFailureInPath
        {
            get { return ResourceManager.GetString("CipError_KeyFailureInPath", resourceCulture); }
        }

        internal static string CipError_MemberNotSettable
        {
            get { return ResourceManager.GetString("CipError_MemberNotSettable", resourceCulture); }
        }

        internal static string CipError_MessageFormatError
        {
            get { return ResourceManager.GetString("CipError_MessageFormatError", resourceCulture); }
        }

        internal static string CipError_MissingAttributeListEntryData
        {
            get { return ResourceManager.GetString("CipError_MissingAttributeListEntryData", resourceCulture); }
        }

        internal static string CipError_NoStoredAttributeData
        {
            get { return ResourceManager.GetString("CipError_NoStoredAttributeData", resourceCulture); }
        }

        internal static string CipError_NotEnoughData
        {
            get { return ResourceManager.GetString("CipError_NotEnoughData", resourceCulture); }
        }

        internal static string CipError_ObjectAlreadyExists
        {
            get { return ResourceManager.GetString("CipError_ObjectAlreadyExists", resourceCulture); }
        }

        internal static string CipError_ObjectDoesNotExist
        {
            get { return ResourceManager.GetString("CipError_ObjectDoesNotExist", resourceCulture); }
        }

        internal static string CipError_ObjectStateConflict
        {
            get { return ResourceManager.GetString("CipError_ObjectStateConflict", resourceCulture); }
        }

        internal static string CipError_PartialTransfer
        {
            get { return ResourceManager.GetString("CipError_PartialTransfer", resourceCulture); }
        }

        internal static string CipError_PathDestinationUnknown
        {
            get { return ResourceManager.GetString("CipError_PathDestinationUnknown", resourceCulture); }
        }

        internal static string CipError_PathSegmentError
        {
            get { return ResourceManager.GetString("CipError_PathSegmentError", resourceCulture); }
        }

        internal static string CipError_PathSizeInvalid
        {
            get { return ResourceManager.GetString("CipError_PathSizeInvalid", resourceCulture); }
        }

        internal static string CipError_PrivilegeViolation
        {
            get { return ResourceManager.GetString("CipError_PrivilegeViolation", resourceCulture); }
        }

        internal static string CipError_ReplyDataTooLarge
        {
            get { return ResourceManager.GetString("CipError_ReplyDataTooLarge", resourceCulture); }
        }

        internal static string CipError_ResourceUnavailable
        {
            get { return ResourceManager.GetString("CipError_ResourceUnavailable", resourceCulture); }
        }

        internal static string CipError_RoutingFailure_RequestPacketTooLarge
        {
            get { return ResourceManager.GetString("CipError_RoutingFailure_RequestPacketTooLarge", resourceCulture); }
        }

        internal static string CipError_RoutingFailure_ResponsePacketTooLarge
        {
            get { return ResourceManager.GetString("CipError_RoutingFailure_ResponsePacketTooLarge", resourceCulture); }
        }

        internal static string CipError_ServiceFragmentationSequenceNotInProgress
        {
            get { return ResourceManager.GetString("CipError_ServiceFragmentationSequenceNotInProgress", resourceCulture); }
        }

        internal static string CipError_ServiceNotSupported
        {
            get { return ResourceManager.GetString("CipError_ServiceNotSupported", resourceCulture); }
        }

        internal static string CipError_Status
        {
            get { return ResourceManager.GetString("CipError_Status", resourceCulture); }
        }

        internal static string CipError_StoreOperationFailure
        {
            get { return ResourceManager.GetString("CipError_StoreOperationFailure", resourceCulture); }
        }

        internal static string CipError_TooMuchData
        {
            get { return ResourceManager.GetString("CipError_TooMuchData", resourceCulture); }
        }

        internal static string CipError_UnexpectedAttributeInList
        {
            get { return ResourceManager.GetString("CipError_UnexpectedAttributeInList", resourceCulture); }
        }

        internal static string CipError_UnknownModbusError
        {
            get { return ResourceManager.GetString("CipError_UnknownModbusError", resourceCulture); }
        }

        internal static string CipError_VendorSpecificError
        {
            get { return ResourceManager.GetString("CipError_VendorSpecificError", resourceCulture); }
        }

        internal static string CipError_WriteOnceValueOrMediumAlreadyWritten
        {
            get { return ResourceManager.GetString("CipError_WriteOnceValueOrMediumAlreadyWritten", resourceCulture); }
        }

        internal static string DpiErrorCaption
        {
            get { return ResourceManager.GetString("DpiErrorCaption", resourceCulture); }
        }

        internal static string DpiErrorCauses_ObjectStateConflict_DatalinksLocked
        {
            get { return ResourceManager.GetString("DpiErrorCauses_ObjectStateConflict_DatalinksLocked", resourceCulture); }
        }

        internal static string DpiErrorCauses_ObjectStateConflict_DlxEnabled
        {
            get { return ResourceManager.GetString("DpiErrorCauses_ObjectStateConflict_DlxEnabled", resourceCulture); }
        }

        internal static string DpiErrorCauses_ObjectStateConflict_Running
        {
            get { return ResourceManager.GetString("DpiErrorCauses_ObjectStateConflict_Running", resourceCulture); }
        }

        internal static string DpiErrorSolutions_ObjectStateConflict_DisableIO
        {
            get { return ResourceManager.GetString("DpiErrorSolutions_ObjectStateConflict_DisableIO", resourceCulture); }
        }

        internal static string DpiErrorSolutions_ObjectStateConflict_DlxDisable
        {
            get { return ResourceManager.GetString("DpiErrorSolutions_ObjectStateConflict_DlxDisable", resourceCulture); }
        }

        internal static string DpiErrorSolutions_ObjectStateConflict_StopDevice
        {
            get { return ResourceManager.GetString("DpiErrorSolutions_ObjectStateConflict_StopDevice", resourceCulture); }
        }

        internal static string DpiError_AttributeNotSupported
        {
            get { return ResourceManager.GetString("DpiError_AttributeNotSupported", resourceCulture); }
        }

        internal static string DpiError_ClassNotSupported
        {
            get { return ResourceManager.GetString("DpiError_ClassNotSupported", resourceCulture); }
        }

        internal static string DpiError_DataOutOfRange
        {
            get { return ResourceManager.GetString("DpiError_DataOutOfRange", resourceCulture); }
        }

        internal static string DpiError_InstanceNotSupported
        {
            get { return ResourceManager.GetString("DpiError_InstanceNotSupported", resourceCulture); }
        }

        internal static string DpiError_NoHeader
        {
            get { return ResourceManager.GetString("DpiError_NoHeader", resourceCulture); }
        }

        internal static string DpiError_NotEnoughData
        {
            get { return ResourceManager.GetString("DpiError_NotEnoughData", resourceCulture); }
        }

        internal static string DpiError_ObjectStateConflict
        {
            get { return ResourceManager.GetString("DpiError_ObjectStateConflict", resourceCulture); }
        }

        internal static string DpiError_ResourceUnavailable
        {
            get { return ResourceManager.GetString("DpiError_ResourceUnavailable", resourceCulture); }
        }

        internal static string DpiError_RouterMessageError
        {
            get { return ResourceManager.GetString("DpiError_RouterMessageError", resourceCulture); }
        }

        internal static string DpiError_ServiceFailed
        {
            get { return ResourceManager.GetString("DpiError_ServiceFailed", resourceCulture); }
        }

        internal static string DpiError_ServiceNotValid
        {
            get { return ResourceManager.GetString("DpiError_ServiceNotValid", resourceCulture); }
        }

        internal static string DpiError_ShorterThanExpected
        {
            get { return ResourceManager.GetString("DpiError_ShorterThanExpected", resourceCulture); }
        }

        internal static string DpiError_TooMuchData
        {
            get { return ResourceManager.GetString("DpiError_TooMuchData", resourceCulture); }
        }

        internal static string DpiError_TransportError
        {
            get { return ResourceManager.GetString("DpiError_TransportError", resourceCulture); }
        }

        internal static string DpiError_UnknownError
        {
            get { return ResourceManager.GetString("DpiError_UnknownError", resourceCulture); }
        }

        internal static string OriginalMessage
        {
            get { return ResourceManager.GetString("OriginalMessage", resourceCulture); }
        }

        internal static string PcccErrorCaption
        {
            get { return ResourceManager.GetString("PcccErrorCaption", resourceCulture); }
        }

        internal static string PcccError_ExtSts0F_01
        {
            get { return ResourceManager.GetString("PcccError_ExtSts0F_01", resourceCulture); }
        }

        internal static string PcccError_ExtSts0F_02
        {
            get { return ResourceManager.GetString("PcccError_ExtSts0F_02", resourceCulture); }
        }

        internal static string PcccError_ExtSts0F_03
        {
            get { return ResourceManager.GetString("PcccError_ExtSts0F_03", resourceCulture); }
        }

        internal static string PcccError_ExtSts0F_04
        {
            get { return ResourceManager.GetString("PcccError_ExtSts0F_04", resourceCulture); }
        }

        internal static string PcccError_ExtSts0F_05
        {
            get { return ResourceManager.GetString("PcccError_ExtSts0F_05", resourceCulture); }
        }

        internal static string PcccError_ExtSts0F_06
        {
            get { return ResourceManager.GetString("PcccError_ExtSts0F_06", resourceCulture); }
        }

        internal static string PcccError_ExtSts0F_07
        {
            get { return ResourceManager.GetString("PcccError_ExtSts0F_07", resourceCulture); }
        }

        internal static string PcccError_ExtSts0F_08
        {
            get { return ResourceManager.GetString("PcccError_ExtSts0F_08", resourceCulture); }
        }

        internal static string PcccError_ExtSts0F_09
        {
            get { return ResourceManager.GetString("PcccError_ExtSts0F_09", resourceCulture); }
        }

        internal static string PcccError_ExtSts0F_0A
        {
            get { return ResourceManager.GetString("PcccError_ExtSts0F_0A", resourceCulture); }
        }

        internal static string PcccError_ExtSts0F_0B
        {
            get { return ResourceManager.GetString("PcccError_ExtSts0F_0B", resourceCulture); }
        }

        internal static string PcccError_ExtSts0F_0C
        {
            get { return ResourceManager.GetString("PcccError_ExtSts0F_0C", resourceCulture); }
        }

        internal static string PcccError_ExtSts0F_0D
        {
            get { return ResourceManager.GetString("PcccError_ExtSts0F_0D", resourceCulture); }
        }

        internal static string PcccError_ExtSts0F_0E
        {
            get { return ResourceManager.GetString("PcccError_ExtSts0F_0E", resourceCulture); }
        }

        internal static string PcccError_ExtSts0F_0F
        {
            get { return ResourceManager.GetString("PcccError_ExtSts0F_0F", resourceCulture); }
        }

        internal static string PcccError_ExtSts0F_10
        {
            get { return ResourceManager.GetString("PcccError_ExtSts0F_10", resourceCulture); }
        }

        internal static string PcccError_ExtSts0F_11
        {
            get { return ResourceManager.GetString("PcccError_ExtSts0F_11", resourceCulture); }
        }

        internal static string PcccError_ExtSts0F_12
        {
            get { return ResourceManager.GetString("PcccError_ExtSts0F_12", resourceCulture); }
        }

        internal static string PcccError_ExtSts0F_13
        {
            get { return ResourceManager.GetString("PcccError_ExtSts0F_13", resourceCulture); }
        }

        internal static string PcccError_ExtSts0F_14
        {
            get { return ResourceManager.GetString("PcccError_ExtSts0F_14", resourceCulture); }
        }

        internal static string PcccError_ExtSts0F_15
        {
            get { return ResourceManager.GetString("PcccError_ExtSts0F_15", resourceCulture); }
        }

        internal static string PcccError_ExtSts0F_16
        {
            get { return ResourceManager.GetString("PcccError_ExtSts0F_16", resourceCulture); }
        }

        internal static string PcccError_ExtSts0F_17
        {
            get { return ResourceManager.GetString("PcccError_ExtSts0F_17", resourceCulture); }
        }

        internal static string PcccError_ExtSts0F_18
        {
            get { return ResourceManager.GetString("PcccError_ExtSts0F_18", resourceCulture); }
        }

        internal static string PcccError_ExtSts0F_19
        {
            get { return ResourceManager.GetString("PcccError_ExtSts0F_19", resourceCulture); }
        }

        internal static string PcccError_ExtSts0F_1A
        {
            get { return ResourceManager.GetString("PcccError_ExtSts0F_1A", resourceCulture); }
        }

        internal static string PcccError_ExtSts0F_1B
        {
            get { return ResourceManager.GetString("PcccError_ExtSts0F_1B", resourceCulture); }
        }

        internal static string PcccError_ExtSts0F_1C
        {
            get { return ResourceManager.GetString("PcccError_ExtSts0F_1C", resourceCulture); }
        }

        internal static string PcccError_ExtSts0F_1D
        {
            get { return ResourceManager.GetString("PcccError_ExtSts0F_1D", resourceCulture); }
        }

        internal static string PcccError_ExtSts0F_1E
        {
            get { return ResourceManager.GetString("PcccError_ExtSts0F_1E", resourceCulture); }
        }

        internal static string PcccError_ExtSts0F_1F
        {
            get { return ResourceManager.GetString("PcccError_ExtSts0F_1F", resourceCulture); }
        }

        internal static string PcccError_Grouping
        {
            get { return ResourceManager.GetString("PcccError_Grouping", resourceCulture); }
        }

        internal static string PcccError_Sts_01
        {
            get { return ResourceManager.GetString("PcccError_Sts_01", resourceCulture); }
        }

        internal static string PcccError_Sts_02
        {
            get { return ResourceManager.GetString("PcccError_Sts_02", resourceCulture); }
        }

        internal static string PcccError_Sts_03
        {
            get { return ResourceManager.GetString("PcccError_Sts_03", resourceCulture); }
        }

        internal static string PcccError_Sts_04
        {
            get { return ResourceManager.GetString("PcccError_Sts_04", resourceCulture); }
        }

        internal static string PcccError_Sts_05
        {
            get { return ResourceManager.GetString("PcccError_Sts_05", resourceCulture); }
        }

        internal static string PcccError_Sts_06
        {
            get { return ResourceManager.GetString("PcccError_Sts_06", resourceCulture); }
        }

        internal static string PcccError_Sts_07
        {
            get { return ResourceManager.GetString("PcccError_Sts_07", resourceCulture); }
        }

        internal static string PcccError_Sts_08
        {
            get { return ResourceManager.GetString("PcccError_Sts_08", resourceCulture); }
        }

        internal static string PcccError_Sts_09
        {
            get { return ResourceManager.GetString("PcccError_Sts_09", resourceCulture); }
        }

        internal static string PcccError_Sts_0A
        {
            get { return ResourceManager.GetString("PcccError_Sts_0A", resourceCulture); }
        }

        internal static string PcccError_Sts_10
        {
            get { return ResourceManager.GetString("PcccError_Sts_10", resourceCulture); }
        }

        internal static string PcccError_Sts_20
        {
            get { return ResourceManager.GetString("PcccError_Sts_20", resourceCulture); }
        }

        internal static string PcccError_Sts_30
        {
            get { return ResourceManager.GetString("PcccError_Sts_30", resourceCulture); }
        }

        internal static string PcccError_Sts_40
        {
            get { return ResourceManager.GetString("PcccError_Sts_40", resourceCulture); }
        }

        internal static string PcccError_Sts_50
        {
            get { return ResourceManager.GetString("PcccError_Sts_50", resourceCulture); }
        }

        internal static string PcccError_Sts_60
        {
            get { return ResourceManager.GetString("PcccError_Sts_60", resourceCulture); }
        }

        internal static string PcccError_Sts_70
        {
            get { return ResourceManager.GetString("PcccError_Sts_70", resourceCulture); }
        }

        internal static string PcccError_Sts_80
        {
            get { return ResourceManager.GetString("PcccError_Sts_80", resourceCulture); }
        }

        internal static string PcccError_Sts_90
        {
            get { return ResourceManager.GetString("PcccError_Sts_90", resourceCulture); }
        }

        internal static string PcccError_Sts_A0
        {
            get { return ResourceManager.GetString("PcccError_Sts_A0", resourceCulture); }
        }

        internal static string PcccError_Sts_A2
        {
            get { return ResourceManager.GetString("PcccError_Sts_A2", resourceCulture); }
        }

        internal static string PcccError_Sts_A4
        {
            get { return ResourceManager.GetString("PcccError_Sts_A4", resourceCulture); }
        }

        internal static string PcccError_Sts_A5
        {
            get { return ResourceManager.GetString("PcccError_Sts_A5", resourceCulture); }
        }

        internal static string PcccError_Sts_A7
        {
            get { return ResourceManager.GetString("PcccError_Sts_A7", resourceCulture); }
        }

        internal static string PcccError_Sts_A8
        {
            get { return ResourceManager.GetString("PcccError_Sts_A8", resourceCulture); }
        }

        internal static string PcccError_Sts_A9
        {
            get { return ResourceManager.GetString("PcccError_Sts_A9", resourceCulture); }
        }

        internal static string PcccError_Sts_B0
        {
            get { return ResourceManager.GetString("PcccError_Sts_B0", resourceCulture); }
        }

        internal static string PcccError_Sts_C0
        {
            get { return ResourceManager.GetString("PcccError_Sts_C0", resourceCulture); }
        }

        internal static string PcccError_Sts_D0
        {
            get { return ResourceManager.GetString("PcccError_Sts_D0", resourceCulture); }
        }
    }
}
