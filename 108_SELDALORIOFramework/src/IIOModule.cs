using System;
using System.Collections.Generic;
using System.Drawing;
using SELDALOR.DataAccessor;
using SELDALOR.MSP.ModuleProfileLoader.Base;

namespace SELDALOR.IOFramework
{
    /// <summary>
    /// An I/O module known to the framework (catalog entry or placed module); members as
    /// implemented by IOModule and read by the framework's callers.
    /// </summary>
    public interface IIOModule : IComparable<IIOModule>, IModuleCatalogInfo
    {
        Version ModuleProfileVersion { get; }

        Version MinCCWVersion { get; }

        Version MinFWOSVersion { get; }

        ushort ModuleType { get; }

        ushort? UpModuleID { get; }

        ushort VendorID { get; }

        ushort ProductType { get; }

        ushort ProductCode { get; }

        string CatalogName { get; }

        string Description { get; }

        Categories Category { get; }

        byte ModuleID { get; }

        ushort ModuleRevision { get; }

        ushort MajorRev { get; }

        ushort MinorRev { get; }

        string Series { get; }

        string DeviceKey { get; }

        bool IsDefaultRevision { get; }

        byte InputDataCount { get; }

        byte NumOfInputs { get; }

        byte InputsOffset { get; }

        byte NumOfInputConfigGrps { get; }

        byte OutputDataCount { get; }

        byte NumOfOutputs { get; }

        byte OutputsOffset { get; }

        byte NumOfOutputConfigGrps { get; }

        byte NumOfStatus { get; }

        byte StatusOffset { get; }

        byte NumOfControls { get; }

        byte ControlOffset { get; }

        byte NumOfConfigData { get; }

        byte NumOfUnusedInputs { get; }

        byte NumOfUnusedOutputs { get; }

        IConfigDataAccessor DataAccessor { get; }

        int UISupport { get; }

        Image ModuleImage { get; }

        Image ModuleIcon { get; }

        List<string> TargetFamilies { get; }

        List<string> TargetExceptions { get; }

        string UDFBLibrary { get; }

        string HelpFile { get; }

        ushort SupportedSlots { get; }

        List<ushort> CipClass { get; }

        string ModuleImageName { get; }

        string ModuleIconName { get; }

        IModuleConfigPageMgr ModuleConfigPageMgr { get; }

        ICompanyInfo CompanyInfo { get; }

        string VendorName { get; }

        ushort MaxNumInSlots { get; }

        IIOModule Clone();
    }
}
