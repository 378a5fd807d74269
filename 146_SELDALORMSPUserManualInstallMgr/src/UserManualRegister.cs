using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using SELDALOR.MSP.PackageToolBase;
using SELDALOR.MSP.Globalization;
using SELDALOR.MSP.Validation.Base;

using SELDALOR.Logger;

namespace SELDALOR.MSP.UserManualInstallMgr
{
    /// <summary>
    /// tool to Regist/Unregist user manuals
    /// </summary>
    public class UserManualRegister : IUserManualRegister
    {
        // registry key path of package installation path
        private const string sysRegisterSubKey = @"SOFTWARE\Fenlevio Automation\Common\Help";

        // additional path of manual file target path
        private const string helpDirectory = @"\Rockwell\Help";

        // registry key name of installation path
        private const string manualRegistryKeyName = "CCWINSTALLDIR";

        #region Properties
        // vendor name of package
        private string VendorName { get; set; }

        // module name of package
        private string ModuleName { get; set; }

        // version of package
        private string PackageVersion { get; set; }

        // name of package installation path
        private string InstallPath { get; set; }
        #endregion

        #region Protected Properties
        /// <summary>
        /// Module type
        /// </summary>
        protected ModuleType ModuleType { get; set; }

        /// <summary>
        /// target path to save user manual
        /// </summary>
        protected string ManualFileTargetDirectory { get; set; }

        /// <summary>
        /// utility to read and write configure file of MSP
        /// </summary>
        protected IUserManualConfgFileParser mspConfigParser { get; set; }
        /// <summary>
        /// Writer for the package's own manual configuration file; Register adds the new manuals
        /// through it.
        /// </summary>
        protected IUserManualConfgFileWriter mspConfigWriter { get; set; }

        /// <summary>
        /// utility to read configure file of CCW
        /// </summary>
        protected IUserManualConfgFileParser ccwConfigParser { get; set; }

        /// <summary>
        /// utility to deal with IO problem
        /// </summary>
        private IMSPFileSystem ioSystem;
        /// <summary>
        /// Created on first use when no file system has been injected, so tests can set a
        /// substitute before any call.
        /// </summary>
        protected IMSPFileSystem IoSystem
        {
            get
            {
                if (null == ioSystem)
                {
                    ioSystem = new MSPFileSystem();
                }
                return ioSystem;
            }
            set
            {
                ioSystem = value;
            }
        }

        /// Logger
        protected ICCWLogger logger;
        /// <summary>
        /// Falls back to the shared package logger when none has been set.
        /// </summary>
        protected ICCWLogger Logger
        {
            get
            {
                if (null == logger)
                {
                    logger = MSPPkgLogger.GetLogger();
                }
                return logger;
            }
            set
            {
                logger = value;
            }
        }

        #endregion

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="packageInfo">information identified the package which provides user manual</param>
        /// <param name="installPath">installation path of package</param>
        public UserManualRegister(PackageIdentifyInfo packageInfo, string installPath)
        {
            // Blank package fields become empty strings, so a missing vendor, name or version
            // still yields names such as "_Pump_1.0_guide.pdf" rather than failing.
            VendorName = (string.IsNullOrWhiteSpace(packageInfo.Vendor)) ? string.Empty : packageInfo.Vendor;
            ModuleName = (string.IsNullOrWhiteSpace(packageInfo.PackageName)) ? string.Empty : packageInfo.PackageName;
            PackageVersion = (string.IsNullOrWhiteSpace(packageInfo.PackageVersion)) ? string.Empty : packageInfo.PackageVersion;
            InstallPath = (string.IsNullOrWhiteSpace(installPath)) ? string.Empty : installPath;
            // The target directory must be known before any copy or delete, so it is resolved once
            // at construction.
            SetManualFileTargetDirectory();
            SetUserManualParserAndWriter(packageInfo);
        }

