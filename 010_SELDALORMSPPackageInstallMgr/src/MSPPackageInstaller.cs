/*
 * Installs or upgrades a packaged module. Install extracts the package file into a temp folder and
 * reads its PackagingConfig.xml. It then looks for an installed package that this one updates,
 * validates, uninstalls the old package if one was found, and installs help, user manuals and
 * files. The private fields carry state from step to step, so the steps must run in the order
 * Install calls them: extraction and config loading set SrcPackageDir and SrcPackageId before
 * anything is compared or validated, and TargetPackageId decides whether the run is an upgrade.
 * Each failure adds a ValidationIssue to ErrorIssues and throws MSPPackageException with the list
 * built up so far, usually after deleting the temp folder. Helper objects come from protected
 * virtual factory methods, each returning a new instance per call.
 */
using SELDALOR.MSP.Globalization;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SELDALOR.MSP.PackageHelpMgr;
using SELDALOR.MSP.UserManualInstallMgr;
using SELDALOR.MSP.Validation.Base;
using SELDALOR.MSP.Validation;
using SELDALOR.MSP.Validation.RuleSet;
using System.Xml.Linq;
using Microsoft.Win32;
using SELDALOR.MSP.PackageToolBase;
using SELDALOR.Logger;

namespace SELDALOR.MSP.PackageInstallMgr
{
    /// <summary>
    /// MSPPackageInstaller class to install package
    /// </summary>
    public class MSPPackageInstaller : IPackageInstaller
    {
        #region Constants
        /// <summary>
        /// Packaging configuration file name.
        /// </summary>
        private const string CONFIG_FILE_NAME = "PackagingConfig.xml";

        /// <summary>
        /// Target installation path of the ccw package collaterals
        /// </summary>
        private const string CCW_MSP_INSTALL_PATH = @"Fenlevio Automation\CCW\ModulesToLoad";

        /// <summary>
        /// Registry subkey and value name passed to GetLocalMachinekeyValue by
        /// GetPackageInstallDirectory; the value read is the product folder that fresh installs are
        /// placed under.
        /// </summary>
        private const string SUBKEY_PACKAGETOLOAD = @"SOFTWARE\Fenlevio Automation\CCW\ACP\1.1";
        private const string KEY_PRODUCTPATH = "PRODUCTPATH";

        /// <summary>
        /// Folder under the product path that fresh installs go into, and the boundary that
        /// IsPathInsideFolder checks the install directory against.
        /// </summary>
        private const string MODULES_TO_LOAD = "ModulesToLoad";
        #endregion

        #region Variables

        /// <summary>
        /// Path of the package file given to Install; BackupMMSPPackage later hands it to the
        /// package holder.
        /// </summary>
        private string FullPath { get; set; }
        /// <summary>
        /// Temp extraction folder derived from FullPath; every source-side path (config, module
        /// profile, resources, help certificate) is combined under it, and DeletePackageTempFolder
        /// removes it.
        /// </summary>
        private string SrcPackageDir { get; set; }
        /// <summary>
        /// Destination folder: the folder of the matched installed package on upgrade, or the
        /// registry-derived directory on a fresh install.
        /// </summary>
        private string TargetPackageDir;

        /// <summary>
        /// Filled from the config file; ComparePackage and the fresh-install path read its
        /// ModuleProfile, Vendor and PackageName.
        /// </summary>
        private PackageIdentifyInfo SrcPackageId;
        /// <summary>
        /// Stays null unless CompareInstalledPacakge finds an installed package that this one
        /// updates; that null check selects the fresh-install path in Install, validation, restore,
        /// backup cleanup and BackupMMSPPackage.
        /// </summary>
        private PackageIdentifyInfo TargetPackageId;

        /// <summary>
        /// Help entries of the new package go to the help installer; the target list is filled from
        /// the uninstaller and used only to restore the old package or clean its backups.
        /// </summary>
        private List<string> SrcPkgHelpInfoList;
        private List<string> TargetPkgHelpInfoList;

        /// <summary>
        /// The target list comes from the uninstaller for restore and backup cleanup; the other
        /// list holds the new package's manuals and stays empty if the config lists none.
        /// </summary>
        private List<PackageUserManualFileInfoCollection> TargetPkgUserManualInfoList;
        private List<PackageUserManualFileInfoCollection> PackageUserManualInfoCollectionList;

        /// <summary>
        /// Both stay null when the config file does not supply them; CreatePackageInfo then leaves
        /// the matching XamlPackageInfo members unset.
        /// </summary>
        private List<string> PackageResourceFileList;
        private string PackageModuleProfile;

