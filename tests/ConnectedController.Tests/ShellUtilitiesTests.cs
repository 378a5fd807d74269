using SELDALOR.CCWShellUtilities;
using TorvaZa.ConnectedComponentsWorkbench.CCWSingletons;
using Xunit;

namespace ConnectedController.Tests
{
    public class ShellUtilitiesTests
    {
        [Fact]
        public void TheShellUtilitiesAreFoundThroughTheSingleton()
        {
            CCWShellUtilities utilities = CCWShellUtilities.Instance;
            Assert.Same(utilities, CCWSingleton.Instance.GetServiceProvider(CCWSingleton.Provider_CCWShellUtilities));
        }
    }
}