        /// <summary>
        /// Do regist of user manual
        /// </summary>
        /// <param name="userManualInfo">names of user manual files with details</param>
        public void Register(PackageUserManualFileInfoCollection userManualInfo)
        {
            // Throws when the collection is null or has no manuals, so every later step can index
            // the list without checks.
            CheckManualInfoValidity(userManualInfo);

            // Kept for AppendManualInSysConfgFile, which passes it to the writer.
            ModuleType = userManualInfo.ModuleType;
            PackageUserManualFileInfoCollection renamedManualInfo = GetRenamedUserManual(userManualInfo);
            // The suite's configuration must exist before anything is copied; otherwise files
            // would land without a record pointing at them.
            if (!ccwConfigParser.ConfigurationFileExist())
            {
                ThrowErrorIssue(MSPUserManualResource.SysCfgFileMissingDes, MSPUserManualResource.SysCfgFileMissingSln);
            }
            // Title clashes are checked against the suite, the other packages and this package
            // before any file is touched, so a clash leaves the help folder unchanged.
            if (HasSameRecordInConfigFile(renamedManualInfo, true))
            {
                ThrowErrorIssue(string.Format(MSPUserManualResource.RegistTitleConflictedDes, renamedManualInfo.Target), MSPUserManualResource.RegistTitleConflictedSln);
            }

            // Sources use the original names under the install path; destinations use the prefixed
            // names in the help folder, matched by list position.
            CopyManualFiles(userManualInfo, InstallPath, renamedManualInfo, ManualFileTargetDirectory);
            // Runs after the copy, so a failed copy throws before the configuration gains a record
            // for a missing file.
            AppendManualInSysConfgFile(renamedManualInfo);

            Logger.InfoFormat("{0}: Regist user manuals successfully.", userManualInfo.Target);
        }

        /// <summary>
        /// Do unregist of user manual
        /// </summary>
        /// <param name="userManualInfo">names of user manual files with details</param>
        public void Unregister(PackageUserManualFileInfoCollection userManualInfo, bool ignoreConfigFile = false)
        {
            CheckManualInfoValidity(userManualInfo);

            // Unregister rebuilds the prefixed names from the current package fields, so it only
            // finds files registered with the same vendor, module and version.
            PackageUserManualFileInfoCollection renamedManuslInfo = GetRenamedUserManual(userManualInfo);
            // Checked before the configuration is touched, so an open manual aborts the whole
            // removal.
            CheckManualIsUsing(renamedManuslInfo);
            // A missing configuration file is not an error here; only the files are removed.
            if (mspConfigParser.ConfigurationFileExist())
            {
                // Only this package's configuration is searched; the suite and other packages are
                // not checked when removing.
                if (HasSameRecordInConfigFile(renamedManuslInfo, false))
                {
                    RemoveManualInSysConfgFile(renamedManuslInfo);
                }
                else if (!ignoreConfigFile)
                {
                    // With ignoreConfigFile set, an absent record is tolerated and the files are
                    // still deleted.
                    ThrowErrorIssue(string.Format(MSPUserManualResource.FindManualInCfgFailDes, renamedManuslInfo.Target), MSPUserManualResource.FindManualInCfgFailSln);
                }
            }

            List<string> fileNameRecords = GetFileNameRecords(renamedManuslInfo);
            // Runs even when no record was found, so leftover files are cleaned up.
            RemoveManualFiles(fileNameRecords);

            Logger.InfoFormat("{0}: Unregist user manuals successfully.", renamedManuslInfo.Target);
        }

        /// <summary>
        /// Backup user manual for upgrade
        /// </summary>
        /// <param name="userManualInfo">names of user manual files with details</param>
        /// <param name="backupfolder">folder of bakup files</param>
        public void BackupManuals(PackageUserManualFileInfoCollection userManualInfo, string backupfolder)
        {
            // Backup and restore keep the prefixed names on both sides, so the same collection
            // serves as source and target.
            PackageUserManualFileInfoCollection renamedManuslInfo = GetRenamedUserManual(userManualInfo);

            try
            {
                // An open manual cancels the backup; the error is only logged, so an upgrade
                // continues without the copy.
                CheckManualIsUsing(renamedManuslInfo);
                CopyManualFiles(renamedManuslInfo, ManualFileTargetDirectory, renamedManuslInfo, backupfolder);
            }
            catch (MSPPackageException ex)
            {
                Logger.ErrorFormat("Backup manuals failed: {0}", ex.Message);
            }
        }

