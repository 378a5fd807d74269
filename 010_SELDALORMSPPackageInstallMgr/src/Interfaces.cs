using System;
using System.Collections.Generic;
using SELDALOR.MSP.PackageToolBase;

namespace SELDALOR.MSP.PackageInstallMgr
{
    public interface IPackageInstaller
    {
        void Install(string fullPath, bool isRestoreAll = false, Action<int> progressValidation = null, Action<String> progressFeedBackAction = null);
    }

    public interface IPackageUninstaller
    {
        /// <summary>
        /// Removes the package installed in packageDir. On an update (and not during restore-all)
        /// its help, user manuals and files are backed up first, so the installer can restore them.
        /// </summary>
        void Uninstall(string packageDir, bool isRestoreAll, bool isUpdate, Action<string> progressFeedBackAction);

        /// <summary>
        /// The help files of the package last uninstalled.
        /// </summary>
        List<string> GetHelpInfo();

        /// <summary>
        /// The user manuals of the package last uninstalled.
        /// </summary>
        List<PackageUserManualFileInfoCollection> GetUserManualInfo();
    }

    public interface IPackageHolder
    {
        /// <summary>
        /// The installed packages, keyed by the full path of each installed PackagingConfig.xml.
        /// </summary>
        IDictionary<string, PackageIdentifyInfo> GetInstalledPackages();

        /// <summary>
        /// Uninstalls every installed package.
        /// </summary>
        void CleanAll();
    }

    public interface IMMSPPackageHolder
    {
        void Add(string pkgPath);

        void Remove(PackageIdentifyInfo pkgInfo);

        void RestoreAll();
    }

    public interface IMSPPackageExtraction
    {
        bool Extract(string packageFileFullPath, string targetFullPath);
    }

    public interface IPackageModuleProfileIdentification
    {
        bool IsUpdatePackage(string targetPath, string sourcePath);
    }

    public interface IPackageFileMgr
    {
        void Install(string srcDir, string targetDir);

        void Uninstall(string packageDir);

        void Backup(string packageDir, PackageIdentifyInfo pkgInfo);

        void Restore(string packageDir, PackageIdentifyInfo pkgInfo);

        void CleanBackupPackage(PackageIdentifyInfo pkgInfo);
    }
}
