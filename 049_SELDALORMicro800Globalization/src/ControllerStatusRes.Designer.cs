namespace SELDALOR.Micro800.Globalization {
    /// <summary>
    /// Strongly typed access to the strings embedded under the base name "SELDALOR.Micro800.Globalization.ControllerStatusRes".
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCode()]
    public class ControllerStatusRes {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal ControllerStatusRes() {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("SELDALOR.Micro800.Globalization.ControllerStatusRes", typeof(ControllerStatusRes).Assembly);
                }
                return resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        public static string BrowserDependencyActiveUnprotected {
            get {
                return ResourceManager.GetString("BrowserDependencyActiveUnprotected", resourceCulture);
            }
        }

        public static string BrowserDependencyActiveVerified {
            get {
                return ResourceManager.GetString("BrowserDependencyActiveVerified", resourceCulture);
            }
        }

        public static string BrowserDependencyIdleProtected {
            get {
                return ResourceManager.GetString("BrowserDependencyIdleProtected", resourceCulture);
            }
        }

        public static string BrowserDependencyIdleUnprotected {
            get {
                return ResourceManager.GetString("BrowserDependencyIdleUnprotected", resourceCulture);
            }
        }

        public static string ChangePwdXaction_AuthFailure_MsgBody {
            get {
                return ResourceManager.GetString("ChangePwdXaction_AuthFailure_MsgBody", resourceCulture);
            }
        }

        public static string ChangePwdXaction_AuthLockout_MsgBody {
            get {
                return ResourceManager.GetString("ChangePwdXaction_AuthLockout_MsgBody", resourceCulture);
            }
        }

        public static string ChangePwdXaction_ChangeKeyFailure_MsgBody {
            get {
                return ResourceManager.GetString("ChangePwdXaction_ChangeKeyFailure_MsgBody", resourceCulture);
            }
        }

        public static string ChangePwdXaction_CommsError_MsgBody {
            get {
                return ResourceManager.GetString("ChangePwdXaction_CommsError_MsgBody", resourceCulture);
            }
        }

        public static string ChangePwdXaction_Disconnected_MsgBody {
            get {
                return ResourceManager.GetString("ChangePwdXaction_Disconnected_MsgBody", resourceCulture);
            }
        }

        public static string ChangePwdXaction_IXLConfigError_MsgBody {
            get {
                return ResourceManager.GetString("ChangePwdXaction_IXLConfigError_MsgBody", resourceCulture);
            }
        }

        public static string ChangePwdXaction_KeyExpired_MsgBody {
            get {
                return ResourceManager.GetString("ChangePwdXaction_KeyExpired_MsgBody", resourceCulture);
            }
        }

        public static string ChangePwdXaction_NoIXLUpdate_Headline {
            get {
                return ResourceManager.GetString("ChangePwdXaction_NoIXLUpdate_Headline", resourceCulture);
            }
        }

        public static string ChangePwdXaction_NoIXLUpdate_MsgBody {
            get {
                return ResourceManager.GetString("ChangePwdXaction_NoIXLUpdate_MsgBody", resourceCulture);
            }
        }

        public static string ChangePwdXaction_NoIXLVerify_Headline {
            get {
                return ResourceManager.GetString("ChangePwdXaction_NoIXLVerify_Headline", resourceCulture);
            }
        }

        public static string ChangePwdXaction_NoIXLVerify_MsgBody {
            get {
                return ResourceManager.GetString("ChangePwdXaction_NoIXLVerify_MsgBody", resourceCulture);
            }
        }

        public static string ChangePwdXaction_UnknownViolation_MsgBody {
            get {
                return ResourceManager.GetString("ChangePwdXaction_UnknownViolation_MsgBody", resourceCulture);
            }
        }

        public static string CheckIdentityTransactionIdentityObjUploadFailedMessage {
            get {
                return ResourceManager.GetString("CheckIdentityTransactionIdentityObjUploadFailedMessage", resourceCulture);
            }
        }

        public static string CheckIdentityTransactionIdentityObjectMismatchMessage {
            get {
                return ResourceManager.GetString("CheckIdentityTransactionIdentityObjectMismatchMessage", resourceCulture);
            }
        }

        public static string CheckIdentityTransactionIdentityObjectRevisionMismatchMessage {
            get {
                return ResourceManager.GetString("CheckIdentityTransactionIdentityObjectRevisionMismatchMessage", resourceCulture);
            }
        }

        public static string CheckIdentityTransactionInvalidIdentityObjectMessage {
            get {
                return ResourceManager.GetString("CheckIdentityTransactionInvalidIdentityObjectMessage", resourceCulture);
            }
        }

        public static string CheckIdentityTransactionPreconditionNotMetMessage {
            get {
                return ResourceManager.GetString("CheckIdentityTransactionPreconditionNotMetMessage", resourceCulture);
            }
        }

        public static string CheckIdentityTransactionUnknownDeviceTypeMessage {
            get {
                return ResourceManager.GetString("CheckIdentityTransactionUnknownDeviceTypeMessage", resourceCulture);
            }
        }

        public static string CheckPasswordstatusTransactionCheckPasswordStatusCaption {
            get {
                return ResourceManager.GetString("CheckPasswordstatusTransactionCheckPasswordStatusCaption", resourceCulture);
            }
        }

        public static string CheckPasswordstatusTransactionPasswordStatusCheckFailedMessage {
            get {
                return ResourceManager.GetString("CheckPasswordstatusTransactionPasswordStatusCheckFailedMessage", resourceCulture);
            }
        }

        public static string CommsDownloadTransactionActionFailedMessage {
            get {
                return ResourceManager.GetString("CommsDownloadTransactionActionFailedMessage", resourceCulture);
            }
        }

        public static string CommsDownloadTransactionConnectionLostMessage {
            get {
                return ResourceManager.GetString("CommsDownloadTransactionConnectionLostMessage", resourceCulture);
            }
        }

        public static string CommsDownloadTransactionDownTransMajorErrorHaltedMessage {
            get {
                return ResourceManager.GetString("CommsDownloadTransactionDownTransMajorErrorHaltedMessage", resourceCulture);
            }
        }

        public static string ConnectDeviceTransactionConnectionFailedMessage {
            get {
                return ResourceManager.GetString("ConnectDeviceTransactionConnectionFailedMessage", resourceCulture);
            }
        }

        public static string ConnectedControllerDownloadEthernetWarning {
            get {
                return ResourceManager.GetString("ConnectedControllerDownloadEthernetWarning", resourceCulture);
            }
        }

        public static string ConnectedControllerDownloadSerialPortWarning {
            get {
                return ResourceManager.GetString("ConnectedControllerDownloadSerialPortWarning", resourceCulture);
            }
        }

        public static string ConnectedControllerDownloadUSBWarning {
            get {
                return ResourceManager.GetString("ConnectedControllerDownloadUSBWarning", resourceCulture);
            }
        }

        public static string ConnectedControllerSimulationCaption {
            get {
                return ResourceManager.GetString("ConnectedControllerSimulationCaption", resourceCulture);
            }
        }

        public static string ConnectedControllerSimulationProceedMessage {
            get {
                return ResourceManager.GetString("ConnectedControllerSimulationProceedMessage", resourceCulture);
            }
        }

        public static string ConnectedControllerTransToSimulationModeMessage {
            get {
                return ResourceManager.GetString("ConnectedControllerTransToSimulationModeMessage", resourceCulture);
            }
        }

        public static string ConnectionLostCaption {
            get {
                return ResourceManager.GetString("ConnectionLostCaption", resourceCulture);
            }
        }

        public static string ConnectionLostMessage {
            get {
                return ResourceManager.GetString("ConnectionLostMessage", resourceCulture);
            }
        }

        public static string ControllerHasNoPassword {
            get {
                return ResourceManager.GetString("ControllerHasNoPassword", resourceCulture);
            }
        }

        public static string ControllerIsPasswordProtected {
            get {
                return ResourceManager.GetString("ControllerIsPasswordProtected", resourceCulture);
            }
        }

        public static string ControllerItHasNoPassword {
            get {
                return ResourceManager.GetString("ControllerItHasNoPassword", resourceCulture);
            }
        }

        public static string ControllerItIsPasswordProtected {
            get {
                return ResourceManager.GetString("ControllerItIsPasswordProtected", resourceCulture);
            }
        }

        public static string ControllerLockedByUser {
            get {
                return ResourceManager.GetString("ControllerLockedByUser", resourceCulture);
            }
        }

        public static string ControllerUserActionNameBuildCaption {
            get {
                return ResourceManager.GetString("ControllerUserActionNameBuildCaption", resourceCulture);
            }
        }

        public static string ControllerUserActionNameDebugCaption {
            get {
                return ResourceManager.GetString("ControllerUserActionNameDebugCaption", resourceCulture);
            }
        }

        public static string ControllerUserActionNameDownloadCaption {
            get {
                return ResourceManager.GetString("ControllerUserActionNameDownloadCaption", resourceCulture);
            }
        }

        public static string ControllerUserActionNameIdleCaption {
            get {
                return ResourceManager.GetString("ControllerUserActionNameIdleCaption", resourceCulture);
            }
        }

        public static string ControllerUserActionNameOnlineChangeCaption {
            get {
                return ResourceManager.GetString("ControllerUserActionNameOnlineChangeCaption", resourceCulture);
            }
        }

        public static string ControllerUserActionNameUploadCaption {
            get {
                return ResourceManager.GetString("ControllerUserActionNameUploadCaption", resourceCulture);
            }
        }

        public static string DNetDependencyAvailableMsg {
            get {
                return ResourceManager.GetString("DNetDependencyAvailableMsg", resourceCulture);
            }
        }

        public static string DNetDependencyChooseDNetModuleMsg {
            get {
                return ResourceManager.GetString("DNetDependencyChooseDNetModuleMsg", resourceCulture);
            }
        }

        public static string DNetDependencyWrongDeviceMsg {
            get {
                return ResourceManager.GetString("DNetDependencyWrongDeviceMsg", resourceCulture);
            }
        }

        public static string DeviceInfoDownloadTransactionDownTransDownloadFailedMessage {
            get {
                return ResourceManager.GetString("DeviceInfoDownloadTransactionDownTransDownloadFailedMessage", resourceCulture);
            }
        }

        public static string DeviceInfoDownloadTransactionDownTransMajorErrorHaltedMessage {
            get {
                return ResourceManager.GetString("DeviceInfoDownloadTransactionDownTransMajorErrorHaltedMessage", resourceCulture);
            }
        }

        public static string DeviceInfoUploadTransactionUpTransUploadFailedMessage {
            get {
                return ResourceManager.GetString("DeviceInfoUploadTransactionUpTransUploadFailedMessage", resourceCulture);
            }
        }

        public static string DownloadUploadBuildingCaption {
            get {
                return ResourceManager.GetString("DownloadUploadBuildingCaption", resourceCulture);
            }
        }

        public static string DownloadUploadDebuggingCaption {
            get {
                return ResourceManager.GetString("DownloadUploadDebuggingCaption", resourceCulture);
            }
        }

        public static string DownloadUploadDownloadConfirmCaption {
            get {
                return ResourceManager.GetString("DownloadUploadDownloadConfirmCaption", resourceCulture);
            }
        }

        public static string DownloadUploadDownloadingCaption {
            get {
                return ResourceManager.GetString("DownloadUploadDownloadingCaption", resourceCulture);
            }
        }

        public static string DownloadUploadManagerOutputWindowControllerIsEmptyMessage {
            get {
                return ResourceManager.GetString("DownloadUploadManagerOutputWindowControllerIsEmptyMessage", resourceCulture);
            }
        }

        public static string DownloadUploadManagerOutputWindowUploadSucceededMessage {
            get {
                return ResourceManager.GetString("DownloadUploadManagerOutputWindowUploadSucceededMessage", resourceCulture);
            }
        }

        public static string DownloadUploadManagerUserActionNameBuildCaption {
            get {
                return ResourceManager.GetString("DownloadUploadManagerUserActionNameBuildCaption", resourceCulture);
            }
        }

        public static string DownloadUploadManagerUserActionNameDebugCaption {
            get {
                return ResourceManager.GetString("DownloadUploadManagerUserActionNameDebugCaption", resourceCulture);
            }
        }

        public static string DownloadUploadManagerUserActionNameDownloadCaption {
            get {
                return ResourceManager.GetString("DownloadUploadManagerUserActionNameDownloadCaption", resourceCulture);
            }
        }

        public static string DownloadUploadManagerUserActionNameOnlineChangeCaption {
            get {
                return ResourceManager.GetString("DownloadUploadManagerUserActionNameOnlineChangeCaption", resourceCulture);
            }
        }

        public static string DownloadUploadManagerUserActionNameUploadCaption {
            get {
                return ResourceManager.GetString("DownloadUploadManagerUserActionNameUploadCaption", resourceCulture);
            }
        }

        public static string DownloadUploadModeTransactionFailedGotoDownloadModeMessage {
            get {
                return ResourceManager.GetString("DownloadUploadModeTransactionFailedGotoDownloadModeMessage", resourceCulture);
            }
        }

        public static string DownloadUploadModeTransactionInRemoteRunModeMessage {
            get {
                return ResourceManager.GetString("DownloadUploadModeTransactionInRemoteRunModeMessage", resourceCulture);
            }
        }

        public static string DownloadUploadModeTransactionNotConnectedMessage {
            get {
                return ResourceManager.GetString("DownloadUploadModeTransactionNotConnectedMessage", resourceCulture);
            }
        }

        public static string DownloadUploadModeTransactionNotInProgramModeMessage {
            get {
                return ResourceManager.GetString("DownloadUploadModeTransactionNotInProgramModeMessage", resourceCulture);
            }
        }

        public static string DownloadUploadOnlineChangingCaption {
            get {
                return ResourceManager.GetString("DownloadUploadOnlineChangingCaption", resourceCulture);
            }
        }

        public static string DownloadUploadUploadingCaption {
            get {
                return ResourceManager.GetString("DownloadUploadUploadingCaption", resourceCulture);
            }
        }

        public static string InitTransactionUserActionNotAllowedInDownloadModeMessage {
            get {
                return ResourceManager.GetString("InitTransactionUserActionNotAllowedInDownloadModeMessage", resourceCulture);
            }
        }

        public static string InitTransactionUserActionNotAllowedNotUpToDateMessage {
            get {
                return ResourceManager.GetString("InitTransactionUserActionNotAllowedNotUpToDateMessage", resourceCulture);
            }
        }

        public static string LCDModuleIsNotAttached {
            get {
                return ResourceManager.GetString("LCDModuleIsNotAttached", resourceCulture);
            }
        }

        public static string LCDModuleNotPresent {
            get {
                return ResourceManager.GetString("LCDModuleNotPresent", resourceCulture);
            }
        }

        public static string NonHardRunModeTransactionClearFaultConfirmMessage {
            get {
                return ResourceManager.GetString("NonHardRunModeTransactionClearFaultConfirmMessage", resourceCulture);
            }
        }

        public static string NonHardRunModeTransactionInHardRunModeMessage {
            get {
                return ResourceManager.GetString("NonHardRunModeTransactionInHardRunModeMessage", resourceCulture);
            }
        }

        public static string NonHardRunModeTransactionMoveKeySwitchToClearFaultMessage {
            get {
                return ResourceManager.GetString("NonHardRunModeTransactionMoveKeySwitchToClearFaultMessage", resourceCulture);
            }
        }

        public static string OkayTransactionReplaceCurrContentsCIPOnlyMessage {
            get {
                return ResourceManager.GetString("OkayTransactionReplaceCurrContentsCIPOnlyMessage", resourceCulture);
            }
        }

        public static string OkayTransactionReplaceCurrContentsMessage {
            get {
                return ResourceManager.GetString("OkayTransactionReplaceCurrContentsMessage", resourceCulture);
            }
        }

        public static string OkayTransactionUploadConfirmCaption {
            get {
                return ResourceManager.GetString("OkayTransactionUploadConfirmCaption", resourceCulture);
            }
        }

        public static string OnlineOflineConnectToDeviceCaption {
            get {
                return ResourceManager.GetString("OnlineOflineConnectToDeviceCaption", resourceCulture);
            }
        }

        public static string OperationUnableContinueMessage {
            get {
                return ResourceManager.GetString("OperationUnableContinueMessage", resourceCulture);
            }
        }

        public static string ProgramModeTransactionChangeModeManuallyMessage {
            get {
                return ResourceManager.GetString("ProgramModeTransactionChangeModeManuallyMessage", resourceCulture);
            }
        }

        public static string ProgramModeTransactionClearFaultConfirmMessage {
            get {
                return ResourceManager.GetString("ProgramModeTransactionClearFaultConfirmMessage", resourceCulture);
            }
        }

        public static string ProgramModeTransactionClearFaultManuallyMessage {
            get {
                return ResourceManager.GetString("ProgramModeTransactionClearFaultManuallyMessage", resourceCulture);
            }
        }

        public static string ProgramModeTransactionClearFaultToRemoteProgramMessage {
            get {
                return ResourceManager.GetString("ProgramModeTransactionClearFaultToRemoteProgramMessage", resourceCulture);
            }
        }

        public static string ProgramModeTransactionFailedGetControllerModeMessage {
            get {
                return ResourceManager.GetString("ProgramModeTransactionFailedGetControllerModeMessage", resourceCulture);
            }
        }

        public static string ProgramModeTransactionMoveKeySwitchToClearFaultMessage {
            get {
                return ResourceManager.GetString("ProgramModeTransactionMoveKeySwitchToClearFaultMessage", resourceCulture);
            }
        }

        public static string ProgramModeTransactionNotConnectedMessage {
            get {
                return ResourceManager.GetString("ProgramModeTransactionNotConnectedMessage", resourceCulture);
            }
        }

        public static string ProgramModeTransactionNotInProgModeMessage {
            get {
                return ResourceManager.GetString("ProgramModeTransactionNotInProgModeMessage", resourceCulture);
            }
        }

        public static string RemoteModeTransConnectionLost {
            get {
                return ResourceManager.GetString("RemoteModeTransConnectionLost", resourceCulture);
            }
        }

        public static string RemoteModeTransControllerFaultConfirmationMsg {
            get {
                return ResourceManager.GetString("RemoteModeTransControllerFaultConfirmationMsg", resourceCulture);
            }
        }

        public static string RemoteModeTransNotInRemoteModeMsg {
            get {
                return ResourceManager.GetString("RemoteModeTransNotInRemoteModeMsg", resourceCulture);
            }
        }

        public static string RemoteRunTransactionActionFailedMessage {
            get {
                return ResourceManager.GetString("RemoteRunTransactionActionFailedMessage", resourceCulture);
            }
        }

        public static string RemoteRunTransactionConnectionLostMessage {
            get {
                return ResourceManager.GetString("RemoteRunTransactionConnectionLostMessage", resourceCulture);
            }
        }

        public static string RemoteRunTransactionGotoRunModeMessage {
            get {
                return ResourceManager.GetString("RemoteRunTransactionGotoRunModeMessage", resourceCulture);
            }
        }

        public static string RemoteRunTransactionUnableGetContorllerModeMessage {
            get {
                return ResourceManager.GetString("RemoteRunTransactionUnableGetContorllerModeMessage", resourceCulture);
            }
        }

        public static string RmcControllerIsInDownloadMessage {
            get {
                return ResourceManager.GetString("RmcControllerIsInDownloadMessage", resourceCulture);
            }
        }

        public static string RmcControllerIsRemoteSingleRungMessage {
            get {
                return ResourceManager.GetString("RmcControllerIsRemoteSingleRungMessage", resourceCulture);
            }
        }

        public static string RmcControllerIsRemoteSingleScanMessage {
            get {
                return ResourceManager.GetString("RmcControllerIsRemoteSingleScanMessage", resourceCulture);
            }
        }

        public static string RmcControllerIsSuspendMessage {
            get {
                return ResourceManager.GetString("RmcControllerIsSuspendMessage", resourceCulture);
            }
        }

        public static string RmcUncommittedChangesUploadMessage {
            get {
                return ResourceManager.GetString("RmcUncommittedChangesUploadMessage", resourceCulture);
            }
        }

        public static string SecureOperation_AccessDeviceName {
            get {
                return ResourceManager.GetString("SecureOperation_AccessDeviceName", resourceCulture);
            }
        }

        public static string SecureOperation_ChangePwdName {
            get {
                return ResourceManager.GetString("SecureOperation_ChangePwdName", resourceCulture);
            }
        }

        public static string SecureOperation_ClearPwdName {
            get {
                return ResourceManager.GetString("SecureOperation_ClearPwdName", resourceCulture);
            }
        }

        public static string SecureOperation_NoOpName {
            get {
                return ResourceManager.GetString("SecureOperation_NoOpName", resourceCulture);
            }
        }

        public static string SecureOperation_SetPwdName {
            get {
                return ResourceManager.GetString("SecureOperation_SetPwdName", resourceCulture);
            }
        }

        public static string SecureWorkflow_AcknowledgementFormat {
            get {
                return ResourceManager.GetString("SecureWorkflow_AcknowledgementFormat", resourceCulture);
            }
        }

        public static string SecureWorkflow_WrongPassword_Error {
            get {
                return ResourceManager.GetString("SecureWorkflow_WrongPassword_Error", resourceCulture);
            }
        }

        public static string SelectPathTransactionInvalidPathMessage {
            get {
                return ResourceManager.GetString("SelectPathTransactionInvalidPathMessage", resourceCulture);
            }
        }

        public static string UploadActionDisallowedError1 {
            get {
                return ResourceManager.GetString("UploadActionDisallowedError1", resourceCulture);
            }
        }

        public static string UploadActionDisallowedError2 {
            get {
                return ResourceManager.GetString("UploadActionDisallowedError2", resourceCulture);
            }
        }

        public static string WorkflowMsgBox_ActionFailedHeadlineForm {
            get {
                return ResourceManager.GetString("WorkflowMsgBox_ActionFailedHeadlineForm", resourceCulture);
            }
        }

        public static string WorkflowMsgBox_Caption {
            get {
                return ResourceManager.GetString("WorkflowMsgBox_Caption", resourceCulture);
            }
        }

        public static string WorkflowMsgBox_HeadAndBodyForm {
            get {
                return ResourceManager.GetString("WorkflowMsgBox_HeadAndBodyForm", resourceCulture);
            }
        }

        public static string WorkflowMsgBox_HeadBodyQuestForm {
            get {
                return ResourceManager.GetString("WorkflowMsgBox_HeadBodyQuestForm", resourceCulture);
            }
        }

        public static string WorkflowMsgBox_TryAgainQuestion {
            get {
                return ResourceManager.GetString("WorkflowMsgBox_TryAgainQuestion", resourceCulture);
            }
        }

        public static string YieldToZalveLiaTransactionDataExchangeFailedMessage {
            get {
                return ResourceManager.GetString("YieldToZalveLiaTransactionDataExchangeFailedMessage", resourceCulture);
            }
        }

        public static string YieldToZalveLiaTransactionIdlingCaption {
            get {
                return ResourceManager.GetString("YieldToZalveLiaTransactionIdlingCaption", resourceCulture);
            }
        }

        public static string YieldToZalveLiaTransactionLostConnectionMessage {
            get {
                return ResourceManager.GetString("YieldToZalveLiaTransactionLostConnectionMessage", resourceCulture);
            }
        }
    }
}
