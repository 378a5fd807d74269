/*
 * Keeps a copy of the manual configuration file in a backup folder and can copy it back or delete
 * it. The constructor resolves the live path through the base class. It places the folder
 * MSP_USER_MANUAL_BAK under the directory that GetDirectoryParent returns for that path, and the
 * backup file name inside that folder. If the registry value is missing, both backup properties
 * stay null and Backup, Restore and Clear return false without touching disk. Restore and Clear
 * act on the copy that Backup made. Their failures are logged and reported as false rather than
 * thrown.
 */
using System;
using System.IO;
using SELDALOR.Logger;
using SELDALOR.MSP.PackageToolBase;

namespace SELDALOR.MSP.UserManualInstallMgr
{
    public class UserManualConfigBackupMgr: UserManualConfgFileBase, IUserManualConfigBackupMgr
    {
        private const string BACKUP_FOLDER_NAME = "MSP_USER_MANUAL_BAK";
        #region Properties
        public string BackupPath { get; private set; }
        public string BackupConfigFile { get; private set; }

        protected ICCWLogger logger;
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
        /// originalConfig is the live file name joined with the registry folder; backupConfig is
        /// only a file name placed inside BackupPath.
        /// </summary>
        public UserManualConfigBackupMgr(string originalConfig, string backupConfig)
            : base(originalConfig)
        {
            SetSysManualConfgFilePath();

            if (!string.IsNullOrWhiteSpace(SysUserManualConfigFile))
            {
                BackupPath = Path.Combine(MspIOSystem.GetDirectoryParent(SysUserManualConfigFile), BACKUP_FOLDER_NAME);
                BackupConfigFile = Path.Combine(BackupPath, backupConfig);
                Logger.InfoFormat("Initialize user manual backup configuration file successfully: {0}",
                                  BackupConfigFile);
            }
        }

        public bool Backup()
        {
            if (null != BackupConfigFile)
            {
                try
                {
                    if (!MspIOSystem.DirectoryExists(BackupPath))
                    {
                        MspIOSystem.DirectoryCreate(BackupPath);
                    }

                    // Overwrite is on, so a repeated backup replaces the earlier copy. A missing
                    // source file throws, which is logged and returned as false.
                    MspIOSystem.CopyFile(SysUserManualConfigFile, BackupConfigFile, true);
                    return true;
                }
                catch (Exception ex)
                {
                    Logger.ErrorFormat("Exception occurs when doing backup: {0}", ex.Message);
                }
            }

            return false;
        }

        public bool Restore()
        {
            if (null != BackupConfigFile)
            {
                try
                {
                    // The backup copy is kept, so Restore can be repeated until Clear runs.
                    MspIOSystem.CopyFile(BackupConfigFile, SysUserManualConfigFile, true);
                    return true;
                }
                catch (Exception ex)
                {
                    Logger.ErrorFormat("Exception occurs when restoring: {0}", ex.Message);
                }
            }

            return false;
        }

        public bool Clear()
        {
            if (null != BackupConfigFile)
            {
                try
                {
                    MspIOSystem.FileDelete(BackupConfigFile);
                    // If deleting the file throws, the folder is left in place and false is
                    // returned.
                    MspIOSystem.DirectoryDelete(BackupPath);
                    return true;
                }
                catch (Exception ex)
                {
                    Logger.ErrorFormat("Exception occurs when doing clear: {0}", ex.Message);
                }
            }

            return false;
        }
    }
}
