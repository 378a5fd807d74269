using System;
using System.Collections.Generic;
using System.Drawing;
using SELDALOR.DataAccessor;
using SELDALOR.MSP.ModuleProfileLoader.Base;

namespace SELDALOR.IOFramework
{
    /// <summary>
    /// The configuration page manager of one module type (implemented by ConfigPageMgrBase):
    /// module data from its profile, its pages and its configuration data.
    /// </summary>
    public interface IModuleConfigPageMgr : IDisposable
    {
        event EventHandler IsDirtyChanged;

        event EventHandler<ModuleSelectedEventArgs> ModuleRevisionChanged;

        IModuleResourceMgr ResourceMgr { get; }

        IModuleConfigDataConvertor DataConvertor { get; }

        Version GetModuleProfileVersion();

        ICompanyInfo CompanyInfo { get; }

        ushort? UpModuleID { get; }

        ushort VendorID { get; }

        string VendorName { get; }

        ushort MaxNumInSlots { get; }

        ushort ProdType { get; }

        ushort ProdCode { get; }

        ushort Revision { get; }

        string CatalogName { get; }

        ushort NumOfInputs { get; }

        ushort NumOfOutputs { get; }

        ushort NumOfInputGrp { get; }

        ushort NumOfOutputGrp { get; }

        ushort NumOfDefConfigData { get; }

        ushort InputsOffset { get; }

        ushort OutputsOffset { get; }

        Categories Category { get; }

        ushort UISupport { get; }

        string Description { get; }

        byte[] DefaultConfigData { get; }

        ushort ModuleType { get; }

        List<ushort> CipClass { get; }

        ushort NumOfStatus { get; }

        ushort NumOfControls { get; }

        ushort StatusOffset { get; }

        ushort ControlOffset { get; }

        ushort NumOfUnusedInputs { get; }

        ushort NumOfUnusedOutputs { get; }

        string UDFBLibrary { get; }

        string HelpFileName { get; }

        List<string> TargetFamilies { get; }

        List<string> TargetExceptions { get; }

        Image ModuleImage { get; }

        Image ModuleIcon { get; }

        string IconFileName { get; }

        Guid DefaultPageID { get; }

        bool IsDirty { get; }

        bool IsOnline { get; }

        string ImageFileName { get; }

        Guid ModuleInstanceID { get; }

        SortedList<int, ModulePageInfo> PageInfoInstances { get; }

        string ModuleProfilePath { get; }

        List<ushort> SupportedRevisions { get; }

        ushort DefaultRevision { get; }

        ushort CurrentRevision { get; }

        Version ModuleProfileVersion { get; }

        Version MinCCWVersion { get; }

        Version MinFWOSVersion { get; }

        IConfigDataAccessor DataAccessor { get; }

        ushort SupportedSlot { get; }

        IEnumerable<IIOModule> Modules { get; }

        IIOModule IOModuleObj { get; }

        IConfigPage GetConfigPage(Guid pageID, string catalogName, Version fwOSVersion);

        int GetModuleSlotId();

        bool IsUPModule();

        bool IsUPIOModule();

        bool IsExpansionModule();

        bool IsSupportedModuleType(IIOModule module);

        bool UpdateConfigurationData(byte newData, byte mask, int byteOffset);

        bool UpdateConfigurationData(ushort newData, ushort mask, int byteOffset);

        bool UpdateConfigurationData(uint newData, uint mask, int byteOffset);

        bool UpdateConfigurationData(ulong newData, ulong mask, int byteOffset);

        bool UpdateConfigurationData(byte[] newData, int length, int byteOffset);

        bool UpdateConfigurationData(string name, object newData);

        bool UpdateConfigurationData(ushort classID, ushort instID, ushort attrID, object newData);
    }
}