        /// <summary>
        /// Only grows within this class and is never cleared; every MSPPackageException thrown here
        /// carries the whole list, so one exception can report issues recorded in earlier steps.
        /// </summary>
        private List<ValidationIssue> ErrorIssues;
        /// <summary>
        /// Text progress callback stored by Install for ShowProgressAction and passed on to the
        /// uninstaller; may be null.
        /// </summary>
        private Action<String> progressAction;
       
        /// <summary>
        /// Stays null when the config names no certificate, and is passed to the help installer as
        /// it is.
        /// </summary>
        private string SrcHelpCertificationPath;
        private ICCWLogger Logger { get; set; }
        private IMSPFileSystem MSPFileSystem { get; set; }
        private IMSPRegisterSystem MSPRegisterSystem { get; set; }

        
        #endregion

        #region Constructor

        /// <summary>
        /// Constructor of MSPPackageInstaller
        /// </summary>
        public MSPPackageInstaller()
        {
            // The default constructor builds the concrete file system; both constructors create
            // the registry access and the logger themselves.
            MSPFileSystem = new MSPFileSystem();
            
            SrcPkgHelpInfoList = new List<string>();
            TargetPkgHelpInfoList = new List<string>();

            TargetPkgUserManualInfoList = new List<PackageUserManualFileInfoCollection>();
            PackageUserManualInfoCollectionList = new List<PackageUserManualFileInfoCollection>();

            Logger = MSPPkgLogger.GetInstallLogger();

            MSPRegisterSystem = new MSPRegisterSystem();

            ErrorIssues = new List<ValidationIssue>();
        }
        /// <summary>
        /// Constructor of MSPPackageInstaller
        /// </summary>
        public MSPPackageInstaller(IMSPFileSystem fileSystem)
        {
            // Only the file system is injected here; registry access is still the concrete
            // MSPRegisterSystem, so GetPackageInstallDirectory reads it unless a subclass
            // overrides that method.
            MSPFileSystem = fileSystem;

            SrcPkgHelpInfoList = new List<string>();
            TargetPkgHelpInfoList = new List<string>();

            TargetPkgUserManualInfoList = new List<PackageUserManualFileInfoCollection>();
            PackageUserManualInfoCollectionList = new List<PackageUserManualFileInfoCollection>();

            MSPRegisterSystem = new MSPRegisterSystem();
            
            Logger = MSPPkgLogger.GetInstallLogger();

            ErrorIssues = new List<ValidationIssue>();
        }
        #endregion

        #region Interface Method
        /// <summary>
        /// Install MSP package. 
        /// </summary>
        /// <param name="fullPath">full path of the MSP package which will install</param>
        public void Install(string fullPath, bool isRestoreAll = false, Action<int> progressValidation = null, Action<String> progressFeedBackAction = null)
        {
            // Steps run in a fixed order: extraction and config loading set SrcPackageId, which
            // the comparison with installed packages needs, and validation must see
            // TargetPackageId already set to know whether to check versions. An
            // MSPPackageException from any step ends the install with nothing further run.
            Logger.Info(String.Format(MSPPackageInstallMgr.INFO_START_INSTALL, fullPath));

            // Stored before any step so every later ShowProgressAction call reaches the caller's
            // callback.
            progressAction = progressFeedBackAction;

            // src package: get src package which will be installed;
            this.GetSrcPackage(fullPath);

            // install condition: find which target package (if existed) will be upgraded
            this.CompareInstalledPacakge();

            // Validate MSP package, if success, continue install other
            this.ValidateMSPPackage(progressValidation);

            

            // On upgrade the old package is uninstalled from its own folder, which stays the
            // destination; on a fresh install the destination is computed here, only after
            // validation has passed.
            if (TargetPackageId != null)
            {
                // uninstall condition:  uninstall old package which will be upgraded
                this.UninstallMSPPackage(isRestoreAll);
            }
            else
            {
                // Example: vendor VendorA and package PkgB with PRODUCTPATH D:\Prod give
                // D:\Prod\ModulesToLoad\VendorA\PkgB.
                TargetPackageDir = GetPackageInstallDirectory(SrcPackageId.Vendor, SrcPackageId.PackageName);
            }

                // install package to its packageFolder
                this.InstallMSPPackage(isRestoreAll);

            Logger.Info(MSPPackageInstallMgr.INFO_END_INSTALL);
        }

        #endregion

