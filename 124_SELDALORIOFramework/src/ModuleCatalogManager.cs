using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Drawing;
using System.IO;

using SELDALOR.DataAccessor;
using System.Resources;
using log4net;
using SELDALOR.IOFramework.Globalization;

namespace SELDALOR.IOFramework
{
    /// <summary>
    /// Class ModuleCatalogManager holds all the DLL and ASSEMBLY IO Modules.
    /// </summary>
    internal class ModuleCatalogManager : IModuleCatalogManager
    {
        /// <summary>
        /// Logger
        /// </summary>
        static ILog logger_
            = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// All modules.
        /// </summary>
        private List<IIOModule> allModules;

        /// <summary>
        /// MSP registered modules.
        /// </summary>
        private List<IIOModule> mspFrameworkModules;

        /// <summary>
        /// Method to create a single instance through property.
        /// </summary>
        /// <value>The instance.</value>
        internal static IModuleCatalogManager Instance { get; private set; }

        /// <summary>
        /// Static constructor
        /// </summary>
        static ModuleCatalogManager()
        {
            // The static constructor builds the single instance once, on first use of the type,
            // and the runtime makes that thread-safe. Any load failure is only logged by the
            // constructor, so Instance always exists, possibly with partial data.
            Instance = new ModuleCatalogManager();
        }

        /// <summary>
        /// Constructor
        /// </summary>
        private ModuleCatalogManager()
        {
            // Any exception leaves the lists as far as they were built, possibly null, and is only
            // logged. Every lookup therefore checks allModules for null.
            try
            {
                // The framework modules come first in allModules and are kept separately for
                // GetIOFrameworkModules.
                this.mspFrameworkModules = GetMSPFrameworkModules();
                this.allModules = new List<IIOModule>();

                if (null != this.mspFrameworkModules)
                {
                    this.allModules.AddRange(this.mspFrameworkModules);
                }

                List<IIOModule> upModules = GetExistingUPModules();
                if (null != upModules)
                {
                    this.allModules.AddRange(upModules);
                }

                // Sort the module
                this.allModules.Sort((x, y) => x.CompareTo(y));
                // This sort runs after the null check above. If mspFrameworkModules were null, the
                // NullReferenceException would be caught by the handler below.
                this.mspFrameworkModules.Sort((x, y) => x.CompareTo(y));

            }
            catch (Exception ex)
            {
                // Only the message is logged; the stack trace is dropped.
                logger_.Fatal(ex.Message);
            }
        }

        /// <summary>
        /// Gets the ups the modules.
        /// </summary>
        /// <returns></returns>
        private List<IIOModule> GetExistingUPModules()
        {
            IModuleCatalogParser mcParser =
                GetUPModuleCatalogParser();


            // A null parser throws here; the constructor catches it.
            List<IIOModule> modules = mcParser.GetModules();

            return modules;
        }

        /// <summary>
        /// Gets the MSP Framework modules.
        /// </summary>
        /// <returns></returns>   
        private List<IIOModule> GetMSPFrameworkModules()
        {
            IModuleCatalogParser mcParser =
                GetDllModuleCatalogParser();

            // The DLL modules are added before the XAML ones, so on later LastOrDefault lookups
            // among equal matches, XAML entries come later in the list and win.
            List<IIOModule> dllModules = mcParser.GetModules();

            mcParser = GetXAMLModuleCatalogParser();

            List<IIOModule> xamlModules = mcParser.GetModules();

            // A null result from either parser is skipped, so the returned list is never null.
            List<IIOModule> mspModules = new List<IIOModule>();
            if (null != dllModules)
            {
                mspModules.AddRange(dllModules);
            }

            if (null != xamlModules)
            {
                mspModules.AddRange(xamlModules);
            }

            return mspModules;
        }

        /// <summary>
        /// Get the catalog from dll.
        /// </summary>
        /// <returns></returns>
        protected virtual IModuleCatalogParser GetDllModuleCatalogParser()
        {
            // This method is virtual so a subclass can supply a different parser.
            return CatalogParserFactory.GetDllModuleCatalogParser();
        }

        /// <summary>
        /// Get xaml module catalog parser.
        /// </summary>
        /// <returns></returns>
        protected virtual IModuleCatalogParser GetXAMLModuleCatalogParser()
        {
            return CatalogParserFactory.GetXAMLModuleCatalogParser();
        }

        /// <summary>
        /// Get UP Framework modules.
        /// </summary>
        /// <returns></returns>    
        protected virtual IModuleCatalogParser GetUPModuleCatalogParser()
        {
            // The UP catalog comes from the TDB parser.
            return CatalogParserFactory.GetTDBModuleCatalogParser();
        }

