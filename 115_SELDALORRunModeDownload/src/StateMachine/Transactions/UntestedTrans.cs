/*
 * Base class and two variants for warning about untested changes when entering or quitting RMC.
 * Execute prompts only if detection is on and untested changes exist, and a subclass maps the Yes
 * or No answer onto the manager. ChangeState is called afterwards in every case.
 */
using System.Windows.Forms;
using ZalveLia.ZalveLia5.Internal.Control;
using SELDALOR.Logger;
using SELDALOR.Micro800.Globalization;
using SELDALOR.Micro800Controller;
using System.Reflection;
using SELDALOR.TransactionManager;
using SELDALOR.UI.Framework;

namespace SELDALOR.RunModeDownload.StateMachine.Transactions
{
    internal abstract class UntestedTrans : TransactionBase
    {
        private static CCWLogger logger;
        [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
        private static CCWLogger Logger
        {
            get
            {
                if (logger == null)
                {
                    logger = CCWLogger.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
                }
                return logger;
            }
        }

        protected abstract DialogResult PromptAndGetAction();
        protected abstract void ExecuteRmcAction(DialogResult result);

        public UntestedTrans(IStateMgr stateMgr):base(stateMgr)
        {
        }

        public override void Execute()
        {
            // HaveUntestedChanges caches its first result on the RmcStateMgr, so later
            // transactions on the same manager get the same answer.
            if (RmcStateManager.DetectUncommittedChange && RmcStateManager.HaveUntestedChanges(PreviousImageInfo, CompiledImageInfo, RunningImageInfo))
            {
                DialogResult result = PromptAndGetAction();
                ExecuteRmcAction(result);
            }
            // The state advances even after a No answer. The next state then sees the Stop
            // operation set by ExecuteRmcAction.
            Succeeded = Manager.ChangeState();
        }
    }

    internal class EnterRmcUntestedTrans : UntestedTrans
    {
        public EnterRmcUntestedTrans(IStateMgr stateMgr)
            : base(stateMgr)
        {
        }
        protected override DialogResult PromptAndGetAction()
        {
            return CCWMessageBox.Show(PresentationAndUIRes.RmcEnterUntestedChangeMessage, PresentationAndUIRes.RmcActionNameEnterRmc, MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
        }
        protected override void ExecuteRmcAction(DialogResult result)
        {
            // Only No stops the action. Yes leaves the operation at Go, so entering RMC continues
            // despite the untested changes.
            if (result == DialogResult.No)
            {
                Manager.ChangeOperation(EVerbs.Stop);
            }
        }
    }

    internal class QuitRmcUntestedTrans : UntestedTrans
    {
        public QuitRmcUntestedTrans(IStateMgr stateMgr)
            : base(stateMgr)
        {
        }
        protected override DialogResult PromptAndGetAction()
        {
            return CCWMessageBox.Show(PresentationAndUIRes.RmcQuitUntestedChangesMessage, PresentationAndUIRes.RmcActionNameQuitRmc, MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
        }
        protected override void ExecuteRmcAction(DialogResult result)
        {
            // Yes sets flags on the manager for later steps to read and leaves the quit running,
            // while No stops it.
            if (result == DialogResult.Yes)
            {
                RmcStateManager.GoOffline = true;
                RmcStateManager.StopDebugging = true;
            }
            else
            {
                Manager.ChangeOperation(EVerbs.Stop);
            }
        }
    }
}