        #region Protected Methods
        /// <summary>
        /// Delete msp package folder
        /// </summary>
        protected virtual void DeletePackageTempFolder()
        {
            // Every exception from the existence check or the delete is swallowed and logged, so
            // callers that throw right after cleanup still throw their own MSPPackageException.
            try
            {
                if (MSPFileSystem.DirectoryExists(SrcPackageDir))
                {
                    MSPFileSystem.DirectoryDelete(SrcPackageDir);
                }
            }
            catch
            {
                Logger.Info(MSPPackageInstallMgr.INFO_DELETE_TEMPFOLDER_FAILED);
            }
        }
        #endregion

        #region Private Methods
        private void SetPackageSourceDir()
        {
            // Example: D:\in\PkgB.mmsp extracts to a PkgB folder inside the user's temp folder;
            // package files with the same name in different folders map to the same extraction
            // folder.
            SrcPackageDir = Path.Combine(Path.GetTempPath(), Path.GetFileNameWithoutExtension(FullPath));
        }

        /// <summary>
        /// Gets packages installation directory
        /// </summary>
        /// <param name="strVendor">Vendor Name</param>
        /// <param name="moduleName">Module Name</param>
        /// <returns>Installation directory path</returns>
        protected virtual string GetPackageInstallDirectory(string strVendor, string moduleName)
        {
            var strProductInstallPath = MSPRegisterSystem.GetLocalMachinekeyValue(SUBKEY_PACKAGETOLOAD, KEY_PRODUCTPATH);
            // A missing PRODUCTPATH value records an issue, removes the temp folder and stops the
            // install before anything is written.
            if (strProductInstallPath == null)
            {
                AddErrorIssue(string.Format(MSPPackageInstallMgr.ERROR_READ_REGISTERKEY_FAILED, KEY_PRODUCTPATH),                   
                    string.Format(MSPPackageInstallMgr.SOLUTION_READ_PRODUCTPATH_FAILED,KEY_PRODUCTPATH, SUBKEY_PACKAGETOLOAD));
                DeletePackageTempFolder();
                throw new MSPPackageException(ErrorIssues);
            }
            var modulesDir = Path.Combine(strProductInstallPath.ToString(), MODULES_TO_LOAD);
            // Vendor and package name come from the package's own config file, so the combined
            // path is checked: a name such as ..\x, or a rooted name that makes Path.Combine drop
            // the earlier parts, resolves outside ModulesToLoad and is rejected.
            var installDir = Path.Combine(modulesDir, strVendor, moduleName);
            if (!IsPathInsideFolder(modulesDir, installDir))
            {
                DeletePackageTempFolder();
                AddErrorIssue(MSPPackageInstallMgr.ERROR_CORRUPT_PACKAGE, MSPPackageInstallMgr.SOLUTION_CORRUPT_PACKAGE);
                throw new MSPPackageException(ErrorIssues);
            }
            return installDir;
        }

        private static bool IsPathInsideFolder(string baseDir, string path)
        {
            // The appended separator keeps a sibling from matching, since D:\Prod\ModulesToLoad\
            // is not a prefix of D:\Prod\ModulesToLoadOld\x. It also rejects the base folder
            // itself, so empty vendor and package names that yield ModulesToLoad fail the check.
            var fullBase = Path.GetFullPath(baseDir).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            // GetFullPath resolves . and .. segments, so D:\Prod\ModulesToLoad\..\Other\PkgB
            // becomes D:\Prod\Other\PkgB before the prefix test.
            var fullPath = Path.GetFullPath(path);
            // Case-insensitive ordinal comparison, so differing letter case between the two paths
            // does not by itself cause a rejection.
            return fullPath.StartsWith(fullBase, StringComparison.OrdinalIgnoreCase);
        }
        /// <summary>
        /// Reports failure by returning false with an issue recorded rather than throwing;
        /// GetSrcPackage turns false into temp-folder deletion and an exception.
        /// </summary>
        private bool LoadMSPPackageInfo()
        {
            this.ShowProgressAction(MSPPackageInstallMgr.INFO_PROCESS_LOADING_CONFIG_FILE);

            var configFileFullPath = Path.Combine(SrcPackageDir, CONFIG_FILE_NAME);
            // A missing config file means the extracted content cannot be read as a package; the
            // issue names the extraction folder.
            if (!MSPFileSystem.FileExists(configFileFullPath))
            {
                AddErrorIssue(string.Format(MSPPackageInstallMgr.ERROR_CONFIGFILE_NOTEXIST, SrcPackageDir), string.Format(MSPPackageInstallMgr.SOLUTION_CONFIGFILE_NOTEXIST, SrcPackageDir));
                return false;
            }

            try
            {
                // The loader chooses a parser for the file; a null parser and a failed Load
                // produce the same issue.
                IMSPPackageConfigFileParser parser = this.GetConfigFileLoader().GetFileParser(configFileFullPath);
                if (parser == null)
                {
                    AddErrorIssue(string.Format(MSPPackageInstallMgr.ERROR_LOAD_CONFIGFILE_FAILED, configFileFullPath), MSPPackageInstallMgr.SOLUTION_LOAD_CONFIGFILE_FAILED);
                    return false;
                }

                if (!parser.Load(configFileFullPath))
                {
                    AddErrorIssue(string.Format(MSPPackageInstallMgr.ERROR_LOAD_CONFIGFILE_FAILED, configFileFullPath), MSPPackageInstallMgr.SOLUTION_LOAD_CONFIGFILE_FAILED);
                    return false;
                }

                return GetMSPConfigurationInfo(parser, configFileFullPath);
            }
            catch (MSPPackageException ex)
            {
                // Only MSPPackageException is turned into an issue and false; other exception
                // types pass through unchanged.
                AddErrorIssue(string.Format(MSPPackageInstallMgr.ERROR_LOAD_CONFIGFILE_EXCEPTION, ex.Message), string.Format(MSPPackageInstallMgr.SOLUTION_THROW_EXCEPTION, ex.Message));
                return false;
            }
        }

