using System.Diagnostics;
using log4net;
using System.IO;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel.UseFile;
using BRIROTO.StdDrive;
using BRIROTO.StdDrive.DPI;
using Package = BRIROTO.DataModel.Package;
using BRIROTO.StdDrive.DPI.Config;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using BRIROTO.DataModel;
using BRIROTO.StdDrive.DPI.Node;
using BRIROTO.StdDrive.DSI;

namespace BRIROTO.StdDrive.StdDriveConnections
{
    /// <summary>
    /// This class extends the basic file node and adds methods for reading/writing CSF specific 
    /// data to/from a file
    /// </summary>
    [Guid("20CC522B-A91A-4077-9CD5-D5AF64210BE4")]
    public class CsfFileConnection : FileConnection, ICsfFileConnection
    {
        private static ILog logger = LogManager.GetLogger(typeof(CsfFileConnection));

        private string m_strConnectionPath;
        private bool m_isConnected;
        private byte[] m_dataArray;
        private FileStream m_fileStream;
        /// <summary>
        /// Keyed by port byte, so PortList comes back in ascending port order and a port read twice
        /// from the file is kept only once.
        /// </summary>
        private SortedList<byte, CsfPortInfo> m_portsInfo = new SortedList<byte, CsfPortInfo>();

        public CsfFileConnection()
        {
        }

        protected override InitialIdCreator CloneWithoutData()
        {
            return new CsfFileConnection();
        }

        #region Parent Functions

        public override bool IsConnected
        {
            get { return m_isConnected; }
        }

        public override Guid PrimaryConnectionType
        {
            get { return GetType().GUID; }
        }

        public override string ConnectionPath
        {
            get { return m_strConnectionPath; }
        }

        /// <summary>
        /// Attempts to open the specified CSF file by loading the file into memory and parsing
        /// the file into port objects. On any file error, this function will close the file.
        /// </summary>
        /// <param name="path">A string defining the file path to open</param>
        /// <returns>Returns an object containing the success or failure of the request and information 
        /// about what happened</returns>
        public override ResultInfo Open(string path)
        {
            m_strConnectionPath = path;

            try
            {
                if (!File.Exists(path))
                {
                    return new ResultInfo(new ResultInfoErrorText(string.Empty, string.Format(My.Resources.Resources.NotDEFile, path)));
                }
                // The stream stays open until Close so the file is held for the life of the
                // connection; the connected flag is set before loading so a failed load still runs
                // the Close path.
                m_fileStream = File.Open(path, FileMode.Open, FileAccess.Read);
                m_isConnected = true;

                //Validate FileStream was opened
                if (ReferenceEquals(m_fileStream, null))
                {
                    return new ResultInfo(new ResultInfoErrorText(string.Empty, string.Format(My.Resources.Resources.NotDEFile, path)));
                }

                ResultInfo result = LoadBaseDescriptionData(m_fileStream);
                if (!result.IsSuccess)
                {
                    Close();
                    return result;
                }

                // A file has no live link, so Normal is reported rather than Connected to keep
                // update errors from being shown.
                OnCommStatusChange(StatusConnection.Normal, DateTime.UtcNow); //Typically this would be connected, don't really want update errors to show since this is just a file comm interface
                return ResultInfo.GetSuccessResult();
            }
            catch (Exception ex)
            {
                // Any exception while opening or parsing releases the stream before it is
                // reported.
                Close();
                return new ExceptionResult(ex);
            }
        }

        /// <summary>
        /// Closes the CSF file and releases all resources. This function attempts to ignore all errors
        /// </summary>
        public override void Close()
        {
            m_isConnected = false;
            m_portsInfo.Clear();


            // Close may run more than once (Open failure, then Dispose); the null check makes
            // repeat calls do nothing and raise Disconnected only once.
            if (!ReferenceEquals(m_fileStream, null))
            {
                m_fileStream.Dispose();
                m_fileStream = null;
                OnCommStatusChange(StatusConnection.Disconnected, DateTime.UtcNow);
            }
        }