        /// <summary>
        /// Gets a copy of the matching module, preferring its default revision.
        /// </summary>
        /// <param name="upModuleID">The up module ID.</param>
        /// <param name="vendorID">The vendor ID.</param>
        /// <param name="prodType">Type of the prod.</param>
        /// <param name="prodCode">The prod code.</param>
        /// <returns>The module copy, or null if none matches.</returns>
        protected IIOModule GetIOModule(ushort? upModuleID, ushort vendorID, ushort prodType, ushort prodCode)
        {
            IIOModule retModule = null;

            if (null != this.allModules
                && this.allModules.Count > 0)
            {
                // With upModuleID set and nonzero, modules match on UP ID plus vendor; otherwise they match on
                // vendor, product type and product code. Among matches, the last default revision
                // in sorted order is taken.
                retModule =
                    this.allModules
                    .LastOrDefault(x => 
                        ((upModuleID != null && upModuleID != 0)
                         ? (((x.UpModuleID == upModuleID) 
                            && (x.VendorID == vendorID))
                            && x.IsDefaultRevision)
                         : (((x.VendorID == vendorID) && (x.ProductType == prodType)
                            && (x.ProductCode == prodCode))
                             && x.IsDefaultRevision)));

                // When no default revision exists, the last match of any revision is used.
                if (null == retModule)
                {
                     retModule =
                         this.allModules
                         .LastOrDefault(x => 
                             ((upModuleID != null && upModuleID != 0) ? 
                             ((x.UpModuleID == upModuleID) && (x.VendorID == vendorID)) :
                             ((x.VendorID == vendorID) && (x.ProductType == prodType)
                            && (x.ProductCode == prodCode))));
                }
            }

            if (null != retModule)
                return retModule.Clone();
            return null;
        }

        /// <summary>
        /// Gets the module matching the identifiers and revision.
        /// </summary>
        /// <param name="upModuleID">The up module ID.</param>
        /// <param name="vendorID">The vendor ID.</param>
        /// <param name="prodType">Type of the prod.</param>
        /// <param name="prodCode">The prod code.</param>
        /// <param name="revision">The revision.</param>
        /// <returns></returns>
        protected IIOModule GetIOModule(ushort? upModuleID, ushort vendorID, ushort prodType, ushort prodCode, ushort revision)
        {
            if (null == this.allModules
                || this.allModules.Count <= 0)
            {
                return null;
            }

            // As in the overload above, an upModuleID of 0 is treated like null here. Only the UP
            // branch checks revision: the high byte is the major revision, for example 0x0305 >> 8
            // & 0xff = 3. The product branch ignores the revision.
            IEnumerable<IIOModule> queryModules =
                from module in this.allModules
                where (upModuleID != null && upModuleID != 0)
                      ? (((module.UpModuleID == upModuleID) && (module.VendorID == vendorID))
                          && (module.MajorRev == ((revision >> 8) & 0xff)))
                      : (module.VendorID == vendorID)
                        && module.ProductType == prodType
                        && module.ProductCode == prodCode
                select module;

           // Picking one module out of several matches is left to Utilities.FindSingleModule.
           return Utilities.FindSingleModule(queryModules);
            
        }

        /// <summary>
        /// Gets the MSP and Unity Pro Modules.
        /// </summary>
        /// <returns></returns>
        public List<IIOModule> GetAllModules()
        {
            List<IIOModule> modules = new List<IIOModule>();
            if (null != this.allModules
                && this.allModules.Count > 0)
            {
                // Null entries are skipped before deduplication, which reads properties on every
                // module.
                foreach (IIOModule module in this.allModules)
                {
                    if (null != module)
                        modules.Add(module);
                }
            }

            // The catalog's own instances are returned, not clones.
            return this.EliminateDuplicateModule(modules);
        }