        /// <summary>
        /// Copies what the parser reports into fields, and only a null identity fails. Lists that
        /// come back null keep their previous values: the empty help and user-manual lists from the
        /// constructor, or null for resources.
        /// </summary>
        protected virtual bool GetMSPConfigurationInfo(IMSPPackageConfigFileParser parser, string configFileFullPath)
        {
            SrcPackageId = parser.GetIdentifyInfo();
            if (SrcPackageId == null)
            {
                AddErrorIssue(string.Format(MSPPackageInstallMgr.ERROR_GET_IDINFO_CONFIGFILE_FAILED, configFileFullPath), MSPPackageInstallMgr.SOLUTION_GET_IDINFO_CONFIGFILE_FAILED);
                return false;
            }

            var list = parser.GetHelpFilesInfo();
            if (list != null)
            {
                SrcPkgHelpInfoList = list.ToList();
            }

            var userManualFilesInfo = parser.GetUserManualFilesInfo();
            if (userManualFilesInfo != null)
            {
                PackageUserManualInfoCollectionList = userManualFilesInfo.ToList();
            }

            // Identity info is requested a second time for the module profile; a null profile
            // leaves PackageModuleProfile unset, and CreatePackageInfo then gives the validator no
            // profile path.
            var moduleProfile = parser.GetIdentifyInfo().ModuleProfile;
            if (moduleProfile != null)
            {
                PackageModuleProfile = moduleProfile;
            }

            var resourceList = parser.GetResourcesNameList();
            if (resourceList != null)
            {
                this.PackageResourceFileList = resourceList.ToList();
            }

            // A blank or whitespace name leaves the certificate path null.
            string certFileName = parser.GetHelpCertification();
            if (!string.IsNullOrWhiteSpace(certFileName))
            {
                this.SrcHelpCertificationPath = Path.Combine(this.SrcPackageDir, certFileName);
            }

            return true;
        }

        /// <summary>
        /// Every issue raised by this method gets the install-error category and Error level and is
        /// logged when a logger exists; issues copied from validators below bypass it and are not
        /// logged here.
        /// </summary>
        private void AddErrorIssue(string desc, string solution)
        {
            string Category = MSPPackageInstallMgr.INSTALL_ERROR_TITLE;
            var issue = new ValidationIssue(Category, desc, solution, ValidationIssueLevel.Error);
            ErrorIssues.Add(issue);
            if(Logger != null)
            {
                Logger.ErrorFormat("{0}: {1}", Category, desc);
            }
        }
        
        /// <summary>
        /// The version check runs only for upgrades; the config-file and install-rule checks run
        /// for every install. Each check throws on failure, so the checks after it are skipped.
        /// </summary>
        private void ValidateMSPPackage(Action<int> progressFeedBackAction = null)
        {
            ShowProgressAction(MSPPackageInstallMgr.INFO_PROCESS_VALIDATE_PACKAGE);

            if (TargetPackageId != null)
            {
                Logger.Info(MSPPackageInstallMgr.INFO_PACKAGE_VERSION_CHECK);
                ValidatePackageVersion();
            }

            Logger.Info(MSPPackageInstallMgr.INFO_PACKAGINGCONFIG_CHECK);
            ValidatePackageConfigFile();

            Logger.Info(MSPPackageInstallMgr.INFO_PACKAGE_VERSION_CHECK);
            ValidatePackageInstallRules(progressFeedBackAction);
        }

