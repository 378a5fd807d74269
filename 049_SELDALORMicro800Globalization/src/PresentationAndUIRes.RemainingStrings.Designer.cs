namespace SELDALOR.Micro800.Globalization {
    /// <summary>
    /// The strings of PresentationAndUIRes that its callers read and the other parts of the class did not declare.
    /// </summary>
    public partial class PresentationAndUIRes {

        public static string AllInterruptGroupsAreUsed {
            get {
                return ResourceManager.GetString("AllInterruptGroupsAreUsed", resourceCulture);
            }
        }

        public static string AllPortsDisabledErrorMessage {
            get {
                return ResourceManager.GetString("AllPortsDisabledErrorMessage", resourceCulture);
            }
        }

        public static string AllProgramsAreUsed {
            get {
                return ResourceManager.GetString("AllProgramsAreUsed", resourceCulture);
            }
        }

        public static string AutoStartLabel {
            get {
                return ResourceManager.GetString("AutoStartLabel", resourceCulture);
            }
        }

        public static string BatteryLevelDead {
            get {
                return ResourceManager.GetString("BatteryLevelDead", resourceCulture);
            }
        }

        public static string CatalogMgrUnknownModule {
            get {
                return ResourceManager.GetString("CatalogMgrUnknownModule", resourceCulture);
            }
        }

        public static string ControllerChangeLogImportResult {
            get {
                return ResourceManager.GetString("ControllerChangeLogImportResult", resourceCulture);
            }
        }

        public static string ControllerChangeLogImportingProjectSuccessText {
            get {
                return ResourceManager.GetString("ControllerChangeLogImportingProjectSuccessText", resourceCulture);
            }
        }

        public static string ControllerChangeLogImportingProjectText {
            get {
                return ResourceManager.GetString("ControllerChangeLogImportingProjectText", resourceCulture);
            }
        }

        public static string ControllerChangeLogNewProjectName {
            get {
                return ResourceManager.GetString("ControllerChangeLogNewProjectName", resourceCulture);
            }
        }

        public static string ControllerChangeLogProjectFileSaveMessage {
            get {
                return ResourceManager.GetString("ControllerChangeLogProjectFileSaveMessage", resourceCulture);
            }
        }

        public static string ControllerChangeLogResultMessage {
            get {
                return ResourceManager.GetString("ControllerChangeLogResultMessage", resourceCulture);
            }
        }

        public static string ControllerChangeLogSaveConfigurationStatus {
            get {
                return ResourceManager.GetString("ControllerChangeLogSaveConfigurationStatus", resourceCulture);
            }
        }

        public static string ControllerChangeLogStatusSymbol {
            get {
                return ResourceManager.GetString("ControllerChangeLogStatusSymbol", resourceCulture);
            }
        }

        public static string ControllerChangeLogSuccessStatus {
            get {
                return ResourceManager.GetString("ControllerChangeLogSuccessStatus", resourceCulture);
            }
        }

        public static string ControllerChangeMemoryCardFeatureWarning {
            get {
                return ResourceManager.GetString("ControllerChangeMemoryCardFeatureWarning", resourceCulture);
            }
        }

        public static string ControllerChangeMemoryFeatureWarning {
            get {
                return ResourceManager.GetString("ControllerChangeMemoryFeatureWarning", resourceCulture);
            }
        }

        public static string ControllerChangeMicro820SerialPortASCIIWarningMessage {
            get {
                return ResourceManager.GetString("ControllerChangeMicro820SerialPortASCIIWarningMessage", resourceCulture);
            }
        }

        public static string ControllerChangeMicro820SerialPortModbusWarningMessage {
            get {
                return ResourceManager.GetString("ControllerChangeMicro820SerialPortModbusWarningMessage", resourceCulture);
            }
        }

        public static string ControllerChangeMotionFeatureLessAxisWarning {
            get {
                return ResourceManager.GetString("ControllerChangeMotionFeatureLessAxisWarning", resourceCulture);
            }
        }

        public static string ControllerChangeMotionFeatureWarning {
            get {
                return ResourceManager.GetString("ControllerChangeMotionFeatureWarning", resourceCulture);
            }
        }

        public static string ControllerChangeOutputFeatureLessOutputWarning {
            get {
                return ResourceManager.GetString("ControllerChangeOutputFeatureLessOutputWarning", resourceCulture);
            }
        }

        public static string ControllerChangeOutputFeatureWarning {
            get {
                return ResourceManager.GetString("ControllerChangeOutputFeatureWarning", resourceCulture);
            }
        }

        public static string ControllerChangePlugInModuleFeatureDeleteModuleWarning {
            get {
                return ResourceManager.GetString("ControllerChangePlugInModuleFeatureDeleteModuleWarning", resourceCulture);
            }
        }

        public static string ControllerChangePlugInModuleFeatureLessModulesWarning {
            get {
                return ResourceManager.GetString("ControllerChangePlugInModuleFeatureLessModulesWarning", resourceCulture);
            }
        }

        public static string ControllerChangePlugInModuleFeatureWarning {
            get {
                return ResourceManager.GetString("ControllerChangePlugInModuleFeatureWarning", resourceCulture);
            }
        }

        public static string ControllerChangePlugInModuleGeneralDesWarningMessage {
            get {
                return ResourceManager.GetString("ControllerChangePlugInModuleGeneralDesWarningMessage", resourceCulture);
            }
        }

        public static string ControllerChangePlugInModuleNotSupportDeleteModuleWarning {
            get {
                return ResourceManager.GetString("ControllerChangePlugInModuleNotSupportDeleteModuleWarning", resourceCulture);
            }
        }

        public static string ControllerChangeProjectConversionLabel {
            get {
                return ResourceManager.GetString("ControllerChangeProjectConversionLabel", resourceCulture);
            }
        }

        public static string ControllerChangeProjectNameEmptyValidationError {
            get {
                return ResourceManager.GetString("ControllerChangeProjectNameEmptyValidationError", resourceCulture);
            }
        }

        public static string ControllerChangeProjectNameSpecialCharactersValidationError {
            get {
                return ResourceManager.GetString("ControllerChangeProjectNameSpecialCharactersValidationError", resourceCulture);
            }
        }

        public static string ControllerChangeProjectPresentValidationError {
            get {
                return ResourceManager.GetString("ControllerChangeProjectPresentValidationError", resourceCulture);
            }
        }

        public static string ControllerChangeRecipeFeatureWarning {
            get {
                return ResourceManager.GetString("ControllerChangeRecipeFeatureWarning", resourceCulture);
            }
        }

        public static string ControllerChangeRemoteLCDFeatureConfigWarning {
            get {
                return ResourceManager.GetString("ControllerChangeRemoteLCDFeatureConfigWarning", resourceCulture);
            }
        }

        public static string ControllerChangeRemoteLCDFeatureWarning {
            get {
                return ResourceManager.GetString("ControllerChangeRemoteLCDFeatureWarning", resourceCulture);
            }
        }

        public static string ControllerChangeSameProjectNameValidationError {
            get {
                return ResourceManager.GetString("ControllerChangeSameProjectNameValidationError", resourceCulture);
            }
        }

        public static string ControllerChangeTargetControllerEmptyValidationError {
            get {
                return ResourceManager.GetString("ControllerChangeTargetControllerEmptyValidationError", resourceCulture);
            }
        }

        public static string ControllerChangeTargetControllerSameNameError {
            get {
                return ResourceManager.GetString("ControllerChangeTargetControllerSameNameError", resourceCulture);
            }
        }

        public static string ControllerChangeTargetControllerSpacesValidationError {
            get {
                return ResourceManager.GetString("ControllerChangeTargetControllerSpacesValidationError", resourceCulture);
            }
        }

        public static string ControllerChangeTargetNotSupportMotionCaption {
            get {
                return ResourceManager.GetString("ControllerChangeTargetNotSupportMotionCaption", resourceCulture);
            }
        }

        public static string ControllerChangeWarningInterruptTypeSmaller {
            get {
                return ResourceManager.GetString("ControllerChangeWarningInterruptTypeSmaller", resourceCulture);
            }
        }

        public static string ControllerCtrlMemoryModuleCaption {
            get {
                return ResourceManager.GetString("ControllerCtrlMemoryModuleCaption", resourceCulture);
            }
        }

        public static string ControllerImageCaption {
            get {
                return ResourceManager.GetString("ControllerImageCaption", resourceCulture);
            }
        }

        public static string ControllerIsMicro810Caption {
            get {
                return ResourceManager.GetString("ControllerIsMicro810Caption", resourceCulture);
            }
        }

        public static string ControllerNoPasswordMessage {
            get {
                return ResourceManager.GetString("ControllerNoPasswordMessage", resourceCulture);
            }
        }

        public static string ControllerProductFamilyCaption {
            get {
                return ResourceManager.GetString("ControllerProductFamilyCaption", resourceCulture);
            }
        }

        public static string ControllerProjectContentMismatch {
            get {
                return ResourceManager.GetString("ControllerProjectContentMismatch", resourceCulture);
            }
        }

        public static string ControllerUserDefinedNameCaption {
            get {
                return ResourceManager.GetString("ControllerUserDefinedNameCaption", resourceCulture);
            }
        }

        public static string ControllerUserManualPathCaption {
            get {
                return ResourceManager.GetString("ControllerUserManualPathCaption", resourceCulture);
            }
        }

        public static string ControllerUserManualsCaption {
            get {
                return ResourceManager.GetString("ControllerUserManualsCaption", resourceCulture);
            }
        }

        public static string DF1ACKTimeOutRangeMessage {
            get {
                return ResourceManager.GetString("DF1ACKTimeOutRangeMessage", resourceCulture);
            }
        }

        public static string DF1DriverAckTimeoutCaption {
            get {
                return ResourceManager.GetString("DF1DriverAckTimeoutCaption", resourceCulture);
            }
        }

        public static string DF1DriverDF1ModeHDMaster {
            get {
                return ResourceManager.GetString("DF1DriverDF1ModeHDMaster", resourceCulture);
            }
        }

        public static string DF1DriverDF1ModeHDSlave {
            get {
                return ResourceManager.GetString("DF1DriverDF1ModeHDSlave", resourceCulture);
            }
        }

        public static string DF1DriverDF1ModePointToPoint {
            get {
                return ResourceManager.GetString("DF1DriverDF1ModePointToPoint", resourceCulture);
            }
        }

        public static string DF1DriverDF1ModeShutDown {
            get {
                return ResourceManager.GetString("DF1DriverDF1ModeShutDown", resourceCulture);
            }
        }

        public static string DF1DriverDF1ModeTitleCaption {
            get {
                return ResourceManager.GetString("DF1DriverDF1ModeTitleCaption", resourceCulture);
            }
        }

        public static string DF1DriverDuplPacketDetCaption {
            get {
                return ResourceManager.GetString("DF1DriverDuplPacketDetCaption", resourceCulture);
            }
        }

        public static string DF1DriverEPollingModeAllowSlaveInitiateRangeValue {
            get {
                return ResourceManager.GetString("DF1DriverEPollingModeAllowSlaveInitiateRangeValue", resourceCulture);
            }
        }

        public static string DF1DriverEPollingModeMultipleMessageXferPerScanRangeValue {
            get {
                return ResourceManager.GetString("DF1DriverEPollingModeMultipleMessageXferPerScanRangeValue", resourceCulture);
            }
        }

        public static string DF1DriverEPollingModeSingleMessageXferPerScanRangeValue {
            get {
                return ResourceManager.GetString("DF1DriverEPollingModeSingleMessageXferPerScanRangeValue", resourceCulture);
            }
        }

        public static string DF1DriverEmbeddedRespAfterOneRangeValue {
            get {
                return ResourceManager.GetString("DF1DriverEmbeddedRespAfterOneRangeValue", resourceCulture);
            }
        }

        public static string DF1DriverEmbeddedRespCaption {
            get {
                return ResourceManager.GetString("DF1DriverEmbeddedRespCaption", resourceCulture);
            }
        }

        public static string DF1DriverEmbeddedRespUnconditionallyRangeValue {
            get {
                return ResourceManager.GetString("DF1DriverEmbeddedRespUnconditionallyRangeValue", resourceCulture);
            }
        }

        public static string DF1DriverEnqRetriesCaption {
            get {
                return ResourceManager.GetString("DF1DriverEnqRetriesCaption", resourceCulture);
            }
        }

        public static string DF1DriverEotSuppressCaption {
            get {
                return ResourceManager.GetString("DF1DriverEotSuppressCaption", resourceCulture);
            }
        }

        public static string DF1DriverErrorDetBccRangeValue {
            get {
                return ResourceManager.GetString("DF1DriverErrorDetBccRangeValue", resourceCulture);
            }
        }

        public static string DF1DriverErrorDetCaption {
            get {
                return ResourceManager.GetString("DF1DriverErrorDetCaption", resourceCulture);
            }
        }

        public static string DF1DriverErrorDetCrcRangeValue {
            get {
                return ResourceManager.GetString("DF1DriverErrorDetCrcRangeValue", resourceCulture);
            }
        }

        public static string DF1DriverNakRetriesCaption {
            get {
                return ResourceManager.GetString("DF1DriverNakRetriesCaption", resourceCulture);
            }
        }

        public static string DF1DriverPollGroupSizeCaption {
            get {
                return ResourceManager.GetString("DF1DriverPollGroupSizeCaption", resourceCulture);
            }
        }

        public static string DF1DriverPollingModeCaption {
            get {
                return ResourceManager.GetString("DF1DriverPollingModeCaption", resourceCulture);
            }
        }

        public static string DF1DriverReplyMsgWaitCaption {
            get {
                return ResourceManager.GetString("DF1DriverReplyMsgWaitCaption", resourceCulture);
            }
        }

        public static string DF1DriverSlavePollTimeoutCaption {
            get {
                return ResourceManager.GetString("DF1DriverSlavePollTimeoutCaption", resourceCulture);
            }
        }

        public static string DF1DriverStationAddressCaption {
            get {
                return ResourceManager.GetString("DF1DriverStationAddressCaption", resourceCulture);
            }
        }

        public static string DF1DriverXmitRetriesCaption {
            get {
                return ResourceManager.GetString("DF1DriverXmitRetriesCaption", resourceCulture);
            }
        }

        public static string DF1ENQRetriesOutRangeMessage {
            get {
                return ResourceManager.GetString("DF1ENQRetriesOutRangeMessage", resourceCulture);
            }
        }

        public static string DF1NAKRetiresOutRangeMessage {
            get {
                return ResourceManager.GetString("DF1NAKRetiresOutRangeMessage", resourceCulture);
            }
        }

        public static string DF1StationAddressOutRangeMessage {
            get {
                return ResourceManager.GetString("DF1StationAddressOutRangeMessage", resourceCulture);
            }
        }

        public static string DF1TransmitRetiresOutRangeMessage {
            get {
                return ResourceManager.GetString("DF1TransmitRetiresOutRangeMessage", resourceCulture);
            }
        }

        public static string DNETExplictFuntionBlockUsedErrorMessage {
            get {
                return ResourceManager.GetString("DNETExplictFuntionBlockUsedErrorMessage", resourceCulture);
            }
        }

        public static string DNETRevisionBackwardCompatible {
            get {
                return ResourceManager.GetString("DNETRevisionBackwardCompatible", resourceCulture);
            }
        }

        public static string DNETRevisionNotCompatible {
            get {
                return ResourceManager.GetString("DNETRevisionNotCompatible", resourceCulture);
            }
        }

        public static string DataProtectionDataTypeChangedError {
            get {
                return ResourceManager.GetString("DataProtectionDataTypeChangedError", resourceCulture);
            }
        }

        public static string DataProtectionDimensionChangedError {
            get {
                return ResourceManager.GetString("DataProtectionDimensionChangedError", resourceCulture);
            }
        }

        public static string DataProtectionInvalidArrayDimesnionError {
            get {
                return ResourceManager.GetString("DataProtectionInvalidArrayDimesnionError", resourceCulture);
            }
        }

        public static string DataProtectionMaxLimitExceedError {
            get {
                return ResourceManager.GetString("DataProtectionMaxLimitExceedError", resourceCulture);
            }
        }

        public static string DataProtectionSizeChangedError {
            get {
                return ResourceManager.GetString("DataProtectionSizeChangedError", resourceCulture);
            }
        }

        public static string DataProtectionStructureNotSupportedError {
            get {
                return ResourceManager.GetString("DataProtectionStructureNotSupportedError", resourceCulture);
            }
        }

        public static string DataProtectionSubElementNotSupportedError {
            get {
                return ResourceManager.GetString("DataProtectionSubElementNotSupportedError", resourceCulture);
            }
        }

        public static string DataProtectionUserDefinedDataTypeError {
            get {
                return ResourceManager.GetString("DataProtectionUserDefinedDataTypeError", resourceCulture);
            }
        }

        public static string DatalogViewModelExportDatalogFailMessage {
            get {
                return ResourceManager.GetString("DatalogViewModelExportDatalogFailMessage", resourceCulture);
            }
        }

        public static string DatalogViewModelExportDatalogReplaceSuccessMessage {
            get {
                return ResourceManager.GetString("DatalogViewModelExportDatalogReplaceSuccessMessage", resourceCulture);
            }
        }

        public static string DatalogViewModelExportDatalogSuccessMessage {
            get {
                return ResourceManager.GetString("DatalogViewModelExportDatalogSuccessMessage", resourceCulture);
            }
        }

        public static string DatalogViewModelImportDatalogFailMessage {
            get {
                return ResourceManager.GetString("DatalogViewModelImportDatalogFailMessage", resourceCulture);
            }
        }

        public static string DatalogViewModelImportDatalogSuccessMessage {
            get {
                return ResourceManager.GetString("DatalogViewModelImportDatalogSuccessMessage", resourceCulture);
            }
        }

        public static string DatalogViewModelImportExportDatalogFilter {
            get {
                return ResourceManager.GetString("DatalogViewModelImportExportDatalogFilter", resourceCulture);
            }
        }

        public static string DeviceInfoDigitalIOExceedMessage {
            get {
                return ResourceManager.GetString("DeviceInfoDigitalIOExceedMessage", resourceCulture);
            }
        }

        public static string DeviceInfoTreeControllerCaption {
            get {
                return ResourceManager.GetString("DeviceInfoTreeControllerCaption", resourceCulture);
            }
        }

        public static string DeviceInfoTreeEmbeddedIOCaption {
            get {
                return ResourceManager.GetString("DeviceInfoTreeEmbeddedIOCaption", resourceCulture);
            }
        }

        public static string DeviceInfoTreeExpansionAvailableCaption {
            get {
                return ResourceManager.GetString("DeviceInfoTreeExpansionAvailableCaption", resourceCulture);
            }
        }

        public static string DeviceInfoTreeLCDModuleCaption {
            get {
                return ResourceManager.GetString("DeviceInfoTreeLCDModuleCaption", resourceCulture);
            }
        }

        public static string DeviceInfoTreeNewAxisCaption {
            get {
                return ResourceManager.GetString("DeviceInfoTreeNewAxisCaption", resourceCulture);
            }
        }

        public static string DeviceInfoTreeRemoteLCDCaption {
            get {
                return ResourceManager.GetString("DeviceInfoTreeRemoteLCDCaption", resourceCulture);
            }
        }

        public static string DeviceInfoTreeSDCardCaption {
            get {
                return ResourceManager.GetString("DeviceInfoTreeSDCardCaption", resourceCulture);
            }
        }

        public static string DeviceInfoTreeSerialPortCaption {
            get {
                return ResourceManager.GetString("DeviceInfoTreeSerialPortCaption", resourceCulture);
            }
        }

        public static string DeviceInfoTreeUSBPortCaption {
            get {
                return ResourceManager.GetString("DeviceInfoTreeUSBPortCaption", resourceCulture);
            }
        }

        public static string DeviceNameAlreadyExistValidationError {
            get {
                return ResourceManager.GetString("DeviceNameAlreadyExistValidationError", resourceCulture);
            }
        }

        public static string DeviceNetAutoscanDisableValue {
            get {
                return ResourceManager.GetString("DeviceNetAutoscanDisableValue", resourceCulture);
            }
        }

        public static string DeviceNetAutoscanEnableValue {
            get {
                return ResourceManager.GetString("DeviceNetAutoscanEnableValue", resourceCulture);
            }
        }

        public static string DeviceNetBaudRateKbpsCaption {
            get {
                return ResourceManager.GetString("DeviceNetBaudRateKbpsCaption", resourceCulture);
            }
        }

        public static string DeviceNetModeIdleValue {
            get {
                return ResourceManager.GetString("DeviceNetModeIdleValue", resourceCulture);
            }
        }

        public static string DeviceNetModeRunValue {
            get {
                return ResourceManager.GetString("DeviceNetModeRunValue", resourceCulture);
            }
        }

        public static string DiagnoseButtonTextCaption {
            get {
                return ResourceManager.GetString("DiagnoseButtonTextCaption", resourceCulture);
            }
        }

        public static string DiagnosticCatalogIDWarning {
            get {
                return ResourceManager.GetString("DiagnosticCatalogIDWarning", resourceCulture);
            }
        }

        public static string DiagnosticFaultOverrideWarning {
            get {
                return ResourceManager.GetString("DiagnosticFaultOverrideWarning", resourceCulture);
            }
        }

        public static string DiagnosticIncludeLogicalWarning {
            get {
                return ResourceManager.GetString("DiagnosticIncludeLogicalWarning", resourceCulture);
            }
        }

        public static string DiagnosticLoadOnPowerUpWarning {
            get {
                return ResourceManager.GetString("DiagnosticLoadOnPowerUpWarning", resourceCulture);
            }
        }

        public static string DiagnosticLogicalValueIncludedLabel {
            get {
                return ResourceManager.GetString("DiagnosticLogicalValueIncludedLabel", resourceCulture);
            }
        }

        public static string DiagnosticLogicalValueNotIncludedLabel {
            get {
                return ResourceManager.GetString("DiagnosticLogicalValueNotIncludedLabel", resourceCulture);
            }
        }

        public static string DiagnosticModeBehaviorWarning {
            get {
                return ResourceManager.GetString("DiagnosticModeBehaviorWarning", resourceCulture);
            }
        }

        public static string DiagnosticOverwriteEthernetWarning {
            get {
                return ResourceManager.GetString("DiagnosticOverwriteEthernetWarning", resourceCulture);
            }
        }

        public static string DiagnosticProjectVersionWarning {
            get {
                return ResourceManager.GetString("DiagnosticProjectVersionWarning", resourceCulture);
            }
        }

        public static string DiagnosticsDNETCaption {
            get {
                return ResourceManager.GetString("DiagnosticsDNETCaption", resourceCulture);
            }
        }

        public static string DiagnosticsDNETConflictSettingCaption {
            get {
                return ResourceManager.GetString("DiagnosticsDNETConflictSettingCaption", resourceCulture);
            }
        }

        public static string DiagnosticsPlugInConflictSettingCaption {
            get {
                return ResourceManager.GetString("DiagnosticsPlugInConflictSettingCaption", resourceCulture);
            }
        }

        public static string DifferentCpation {
            get {
                return ResourceManager.GetString("DifferentCpation", resourceCulture);
            }
        }

        public static string DisconnectActionMessage {
            get {
                return ResourceManager.GetString("DisconnectActionMessage", resourceCulture);
            }
        }

        public static string DisconnectActionTitle {
            get {
                return ResourceManager.GetString("DisconnectActionTitle", resourceCulture);
            }
        }

        public static string DownloadConfirmationDialogTitle {
            get {
                return ResourceManager.GetString("DownloadConfirmationDialogTitle", resourceCulture);
            }
        }

        public static string DownloadCurrentProject {
            get {
                return ResourceManager.GetString("DownloadCurrentProject", resourceCulture);
            }
        }

        public static string DownloadProjectOnly {
            get {
                return ResourceManager.GetString("DownloadProjectOnly", resourceCulture);
            }
        }

        public static string DownloadProjectWithLogicalValue {
            get {
                return ResourceManager.GetString("DownloadProjectWithLogicalValue", resourceCulture);
            }
        }

        public static string DownloadUploadConfirmation {
            get {
                return ResourceManager.GetString("DownloadUploadConfirmation", resourceCulture);
            }
        }

        public static string DownloadfailedMessage {
            get {
                return ResourceManager.GetString("DownloadfailedMessage", resourceCulture);
            }
        }

        public static string EdgeTriggerOnLabelText {
            get {
                return ResourceManager.GetString("EdgeTriggerOnLabelText", resourceCulture);
            }
        }

        public static string EmbeddedFileWarningTooltip {
            get {
                return ResourceManager.GetString("EmbeddedFileWarningTooltip", resourceCulture);
            }
        }

        public static string EmbeddedIOCaption {
            get {
                return ResourceManager.GetString("EmbeddedIOCaption", resourceCulture);
            }
        }

        public static string EmbeddedIOFallingRangeValue {
            get {
                return ResourceManager.GetString("EmbeddedIOFallingRangeValue", resourceCulture);
            }
        }

        public static string EmbeddedIOInputCalibrationGainError {
            get {
                return ResourceManager.GetString("EmbeddedIOInputCalibrationGainError", resourceCulture);
            }
        }

        public static string EmbeddedIOInputCalibrationOffsetError {
            get {
                return ResourceManager.GetString("EmbeddedIOInputCalibrationOffsetError", resourceCulture);
            }
        }

        public static string EmbeddedIOInputCaption {
            get {
                return ResourceManager.GetString("EmbeddedIOInputCaption", resourceCulture);
            }
        }

        public static string EmbeddedIOInputFilterDefaultRangeValue {
            get {
                return ResourceManager.GetString("EmbeddedIOInputFilterDefaultRangeValue", resourceCulture);
            }
        }

        public static string EmbeddedIOInputFilterError {
            get {
                return ResourceManager.GetString("EmbeddedIOInputFilterError", resourceCulture);
            }
        }

        public static string EmbeddedIOOutputCaption {
            get {
                return ResourceManager.GetString("EmbeddedIOOutputCaption", resourceCulture);
            }
        }

        public static string EmbeddedIORisingRangeValue {
            get {
                return ResourceManager.GetString("EmbeddedIORisingRangeValue", resourceCulture);
            }
        }

        public static string EmbeddedProjectVarNeedBuildTooltip {
            get {
                return ResourceManager.GetString("EmbeddedProjectVarNeedBuildTooltip", resourceCulture);
            }
        }

        public static string ErrorOutputMessageFormat {
            get {
                return ResourceManager.GetString("ErrorOutputMessageFormat", resourceCulture);
            }
        }

        public static string EthernetDisconnectFooterMessage {
            get {
                return ResourceManager.GetString("EthernetDisconnectFooterMessage", resourceCulture);
            }
        }

        public static string EthernetDisconnectionMessage {
            get {
                return ResourceManager.GetString("EthernetDisconnectionMessage", resourceCulture);
            }
        }

        public static string EthernetLinkDupFullRangeValue {
            get {
                return ResourceManager.GetString("EthernetLinkDupFullRangeValue", resourceCulture);
            }
        }

        public static string EthernetLinkDupHalfRangeValue {
            get {
                return ResourceManager.GetString("EthernetLinkDupHalfRangeValue", resourceCulture);
            }
        }

        public static string EthernetLinkStateDisableRangeValue {
            get {
                return ResourceManager.GetString("EthernetLinkStateDisableRangeValue", resourceCulture);
            }
        }

        public static string EthernetLinkStateEnableRangeValue {
            get {
                return ResourceManager.GetString("EthernetLinkStateEnableRangeValue", resourceCulture);
            }
        }

        public static string EthernetOnlineUnknownValue {
            get {
                return ResourceManager.GetString("EthernetOnlineUnknownValue", resourceCulture);
            }
        }

        public static string EthernetPortChangedItemsCaption {
            get {
                return ResourceManager.GetString("EthernetPortChangedItemsCaption", resourceCulture);
            }
        }

        public static string EthernetPortDownloadFailMessage {
            get {
                return ResourceManager.GetString("EthernetPortDownloadFailMessage", resourceCulture);
            }
        }

        public static string EthernetProtocolGeneralValue {
            get {
                return ResourceManager.GetString("EthernetProtocolGeneralValue", resourceCulture);
            }
        }

        public static string EthernetProtocolSocketValue {
            get {
                return ResourceManager.GetString("EthernetProtocolSocketValue", resourceCulture);
            }
        }

        public static string ExpansionConfigDataCannotExceed255WordsMsessage {
            get {
                return ResourceManager.GetString("ExpansionConfigDataCannotExceed255WordsMsessage", resourceCulture);
            }
        }

        public static string ExpansionIOCatalogIDCaption {
            get {
                return ResourceManager.GetString("ExpansionIOCatalogIDCaption", resourceCulture);
            }
        }

        public static string ExpansionIOChartScanIntervalTitle {
            get {
                return ResourceManager.GetString("ExpansionIOChartScanIntervalTitle", resourceCulture);
            }
        }

        public static string ExpansionIOConfigNotContiguousMessage {
            get {
                return ResourceManager.GetString("ExpansionIOConfigNotContiguousMessage", resourceCulture);
            }
        }

        public static string ExpansionIOConfirmReplaceModuleMessage {
            get {
                return ResourceManager.GetString("ExpansionIOConfirmReplaceModuleMessage", resourceCulture);
            }
        }

        public static string ExpansionIOConfirmSlideMessage {
            get {
                return ResourceManager.GetString("ExpansionIOConfirmSlideMessage", resourceCulture);
            }
        }

        public static string ExpansionIOInitialSyncOFFValue {
            get {
                return ResourceManager.GetString("ExpansionIOInitialSyncOFFValue", resourceCulture);
            }
        }

        public static string ExpansionIOInitialSyncONValue {
            get {
                return ResourceManager.GetString("ExpansionIOInitialSyncONValue", resourceCulture);
            }
        }

        public static string ExpansionIOMessageCaption {
            get {
                return ResourceManager.GetString("ExpansionIOMessageCaption", resourceCulture);
            }
        }

        public static string ExpansionIOMutipleScanIntervalCaption {
            get {
                return ResourceManager.GetString("ExpansionIOMutipleScanIntervalCaption", resourceCulture);
            }
        }

        public static string ExpansionIOMutipleScanIntervalColumnCaption {
            get {
                return ResourceManager.GetString("ExpansionIOMutipleScanIntervalColumnCaption", resourceCulture);
            }
        }

        public static string ExpansionIONoScanIntervalCaption {
            get {
                return ResourceManager.GetString("ExpansionIONoScanIntervalCaption", resourceCulture);
            }
        }

        public static string ExpansionIONotSupportInSlotMessage {
            get {
                return ResourceManager.GetString("ExpansionIONotSupportInSlotMessage", resourceCulture);
            }
        }

        public static string ExpansionIONumExceedMessage {
            get {
                return ResourceManager.GetString("ExpansionIONumExceedMessage", resourceCulture);
            }
        }

        public static string ExpansionIONumberofExpansionIOCaption {
            get {
                return ResourceManager.GetString("ExpansionIONumberofExpansionIOCaption", resourceCulture);
            }
        }

        public static string ExpansionIOPresenterNeedPowerSupplyToolTip {
            get {
                return ResourceManager.GetString("ExpansionIOPresenterNeedPowerSupplyToolTip", resourceCulture);
            }
        }

        public static string ExpansionIOPresenterValidateExpansionInputValueMessage {
            get {
                return ResourceManager.GetString("ExpansionIOPresenterValidateExpansionInputValueMessage", resourceCulture);
            }
        }

        public static string ExpansionIOPresenterValidateExpansionOutputValueMessage {
            get {
                return ResourceManager.GetString("ExpansionIOPresenterValidateExpansionOutputValueMessage", resourceCulture);
            }
        }

        public static string ExpansionIOPresenterValidateExpansionTotalValueMessage {
            get {
                return ResourceManager.GetString("ExpansionIOPresenterValidateExpansionTotalValueMessage", resourceCulture);
            }
        }

        public static string ExpansionIOScanConfigNAValue {
            get {
                return ResourceManager.GetString("ExpansionIOScanConfigNAValue", resourceCulture);
            }
        }

        public static string ExpansionIOScanCycleChartXAxisUnitCaption {
            get {
                return ResourceManager.GetString("ExpansionIOScanCycleChartXAxisUnitCaption", resourceCulture);
            }
        }

        public static string ExpansionIOScanCycleChartYAxisCaptionFormat {
            get {
                return ResourceManager.GetString("ExpansionIOScanCycleChartYAxisCaptionFormat", resourceCulture);
            }
        }

        public static string ExpansionInvalidOptionalModuleTooltip {
            get {
                return ResourceManager.GetString("ExpansionInvalidOptionalModuleTooltip", resourceCulture);
            }
        }

        public static string ExpansionInvalidRequiredModuleTooltip {
            get {
                return ResourceManager.GetString("ExpansionInvalidRequiredModuleTooltip", resourceCulture);
            }
        }

        public static string ExpansionModuleCannotAddOnFirstSlotTooltip {
            get {
                return ResourceManager.GetString("ExpansionModuleCannotAddOnFirstSlotTooltip", resourceCulture);
            }
        }

        public static string ExpansionModuleOnlySupplyOnePowerSupplyMessage {
            get {
                return ResourceManager.GetString("ExpansionModuleOnlySupplyOnePowerSupplyMessage", resourceCulture);
            }
        }

        public static string ExportOutPutPathInfo {
            get {
                return ResourceManager.GetString("ExportOutPutPathInfo", resourceCulture);
            }
        }

        public static string ExportOverwriteWarningMessage {
            get {
                return ResourceManager.GetString("ExportOverwriteWarningMessage", resourceCulture);
            }
        }

        public static string ExportProjectDialogTitle {
            get {
                return ResourceManager.GetString("ExportProjectDialogTitle", resourceCulture);
            }
        }

        public static string ExportProjectSuccessfulMessage {
            get {
                return ResourceManager.GetString("ExportProjectSuccessfulMessage", resourceCulture);
            }
        }

        public static string ExportProjectUnsuccessfulMessage {
            get {
                return ResourceManager.GetString("ExportProjectUnsuccessfulMessage", resourceCulture);
            }
        }

        public static string FaultControllerLogFailToSaveWithNoPermission {
            get {
                return ResourceManager.GetString("FaultControllerLogFailToSaveWithNoPermission", resourceCulture);
            }
        }

        public static string FaultMajorErrorHaltedOperatingRangeValue {
            get {
                return ResourceManager.GetString("FaultMajorErrorHaltedOperatingRangeValue", resourceCulture);
            }
        }

        public static string FiftyHertz {
            get {
                return ResourceManager.GetString("FiftyHertz", resourceCulture);
            }
        }

        public static string FileExistInformation {
            get {
                return ResourceManager.GetString("FileExistInformation", resourceCulture);
            }
        }

        public static string FileNotPresentException {
            get {
                return ResourceManager.GetString("FileNotPresentException", resourceCulture);
            }
        }

        public static string FileReplaceRemindInfo {
            get {
                return ResourceManager.GetString("FileReplaceRemindInfo", resourceCulture);
            }
        }

        public static string FiveHundredHertz {
            get {
                return ResourceManager.GetString("FiveHundredHertz", resourceCulture);
            }
        }

        public static string GoToArchiveBackupProjectMessage {
            get {
                return ResourceManager.GetString("GoToArchiveBackupProjectMessage", resourceCulture);
            }
        }

        public static string GoToArchiveUnseccessful {
            get {
                return ResourceManager.GetString("GoToArchiveUnseccessful", resourceCulture);
            }
        }

        public static string HSCExplictFuntionBlocksUsedWarningMessage {
            get {
                return ResourceManager.GetString("HSCExplictFuntionBlocksUsedWarningMessage", resourceCulture);
            }
        }

        public static string HSCWorkModeFBCaption {
            get {
                return ResourceManager.GetString("HSCWorkModeFBCaption", resourceCulture);
            }
        }

        public static string HSCWorkModeHSCCaption {
            get {
                return ResourceManager.GetString("HSCWorkModeHSCCaption", resourceCulture);
            }
        }

        public static string HSCWorkModeInstructionCaption {
            get {
                return ResourceManager.GetString("HSCWorkModeInstructionCaption", resourceCulture);
            }
        }

        public static string HighPresetMaskLabel {
            get {
                return ResourceManager.GetString("HighPresetMaskLabel", resourceCulture);
            }
        }

        public static string HotKeyForAssociateAxis {
            get {
                return ResourceManager.GetString("HotKeyForAssociateAxis", resourceCulture);
            }
        }

        public static string ImportExportDirectoryName {
            get {
                return ResourceManager.GetString("ImportExportDirectoryName", resourceCulture);
            }
        }

        public static string ImportOutPutPathInfo {
            get {
                return ResourceManager.GetString("ImportOutPutPathInfo", resourceCulture);
            }
        }

        public static string ImportProjectDialogTitle {
            get {
                return ResourceManager.GetString("ImportProjectDialogTitle", resourceCulture);
            }
        }

        public static string ImportProjectSuccessfulMessage {
            get {
                return ResourceManager.GetString("ImportProjectSuccessfulMessage", resourceCulture);
            }
        }

        public static string ImportProjectUnsuccessfulMessage {
            get {
                return ResourceManager.GetString("ImportProjectUnsuccessfulMessage", resourceCulture);
            }
        }

        public static string ImportProjectWarningMessage {
            get {
                return ResourceManager.GetString("ImportProjectWarningMessage", resourceCulture);
            }
        }

        public static string ImportRevisionFileMissingError {
            get {
                return ResourceManager.GetString("ImportRevisionFileMissingError", resourceCulture);
            }
        }

        public static string IncompatibleCaption {
            get {
                return ResourceManager.GetString("IncompatibleCaption", resourceCulture);
            }
        }

        public static string InputDebounceFilter_AC_16ms {
            get {
                return ResourceManager.GetString("InputDebounceFilter_AC_16ms", resourceCulture);
            }
        }

        public static string InputDebounceFilter_AC_28ms {
            get {
                return ResourceManager.GetString("InputDebounceFilter_AC_28ms", resourceCulture);
            }
        }

        public static string InputDebounceFilter_AC_8ms {
            get {
                return ResourceManager.GetString("InputDebounceFilter_AC_8ms", resourceCulture);
            }
        }

        public static string InputDebounceFilter_AC_ms {
            get {
                return ResourceManager.GetString("InputDebounceFilter_AC_ms", resourceCulture);
            }
        }

        public static string InputDebounceFilter_DC_16ms {
            get {
                return ResourceManager.GetString("InputDebounceFilter_DC_16ms", resourceCulture);
            }
        }

        public static string InputDebounceFilter_DC_32ms {
            get {
                return ResourceManager.GetString("InputDebounceFilter_DC_32ms", resourceCulture);
            }
        }

        public static string InputDebounceFilter_DC_8ms {
            get {
                return ResourceManager.GetString("InputDebounceFilter_DC_8ms", resourceCulture);
            }
        }

        public static string InputDebounceFilter_DC_ms {
            get {
                return ResourceManager.GetString("InputDebounceFilter_DC_ms", resourceCulture);
            }
        }

        public static string InputDebounceFilter_DC_us {
            get {
                return ResourceManager.GetString("InputDebounceFilter_DC_us", resourceCulture);
            }
        }

        public static string InputDebounceFilter__default {
            get {
                return ResourceManager.GetString("InputDebounceFilter__default", resourceCulture);
            }
        }

        public static string InterFrameDelayOutRangeMessage {
            get {
                return ResourceManager.GetString("InterFrameDelayOutRangeMessage", resourceCulture);
            }
        }

        public static string InterruptDeleteInterruptMessage {
            get {
                return ResourceManager.GetString("InterruptDeleteInterruptMessage", resourceCulture);
            }
        }

        public static string InterruptDuplicateProgramMessage {
            get {
                return ResourceManager.GetString("InterruptDuplicateProgramMessage", resourceCulture);
            }
        }

        public static string InterruptEIIFullNameCaption {
            get {
                return ResourceManager.GetString("InterruptEIIFullNameCaption", resourceCulture);
            }
        }

        public static string InterruptHSCFullNameCaption {
            get {
                return ResourceManager.GetString("InterruptHSCFullNameCaption", resourceCulture);
            }
        }

        public static string InterruptInputSelectUsedMessage {
            get {
                return ResourceManager.GetString("InterruptInputSelectUsedMessage", resourceCulture);
            }
        }

        public static string InterruptInvalidSetPointRangeMessage {
            get {
                return ResourceManager.GetString("InterruptInvalidSetPointRangeMessage", resourceCulture);
            }
        }

        public static string InterruptNoInterruptMessage {
            get {
                return ResourceManager.GetString("InterruptNoInterruptMessage", resourceCulture);
            }
        }

        public static string InterruptSTIFullNameCaption {
            get {
                return ResourceManager.GetString("InterruptSTIFullNameCaption", resourceCulture);
            }
        }

        public static string InterruptSetPointUnit {
            get {
                return ResourceManager.GetString("InterruptSetPointUnit", resourceCulture);
            }
        }

        public static string InterruptUFRFullNameCaption {
            get {
                return ResourceManager.GetString("InterruptUFRFullNameCaption", resourceCulture);
            }
        }

        public static string InterruptUPMUIFullNameCaption {
            get {
                return ResourceManager.GetString("InterruptUPMUIFullNameCaption", resourceCulture);
            }
        }

        public static string LCDAddCaption {
            get {
                return ResourceManager.GetString("LCDAddCaption", resourceCulture);
            }
        }

        public static string LCDDeleteCaption {
            get {
                return ResourceManager.GetString("LCDDeleteCaption", resourceCulture);
            }
        }

        public static string LCDImageCaption {
            get {
                return ResourceManager.GetString("LCDImageCaption", resourceCulture);
            }
        }

        public static string LCDIsLCDPresentCaption {
            get {
                return ResourceManager.GetString("LCDIsLCDPresentCaption", resourceCulture);
            }
        }

        public static string LCDModuleCaption {
            get {
                return ResourceManager.GetString("LCDModuleCaption", resourceCulture);
            }
        }

        public static string LCDPushButtonKeyReadEnable {
            get {
                return ResourceManager.GetString("LCDPushButtonKeyReadEnable", resourceCulture);
            }
        }

        public static System.Drawing.Bitmap Lock {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("Lock", resourceCulture)));
            }
        }

        public static string LogicalDownloadWarningMessage {
            get {
                return ResourceManager.GetString("LogicalDownloadWarningMessage", resourceCulture);
            }
        }

        public static string LowPresetMaskLabel {
            get {
                return ResourceManager.GetString("LowPresetMaskLabel", resourceCulture);
            }
        }

        public static string MBBroadcastPauseOutRangeMessage {
            get {
                return ResourceManager.GetString("MBBroadcastPauseOutRangeMessage", resourceCulture);
            }
        }

        public static string MBInterCharTimeoutOutRangeMessage {
            get {
                return ResourceManager.GetString("MBInterCharTimeoutOutRangeMessage", resourceCulture);
            }
        }

        public static string MBMappingMaxCountMessage {
            get {
                return ResourceManager.GetString("MBMappingMaxCountMessage", resourceCulture);
            }
        }

        public static string MBRTSPostDelayOutRangeMessage {
            get {
                return ResourceManager.GetString("MBRTSPostDelayOutRangeMessage", resourceCulture);
            }
        }

        public static string MBRTSPreDelayOutRangeMessage {
            get {
                return ResourceManager.GetString("MBRTSPreDelayOutRangeMessage", resourceCulture);
            }
        }

        public static string MBResponseTimerOutRangeMessage {
            get {
                return ResourceManager.GetString("MBResponseTimerOutRangeMessage", resourceCulture);
            }
        }

        public static string MEMBAKPluginCaption {
            get {
                return ResourceManager.GetString("MEMBAKPluginCaption", resourceCulture);
            }
        }

        public static string MEMBAKRTC2PluginCaption {
            get {
                return ResourceManager.GetString("MEMBAKRTC2PluginCaption", resourceCulture);
            }
        }

        public static string MICRO820_InputDebounceFilter_AC_16ms {
            get {
                return ResourceManager.GetString("MICRO820_InputDebounceFilter_AC_16ms", resourceCulture);
            }
        }

        public static string MICRO820_InputDebounceFilter_AC_28ms {
            get {
                return ResourceManager.GetString("MICRO820_InputDebounceFilter_AC_28ms", resourceCulture);
            }
        }

        public static string MICRO820_InputDebounceFilter_AC_8ms {
            get {
                return ResourceManager.GetString("MICRO820_InputDebounceFilter_AC_8ms", resourceCulture);
            }
        }

        public static string MICRO820_InputDebounceFilter__0ms {
            get {
                return ResourceManager.GetString("MICRO820_InputDebounceFilter__0ms", resourceCulture);
            }
        }

        public static string MICRO820_InputDebounceFilter__16ms {
            get {
                return ResourceManager.GetString("MICRO820_InputDebounceFilter__16ms", resourceCulture);
            }
        }

        public static string MICRO820_InputDebounceFilter__32ms {
            get {
                return ResourceManager.GetString("MICRO820_InputDebounceFilter__32ms", resourceCulture);
            }
        }

        public static string MICRO820_InputDebounceFilter__8ms {
            get {
                return ResourceManager.GetString("MICRO820_InputDebounceFilter__8ms", resourceCulture);
            }
        }

        public static string MICRO820_InputDebounceFilter__default_AC {
            get {
                return ResourceManager.GetString("MICRO820_InputDebounceFilter__default_AC", resourceCulture);
            }
        }

        public static string MICRO820_InputDebounceFilter__default_DC {
            get {
                return ResourceManager.GetString("MICRO820_InputDebounceFilter__default_DC", resourceCulture);
            }
        }

        public static string ManageDatalog_DeleteButtonCaption {
            get {
                return ResourceManager.GetString("ManageDatalog_DeleteButtonCaption", resourceCulture);
            }
        }

        public static string ManageDatalog_DeletingMessage {
            get {
                return ResourceManager.GetString("ManageDatalog_DeletingMessage", resourceCulture);
            }
        }

        public static string ManageDatalog_DownloadButtonCaption {
            get {
                return ResourceManager.GetString("ManageDatalog_DownloadButtonCaption", resourceCulture);
            }
        }

        public static string ManageDatalog_DownloadingMessage {
            get {
                return ResourceManager.GetString("ManageDatalog_DownloadingMessage", resourceCulture);
            }
        }

        public static string ManageDatalog_OperationCancelled {
            get {
                return ResourceManager.GetString("ManageDatalog_OperationCancelled", resourceCulture);
            }
        }

        public static string ManageDatalog_Successful {
            get {
                return ResourceManager.GetString("ManageDatalog_Successful", resourceCulture);
            }
        }

        public static string ManageDatalog_Unsuccessful {
            get {
                return ResourceManager.GetString("ManageDatalog_Unsuccessful", resourceCulture);
            }
        }

        public static string ManageDatalog_UploadButtonCaption {
            get {
                return ResourceManager.GetString("ManageDatalog_UploadButtonCaption", resourceCulture);
            }
        }

        public static string ManageDatalog_UploadingMessage {
            get {
                return ResourceManager.GetString("ManageDatalog_UploadingMessage", resourceCulture);
            }
        }

        public static string ManageLog_PartialDelete {
            get {
                return ResourceManager.GetString("ManageLog_PartialDelete", resourceCulture);
            }
        }

        public static string ManageLog_PartialDownload {
            get {
                return ResourceManager.GetString("ManageLog_PartialDownload", resourceCulture);
            }
        }

        public static string ManageLog_PartialUpload {
            get {
                return ResourceManager.GetString("ManageLog_PartialUpload", resourceCulture);
            }
        }

        public static string MemoryCardNotPresentInformationMessage {
            get {
                return ResourceManager.GetString("MemoryCardNotPresentInformationMessage", resourceCulture);
            }
        }

        public static string MemoryCardProjectInMemoryCaption {
            get {
                return ResourceManager.GetString("MemoryCardProjectInMemoryCaption", resourceCulture);
            }
        }

        public static string MemoryCard_OperationSuccessful {
            get {
                return ResourceManager.GetString("MemoryCard_OperationSuccessful", resourceCulture);
            }
        }

        public static string MemoryCtrlBytesCaption {
            get {
                return ResourceManager.GetString("MemoryCtrlBytesCaption", resourceCulture);
            }
        }

        public static string MemoryCtrlDataUsageTooltip {
            get {
                return ResourceManager.GetString("MemoryCtrlDataUsageTooltip", resourceCulture);
            }
        }

        public static string MemoryCtrlDataUsageWarningTooltip {
            get {
                return ResourceManager.GetString("MemoryCtrlDataUsageWarningTooltip", resourceCulture);
            }
        }

        public static string MemoryCtrlInvalidValue {
            get {
                return ResourceManager.GetString("MemoryCtrlInvalidValue", resourceCulture);
            }
        }

        public static string MemoryCtrlMemExceedWarningTooltip {
            get {
                return ResourceManager.GetString("MemoryCtrlMemExceedWarningTooltip", resourceCulture);
            }
        }

        public static string MemoryCtrlProgramUsageWarningTooltip {
            get {
                return ResourceManager.GetString("MemoryCtrlProgramUsageWarningTooltip", resourceCulture);
            }
        }

        public static string MemoryCtrlRMCExceedMemoryWarningTooltip {
            get {
                return ResourceManager.GetString("MemoryCtrlRMCExceedMemoryWarningTooltip", resourceCulture);
            }
        }

        public static string MemoryCtrlRetentiveMemoryBlockWarningTooltip {
            get {
                return ResourceManager.GetString("MemoryCtrlRetentiveMemoryBlockWarningTooltip", resourceCulture);
            }
        }

        public static string MemoryCtrlRetentiveMemoryWarningTooltip {
            get {
                return ResourceManager.GetString("MemoryCtrlRetentiveMemoryWarningTooltip", resourceCulture);
            }
        }

        public static string MemoryCtrlStepCaption {
            get {
                return ResourceManager.GetString("MemoryCtrlStepCaption", resourceCulture);
            }
        }

        public static string MemoryCtrlTempVarAllocatedErrorTooltip {
            get {
                return ResourceManager.GetString("MemoryCtrlTempVarAllocatedErrorTooltip", resourceCulture);
            }
        }

        public static string MemoryModuleBackupRestoreFaultMessage {
            get {
                return ResourceManager.GetString("MemoryModuleBackupRestoreFaultMessage", resourceCulture);
            }
        }

        public static string MemoryModuleBackupRestoreProgramModeMessage {
            get {
                return ResourceManager.GetString("MemoryModuleBackupRestoreProgramModeMessage", resourceCulture);
            }
        }

        public static string MemoryModuleCompatibilityComparisonLabel {
            get {
                return ResourceManager.GetString("MemoryModuleCompatibilityComparisonLabel", resourceCulture);
            }
        }

        public static string MemoryModuleIsCompatibleCaption {
            get {
                return ResourceManager.GetString("MemoryModuleIsCompatibleCaption", resourceCulture);
            }
        }

        public static string MemoryModuleIsNotCompatibleCaption {
            get {
                return ResourceManager.GetString("MemoryModuleIsNotCompatibleCaption", resourceCulture);
            }
        }

        public static string MemoryModuleMemBackupWholeConfirmationMessage {
            get {
                return ResourceManager.GetString("MemoryModuleMemBackupWholeConfirmationMessage", resourceCulture);
            }
        }

        public static string MemoryModuleMemRestoreWholeConfirmationMessage {
            get {
                return ResourceManager.GetString("MemoryModuleMemRestoreWholeConfirmationMessage", resourceCulture);
            }
        }

        public static string MemoryModuleNotPresentInformationMessage {
            get {
                return ResourceManager.GetString("MemoryModuleNotPresentInformationMessage", resourceCulture);
            }
        }

        public static string MemoryModulePasswordComparisonLabel {
            get {
                return ResourceManager.GetString("MemoryModulePasswordComparisonLabel", resourceCulture);
            }
        }

        public static string MemoryModulePasswordMatchRangeValue {
            get {
                return ResourceManager.GetString("MemoryModulePasswordMatchRangeValue", resourceCulture);
            }
        }

        public static string MemoryModulePasswordMismatchRangeValue {
            get {
                return ResourceManager.GetString("MemoryModulePasswordMismatchRangeValue", resourceCulture);
            }
        }

        public static string MemoryRMCNeedBuildTooltip {
            get {
                return ResourceManager.GetString("MemoryRMCNeedBuildTooltip", resourceCulture);
            }
        }

        public static string MemoryTempVarInvalidTooltip {
            get {
                return ResourceManager.GetString("MemoryTempVarInvalidTooltip", resourceCulture);
            }
        }

        public static string MemoryTempVarNeedBuildTooltip {
            get {
                return ResourceManager.GetString("MemoryTempVarNeedBuildTooltip", resourceCulture);
            }
        }

        public static string MemoryUsageInvalidTooltip {
            get {
                return ResourceManager.GetString("MemoryUsageInvalidTooltip", resourceCulture);
            }
        }

        public static string Micro800ConfigPropertiesCtrladvSettingsOpenCaption {
            get {
                return ResourceManager.GetString("Micro800ConfigPropertiesCtrladvSettingsOpenCaption", resourceCulture);
            }
        }

        public static string Micro800ToolBarMenuControllerItemCaption {
            get {
                return ResourceManager.GetString("Micro800ToolBarMenuControllerItemCaption", resourceCulture);
            }
        }

        public static string Micro800ToolBarMenuDeviceNetItemCaption {
            get {
                return ResourceManager.GetString("Micro800ToolBarMenuDeviceNetItemCaption", resourceCulture);
            }
        }

        public static string Micro800ToolBarMenuDiagnoseItemCaption {
            get {
                return ResourceManager.GetString("Micro800ToolBarMenuDiagnoseItemCaption", resourceCulture);
            }
        }

        public static string Micro800ToolBarMenuEmbeddedSerialItemCaption {
            get {
                return ResourceManager.GetString("Micro800ToolBarMenuEmbeddedSerialItemCaption", resourceCulture);
            }
        }

        public static string Micro800ToolBarMenuEthernetItemCaption {
            get {
                return ResourceManager.GetString("Micro800ToolBarMenuEthernetItemCaption", resourceCulture);
            }
        }

        public static string Micro800ToolBarMenuFaultsItemCaption {
            get {
                return ResourceManager.GetString("Micro800ToolBarMenuFaultsItemCaption", resourceCulture);
            }
        }

        public static string Micro800ToolBarMenuSerialIsoSubItemCaption {
            get {
                return ResourceManager.GetString("Micro800ToolBarMenuSerialIsoSubItemCaption", resourceCulture);
            }
        }

        public static string Micro800ToolBarMenuSerialPortItemCaption {
            get {
                return ResourceManager.GetString("Micro800ToolBarMenuSerialPortItemCaption", resourceCulture);
            }
        }

        public static string Micro800ToolBarMenuUSBItemCaption {
            get {
                return ResourceManager.GetString("Micro800ToolBarMenuUSBItemCaption", resourceCulture);
            }
        }

        public static string MicroSecondCaption {
            get {
                return ResourceManager.GetString("MicroSecondCaption", resourceCulture);
            }
        }

        public static string MileDexCaption {
            get {
                return ResourceManager.GetString("MileDexCaption", resourceCulture);
            }
        }

        public static string ModBusMappingViewModelExportModbusFailedMessage {
            get {
                return ResourceManager.GetString("ModBusMappingViewModelExportModbusFailedMessage", resourceCulture);
            }
        }

        public static string ModBusMappingViewModelExportModbusReplaceSuccessMessage {
            get {
                return ResourceManager.GetString("ModBusMappingViewModelExportModbusReplaceSuccessMessage", resourceCulture);
            }
        }

        public static string ModBusMappingViewModelExportModbusSuccessMessage {
            get {
                return ResourceManager.GetString("ModBusMappingViewModelExportModbusSuccessMessage", resourceCulture);
            }
        }

        public static string ModBusMappingViewModelFileFilterRule {
            get {
                return ResourceManager.GetString("ModBusMappingViewModelFileFilterRule", resourceCulture);
            }
        }

        public static string ModBusMappingViewModelImportModbusFailedMessage {
            get {
                return ResourceManager.GetString("ModBusMappingViewModelImportModbusFailedMessage", resourceCulture);
            }
        }

        public static string ModBusMappingViewModelImportModbusSuccessMessage {
            get {
                return ResourceManager.GetString("ModBusMappingViewModelImportModbusSuccessMessage", resourceCulture);
            }
        }

        public static string ModBusMappingViewModelNoUpdateMessage {
            get {
                return ResourceManager.GetString("ModBusMappingViewModelNoUpdateMessage", resourceCulture);
            }
        }

        public static string ModbusDriverBroadcastPauseCaption {
            get {
                return ResourceManager.GetString("ModbusDriverBroadcastPauseCaption", resourceCulture);
            }
        }

        public static string ModbusDriverEModbusRoleHybridModeRangeValue {
            get {
                return ResourceManager.GetString("ModbusDriverEModbusRoleHybridModeRangeValue", resourceCulture);
            }
        }

        public static string ModbusDriverEModbusRoleModbusMasterRangeValue {
            get {
                return ResourceManager.GetString("ModbusDriverEModbusRoleModbusMasterRangeValue", resourceCulture);
            }
        }

        public static string ModbusDriverEModbusRoleModbusSlaveRangeValue {
            get {
                return ResourceManager.GetString("ModbusDriverEModbusRoleModbusSlaveRangeValue", resourceCulture);
            }
        }

        public static string ModbusDriverInterCharTimeoutCaption {
            get {
                return ResourceManager.GetString("ModbusDriverInterCharTimeoutCaption", resourceCulture);
            }
        }

        public static string ModbusDriverMediaCaption {
            get {
                return ResourceManager.GetString("ModbusDriverMediaCaption", resourceCulture);
            }
        }

        public static string ModbusDriverMediaRS2323WireRangeValue {
            get {
                return ResourceManager.GetString("ModbusDriverMediaRS2323WireRangeValue", resourceCulture);
            }
        }

        public static string ModbusDriverModbusRoleCaption {
            get {
                return ResourceManager.GetString("ModbusDriverModbusRoleCaption", resourceCulture);
            }
        }

        public static string ModbusDriverRS232RtsCtsRangeValue {
            get {
                return ResourceManager.GetString("ModbusDriverRS232RtsCtsRangeValue", resourceCulture);
            }
        }

        public static string ModbusDriverRS4853WireRangeValue {
            get {
                return ResourceManager.GetString("ModbusDriverRS4853WireRangeValue", resourceCulture);
            }
        }

        public static string ModbusDriverResponseTimerCaption {
            get {
                return ResourceManager.GetString("ModbusDriverResponseTimerCaption", resourceCulture);
            }
        }

        public static string ModbusDriverRtsPostDelayCaption {
            get {
                return ResourceManager.GetString("ModbusDriverRtsPostDelayCaption", resourceCulture);
            }
        }

        public static string ModbusDriverRtsPreDelayCaption {
            get {
                return ResourceManager.GetString("ModbusDriverRtsPreDelayCaption", resourceCulture);
            }
        }

        public static string ModbusDriverUnitAddressCaption {
            get {
                return ResourceManager.GetString("ModbusDriverUnitAddressCaption", resourceCulture);
            }
        }

        public static string ModbusSLUnitAddressInvalidMessage {
            get {
                return ResourceManager.GetString("ModbusSLUnitAddressInvalidMessage", resourceCulture);
            }
        }

        public static string Mode0PictureDescription {
            get {
                return ResourceManager.GetString("Mode0PictureDescription", resourceCulture);
            }
        }

        public static string Mode12PictureDescription {
            get {
                return ResourceManager.GetString("Mode12PictureDescription", resourceCulture);
            }
        }

        public static string ModuleCategoryAnalogCaption {
            get {
                return ResourceManager.GetString("ModuleCategoryAnalogCaption", resourceCulture);
            }
        }

        public static string ModuleCategoryCommunicationCaption {
            get {
                return ResourceManager.GetString("ModuleCategoryCommunicationCaption", resourceCulture);
            }
        }

        public static string ModuleCategoryDigitalCaption {
            get {
                return ResourceManager.GetString("ModuleCategoryDigitalCaption", resourceCulture);
            }
        }

        public static string ModuleCategorySpecialtyCaption {
            get {
                return ResourceManager.GetString("ModuleCategorySpecialtyCaption", resourceCulture);
            }
        }

        public static string ModuleInstanceCountExceed {
            get {
                return ResourceManager.GetString("ModuleInstanceCountExceed", resourceCulture);
            }
        }

        public static string ModuleMismatchMessage {
            get {
                return ResourceManager.GetString("ModuleMismatchMessage", resourceCulture);
            }
        }

        public static string ModuleMissingBehaviorDoNotFault {
            get {
                return ResourceManager.GetString("ModuleMissingBehaviorDoNotFault", resourceCulture);
            }
        }

        public static string ModuleMissingBehaviorFault {
            get {
                return ResourceManager.GetString("ModuleMissingBehaviorFault", resourceCulture);
            }
        }

        public static string ModuleMissingBehaviorNotApplicable {
            get {
                return ResourceManager.GetString("ModuleMissingBehaviorNotApplicable", resourceCulture);
            }
        }

        public static string ModuleSlotNotValid {
            get {
                return ResourceManager.GetString("ModuleSlotNotValid", resourceCulture);
            }
        }

        public static string MotionAxisCaption {
            get {
                return ResourceManager.GetString("MotionAxisCaption", resourceCulture);
            }
        }

        public static string MotionAxisConfigNameAlreadyExists {
            get {
                return ResourceManager.GetString("MotionAxisConfigNameAlreadyExists", resourceCulture);
            }
        }

        public static string MotionAxisConfigNameInvalidChars {
            get {
                return ResourceManager.GetString("MotionAxisConfigNameInvalidChars", resourceCulture);
            }
        }

        public static string MotionAxisConfigNameIsEmpty {
            get {
                return ResourceManager.GetString("MotionAxisConfigNameIsEmpty", resourceCulture);
            }
        }

        public static string MotionAxisConfigNameLengthError {
            get {
                return ResourceManager.GetString("MotionAxisConfigNameLengthError", resourceCulture);
            }
        }

        public static string MotionAxisConfigNodeDynamics {
            get {
                return ResourceManager.GetString("MotionAxisConfigNodeDynamics", resourceCulture);
            }
        }

        public static string MotionAxisConfigNodeGeneral {
            get {
                return ResourceManager.GetString("MotionAxisConfigNodeGeneral", resourceCulture);
            }
        }

        public static string MotionAxisConfigNodeHoming {
            get {
                return ResourceManager.GetString("MotionAxisConfigNodeHoming", resourceCulture);
            }
        }

        public static string MotionAxisConfigNodeLimits {
            get {
                return ResourceManager.GetString("MotionAxisConfigNodeLimits", resourceCulture);
            }
        }

        public static string MotionAxisConfigNodeMotor {
            get {
                return ResourceManager.GetString("MotionAxisConfigNodeMotor", resourceCulture);
            }
        }

        public static string MotionAxisDeletionCaption {
            get {
                return ResourceManager.GetString("MotionAxisDeletionCaption", resourceCulture);
            }
        }

        public static string MotionAxisDynamicsMaxAccelerationCaption {
            get {
                return ResourceManager.GetString("MotionAxisDynamicsMaxAccelerationCaption", resourceCulture);
            }
        }

        public static string MotionAxisDynamicsMaxDecelerationCaption {
            get {
                return ResourceManager.GetString("MotionAxisDynamicsMaxDecelerationCaption", resourceCulture);
            }
        }

        public static string MotionAxisDynamicsMaxJerkCaption {
            get {
                return ResourceManager.GetString("MotionAxisDynamicsMaxJerkCaption", resourceCulture);
            }
        }

        public static string MotionAxisDynamicsMaxVelocityCaption {
            get {
                return ResourceManager.GetString("MotionAxisDynamicsMaxVelocityCaption", resourceCulture);
            }
        }

        public static string MotionAxisDynamicsRpmCaption {
            get {
                return ResourceManager.GetString("MotionAxisDynamicsRpmCaption", resourceCulture);
            }
        }

        public static string MotionAxisDynamicsStartStopVelocityCaption {
            get {
                return ResourceManager.GetString("MotionAxisDynamicsStartStopVelocityCaption", resourceCulture);
            }
        }

        public static string MotionAxisEStopDecelerationCaption {
            get {
                return ResourceManager.GetString("MotionAxisEStopDecelerationCaption", resourceCulture);
            }
        }

        public static string MotionAxisEStopJerkCaption {
            get {
                return ResourceManager.GetString("MotionAxisEStopJerkCaption", resourceCulture);
            }
        }

        public static string MotionAxisEStopVelocityCaption {
            get {
                return ResourceManager.GetString("MotionAxisEStopVelocityCaption", resourceCulture);
            }
        }

        public static string MotionAxisGeneralDeviceInputStringFormat {
            get {
                return ResourceManager.GetString("MotionAxisGeneralDeviceInputStringFormat", resourceCulture);
            }
        }

        public static string MotionAxisGeneralDeviceOutputStringFormat {
            get {
                return ResourceManager.GetString("MotionAxisGeneralDeviceOutputStringFormat", resourceCulture);
            }
        }

        public static string MotionAxisGeneralDirectionOutputCaption {
            get {
                return ResourceManager.GetString("MotionAxisGeneralDirectionOutputCaption", resourceCulture);
            }
        }

        public static string MotionAxisGeneralDriveEnableOutputCaption {
            get {
                return ResourceManager.GetString("MotionAxisGeneralDriveEnableOutputCaption", resourceCulture);
            }
        }

        public static string MotionAxisGeneralDriveReadyInputCaption {
            get {
                return ResourceManager.GetString("MotionAxisGeneralDriveReadyInputCaption", resourceCulture);
            }
        }

        public static string MotionAxisGeneralInPositionInputCaption {
            get {
                return ResourceManager.GetString("MotionAxisGeneralInPositionInputCaption", resourceCulture);
            }
        }

        public static string MotionAxisGeneralPTOChannelHideWiringInfo {
            get {
                return ResourceManager.GetString("MotionAxisGeneralPTOChannelHideWiringInfo", resourceCulture);
            }
        }

        public static string MotionAxisGeneralPTOChannelShowWiringInfo {
            get {
                return ResourceManager.GetString("MotionAxisGeneralPTOChannelShowWiringInfo", resourceCulture);
            }
        }

        public static string MotionAxisGeneralPTOChannelStringFormat {
            get {
                return ResourceManager.GetString("MotionAxisGeneralPTOChannelStringFormat", resourceCulture);
            }
        }

        public static string MotionAxisGeneralPTOChannelWarningCurrentValue {
            get {
                return ResourceManager.GetString("MotionAxisGeneralPTOChannelWarningCurrentValue", resourceCulture);
            }
        }

        public static string MotionAxisGeneralPTOChannelWarningMessage {
            get {
                return ResourceManager.GetString("MotionAxisGeneralPTOChannelWarningMessage", resourceCulture);
            }
        }

        public static string MotionAxisGeneralPTOChannelWarningNewValue {
            get {
                return ResourceManager.GetString("MotionAxisGeneralPTOChannelWarningNewValue", resourceCulture);
            }
        }

        public static string MotionAxisGeneralPTOChannelWarningProperty {
            get {
                return ResourceManager.GetString("MotionAxisGeneralPTOChannelWarningProperty", resourceCulture);
            }
        }

        public static string MotionAxisGeneralPulseOutputCaption {
            get {
                return ResourceManager.GetString("MotionAxisGeneralPulseOutputCaption", resourceCulture);
            }
        }

        public static string MotionAxisGeneralTouchProbeInputCaption {
            get {
                return ResourceManager.GetString("MotionAxisGeneralTouchProbeInputCaption", resourceCulture);
            }
        }

        public static string MotionAxisHomingAccelerationCaption {
            get {
                return ResourceManager.GetString("MotionAxisHomingAccelerationCaption", resourceCulture);
            }
        }

        public static string MotionAxisHomingCreepVelocityCaption {
            get {
                return ResourceManager.GetString("MotionAxisHomingCreepVelocityCaption", resourceCulture);
            }
        }

        public static string MotionAxisHomingDecelerationCaption {
            get {
                return ResourceManager.GetString("MotionAxisHomingDecelerationCaption", resourceCulture);
            }
        }

        public static string MotionAxisHomingHomeMarkerInputCaption {
            get {
                return ResourceManager.GetString("MotionAxisHomingHomeMarkerInputCaption", resourceCulture);
            }
        }

        public static string MotionAxisHomingHomeOffsetCaption {
            get {
                return ResourceManager.GetString("MotionAxisHomingHomeOffsetCaption", resourceCulture);
            }
        }

        public static string MotionAxisHomingHomeSwitchInputCaption {
            get {
                return ResourceManager.GetString("MotionAxisHomingHomeSwitchInputCaption", resourceCulture);
            }
        }

        public static string MotionAxisHomingJerkCaption {
            get {
                return ResourceManager.GetString("MotionAxisHomingJerkCaption", resourceCulture);
            }
        }

        public static string MotionAxisHomingVelocityCaption {
            get {
                return ResourceManager.GetString("MotionAxisHomingVelocityCaption", resourceCulture);
            }
        }

        public static string MotionAxisInputConflictWarningMessage {
            get {
                return ResourceManager.GetString("MotionAxisInputConflictWarningMessage", resourceCulture);
            }
        }

        public static string MotionAxisLimitsLowerHardLimitCaption {
            get {
                return ResourceManager.GetString("MotionAxisLimitsLowerHardLimitCaption", resourceCulture);
            }
        }

        public static string MotionAxisLimitsLowerSoftLimitCaption {
            get {
                return ResourceManager.GetString("MotionAxisLimitsLowerSoftLimitCaption", resourceCulture);
            }
        }

        public static string MotionAxisLimitsLowerSoftLimitWarning {
            get {
                return ResourceManager.GetString("MotionAxisLimitsLowerSoftLimitWarning", resourceCulture);
            }
        }

        public static string MotionAxisLimitsSwitchInputCaption {
            get {
                return ResourceManager.GetString("MotionAxisLimitsSwitchInputCaption", resourceCulture);
            }
        }

        public static string MotionAxisLimitsUpperHardLimitCaption {
            get {
                return ResourceManager.GetString("MotionAxisLimitsUpperHardLimitCaption", resourceCulture);
            }
        }

        public static string MotionAxisLimitsUpperSoftLimitCaption {
            get {
                return ResourceManager.GetString("MotionAxisLimitsUpperSoftLimitCaption", resourceCulture);
            }
        }

        public static string MotionAxisLimitsUpperSoftLimitWarning {
            get {
                return ResourceManager.GetString("MotionAxisLimitsUpperSoftLimitWarning", resourceCulture);
            }
        }

        public static string MotionAxisLimitsWarningExclusive {
            get {
                return ResourceManager.GetString("MotionAxisLimitsWarningExclusive", resourceCulture);
            }
        }

        public static string MotionAxisMotorLoadDirectionChangeDelayTimeCaption {
            get {
                return ResourceManager.GetString("MotionAxisMotorLoadDirectionChangeDelayTimeCaption", resourceCulture);
            }
        }

        public static string MotionAxisMotorLoadInvalidPosUnitMessage {
            get {
                return ResourceManager.GetString("MotionAxisMotorLoadInvalidPosUnitMessage", resourceCulture);
            }
        }

        public static string MotionAxisMotorLoadMilliSecValue {
            get {
                return ResourceManager.GetString("MotionAxisMotorLoadMilliSecValue", resourceCulture);
            }
        }

        public static string MotionAxisMotorLoadPulsesPerRevCaption {
            get {
                return ResourceManager.GetString("MotionAxisMotorLoadPulsesPerRevCaption", resourceCulture);
            }
        }

        public static string MotionAxisMotorLoadSecValue {
            get {
                return ResourceManager.GetString("MotionAxisMotorLoadSecValue", resourceCulture);
            }
        }

        public static string MotionAxisMotorLoadTravelPerRevCaption {
            get {
                return ResourceManager.GetString("MotionAxisMotorLoadTravelPerRevCaption", resourceCulture);
            }
        }

        public static string MotionAxisOutputConflictWarningMessage {
            get {
                return ResourceManager.GetString("MotionAxisOutputConflictWarningMessage", resourceCulture);
            }
        }

        public static string MotionAxisStatus_AcceleratingFlag {
            get {
                return ResourceManager.GetString("MotionAxisStatus_AcceleratingFlag", resourceCulture);
            }
        }

        public static string MotionAxisStatus_ConstantVelocityFlag {
            get {
                return ResourceManager.GetString("MotionAxisStatus_ConstantVelocityFlag", resourceCulture);
            }
        }

        public static string MotionAxisStatus_DeceleratingFlag {
            get {
                return ResourceManager.GetString("MotionAxisStatus_DeceleratingFlag", resourceCulture);
            }
        }

        public static string MotionAxisStatus_NotMovingFlag {
            get {
                return ResourceManager.GetString("MotionAxisStatus_NotMovingFlag", resourceCulture);
            }
        }

        public static string MotionAxisUnassignedWarningMessage {
            get {
                return ResourceManager.GetString("MotionAxisUnassignedWarningMessage", resourceCulture);
            }
        }

        public static string MotionDedicatedIOConflictErrorMessage {
            get {
                return ResourceManager.GetString("MotionDedicatedIOConflictErrorMessage", resourceCulture);
            }
        }

        public static string MotionDefaultAxisName {
            get {
                return ResourceManager.GetString("MotionDefaultAxisName", resourceCulture);
            }
        }

        public static string MotionDefaultFBAxisNameFormat {
            get {
                return ResourceManager.GetString("MotionDefaultFBAxisNameFormat", resourceCulture);
            }
        }

        public static string MotionEngExecutionInvalidCaption {
            get {
                return ResourceManager.GetString("MotionEngExecutionInvalidCaption", resourceCulture);
            }
        }

        public static string MotionEngineExecTimeCaption {
            get {
                return ResourceManager.GetString("MotionEngineExecTimeCaption", resourceCulture);
            }
        }

        public static string MotionError_MC_FB_ERR_AXISNUM {
            get {
                return ResourceManager.GetString("MotionError_MC_FB_ERR_AXISNUM", resourceCulture);
            }
        }

        public static string MotionError_MC_FB_ERR_ENGINE {
            get {
                return ResourceManager.GetString("MotionError_MC_FB_ERR_ENGINE", resourceCulture);
            }
        }

        public static string MotionError_MC_FB_ERR_HARD_LIMIT {
            get {
                return ResourceManager.GetString("MotionError_MC_FB_ERR_HARD_LIMIT", resourceCulture);
            }
        }

        public static string MotionError_MC_FB_ERR_LOG_LIMIT {
            get {
                return ResourceManager.GetString("MotionError_MC_FB_ERR_LOG_LIMIT", resourceCulture);
            }
        }

        public static string MotionError_MC_FB_ERR_MECHAN {
            get {
                return ResourceManager.GetString("MotionError_MC_FB_ERR_MECHAN", resourceCulture);
            }
        }

        public static string MotionError_MC_FB_ERR_NOPOWER {
            get {
                return ResourceManager.GetString("MotionError_MC_FB_ERR_NOPOWER", resourceCulture);
            }
        }

        public static string MotionError_MC_FB_ERR_NOT_HOMED {
            get {
                return ResourceManager.GetString("MotionError_MC_FB_ERR_NOT_HOMED", resourceCulture);
            }
        }

        public static string MotionError_MC_FB_ERR_PARAM {
            get {
                return ResourceManager.GetString("MotionError_MC_FB_ERR_PARAM", resourceCulture);
            }
        }

        public static string MotionError_MC_FB_ERR_PROFILE {
            get {
                return ResourceManager.GetString("MotionError_MC_FB_ERR_PROFILE", resourceCulture);
            }
        }

        public static string MotionError_MC_FB_ERR_RANGE {
            get {
                return ResourceManager.GetString("MotionError_MC_FB_ERR_RANGE", resourceCulture);
            }
        }

        public static string MotionError_MC_FB_ERR_RESOURCE {
            get {
                return ResourceManager.GetString("MotionError_MC_FB_ERR_RESOURCE", resourceCulture);
            }
        }

        public static string MotionError_MC_FB_ERR_SOFT_LIMIT {
            get {
                return ResourceManager.GetString("MotionError_MC_FB_ERR_SOFT_LIMIT", resourceCulture);
            }
        }

        public static string MotionError_MC_FB_ERR_VELOCITY {
            get {
                return ResourceManager.GetString("MotionError_MC_FB_ERR_VELOCITY", resourceCulture);
            }
        }

        public static string MotionError_MC_FB_ERR_WRONG_STATE {
            get {
                return ResourceManager.GetString("MotionError_MC_FB_ERR_WRONG_STATE", resourceCulture);
            }
        }

        public static string MotionError_MC_FB_PARAM_MODIFIED {
            get {
                return ResourceManager.GetString("MotionError_MC_FB_PARAM_MODIFIED", resourceCulture);
            }
        }

        public static string MotionError_UnknownError {
            get {
                return ResourceManager.GetString("MotionError_UnknownError", resourceCulture);
            }
        }

        public static string MotionFBAxisCaption {
            get {
                return ResourceManager.GetString("MotionFBAxisCaption", resourceCulture);
            }
        }

        public static string MotionFBAxisStepsperRevInvalidMessage {
            get {
                return ResourceManager.GetString("MotionFBAxisStepsperRevInvalidMessage", resourceCulture);
            }
        }

        public static string MotionFBAxisTravelperRevInvalidMessage {
            get {
                return ResourceManager.GetString("MotionFBAxisTravelperRevInvalidMessage", resourceCulture);
            }
        }

        public static string MotionFBAxisUnPairedCaption {
            get {
                return ResourceManager.GetString("MotionFBAxisUnPairedCaption", resourceCulture);
            }
        }

        public static string MotionHSCDeleteAssocaiteFBAxisMessage {
            get {
                return ResourceManager.GetString("MotionHSCDeleteAssocaiteFBAxisMessage", resourceCulture);
            }
        }

        public static string MotionHSCDeleteAssociatePluginMessage {
            get {
                return ResourceManager.GetString("MotionHSCDeleteAssociatePluginMessage", resourceCulture);
            }
        }

        public static string MotionNonReusableIOConflictErrorMessage {
            get {
                return ResourceManager.GetString("MotionNonReusableIOConflictErrorMessage", resourceCulture);
            }
        }

        public static string NeedBuildToCalculateRetentiveMemoryBlockTooltip {
            get {
                return ResourceManager.GetString("NeedBuildToCalculateRetentiveMemoryBlockTooltip", resourceCulture);
            }
        }

        public static string NeedBuildToCalculateRetentiveMemoryByteTooltip {
            get {
                return ResourceManager.GetString("NeedBuildToCalculateRetentiveMemoryByteTooltip", resourceCulture);
            }
        }

        public static string NoMemoryCardAvailableContent {
            get {
                return ResourceManager.GetString("NoMemoryCardAvailableContent", resourceCulture);
            }
        }

        public static string NoMemoryModuleAvailableContent {
            get {
                return ResourceManager.GetString("NoMemoryModuleAvailableContent", resourceCulture);
            }
        }

        public static string NoProgramsFound {
            get {
                return ResourceManager.GetString("NoProgramsFound", resourceCulture);
            }
        }

        public static string NotApplicable {
            get {
                return ResourceManager.GetString("NotApplicable", resourceCulture);
            }
        }

        public static string NotApplicableContent {
            get {
                return ResourceManager.GetString("NotApplicableContent", resourceCulture);
            }
        }

        public static string NotAvailableContent {
            get {
                return ResourceManager.GetString("NotAvailableContent", resourceCulture);
            }
        }

        public static string OperationBackup {
            get {
                return ResourceManager.GetString("OperationBackup", resourceCulture);
            }
        }

        public static string OperationFailed {
            get {
                return ResourceManager.GetString("OperationFailed", resourceCulture);
            }
        }

        public static string OperationRestore {
            get {
                return ResourceManager.GetString("OperationRestore", resourceCulture);
            }
        }

        public static string OverflowMaskLabel {
            get {
                return ResourceManager.GetString("OverflowMaskLabel", resourceCulture);
            }
        }

        public static string PathtooLongExceptionMessage {
            get {
                return ResourceManager.GetString("PathtooLongExceptionMessage", resourceCulture);
            }
        }

        public static string PlugInConfirmReplaceModuleMessage {
            get {
                return ResourceManager.GetString("PlugInConfirmReplaceModuleMessage", resourceCulture);
            }
        }

        public static string PlugInConflictSettingCaption {
            get {
                return ResourceManager.GetString("PlugInConflictSettingCaption", resourceCulture);
            }
        }

        public static string PlugInDNETConflictSettingCaption {
            get {
                return ResourceManager.GetString("PlugInDNETConflictSettingCaption", resourceCulture);
            }
        }

        public static string PlugInModuleInputTypeCurrentRangeValue {
            get {
                return ResourceManager.GetString("PlugInModuleInputTypeCurrentRangeValue", resourceCulture);
            }
        }

        public static string PlugInModuleRTDType1000Pt385RangeValue {
            get {
                return ResourceManager.GetString("PlugInModuleRTDType1000Pt385RangeValue", resourceCulture);
            }
        }

        public static string PlugInModuleRTDType1000Pt392RangeValue {
            get {
                return ResourceManager.GetString("PlugInModuleRTDType1000Pt392RangeValue", resourceCulture);
            }
        }

        public static string PlugInModuleRTDType100Pt385RangeValue {
            get {
                return ResourceManager.GetString("PlugInModuleRTDType100Pt385RangeValue", resourceCulture);
            }
        }

        public static string PlugInModuleRTDType100Pt392RangeValue {
            get {
                return ResourceManager.GetString("PlugInModuleRTDType100Pt392RangeValue", resourceCulture);
            }
        }

        public static string PlugInModuleRTDType10Cu427RangeValue {
            get {
                return ResourceManager.GetString("PlugInModuleRTDType10Cu427RangeValue", resourceCulture);
            }
        }

        public static string PlugInModuleRTDType120Ni672RangeValue {
            get {
                return ResourceManager.GetString("PlugInModuleRTDType120Ni672RangeValue", resourceCulture);
            }
        }

        public static string PlugInModuleRTDType200Pt385RangeValue {
            get {
                return ResourceManager.GetString("PlugInModuleRTDType200Pt385RangeValue", resourceCulture);
            }
        }

        public static string PlugInModuleRTDType200Pt392RangeValue {
            get {
                return ResourceManager.GetString("PlugInModuleRTDType200Pt392RangeValue", resourceCulture);
            }
        }

        public static string PlugInModuleRTDType500Pt385RangeValue {
            get {
                return ResourceManager.GetString("PlugInModuleRTDType500Pt385RangeValue", resourceCulture);
            }
        }

        public static string PlugInModuleRTDType500Pt392RangeValue {
            get {
                return ResourceManager.GetString("PlugInModuleRTDType500Pt392RangeValue", resourceCulture);
            }
        }

        public static string PlugInModuleRTDType604NiFe518RangeValue {
            get {
                return ResourceManager.GetString("PlugInModuleRTDType604NiFe518RangeValue", resourceCulture);
            }
        }

        public static string PlugInModuleUpdateRateCaption {
            get {
                return ResourceManager.GetString("PlugInModuleUpdateRateCaption", resourceCulture);
            }
        }

        public static string PlugInModuleVoltageRangeValue {
            get {
                return ResourceManager.GetString("PlugInModuleVoltageRangeValue", resourceCulture);
            }
        }

        public static string PlugInNotSupportInSlotMessage {
            get {
                return ResourceManager.GetString("PlugInNotSupportInSlotMessage", resourceCulture);
            }
        }

        public static string PlugModuleFreqOrRateCaption {
            get {
                return ResourceManager.GetString("PlugModuleFreqOrRateCaption", resourceCulture);
            }
        }

        public static string PluginDataUpdateRateEightPointThreeThreeHertz {
            get {
                return ResourceManager.GetString("PluginDataUpdateRateEightPointThreeThreeHertz", resourceCulture);
            }
        }

        public static string PluginDataUpdateRateFiftyHertz {
            get {
                return ResourceManager.GetString("PluginDataUpdateRateFiftyHertz", resourceCulture);
            }
        }

        public static string PluginDataUpdateRateFourHundredSeventyHertz {
            get {
                return ResourceManager.GetString("PluginDataUpdateRateFourHundredSeventyHertz", resourceCulture);
            }
        }

        public static string PluginDataUpdateRateFourPointOneSevenHertz {
            get {
                return ResourceManager.GetString("PluginDataUpdateRateFourPointOneSevenHertz", resourceCulture);
            }
        }

        public static string PluginDataUpdateRateNineteenPointSixHertz {
            get {
                return ResourceManager.GetString("PluginDataUpdateRateNineteenPointSixHertz", resourceCulture);
            }
        }

        public static string PluginDataUpdateRateOneHundredTwentyThreeHertz {
            get {
                return ResourceManager.GetString("PluginDataUpdateRateOneHundredTwentyThreeHertz", resourceCulture);
            }
        }

        public static string PluginDataUpdateRateSixPointTwoFiveHertz {
            get {
                return ResourceManager.GetString("PluginDataUpdateRateSixPointTwoFiveHertz", resourceCulture);
            }
        }

        public static string PluginDataUpdateRateSixteenPointSevenHertz {
            get {
                return ResourceManager.GetString("PluginDataUpdateRateSixteenPointSevenHertz", resourceCulture);
            }
        }

        public static string PluginDataUpdateRateSixtyTwoHertz {
            get {
                return ResourceManager.GetString("PluginDataUpdateRateSixtyTwoHertz", resourceCulture);
            }
        }

        public static string PluginDataUpdateRateTenHertz {
            get {
                return ResourceManager.GetString("PluginDataUpdateRateTenHertz", resourceCulture);
            }
        }

        public static string PluginDataUpdateRateThirtyNineHertz {
            get {
                return ResourceManager.GetString("PluginDataUpdateRateThirtyNineHertz", resourceCulture);
            }
        }

        public static string PluginDataUpdateRateThirtyThreePointTwoHertz {
            get {
                return ResourceManager.GetString("PluginDataUpdateRateThirtyThreePointTwoHertz", resourceCulture);
            }
        }

        public static string PluginDataUpdateRateTwelvePointFiveHertz {
            get {
                return ResourceManager.GetString("PluginDataUpdateRateTwelvePointFiveHertz", resourceCulture);
            }
        }

        public static string PluginDataUpdateRateTwoHundredFortyTwoHertz {
            get {
                return ResourceManager.GetString("PluginDataUpdateRateTwoHundredFortyTwoHertz", resourceCulture);
            }
        }

        public static string PortDisabledTooltipCaption {
            get {
                return ResourceManager.GetString("PortDisabledTooltipCaption", resourceCulture);
            }
        }

        public static string PositionUnitCmCaption {
            get {
                return ResourceManager.GetString("PositionUnitCmCaption", resourceCulture);
            }
        }

        public static string PositionUnitInchesCaption {
            get {
                return ResourceManager.GetString("PositionUnitInchesCaption", resourceCulture);
            }
        }

        public static string PositionUnitMmCaption {
            get {
                return ResourceManager.GetString("PositionUnitMmCaption", resourceCulture);
            }
        }

        public static string PositionUnitRevsCaption {
            get {
                return ResourceManager.GetString("PositionUnitRevsCaption", resourceCulture);
            }
        }

        public static string PostBuild_Message_Footer {
            get {
                return ResourceManager.GetString("PostBuild_Message_Footer", resourceCulture);
            }
        }

        public static string PostBuild_Message_Header1 {
            get {
                return ResourceManager.GetString("PostBuild_Message_Header1", resourceCulture);
            }
        }

        public static string PostBuild_Message_Header2 {
            get {
                return ResourceManager.GetString("PostBuild_Message_Header2", resourceCulture);
            }
        }

        public static string PreBuild_Message_Header2 {
            get {
                return ResourceManager.GetString("PreBuild_Message_Header2", resourceCulture);
            }
        }

        public static string PreDownload_Message_Header1 {
            get {
                return ResourceManager.GetString("PreDownload_Message_Header1", resourceCulture);
            }
        }

        public static string PreDownload_Message_ProjectUpToDate {
            get {
                return ResourceManager.GetString("PreDownload_Message_ProjectUpToDate", resourceCulture);
            }
        }

        public static string PresentaionAndUIFaultedRangeValue {
            get {
                return ResourceManager.GetString("PresentaionAndUIFaultedRangeValue", resourceCulture);
            }
        }

        public static string PresentationAndUIAddCaption {
            get {
                return ResourceManager.GetString("PresentationAndUIAddCaption", resourceCulture);
            }
        }

        public static string PresentationAndUIAnalogPulgin {
            get {
                return ResourceManager.GetString("PresentationAndUIAnalogPulgin", resourceCulture);
            }
        }

        public static string PresentationAndUICommunicationPulgin {
            get {
                return ResourceManager.GetString("PresentationAndUICommunicationPulgin", resourceCulture);
            }
        }

        public static string PresentationAndUIControllerModeCaption {
            get {
                return ResourceManager.GetString("PresentationAndUIControllerModeCaption", resourceCulture);
            }
        }

        public static string PresentationAndUICopySettingFromCaption {
            get {
                return ResourceManager.GetString("PresentationAndUICopySettingFromCaption", resourceCulture);
            }
        }

        public static string PresentationAndUIDeleteCaption {
            get {
                return ResourceManager.GetString("PresentationAndUIDeleteCaption", resourceCulture);
            }
        }

        public static string PresentationAndUIDescriptionCaption {
            get {
                return ResourceManager.GetString("PresentationAndUIDescriptionCaption", resourceCulture);
            }
        }

        public static string PresentationAndUIDigitalPulgin {
            get {
                return ResourceManager.GetString("PresentationAndUIDigitalPulgin", resourceCulture);
            }
        }

        public static string PresentationAndUIDisabledRangeValue {
            get {
                return ResourceManager.GetString("PresentationAndUIDisabledRangeValue", resourceCulture);
            }
        }

        public static string PresentationAndUIEmptyCaption {
            get {
                return ResourceManager.GetString("PresentationAndUIEmptyCaption", resourceCulture);
            }
        }

        public static string PresentationAndUIEnabledRangeValue {
            get {
                return ResourceManager.GetString("PresentationAndUIEnabledRangeValue", resourceCulture);
            }
        }

        public static string PresentationAndUIHelpCaption {
            get {
                return ResourceManager.GetString("PresentationAndUIHelpCaption", resourceCulture);
            }
        }

        public static string PresentationAndUIIsOnlineCaption {
            get {
                return ResourceManager.GetString("PresentationAndUIIsOnlineCaption", resourceCulture);
            }
        }

        public static string PresentationAndUINotAvailableRangeValue {
            get {
                return ResourceManager.GetString("PresentationAndUINotAvailableRangeValue", resourceCulture);
            }
        }

        public static string PresentationAndUINotKnownRangeValue {
            get {
                return ResourceManager.GetString("PresentationAndUINotKnownRangeValue", resourceCulture);
            }
        }

        public static string PresentationAndUIProgramRangeValue {
            get {
                return ResourceManager.GetString("PresentationAndUIProgramRangeValue", resourceCulture);
            }
        }

        public static string PresentationAndUIPropertiesCaption {
            get {
                return ResourceManager.GetString("PresentationAndUIPropertiesCaption", resourceCulture);
            }
        }

        public static string PresentationAndUIRunRangeValue {
            get {
                return ResourceManager.GetString("PresentationAndUIRunRangeValue", resourceCulture);
            }
        }

        public static string PresentationAndUISerialPortCaption {
            get {
                return ResourceManager.GetString("PresentationAndUISerialPortCaption", resourceCulture);
            }
        }

        public static string PresentationAndUISpecialtyPulgin {
            get {
                return ResourceManager.GetString("PresentationAndUISpecialtyPulgin", resourceCulture);
            }
        }

        public static string PresentationAndUIUnknownValue {
            get {
                return ResourceManager.GetString("PresentationAndUIUnknownValue", resourceCulture);
            }
        }

        public static string ProjectArchiveUnseccessful {
            get {
                return ResourceManager.GetString("ProjectArchiveUnseccessful", resourceCulture);
            }
        }

        public static string ProjectPostBuild_Message_Summary {
            get {
                return ResourceManager.GetString("ProjectPostBuild_Message_Summary", resourceCulture);
            }
        }

        public static string ProjectVersionControlExportToProjectLocationError {
            get {
                return ResourceManager.GetString("ProjectVersionControlExportToProjectLocationError", resourceCulture);
            }
        }

        public static string RTCDateTimeCaption {
            get {
                return ResourceManager.GetString("RTCDateTimeCaption", resourceCulture);
            }
        }

        public static string RTCEnabledCheckCaption {
            get {
                return ResourceManager.GetString("RTCEnabledCheckCaption", resourceCulture);
            }
        }

        public static string RTCHoursValidationError {
            get {
                return ResourceManager.GetString("RTCHoursValidationError", resourceCulture);
            }
        }

        public static string RTCIsAutoUpdatingCaption {
            get {
                return ResourceManager.GetString("RTCIsAutoUpdatingCaption", resourceCulture);
            }
        }

        public static string RTCIsSummerTimeCaption {
            get {
                return ResourceManager.GetString("RTCIsSummerTimeCaption", resourceCulture);
            }
        }

        public static string RTCMinutesValidationError {
            get {
                return ResourceManager.GetString("RTCMinutesValidationError", resourceCulture);
            }
        }

        public static string RTCRTCBatteryCaption {
            get {
                return ResourceManager.GetString("RTCRTCBatteryCaption", resourceCulture);
            }
        }

        public static string RTCRTCDownloadCaption {
            get {
                return ResourceManager.GetString("RTCRTCDownloadCaption", resourceCulture);
            }
        }

        public static string RTCRTCShowCurrentCaption {
            get {
                return ResourceManager.GetString("RTCRTCShowCurrentCaption", resourceCulture);
            }
        }

        public static string RTCRTCSyncWithPCClockCaption {
            get {
                return ResourceManager.GetString("RTCRTCSyncWithPCClockCaption", resourceCulture);
            }
        }

        public static string RTCSecondsValidationError {
            get {
                return ResourceManager.GetString("RTCSecondsValidationError", resourceCulture);
            }
        }

        public static string RecipeViewModelExportRecipeFailedMessage {
            get {
                return ResourceManager.GetString("RecipeViewModelExportRecipeFailedMessage", resourceCulture);
            }
        }

        public static string RecipeViewModelExportRecipeReplaceSuccessMessage {
            get {
                return ResourceManager.GetString("RecipeViewModelExportRecipeReplaceSuccessMessage", resourceCulture);
            }
        }

        public static string RecipeViewModelExportRecipeSuccessMessage {
            get {
                return ResourceManager.GetString("RecipeViewModelExportRecipeSuccessMessage", resourceCulture);
            }
        }

        public static string RecipeViewModelFileFilterRule {
            get {
                return ResourceManager.GetString("RecipeViewModelFileFilterRule", resourceCulture);
            }
        }

        public static string RecipeViewModelImportRecipeFailedMessage {
            get {
                return ResourceManager.GetString("RecipeViewModelImportRecipeFailedMessage", resourceCulture);
            }
        }

        public static string RecipeViewModelImportRecipeSuccessMessage {
            get {
                return ResourceManager.GetString("RecipeViewModelImportRecipeSuccessMessage", resourceCulture);
            }
        }

        public static string RemoteLCDDefaultBootMessage {
            get {
                return ResourceManager.GetString("RemoteLCDDefaultBootMessage", resourceCulture);
            }
        }

        public static string RemoteLCD_BootMessageSizeError {
            get {
                return ResourceManager.GetString("RemoteLCD_BootMessageSizeError", resourceCulture);
            }
        }

        public static string RemoteLCD_BootMessageTimeError {
            get {
                return ResourceManager.GetString("RemoteLCD_BootMessageTimeError", resourceCulture);
            }
        }

        public static string RemoteLCD_ContrastValidationError {
            get {
                return ResourceManager.GetString("RemoteLCD_ContrastValidationError", resourceCulture);
            }
        }

        public static string RemoteLCD_ExceedMaxNumberOfLCDVariablesMessage {
            get {
                return ResourceManager.GetString("RemoteLCD_ExceedMaxNumberOfLCDVariablesMessage", resourceCulture);
            }
        }

        public static string RemoteLCD_RemoveComplexLCDVariablesMessage {
            get {
                return ResourceManager.GetString("RemoteLCD_RemoveComplexLCDVariablesMessage", resourceCulture);
            }
        }

        public static string RestoreOperationMessage {
            get {
                return ResourceManager.GetString("RestoreOperationMessage", resourceCulture);
            }
        }

        public static string RestoreToString {
            get {
                return ResourceManager.GetString("RestoreToString", resourceCulture);
            }
        }

        public static string RevisionCaptionWithColon {
            get {
                return ResourceManager.GetString("RevisionCaptionWithColon", resourceCulture);
            }
        }

        public static string RevisionCaptionWithColonAndAccessKey {
            get {
                return ResourceManager.GetString("RevisionCaptionWithColonAndAccessKey", resourceCulture);
            }
        }

        public static string RmcAcceptBackupProjectMessage {
            get {
                return ResourceManager.GetString("RmcAcceptBackupProjectMessage", resourceCulture);
            }
        }

        public static string RmcAcceptFailedMessage {
            get {
                return ResourceManager.GetString("RmcAcceptFailedMessage", resourceCulture);
            }
        }

        public static string RmcActionNameEnterRmc {
            get {
                return ResourceManager.GetString("RmcActionNameEnterRmc", resourceCulture);
            }
        }

        public static string RmcActionNameQuitRmc {
            get {
                return ResourceManager.GetString("RmcActionNameQuitRmc", resourceCulture);
            }
        }

        public static string RmcDebugFailedMessage {
            get {
                return ResourceManager.GetString("RmcDebugFailedMessage", resourceCulture);
            }
        }

        public static string RmcEnterUntestedChangeMessage {
            get {
                return ResourceManager.GetString("RmcEnterUntestedChangeMessage", resourceCulture);
            }
        }

        public static string RmcMissingBackUpMessage {
            get {
                return ResourceManager.GetString("RmcMissingBackUpMessage", resourceCulture);
            }
        }

        public static string RmcQuitRmcCancelChangesMessage {
            get {
                return ResourceManager.GetString("RmcQuitRmcCancelChangesMessage", resourceCulture);
            }
        }

        public static string RmcQuitRmcCommitChangesMessage {
            get {
                return ResourceManager.GetString("RmcQuitRmcCommitChangesMessage", resourceCulture);
            }
        }

        public static string RmcQuitRmcWithoutCommitMessage {
            get {
                return ResourceManager.GetString("RmcQuitRmcWithoutCommitMessage", resourceCulture);
            }
        }

        public static string RmcActionNameTestLogicChanges {
            get {
                return ResourceManager.GetString("RmcActionNameTestLogicChanges", resourceCulture);
            }
        }

        public static string RmcActionNameQuitTest {
            get {
                return ResourceManager.GetString("RmcActionNameQuitTest", resourceCulture);
            }
        }

        public static string RmcActionNameRevertChanges {
            get {
                return ResourceManager.GetString("RmcActionNameRevertChanges", resourceCulture);
            }
        }

        public static string RmcQuitUncommittedChangeMessage {
            get {
                return ResourceManager.GetString("RmcQuitUncommittedChangeMessage", resourceCulture);
            }
        }

        public static string RmcQuitUntestedChangesMessage {
            get {
                return ResourceManager.GetString("RmcQuitUntestedChangesMessage", resourceCulture);
            }
        }

        public static string RmcRevertBackupProjectMessage {
            get {
                return ResourceManager.GetString("RmcRevertBackupProjectMessage", resourceCulture);
            }
        }

        public static string RmcRevertBuildFiledMessage {
            get {
                return ResourceManager.GetString("RmcRevertBuildFiledMessage", resourceCulture);
            }
        }

        public static string RmcRevertDownloadFailedMessage {
            get {
                return ResourceManager.GetString("RmcRevertDownloadFailedMessage", resourceCulture);
            }
        }

        public static string RmcRevertFailedMessage {
            get {
                return ResourceManager.GetString("RmcRevertFailedMessage", resourceCulture);
            }
        }

        public static string RmcTestDownloadFailedMessage {
            get {
                return ResourceManager.GetString("RmcTestDownloadFailedMessage", resourceCulture);
            }
        }

        public static string RmcUncommittedChangesTransMessage {
            get {
                return ResourceManager.GetString("RmcUncommittedChangesTransMessage", resourceCulture);
            }
        }

        public static string RmcUncommittedDownloadWarningMsg {
            get {
                return ResourceManager.GetString("RmcUncommittedDownloadWarningMsg", resourceCulture);
            }
        }

        public static string RmcUnknownExceptionMessage {
            get {
                return ResourceManager.GetString("RmcUnknownExceptionMessage", resourceCulture);
            }
        }

        public static string SaveFileDialogSaveFileCaption {
            get {
                return ResourceManager.GetString("SaveFileDialogSaveFileCaption", resourceCulture);
            }
        }

        public static string SdRtcPluginCaption {
            get {
                return ResourceManager.GetString("SdRtcPluginCaption", resourceCulture);
            }
        }

        public static string SecondCubeCaption {
            get {
                return ResourceManager.GetString("SecondCubeCaption", resourceCulture);
            }
        }

        public static string SecondSquareCaption {
            get {
                return ResourceManager.GetString("SecondSquareCaption", resourceCulture);
            }
        }

        public static string SecureMenu_ChangePasswordCaption {
            get {
                return ResourceManager.GetString("SecureMenu_ChangePasswordCaption", resourceCulture);
            }
        }

        public static string SecureMenu_ClearPasswordCaption {
            get {
                return ResourceManager.GetString("SecureMenu_ClearPasswordCaption", resourceCulture);
            }
        }

        public static string SecureMenu_CommunicationAccessCaption {
            get {
                return ResourceManager.GetString("SecureMenu_CommunicationAccessCaption", resourceCulture);
            }
        }

        public static string SecureMenu_SetPasswordCaption {
            get {
                return ResourceManager.GetString("SecureMenu_SetPasswordCaption", resourceCulture);
            }
        }

        public static string SerialPortBaudRateCaption {
            get {
                return ResourceManager.GetString("SerialPortBaudRateCaption", resourceCulture);
            }
        }

        public static string SerialPortControlLineCaption {
            get {
                return ResourceManager.GetString("SerialPortControlLineCaption", resourceCulture);
            }
        }

        public static string SerialPortDataBitsCaption {
            get {
                return ResourceManager.GetString("SerialPortDataBitsCaption", resourceCulture);
            }
        }

        public static string SerialPortDriverCaption {
            get {
                return ResourceManager.GetString("SerialPortDriverCaption", resourceCulture);
            }
        }

        public static string SerialPortEComDriverASCIIRangeValue {
            get {
                return ResourceManager.GetString("SerialPortEComDriverASCIIRangeValue", resourceCulture);
            }
        }

        public static string SerialPortEComDriverDF1RangeValue {
            get {
                return ResourceManager.GetString("SerialPortEComDriverDF1RangeValue", resourceCulture);
            }
        }

        public static string SerialPortEComDriverModbusRtuRangeValue {
            get {
                return ResourceManager.GetString("SerialPortEComDriverModbusRtuRangeValue", resourceCulture);
            }
        }

        public static string SerialPortEComDriverShutdownRangeValue {
            get {
                return ResourceManager.GetString("SerialPortEComDriverShutdownRangeValue", resourceCulture);
            }
        }

        public static string SerialPortEControlLineFullDuplexRangeValue {
            get {
                return ResourceManager.GetString("SerialPortEControlLineFullDuplexRangeValue", resourceCulture);
            }
        }

        public static string SerialPortEControlLineHalfDuplexContinuousCarrierRangeValue {
            get {
                return ResourceManager.GetString("SerialPortEControlLineHalfDuplexContinuousCarrierRangeValue", resourceCulture);
            }
        }

        public static string SerialPortEControlLineHalfDuplexRangeValue {
            get {
                return ResourceManager.GetString("SerialPortEControlLineHalfDuplexRangeValue", resourceCulture);
            }
        }

        public static string SerialPortEControlLineNoHandshakeRangeValue {
            get {
                return ResourceManager.GetString("SerialPortEControlLineNoHandshakeRangeValue", resourceCulture);
            }
        }

        public static string SerialPortEControlLineRS485 {
            get {
                return ResourceManager.GetString("SerialPortEControlLineRS485", resourceCulture);
            }
        }

        public static string SerialPortEDataBits8BitRangeValue {
            get {
                return ResourceManager.GetString("SerialPortEDataBits8BitRangeValue", resourceCulture);
            }
        }

        public static string SerialPortEDataBitsAsciiRangeValue {
            get {
                return ResourceManager.GetString("SerialPortEDataBitsAsciiRangeValue", resourceCulture);
            }
        }

        public static string SerialPortEParityEvenRangeValue {
            get {
                return ResourceManager.GetString("SerialPortEParityEvenRangeValue", resourceCulture);
            }
        }

        public static string SerialPortEParityNoneRangeValue {
            get {
                return ResourceManager.GetString("SerialPortEParityNoneRangeValue", resourceCulture);
            }
        }

        public static string SerialPortEParityOddRangeValue {
            get {
                return ResourceManager.GetString("SerialPortEParityOddRangeValue", resourceCulture);
            }
        }

        public static string SerialPortEStopBits1StopBitRangeValue {
            get {
                return ResourceManager.GetString("SerialPortEStopBits1StopBitRangeValue", resourceCulture);
            }
        }

        public static string SerialPortEStopBitsAsciiRangeValue {
            get {
                return ResourceManager.GetString("SerialPortEStopBitsAsciiRangeValue", resourceCulture);
            }
        }

        public static string SerialPortParityCaption {
            get {
                return ResourceManager.GetString("SerialPortParityCaption", resourceCulture);
            }
        }

        public static string SerialPortRtsOffDelayCaption {
            get {
                return ResourceManager.GetString("SerialPortRtsOffDelayCaption", resourceCulture);
            }
        }

        public static string SerialPortRtsSendDelayCaption {
            get {
                return ResourceManager.GetString("SerialPortRtsSendDelayCaption", resourceCulture);
            }
        }

        public static string SerialPortStopBitsCaption {
            get {
                return ResourceManager.GetString("SerialPortStopBitsCaption", resourceCulture);
            }
        }

        public static string SerialRTSDelayUnitCaption {
            get {
                return ResourceManager.GetString("SerialRTSDelayUnitCaption", resourceCulture);
            }
        }

        public static string SetPointLabel {
            get {
                return ResourceManager.GetString("SetPointLabel", resourceCulture);
            }
        }

        public static string SettingsLabel {
            get {
                return ResourceManager.GetString("SettingsLabel", resourceCulture);
            }
        }

        public static string SimilarCaption {
            get {
                return ResourceManager.GetString("SimilarCaption", resourceCulture);
            }
        }

        public static string SixtyHertz {
            get {
                return ResourceManager.GetString("SixtyHertz", resourceCulture);
            }
        }

        public static string SpectrumControlCaption {
            get {
                return ResourceManager.GetString("SpectrumControlCaption", resourceCulture);
            }
        }

        public static string StartupClearFault {
            get {
                return ResourceManager.GetString("StartupClearFault", resourceCulture);
            }
        }

        public static string StartupDoNotClearFault {
            get {
                return ResourceManager.GetString("StartupDoNotClearFault", resourceCulture);
            }
        }

        public static string StartupFaultLCDGpBxCaption {
            get {
                return ResourceManager.GetString("StartupFaultLCDGpBxCaption", resourceCulture);
            }
        }

        public static string StartupLastPowerDownMode {
            get {
                return ResourceManager.GetString("StartupLastPowerDownMode", resourceCulture);
            }
        }

        public static string StartupRemoteRunMode {
            get {
                return ResourceManager.GetString("StartupRemoteRunMode", resourceCulture);
            }
        }

        public static string StepByteNumberTooltip {
            get {
                return ResourceManager.GetString("StepByteNumberTooltip", resourceCulture);
            }
        }

        public static string SwitchToProgramModeMessage {
            get {
                return ResourceManager.GetString("SwitchToProgramModeMessage", resourceCulture);
            }
        }

        public static string TCPIPChangedItemsCaption {
            get {
                return ResourceManager.GetString("TCPIPChangedItemsCaption", resourceCulture);
            }
        }

        public static string TCPIPConfigGatewayInvalid {
            get {
                return ResourceManager.GetString("TCPIPConfigGatewayInvalid", resourceCulture);
            }
        }

        public static string TCPIPConfigIPInvalid {
            get {
                return ResourceManager.GetString("TCPIPConfigIPInvalid", resourceCulture);
            }
        }

        public static string TCPIPConfigSubnetInvalid {
            get {
                return ResourceManager.GetString("TCPIPConfigSubnetInvalid", resourceCulture);
            }
        }

        public static string TCPIPConigVerifyHeader {
            get {
                return ResourceManager.GetString("TCPIPConigVerifyHeader", resourceCulture);
            }
        }

        public static string TCPIPInactivityTimeoutInvalidRangeMessage {
            get {
                return ResourceManager.GetString("TCPIPInactivityTimeoutInvalidRangeMessage", resourceCulture);
            }
        }

        public static string TCPIPPresenterApplyActionFailed {
            get {
                return ResourceManager.GetString("TCPIPPresenterApplyActionFailed", resourceCulture);
            }
        }

        public static string TrimPotsLowerLimitCaption {
            get {
                return ResourceManager.GetString("TrimPotsLowerLimitCaption", resourceCulture);
            }
        }

        public static string TrimPotsTrimPotIDCaption {
            get {
                return ResourceManager.GetString("TrimPotsTrimPotIDCaption", resourceCulture);
            }
        }

        public static string TrimPotsTrimPotValueCaption {
            get {
                return ResourceManager.GetString("TrimPotsTrimPotValueCaption", resourceCulture);
            }
        }

        public static string TrimPotsUpperLimitCaption {
            get {
                return ResourceManager.GetString("TrimPotsUpperLimitCaption", resourceCulture);
            }
        }

        public static string TwoHundredFiftyHertz {
            get {
                return ResourceManager.GetString("TwoHundredFiftyHertz", resourceCulture);
            }
        }

        public static string UPConfigNumSlotsCaption {
            get {
                return ResourceManager.GetString("UPConfigNumSlotsCaption", resourceCulture);
            }
        }

        public static string UPConfigPluginPhysicalIDCaption {
            get {
                return ResourceManager.GetString("UPConfigPluginPhysicalIDCaption", resourceCulture);
            }
        }

        public static string UPConfigPluginRevisionCaption {
            get {
                return ResourceManager.GetString("UPConfigPluginRevisionCaption", resourceCulture);
            }
        }

        public static string UPConfigPluginVenderIDCaption {
            get {
                return ResourceManager.GetString("UPConfigPluginVenderIDCaption", resourceCulture);
            }
        }

        public static string UPM2080IFxInputFreqCaption {
            get {
                return ResourceManager.GetString("UPM2080IFxInputFreqCaption", resourceCulture);
            }
        }

        public static string UPM2080IFxInputStateCaption {
            get {
                return ResourceManager.GetString("UPM2080IFxInputStateCaption", resourceCulture);
            }
        }

        public static string UPM2080IFxInputTypeCaption {
            get {
                return ResourceManager.GetString("UPM2080IFxInputTypeCaption", resourceCulture);
            }
        }

        public static string UPM2080OF2OutputStateCaption {
            get {
                return ResourceManager.GetString("UPM2080OF2OutputStateCaption", resourceCulture);
            }
        }

        public static string UPM2080OF2OutputTypeCaption {
            get {
                return ResourceManager.GetString("UPM2080OF2OutputTypeCaption", resourceCulture);
            }
        }

        public static string UPM2080RTD2RTDTypeCaption {
            get {
                return ResourceManager.GetString("UPM2080RTD2RTDTypeCaption", resourceCulture);
            }
        }

        public static string UPM2080TC2ThermocoupleTypeCaption {
            get {
                return ResourceManager.GetString("UPM2080TC2ThermocoupleTypeCaption", resourceCulture);
            }
        }

        public static string UPM2080TC2ThermocoupleTypeTypeBRangeValue {
            get {
                return ResourceManager.GetString("UPM2080TC2ThermocoupleTypeTypeBRangeValue", resourceCulture);
            }
        }

        public static string UPM2080TC2ThermocoupleTypeTypeERangeValue {
            get {
                return ResourceManager.GetString("UPM2080TC2ThermocoupleTypeTypeERangeValue", resourceCulture);
            }
        }

        public static string UPM2080TC2ThermocoupleTypeTypeJRangeValue {
            get {
                return ResourceManager.GetString("UPM2080TC2ThermocoupleTypeTypeJRangeValue", resourceCulture);
            }
        }

        public static string UPM2080TC2ThermocoupleTypeTypeKRangeValue {
            get {
                return ResourceManager.GetString("UPM2080TC2ThermocoupleTypeTypeKRangeValue", resourceCulture);
            }
        }

        public static string UPM2080TC2ThermocoupleTypeTypeNRangeValue {
            get {
                return ResourceManager.GetString("UPM2080TC2ThermocoupleTypeTypeNRangeValue", resourceCulture);
            }
        }

        public static string UPM2080TC2ThermocoupleTypeTypeRRangeValue {
            get {
                return ResourceManager.GetString("UPM2080TC2ThermocoupleTypeTypeRRangeValue", resourceCulture);
            }
        }

        public static string UPM2080TC2ThermocoupleTypeTypeSRangeValue {
            get {
                return ResourceManager.GetString("UPM2080TC2ThermocoupleTypeTypeSRangeValue", resourceCulture);
            }
        }

        public static string UPM2080TC2ThermocoupleTypeTypeTRangeValue {
            get {
                return ResourceManager.GetString("UPM2080TC2ThermocoupleTypeTypeTRangeValue", resourceCulture);
            }
        }

        public static string UPM2080Unknown {
            get {
                return ResourceManager.GetString("UPM2080Unknown", resourceCulture);
            }
        }

        public static string UPMCheckMaximumMessage {
            get {
                return ResourceManager.GetString("UPMCheckMaximumMessage", resourceCulture);
            }
        }

        public static string UPModuleRevisionCaption {
            get {
                return ResourceManager.GetString("UPModuleRevisionCaption", resourceCulture);
            }
        }

        public static string UnderflowMaskLabel {
            get {
                return ResourceManager.GetString("UnderflowMaskLabel", resourceCulture);
            }
        }

        public static string UnknownBuildError {
            get {
                return ResourceManager.GetString("UnknownBuildError", resourceCulture);
            }
        }

        public static string UpConfiguration {
            get {
                return ResourceManager.GetString("UpConfiguration", resourceCulture);
            }
        }

        public static string UploadProjectOverwrite {
            get {
                return ResourceManager.GetString("UploadProjectOverwrite", resourceCulture);
            }
        }

        public static System.Drawing.Bitmap info_16x16 {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("info_16x16", resourceCulture)));
            }
        }

    }
}