        /// <summary>
        /// Eliminate duplicate IOModules.
        /// </summary>
        /// <returns></returns>
        private List<IIOModule> EliminateDuplicateModule(IEnumerable<IIOModule> modules)
        {
            Dictionary<string, IIOModule> tdbModuleDict = new Dictionary<string, IIOModule>();
            Dictionary<string, IIOModule> dllModuleDict = new Dictionary<string, IIOModule>();
            foreach (IIOModule module in modules)
            {
                // The category is tested as flags, and UP is checked first. A module with neither
                // the UP nor the Micro bit set is dropped from the result.
                if ((module.Category & Categories.UP) != 0)
                {
                    // UP modules are identified by vendor and UP ID, for example "5,12".
                    string key = string.Format("{0},{1}", module.VendorID, module.UpModuleID);
                    this.UpdateAddedModule(key, module, tdbModuleDict);
                }
                else if ((module.Category & Categories.Micro) != 0)
                {
                    // Micro modules are identified by vendor, type and code, for example
                    // "5,7,100".
                    string key = string.Format("{0},{1},{2}", module.VendorID, module.ProductType, module.ProductCode);
                    this.UpdateAddedModule(key, module, dllModuleDict);
                }
            }

            List<IIOModule> retModules = new List<IIOModule>();
            retModules.AddRange(tdbModuleDict.Values);
            retModules.AddRange(dllModuleDict.Values);
            // The results are sorted again because dictionary order is undefined.
            retModules.Sort((x, y) => x.CompareTo(y));

            return retModules;
        }

        /// <summary>
        /// Update added Module.
        /// </summary>
        /// <returns></returns>
        private void UpdateAddedModule(string key, IIOModule module, IDictionary<string, IIOModule> moduleDict)
        {
            // The first module seen for a key is kept unless a later one compares greater and the
            // kept one is not the default revision. Once a default revision is stored, it always
            // wins.
            if (moduleDict.ContainsKey(key))
            {
                //Update to the latest module if its major and minor revision are bigger.
                if (module.CompareTo(moduleDict[key]) > 0
                    && !moduleDict[key].IsDefaultRevision)
                {
                    moduleDict[key] = module;
                }
            }
            else
            {
                moduleDict.Add(key, module);
            }
        }

        /// <summary>
        /// Gets the modules.
        /// </summary>
        /// <returns></returns>
        public List<IIOModule> GetIOFrameworkModules()
        {
            List<IIOModule> modules = new List<IIOModule>();
            if (null != this.mspFrameworkModules
                && this.mspFrameworkModules.Count > 0)
            {
                foreach (IIOModule module in this.mspFrameworkModules)
                {
                    if (null != module)
                        modules.Add(module);
                }
            }

            // These are the catalog instances after the same deduplication as GetAllModules,
            // limited to the DLL and XAML sources.
            return this.EliminateDuplicateModule(modules);
        }

        /// <summary>
        /// Gets the module.
        /// </summary>
        /// <param name="upModuleID">The up module ID.</param>
        /// <param name="vendorID">The vendor ID.</param>
        /// <param name="prodType">Type of the prod.</param>
        /// <param name="prodCode">The prod code.</param>
        /// <param name="revision">The revision.</param>
        /// <param name="dataAccessor">The data access
        /// Returns the module based on upModuleID, vendorId and ProdType</param>
        /// <returns></returns>
        public IIOModule GetIOModule(ushort? upModuleID, ushort vendorID, ushort prodType, ushort prodCode, ushort revision, IConfigDataAccessor dataAccessor)
        {
            IIOModule module = GetIOModule(upModuleID, vendorID, prodType, prodCode,
                                                revision);
            if (module != null && dataAccessor != null)
            {
                /* Update XML Data */
                IIOModuleEx ioModuleEx = module as IIOModuleEx;
                // The module must implement IIOModuleEx; otherwise the cast gives null and this
                // call throws. The update applies to whatever instance FindSingleModule returned.
                ioModuleEx.UpdateModuleConfigurationData(dataAccessor);
            }

            return module;
        }

        /// <summary>
        /// Gets the assembly value.
        /// </summary>
        /// <param name="upModuleID">The up module ID.</param>
        /// <param name="vendorID">The vendor ID.</param>
        /// <param name="prodType">Type of the prod.</param>
        /// <param name="prodCode">The prod code.</param>
        /// <param name="revision">The revision.</param>
        /// <returns></returns>
        public string GetAssemblyValue(ushort? upModuleID, ushort vendorID, ushort prodType, ushort prodCode,
                                        ushort revision)
        {
            IIOModule module = this.GetIOModule(upModuleID, vendorID, prodType,
                                                prodCode, revision);
            if (null != module)
            {
                IDLLIOModule dllModule = module as IDLLIOModule;
                if (null != dllModule)
                    return dllModule.AssemblyName;
            }

            // An empty string means either no match or a module that is not DLL based.
            return string.Empty;
        }