        /// <summary>
        /// Rolls back an upgrade after a failed install by handing the old package's help list,
        /// user-manual list and folder back to the installers; nothing happens on a fresh install
        /// or when isRestoreAll is set.
        /// </summary>
        private void RestorePackage(bool isRestoreAll)
        {
            if (isRestoreAll)
            {
                return;
            }

            if (TargetPackageId == null) 
            {
                return;
            }

            ShowProgressAction(MSPPackageInstallMgr.INFO_PROCESS_RESTORE_PACKAGE);

            // Help, user manuals, then package files: the same order in which InstallMSPPackage
            // installed them.
            GetPkgHelpInstaller().Restore(TargetPackageDir, TargetPkgHelpInfoList); 
            GetUserManualInstaller().Restore(TargetPackageId, TargetPkgUserManualInfoList); 
            GetPkgFileMgr().Restore(TargetPackageDir, TargetPackageId);
        }

        /// <summary>
        /// Discards the old package's backups once they are no longer needed; it is skipped under
        /// the same conditions as RestorePackage.
        /// </summary>
        private void CleanPackageBackup(bool isRestoreAll)
        {
            if (isRestoreAll)
            {
                return;
            }

            if (TargetPackageId == null) 
            {
                return;
            }
            
            ShowProgressAction(MSPPackageInstallMgr.INFO_PROCESS_CLEAN_BACKUP_PACKAGE);

            GetPkgHelpInstaller().CleanBackup(TargetPackageDir, TargetPkgHelpInfoList);
            // The backups were made under TargetPackageId, as the matching Restore call reads them.
            GetUserManualInstaller().ClearBackupCopies(TargetPackageId);
            GetPkgFileMgr().CleanBackupPackage(TargetPackageId);
        }


        /// <summary>
        /// Only a strictly older source fails, so equal versions pass and the same version can be
        /// reinstalled. Version compares numerically, so 1.10.0 counts as newer than 1.9.0. A
        /// string that Version.Parse rejects throws its own exception, not MSPPackageException.
        /// </summary>
        private void ValidatePackageVersion()
        {
            // check package version, if new package version smaller than old one, faild to upgrade
            if (Version.Parse(TargetPackageId.PackageVersion) > Version.Parse(SrcPackageId.PackageVersion))
            {
                DeletePackageTempFolder();
                AddErrorIssue(MSPPackageInstallMgr.ERROR_PACKAGE_VERSION_CHECK_FAILED, MSPPackageInstallMgr.SOLUTION_PACKAGE_VERSION_CHECK);
                throw new MSPPackageException(ErrorIssues);
            }
        }

        private void ValidatePackageConfigFile()
        {
            // Compare options depends on package config file definition
            var packagingConfigValidationIssues = GetPackagingConfigValidationIssues();
            // The temp folder is deleted before deciding which issues to report, because both
            // branches below end in a throw.
            if (packagingConfigValidationIssues != null && packagingConfigValidationIssues.Count > 0)
            {
                this.DeletePackageTempFolder();

                // This block of code check the validation issues is returned from mmsp's manifest 
                var manualIssue = packagingConfigValidationIssues.Where((p) =>
                    {
                        return p.Key == ValidationRuleGUIDConst.PACKAGE_USERMANUALS_GLOABALIZATION;
                    });
                // If the user-manual globalization rule reported anything, the issues of every
                // rule are passed on, not only that rule's; otherwise the details are replaced by
                // one generic corrupt-package issue.
                if (manualIssue.Count() != 0)
                {
                    foreach(var item in packagingConfigValidationIssues.Values)
                    {
                        foreach(var innerItem in item)
                        {
                            // Added directly, so each issue keeps the validator's own category and
                            // level and is not logged by AddErrorIssue.
                            ErrorIssues.Add(innerItem);
                        }
                    }
                }
                else
                {
                    // if can't find any thing need throw a system error.
                    AddErrorIssue(MSPPackageInstallMgr.ERROR_CORRUPT_PACKAGE, MSPPackageInstallMgr.SOLUTION_CORRUPT_PACKAGE);
                }
                throw new MSPPackageException(ErrorIssues);
            }
        }

