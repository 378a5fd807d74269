using System.Collections.Generic;
using System.IO;
using HelpViewerRegistration;
using SELDALOR.MSP.PackageToolBase;
using SELDALOR.MSP.Validation.Base;

namespace SELDALOR.MSP.PackageHelpMgr
{
    /// <summary>
    /// Installs and removes the help files of a package with the help viewer, and keeps a backup of
    /// them while a package is upgraded.
    /// </summary>
    public interface IHelpInstaller
    {
        void Install(string srcDir, List<string> helpFiles, string certificationPath);

        void Uninstall(string packageDir, List<string> helpFiles);

        void Backup(string packageDir, List<string> helpFiles);

        void Restore(string packageDir, List<string> helpFiles);

        void CleanBackup(string packageDir, List<string> helpFiles);
    }

    public class HelpInstaller : IHelpInstaller
    {
        private const string HELP_TITLE = "Help";
        private const string BACKUP_FOLDER_NAME = "MSP_HELP_BAK";

        /// <summary>
        /// Registers each help file of the extracted package; a missing file or a refused
        /// registration throws MSPPackageException.
        /// </summary>
        public void Install(string srcDir, List<string> helpFiles, string certificationPath)
        {
            foreach (string helpFile in helpFiles)
            {
                string file = Path.Combine(srcDir, helpFile);
                // Only IOException becomes MSPPackageException; other exceptions pass through
                // unchanged. Files registered before a failure stay registered.
                try
                {
                    HelpLibrary.Install(file, certificationPath);
                }
                catch (IOException ex)
                {
                    throw new MSPPackageException(new List<ValidationIssue>
                    {
                        new ValidationIssue(HELP_TITLE, string.Format("Installing the help file {0} failed: {1}", helpFile, ex.Message), "Check the help files of the package.")
                    });
                }
            }
        }

        public void Uninstall(string packageDir, List<string> helpFiles)
        {
            foreach (string helpFile in helpFiles)
            {
                HelpLibrary.Uninstall(helpFile);
            }
        }

        /// <summary>
        /// Copies the installed package's help files to a backup folder named after the package
        /// folder.
        /// </summary>
        public void Backup(string packageDir, List<string> helpFiles)
        {
            string backupDir = GetBackupDir(packageDir);
            Directory.CreateDirectory(backupDir);
            foreach (string helpFile in helpFiles)
            {
                string file = Path.Combine(packageDir, helpFile);
                // Help files absent from the package folder are skipped without notice.
                if (File.Exists(file))
                {
                    // Backups are flattened to file names, so two help files with the same name in
                    // different subfolders overwrite each other, and an older backup is replaced.
                    File.Copy(file, Path.Combine(backupDir, Path.GetFileName(helpFile)), true);
                }
            }
        }

        public void Restore(string packageDir, List<string> helpFiles)
        {
            string backupDir = GetBackupDir(packageDir);
            foreach (string helpFile in helpFiles)
            {
                string file = Path.Combine(backupDir, Path.GetFileName(helpFile));
                if (File.Exists(file))
                {
                    // Restore registers the backup copies in place with no certification path;
                    // nothing is copied back into the package folder.
                    HelpLibrary.Install(file, null);
                }
            }
        }

        public void CleanBackup(string packageDir, List<string> helpFiles)
        {
            string backupDir = GetBackupDir(packageDir);
            if (Directory.Exists(backupDir))
            {
                // Removes the whole backup folder with its contents.
                Directory.Delete(backupDir, true);
            }
        }

        private static string GetBackupDir(string packageDir)
        {
            string vendorDir = Path.GetDirectoryName(packageDir);
            // Named from the last two folders, so a package folder ...\VendorA\ModX backs up to
            // <temp>\MSP_HELP_BAK\VendorA_ModX.
            return Path.Combine(Path.GetTempPath(), BACKUP_FOLDER_NAME, Path.GetFileName(vendorDir) + "_" + Path.GetFileName(packageDir));
        }
    }
}
