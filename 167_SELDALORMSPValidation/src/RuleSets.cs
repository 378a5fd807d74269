using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using SELDALOR.Logger;
using SELDALOR.MSP.Validation.Base;
using SELDALOR.ProductVersion;

namespace SELDALOR.MSP.Validation.RuleSet
{
    /// <summary>
    /// The files of an extracted package that the Xaml rules read.
    /// </summary>
    public class XamlPackageInfo
    {
        public string ModuleProfileInfoPath { get; set; }

        /// <summary>
        /// Paths of the resource files; null is read as no files.
        /// </summary>
        public IList<string> ResourceFilePath { get; set; }
    }

    /// <summary>
    /// Rules on the packaging configuration file: every user manual culture must be a known culture.
    /// </summary>
    public class ManifestInstallRuleSet : IRuleSet
    {
        public ManifestInstallRuleSet(string packagingConfigFile, ICCWLogger logger)
        {
            Rules = new List<IValidationRule> { new UserManualGlobalizationRule(packagingConfigFile, logger) };
        }

        public IList<IValidationRule> Rules { get; private set; }
    }

    /// <summary>
    /// Rules checked before a package is installed: its resource files and its module profile must
    /// suit this product. A null product version means the running product's version.
    /// </summary>
    public class XamlInstallRuleSet : IRuleSet
    {
        public XamlInstallRuleSet(XamlPackageInfo packageInfo, Version productVersion, ICCWLogger logger)
        {
            // Version.Parse throws if the running product's version string is not a version.
            Version version = productVersion ?? Version.Parse(CCWProductVersion.GetVersion());
            Rules = new List<IValidationRule>
            {
                new ResourceCompatibilityRule(packageInfo.ResourceFilePath, logger),
                new SdkVersionCompatibilityRule(packageInfo.ModuleProfileInfoPath, version, logger),
            };
        }

        public IList<IValidationRule> Rules { get; private set; }
    }

    /// <summary>
    /// The same rules, checked when an installed package is loaded.
    /// </summary>
    public class XamlPackageLoadRuleSet : XamlInstallRuleSet
    {
        public XamlPackageLoadRuleSet(XamlPackageInfo packageInfo, Version productVersion, ICCWLogger logger)
            : base(packageInfo, productVersion, logger)
        {
        }
    }

    internal abstract class PackageRule : IValidationRule
    {
        private readonly ICCWLogger logger;

        protected PackageRule(Guid id, string title, ICCWLogger logger)
        {
            RuleID = id;
            Title = title;
            this.logger = logger;
        }

        public Guid RuleID { get; private set; }

        protected string Title { get; private set; }

        public abstract IEnumerable<ValidationIssue> Validate();

        /// <summary>
        /// Every issue built here is Error level; a null logger only skips the log line.
        /// </summary>
        protected ValidationIssue Issue(string description, string solution)
        {
            if (logger != null)
            {
                logger.ErrorFormat("{0}: {1}", Title, description);
            }

            return new ValidationIssue(Title, description, solution, ValidationIssueLevel.Error);
        }
    }

    /// <summary>
    /// Each File of each UserManual must name a culture this system knows in CultureName.
    /// </summary>
    internal class UserManualGlobalizationRule : PackageRule
    {
        private readonly string configFile;

        public UserManualGlobalizationRule(string configFile, ICCWLogger logger)
            : base(ValidationRuleGUIDConst.PACKAGE_USERMANUALS_GLOABALIZATION, "User manual culture", logger)
        {
            this.configFile = configFile;
        }