        /// <summary>
        /// Validates package files install rules
        /// </summary>
        /// <param name="progressFeedBackAction">Progress Feedback Action</param>
        protected virtual void ValidatePackageInstallRules(Action<int> progressFeedBackAction = null)
        {
            // Validates the extracted module profile and resource files through a XAML install
            // rule set; the second constructor argument is passed as null.
            var pkgInfo = CreatePackageInfo();
            var validatoinRuleSet = new XamlInstallRuleSet(pkgInfo, null, this.Logger);
            var validationIssues = PackageValidator.Validate(validatoinRuleSet, progressFeedBackAction);
            if (validationIssues.Any())
            {
                DeletePackageTempFolder();
                // Only the two compatibility rules have their own issues reported; a failure from
                // any other rule is reported as a generic corrupt package.
                var sdkIssue = validationIssues.Where((p) =>
                {
                    return p.Key == ValidationRuleGUIDConst.PKG_RESOURCE_CCW_COMPATIBILITY
                        || p.Key == ValidationRuleGUIDConst.PKG_SDK_VERSION_CCW_COMPATIBILITY;
                });
                if (sdkIssue != null && sdkIssue.Count() != 0)
                {
                    
                    foreach (var item in sdkIssue)
                    {
                        ErrorIssues.AddRange(item.Value);
                    }
                }
                else
                {
                    AddErrorIssue(MSPPackageInstallMgr.ERROR_CORRUPT_PACKAGE, MSPPackageInstallMgr.SOLUTION_CORRUPT_PACKAGE);
                }
                throw new MSPPackageException(ErrorIssues);
            }
        }

        /// <summary>
        /// Turns the relative names from the config into paths under SrcPackageDir, for example
        /// resource Res\a.xaml becomes Res\a.xaml inside the PkgB extraction folder.
        /// </summary>
        private XamlPackageInfo CreatePackageInfo()
        {
            var pkgInfo = new XamlPackageInfo();           


            if (this.PackageModuleProfile != null)
            {
                pkgInfo.ModuleProfileInfoPath = Path.Combine(SrcPackageDir, this.PackageModuleProfile);
            }

            if (this.PackageResourceFileList != null)
            {
                pkgInfo.ResourceFilePath = new List<string>();
                foreach (var item in this.PackageResourceFileList)
                {
                    pkgInfo.ResourceFilePath.Add(Path.Combine(SrcPackageDir, item));
                }
            }
            return pkgInfo;
        }

