/*
 * Converts the DSI data cached on a module into one DdbPortInfo record. ParseDsiPort pulls device
 * info, parameters, file groups and, when a support bit asks for it, diagnostics from the module.
 * It turns each item into a semicolon-delimited definition string that the S* and Stream_*
 * constructors parse, and fills the remaining record sections with empty, zero or null values.
 * File and group strings come from the CreatFileString and CreateGroupString overloads, which
 * share a fixed field layout with names forced to sixteen characters; the DPI and DSI overloads
 * differ in the second field (0000 versus 0005) and in where their counts come from. Both
 * GetFileInfo overloads finish by adding a fixed file numbered 1000.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using BRIROTO.BasicObjects;
using BRIROTO.StdDrive;
using BRIROTO.StdDrive.DPI;
using BRIROTO.StdDrive.DPI.FileGroups;
using BRIROTO.StdDrive.DSI;
using BRIROTO.DataModel;
using BRIROTO.DataModel.UseFile;
using BRIROTO.DataModel.UseComm;
using BRIROTO.Comm;
using ElnoVan;
namespace BRIROTO.StdDrive.StdDriveConnections
{
    /// <summary>Used to connect to DSI port on module. </summary> 
    public partial class DdbFileConnection : FileConnection, IDdbFileConnection
    {
        #region DdbConnection

        #region private ResponseMessage<DdbPortInfo> ParseDsiPort(Module module) function
        /// <summary>
        /// Builds the port record in a fixed order: required module data, version and support bits,
        /// schema, parameter table, optional diagnostics table, file groups, then every section
        /// assigned at once. Any failure returns a ResponseMessage holding only a ResultInfo, so
        /// callers must check IsSuccess before reading ResponseData; no partly filled record is
        /// ever returned.
        /// </summary>
        private ResponseMessage<DdbPortInfo> ParseDsiPort(Module module)
        {
            DdbPortInfo objReturn = new DdbPortInfo();
            // The module index becomes the port number reported in the record.
            objReturn.CurrentPort = module.Index;

            #region Extract Data from Common Objects
            IDsiDeviceInfo objDdbDeviceClass;
            // All three data objects are required; the first one missing from the module ends the
            // parse with a FailedToLoad error naming that interface.
            if (!module.Data_TryGetValue(out objDdbDeviceClass)) { return new ResponseMessage<DdbPortInfo>(new ResultInfo(new ResultInfoErrorText(My.Resources.Resources.FailedToLoad_Header, "Failed to get IDsiDeviceInfo"))); }

            IDsiParameters objParameters;
            if (!module.Data_TryGetValue(out objParameters)) { return new ResponseMessage<DdbPortInfo>(new ResultInfo(new ResultInfoErrorText(My.Resources.Resources.FailedToLoad_Header, "Failed to get IDsiParameters"))); }

            IDsiFileGroups objFileGroups;
            if (!module.Data_TryGetValue(out objFileGroups)) { return new ResponseMessage<DdbPortInfo>(new ResultInfo(new ResultInfoErrorText(My.Resources.Resources.FailedToLoad_Header, "Failed to get IDsiFileGroups"))); }
            #endregion


            #region Port Version Info

            // The definition string is parsed into SDeviceDefinition further down, so a failure
            // here is passed straight back before any other work.
            ResponseMessage<string> rmDeviceDefString = CreateDeviceDefinitionString(module);
            if (!rmDeviceDefString.ResultInfo.IsSuccess) { return new ResponseMessage<DdbPortInfo>(rmDeviceDefString.ResultInfo); }

            // Storage version defaults to 10 and is replaced by the Minor of an InitializedTo
            // version whose Major is 0, checking the parameters object before the device info.
            // Example: parameters at 0.7 gives 7; parameters at 1.2 with device info at 0.4 gives
            // 4; both with a nonzero Major keeps 10.
            int nStorageVersion = 10;

            if (objParameters.InitResult.InitializedTo.Major == 0)
            { nStorageVersion = objParameters.InitResult.InitializedTo.Minor; }
            else if (objDdbDeviceClass.InitResult.InitializedTo.Major == 0)
            { nStorageVersion = objDdbDeviceClass.InitResult.InitializedTo.Minor; }

            StorageVersionInfo objDpiPortVersionInfo = new StorageVersionInfo() { StorageVersion = nStorageVersion };

            // Support bits come from the last cached read, not a fresh request; the same raw value
            // is tested again for the diagnostics table below.
            DpiProductSupportOptions nProductSupportBits = InterpretSupportBits(objDdbDeviceClass.SupportBits.LastRead.Value_Data);
            #endregion

            #region DPI Schema Level Data

            // SDeviceDefinition parses the string from CreateDeviceDefinitionString, and its
            // usDeviceFamilyCode decides which text becomes DeviceConfigText below.
            SDeviceDefinition objDeviceDefinition = new SDeviceDefinition(rmDeviceDefString.ResponseData);

            // InstanceText holds a single empty entry rather than being left empty.
            List<string> InstanceText = new List<string>();
            InstanceText.Add(string.Empty);

            // DeviceConfigText falls back to FamilyText when the family code is 0 or 0xFF and uses
            // ConfigText otherwise; DeviceText joins FamilyText and ExtraFamilyText with no
            // separator. Access levels, port list and the extended and auxiliary support bits
            // start empty or zero.
            Stream_SchemaLevel objDpiSchemaLevel = new Stream_SchemaLevel()
            {
                AccessLevels = new SortedDictionary<int, string>(),
                DeviceConfigText = (objDeviceDefinition.usDeviceFamilyCode == 0 || objDeviceDefinition.usDeviceFamilyCode == 0xFF ? objDdbDeviceClass.FamilyText : objDdbDeviceClass.ConfigText),
                DeviceCustomizationText = string.Empty,
                DeviceDefinition = objDeviceDefinition,
                DeviceText = objDdbDeviceClass.FamilyText + objDdbDeviceClass.ExtraFamilyText,
                ExtendedSupportBits = 0,
                InstanceText = InstanceText,
                PortList = new List<byte>(),
                ProductSupportBits = nProductSupportBits,
                SI_DriverCode = -1,
                AuxSupportBits = 0x00000000
            };

            #endregion

            #region DPI Product Code List Data

            // The product code list is always empty for this port.
            Stream_ProductCodeList objDpiProductCodelist = new Stream_ProductCodeList()
            {
                ProductCodeList = new List<byte>()
            };

            #endregion

            #region DPI Parameter Data

            // nHighestParameterNumber and DpiParamList are reused by the diagnostics section,
            // which resets both before its own loop.
            ushort nHighestParameterNumber = 0;
            SortedDictionary<int, SParameter> DpiParamList = new SortedDictionary<int, SParameter>();
            SParameter objDdbParam;
            string strParamDefinition;

            // Each parameter becomes a definition string, is parsed into SParameter and is keyed
            // by its number. SortedDictionary.Add throws ArgumentException if two items share a
            // number, and any string-building failure aborts the whole parse.
            foreach (IDsiParameterItem objDdbParamItem in objParameters.Parameters.Values)
            {
                if (objDdbParamItem.Number > nHighestParameterNumber)
                { nHighestParameterNumber = objDdbParamItem.Number; }

                ResponseMessage<string> rmDpiParamString = CreateSParameterString(objDdbParamItem);
                if (!rmDpiParamString.ResultInfo.IsSuccess)
                { return new ResponseMessage<DdbPortInfo>(rmDpiParamString.ResultInfo); }

                objDdbParam = new SParameter(rmDpiParamString.ResponseData);
                // An enumerated SParameter needs a label for every value it can take: the item's
                // own list is copied first and the remaining values get generated labels. A
                // parameter flagged as enumerated whose item carries no enum list fails the parse.
                if (objDdbParam.IsEnumerated)
                {
                    // Need to provide Enum Data
                    if (objDdbParamItem is IDsiParameterEnumItem)
                    {
                        // Building a new list from EnumList means the labels added below go only
                        // into the SParameter's list.
                        objDdbParam.EnumData = new List<KeyValuePair<byte,string>>(((IDsiParameterEnumItem)objDdbParamItem).EnumList);

                        uint nEnumlistCount = (uint)objDdbParam.EnumData.Count;
                        uint nMinimum = 0;
                        uint nMaximum = 0;

                        // For bit enumerations the range is the bit positions of the data type, 0
                        // to 7, 15 or 31, and any other data type leaves nMaximum at 0; for value
                        // enumerations the range is the parameter's own min and max.
                        if (objDdbParam.IsBitEnumerated)
                        {
                            switch (objDdbParam.nDataType)
                            {
                                case DtlsDataType.oneByte: nMaximum = 0x00000007; break;
                                case DtlsDataType.twoBytes: nMaximum = 0x0000000F; break;
                                case DtlsDataType.longWord32Bit: nMaximum = 0x0000001F; break;
                            }

                            GetHighestBit(objDdbParam.dwMaxValue);
                        }
                        else
                        {
                            nMinimum = objDdbParam.dwMinValue;
                            nMaximum = objDdbParam.dwMaxValue;
                        }

                        // Generated labels start at nMinimum plus the number of supplied entries,
                        // so the supplied entries are taken to cover the first values. Example: a
                        // one-byte bit enumeration with 3 named bits adds "Bit 3" through "Bit 7";
                        // a value enumeration with min 1, max 4 and 2 names adds "Value 3" and
                        // "Value 4". When the supplied entries already reach the maximum, nothing
                        // is added.
                        for (uint i = (nMinimum + nEnumlistCount); i <= nMaximum; i++)
                        {
                            if (objDdbParam.IsBitEnumerated)
                            {
                                objDdbParam.EnumData.Add(new KeyValuePair<byte, string>((byte)i, "Bit " + i.ToString(CultureInfo.InvariantCulture)));
                            }
                            else
                            {
                                objDdbParam.EnumData.Add(new KeyValuePair<byte, string>((byte)i, "Value " + i.ToString(CultureInfo.InvariantCulture)));
                            }
                        }
                    }
                    else { return new ResponseMessage<DdbPortInfo>(new ResultInfo(new ResultInfoErrorText(My.Resources.Resources.FailedToLoad_Header, "Enum List for Enumerated parameter " + objDdbParamItem.Number))); }
                }
                DpiParamList.Add(objDdbParamItem.Number, objDdbParam);
            }

            Stream_BaseParameterData objDpiBaseParameterData = new Stream_BaseParameterData()
            {
                ParameterData = DpiParamList
            };

            ushort nParameterCount = (ushort)(DpiParamList.Count);

            // The statistics string repeats the parameter count in the first and fourth fields and
            // puts the highest parameter number in the sixth, with the other fields zero. Example:
            // 12 parameters whose highest number is 40 gives "12;0;0;12;0;40;".
            strParamDefinition = string.Format("{0};0;0;{0};0;{1};", nParameterCount.ToString(CultureInfo.InvariantCulture), nHighestParameterNumber.ToString(CultureInfo.InvariantCulture));

            Stream_DataTableStatistics objDpiDataTableStatistics = new Stream_DataTableStatistics(strParamDefinition);


            #endregion

            #region DPI Diag Data

            // Both diagnostic sections stay null unless the device reports HasDiagnosticsTable,
            // and the record receives those nulls unchanged.
            Stream_DataTableStatistics objDpiDiagTableStatistics = null;
            Stream_BaseParameterData objDpiDiagBaseParamData = null;

            if (EnumHelper.IsBitSetUInt16(objDdbDeviceClass.SupportBits.LastRead.Value_Data, DsiSupportBits.HasDiagnosticsTable))
            {
                // Once the support bit is set, diagnostics data becomes required: if the module
                // lacks it, the whole parse fails even though the parameter table was already
                // built.
                IDsiDiagnostics objDdbDiagnostics;
                if (!module.Data_TryGetValue(out objDdbDiagnostics))
                { return new ResponseMessage<DdbPortInfo>(new ResultInfo(new ResultInfoErrorText(My.Resources.Resources.FailedToLoad_Header, "Failed to get IDsiDiagnostics"))); }

                nHighestParameterNumber = 0;

                DpiParamList = new SortedDictionary<int, SParameter>();

                // Same conversion as the parameter loop above, applied to diagnostic items,
                // including the enum padding and the error for enumerated items without an enum
                // list.
                foreach (IDsiDiagnosticItem objDdbParamItem in objDdbDiagnostics.Parameters.Values)
                {
                    if (objDdbParamItem.Number > nHighestParameterNumber)
                    { nHighestParameterNumber = objDdbParamItem.Number; }

                    ResponseMessage<string> rmDpiParamString = CreateSParameterString(objDdbParamItem);
                    if (!rmDpiParamString.ResultInfo.IsSuccess)
                    { return new ResponseMessage<DdbPortInfo>(rmDpiParamString.ResultInfo); }

                    objDdbParam = new SParameter(rmDpiParamString.ResponseData);
                    if (objDdbParam.IsEnumerated)
                    {
                        // Need to provide Enum Data
                        if (objDdbParamItem is IDsiParameterEnumItem)
                        {
                            objDdbParam.EnumData = new List<KeyValuePair<byte, string>>(((IDsiParameterEnumItem)objDdbParamItem).EnumList);

                            uint nEnumlistCount = (uint)objDdbParam.EnumData.Count;
                            uint nMinimum = 0;
                            uint nMaximum = 0;

                            if (objDdbParam.IsBitEnumerated)
                            {
                                switch (objDdbParam.nDataType)
                                {
                                    case DtlsDataType.oneByte: nMaximum = 0x00000007; break;
                                    case DtlsDataType.twoBytes: nMaximum = 0x0000000F; break;
                                    case DtlsDataType.longWord32Bit: nMaximum = 0x0000001F; break;
                                }

                                GetHighestBit(objDdbParam.dwMaxValue);
                            }
                            else
                            {
                                nMinimum = objDdbParam.dwMinValue;
                                nMaximum = objDdbParam.dwMaxValue;
                            }

                            for (uint i = (nMinimum + nEnumlistCount); i <= nMaximum; i++)
                            {
                                if (objDdbParam.IsBitEnumerated)
                                {
                                    objDdbParam.EnumData.Add(new KeyValuePair<byte, string>((byte)i, "Bit " + i.ToString(CultureInfo.InvariantCulture)));
                                }
                                else
                                {
                                    objDdbParam.EnumData.Add(new KeyValuePair<byte, string>((byte)i, "Value " + i.ToString(CultureInfo.InvariantCulture)));
                                }
                            }
                        }
                        else { return new ResponseMessage<DdbPortInfo>(new ResultInfo(new ResultInfoErrorText(My.Resources.Resources.FailedToLoad_Header, "Enum List for Enumerated parameter " + objDdbParamItem.Number))); }
                    }
                    DpiParamList.Add(objDdbParamItem.Number, objDdbParam);
                }

                objDpiDiagBaseParamData = new Stream_BaseParameterData()
                {
                    ParameterData = DpiParamList
                };

                nParameterCount = (ushort)(DpiParamList.Count);
                // Diagnostics statistics use the same field layout as the parameter table's
                // statistics.
                strParamDefinition = string.Format("{0};0;0;{0};0;{1};", nParameterCount.ToString(CultureInfo.InvariantCulture), nHighestParameterNumber.ToString(CultureInfo.InvariantCulture));

                objDpiDiagTableStatistics = new Stream_DataTableStatistics(strParamDefinition);
            }
            #endregion

            #region DPI File Groups

            // objFileGroups is IDsiFileGroups, so the DSI overload of GetFileInfo is chosen; its
            // result already holds the default file 1000, and nNumberOfFiles counts that file too.
            Dictionary<int, SFileInfo> objFileInfo = GetFileInfo(objFileGroups);

            Stream_FileGroupElementData objDpiFileGroupElementData = new Stream_FileGroupElementData()
            {
                nNumberOfFiles = objFileInfo.Values.Count,
                FileData = objFileInfo
            };

            // Default links, manufacturing data and virtual file groups are filled with empty or
            // zero values.
            Stream_DefaultLinks objDpiDefaultLinks = new Stream_DefaultLinks()
            {
                DefaultLinks = new Dictionary<int, int>()
            };

            Stream_MfgData objDpiMfgData = new Stream_MfgData()
            {
                lDateOfManufacture = 0,
                lSerialNumber = 0
            };

            Stream_FileGroupElementData objDpiVirtFileGroupElementData = new Stream_FileGroupElementData()
            {
                nNumberOfFiles = 0,
                FileData = new Dictionary<int, SFileInfo>()
            };

            #endregion
            
            // Sections with no DSI source are set to null explicitly, while virtual file groups
            // get an empty instance instead of null.
            objReturn.PortStorageVersionInfo = objDpiPortVersionInfo;
            objReturn.SchemaLevelData = objDpiSchemaLevel;
            objReturn.ProductCodeListData = objDpiProductCodelist;
            objReturn.DataTableStatistics = objDpiDataTableStatistics;
            objReturn.BaseParameterData = objDpiBaseParameterData;
            objReturn.DiagnosticItemTableStatistics = objDpiDiagTableStatistics;
            objReturn.DiagnosticItemParameterData = objDpiDiagBaseParamData;
            objReturn.VirtualDataTableStatistics = null;
            objReturn.VirtualBaseParameterData = null;
            objReturn.FileGroupElementData = objDpiFileGroupElementData;
            objReturn.VirtualFileGroupElementData = objDpiVirtFileGroupElementData;
            objReturn.DefaultLinksData = objDpiDefaultLinks;
            objReturn.RatingTableData = null;
            objReturn.ConfigObjectData = null;
            objReturn.CompatibleDriversData = null;
            objReturn.TypeSpecificSelectionLists = null;
            objReturn.ProcessDisplayData = null;
            objReturn.DlxData = null;
            objReturn.MfgData = objDpiMfgData;

            // A successful response is stamped with the current UTC time.
            return new ResponseMessage<DdbPortInfo>(objReturn, DateTime.UtcNow);
        }
        #endregion
        #region private static uint GetHighestBit(uint nCheckValue) function
        /// <summary>
        /// Returns the zero-based index of the highest set bit by testing each bit from low to
        /// high, so every later hit overwrites the earlier one. Example: 0x14 (bits 2 and 4) gives
        /// 4, and 0x80000000 gives 31. Both 0 and 1 give 0, so the result alone does not tell an
        /// empty value from bit 0.
        /// </summary>
        private static uint GetHighestBit(uint nCheckValue)
        {
            uint nReturnBit = 0;

            if ((nCheckValue & 0x00000001) > 0) { nReturnBit = 0; }
            if ((nCheckValue & 0x00000002) > 0) { nReturnBit = 1; }
            if ((nCheckValue & 0x00000004) > 0) { nReturnBit = 2; }
            if ((nCheckValue & 0x00000008) > 0) { nReturnBit = 3; }
            if ((nCheckValue & 0x00000010) > 0) { nReturnBit = 4; }
            if ((nCheckValue & 0x00000020) > 0) { nReturnBit = 5; }
            if ((nCheckValue & 0x00000040) > 0) { nReturnBit = 6; }
            if ((nCheckValue & 0x00000080) > 0) { nReturnBit = 7; }
            if ((nCheckValue & 0x00000100) > 0) { nReturnBit = 8; }
            if ((nCheckValue & 0x00000200) > 0) { nReturnBit = 9; }
            if ((nCheckValue & 0x00000400) > 0) { nReturnBit = 10; }
            if ((nCheckValue & 0x00000800) > 0) { nReturnBit = 11; }
            if ((nCheckValue & 0x00001000) > 0) { nReturnBit = 12; }
            if ((nCheckValue & 0x00002000) > 0) { nReturnBit = 13; }
            if ((nCheckValue & 0x00004000) > 0) { nReturnBit = 14; }
            if ((nCheckValue & 0x00008000) > 0) { nReturnBit = 15; }
            if ((nCheckValue & 0x00010000) > 0) { nReturnBit = 16; }
            if ((nCheckValue & 0x00020000) > 0) { nReturnBit = 17; }
            if ((nCheckValue & 0x00040000) > 0) { nReturnBit = 18; }
            if ((nCheckValue & 0x00080000) > 0) { nReturnBit = 19; }
            if ((nCheckValue & 0x00100000) > 0) { nReturnBit = 20; }
            if ((nCheckValue & 0x00200000) > 0) { nReturnBit = 21; }
            if ((nCheckValue & 0x00400000) > 0) { nReturnBit = 22; }
            if ((nCheckValue & 0x00800000) > 0) { nReturnBit = 23; }
            if ((nCheckValue & 0x01000000) > 0) { nReturnBit = 24; }
            if ((nCheckValue & 0x02000000) > 0) { nReturnBit = 25; }
            if ((nCheckValue & 0x04000000) > 0) { nReturnBit = 26; }
            if ((nCheckValue & 0x08000000) > 0) { nReturnBit = 27; }
            if ((nCheckValue & 0x10000000) > 0) { nReturnBit = 28; }
            if ((nCheckValue & 0x20000000) > 0) { nReturnBit = 29; }
            if ((nCheckValue & 0x40000000) > 0) { nReturnBit = 30; }
            if ((nCheckValue & 0x80000000) > 0) { nReturnBit = 31; }

            return nReturnBit;
        }
        #endregion
        
        #region Dpi File Groups
        #region private static Dictionary<int, SFileInfo> GetFileInfo(IDpiFileGroupClass dpiFileGroups) function
        /// <summary>
        /// Turns DPI file instances into SFileInfo entries keyed by file number, each carrying its
        /// groups keyed by group number. A null argument yields only the default file 1000, and a
        /// real file numbered 1000 makes the final Add throw ArgumentException.
        /// </summary>
        private static Dictionary<int, SFileInfo> GetFileInfo(IDpiFileGroupClass dpiFileGroups)
        {
            Dictionary<int, SFileInfo> objReturn = new Dictionary<int, SFileInfo>();

            if (dpiFileGroups.IsNotNull())
            {
                foreach (IDpiFileInstance objDpiFile in dpiFileGroups.Files.Values)
                {
                    // SFileInfo parses the file string, and GroupData is then replaced with a
                    // fresh dictionary that the loop below fills.
                    SFileInfo objSFileInfo = new SFileInfo(CreatFileString(objDpiFile));
                    objSFileInfo.GroupData = new Dictionary<int, SGroupInfo>();

                    foreach (IDpiGroupInstance objDpiGroup in objDpiFile.Groups.Values)
                    {
                        SGroupInfo objSGroupInfo = new SGroupInfo(CreateGroupString(objDpiGroup, objDpiFile.Number));

                        // The element list is each parameter number followed by a comma, the last
                        // one included: elements 5, 12 and 7 give "5,12,7,". A group with no
                        // elements gives an empty string.
                        string strElements = string.Empty;

                        foreach (ushort nParameter in objDpiGroup.Elements.Values)
                        {
                            strElements += string.Format("{0},", nParameter.ToString(CultureInfo.InvariantCulture));
                        }
                        objSGroupInfo.SetParameterList(strElements);

                        objSFileInfo.GroupData.Add(objDpiGroup.Number, objSGroupInfo);
                    }

                    objReturn.Add(objDpiFile.Number, objSFileInfo);
                }
            }

            // The default file puts 0000 in the second field like the DPI strings below. Its name
            // is exactly 16 characters, so it fits the fixed name width. Its group count and
            // descriptor are zero, and it ends in 0002 where built files end in 0001.
            string strDefFileString = string.Format("0001;0000;1000;{0};0000;0000;0000;0000;0000;0002;", "Default Custom  ");

            objReturn.Add(1000, new SFileInfo(strDefFileString));

            return objReturn;
        }
        #endregion
        #region private static string CreateGroupString(IDpiGroupInstance group, int nFileNumber) function
        /// <summary>
        /// Builds an 11-field group record, each field ending in a semicolon: 0001, 0000, file
        /// number, group number, 16-character name, parameter count, two zero fields, descriptor,
        /// 0000 and 0001. "d4" zero-pads numbers to at least four digits. Example: file 3, group 2,
        /// name "Speed", 4 parameters, descriptor 1 gives "0001;0000;0003;0002;", then eleven
        /// spaces, then "Speed;0004;0000;0000;0001;0000;0001;".
        /// </summary>
        private static string CreateGroupString(IDpiGroupInstance group, int nFileNumber)
        {
            // "{0,16}" right-aligns names shorter than 16 characters with leading spaces, and
            // longer names keep their first 16 characters. A null Name throws
            // NullReferenceException at the Length check.
            string strName = group.Name;
            if (group.Name.Length < 16)
            { strName = string.Format("{0,16}", group.Name); }
            else if (group.Name.Length > 16)
            { strName = group.Name.Substring(0, 16); }

            string strFormatString = "0001;0000;{0};{1};{2};{3};0000;0000;{4};0000;0001;";
            // The parameter count comes from GroupParamters, while GetFileInfo builds the element
            // list from Elements.
            string strGroup = string.Format(strFormatString,
                nFileNumber.ToString("d4", CultureInfo.InvariantCulture),
                group.Number.ToString("d4", CultureInfo.InvariantCulture), 
                strName,
                group.GroupParamters.Count.ToString("d4", CultureInfo.InvariantCulture), // Count of Parameters
                ((byte)group.Descriptor).ToString("d4", CultureInfo.InvariantCulture));

            return strGroup;
        }
        #endregion
        #region private static string CreatFileString(IDpiFileInstance file) function
        /// <summary>
        /// Builds the 10-field file record: 0001, 0000, file number, 16-character name, group
        /// count, two zero fields, descriptor, 0000 and 0001. Example: file 7 named "Motor Data"
        /// with 3 groups and descriptor 2 gives "0001;0000;0007;      Motor
        /// Data;0003;0000;0000;0002;0000;0001;", with six leading spaces before the name.
        /// </summary>
        private static string CreatFileString(IDpiFileInstance file)
        {
            string strName = file.Name;
            if (file.Name.Length < 16)
            { strName = string.Format("{0,16}", file.Name); }
            else if (file.Name.Length > 16)
            { strName = file.Name.Substring(0, 16); }

            string strFormatString = "0001;0000;{0};{1};{2};0000;0000;{3};0000;0001;";
            string strGroup = string.Format(strFormatString, 
                file.Number.ToString("d4", CultureInfo.InvariantCulture),
                strName,
                file.Groups.Count.ToString("d4", CultureInfo.InvariantCulture), // Count of Groups
                ((byte)file.Descriptor).ToString("d4", CultureInfo.InvariantCulture));

            return strGroup;
        }
        #endregion
        #endregion
        #region Dsi File Groups 
        #region private static Dictionary<int, SFileInfo> GetFileInfo(IDsiFileGroups dsiFileGroups) function
        /// <summary>
        /// DSI counterpart of the file walk. The argument must not be null, because Files is read
        /// without a check. Each group's element list comes from the last cached read of
        /// CustomElements. It adds the same default file 1000 at the end, under the same
        /// duplicate-key rule.
        /// </summary>
        private static Dictionary<int, SFileInfo> GetFileInfo(IDsiFileGroups dsiFileGroups)
        {
            Dictionary<int, SFileInfo> objReturn = new Dictionary<int, SFileInfo>();

            foreach (IDsiFile objDsiFile in dsiFileGroups.Files.Values)
            {
                SFileInfo objSFileInfo = new SFileInfo(CreatFileString(objDsiFile));
                objSFileInfo.GroupData = new Dictionary<int, SGroupInfo>();

                foreach (IDsiGroup objDsiGroup in objDsiFile.Groups.Values)
                {
                    SGroupInfo objSGroupInfo = new SGroupInfo(CreateGroupString(objDsiGroup));

                    string strElements = string.Empty;

                    foreach (ushort nParameter in objDsiGroup.CustomElements.LastRead.Value_Data)
                    {
                        strElements += string.Format("{0},", nParameter.ToString(CultureInfo.InvariantCulture));
                    }
                    objSGroupInfo.SetParameterList(strElements);

                    objSFileInfo.GroupData.Add(objDsiGroup.Number, objSGroupInfo);
                }

                objReturn.Add(objDsiFile.Number, objSFileInfo);
            }

            // The second field is 0005, matching the DSI group and file strings built below.
            string strDefFileString = string.Format("0001;0005;1000;{0};0000;0000;0000;0000;0000;0002;", "Default Custom  ");

            objReturn.Add(1000, new SFileInfo(strDefFileString));

            return objReturn;
        }
        #endregion
        #region private static string CreateGroupString(IDsiGroup group) function
        /// <summary>
        /// Same layout as the DPI group record, but with 0005 in the second field. The file number
        /// is taken from the group's Owner, and the parameter count comes from the same cached
        /// CustomElements list that supplies GetFileInfo's element list.
        /// </summary>
        private static string CreateGroupString(IDsiGroup group)
        {
            string strName = group.Name;
            if (group.Name.Length < 16)
            { strName = string.Format("{0,16}", group.Name); }
            else if (group.Name.Length > 16)
            { strName = group.Name.Substring(0, 16); }

            string strFormatString = "0001;0005;{0};{1};{2};{3};0000;0000;{4};0000;0001;";
            string strGroup = string.Format(strFormatString,
                group.Owner.Number.ToString("d4", CultureInfo.InvariantCulture),
                group.Number.ToString("d4", CultureInfo.InvariantCulture),
                strName,
                group.CustomElements.LastRead.Value_Data.Count.ToString("d4", CultureInfo.InvariantCulture), // Count of Parameters
                ((byte)group.Descriptor).ToString("d4", CultureInfo.InvariantCulture));

            return strGroup;
        }
        #endregion
        #region private static string CreatFileString(IDsiFile file) function
        /// <summary>
        /// Same layout as the DPI file record, with 0005 in the second field; names are padded or
        /// cut to 16 characters the same way, and a null Name throws at the Length check.
        /// </summary>
        private static string CreatFileString(IDsiFile file)
        {
            string strName = file.Name;
            if (file.Name.Length < 16)
            { strName = string.Format("{0,16}", file.Name); }
            else if (file.Name.Length > 16)
            { strName = file.Name.Substring(0, 16); }

            string strFormatString = "0001;0005;{0};{1};{2};0000;0000;{3};0000;0001;";
            string strGroup = string.Format(strFormatString,
                file.Number.ToString("d4", CultureInfo.InvariantCulture),
                strName,
                file.Groups.Count.ToString("d4", CultureInfo.InvariantCulture), // Count of Groups
                ((byte)file.Descriptor).ToString("d4", CultureInfo.InvariantCulture));

            return strGroup;
        }
        #endregion
        #endregion
        #endregion

    }
}
