using System;
using BRIROTO.StdDrive.DPI.Datalinks;
using Xunit;

namespace DriveModels.Tests
{
    // The comm datalinks as the catalog creates them, before their I/O parameters were found.
    public class DpiDatalinksTests
    {
        [Fact]
        public void SetupWithoutTheIoParametersFails()
        {
            var type = typeof(IDpiCommDatalinks).Assembly.GetType("BRIROTO.StdDrive.DPI.Datalinks.DpiCommDatalinks");
            var datalinks = (IDpiCommDatalinks)Activator.CreateInstance(type, true);
            Assert.False(datalinks.SetupDatalinks().IsSuccess);
            Assert.Empty(datalinks.Datalinks);
        }
    }
}
