/*
 * Writes one port's in-memory description into an MFC compound storage as a series of named
 * streams, plus a capability mask helper. SavePortToStorage stamps version information and then
 * calls the individual Save methods in a fixed order. Each call runs only while the previous
 * result is a success, and many are also gated by the port's storage version and by whether their
 * data is present. Most stream writers shown here follow the same pattern: create the stream,
 * return an error result if creation gives null, write strings through MfcSerializeHelpers with a
 * Unicode BinaryWriter, flush, then commit the port storage. GetParameterAttributes separately
 * maps a parameter descriptor's bits onto the DlxCAP capability bits declared here.
 */
namespace BRIROTO.StdDrive.StdDriveConnections
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Text;

    using log4net;
    using log4net.Core;

    using BRIROTO.BasicObjects;
    using BRIROTO.DataModel.UseComm;
    using BRIROTO.DataModel.UseFile;
    using BRIROTO.StdDrive.DPI;
    using BRIROTO.StdDrive.DPI.BasicParameters;
    using ElnoVan;

    public partial class DdbFileConnection : FileConnection, IDdbFileConnection
    {
        #region Private methods

        // bit masks for DlxCAP version 5.04.xx blocks
        private const uint NODE_DLX_CAP_04XX_PARM_EVENT = 0x800000; // event parameter
        /// <summary>
        /// Each of these constants, like the one above, is a single distinct bit, so OR-ing any
        /// combination of them never overlaps and a combined mask can be split back bit by bit.
        /// </summary>
        private const uint NODE_DLX_CAP_04XX_COMPLEM_RANGES = 0x80000; // Complementary Ranges
        private const uint NODE_DLX_CAP_04XX_DUAL_ASC_RANGES = 0x100000; // Dual Ascending Ranges
        private const uint NODE_DLX_CAP_04XX_ZERO_RANGE = 0x10; // DCL Zeroes can go to parameter limits
        private const uint NODE_DLX_CAP_04XX_SIGN_EXTEND = 0x400000; // Sign Extend Strings
        private const uint NODE_DLX_CAP_04XX_SIZE_LIMIT = 0x800; // Banks/Elements Size Limit
        private const uint NODE_DLX_CAP_04XX_PARM_WRITE_VALUE = 0x2; // Write Values
        private const uint NODE_DLX_CAP_04XX_RD_WR_CNF_PARMS = 0x80; // Remote Read/Write of Configuration parameters
        private const uint NODE_DLX_CAP_04XX_PASSWORD_LEVEL = 0x100; // Password level
        private const uint NODE_DLX_CAP_04XX_PARAMETERS = 0x4; // Parameters
        private const uint NODE_DLX_CAP_04XX_DCLS = 0x40000; // DCLs
        private const uint NODE_DLX_CAP_04XX_DIAGS = 0x8; // Diagnostic Items
        private const uint NODE_DLX_CAP_04XX_DCL_DECIMAL_7_BIT = 0x40; // DCL Decimal 7 Bit Support
        private const uint NODE_DLX_CAP_04XX_DCL_DECIMAL_15_BIT = 0x20000; // DCL Decimal 15 Bit Support
        private const uint NODE_DLX_CAP_04XX_NUM_ELEMS = 0x200; // Number of Elements
        private const uint NODE_DLX_CAP_04XX_NUM_VALS = 0x1; // Number of Values
        private const uint NODE_DLX_CAP_04XX_HEX_DISP_CAP = 0x2000; // Hexadecimal display attribute
        private const uint NODE_DLX_CAP_04XX_HEX_DISP_DCL = 0x2000000; // Hexadecimal display DCL
        private const uint NODE_DLX_CAP_04XX_DISPLAY_SUPPORT = 0x20; // Support for dual_display DCL
        private const uint NODE_DLX_CAP_04XX_BIT_STRING_NOT_MAX = 0x1000; // Value of bit string is not max
        private const uint NODE_DLX_CAP_04XX_DATA_ARRAY_TYPE = 0x4000; // Data Array support
        private const uint NODE_DLX_CAP_04XX_NUM_VALS_CFGTIME = 0x8000; // Number of Values Set at Config-Time

        /// <summary>
        /// Builds a DlxCAP attribute mask for one parameter by testing its descriptor bit by bit.
        /// Some capabilities are set when a descriptor bit is present and others when it is absent,
        /// so a parameter with no descriptor bits still gets a non-zero mask.
        /// </summary>
        private static uint GetParameterAttributes(IDpiBasicParameterItem item)
        {
            // Every test below only ORs bits in and none clears one, so the order of the tests
            // does not change the result.
            uint nDclAttributes = 0;

            if (item.Descriptor.IsBitSetUInt64(DpiParameterDescriptor.EventParameter))
            {
                nDclAttributes |= NODE_DLX_CAP_04XX_PARM_EVENT;
            }

            if (item.Descriptor.IsBitSetUInt64(DpiParameterDescriptor.ComplementaryRanges))
            {
                nDclAttributes |= NODE_DLX_CAP_04XX_COMPLEM_RANGES;
            }

            if (item.Descriptor.IsBitSetUInt64(DpiParameterDescriptor.DualAscendingRanges))
            {
                nDclAttributes |= NODE_DLX_CAP_04XX_DUAL_ASC_RANGES;
            }

            if (item.Descriptor.IsBitSetUInt64(DpiParameterDescriptor.WriteValue))
            {
                nDclAttributes |= NODE_DLX_CAP_04XX_PARM_WRITE_VALUE;
            }

            if (item.Descriptor.IsBitSetUInt64(DpiParameterDescriptor.ConvenienceConfiguration))
            {
                nDclAttributes |= NODE_DLX_CAP_04XX_RD_WR_CNF_PARMS;
            }

            if (item.Descriptor.IsBitSetUInt64(DpiParameterDescriptor.SignExtendString))
            {
                nDclAttributes |= NODE_DLX_CAP_04XX_SIGN_EXTEND;
            }

            if (item.Descriptor.IsBitSetUInt64(DpiParameterDescriptor.SizeLimited))
            {
                nDclAttributes |= NODE_DLX_CAP_04XX_SIZE_LIMIT;
            }

            if (item.Descriptor.IsBitSetUInt64(DpiParameterDescriptor.ZeroAllowed))
            {
                nDclAttributes |= NODE_DLX_CAP_04XX_ZERO_RANGE;
            }

            if (item.Descriptor.IsBitSetUInt64(DpiParameterDescriptor.PasswordLevel))
            {
                nDclAttributes |= NODE_DLX_CAP_04XX_PASSWORD_LEVEL;
            }

            // Inverted test: both the 15-bit decimal DCL bit and the parameters bit are set only
            // when the parameter is not a file/group element.
            if (!item.Descriptor.IsBitSetUInt64(DpiParameterDescriptor.FileGroupElement))
            {
                nDclAttributes |= NODE_DLX_CAP_04XX_DCL_DECIMAL_15_BIT;
                nDclAttributes |= NODE_DLX_CAP_04XX_PARAMETERS;
            }

            // Inverted test: the 7-bit decimal DCL bit is set when the ReadOnlyI descriptor bit is
            // clear.
            if (!item.Descriptor.IsBitSetUInt64(DpiParameterDescriptor.ReadOnlyI))
            {
                nDclAttributes |= NODE_DLX_CAP_04XX_DCL_DECIMAL_7_BIT;
            }

            // Inverted test: the diagnostics bit is set when the BinaryStatus descriptor bit is
            // clear.
            if (!item.Descriptor.IsBitSetUInt64(DpiParameterDescriptor.BinaryStatus))
            {
                nDclAttributes |= NODE_DLX_CAP_04XX_DIAGS;
            }

            // Inverted test: the DCLs bit is set when the VariableClass descriptor bit is clear.
            if (!item.Descriptor.IsBitSetUInt64(DpiParameterDescriptor.VariableClass))
            {
                nDclAttributes |= NODE_DLX_CAP_04XX_DCLS;
            }

            // The number-of-elements bit follows the descriptor bit directly, while the
            // number-of-values test below is inverted. The two similar-looking checks therefore
            // behave in opposite ways.
            if (item.Descriptor.IsBitSetUInt64(DpiParameterDescriptor.NumberOfElements))
            {
                nDclAttributes |= NODE_DLX_CAP_04XX_NUM_ELEMS;
            }

            // Inverted test: the number-of-values bit is set when the NumberOfValues descriptor
            // bit is clear.
            if (!item.Descriptor.IsBitSetUInt64(DpiParameterDescriptor.NumberOfValues))
            {
                nDclAttributes |= NODE_DLX_CAP_04XX_NUM_VALS;
            }

            // One descriptor bit turns on three capability bits together: dual display support,
            // hex display DCL and hex display attribute.
            if (item.Descriptor.IsBitSetUInt64(DpiParameterDescriptor.HEXDisplay))
            {
                nDclAttributes |= NODE_DLX_CAP_04XX_DISPLAY_SUPPORT;
                nDclAttributes |= NODE_DLX_CAP_04XX_HEX_DISP_DCL;
                nDclAttributes |= NODE_DLX_CAP_04XX_HEX_DISP_CAP;
            }

            if (item.Descriptor.IsBitSetUInt64(DpiParameterDescriptor.ValueOfBitStringNotMax))
            {
                nDclAttributes |= NODE_DLX_CAP_04XX_BIT_STRING_NOT_MAX;
            }

            // The data array bit depends on the parameter type rather than on a descriptor flag,
            // and only the Long, ExtendedBitstring and BitString types get it.
            if ((item.Descriptor.ParameterType() == DpiParameterType.Long) ||
                (item.Descriptor.ParameterType() == DpiParameterType.ExtendedBitstring) ||
                (item.Descriptor.ParameterType() == DpiParameterType.BitString))
            {
                nDclAttributes |= NODE_DLX_CAP_04XX_DATA_ARRAY_TYPE;
            }

            // no parameter available in ddb file, hence hardcoded the value
            nDclAttributes |= NODE_DLX_CAP_04XX_NUM_VALS_CFGTIME; // Number of Values Set at Config-Time

            // Worked example: a Long parameter with no descriptor bits set gets
            // 0x20000|0x4|0x40|0x8|0x40000|0x1|0x4000|0x8000 = 0x6C04D. The same parameter with a
            // non-array type gives 0x6804D.
            return nDclAttributes;
        }

        /// <summary>
        /// Saves Port data stored in memory to the file (file must be opened before).
        /// </summary>
        /// <param name="portStorage">Port storage that is already opened by caller.</param>
        /// <param name="portData">Port data information.</param>
        /// <returns></returns>
        private ResultInfo SavePortToStorage(MfcStorage portStorage, DdbPortInfo portData)
        {
            // Version header for the port storage itself. It is written before any data stream,
            // and its storage version drives every version gate below.
            StorageVersionInfo portStorageVersionInformation = new StorageVersionInfo();
            var timeNow = DateTime.Now;
            // Date is built as two-digit month/day/year from local time. For example, month 3 and
            // day 5 give "03/05/" followed by the last two digits of the year.
            portStorageVersionInformation.Date = timeNow.Month.ToString("d2", CultureInfo.InvariantCulture) + "/" + timeNow.Day.ToString("d2", CultureInfo.InvariantCulture) + "/" + ((timeNow.Year % 100).ToString("d2", CultureInfo.InvariantCulture));
            // The file version written here is a fixed literal, independent of the port data.
            portStorageVersionInformation.FileVersion = "5.05.00";
            // The storage version is copied from the loaded port data, so a file is re-saved at
            // the version it was read with and the same set of optional streams is produced.
            portStorageVersionInformation.StorageVersion = portData.PortStorageVersionInfo.StorageVersion;
            // Time is zero-padded 24-hour local time. For example, 9 h 7 min 3 s becomes
            // "09:07:03".
            portStorageVersionInformation.Time = timeNow.Hour.ToString("d2", CultureInfo.InvariantCulture) + ":" + (timeNow.Minute.ToString("d2", CultureInfo.InvariantCulture)) + ":" + (timeNow.Second.ToString("d2", CultureInfo.InvariantCulture));

            this.SaveStorageVersionData(portStorage, portStorageVersionInformation);

            // From here on resultInfo carries the first failure forward: every later step checks
            // IsSuccess, so once one step fails no further stream is written and that failure is
            // returned.
            ResultInfo resultInfo = SaveSchemaLevelData(portStorage, portData);

            // MST 07: Move MfgData and ProductcodeList before DataTable.
            if (portData.PortStorageVersionInfo.StorageVersion >= 3)
            {
                // Storage version 3 and above places product codes and manufacturing data ahead of
                // the data table. Older versions skip both.
                if (resultInfo.IsSuccess)
                {
                    resultInfo = SaveProductCodeList(portStorage, portData);
                }

                if (resultInfo.IsSuccess)
                {
                    resultInfo = SaveMfgData(portStorage, portData);
                }
            }

            if (resultInfo.IsSuccess)
            {
                // The real parameter table and its formula stream are written for every storage
                // version, unlike the diagnostic and virtual tables.
                resultInfo = SaveParameterTableData(portStorage, portData, portData.DataTableStatistics, portData.BaseParameterData, PortType.Real);
            }

            if (resultInfo.IsSuccess)
            {
                resultInfo = this.SaveFormulaData(portStorage, portData, PortType.Real);
            }

            // Type-specific selection lists need storage version 8 or higher and non-null list
            // data. Otherwise the stream is omitted and the result is unchanged.
            if (resultInfo.IsSuccess && portData.TypeSpecificSelectionLists.IsNotNull() && portData.PortStorageVersionInfo.StorageVersion >= 8)
            {
                resultInfo = this.SaveTypeSpecificSelectionLists(portStorage, portData);
            }

            // Diagnostic items need storage version 2 or higher and both statistics and parameter
            // data present. Their formula stream is written only after the diagnostic table
            // succeeds.
            if (resultInfo.IsSuccess &&
                portData.PortStorageVersionInfo.StorageVersion >= 2 &&
                portData.DiagnosticItemTableStatistics.IsNotNull() &&
                portData.DiagnosticItemParameterData.IsNotNull())
            {
                resultInfo = SaveParameterTableData(portStorage, portData, portData.DiagnosticItemTableStatistics, portData.DiagnosticItemParameterData, PortType.Diagnostic);

                if (resultInfo.IsSuccess)
                {
                    resultInfo = this.SaveFormulaData(portStorage, portData, PortType.Diagnostic);
                }
            }

            // Virtual parameters need storage version 8 or higher and both statistics and data. As
            // with diagnostics, the virtual formula stream follows only a successful table write.
            if (resultInfo.IsSuccess &&
                portData.PortStorageVersionInfo.StorageVersion >= 8 &&
                portData.VirtualDataTableStatistics.IsNotNull() &&
                portData.VirtualBaseParameterData.IsNotNull())
            {
                resultInfo = SaveParameterTableData(portStorage, portData, portData.VirtualDataTableStatistics, portData.VirtualBaseParameterData, PortType.Virtual);

                if (resultInfo.IsSuccess)
                {
                    resultInfo = this.SaveFormulaData(portStorage, portData, PortType.Virtual);
                }
            }

            if (resultInfo.IsSuccess)
            {
                // Both file/group/element streams and the default links are attempted at every
                // storage version. Only the previous result gates them.
                resultInfo = this.SaveFileGroupElementData(portStorage, portData, portData.FileGroupElementData, PortType.Real);
            }

            if (resultInfo.IsSuccess)
            {
                resultInfo = this.SaveFileGroupElementData(portStorage, portData, portData.VirtualFileGroupElementData, PortType.Virtual);
            }

            if (resultInfo.IsSuccess)
            {
                resultInfo = this.SaveDefaultLinkData(portStorage, portData);
            }

            // Process display data goes into its own sub-storage and needs storage version 7 or
            // higher.
            if (resultInfo.IsSuccess && portData.ProcessDisplayData.IsNotNull() && portData.PortStorageVersionInfo.StorageVersion >= 7)
            {
                resultInfo = this.SaveProcessDisplayData(portStorage, portData);
            }

            // DeviceLogix capabilities and the rating table are gated together on storage version
            // 8, and each is skipped independently when its data is null.
            if (portData.PortStorageVersionInfo.StorageVersion >= 8)
            {
                if (resultInfo.IsSuccess && portData.DlxData.IsNotNull())
                {
                    resultInfo = this.SaveDlxCapabilitiesData(portStorage, portData);
                }

                if (resultInfo.IsSuccess && portData.RatingTableData.IsNotNull())
                {
                    resultInfo = this.SaveRatingTableData(portStorage, portData);
                }
            }

            // Compatible drivers and config object data need storage version 9. As in the block
            // above, each is checked for its own data and for the running result.
            if (portData.PortStorageVersionInfo.StorageVersion >= 9)
            {
                if (resultInfo.IsSuccess && portData.CompatibleDriversData.IsNotNull())
                {
                    resultInfo = this.SaveCompatibleDriversData(portStorage, portData);
                }

                if (resultInfo.IsSuccess && portData.ConfigObjectData.IsNotNull())
                {
                    resultInfo = this.SaveConfigObjectData(portStorage, portData);
                }
            }

            // Returns success only if every executed step succeeded. Otherwise it returns the
            // first failing step's result.
            return resultInfo;
        }

        /// <summary>
        /// Save 'CompatibleDrivers' stream.
        /// </summary>
        /// <param name="portStorage">Port storage</param>
        /// <param name="portData">Port data information</param>
        /// <returns>Result of saving of this particular stream.</returns>
        private ResultInfo SaveCompatibleDriversData(MfcStorage portStorage, DdbPortInfo portData)
        {
            // Creates or replaces the stream with read/write access. A null stream is turned into
            // an error result before anything is written or committed.
            using (var streamCompatibleDateData = portStorage.CreateStream("CompatibleDriversData", MfcStorageFlags.Read | MfcStorageFlags.Write | MfcStorageFlags.Create))
            {
                if (streamCompatibleDateData == null)
                {
                    return new ResultInfo(new ResultInfoErrorText(string.Empty, "Can't create CompatibleDriversData stream"));
                }

                var binaryWriter = new BinaryWriter(streamCompatibleDateData, Encoding.Unicode);

                // The first string is the required virtual device count, cast to ushort and
                // written in invariant decimal form.
                MfcSerializeHelpers.WriteBstr(binaryWriter, ((ushort)portData.CompatibleDriversData.requiredVirtualDevices).ToString(CultureInfo.InvariantCulture));

                // Exactly 14 slots are always written, for keys 1 through 14, so readers can rely
                // on a fixed count. Dictionary keys outside this range are never saved.
                for (var iParameter = 1; iParameter <= 14; iParameter++)
                {
                    if (portData.CompatibleDriversData.compatibleDrivers.ContainsKey(iParameter))
                    {
                        var strRawData = string.Empty;

                        foreach (var sDriverInfo in portData.CompatibleDriversData.compatibleDrivers[iParameter])
                        {
                            // Each driver adds a "code,slots,limit," triple with a trailing comma.
                            // For example, drivers (5,0,1) and (7,1,2) give "5,0,1,7,1,2,".
                            strRawData += string.Format("{0},{1},{2},", sDriverInfo.driverCode.ToString(CultureInfo.InvariantCulture), sDriverInfo.additionalSlots.ToString(CultureInfo.InvariantCulture), sDriverInfo.quantityLimit.ToString(CultureInfo.InvariantCulture));
                        }

                        // A key present with an empty driver list is written the same way as a
                        // missing key, using the "@" placeholder.
                        if (string.IsNullOrEmpty(strRawData))
                        {
                            MfcSerializeHelpers.WriteBstr(binaryWriter, "@");
                        }
                        else
                        {
                            MfcSerializeHelpers.WriteBstr(binaryWriter, strRawData);
                        }
                    }
                    else
                    {
                        MfcSerializeHelpers.WriteBstr(binaryWriter, "@");
                    }
                }

                // Flushing before the using block disposes the stream makes sure all written
                // strings reach it.
                binaryWriter.Flush();
            }

            // The commit happens after the stream is closed, so the new stream is sent to the port
            // storage only when writing finished without an early return.
            portStorage.Commit(CommitFlags.SendChanges);

            return ResultInfo.GetSuccessResult();
        }

        /// <summary>
        /// Save 'DefaultLinks' stream.
        /// </summary>
        /// <param name="portStorage">Port storage</param>
        /// <param name="portData">Port data information</param>
        /// <returns>Result of saving of this particular stream.</returns>
        private ResultInfo SaveDefaultLinkData(MfcStorage portStorage, DdbPortInfo portData)
        {
            // The default links are saved as one single string rather than one string per entry.
            using (var streamDefaultLinks = portStorage.CreateStream("DefaultLinks", MfcStorageFlags.Read | MfcStorageFlags.Write | MfcStorageFlags.Create))
            {
                if (streamDefaultLinks == null)
                {
                    return new ResultInfo(new ResultInfoErrorText(string.Empty, "Can't create DefaultLinks stream"));
                }

                // write whole raw data
                var strDefaultLinks = string.Format(
                    "{0};",
                    portData.DefaultLinksData.DefaultLinks.Count.ToString(CultureInfo.InvariantCulture));

                // Keys and values alternate, each followed by ";", in the collection's enumeration
                // order. For example, links 3→10 and 4→12 give "Default Links: 2;3;10;4;12;".
                foreach (var defaultLinksItem in portData.DefaultLinksData.DefaultLinks)
                {
                    strDefaultLinks += string.Format(
                        "{0};{1};",
                        defaultLinksItem.Key.ToString(CultureInfo.InvariantCulture),
                        defaultLinksItem.Value.ToString(CultureInfo.InvariantCulture));
                }

                var strRawData = string.Format("Default Links: {0}", strDefaultLinks);
                var binaryWriter = new BinaryWriter(streamDefaultLinks, Encoding.Unicode);
                MfcSerializeHelpers.WriteBstr(binaryWriter, strRawData);
                binaryWriter.Flush();
            }

            portStorage.Commit(CommitFlags.SendChanges);

            return ResultInfo.GetSuccessResult();
        }

        /// <summary>
        /// Saves 'ConfigObjectData' stream.
        /// </summary>
        /// <param name="portStorage">Port storage</param>
        /// <param name="portData">Port data information</param>
        /// <returns>Result of saving of this particular stream.</returns>
        private ResultInfo SaveConfigObjectData(MfcStorage portStorage, DdbPortInfo portData)
        {
            using (var streamConfigObjectData = portStorage.CreateStream("ConfigObjectData", MfcStorageFlags.Read | MfcStorageFlags.Write | MfcStorageFlags.Create))
            {
                if (streamConfigObjectData == null)
                {
                    return new ResultInfo(new ResultInfoErrorText(string.Empty, "Can't create ConfigObjectData stream"));
                }

                var binaryWriter = new BinaryWriter(streamConfigObjectData, Encoding.Unicode);

                // Four strings are always written in fixed order: block count, block bytes,
                // descriptor, and virtual-of-dual descriptor. Readers depend on their positions.
                MfcSerializeHelpers.WriteBstr(binaryWriter, portData.ConfigObjectData.nNumFixedBlocks.ToString(CultureInfo.InvariantCulture));

                // A null block array is written as "@", which keeps the second position occupied
                // so the two descriptors stay in their expected slots.
                if (portData.ConfigObjectData.bFixedConfigBlocks.IsNotNull())
                {
                    MfcSerializeHelpers.WriteByteArrayAsBstr(binaryWriter, portData.ConfigObjectData.bFixedConfigBlocks);
                }
                else
                {
                    MfcSerializeHelpers.WriteBstr(binaryWriter, "@");
                }

                MfcSerializeHelpers.WriteBstr(binaryWriter, portData.ConfigObjectData.nDescriptor.ToString(CultureInfo.InvariantCulture));
                MfcSerializeHelpers.WriteBstr(binaryWriter, portData.ConfigObjectData.nVirtualofDualDescriptor.ToString(CultureInfo.InvariantCulture));

                binaryWriter.Flush();
            }

            portStorage.Commit(CommitFlags.SendChanges);

            return ResultInfo.GetSuccessResult();
        }

        /// <summary>
        /// Saves 'RatingTableData' stream.
        /// </summary>
        /// <param name="portStorage">Port storage.</param>
        /// <param name="portData">Port data information.</param>
        /// <returns>>Result of saving of this particular stream.</returns>
        private ResultInfo SaveRatingTableData(MfcStorage portStorage, DdbPortInfo portData)
        {
            using (var streamRatingTableData = portStorage.CreateStream("RatingTableData", MfcStorageFlags.Read | MfcStorageFlags.Write | MfcStorageFlags.Create))
            {
                if (streamRatingTableData == null)
                {
                    return new ResultInfo(new ResultInfoErrorText(string.Empty, "Can't create RatingTableData stream"));
                }

                var binaryWriter = new BinaryWriter(streamRatingTableData, Encoding.Unicode);

                // The bit mask is written first as decimal text, followed by the raw rating table
                // bytes encoded by WriteByteArrayAsBstr.
                MfcSerializeHelpers.WriteBstr(binaryWriter, portData.RatingTableData.nRatingOptionBitMask.ToString(CultureInfo.InvariantCulture));
                MfcSerializeHelpers.WriteByteArrayAsBstr(binaryWriter, portData.RatingTableData.bRatingTableFile);

                binaryWriter.Flush();
            }

            portStorage.Commit(CommitFlags.SendChanges);

            return ResultInfo.GetSuccessResult();
        }

        /// <summary>
        /// Saves 'DeviceLogixCapabilites' stream.
        /// </summary>
        /// <param name="portStorage">Port storage.</param>
        /// <param name="portData">Port data information.</param>
        /// <returns>>Result of saving of this particular stream.</returns>
        private ResultInfo SaveDlxCapabilitiesData(MfcStorage portStorage, DdbPortInfo portData)
        {
            // The stream name must match the name readers open exactly, spelling included, or the
            // capabilities will not be found.
            using (var streamDlxCapabilitiesData = portStorage.CreateStream("DeviceLogixCapabilites", MfcStorageFlags.Read | MfcStorageFlags.Write | MfcStorageFlags.Create))
            {
                if (streamDlxCapabilitiesData == null)
                {
                    return new ResultInfo(new ResultInfoErrorText(string.Empty, "Can't create DeviceLogixCapabilites stream"));
                }

                var binaryWriter = new BinaryWriter(streamDlxCapabilitiesData, Encoding.Unicode);

                // The stored size is written as-is from the data, separately from the byte array
                // that follows. The two values are not compared here.
                MfcSerializeHelpers.WriteBstr(binaryWriter, portData.DlxData.nDlxCapabilitiesSize.ToString(CultureInfo.InvariantCulture));
                MfcSerializeHelpers.WriteByteArrayAsBstr(binaryWriter, portData.DlxData.dlxCapabilities);

                binaryWriter.Flush();
            }

            portStorage.Commit(CommitFlags.SendChanges);

            return ResultInfo.GetSuccessResult();
        }

        /// <summary>
        /// Saves ProcessDisplayData to DDB file.
        /// </summary>
        /// <param name="portStorage">Port storage.</param>
        /// <param name="portData">Port data information.</param>
        /// <returns>Result of saving of this particular storage.</returns>
        private ResultInfo SaveProcessDisplayData(MfcStorage portStorage, DdbPortInfo portData)
        {
            // Unlike the other writers, this one creates a nested storage with its own version
            // header and a stream of the same name inside it.
            var processDisplayStorage = portStorage.CreateStorage("ProcessDisplayData", MfcStorageFlags.Read | MfcStorageFlags.Write | MfcStorageFlags.Create);

            var portStorageVersionInformation = new StorageVersionInfo();
            var timeNow = DateTime.Now;
            portStorageVersionInformation.Date = timeNow.Month.ToString("d2", CultureInfo.InvariantCulture) + "/" + timeNow.Day.ToString("d2", CultureInfo.InvariantCulture) + "/" + ((timeNow.Year % 100).ToString("d2", CultureInfo.InvariantCulture));
            portStorageVersionInformation.FileVersion = "5.01.77";
            // This nested storage always uses storage version 1, independent of the port's storage
            // version.
            portStorageVersionInformation.StorageVersion = 1;              // always 1 for process display file
            portStorageVersionInformation.Time = timeNow.Hour.ToString("d2", CultureInfo.InvariantCulture) + ":" + (timeNow.Minute.ToString("d2", CultureInfo.InvariantCulture)) + ":" + (timeNow.Second.ToString("d2", CultureInfo.InvariantCulture));

            // The sub-storage header is written before the stream, matching the order used for the
            // port storage.
            this.SaveStorageVersionData(processDisplayStorage, portStorageVersionInformation);

            var resultInfo = ResultInfo.GetSuccessResult();

            // The finally block commits and disposes the sub-storage on every exit, including the
            // early return when the stream cannot be created.
            try
            {
                using (var processDisplayStream = processDisplayStorage.CreateStream("ProcessDisplayData", MfcStorageFlags.Read | MfcStorageFlags.Write | MfcStorageFlags.Create))
                {
                    if (processDisplayStream == null)
                    {
                        return new ResultInfo(new ResultInfoErrorText(string.Empty, "Can't create ProcessDisplayData stream"));
                    }

                    var binaryWriter = new BinaryWriter(processDisplayStream, Encoding.Unicode);
                    
                    // Three fixed header values are written as text, followed by the scale limit
                    // and the instance count.
                    MfcSerializeHelpers.WriteBstr(binaryWriter, "1"); // always 1 (nFileVersion)
                    MfcSerializeHelpers.WriteBstr(binaryWriter, "1"); // always 1 (nStorageVersion)
                    MfcSerializeHelpers.WriteBstr(binaryWriter, "1"); // always 1 (nNumBlks)
                    MfcSerializeHelpers.WriteBstr(binaryWriter, portData.ProcessDisplayData.nScaleLimit.ToString(CultureInfo.InvariantCulture));
                    // The count is taken from the same dictionary that the loop below walks, so it
                    // always equals the number of raw instance strings that follow.
                    MfcSerializeHelpers.WriteBstr(binaryWriter, portData.ProcessDisplayData.processDisplayInstances.Count.ToString(CultureInfo.InvariantCulture));

                    // write instances raw data
                    foreach (var processDisplayInstance in portData.ProcessDisplayData.processDisplayInstances.Values)
                    {
                        // Each instance is written from its stored raw string, in dictionary value
                        // order, without being re-formatted.
                        MfcSerializeHelpers.WriteBstr(binaryWriter, processDisplayInstance.strRawData);
                    }

                    binaryWriter.Flush();
                }
            }
            finally
            {
                // Only the sub-storage is committed here. The port storage is not committed by
                // this method.
                processDisplayStorage.Commit(CommitFlags.SendChanges);
                processDisplayStorage.Dispose();
            }

            return resultInfo;
        }

        /// <summary>
        /// Saves FileGroupElementData (DDB file).
        /// </summary>
        /// <param name="portStorage">Port storage</param>
        /// <param name="portData">Port data information</param>
        /// <param name="fgeData">FGE DDB file part (could be main port or virtual port).</param>
        /// <param name="portType">Port type description (real or virtual).</param>
        /// <returns></returns>
        private ResultInfo SaveFileGroupElementData(MfcStorage portStorage, DdbPortInfo portData, Stream_FileGroupElementData fgeData, PortType portType)
        {
            // Any port type other than Virtual, including Diagnostic, writes to the real
            // "FileGroupElementData" stream.
            var streamName = "FileGroupElementData";

            if (portType == PortType.Virtual)
            {
                streamName = "VirtualFileGroupElementData";
            }

            using (var streamFileGroupElementData = portStorage.CreateStream(streamName, MfcStorageFlags.Read | MfcStorageFlags.Write | MfcStorageFlags.Create))
            {
                if (streamFileGroupElementData == null)
                {
                    return new ResultInfo(new ResultInfoErrorText(string.Empty, string.Format("Can't create {0} stream", streamName)));
                }

                // write whole raw data
                var strRawData = string.Format(
                    "File/Group/Element Data: {0}",
                    fgeData.nNumberOfFiles.ToString(CultureInfo.InvariantCulture));
                var binaryWriter = new BinaryWriter(streamFileGroupElementData, Encoding.Unicode);

                MfcSerializeHelpers.WriteBstr(binaryWriter, strRawData);

                // Layout is each file's raw info, followed by a raw info string and a raw
                // parameter list for each of its groups. For example, one file with two groups
                // gives 1 header + 1 + 4 = 6 strings.
                foreach (var fileInfoItem in fgeData.FileData.Values)
                {
                    MfcSerializeHelpers.WriteBstr(binaryWriter, fileInfoItem.strRawFileInfoData);

                    // A file whose GroupData is null contributes only its own info string.
                    if (fileInfoItem.GroupData.IsNotNull())
                    {
                        foreach (var groupInfoItem in fileInfoItem.GroupData.Values)
                        {
                            MfcSerializeHelpers.WriteBstr(binaryWriter, groupInfoItem.strRawGroupInfoData);
                            MfcSerializeHelpers.WriteBstr(binaryWriter, groupInfoItem.strRawParameterList);
                        }
                    }
                }

                binaryWriter.Flush();
            }

            portStorage.Commit(CommitFlags.SendChanges);

            return ResultInfo.GetSuccessResult();
        }

        /// <summary>
        /// Writes SELECTION_LIST_DATA_V2 stream into DDB file.
        /// </summary>
        /// <param name="portStorage">Port storage.</param>
        /// <param name="portData">Port data information.</param>
        /// <returns>Result of saving of this particular stream.</returns>
        private ResultInfo SaveTypeSpecificSelectionLists(MfcStorage portStorage, DdbPortInfo portData)
        {
            using (var streamTypeSpecificSelectionLists = portStorage.CreateStream("TypeSpecificSelectionLists", MfcStorageFlags.Read | MfcStorageFlags.Write | MfcStorageFlags.Create))
            {
                if (streamTypeSpecificSelectionLists == null)
                {
                    return new ResultInfo(new ResultInfoErrorText(string.Empty, "Can't create TypeSpecificSelectionLists stream"));
                }

                // The header carries the number of selection lists, and exactly that many entry
                // strings follow.
                var strRawData = string.Format(
                    "Selection List Data: {0}", portData.TypeSpecificSelectionLists.selectionLists.Count.ToString(CultureInfo.InvariantCulture));
                var binaryWriter = new BinaryWriter(streamTypeSpecificSelectionLists, Encoding.Unicode);

                MfcSerializeHelpers.WriteBstr(binaryWriter, strRawData);

                // write whole raw data
                foreach (var selectionListItem in portData.TypeSpecificSelectionLists.selectionLists)
                {
                    // Each entry is "key;descriptor;params", with the key cast to UInt16 and the
                    // descriptor bits to UInt32. For example, key 5 with descriptor 128 gives
                    // "5;128;" followed by the raw parameter list.
                    strRawData = string.Format(
                        "{0};{1};{2}",
                        ((UInt16)selectionListItem.Key).ToString(CultureInfo.InvariantCulture),
                        ((UInt32)selectionListItem.Value.descriptorBitValue).ToString(CultureInfo.InvariantCulture),
                        selectionListItem.Value.strRawParamList);
                    MfcSerializeHelpers.WriteBstr(binaryWriter, strRawData);
                }

                binaryWriter.Flush();
            }

            portStorage.Commit(CommitFlags.SendChanges);

            return ResultInfo.GetSuccessResult();
        }

        /// <summary>
        /// Saves FormulaData to DDB file.
        /// </summary>
        /// <param name="portStorage">Port storage</param>
        /// <param name="portData">Port data information</param>
        /// <param name="portType">Port type description (real, diagnostic or virtual).</param>
        /// <returns></returns>
        private ResultInfo SaveFormulaData(MfcStorage portStorage, DdbPortInfo portData, PortType portType)
        {
            // Diagnostic and Virtual get their own stream names, and every other port type uses
            // "FormulaData".
            var streamName = "FormulaData";

            if (portType == PortType.Diagnostic)
            {
                streamName = "DiagnosticFormulaData";
            }
            else if (portType == PortType.Virtual)
            {
                streamName = "VirtualFormulaData";
            }

            using (var streamFormulaData = portStorage.CreateStream(streamName, MfcStorageFlags.Read | MfcStorageFlags.Write | MfcStorageFlags.Create))
            {
                if (streamFormulaData == null)
                {
                    return new ResultInfo(new ResultInfoErrorText(string.Empty, string.Format("Can't create {0} stream", streamName)));
                }

                // The same fixed single record is written for every port type, and nothing is read
                // from portData.
                var strFormulaData = "0000;0000;0000;0000;0000;00000001;00000001;00000001;00000000;";

                // write formula data
                var binaryWriter = new BinaryWriter(streamFormulaData, Encoding.Unicode);

                // The header declares one formula record, matching the single record string
                // written next.
                MfcSerializeHelpers.WriteBstr(binaryWriter, "Formula Data: 1");
                MfcSerializeHelpers.WriteBstr(binaryWriter, strFormulaData);

                binaryWriter.Flush();
            }

            portStorage.Commit(CommitFlags.SendChanges);

            return ResultInfo.GetSuccessResult();
        }
        #endregion
    }
}
