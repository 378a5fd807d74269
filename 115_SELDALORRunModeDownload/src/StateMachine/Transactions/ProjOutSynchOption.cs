/*
 * Synch-up choices. None is the idle value, set at construction and after each Execute; Cancel is
 * what a dismissed dialog yields.
 */
namespace SELDALOR.RunModeDownload.StateMachine.Transactions
{
    internal enum ProjOutSynchOption
    {
        DownloadProject = 0,
        UploadProject = 1,
        Cancel = 2,
        None = 3,
    }
}
