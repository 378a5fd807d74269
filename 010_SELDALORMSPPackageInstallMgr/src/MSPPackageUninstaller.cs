using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SELDALOR.Logger;
using SELDALOR.MSP.Globalization;
using SELDALOR.MSP.PackageHelpMgr;
using SELDALOR.MSP.PackageToolBase;
using SELDALOR.MSP.UserManualInstallMgr;
using SELDALOR.MSP.Validation.Base;

namespace SELDALOR.MSP.PackageInstallMgr
{
    /// <summary>
    /// Removes an installed package: its help, its user manuals, its files and, unless it is being
    /// upgraded or cleaned for a later restore, its backup .mmsp.
    /// </summary>
    public class MSPPackageUninstaller : IPackageUninstaller
    {
        private const string CONFIG_FILE_NAME = "PackagingConfig.xml";

        private List<string> HelpInfoList = new List<string>();
        private List<PackageUserManualFileInfoCollection> UserManualInfoList = new List<PackageUserManualFileInfoCollection>();
        private Action<string> progressAction;

        private ICCWLogger Logger { get; set; }

        public MSPPackageUninstaller()
        {
            Logger = MSPPkgLogger.GetInstallLogger();
        }

        public void Uninstall(string packageDir, bool isRestoreAll, bool isUpdate, Action<string> progressFeedBackAction)
        {
            progressAction = progressFeedBackAction;
            // LoadPackageInfo replaces HelpInfoList and UserManualInfoList, so it has to run
            // before the backup and uninstall steps that read them.
            PackageIdentifyInfo pkgInfo = LoadPackageInfo(packageDir);

            // Backups are taken only when a single package is being upgraded, and they are taken
            // before anything is removed.
            if (isUpdate && !isRestoreAll)
            {
                ShowProgressAction(MSPPackageInstallMgr.INFO_PROCESS_BACKUP_PACKAGE);
                GetPkgHelpInstaller().Backup(packageDir, HelpInfoList);
                GetUserManualInstaller().Backup(pkgInfo, UserManualInfoList);
                GetPkgFileMgr().Backup(packageDir, pkgInfo);
            }

            // A package listing no help files skips the help step.
            if (HelpInfoList.Count != 0)
            {
                ShowProgressAction(MSPPackageInstallMgr.INFO_PROCESS_UNINSTALL_HELP);
                GetPkgHelpInstaller().Uninstall(packageDir, HelpInfoList);
            }

            if (UserManualInfoList.Count != 0)
            {
                ShowProgressAction(MSPPackageInstallMgr.INFO_PROCESS_UNINSTALL_USERMANUAL);
                GetUserManualInstaller().Uninstall(pkgInfo, packageDir, UserManualInfoList);
            }

            ShowProgressAction(MSPPackageInstallMgr.INFO_PROCESS_REMOVE_PACKAGE_FILES);
            GetPkgFileMgr().Uninstall(packageDir);

            // The backup .mmsp is removed only for a plain uninstall. An upgrade or a clean for
            // restore keeps it.
            if (!isUpdate && !isRestoreAll)
            {
                GetMMSPPkgHolder().Remove(pkgInfo);
            }

            Logger.InfoFormat("Uninstalled {0}\\{1}\\{2}", pkgInfo.Vendor, pkgInfo.PackageName, pkgInfo.PackageVersion);
        }

        /// <summary>
        /// Returns the lists read by the last Uninstall, not copies. Both lists are empty before
        /// the first call.
        /// </summary>
        public List<string> GetHelpInfo()
        {
            return HelpInfoList;
        }

        public List<PackageUserManualFileInfoCollection> GetUserManualInfo()
        {
            return UserManualInfoList;
        }

        /// <summary>
        /// Reads the identity, help and user-manual lists from the installed config file; an
        /// unreadable file throws MSPPackageException.
        /// </summary>
        private PackageIdentifyInfo LoadPackageInfo(string packageDir)
        {
            string configFile = Path.Combine(packageDir, CONFIG_FILE_NAME);
            IMSPPackageConfigFileParser parser = new MSPPackageConfigFileLoader().GetFileParser(configFile);
            // A missing parser and a failed load both end in a null pkgInfo and the exception
            // below.
            PackageIdentifyInfo pkgInfo = (parser != null && parser.Load(configFile)) ? parser.GetIdentifyInfo() : null;
            if (pkgInfo == null)
            {
                var issue = new ValidationIssue(MSPPackageInstallMgr.INSTALL_ERROR_TITLE,
                    string.Format(MSPPackageInstallMgr.ERROR_LOAD_CONFIGFILE_FAILED, configFile), MSPPackageInstallMgr.SOLUTION_LOAD_CONFIGFILE_FAILED);
                throw new MSPPackageException(new List<ValidationIssue> { issue });
            }

            // Null lists become empty so the Count checks in Uninstall hold.
            HelpInfoList = (parser.GetHelpFilesInfo() ?? new List<string>()).ToList();
            UserManualInfoList = (parser.GetUserManualFilesInfo() ?? new List<PackageUserManualFileInfoCollection>()).ToList();
            return pkgInfo;
        }

        private void ShowProgressAction(string action)
        {
            if (progressAction != null)
            {
                progressAction.Invoke(action);
            }
        }

        /// <summary>
        /// Each of these factories makes a new object per call. A subclass can override them to
        /// supply other installers.
        /// </summary>
        protected virtual IHelpInstaller GetPkgHelpInstaller()
        {
            return new HelpInstaller();
        }

        protected virtual IUserManualInstaller GetUserManualInstaller()
        {
            return new UserManualInstaller();
        }

        protected virtual IPackageFileMgr GetPkgFileMgr()
        {
            return new PackageFileMgr();
        }

        protected virtual IMMSPPackageHolder GetMMSPPkgHolder()
        {
            return new MMSPPackageHolder();
        }
    }
}
