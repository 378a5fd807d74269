/*
 * Describes what is parsed for one port of a Ddb file. Each data stream, from schema level,
 * product codes and parameters to diagnostic items, virtual data, groups, links, ratings,
 * configuration, selection lists, process display and manufacturing data, has a settable property.
 * Identity, language, texts, series and support bits are read-only values.
 */
using System.Collections.Generic;
using System.Linq;
using BRIROTO.StdDrive.DPI;

namespace BRIROTO.StdDrive.DPI
{
    public interface IDdbPortInfo
    {
        #region properties

        int CurrentPort { get; set; }
        StorageVersionInfo PortStorageVersionInfo { get; set; }
        Stream_SchemaLevel SchemaLevelData { get; set; }
        Stream_ProductCodeList ProductCodeListData { get; set; }
        Stream_DataTableStatistics DataTableStatistics { get; set; }
        Stream_BaseParameterData BaseParameterData { get; set; }
        /// <summary>
        /// Diagnostic items and virtual data reuse the statistics and base parameter stream types
        /// of the main table, so the three pairs share one layout.
        /// </summary>
        Stream_DataTableStatistics DiagnosticItemTableStatistics { get; set; }
        Stream_BaseParameterData DiagnosticItemParameterData { get; set; }
        Stream_DataTableStatistics VirtualDataTableStatistics { get; set; }
        Stream_BaseParameterData VirtualBaseParameterData { get; set; }
        Stream_FileGroupElementData FileGroupElementData { get; set; }
        Stream_FileGroupElementData VirtualFileGroupElementData { get; set; }
        Stream_DefaultLinks DefaultLinksData { get; set; }
        SRatingTableData RatingTableData { get; set; }
        Stream_ConfigObjectData ConfigObjectData { get; set; }
        Stream_CompatibleDriversData CompatibleDriversData { get; set; }
        Stream_TypeSpecificSelectionLists TypeSpecificSelectionLists { get; set; }
        Stream_ProcessDisplayData ProcessDisplayData { get; set; }
        SDlxData DlxData { get; set; }
        Stream_MfgData MfgData { get; set; }


        //(from Parsed NVS RomMap)
        DataModel.ModuleId ID { get; }
        /// <summary>
        /// These members are get-only, unlike the stream properties above, so a caller can read
        /// them but not assign them through this interface.
        /// </summary>
        StdDrvLanguage Language { get; }
        string FamilyText { get; }
        string ConfigText { get; }
        string CustomizationText { get; }

        byte SeriesNumber { get; }

        /// <summary>
        /// SupportBits and ExtendedSupportBits are flag masks. Several names in these enums equal
        /// None, and HasFlag on a zero value always returns true, so test such names by their value
        /// rather than with HasFlag.
        /// </summary>
        DpiProductSupportOptions SupportBits { get; }
        DpiProductExtendedSupportOptions ExtendedSupportBits { get; }
        List<byte> PortList { get; }

        
        int SI_DriverCode { get; }

        #endregion
    }
}
