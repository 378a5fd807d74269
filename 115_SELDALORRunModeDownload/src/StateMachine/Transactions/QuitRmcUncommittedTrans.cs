/*
 * When quitting RMC with uncommitted changes, asks whether to commit, discard or just quit. Commit
 * and discard each start AcceptLogic or RevertLogic on a new RmcStateMgr, then stop this manager's
 * own action.
 */
using System.Collections.Generic;
using SELDALOR.CustomControls;
using SELDALOR.Logger;
using SELDALOR.Micro800.Globalization;
using SELDALOR.Micro800Controller;
using TorvaZa.ConnectedComponentsWorkbench.CCWUtilities;

namespace SELDALOR.RunModeDownload.StateMachine.Transactions
{
    internal class QuitRmcUncommittedTrans : UncommittedTrans
    {
        public QuitRmcUncommittedTrans(IStateMgr stateMgr)
            : base(stateMgr)
        {
        }
        /// <summary>
        /// No dialog is shown and null is returned when detection is off or there are no
        /// uncommitted changes. The change check itself already returns false when detection is
        /// off.
        /// </summary>
        protected override CommandLinkDialog ShowRmcOptionWindow()
        {
            if (!RmcStateManager.HaveUncommittedChanges(ConnectedController) || !RmcStateManager.DetectUncommittedChange)
            {
                return null;
            }

            CommandLinkDialog dialogWindow = new CommandLinkDialog 
            { 
                Title = PresentationAndUIRes.RmcActionNameQuitRmc,
                Message = PresentationAndUIRes.RmcUncommittedChangesTransMessage
            };
            List<CommandLinkItem> items = new List<CommandLinkItem>
            {
                new CommandLinkItem((int)RmcAction.CommitChangesAndQuitRmc, PresentationAndUIRes.RmcQuitRmcCommitChangesMessage),
                new CommandLinkItem((int)RmcAction.CancelChangesAndQuitRmc, PresentationAndUIRes.RmcQuitRmcCancelChangesMessage),
                new CommandLinkItem((int)RmcAction.JustQuitRmc, PresentationAndUIRes.RmcQuitRmcWithoutCommitMessage)
            };

            // The dialog is shown with the main window as its owner, and the chosen item is read
            // from the returned dialog.
            dialogWindow.ShowDialogWindow(MainWindowWrapper.GetMainWindow(), items);

            return dialogWindow;
        }
        protected override void ExecuteRmcAction(RmcAction result)
        {
            switch (result)
            {
                case RmcAction.Cancel:
                    Manager.ChangeOperation(EVerbs.Stop);
                    break;
                case RmcAction.CommitChangesAndQuitRmc:
                    // A fresh manager starts idle and stopped, so its AcceptLogic passes the
                    // InitiateUserAction guard independently of this manager's running QuitRmc.
                    var commitMgr = new RmcStateMgr();
                    commitMgr.AcceptLogic();
                    // Stopping the quit means the accept path, not this transaction, completes the
                    // change.
                    Manager.ChangeOperation(EVerbs.Stop);
                    break;
                case RmcAction.CancelChangesAndQuitRmc:
                    var cancelMgr = new RmcStateMgr();
                    cancelMgr.RevertLogic();
                    Manager.ChangeOperation(EVerbs.Stop);
                    break;
                case RmcAction.JustEnterRmc:
                    break;
                case RmcAction.EnterRmcAndTestChanges:
                    break;
                // JustQuitRmc leaves the operation at Go, so the quit carries on unchanged.
                case RmcAction.JustQuitRmc:
                    break;
            }
        }
    }
}
