using System.Collections.Generic;
using System.Data;

namespace JALROTIX.PVcReportViewerLibrary
{
    /// <summary>Layout of a generated table subreport: its data set, columns and empty text.</summary>
    public class ReportSettings
    {
        public string DataSetName { get; set; }
        /// <summary>
        /// Null until set. Each name is used verbatim both as a field name and inside the
        /// expression "=Fields!name.Value".
        /// </summary>
        public List<string> Fields { get; set; }
        public string NoRowsMessage { get; set; }
        /// <summary>
        /// These three lists start empty, not null, unlike Fields.
        /// </summary>
        public List<string> HeaderText { get; set; } = new List<string>();
        public List<string> ColumnWidths { get; set; } = new List<string>();
        public List<string> TextAlign { get; set; } = new List<string>();
    }

    /// <summary>One screen of the application report, with its devices.</summary>
    public class ScreenReportData
    {
        public int ScreenId { get; set; }
        public string ScreenName { get; set; }
        public int ScreenNum { get; set; }
        public string ScreenDesc { get; set; }
        public string ScreenRights { get; set; }
        public string ScreenColor { get; set; }
        public byte[] ScreenImage { get; set; }
        /// <summary>
        /// Null until set. An empty screen has no devices only once a list is assigned.
        /// </summary>
        public List<PanelDeviceReportData> PanelDeviceList { get; set; }
    }

    /// <summary>One panel device of a screen.</summary>
    public class PanelDeviceReportData
    {
        public int m_AbsX { get; set; }
        public int m_AbsY { get; set; }
        public int m_AbsWidth { get; set; }
        public int m_AbsHeight { get; set; }
        public string DeviceName { get; set; }
        public string Focus { get; set; }
        public string Touch { get; set; }
        public string Functionkey { get; set; }
        public string TagType { get; set; }
        public string TagName { get; set; }
    }

    /// <summary>One tag row of the report (external, memory or global connection).</summary>
    public class TagReportData
    {
        public string Name { get; set; }
        public string Type { get; set; }
        public string Description { get; set; }
        public string Controller { get; set; }
        public string Address { get; set; }
        public string AccessType { get; set; }
        /// <summary>
        /// Plain numbers here. The unit is not fixed by this class.
        /// </summary>
        public int UpdateRate { get; set; }
        public double MaxValue { get; set; }
        public double MinValue { get; set; }
        public bool Scaling { get; set; }
        /// <summary>
        /// The raw and scaled limits are float, while MaxValue and MinValue are double.
        /// </summary>
        public float RawMin { get; set; }
        public float RawMax { get; set; }
        public float ScaledMin { get; set; }
        public float ScaledMax { get; set; }
        public string InitialValue { get; set; }
        public bool Retentive { get; set; }
        public string SourceTag { get; set; }
        public string DestTag { get; set; }
        public string SystemTag { get; set; }
    }

    /// <summary>
    /// The three tag subclasses add no members. They only give each tag list a type of its own.
    /// </summary>
    public class ExternalTagReportData : TagReportData { }

    public class MemoryTagReportData : TagReportData { }

    public class GlobalConnReportData : TagReportData { }

    public class ApplicationReportData
    {
        public string Name { get; set; }
        public string Platform { get; set; }
        public string Version { get; set; }
    }

    /// <summary>Communication settings: the terminal's and the controllers'.</summary>
    public class CommsReportData
    {
        /// <summary>
        /// Both tables are null until set.
        /// </summary>
        public DataTable PVcSettingsDS { get; set; }
        public DataTable ControllerSettingsDS { get; set; }
        public string ConnectionType { get; set; }
        public string Protocol { get; set; }
    }

    public class LanguageReportHeader
    {
        public string AppLanguage { get; set; }
        public string StartupLanguage { get; set; }
        public string DTLanguage { get; set; }
    }

    public class LanguageReportData
    {
        public string Language { get; set; }
        public string TimeFormat { get; set; }
        public string TimeSeparator { get; set; }
        public string LongDateFormat { get; set; }
        public string ShortDateFormat { get; set; }
        public string DateSeparator { get; set; }
        public string NumDecimalSeparator { get; set; }
        public string NumThousandSeparator { get; set; }
        public string NumGrouping { get; set; }
        public string NumNegativeOrder { get; set; }
        public string NumSample { get; set; }
    }

    /// <summary>A caption/value row (global alarm settings, settings, security).</summary>
    public class CaptionValueReportData
    {
        public string Caption { get; set; }
        public string Value { get; set; }
    }

    /// <summary>
    /// Like the tag subclasses, these add nothing to CaptionValueReportData and only keep the three
    /// lists apart by type.
    /// </summary>
    public class AlarmGlobalData : CaptionValueReportData { }

    public class SettingsReportData : CaptionValueReportData { }

    public class SecurityReportData : CaptionValueReportData { }

    public class AlarmReportData
    {
        public string TriggerAddress { get; set; }
        public string TriggDataType { get; set; }
        public double TriggerValue { get; set; }
        public string EdgeDetect { get; set; }
        public string DeadBandType { get; set; }
        public double DeadBandLevel { get; set; }
        public string AlarmMessage { get; set; }
        public string ForeColor { get; set; }
        public string BackColor { get; set; }
        public bool AckRequired { get; set; }
        public bool DispReq { get; set; }
        public bool Log { get; set; }
    }

    public class RecipeReportData
    {
        public string Name { get; set; }
        public string TagName { get; set; }
        public string DataType { get; set; }
        /// <summary>
        /// Nullable here, unlike in TagReportData, so a recipe row can carry no limit at all.
        /// </summary>
        public double? MaxValue { get; set; }
        public double? MinValue { get; set; }
    }
}