        /// <summary>
        /// Restore user manual for upgrade
        /// </summary>
        /// <param name="userManualInfo">names of user manual files with details</param>
        /// <param name="backupfolder">folder of bakup files</param>
        public void RestoreManuals(PackageUserManualFileInfoCollection userManualInfo, string backupfolder)
        {
            PackageUserManualFileInfoCollection renamedManuslInfo = GetRenamedUserManual(userManualInfo);

            try
            {
                // Failures are logged, not rethrown, so a missing backup never stops an upgrade.
                CopyManualFiles(renamedManuslInfo, backupfolder, renamedManuslInfo, ManualFileTargetDirectory);
            }
            catch (MSPPackageException ex)
            {
                Logger.ErrorFormat("Restore manuals failed: {0}", ex.Message);
            }
        }

        #region Private Methods
        // check vilidity of input information about user manuals
        private void CheckManualInfoValidity(PackageUserManualFileInfoCollection userManualInfo)
        {
            // Null collection, null list and empty list are all treated as the same error.
            if (userManualInfo == null || userManualInfo.UserManualInfoList == null || userManualInfo.UserManualInfoList.Count == 0)
            {
                ThrowErrorIssue(MSPUserManualResource.ManualsNullDes, MSPUserManualResource.ManualsNullSln);
            }
        }

        // set target directory for user manual files
        private void SetManualFileTargetDirectory()
        {
            object docInstallinationPath = null;

            IMSPRegisterSystem registerSystem = GetMSPRegisterSystem();
            // A registry value overrides the default location; when it is absent the common
            // program files help folder is used.
            docInstallinationPath = registerSystem.GetLocalMachinekeyValue(sysRegisterSubKey, manualRegistryKeyName);
            if (docInstallinationPath == null)
            {
                docInstallinationPath = GetDefaultHelpDirectory();
            }

            // Assumes the registry value is a string; any other value type throws here during
            // construction.
            ManualFileTargetDirectory = (string)docInstallinationPath;
        }

        // create commond name about target module name, vendor name, version of package
        private PackageUserManualFileInfoCollection GetRenamedUserManual(PackageUserManualFileInfoCollection oldUserManualInfo)
        {
            PackageUserManualFileInfoCollection renamedUserManualInfo = new PackageUserManualFileInfoCollection();

            // Target is copied unchanged; only file names and titles are rewritten.
            renamedUserManualInfo.Target = oldUserManualInfo.Target;
            for (int i = 0; i < oldUserManualInfo.UserManualInfoList.Count; i++)
            {
                string fileName = GetNewUserManualFileName(oldUserManualInfo.UserManualInfoList[i].FileName);
                // FileName gets the package prefix, the title gets the target prefix and the
                // culture is kept, so config records and files line up with what Unregister
                // rebuilds.
                PackageUserManualFileInfo newManualInfo = new PackageUserManualFileInfo
                {
                    FileName = fileName,
                    FileTitle = FormatTitle(oldUserManualInfo.Target, oldUserManualInfo.UserManualInfoList[i].FileTitle),
                    CultureName = oldUserManualInfo.UserManualInfoList[i].CultureName
                };
                renamedUserManualInfo.UserManualInfoList.Add(newManualInfo);
            }

            return renamedUserManualInfo;
        }

        // get new name of manual file, add module name, vendor name, varsion of package
        private string GetNewUserManualFileName(string name)
        {
            // Example: vendor "Acme", module "Pump", version "1.2", name "guide.pdf" gives
            // "Acme_Pump_1.2_guide.pdf"; the prefix keeps packages from overwriting each other's
            // files.
            StringBuilder sb = new StringBuilder();
            sb.Append(VendorName);
            sb.Append("_");
            sb.Append(ModuleName);
            sb.Append("_");
            sb.Append(PackageVersion);
            sb.Append("_");
            sb.Append(name);

            return sb.ToString();
        }