        /// <summary>
        /// Sets TargetPackageId and TargetPackageDir from the first installed package that this one
        /// updates; later entries are not examined, and no match leaves both unset, which means a
        /// fresh install.
        /// </summary>
        private void CompareInstalledPacakge()
        {
            ShowProgressAction(MSPPackageInstallMgr.INFO_PROCESS_FIND_INSTALLED_PACKAGE);

            var installedPkgs = GetPackagesEnumerator().GetInstalledPackages();
            if (installedPkgs.Count() != 0)
            {
                // find which installed package will be updated
                foreach (var item in installedPkgs)
                {
                    // item.key : package full path
                    // item.value : package id info
                    var pkgFolder = Path.GetDirectoryName(item.Key);
                    // ComparePackage throws instead of returning when a match has a different
                    // vendor or package name, and that stops the whole install.
                    if (ComparePackage(pkgFolder, item.Value))
                    {
                        TargetPackageId = item.Value;
                        TargetPackageDir = pkgFolder;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Whether this is an update is decided from the module profiles of both packages, not from
        /// their names; a match must then also have an identical vendor and package name.
        /// </summary>
        private bool ComparePackage(string targertPkgDir, PackageIdentifyInfo targertPkgInfo)
        {
            var targetModuleDefintion = Path.Combine(targertPkgDir, targertPkgInfo.ModuleProfile);
            var srcModuleDefinition = Path.Combine(SrcPackageDir, SrcPackageId.ModuleProfile);
            if (GetModuleProfileIdentification().IsUpdatePackage(targetModuleDefintion, srcModuleDefinition))
            {
                PackagInfoCheck(targertPkgInfo);
                return true;
            }

            return false;
        }


        private void PackagInfoCheck(PackageIdentifyInfo targetPkgInfo)
        {
            // Ordinal comparison, so VendorA and vendora count as different vendors and the
            // install is refused.
            if (!string.Equals(targetPkgInfo.Vendor, SrcPackageId.Vendor, StringComparison.Ordinal)
                || !string.Equals(targetPkgInfo.PackageName, SrcPackageId.PackageName, StringComparison.Ordinal))
            {
                AddErrorIssue(MSPPackageInstallMgr.ERROR_UPDATEPACKAGE_VENDOR_ERROR,
                    string.Format(MSPPackageInstallMgr.SOLUTION_UPDATEPACKAGE_VENDOR_ERROR, targetPkgInfo.Vendor, targetPkgInfo.PackageName, targetPkgInfo.PackageName));
                throw new MSPPackageException(ErrorIssues);
            }
        }
        #endregion
        #region Private method for Install msp package
        /// <summary>
        /// Must run first: it sets FullPath, SrcPackageDir and, through LoadMSPPackageInfo,
        /// SrcPackageId, which every later step reads.
        /// </summary>
        protected virtual void GetSrcPackage(string fullPath)
        {            
            // Checked before anything is extracted, so no temp folder has been created yet and
            // none needs deleting.
            if (!MSPFileSystem.FileExists(fullPath))
            {
                AddErrorIssue(string.Format(MSPPackageInstallMgr.ERROR_PACKAGE_NOTEXIST, fullPath), string.Format(MSPPackageInstallMgr.SOLUTION_PACKAGE_NOTEXIST, fullPath));
                throw new MSPPackageException(ErrorIssues);
            }

            FullPath = fullPath;
            SetPackageSourceDir();
            // (1) extract .mmsp files at temp directory
            Logger.Info(MSPPackageInstallMgr.INFO_START_EXTRACT);
            ShowProgressAction(MSPPackageInstallMgr.INFO_PROCESS_EXTRACT_PACKAGE);

            // Extract reports failure by returning false, which becomes an issue that points to
            // the log file.
            if (!GetExtractioner().Extract(fullPath, SrcPackageDir))
            {
                AddErrorIssue(MSPPackageInstallMgr.ERROR_EXTRACT_FAILED, MSPPackageInstallMgr.SOLUTION_CHECK_LOGFILE);
                throw new MSPPackageException(ErrorIssues);
            }

            Logger.Info(MSPPackageInstallMgr.INFO_END_EXTRACT);

            // (2) read package information from PackagingConfig.xml
            Logger.Info(MSPPackageInstallMgr.INFO_START_LOADCONFIGFILE);
            // Config problems are already recorded as issues by LoadMSPPackageInfo; only cleanup
            // and the throw happen here.
            if (!LoadMSPPackageInfo())
            {
                this.DeletePackageTempFolder();
                throw new MSPPackageException(ErrorIssues);
            }
            Logger.Info(MSPPackageInstallMgr.INFO_END_LOADCONFIGFILE);
        }

        /// <summary>
        /// Installs help, user manuals and files in that order; only after all three succeed are
        /// the old package's backups discarded and the held package file updated. An
        /// MSPPackageException from any step restores the old package and then cleans backups
        /// before rethrowing; other exception types are not caught here.
        /// </summary>
        protected virtual void InstallMSPPackage(bool isRestoreAll)
        {
            //all files are validate 
            // step 5: installation help package
            try
            {
                this.InstallPackageHelp();
                this.InstallPackageUserManuals();
                this.InstallPackageFile();


                this.CleanPackageBackup(isRestoreAll);
                this.BackupMMSPPackage(isRestoreAll);
            }
            catch (MSPPackageException e)
            {
                // RestorePackage must come before CleanPackageBackup, because the restore works
                // from the backups that the cleanup removes.
                RestorePackage(isRestoreAll);
                CleanPackageBackup(isRestoreAll);
                DeletePackageTempFolder();
                throw e;
            }

            // On success the temp folder is deleted only after the backups and the held package
            // file have been handled.
            DeletePackageTempFolder();
        }

        private void InstallPackageUserManuals()
        {
            // Skipped when the config listed no user manuals, because the list then stays empty
            // from the constructor.
            if (PackageUserManualInfoCollectionList.Count != 0)
            {
                ShowProgressAction(MSPPackageInstallMgr.INFO_PROCESS_INSTALL_USERMANUAL);

                Logger.Info(MSPPackageInstallMgr.INFO_START_INSTALL_USERMANUAL);
                GetUserManualInstaller().Install(SrcPackageId, SrcPackageDir, PackageUserManualInfoCollectionList);
                Logger.Info(MSPPackageInstallMgr.INFO_END_INSTALL_USERMANUAL);
            }
        }

        private void InstallPackageHelp()
        {
            // Skipped when the config listed no help entries; the certificate path may be null
            // here.
            if (SrcPkgHelpInfoList.Count != 0)
            {
                ShowProgressAction(MSPPackageInstallMgr.INFO_PROCESS_INSTALL_HELP);

                Logger.Info(MSPPackageInstallMgr.INFO_START_INSTALL_HELP);

                GetPkgHelpInstaller().Install(SrcPackageDir, SrcPkgHelpInfoList, SrcHelpCertificationPath); 
                Logger.Info(MSPPackageInstallMgr.INFO_END_INSTALL_HELP);
            }
        }

        private void InstallPackageFile()
        {
            // step 6: copy all files included into  MSP package
            Logger.Info(MSPPackageInstallMgr.INFO_START_COPYPACKAGE);
            // Unlike help and manuals, package files are copied on every install, from the
            // extraction folder into TargetPackageDir.
            GetPkgFileMgr().Install(SrcPackageDir, TargetPackageDir);
            Logger.Info(MSPPackageInstallMgr.INFO_END_COPYPACKAGE);
        }
        
        /// <summary>
        /// Drops the held copy of the replaced package, if there is one, then keeps the new package
        /// file unless isRestoreAll is set.
        /// </summary>
        private void BackupMMSPPackage(bool isRestoreAll)
        {
            if (this.TargetPackageId != null)
            {
                GetMMSPPkgHolder().Remove(TargetPackageId); 
            }
            if (!isRestoreAll)
            {
                GetMMSPPkgHolder().Add(FullPath); 
            }
        }

        /// <summary>
        /// Install calls this only for upgrades, so the third argument is true there. The
        /// uninstaller comes from PackagerFactory rather than a virtual factory method, and the
        /// help and user-manual lists it returns are kept for a later restore or backup cleanup.
        /// </summary>
        protected virtual void UninstallMSPPackage(bool isRestoreAll)
        {
            try
            {
                IPackageUninstaller uninstaller = PackagerFactory.GetUninstaller();
                uninstaller.Uninstall(TargetPackageDir, isRestoreAll, TargetPackageId != null, progressAction); 

                TargetPkgHelpInfoList = uninstaller.GetHelpInfo();
                TargetPkgUserManualInfoList = uninstaller.GetUserManualInfo();
            }
            catch (MSPPackageException ex)
            {
                // An uninstall failure deletes the extracted files and rethrows the same exception
                // object.
                DeletePackageTempFolder();
                throw ex;
            }
        }

        /// <summary>
        /// Gets the extraction instance
        /// </summary>
        /// <returns></returns>
        protected virtual IMSPPackageExtraction GetExtractioner()
        {
            // Each factory method returns a new object on every call, so RestorePackage and
            // CleanPackageBackup each use their own help installer instance; overriding a factory
            // method replaces that helper everywhere it is used.
            return new MSPPackageExtraction();
        }

        /// <summary>
        /// Gets the user manual installer
        /// </summary>
        /// <returns></returns>
        protected virtual IUserManualInstaller GetUserManualInstaller()
        {
            return new UserManualInstaller();
        }

        /// <summary>
        /// Gets the configuration file loader
        /// </summary>
        /// <returns></returns>
        protected virtual IMSPPackageConfigFileLoader GetConfigFileLoader()
        {
            return new MSPPackageConfigFileLoader();
        }
        /// <summary>
        /// Gets the instance of IPackageHolder
        /// </summary>
        /// <returns></returns>
        protected virtual IPackageHolder GetPackagesEnumerator()
        {
            return new PackageHolder();
        }

        /// <summary>
        /// Gets the packaging configuration file validation result
        /// </summary>
        /// <returns>Validation issues</returns>
        protected virtual IDictionary<Guid, IEnumerable<ValidationIssue>> GetPackagingConfigValidationIssues()
        {
            // Validates the extracted PackagingConfig.xml without a progress callback; results are
            // keyed by rule identifier, which ValidatePackageConfigFile inspects.
            var packagingValidationRuleSets = new ManifestInstallRuleSet(Path.Combine(SrcPackageDir, CONFIG_FILE_NAME), this.Logger);
            var packagingIssues = PackageValidator.Validate(packagingValidationRuleSets, null);
            return packagingIssues;
        }

        protected virtual IPackageModuleProfileIdentification GetModuleProfileIdentification()
         {
             return new PackageModuleProfileIdentification(Logger);
         }

        /// <summary>
        /// Gets the help installer
        /// </summary>
        /// <returns></returns>
        protected virtual IHelpInstaller GetPkgHelpInstaller()
        {
            return new HelpInstaller ();
        }

        /// <summary>
        /// Gets the file manager
        /// </summary>
        /// <returns></returns>
        protected virtual IPackageFileMgr GetPkgFileMgr()
        {
            return new PackageFileMgr(); 
        }

        /// <summary>
        /// Gets the backup package holder
        /// </summary>
        /// <returns></returns>
        protected virtual IMMSPPackageHolder GetMMSPPkgHolder()
        {
            return new MMSPPackageHolder(); 
        }

        /// <summary>
        /// Does nothing when Install received no feedback callback.
        /// </summary>
        private void ShowProgressAction(string action)
        {
            if (progressAction != null)
            {
                progressAction.Invoke(action);
            }
        }

        #endregion
    }

}
