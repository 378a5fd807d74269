using SELDALOR.MSP.PackageToolBase;
using System.Collections.Generic;

namespace SELDALOR.MSP.UserManualInstallMgr
{
        #region IConfigurationFileParser interface
        /// <summary>
        /// interface for parsing user manual configure file.
        /// </summary>
        public interface IUserManualConfgFileParser
        {
                bool HasTitle(string title, string culture);

                int GetNodeIndex(PackageUserManualFileInfoCollection manualInfo);

                bool ConfigurationFileExist();

                string ConfigFileName { get; }
        }
        #endregion

        #region IUserManualWriter

        /// <summary>
        /// 定义对帮助信息配置文件进行添加，移除操作的接口。
        /// </summary>
        public interface IUserManualConfgFileWriter
        {
                /// <summary>
                /// Adds one manual with all its language entries as the last catalog entry; returns
                /// false on load failure, a null collection or an Invalid type.
                /// </summary>
                bool AppendNewManual(PackageUserManualFileInfoCollection newUserManual, ModuleType type);

                /// <summary>
                /// 从帮助配置文件中移除指定索引指向的帮助文件信息。
                /// </summary>
                /// <param name="index">帮助文件信息所处的索引号。</param>
                /// <returns>true 表示移除成功；false 表示移除失败。</returns>
                bool RemoveManual(int index);
        }
        #endregion

        #region IMSPUserManualInstaller

        /// <summary>
        /// define interface for user manual installing.
        /// </summary>
        public interface IUserManualInstaller
        {

                /// <summary>
                /// Install the user manual with the specified package information.
                /// </summary>
                /// <param name="packageInfo">MSP product identifier information.</param>
                /// <param name="installPath">the product installing path.</param>
                /// <param name="userManualInfoList">the productuser manual list.</param>
                void Install(PackageIdentifyInfo packageInfo,
                                        string installPath,
                                        List<PackageUserManualFileInfoCollection> userManualInfoList);

                /// <summary>
                /// Removes each manual collection of the package; ignoreConfigFile is passed to
                /// every Unregister call.
                /// </summary>
                void Uninstall(PackageIdentifyInfo packageInfo,
                                         string installPath,
                                         List<PackageUserManualFileInfoCollection> userManualInfoList,
                                         bool ignoreConfigFile = false);

                /// <summary>
                /// when installing or upgraing, this method will be calld.
                /// </summary>
                /// <param name="packageInfo">MSP package identifier.</param>
                /// <param name="userManualInfoList">user manual informations.</param>
                void Backup(PackageIdentifyInfo packageInfo, List<PackageUserManualFileInfoCollection> userManualInfoList);

                /// <summary>
                /// Restores manual files from the backup folder, then the config file; does nothing
                /// when the list is null or empty.
                /// </summary>
                void Restore(PackageIdentifyInfo packageInfo, List<PackageUserManualFileInfoCollection> userManualInfoList);

                /// <summary>
                /// Deletes the package's backup copies through its backup manager.
                /// </summary>
                void ClearBackupCopies(PackageIdentifyInfo packageInfo);
        }
        #endregion

        #region IUserManualConfigBackupMgr
        /// <summary>
        /// define methods to manage the config file and the manual file copying.
        /// </summary>
        public interface IUserManualConfigBackupMgr
        {
                /// <summary>
                /// the path to store the backup config files.
                /// </summary>
                string BackupPath { get; }

                /// <summary>
                /// the original config file.
                /// </summary>
                string BackupConfigFile { get; }

                /// <summary>
                /// backup the configfile.
                /// </summary>
                /// <returns></returns>
                bool Backup();

                /// <summary>
                /// restore the config file.
                /// </summary>
                /// <returns></returns>
                bool Restore();

                /// <summary>
                /// clear the backup folder.
                /// </summary>
                /// <returns></returns>
                bool Clear();
        }
        #endregion

        #region IUserManualRegister
        /// <summary>
        /// Handles the manuals of one package; BackupManuals and RestoreManuals take the backup
        /// folder given by the backup manager.
        /// </summary>
        public interface IUserManualRegister
        {
                void Register(PackageUserManualFileInfoCollection userManualInfo);
                void Unregister(PackageUserManualFileInfoCollection userManualInfo,bool ignoreConfigFile = false);
                void BackupManuals(PackageUserManualFileInfoCollection userManualInfo,string backupfolder);
                void RestoreManuals(PackageUserManualFileInfoCollection userManualInfo, string backupfolder);
        }
        #endregion
}
