namespace SELDALOR.Micro800.Globalization {
    /// <summary>
    /// The strings of PresentationAndUIRes that the memory module (SD card) page reads.
    /// </summary>
    public partial class PresentationAndUIRes {

        public static string ControllerCtrlOperationNotSupportedMessage {
            get {
                return ResourceManager.GetString("ControllerCtrlOperationNotSupportedMessage", resourceCulture);
            }
        }

        public static string OperationFailByUncommittedChangeMsg {
            get {
                return ResourceManager.GetString("OperationFailByUncommittedChangeMsg", resourceCulture);
            }
        }

        public static string SDCardMemBackupWholeConfirmationMessage {
            get {
                return ResourceManager.GetString("SDCardMemBackupWholeConfirmationMessage", resourceCulture);
            }
        }

        public static string SDCardMemBackupFaultLogConfirmationMessage {
            get {
                return ResourceManager.GetString("SDCardMemBackupFaultLogConfirmationMessage", resourceCulture);
            }
        }

        public static string SDCardMemRestoreWholeDisconnectionMessage {
            get {
                return ResourceManager.GetString("SDCardMemRestoreWholeDisconnectionMessage", resourceCulture);
            }
        }

        public static string SDCardMemRestoreFaultLogConfirmationMessage {
            get {
                return ResourceManager.GetString("SDCardMemRestoreFaultLogConfirmationMessage", resourceCulture);
            }
        }

        public static string SDCardMemRestorePartialConfirmationMessage {
            get {
                return ResourceManager.GetString("SDCardMemRestorePartialConfirmationMessage", resourceCulture);
            }
        }
    }
}
