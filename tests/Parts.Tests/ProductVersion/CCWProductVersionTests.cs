using SELDALOR.ProductVersion;
using Xunit;

namespace Parts.Tests.ProductVersion
{
    public class CCWProductVersionTests
    {
        [Fact]
        public void GetVersion_FormatsTheFileVersionWithTwoDigitMinorAndBuild()
        {
            // The part is built with the SDK's default file version 1.0.0.0.
            Assert.Equal("1.00.00", CCWProductVersion.GetVersion());
        }
    }
}