        /// <summary>
        /// Get Module Profile File Path.
        /// </summary>
        /// <param name="upModuleID">The up module ID.</param>
        /// <param name="vendorID">The vendor ID.</param>
        /// <param name="prodType">Type of the prod.</param>
        /// <param name="prodCode">The prod code.</param>
        /// <param name="revision">The revision.</param>
        /// <returns> full path </returns>
        public string GetModuleProfilePath(ushort? upModuleID, ushort vendorID, ushort prodType, ushort prodCode, 
                                            ushort revision)
        {
            IIOModule module = this.GetIOModule(upModuleID, vendorID, prodType, prodCode,
                                                revision);
            if (null != module)
            {
                XAMLIOModule xamlModule = module as XAMLIOModule;
                if (null != xamlModule)
                    return xamlModule.ModuleProfilePath;
                return string.Empty;
            }
            return string.Empty;
        }
        /// <summary>
        /// Gets the class value.
        /// </summary>
        /// <param name="upModuleID">The up module ID.</param>
        /// <param name="vendorID">The vendor ID.</param>
        /// <param name="prodType">Type of the prod.</param>
        /// <param name="prodCode">The prod code.</param>
        /// <param name="revision">The revision.</param>
        /// <returns></returns>
        public string GetClassValue(ushort? upModuleID, ushort vendorID, ushort prodType, ushort prodCode,
                                        ushort revision)
        {
            IIOModule module = this.GetIOModule(upModuleID, vendorID, prodType,
                                                prodCode, revision);
            if (null != module)
            {
                IDLLIOModule dllModule = module as IDLLIOModule;
                if (null != dllModule)
                    return dllModule.PageMgrClassName;
            }

            return string.Empty;
        }

        /// <summary>
        /// Gets the name of the catalog.
        /// </summary>
        /// <param name="upModuleID">The up module ID.</param>
        /// <param name="vendorID">The vendor ID.</param>
        /// <param name="prodType">Type of the prod.</param>
        /// <param name="prodCode">The prod code.</param>
        /// <returns></returns>
        public string GetModuleCatalog(ushort? upModuleID, ushort vendorID, ushort prodType, ushort prodCode)
        {
            IIOModule module = 
                this.GetIOModule(upModuleID, vendorID,
                                 prodType, prodCode);
            if (null != module)
                return module.CatalogName;

            string catalogName = string.Empty;
            // With no matching module, a readable placeholder name is built from the identifiers,
            // such as "<unknown> <id>:12 <vendor>:5".
            if (upModuleID != null && upModuleID.Value != 0)
                catalogName = string.Format("{0} {1}:{2} {3}:{4} ",
                     Resource.CatalogMgrUnknownModule, Resource.CatalogMgrModuleID,
                     upModuleID.Value, Resource.CatalogMgrVendor, vendorID);
            else
                catalogName = string.Format("{0} {1}:{2} {3}:{4} {5}:{6}",
                     Resource.CatalogMgrUnknownModule, Resource.CatalogMgrVendor,
                     vendorID, Resource.CatalogMgrProdType, prodType, Resource.CatalogMgrProdCode, prodCode);
            return catalogName;
        }

        /// <summary>
        /// Gets the module description.
        /// </summary>
        /// <param name="upModuleID">The up module ID.</param>
        /// <param name="vendorID">The vendor ID.</param>
        /// <param name="prodType">Type of the prod.</param>
        /// <param name="prodCode">The prod code.</param>
        /// <param name="lcid">The lcid.</param>
        /// <returns></returns>
        public string GetModuleDescription(ushort? upModuleID, ushort vendorID, ushort prodType, ushort prodCode,
                                            int lcid)
        {
            IIOModule module = 
                this.GetIOModule(upModuleID, vendorID,
                                 prodType, prodCode);
            if (null != module)
            {
                IIOModuleEx moduleEx = module as IIOModuleEx;
                // This assumes every catalog module implements IIOModuleEx.
                return moduleEx.GetModuleDescription(lcid);
            }

            // An unknown module gets the localized unknown-module text instead of null.
            return SELDALOR.IOFramework.Globalization.Resource.CatalogMgrUnknownModule;
        }

        /// <summary>
        /// Gets the number of inputs.
        /// </summary>
        /// <param name="upModuleID">The up module ID.</param>
        /// <param name="vendorID">The vendor ID.</param>
        /// <param name="prodType">Type of the prod.</param>
        /// <param name="prodCode">The prod code.</param>
        /// <param name="revision">The revision.</param>
        /// <returns></returns>
        public byte GetNumOfInputs(ushort? upModuleID, ushort vendorID, ushort prodType, ushort prodCode,
                                    ushort revision)
        {
            IIOModule module = this.GetIOModule(upModuleID, vendorID, prodType,
                                                prodCode, revision);
            if (null != module)
                return module.NumOfInputs;
            return 0;
        }