        /// <summary>
        /// A function to allow the calling function to dispose of all objects in the node. This function will
        /// always be called to dispose of the data that is managed in the node. Some nodes may not have
        /// any data to dispose of, so the function may be empty
        /// </summary>
        /// <param name="Disposing">Flags whether or not this object's dispose function is being called</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Close();
                OnCommStatusChange(StatusConnection.Disposed, DateTime.UtcNow);
            }
        }

        public override bool CanGetConfigurationData
        {
            [DebuggerStepThrough()]
            get { return true; }
        }

        public override string FileExtension
        {
            get { return ".csf"; }
        }

        public override string FileExtensionDescription
        {
            get { return My.Resources.Resources.DriveExplorerConfigStorageFiles; }
        }

        public override ResponseMessage<INode> CreateNode(Func<ModuleId, ResponseMessage<Node>> createNodeOnThisConnection, ProgressTask progressTask, ForceReloadOptions forceRecreate)
        {
            // Only port 0, the host, is used to build the node; other port blocks are parsed but
            // ignored here.
            byte kHostPort = 0; //0	Communication adapter directly connected	PCCC (using network or serial port) -- we do not have a dual port yet

            // CSF2 files can contain multiple port blocks, which could be different products, we want to use the host port block
            ResponseMessage<ICsfPortInfo> portInfo = ParseCsfPort(kHostPort);
            if (!portInfo.ResultInfo.IsSuccess)
            {
                return new ResponseMessage<INode>(portInfo);
            }

            ICsfPortInfo csfPortInfo = portInfo.ResponseData;
            if (csfPortInfo.ParsedData == null)
            {
                return new ResponseMessage<INode>(new ResultInfo(new ResultInfoErrorText(string.Empty, My.Resources.Resources.ErrorInPortInitialization)));
            }
            // lets check to see if the host port corresponds to a legacy product that has been converted to DSI, or is still a dpi product
            ModuleId moduleId = csfPortInfo.ParsedData.HeaderBlock1.DeviceId;
            // The DSI id is built from the DPI id's version, brand, family and config codes so the
            // DSI database is tried first and the DPI database is the fallback.
            DpiId dpiId = (DpiId)moduleId;
            DsiId dsiId = new DsiId(dpiId.Version, dpiId.BrandCode, dpiId.FamilyCode, dpiId.ConfigCode);

            if (Package.DatabasesV2.DoesDatabaseExist(dsiId))
            {
                DsiNodeCsfTranslator translator = new DsiNodeCsfTranslator();
                translator.Initialize(this, null, null);
                ResponseMessage<ModuleId> moduleIdResponse = translator.GetID(kHostPort);
                if (!moduleIdResponse.ResultInfo.IsSuccess)
                {
                    return new ResponseMessage<INode>(moduleIdResponse);
                }
                var result = createNodeOnThisConnection(moduleIdResponse.ResponseData);
                if (!result.ResultInfo.IsSuccess)
                {
                    return new ResponseMessage<INode>(result);
                }
                IDsiNode node = (IDsiNode)result.ResponseData;
                // Node creation counts as done once the node exists; the returned result carries
                // the upload outcome, so a failed upload still returns the node.
                return new ResponseMessage<INode>(null, node.UploadConfigData(new LongTaskData(progressTask), ForceReloadOptions.DoNotForce).ResultInfo, node as Node, DateTime.UtcNow);
            }
            else if (Package.DatabasesV2.DoesDatabaseExist(portInfo.ResponseData.ParsedData.HeaderBlock1.DeviceId))
            {
                DpiNodeCsfTranslator translator = new DpiNodeCsfTranslator();
                translator.Initialize(this, null, null);
                ResponseMessage<DpiId> moduleIdResponse = translator.GetId(kHostPort, false);
                if (!moduleIdResponse.ResultInfo.IsSuccess)
                {
                    return new ResponseMessage<INode>(moduleIdResponse);
                }
                var result = createNodeOnThisConnection(moduleIdResponse.ResponseData);
                if (!result.ResultInfo.IsSuccess)
                {
                    return new ResponseMessage<INode>(result);
                }
                IDpiNode node = (IDpiNode)result.ResponseData;
                return new ResponseMessage<INode>(null, node.UploadConfigData(new LongTaskData(progressTask), ForceReloadOptions.DoNotForce).ResultInfo, node as Node, DateTime.UtcNow);
            }

            // Reached only when neither database holds the host device; the message points the
            // user to updating databases.
            var headerString = string.Format(My.Resources.Resources.NoLoadDevInfo_Header, kHostPort);
            var messageString = string.Format(My.Resources.Resources.NoLoadDevInfo_Message, kHostPort);
            return new ResponseMessage<INode>(new ResultInfo(new ResultInfoErrorText(headerString, messageString, new[] { My.Resources.Resources.UpdateDatabasesSolution }, new string[0])));
        }

        #endregion

        #region Csf Functions

        public StdDrvConnectionOptions Options
        {
            get { return StdDrvConnectionOptions.None; }
        }

        public IList<byte> PortList
        {
            get { return m_portsInfo.Keys; }
        }

        #endregion


        #region Flags

        public ushort FileFormatVersion { get; private set; }

        public ushort NumberOfInstances { get; private set; }

        /// <summary>
        /// A flag to indicate what how the drive will be uploaded from memory
        /// </summary>
        public TypeOfUpload TypeOfUpload { get; private set; }

        /// <summary>
        /// A flag to indicate the current connection protocol
        /// </summary>
        public ConnectionProtocol ConnectionProtocol { get; private set; }

        #endregion

        #region Functions

        /// <summary>
        /// Attempts to load the requested port and parse the data into a CSF port.  This function is expected
        /// to be called into the reflected UI interface in order to supply parsed data to the UI.
        /// </summary>
        /// <param name="port">A byte with the port to open</param>
        /// <returns>Returns a response message with the success or failure of the request and information 
        /// about what happened as well as the parsed port data if it was successful</returns>
        public ResponseMessage<ICsfPortInfo> ParseCsfPort(byte port)
        {
            try
            {
                CsfPortInfo info;
                // Ports are parsed once at Open; this only looks them up, so an unknown port or a
                // call before Open gives the same error.
                if (m_portsInfo.TryGetValue(port, out info))
                {
                    return new ResponseMessage<ICsfPortInfo>(info, DateTime.UtcNow);
                }
                else
                {
                    return new ResponseMessage<ICsfPortInfo>(new ResultInfo(new ResultInfoErrorText(string.Empty, My.Resources.Resources.ErrorInPortInitialization)));
                }
            }
            catch (Exception)
            {
                return new ResponseMessage<ICsfPortInfo>(new ResultInfo(new ResultInfoErrorText(string.Empty, My.Resources.Resources.ErrorInPortInitialization)));
            }
        }

        #endregion

        #region Private Functions

        /// <summary>
        /// Loads the file stream to an in memory byte array and verifies the file integrity.
        /// This function should only be called once. Any errors will close the file.
        /// </summary>
        /// <param name="stream">The opened file stream to read</param>
        /// <returns>A result info object detailing what happened</returns>
        private ResultInfo LoadBaseDescriptionData(FileStream stream)
        {
            try
            {
                //14 is the minimum length of a file: the 14 header bytes
                if (stream.Length < (14 + 66 * 0 + (66 * 0)))
                {
                    return new ResultInfo(new ResultInfoErrorText(string.Empty, My.Resources.Resources.UnableToOpenFileNotEnoughData));
                }

                m_dataArray = new byte[stream.Length];
                // The whole file is read at once; Convert.ToInt32 throws for files over 2 GB, and
                // that is caught below.
                stream.Read(m_dataArray, 0, Convert.ToInt32(stream.Length));

                FileFormatVersion = BitConverter.ToUInt16(m_dataArray, 0);
                // Only format versions 4 to 7 are accepted, because the instance header layout
                // below is known only for them.
                if (FileFormatVersion < 4 || FileFormatVersion > 7)
                {
                    return new ResultInfo(new ResultInfoErrorText(string.Empty, My.Resources.Resources.FileFormatChangedError));
                }

                NumberOfInstances = BitConverter.ToUInt16(m_dataArray, 2);

                // Values outside the cases leave TypeOfUpload and ConnectionProtocol at their
                // defaults.
                ushort typeOfUploadInt = BitConverter.ToUInt16(m_dataArray, 6);
                switch (typeOfUploadInt)
                {
                    case 0: { TypeOfUpload = DPI.TypeOfUpload.BackwardsCompatible; break; }
                    case 1: { TypeOfUpload = DPI.TypeOfUpload.DpiCompatible; break; }
                    case 2: { TypeOfUpload = DPI.TypeOfUpload.SCIDCompatibleDeprecated; break; }
                    case 3: { TypeOfUpload = DPI.TypeOfUpload.CurrentDevice; break; }
                }

                // The protocol is the two-byte word after the upload type.
                ushort connectionProtocolInt = BitConverter.ToUInt16(m_dataArray, 8);
                switch (connectionProtocolInt)
                {
                    case 0: { ConnectionProtocol = DPI.ConnectionProtocol.PCCC; break; }
                    case 1: { ConnectionProtocol = DPI.ConnectionProtocol.DPI; break; }
                }

                InitializePortData();

                // A file without a host port block cannot create a node, so it is rejected at load
                // time.
                if (!m_portsInfo.ContainsKey(0))
                {
                    return new ResultInfo(new ResultInfoErrorText(My.Resources.Resources.NoHostDevice, My.Resources.Resources.NoDeviceExistsAtPort0));
                }

                foreach (CsfPortInfo portInfo in m_portsInfo.Values)
                {
                    // Gather table blocks
                    DpiConfigBlockData tableData = new DpiConfigBlockData(m_dataArray,
                                                                          portInfo.BlockStartIndex,
                                                                          portInfo.InstanceHeaderInfo.TotalBlocks);

                    portInfo.PortBlockData.ConfigBlocks = new List<DpiConfigBlock>(tableData.Blocks);
                    // A port whose blocks do not parse keeps ParsedData null; load still succeeds,
                    // so callers of ParsedData must allow for that.
                    ResponseMessage<DpiConfigParsedData> parseResult = DpiConfigParsedData.TryParseDataBlocks(tableData, 0, tableData.Blocks.Count, false);
                    if (parseResult.ResultInfo.IsSuccess)
                        portInfo.ParsedData = parseResult.ResponseData;
                }
            }
            catch (Exception ex)
            {
                return new ExceptionResult(ex);
            }
            return ResultInfo.GetSuccessResult();
        }

        private void InitializePortData()
        {
            // Instance records start right after the 14 byte file header and are walked in file
            // order; each one's length depends on its own header.
            int ptr = 14;
            int currPort;
            bool found = false;
            for (int i = 0; i < NumberOfInstances; i++)
            {
                currPort = BitConverter.ToInt16(m_dataArray, ptr);
                // Checked before parsing because a duplicate port is still parsed to advance the
                // pointer, but is not stored.
                found = m_portsInfo.ContainsKey((byte) currPort);

                var portStartPtr = ptr;
                CsfPortInfo portInfo = new CsfPortInfo
                                       {
                                           CurrentPort = currPort,
                                           Instance    = BitConverter.ToUInt16(m_dataArray, ptr + 2),
                                           InstanceHeaderInfo = new Stream_InstanceHeaderInfo
                                                                {
                                                                    Port                            = BitConverter.ToInt16 (m_dataArray,  ptr),
                                                                    Instance                        = BitConverter.ToUInt16(m_dataArray,  ptr + 2),
                                                                    ActiveStorageParameters         = (ActiveStorageParameters) BitConverter.ToUInt16(m_dataArray,  ptr + 4),
                                                                    VendorCode                      = BitConverter.ToUInt16(m_dataArray,  ptr + 6),
                                                                    FamilyCode                      = BitConverter.ToUInt16(m_dataArray,  ptr + 8),
                                                                    ConfigurationCode               = BitConverter.ToUInt16(m_dataArray, ptr + 10),
                                                                    MajorRev                        = BitConverter.ToUInt16(m_dataArray, ptr + 12),
                                                                    CustomConfiguredDriveCode       = BitConverter.ToUInt16(m_dataArray, ptr + 14),
                                                                    CustomConfiguredDriveRevision   = BitConverter.ToUInt16(m_dataArray, ptr + 16),
                                                                    RatingCode                      = 0x0,
                                                                    TotalBlocks                     = 0x0,
                                                                },
                                            VirtualDualInfo     = new Stream_VirtualDualInfo
                                                                  {
                                                                      IsVirtual  = false,
                                                                      IsDual     = false,
                                                                  },
                                            StartIndex = ptr,
                                       };

                // The fixed header is 18 bytes. Versions 4 and 5 add 8 more, so 26 bytes. Version
                // 6 adds a 4 byte rating, two flag bytes, 6 bytes when virtual or dual, and a 4
                // byte size, so 28 or 34 bytes; version 7 adds 2 more.
                var instanceHeaderOffset = 18; // Number of bytes representing the Instance Header for current output

                if (FileFormatVersion <= 5)
                {
                    instanceHeaderOffset = instanceHeaderOffset + 8;
                }
                else if (FileFormatVersion >= 6)
                {
                    portInfo.InstanceHeaderInfo.RatingCode              = BitConverter.ToInt32(m_dataArray, ptr + instanceHeaderOffset);

                    instanceHeaderOffset = instanceHeaderOffset + 4;

                    portInfo.VirtualDualInfo.IsVirtual = BitConverter.ToBoolean(m_dataArray, ptr + instanceHeaderOffset++);
                    portInfo.VirtualDualInfo.IsDual    = BitConverter.ToBoolean(m_dataArray, ptr + instanceHeaderOffset++);

                    if (portInfo.VirtualDualInfo.IsVirtual || portInfo.VirtualDualInfo.IsDual)
                    {
                        portInfo.VirtualDualInfo.ProductFamilyCode          =  BitConverter.ToUInt16(m_dataArray, ptr + instanceHeaderOffset);
                        instanceHeaderOffset  = instanceHeaderOffset + 2;

                        portInfo.VirtualDualInfo.ProductConfigurationCode   =  BitConverter.ToUInt16(m_dataArray, ptr  + instanceHeaderOffset);
                        instanceHeaderOffset  = instanceHeaderOffset + 2;
                    
                        portInfo.VirtualDualInfo.ProductMajorRevision       =  BitConverter.ToUInt16(m_dataArray, ptr  + instanceHeaderOffset);
                        instanceHeaderOffset  = instanceHeaderOffset + 2;
                    }

                    portInfo.VirtualDualInfo.DeviceLogixSize = BitConverter.ToInt32(m_dataArray, ptr + instanceHeaderOffset);
                    instanceHeaderOffset = instanceHeaderOffset + 4;

                    if (FileFormatVersion >= 7)
                    {
                        // Version 7 adds two more header bytes that this app does not need.
                        instanceHeaderOffset = instanceHeaderOffset + 2;
                    }
                }

                // Where Index starts for Blocks
                portInfo.BlockStartIndex = ptr + instanceHeaderOffset;

                // Initialize blocks
                var ptrIndex = portInfo.BlockStartIndex;
                portInfo.PortBlockData = new Stream_PortBlockData
                {
                    ConfigBlocks = new List<DpiConfigBlock>(),
                    RawBlocks = new List<byte[]>()
                };
                // The block count is read from bytes 2 and 3 of the first block, not from the
                // instance header.
                portInfo.InstanceHeaderInfo.TotalBlocks = BitConverter.ToUInt16(m_dataArray, ptrIndex + 2);
                for (int blockPtr = 0; blockPtr < portInfo.InstanceHeaderInfo.TotalBlocks; blockPtr++)
                {
                    // Every block is a fixed 66 bytes; a count reaching past the end of the file
                    // makes Array.Copy throw, and Open reports that.
                    byte[] blockData = new byte[66];
                    Array.Copy(m_dataArray, ptrIndex, blockData, 0, 66);
                    ptrIndex += 66;
                    portInfo.PortBlockData.RawBlocks.Add(blockData);
                }


                // Add second set of file blocks if this port is a dual port
                // Second set of port data begins after the first set...
                if (portInfo.VirtualDualInfo.IsDual)
                {
                    // The second set's count is read the same way, from its own first block just
                    // after the first set.
                    var totalBlocksSecondPort = BitConverter.ToUInt16(m_dataArray, ptrIndex + 2);

                    for (var blockPtr = 0; blockPtr < totalBlocksSecondPort; blockPtr++)
                    {
                        byte[] blockData = new byte[66];
                        Array.Copy(m_dataArray, ptrIndex, blockData, 0, 66);
                        ptrIndex += 66;
                        portInfo.PortBlockData.RawBlocks.Add(blockData);
                    }

                    // Increment the total blocks now that we have added the blocks of the second set as well
                    portInfo.InstanceHeaderInfo.TotalBlocks = (ushort)(portInfo.InstanceHeaderInfo.TotalBlocks + totalBlocksSecondPort);
                }

                // Update start PTR postion to the end of ALL BLOCKS up to this point.
                ptr = ptr + instanceHeaderOffset + (portInfo.InstanceHeaderInfo.TotalBlocks*66);

                if (portInfo.VirtualDualInfo.DeviceLogixSize > 0)
                {
                    // Guards the copy so a size larger than the remaining bytes becomes a clear
                    // not-enough-data error.
                    if (portInfo.VirtualDualInfo.DeviceLogixSize > m_dataArray.Length - ptrIndex)
                    {
                        throw new InvalidDataException(My.Resources.Resources.UnableToOpenFileNotEnoughData);
                    }

                    byte[] helpData = new byte[portInfo.VirtualDualInfo.DeviceLogixSize];
                    Array.Copy(m_dataArray, ptrIndex, helpData, 0, portInfo.VirtualDualInfo.DeviceLogixSize);
                    ptrIndex = ptrIndex + portInfo.VirtualDualInfo.DeviceLogixSize;
                    ptr = ptr + portInfo.VirtualDualInfo.DeviceLogixSize;

                    portInfo.VirtualDualInfo.DeviceLogixHlpData = helpData;
                }

                // Add the port if it does not already exist.
                if (!found)
                {
                    m_portsInfo.Add((byte) currPort, portInfo);
                }
            }
        }

        #endregion
    }
}
