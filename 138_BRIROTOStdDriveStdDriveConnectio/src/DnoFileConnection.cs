/*
 * Reads device node files by building on the DDB file connection's port parsing. ParseDnoPort runs
 * the base parse for a port and copies its sections into a DnoPortInfo. It then reads further
 * streams from that port's storage: user parameter values and project data, plus rating table,
 * virtual parameter and DLX data when the schema's extended-support bits ask for them. Successful
 * results are cached per port under a lock until Close. CreateNode parses port 0, picks a DSI or
 * DPI translator from the port ID's type, and creates and uploads a node through a caller-supplied
 * factory, while DnoFileImportExport offers the extension for import only.
 */
using System;
using System.Collections.Generic;
using System.IO;
using log4net;
using BRIROTO.StdDrive.DPI;
using ElnoVan;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.DataModel.UseFile;
using BRIROTO.StdDrive.DSI;

namespace BRIROTO.StdDrive.StdDriveConnections
{
    
    /// <summary>
    /// Because of this GuidAttribute, GetType().GUID in PrimaryConnectionType returns this fixed
    /// GUID, so the connection type stays the same across builds.
    /// </summary>
    [System.Runtime.InteropServices.Guid("beb7a999-ad72-423d-b831-758a1a6e8be3")]
    public class DnoFileConnection : DdbFileConnection, IDnoFileConnection
    {
        #region Private Fields

        private static ILog logger = LogManager.GetLogger(typeof(DdbFileConnection));
        /// <summary>
        /// Cache of fully parsed ports keyed by port number, filled only on success in ParseDnoPort
        /// and emptied by Close; every access takes lock(this).
        /// </summary>
        private SortedList<byte, DnoPortInfo> m_portsInfo = new SortedList<byte, DnoPortInfo>();
        #endregion Private Fields

        #region Constructor

        
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods")]
        public DnoFileConnection()
            : base()
        {
        }

        #endregion Constructor

        #region Protected Methods

        /// <summary>
        /// Returns a fresh instance, so the copy starts with an empty port cache and no loaded
        /// data.
        /// </summary>
        protected override InitialIdCreator CloneWithoutData()
        {
            return new DnoFileConnection();
        }

        #endregion Protected Methods

        #region Properties

        public override bool IsConnected
        {
            get
            {
                return base.IsConnected;
            }
        }

        public override System.Guid PrimaryConnectionType
        {
            get { return this.GetType().GUID; }
        }

        public override string ConnectionPath
        {
            get
            {
                return base.ConnectionPath;
            }
        }