        /// <summary>
        /// Gets the num of input grps.
        /// </summary>
        /// <param name="upModuleID">The up module ID.</param>
        /// <param name="vendorID">The vendor ID.</param>
        /// <param name="prodType">Type of the prod.</param>
        /// <param name="prodCode">The prod code.</param>
        /// <param name="revision">The revision.</param>
        /// <returns></returns>
        public byte GetNumOfInputGrps(ushort? upModuleID, ushort vendorID, ushort prodType, ushort prodCode,
                                    ushort revision)
        {
            IIOModule module = this.GetIOModule(upModuleID, vendorID, prodType,
                                                prodCode, revision);
            if (null != module)
                return module.NumOfInputConfigGrps;
            return 0;
        }

        /// <summary>
        /// Gets the number of outputs.
        /// </summary>
        /// <param name="upModuleID">The up module ID.</param>
        /// <param name="vendorID">The vendor ID.</param>
        /// <param name="prodType">Type of the prod.</param>
        /// <param name="prodCode">The prod code.</param>
        /// <param name="revision">The revision.</param>
        /// <returns></returns>
        public byte GetNumOfOutputs(ushort? upModuleID, ushort vendorID, ushort prodType, ushort prodCode,
                                    ushort revision)
        {
            IIOModule module = this.GetIOModule(upModuleID, vendorID, prodType,
                                                prodCode, revision);
            if (null != module)
                return module.NumOfOutputs;
            return 0;
        }

        /// <summary>
        /// Gets the num of output grps.
        /// </summary>
        /// <param name="upModuleID">The up module ID.</param>
        /// <param name="vendorID">The vendor ID.</param>
        /// <param name="prodType">Type of the prod.</param>
        /// <param name="prodCode">The prod code.</param>
        /// <param name="revision">The revision.</param>
        /// <returns></returns>
        public byte GetNumOfOutputGrps(ushort? upModuleID, ushort vendorID, ushort prodType, ushort prodCode,
                                    ushort revision)
        {
            IIOModule module = this.GetIOModule(upModuleID, vendorID, prodType,
                                                prodCode, revision);
            if (null != module)
                return module.NumOfOutputConfigGrps;
            return 0;
        }

        /// <summary>
        /// Gets the num of status.
        /// </summary>
        /// <param name="upModuleID">The up module ID.</param>
        /// <param name="vendorID">The vendor ID.</param>
        /// <param name="prodType">Type of the prod.</param>
        /// <param name="prodCode">The prod code.</param>
        /// <param name="revision">The revision.</param>
        /// <returns></returns>
        public byte GetNumOfStatus(ushort? upModuleID, ushort vendorID, ushort prodType, ushort prodCode,
                                    ushort revision)
        {
            IIOModule module = this.GetIOModule(upModuleID, vendorID, prodType,
                                                prodCode, revision);
            if (null != module)
                return module.NumOfStatus;
            return 0;
        }

        /// <summary>
        /// Gets the status offset.
        /// </summary>
        /// <param name="upModuleID">The up module ID.</param>
        /// <param name="vendorID">The vendor ID.</param>
        /// <param name="prodType">Type of the prod.</param>
        /// <param name="prodCode">The prod code.</param>
        /// <param name="revision">The revision.</param>
        /// <returns></returns>
        public byte GetStatusOffset(ushort? upModuleID, ushort vendorID, ushort prodType, ushort prodCode,
                                    ushort revision)
        {
            IIOModule module = this.GetIOModule(upModuleID, vendorID, prodType,
                                                prodCode, revision);
            if (null != module)
                return module.StatusOffset;
            return 0;
        }

        /// <summary>
        /// Gets the num of controls.
        /// </summary>
        /// <param name="upModuleID">The up module ID.</param>
        /// <param name="vendorID">The vendor ID.</param>
        /// <param name="prodType">Type of the prod.</param>
        /// <param name="prodCode">The prod code.</param>
        /// <param name="revision">The revision.</param>
        /// <returns></returns>
        public byte GetNumOfControls(ushort? upModuleID, ushort vendorID, ushort prodType, ushort prodCode,
                                    ushort revision)
        {
            IIOModule module = this.GetIOModule(upModuleID, vendorID, prodType,
                                                prodCode, revision);
            if (null != module)
                return module.NumOfControls;
            return 0;
        }

