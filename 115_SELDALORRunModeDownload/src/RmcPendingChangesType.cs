/*
 * Classifies pending changes for run-mode change as none, uncommitted or untested; zero means
 * none.
 */
namespace SELDALOR.RunModeDownload
{
    public enum RmcPendingChangesType
    {
        NoPendingChanges = 0,
        Uncommitted = 1,
        Untested = 2,
    }
}
