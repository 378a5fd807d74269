using System.Collections.Generic;
using System.IO;
using SELDALOR.MSP.Globalization;
using SELDALOR.MSP.PackageToolBase;
using SELDALOR.MSP.Validation.Base;

namespace SELDALOR.MSP.PackageInstallMgr
{
    /// <summary>
    /// Finds the packages installed under PRODUCTPATH\ModulesToLoad\Vendor\PackageName, each known
    /// by its PackagingConfig.xml.
    /// </summary>
    public class PackageHolder : IPackageHolder
    {
        private const string CONFIG_FILE_NAME = "PackagingConfig.xml";
        /// <summary>
        /// Subkey under the local machine hive that holds PRODUCTPATH.
        /// </summary>
        private const string SUBKEY_PACKAGETOLOAD = @"SOFTWARE\Fenlevio Automation\CCW\ACP\1.1";
        private const string KEY_PRODUCTPATH = "PRODUCTPATH";
        private const string MODULES_TO_LOAD = "ModulesToLoad";

        /// <summary>
        /// A folder whose config file cannot be read is left out.
        /// </summary>
        public IDictionary<string, PackageIdentifyInfo> GetInstalledPackages()
        {
            // Keys are config file paths. CleanAll takes each package folder back from its key
            // with Path.GetDirectoryName.
            var packages = new Dictionary<string, PackageIdentifyInfo>();
            string modulesDir = GetModulesDirectory();
            // A missing modules folder gives an empty result, but a missing PRODUCTPATH value
            // throws in GetModulesDirectory.
            if (!Directory.Exists(modulesDir))
            {
                return packages;
            }

            IMSPPackageConfigFileLoader loader = new MSPPackageConfigFileLoader();
            // Only two levels are searched: vendor folders, then the package folders inside them.
            foreach (string vendorDir in Directory.GetDirectories(modulesDir))
            {
                foreach (string packageDir in Directory.GetDirectories(vendorDir))
                {
                    string configFile = Path.Combine(packageDir, CONFIG_FILE_NAME);
                    IMSPPackageConfigFileParser parser = loader.GetFileParser(configFile);
                    if (parser == null || !parser.Load(configFile))
                    {
                        continue;
                    }

                    PackageIdentifyInfo info = parser.GetIdentifyInfo();
                    if (info != null)
                    {
                        packages.Add(configFile, info);
                    }
                }
            }

            return packages;
        }

        /// <summary>
        /// Uninstalls every installed package; their backup .mmsp files stay, so -r can reinstall
        /// them.
        /// </summary>
        public void CleanAll()
        {
            IPackageUninstaller uninstaller = PackagerFactory.GetUninstaller();
            foreach (string configFile in GetInstalledPackages().Keys)
            {
                // restoreAll is true and update is false, so nothing is backed up and the .mmsp
                // files are kept.
                uninstaller.Uninstall(Path.GetDirectoryName(configFile), true, false, null);
            }
        }

        private string GetModulesDirectory()
        {
            object productPath = new MSPRegisterSystem().GetLocalMachinekeyValue(SUBKEY_PACKAGETOLOAD, KEY_PRODUCTPATH);
            // An absent value throws MSPPackageException naming both the key and the subkey.
            if (productPath == null)
            {
                var issue = new ValidationIssue(MSPPackageInstallMgr.ENUM_ERROR_TITLE,
                    string.Format(MSPPackageInstallMgr.ERROR_READ_REGISTERKEY_FAILED, KEY_PRODUCTPATH),
                    string.Format(MSPPackageInstallMgr.SOLUTION_READ_PRODUCTPATH_FAILED, KEY_PRODUCTPATH, SUBKEY_PACKAGETOLOAD));
                throw new MSPPackageException(new List<ValidationIssue> { issue });
            }

            return Path.Combine(productPath.ToString(), MODULES_TO_LOAD);
        }
    }
}
