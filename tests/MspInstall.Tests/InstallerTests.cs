using System.IO;
using System.Linq;
using Xunit;

namespace MspInstall.Tests
{
    /// <summary>
    /// Runs SELDALOR.MSP.PackageInstall.exe as a user would, on packages and a product tree made
    /// by MspSandbox, and reads what it prints and leaves on disk.
    /// </summary>
    public class InstallerTests
    {
        /// <summary>
        /// Printed before the tool waits for a key; most runs feed "\n" to answer it.
        /// </summary>
        private const string Continue = "Press any key to continue...";

        [Fact]
        public void Help_ListsTheSixCommandsAndExamples()
        {
            using (var box = new MspSandbox())
            {
                // The newline answers the closing key prompt so the process can end.
                string output = box.Run("\n", "-?");

                Assert.Contains("========== Help ==========", output);
                // Twelve lines name the exe: the six commands and their examples.
                Assert.Equal(12, output.Split('\n').Count(l => l.Contains("SELDALOR.MSP.PackageInstall.exe")));
                Assert.Contains("SELDALOR.MSP.PackageInstall.exe -i \"C:\\Your Package.mmsp\"", output);
                Assert.Contains(Continue, output);
            }
        }

        [Fact]
        public void List_WithNothingInstalled_SaysSoWithoutAResult()
        {
            using (var box = new MspSandbox())
            {
                string output = box.Run("\n", "-l");

                Assert.Contains("No MSP package is installed.", output);
                // An empty list is not treated as a result, so no Result line appears.
                Assert.DoesNotContain("Result", output);
            }
        }

        [Fact]
        public void Install_CopiesThePackageKeepsABackupUnderItsIdentityAndListsIt()
        {
            using (var box = new MspSandbox())
            {
                string output = box.Run("\n", "-i", box.MakePackage("pump.mmsp", "N", "1.0"));

                Assert.Contains("Install: Extract package", output);
                Assert.Contains("Validating package:100", output);
                Assert.Contains("Install package succeeded.", output);
                Assert.True(File.Exists(Path.Combine(box.Log, "PackageInstall.Log.txt")));
                Assert.True(File.Exists(Path.Combine(box.ModulesToLoad, "V", "N", "PackagingConfig.xml")));
                // The backup is named Vendor_Name_Version, here V_N_1.0.mmsp.
                Assert.Equal(new[] { "V_N_1.0.mmsp" }, Directory.GetFiles(box.Backups).Select(Path.GetFileName));
                // A list row is the number, padding, then Vendor\Name\Version.
                Assert.Contains("1         V\\N\\1.0", box.Run("\n", "-l"));
            }
        }

        [Fact]
        public void Install_NewerVersion_ReplacesTheOldPackageItsManualsAndItsBackup()
        {
            using (var box = new MspSandbox())
            {
                // Same vendor and name both times, so the second install is an upgrade of the
                // first.
                box.Run("\n", "-i", box.MakePackage("pump.mmsp", "N", "1.0", "en-US"));
                string output = box.Run("\n", "-i", box.MakePackage("pump.mmsp", "N", "2.0", "en-US"));

                Assert.Contains("Install package succeeded.", output);
                Assert.Contains("1         V\\N\\2.0", box.Run("\n", "-l"));
                Assert.Equal(new[] { "V_N_2.0.mmsp" }, Directory.GetFiles(box.Backups).Select(Path.GetFileName));
                // Manuals are stored as Vendor_Name_Version_FileName; the 1.0 manual is gone.
                Assert.Equal(new[] { "V_N_2.0_guide.pdf" }, Directory.GetFiles(box.HelpDir).Select(Path.GetFileName));
                Assert.False(Directory.Exists(Path.Combine(box.AddIns, "MSP_USER_MANUAL_BAK")));
            }
        }

        [Fact]
        public void Install_OlderVersion_IsRefused()
        {
            using (var box = new MspSandbox())
            {
                box.Run("\n", "-i", box.MakePackage("pump.mmsp", "N", "1.0"));
                // 0.9 is lower than the installed 1.0.
                string output = box.Run("\n", "-i", box.MakePackage("pump.mmsp", "N", "0.9"));

                Assert.Contains("Install package failed.", output);
                Assert.Contains("The package version is older than the installed version.", output);
                Assert.Contains("1         V\\N\\1.0", box.Run("\n", "-l"));
            }
        }

