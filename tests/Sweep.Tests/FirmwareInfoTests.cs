using System;
using System.IO;
using SdCardUtilityToolBase;
using Xunit;

namespace Sweep.Tests
{
    public class FirmwareInfoTests
    {
        [Fact]
        public void GetFilesPicksThePackageOfTheRevisionAndAddsUpItsSize()
        {
            string root = Path.Combine(Path.GetTempPath(), "cf" + Guid.NewGuid().ToString("N"));
            // GetFiles is expected to find this catalog number's packages three folder levels
            // below the root.
            string folder = Path.Combine(root, "0001", "000E", "00B6");
            Directory.CreateDirectory(folder);
            string wanted = "NewRevision 2.0\nFileSize 1000\nDataFileName fw20.bin\n";
            File.WriteAllText(Path.Combine(folder, "a.nvs"), "NewRevision 1.0\nFileSize 5000\nDataFileName fw10.bin\n");
            File.WriteAllText(Path.Combine(folder, "b.nvs"), wanted);
            try
            {
                FirmwareInfo info = new FirmwareInfo();
                info.SetControlFlashPath(root + Path.DirectorySeparatorChar);

                Assert.True(info.GetFiles("2080-LC20-20AWB", "2.0"));
                // Only the package whose NewRevision matches the asked revision is listed,
                // followed by its data file.
                Assert.Equal(new[] { "b.nvs", "fw20.bin" }, info.FileNameList);
                // The package's own length plus its FileSize, in KB: (52 + 1000) / 1024 rounds to
                // 1.0.
                Assert.Equal(Math.Round((wanted.Length + 1000) / 1024.0, 1) + "KB", info.TotalSize);
                Assert.False(info.GetFiles("9999-UNKNOWN", "2.0"));
            }
            finally
            {
                // This runs in finally so the temp tree is removed even when an assert fails.
                Directory.Delete(root, true);
            }
        }
    }
}