        public override IEnumerable<ValidationIssue> Validate()
        {
            var issues = new List<ValidationIssue>();
            // A missing or malformed config file throws out of Validate rather than becoming an
            // issue. Only the first root child named UserManuals counts, matched on local name so
            // any namespace is ignored.
            XElement manuals = XDocument.Load(configFile).Root.Elements().FirstOrDefault(e => e.Name.LocalName == "UserManuals");
            if (manuals == null)
            {
                // No UserManuals section means nothing to check.
                return issues;
            }

            // Names compare ignoring case, so en-us passes like en-US.
            var known = new HashSet<string>(CultureInfo.GetCultures(CultureTypes.AllCultures).Select(c => c.Name), StringComparer.OrdinalIgnoreCase);
            // Files are grandchildren: each child of UserManuals is a manual, and each of its
            // children is a file.
            foreach (XElement file in manuals.Elements().SelectMany(m => m.Elements()))
            {
                // A missing CultureName is read as empty.
                string culture = (string)file.Attribute("CultureName") ?? string.Empty;
                // The length test rejects an empty name whatever the known set holds.
                if (!known.Contains(culture) || culture.Length == 0)
                {
                    issues.Add(Issue(string.Format("The user manual {0} names the unknown culture '{1}'.", (string)file.Attribute("FileName"), culture),
                        "Use a culture name such as en-US."));
                }
            }

            return issues;
        }
    }

    /// <summary>
    /// Each resource file of the package must exist and be well-formed XML.
    /// </summary>
    internal class ResourceCompatibilityRule : PackageRule
    {
        private readonly IList<string> files;

        public ResourceCompatibilityRule(IList<string> files, ICCWLogger logger)
            : base(ValidationRuleGUIDConst.PKG_RESOURCE_CCW_COMPATIBILITY, "Package resource", logger)
        {
            // A null list is read as empty, so Validate then reports nothing.
            this.files = files ?? new List<string>();
        }

        public override IEnumerable<ValidationIssue> Validate()
        {
            var issues = new List<ValidationIssue>();
            foreach (string file in files)
            {
                try
                {
                    // Only well-formedness is checked; the loaded document is discarded.
                    XDocument.Load(file);
                }
                catch (Exception ex)
                {
                    // Any failure, whether a missing file or bad XML, becomes one issue and the
                    // loop goes on to the next file.
                    issues.Add(Issue(string.Format("The resource file {0} cannot be read: {1}", Path.GetFileName(file), ex.Message),
                        "Add the resource file to the package as well-formed XML."));
                }
            }

            return issues;
        }
    }

    /// <summary>
    /// The module profile must load, and no module type may need a newer product version
    /// (MinCCWVersion) than this product.
    /// </summary>
    internal class SdkVersionCompatibilityRule : PackageRule
    {
        private readonly string profile;
        private readonly Version productVersion;

        public SdkVersionCompatibilityRule(string profile, Version productVersion, ICCWLogger logger)
            : base(ValidationRuleGUIDConst.PKG_SDK_VERSION_CCW_COMPATIBILITY, "Package version", logger)
        {
            this.profile = profile;
            this.productVersion = productVersion;
        }

        public override IEnumerable<ValidationIssue> Validate()
        {
            var issues = new List<ValidationIssue>();
            XElement root;
            try
            {
                root = XElement.Load(profile);
            }
            catch (Exception ex)
            {
                // Without the profile no module type can be checked, so this is the only issue
                // returned.
                issues.Add(Issue(string.Format("The module profile cannot be read: {0}", ex.Message), "Add the module profile to the package."));
                return issues;
            }

            // Only direct children named ModuleType are read, matched on local name.
            foreach (XElement moduleType in root.Elements().Where(e => e.Name.LocalName == "ModuleType"))
            {
                Version minVersion;
                // A missing or unparseable MinCCWVersion is not reported. Unset version parts
                // count as lower, so a profile needing 2.1 fails on product 2.0.5, while 2.0
                // passes on 2.0.0.
                if (Version.TryParse((string)moduleType.Attribute("MinCCWVersion"), out minVersion) && minVersion > productVersion)
                {
                    // Each module type over the product version adds its own issue.
                    issues.Add(Issue(string.Format("The package needs product version {0}; this product is version {1}.", minVersion, productVersion),
                        "Install the package on a newer product version."));
                }
            }

            return issues;
        }
    }
}
