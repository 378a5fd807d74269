/*
 * Gives run-mode transactions shared ways to respond to a ZalveLia failure. They can advance the
 * state machine and show the error list, show an error box and then advance, offer Retry or
 * Cancel, or force a Stop. Each handler calls Manager.ChangeState except when the user picks
 * Retry. The text comes from GetExceptionHandleMessage, which maps each failure type to a
 * localized resource string.
 */
using SELDALOR.Logger;
using SELDALOR.Micro800.Globalization;
using SELDALOR.UI.Framework;
using System.Windows.Forms;
using SELDALOR.CCWShellUtilities;
using SELDALOR.Micro800Controller;
using PresentationAndUIRes = SELDALOR.Micro800.Globalization.PresentationAndUIRes;

namespace SELDALOR.RunModeDownload.StateMachine.Transactions
{
    internal static class RMDHandleZalveLiaExceptionUtils
    {
        /// <summary>
        /// Advances the state machine first, then opens the error list window; no message box is
        /// shown.
        /// </summary>
        public static void HandleWithNoAction(IStateMgr Manager)
        {
            Manager.ChangeState();
            CCWShellUtilities.CCWShellUtilities.Instance.BringUpErrorListWindow(true, true);
        }

        public static void HandleWithMessagePopUp(IStateMgr Manager, ZalveLiaExceptionType currentExceptionType)
        {
            string title = SELDALOR.Micro800.Globalization.ControllerStatusRes.DownloadUploadOnlineChangingCaption;
            string message = GetExceptionHandleMessage(currentExceptionType);

            // The error box is shown first, and the state changes only after ShowError returns.
            CCWMessageBox.ShowError(message, title);
            Manager.ChangeState();
        }

        /// <summary>
        /// Returns false when the user picks Retry and leaves state and operation untouched so the
        /// caller can try again. Returns true after switching to Stop and changing state. That
        /// happens when UserCancelled is already true, in which case no dialog is shown, or when
        /// the dialog returns any result other than Retry.
        /// </summary>
        public static bool HandleWithRetryAction(IStateMgr Manager, ZalveLiaExceptionType currentExceptionType, bool UserCancelled)
        {
            string title = SELDALOR.Micro800.Globalization.ControllerStatusRes.DownloadUploadOnlineChangingCaption;
            string message = GetExceptionHandleMessage(currentExceptionType);
            if (!UserCancelled)
            {
                var dialogRes = CCWMessageBox.Show(message, title, MessageBoxButtons.RetryCancel, MessageBoxIcon.Exclamation);
                if (dialogRes == DialogResult.Retry)
                {
                    return false;
                }
            }

            //UserCancel Or User choose cancel action
            Manager.ChangeOperation(EVerbs.Stop);
            Manager.ChangeState();
            return true;
        }

        /// <summary>
        /// The operation is set to Stop before ChangeState, so the state change is decided under
        /// the Stop operation.
        /// </summary>
        public static void StopStateMachineAndExit(IStateMgr Manager)
        {
            Manager.ChangeOperation(EVerbs.Stop);
            Manager.ChangeState();
        }

        private static string GetExceptionHandleMessage(ZalveLiaExceptionType currentExceptionType)
        {
            switch (currentExceptionType)
            {
                case ZalveLiaExceptionType.TestLogicDownloadFailed:
                    return PresentationAndUIRes.RmcTestDownloadFailedMessage;
                case ZalveLiaExceptionType.DebugFailed:
                    return PresentationAndUIRes.RmcDebugFailedMessage;
                case ZalveLiaExceptionType.AcceptFailed:
                    return PresentationAndUIRes.RmcAcceptFailedMessage;
                case ZalveLiaExceptionType.AcceptBackupFailed:
                    return PresentationAndUIRes.RmcAcceptBackupProjectMessage;
                case ZalveLiaExceptionType.MissingBackup:
                    return PresentationAndUIRes.RmcMissingBackUpMessage;
                case ZalveLiaExceptionType.RevertFailed:
                    return PresentationAndUIRes.RmcRevertFailedMessage;
                case ZalveLiaExceptionType.RevertBuildFailed:
                    return PresentationAndUIRes.RmcRevertBuildFiledMessage;
                case ZalveLiaExceptionType.RevertDownloadFaild:
                    return PresentationAndUIRes.RmcRevertDownloadFailedMessage;
                case ZalveLiaExceptionType.RevertBackupFailed:
                    return PresentationAndUIRes.RmcRevertBackupProjectMessage;

                // Any failure type not listed above gets the generic unknown-exception message.
                default:
                    return PresentationAndUIRes.RmcUnknownExceptionMessage;
            }
        }
    }
}