        // format title "(modulename) - (title)"
        private string FormatTitle(string targetModule, string title)
        {
            // Example: target "PF525" and title "Quick Start" give "PF525 - Quick Start"; clash
            // checks compare this full form.
            return string.Format("{0} - {1}", targetModule, title);
        }

        // get target directory of manual files
        private string GetDefaultHelpDirectory()
        {
            // Example result: the common program files folder followed by the help subfolder
            // constant.
            StringBuilder sb = new StringBuilder(Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles));
            sb.Append(helpDirectory);

            return sb.ToString();
        }

        // check if both the title and culture name of manual file existed in configline file
        private bool HasSameRecordInConfigFile(PackageUserManualFileInfoCollection userManualInfo, bool checkOtherConfig)
        {
            // Returns on the first manual whose title already exists for its culture; one clash
            // rejects the whole set.
            foreach (var manualInfo in userManualInfo.UserManualInfoList)
            {
                // Only Register passes true; Unregister looks only in this package's own file.
                if (checkOtherConfig)
                {
                    if (ccwConfigParser.HasTitle(manualInfo.FileTitle, manualInfo.CultureName)) return true;

                    //Make sure titles are different within different manuals
                    var others = GetOtherParsers();
                    foreach (var p in others)
                    {
                        if (p.HasTitle(manualInfo.FileTitle, manualInfo.CultureName)) return true;
                    }
                }

                // This package's own file is always checked, so re-registering the same titles is
                // refused until they are unregistered.
                if (mspConfigParser.HasTitle(manualInfo.FileTitle, manualInfo.CultureName)) return true;
            }
            return false;
        }

        // copy manual files to target directory
        private void CopyManualFiles(PackageUserManualFileInfoCollection srcManualInfos,
                                     string srcDir,
                                     PackageUserManualFileInfoCollection renamedManualInfos,
                                     string targetDir)
        {
            // The two collections must have the same order and length, because entry i of one
            // names the source of entry i of the other.
            for (int i = 0; i < renamedManualInfos.UserManualInfoList.Count; i++)
            {
                PackageUserManualFileInfo renamedManPdfInfo = renamedManualInfos.UserManualInfoList[i];
                var destFilePath = IoSystem.PathCombine(targetDir, renamedManPdfInfo.FileName);

                PackageUserManualFileInfo srcManPdfInfo = srcManualInfos.UserManualInfoList[i];
                var sourceFilePath = IoSystem.PathCombine(srcDir, srcManPdfInfo.FileName);

                try
                {
                    // Existing files are overwritten, so restoring or reinstalling replaces older
                    // copies.
                    IoSystem.CopyFile(sourceFilePath, destFilePath, true);
                }
                catch
                {
                    // Any copy failure becomes a validation error; earlier files in the loop stay
                    // copied.
                    ThrowErrorIssue(string.Format(MSPUserManualResource.CopyManualErrorDes, sourceFilePath, ManualFileTargetDirectory),
                                    MSPUserManualResource.CopyManualErrorSln);
                }
            }
        }

        // get FileName from manual record information, make List of FileNames
        private List<string> GetFileNameRecords(PackageUserManualFileInfoCollection userManualInfo)
        {
            List<string> fileNames = new List<string>();

            foreach (var info in userManualInfo.UserManualInfoList)
            {
                string fileName = info.FileName;
                // Blank names are skipped so the help folder itself is never combined into a
                // delete or in-use check.
                if (!string.IsNullOrWhiteSpace(fileName))
                {
                    fileNames.Add(fileName);
                }
            }

            return fileNames;
        }

        // remove user manual files while unregist
        private void RemoveManualFiles(List<string> fileNames)
        {
            foreach (var name in fileNames)
            {
                var path = IoSystem.PathCombine(ManualFileTargetDirectory, name);
                try
                {
                    // The first failed delete throws, leaving later files in place.
                    IoSystem.FileDelete(path);
                }
                catch
                {
                    ThrowErrorIssue(string.Format(MSPUserManualResource.RemoveFileErrorDes, path),
                                    MSPUserManualResource.RemoveFileErrorSln);
                }
            }
        }


