/*
 * Decides whether a package's module profile updates an existing one by comparing the modules
 * loaded from two profile XML files. Each file is loaded as XML and its profile version is read.
 * The loader registered for that version then turns the file into a module list. Every module at
 * targetPath is matched to modules at sourcePath by identity fields chosen by module type, and a
 * match must also share the module revision. Rejections go through ThrowErrorIssue, which logs and
 * throws an MSPPackageException carrying one ValidationIssue, so callers get either a true/false
 * answer or that exception.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using SELDALOR.Logger;
using SELDALOR.MSP.Globalization;
using SELDALOR.MSP.ModuleProfileLoader;
using SELDALOR.MSP.ModuleProfileLoader.Base.ModuleInfoInterface;
using SELDALOR.MSP.PackageToolBase;
using SELDALOR.MSP.Validation.Base;
using SELDALOR.VersionControlFramework;

namespace SELDALOR.MSP.PackageInstallMgr
{
    public class PackageModuleProfileIdentification : IPackageModuleProfileIdentification
    {
        private readonly ICCWLogger Logger;

        public PackageModuleProfileIdentification(ICCWLogger logger)
        {
            this.Logger = logger;
        }

        public bool IsUpdatePackage(string targetPath, string sourcePath)
        {
            IList<IModule> targetModuleList = this.GetModules(targetPath);
            IList<IModule> sourceModuleList = this.GetModules(sourcePath);

            // A source profile without modules is an error, and it is checked before the target
            // count.
            if (sourceModuleList.Count == 0)
            {
                this.ThrowErrorIssue(MSPPackageInstallMgr.ERROR_UPDATEPACKAGE_NONEMODULE, MSPPackageInstallMgr.SOLUTION_UPDATEPACKAGE_NONEMODULE);
            }

            // No target modules means there is nothing to update, so the package counts as not an
            // update.
            if (targetModuleList.Count == 0)
            {
                return false;
            }

            int updateModulesCount = this.FindUpdateModule(targetModuleList, sourceModuleList);

            // None of the target modules has a counterpart, so the package is not treated as an
            // update.
            if (updateModulesCount == 0)
            {
                return false;
            }

            // A partial match is rejected: with 3 target modules and 2 matched this throws, and
            // only 3 of 3 returns true.
            if (updateModulesCount < targetModuleList.Count)
            {
                this.ThrowErrorIssue(MSPPackageInstallMgr.ERROR_UPDATEPACKAGE_IMCOMPATIBILITY_MODULE, 
                    string.Format(MSPPackageInstallMgr.SOLUTION_UPDATEPACKAGE_INCOMPATIBILITY_MODULE, targetPath));
            }

            return true;
        }


        private int FindUpdateModule(IList<IModule> targetModuleList, IList<IModule> sourceModuleList)
        {
            int retVal = 0;
            // Each target module adds at most 1 to the count, so the result never exceeds the
            // target count.
            foreach (IModule targetModule in targetModuleList)
            {
                IEnumerable<IModule> collMdoudles = null;
                // CIP modules match on type, UpModuleID and VendorID, and ST modules on type,
                // VendorID, ProductType and ProductCode. Any other type gets no candidates and is
                // not counted.
                if (targetModule.IdentityInfo.ModuleType == ModuleIdentification.ModuleType.CIPModule)
                {
                    collMdoudles = from moduleInfo in sourceModuleList
                                   where moduleInfo.IdentityInfo.ModuleType == targetModule.IdentityInfo.ModuleType &&
                                         moduleInfo.IdentityInfo.UpModuleID == targetModule.IdentityInfo.UpModuleID &&
                                         moduleInfo.IdentityInfo.VendorID == targetModule.IdentityInfo.VendorID
                                   select moduleInfo;
                }
                else if (targetModule.IdentityInfo.ModuleType == ModuleIdentification.ModuleType.STModule)
                {
                    collMdoudles = from moduleInfo in sourceModuleList
                                   where moduleInfo.IdentityInfo.ModuleType == targetModule.IdentityInfo.ModuleType &&
                                         moduleInfo.IdentityInfo.VendorID == targetModule.IdentityInfo.VendorID &&
                                         moduleInfo.IdentityInfo.ProductType == targetModule.IdentityInfo.ProductType &&
                                         moduleInfo.IdentityInfo.ProductCode == targetModule.IdentityInfo.ProductCode
                                   select moduleInfo;
                }

                // ToList runs the query only to test for a candidate; the query is enumerated
                // again below.
                if (collMdoudles != null && collMdoudles.ToList().Count > 0)
                {
                    IEnumerable<IModule> collMatchedModuels = from moduleInfo in collMdoudles
                                                              where moduleInfo.IdentityInfo.ModuleRevision ==
                                                              targetModule.IdentityInfo.ModuleRevision
                                                              select moduleInfo;

                    // Only the first candidate with an equal revision is needed.
                    IModule orcaleMatchedModule = collMatchedModuels.FirstOrDefault();

                    // Candidates exist but none shares the revision, so the whole check stops with
                    // an exception naming the target's revision and catalog name.
                    if (orcaleMatchedModule == null)
                    {
                        string targetModuleRev = ModuleProfileUtilities.GenerateRevision(targetModule.IdentityInfo.ModuleRevision).ToString();
                        this.ThrowErrorIssue(
                            string.Format(MSPPackageInstallMgr.ERROR_UPDATEPACKAGE_INCOMPATIBILITY_REVISION, targetModuleRev, targetModule.IdentityInfo.CatalogName),
                            string.Format(MSPPackageInstallMgr.SOLUTION_UPDATEPACKAGE_INCOMPATIBILITY_REVISION, targetModuleRev, targetModule.IdentityInfo.CatalogName));
                    }

                    // Reached only for targets that have a candidate with the same revision, since
                    // the branch above throws otherwise.
                    retVal++;
                }
            }

            return retVal;
        }

        private IList<IModule> GetModules(string path)
        {
            XElement moduleProfileRoot = this.LoadModuleProfileRoot(path);
            // The version selects which loader reads the rest of the profile.
            string profileVersion = this.GetModuleProfileVersion(moduleProfileRoot);
            return this.LoadModuleProfile(moduleProfileRoot, profileVersion);
        }

        private XElement LoadModuleProfileRoot(string path)
        {
            // Errors from a missing or malformed file are not caught here and reach the caller of
            // IsUpdatePackage.
            return XElement.Load(path);
        }

        private string GetModuleProfileVersion(XElement moduleProfileRoot)
        {
            return ModuleProfileUtilities.GetProfileFileVersion(this.Logger, moduleProfileRoot);
        }

        private IList<IModule> LoadModuleProfile(XElement moduleProfileRoot, string profileVersion)
        {
            // Loaders come from a shared singleton manager and are looked up by profile version.
            FileLoaderManager fileLoaderManager = MSPModuleProfileLoaderManager.Instance;
            SELDALOR.MSP.ModuleProfileLoader.Base.IModuleProfileLoader profileLoader = fileLoaderManager.GetFileLoader(profileVersion) as SELDALOR.MSP.ModuleProfileLoader.Base.IModuleProfileLoader;

            // ThrowErrorIssue always throws, so the call below is never reached with a null
            // loader.
            if (profileLoader == null)
            {
                this.ThrowErrorIssue(string.Format(MSPPackageInstallMgr.ERROR_UPDATEPACKAGE_IMCOMPATIBILITY_MODULEPROFILE, profileVersion), MSPPackageInstallMgr.SOLUTION_UPDATEPACKAGE_INCOMPATIBILITY_MODULEPROFILE);
            }


            return profileLoader.GetModuleProfiles(moduleProfileRoot);
        }

        private void ThrowErrorIssue(string desc, string solution)
        {
            string title = MSPPackageInstallMgr.INSTALL_ERROR_TITLE;
            ValidationIssue issue = new ValidationIssue(title, desc, solution, ValidationIssueLevel.Error);
            // The exception carries exactly one issue, at Error level.
            List<ValidationIssue> issueList = new List<ValidationIssue>() { issue };

            // Logging is skipped when no logger was passed to the constructor; the throw happens
            // either way.
            if (this.Logger != null)
            {
                this.Logger.ErrorFormat("{0}: {1}", title, desc);
            }
            
            throw new MSPPackageException(issueList);
        }
    }
}
