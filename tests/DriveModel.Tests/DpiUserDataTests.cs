using BRIROTO.StdDrive.DPI;
using Xunit;

namespace DriveModel.Tests
{
    public class DpiUserDataTests
    {
        // A user parameter record of a device file ("number;source;hexvalue;alias;comment") whose
        // alias was never set.
        [Fact]
        public void UserParameterDataWithoutAnAliasKeepsItsComment()
        {
            var parameter = new SParameter(string.Empty);
            Assert.True(parameter.SetUserParameterData("7;0;1F;;Speed ref"));
            Assert.Equal(0x1Fu, parameter.dwValue);
            Assert.Equal(string.Empty, parameter.strParameterAlias);
            Assert.Equal("Speed ref", parameter.strParameterComment);
        }
    }
}
