namespace SELDALOR.IOFramework
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Reflection;
    using SELDALOR.DataAccessor;
    using SELDALOR.MSP.ModuleProfileLoader.Base;
    using SELDALOR.MSP.ModuleProfileLoader.Base.ModuleInfoInterface;
    using SELDALOR.MSP.XamlConfig.Base;
    using log4net;

    /// <summary>
    /// Implments an IO module based on DLL embedded design.
    /// </summary>
    public class DLLIOModule : IDLLIOModule
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the DLLIOModule class.
        /// </summary>
        /// <param name="catalogInfo">Brief information of a module.</param>
        /// <param name="module">An object pointer to IModule.</param>
        /// <param name="profileFolderPath">The module profile folder path.</param>
        /// <param name="assemblyName">The assembly containing the module profile.</param>
        /// <param name="pageMgrClassName">The name of a class implemnetation
        /// IModuleConfigPageMgr.</param>
        /// <param name="moduleConfigPageMgr">An object pointer to IModuleConfigPageMgr.</param>
        public DLLIOModule(
            IModuleCatalogInfo catalogInfo,
            IDllModule module,
            string assemblyName,
            string pageMgrClassName,
            string profileFolderPath,
            IModuleConfigPageMgr moduleConfigPageMgr)
        {
            // The assembly and page manager class names are stored before the wrapped module is
            // built; they are kept only here and are not passed to IOModule.
            this.assemblyName_ = assemblyName;
            this.pageMgrClassName_ = pageMgrClassName;
            this.InitializeBasicModuleInfo(catalogInfo, module, moduleConfigPageMgr, profileFolderPath);
        }

        #endregion

        #region Privete Members

        /// <summary>
        /// The module profile assmeby name.
        /// </summary>
        private string assemblyName_;

        /// <summary>
        /// The name of class implements IModuleConfigPageMgr.
        /// </summary>
        private string pageMgrClassName_;

        /// <summary>
        /// The contained module information.
        /// </summary>
        private IIOModuleEx ioModule;

        #endregion
        /// <summary>
        /// The display text is the catalog name, so an instance without a wrapped module shows as
        /// an empty string.
        /// </summary>
        public override string ToString()
        {
            return this.CatalogName;
        }

        #region Private Methods

        /// <summary>
        /// Creates the contained module information.
        /// </summary>
        /// <param name="catalogInfo">Brief information of a module.</param>
        /// <param name="module">The module profile.</param>
        /// <param name="moduleConfigPageMgr">The page manager.</param>
        /// <param name="profileFolderPath">The module profile folder path.</param>
        private void InitializeBasicModuleInfo(
            IModuleCatalogInfo catalogInfo,
            IDllModule module,
            IModuleConfigPageMgr moduleConfigPageMgr,
            string profileFolderPath)
        {
            // The cast to IModule is unchecked, so a module that does not implement IModule throws
            // InvalidCastException here and the constructor fails; a null module passes the cast
            // as null.
            this.ioModule = new IOModule(catalogInfo, module, moduleConfigPageMgr, profileFolderPath);
        }

        /// <summary>
        /// Gets the page manager object from the module profile assembly.
        /// </summary>
        /// <returns>The page manager if found, null otherwise.</returns>
        private IModuleConfigPageMgr GetPageMgrClassObj(
            ushort? upModuleID,
            ushort vendorID,
            ushort prodType,
            ushort prodCode,
            ushort revision)
        {
            // Without an assembly name there is nothing to load, so no page manager is returned.
            if (string.IsNullOrEmpty(this.assemblyName_))
            {
                return null;
            }

            // The load error text is collected but not read afterwards.
            string error = string.Empty;
            Assembly moduleAssembly = ModuleRegister.LoadModuleControlAssembly(this.assemblyName_, ref error);
            if (this.assemblyName_ != null)
            {
                // The page manager is looked up by the upstream module ID together with vendor ID,
                // product type, product code and revision, so any of these changing can yield a
                // different manager or none.
                IModuleConfigPageMgr pageMgr = ModuleRegister.GetPageMgrClassObj(
                    moduleAssembly, upModuleID, vendorID, prodType, prodCode, revision);
                return pageMgr;
            }

            return null;
        }

        #endregion

        #region Public Methods of IDLLIOModule

        /// <summary>
        /// Gets the assemnbly name containing module profile definition.
        /// </summary>
        public string AssemblyName
        {
            get { return this.assemblyName_; }
        }

        /// <summary>
        /// Gets the class name implements IModuleConfigPageMgr.
        /// </summary>
        public string PageMgrClassName
        {
            get { return this.pageMgrClassName_; }
        }

        /// <summary>
        /// Gets config page information set.
        /// </summary>
        /// <param name="lcid">The language code id.</param>
        /// <returns>a page info list</returns>
        public SortedList<int, ModulePageInfo> GetConfigPageInfoSet(int lcid)
        {
            // Every member below forwards to the wrapped module and falls back to an empty value
            // when it is null: null for references, Guid.Empty, false, zero or string.Empty.
            if (this.ioModule == null)
            {
                return null;
            }

            return this.ioModule.GetConfigPageInfoSet(lcid);
        }

        /// <summary>
        /// Gest the module description.
        /// </summary>
        /// <param name="lcid">The language code id.</param>
        /// <returns>Module description</returns>
        public string GetModuleDescription(int lcid)
        {
            if (this.ioModule == null)
            {
                return null;
            }

            return this.ioModule.GetModuleDescription(lcid);
        }

        /// <summary>
        /// Get page view class name with the specified pageID.
        /// </summary>
        /// <param name="pageID">Identification of page view.</param>
        /// <returns>page view class</returns>
        public string GetPageClassNameWithPageID(Guid pageID)
        {
            if (this.ioModule == null)
            {
                return null;
            }

            return this.ioModule.GetPageClassNameWithPageID(pageID);
        }

        /// <summary>
        /// Get the default page guid.
        /// </summary>
        /// <returns>The default guid.</returns>
        public Guid GetDefaultPageGuid()
        {
            if (this.ioModule == null)
            {
                return Guid.Empty;
            }

            return this.ioModule.GetDefaultPageGuid();
        }

        /// <summary>
        /// Gets the default configuration data.
        /// </summary>
        /// <returns>Default configuration data.</returns>
        public byte[] GetDefaultConfigData()
        {
            if (this.ioModule == null)
            {
                return null;
            }

            return this.ioModule.GetDefaultConfigData();
        }

        /// <summary>
        /// Determines whether specified slot is supported.
        /// </summary>
        /// <param name="slot">The slot to be determined.</param>
        /// <returns>True for supported, false otherwise</returns>
        public bool IsSupportedSlot(int slot)
        {
            if (this.ioModule == null)
            {
                return false;
            }

            return this.ioModule.IsSupportedSlot(slot);
        }

        /// <summary>
        /// Determines whether specified controller is supported.
        /// </summary>
        /// <param name="controllerType">Controller type to be determined.</param>
        /// <returns>True for supported, false otherwise</returns>
        public bool IsSupportedController(string controllerType)
        {
            if (this.ioModule == null)
            {
                return false;
            }

            return this.ioModule.IsSupportedController(controllerType);
        }

        /// <summary>
        /// Determines whether this module configuration is equal to specified one.
        /// </summary>
        /// <param name="module">The module to be determined.</param>
        /// <returns>True for equal, false otherwise.</returns>
        public bool ModuleTypeEquals(IIOModule module)
        {
            if (this.ioModule == null)
            {
                return false;
            }

            return this.ioModule.ModuleTypeEquals(module);
        }

        /// <summary>
        /// Updates current module configuration data using the one
        /// from specified module.
        /// </summary>
        /// <param name="module">Source module.</param>
        public void UpdateModuleConfigurationData(IIOModule module)
        {
            if (this.ioModule != null)
            {
                this.ioModule.UpdateModuleConfigurationData(module);
            }
        }

        /// <summary>
        /// Updates current module configuration data using the one
        /// from specified configuration data accessor.
        /// </summary>
        /// <param name="dataAccessor">Source configuration data.</param>
        public void UpdateModuleConfigurationData(IConfigDataAccessor dataAccessor)
        {
            if (this.ioModule != null)
            {
                this.ioModule.UpdateModuleConfigurationData(dataAccessor);
            }
        }

        /// <summary>
        /// Clones a module which is identical to current one.
        /// </summary>
        /// <returns>cloned one.</returns>
        public IIOModule Clone()
        {
            // The clone reuses the same profile module object, folder path and page manager rather
            // than copying them; only the wrapper is new, so updates made through the clone reach
            // the shared profile data.
            IOModule ioModuleCopy = this.ioModule as IOModule;

            // When the wrapped module is not an IOModule, the clone is built with null profile,
            // folder and page manager.
            IDllModule dllModuleCopy =
                    ioModuleCopy == null ? null : ioModuleCopy.Module as IDllModule;

            string folderPath =
                    ioModuleCopy == null ? null : ioModuleCopy.ProfileFolderPath;

            IModuleConfigPageMgr pageMgr =
                    ioModuleCopy == null ? null : ioModuleCopy.ModuleConfigPageMgr;

            // Catalog information is taken from CatalogInfo, which builds a fresh
            // ModuleCatalogInfo from the current name, category, description and icon.
            return new DLLIOModule(
                this.CatalogInfo,
                dllModuleCopy,
                this.AssemblyName,
                this.PageMgrClassName,
                folderPath,
                pageMgr);
        }

        /// <summary>
        /// Updates the vendor ID.
        /// </summary>
        /// <param name="vendorID">The Vendor ID to be updated with.</param>
        public void UpdateVendorID(ushort vendorID)
        {
            if (this.ioModule == null)
            {
                return;
            }

            this.ioModule.UpdateVendorID(vendorID);
        }

        /// <summary>
        /// Updates the product type.
        /// </summary>
        /// <param name="prodType">The Product Type to be updated with.</param>
        public void UpdateProductType(ushort prodType)
        {
            if (this.ioModule == null)
            {
                return;
            }

            this.ioModule.UpdateProductType(prodType);
        }

        /// <summary>
        /// Updates the product code.
        /// </summary>
        /// <param name="prodCode">The Product code to be updated with.</param>
        public void UpdateProductCode(ushort prodCode)
        {
            if (this.ioModule == null)
            {
                return;
            }

            this.ioModule.UpdateProductCode(prodCode);
        }

        /// <summary>
        /// Updates the revision.
        /// </summary>
        /// <param name="revision">The Revision to be updated with.</param>
        public void UpdateRevision(ushort revision)
        {
            if (this.ioModule == null)
            {
                return;
            }

            this.ioModule.UpdateRevision(revision);
        }

        /// <summary>
        /// Updates the type id of upstream module.
        /// </summary>
        /// <param name="upModuleID">The type ID of upstream module..</param>
        public void UpdateUpModuleID(ushort? upModuleID)
        {
            if (this.ioModule == null)
            {
                return;
            }

            this.ioModule.UpdateUpModuleID(upModuleID);
        }

        /// <summary>
        /// Updates the default configuration data in module profile.
        /// </summary>
        /// <param name="configData">The default configuraation data to be updated with.</param>
        public void UpdateDefConfigData(IConfigDataAccessor configData)
        {
            if (this.ioModule == null)
            {
                return;
            }

            this.ioModule.UpdateDefConfigData(configData);
        }

        /// <summary>
        /// Updates the module image.
        /// </summary>
        /// <param name="image">The image to be updated with.</param>
        public void UpdateImage(Image image)
        {
            if (this.ioModule == null)
            {
                return;
            }

            this.ioModule.UpdateImage(image);
        }

        /// <summary>
        /// Updates the catalog name.
        /// </summary>
        /// <param name="catalogName">The catalog number to be updated with.</param>
        public void UpdateCatalogName(string catalogName)
        {
            if (this.ioModule == null)
            {
                return;
            }

            this.ioModule.UpdateCatalogName(catalogName);
        }

        /// <summary>
        /// Updates the type ID.
        /// </summary>
        /// <param name="moduleID">The ID to be updated with.</param>
        public void UpdateModuleID(byte moduleID)
        {
            if (this.ioModule == null)
            {
                return;
            }

            this.ioModule.UpdateModuleID(moduleID);
        }

        /// <summary>
        /// Updates the number of inputs supported by this module.
        /// </summary>
        /// <param name="numOfInputs">The one to be updated with.</param>
        public void UpdateNumOfInputs(byte numOfInputs)
        {
            if (this.ioModule == null)
            {
                return;
            }

            this.ioModule.UpdateNumOfInputs(numOfInputs);
        }

        /// <summary>
        /// Updates the number of outputs supported by this module.
        /// </summary>
        /// <param name="numOfOutputs">The one to be updated with</param>
        public void UpdateNumOfOutputs(byte numOfOutputs)
        {
            if (this.ioModule == null)
            {
                return;
            }

            this.ioModule.UpdateNumOfOutputs(numOfOutputs);
        }

        /// <summary>
        /// Updates the number of configuration words supported by this module.
        /// </summary>
        /// <param name="numOfConfigWords">The one to be updated with</param>
        public void UpdateNumOfConfigWords(byte numOfConfigWords)
        {
            if (this.ioModule == null)
            {
                return;
            }

            this.ioModule.UpdateNumOfConfigWords(numOfConfigWords);
        }

        /// <summary>
        /// Updates the number of physical status supported in a slot.
        /// </summary>
        /// <param name="numOfStatus">The one to be updated with.</param>
        public void UpdateNumOfStatus(byte numOfStatus)
        {
            if (this.ioModule == null)
            {
                return;
            }

            this.ioModule.UpdateNumOfStatus(numOfStatus);
        }

        /// <summary>
        /// Updates the number of physical controls supported in a slot.
        /// </summary>
        /// <param name="numOfControls">The one to be updated with.</param>
        public void UpdateNumOfControls(byte numOfControls)
        {
            if (this.ioModule == null)
            {
                return;
            }

            this.ioModule.UpdateNumOfControls(numOfControls);
        }

        /// <summary>
        /// Updates the offset of status.
        /// </summary>
        /// <param name="offset">The one to be updated with.</param>
        public void UpdateStatusOffset(byte offset)
        {
            if (this.ioModule == null)
            {
                return;
            }

            this.ioModule.UpdateStatusOffset(offset);
        }

        /// <summary>
        /// Updates the offset of control.
        /// </summary>
        /// <param name="offset">The one to be updated with.</param>
        public void UpdateControlOffset(byte offset)
        {
            if (this.ioModule == null)
            {
                return;
            }

            this.ioModule.UpdateControlOffset(offset);
        }

        /// <summary>
        /// Updates the additional information based on specified source.
        /// </summary>
        /// <param name="src">The module information with latest data.</param>
        public void UpdateModuleInfo(IIOModule src)
        {
            // Only another IDLLIOModule carries assembly and page manager names; any other source
            // is ignored completely, including the wrapped module's own update.
            IDLLIOModule dllIOModule = src as IDLLIOModule;
            if (dllIOModule == null)
            {
                return;
            }

            // Both names are overwritten even when the source values are null or empty.
            this.assemblyName_ = dllIOModule.AssemblyName;
            this.pageMgrClassName_ = dllIOModule.PageMgrClassName;

            if (this.ioModule != null)
            {
                this.ioModule.UpdateModuleInfo(src);
            }
        }
        #endregion

        #region Implementation of IIOModule

        /// <summary>
        /// Gets the profile version.
        /// </summary>
        public Version ModuleProfileVersion
        {
            get
            {
                return this.ioModule == null ? null : this.ioModule.ModuleProfileVersion;
            }
        }

        /// <summary>
        /// Gets the module catalog information.
        /// </summary>
        public IModuleCatalogInfo CatalogInfo
        {
            get
            {
                // A new catalog object is built on every read, so two reads never return the same
                // reference.
                return this.ioModule == null ? null :
                        new ModuleCatalogInfo(
                            this.ioModule.CatalogName, this.ioModule.Category,
                            this.ioModule.Description, this.ioModule.ModuleIcon);
            }
        }

        /// <summary>
        /// Gets the minimum version of CCW supporting this module.
        /// </summary>
        public Version MinCCWVersion
        {
            get
            {
                return this.ioModule == null ? null : this.ioModule.MinCCWVersion;
            }
        }

        /// <summary>
        /// Gets the minimum version of FWOS supporting this module.
        /// </summary>
        public Version MinFWOSVersion
        {
            get
            {
                return this.ioModule == null ? null : this.ioModule.MinFWOSVersion;
            }
        }

        /// <summary>
        /// Gets the one-word type of this module.
        /// </summary>
        public ushort ModuleType
        {
            get
            {
                return this.ioModule == null ? (ushort)0 : this.ioModule.ModuleType;
            }
        }

        /// <summary>
        /// Gets the type of upstream module.
        /// </summary>
        public ushort? UpModuleID
        {
            get
            {
                return this.ioModule == null ? null : this.ioModule.UpModuleID;
            }
        }

        /// <summary>
        /// Gets the Vendor ID.
        /// </summary>
        public ushort VendorID
        {
            get
            {
                return this.ioModule == null ? (ushort)0 : this.ioModule.VendorID;
            }
        }

        /// <summary>
        /// Gets the product type.
        /// </summary>
        public ushort ProductType
        {
            get
            {
                return this.ioModule == null ? (ushort)0 : this.ioModule.ProductType;
            }
        }

        /// <summary>
        /// Gets the product code.
        /// </summary>
        public ushort ProductCode
        {
            get
            {
                return this.ioModule == null ? (ushort)0 : this.ioModule.ProductCode;
            }
        }
        #endregion

        #region Implementation of IModuleCatalogInfo

        /// <summary>
        /// Gets the catalog number of this module.
        /// </summary>
        public string CatalogName
        {
            get
            {
                return this.ioModule == null ? string.Empty : this.ioModule.CatalogName;
            }
        }

        /// <summary>
        /// Gets the description of this module.
        /// </summary>
        public string Description
        {
            get
            {
                return this.ioModule == null ? string.Empty : this.ioModule.Description;
            }
        }

        /// <summary>
        /// Gets a module category.
        /// </summary>
        public Categories Category
        {
            get
            {
                return this.ioModule == null ? default(Categories) : this.ioModule.Category;
            }
        }

        #endregion

        #region Implementation of IModule

        /// <summary>
        /// Gets and sets the module identificatoin.
        /// </summary>
        public byte ModuleID
        {
            get
            {
                return this.ioModule == null ? (byte)0 : this.ioModule.ModuleID;
            }

            // Setting ModuleID is the same as calling UpdateModuleID; without a wrapped module the
            // value is dropped silently.
            set
            {
                if (this.ioModule != null)
                {
                    this.ioModule.UpdateModuleID(value);
                }
            }
        }

        /// <summary>
        /// Gets the product revision.
        /// </summary>
        public ushort ModuleRevision
        {
            get
            {
                return this.ioModule == null ? (ushort)0 : this.ioModule.ModuleRevision;
            }
        }

        /// <summary>
        /// Gets major revision.
        /// </summary>
        public ushort MajorRev
        {
            get
            {
                return this.ioModule == null ? (ushort)0 : this.ioModule.MajorRev;
            }
        }

        /// <summary>
        /// Gets minor revision.
        /// </summary>
        public ushort MinorRev
        {
            get
            {
                return this.ioModule == null ? (ushort)0 : this.ioModule.MinorRev;
            }
        }

        /// <summary>
        /// Gets the series
        /// </summary>
        public string Series
        {
            get
            {
                return this.ioModule == null ? string.Empty : this.ioModule.Series;
            }
        }

        /// <summary>
        /// Gets the DeviceKey
        /// </summary>
        public string DeviceKey
        {
            get
            {
                return this.ioModule == null ? string.Empty : this.ioModule.DeviceKey;
            }
        }

        /// <summary>
        /// Indicate whether current revision is default revision.
        /// </summary>
        public bool IsDefaultRevision
        {
            get
            {
                return this.ioModule == null ? false : this.ioModule.IsDefaultRevision;
            }
        }

        /// <summary>
        /// Gets the number of input data.
        /// </summary>
        public byte InputDataCount
        {
            get
            {
                return this.ioModule == null ? (byte)0 : this.ioModule.InputDataCount;
            }
        }

        /// <summary>
        /// Gets the number of input data supported by this module.
        /// </summary>
        public byte NumOfInputs
        {
            get
            {
                return this.ioModule == null ? (byte)0 : this.ioModule.NumOfInputs;
            }
        }

        /// <summary>
        /// Gets the starting offset to retrieve all input values.
        /// </summary>
        public byte InputsOffset
        {
            get
            {
                return this.ioModule == null ? (byte)0 : this.ioModule.InputsOffset;
            }
        }

        /// <summary>
        /// Gets the number of input configuration groups for all
        /// value type points.
        /// </summary>
        public byte NumOfInputConfigGrps
        {
            get
            {
                return this.ioModule == null ? (byte)0 : this.ioModule.NumOfInputConfigGrps;
            }
        }

        /// <summary>
        /// Gets the number of output data.
        /// </summary>
        public byte OutputDataCount
        {
            get
            {
                return this.ioModule == null ? (byte)0 : this.ioModule.OutputDataCount;
            }
        }

        /// <summary>
        /// Gets the number of output data supported by this module.
        /// </summary>
        public byte NumOfOutputs
        {
            get
            {
                return this.ioModule == null ? (byte)0 : this.ioModule.NumOfOutputs;
            }
        }

        /// <summary>
        /// Gets the starting offset to retrieve all output values.
        /// </summary>
        public byte OutputsOffset
        {
            get
            {
                return this.ioModule == null ? (byte)0 : this.ioModule.OutputsOffset;
            }
        }

        /// <summary>
        /// Gets the number of output configuration groups for all
        /// value points.
        /// </summary>
        public byte NumOfOutputConfigGrps
        {
            get
            {
                return this.ioModule == null ? (byte)0 : this.ioModule.NumOfOutputConfigGrps;
            }
        }

        /// <summary>
        /// Gets the number of physical status data.
        /// </summary>
        public byte NumOfStatus
        {
            get
            {
                return this.ioModule == null ? (byte)0 : this.ioModule.NumOfStatus;
            }
        }

        /// <summary>
        /// Gets the starting offset to retrieve all input status.
        /// </summary>
        public byte StatusOffset
        {
            get
            {
                return this.ioModule == null ? (byte)0 : this.ioModule.StatusOffset;
            }
        }

        /// <summary>
        /// Gets the number of physical control data.
        /// </summary>
        public byte NumOfControls
        {
            get
            {
                return this.ioModule == null ? (byte)0 : this.ioModule.NumOfControls;
            }
        }

        /// <summary>
        /// Gets the starting offset to retrieve all output controls.
        /// </summary>
        public byte ControlOffset
        {
            get
            {
                return this.ioModule == null ? (byte)0 : this.ioModule.ControlOffset;
            }
        }

        /// <summary>
        /// Gets the  number of available configuration data supported
        /// by this module.
        /// </summary>
        public byte NumOfConfigData
        {
            get
            {
                return this.ioModule == null ? (byte)0 : this.ioModule.NumOfConfigData;
            }
        }

        /// <summary>
        /// Gets the unused input count.
        /// </summary>
        public byte NumOfUnusedInputs
        {
            get
            {
                return this.ioModule == null ? (byte)0 : this.ioModule.NumOfUnusedInputs;
            }
        }

        /// <summary>
        /// Gets the unused output count.
        /// </summary>
        public byte NumOfUnusedOutputs
        {
            get
            {
                return this.ioModule == null ? (byte)0 : this.ioModule.NumOfUnusedOutputs;
            }
        }

        /// <summary>
        /// Gets the data accessor for configuration data of this module.
        /// </summary>
        public IConfigDataAccessor DataAccessor
        {
            get
            {
                return this.ioModule == null ? null : this.ioModule.DataAccessor;
            }
        }

        /// <summary>
        /// Gets the UI support of this module.
        /// </summary>
        public int UISupport
        {
            get
            {
                return this.ioModule == null ? 0 : this.ioModule.UISupport;
            }
        }

        /// <summary>
        /// Gets the .png module image in profile.
        /// </summary>
        public Image ModuleImage
        {
            get { return this.ioModule == null ? null : this.ioModule.ModuleImage; }
        }

        /// <summary>
        /// Gets the .png module icon in profile.
        /// </summary>
        public Image ModuleIcon
        {
            get { return this.ioModule == null ? null : this.ioModule.ModuleIcon; }
        }

        /// <summary>
        /// Gets the supported target families.
        /// </summary>
        public List<string> TargetFamilies
        {
            get { return this.ioModule == null ? null : this.ioModule.TargetFamilies; }
        }

        /// <summary>
        /// Gets the supported target exceptions.
        /// </summary>
        public List<string> TargetExceptions
        {
            get { return this.ioModule == null ? null : this.ioModule.TargetExceptions; }
        }

        /// <summary>
        /// Gets the UDFB library name.
        /// </summary>
        public string UDFBLibrary
        {
            get { return this.ioModule == null ? string.Empty : this.ioModule.UDFBLibrary; }
        }

        /// <summary>
        /// Gets the helpfile name.
        /// </summary>
        public string HelpFile
        {
            get { return this.ioModule == null ? string.Empty : this.ioModule.HelpFile; }
        }

        /// <summary>
        /// Gets the mask value representing the supported slots.
        /// </summary>
        public ushort SupportedSlots
        {
            get { return this.ioModule == null ? (ushort)0 : this.ioModule.SupportedSlots; }
        }

        /// <summary>
        /// Gets a list of supported cip class code.
        /// </summary>
        public List<ushort> CipClass
        {
            get { return this.ioModule == null ? null : this.ioModule.CipClass; }
        }

        /// <summary>
        /// Gets the module image name.
        /// </summary>
        public string ModuleImageName
        {
            get { return this.ioModule == null ? string.Empty : this.ioModule.ModuleImageName; }
        }

        /// <summary>
        /// Gets the module icon name.
        /// </summary>
        public string ModuleIconName
        {
            get { return this.ioModule == null ? string.Empty : this.ioModule.ModuleIconName; }
        }

        /// <summary>
        /// Gets the page manager of the contained module.
        /// </summary>
        public IModuleConfigPageMgr ModuleConfigPageMgr
        {
            get { return this.ioModule == null ? null : this.ioModule.ModuleConfigPageMgr; }
        }

        /// <summary>
        /// Gets the company info.
        /// </summary>
        public ICompanyInfo CompanyInfo
        {
            get { return this.ioModule == null ? null : this.ioModule.CompanyInfo; }
        }

        /// <summary>
        /// Gets the vendor name.
        /// </summary>
        public string VendorName
        {
            get { return this.ioModule == null ? null : this.ioModule.VendorName; }
        }

        /// <summary>
        /// Gets the max number in slots.
        /// </summary>
        public ushort MaxNumInSlots
        {
            get { return this.ioModule == null ? (ushort)0 : this.ioModule.MaxNumInSlots; }
        }

        #endregion

        #region Implentation of IComparable
        /// <summary>
        /// IComparable implementation on x but unmanaged y.
        /// </summary>
        /// <param name="other">unmanaged module module.</param>
        /// <returns>-1, 0, or 1 on less, equal, or grater than.</returns>
        public int CompareTo(IIOModule other)
        {
            // A module without wrapped data always sorts before the other one, even when the other
            // one is also empty.
            if (this.ioModule == null)
            {
                return -1;
            }

            return this.ioModule.CompareTo(other);
        }
        #endregion

        private static ILog logger_ = LogManager.GetLogger(typeof(DLLIOModule));
    }
}
