using CCWLogger = SELDALOR.Logger;
using System;
using System.Linq;
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
using SELDALOR.Micro800Controller;
using ZalveLia.Acf.Globalization;

namespace TorvaZa.ConnectedComponentsWorkbench.Micro800Controller
{
    using Microsoft.VisualStudio;
    using Microsoft.VisualStudio.Shell.Interop;

    /// <summary>
    /// This listener is specific to the Micro8xx controller change complete event
    /// </summary>
    public sealed class ControllerTargetChangeListener : UpdateSolutionEventsListener
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="ControllerTargetChangeListener" /> class.
        /// </summary>
        /// <param name="serviceProvider">An interface to use VS Service objects</param>
        /// <param name="controller">
        /// The controller object.
        /// </param>
        public ControllerTargetChangeListener(IServiceProvider serviceProvider, ConnectedController controller) : 
            base(serviceProvider, controller)
        {
            controllerConnectedController = controller;
        }

        #endregion Constructor

        #region Methods
        /// <summary>
        /// To be called after active solution configuration change
        /// </summary>
        /// <param name="pOldActiveSlnCfg">Old active solution configuration</param>
        /// <param name="pNewActiveSlnCfg">New active solution configuration</param>
        /// <returns>
        /// Returns the same InterOp value that ControllerTargetChangeListener.OnAfterActiveSolutionCfgChange
        /// returns 
        /// </returns>
        public override int OnAfterActiveSolutionCfgChange(IVsCfg pOldActiveSlnCfg, IVsCfg pNewActiveSlnCfg)
        {
            string displayName;
            pNewActiveSlnCfg.get_DisplayName(out displayName);

            // Simulation is tested first, so a display name holding both the simulation and online
            // markers selects the simulation target.
            if (displayName.Contains(Debugger.Simulation))
            {
                controllerConnectedController.UpdateConfigurationSolutionTarget(ConfigSolutionsTarget.SimulationController);
            }
            else if (displayName.Contains(Debugger.Online))
            {
                controllerConnectedController.UpdateConfigurationSolutionTarget(ConfigSolutionsTarget.Micro8xxController);
            }
            else if (controllerConnectedController.GetProjectTargetName != null)
            {
                string targetName = controllerConnectedController.GetProjectTargetName();

                // The returned name can be null too; string.Contains throws on a null argument, so
                // the null test must stay ahead of it.
                if (targetName != null && displayName.Contains(targetName))
                {
                    controllerConnectedController.UpdateConfigurationSolutionTarget(ConfigSolutionsTarget.Micro8xxController);
                }
            }

            // S_OK is returned on every path, including when no branch matched and the target was
            // left as it was.
            return VSConstants.S_OK;
        }

        /// <summary>
        /// To be called after active solution configuration change
        /// </summary>
        /// <param name="pOldActiveSlnCfg">Old active solution configuration</param>
        /// <param name="pNewActiveSlnCfg">New active solution configuration</param>
        /// <returns>
        /// Returns the same InterOp value that ControllerTargetChangeListener.OnBeforeActiveSolutionCfgChange
        /// returns 
        /// </returns>
        public override int OnBeforeActiveSolutionCfgChange(IVsCfg pOldActiveSlnCfg, IVsCfg pNewActiveSlnCfg)
        {
            // clear error tasks
            ICCWBridgeManagerServer ccwBridgeManagerServer = CCWSingletons.CCWSingleton.Instance.GetCCWBridgeManagerServer();

            // The bridge manager or its error service may be absent; in that case there is nothing
            // to clear and the configuration change carries on.
            if (ccwBridgeManagerServer != null)
            {
                var errorList = ccwBridgeManagerServer.GetValue(CCWBridgeManagerConstants.ErrorTaskService) as IErrorTaskService;

                if (errorList != null)
                {
                    errorList.Clear();
                }
            }

            // E_NOTIMPL is returned even after the error list has been cleared, so callers get the
            // same result whether or not anything was done.
            return VSConstants.E_NOTIMPL;
        }
        #endregion
        #region Fields
        /// <summary>
        /// Controller object
        /// </summary>
        private ConnectedController controllerConnectedController;
        /// <summary>
        /// Unused in this class; it is kept to match the logger pattern of the other listeners.
        /// </summary>
        private static CCWLogger.CCWLogger logger_ = CCWLogger.CCWLogger.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        #endregion Fields
    }
}
