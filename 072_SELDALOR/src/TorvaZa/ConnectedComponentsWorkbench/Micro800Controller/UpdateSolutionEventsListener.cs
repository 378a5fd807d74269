using System;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;
using SELDALOR.Micro800Controller;

namespace TorvaZa.ConnectedComponentsWorkbench.Micro800Controller
{
    /// <summary>
    /// Listens to the active solution configuration changes of the shell's solution build manager
    /// for a controller; a listener overrides the changes it handles.
    /// </summary>
    public abstract class UpdateSolutionEventsListener : IVsUpdateSolutionEvents3, IDisposable
    {
        private readonly IVsSolutionBuildManager3 buildManager_;
        private uint cookie_;

        protected UpdateSolutionEventsListener(IServiceProvider serviceProvider, ConnectedController controller)
        {
            // With no provider or no build manager, nothing is advised and Dispose does nothing.
            buildManager_ = (serviceProvider == null) ? null : serviceProvider.GetService(typeof(SVsSolutionBuildManager)) as IVsSolutionBuildManager3;
            if (buildManager_ != null)
                buildManager_.AdviseUpdateSolutionEvents3(this, out cookie_);
        }

        public virtual int OnBeforeActiveSolutionCfgChange(IVsCfg pOldActiveSlnCfg, IVsCfg pNewActiveSlnCfg)
        {
            // E_NOTIMPL is returned for any change a listener does not override.
            return VSConstants.E_NOTIMPL;
        }

        public virtual int OnAfterActiveSolutionCfgChange(IVsCfg pOldActiveSlnCfg, IVsCfg pNewActiveSlnCfg)
        {
            return VSConstants.E_NOTIMPL;
        }

        public void Dispose()
        {
            if (buildManager_ != null && cookie_ != 0)
                buildManager_.UnadviseUpdateSolutionEvents3(cookie_);
            // The cookie is cleared so that a second Dispose does not unadvise again.
            cookie_ = 0;
        }
    }
}
