namespace SELDALOR.Expansion.IQx
{
    using log4net;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Reflection;
    using System.Windows.Forms;
    using System.Xml.Linq;

    using SELDALOR.IOFramework;

    /// <summary>
    /// IQxPageMgr is responsible for managing the configuration pages for a Fenlevio Automation IQx module.
    /// </summary>
    public class IQ32PageMgr : ConfigPageMgrBase
    {
        #region Private Members        
        /// <summary>
        /// One logger per page manager type, so log output shows which module's manager wrote each
        /// entry.
        /// </summary>
        private static readonly ILog logger_ = LogManager.GetLogger(typeof(IQ32PageMgr));
        #endregion Private Members

        /// <summary>
        /// Identifies this page manager instance. It is parsed in both constructors and must stay
        /// distinct from the IQ16 manager's value.
        /// </summary>
        private const string moduleInstanceGuidStr = "a7632af7-d0a1-11e1-ba66-782bcbaafa49";

        /// <summary>
        /// The product code, product type and vendor are passed with the embedded profile XML to
        /// ModuleProfileManager, and together they identify the module the profile belongs to.
        /// </summary>
        private const ushort moduleProductCode = 1145;  // 1145 (IQ32)
        private const ushort moduleProductType = 7; // 7-Digial Module
        private const ushort moduleVendorID = 1; // 1- vendor

        /// <summary>
        /// Initializes a new instance of the IQxPageMgr class.
        /// </summary>
        public IQ32PageMgr()
            : base(null, null, string.Empty)
        {
            // The base constructor has already run by this point, so moduleInstance is not yet set
            // while base construction is in progress.
            this.moduleInstance = new Guid(moduleInstanceGuidStr);
        }

        /// <summary>
        /// Initializes a new instance of the IQxPageMgr class.
        /// </summary>
        /// <param name="moduleMgr">IIOExpansionModuleManager object.</param>
        /// <param name="module">IIOExpansionModule object.</param>
        public IQ32PageMgr(IIOModuleManager moduleMgr, IIOModule module)
            : base(moduleMgr, module, String.Empty)
        {
            this.moduleInstance = new Guid(moduleInstanceGuidStr);
        }

        /// <summary>
        /// Intialize the resources manager.
        /// </summary>
        /// <returns>Returns IModuleResourceManager instance.</returns>
        protected override IModuleResourceMgr InitializeResourceManager()
        {
            return new IQ32ResManager();
        }

        /// <summary>
        /// Creates the config page.
        /// </summary>
        /// <param name="pageID">Page ID.</param>
        /// <param name="catalogName">Catalog Name.</param>
        /// <param name="fwOSVersion">OS Version.</param>
        /// <returns>ConfigPage object.</returns>
        protected override IConfigPage CreateConfigPageInstance(Guid pageID, string catalogName, System.Version fwOSVersion)
        {
            // This page ID must match the one listed in GetConfigPageList and the one set in
            // SetDefaultPage. Otherwise the configuration page falls through to the base class.
            if (pageID == new Guid("D28556D4-C2CD-4c67-B0EA-93FF1651F10E"))
            {
                return new IQxConfigurePage(this, new Guid("D28556D4-C2CD-4c67-B0EA-93FF1651F10E"));
            }

            // All other page IDs, including the General page, are created by the base class.
            return base.CreateConfigPageInstance(pageID, catalogName, fwOSVersion);
        }

        /// <summary>
        /// Initializes the module profile manager.
        /// </summary>
        protected override void InitializeModuleProfileMgr()
        {
            try
            {
                // Parsing a malformed profile throws, and so does a resource missing for the
                // current culture chain. The catch below wraps either case.
                XElement intXml = XElement.Parse(IQxResources.IQ32T);
                IDllModuleProfileProvider provider = this.GetProfileProvider();
                // The product identifiers here must describe the same module as the XML profile in
                // IQ32T.
                this.moduleProfileMgr = new ModuleProfileManager(intXml, null, moduleProductCode, moduleProductType, moduleVendorID, this, provider);
            }
            catch (Exception e)
            {
                // Log this error and bubble up the exception
                logger_.ErrorFormat(e.Message);
                // The original exception is kept as the inner exception, and the outer one carries
                // the localized IQ32 message.
                throw new TorvaZa.ConnectedComponentsWorkbench.CCWUtilities.CCWException(IQxResources.InitIQ32MgrFailedMessage, e);
            }
        }

        private IDllModuleProfileProvider GetProfileProvider()
        {
            // This is the location of the assembly holding this class, not of the calling
            // assembly.
            string dllFile = Assembly.GetExecutingAssembly().Location;
            string dllPath = Path.GetDirectoryName(dllFile);
            // This yields the full name of the declaring type, for example
            // "SELDALOR.Expansion.IQx.IQ32PageMgr".
            string typeName = MethodBase.GetCurrentMethod().DeclaringType.ToString();

            return new DllModuleProfileProvider(dllPath, dllFile, typeName);
        }

        /// <summary>
        /// Gets the module's configuration page list which contains supported module pages.
        /// </summary>
        /// <returns>SortedList of ConfigurationManagerBase.ModulePageInfo structure.</returns>
        protected override SortedList<int, ModulePageInfo> GetConfigPageList()
        {
            // The keys set display order: General at 0, then the configuration page at 1. A
            // duplicate key makes Add throw.
            SortedList<int, ModulePageInfo> pageLists = new SortedList<int, ModulePageInfo>();

            pageLists.Add(0, new ModulePageInfo(CommDefs.GeneralPageID, IQxResources.GeneralCaption, helpFileName, false));
            // This is the only entry with the final flag set to true.
            pageLists.Add(1, new ModulePageInfo(new Guid("D28556D4-C2CD-4c67-B0EA-93FF1651F10E"), IQxResources.IQxConfigurationPage, helpFileName, true));

            return pageLists;
        }

        /// <summary>
        /// Sets the defaultPageID member with the module pageID for the default page.
        /// </summary>
        protected override void SetDefaultPage()
        {
            // Opens the configuration page first rather than General. It must equal the ID used in
            // GetConfigPageList.
            this.defaultPageID = new Guid("D28556D4-C2CD-4c67-B0EA-93FF1651F10E");
        }

        /// <summary>
        /// Indicated whether the current module is UP module.
        /// </summary>
        /// <returns>True. False for Non UP module.</returns>
        public override bool IsUPModule()
        {
            return false;
        }

        /// <summary>
        /// Indicate whether the current module is UP IO module.
        /// </summary>
        /// <returns>True. False for Non UP IO module.</returns>
        public override bool IsUPIOModule()
        {
            return false;
        }

        /// <summary>
        /// Indicate whether the current module is expansion module.
        /// </summary>
        /// <returns>True for expansion module. False for Non expansion module.</returns>
        public override bool IsExpansionModule()
        {
            return true;
        }
    }
}
