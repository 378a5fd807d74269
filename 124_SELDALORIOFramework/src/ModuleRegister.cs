/*
 * Discovers I/O modules from two kinds of packages on disk and returns them as flat lists. For DLL
 * packages, each assembly found under a folder is loaded, every ConfigPageMgrBase subclass in it
 * is instantiated, and only page managers accepted by the package validator contribute their
 * Modules. For XML packages, folders are kept only if they hold a top-level XML that is a module
 * profile and passes the load rule set, and each such profile becomes a XAMLPageMgr whose Modules
 * are collected. The logger and validator are static and created lazily; failures are logged or
 * reported and the offending file is skipped rather than ending the scan.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml.Linq;
using SELDALOR.ExceptionReporter;
using SELDALOR.Logger;
using SELDALOR.MSP.ModuleProfileLoader;
using SELDALOR.MSP.Validation;
using SELDALOR.MSP.Validation.Base;
using SELDALOR.MSP.Validation.RuleSet;
using SELDALOR.MSP.XamlConfig;
using SELDALOR.MSP.XamlConfig.Base; 
using TorvaZa.ConnectedComponentsWorkbench; 
using SELDALOR.IOFramework.Globalization;
using TorvaZa.ConnectedComponentsWorkbench.CCWUtilities;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
using SELDALOR.MSP.Utilities;

namespace SELDALOR.IOFramework
{
    /// <summary>
    /// ModuleRegister class
    /// </summary>
    internal class ModuleRegister
    {
        #region Fields

        private static CCWLogger logger;
        private static IMSPValidator modulePackageValidator;

        #endregion

        #region Properties
        /// <summary>
        /// Gets the logger.
        /// </summary>
        /// <value>
        /// The logger.
        /// </value>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private static CCWLogger Logger
        {
            // Created on first access and cached; the declaring type of this getter is
            // ModuleRegister, so log entries are tagged with that class.
            get { return logger ?? (logger = CCWLogger.GetLogger(MethodBase.GetCurrentMethod().DeclaringType)); }
        }

        /// <summary>
        /// Gets the module package validator.
        /// </summary>
        /// <value>
        /// The module package validator.
        /// </value>
        private static IMSPValidator ModulePackageValidator
        {
            // One validator is created on first use and reused for every DLL package check in
            // RegisterSingleModule.
            get { return modulePackageValidator ?? (modulePackageValidator = new ModulePackageValidator()); }
        }
        #endregion

        #region Public method

        /// <summary>
        /// Gets dll based modules.
        /// </summary>
        /// <param name="targetFolder">The target folder.</param>
        /// <returns>List of IIOModule for dll based module</returns>
        public static List<IIOModule> GetDLLBasedModule(string targetFolder)
        {
            // A missing folder yields null, while an existing folder with no loadable modules
            // yields an empty list, so callers must handle both results.
            if (!Directory.Exists(targetFolder))
            {
                return null;
            }

            List<IIOModule> dllModules = new List<IIOModule>();
            // Searches all subfolders, so DLLs nested at any depth are each passed to
            // RegisterSingleModule; a DLL that loads but holds no accepted page managers simply
            // adds nothing.
            string[] targetFiles = Directory.GetFiles(targetFolder, "*.dll", SearchOption.AllDirectories);
            if (targetFiles != null)
            {
                foreach (string file in targetFiles)
                {
                    List<IIOModule> modules = RegisterSingleModule(file);
                    if (modules != null && modules.Count > 0)
                    {
                        dllModules.AddRange(modules);
                    }
                }
            }

            return dllModules;
        }

        /// <summary>
        /// Same null-versus-empty contract as the DLL scan, but the unit of work is a folder rather
        /// than a single file.
        /// </summary>
        public static List<IIOModule> GetXMLBasedModule(string targetFolder)
        {
            if (!Directory.Exists(targetFolder))
            {
                return null;
            }

            List<IIOModule> xamlModules = new List<IIOModule>();

            // The recursive XML listing is reduced to distinct folders holding at least one valid
            // module profile; each folder is then rescanned at its top level by
            // RegisterSingleXMLBasedModule.
            string[] targetFiles = Directory.GetFiles(targetFolder, "*.xml", SearchOption.AllDirectories);
            List<string> xmlPaths = GetValidXMLBaseModulePath(targetFiles);

            if (xmlPaths != null)
            {
                foreach (string file in xmlPaths)
                {
                    List<IIOModule> modules = RegisterSingleXMLBasedModule(file);
                    if (modules != null && modules.Count > 0)
                    {
                        xamlModules.AddRange(modules);
                    }
                }
            }

            return xamlModules;
        }

        /// <summary>
        /// Returns folder paths, not file paths. Example: a.xml and b.xml in the same folder cause
        /// one GetModuleProfileFile call, because the folder is recorded in chkPath after the first
        /// visit whether or not it qualified.
        /// </summary>
        private static List<string> GetValidXMLBaseModulePath(string[] modulePaths)
        {
            List<string> path = new List<string>();
            List<string> chkPath = new List<string>();
            
            foreach (string file in modulePaths)
            {
                string folderPath = Path.GetDirectoryName(file);

                if (!chkPath.Contains(folderPath))
                {
                    List<string> moduleFiles = GetModuleProfileFile(folderPath);
                    
                    if (moduleFiles != null && moduleFiles.Any())
                    {
                        path.Add(folderPath);
                    }

                    chkPath.Add(folderPath);
                }
            }

            return path;
        }

        /// <summary>
        /// Looks for a DLL by bare file name in every immediate subfolder of the working
        /// directory's parent, skipping any folder named INSTALL in any letter case. Only the top
        /// level of each subfolder is searched and the first case-insensitive name match wins.
        /// Example: with working directory App\Bin and name Foo.dll, App\Bin\foo.dll or
        /// App\Mods\FOO.DLL would match, whichever folder is enumerated first.
        /// </summary>
        private static bool FindModulePath(string moduleName, out string modulePath)
        {
            bool isFound = false;
            modulePath = string.Empty;

            DirectoryInfo directory = new DirectoryInfo(Directory.GetCurrentDirectory());            
            string moduleFolderPath = directory.Parent.FullName;
            DirectoryInfo moduleFolder = new DirectoryInfo(moduleFolderPath);
            DirectoryInfo[] subModuleFolders = moduleFolder.GetDirectories();
            foreach (DirectoryInfo subModuleFolder in subModuleFolders)
            {
                if (String.Equals( subModuleFolder.Name, "INSTALL", StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                string subModuleFolderPath = subModuleFolder.FullName;
                string[] dllFiles = Directory.GetFiles(subModuleFolderPath, "*.dll");
                foreach (string dllFile in dllFiles)
                {
                    // The text after the last backslash is the file name compared; modulePath
                    // stays empty when nothing matches.
                    int Index = dllFile.LastIndexOf("\\");
                    if (string.Equals(dllFile.Substring(Index + 1), moduleName, StringComparison.OrdinalIgnoreCase))
                    {
                        modulePath = dllFile;
                        return isFound = true;
                    }
                }
            }

            return isFound;
        }

        /// <summary>
        /// Gets the page mgr class objs.
        /// </summary>
        /// <param name="assembly">The assembly.</param>
        public static List<Type> GetPageMgrClassObjs( Assembly assembly)
        {
            // Collects every type in the assembly deriving from ConfigPageMgrBase at any depth of
            // inheritance. A null assembly gives an empty list; if some types fail to load,
            // GetTypes throws before the loop starts, so the exception is logged and an empty list
            // is returned.
            List<Type> types = new List<Type>();
            if (assembly != null)
            {
                try
                {
                    foreach (Type type in assembly.GetTypes())
                    {
                        if (type.IsSubclassOf(typeof(ConfigPageMgrBase)))
                        {
                            types.Add(type);
                        }
                    }
                }
                catch (ReflectionTypeLoadException ex)
                {
                    Logger.ErrorFormat(ex.Message);
                }
            }

            return types;
        }

        /// <summary>
        /// Gets the page MGR class obj.
        /// </summary>
        /// <param name="assembly">The assembly.</param>
        /// <param name="upModuleID">The up module ID.</param>
        /// <param name="vendorID">The vendor ID.</param>
        /// <param name="prodType">Type of the prod.</param>
        /// <param name="prodCode">The prod code.</param>
        /// <param name="revision">The revision.</param>
        public static IModuleConfigPageMgr GetPageMgrClassObj(Assembly assembly, UInt16? upModuleID, UInt16 vendorID, UInt16 prodType, UInt16 prodCode, UInt16 revision)
        {
            // Instantiates candidates in the order the assembly reports them and returns the first
            // that matches; a construction failure is logged and the next type is tried. Null
            // means no type matched or none could be created.
            List<Type> pageTypes = GetPageMgrClassObjs(assembly);
            if (pageTypes != null && pageTypes.Count > 0)
            {
                foreach (Type type in pageTypes)
                {
                    try
                    {
                        IModuleConfigPageMgr mgr = (IModuleConfigPageMgr)Activator.CreateInstance(type);
                        if (IsModuleConfigPageMgrMatched(mgr, upModuleID, vendorID, prodType, prodCode, revision))
                        {
                            return mgr;
                        }
                    }
                    catch
                    {
                        Logger.ErrorFormat("Failed to created instance of {0}", type.Name);
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Two ways to match. First, by physical module ID: both IDs must be present, the manager's
        /// must not be the invalid marker, and ID, vendor and revision must all be equal. Otherwise
        /// vendor, product type and product code must all be equal, with revision ignored. Example:
        /// a manager with no UpModuleID, vendor 1, type 10, code 5 matches a request for vendor 1,
        /// type 10, code 5 at any revision.
        /// </summary>
        private static bool IsModuleConfigPageMgrMatched(IModuleConfigPageMgr pageMgrObj, UInt16? upModuleID, UInt16 vendorID, UInt16 prodType, UInt16 prodCode, UInt16 revision)
        {
            if (pageMgrObj != null)
            { 
                if (pageMgrObj.UpModuleID != null && upModuleID != null 
                    && pageMgrObj.UpModuleID != PPICDConstants.ModulePhysicalID_INVALID
                    && pageMgrObj.UpModuleID == upModuleID && pageMgrObj.VendorID == vendorID && pageMgrObj.Revision == revision)
                {
                    return true;
                }

                if (pageMgrObj.VendorID == vendorID && pageMgrObj.ProdType == prodType && pageMgrObj.ProdCode == prodCode)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Registers the module dll.
        /// </summary>
        /// <param name="moduleName">The module path.</param>
        private static List<IIOModule> RegisterSingleModule(string moduleName)
        {
            string errorString = string.Empty;
            List<IIOModule> newModules = new List<IIOModule>();

            // A name with no backslash is treated as a bare file name and resolved through
            // FindModulePath; if it is not found, the name is used unchanged and loading then
            // fails unless it resolves from the working directory.
            if (moduleName.IndexOf("\\") <= -1)
            {

                string modulePath = string.Empty;
                bool isFound = FindModulePath(moduleName, out modulePath);

                if (isFound)
                {
                    moduleName = modulePath;                    
                }
            }

            // An unloadable assembly gives an empty list, not null, with the reason written to the
            // console as well as the log.
            Assembly asmb = LoadModuleControlAssembly(moduleName, ref errorString);

            if (asmb == null)
            {
                Console.WriteLine(errorString);
                return newModules;
            }

            try
            {
                List<Type> pageTypes = GetPageMgrClassObjs(asmb);
                if (pageTypes != null && pageTypes.Count > 0)
                {
                    foreach (Type type in pageTypes)
                    {
                        if (!(type.IsSubclassOf(typeof(ConfigPageMgrBase))))
                        {
                            continue;
                        }

                        object obj = null;
                        // Each page manager is constructed on its own, so one failing constructor,
                        // including a missing dependency file, only skips that type.
                        try
                        {
                            obj = Activator.CreateInstance(type);
                        }
                        catch (FileNotFoundException ex)
                        {
                            Logger.ErrorFormat(ex.Message);
                            continue;
                        }
                        catch (Exception ex)
                        {
                            Logger.ErrorFormat(ex.Message);
                            continue;
                        }

                        if (obj != null)
                        {
                            // Only page managers the package validator accepts contribute modules;
                            // rejected ones are logged with the object's ToString text and
                            // dropped.
                            if (!ModulePackageValidator.Validate(obj as IModuleConfigPageMgr))
                            {
                                Logger.ErrorFormat("Module package {0} is rejected to load into CCW : Unauthenticated package", obj.ToString());
                            }
                            else
                            {
                                IModuleConfigPageMgr pageMgr = obj as IModuleConfigPageMgr;
                                newModules.AddRange(pageMgr.Modules);
                            }
                        }
                    }
                }            
            }
            catch (ReflectionTypeLoadException ex)
            {
                Logger.ErrorFormat(ex.Message);
            }

            return newModules;
        }

        /// <summary>
        /// Takes a folder path from GetValidXMLBaseModulePath. Null comes back for an empty path or
        /// a folder with no valid profiles; otherwise each profile gets its own XAMLPageMgr and the
        /// Modules of every one that builds are collected.
        /// </summary>
        private static List<IIOModule> RegisterSingleXMLBasedModule(string filePath)
        {
            if (string.IsNullOrEmpty(filePath))
            {
                return null;
            }

            List<IIOModule> newModules = new List<IIOModule>();

            List<string> xmlPaths = GetModuleProfileFile(filePath);

            if (xmlPaths == null || !xmlPaths.Any())
            {
                return null;
            }

            foreach (string xmlPath in xmlPaths)
            {
                IModuleConfigPageMgr pageMgr = null;
                // Only the profile path is supplied; the other two constructor arguments are null.
                // A failure clears the MSP output window before reporting, other exceptions are
                // wrapped in a CCWException so the reporter always gets that type, and the loop
                // goes on with the next profile.
                try
                {
                    pageMgr = new XAMLPageMgr(xmlPath, null, null);
                    newModules.AddRange(pageMgr.Modules);
                }
                catch (CCWException ex)
                {
                    MessageReporter.Instance.ClearWindow(Resource.MSPFeatureTitle);
                    MSPExceptionReporter.Instance.Report(string.Empty, ex);
                }
                catch (Exception ex)
                {
                    MessageReporter.Instance.ClearWindow(Resource.MSPFeatureTitle);
                    CCWException newException = new CCWException(Resource.UnexpectedMessgae, ex);
                    MSPExceptionReporter.Instance.Report(string.Empty, newException);
                }
            }

            return newModules;
        }

        /// <summary>
        /// Checks only the top level of the folder. A file is kept when it parses as XML, is
        /// recognized as a module profile and passes ValidateModuleProfile; any exception along the
        /// way drops just that file. Validation also reports its issues to the message window as a
        /// side effect.
        /// </summary>
        private static List<string> GetModuleProfileFile(string filePath)
        {
            if (string.IsNullOrEmpty(filePath))
            { return null; }

            List<string> paths = new List<string>();

            string[] targetFiles = Directory.GetFiles(filePath, "*.xml", SearchOption.TopDirectoryOnly);
            foreach (string file in targetFiles)
            {
                try
                {
                    XElement element = XElement.Load(file);
                    if (!ModuleProfileUtilities.IsModuleProfile(logger, element))
                    {
                        continue;
                    }

                    if (!ValidateModuleProfile(file))
                    {
                        continue;
                    }
                    
                }
                catch (Exception)
                {
                    //// any exception, simply ignore this file.
                    continue;
                }
                
                paths.Add(file);
            }

            return paths;
        }

        /// <summary>
        /// Builds the package info from the profile path and the resource files of its folder, runs
        /// the XAML load rule set, and returns true only when it produces no issues. Issues are
        /// reported to the message window; an exception during validation is reported as one error
        /// naming the file, and the result is false.
        /// </summary>
        private static bool ValidateModuleProfile(string filePath)
        {
            XamlPackageInfo info = new XamlPackageInfo { ModuleProfileInfoPath = filePath, ResourceFilePath = GetResourceFilePath(filePath) };

            IRuleSet loadRuleSet = new XamlPackageLoadRuleSet(info, null, Logger);

            try
            {
                var validationIssues = PackageValidator.Validate(loadRuleSet, null); 

                if (validationIssues.Any())
                {
                    MessageReporter.Instance.Report(Resource.MSPFeatureTitle, FormatOutputMessage(validationIssues));
                } 

                return !validationIssues.Any();
            }
            catch (Exception ex)
            {
                List<OutputMessage> tempMessages = new List<OutputMessage>
                {
                    new OutputMessage(string.Format(Resource.MSPFailedToLoadMSPPackage, filePath, ex.Message), MessageType.Error)
                };

                MessageReporter.Instance.Report(Resource.MSPFeatureTitle, tempMessages);
            }

            return false; 
        }

        /// <summary>
        /// Null for a blank path or when the package resource loader has no manager for the
        /// profile's folder; otherwise a new list holding that manager's resource files.
        /// </summary>
        private static IList<string> GetResourceFilePath(string moduleProfilePath)
        {
            if (string.IsNullOrWhiteSpace(moduleProfilePath))
            {
                return null;
            }

            string parentPath = Path.GetDirectoryName(moduleProfilePath);

            IPkgResMgr mgr = PkgResLoaderMgr.Instance.GetPackageResMgr(parentPath);

            if (mgr == null)
            {
                return null;
            }

            return mgr.ResourceFiles.ToList();
        }

        /// <summary>
        /// Flattens the issues under every key into one list, one message per issue, each holding
        /// the issue description followed by a newline.
        /// </summary>
        private static IEnumerable<OutputMessage> FormatOutputMessage(IDictionary<Guid, IEnumerable<ValidationIssue>> validationIssues)
        {
            List<OutputMessage> info = new List<OutputMessage>();

            foreach (List<ValidationIssue> issues in validationIssues.Select(validationIssue => validationIssue.Value.ToList()))
            {
                foreach (ValidationIssue validationIssue in issues)
                {
                    MessageType messageType = Convert2MessageType(validationIssue.Level);
                    StringBuilder message = new StringBuilder();
                    message.Append(validationIssue.Description);
                    message.Append(Environment.NewLine);
                    info.Add(
                        new OutputMessage(message.ToString(), messageType));
                }
            }

            return info;
        }

        private static MessageType Convert2MessageType(ValidationIssueLevel level)
        {
            switch (level)
            {
                case ValidationIssueLevel.Error:
                    return MessageType.Info;

                case ValidationIssueLevel.Critical:
                    return MessageType.Warning;

                default:
                    return MessageType.Warning;
            }
        }

        /// <summary>
        /// Loads the module control assembly.
        /// </summary>
        /// <param name="pathName">The path name of the assembly</param>
        /// <returns>An object represents the loaded module assembly</returns>
        public static Assembly LoadModuleControlAssembly(string pathName, ref string errStr)
        {
            // Returns null and sets errStr when the file does not exist or Assembly.LoadFrom
            // throws; on success errStr is left as passed in. FileInfo resolves a relative name
            // against the working directory.
            FileInfo assmblyPath = new FileInfo(pathName);
            if (!assmblyPath.Exists)
            {
                errStr = string.Format("{0} does not exist", pathName);
                Logger.ErrorFormat(errStr);
                return null;
            }

            try
            {
                return Assembly.LoadFrom(pathName);
            }
            catch
            {
                errStr = string.Format("Failed to load module support package:{0}", pathName);
                Logger.ErrorFormat(errStr);
                return null;
            }
        }
        #endregion
    }
}
