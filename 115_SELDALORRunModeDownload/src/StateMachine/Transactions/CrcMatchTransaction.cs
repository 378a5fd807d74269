/*
 * Variant of the project synch-up transaction in which run-mode change counts as available only
 * when RmdUtilities.IsCrcMatchWithCotroller accepts the previous, compiled and running image
 * infos. When that check fails, IsRmcAvailable is false, so the inherited Execute asks the user to
 * download or upload the project.
 */
using SELDALOR.CustomControls;
using SELDALOR.Micro800.Globalization;
using SELDALOR.TransactionManager;

using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;

namespace SELDALOR.RunModeDownload.StateMachine.Transactions
{
    internal class CrcMatchTransaction : ProjSynchupTransaction
    {
        public CrcMatchTransaction(IStateMgr stateMgr) : base(stateMgr)
        {

        }

        #region virtual methods
        protected virtual bool IsCrcMatchWithCotroller()
        {
            return RmdUtilities.IsCrcMatchWithCotroller(PreviousImageInfo, CompiledImageInfo, RunningImageInfo);
        }
        #endregion
        #region override method
        protected override bool IsRmcAvailable
        {
            get
            {
                return IsCrcMatchWithCotroller();
            }
        }
        #endregion

    }
}