        /// <summary>
        /// Gets the control offset.
        /// </summary>
        /// <param name="upModuleID">The up module ID.</param>
        /// <param name="vendorID">The vendor ID.</param>
        /// <param name="prodType">Type of the prod.</param>
        /// <param name="prodCode">The prod code.</param>
        /// <param name="revision">The revision.</param>
        /// <returns></returns>
        public byte GetControlOffset(ushort? upModuleID, ushort vendorID, ushort prodType, ushort prodCode,
                                    ushort revision)
        {
            IIOModule module = this.GetIOModule(upModuleID, vendorID, prodType,
                                                prodCode, revision);
            if (null != module)
                return module.ControlOffset;
            return 0;
        }

        /// <summary>
        /// Gets the num of unused inputs.
        /// </summary>
        /// <param name="upModuleID">The up module ID.</param>
        /// <param name="vendorID">The vendor ID.</param>
        /// <param name="prodType">Type of the prod.</param>
        /// <param name="prodCode">The prod code.</param>
        /// <param name="revision">The revision.</param>
        /// <returns></returns>
        public byte GetNumOfUnusedInputs(ushort? upModuleID, ushort vendorID, ushort prodType, ushort prodCode,
                                    ushort revision)
        {
            IIOModule module = this.GetIOModule(upModuleID, vendorID, prodType,
                                                prodCode, revision);
            if (null != module)
                return module.NumOfUnusedInputs;
            return 0;
        }

        /// <summary>
        /// Gets the num of unused outputs.
        /// </summary>
        /// <param name="upModuleID">The up module ID.</param>
        /// <param name="vendorID">The vendor ID.</param>
        /// <param name="prodType">Type of the prod.</param>
        /// <param name="prodCode">The prod code.</param>
        /// <param name="revision">The revision.</param>
        /// <returns></returns>
        public byte GetNumOfUnusedOutputs(ushort? upModuleID, ushort vendorID, ushort prodType, ushort prodCode,
                                    ushort revision)
        {
            IIOModule module = this.GetIOModule(upModuleID, vendorID, prodType,
                                                prodCode, revision);
            if (null != module)
                return module.NumOfUnusedOutputs;
            return 0;
        }

        /// <summary>
        /// Gets the num of config data.
        /// </summary>
        /// <param name="upModuleID">The up module ID.</param>
        /// <param name="vendorID">The vendor ID.</param>
        /// <param name="prodType">Type of the prod.</param>
        /// <param name="prodCode">The prod code.</param>
        /// <param name="revision">The revision.</param>
        /// <returns></returns>
        public byte GetNumOfConfigData(ushort? upModuleID, ushort vendorID, ushort prodType, ushort prodCode,
                                    ushort revision)
        {
            IIOModule module = this.GetIOModule(upModuleID, vendorID, prodType,
                                                prodCode, revision);
            if (null != module)
                return module.NumOfConfigData;
            return 0;
        }

        /// <summary>
        /// Gets the CIP class.
        /// </summary>
        /// <param name="upModuleID">The up module ID.</param>
        /// <param name="vendorID">The vendor ID.</param>
        /// <param name="prodType">Type of the prod.</param>
        /// <param name="prodCode">The prod code.</param>
        /// <param name="revision">The revision.</param>
        /// <returns></returns>
        public List<ushort> GetCIPClass(ushort? upModuleID, ushort vendorID, ushort prodType, ushort prodCode,
                                    ushort revision)
        {
            IIOModule module = this.GetIOModule(upModuleID, vendorID, prodType,
                                                prodCode, revision);
            if (null != module)
                return module.CipClass;
            // Callers must handle null when no module matches.
            return null;
        }

        /// <summary>
        /// Gets the UDFB library.
        /// </summary>
        /// <param name="upModuleID">The up module ID.</param>
        /// <param name="vendorID">The vendor ID.</param>
        /// <param name="prodType">Type of the prod.</param>
        /// <param name="prodCode">The prod code.</param>
        /// <param name="revision">The revision.</param>
        /// <returns></returns>
        public string GetUDFBLibrary(ushort? upModuleID, ushort vendorID, ushort prodType, ushort prodCode,
                                    ushort revision)
        {
            IIOModule module = this.GetIOModule(upModuleID, vendorID, prodType,
                                                prodCode, revision);
            if (null != module)
                return module.UDFBLibrary;
            return string.Empty;
        }

