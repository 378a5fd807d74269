/*
 * Task kinds for RMD work. QuitTestLogic is an alias of ExitTestLogic, so both share the value 5
 * and compare equal.
 */
namespace SELDALOR.RunModeDownload
{
    public enum TaskTypes
    {
        EnterRmdMode = 0,
        ExitRmdMode = 1,
        CleanRmdMode = 2,
        DownloadAction = 3,
        EnterTestLogic = 4,
        ExitTestLogic = 5,
        QuitTestLogic = ExitTestLogic,
    }
}
