/*
 * Runs a console package tool that turns the command-line arguments into one command, runs it
 * through the package installer, uninstaller and holder types, and prints framed result blocks.
 * Control passes from Main to RunBuildApplication. ParseInstallParameters stores the chosen
 * command, and for an install the package path, in static properties. RunCommand then dispatches
 * on that command, and GetCommandType turns the same state into the title used in messages.
 * Uninstall needs EnumAllPackageInfo to fill PackageDic before UnintallPackageSelected turns the
 * typed number back into a dictionary key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using SELDALOR.MSP.PackageInstallMgr;
using SELDALOR.MSP.PackageToolBase;
using System.IO;

namespace SELDALOR.MSP.PackageInstall
{
    class Program
    {
        /// <summary>
        /// Word typed at the uninstall prompt to leave without uninstalling; it is matched
        /// case-insensitively.
        /// </summary>
        private static string EXIT = "exit";

        private const string INSTALL_PARAMETER = "-i";
        private const string RESTORE_ALL_PACKAGE_PARAMETER = "-r";
        private const string CLEAN_ALL_PACKAGE_PARAMETER = "-c";
        private const string HELP_PARAMETER = "-?";
        private const string ENUM_PARAMETER = "-l";

        /// <summary>
        /// Set once by ParseInstallParameters; RunCommand, GetCommandType, ReportProgress and
        /// ShowContinueInfo all read it afterwards.
        /// </summary>
        private enum CommandType
        {
            Install,
            Uninstall,
            ListPackage,
            Help,
            RestoreAll,
            CleanAll,
        }

        private static string PackageFullPath { get; set; }
        private static CommandType InstallCommandType { get; set; }
        /// <summary>
        /// Filled by EnumAllPackageInfo; its enumeration order fixes the numbers shown to the user
        /// and the number typed back to pick a package.
        /// </summary>
        private static IDictionary<string, PackageIdentifyInfo> PackageDic = new Dictionary<string, PackageIdentifyInfo>();
        
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            RunBuildApplication(args);
        }

        static void RunBuildApplication(string[] args)
        {
            // On a rejected argument pattern the help is shown and the program waits for a key,
            // without running any command.
            if (!ParseInstallParameters(args))
            {
                // Invalid pattern
                ShowHelp();
                ShowContinueInfo();
                return;
            }

            //Do action depend on the user input
            //Install  
            //Uninstall  (show all installed package, select one to uninstall)
            //ShowHelp
            try
            {
                // The success block prints only if RunCommand returns without throwing.
                RunCommand();
                PrintTitle(Globalization.MSPPackageInstall.INFO_RESULT);
                Console.WriteLine(string.Format(Globalization.MSPPackageInstall.INFO_SUCCESS, GetCommandType()));
            }
            catch (MSPPackageException ae)
            {
                PrintErrors(ae.Message);
            }
            catch (ArgumentNullException ne)
            {
                PrintErrors(ne.Message);
            }
            catch (ArgumentException e)
            {
                // This branch handles the cases where nothing is done: the user typed the exit
                // word, or no packages are installed. It prints only the message and returns
                // early, so neither the failure block nor the log path appears.
                Console.WriteLine(e.Message);
                PrintTitle(string.Format(Globalization.MSPPackageInstall.INFO_EXIT_INSTALL_PROCESS, GetCommandType()));
                ShowContinueInfo();
                return;
            }
            
            Console.WriteLine(string.Format(Globalization.MSPPackageInstall.INFO_LOGFILE, MSPPkgLogger.LogPath));
            PrintTitle(string.Format(Globalization.MSPPackageInstall.INFO_EXIT_INSTALL_PROCESS, GetCommandType()));
            ShowContinueInfo();
        }

        static void PrintErrors(string message)
        {
            PrintTitle(Globalization.MSPPackageInstall.INFO_RESULT);
            Console.WriteLine(string.Format(Globalization.MSPPackageInstall.INFO_FAILED, GetCommandType()));
            PrintTitle(string.Format(Globalization.MSPPackageInstall.INFO_ERRORS, GetCommandType()));
            Console.WriteLine(message);
        }

        /// <summary>
        /// Returns true only for a runnable form. "-i C:\a.mmsp" selects Install and stores the
        /// path. "-i" alone selects Install but returns false, so help is shown. "-l" must stand
        /// alone, while "-r" and "-c" ignore any extra arguments. "-?" and unknown switches set
        /// Help but return false, so help is printed by the caller and RunCommand is never reached.
        /// </summary>
        static bool ParseInstallParameters(string[] args)
        {
            // With no arguments the tool runs the interactive uninstall.
            if (args.Count() == 0)
            {
                //uninstall
                InstallCommandType = CommandType.Uninstall;
                return true;
            }
            else
            {
                switch (args[0])
                {
                    case (HELP_PARAMETER): 
                        InstallCommandType = CommandType.Help;
                        break;
                    case (INSTALL_PARAMETER):
                        InstallCommandType = CommandType.Install;
                        if (args.Count() == 2)
                        {
                            PackageFullPath = args[1];
                            return true;
                        }
                        break;
                    case (ENUM_PARAMETER):
                        InstallCommandType = CommandType.ListPackage;
                        if (args.Count() == 1)
                        {
                            return true;
                        }
                        break;
                    case (RESTORE_ALL_PACKAGE_PARAMETER):
                        InstallCommandType = CommandType.RestoreAll;
                        return true;
                    case (CLEAN_ALL_PACKAGE_PARAMETER):
                        InstallCommandType = CommandType.CleanAll;
                        return true;
                    default:
                        InstallCommandType = CommandType.Help;
                        break;
                }
                return false;  
            }            
        }
        
        #region IO Interface
        static void ShowHelp()
        {
            PrintTitle(Globalization.MSPPackageInstall.INFO_HELP_TITLE);
            Console.WriteLine(Globalization.MSPPackageInstall.INFO_HELP_CMD_FORMAT);
            Console.WriteLine(string.Format(Globalization.MSPPackageInstall.INFO_HELP_CMD_UNINSTALL, "SELDALOR.MSP.PackageInstall.exe"));
            Console.WriteLine(string.Format(Globalization.MSPPackageInstall.INFO_HELP_CMD_ENUM, "SELDALOR.MSP.PackageInstall.exe -l"));
            Console.WriteLine(string.Format(Globalization.MSPPackageInstall.INFO_HELP_CMD_HELP, "SELDALOR.MSP.PackageInstall.exe -?"));
            Console.WriteLine(string.Format(Globalization.MSPPackageInstall.INFO_HELP_CMD_INSTALL, "SELDALOR.MSP.PackageInstall.exe -i PackagePath"));
            Console.WriteLine(string.Format(Globalization.MSPPackageInstall.INFO_HELP_CMD_RESTORE_ALL, "SELDALOR.MSP.PackageInstall.exe -r"));
            Console.WriteLine(string.Format(Globalization.MSPPackageInstall.INFO_HELP_CMD_CLEAN_ALL, "SELDALOR.MSP.PackageInstall.exe -c"));

            Console.WriteLine(Globalization.MSPPackageInstall.INFO_HELP_CMD_EXAMPLE);
            Console.WriteLine("SELDALOR.MSP.PackageInstall.exe");
            Console.WriteLine("SELDALOR.MSP.PackageInstall.exe -l");
            Console.WriteLine("SELDALOR.MSP.PackageInstall.exe -?");
            Console.WriteLine("SELDALOR.MSP.PackageInstall.exe -i \"C:\\Your Package.mmsp\"");
            Console.WriteLine("SELDALOR.MSP.PackageInstall.exe -r");
            Console.WriteLine("SELDALOR.MSP.PackageInstall.exe -c");

            PrintTitle(string.Format(Globalization.MSPPackageInstall.INFO_EXIT_INSTALL_PROCESS, GetCommandType()));

        }

        /// <summary>
        /// The percentage is appended directly after the localized prefix, so "50" prints as that
        /// prefix followed by 50.
        /// </summary>
        static void ReportInstallValidationProgress(int progressPercentage)
        {
            Console.WriteLine(Globalization.MSPPackageInstall.INFO_VALIDATION_PROCESS + progressPercentage);
        }

        /// <summary>
        /// Passed as the progress callback to both the installer and the uninstaller. Any command
        /// other than Install gets the uninstall wording.
        /// </summary>
        static void ReportProgress(string action)
        {
            string title = InstallCommandType == CommandType.Install ?
                Globalization.MSPPackageInstall.INFO_INSTALL_PROCESS :
                Globalization.MSPPackageInstall.INFO_UNINSTALL_PROCESS;

            Console.WriteLine(string.Format(title, action));
        }

        static void PrintTitle(string title)
        {
            Console.WriteLine();
            // Each title is framed as a banner, with a blank line before it.
            Console.WriteLine(string.Format("========== {0} ==========", title));
        }
        #endregion

        static void RunCommand()
        {
            switch (InstallCommandType)
            {
                case CommandType.Install:
                    PrintTitle(Globalization.MSPPackageInstall.INFO_INSTALL);
                    IPackageInstaller install = PackagerFactory.GetInstaller();
                    // The two callbacks route validation percentages and step messages from the
                    // installer back to this console.
                    install.Install(PackageFullPath, false, ReportInstallValidationProgress, ReportProgress);
                    break;
                case CommandType.Uninstall:
                    PrintTitle(Globalization.MSPPackageInstall.INFO_UNINSTALL);
                    // Must run before the selection prompt because it fills PackageDic. If no
                    // packages exist it throws, so the prompt is never shown.
                    EnumAllPackageInfo();
                    UnintallPackageSelected();
                    break;
                case CommandType.ListPackage:
                    PrintTitle(Globalization.MSPPackageInstall.INFO_ENUMPACKAGES);
                    EnumAllPackageInfo();
                    break;
                case CommandType.RestoreAll:
                    PrintTitle(Globalization.MSPPackageInstall.INFO_RESTORE_ALL);
                    // Restore uses a different holder type than the listing and clean commands.
                    IMMSPPackageHolder mmspPackageHolder = new MMSPPackageHolder();
                    mmspPackageHolder.RestoreAll();
                    break;
                case CommandType.CleanAll:
                    PrintTitle(Globalization.MSPPackageInstall.INFO_CLEAN_ALL);
                    IPackageHolder cleanHolder = new PackageHolder();
                    cleanHolder.CleanAll();
                    break;
                case CommandType.Help:
                    break;
            }
        }

        /// <summary>
        /// Maps the current command to its localized name for result and exit messages. It returns
        /// an empty string only if no case matches.
        /// </summary>
        static string GetCommandType()
        {
            string title = string.Empty;
            switch (InstallCommandType)
            {
                case CommandType.Install: 
                    title = Globalization.MSPPackageInstall.INFO_INSTALL;
                    break;
                case CommandType.Uninstall:
                    title = Globalization.MSPPackageInstall.INFO_UNINSTALL;
                    break;
                case CommandType.RestoreAll:
                    title = Globalization.MSPPackageInstall.INFO_RESTORE_ALL;
                    break;
                case CommandType.CleanAll:
                    title = Globalization.MSPPackageInstall.INFO_CLEAN_ALL;
                    break;
                case CommandType.ListPackage:
                    title = Globalization.MSPPackageInstall.INFO_ENUMPACKAGES;
                    break;
                case CommandType.Help:
                    title = Globalization.MSPPackageInstall.INFO_HELP_TITLE;
                    break;
            }
            return title;
        }

        //Output all packages and the order is [Vendor\AppName\Version]
        static void EnumAllPackageInfo()
        {
            IPackageHolder packageHolder = new PackageHolder();
            PackageDic = packageHolder.GetInstalledPackages();
            // An empty list is reported as an ArgumentException, which the caller treats as a
            // quiet exit rather than a failure.
            if (PackageDic.Count() == 0)
            {
                throw new System.ArgumentException(Globalization.MSPPackageInstall.INFO_NONEMSP_PACKAGE);
            }

            Console.WriteLine(Globalization.MSPPackageInstall.INFO_ENUMPACKAGES_TITLE);
            int index = 0;

            // Numbering starts at 1, matching the range the selection loop accepts. With three
            // packages the rows are numbered 1, 2 and 3.
            foreach (PackageIdentifyInfo info in PackageDic.Values)
            {
                index++;
                Console.WriteLine(string.Format("{0}         {1}\\{2}\\{3}", index, info.Vendor, info.PackageName, info.PackageVersion));
            }
        }
        static void UnintallPackageSelected()
        {
            Console.WriteLine(Globalization.MSPPackageInstall.INFO_SELECT_PACKAGE_INDEX);
            int index = 0;
            string input;
            // Blank or whitespace-only lines are skipped without a new prompt. Any other invalid
            // input prints the prompt again.
            while (true)
            {
                input = Console.ReadLine();
                if (!string.IsNullOrWhiteSpace(input))
                {
                    if (string.Equals(input, EXIT, StringComparison.OrdinalIgnoreCase))
                    {
                        throw new System.ArgumentException(Globalization.MSPPackageInstall.INFO_USER_EXIT);
                    }
                    else if (int.TryParse(input, out index) && index <= PackageDic.Count() && index > 0)
                    {
                        break;
                    }
                    Console.WriteLine(Globalization.MSPPackageInstall.INFO_SELECT_PACKAGE_INDEX);
                }
            }

            // Picking by position relies on Keys enumerating in the same order as the Values
            // printed earlier, so that row n maps to key n-1.
            List<string> pathKeyList = PackageDic.Keys.ToList();
            if (pathKeyList == null)
            {
                throw new ArgumentException("Package dictionary key list is null.");
            }

            IPackageUninstaller uninstaller = PackagerFactory.GetUninstaller();
            // Each key is a path, and the uninstaller receives the directory that contains it.
            // Typing 2 uses the second key's parent directory.
            uninstaller.Uninstall(Path.GetDirectoryName(pathKeyList[index - 1]), false, false, ReportProgress);
        }

        static void ShowContinueInfo()
        {
            // The restore command finishes without waiting for a keypress; every other command
            // pauses before the console closes.
            if (InstallCommandType != CommandType.RestoreAll)
            {
                Console.WriteLine(Globalization.MSPPackageInstall.INFO_CONTINUE);
                Console.ReadKey();
            }
        }
    }
}
