/*
 * Turns one or more module profiles into the state behind a module's configuration pages:
 * identity, I/O layout, supported revisions and a working copy of the configuration bytes. A
 * constructor runs derived-class hooks in a fixed order, and each step needs fields set by the
 * step before it. Pages from GetConfigPage report edits through IConfigPage_IsDirtyChanged, which
 * patches the byte array with bit masks or writes named items to the data accessor, and then
 * raises IsDirtyChanged. A revision change on the general page builds new configuration data and
 * re-raises it as ModuleRevisionChanged, with the layout of the module for that revision.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using SELDALOR.DataAccessor;
using SELDALOR.MSP.ModuleProfileLoader.Base;
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
using log4net;

namespace SELDALOR.IOFramework
{
    /// <summary>
    /// Abstract base that derived catalog classes finish through the abstract and virtual
    /// Initialize hooks. Those hooks run inside the base constructors, so they run before any
    /// derived constructor body.
    /// </summary>
    public abstract class ConfigPageMgrBase : IModuleConfigPageMgr, IModuleEvent, IDisposable
    {
        #region Static Members
        static ILog logger_ = LogManager.GetLogger(typeof(ConfigPageMgrBase));
        #endregion

        #region Private Member
        private IModuleResourceMgr resMgr;                          // Resource Manager
        private IIOModuleManager moduleMgr;                         // Module Manager
        /// <summary>
        /// Module passed to the second constructor. It stays null with the default constructor or a
        /// null module, and then IOModuleObj throws.
        /// </summary>
        private IIOModule ioModule_;                                // IO Module
        /// <summary>
        /// Holds configuration items by name. It comes from the passed module when there is one,
        /// otherwise from a new IOModuleDataAccessor built from the catalog name and profile
        /// defaults.
        /// </summary>
        private IConfigDataAccessor dataAccessor;
        /// <summary>
        /// Set before the profile hooks run, because FormatCompanyInfo reads it through
        /// GetProfileParentPath to place the logo next to the profile. It is null under the default
        /// constructor, so the logo path is then left unchanged.
        /// </summary>
        private string moduleProfilePath;
        #endregion

        #region Variables to return
        protected SortedList<int, ModulePageInfo> pageInfoList;

        // Container of modules
        protected IModuleEditorContainer moduleEditor;

        // Module data member
        private EventHandler<ModuleSelectedEventArgs> _ModuleRevisionChanged;
        private EventHandler _IsDirtyChanged;

        protected ushort moduleType;
        protected Version version;
        /// <summary>
        /// Nullable; IsSupportedModuleType compares it with the module's UpModuleID, and two nulls
        /// compare as equal.
        /// </summary>
        protected ushort? upModuleId;
        protected ushort vendorId;
        protected ushort prodType;
        protected ushort prodCode;
        protected ushort curSeriesRev;
        protected string catalogName;
        protected Categories category;
        protected string description;
        /// <summary>
        /// Zero-based slot, derived from the module ID; it is left at 0 when no module is given.
        /// </summary>
        protected int slotId;
        protected byte numOfInputs;
        protected byte numOfInputConfigGrps;
        protected byte inputsOffset;
        protected byte numOfOutputs;
        protected byte numOfOutputConfigGrps;
        protected byte outputsOffset;
        protected byte numOfConfigWords;
        protected byte numOfStatus;
        protected byte numOfControls;
        protected byte statusOffset;
        protected byte controlOffset;
        protected byte numOfUnusedInputs;
        protected byte numOfUnusedOutputs;
        protected List<ushort> cipClass;
        protected List<string> targetFamilies;
        protected List<string> targetExceptions;
        protected string uDFBLibrary;
        protected string helpFileName;
        protected byte numOfDiagWords;
        protected string imageFileName;
        protected string iconFileName;
        /// <summary>
        /// Working configuration bytes that every masked and ranged UpdateConfigurationData
        /// overload edits in place. Only the byte[] overload also writes the whole array back to
        /// the data accessor.
        /// </summary>
        protected byte[] configurationData;
        protected byte[] diagData;
        /// <summary>
        /// Array read from the chosen profile's accessor; copies of it seed configurationData, so
        /// edits never reach it.
        /// </summary>
        protected byte[] defConfigData;
        /// <summary>
        /// Set true by every successful update in this class; nothing here sets it back to false.
        /// </summary>
        protected bool isDirty;
        protected ushort defSeriesRev;
        /// <summary>
        /// Revision of each loaded profile, in profile order; IsSupportedModuleType accepts a
        /// module only if its revision is listed here.
        /// </summary>
        protected List<ushort> validSeriesRevs;
        protected Guid moduleInstance;
        protected IModuleConfigDataConvertor dataConvtor;
        protected Version moduleProfileVersion;
        protected Version minCCWVersion;
        protected Version minFWOSVersion;
        protected Guid defaultPageID;
        protected ushort supportedSlot;
        protected ushort uiSupport;
        protected IModuleProfileMgr moduleProfileMgr;
        protected ICompanyInfo companyInfo;
        protected string vendorName;
        protected ushort maxNumInSlots;
        #endregion
        #region Abstract Methods
        /// <summary>
        /// Called from both constructors after the profile and configuration data are in place. A
        /// null result is only logged, so ResourceMgr can return null.
        /// </summary>
        protected abstract IModuleResourceMgr InitializeResourceManager();

        protected virtual IModuleConfigDataConvertor InitializeDataConvertor()
        {
            // No page manager overrides this: the default converter, which converts nothing.
            return new ConfigDataCnvtor(this);
        }

        /// <summary>
        /// Must set moduleProfileMgr; it runs first in both constructors, and
        /// InitializeModuleBasicInfo and InitializeSeriesRevisionList just log or return when it is
        /// still null.
        /// </summary>
        protected abstract void InitializeModuleProfileMgr();
        public abstract bool IsUPModule();
        public abstract bool IsUPIOModule();
        public abstract bool IsExpansionModule();
        #endregion

        #region Constructors
        /// <summary>
        /// Builds from the default profile alone, with no module, module manager or profile path.
        /// The working data is a fresh copy of the profile defaults.
        /// </summary>
        public ConfigPageMgrBase()
        {
            // Profile manager first, then basic info: catalogName and defConfigData, used on the
            // next lines, come from the chosen profile.
            InitializeModuleProfileMgr();
            InitializeModuleBasicInfo();

            dataAccessor = new IOModuleDataAccessor(catalogName, defConfigData);

            // Cloned so masked edits to configurationData leave defConfigData untouched.
            configurationData = (byte[])defConfigData.Clone();

            InitializeSeriesRevisionList();

            resMgr = InitializeResourceManager();

            // The return value is stored in dataConvtor unless it is null.
            dataConvtor = InitializeDataConvertor() ?? dataConvtor;

            // Sets defaultPageID; a derived override may read fields set above.
            SetDefaultPage();

            if (resMgr == null)
            {
                logger_.ErrorFormat("ConfigPageMgrBase.Ctor: resMgr is not initialized correctly.");
            }
        }

        /// <summary>
        /// Builds for a concrete module. The module's accessor and revision take priority over
        /// profile defaults, and the profile file name is kept for resolving relative paths.
        /// </summary>
        public ConfigPageMgrBase(IIOModuleManager moduleMgr, IIOModule module, string moduleProfileName = "")
        {
            if (module != null)
            {
                // Taken before the profile hooks so that InitializeConfigurationData reads the
                // module's stored bytes rather than the defaults.
                dataAccessor = module.DataAccessor;
            }
            // Must be set before InitializeModuleBasicInfo, whose SetModuleFieldInfo reads it to
            // build the company logo path.
            moduleProfilePath = moduleProfileName;

            InitializeModuleProfileMgr();
            InitializeModuleBasicInfo();

            if (dataAccessor == null)
            {
                // Only when the module supplied no accessor; the accessor is built from the
                // default profile's catalog name and default bytes.
                dataAccessor = new IOModuleDataAccessor(catalogName, defConfigData);
            }

            // Runs after the accessor is settled, so it prefers the module's stored block and
            // falls back to a copy of the defaults.
            InitializeConfigurationData();

            InitializeSeriesRevisionList();

            resMgr = InitializeResourceManager();
            dataConvtor = InitializeDataConvertor() ?? dataConvtor;
            if (module != null)
            {
                // Overrides the default revision set by SetModuleFieldInfo with the module's real
                // revision.
                curSeriesRev = module.ModuleRevision;
                // The module ID is masked down to its slot bits, and 1 is subtracted to make the
                // slot zero-based. For example, a masked value of 3 gives slotId 2, and a masked
                // value of 0 gives -1.
                slotId = (module.ModuleID & (int)IOModuleCommonDefs.BitsMask.SLOT_MASK) - 1;
            }
            else
            {
                // No module: current revision equals the default profile's revision.
                curSeriesRev = defSeriesRev;
            }

            SetDefaultPage();

            if (resMgr == null)
            {
                logger_.ErrorFormat("ConfigPageMgrBase.Ctor: resMgr is not initialized correctly.");
            }

            // Stored last, so nothing called earlier in this constructor can use moduleMgr or
            // ioModule_. The revision handler does nothing while moduleMgr is null.
            this.moduleMgr = moduleMgr;
            this.ioModule_ = module;
        }

        #endregion

        #region Event Handler
        /// <summary>
        /// Answers a revision change from the general page. It produces configuration bytes for the
        /// new revision and raises ModuleRevisionChanged with a new accessor and the target
        /// revision's I/O layout. It does nothing once moduleMgr is null, which is the case after
        /// Dispose.
        /// </summary>
        protected void GeneralPage_ModuleRevisionChanged(object sender, ModuleRevChangedEventArgs e)
        {
            if (e != null && moduleMgr != null)
            {
                // Local array that hides the field; the field is only read, as the source for
                // conversion.
                byte[] configurationData = null;
                // If there's corresponding convter class, use it to convert data
                if (dataConvtor != null && dataConvtor.CanConvert(Revision, e.NewRevision))
                {
                    // Carries the current edits over to the new revision when the converter
                    // reports it can map Revision to NewRevision.
                    configurationData = dataConvtor.ConvertConfigData(Revision, e.NewRevision, this.configurationData);
                }
                else
                {
                    // Otherwise the edits are dropped, and the new revision's profile defaults are
                    // looked up by the same identity fields.
                    configurationData = moduleMgr.GetModuleConfigDataFromModuleProfile(upModuleId, vendorId, prodType, prodCode, e.NewRevision);
                }

                if (configurationData != null)
                {
                    // The new bytes go into a separate accessor; this handler does not change
                    // curSeriesRev, configurationData or dataAccessor.
                    IOModuleDataAccessor newDataAccessor = new IOModuleDataAccessor(CatalogName, configurationData);

                    // If no module is found for the new revision, no event is raised and nothing
                    // is logged.
                    IIOModule module = moduleMgr.GetIOModule(upModuleId, vendorId, prodType, prodCode, e.NewRevision);
                    if (module != null)
                    {
                        // Passes ioModule_, which is the module being edited, together with counts
                        // and offsets taken from the target revision's module.
                        OnModuleRevisionChanged(new ModuleSelectedEventArgs(
                                              true, ioModule_, e.NewRevision, module.InputDataCount, module.OutputDataCount,
                                              module.NumOfInputs, module.NumOfOutputs, module.NumOfStatus, module.NumOfControls, module.StatusOffset, module.ControlOffset, newDataAccessor));
                    }
                }
                else
                {
                    // Reached when neither the converter nor the module manager produced bytes.
                    logger_.ErrorFormat("ConfigPageMgrBase.GeneralPage_ModuleRevisionChanged: Failed to get module configuration data");
                }
            }
        }

        /// <summary>
        /// Routes a page edit to the matching UpdateConfigurationData overload. Edits to the raw
        /// configuration block are applied as masked or ranged byte edits by data type. Any other
        /// item name goes straight to the data accessor.
        /// </summary>
        protected void IConfigPage_IsDirtyChanged(object sender, PageConfigChangedEventArgs e)
        {
            if (e != null)
            {
                // This item name is the one under which the accessor holds the whole configuration
                // byte array, as the byte[] casts elsewhere in this class show.
                if (e.ConfigItemName == "7DD0EB59-6620-4c2e-8BE3-29B3BBE332ED")
                {
                    Type type = e.DataType;

                    // DataType selects the generic args type. If the cast to
                    // PageConfigChangedEventArgs<T> fails, the edit is silently ignored.
                    if (type == typeof(byte))
                    {
                        PageConfigChangedEventArgs<byte> config = e as PageConfigChangedEventArgs<byte>;

                        if (config != null)
                        {
                            UpdateConfigurationData(config.ConfigData, config.Mask, config.ByteOffset);
                        }
                    }
                    else if (type == typeof(UInt16))
                    {
                        PageConfigChangedEventArgs<ushort> config = e as PageConfigChangedEventArgs<ushort>;

                        if (config != null)
                        {
                            UpdateConfigurationData(config.ConfigData, config.Mask, config.ByteOffset);
                        }
                    }
                    else if (type == typeof(UInt32))
                    {
                        PageConfigChangedEventArgs<UInt32> config = e as PageConfigChangedEventArgs<UInt32>;

                        if (config != null)
                        {
                            UpdateConfigurationData(config.ConfigData, config.Mask, config.ByteOffset);
                        }
                    }
                    else if (type == typeof(UInt64))
                    {
                        PageConfigChangedEventArgs<UInt64> config = e as PageConfigChangedEventArgs<UInt64>;

                        if (config != null)
                        {
                            UpdateConfigurationData(config.ConfigData, config.Mask, config.ByteOffset);
                        }
                    }
                    else if (type == typeof(byte[]))
                    {
                        // Block case: RawData is copied whole at ByteOffset, and then the full
                        // array is written through to the accessor.
                        byte[] config = e.RawData as byte[];

                        if (config != null)
                        {
                            UpdateConfigurationData(config, config.Length, e.ByteOffset);
                        }
                    }
                }
                else
                {
                    // Named items skip configurationData and update only the accessor.
                    UpdateConfigurationData(e.ConfigItemName, e.RawData);
                }
            }
        }
        #endregion

        #region Internal Event Handler
        /// <summary>
        /// Copies the delegate into a local before the null check, so a concurrent remove after the
        /// check cannot leave it null at the call.
        /// </summary>
        protected void OnModuleRevisionChanged(ModuleSelectedEventArgs e)
        {
            EventHandler<ModuleSelectedEventArgs> handler = null;
            System.Threading.Interlocked.Exchange(ref handler, _ModuleRevisionChanged);
            if (handler != null)
            {
                handler(this, e);
            }
        }
        /// <summary>
        /// Raised after every successful update, with plain EventArgs, so subscribers must read
        /// IsDirty or the data themselves.
        /// </summary>
        protected void OnIsDirtyChanged()
        {
            EventHandler handler = null;
            System.Threading.Interlocked.Exchange(ref handler, _IsDirtyChanged);
            if (handler != null)
            {
                handler(this, new EventArgs());
            }
        }
        #endregion

        #region Private Methods
        #region Module Profile Info Mgr
        /// <summary>
        /// Copies every identity, layout and file field from one profile into this object; a null
        /// profile leaves all fields unchanged.
        /// </summary>
        private void SetModuleFieldInfo(IIOModule moduleProfile)
        {
            if (moduleProfile == null)
            {
                return;
            }

            moduleType = moduleProfile.ModuleType;
            catalogName = moduleProfile.CatalogName;
            prodType = moduleProfile.ProductType;
            prodCode = moduleProfile.ProductCode;
            vendorId = moduleProfile.VendorID;
            category = moduleProfile.Category;
            upModuleId = moduleProfile.UpModuleID;
            // The chosen profile's revision becomes the default; the second constructor may later
            // replace curSeriesRev with the module's own revision.
            defSeriesRev = moduleProfile.ModuleRevision;
            numOfInputs = moduleProfile.NumOfInputs;
            numOfInputConfigGrps = moduleProfile.NumOfInputConfigGrps;
            inputsOffset = moduleProfile.InputsOffset;
            numOfOutputs = moduleProfile.NumOfOutputs;
            numOfOutputConfigGrps = moduleProfile.NumOfOutputConfigGrps;
            outputsOffset = moduleProfile.OutputsOffset;
            numOfConfigWords = moduleProfile.NumOfConfigData;
            numOfStatus = moduleProfile.NumOfStatus;
            numOfControls = moduleProfile.NumOfControls;
            statusOffset = moduleProfile.StatusOffset;
            controlOffset = moduleProfile.ControlOffset;
            numOfUnusedInputs = moduleProfile.NumOfUnusedInputs;
            numOfUnusedOutputs = moduleProfile.NumOfUnusedOutputs;
            cipClass = moduleProfile.CipClass;
            targetFamilies = moduleProfile.TargetFamilies;
            targetExceptions = moduleProfile.TargetExceptions;
            uDFBLibrary = moduleProfile.UDFBLibrary;
            helpFileName = moduleProfile.HelpFile;
            // Cast to byte[]; the constructors clone this array or hand it to a new accessor.
            defConfigData = (byte[])moduleProfile.DataAccessor.GetConfigItemValue("7DD0EB59-6620-4c2e-8BE3-29B3BBE332ED");
            imageFileName = moduleProfile.ModuleImageName;
            iconFileName = moduleProfile.ModuleIconName;
            moduleProfileVersion = moduleProfile.ModuleProfileVersion;
            minCCWVersion = moduleProfile.MinCCWVersion;
            minFWOSVersion = moduleProfile.MinFWOSVersion;
            supportedSlot = moduleProfile.SupportedSlots;
            description = moduleProfile.Description;
            vendorName = moduleProfile.VendorName;
            maxNumInSlots = moduleProfile.MaxNumInSlots;
            // Company info goes through FormatCompanyInfo, which can rewrite its logo path in
            // place.
            companyInfo = FormatCompanyInfo(moduleProfile.CompanyInfo);
        }

        /// <summary>
        /// Makes a relative logo name relative to the profile's folder. It sets CompanyLogo on the
        /// instance it is given and returns that same instance, so every holder of that object sees
        /// the new path.
        /// </summary>
        ICompanyInfo FormatCompanyInfo(ICompanyInfo companyInfoValue)
        {
            if (companyInfoValue == null)
            {
                return null;
            }
            // No logo name, or no usable profile path, means the value comes back unchanged.
            if (string.IsNullOrWhiteSpace(companyInfoValue.CompanyLogo))
            {
                return companyInfoValue;
            }
            String profilePath = GetProfileParentPath();
            if (string.IsNullOrWhiteSpace(profilePath))
            {
                return companyInfoValue;
            }

            // Example: profile path "Profiles\A\mod.xml" and logo "logo.png" give
            // "Profiles\A\logo.png". The logo name is prefixed every time this runs, with no check
            // for whether it is already a full path.
            String logoPath = String.Format("{0}\\{1}", profilePath, companyInfoValue.CompanyLogo);

            companyInfoValue.CompanyLogo = logoPath;

            return companyInfoValue;
        }

        /// <summary>
        /// Everything before the last backslash. A path with no backslash gives an empty string.
        /// </summary>
        private String GetProfileParentPath()
        {
            if (string.IsNullOrWhiteSpace(moduleProfilePath))
            {
                return string.Empty;
            }

            Int32 lastIndexOfPath = moduleProfilePath.LastIndexOf('\\');
            if (lastIndexOfPath < 0)
            {
                return string.Empty;
            }

            // Example: "Profiles\A\mod.xml" gives "Profiles\A"; "mod.xml" gives an empty string.
            return moduleProfilePath.Substring(0, lastIndexOfPath);
        }

        /// <summary>
        /// Chooses which profile supplies the module's basic fields. The first profile flagged
        /// IsDefaultRevision wins; with no missing or empty list, the last profile is used. For
        /// example, profiles for revisions 1, 2 and 3 with none flagged give revision 3's fields.
        /// </summary>
        protected virtual void InitializeModuleBasicInfo()
        {
            if (moduleProfileMgr == null)
            {
                logger_.ErrorFormat("InitializeModuleBasicInfo function failed!");
                return;
            }

            if (moduleProfileMgr.ModuleProfiles == null ||
                moduleProfileMgr.ModuleProfiles.Count() <= 0)
            {
                logger_.ErrorFormat("InitializeModuleBasicInfo function failed!");
                return;
            }

            bool hasDefault = false;
            // The loop returns at the first default it finds, so later profiles that are also
            // flagged are ignored.
            foreach (IIOModule profile in moduleProfileMgr.ModuleProfiles)
            {
                if (profile.IsDefaultRevision)
                {
                    hasDefault = true;
                    SetModuleFieldInfo(profile);
                    return;
                }
            }
            if (!hasDefault)
            {//if default revision not found in this catalog, return last one
                // Reached only when no profile is flagged.
                SetModuleFieldInfo(moduleProfileMgr.ModuleProfiles.LastOrDefault());
            }
        }

        /// <summary>
        /// Rebuilds the supported-revision list from scratch. The list is kept and cleared, not
        /// replaced, so any caller holding SupportedRevisions sees the new contents.
        /// </summary>
        protected virtual void InitializeSeriesRevisionList()
        {
            // There may be more than one revisions supported by each catalog
            // The initialization is then be overwritten in each derived catalog class
            if (validSeriesRevs != null)
            {
                validSeriesRevs.Clear();
            }
            else
            {
                validSeriesRevs = new List<ushort>();
            }

            if (moduleProfileMgr == null)
            {
                return;
            }
            if (moduleProfileMgr.ModuleProfiles == null ||
                moduleProfileMgr.ModuleProfiles.Count() <= 0)
            {
                return;
            }

            // Revisions are added in profile order, and duplicates are kept.
            foreach (IIOModule profile in moduleProfileMgr.ModuleProfiles)
            {
                validSeriesRevs.Add(profile.ModuleRevision);
            }
        }

        /// <summary>
        /// Page list keyed by display order; the base class offers only the general page, with the
        /// module's help file.
        /// </summary>
        protected virtual SortedList<int, ModulePageInfo> GetConfigPageList()
        {
            return new SortedList<int, ModulePageInfo>() 
            { 
                {(int)PageNumByDefaultOrder.General, new ModulePageInfo(CommDefs.GeneralPageID, IOFrameworkSDK.IOFrameWorkGeneralCaption, helpFileName, true)},
            };
        }

        /// <summary>
        /// Currently the first page is the default page
        /// In order to be consistent with the legacy framework, the general page is the default
        /// </summary>
        protected virtual void SetDefaultPage()
        {
            defaultPageID = CommDefs.GeneralPageID;
        }

        /// <summary>
        /// Every page this returns is already subscribed to IsDirtyChanged, so its edits reach
        /// configurationData or the accessor.
        /// </summary>
        public virtual IConfigPage GetConfigPage(Guid pageID, string catalogName, Version fwOSVersion)
        {
            IConfigPage page = CreateConfigPageInstance(pageID, catalogName, fwOSVersion);

            if (page != null)
            {
                // Each call creates a new page and adds one more subscription, which holds a
                // reference back to this manager.
                page.IsDirtyChanged += new EventHandler<PageConfigChangedEventArgs>(IConfigPage_IsDirtyChanged);
            }

            return page;
        }

        /// <summary>
        /// The base ignores pageID, catalogName and fwOSVersion and returns a general page every
        /// time.
        /// </summary>
        protected virtual IConfigPage CreateConfigPageInstance(Guid pageID, string catalogName, Version fwOSVersion)
        {
            GeneralModulePage configPage = new GeneralModulePage(this);

            if (configPage != null)
            {
                // Only pages built here get the revision hookup; an override that builds other
                // pages must subscribe them itself if it needs revision changes.
                configPage.ModuleRevisionChanged += new EventHandler<ModuleRevChangedEventArgs>(GeneralPage_ModuleRevisionChanged);
            }

            return configPage;
        }
        #endregion

        /// <summary>
        /// The accessor's stored block wins. The fallback is a copy of the defConfigData array,
        /// so later masked edits do not change the defaults.
        /// </summary>
        protected virtual void InitializeConfigurationData()
        {            
            // configurationData is the stored array itself, with no copy, so masked edits change
            // the accessor's own array if the accessor returns its internal storage.
            if(dataAccessor != null)
            { 
                configurationData = (byte[])dataAccessor.GetConfigItemValue("7DD0EB59-6620-4c2e-8BE3-29B3BBE332ED");
            }
            if (configurationData == null)
            {
                // If the defaults are also null, configurationData stays null.
                configurationData = this.DefaultConfigData != null ? (byte[])this.DefaultConfigData.Clone() : null;
            }
        }
        #endregion

        #region Public Methods
        #region IModule Members
        /// <summary>
        /// Zero-based value computed in the module constructor.
        /// </summary>
        public virtual int GetModuleSlotId()
        {
            return slotId;
        }
        #endregion

        #region IDisposable Members
        public void Dispose()
        {
            // Do NOT change this code
            // Put cleanup code in Dispose(bool isDisposing) below
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Runs once: IsDisposed stops repeated calls. Only moduleMgr is released, which turns the
        /// revision-change handler into a no-op.
        /// </summary>
        protected virtual void Dispose(bool isDisposing)
        {
            if (!IsDisposed)
            {
                if (isDisposing)
                {
                    // Dispose all managed resources.
                    moduleMgr = null;
                }
                IsDisposed = true;
            }
        }
        #endregion
        #endregion

        #region IConfigPageMgr implementation
        /// <summary>
        /// Set only by Dispose(bool).
        /// </summary>
        protected bool IsDisposed { get; private set; }

        /// <summary>
        /// Lock-free subscription: each pass combines or removes the delegate against a snapshot.
        /// CompareExchange commits only if the field still holds that snapshot, and otherwise the
        /// loop retries with the value it found.
        /// </summary>
        public event EventHandler IsDirtyChanged
        {
            add
            {
                EventHandler handler = _IsDirtyChanged;
                EventHandler oldHandler;
                do
                {
                    oldHandler = handler;
                    EventHandler newHandler = (EventHandler)Delegate.Combine(oldHandler, value);
                    handler = System.Threading.Interlocked.CompareExchange(
                        ref _IsDirtyChanged, newHandler, oldHandler);
                }
                while (handler != oldHandler);

            }

            remove
            {
                EventHandler handler = _IsDirtyChanged;
                EventHandler oldHandler;
                do
                {
                    oldHandler = handler;
                    EventHandler newHandler = (EventHandler)Delegate.Remove(oldHandler, value);
                    handler = System.Threading.Interlocked.CompareExchange(
                        ref _IsDirtyChanged, newHandler, oldHandler);
                }
                while (handler != oldHandler);
            }
        }
        /// <summary>
        /// Same compare-and-swap loop as IsDirtyChanged, so concurrent adds and removes are not
        /// lost.
        /// </summary>
        public event EventHandler<ModuleSelectedEventArgs> ModuleRevisionChanged
        {
            add
            {
                EventHandler<ModuleSelectedEventArgs> handler = _ModuleRevisionChanged;
                EventHandler<ModuleSelectedEventArgs> oldHandler;
                do
                {
                    oldHandler = handler;
                    EventHandler<ModuleSelectedEventArgs> newHandler = (EventHandler<ModuleSelectedEventArgs>)Delegate.Combine(oldHandler, value);
                    handler = System.Threading.Interlocked.CompareExchange(
                        ref _ModuleRevisionChanged, newHandler, oldHandler);
                }
                while (handler != oldHandler);

            }

            remove
            {
                EventHandler<ModuleSelectedEventArgs> handler = _ModuleRevisionChanged;
                EventHandler<ModuleSelectedEventArgs> oldHandler;
                do
                {
                    oldHandler = handler;
                    EventHandler<ModuleSelectedEventArgs> newHandler = (EventHandler<ModuleSelectedEventArgs>)Delegate.Remove(oldHandler, value);
                    handler = System.Threading.Interlocked.CompareExchange(
                        ref _ModuleRevisionChanged, newHandler, oldHandler);
                }
                while (handler != oldHandler);
            }
        }

        /// <summary>
        /// Get the Resource Manager that handles the model
        /// </summary>
        public IModuleResourceMgr ResourceMgr
        {
            get
            {
                return resMgr;
            }
        }

        /// <summary>
        /// Data convertor will convert data from one revison to uother
        /// </summary>
        public IModuleConfigDataConvertor DataConvertor
        {
            get
            {
                return dataConvtor;
            }
        }

        /// <summary>
        /// Get Module Version
        /// </summary>
        /// <returns>Version Number</returns>
        public Version GetModuleProfileVersion()
        {
            // At current we do not set the version of the module
            // This is more for later use
            return this.version;
        }

        /// <summary>
        /// Returned as SetModuleFieldInfo left it, with the logo path possibly prefixed by the
        /// profile folder.
        /// </summary>
        public ICompanyInfo CompanyInfo
        {
            get
            {
                return this.companyInfo;
            }
        }
        #region Module Data Access Property
        /// <summary>
        /// Get Module Extended ID
        /// </summary>
        public ushort? UpModuleID
        {
            get
            {
                return this.upModuleId;
            }
        }

        /// <summary>
        /// Get Module's Vendor ID
        /// </summary>
        public ushort VendorID
        {
            get
            {
                return this.vendorId;
            }
        }

        /// <summary>
        /// Get Module's Vendor Name
        /// </summary>
        public string VendorName
        {
            get
            {
                return vendorName;
            }
        }

        /// <summary>
        /// Copied from the chosen profile; nothing in this class uses it.
        /// </summary>
        public ushort MaxNumInSlots
        {
            get
            {
                return maxNumInSlots;
            }
        }
        /// <summary>
        /// Get Module's Product Type
        /// </summary>
        public ushort ProdType
        {
            get
            {
                return this.prodType;
            }
        }

        /// <summary>
        /// Get Module's Product Code
        /// </summary>
        public ushort ProdCode
        {
            get
            {
                return this.prodCode;
            }
        }

        /// <summary>
        /// Get Module's Series, Reserver, Revision
        /// </summary>
        public ushort Revision
        {
            get
            {
                return this.curSeriesRev;
            }
        }

        /// <summary>
        /// Read by the revision handler to name the new accessor.
        /// </summary>
        public string CatalogName
        {
            get
            {
                return this.catalogName;
            }
        }
        #endregion

        #region Module Data Description
        /// <summary>
        /// Get Number of Input Data
        /// </summary>
        public ushort NumOfInputs
        {
            get
            {
                return this.numOfInputs;
            }
        }

        /// <summary>
        /// Get Number of Output Data
        /// </summary>
        public ushort NumOfOutputs
        {
            get
            {
                return this.numOfOutputs;
            }
        }

        /// <summary>
        /// Get Number of Input Groups
        /// </summary>
        public ushort NumOfInputGrp
        {
            get
            {
                return this.numOfInputConfigGrps;
            }
        }

        /// <summary>
        /// Get Number of Output Groups
        /// </summary>
        public ushort NumOfOutputGrp
        {
            get
            {
                return this.numOfOutputConfigGrps;
            }
        }

        /// <summary>
        /// Get Number of Default Configuration Data With Each Element
        /// Occupying 4 Bytes
        /// </summary>
        public ushort NumOfDefConfigData
        {
            get
            {
                return this.numOfConfigWords;
            }
        }

        /// <summary>
        /// Get Input Data Offset From The Start of Connection Input Data
        /// </summary>
        public ushort InputsOffset
        {
            get
            {
                return this.inputsOffset;
            }
        }

        /// <summary>
        /// Get Ouput Data Offset From The Start of Connection Output Data
        /// </summary>
        public ushort OutputsOffset
        {
            get
            {
                return this.outputsOffset;
            }
        }

        /// <summary>
        /// Get Module Category
        /// </summary>
        public Categories Category
        {
            get
            {
                return this.category;
            }
        }

        public ushort UISupport
        {
            get
            {
                return this.uiSupport;
            }
        }

        /// <summary>
        /// Get Module's Description
        /// </summary>
        public string Description
        {
            get
            {
                return this.description;
            }
        }

        /// <summary>
        /// Get Array with Default Configuration Content
        /// </summary>
        public byte[] DefaultConfigData
        {
            get
            {
                return this.defConfigData;
            }
        }

        /// <summary>
        /// IsSupportedModuleType picks its matching rule from this value.
        /// </summary>
        public ushort ModuleType
        {
            get { return moduleType; }
        }

        public List<ushort> CipClass
        {
            get { return cipClass; }
        }

        public ushort NumOfStatus
        {
            get { return numOfStatus; }
        }

        public ushort NumOfControls
        {
            get { return numOfControls; }
        }

        public ushort StatusOffset
        {
            get { return statusOffset; }
        }

        public ushort ControlOffset
        {
            get { return controlOffset; }
        }

        public ushort NumOfUnusedInputs
        {
            get { return numOfUnusedInputs; }
        }

        public ushort NumOfUnusedOutputs
        {
            get { return numOfUnusedOutputs; }
        }

        public string UDFBLibrary
        {
            get { return uDFBLibrary; }
        }

        public string HelpFileName
        {
            get { return helpFileName; }
        }

        public List<string> TargetFamilies
        {
            get { return targetFamilies; }
        }

        public List<string> TargetExceptions
        {
            get { return targetExceptions; }
        }

        /// <summary>
        /// Loads a new Image from disk on every read, so callers own the result and should dispose
        /// it. This getter reads iconFileName.
        /// </summary>
        public Image ModuleImage
        {
            get
            {
                Image image = null;
                // This file will be used to display module in profile
                try
                {
                    // Looks next to the derived class's assembly. A null file name makes
                    // Path.Combine throw, which also lands in the catch.
                    string iconPath = Path.Combine(Path.GetDirectoryName(GetType().Assembly.Location), iconFileName);
                    image = Image.FromFile(iconPath);
                }
                catch
                {
                    logger_.ErrorFormat("Image file for {0} is missing, default image used", GetType().Assembly.FullName);
                    // Fallback image from the process's current working directory; if it is
                    // missing too, the exception reaches the caller.
                    string defaultPath = Path.Combine(Directory.GetCurrentDirectory(), "DefExpModule.png");
                    image = Image.FromFile(defaultPath);
                }
                return image;
            }
        }

        /// <summary>
        /// Same loading and fallback as ModuleImage, but this getter reads imageFileName.
        /// </summary>
        public Image ModuleIcon
        {
            get
            {
                Image image = null;

                try
                {
                    string imagePath = Path.Combine(Path.GetDirectoryName(GetType().Assembly.Location), imageFileName);
                    image = Image.FromFile(imagePath);
                }
                catch
                {
                    logger_.ErrorFormat("Image file for {0} is missing, default image used", GetType().Assembly.FullName);
                    string defaultPath = Path.Combine(Directory.GetCurrentDirectory(), "DefExpModule.png");
                    image = Image.FromFile(defaultPath);
                }

                return image;
            }
        }

        /// <summary>
        /// Get Module's Icon File
        /// </summary>
        public string IconFileName
        {
            get
            {
                return iconFileName;
            }
        }

        public Guid DefaultPageID
        {
            get
            {
                return defaultPageID;
            }
        }

        /// <summary>
        /// Get Module Dirty State
        /// </summary>
        public bool IsDirty
        {
            get
            {
                return this.isDirty;
            }
        }

        /// <summary>
        /// Get Module's IsOnline Flag
        /// </summary>
        public bool IsOnline
        {
            get
            {
                return moduleMgr.IsOnline;
            }
        }

        /// <summary>
        /// Get Module Image Name
        /// </summary>
        public string ImageFileName
        {
            get
            {
                return imageFileName;
            }
        }

        public Guid ModuleInstanceID
        {
            get
            {
                return moduleInstance;
            }
        }

        /// <summary>
        /// Get all the instances of configuration powepages
        /// </summary>
        public SortedList<int, ModulePageInfo> PageInfoInstances
        {
            // Calls the virtual GetConfigPageList, so each read builds a new list.
            get
            {
                return GetConfigPageList();
            }
        }

        public string ModuleProfilePath
        {
            get
            {
                return moduleProfilePath;
            }
        }
        #endregion

        #region Expose module functionality
        /// <summary>
        /// Update Configuration Data Element
        /// </summary>
        /// <param name="newData">New Data</param>
        /// <param name="mask">Mask For The Bit 'newData' To Be Written To The Configuration Data</param>
        /// <param name="byteOffset">Byte Offset of the configuration data element based upon 4-byte alignment</param>
        /// <returns>False if this operation is not applicable</returns>
        public bool UpdateConfigurationData(byte newData, byte mask, int byteOffset)
        {
            // Only the upper bound is checked; the other overloads check the whole width, offset
            // plus size.
            if (byteOffset >= this.configurationData.Length)
            {
                return false;
            }

            // Update the mask'ed bits of data
            byte data = (byte)((((UInt32)mask ^ 0xFF) & this.configurationData[byteOffset]) | (newData & mask));
            this.configurationData[byteOffset] = data;

            // The change stays in configurationData; it is not pushed to the accessor here.
            isDirty = true;
            // Dirty State Change
            OnIsDirtyChanged();
            return true;
        }

        /// <summary>
        /// Update Configuration Data Element
        /// </summary>
        /// <param name="newData">New Data</param>
        /// <param name="mask">Mask For The Bit 'newData' To Be Written To The Configuration Data</param>
        /// <param name="byteOffset">Byte Offset of the configuration data element based upon 4-byte alignment</param>
        /// <returns>False if this operation is not applicable</returns>
        public bool UpdateConfigurationData(ushort newData, ushort mask, int byteOffset)
        {
            // For now only support byte and sid words
            if ((byteOffset + sizeof(UInt16)) > this.configurationData.Length)
            {
                logger_.ErrorFormat("ModuleControlBase.UpdateConfigurationData: invalid offset, {0}", byteOffset);
                return false;
            }

            // BitConverter uses the machine's byte order, which is little-endian on the usual .NET
            // platforms. Example: bytes 34 12 read as 0x1234, and with mask 0x00FF and new 0x0056
            // the result is 0x1256, written back as 56 12.
            UInt16 data = (UInt16)((((UInt32)mask ^ 0xFFFF) & BitConverter.ToUInt16(this.configurationData, byteOffset)) | (newData & mask));
            // Split back into bytes in the same order BitConverter read them, so untouched bits
            // keep their original byte positions.
            Byte[] reor_data = BitConverter.GetBytes(data);
            for (int i = 0; i < sizeof(UInt16); i++)
            {
                this.configurationData[i + byteOffset] = reor_data[i];
            }

            isDirty = true;
            // Dirty State Change
            OnIsDirtyChanged();
            return true;
        }

        /// <summary>
        /// Update Configuration Data Element
        /// </summary>
        /// <param name="newData">New Data</param>
        /// <param name="mask">Mask For The Bit 'newData' To Be Written To The Configuration Data</param>
        /// <param name="byteOffset">Byte Offset of the configuration data element based upon 4-byte alignment</param>
        /// <returns>False if this operation is not applicable</returns>
        public bool UpdateConfigurationData(uint newData, uint mask, int byteOffset)
        {
            // For now only support byte and sid words
            if ((byteOffset + sizeof(UInt32)) > this.configurationData.Length)
            {
                logger_.ErrorFormat("ModuleControlBase.UpdateConfigurationData: invalid offset, {0}", byteOffset);
                return false;
            }

            // Same masked merge for four bytes: with an 8-byte array, offset 4 fits (4+4=8) and
            // offset 5 is rejected (9>8).
            UInt32 data = (mask ^ 0xFFFFFFFF) & BitConverter.ToUInt32(this.configurationData, byteOffset) | (newData & mask);
            Byte[] reor_data = BitConverter.GetBytes(data);
            for (int i = 0; i < sizeof(UInt32); i++)
            {
                this.configurationData[i + byteOffset] = reor_data[i];
            }

            isDirty = true;
            // Dirty State Change
            OnIsDirtyChanged();
            return true;
        }

        /// <summary>
        /// Update Configuration Data Element
        /// </summary>
        /// <param name="newData">New Data</param>
        /// <param name="mask">Mask For The Bit 'newData' To Be Written To The Configuration Data</param>
        /// <param name="byteOffset">Byte Offset of the configuration data element based upon 4-byte alignment</param>
        /// <returns>False if this operation is not applicable</returns>
        public bool UpdateConfigurationData(ulong newData, ulong mask, int byteOffset)
        {
            // For now only support byte and sid words
            if ((byteOffset + sizeof(UInt64)) > this.configurationData.Length)
            {
                logger_.ErrorFormat("ModuleControlBase.UpdateConfigurationData: invalid offset, {0}", byteOffset);
                return false;
            }

            // Same masked merge over eight bytes; the XOR with all ones is the bitwise complement
            // of the mask.
            UInt64 data = (mask ^ 0xFFFFFFFFFFFFFFFF) & BitConverter.ToUInt64(this.configurationData, byteOffset) | (newData & mask);
            Byte[] reor_data = BitConverter.GetBytes(data);
            for (int i = 0; i < sizeof(UInt64); i++)
            {
                this.configurationData[i + byteOffset] = reor_data[i];
            }

            isDirty = true;
            // Dirty State Change
            OnIsDirtyChanged();
            return true;
        }

        /// <summary>
        /// Update Configuration Data Element
        /// </summary>
        /// <param name="newData">New Data</param>
        /// <param name="length">The bytes to be updated</param>
        /// <param name="byteOffset">Byte Offset of the configuration data element based upon 4-byte alignment</param>
        /// <returns>False if this operation is not applicable</returns>
        public bool UpdateConfigurationData(byte[] newData, int length, int byteOffset)
        {
            // Returns false for a null array or when length is larger than the data supplied.
            if (newData == null || newData.Length < length)
            {
                return false;
            }

            // The range check uses the whole newData length, while the copy below uses length.
            if ((byteOffset + newData.Length) > this.configurationData.Length)
            {
                return false;
            }

            for (int i = 0; i < length; i++)
            {
                this.configurationData[byteOffset + i] = newData[i];
            }

            // Set before the write-through, so even if the accessor rejects it, the flag is true
            // and the local bytes are changed. IsDirtyChanged is raised only if the accessor
            // accepts.
            isDirty = true;

            // Writes the full working array back under the configuration block's item name; the
            // result decides this method's return value.
            return UpdateConfigurationData("7DD0EB59-6620-4c2e-8BE3-29B3BBE332ED", this.configurationData);

        }

        /// <summary>
        /// Succeeds only when an accessor exists and returns the success code; only then are
        /// isDirty set and IsDirtyChanged raised.
        /// </summary>
        public bool UpdateConfigurationData(string name, object newData)
        {
            bool isSuccess = false;
            if (DataAccessor != null)
            {
                int returnVal = DataAccessor.SetConfigItemValue(name, newData);
                if (returnVal == (int)DataAccessorErrorCode.eErrorCode_Success)
                {
                    isDirty = true;
                    OnIsDirtyChanged();
                    isSuccess = true;
                }
            }
            return isSuccess;
        }

        /// <summary>
        /// Always returns false without touching any data.
        /// </summary>
        public bool UpdateConfigurationData(ushort classID, ushort instID, ushort attrID, object newData)
        {
            return false;
        }

        /// <summary>
        /// Get Supported Revisions
        /// </summary>
        public List<UInt16> SupportedRevisions
        {
            get
            {
                return this.validSeriesRevs;
            }
        }

        public ushort DefaultRevision
        {
            get
            {
                return defSeriesRev;
            }
        }

        public ushort CurrentRevision
        {
            get
            {
                return this.curSeriesRev;
            }
        }

        /// <summary>
        /// Checks whether a module belongs to this catalog: the module type must match, then the
        /// type's identity fields must match, and finally the revision must be in
        /// SupportedRevisions. Any other module type gives false.
        /// </summary>
        public bool IsSupportedModuleType(IIOModule module)
        {
            if (module == null)
            {
                return false;
            }

            if (moduleType != module.ModuleType)
            {
                return false;
            }

            // With this type, identity is UpModuleID plus VendorID; the product fields are not
            // compared.
            if (moduleType == 2)
            {
                // Nullable comparison: both null counts as equal, and one null does not.
                if (upModuleId == module.UpModuleID && vendorId == module.VendorID)
                {
                    // The module revision must be one of the supported revisions
                    return (0 <= SupportedRevisions.FindIndex((UInt16 rev) => rev == module.ModuleRevision));
                }
                else
                {
                    return false;
                }
            }
            else if (moduleType == 1)
            {
                // With this type, identity is vendor, product type and product code.
                if ((vendorId == module.VendorID) && (prodType == module.ProductType) && (prodCode == module.ProductCode))
                {
                    // The module revision must be one of the supported revisions
                    return (0 <= SupportedRevisions.FindIndex((UInt16 rev) => rev == module.ModuleRevision));
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Get Module Profile Version
        /// </summary>
        public Version ModuleProfileVersion
        {
            get
            {
                return this.moduleProfileVersion;
            }
        }

        /// <summary>
        /// Get Minimum CCW Version
        /// </summary>
        public Version MinCCWVersion
        {
            get
            {
                return this.minCCWVersion;
            }
        }

        /// <summary>
        /// Get Minimum Firmware OS Version
        /// </summary>
        public Version MinFWOSVersion
        {
            get
            {
                return this.minFWOSVersion;
            }
        }

        public IConfigDataAccessor DataAccessor
        {
            get { return this.dataAccessor; }
        }
        public ushort SupportedSlot
        {
            get
            {
                return supportedSlot;
            }
        }
        #endregion

        #region Module Profile Manager
        /// <summary>
        /// Passes the profile manager's list straight through; it is not copied.
        /// </summary>
        public IEnumerable<IIOModule> Modules
        {
            get
            {
                return moduleProfileMgr.ModuleProfiles.AsEnumerable();
            }
        }

        /// <summary>
        /// Throws rather than returning null when no module was given to the constructor.
        /// </summary>
        public IIOModule IOModuleObj
        {
            get
            {
                if (ioModule_ == null)
                {
                    throw new Exception("ConfigPageMgr.ioModule_ is null");
                }
                return ioModule_;
            }
        }

        #endregion

        #region Handle SDK Event Section
        /// <summary>
        /// Empty virtual hooks: the base takes no action on project, transfer, build, online, mode,
        /// controller or data events, and derived classes override only the ones they handle.
        /// </summary>
        public virtual void OnProjectOpen(EventArgs e)
        {
            return;
        }

        public virtual void OnProjectClosed(EventArgs e)
        {
            return;
        }

        public virtual void OnProjectImproted(EventArgs e)
        {
            return;
        }

        public virtual void OnProjectExported(EventArgs e)
        {
            return;
        }

        public virtual void OnBeforeDownload(EventArgs e)
        {
            return;
        }

        public virtual void OnAfterDownload(EventArgs e)
        {
            return;
        }

        public virtual void OnBeforeUpload(EventArgs e)
        {
            return;
        }

        public virtual void OnAfterUpload(EventArgs e)
        {
            return;
        }

        public virtual void OnStartBuild(EventArgs e)
        {
            return;
        }

        public virtual void OnIsOnlineChanged(OnlineStateChangeEventArgs e)
        {
            return;
        }

        public virtual void OnRmdModeChanged(RmdModeChangedEventArgs e)
        {
            return;
        }

        public virtual void OnControllerStateChanged(ControllerStateChangedEventArgs e)
        {
            return;
        }

        public virtual void OnConfigDataRefreshed(EventArgs e)
        {
            return;
        }

        public virtual void OnCIPObjectDataChanged(EventArgs e)
        {
            return;
        }
        #endregion

        #endregion
    }
}
