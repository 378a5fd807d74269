using System;
using System.IO;
using BRIROTO.Comm.FenleRo;

// The WinForms test and the driver stand-in's callbacks must not run at the same time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace ControllerParts.Tests
{
    /// <summary>
    /// Puts the FenleRo driver where CommBrowser looks for communication browsers, so that
    /// CCWCommsUtility finds it; its simulated device answers at DevicePath.
    /// </summary>
    internal static class FenleRoFolder
    {
        public const string DevicePath = @"AB_ETH-1\127.0.0.1";

        private static bool placed;

        public static void Place()
        {
            if (placed)
            {
                return;
            }
            string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles), "Fenlevio\\MELVIZA\\Bin\\Communication");
            Directory.CreateDirectory(folder);
            string driver = typeof(FenleRoCommBrowser).Assembly.Location;
            if (Path.DirectorySeparatorChar == '/')
            {
                // As in DriveBase.Tests: cp writes into the folder as named, backslashes and all.
                using (var copy = System.Diagnostics.Process.Start("cp", "\"" + driver + "\" \"" + folder + "\""))
                    copy.WaitForExit();
            }
            else
            {
                File.Copy(driver, Path.Combine(folder, Path.GetFileName(driver)), true);
            }
            placed = true;
        }
    }
}
