using SELDALOR.RunModeDownload;
using Xunit;

namespace Activation.Tests
{
    /// <summary>Run-mode change is a developer-edition feature; behind the refusing licence it stays off.</summary>
    public class RunModeDownloadTests
    {
        [Fact]
        public void RunModeChange_IsNotSupported_WhenTheLicenceIsRefused()
        {
            // Nothing but an accepted licence makes the edition a developer one.
            Assert.False(RmdFacade.IsDeveloperEdition());
            Assert.False(RmdFacade.GetRmdStatusQuerier().IsRmcSupported());
        }
    }
}
