using System;
using System.Collections.Generic;
using System.Globalization;
using BRIROTO.BasicObjects;
using BRIROTO.StdDrive.DPI;
using BRIROTO.StdDrive.DPI.BasicParameters;
using BRIROTO.StdDrive.DPI.DeviceInfo;
using BRIROTO.StdDrive.DPI.FileGroups;
using BRIROTO.StdDrive.DPI.Parameters;
using BRIROTO.DataModel;
using ElnoVan;

namespace BRIROTO.StdDrive.StdDriveConnections
{
    public partial class DdbFileConnection
    {
        /// <summary>
        /// The DPI counterpart of ParseDsiPort: the port's device info, parameters (real and virtual
        /// halves), diagnostic items and file groups, in the streams a .ddb port storage holds.
        /// </summary>
        private ResponseMessage<DdbPortInfo> ParseDpiPort(DpiPort port)
        {
            // Expects the device info, parameter and file group classes on the port's default
            // module; if any one is missing, the whole port fails and no partial info is returned.
            Module module = port.DefaultModule;
            DdbPortInfo info = new DdbPortInfo() { CurrentPort = port.Number };

            IDpiDeviceInfoClass deviceInfo;
            if (!module.Data_TryGetValue(out deviceInfo)) { return Failed("Failed to get IDpiDeviceInfoClass"); }
            IDpiParameterClass parameters;
            if (!module.Data_TryGetValue(out parameters)) { return Failed("Failed to get IDpiParameterClass"); }
            IDpiFileGroupClass fileGroups;
            if (!module.Data_TryGetValue(out fileGroups)) { return Failed("Failed to get IDpiFileGroupClass"); }

            ResponseMessage<string> deviceDefinition = CreateDeviceDefinitionString(module);
            if (!deviceDefinition.ResultInfo.IsSuccess) { return new ResponseMessage<DdbPortInfo>(deviceDefinition.ResultInfo); }

            // As for DSI ports: version 10 unless the data was initialized to a 0.x version.
            int storageVersion = parameters.InitResult.InitializedTo.Major == 0 ? parameters.InitResult.InitializedTo.Minor : 10;
            info.PortStorageVersionInfo = new StorageVersionInfo() { StorageVersion = storageVersion };

            SDeviceDefinition definition = new SDeviceDefinition(deviceDefinition.ResponseData);
            // A family code of 0 or 0xFF takes the family text as the config text; any other code
            // takes the device's config text.
            info.SchemaLevelData = new Stream_SchemaLevel()
            {
                AccessLevels = new SortedDictionary<int, string>(),
                DeviceConfigText = (definition.usDeviceFamilyCode == 0 || definition.usDeviceFamilyCode == 0xFF ? deviceInfo.FamilyText : deviceInfo.ConfigText),
                DeviceCustomizationText = string.Empty,
                DeviceDefinition = definition,
                DeviceText = deviceInfo.FamilyText + deviceInfo.ExtraFamilyText,
                ExtendedSupportBits = deviceInfo.ExtendedSupportBits.ConstantOptions,
                InstanceText = new List<string>() { string.Empty },
                PortList = new List<byte>(),
                ProductSupportBits = deviceInfo.SupportBits.ConstantOptions,
                SI_DriverCode = -1,
                AuxSupportBits = 0x00000000
            };
            info.ProductCodeListData = new Stream_ProductCodeList() { ProductCodeList = new List<byte>() };

            // The first parameter whose string cannot be built fails the whole port. Two items
            // with the same Number make SortedDictionary.Add throw rather than return a failed
            // result.
            ResponseMessage<SortedDictionary<int, SParameter>> table = ParseDpiParameters(parameters.Parameters.Values);
            if (!table.ResultInfo.IsSuccess) { return new ResponseMessage<DdbPortInfo>(table.ResultInfo); }
            info.BaseParameterData = new Stream_BaseParameterData() { ParameterData = table.ResponseData };
            info.DataTableStatistics = GetTableStatistics(table.ResponseData);

            IDpiDiagnosticClass diagnostics;
            // Diagnostics are optional: without the class, the diagnostic data and statistics stay
            // unset.
            if (module.Data_TryGetValue(out diagnostics))
            {
                var items = new SortedDictionary<int, SParameter>();
                foreach (IDpiDiagnosticInstance item in diagnostics.Items.Values)
                {
                    ResponseMessage<string> text = CreateSParameterString(item);
                    if (!text.ResultInfo.IsSuccess) { return new ResponseMessage<DdbPortInfo>(text.ResultInfo); }
                    // Uses the same keying as the parameter table, so a repeated diagnostic number
                    // throws as well.
                    items.Add(item.Number, WithEnumData(new SParameter(text.ResponseData), item));
                }
                info.DiagnosticItemParameterData = new Stream_BaseParameterData() { ParameterData = items };
                info.DiagnosticItemTableStatistics = GetTableStatistics(items);
            }

            // A dual port keeps its virtual half's parameters in the virtual tables.
            IDpiParameterClass virtualParameters;
            // The virtual tables are filled only for a dual port whose virtual half carries
            // parameters; otherwise they stay unset.
            if (port.IsDual && port.Virtual.Data_TryGetValue(out virtualParameters))
            {
                // Reusing table is fine here because the real half's data was already stored in
                // info.
                table = ParseDpiParameters(virtualParameters.Parameters.Values);
                if (!table.ResultInfo.IsSuccess) { return new ResponseMessage<DdbPortInfo>(table.ResultInfo); }
                info.VirtualBaseParameterData = new Stream_BaseParameterData() { ParameterData = table.ResponseData };
                info.VirtualDataTableStatistics = GetTableStatistics(table.ResponseData);
            }

            Dictionary<int, SFileInfo> files = GetFileInfo(fileGroups);
            info.FileGroupElementData = new Stream_FileGroupElementData() { nNumberOfFiles = files.Values.Count, FileData = files };
            // Virtual file groups are always written empty, even for a dual port.
            info.VirtualFileGroupElementData = new Stream_FileGroupElementData() { nNumberOfFiles = 0, FileData = new Dictionary<int, SFileInfo>() };
            info.DefaultLinksData = new Stream_DefaultLinks() { DefaultLinks = new Dictionary<int, int>() };
            info.MfgData = new Stream_MfgData() { lDateOfManufacture = 0, lSerialNumber = 0 };
            return new ResponseMessage<DdbPortInfo>(info, DateTime.UtcNow);
        }

