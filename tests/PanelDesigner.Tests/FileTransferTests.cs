using System.IO;
using JALROTIX.PVcFileTransferLibrary;
using PVcTerminalSimulator;
using Xunit;

namespace PanelDesigner.Tests
{
    /// <summary>The file transfer library downloading an application to the terminal stand-in.</summary>
    public class FileTransferTests
    {
        [Fact]
        public void ApplicationDownloadedToTheTerminalArrivesEqual()
        {
            string folder = Path.Combine(Path.GetTempPath(), "pvc-download-" + Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            // The file is compared byte for byte with what the terminal receives.
            byte[] application = { 0x7b, 0x0d, 0x0a, 0x00, 0xff, 0x2d, 0x2d, 0x7d };
            File.WriteAllBytes(Path.Combine(folder, "App1.cha"), application);
            using (var terminal = new Terminal())
            {
                Assert.True(new PVcFileTransfer().DownloadAppToPVc(terminal.Address, folder, "App1", null));
                // The download is reported before the terminal has stored it, so the test waits up
                // to 10 seconds.
                TerminalApplication received = terminal.WaitForApplication("App1", 10000);
                Assert.NotNull(received);
                Assert.Equal(application, received.File);
                Assert.True(terminal.VfsRunning);
            }
            Directory.Delete(folder, true);
        }

        [Fact]
        public void DownloadFailsWhenNoTerminalAnswers()
        {
            int port;
            // The terminal is disposed at once, so nothing listens on its port any more.
            using (var terminal = new Terminal())
                port = terminal.Port;
            Assert.False(new PVcFileTransfer().DownloadAppToPVc("127.0.0.1:" + port, Path.GetTempPath(), "App1", null));
        }
    }
}
