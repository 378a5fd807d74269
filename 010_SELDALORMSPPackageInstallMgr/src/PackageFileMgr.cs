using System;
using System.Collections.Generic;
using System.IO;
using SELDALOR.MSP.Globalization;
using SELDALOR.MSP.PackageToolBase;
using SELDALOR.MSP.Validation.Base;

namespace SELDALOR.MSP.PackageInstallMgr
{
    /// <summary>
    /// Copies a package's files into its install folder, removes them, and keeps a copy of an
    /// installed package in the temp folder while it is upgraded.
    /// </summary>
    public class PackageFileMgr : IPackageFileMgr
    {
        private const string BACKUP_FOLDER_NAME = "MSP_PACKAGE_BAK";

        private IMSPFileSystem MSPFileSystem { get; set; }

        public PackageFileMgr()
        {
            MSPFileSystem = new MSPFileSystem();
        }

        /// <summary>
        /// Any failure is thrown as MSPPackageException, so the installer restores the package it
        /// replaced.
        /// </summary>
        public void Install(string srcDir, string targetDir)
        {
            try
            {
                MSPFileSystem.CopyFolder(srcDir, targetDir);
            }
            catch (Exception ex)
            {
                var issue = new ValidationIssue(MSPPackageInstallMgr.INSTALL_ERROR_TITLE,
                    string.Format(MSPPackageInstallMgr.ERROR_COPY_PACKAGE_FILES, targetDir, ex.Message), MSPPackageInstallMgr.SOLUTION_CHECK_LOGFILE);
                throw new MSPPackageException(new List<ValidationIssue> { issue });
            }
        }

        /// <summary>
        /// Deletes the package folder, and its vendor folder once no package is left in it.
        /// </summary>
        public void Uninstall(string packageDir)
        {
            if (MSPFileSystem.DirectoryExists(packageDir))
            {
                MSPFileSystem.DirectoryDelete(packageDir);
            }

            string vendorDir = Path.GetDirectoryName(packageDir);
            if (Directory.Exists(vendorDir) && Directory.GetFileSystemEntries(vendorDir).Length == 0)
            {
                Directory.Delete(vendorDir);
            }
        }

        public void Backup(string packageDir, PackageIdentifyInfo pkgInfo)
        {
            string backupDir = GetBackupDir(pkgInfo);
            if (MSPFileSystem.DirectoryExists(backupDir))
            {
                MSPFileSystem.DirectoryDelete(backupDir);
            }

            MSPFileSystem.CopyFolder(packageDir, backupDir);
        }

        public void Restore(string packageDir, PackageIdentifyInfo pkgInfo)
        {
            string backupDir = GetBackupDir(pkgInfo);
            if (!MSPFileSystem.DirectoryExists(backupDir))
            {
                return;
            }

            if (MSPFileSystem.DirectoryExists(packageDir))
            {
                MSPFileSystem.DirectoryDelete(packageDir);
            }

            MSPFileSystem.CopyFolder(backupDir, packageDir);
        }

        public void CleanBackupPackage(PackageIdentifyInfo pkgInfo)
        {
            string backupDir = GetBackupDir(pkgInfo);
            if (MSPFileSystem.DirectoryExists(backupDir))
            {
                MSPFileSystem.DirectoryDelete(backupDir);
            }
        }

        /// <summary>
        /// Example: vendor "V", name "P", version "1.0" gives "%TEMP%\MSP_PACKAGE_BAK\V_P_1.0".
        /// </summary>
        private static string GetBackupDir(PackageIdentifyInfo pkgInfo)
        {
            return Path.Combine(Path.GetTempPath(), BACKUP_FOLDER_NAME,
                string.Format("{0}_{1}_{2}", pkgInfo.Vendor, pkgInfo.PackageName, pkgInfo.PackageVersion));
        }
    }
}