        /// <summary>
        /// Always true: a file connection can always offer configuration data, unlike a connection
        /// whose availability depends on being online.
        /// </summary>
        public override bool CanGetConfigurationData
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return true; }
        }

        #endregion Properties

        #region Public Methods

        /// <summary>
        /// The cache is cleared before base.Close, so a reopened connection parses its ports again
        /// instead of serving data from the previous file.
        /// </summary>
        public override void Close()
        {
            lock (this)
            {
                m_portsInfo.Clear();
            }
            base.Close();
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods")]
        public void CopyDdbPortToDnoPort(IDdbPortInfo ddbPort, IDnoPortInfo dnoPort)
        {
            dnoPort.CurrentPort = ddbPort.CurrentPort;
            dnoPort.PortStorageVersionInfo = ddbPort.PortStorageVersionInfo;
            dnoPort.SchemaLevelData = ddbPort.SchemaLevelData;

            dnoPort.DataTableStatistics = ddbPort.DataTableStatistics;
            dnoPort.BaseParameterData = ddbPort.BaseParameterData;
            dnoPort.FileGroupElementData =
                ddbPort.FileGroupElementData;
            dnoPort.ProductCodeListData =
                ddbPort.ProductCodeListData;
            dnoPort.DiagnosticItemTableStatistics = ddbPort.DiagnosticItemTableStatistics;
            dnoPort.DiagnosticItemParameterData = ddbPort.DiagnosticItemParameterData;
            dnoPort.VirtualDataTableStatistics =
                ddbPort.VirtualDataTableStatistics;
            dnoPort.VirtualBaseParameterData = ddbPort.VirtualBaseParameterData;
            dnoPort.VirtualFileGroupElementData = ddbPort.VirtualFileGroupElementData;
            dnoPort.DefaultLinksData = ddbPort.DefaultLinksData;

            dnoPort.RatingTableData = ddbPort.RatingTableData;
            dnoPort.ConfigObjectData = ddbPort.ConfigObjectData;
            dnoPort.CompatibleDriversData =
                ddbPort.CompatibleDriversData;
            dnoPort.TypeSpecificSelectionLists =
                ddbPort.TypeSpecificSelectionLists;
            dnoPort.ProcessDisplayData =
                ddbPort.ProcessDisplayData;
            dnoPort.DlxData =
                ddbPort.DlxData;
            dnoPort.MfgData =
                ddbPort.MfgData;
        }
       
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods")]
        public ResponseMessage<IDnoPortInfo> ParseDnoPort(byte port)
        {
            try
            {
                DnoPortInfo ddbPort;
                lock (this)
                {
                    if (m_portsInfo.TryGetValue(port, out ddbPort))
                    {
                        // A cache hit is stamped with the current UTC time, while a fresh parse
                        // carries the base response's receive time.
                        return new ResponseMessage<IDnoPortInfo>(ddbPort, DateTime.UtcNow);
                    }
                }
                ddbPort = new DnoPortInfo();
                ddbPort.CurrentPort = port;
                // Calls base explicitly because this class's own ParseDdbPort forwards to
                // ParseDnoPort; an unqualified call would recurse without end.
                ResponseMessage<IDdbPortInfo> ddbResponse = (base.ParseDdbPort(port));
                if (!ddbResponse.ResultInfo.IsSuccess)
                {
                    return new ResponseMessage<IDnoPortInfo>(ddbResponse);
                }
                CopyDdbPortToDnoPort(ddbResponse.ResponseData, ddbPort);
                // The per-port storage inside the file holds the extra streams read below; without
                // it none of the DNO-only data can be loaded.
                MfcStorage portStorage = GetPortStorage(ddbPort.CurrentPort);
                if (portStorage == null)
                {
                    if (logger.IsErrorEnabled)
                        logger.Error(String.Format("No Storage information for port {0} for: {1}", port, ConnectionPath));
                    
                    // Every load failure gives the same NoPortSchemaInfo error with an empty
                    // header and leaves the cache untouched, so the next call tries the whole
                    // parse again.
                    return new ResponseMessage<IDnoPortInfo>(new ResultInfo(new ResultInfoErrorText(string.Empty, My.Resources.Resources.NoPortSchemaInfo)));
                }
                // Real user parameter values come first; LoadPortUserParameterData fills the
                // parameters already created by the base parse.
                if (!LoadPortUserParameterData(portStorage, ddbPort, PortType.Real))
                {
                    if (logger.IsErrorEnabled)
                        logger.Error(String.Format("No User Parameter Data for port {0} for: {1}", port, ConnectionPath));
                    
                    return new ResponseMessage<IDnoPortInfo>(new ResultInfo(new ResultInfoErrorText(string.Empty, My.Resources.Resources.NoPortSchemaInfo)));
                }
                
                if (!LoadPortUserProjectData(portStorage, ddbPort))
                {
                    if (logger.IsErrorEnabled)
                        logger.Error(String.Format("No User Project Data for port {0} for: {1}", port, ConnectionPath));
                    
                    return new ResponseMessage<IDnoPortInfo>(new ResultInfo(new ResultInfoErrorText(string.Empty, My.Resources.Resources.NoPortSchemaInfo)));
                }

                // Rating table values are loaded only when the RatingTable bit is set in the
                // schema's 64-bit extended-support mask.
                if (ddbPort.SchemaLevelData.ExtendedSupportBits.IsBitSetUInt64(DpiProductExtendedSupportOptions.RatingTable))
                {
                    if (!LoadRatingTableUserProjectData(portStorage, ddbPort))
                    {
                        if (logger.IsErrorEnabled)
                            logger.Error(String.Format("No User Rating Table Data for port {0} for: {1}", port, ConnectionPath));

                        return new ResponseMessage<IDnoPortInfo>(new ResultInfo(new ResultInfoErrorText(string.Empty, My.Resources.Resources.NoPortSchemaInfo)));
                    }
                }

                // Virtual user parameters need both the memory bit and the supported bit; if
                // either is clear, the virtual parameters keep whatever the base parse gave them.
                if (ddbPort.SchemaLevelData.ExtendedSupportBits.IsBitSetUInt64(DpiProductExtendedSupportOptions.MemoryForVirtualParams) &&
                ddbPort.SchemaLevelData.ExtendedSupportBits.IsBitSetUInt64(DpiProductExtendedSupportOptions.VirtualParamsSupported))
                {
                    if (!LoadPortUserParameterData(portStorage, ddbPort, PortType.Virtual))
                    {
                        if (logger.IsErrorEnabled)
                            logger.Error(String.Format("No Virtual User Parameter Data for port {0} for: {1}", port, ConnectionPath));

                        return new ResponseMessage<IDnoPortInfo>(new ResultInfo(new ResultInfoErrorText(string.Empty, My.Resources.Resources.NoPortSchemaInfo)));
                    }
                }

                // DeviceLogix HLP data is read only for products that set the DeviceLogixSupport
                // bit.
                if (ddbPort.SchemaLevelData.ExtendedSupportBits.IsBitSetUInt64(DpiProductExtendedSupportOptions.DeviceLogixSupport))
                {
                    if (!LoadPortDlxHlpData(portStorage, ddbPort))
                    {
                        if (logger.IsErrorEnabled)
                            logger.Error(String.Format("No Device Logix HLP Data for port {0} for: {1}", port, ConnectionPath));

                        return new ResponseMessage<IDnoPortInfo>(new ResultInfo(new ResultInfoErrorText(string.Empty, My.Resources.Resources.NoPortSchemaInfo)));
                    }
                }
                lock (this)
                {
                    m_portsInfo[port] = ddbPort;
                }
                return new ResponseMessage<IDnoPortInfo>(ddbPort, ddbResponse.ReceiveTimeStamp);
            }
            catch (Exception ex)
            {
                if (logger.IsErrorEnabled)
                    logger.Error(String.Format("Error parsing port data for port {0} for: {1}", port, ConnectionPath), ex);
                // Exceptions that escape the load helpers end here, for example a FormatException
                // from Int32.Parse or an ArgumentOutOfRangeException from Substring in
                // LoadPortUserProjectData. They are logged and returned inside the response
                // instead of being thrown.
                return new ResponseMessage<IDnoPortInfo>(ex);
            }
        }

        /// <summary>
        /// Reads user parameter values from the real or virtual stream into the parameters of the
        /// matching collection. It returns false only for a null port or a stream that is missing;
        /// read errors propagate to the caller.
        /// </summary>
        internal bool LoadPortUserParameterData(MfcStorage portStorage, DnoPortInfo ddbPort, PortType portType)
        {
            if (ddbPort == null)
            {
                return false;
            }

            string streamName = "UserParameterData";
            if (portType == PortType.Virtual)
            {
                streamName = "VirtualUserParameterData";
            }

            using (MfcStream stream = portStorage.OpenStream(streamName, MfcStorageFlags.ModeRead))
            {
                if (stream == null)
                {
                    if (logger.IsErrorEnabled)
                        logger.Error(String.Format("Could not open {1} Stream for: {0}", ConnectionPath, streamName));

                    return false;
                }
                // The strings in these streams are read as UTF-16 little-endian, matching
                // Encoding.Unicode.
                System.IO.BinaryReader reader = new System.IO.BinaryReader(stream, System.Text.Encoding.Unicode);
                // The leading count string is read so that the stream moves past it. The loop
                // below reads exactly one string per parameter in the collection, in the
                // collection's enumeration order.
                string entryCountStr = reader.ReadBstr();
                int entryCount = 0;
                int.TryParse(entryCountStr, out entryCount);
                if (portType == PortType.Virtual)
                {
                    foreach (SParameter param in ddbPort.VirtualBaseParameterData.ParameterData.Values)
                    {
                        param.SetUserParameterData(reader.ReadBstr());
                    }
                }
                else
                {
                    foreach (SParameter param in ddbPort.BaseParameterData.ParameterData.Values)
                    {
                        param.SetUserParameterData(reader.ReadBstr());
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Reads the project-level strings in their fixed stream order: data exchange version,
        /// harmony path, aux comm data, driver assembly, user text, QDM parameter count and list,
        /// and for newer storage the access level. Reading them out of order would misalign every
        /// later field.
        /// </summary>
        internal bool LoadPortUserProjectData(MfcStorage portStorage, DnoPortInfo ddbPort)
        {
            if (ddbPort == null)
            {
                return false;
            }

            string streamName = "UserProjectData";

            using (MfcStream stream = portStorage.OpenStream(streamName, MfcStorageFlags.ModeRead))
            {
                if (stream == null)
                {
                    if (logger.IsErrorEnabled)
                        logger.Error(String.Format("Could not open UserProjectData Stream for: {0}", ConnectionPath));

                    return false;
                }
                System.IO.BinaryReader reader = new System.IO.BinaryReader(stream, System.Text.Encoding.Unicode);

                Stream_UserProjectData userProjectData = new Stream_UserProjectData();
                // Read only to advance the reader past the first field.
                string dataExchangeVersion = reader.ReadBstr();
                string harmonyPath = reader.ReadBstr();
                // A single "@" in the stream stands for an empty value; the same rule is applied
                // to aux comm data and user defined text.
                if (harmonyPath == "@")
                    harmonyPath = "";
                userProjectData.HarmonyPath = harmonyPath;

                string auxCommData = reader.ReadBstr();
                if (auxCommData == "@")
                    auxCommData = "";
                userProjectData.AuxCommData = auxCommData;

                // The first 21 characters are skipped, then two 4-digit hex fields are taken. For
                // example, a remainder starting "001A0002" gives assembly number 0x1A = 26 and 2
                // ports. A string shorter than expected throws and is caught in ParseDnoPort.
                string driverAssy = reader.ReadBstr().Substring(21);
                int assyNumber = Int32.Parse(driverAssy.Substring(0, 4), System.Globalization.NumberStyles.HexNumber);
                int portCount = Int32.Parse(driverAssy.Substring(4, 4), System.Globalization.NumberStyles.HexNumber);
                userProjectData.StaticAssemblyNumber = assyNumber;
                userProjectData.NumberOfPorts = portCount;
                // The first 19 characters are skipped before the "@" check, so the check applies
                // to the text after that prefix.
                string userDefinedText = reader.ReadBstr().Substring(19);
                if (userDefinedText == "@")
                    userDefinedText = "";
                userProjectData.UserDefinedText = userDefinedText;
                string numberOfParamsStr = reader.ReadBstr();
                // The parameter count is decimal, unlike the hex assembly fields above.
                int numberOfParams = Int32.Parse(numberOfParamsStr);
                userProjectData.NumberOfQDMParameters = numberOfParams;
                string parametersString = reader.ReadBstr();
                userProjectData.QDMParameterList = parametersString;
                // The access level field exists only for storage version 10 and above; for older
                // files it is not read and keeps its default.
                if (ddbPort.PortStorageVersionInfo.StorageVersion > 9)
                {
                    string accessTimesString = reader.ReadBstr();
                    int accessLevel = Int32.Parse(accessTimesString);
                    userProjectData.AccessLevel = accessLevel;
                }
                // Assigned only after every field has been read, so a failure partway through
                // leaves the port without any project data.
                ddbPort.UserProjectData = userProjectData;
            } // Close Stream
            return true;
        }

        /// <summary>
        /// Loads the rating code and options. Files with storage version below 8 have no such
        /// stream, so both values are set to 0 and the method succeeds without touching the
        /// storage.
        /// </summary>
        internal bool LoadRatingTableUserProjectData(MfcStorage portStorage, DnoPortInfo portInfo)
        {
            if (portInfo.PortStorageVersionInfo.StorageVersion < 8)
            {
                portInfo.RatingTableData.nRatingCode = 0;
                portInfo.RatingTableData.nRatingOptions = 0;      
                return true;
            }

            string streamName = "UserRatingTableData";
            // Unlike LoadPortUserProjectData, parse and read errors are caught here and turned
            // into false, so ParseDnoPort reports NoPortSchemaInfo rather than the exception.
            try
            {
                using (MfcStream stream = portStorage.OpenStream(streamName, MfcStorageFlags.ModeRead))
                {
                    if (stream == null)
                    {
                        if (logger.IsErrorEnabled)
                            logger.Error(String.Format("Could not open {0} Stream for: {1}", streamName, ConnectionPath));

                        return false;
                    }
                    System.IO.BinaryReader reader = new System.IO.BinaryReader(stream, System.Text.Encoding.Unicode);

                    // The two values are stored as decimal strings: rating code first, then
                    // options.
                    portInfo.RatingTableData.nRatingCode = Int32.Parse(reader.ReadBstr());
                    portInfo.RatingTableData.nRatingOptions = Int32.Parse(reader.ReadBstr());
                } // Close Stream
            }
            catch (Exception ex)
            {
                if (logger.IsErrorEnabled)
                    logger.Error(String.Format("Error loading {0} Stream for: {1}", streamName, ConnectionPath), ex);

                return false;
            }
            return true;
        }

        /// <summary>
        /// Loads DeviceLogix HLP data. For storage versions below 8 it succeeds without reading,
        /// and DlxData keeps the value copied from the base parse.
        /// </summary>
        internal bool LoadPortDlxHlpData(MfcStorage portStorage, DnoPortInfo portInfo)
        {
            if (portInfo.PortStorageVersionInfo.StorageVersion < 8)
            {
                return true;
            }

            string streamName = "DeviceLogixHLPData";
            try
            {
                using (MfcStream stream = portStorage.OpenStream(streamName, MfcStorageFlags.ModeRead))
                {
                    if (stream == null)
                    {
                        if (logger.IsErrorEnabled)
                            logger.Error(String.Format("Could not open {0} Stream for: {1}", streamName, ConnectionPath));

                        return false;
                    }

                    System.IO.BinaryReader reader = new System.IO.BinaryReader(stream, System.Text.Encoding.Unicode);

                    // The size is taken from its own decimal field, read before the byte data.
                    portInfo.DlxData.nDlxHlpSize = Int32.Parse(reader.ReadBstr());
                    portInfo.DlxData.dlxHlpData = reader.ReadBstrAsByteArray();
                
                } // Close Stream
            }
            catch (Exception ex)
            {
                if (logger.IsErrorEnabled)
                    logger.Error(String.Format("Error loading {0} Stream for: {1}", streamName, ConnectionPath), ex);

                return false;
            }
            return true;
        }

        #endregion Public Methods

        #region IDdbFileConnection Method Interfaces
        /// <summary>
        /// The extension is the same one that DnoFileImportExport reports for import and export.
        /// </summary>
        public override string FileExtension 
        { 
            get 
            { 
                return ".dno"; 
            } 
        }
        public override string FileExtensionDescription
        {
            get { return My.Resources.Resources.DriveToolsDeviceNodeFiles; }
        }
        /// <summary>Creates a node using the connection information.</summary>
        /// <param name="createNodeOnThisConnection">Function to create the node. </param>
        /// <param name="progressTask">The progress task.</param>
        /// <param name="forceRecreate">if set to <c>true</c> [forces the node to reload the data even if the node is already loaded].</param>
        /// <returns></returns>
        /// <remarks>
        /// Use the connection object to create the apropriate translator and call upload configuration data.
        /// </remarks>
        public override ResponseMessage<INode> CreateNode(Func<ModuleId, ResponseMessage<Node>> createNodeOnThisConnection, ProgressTask progressTask, BRIROTO.DataModel.ForceReloadOptions forceRecreate)
        {
            ResponseMessage<IDnoPortInfo> parseResp = ParseDnoPort(0);
            if (!parseResp.ResultInfo.IsSuccess)
                return new ResponseMessage<INode>(parseResp);

            DsiId dsiId = parseResp.ResponseData.ID as DsiId;
            DpiId dpiDriveId = parseResp.ResponseData.ID as DpiId;
            if (dsiId != null)
            {
                DsiNodeDnoTranslator node = new DsiNodeDnoTranslator();
                // The translator reads its data through this connection, so its ID queries go back
                // through ParseDnoPort and the port cache.
                node.Initialize(this, null,null);
                byte portNumber = 0;
                if (parseResp.ResponseData.PortList.Contains(5))
                {
                    portNumber = 5;
                }
                ResponseMessage<ModuleId> respId = node.GetID(portNumber);// This will check for 5 then default to 0
                if (!respId.ResultInfo.IsSuccess)
                {
                    return new ResponseMessage<INode>(respId);
                }
                // When the ID comes from port 5, a nonzero FamilyCode is rejected with the
                // BadMultidrive error before any node is created.
                if (portNumber == 5 && ((DsiId)respId.ResponseData).FamilyCode != 0)
                {
                    return new ResponseMessage<INode>(new ResultInfo(new ResultInfoErrorText(My.Resources.Resources.BadMultidrive_Header, My.Resources.Resources.BadMultidrive_Message)));
                }
                // The caller's factory builds the node from the module ID; the direct cast to
                // IDsiNode below throws InvalidCastException if it returns another node type.
                ResponseMessage<Node> respNode = createNodeOnThisConnection.Invoke(respId.ResponseData);
                if (!respNode.ResultInfo.IsSuccess)
                {
                    return new ResponseMessage<INode>(respNode);
                }
                IDsiNode nodeToUpLoad = (IDsiNode)respNode.ResponseData;
                // The response carries the upload's ResultInfo together with the created node, so
                // a failed upload still returns the node.
                return new ResponseMessage<INode>(null, nodeToUpLoad.UploadConfigData(new LongTaskData(progressTask), forceRecreate).ResultInfo, nodeToUpLoad as Node, DateTime.UtcNow);
            }
            else if (dpiDriveId != null)
            {
                BRIROTO.StdDrive.DPI.Node.DpiNodeDnoTranslator node = new BRIROTO.StdDrive.DPI.Node.DpiNodeDnoTranslator();
                node.Initialize(this, null,null);
                // The DPI ID is always read from port 0, with no port 5 check.
                ResponseMessage<DpiId> respId = node.GetId(0, false);
                if (!respId.ResultInfo.IsSuccess)
                {
                    return new ResponseMessage<INode>(respId);
                }
                ResponseMessage<Node> respNode = createNodeOnThisConnection.Invoke(respId.ResponseData);
                if (!respNode.ResultInfo.IsSuccess)
                {
                    return new ResponseMessage<INode>(respNode);
                }
                BRIROTO.StdDrive.DPI.Node.IDpiNode nodeToUpLoad = (BRIROTO.StdDrive.DPI.Node.IDpiNode)respNode.ResponseData;
                return new ResponseMessage<INode>(null, nodeToUpLoad.UploadConfigData(new LongTaskData(progressTask), forceRecreate).ResultInfo, nodeToUpLoad as Node, DateTime.UtcNow);
            }
            else
            {
                return new ResponseMessage<INode>(new ResultInfo(new ResultInfoErrorText(My.Resources.Resources.InvalidId_Header, My.Resources.Resources.InvalidId_Message)));
            }
        }
        #endregion IDdbFileConnection Method Interfaces
        #region IDnoFileConnection Method Interfaces
        /// <summary>
        /// Parses the data of the given port.
        /// </summary>
        /// <param name="port">The port.</param>
        /// <returns></returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods")]
        public ResponseMessage<IDdbPortInfo> ParseDdbPort(byte port)
        {
            ResponseMessage<IDnoPortInfo> dnoResponse = (ParseDnoPort(port));
            if (!dnoResponse.ResultInfo.IsSuccess)
            {
                return new ResponseMessage<IDdbPortInfo>(dnoResponse.ResultInfo);
            }
            return new ResponseMessage<IDdbPortInfo>(dnoResponse.ResponseData, DateTime.UtcNow);
        }
        #endregion IDnoFileConnection Method Interfaces
    }

    /// <summary>
    /// Import-only file handler for device node files: export is always refused, and import builds
    /// a node from the file through FileNodeCreator.
    /// </summary>
    public class DnoFileImportExport : FileImportExport
    {
        #region Public Properties

        public override string ImportFileExtension
        {
            get { return ".dno"; }
        }

        public override string ImportFileExtensionDescription
        {
            get { return My.Resources.Resources.DriveToolsDeviceNodeFiles; }
        }

        public override string ExportFileExtension
        {
            get { return ".dno"; }
        }

        public override string ExportFileExtensionDescription
        {
            get { return My.Resources.Resources.DriveToolsDeviceNodeFiles; }
        }

        #endregion Public Properties

        /// <summary>
        /// Always Incompatible, which matches Export below throwing NotSupportedException.
        /// </summary>
        public override NodeCompatibility CanExport(Module module)
        {
            return NodeCompatibility.Incompatible;
        }

        public override ResultInfo Export(Module module, NodeCompatibility exportType, string filePath)
        {
            throw new NotSupportedException();
        }

        public override NodeCompatibility CanImportTo(Module module)
        {
            // A null module gets Unknown rather than Incompatible.
            if (module.IsNull())
            {
                return NodeCompatibility.Unknown;
            }
            return IsCompatibleModule(module);
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods")]
        private NodeCompatibility IsCompatibleModule(Module module)
        {
            // Any module whose ID is a RaStdDriveId counts as a Bare match, and every other module
            // is Incompatible; nothing else about the drive is checked.
            RaStdDriveId driveID = module.ModuleID as RaStdDriveId;
            if (driveID.IsNull())
            {
                return NodeCompatibility.Incompatible;
            }
            return NodeCompatibility.Bare;
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods")]
        public override ResponseMessage<INode> Import(string filePath)
        {
            FileNodeCreator fileCreator = new FileNodeCreator();
            // No progress task is passed, so the import runs without reporting progress.
            return fileCreator.CreateNode(new LongTaskData(null), filePath);
        }

        public override Guid PrimaryConnectionType
        {
            // A fixed GUID literal, unlike DnoFileConnection, which takes its GUID from its
            // GuidAttribute.
            get { return new Guid("32069025-3C62-4C65-B184-489E2B8BFE00"); }
        }

        /// <summary>
        /// Returns a new, empty handler, since this class keeps no state beyond its fixed
        /// properties.
        /// </summary>
        protected override InitialIdCreator CloneWithoutData()
        {
            return new DnoFileImportExport();
        }
    }
}
