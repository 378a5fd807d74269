/*
 * Exposes RmdFacade's status checks to IRmdStatusQuerierService callers: both status checks ask
 * RmdFacade for a querier on every call, and icon refreshes go to the package passed in at
 * construction.
 */
using System.Security;
using System.Windows.Forms;
using TorvaZa.ConnectedComponentsWorkbench;
using TorvaZa.ConnectedComponentsWorkbench.CCWUtilities;
namespace SELDALOR.RunModeDownload.Vsx
{
    /// <summary>
    /// Class that wraps the RmdFacade as a CCWUtilities.IRmdStatusQuerierService
    /// </summary>
    class RmdStatusQuerierService : IRmdStatusQuerierService
    {
        /// <summary>
        /// Used only to forward RefreshButtonIcons; the two status queries never touch it.
        /// </summary>
        private RunModeDownloadVsxPackage _runModeDownloadVsxPackage;
        public RmdStatusQuerierService(RunModeDownloadVsxPackage package)
        {
            _runModeDownloadVsxPackage = package;
        }

        public bool IsInRmd()
        {
            return RmdFacade.GetRmdStatusQuerier().IsInRmd();
        }

        public bool IsInTestLogic()
        {
            return RmdFacade.GetRmdStatusQuerier().IsInTestLogic();
        }

        public void RefreshButtonIcons()
        {
            _runModeDownloadVsxPackage.RefreshButtonIcons();
        }
    }
}