        // add new user manual info to system configure file
        private void AppendManualInSysConfgFile(PackageUserManualFileInfoCollection userManualInfo)
        {
            // A false result from the writer is turned into an exception so Register never reports
            // success without a record.
            bool combinedXmlIsCreated = mspConfigWriter.AppendNewManual(userManualInfo, ModuleType);
            if (!combinedXmlIsCreated)
            {
                ThrowErrorIssue(MSPUserManualResource.AppendManualInfoErrorDes, MSPUserManualResource.AppendManualInfoErrorSln);
            }
        }

        // remove manual info in system configure file
        private void RemoveManualInSysConfgFile(PackageUserManualFileInfoCollection userManualInfo)
        {
            try
            {
                // The record is removed by deleting the package's whole configuration file, not by
                // editing single entries.
                IoSystem.FileDelete(mspConfigParser.ConfigFileName);
            }
            catch (Exception)
            {
                ThrowErrorIssue(string.Format(MSPUserManualResource.RemoveManualInCfgFailDes, userManualInfo.Target), MSPUserManualResource.RemoveManualInCfgFailSln);
            }
        }

        // check the view whether user manuals are showed in CCW to avoid IO exception and inconsistency of UI
        private void CheckManualIsUsing(PackageUserManualFileInfoCollection userManualInfo)
        {
            List<string> fileNames = GetFileNameRecords(userManualInfo);
            foreach (var name in fileNames)
            {
                var path = IoSystem.PathCombine(ManualFileTargetDirectory, name);
                // Missing files are skipped, so a partly removed install can still be
                // unregistered.
                if (IoSystem.FileExists(path) && IoSystem.IsFileInUse(path))
                {
                    ThrowErrorIssue(string.Format(MSPUserManualResource.ManualIsUsingDes, path),
                                    string.Format(MSPUserManualResource.ManualIsUsingSln, path));
                }
            }
        }

        // Update user manual parser and writer depends on findings from package item package.xml
        private void SetUserManualParserAndWriter(PackageIdentifyInfo packageInfo)
        {
            // The package's parser and writer depend on its identity; the suite's parser is the
            // same for all packages.
            this.mspConfigParser = ManualsConfigFileMgr.GetMSPConfigParser(packageInfo);
            this.mspConfigWriter = ManualsConfigFileMgr.GetMSPConfigWriter(packageInfo);
            this.ccwConfigParser = ManualsConfigFileMgr.GetCCWConfigParser();
        }

        #region Virtual Methods
        /// <summary>
        /// Overridable so tests can supply a registry substitute.
        /// </summary>
        protected virtual IMSPRegisterSystem GetMSPRegisterSystem()
        {
            return new MSPRegisterSystem();
        }
        /// <summary>
        /// Excludes this package's own file by name, so its titles are not counted twice in the
        /// clash check.
        /// </summary>
        protected virtual List<IUserManualConfgFileParser> GetOtherParsers()
        {
            return ManualsConfigFileMgr.GetOtherParsers(mspConfigParser.ConfigFileName);
        }
        #endregion

        // raise exception with validation issue defined
        private void ThrowErrorIssue(string desc, string solution)
        {
            // Every failure is raised as a single error-level issue; callers catch
            // MSPPackageException.
            List<ValidationIssue> issues = new List<ValidationIssue>();

            string source = MSPUserManualResource.UserManualTitle;
            ValidationIssue issue = new ValidationIssue(source,
                desc,
                solution,
                ValidationIssueLevel.Error);

            issues.Add(issue);
            // The Logger getter creates a logger on demand, so this check only matters if a
            // subclass overrides that behaviour.
            if (null != this.Logger)
            {
                this.Logger.ErrorFormat("{0}: {1}", source, desc);
            }

            throw new MSPPackageException(issues);
        }
        #endregion
    }
}
