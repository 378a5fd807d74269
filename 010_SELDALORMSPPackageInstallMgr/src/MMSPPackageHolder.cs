/*
 * Keeps a copy of installed .mmsp packages in a hidden MSP_Packages folder so they can be
 * installed again later. That folder sits under the application data folder named in the
 * local-machine registry. Add copies a package under a name built from the vendor, name and
 * version in its PackagingConfig.xml. Remove deletes the copy whose name FormatPackageName builds
 * from a PackageIdentifyInfo, and RestoreAll installs every stored copy again. The folder path is
 * resolved on first use and cached. File access, installer creation and folder lookup go through
 * virtual methods, so a subclass can replace them.
 */
using System;
using System.Linq;
using System.Text;
using SELDALOR.MSP.PackageToolBase;
using SELDALOR.MSP.Globalization;
using System.IO;
using System.IO.Packaging;
using System.Xml.Linq;
using SELDALOR.Logger;

namespace SELDALOR.MSP.PackageInstallMgr
{
    public class MMSPPackageHolder : IMMSPPackageHolder
    {
        private static readonly string SysRegistrySubKey = "SOFTWARE\\Fenlevio Automation\\CCW\\ACP\\1.1";
        private static readonly string APP_DATAFOLDER = "APPDATAFOLDER";
        private static readonly string MSP_Packages = "MSP_Packages";

        private const string MMSP_FILES = "*.mmsp";
        private const string MMSP_SUFFIX = ".mmsp";
        private const string CONFIG_FILE_NAME = "PackagingConfig.xml";

        /// <summary>
        /// Cached folder path; it stays empty until MMSPPackageDir is first read.
        /// </summary>
        private string mmspPackageDir;

        /// <summary>
        /// Resolves the folder on first read and reuses it afterwards; if the registry lookup
        /// throws, nothing is cached, so the next read tries again.
        /// </summary>
        protected string MMSPPackageDir
        {
            get
            {
                if (string.IsNullOrWhiteSpace(this.mmspPackageDir))
                {
                    this.mmspPackageDir = this.GetMMSPPackageDir();
                }

                return this.mmspPackageDir;
            }
        }

        private ICCWLogger Logger { get; set; }
		
        public MMSPPackageHolder()
        {
            this.Logger = MSPPkgLogger.GetInstallLogger();
        }

        public void Add(string pkgPath)
        {
            try
            {
                // The package's config is read inside the try, so an unreadable package only logs
                // a warning. Example: Vendor V, PackageName P and Version 1.0 give V_P_1.0.mmsp.
                string targetPath = Path.Combine(this.MMSPPackageDir, this.GetBackupFileName(pkgPath));
                // When the given package already is its own stored copy the method returns, since
                // the delete below would otherwise remove the source before copying it.
                if (string.Equals(targetPath, pkgPath))
                {
                    return;
                }

                if (this.GetFileSystem().FileExists(targetPath))
                {
                    this.GetFileSystem().FileDelete(targetPath);
                }

                this.GetFileSystem().CopyFile(pkgPath, targetPath, true);
            }
            catch
            {
                // Any failure is logged and not rethrown, so a failed backup does not stop the
                // caller.
                this.LogError(string.Format(MSPPackageInstallMgr.WARNING_BACKUP_MMSP_FAILED, pkgPath));
            }
        }

        public void Remove(PackageIdentifyInfo pkgInfo)
        {
            // The name must equal what GetBackupFileName built at Add time, so the same vendor,
            // name and version must be given; a missing file is not treated as an error.
            string targetPath = Path.Combine(this.MMSPPackageDir, this.FormatPackageName(pkgInfo.Vendor, pkgInfo.PackageName, pkgInfo.PackageVersion));

            try
            {
                if (this.GetFileSystem().FileExists(targetPath))
                {
                    this.GetFileSystem().FileDelete(targetPath);
                }
            }
            catch
            {
                this.LogError(string.Format(MSPPackageInstallMgr.WARNING_REMOVEBACKUP_MMSP_FAILED, targetPath));
            }
        }

