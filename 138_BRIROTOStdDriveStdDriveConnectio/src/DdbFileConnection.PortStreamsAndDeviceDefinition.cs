/*
 * Reads the named streams of a port or base storage in a structured-storage file into typed stream
 * objects, and writes the base device definition stream. Each loader opens its stream with
 * exclusive sharing and wraps it in a UTF-16 BinaryReader. It then reads BSTR strings in a fixed
 * order, so each read must match the order in which the file was written. The storage version and
 * the file version decide which streams and fields exist; when they are absent, the loaders return
 * empty defaults without touching storage. Failures are logged through the shared logger with
 * ConnectionPath. LoadPortSchemaLevelData returns its failures inside a ResponseMessage and
 * SaveBaseDeviceDefinition returns a ResultInfo, while most other loaders return null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using ElnoVan;
using System.IO;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel.UseFile;
using BRIROTO.StdDrive.DPI;
using log4net;
using BRIROTO.DataModel;
using BRIROTO.StdDrive.DPI.BasicParameters;
using BRIROTO.StdDrive.DPI.Parameters;


namespace BRIROTO.StdDrive.StdDriveConnections
{
	public partial class DdbFileConnection : FileConnection, IDdbFileConnection, IStdDrvConnection
	{
        /// <summary>
        /// Reads one port's SchemaLevel stream as a chain of BSTRs: a discarded size text, the
        /// device definition, the device text, the config text, the customization text, one text
        /// per supported instance, the product support bits and the port list. After these come the
        /// extended support bits (storage version 6 and up), the access levels (9 and up) and the
        /// driver code (file version after 5.01.25). An exception of any kind, including a string
        /// shorter than a Substring offset or a read past the end of the stream, becomes an
        /// ExceptionResult.
        /// </summary>
        public ResponseMessage<Stream_SchemaLevel> LoadPortSchemaLevelData(MfcStorage portStorage, int nStorageVersion, string strFileVersion, byte byteCurrentPort)
        {
            // Filled field by field as the stream is read, and handed out only on the success path
            // at the end.
            var streamData = new Stream_SchemaLevel();

            try
            {

                // The using block disposes the stream on every exit, including the early returns
                // inside it.
                using (MfcStream portSchemaLevelStream = portStorage.OpenStream("SchemaLevel", MfcStorageFlags.StgShareExclusive))
                {
                    // A missing stream is reported as a failed response rather than an exception,
                    // with the port number and path in both the log text and the user message.
                    if (portSchemaLevelStream == null)
                    {
                        string message = string.Format("No Data Table Statistics for port {0} for: {1}", byteCurrentPort, this.ConnectionPath);
                        
                        
                        if (logger.IsErrorEnabled)
                        {
                            logger.Error(message);
                        }

                        return new ResponseMessage<Stream_SchemaLevel>
                            (
                                new ResultInfo(new ResultInfoErrorText(My.Resources.Resources.FailedToLoad_Header, 
                                                                        string.Format(My.Resources.Resources.InvalidDefinitionData_Message, byteCurrentPort, this.ConnectionPath)))
                            );
                    }

                    // Uses UTF-16 to match the encoding the save path uses when it writes BSTRs.
                    var binReader = new BinaryReader(portSchemaLevelStream, Encoding.Unicode);
                    //DataTableStatisticsSizeText
                    MfcSerializeHelpers.ReadBstr(binReader);
                    //DataTableStatisticsData
                    string strDeviceDefinition = MfcSerializeHelpers.ReadBstr(binReader).Substring(19);
                    // The definition text is parsed only after its first 19 characters are
                    // dropped, and getID then checks whether the device is supported.
                    var deviceDefinition = new SDeviceDefinition(strDeviceDefinition);
                    ResponseMessage<RaStdDriveId> modIdResponse = deviceDefinition.getID();
                    // devID is taken before the success check but used only after it passes, for
                    // the family code test below.
                    RaStdDriveId devID = modIdResponse.ResponseData;
                    if (!modIdResponse.ResultInfo.IsSuccess)
                    {
                        if (logger.IsErrorEnabled)
                        {
                            logger.Error(string.Format("Incompatible device found in port {0} for: {1}", byteCurrentPort, this.ConnectionPath));
                        }

                        // Passes getID's own ResultInfo through, so the caller sees why the device
                        // was rejected.
                        return new ResponseMessage<Stream_SchemaLevel>(modIdResponse.ResultInfo);
                    }

                    streamData.DeviceDefinition = deviceDefinition;

                    //strDeviceText
                    streamData.DeviceText = MfcSerializeHelpers.ReadBstr(binReader).Substring(13);
                    //strDeviceConfigText
                    string strConfigText = MfcSerializeHelpers.ReadBstr(binReader).Substring(20);
                    //Temp fix for IPOS bug. It writes an effective text class
                    //when there is no config specialization
                    if (devID.FamilyCode == 0x00 || devID.FamilyCode == 255)
                    {
                        // The config string has already been read at this point, so the reader
                        // stays aligned even though the text is thrown away for family codes 0x00
                        // and 255.
                        streamData.DeviceConfigText = string.Empty;
                    }
                    else
                    {
                        streamData.DeviceConfigText = strConfigText;
                    }
                    //strDeviceCustomizationText
                    streamData.DeviceCustomizationText = MfcSerializeHelpers.ReadBstr(binReader).Substring(27);

                    var instList = new List<string>();
                    // One instance text is read per usSupportedInstances from the parsed
                    // definition. If that count differs from what the file holds, every later read
                    // is misaligned. A count of zero reads nothing.
                    for (int i = 0; i < deviceDefinition.usSupportedInstances; i++)
                    {
                        //strDeviceInstanceNText
                        string strInstText = MfcSerializeHelpers.ReadBstr(binReader).Substring(27);
                        instList.Add(strInstText);
                    }
                    streamData.InstanceText = instList;

                    //ProductSupportBits
                    string strSupportBits = MfcSerializeHelpers.ReadBstr(binReader);
                    // Takes characters 22 to 37 as 16 hex digits, giving a 64-bit flag set. For
                    // example "0000000000000011" gives 0x11 = 17, and "8000000000000000" parses
                    // into a negative long.
                    streamData.ProductSupportBits = (DpiProductSupportOptions)long.Parse
                                                    (strSupportBits.Substring(22, 16), System.Globalization.NumberStyles.HexNumber);

                    List<byte> portList = new List<byte>();
                    // RemoveEmptyEntries drops blanks, so "1,2," yields two entries, and an empty
                    // BSTR yields none.
                    string[] stringlist = MfcSerializeHelpers.ReadBstr(binReader).Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    if (stringlist.Length > 0)
                    {
                        foreach (string vp in stringlist)
                        {
                            byte byteval;
                            // Entries that are not a byte value, such as "256" or "x", are skipped
                            // silently.
                            if (byte.TryParse(vp, out byteval))
                            {
                                portList.Add(byteval);
                            }
                        }
                    }
                    else if (byteCurrentPort == 0XFF)
                    {
                        portList.Add(byteCurrentPort);
                    }
                    // Catches the case the else-if above misses: entries were present but none
                    // parsed. For port 0xFF, the text "x" gives an empty list here and 0xFF is
                    // added. For any other port the list may stay empty.
                    if (portList.Count == 0 && byteCurrentPort == 0XFF)
                    {
                        portList.Add(byteCurrentPort);
                    }
                    streamData.PortList = portList;

                    // Stays 0 for storage versions below 6, or when the stream has no bytes left
                    // after the port list.
                    streamData.ExtendedSupportBits = 0;
                    if (nStorageVersion >= 6)     // There was no ExtendedSupportBits in version 5 of the ddb file
                    {
                        if (binReader.BaseStream.Length > binReader.BaseStream.Position)     // It is optional, there could be none in the file
                        {
                            strSupportBits = MfcSerializeHelpers.ReadBstr(binReader);
                            // Everything after the first 31 characters is parsed as hex into the
                            // extended flag set.
                            streamData.ExtendedSupportBits = (DpiProductExtendedSupportOptions)long.Parse(
                                strSupportBits.Substring(31), System.Globalization.NumberStyles.HexNumber);
                        }
                    }

                    // -1 remains whenever the driver code field is not read, that is, for storage
                    // versions below 9 or file versions not after 5.01.25.
                    streamData.SI_DriverCode = -1;

                    // Starts empty so files without access levels still give a non-null
                    // dictionary.
                    streamData.AccessLevels = new SortedDictionary<Int32, String>();
                    if (nStorageVersion >= 9)     // There were no Access Levels before version 9 of the ddb file
                    {
                        string accessLevelText = MfcSerializeHelpers.ReadBstr(binReader);

                        // A lone "@" is taken as an empty value here, as in the other loaders of
                        // this class.
                        if (accessLevelText == "@") accessLevelText = "";
                        // Entries are ';'-separated, each either "level-text" or a bare "level".
                        // For a bare level, the level's own text becomes the value: "1-abc;3"
                        // gives {1:"abc", 3:"3"}.
                        string[] accessLevelPassPairs = accessLevelText.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                        SortedDictionary<Int32, String> accessLevels = new SortedDictionary<Int32, String>();
                        foreach (string accessLevelPassPair in accessLevelPassPairs)
                        {
                            String[] accessLevelPasswordElement = accessLevelPassPair.Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
                            if (accessLevelPasswordElement.Length == 2)
                            {
                                // SortedDictionary.Add throws on a repeated level number, and
                                // Int32.Parse throws on a non-numeric level; both end in the
                                // ExceptionResult from the catch below.
                                accessLevels.Add(Int32.Parse(accessLevelPasswordElement[0]), accessLevelPasswordElement[1]);
                            }
                            else if (accessLevelPasswordElement.Length == 1)
                            {
                                accessLevels.Add(Int32.Parse(accessLevelPasswordElement[0]), accessLevelPasswordElement[0]);
                            }
                            else
                            {
                                if (logger.IsErrorEnabled)
                                {
                                    logger.Error(string.Format("Invalid Access Level entry encountered for: {0}", this.ConnectionPath));
                                }

                                // Reached for entries such as "1-a-b", or a lone "-" that splits
                                // into nothing. This returns null instead of a ResponseMessage, so
                                // callers must handle a null result.
                                return null;
                            }
                        }
                        streamData.AccessLevels = accessLevels;
                        //strlen comparision is needed here, because for files created as 5.01.30.010 (BB 5.01.21) 
                        // 5.01.25 is > than  5.01.21, need ot add this so that old files dont generate errors
                        if (IsFileVersionAfter(strFileVersion, "5.01.25"))
                        {
                            // Read only when the version check passes; a non-integer value throws
                            // and becomes an ExceptionResult.
                            streamData.SI_DriverCode = Int32.Parse(MfcSerializeHelpers.ReadBstr(binReader));
                        }
                    }
                }
            }
            catch (Exception menteLaExcepto)
            {
                // Covers every failure inside the using block, such as EndOfStreamException when
                // the stream holds fewer BSTRs than the version numbers imply.
                if (logger.IsErrorEnabled)
                {
                    logger.Error(string.Format("Error loading schema level data for port {0} for: {1}", byteCurrentPort, this.ConnectionPath), menteLaExcepto);
                }

                return new ResponseMessage<Stream_SchemaLevel>(new ExceptionResult(menteLaExcepto));
            }

            // The success response carries the filled data with a UTC timestamp.
            return new ResponseMessage<Stream_SchemaLevel>(streamData, DateTime.UtcNow);
        }

        /// <summary>
        /// Compares dotted versions part by part as numbers. A version with a different number of
        /// parts, such as the four-part versions of old builds, is not treated as later.
        /// </summary>
        private static bool IsFileVersionAfter(string strFileVersion, string strReference)
        {
            if (strFileVersion.Split('.').Length != strReference.Split('.').Length)
            {
                return false;
            }
            Version fileVersion, referenceVersion;
            // Version.TryParse accepts leading zeros, so "5.01.30" becomes 5.1.30, which is later
            // than 5.1.25. "5.01.3" becomes 5.1.3 and is not later, although a plain text
            // comparison would rank it after "5.01.25".
            if (Version.TryParse(strFileVersion, out fileVersion) && Version.TryParse(strReference, out referenceVersion))
            {
                return fileVersion > referenceVersion;
            }
            // Used only when a part is not numeric. It compares character codes one by one, so the
            // first differing character decides.
            return string.CompareOrdinal(strFileVersion, strReference) > 0;
        }

        /// <summary>
        /// Reads the single BSTR of the BaseDeviceDefinition stream and parses the whole string,
        /// with no characters dropped, into an SDeviceDefinition. Returns null when the stream is
        /// missing or anything throws, and logs both cases.
        /// </summary>
        public SDeviceDefinition LoadBaseDeviceDefinition(MfcStorage dbMgrStorage)
        {
            SDeviceDefinition baseDefinition = null;

            try
            {
                using (MfcStream baseDefinitionStream = dbMgrStorage.OpenStream("BaseDeviceDefinition", MfcStorageFlags.StgShareExclusive))
                {
                    if (baseDefinitionStream == null)
                    {
                        if (logger.IsErrorEnabled)
                        {
                            logger.Error(string.Format("Could not open Base Device Definition Stream for: {0}", this.ConnectionPath));
                        }
                        return null;
                    }

                    var binReader = new BinaryReader(baseDefinitionStream, Encoding.Unicode);
                    string strDefinitionData = MfcSerializeHelpers.ReadBstr(binReader);
                    baseDefinition = new SDeviceDefinition(strDefinitionData);
                }
            }
            catch (Exception menteLaExcepto)
            {
                if (logger.IsErrorEnabled)
                {
                    logger.Error(string.Format("Error loading Base Device Definition Stream for: {0}", this.ConnectionPath), menteLaExcepto);
                }

                return null;
            }

            return baseDefinition;
        }

        /// <summary>
        /// Builds the text stored in the BaseDeviceDefinition stream. It starts with "0001", then
        /// writes forty characters of uppercase hex fields: four digits for each word value and two
        /// for each version byte, minor before major. Four spaces and a fixed twelve-character
        /// trailer follow, sixty characters in all. A module whose ModuleID is neither DpiId nor
        /// DsiId gets only the "0001" header and the trailer.
        /// </summary>
        private static ResponseMessage<string> CreateDeviceDefinitionString(Module module)
        {
            var moduleDefinition = new System.Text.StringBuilder();

            moduleDefinition.Append("0001");

            var dpiModId = module.ModuleID as DpiId;
            var dsiModId = module.ModuleID as DsiId;
            try
            {
                if (dpiModId != null)
                {
                    DPI.DeviceInfo.IDpiDeviceInfoClass di;
                    // If either required data object is missing, an error is returned before
                    // anything is used, and the partly built text is discarded.
                    if(!module.Data_TryGetValue<DPI.DeviceInfo.IDpiDeviceInfoClass>(out di))
                    {
                        return new ResponseMessage<string>(new ResultInfo(new ResultInfoErrorText("Failed to Create Device Definition", "Couldn't get IDpiDeviceInfoClass from module")));
                    }

                    DPI.DisplayLanguage.IDpiDisplayLanguage currentLang;
                    if (!module.Data_TryGetValue<DPI.DisplayLanguage.IDpiDisplayLanguage>(out currentLang))
                    {
                        return new ResponseMessage<string>(new ResultInfo(new ResultInfoErrorText("Failed to Create Device Definition", "Couldn't get IDpiDisplayLanguage from module")));
                    }
                    
                    // DPI modules write 0 in this first field, where DSI modules write 5. For
                    // example, FamilyCode 0x48 then appears as "0048".
                    moduleDefinition.Append((0).ToString("X4", System.Globalization.CultureInfo.InvariantCulture));
                    moduleDefinition.Append(dpiModId.FamilyCode.ToString("X4", System.Globalization.CultureInfo.InvariantCulture));
                    // The language is narrowed to a byte and then padded to four digits, so
                    // language 3 is written as "0003".
                    moduleDefinition.Append(((byte)currentLang.CurrentLanguage).ToString("X4", System.Globalization.CultureInfo.InvariantCulture));
                    moduleDefinition.Append(dpiModId.ConfigCode.ToString("X4", System.Globalization.CultureInfo.InvariantCulture));
                    // X4 sets a minimum of four digits. A value needing more would widen the field
                    // and shift every later offset in the text.
                    moduleDefinition.Append(((ushort)dpiModId.BrandCode).ToString("X4", System.Globalization.CultureInfo.InvariantCulture));
                    moduleDefinition.Append(dpiModId.CustomCode.ToString("X4", System.Globalization.CultureInfo.InvariantCulture));
                    // The DPI branch fills these four characters with the custom version bytes.
                    // The DSI branch writes a four-digit 0 in the same place, so both branches
                    // keep the same length.
                    moduleDefinition.Append(dpiModId.CustomVersion.Minor.ToString("X2", System.Globalization.CultureInfo.InvariantCulture));
                    moduleDefinition.Append(dpiModId.CustomVersion.Major.ToString("X2", System.Globalization.CultureInfo.InvariantCulture));
                    moduleDefinition.Append((1).ToString("X4", System.Globalization.CultureInfo.InvariantCulture));
                    moduleDefinition.Append(di.ProductSeriesNumber.ToString("X4", System.Globalization.CultureInfo.InvariantCulture));
                    moduleDefinition.Append(dpiModId.Version.Minor.ToString("X2", System.Globalization.CultureInfo.InvariantCulture));
                    moduleDefinition.Append(dpiModId.Version.Major.ToString("X2", System.Globalization.CultureInfo.InvariantCulture));
                }
                else if (dsiModId != null)
                {
                    DSI.IDsiDeviceInfo di;
                    if (!module.Data_TryGetValue<DSI.IDsiDeviceInfo>(out di))
                    {
                        return new ResponseMessage<string>(new ResultInfo(new ResultInfoErrorText("Failed to Create Device Definition", "Couldn't get IDsiDeviceInfo from module")));
                    }

                    DSI.IDsiDisplayLanguage currentLang;
                    if (!module.Data_TryGetValue<DSI.IDsiDisplayLanguage>(out currentLang))
                    {
                        return new ResponseMessage<string>(new ResultInfo(new ResultInfoErrorText("Failed to Create Device Definition", "Couldn't get IDsiDisplayLanguage from module")));
                    }
                    
                    moduleDefinition.Append((5).ToString("X4", System.Globalization.CultureInfo.InvariantCulture));
                    moduleDefinition.Append(dsiModId.FamilyCode.ToString("X4", System.Globalization.CultureInfo.InvariantCulture));
                    moduleDefinition.Append(((byte)currentLang.CurrentLanguage).ToString("X4", System.Globalization.CultureInfo.InvariantCulture));
                    moduleDefinition.Append(dsiModId.ConfigCode.ToString("X4", System.Globalization.CultureInfo.InvariantCulture));
                    moduleDefinition.Append(((ushort)dsiModId.BrandCode).ToString("X4", System.Globalization.CultureInfo.InvariantCulture));
                    moduleDefinition.Append(dsiModId.CustomCode.ToString("X4", System.Globalization.CultureInfo.InvariantCulture));
                    // Fills the slot that the DPI branch uses for the two custom version bytes.
                    moduleDefinition.Append((0).ToString("X4", System.Globalization.CultureInfo.InvariantCulture));
                    moduleDefinition.Append((1).ToString("X4", System.Globalization.CultureInfo.InvariantCulture));
                    moduleDefinition.Append(di.SeriesNumber.ToString("X4", System.Globalization.CultureInfo.InvariantCulture));
                    moduleDefinition.Append(dsiModId.Version.Minor.ToString("X2", System.Globalization.CultureInfo.InvariantCulture));
                    moduleDefinition.Append(dsiModId.Version.Major.ToString("X2", System.Globalization.CultureInfo.InvariantCulture));
                }
            }
            catch (Exception menteLaExcepto)
            {
                // Exceptions from the data lookups or the formatting come back as a failed
                // response rather than being thrown.
                return new ResponseMessage<string>(menteLaExcepto);
            }
            
            // The four spaces and the trailer are appended after the try, so they follow either
            // branch, and also follow the header alone when the ModuleID matches neither type.
            moduleDefinition.Append(' ');
            moduleDefinition.Append(' ');
            moduleDefinition.Append(' ');
            moduleDefinition.Append(' ');
            moduleDefinition.Append("000100000000");

            return new ResponseMessage<string>(moduleDefinition.ToString(), DateTime.UtcNow);
        }

        /// <summary>
        /// Builds the definition text before creating the stream, so a failed build leaves storage
        /// untouched. It then writes the text as a single BSTR, which LoadBaseDeviceDefinition
        /// reads back.
        /// </summary>
        public ResultInfo SaveBaseDeviceDefinition(Module module, MfcStorage baseStorage)
        {
            try
            {
                var moduleDefinitionResp = CreateDeviceDefinitionString(module);
                if (!moduleDefinitionResp.ResultInfo.IsSuccess)
                {
                    return moduleDefinitionResp.ResultInfo;
                }

                // CreateStream is opened read-write and exclusive; a null stream is reported as a
                // failed ResultInfo with an empty header.
                using (MfcStream baseDefinitionStream = baseStorage.CreateStream("BaseDeviceDefinition", MfcStorageFlags.StgReadWrite | MfcStorageFlags.StgShareExclusive))
                {
                    if (baseDefinitionStream == null)
                    {
                        if (logger.IsErrorEnabled)
                        {
                            logger.Error(string.Format("Could not open Base Device Definition Stream for: {0}", this.ConnectionPath));
                        }
                        return new ResultInfo(new ResultInfoErrorText(string.Empty, string.Format("Could not open Base Device Definition Stream for: {0}", this.ConnectionPath)));
                    }

                    // UTF-16, matching the reader in LoadBaseDeviceDefinition.
                    BinaryWriter binWriter = new BinaryWriter(baseDefinitionStream, Encoding.Unicode);
                    MfcSerializeHelpers.WriteBstr(binWriter, moduleDefinitionResp.ResponseData);
                }
            }
            catch (Exception menteLaExcepto)
            {
                if (logger.IsErrorEnabled)
                {
                    logger.Error(string.Format("Error saving Base Device Definition Stream for: {0}", this.ConnectionPath), menteLaExcepto);
                }

                return new ExceptionResult(menteLaExcepto);
            }

            return ResultInfo.GetSuccessResult();
        }

        /// <summary>
        /// Returns an empty list for storage versions below 3 without opening a stream. Returns
        /// null when the stream is missing or the text fails to parse, so callers can tell an old
        /// file from a broken one.
        /// </summary>
        private Stream_ProductCodeList LoadPortProductCodeList(MfcStorage portStorage, int nStorageVersion)
        {
            Stream_ProductCodeList productCodeListStr = new Stream_ProductCodeList();
            List<byte> productCodeList = new List<byte>();

            if (nStorageVersion < 3)     // ProductCodeList didn't exist before this version of the ddb file
            {
                productCodeListStr.ProductCodeList = productCodeList;
                return productCodeListStr;
            }

            string productCodeListStreamName = "ProductCodeList";
            try
            {
                using (MfcStream productCodeListStream = portStorage.OpenStream(productCodeListStreamName, MfcStorageFlags.StgShareExclusive))
                {
                    if (productCodeListStream == null)
                    {
                        if (logger.IsErrorEnabled)
                        {
                            logger.Error(string.Format("Could not open {0} Stream for: {1}", productCodeListStreamName, this.ConnectionPath));
                        }
                        return null;
                    }

                    var binReader = new BinaryReader(productCodeListStream, Encoding.Unicode);
                    string productCodeText = MfcSerializeHelpers.ReadBstr(binReader);
                    // A lone "@" is an empty list, which then splits into no entries.
                    if (productCodeText == "@") productCodeText = string.Empty;

                    if (productCodeText.EndsWith(",\0"))  // Just in case there are '\0' after ,
                    {
                        // Replace acts on every ",\0" in the text, not only the trailing one.
                        productCodeText = productCodeText.Replace(",\0", ",");
                    }

                    // The test is true only when a digit appears after the first character. Text
                    // that starts with a digit, such as "50,", gives index 0 and is parsed as it
                    // stands.
                    if (productCodeText.IndexOfAny(new char[] { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9' }) > 0)     
                        // Look for 0, 1, ... characters in string (probably old file?), cut characters before target of BM Port Selection
                    {
                        // Uses the base definition's family code, so m_BaseDeviceDefinition must
                        // be set before this point. Families not listed keep their original text,
                        // which must then parse as bytes, or the method returns null.
                        switch (m_BaseDeviceDefinition.usDeviceFamilyCode)          // check device family and choose target port
                        {
                            case 50:
                                productCodeText = "50,";
                                break;
                            case 56:
                            case 57:
                            case 58:
                                productCodeText = "57,56,58,";
                                break;
                            case 72:
                            case 73:
                            case 74:
                                productCodeText = "72,73,74,";
                                break;
                            case 76:
                            case 77:
                            case 78:
                                productCodeText = "76,77,78,";
                                break;
                            case 103:
                                // The trailing '.' is harmless because the split below treats '.'
                                // as a separator just as it treats ','.
                                productCodeText = "103.";
                                break;
                            case 104:
                            case 105:
                            case 106:
                                productCodeText = "105,104,106,";
                                break;
                            case 108:
                            case 109:
                            case 110:
                                productCodeText = "109,108,110.";
                                break;
                            case 120:
                            case 121:
                            case 122:
                                productCodeText = "120,121,122.";
                                break;
                        }

                    }


                    // Splitting on both ',' and '.' turns "57,56,58," into 57, 56 and 58, in that
                    // order.
                    string[] file_ports = productCodeText.Split(new char[] { ',', '.' }, StringSplitOptions.RemoveEmptyEntries);
                    foreach (string p in file_ports)
                    {
                        // byte.Parse throws on any token that is not 0 to 255, and the catch then
                        // returns null for the whole list.
                        productCodeList.Add(byte.Parse(p));
                    }
                }
            }
            catch (Exception menteLaExcepto)
            {
                if (logger.IsErrorEnabled)
                {
                    logger.Error(string.Format("Error loading {0} Stream for: {1}", productCodeListStreamName, this.ConnectionPath), menteLaExcepto);
                }
                return null;

            }

            productCodeListStr.ProductCodeList = productCodeList;

            return productCodeListStr;
        }

        /// <summary>
        /// Reads the DefaultLinks stream with no version check. After its first 15 characters, the
        /// text is ';'-separated: a pair count, then that many source and destination numbers.
        /// "2;10;20;11;21" gives {10:20, 11:21}. Returns null when the stream is missing, a
        /// repeated source is added, or fewer tokens are present than the count needs.
        /// </summary>
        private Stream_DefaultLinks LoadDefaultLinks(MfcStorage portStorage)
        {
            Stream_DefaultLinks defaultLinksStr = new Stream_DefaultLinks();
            Dictionary<int, int> defaultLinks = new Dictionary<int, int>();

            string defaultLinksStreamName = "DefaultLinks";
            try
            {
                using (MfcStream defaultLinksStream = portStorage.OpenStream(defaultLinksStreamName, MfcStorageFlags.StgShareExclusive))
                {
                    if (defaultLinksStream == null)
                    {
                        if (logger.IsErrorEnabled)
                        {
                            logger.Error(string.Format("Could not open {0} Stream for: {1}", defaultLinksStreamName, this.ConnectionPath));
                        }
                        return null;
                    }

                    var binReader = new BinaryReader(defaultLinksStream, Encoding.Unicode);
                    string defaultLinkText = MfcSerializeHelpers.ReadBstr(binReader).Substring(15);
                    string[] defaultLinkTextList = defaultLinkText.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                    // If nothing is left after the first 15 characters, index 0 does not exist;
                    // the exception ends in the catch and a null return.
                    int nNumSrcDstPairs = int.Parse(defaultLinkTextList[0]);
                    int currentNumber = 1;
                    for (int linkpair = 0; linkpair < nNumSrcDstPairs; linkpair++)
                    {
                        defaultLinks.Add(int.Parse(defaultLinkTextList[currentNumber]), int.Parse(defaultLinkTextList[currentNumber + 1]));
                        // Each pair takes two tokens, so the next pair starts two positions
                        // further on.
                        currentNumber += 2;
                    }
                }
            }
            catch (Exception menteLaExcepto)
            {
                if (logger.IsErrorEnabled)
                {
                    logger.Error(string.Format("Error loading {0} Stream for: {1}", defaultLinksStreamName, this.ConnectionPath), menteLaExcepto);
                }
                return null;

            }

            defaultLinksStr.DefaultLinks = defaultLinks;

            return defaultLinksStr;
        }
                
        /// <summary>
        /// For storage versions below 8, returns a mask of 0 and a null table without opening a
        /// stream. Otherwise it reads a decimal mask followed by the table as raw bytes, and
        /// returns null if the stream is missing or either read fails.
        /// </summary>
        private SRatingTableData LoadRatingTableData(MfcStorage portStorage, int nStorageVersion)
        {
            SRatingTableData ratingTableDataStr = new SRatingTableData();
            ratingTableDataStr.nRatingOptionBitMask = 0;
            ratingTableDataStr.bRatingTableFile = null;

            if (nStorageVersion < 8)     // RatingTableData didn't exist before this version of the ddb file
            {
                return ratingTableDataStr;
            }

            string ratingTableDataStreamName = "RatingTableData";
            try
            {
                using (MfcStream ratingTableDataStream = portStorage.OpenStream(ratingTableDataStreamName, MfcStorageFlags.StgShareExclusive))
                {
                    if (ratingTableDataStream == null)
                    {
                        if (logger.IsErrorEnabled)
                        {
                            logger.Error(string.Format("Could not open {0} Stream for: {1}", ratingTableDataStreamName, this.ConnectionPath));
                        }
                        return null;
                    }

                    var binReader = new BinaryReader(ratingTableDataStream, Encoding.Unicode);
                    ratingTableDataStr.nRatingOptionBitMask = Int32.Parse(MfcSerializeHelpers.ReadBstr(binReader));
                    // Unlike the other fields, this BSTR is kept as a byte array rather than text.
                    ratingTableDataStr.bRatingTableFile = MfcSerializeHelpers.ReadBstrAsByteArray(binReader);
                }
            }
            catch (Exception menteLaExcepto)
            {
                if (logger.IsErrorEnabled)
                {
                    logger.Error(string.Format("Error loading {0} Stream for: {1}", ratingTableDataStreamName, this.ConnectionPath), menteLaExcepto);
                }
                return null;
            }

            return ratingTableDataStr;
        }

        /// <summary>
        /// Returns zero blocks and empty text when the storage version is below 9 or the file
        /// version is 5.01.76 or lower. Otherwise it reads a decimal block count and the block
        /// text, and returns null on a missing stream or a failed read.
        /// </summary>
        private Stream_ConfigObjectData LoadConfigData(MfcStorage portStorage, int nStorageVersion, string strFileVersion)
        {
            Stream_ConfigObjectData configDataStr = new Stream_ConfigObjectData();
            configDataStr.nNumFixedBlocks = 0;
            configDataStr.sFixedConfigBlocks = string.Empty;

            if (nStorageVersion < 9)     // ConfigObjectData didn't exist before this version of the ddb file
            {
                return configDataStr;
            }
            // CompareTo compares the versions as text, not as numbers, so "5.01.8" sorts after
            // "5.01.76" and the stream is read.
            if (strFileVersion.CompareTo("5.01.76") <= 0)
            {
                return configDataStr;
            }

            string configObjectDataStreamName = "ConfigObjectData";
            try
            {
                using (MfcStream configObjectDataStream = portStorage.OpenStream(configObjectDataStreamName, MfcStorageFlags.StgShareExclusive))
                {
                    if (configObjectDataStream == null)
                    {
                        if (logger.IsErrorEnabled)
                        {
                            logger.Error(string.Format("Could not open {0} Stream for: {1}", configObjectDataStreamName, this.ConnectionPath));
                        }
                        return null;
                    }

                    BinaryReader binReader = new BinaryReader(configObjectDataStream, System.Text.Encoding.Unicode);
                    configDataStr.nNumFixedBlocks = Int32.Parse(MfcSerializeHelpers.ReadBstr(binReader));
                    configDataStr.sFixedConfigBlocks = MfcSerializeHelpers.ReadBstr(binReader);
                    // A lone "@" marks empty block text.
                    if (configDataStr.sFixedConfigBlocks == "@") configDataStr.sFixedConfigBlocks = string.Empty;
                }
            }
            catch (Exception menteLaExcepto)
            {
                if (logger.IsErrorEnabled)
                {
                    logger.Error(string.Format("Error loading {0} Stream for: {1}", configObjectDataStreamName, this.ConnectionPath), menteLaExcepto);
                }
                return null;
            }

            return configDataStr;
        }

        /// <summary>
        /// Skips the stream for storage versions below 9 or file versions at or below 5.01.26,
        /// using the same text comparison as LoadConfigData. Otherwise it reads a required-devices
        /// value, then exactly 14 BSTRs, stored under keys 1 to 14.
        /// </summary>
        private Stream_CompatibleDriversData LoadCompatibleDrivers(MfcStorage portStorage, int nStorageVersion, string strFileVersion)
        {
            Stream_CompatibleDriversData compDriversDataStr = new Stream_CompatibleDriversData();
            compDriversDataStr.requiredVirtualDevices = 0;
            compDriversDataStr.compatibleDrivers = new SortedDictionary<int, List<SDriverInfo>>();

            if (nStorageVersion < 9)     // CompatibleDriversData didn't exist before this version of the ddb file
            {
                return compDriversDataStr;
            }
            if (strFileVersion.CompareTo("5.01.26") <= 0)
            {
                return compDriversDataStr;
            }

            string compDriversDataStreamName = "CompatibleDriversData";
            try
            {
                using (MfcStream compDriversDataStream = portStorage.OpenStream(compDriversDataStreamName, MfcStorageFlags.StgShareExclusive))
                {
                    if (compDriversDataStream == null)
                    {
                        if (logger.IsErrorEnabled)
                        {
                            logger.Error(string.Format("Could not open {0} Stream for: {1}", compDriversDataStreamName, this.ConnectionPath));
                        }
                        return null;
                    }

                    BinaryReader binReader = new BinaryReader(compDriversDataStream, System.Text.Encoding.Unicode);

                    // The decimal text is parsed as Int32 and then narrowed to UInt16 before
                    // becoming the enum value.
                    compDriversDataStr.requiredVirtualDevices = (RequiredVirtualDevices)(UInt16)Int32.Parse(MfcSerializeHelpers.ReadBstr(binReader));
                    for (int i = 1; i <= 14; i++)
                    {
                        string compDriversDataText = MfcSerializeHelpers.ReadBstr(binReader);
                        // "@" means no drivers for this key, so the key is left out of the
                        // dictionary rather than mapped to an empty list.
                        if (compDriversDataText != "@")
                        {
                            List<SDriverInfo> driverInfoList = new List<SDriverInfo>();
                            string[] driverInfoText = compDriversDataText.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                            // Tokens are consumed three at a time, so "a,b,c,d,e,f" yields two
                            // SDriverInfo. A count that is not a multiple of three throws
                            // IndexOutOfRangeException, and the method returns null.
                            for (int j = 0; j < driverInfoText.Length; j += 3)
                            {
                                driverInfoList.Add(new SDriverInfo(driverInfoText[j], driverInfoText[j + 1], driverInfoText[j + 2]));
                            }
                            // Keys are the loop index, so each key appears at most once and Add
                            // cannot collide here.
                            compDriversDataStr.compatibleDrivers.Add(i, driverInfoList);
                        }
                    }
                }
            }
            catch (Exception menteLaExcepto)
            {
                if (logger.IsErrorEnabled)
                {
                    logger.Error(string.Format("Error loading {0} Stream for: {1}", compDriversDataStreamName, this.ConnectionPath), menteLaExcepto);
                }
                return null;
            }

            return compDriversDataStr;
        }

        /// <summary>
        /// Returns an empty map for storage versions below 8. Otherwise it takes the list count
        /// from the first BSTR after dropping 21 characters, then reads one "index;type;text"
        /// record per list. Returns null if the stream is missing or any record fails to parse.
        /// </summary>
        private Stream_TypeSpecificSelectionLists LoadTypeSpecificSelectionLists(MfcStorage portStorage, int nStorageVersion)
        {
            Stream_TypeSpecificSelectionLists tsSelectionListStr = new Stream_TypeSpecificSelectionLists();
            tsSelectionListStr.selectionLists = new Dictionary<DpiIndirectTypeSpecificInstances, SSelectionList>();

            if (nStorageVersion < 8)     // TypeSpecificSelectionLists didn't exist before this version of the ddb file
            {
                return tsSelectionListStr;
            }

            string tsListsStreamName = "TypeSpecificSelectionLists";
            try
            {
                using (MfcStream tsListsStream = portStorage.OpenStream(tsListsStreamName, MfcStorageFlags.StgShareExclusive))
                {
                    if (tsListsStream == null)
                    {
                        if (logger.IsErrorEnabled)
                        {
                            logger.Error(string.Format("Could not open {0} Stream for: {1}", tsListsStreamName , this.ConnectionPath));
                        }
                        return null;
                    }

                    BinaryReader binReader = new BinaryReader(tsListsStream, System.Text.Encoding.Unicode);

                    int numberOfLists = Int32.Parse(MfcSerializeHelpers.ReadBstr(binReader).Substring(21));

                    for (int i = 0; i < numberOfLists; i++)
                    {
                        string modifDeps = MfcSerializeHelpers.ReadBstr(binReader);
                        // Only the first three pieces are used. A record whose text itself
                        // contains ';' keeps only the part before it, and a record with fewer than
                        // three pieces throws, so the method returns null.
                        string[] elem = modifDeps.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                        int nIndicesParamList = Int32.Parse(elem[0]);
                        int nIndicatedType = Int32.Parse(elem[1]);
                        // The index is narrowed to UInt16 to form the key; a repeated index makes
                        // Add throw, and the whole result becomes null.
                        tsSelectionListStr.selectionLists.Add(
                            (DpiIndirectTypeSpecificInstances)(UInt16)nIndicesParamList,
                            new SSelectionList((DpiParameterExtendedDescriptor)nIndicatedType, elem[2]));
                    }
                }
            }
            catch (Exception menteLaExcepto)
            {
                if (logger.IsErrorEnabled)
                {
                    logger.Error(string.Format("Error loading {0} Stream for: {1}", tsListsStreamName, this.ConnectionPath), menteLaExcepto);
                }
                return null;
            }

            return tsSelectionListStr;
        }
    }
}
