/*
 * Holds the description of one I/O module for catalog and configuration code: identity, revision,
 * channel counts and offsets, slot and controller restrictions, images and configuration data. The
 * main constructor copies all of it from a loaded module profile through InitializeData. A second
 * constructor takes identity values directly and leaves the profile, page manager and data
 * accessor unset. Afterwards the Update methods overwrite single fields, or nearly all of them
 * through UpdateModuleInfo, and the configuration data accessor can be replaced or shared with a
 * matching module. Localized page names and descriptions come from the page manager's resource
 * manager, and images and icons load lazily from files, with a default picture as fallback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Drawing;
using TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationServiceInterface;
using SELDALOR.DataAccessor;
using log4net;
using System.Resources;
using System.Globalization;
using SELDALOR.IOFramework.Globalization;
using SELDALOR.MSP.ModuleProfileLoader.Base;


namespace SELDALOR.IOFramework
{
    /// <summary>
    /// IOModule class
    /// Could be a mixture of Modular product or non-Modular product.
    /// </summary>
    class IOModule : IIOModuleEx
    {
        #region constructors
        /// <summary>
        /// The page manager may be null. In that case GetConfigPageInfoSet returns null,
        /// GetModuleDescription returns the unknown-module text and GetDefaultPageGuid returns
        /// Guid.Empty.
        /// </summary>
        public IOModule(IModuleCatalogInfo catalogInfo, SELDALOR.MSP.ModuleProfileLoader.Base.ModuleInfoInterface.IModule module, IModuleConfigPageMgr moduleConfigPageMgr, string profileFolderPath)
        {
            this.module_ = module;
            // Assigned before InitializeData because that method combines this folder with the
            // relative file names in the profile. Path.Combine throws on a null first argument, so
            // any non-blank name would fail if this line came second.
            this.profileFolderPath_ = profileFolderPath;
            this.InitializeData(catalogInfo, module, moduleConfigPageMgr);
        }

        /// <summary>
        /// Reads the IdentityInfo, ChannelInfo, ConfigDataInfo, LimitInfo, UDFBInfo, HelpTopicInfo,
        /// ImageResourceInfo and VersionControlInfo sections without null checks, so each of them
        /// must be present in the profile.
        /// </summary>
        private void InitializeData(IModuleCatalogInfo catalogInfo, SELDALOR.MSP.ModuleProfileLoader.Base.ModuleInfoInterface.IModule module, IModuleConfigPageMgr moduleConfigPageMgr)
        {
            this.moduleType_ = module.IdentityInfo.ModuleType;
            this.upModuleID_ = module.IdentityInfo.UpModuleID;
            this.vendorID_ = module.IdentityInfo.VendorID;
            this.prodType_ = module.IdentityInfo.ProductType;
            this.prodCode_ = module.IdentityInfo.ProductCode;
            // UpdateModuleID and UpdateModuleInfo can change this later.
            this.moduleID_ = 0; //Default ModuleID for top-level module is 0
            this.moduleRev_ = module.IdentityInfo.ModuleRevision;
            this.isDefaultRevision_ = module.IdentityInfo.IsDefaultRevision;
            this.numOfInputs_ = module.ChannelInfo.NumOfInputs;
            this.numOfInputConfigGrps_ = module.ChannelInfo.NumOfInputConfigGrps;
            this.inputsOffset_ = module.ChannelInfo.InputsOffset;
            this.numOfOutputs_ = module.ChannelInfo.NumOfOutputs;
            this.numOfOutputConfigGrps_ = module.ChannelInfo.NumOfOutputConfigGrps;
            this.outputsOffset_ = module.ChannelInfo.OutputsOffset;
            this.numOfConfigData_ = module.ConfigDataInfo.NumOfConfigData;
            this.numOfStatus_ = module.ChannelInfo.NumOfStatus;
            this.statusOffset_ = module.ChannelInfo.StatusOffset;
            this.numOfControls_ = module.ChannelInfo.NumOfControls;
            this.controlOffset_ = module.ChannelInfo.ControlOffset;
            this.numOfUnusedInputs_ = module.ChannelInfo.NumOfUnusedInputs;
            this.numOfUnusedOutputs_ = module.ChannelInfo.NumOfUnusedOutputs;
            this.uiSupport_ = 0; //Should be deprecated
            // GetDefaultConfigData reads this accessor before it considers the page manager. The
            // accessor is built from the catalog name and the profile's default configuration
            // data.
            this.dataAccessor_ = new IOModuleDataAccessor(module.IdentityInfo.CatalogName,
                module.ConfigDataInfo.DefConfigData.ToArray());
           
            //Restrictions info and slot info for Backplanes
            this.supportedSlots_ = module.LimitInfo.SupportedSlots;
            this.cipClass_ = module.ConfigDataInfo.CipClass;
            this.targetFamilies_ = module.LimitInfo.TargetFamilies;
            this.targetExceptions_ = module.LimitInfo.TargetExceptions;
            // A blank library name leaves UDFBLibrary null. Any other name is resolved against the
            // profile folder, and a rooted name is kept as is by Path.Combine.
            if (!string.IsNullOrWhiteSpace(module.UDFBInfo.UDFBLibrary))
            {
                this.UDFBLibrary_ = System.IO.Path.Combine(this.ProfileFolderPath, module.UDFBInfo.UDFBLibrary);
            }
            this.helpFile_ = module.HelpTopicInfo.HelpTopic;
            // A blank image or icon name leaves the path null. The lazy ModuleImage and ModuleIcon
            // getters then fail to load it and switch to the default picture.
            if (!string.IsNullOrWhiteSpace(module.ImageResourceInfo.ModuleImageName))
            {
                this.moduleImageName_ = System.IO.Path.Combine(this.ProfileFolderPath, module.ImageResourceInfo.ModuleImageName);
            }
            if (!string.IsNullOrWhiteSpace(module.ImageResourceInfo.ModuleIconName))
            {
                this.moduleIconName_ = System.IO.Path.Combine(this.ProfileFolderPath, module.ImageResourceInfo.ModuleIconName);
            }
            //End of restrictions info            
            this.MinCCWVersion = module.VersionControlInfo.MinCCWVersion;
            // Only a profile that implements IDllModule carries a module version. Any other
            // profile is recorded as version 0.0.
            this.ModuleProfileVersion = (module is SELDALOR.MSP.ModuleProfileLoader.Base.ModuleInfoInterface.IDllModule) ? (module as SELDALOR.MSP.ModuleProfileLoader.Base.ModuleInfoInterface.IDllModule).ModuleVersion : new System.Version(0, 0);
            this.MinFWOSVersion = module.VersionControlInfo.MinFWOSVersion;
            this.moduleConfigPageMgr_ = moduleConfigPageMgr;
            this.companyInfo_ = module.IdentityInfo.CompanyInfo;
            this.vendorName_ = module.IdentityInfo.VendorName;
            this.maxNumInSlots_ = module.LimitInfo.MaxNumInSlots;            

            // Set module catalog info.
            if (catalogInfo != null)
            {
                this.catalog_ = catalogInfo.CatalogName;
                this.desc_ = catalogInfo.Description;
                this.category_ = catalogInfo.Category;
                this.moduleIcon_ = catalogInfo.ModuleIcon;
            }
        }

       


        /// <summary>
        /// Constructor called by I18N implementation to construct IOModule from IOModuleI18N profile.
        /// </summary>
        public IOModule(IModuleCatalogInfo catalogInfo, Version minCCWVer, Version minFWOSVer,
            ushort moduleType, ushort upModuleId, ushort vendorId, ushort prodType, ushort prodCode,
            ushort moduleRev, ushort UISupport)
        {
            // Unlike the profile constructor, this one reads catalogInfo without a null check. It
            // leaves Module, ProfileFolderPath, the page manager, channel counts,
            // ModuleProfileVersion and the data accessor at their defaults, so
            // GetDefaultConfigData returns null.
            this.catalog_ = catalogInfo.CatalogName;
            this.moduleIcon_ = catalogInfo.ModuleIcon;
            this.category_ = catalogInfo.Category;
            this.desc_ = catalogInfo.Description;

            this.moduleType_ = moduleType;
            this.upModuleID_ = upModuleId;
            this.vendorID_ = vendorId;
            this.prodType_ = prodType;
            this.prodCode_ = prodCode;
            this.moduleRev_ = moduleRev;
            this.uiSupport_ = UISupport;

            this.minCCWVer_ = minCCWVer;
            this.minFWOSVer_ = minFWOSVer;
        }
        #endregion

        /// <summary>
        /// Returns the catalog name, which is null when neither catalog info nor UpdateCatalogName
        /// supplied one.
        /// </summary>
        public override string ToString()
        {
            return this.CatalogName;
        }

        /// <summary>
        /// GetConfigPageInfoSet
        /// </summary>
        public SortedList<int, ModulePageInfo> GetConfigPageInfoSet(int lcid)
        {
            // Returns null when there is no page manager or resource source. Returns an empty list
            // when the manager has no pages or yields no ResourceManager. Otherwise each page is
            // copied with its name localized for lcid and keeps its original key, so the sort
            // order is unchanged.
            SortedList<int, ModulePageInfo> pages = new SortedList<int, ModulePageInfo>();
            if (null == this.moduleConfigPageMgr_ || null == this.moduleConfigPageMgr_.ResourceMgr)
                return null;

            SortedList<int, ModulePageInfo> orgPages = this.moduleConfigPageMgr_.PageInfoInstances;
            ResourceManager mgr = this.moduleConfigPageMgr_.ResourceMgr.GetResourceManager();
            if (orgPages != null && mgr != null)
            {
                foreach (KeyValuePair<int, ModulePageInfo> orgPageInfo in orgPages)
                {
                    // A page whose resource name ID is blank is left out of the result entirely;
                    // it is not kept under its unlocalized name.
                    string resn = this.moduleConfigPageMgr_.ResourceMgr.GetPageNameID(orgPageInfo.Value.PageID);
                    if (!string.IsNullOrWhiteSpace(resn))
                    {
                        // An unknown lcid is replaced by English in GetCultureInfo, so one bad
                        // culture number does not empty the list.
                        CultureInfo ci = GetCultureInfo(lcid);
                        try
                        {
                            string localizedPageName = mgr.GetString(resn, ci);
                            ModulePageInfo mpi = new ModulePageInfo(orgPageInfo.Value.PageID, localizedPageName, orgPageInfo.Value.HelpTopic, orgPageInfo.Value.IsDefaultPage);
                            pages.Add(orgPageInfo.Key, mpi);
                        }
                        catch (Exception ex)
                        {
                            // A lookup that throws drops only this page and logs the error. The
                            // remaining pages are still processed.
                            logger_.ErrorFormat("IOModule.GetConfigPageInfoSet: {0}", ex.Message);
                        }
                    }
                }
            }

            return pages;
        }

        /// <summary>
        /// Builds the culture for lcid. When the number is rejected as an unknown culture, the
        /// CultureNotFoundException is logged and ENG_LCID is used instead.
        /// </summary>
        private CultureInfo GetCultureInfo(int lcid)
        {
            CultureInfo ci = null;
            try
            {
                ci = new CultureInfo(lcid);
            }
            catch (CultureNotFoundException cnfex)
            {
                logger_.ErrorFormat("IOModule.GetConfigPageInfoSet: {0}", cnfex.Message);
                ci = new CultureInfo(IOModule.ENG_LCID);
            }

            return ci;
        }

        public string GetModuleDescription(int lcid)
        {
            // Starts from the generic unknown-module text. That text is returned unchanged when
            // there is no page manager, resource source or ResourceManager.
            string description = Resource.CatalogMgrUnknownModule;
            if (null == this.moduleConfigPageMgr_ || null == this.moduleConfigPageMgr_.ResourceMgr)
                return description;

            ResourceManager mgr = this.moduleConfigPageMgr_.ResourceMgr.GetResourceManager();

            if (mgr != null)
            {
                CultureInfo ci = null;
                try
                {
                    // The catch clause takes ArgumentException, which also covers
                    // CultureNotFoundException because that type derives from it. Any rejected
                    // lcid falls back to ENG_LCID.
                    ci = new CultureInfo(lcid);
                }
                catch (ArgumentException argex)
                {
                    logger_.ErrorFormat("IOModule.GetModuleDescription: {0}", argex.Message);
                    ci = new CultureInfo(IOModule.ENG_LCID);
                }

                // The stored Description replaces the unknown-module text only when this lookup
                // throws and Description is non-empty.
                try
                {
                    description = mgr.GetString(this.moduleConfigPageMgr_.ResourceMgr.ModuleDescriptionID, ci);
                }
                catch (Exception ex)
                {
                    logger_.ErrorFormat("IOModule.GetModuleDescription: {0}", ex.Message);
                    if (this.Description != null && this.Description.Length > 0)
                    {
                        description = this.Description;
                    }
                }

            }
            return description;
        }

        /// <summary>
        /// Scans the pages in ascending key order and returns the runtime class name of the first
        /// page info with a matching GUID. Returns an empty string when nothing matches or no pages
        /// exist.
        /// </summary>
        public string GetPageClassNameWithPageID(Guid pageID)
        {
            if (null != this.moduleConfigPageMgr_ &&
                null != this.moduleConfigPageMgr_.PageInfoInstances)
            {
                foreach (KeyValuePair<int, ModulePageInfo> kv in this.moduleConfigPageMgr_.PageInfoInstances)
                {
                    // Find the page having same guid
                    if (kv.Value.PageID == pageID)
                    {
                        return kv.Value.GetType().Name;
                    }
                }
            }

            //Return Empty string by default
            return string.Empty;
        }

        /// <summary>
        /// Guid.Empty means no page manager is attached, which is the case after Clone and with the
        /// identity-only constructor.
        /// </summary>
        public Guid GetDefaultPageGuid()
        {
            if (null != this.moduleConfigPageMgr_)
            {
                return this.moduleConfigPageMgr_.DefaultPageID;
            }

            return Guid.Empty;
        }

        /// <summary>
        /// The data accessor takes precedence, and its value is looked up by a fixed GUID key and
        /// cast to a byte array. The page manager's default data is used only when no accessor is
        /// set. For profile-built modules that happens only after an Update call has stored null.
        /// </summary>
        public byte[] GetDefaultConfigData()
        {
            if (null != this.dataAccessor_)
            {
                return (byte[])this.dataAccessor_.GetConfigItemValue("7DD0EB59-6620-4c2e-8BE3-29B3BBE332ED");
            }
            if (null != this.moduleConfigPageMgr_)
            {
                return this.moduleConfigPageMgr_.DefaultConfigData;
            }
            return null;
        }

        #region check supported Slots
        /// <summary>
        /// IsSupportedSlot
        /// </summary>
        public bool IsSupportedSlot(int slot)
        {
            // Slot n maps to bit n of the 16-bit SupportedSlots mask. Example: with a mask of
            // 0x000A (bits 1 and 3), slot 3 gives 1<<3 = 8 and 8 & 10 = 8, so it is supported;
            // slot 2 gives 4 & 10 = 0, so it is not. For slots 16 to 31 the bit falls outside the
            // ushort, the cast gives 0, and the slot is reported unsupported.
            ushort slotIndex = (ushort)(1 << slot);
            if ((this.supportedSlots_ & slotIndex) > 0)
                return true;

            return false;
        }
        #endregion

        /// <summary>
        /// IsSupportedController
        /// </summary>
        public bool IsSupportedController(string controllerType)
        {
            // Both checks must pass: the controller type must contain at least one listed family
            // and none of the listed exceptions, matched as case-sensitive substrings. Example:
            // families ["AB"] with exceptions ["AB-9"] accept "AB-1" but reject "AB-9X".
            return IsSupportedInTargetFamily(controllerType) && IsSupportedInTargetExceptions(controllerType);
        }

        /// <summary>
        /// IsSupportedInTargetFamily
        /// </summary>
        private bool IsSupportedInTargetFamily(string controllerType)
        {
            // A missing or empty family list places no restriction. Blank entries are skipped, so
            // a list that holds only blank entries rejects every controller.
            if (null == targetFamilies_ || false == targetFamilies_.Any())
            {
                return true;
            }

            foreach (string s in targetFamilies_)
            {
                if (!string.IsNullOrWhiteSpace(s))
                {
                    if (controllerType.Contains(s)) return true;
                }
            }

            return false;
        }

        /// <summary>
        /// IsSupportedInTargetExceptions
        /// </summary>
        private bool IsSupportedInTargetExceptions(string controllerType)
        {
            // A missing or empty exception list excludes nothing. Any non-blank entry found inside
            // the controller type rejects that controller.
            if (null == targetExceptions_ || false == targetExceptions_.Any())
            {
                return true;
            }

            foreach (string s in targetExceptions_)
            {
                if (!string.IsNullOrWhiteSpace(s))
                {
                    if (controllerType.Contains(s)) return false;
                }
            }

            return true;
        }

        /// <summary>
        /// ModuleTypeEquals
        /// </summary>
        public bool ModuleTypeEquals(IIOModule module)
        {
            // Two modules count as the same type when catalog name, vendor ID, product type,
            // product code and the full revision word all match. ModuleID, ModuleType and
            // UpModuleID are not compared, so copies that differ only in module ID are still
            // equal.
            bool typeEquals = false;
            if (Object.ReferenceEquals(this, module))
            {
                typeEquals = true;
            }
            else if (null == module)
            {
                typeEquals = false;
            }
            else
            {
                typeEquals = this.CatalogName == module.CatalogName &&
                       this.VendorID == module.VendorID &&
                       this.ProductType == module.ProductType &&
                       this.ProductCode == module.ProductCode &&
                       this.ModuleRevision == module.ModuleRevision;
            }
            return typeEquals;
        }

    
        /// <summary>
        /// Update(share) configuration data within the device hierarachy
        /// </summary>
        public void UpdateModuleConfigurationData(IIOModule module)
        {
            if (null == module)
            {
                return;
            }

            // A type 2 module matches on catalog name, UpModuleID (two nulls match) and revision.
            // A type 1 module matches on catalog name, vendor ID, product type, product code and
            // revision. On a match, this module takes the other module's accessor reference, so
            // both then use the same accessor. Any other module type, or a mismatch, leaves the
            // accessor unchanged.
            if (this.ModuleType == 2)
            {
                if (this.CatalogName == module.CatalogName &&
                    this.UpModuleID == module.UpModuleID)

                {
                    if (this.ModuleRevision == module.ModuleRevision)
                    {
                        this.dataAccessor_ = module.DataAccessor;
                    }
                }
            }
            else if (this.ModuleType == 1)
            {
                if (this.CatalogName == module.CatalogName &&
                    this.VendorID == module.VendorID &&
                    this.ProductType == module.ProductType &&
                    this.ProductCode == module.ProductCode &&
                    this.ModuleRevision == module.ModuleRevision)
                {
                    this.dataAccessor_ = module.DataAccessor;
                }
            }
        }

        /// <summary>
        /// UpdateModuleConfigurationData
        /// </summary>
        public void UpdateModuleConfigurationData(IConfigDataAccessor dataAccessor)
        {

            // Replaces the accessor unconditionally, with no matching checks. Null is accepted,
            // and GetDefaultConfigData then falls through to the page manager.
            this.dataAccessor_ = dataAccessor;
        }

        /// <summary>
        /// Clone
        /// </summary>
        public IIOModule Clone()
        {
            // The clone is rebuilt from the original profile and folder. Values changed through
            // the Update methods are reset to the profile's values, except catalog name, category,
            // description and icon. The clone gets a new data accessor and no page manager.
            // Reading ModuleIcon here may trigger the lazy icon load on this instance.
            IModuleCatalogInfo mci = new ModuleCatalogInfo(this.CatalogName, this.Category, this.Description, this.ModuleIcon);
            return new IOModule(mci, this.Module, null, this.ProfileFolderPath);
        }

        /// <summary>
        /// UpdateVendorID
        /// </summary>
        public void UpdateVendorID(ushort vendorID)
        {
            this.vendorID_ = vendorID;
        }

        /// <summary>
        /// UpdateProductType
        /// </summary>
        public void UpdateProductType(ushort prodType)
        {
            this.prodType_ = prodType;
        }

        /// <summary>
        /// UpdateProductCode
        /// </summary>
        public void UpdateProductCode(ushort prodCode)
        {
            this.prodCode_ = prodCode;
        }

        /// <summary>
        /// UpdateRevision
        /// </summary>
        public void UpdateRevision(ushort revision)
        {
            // MajorRev, MinorRev, Series, DeviceKey and CompareTo all decode this revision word,
            // so they change with it.
            this.moduleRev_ = revision;
        }

        /// <summary>
        /// UpdateUpModuleID
        /// </summary>
        public void UpdateUpModuleID(ushort? upModuleID)
        {
            // Null is allowed. For a type 2 module, UpdateModuleConfigurationData then matches
            // only another module whose UpModuleID is also null.
            this.upModuleID_ = upModuleID;
        }

        /// <summary>
        /// Has the same effect as UpdateModuleConfigurationData(IConfigDataAccessor).
        /// </summary>
        public void UpdateDefConfigData(IConfigDataAccessor configData)
        {
            this.dataAccessor_ = configData;
        }

        /// <summary>
        /// UpdateImage
        /// </summary>
        public void UpdateImage(Image image)
        {
            // A non-null image stops ModuleImage from loading the file named by ModuleImageName.
            // Null makes the next read load that file again.
            this.moduleImage_ = image;
        }

        public void UpdateCatalogName(string catalogName)
        {
            // Changes what ToString returns and what ModuleTypeEquals,
            // UpdateModuleConfigurationData and CompareTo compare.
            this.catalog_ = catalogName;
        }

        /// <summary>
        /// UpdateModuleID
        /// </summary>
        public void UpdateModuleID(byte moduleID)
        {
            // Goes through the ModuleID setter, while the other Update methods write their fields
            // directly.
            this.ModuleID = moduleID;
        }

        public void UpdateNumOfInputs(byte numOfInputs)
        {
            // Offsets and unused counts are not adjusted. InputDataCount is recomputed from its
            // three parts on every read.
            this.numOfInputs_ = numOfInputs;
        }

        /// <summary>
        /// UpdateNumOfOutputs
        /// </summary>
        public void UpdateNumOfOutputs(byte numOfOutputs)
        {
            // OutputDataCount is recomputed from outputs, controls and unused outputs on every
            // read, so only this one part changes.
            this.numOfOutputs_ = numOfOutputs;
        }

        /// <summary>
        /// UpdateNumOfConfigWords
        /// </summary>
        public void UpdateNumOfConfigWords(byte numOfConfigWords)
        {
            this.numOfConfigData_ = numOfConfigWords;
        }

        /// <summary>
        /// UpdateNumOfStatus
        /// </summary>
        public void UpdateNumOfStatus(byte numOfStatus)
        {
            this.numOfStatus_ = numOfStatus;
        }

        /// <summary>
        /// UpdateNumOfControls
        /// </summary>
        public void UpdateNumOfControls(byte numOfControls)
        {
            this.numOfControls_ = numOfControls;
        }

        /// <summary>
        /// UpdateStatusOffset
        /// </summary>
        public void UpdateStatusOffset(byte offset)
        {
            this.statusOffset_ = offset;
        }

        /// <summary>
        /// UpdateControlOffset
        /// </summary>
        public void UpdateControlOffset(byte offset)
        {
            this.controlOffset_ = offset;
        }

        /// <summary>
        /// UpdateModuleInfo
        /// </summary>
        public void UpdateModuleInfo(IIOModule src)
        {
            // Copies almost every field from src, including the data accessor, lists and images by
            // reference, so changes to those lists through either module affect both. The profile,
            // profile folder, page manager, company info, vendor name and MaxNumInSlots are kept.
            // Reading src.ModuleImage and src.ModuleIcon may trigger the lazy loading of src's
            // files.
            if (null == src)
                return;

            this.minCCWVer_ = src.MinCCWVersion;
            this.minFWOSVer_ = src.MinFWOSVersion;
            this.moduleProfileVer_ = src.ModuleProfileVersion;
            this.upModuleID_ = src.UpModuleID;
            this.vendorID_ = src.VendorID;
            this.moduleType_ = src.ModuleType;
            this.prodType_ = src.ProductType;
            this.prodCode_ = src.ProductCode;
            this.catalog_ = src.CatalogName;
            this.desc_ = src.Description;
            this.category_ = src.Category;
            this.moduleID_ = src.ModuleID;
            this.moduleRev_ = src.ModuleRevision;
            this.isDefaultRevision_ = src.IsDefaultRevision;
            this.numOfInputs_ = src.NumOfInputs;
            this.numOfInputConfigGrps_ = src.NumOfInputConfigGrps;
            this.inputsOffset_ = src.InputsOffset;
            this.numOfOutputs_ = src.NumOfOutputs;
            this.numOfOutputConfigGrps_ = src.NumOfOutputConfigGrps;
            this.outputsOffset_ = src.OutputsOffset;
            this.numOfConfigData_ = src.NumOfConfigData;
            this.numOfStatus_ = src.NumOfStatus;
            this.statusOffset_ = src.StatusOffset;
            this.numOfControls_ = src.NumOfControls;
            this.controlOffset_ = src.ControlOffset;
            this.numOfUnusedInputs_ = src.NumOfUnusedInputs;
            this.numOfUnusedOutputs_ = src.NumOfUnusedOutputs;
            this.uiSupport_ = src.UISupport;
            this.dataAccessor_ = src.DataAccessor;
            this.moduleImage_ = src.ModuleImage;
            this.moduleIcon_ = src.ModuleIcon;
            this.supportedSlots_ = src.SupportedSlots;
            this.cipClass_ = src.CipClass;
            this.targetFamilies_ = src.TargetFamilies;
            this.targetExceptions_ = src.TargetExceptions;
            this.UDFBLibrary_ = src.UDFBLibrary;
            this.helpFile_ = src.HelpFile;
            this.moduleImageName_ = src.ModuleImageName;
            this.moduleIconName_ = src.ModuleIconName;
        }

        #region public properties
        /// <summary>
        /// Public Properties
        /// </summary>
        public Version ModuleProfileVersion
        {
            get
            {
                return moduleProfileVer_;
            }
            // Called only from InitializeData. UpdateModuleInfo writes the field directly, and the
            // identity-only constructor leaves the value null.
            private set
            {
                moduleProfileVer_ = value;
            }
        }

        public Version MinCCWVersion
        {
            get
            {
                return minCCWVer_;
            }
            private set
            {
                minCCWVer_ = value;
            }
        }

        public Version MinFWOSVersion
        {
            get
            {
                return minFWOSVer_;
            }
            private set
            {
                minFWOSVer_ = value;
            }
        }

        public SELDALOR.MSP.ModuleProfileLoader.Base.ModuleInfoInterface.IModule Module
        {
            get
            {
                return this.module_;
            }
        }

        public string ProfileFolderPath
        {
            get
            {
                return this.profileFolderPath_;
            }
        }

        public ushort ModuleType
        {
            get
            {
                return this.moduleType_;
            }
        }

        public ushort? UpModuleID
        {
            get
            {
                return this.upModuleID_;
            }
        }

        public ushort VendorID
        {
            get
            {
                return this.vendorID_;
            }
        }
        public ushort ProductType
        {
            get
            {
                return this.prodType_;
            }
        }

        public ushort ProductCode
        {
            get
            {
                return this.prodCode_;
            }
        }

        public string CatalogName
        {
            get
            {
                return this.catalog_;
            }
        }

        public string Description
        {
            get
            {
                return this.desc_;
            }
        }

        public Categories Category
        {
            get
            {
                return this.category_;
            }
        }

        public byte ModuleID
        {
            get
            {
                return this.moduleID_;
            }
            set
            {
                this.moduleID_ = value;
            }
        }

        public ushort ModuleRevision
        {
            get
            {
                return this.moduleRev_;
            }
        }

        public ushort MajorRev
        {
            get
            {
                // A type 1 revision is split by Utilities.ParseSeriesRevisionWord, and only the
                // major part is returned. A type 2 revision keeps the major number in its high
                // byte: 0x0203 gives 2. Any other type throws, and so do DeviceKey and CompareTo,
                // which read this property.
                if (this.moduleType_ == 1)//ModularProduct
                {
                    byte major = 0, minor = 0, rev = 0;
                    string series = string.Empty;
                    Utilities.ParseSeriesRevisionWord(this.moduleRev_, out series, out major, out minor, out rev);
                    return major;
                }
                else if (this.moduleType_ == 2)//Non-Modular
                {
                    return (ushort)((this.moduleRev_ >> 8) & 0xff);
                }
                throw new InvalidOperationException("IOModule.MajorRev: Unsupported moduleType");
            }
        }

        public ushort MinorRev
        {
            get
            {
                if (this.moduleType_ == 1)//ModularProduct
                {
                    byte major = 0, minor = 0, rev = 0;
                    string series = string.Empty;
                    Utilities.ParseSeriesRevisionWord(this.moduleRev_, out series, out major, out minor, out rev);
                    return minor;
                }
                else if (this.moduleType_ == 2)//Non-Modular
                {
                    // A type 2 minor revision is the low byte, so 0x0203 gives 3.
                    return (ushort)((this.moduleRev_) & 0xff);
                }
                throw new InvalidOperationException("IOModule.MinorRev: Unsupported moduleType");
            }
        }

        public string Series
        {
            get
            {
                // Only type 1 revisions carry a series. Every other type returns an empty string
                // and does not throw like MajorRev and MinorRev.
                if (this.moduleType_ == 1)//ModularProduct
                {
                    byte major = 0, minor = 0, rev = 0;
                    string series = string.Empty;
                    Utilities.ParseSeriesRevisionWord(this.moduleRev_, out series, out major, out minor, out rev);
                    return series;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Get device key with Vendor ID, Product Type, Product Code and Major Revision
        /// </summary>
        public string DeviceKey
        {
            get
            {
                // Built from the current vendor ID, product type, product code and major revision.
                // It therefore changes after the matching Update calls, and it throws for module
                // types other than 1 and 2.
                return CIPStandard.GenerateDeviceKey(this.vendorID_, this.prodType_,
                                                  this.prodCode_, MajorRev);
            }
        }

        /// <summary>
        /// Flag to indicate if it is default revision.
        /// </summary>
        public bool IsDefaultRevision
        {
            get
            {
                return this.isDefaultRevision_;
            }
            set
            {
                isDefaultRevision_ = value;
            }
        }

        /// <summary>
        /// The sum is computed as an int and then cast to byte, so it wraps above 255. For example,
        /// 8 inputs, 2 status and 1 unused give 11, while 200 + 50 + 10 would give 4.
        /// </summary>
        public byte InputDataCount
        {
            get
            {
                // The input count is composed of 3 parts:
                // 1. Input that is referred to in the "Inputs" tab of Configuration Profile file (*.xml).
                // 2. Status input that is defined in Module Information file (*.mif).
                // 3. Unused/Reserved input indicated by "UnusedInCnt" in the Module Information file (*.mif).
                return ((byte)(this.numOfInputs_ + this.numOfStatus_ + numOfUnusedInputs_));
            }
        }

        public byte NumOfInputs
        {
            get
            {
                return this.numOfInputs_;
            }
        }

        public byte InputsOffset
        {
            get
            {
                return this.inputsOffset_;
            }
        }

        public byte NumOfInputConfigGrps
        {
            get
            {
                return this.numOfInputConfigGrps_;
            }
        }

        /// <summary>
        /// The same int-to-byte wrap applies here: 4 outputs, 1 control and 0 unused give 5.
        /// </summary>
        public byte OutputDataCount
        {
            get
            {
                // The output count is composed of 3 parts:
                // 1. Output that is referred to in the "Outputs" tab of Configuration Profile file (*.xml).
                // 2. Control output that is defined in Module Information file (*.mif).
                // 3. Unused/Reserved output indicated by "UnusedOutCnt" in the Module Information file (*.mif).
                return ((byte)(this.numOfOutputs_ + this.numOfControls_ + numOfUnusedOutputs_));
            }
        }

        public byte NumOfOutputs
        {
            get
            {
                return this.numOfOutputs_;
            }
        }

        public byte OutputsOffset
        {
            get
            {
                return this.outputsOffset_;
            }
        }

        public byte NumOfOutputConfigGrps
        {
            get
            {
                return this.numOfOutputConfigGrps_;
            }
        }

        public byte NumOfStatus
        {
            get
            {
                return this.numOfStatus_;
            }
        }

        public byte StatusOffset
        {
            get
            {
                return this.statusOffset_;
            }
        }

        public byte NumOfControls
        {
            get
            {
                return this.numOfControls_;
            }
        }

        public byte ControlOffset
        {
            get
            {
                return this.controlOffset_;
            }
        }

        public byte NumOfConfigData
        {
            get
            {
                return this.numOfConfigData_;
            }
        }

        public byte NumOfUnusedInputs
        {
            get
            {
                return numOfUnusedInputs_;
            }
        }

        public byte NumOfUnusedOutputs
        {
            get
            {
                return numOfUnusedOutputs_;
            }
        }

        public IConfigDataAccessor DataAccessor
        {
            get
            {
                return this.dataAccessor_;
            }
        }

        public int UISupport
        {
            get
            {
                return this.uiSupport_;
            }
        }

        public Image ModuleImage
        {
            get
            {
                // Lazy Object Load
                if (null == this.moduleImage_)
                {
                    // Any exception while loading the named file switches ModuleImageName to
                    // DefExpModule.png beside this assembly and loads that file instead. If the
                    // default file also fails, the exception reaches the caller. A successfully
                    // loaded image is cached, so its file is read only once.
                    try
                    {
                        this.moduleImage_ = Image.FromFile(this.moduleImageName_);
                    }
                    catch
                    {
                        logger_.ErrorFormat("Image file for vendorID={0}, prodType={1}, prodCode={2} is missing, default image used",
                            this.vendorID_, this.prodType_, this.prodCode_);
                        this.moduleImageName_ = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(GetType().Assembly.Location), "DefExpModule.png");
                        this.moduleImage_ = Image.FromFile(this.moduleImageName_);
                    }
                }
                return this.moduleImage_;
            }
        }

        public Image ModuleIcon
        {
            get
            {
                // Lazy Object Load
                if (null == this.moduleIcon_)
                {
                    // Uses the same fallback as ModuleImage. A profile-built module with catalog
                    // info already holds the catalog icon, so this load runs only when that icon
                    // is null.
                    try
                    {
                        this.moduleIcon_ = Image.FromFile(this.moduleIconName_);
                    }
                    catch
                    {
                        logger_.ErrorFormat("Icon file for vendorID={0}, prodType={1}, prodCode={2} is missing, default image used",
                            this.vendorID_, this.prodType_, this.prodCode_);
                        this.moduleIconName_ = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(GetType().Assembly.Location), "DefExpModule.png");
                        this.moduleIcon_ = Image.FromFile(this.moduleIconName_);
                    }
                }
                return this.moduleIcon_;
            }
        }

        public List<string> TargetFamilies
        {
            get
            {
                return this.targetFamilies_;
            }
        }

        public List<string> TargetExceptions
        {
            get
            {
                return this.targetExceptions_;
            }
        }

        public string UDFBLibrary
        {
            get
            {
                return this.UDFBLibrary_;
            }
        }

        public string HelpFile
        {
            get
            {
                return this.helpFile_;
            }
        }

        /// <summary>
        /// Public Properties
        /// </summary>
        public ushort SupportedSlots
        {
            get
            {
                return this.supportedSlots_;
            }
        }

        public List<ushort> CipClass
        {
            get
            {
                return this.cipClass_;
            }
        }

        public string ModuleImageName
        {
            get
            {
                return this.moduleImageName_;
            }
        }

        public string ModuleIconName
        {
            get
            {
                return this.moduleIconName_;
            }
        }

        public IModuleConfigPageMgr ModuleConfigPageMgr
        {
            get
            {
                return this.moduleConfigPageMgr_;
            }
        }

        public ICompanyInfo CompanyInfo
        {
            get
            {
                return companyInfo_;
            }
        }

        public string VendorName
        {
            get
            {
                return this.vendorName_;
            }
        }

        public ushort MaxNumInSlots
        {
            get
            {
                return this.maxNumInSlots_;
            }
        }
        #endregion

        #region IOModule constant
        /// <summary>
        /// LCID 1033 is English (United States). It is the fallback whenever a requested culture
        /// cannot be built.
        /// </summary>
        private const int ENG_LCID = 1033;
        #endregion
        #region Logger related
        private static readonly ILog logger_ = LogManager.GetLogger(typeof(IOModule));
        #endregion

        #region IOModule protected data member
        protected Version moduleProfileVer_;
        protected Version minCCWVer_;
        protected Version minFWOSVer_;
        #endregion

        #region private
        private SELDALOR.MSP.ModuleProfileLoader.Base.ModuleInfoInterface.IModule module_;
        private string profileFolderPath_;
        /// <summary>
        /// Nullable because a profile may give no up module ID. It is compared by value, so two
        /// nulls are equal.
        /// </summary>
        private ushort? upModuleID_;
        private ushort vendorID_;
        private ushort prodType_;
        private ushort prodCode_;
        private string catalog_;
        private string desc_;
        private Categories category_;
        /// <summary>
        /// The full revision word. MajorRev, MinorRev and Series decode it according to
        /// moduleType_.
        /// </summary>
        private ushort moduleRev_;
        protected bool isDefaultRevision_;
        /// <summary>
        /// 0 after InitializeData. It changes only through UpdateModuleID, the ModuleID setter or
        /// UpdateModuleInfo.
        /// </summary>
        private byte moduleID_;
        private byte numOfInputs_;
        private byte numOfInputConfigGrps_;
        private byte numOfOutputs_;
        private byte inputsOffset_;
        private byte outputsOffset_;
        private byte numOfUnusedInputs_;
        private byte numOfUnusedOutputs_;
        private byte numOfOutputConfigGrps_;
        private byte numOfConfigData_;
        /// <summary>
        /// Only 1 (modular) and 2 (non-modular) are handled by the revision getters and
        /// UpdateModuleConfigurationData.
        /// </summary>
        private ushort moduleType_;
        private byte numOfStatus_;
        private byte statusOffset_;
        private byte numOfControls_;
        private byte controlOffset_;
        /// <summary>
        /// Always 0 for profile-built modules. Only the identity-only constructor and
        /// UpdateModuleInfo store another value.
        /// </summary>
        private int uiSupport_;
        /// <summary>
        /// Null until the first read of ModuleImage, or until UpdateImage or UpdateModuleInfo sets
        /// it.
        /// </summary>
        private Image moduleImage_;
        private Image moduleIcon_;
        private List<string> targetFamilies_;
        private List<string> targetExceptions_;
        private string UDFBLibrary_;
        private string helpFile_;
        /// <summary>
        /// When bit n is set, IsSupportedSlot accepts slot n.
        /// </summary>
        private ushort supportedSlots_;
        private List<ushort> cipClass_;
        /// <summary>
        /// May be shared with other modules after UpdateModuleConfigurationData or
        /// UpdateModuleInfo.
        /// </summary>
        private IConfigDataAccessor dataAccessor_;
        private string moduleImageName_;
        private string moduleIconName_;
        /// <summary>
        /// Null after Clone and with the identity-only constructor. Page lookups then return null,
        /// empty or default values.
        /// </summary>
        private IModuleConfigPageMgr moduleConfigPageMgr_;
        private ICompanyInfo companyInfo_;
        private string vendorName_;
        private ushort maxNumInSlots_;
        #endregion
        #region IComparable<IIOModule> Members

        /// <summary>
        /// Orders by catalog name ignoring case, then by major and minor revision; the revision's
        /// other parts are not compared. A null other sorts first. The first test uses
        /// case-sensitive inequality but the ordering ignores case, so names that differ only in
        /// case return 0 without comparing revisions. Example: the same name with this at 2.1 and
        /// other at 2.3 gives -1.
        /// </summary>
        public int CompareTo(IIOModule other)
        {
            if (null == other) return 1;
            if (this.catalog_ != other.CatalogName)
                return string.Compare(this.catalog_, other.CatalogName, StringComparison.OrdinalIgnoreCase);

            else if (this.MajorRev < other.MajorRev)
            {
                return -1;
            }
            else if (this.MajorRev == other.MajorRev)
            {
                if (this.MinorRev < other.MinorRev)
                {
                    return -1;
                }
                else if (this.MinorRev == other.MinorRev)
                {
                    return 0;
                }
                else
                {
                    return 1;
                }
            }
            else
            {
                return 1; //this is greater than other
            }
        }

        #endregion
    }
}
