/*
 * Writes one port's sections of a DDB structured-storage file, and creates a new file with its
 * root and application sub-storage. Each save method creates a named stream in the port's
 * MfcStorage and writes Unicode BSTR text records through MfcSerializeHelpers. It returns an error
 * ResultInfo as soon as a stream can't be created, and otherwise commits the port storage with
 * Consolidate and returns success. Empty values are written as the placeholder "@". DdbPortInfo
 * carries the port's stream data objects, and its read-only properties are derived from
 * SchemaLevelData.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using log4net;
using BRIROTO.BasicObjects;
using BRIROTO.Comm.Message;
using BRIROTO.DataModel;
using BRIROTO.DataModel.UseFile;
using BRIROTO.StdDrive;
using BRIROTO.StdDrive.DPI;
using BRIROTO.StdDrive.DSI;
using ElnoVan;
using System.Globalization;
using BRIROTO.DataModel.UseComm;
using System.Runtime.Remoting.Messaging;
using Microsoft.Win32;
using Microsoft.Deployment.Compression;
using Microsoft.Deployment.Compression.Zip;
using System.Linq.Expressions;

namespace BRIROTO.StdDrive.StdDriveConnections
{
    public partial class DdbFileConnection : FileConnection, IDdbFileConnection
    {
        private static readonly ILog logger = LogManager.GetLogger(typeof(DdbFileConnection));

        #region IDdbFileConnection Members

        #region Private Methods

        /// <summary>
        /// Writes up to three streams: statistics, then parameters, then extended parameters, the
        /// last only for storage version 9 or higher. The stream names come from portType. If any
        /// stream can't be created, the method returns before later streams and before the commit,
        /// so a failure on the second stream leaves the statistics stream written but uncommitted.
        /// </summary>
        private ResultInfo SaveParameterTableData(MfcStorage portStorage, DdbPortInfo portData, Stream_DataTableStatistics statsToSave,
                                                  Stream_BaseParameterData paramsToSave, PortType portType)
        {
            // These defaults name the device parameter table; any port type other than Diagnostic
            // or Virtual keeps them.
            string statStreamName = "DataTableStatistics";
            string paramStreamName = "BaseParameterData";
            string extendedParamStreamName = "ExtendedBaseParamData";

            #region Determine the Field names

            if (portType == PortType.Diagnostic)
            {
                statStreamName = "DiagnosticTableStatistics";
                paramStreamName = "DiagnosticItemData";
                extendedParamStreamName = "ExtendedBaseItemData";
            }
            else if (portType == PortType.Virtual)
            {
                statStreamName = "VirtualDataTableStatistics";
                paramStreamName = "VirtualBaseParameterData";
                extendedParamStreamName = "ExtendedBaseVirtualParamData";
            }

            #endregion Determine the Field names

            #region Save Parameter Statistics

            // The using block disposes the stream on every exit, including the early error return.
            using (var statStream = portStorage.CreateStream(statStreamName,
                                                             MfcStorageFlags.Create | MfcStorageFlags.Read |
                                                             MfcStorageFlags.Write))
            {
                // A null stream ends the whole method here, so nothing after this point is written
                // or committed.
                if (statStream.IsNull())
                {
                    return new ResultInfo(new ResultInfoErrorText(string.Empty,
                                                                  string.Format("Can't create {0} stream", statStreamName)));
                }

                // now save parameters
                var statText = string.Format("Parameter Table Statistics: {0}", statsToSave.strRawData);

                // Flushing before the using block ends pushes the record into the stream while it
                // is still open.
                var statStreamWriter = new BinaryWriter(statStream, Encoding.Unicode);
                MfcSerializeHelpers.WriteBstr(statStreamWriter, statText);
                statStreamWriter.Flush();
            }

            #endregion Save Parameter Statistics

            #region Save Parameter Data

            // create the stream
            using (var paramStream = portStorage.CreateStream(paramStreamName,
                                                              MfcStorageFlags.Create | MfcStorageFlags.Read |
                                                              MfcStorageFlags.Write))
            {
                if (paramStream.IsNull())
                {
                    return new ResultInfo(new ResultInfoErrorText(string.Empty,
                                                                  string.Format("Can't create {0} stream", paramStreamName)));
                }

                var paramStreamWriter = new BinaryWriter(paramStream, Encoding.Unicode);
                // now save each parameter
                foreach (SParameter param in paramsToSave.ParameterData.Values)
                {
                    // write out the raw data
                    MfcSerializeHelpers.WriteBstr(paramStreamWriter, param.strRawParameterData);


                    // write out additional data if enumerated
                    var enumData = string.Empty;
                    if (param.IsEnumerated)
                    {
                        // The enum record is the parameter number followed by key;text pairs, each
                        // ending in a semicolon. For parameter 12 with {0:"Off", 1:"On"} it is
                        // "12;0;Off;1;On;".
                        enumData = string.Format("{0};", param.nParameterNumber.ToString(CultureInfo.InvariantCulture));
                        foreach (var enumStrings in param.EnumData)
                        {
                            enumData += string.Format("{0};{1};", enumStrings.Key.ToString(CultureInfo.InvariantCulture), enumStrings.Value);
                        }

                        MfcSerializeHelpers.WriteBstr(paramStreamWriter, enumData);
                    }
                    // Flushing per parameter keeps every record pushed to the stream before the
                    // next one starts.
                    paramStreamWriter.Flush();
                }
            }
            #endregion Save Parameter data

            #region Save Extended Parameter Data

            // Ports stored below version 9 get only the statistics and parameter streams. The
            // version is read from the port's own PortStorageVersionInfo.
            if (portData.PortStorageVersionInfo.StorageVersion >= 9)
            {
                // create the stream
                using (var paramStream = portStorage.CreateStream(extendedParamStreamName,
                                                                MfcStorageFlags.Create | MfcStorageFlags.Read |
                                                                MfcStorageFlags.Write))
                {
                    if (paramStream.IsNull())
                    {
                        return new ResultInfo(new ResultInfoErrorText(string.Empty,
                                                                      string.Format("Can't create {0} stream", extendedParamStreamName)));
                    }

                    var paramStreamWriter = new BinaryWriter(paramStream, Encoding.Unicode);

                    // save the data

                    var extendedData = string.Empty;
                    foreach (SParameter param in paramsToSave.ParameterData.Values)
                    {
                        var paramText = string.Empty;
                        // A selection list is joined with a trailing comma, so [3, 7] becomes
                        // "3,7,". A null or empty list becomes "@".
                        if (param.paramSelectionList.IsNotNull() && param.paramSelectionList.Count > 0)
                        {
                            foreach (var selections in param.paramSelectionList)
                            {
                                paramText += selections.ToString(CultureInfo.InvariantCulture) + ",";
                            }
                        }
                        else
                        {
                            paramText = "@";
                        }

                        // Four semicolon-terminated fields: the number padded to six digits, the
                        // indirect zero text or "@", the descriptor as an unsigned decimal, and
                        // the selection text. Parameter 42 with no zero text, descriptor 5 and
                        // selections [3, 7] gives "000042;@;5;3,7,;".
                        extendedData = string.Format("{0};{1};{2};{3};", param.nParameterNumber.ToString("d6", CultureInfo.InvariantCulture), string.IsNullOrEmpty(param.strIndirectZeroText) ? "@" : param.strIndirectZeroText, ((uint) param.ParameterExtendedDescriptor).ToString(CultureInfo.InvariantCulture), paramText);
                        MfcSerializeHelpers.WriteBstr(paramStreamWriter, extendedData);
                        paramStreamWriter.Flush();
                    }
                }
            }

            #endregion Save Extended Paramater Data

            // Reached only when every stream was created, so a single commit covers all of them.
            portStorage.Commit(CommitFlags.Consolidate);

            return ResultInfo.GetSuccessResult();
        }
        /// <summary>
        /// Writes the MfgData stream as two identical records. The value is fixed at -1, and "d4"
        /// formats it as "-0001", whatever portData holds.
        /// </summary>
        private ResultInfo SaveMfgData(MfcStorage portStorage, DdbPortInfo portData)
        {
            using (var mfgStream = portStorage.CreateStream("MfgData", MfcStorageFlags.Create | MfcStorageFlags.Read | MfcStorageFlags.Write))
            {
                if (mfgStream.IsNull())
                {
                    return new ResultInfo(new ResultInfoErrorText(string.Empty, "Can't create MfgData stream"));
                }

                var mfgData = -1;
                var mfgText = mfgData.ToString("d4", CultureInfo.InvariantCulture);
                var mfgStreamWriter = new BinaryWriter(mfgStream, Encoding.Unicode);

                MfcSerializeHelpers.WriteBstr(mfgStreamWriter, mfgText);
                MfcSerializeHelpers.WriteBstr(mfgStreamWriter, mfgText);
                mfgStreamWriter.Flush();
            }

            portStorage.Commit(CommitFlags.Consolidate);
            return ResultInfo.GetSuccessResult();
        }
        /// <summary>
        /// Writes one record: "@" for an empty list; otherwise the codes joined by commas, with the
        /// final comma replaced by a period. For [1, 5, 20] the record is "1,5,20.".
        /// </summary>
        private ResultInfo SaveProductCodeList(MfcStorage portStorage, DdbPortInfo portData)
        {
            // create the stream
            using (var productCodeListStream = portStorage.CreateStream("ProductCodeList", MfcStorageFlags.Create | MfcStorageFlags.Read | MfcStorageFlags.Write))
            {
                if (productCodeListStream.IsNull())
                {
                    return new ResultInfo(new ResultInfoErrorText(string.Empty, "Can't create ProductCodeList stream"));
                }

                var productCodeListTextData = string.Empty;
                if (portData.ProductCodeListData.ProductCodeList.Count == 0)
                {
                    productCodeListTextData = "@";
                }
                else
                {
                    foreach (var productCode in portData.ProductCodeListData.ProductCodeList)
                    {
                        productCodeListTextData += string.Format("{0},", productCode.ToString(CultureInfo.InvariantCulture));
                    }

                    // The list has at least one entry here, so the text ends with a comma and
                    // trimming one character removes exactly that comma.
                    productCodeListTextData = productCodeListTextData.Substring(0,
                                                                                productCodeListTextData.Length - 1) + ".";
                }

                // now write it out
                var productCodeStreamWriter = new BinaryWriter(productCodeListStream, Encoding.Unicode);
                MfcSerializeHelpers.WriteBstr(productCodeStreamWriter, productCodeListTextData);
                productCodeStreamWriter.Flush();
            }

            portStorage.Commit(CommitFlags.Consolidate);
            return ResultInfo.GetSuccessResult();
        }
        /// <summary>
        /// Writes the SchemaLevel records in a fixed order, and a reader must consume them in that
        /// same order. Empty device, config, customization and instance texts are replaced with "@"
        /// inside portData itself, so the caller's object changes as a side effect.
        /// </summary>
        private ResultInfo SaveSchemaLevelData(MfcStorage portStorage, DdbPortInfo portData)
        {
            using (var schemaStream = portStorage.CreateStream("SchemaLevel", MfcStorageFlags.Create | MfcStorageFlags.Read | MfcStorageFlags.Write))
            {
                if (schemaStream.IsNull())
                {
                    return new ResultInfo(new ResultInfoErrorText(string.Empty, "Can't create SchemaLevel stream"));
                }

                // Casts usObjectClassSupport to ushort and writes it twice as eight hex digits,
                // followed by a constant suffix. A value of 0x1A gives "DB Compatibility:
                // 0000001A0000001A00000000FFFFFFFF".
                var schemaLevelText = string.Format("DB Compatibility: {0}{1}00000000FFFFFFFF", ((ushort)portData.SchemaLevelData.DeviceDefinition.usObjectClassSupport).ToString("X8", CultureInfo.InvariantCulture), ((ushort)portData.SchemaLevelData.DeviceDefinition.usObjectClassSupport).ToString("X8", CultureInfo.InvariantCulture));

                var schemaStreamWriter = new BinaryWriter(schemaStream, Encoding.Unicode);
                MfcSerializeHelpers.WriteBstr(schemaStreamWriter, schemaLevelText);

                // save the parameter named items
                schemaLevelText = string.Format("Device Definition: {0}", portData.SchemaLevelData.DeviceDefinition.strDeviceDefinition);
                MfcSerializeHelpers.WriteBstr(schemaStreamWriter, schemaLevelText);
                // The "@" placeholder is stored back into SchemaLevelData, so FamilyText and the
                // other properties read "@" after saving.
                if (string.IsNullOrEmpty(portData.SchemaLevelData.DeviceText))
                {
                    portData.SchemaLevelData.DeviceText = "@";
                }

                schemaLevelText = string.Format("Device Text: {0}", portData.SchemaLevelData.DeviceText);
                MfcSerializeHelpers.WriteBstr(schemaStreamWriter, schemaLevelText);
                if (string.IsNullOrEmpty(portData.SchemaLevelData.DeviceConfigText))
                {
                    portData.SchemaLevelData.DeviceConfigText = "@";
                }

                schemaLevelText = string.Format("Device Config Text: {0}", portData.SchemaLevelData.DeviceConfigText);
                MfcSerializeHelpers.WriteBstr(schemaStreamWriter, schemaLevelText);
                if (string.IsNullOrEmpty(portData.SchemaLevelData.DeviceCustomizationText))
                {
                    portData.SchemaLevelData.DeviceCustomizationText = "@";
                }

                schemaLevelText = string.Format("Device Customization Text: {0}", portData.SchemaLevelData.DeviceCustomizationText);
                MfcSerializeHelpers.WriteBstr(schemaStreamWriter, schemaLevelText);

                // save the instance text
                for (var i = 0; i < portData.SchemaLevelData.DeviceDefinition.usSupportedInstances; i++)
                {
                    if (string.IsNullOrEmpty(portData.SchemaLevelData.InstanceText[i]))
                    {
                        portData.SchemaLevelData.InstanceText[i] = "@";
                    }

                    schemaLevelText = string.Format("Device Instance {0} Text: {1}", (i + 1).ToString("d4", CultureInfo.InvariantCulture), portData.SchemaLevelData.InstanceText[i]);
                    MfcSerializeHelpers.WriteBstr(schemaStreamWriter, schemaLevelText);
                }

                // save the supported bits
                schemaLevelText = string.Format("Product Support Bits: {0}{1}", ((ulong)portData.SchemaLevelData.ProductSupportBits).ToString("X16", CultureInfo.InvariantCulture), portData.SchemaLevelData.AuxSupportBits.ToString("X8", CultureInfo.InvariantCulture));
                MfcSerializeHelpers.WriteBstr(schemaStreamWriter, schemaLevelText);

                // save the zero product bits to char string
                schemaLevelText = "@";
                MfcSerializeHelpers.WriteBstr(schemaStreamWriter, schemaLevelText);

                schemaLevelText = string.Format("Extended Product Support Bits: {0}", ((ulong)portData.SchemaLevelData.ExtendedSupportBits).ToString("X16", CultureInfo.InvariantCulture));
                MfcSerializeHelpers.WriteBstr(schemaStreamWriter, schemaLevelText);

                // save the access levels
                schemaLevelText = string.Empty;
                // Access levels are written as key-value pairs ending in semicolons, so {1:"Read",
                // 2:"Write"} gives "1-Read;2-Write;". An empty collection gives "@".
                if (portData.SchemaLevelData.AccessLevels.Count == 0)
                {
                    schemaLevelText = "@";
                }
                else
                {
                    foreach (var KeyValue in portData.SchemaLevelData.AccessLevels)
                    {
                        schemaLevelText += string.Format("{0}-{1};", KeyValue.Key.ToString(CultureInfo.InvariantCulture), KeyValue.Value);
                    }
                }

                MfcSerializeHelpers.WriteBstr(schemaStreamWriter, schemaLevelText);

                // save the driver code
                schemaLevelText = portData.SchemaLevelData.SI_DriverCode.ToString(CultureInfo.InvariantCulture);
                MfcSerializeHelpers.WriteBstr(schemaStreamWriter, schemaLevelText);
                schemaStreamWriter.Flush();
            }

            portStorage.Commit(CommitFlags.Consolidate);

            return ResultInfo.GetSuccessResult();
        }

        /// <summary>
        /// Creates the storage file at path and a "RADrvDBMgr" sub-storage inside it. It writes the
        /// storage version record into that sub-storage, then returns the root and application
        /// storages as a pair. A null root reports NotDTFile, and a null sub-storage reports
        /// CannotOpenFile.
        /// </summary>
        private ResponseMessage<ValuePair<MfcStorage, MfcStorage>> Create(string path)
        {
            // create a DDB file via MFC storage
            MfcStorage rootStorage;

            // @DDB file. @It will contain one root storage and one sub-storage.
            // root storage is there for the sole purpose of future "Save Installation File", where we will base it on a bare minimum DDB file
            try
            {
                rootStorage = MfcStorage.CreateStorageFile(path);
                if (rootStorage.IsNull())
                {
                    return new ResponseMessage<ValuePair<MfcStorage, MfcStorage>>(
                        new ResultInfo(
                            new ResultInfoErrorText(string.Empty, string.Format(My.Resources.Resources.NotDTFile, path))));
                }

                // get the sub-storage for the app
                const string appStorageName = "RADrvDBMgr";
                var appStorage = rootStorage.CreateStorage(appStorageName, MfcStorageFlags.Create | MfcStorageFlags.Read | MfcStorageFlags.Write);
                if (appStorage.IsNull())
                {
                    return new ResponseMessage<ValuePair<MfcStorage, MfcStorage>>(
                        new ResultInfo(
                            new ResultInfoErrorText(string.Empty, string.Format(My.Resources.Resources.CannotOpenFile, path))));
                }

                // NOTE IMPORTANT The very 1st thing an external program must do is identify the specific driver version it needs 
                // to use with this specific DataTable file. To help external drivers identify which drivers can work 
                // with this DDB file, we always store within the root storage the DataTable file's Storage Version. 
                // All drivers can read the Storage Version and identify whether it's compatible with this DDB file.
                // This Storage Version Stream is the ONLY stream stored in the root storage. 
                // All other DDB format information is always stored in the applicaton's sub storage below.

                // create the new file
                var ddbDataStorageVersion = new StorageVersionInfo();
                // The date is built as month/day/two-digit year and the time as
                // hours:minutes:seconds, each part zero-padded to two digits. Year % 100 keeps
                // only the last two digits. Both come from local time.
                var dataCreated = DateTime.Now;
                ddbDataStorageVersion.Date = dataCreated.Month.ToString("d2", CultureInfo.InvariantCulture) + "/" + dataCreated.Day.ToString("d2", CultureInfo.InvariantCulture) + "/" + (dataCreated.Year % 100).ToString("d2", CultureInfo.InvariantCulture);
                ddbDataStorageVersion.FileVersion = "5.05.00";
                ddbDataStorageVersion.StorageVersion = 1;
                ddbDataStorageVersion.Time = dataCreated.Hour.ToString("d2", CultureInfo.InvariantCulture) + ":" + (dataCreated.Minute.ToString("d2", CultureInfo.InvariantCulture) +
                              ":" + dataCreated.Second.ToString("d2", CultureInfo.InvariantCulture));
                // The version record goes to appStorage, the sub-storage, before the pair is
                // handed back.
                SaveStorageVersionData(appStorage, ddbDataStorageVersion);

                // return the pass
                return new ResponseMessage<ValuePair<MfcStorage, MfcStorage>>(new ValuePair<MfcStorage, MfcStorage>(rootStorage, appStorage), DateTime.UtcNow);
            }
            catch (Exception e)
            {
                // Any exception from creating or writing closes the connection first, then returns
                // the exception wrapped as the result.
                Close();
                return new ResponseMessage<ValuePair<MfcStorage, MfcStorage>>(new ExceptionResult(e));
            }
        }

        #endregion Private Methods

        #endregion
    }

    /// <summary>
    /// Holds the deserialized stream objects for one port. Every read-only property delegates to
    /// SchemaLevelData, so it must be set before any of them is read.
    /// </summary>
    internal class DdbPortInfo : IDdbPortInfo
    {
        #region Port Data Members

        // the version info
        public int CurrentPort { get; set; }
        /// <summary>
        /// SaveParameterTableData reads StorageVersion from here to decide whether the extended
        /// parameter stream is written.
        /// </summary>
        public StorageVersionInfo PortStorageVersionInfo { get; set; }

        // the description of the port
        public Stream_SchemaLevel SchemaLevelData { get; set; }
        /// <summary>
        /// SaveProductCodeList reads ProductCodeList from this; the list must be non-null, and an
        /// empty list is stored as "@".
        /// </summary>
        public Stream_ProductCodeList ProductCodeListData { get; set; }

        // the Device Parameter Table
        public Stream_DataTableStatistics DataTableStatistics { get; set; }
        /// <summary>
        /// The three statistics and parameter pairs match the three stream name sets in
        /// SaveParameterTableData: device, diagnostic and virtual.
        /// </summary>
        public Stream_BaseParameterData BaseParameterData { get; set; }

        // the Diagnostic Physical Bulletin Table
        public Stream_DataTableStatistics DiagnosticItemTableStatistics { get; set; }
        public Stream_BaseParameterData DiagnosticItemParameterData { get; set; }

        // the Virtual Physical Bulletin Table
        public Stream_DataTableStatistics VirtualDataTableStatistics { get; set; }
        public Stream_BaseParameterData VirtualBaseParameterData { get; set; }

        // the File/Group/Element Table
        public Stream_FileGroupElementData FileGroupElementData { get; set; }

        // the File/Group/Element Table
        public Stream_FileGroupElementData VirtualFileGroupElementData { get; set; }

        // the Default Links
        public Stream_DefaultLinks DefaultLinksData { get; set; }

        // the Ratings Information
        public SRatingTableData RatingTableData { get; set; }

        // the Configuration Object Information
        public Stream_ConfigObjectData ConfigObjectData { get; set; }

        // the Compatible Drivers Information
        public Stream_CompatibleDriversData CompatibleDriversData { get; set; }

        // the Type-Specific Selection List Information
        public Stream_TypeSpecificSelectionLists TypeSpecificSelectionLists { get; set; }

        // the Process Display (string) Information
        public Stream_ProcessDisplayData ProcessDisplayData { get; set; }

        // the DLX Information
        public SDlxData DlxData { get; set; }

        // the Mfg Data Information
        public Stream_MfgData MfgData { get; set; }

        #endregion Port Data Members

        #region Read-Only Port Data Members

        // the port's Driver's ID
        public ModuleId ID
        {
            get
            {
                // Only ResponseData is taken from getID(); the response's other result information
                // isn't examined here.
                return SchemaLevelData.DeviceDefinition.getID().ResponseData;
            }
        }

        // the port's display text
        public string FamilyText
        {
            get
            {
                // Returns DeviceText; after SaveSchemaLevelData, an empty value reads "@".
                return SchemaLevelData.DeviceText;
            }
        }

        public string ConfigText
        {
            get
            {
                return SchemaLevelData.DeviceConfigText;
            }
        }

        public string CustomizationText
        {
            get
            {
                return SchemaLevelData.DeviceCustomizationText;
            }
        }

        // the port's series
        public byte SeriesNumber
        {
            get
            {
                // The cast keeps only the low eight bits, so a usProductSeries of 300 reads as 44
                // in the default unchecked context.
                return (byte)SchemaLevelData.DeviceDefinition.usProductSeries;
            }
        }

        // the port's language
        public StdDrvLanguage Language
        {
            get
            {
                // Maps the stored language number directly onto StdDrvLanguage by casting.
                return (StdDrvLanguage)SchemaLevelData.DeviceDefinition.usLanguageSelected;
            }
        }

        // the port's support options
        public DpiProductSupportOptions SupportBits
        {
            get
            {
                return SchemaLevelData.ProductSupportBits;
            }
        }

        // the port's support options
        public DpiProductExtendedSupportOptions ExtendedSupportBits
        {
            get
            {
                return SchemaLevelData.ExtendedSupportBits;
            }
        }

        // the list of product codes the driver will handle
        public List<byte> PortList
        {
            get
            {
                // Returns SchemaLevelData's list itself, so callers that modify it change the
                // schema data too.
                return SchemaLevelData.PortList;
            }
        }

        // the code to send the device
        public int SI_DriverCode
        {
            get
            {
                return SchemaLevelData.SI_DriverCode;
            }
        }
        #endregion Read-Only Port Data Members
    }
}