        /// <summary>
        /// Get configPageInfo.
        /// </summary>
        /// <param name="upModuleID">The up module ID.</param>
        /// <param name="vendorID">The vendor ID.</param>
        /// <param name="prodType">Type of the prod.</param>
        /// <param name="prodCode">The prod code.</param>
        /// <param name="revision">The revision.</param>
        /// <param name="lcid">The lcid.</param>
        /// <returns></returns>
        public SortedList<int, ModulePageInfo> GetConfigPageInfoSet(ushort? upModuleID, ushort vendorID, 
                                            ushort prodType, ushort prodCode, ushort revision, int lcid)
        {
            IIOModule module = this.GetIOModule(upModuleID, vendorID, prodType,
                                                prodCode, revision);
            if (null != module)
            {
                IIOModuleEx moduleEx = module as IIOModuleEx;
                // Null is returned only when no module matches; an empty page set comes from the
                // module itself.
                return moduleEx.GetConfigPageInfoSet(lcid);
            }

            return null;
        }

        /// <summary>
        /// Get classname based on pageID.
        /// </summary>
        /// <param name="upModuleID">The up module ID.</param>
        /// <param name="vendorID">The vendor ID.</param>
        /// <param name="prodType">Type of the prod.</param>
        /// <param name="prodCode">The prod code.</param>
        /// <param name="revision">The revision.</param>
        /// <param name="pageID">The page ID.</param>
        /// <returns></returns>
        public string GetPageClassNameWithPageID(ushort? upModuleID, ushort vendorID, ushort prodType, ushort prodCode,
                                                ushort revision, Guid pageID)
        {
            IIOModule module = this.GetIOModule(upModuleID, vendorID, prodType,
                                                prodCode, revision);
            if (null != module)
            {
                IIOModuleEx moduleEx = module as IIOModuleEx;
                return moduleEx.GetPageClassNameWithPageID(pageID);
            }

            return string.Empty;
        }

        /// <summary>
        /// Get default page guid.
        /// </summary>
        /// <param name="upModuleID">The up module ID.</param>
        /// <param name="vendorID">The vendor ID.</param>
        /// <param name="prodType">Type of the prod.</param>
        /// <param name="prodCode">The prod code.</param>
        /// <param name="revision">The revision.</param>
        /// <returns></returns>
        public Guid GetDefaultPageGuid(ushort? upModuleID, ushort vendorID, ushort prodType, ushort prodCode,
                                        ushort revision)
        {
            IIOModule module = this.GetIOModule(upModuleID, vendorID, prodType,
                                                prodCode, revision);
            if (null != module)
            {
                IIOModuleEx moduleEx = module as IIOModuleEx;
                return moduleEx.GetDefaultPageGuid();
            }

            return Guid.Empty;
        }

        /// <summary>
        /// Get default config data.
        /// </summary>
        /// <param name="upModuleID">The up module ID.</param>
        /// <param name="vendorID">The vendor ID.</param>
        /// <param name="prodType">Type of the prod.</param>
        /// <param name="prodCode">The prod code.</param>
        /// <param name="revision">The revision.</param>
        /// <returns></returns>
        public byte[] GetModuleConfigData(ushort? upModuleID, ushort vendorID, ushort prodType, ushort prodCode,
                                        ushort revision)
        {
            IIOModule module = this.GetIOModule(upModuleID, vendorID, prodType,
                                                prodCode, revision);
            if (null != module)
            {
                IIOModuleEx moduleEx = module as IIOModuleEx;
                return moduleEx.GetDefaultConfigData();
            }

            return null;
        }

        /// <summary>
        /// Gets the module image.
        /// </summary>
        /// <param name="upModuleID">The up module ID.</param>
        /// <param name="vendorID">The vendor ID.</param>
        /// <param name="prodType">Type of the prod.</param>
        /// <param name="prodCode">The prod code.</param>
        /// <param name="revision">The revision.</param>
        /// <returns></returns>
        public Image GetModuleImage(ushort? upModuleID, ushort vendorID, ushort prodType, ushort prodCode,
                                    ushort revision)
        {
            IIOModule module = this.GetIOModule(upModuleID, vendorID, prodType,
                                                prodCode, revision);
            if (null != module)
            {
                return module.ModuleImage;
            }

            // With no match, a fallback image is loaded from the directory of this assembly.
            // Image.FromFile throws if the file is missing and keeps the file locked while the
            // image is alive.
            string imageFullPath = Path.Combine(Path.GetDirectoryName(this.GetType().Assembly.Location), "DefExpModule.png");
            return Image.FromFile(@imageFullPath);
        }

        /// <summary>
        /// Gets the module category.
        /// </summary>
        /// <param name="upModuleID">The up module ID.</param>
        /// <param name="vendorID">The vendor ID.</param>
        /// <param name="prodType">Type of the prod.</param>
        /// <param name="prodCode">The prod code.</param>
        /// <returns></returns>
        public Categories GetModuleCategory(ushort? upModuleID, ushort vendorID, ushort prodType, ushort prodCode)
        {
            IIOModule module = this.GetIOModule(upModuleID, vendorID, prodType,
                                                prodCode);
            if (null != module)
                return module.Category;
            // Zero, meaning no category flags, stands for an unknown module.
            return 0;
        }

