/*
 * Carries out user manual install, uninstall, backup, restore and cleanup for one package. Each
 * manual collection is handed to a UserManualRegister, and each config-file step to the backup
 * manager from ManualsConfigFileMgr. Install and Uninstall throw an MSPPackageException when
 * arguments are missing and do nothing for an empty list. Backup copies the config file and then
 * the manual files into the manager's BackupPath. Restore copies the manuals back and then the
 * config file. ClearBackupCopies empties the backup folder. The same package info gives the same
 * backup file names across these calls.
 */
using SELDALOR.Logger;
using SELDALOR.MSP.Globalization;
using SELDALOR.MSP.PackageToolBase;
using SELDALOR.MSP.Validation.Base;
using System.Collections.Generic;

namespace SELDALOR.MSP.UserManualInstallMgr
{
        public class UserManualInstaller : IUserManualInstaller
        {
                /// <summary>
                /// Backing field for Logger; it stays null until the property is first read.
                /// </summary>
                protected ICCWLogger logger;

                /// <summary>
                /// Creates the logger on first read via MSPPkgLogger.GetLogger; the setter can
                /// supply one instead, which is then returned without creating another.
                /// </summary>
                protected ICCWLogger Logger
                {
                        get
                        {
                                if (this.logger == null)
                                {
                                        this.logger = MSPPkgLogger.GetLogger();
                                }
                                return this.logger;
                        }
                        set { this.logger = value; }
                }

                #region interface impl

                public void Install(PackageIdentifyInfo packageInfo,
                                                                string installPath,
                                                                List<PackageUserManualFileInfoCollection> userManualInfoList)
                {
                        //if the paramers is invalid. 
                        if (packageInfo == null || string.IsNullOrWhiteSpace(installPath) || userManualInfoList == null)
                        {
                                // A single validation issue with the register/unregister error
                                // texts covers a null package, a blank install path and a null
                                // list alike.
                                List<ValidationIssue> issues = new List<ValidationIssue>();
                                issues.Add(new ValidationIssue(MSPUserManualResource.UserManualTitle,
                                        MSPUserManualResource.RegistUnregistErrorDes,
                                        MSPUserManualResource.RegistUnregistErrorSln));
                                throw new MSPPackageException(issues);
                        }

                        //if the paramers is empty.
                        if (userManualInfoList.Count == 0)
                        {
                                // An empty list is not an error; no register is created and
                                // nothing is touched.
                                return;
                        }

                        // One register per call, bound to this package and install path, handles
                        // every collection in list order.
                        IUserManualRegister reg = new UserManualRegister(packageInfo, installPath);

                        foreach (PackageUserManualFileInfoCollection manualInfo in userManualInfoList)
                        {
                                reg.Register(manualInfo);
                        }
                }

                /// <summary>
                /// Same checks and flow as Install, with ignoreConfigFile passed to each Unregister
                /// call.
                /// </summary>
                public void Uninstall(PackageIdentifyInfo packageInfo,
                                                                 string installPath,
                                                                 List<PackageUserManualFileInfoCollection> userManualInfoList,
                                                                 bool ignoreConfigFile = false)
                {
                        //if the paramers is invalid. 
                        if (packageInfo == null || string.IsNullOrWhiteSpace(installPath) || userManualInfoList == null)
                        {
                                List<ValidationIssue> issues = new List<ValidationIssue>();
                                issues.Add(new ValidationIssue(MSPUserManualResource.UserManualTitle,
                                        MSPUserManualResource.RegistUnregistErrorDes,
                                        MSPUserManualResource.RegistUnregistErrorSln));
                                throw new MSPPackageException(issues);
                        }

                        //if the paramers is empty.
                        if (userManualInfoList.Count == 0)
                        {
                                return;
                        }

                        IUserManualRegister reg = new UserManualRegister(packageInfo, installPath);

                        foreach (PackageUserManualFileInfoCollection manualInfo in userManualInfoList)
                        {
                                // Collections are processed in list order; an exception from one
                                // stops the rest from being unregistered.
                                reg.Unregister(manualInfo, ignoreConfigFile);
                        }
                }

                #region Backup,restore Backup methods.

                /// <summary>
                /// when installing or upgraing, this method will be calld.
                /// </summary>
                /// <param name="packageInfo">MSP package identifier.</param>
                /// <param name="userManualInfoList">user manual informations.</param>
                public void Backup(PackageIdentifyInfo packageInfo, List<PackageUserManualFileInfoCollection> userManualInfoList)
                {
                        //get the backup mgr
                        IUserManualConfigBackupMgr backupMgr = ManualsConfigFileMgr.GetBackupMgr(packageInfo);

                        // first, backup the config file.
                        if( !backupMgr.Backup())
                        {
                                // If the config file can't be backed up, no manual files are
                                // copied either, so the backup folder never holds manuals without
                                // a config copy from this call.
                                return;
                        }

                        //if the paramers is invalid. 
                        if (packageInfo == null || userManualInfoList == null || userManualInfoList.Count == 0)
                        {
                                // These checks come after the config backup, so the config file is
                                // still backed up when the manual list is null or empty.
                                return;
                        }

                        //then backup the manual files.
                        IUserManualRegister reg = new UserManualRegister(packageInfo, null);

                        // Manual files go into the same BackupPath the manager uses, which Restore
                        // reads back from.
                        foreach (PackageUserManualFileInfoCollection manualInfo in userManualInfoList)
                        {
                                reg.BackupManuals(manualInfo,backupMgr.BackupPath);
                        }

                }

                public void Restore(PackageIdentifyInfo packageInfo, List<PackageUserManualFileInfoCollection> userManualInfoList)
                {
                        // Built from the same package info as in Backup, so it points at the same
                        // backup file names and folder.
                        IUserManualConfigBackupMgr backupMgr = ManualsConfigFileMgr.GetBackupMgr(packageInfo);

                        //if the paramers is invalid. 
                        if (packageInfo == null || userManualInfoList == null || userManualInfoList.Count == 0)
                        {
                                // Returning here also skips the config file restore at the end, so
                                // with an empty or null list nothing is restored.
                                return;
                        }

                        // No install path is given; the register works only with the backup folder
                        // for these calls.
                        IUserManualRegister reg = new UserManualRegister(packageInfo, null);

                        foreach (PackageUserManualFileInfoCollection manualInfo in userManualInfoList)
                        {
                                reg.RestoreManuals(manualInfo, backupMgr.BackupPath);
                        }

                        // The config file is put back only after all manual files are restored;
                        // its bool result is not checked.
                        backupMgr.Restore();
                }

                public void ClearBackupCopies(PackageIdentifyInfo packageInfo)
                {
                        IUserManualConfigBackupMgr backupMgr = ManualsConfigFileMgr.GetBackupMgr(packageInfo);
                        // Removes the backup copies made by Backup for this package; the bool
                        // result is not checked.
                        backupMgr.Clear();
                }
                #endregion

                #endregion

        }
}
