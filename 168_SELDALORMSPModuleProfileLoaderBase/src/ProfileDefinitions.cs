using System;
using System.Collections.Generic;
using System.Xml.Linq;
using SELDALOR.Logger;
using SELDALOR.MSP.ModuleProfileLoader.Base.ModuleInfoInterface;

namespace SELDALOR.MSP.ModuleProfileLoader.Base
{
    /// <summary>
    /// Data type of a channel or of the default configuration data, as named in a module profile.
    /// </summary>
    public enum DataType
    {
        Boolean,
        RASigned,
        RAUnsigned,
        RAInteger,
        RAWord,
        Dword,
        RAPercent,
    }

    /// <summary>
    /// Direction of a channel, as named in a module profile.
    /// </summary>
    public enum IOType
    {
        InputOnly,
        OutputOnly,
        InputOutput,
    }

    public interface IChannel
    {
        string Name { get; }
        ushort NumOfWords { get; }
        ushort WordOffset { get; }
        ushort NumOfBits { get; }
        ushort BitOffset { get; }
        DataType DataType { get; }
        IOType IOType { get; }
        bool ReadOnly { get; }
        ushort Value { get; }
        ushort OffsetPosition { get; }
        bool Monitored { get; }
    }

    public interface ICompanyInfo
    {
        string CompanyLogo { get; set; }
        string CompanyWebsite { get; }
        string CompanyContactInfo { get; }
        string CompanySupportInfo { get; }
    }

    public interface IPageLayoutDef
    {
        string FeaturePageLayout { get; }
        string ConfigDataDef { get; }
        bool EmbededInGeneralPage { get; }
        string FeaturePageName { get; }
        string HelpTopic { get; }
        Guid FeaturePageID { get; }
    }

    public interface IFeaturePageDef
    {
        string CatalogName { get; }
        Version FWOSMin { get; }
        Version FWOSMax { get; }
        IList<IPageLayoutDef> FeaturePages { get; }
    }

    /// <summary>
    /// A loader of one module profile version; it reads every module of the profile root.
    /// </summary>
    public interface IModuleProfileLoader
    {
        List<IModule> GetModuleProfiles(XElement profileRoot);

        void SetCCWLogger(ICCWLogger logger);
    }
}
