using System;
using System.Collections.Generic;
using System.Drawing;
using SELDALOR.DataAccessor;

namespace SELDALOR.IOFramework
{
    /// <summary>
    /// Reads the modules of one kind of module catalog (DLL plug-ins, XAML packages, the device
    /// database).
    /// </summary>
    public interface IModuleCatalogParser
    {
        List<IIOModule> GetModules();
    }

    /// <summary>
    /// All modules of all catalogs, looked up by identity (implemented by ModuleCatalogManager).
    /// </summary>
    public interface IModuleCatalogManager
    {
        List<IIOModule> GetAllModules();

        List<IIOModule> GetIOFrameworkModules();

        /// <summary>
        /// Every lookup keys on the same identity: the nullable upModuleID with vendor, product
        /// type and product code. Most lookups also take the revision.
        /// </summary>
        IIOModule GetIOModule(ushort? upModuleID, ushort vendorID, ushort prodType, ushort prodCode, ushort revision, IConfigDataAccessor dataAccessor);

        string GetAssemblyValue(ushort? upModuleID, ushort vendorID, ushort prodType, ushort prodCode, ushort revision);

        string GetModuleProfilePath(ushort? upModuleID, ushort vendorID, ushort prodType, ushort prodCode, ushort revision);

        string GetClassValue(ushort? upModuleID, ushort vendorID, ushort prodType, ushort prodCode, ushort revision);

        /// <summary>
        /// Catalog, description, category and default revision take no revision, so one answer
        /// serves every revision of a product.
        /// </summary>
        string GetModuleCatalog(ushort? upModuleID, ushort vendorID, ushort prodType, ushort prodCode);

        string GetModuleDescription(ushort? upModuleID, ushort vendorID, ushort prodType, ushort prodCode, int lcid);

        /// <summary>
        /// The counts and offsets are bytes, so each lies in 0..255.
        /// </summary>
        byte GetNumOfInputs(ushort? upModuleID, ushort vendorID, ushort prodType, ushort prodCode, ushort revision);

        byte GetNumOfInputGrps(ushort? upModuleID, ushort vendorID, ushort prodType, ushort prodCode, ushort revision);

        byte GetNumOfOutputs(ushort? upModuleID, ushort vendorID, ushort prodType, ushort prodCode, ushort revision);

        byte GetNumOfOutputGrps(ushort? upModuleID, ushort vendorID, ushort prodType, ushort prodCode, ushort revision);

        byte GetNumOfStatus(ushort? upModuleID, ushort vendorID, ushort prodType, ushort prodCode, ushort revision);

        byte GetStatusOffset(ushort? upModuleID, ushort vendorID, ushort prodType, ushort prodCode, ushort revision);

        byte GetNumOfControls(ushort? upModuleID, ushort vendorID, ushort prodType, ushort prodCode, ushort revision);

        byte GetControlOffset(ushort? upModuleID, ushort vendorID, ushort prodType, ushort prodCode, ushort revision);

        byte GetNumOfUnusedInputs(ushort? upModuleID, ushort vendorID, ushort prodType, ushort prodCode, ushort revision);

        byte GetNumOfUnusedOutputs(ushort? upModuleID, ushort vendorID, ushort prodType, ushort prodCode, ushort revision);

        byte GetNumOfConfigData(ushort? upModuleID, ushort vendorID, ushort prodType, ushort prodCode, ushort revision);

        List<ushort> GetCIPClass(ushort? upModuleID, ushort vendorID, ushort prodType, ushort prodCode, ushort revision);

        string GetUDFBLibrary(ushort? upModuleID, ushort vendorID, ushort prodType, ushort prodCode, ushort revision);

        /// <summary>
        /// The pages come sorted by their int key, so enumeration runs in ascending key order.
        /// </summary>
        SortedList<int, ModulePageInfo> GetConfigPageInfoSet(ushort? upModuleID, ushort vendorID, ushort prodType, ushort prodCode, ushort revision, int lcid);

        string GetPageClassNameWithPageID(ushort? upModuleID, ushort vendorID, ushort prodType, ushort prodCode, ushort revision, Guid pageID);

        Guid GetDefaultPageGuid(ushort? upModuleID, ushort vendorID, ushort prodType, ushort prodCode, ushort revision);

        byte[] GetModuleConfigData(ushort? upModuleID, ushort vendorID, ushort prodType, ushort prodCode, ushort revision);

        Image GetModuleImage(ushort? upModuleID, ushort vendorID, ushort prodType, ushort prodCode, ushort revision);

        Categories GetModuleCategory(ushort? upModuleID, ushort vendorID, ushort prodType, ushort prodCode);

        ushort GetModuleDefaultRevision(ushort? upModuleID, ushort vendorID, ushort prodType, ushort prodCode);

        ushort GetUPModuleUISupportValue(ushort? upModuleID, ushort vendorID, ushort prodType, ushort prodCode, ushort revision);

        bool IsSupportedSlot(ushort? upModuleID, ushort vendorID, ushort prodType, ushort prodCode, ushort revision, ushort slot);

        bool IsSupportedController(ushort? upModuleID, ushort vendorID, ushort prodType, ushort prodCode, ushort revision, string controllerType);

        bool IsModuleSupported(ushort? upModuleID, ushort vendorID, ushort prodType, ushort prodCode, ushort revision);
    }

    /// <summary>
    /// Module ID layout: bits 0..4 hold the one-based slot, bits 5..7 the category.
    /// </summary>
    public static class IOModuleCommonDefs
    {
        public enum BitsMask
        {
            /// <summary>
            /// A slot is moduleID &amp; 0x1F, so it lies in 0..31. For 0x23 that gives slot 3, and
            /// the bits above it, 0x20, hold the category.
            /// </summary>
            SLOT_MASK = 0x1F,
        }
    }

    /// <summary>
    /// Keys of the module configuration pages in their default order.
    /// </summary>
    public enum PageNumByDefaultOrder
    {
        /// <summary>
        /// General is the first page in the default order.
        /// </summary>
        General = 0,
    }

    /// <summary>
    /// The product type of a module's identity: the CIP device types (generic device 0x00,
    /// general purpose discrete I/O 0x07, general purpose analog I/O 0x0A, communications adapter
    /// 0x0C), under both names the code uses.
    /// </summary>
    public enum ProductType : ushort
    {
        Generic = 0x00,
        DiscreteIO = 0x07,
        AnalogIO = 0x0A,
        CommunicationsAdapter = 0x0C,
        /// <summary>
        /// These aliases share values with the names above, so Enum.ToString or Enum.GetName may
        /// return either name for a value such as 0x07. A switch cannot list both names as cases.
        /// </summary>
        PRODUCT_TYPE_GENERIC = Generic,
        PRODUCT_TYPE_DIGITAL = DiscreteIO,
        PRODUCT_TYPE_ANALOG = AnalogIO,
        PRODUCT_TYPE_COMMS = CommunicationsAdapter,
    }
}
