/*
 * Failure categories for Zalvelia test-logic, accept and revert steps, ranging from None through
 * build, download, backup and memory failures to Unknown.
 */
namespace SELDALOR.RunModeDownload.StateMachine.Transactions
{
    public enum ZalveLiaExceptionType
    {
        None = 0,
        TestLogicBuildFailed = 1,
        TestLogicDownloadFailed = 2,
        TestFailed = 3,
        Memory = 4,
        DebugFailed = 5,
        AcceptFailed = 6,
        AcceptBackupFailed = 7,
        MissingBackup = 8,
        RevertFailed = 9,
        RevertBuildFailed = 10,
        RevertDownloadFaild = 11,
        RevertBackupFailed = 12,
        Unknown = 13,
    }
}