        [Fact]
        public void Install_PackageFailingARule_PrintsItsIssueAndInstallsNothing()
        {
            using (var box = new MspSandbox())
            {
                // xx-YY is not a known culture name.
                string culture = box.Run("\n", "-i", box.MakePackage("a.mmsp", "A", "1.0", "xx-YY"));
                // MinCCWVersion 99.0 is above the product version the installer finds.
                string version = box.Run("\n", "-i", box.MakePackage("b.mmsp", "B", "1.0", null, "99.0"));

                Assert.Contains("unknown culture 'xx-YY'", culture);
                Assert.Contains("The package needs product version 99.0", version);
                // Holds when the folder was never made or is empty.
                Assert.False(Directory.Exists(box.ModulesToLoad) && Directory.EnumerateFileSystemEntries(box.ModulesToLoad).Any());
                Assert.False(Directory.Exists(box.Backups) && Directory.EnumerateFileSystemEntries(box.Backups).Any());
            }
        }

        [Fact]
        public void Install_MissingPackageFile_Fails()
        {
            using (var box = new MspSandbox())
            {
                string output = box.Run("\n", "-i", Path.Combine(box.Root, "none.mmsp"));

                Assert.Contains("Install package failed.", output);
                Assert.Contains("none.mmsp does not exist", output);
            }
        }

        [Fact]
        public void Uninstall_SelectedByNumber_RemovesFilesHelpManualsAndBackup()
        {
            using (var box = new MspSandbox())
            {
                box.Run("\n", "-i", box.MakePackage("pump.mmsp", "N", "1.0", "en-US", withHelp: true));
                // The help file lands in the help library under TMPDIR, which the sandbox points
                // at Root/tmp.
                Assert.True(File.Exists(Path.Combine(box.HelpLibrary, "N.mshc")));

                // No arguments asks for a package number; "x", an empty line and 5 don't select
                // the single installed package, 1 does.
                string output = box.Run("x\n\n5\n1\n");

                Assert.Equal(3, output.Split('\n').Count(l => l.StartsWith("Enter the number")));
                Assert.Contains("Uninstall package succeeded.", output);
                Assert.False(Directory.Exists(Path.Combine(box.ModulesToLoad, "V")));
                Assert.False(File.Exists(Path.Combine(box.HelpLibrary, "N.mshc")));
                Assert.Empty(Directory.GetFiles(box.HelpDir));
                Assert.Empty(Directory.GetFiles(box.Backups));
            }
        }

        [Fact]
        public void Uninstall_Exit_LeavesThePackage()
        {
            using (var box = new MspSandbox())
            {
                box.Run("\n", "-i", box.MakePackage("pump.mmsp", "N", "1.0"));

                // EXIT at the number prompt cancels without removing anything.
                string output = box.Run("EXIT\n");

                Assert.Contains("Exit by user.", output);
                Assert.True(File.Exists(Path.Combine(box.ModulesToLoad, "V", "N", "PackagingConfig.xml")));
            }
        }

        [Fact]
        public void CleanAll_ThenRestoreAll_ReinstallsFromTheBackupsWithoutWaiting()
        {
            using (var box = new MspSandbox())
            {
                box.Run("\n", "-i", box.MakePackage("pump.mmsp", "N", "1.0"));

                Assert.Contains("Clean all packages succeeded.", box.Run("\n", "-c"));
                Assert.Empty(Directory.GetFileSystemEntries(box.ModulesToLoad));

                // No input is given, so restore must finish without printing the continue prompt.
                string output = box.Run("", "-r");

                Assert.Contains("Restore all packages succeeded.", output);
                Assert.DoesNotContain(Continue, output);
                Assert.Contains("1         V\\N\\1.0", box.Run("\n", "-l"));
            }
        }

        [Fact]
        public void RestoreAll_InstallsEachPackageIntoItsOwnFolder()
        {
            using (var box = new MspSandbox())
            {
                box.Run("\n", "-i", box.MakePackage("a.mmsp", "A", "1.0"));
                box.Run("\n", "-i", box.MakePackage("b.mmsp", "B", "1.0"));
                // The package restored second is the one missing, so the first one's state could
                // carry over to it.
                string second = Path.GetFileName(Directory.GetFiles(box.Backups, "*.mmsp")[1]).Split('_')[1];
                // The package name is the part between the first two underscores of
                // V_<name>_<version>.mmsp.
                Directory.Delete(Path.Combine(box.ModulesToLoad, "V", second), true);

                // -r reinstalls the deleted package from its backup.
                box.Run("", "-r");

                string list = box.Run("\n", "-l");
                Assert.Contains("V\\A\\1.0", list);
                Assert.Contains("V\\B\\1.0", list);
            }
        }

        [Fact]
        public void MissingProductPath_IsReportedAsARegistryError()
        {
            // PRODUCTPATH is left out of the registry values.
            using (var box = new MspSandbox(withProductPath: false))
            {
                string output = box.Run("\n", "-l");

                Assert.Contains("List installed packages failed.", output);
                Assert.Contains("Reading the registry value PRODUCTPATH failed.", output);
            }
        }
    }
}
