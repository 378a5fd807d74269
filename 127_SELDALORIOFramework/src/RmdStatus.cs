using Microsoft.VisualStudio.Shell;
using TorvaZa.ConnectedComponentsWorkbench.CCWUtilities;
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;

namespace SELDALOR.IOFramework
{
    /// <summary>
    /// The run mode download state, read from the shell's IRmdStatusQuerierService (the run mode
    /// download package's wrapper of RmdFacade). With no such service (no shell) nothing is in RMD.
    /// </summary>
    public static class RmdStatus
    {
        private static IRmdStatusQuerierService Querier
        {
            get
            {
                try { return Package.GetGlobalService(typeof(IRmdStatusQuerierService)) as IRmdStatusQuerierService; }
                catch (System.Exception) { return null; }
            }
        }

        public static bool IsInRmd()
        {
            var querier = Querier;
            return querier != null && querier.IsInRmd();
        }

        public static RmdMode GetCurrentMode()
        {
            var querier = Querier;
            if (querier == null || !querier.IsInRmd()) { return RmdMode.None; }
            return querier.IsInTestLogic() ? RmdMode.InTestEdit : RmdMode.InRmd;
        }
    }
}
