using System;
using SELDALOR.ZalveLiaBuildErrorManager;
using ZalveLia.Acf.VsxBase.Utility;
using Xunit;

namespace ShellPackages.Tests
{
    /// <summary>
    /// Build-error navigation (006): the shell's error list hands a clicked error to the manager; the
    /// memory-usage provider that MEF composes from the assembly matches it and, on ErrorNavigate, asks
    /// the shell for its DTE to open the memory property page. The SDK's global service lookup needs
    /// WPF, which Mono lacks, so the tests see the provider reach it and stop there.
    /// </summary>
    public class BuildErrorTests
    {
        private static bool ReachesTheShell(ZalveLiaBuildErrorManager manager, LogErrorTask task)
        {
            try
            {
                manager.Navigate(task);
                return false;
            }
            catch (Exception e)
            {
                Assert.Contains("MemoryUsageBuildErrorProvider.ErrorOnNavigation", e.StackTrace);
                Assert.Contains("Package.GetGlobalService", e.StackTrace);
                return true;
            }
        }

        [Fact]
        public void MemoryUsageErrorsNavigateThroughTheirProvider()
        {
            ZalveLiaBuildErrorManager manager = new ZalveLiaBuildErrorManager();
            Assert.True(ReachesTheShell(manager, new LogErrorTask("0001", "0046")));
            Assert.True(ReachesTheShell(manager, new LogErrorTask("0001", "0009")));
        }

        [Fact]
        public void ErrorsOfOtherCodesOrSubcategoriesAreNotNavigated()
        {
            ZalveLiaBuildErrorManager manager = new ZalveLiaBuildErrorManager();
            Assert.False(ReachesTheShell(manager, new LogErrorTask("0001", "0047")));
            Assert.False(ReachesTheShell(manager, new LogErrorTask("0002", "0009")));
            Assert.False(ReachesTheShell(manager, null));

            Assert.True(new ZalveLiaBuildError("000a", "0009").IsMatched(new LogErrorTask("000A", "0009")));
            Assert.False(new ZalveLiaBuildError(null, "0009").IsMatched(new LogErrorTask(null, "0009")));
        }
    }
}