        private static ResponseMessage<DdbPortInfo> Failed(string text)
        {
            return new ResponseMessage<DdbPortInfo>(new ResultInfo(new ResultInfoErrorText(My.Resources.Resources.FailedToLoad_Header, text)));
        }

        private static ResponseMessage<SortedDictionary<int, SParameter>> ParseDpiParameters(IEnumerable<IDpiParameterInstance> items)
        {
            var table = new SortedDictionary<int, SParameter>();
            foreach (IDpiParameterInstance item in items)
            {
                ResponseMessage<string> text = CreateSParameterString(item);
                if (!text.ResultInfo.IsSuccess) { return new ResponseMessage<SortedDictionary<int, SParameter>>(text.ResultInfo); }
                table.Add(item.Number, WithEnumData(new SParameter(text.ResponseData), item));
            }
            return new ResponseMessage<SortedDictionary<int, SParameter>>(table, DateTime.UtcNow);
        }

        // The table statistics as ParseDsiPort writes them: count;0;0;count;0;highest number;
        private static Stream_DataTableStatistics GetTableStatistics(SortedDictionary<int, SParameter> table)
        {
            int highest = 0;
            // Highest starts at 0, so an empty table gives "0;0;0;0;0;0;" and negative numbers
            // never raise it. Keys 1, 5 and 9 give "3;0;0;3;0;9;".
            foreach (int number in table.Keys) { highest = Math.Max(highest, number); }
            return new Stream_DataTableStatistics(string.Format(CultureInfo.InvariantCulture, "{0};0;0;{0};0;{1};", table.Count, highest));
        }

        // An enumerated parameter gets the item's enum texts, padded after them with one label a bit or
        // value, as ParseDsiPort pads a DSI list.
        private static SParameter WithEnumData(SParameter parameter, IDpiBasicParameterItem item)
        {
            if (!parameter.IsEnumerated) { return parameter; }
            var enumItem = item as IDpiBasicParameterItemEnum;
            // A non-enum item still yields an empty list, so every entry comes from the padding
            // below.
            parameter.EnumData = enumItem == null ? new List<KeyValuePair<byte, string>>() : new List<KeyValuePair<byte, string>>(enumItem.EnumList);
            uint minimum = parameter.IsBitEnumerated ? 0 : parameter.dwMinValue;
            uint maximum = parameter.dwMaxValue;
            if (parameter.IsBitEnumerated)
            {
                // Bit numbers are 0–7 for one byte, 0–31 for a 32-bit word and 0–15 for anything
                // else.
                maximum = parameter.nDataType == DtlsDataType.oneByte ? 7u : parameter.nDataType == DtlsDataType.longWord32Bit ? 31u : 15u;
            }
            // Padding starts after the existing texts and assumes they cover consecutive values
            // from the minimum. For example, a minimum of 2, three texts and a maximum of 6 add
            // "Value 5" and "Value 6". The byte cap stops at 255.
            for (uint i = minimum + (uint)parameter.EnumData.Count; i <= maximum && i <= byte.MaxValue; i++)
            {
                parameter.EnumData.Add(new KeyValuePair<byte, string>((byte)i, (parameter.IsBitEnumerated ? "Bit " : "Value ") + i.ToString(CultureInfo.InvariantCulture)));
            }
            return parameter;
        }
    }
}
