using System;
using System.Collections.Generic;

namespace SELDALOR.MSP.ModuleProfileLoader.Base.ModuleInfoInterface
{
    /// <summary>
    /// Module type codes of a profile's Identity/ModuleType: plug-in modules are CIP modules
    /// (matched on their up-module ID), expansion modules are ST modules (matched on vendor,
    /// product type and product code).
    /// </summary>
    public static class ModuleIdentification
    {
        public static class ModuleType
        {
            /// <summary>
            /// Values of IModuleIdentity.ModuleType.
            /// </summary>
            public const ushort STModule = 0x01;
            public const ushort CIPModule = 0x02;
        }
    }

    public interface IModule
    {
        IModuleChannel ChannelInfo { get; }
        IModuleConfigData ConfigDataInfo { get; }
        IModuleHelpTopic HelpTopicInfo { get; }
        IModuleIdentity IdentityInfo { get; }
        IModuleImageResource ImageResourceInfo { get; }
        IModuleLimit LimitInfo { get; }
        IModuleUDFB UDFBInfo { get; }
        IModuleVersionControl VersionControlInfo { get; }
    }

    /// <summary>
    /// The two module kinds share the facets of IModule; a DLL module carries its own version, a
    /// Xaml module its feature pages.
    /// </summary>
    public interface IDllModule : IModule
    {
        string ProductDescription { get; }
        Version ModuleVersion { get; }
    }

    public interface IXamlModule : IModule
    {
        List<SELDALOR.MSP.ModuleProfileLoader.Base.IFeaturePageDef> FeaturePages { get; }
        string ProductDescriptionId { get; }
    }

    /// <summary>
    /// Counts and offsets are bytes, so each is at most 255.
    /// </summary>
    public interface IModuleChannel
    {
        byte NumOfInputs { get; }
        byte InputsOffset { get; }
        byte NumOfInputConfigGrps { get; }
        byte NumOfOutputs { get; }
        byte OutputsOffset { get; }
        byte NumOfOutputConfigGrps { get; }
        byte NumOfStatus { get; }
        byte StatusOffset { get; }
        byte NumOfControls { get; }
        byte ControlOffset { get; }
        byte NumOfUnusedInputs { get; }
        byte NumOfUnusedOutputs { get; }
    }

    public interface IModuleConfigData
    {
        List<ushort> CipClass { get; }
        /// <summary>
        /// A byte count held apart from the DefConfigData list, so at most 255.
        /// </summary>
        byte NumOfConfigData { get; }
        List<byte> DefConfigData { get; }
    }

    public interface IModuleHelpTopic
    {
        string HelpTopic { get; }
    }

    public interface IModuleIdentity
    {
        ushort ModuleType { get; }
        /// <summary>
        /// Nullable, unlike the other identity codes; the module type decides which identity fields
        /// a match uses.
        /// </summary>
        ushort? UpModuleID { get; }
        ushort VendorID { get; }
        ushort ProductType { get; }
        ushort ProductCode { get; }
        ushort ModuleRevision { get; }
        string VendorName { get; }
        string CatalogName { get; }
        bool IsDefaultRevision { get; }
        SELDALOR.MSP.ModuleProfileLoader.Base.ICompanyInfo CompanyInfo { get; }
    }

    public interface IModuleImageResource
    {
        string ModuleImageName { get; }
        string ModuleIconName { get; }
    }

    public interface IModuleLimit
    {
        int UISupport { get; }
        List<string> TargetFamilies { get; }
        List<string> TargetExceptions { get; }
        ushort SupportedSlots { get; }
        ushort MaxNumInSlots { get; }
    }

    public interface IModuleUDFB
    {
        string UDFBLibrary { get; }
    }

    public interface IModuleVersionControl
    {
        /// <summary>
        /// Same name as the ModuleType attribute that the package version rule compares against the
        /// product version.
        /// </summary>
        Version MinCCWVersion { get; }
        Version MinFWOSVersion { get; }
    }
}
