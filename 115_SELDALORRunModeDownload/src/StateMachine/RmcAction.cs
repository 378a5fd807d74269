/*
 * Choices for entering or leaving run-mode change, either plainly or combined with testing,
 * committing or cancelling changes; Cancel is zero.
 */
namespace SELDALOR.RunModeDownload.StateMachine
{
    internal enum RmcAction
    {
        Cancel = 0,
        JustEnterRmc = 1,
        EnterRmcAndTestChanges = 2,
        JustQuitRmc = 3,
        CommitChangesAndQuitRmc = 4,
        CancelChangesAndQuitRmc = 5,
    }
}