        /// <summary>
        /// Gets the module default revision.
        /// </summary>
        /// <param name="upModuleID">The up module ID.</param>
        /// <param name="vendorID">The vendor ID.</param>
        /// <param name="prodType">Type of the prod.</param>
        /// <param name="prodCode">The prod code.</param>
        /// <returns></returns>
        public ushort GetModuleDefaultRevision(ushort? upModuleID, ushort vendorID, ushort prodType, ushort prodCode)
        {
            // This uses the overload without a revision, so the default revision is preferred.
            IIOModule module = this.GetIOModule(upModuleID, vendorID, prodType,
                                                prodCode);
            if (null != module)
                return module.ModuleRevision;
            return 0;
        }

        /// <summary>
        /// Gets the UP module UI support value.
        /// </summary>
        /// <param name="upModuleID">The up module ID.</param>
        /// <param name="vendorID">The vendor ID.</param>
        /// <param name="prodType">Type of the prod.</param>
        /// <param name="prodCode">The prod code.</param>
        /// <param name="revision">The revision.</param>
        /// <returns></returns>
        public ushort GetUPModuleUISupportValue(ushort? upModuleID, ushort vendorID, ushort prodType, ushort prodCode,
                                    ushort revision)
        {
            IIOModule module = this.GetIOModule(upModuleID, vendorID, prodType,
                                                prodCode, revision);
            if (null != module)
                return (ushort)module.UISupport;
            return 0;
        }

        /// <summary>
        /// Determines whether [is supported slot] [the specified up module ID].
        /// </summary>
        /// <param name="upModuleID">The up module ID.</param>
        /// <param name="vendorID">The vendor ID.</param>
        /// <param name="prodType">Type of the prod.</param>
        /// <param name="prodCode">The prod code.</param>
        /// <param name="revision">The revision.</param>
        /// <param name="slot">The slot.</param>
        /// <returns>
        ///     <c>true</c> if [is supported slot] [the specified up module ID]; otherwise, <c>false</c>.
        /// </returns>
        public bool IsSupportedSlot(ushort? upModuleID, ushort vendorID, ushort prodType, ushort prodCode,
                                    ushort revision, ushort slot)
        {
            IIOModule module = this.GetIOModule(upModuleID, vendorID, prodType,
                                                prodCode, revision);
            if (null != module)
            {
                IIOModuleEx moduleEx = module as IIOModuleEx;
                return moduleEx.IsSupportedSlot(slot);
            }

            return false;
        }

        /// <summary>
        /// Determines whether [is supported controller] [the specified up module ID].
        /// </summary>
        /// <param name="upModuleID">The up module ID.</param>
        /// <param name="vendorID">The vendor ID.</param>
        /// <param name="prodType">Type of the prod.</param>
        /// <param name="prodCode">The prod code.</param>
        /// <param name="revision">The revision.</param>
        /// <param name="controllerType">Type of the controller.</param>
        /// <returns>
        ///     <c>true</c> if [is supported controller] [the specified up module ID]; otherwise, <c>false</c>.
        /// </returns>
        public bool IsSupportedController(ushort? upModuleID, ushort vendorID, ushort prodType, ushort prodCode,
                                    ushort revision, string controllerType)
        {
            IIOModule module = this.GetIOModule(upModuleID, vendorID, prodType,
                                                prodCode, revision);
            if (null != module)
            {
                IIOModuleEx moduleEx = module as IIOModuleEx;
                return moduleEx.IsSupportedController(controllerType);
            }

            return false;
        }

        /// <summary>
        /// Check whether Module revision is supported or not.
        /// </summary>
        /// <param name="upModuleID">The up module ID.</param>
        /// <param name="vendorID">The vendor ID.</param>
        /// <param name="prodType">Type of the prod.</param>
        /// <param name="prodCode">The prod code.</param>
        /// <param name="revision">The revision.</param>
        /// <returns></returns>
        public bool IsModuleSupported(ushort? upModuleID, ushort vendorID, ushort prodType, ushort prodCode,
                                            ushort revision)
        {
            IIOModule module = this.GetIOModule(upModuleID, vendorID, prodType,
                                                prodCode, revision);
            if (null != module)
            {
                // A module counts as supported whenever the revision lookup finds a match. For
                // non-UP lookups that lookup ignores the revision.
                return true;
            }
            return false;
        }
    }
}