        public void RestoreAll()
        {
            this.Logger.Info(MSPPackageInstallMgr.INFO_START_RESTOREALL);
            // Only files matching *.mmsp in the folder are installed.
            string[] mmspPackges = this.GetFileSystem().SearchFilesByFileName(this.MMSPPackageDir, MMSP_FILES);

            foreach (string pkg in mmspPackges)
            {
                try
                {
                    // Each stored package gets a new installer from the factory; an exception from
                    // one package is dropped so the remaining packages are still installed.
                    this.GetPkgInstaller().Install(pkg, true, null, null);
                }
                catch
                {
                }
            }

            this.Logger.Info(MSPPackageInstallMgr.INFO_END_RESTOREALL);
        }

        protected virtual string GetMMSPPackageDir()
        {
            object strAppDataDirectory = null;
            IMSPRegisterSystem registerSystem = new MSPRegisterSystem();

            // A missing value stops resolution with an MSPPackageException naming the value.
            strAppDataDirectory = registerSystem.GetLocalMachinekeyValue(SysRegistrySubKey, APP_DATAFOLDER);
            if (strAppDataDirectory == null)
            {
                throw new MSPPackageException(string.Format(MSPPackageInstallMgr.ERROR_READ_REGISTERKEY_FAILED, APP_DATAFOLDER));
            }

            // The registry value is cast to string, so a value of another type throws here.
            string mmspPackageDir = Path.Combine((string)strAppDataDirectory, MSP_Packages);
            if (!Directory.Exists(mmspPackageDir))
            {
                this.CreateMMSPPackageDir(mmspPackageDir);
            }

            return mmspPackageDir;
        }

        protected virtual void CreateMMSPPackageDir(string packageDir)
        {
            DirectoryInfo packageD = Directory.CreateDirectory(packageDir);
            // Assigning the attributes replaces them with Hidden alone rather than adding Hidden
            // to the existing set.
            packageD.Attributes = FileAttributes.Hidden;
        }

        /// <summary>
        /// The backup is named after the identity in the package's PackagingConfig.xml, the name
        /// Remove looks for.
        /// </summary>
        private string GetBackupFileName(string pkgPath)
        {
            using (Package package = Package.Open(pkgPath, FileMode.Open, FileAccess.Read))
            {
                // The config part must sit at the package root; GetPart throws if it is absent,
                // and Add catches and logs that.
                PackagePart part = package.GetPart(new Uri("/" + CONFIG_FILE_NAME, UriKind.Relative));
                XElement identifier = XDocument.Load(part.GetStream()).Root.Element("Identifier");
                // A missing Vendor, PackageName or Version element yields null, which
                // StringBuilder appends as nothing; with all three missing the name is __.mmsp.
                return this.FormatPackageName((string)identifier.Element("Vendor"), (string)identifier.Element("PackageName"), (string)identifier.Element("Version"));
            }
        }

        private string FormatPackageName(string vendor, string name, string version)
        {
            StringBuilder strBuilder = new StringBuilder();
            strBuilder.Append(vendor);
            strBuilder.Append("_");
            strBuilder.Append(name);
            strBuilder.Append("_");
            strBuilder.Append(version);
            strBuilder.Append(MMSP_SUFFIX);
            return strBuilder.ToString();
        }

        private void LogError(string desc)
        {
            if (this.Logger != null)
            {
                // Writes the error title followed by the description; nothing is logged when the
                // logger is null.
                this.Logger.ErrorFormat("{0}: {1}", MSPPackageInstallMgr.ENUM_ERROR_TITLE, desc);
            }
        }

        protected virtual IMSPFileSystem GetFileSystem()
        {
            // A new file system object is made on each call.
            return new MSPFileSystem();
        }

        protected virtual IPackageInstaller GetPkgInstaller()
        {
            return PackagerFactory.GetInstaller();
        }

        protected virtual IPackageHolder GetPkgHolder()
        {
            return new PackageHolder();
        }
    }
}
