using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
using TorvaZa.ConnectedComponentsWorkbench.Micro800Controller;
using SELDALOR.Micro800.AuthenticationProtocol;
using SELDALOR.Micro800.Globalization;
using SELDALOR.Logger;

namespace SELDALOR.Micro800Controller
{
    public abstract partial class SimulationTransactionBase : SELDALOR.TransactionManager.ITransaction
    {
        /// <summary>
        ///  Refers to the manager object for UI notification.
        /// </summary>
        public SimulationManager Manager { get; private set; }



        /// <summary>
        ///  Holds the user action name for displaying on UI.
        /// </summary>
        public string UserActionName { get; private set; }

        /// <summary>
        ///  Holds the user action name for logging.
        /// </summary>
        public string UserActionNameToLog { get; private set; }

        /// <summary>
        /// Checks whether the transaction succeded to any workflow
        /// </summary>
        public bool Succeeded { get; protected set; }

        /// <summary>
        /// Initializes an instance of the simulation transaction.
        /// </summary>
        /// <param name="mgr"></param>
        public SimulationTransactionBase(SimulationManager mgr)
        {
            // User action names are captured at construction, so later changes to the manager's
            // action do not affect this transaction.
            this.Manager = mgr;

            UserAction action = this.Manager.CurrentUserAction;

            this.UserActionName = this.GetUserActionName(action);

            this.UserActionNameToLog = action.ToString();

            this.Succeeded = false;
        }
        
        /// <summary>
        /// Derives a follow-on transaction from the same manager; the action is re-read from the
        /// manager rather than copied from old.
        /// </summary>
        public SimulationTransactionBase(SimulationTransactionBase old)
        {
            this.Manager = old.Manager;

            UserAction action = this.Manager.CurrentUserAction;

            this.UserActionName = this.GetUserActionName(action);

            this.UserActionNameToLog = action.ToString();

            this.Succeeded = false;
        }

        private string GetUserActionName(UserAction action)
        {
            // Actions without a caption case, such as any value not listed, yield an empty display
            // name.
            string ret = string.Empty;

            switch (action)
            {
                case UserAction.IDLE:
                    ret = ControllerStatusRes.ControllerUserActionNameIdleCaption;
                    break;

                case UserAction.BUILD:
                    ret = ControllerStatusRes.ControllerUserActionNameBuildCaption;
                    break;

                case UserAction.DEBUG:
                    ret = ControllerStatusRes.ControllerUserActionNameDebugCaption;
                    break;

                case UserAction.DOWNLOAD:
                    ret = ControllerStatusRes.ControllerUserActionNameDownloadCaption;
                    break;

                case UserAction.ONLINE_CHANGE:
                    ret = ControllerStatusRes.ControllerUserActionNameOnlineChangeCaption;
                    break;

                case UserAction.UPLOAD:
                    ret = ControllerStatusRes.ControllerUserActionNameUploadCaption;
                    break;
             }

            return (ret);
        }

        /// <summary>
        /// Simply delegates the call back to the simulation manager
        /// </summary>
        /// <returns></returns>
        public SELDALOR.TransactionManager.ITransaction Next()
        {
            // The manager decides the following step, so a transaction carries no knowledge of the
            // sequence.
            return Manager.NextTransaction();
        }
    }
}
