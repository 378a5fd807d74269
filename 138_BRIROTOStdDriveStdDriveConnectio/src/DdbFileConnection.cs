/*
 * Reads device database data out of a storage file and exposes it as a file-based connection,
 * parsing and caching per-port data on request. Open sets the path and connected flag, opens the
 * root storage and a read-only sub-storage, and loads version data and a base device definition
 * from that sub-storage. ParseDdbPort then opens one port's storage, loads a fixed set of required
 * data blocks plus optional ones chosen by the port's schema support bits, and caches the
 * assembled result per port. Close clears that cache and releases both storages, and Dispose calls
 * Close before reporting the disposed status.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

using log4net;

using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.DataModel.UseFile;
using BRIROTO.StdDrive.DPI;
using BRIROTO.StdDrive.DPI.BasicParameters;
using BRIROTO.StdDrive.DSI;
using ElnoVan;

namespace BRIROTO.StdDrive.StdDriveConnections
{
   [Guid("0EFCF302-CAD7-47d2-B240-88B830C4C644")]
   public partial class DdbFileConnection : FileConnection, IDdbFileConnection
   {
      /// <summary>
      /// Set by Open before any check runs, so it holds the requested path even when opening fails;
      /// returned by ConnectionPath and inserted into every ParseDdbPort error message.
      /// </summary>
      private string m_strConnectionPath;
      /// <summary>
      /// Set to true at the start of Open and back to false only at the end of a completed Close.
      /// It is both the IsConnected value and the guard that lets Close run its release steps once
      /// per Open.
      /// </summary>
      private bool m_bReleaseComObjects;
      /// <summary>
      /// Root storage opened by Open with NoScratch and ShareDenyWrite; null before Open and after
      /// Close. ParseDdbPort gets per-port storages through GetPortStorage.
      /// </summary>
      private MfcStorage m_StorageRoot;
      /// <summary>
      /// Sub-storage opened read-only from the root storage; version data and the base device
      /// definition are loaded from it. Close disposes it before the root.
      /// </summary>
      private MfcStorage m_StorageDBMgr;
      /// <summary>
      /// Version data of the sub-storage, loaded by Open right after the sub-storage is opened.
      /// </summary>
      private StorageVersionInfo m_DBMgrStorageVersionInfo;
      /// <summary>
      /// Read by IsHIM, IsCommModule, IsRhinoOption and NeedsToCorrectPort; it stays null until
      /// Open reaches the load step, so those properties need a successful Open first.
      /// </summary>
      private SDeviceDefinition m_BaseDeviceDefinition;

      /// <summary>
      /// Gives derived code the open root storage; null while not connected.
      /// </summary>
      protected MfcStorage StorageRoot
      {
         [DebuggerStepThrough]
         get { return m_StorageRoot; }
      }

      /// <summary>
      /// Gives derived code the read-only sub-storage; null while not connected.
      /// </summary>
      protected MfcStorage StorageDBMgr
      {
         [DebuggerStepThrough]
         get { return m_StorageDBMgr; }
      }

      #region Port Info
      /// <summary>
      /// Cache of parsed port data keyed by port number. Only successful ParseDdbPort results are
      /// stored here, so failed ports are parsed again on the next call; Close empties it. All
      /// access goes through lock(this).
      /// </summary>
      private SortedList<byte, DdbPortInfo> m_portsInfo=new SortedList<byte,DdbPortInfo>();
      #endregion

      /// <summary>
      /// Does no work; storages, device data and the port cache are filled only by Open and
      /// ParseDdbPort.
      /// </summary>
      public DdbFileConnection()
      {
      }

      /// <summary>
      /// Returns a fresh connection with no path, no open storages and an empty port cache; the
      /// caller must Open it before use.
      /// </summary>
      protected override InitialIdCreator CloneWithoutData()
      {
         return new DdbFileConnection();
      }

      /// <summary>
      /// Reports the release flag rather than testing the storages, so it reads true from the start
      /// of Open until Close finishes.
      /// </summary>
      public override bool IsConnected
      {
         [DebuggerStepThrough]
         get
         {
            return m_bReleaseComObjects;
         }
      }

      /// <summary>
      /// Resolves to the Guid attribute of the runtime type, so a derived class reports its own
      /// type's GUID instead of this class's.
      /// </summary>
      public override Guid PrimaryConnectionType
      {
         get
         {
            return GetType().GUID;
         }
      }

      public override string ConnectionPath
      {
         get
         {
            return m_strConnectionPath;
         }
      }

      /// <summary>
      /// Returns a success result once both storages are open and their data is loaded; an
      /// unrecognised file or a storage that fails to open returns an error result naming the path,
      /// and any exception is turned into an ExceptionResult after Close.
      /// </summary>
      public override ResultInfo Open(string path)
      {
         m_strConnectionPath = path;
         // Setting the flag before anything is opened means the Close call in the catch block does
         // not return early, so it releases whichever storages were opened before the exception.
         m_bReleaseComObjects = true;
         try
         {
            // Rejects a path that is not a storage file before trying to open it, giving the same
            // not-a-file error message used for the later open failures.
            if (false == MfcStorage.IsStorageFile(path))
            {
               return new ResultInfo(new ResultInfoErrorText(string.Empty, string.Format(BRIROTO.StdDrive.My.Resources.Resources.NotDTFile, path)));
            }
            m_StorageRoot = MfcStorage.OpenStorageFile(path, MfcStorageFlags.NoScratch | MfcStorageFlags.ShareDenyWrite);
            if (null == m_StorageRoot)
            {
               return new ResultInfo(new ResultInfoErrorText(string.Empty, string.Format(BRIROTO.StdDrive.My.Resources.Resources.NotDTFile, path)));
            }
            // The named sub-storage must exist inside the root storage; if it cannot be opened,
            // Open fails with the same message as for a bad file.
            m_StorageDBMgr = m_StorageRoot.OpenStorage("RADrvDBMgr", MfcStorageFlags.Readonly);
            if (null == m_StorageDBMgr)
            {
               return new ResultInfo(new ResultInfoErrorText(string.Empty, string.Format(BRIROTO.StdDrive.My.Resources.Resources.NotDTFile, path)));
            }

            // Both loads read from the sub-storage, so they must follow its opening; an exception
            // from either reaches the catch block.
            m_DBMgrStorageVersionInfo = LoadStorageVersionData(m_StorageDBMgr);
            m_BaseDeviceDefinition = LoadBaseDeviceDefinition(m_StorageDBMgr);

            // Connected is raised only after every step has succeeded; the error returns above do
            // not raise a status change.
            OnCommStatusChange(StatusConnection.Connected, DateTime.UtcNow);
            return ResultInfo.GetSuccessResult();
         }
         catch (Exception ex)
         {
            // Releases whatever was opened and raises NoConnection before the exception is
            // returned as the result.
            Close();

            return new ExceptionResult(ex);
         }
      }

      /// <summary>
      /// Does nothing when no Open is pending release. Otherwise it clears the port cache, disposes
      /// the sub-storage and then the root, clears the flag and raises NoConnection.
      /// </summary>
      public override void Close()
      {
         if (false == m_bReleaseComObjects)
         {
            return;
         }

         // Exceptions are swallowed. If a dispose throws, the flag is not cleared and NoConnection
         // is not raised, so IsConnected still reads true.
         try
         {
            // Uses the same lock as ParseDdbPort so the cache is not cleared while a parsed port
            // is being stored.
            lock(this)
            {
               m_portsInfo.Clear();
            }
            // The sub-storage was opened from the root, so it is released first; each field is
            // nulled so a later Close or property read does not reach a disposed storage.
            if (null != m_StorageDBMgr)
            {
               m_StorageDBMgr.Dispose();
               m_StorageDBMgr = null;
            }
            if (null != m_StorageRoot)
            {
               m_StorageRoot.Dispose();
               m_StorageRoot = null;
            }

            m_bReleaseComObjects = false;

            OnCommStatusChange(StatusConnection.NoConnection, DateTime.UtcNow);
         }
         catch
         {
         }
      }

      /// <summary>
      /// Only the disposing path does work: Close, then a Disposed status. Because Close raises
      /// NoConnection first, listeners see NoConnection before Disposed when a connection was open.
      /// </summary>
      protected override void Dispose(Boolean disposing)
      {
         if (disposing)
         {
            Close();
            OnCommStatusChange(StatusConnection.Disposed, DateTime.UtcNow);
         }
      }

      /// <summary>
      /// Fixed to true for this connection type; it does not depend on whether Open succeeded.
      /// </summary>
      public override Boolean CanGetDatabaseData
      {
         [DebuggerStepThrough]
         get
         {
            return true;
         }
      }

      /// <summary>
      /// Reads the base device definition, so it is only valid after Open has loaded it.
      /// </summary>
      public bool IsHIM
      {
         get { return m_BaseDeviceDefinition.IsHIM; }
      }

      public bool IsCommModule
      {
         get { return m_BaseDeviceDefinition.IsCommModule; }
      }

      public bool IsRhinoOption
      {
         get { return m_BaseDeviceDefinition.IsRhinoOption; }
      }

      /// <summary>
      /// True when the base device definition has any one of four flags set: option, comm module,
      /// HIM or slave device.
      /// </summary>
      public bool NeedsToCorrectPort
      {
         get
         {
            return m_BaseDeviceDefinition.IsRhinoOption
               || m_BaseDeviceDefinition.IsCommModule
               || m_BaseDeviceDefinition.IsHIM
               || m_BaseDeviceDefinition.IsSlaveDevice
               ;
         }
      }

      /// <summary>
      /// Returns the cached result for a port if one exists. Otherwise it parses that port's
      /// storage step by step, and each required block that fails to load returns an error result
      /// built from the header and a specific message with the port and path. Successful results
      /// are cached; the port storage is disposed on every return path by the using block.
      /// </summary>
      public ResponseMessage<IDdbPortInfo> ParseDdbPort(byte port)
      {
         try
         {
            DdbPortInfo ddbPortInfo;

            // The cache lookup is locked, but the parse below is not. Two callers asking for the
            // same uncached port may both parse it; the indexer assignment at the end lets the
            // later one overwrite the earlier one without a duplicate-key error.
            lock(this)
            {
               if (m_portsInfo.TryGetValue(port, out ddbPortInfo))
               {
                  return new ResponseMessage<IDdbPortInfo>(ddbPortInfo, DateTime.UtcNow);
               }
            }

            // The port number is recorded at once; the remaining fields are filled only after
            // every load below has succeeded.
            ddbPortInfo = new DdbPortInfo();
            ddbPortInfo.CurrentPort = port;

            using (MfcStorage storagePort = GetPortStorage(port))
            {
               // A missing port storage is logged at error level and returned as a failure;
               // nothing is cached.
               if (null == storagePort)
               {
                  if (logger.IsErrorEnabled)
                  {
                     logger.Error(string.Format(BRIROTO.StdDrive.My.Resources.Resources.NoStorageInfo_Message,
                        port, ConnectionPath));
                  }
                  return new ResponseMessage<IDdbPortInfo>(new ResultInfo(new ResultInfoErrorText(BRIROTO.StdDrive.My.Resources.Resources.FailedToLoad_Header,
                     string.Format(BRIROTO.StdDrive.My.Resources.Resources.NoStorageInfo_Message, port, ConnectionPath))));
               }

               // The storage and file versions read here are passed to each loader below, and the
               // schema, config and compatible-driver loaders also receive the file version.
               StorageVersionInfo storageVersionInfo = LoadStorageVersionData(storagePort);
               if (null == storageVersionInfo)
               {
                  if (logger.IsErrorEnabled)
                  {
                     logger.Error(string.Format(BRIROTO.StdDrive.My.Resources.Resources.NoStorageVersionData_Message,
                        port, ConnectionPath));
                  }
                  return new ResponseMessage<IDdbPortInfo>(new ResultInfo(new ResultInfoErrorText(BRIROTO.StdDrive.My.Resources.Resources.FailedToLoad_Header,
                     string.Format(BRIROTO.StdDrive.My.Resources.Resources.NoStorageVersionData_Message, port, ConnectionPath))));
               }

               ResponseMessage<Stream_SchemaLevel> schemaLevelResponse = LoadPortSchemaLevelData(storagePort, storageVersionInfo.StorageVersion, storageVersionInfo.FileVersion, port);
               // The data is taken before the success test, but it is used only after the test
               // passes, so a failed load returns its own ResultInfo unchanged.
               Stream_SchemaLevel schemaLevel = schemaLevelResponse.ResponseData;
               if (false == schemaLevelResponse.ResultInfo.IsSuccess)
               {
                  return new ResponseMessage<IDdbPortInfo>(schemaLevelResponse.ResultInfo);
               }
               // The product code list is required for every port; a null list fails the parse
               // without a log entry.
               Stream_ProductCodeList productCodeList = LoadPortProductCodeList(storagePort, storageVersionInfo.StorageVersion);
               if (null == productCodeList)
               {
                  return new ResponseMessage<IDdbPortInfo>(new ResultInfo(new ResultInfoErrorText(BRIROTO.StdDrive.My.Resources.Resources.FailedToLoad_Header,
                     string.Format(BRIROTO.StdDrive.My.Resources.Resources.InvalidProductCodeList_Message, port, ConnectionPath))));
               }
               // The real data-table statistics supply the parameter count that the base and
               // extended parameter loads below need.
               Stream_DataTableStatistics dataTableStatistics = LoadPortDataTableStatistics(storagePort, PortType.Real, storageVersionInfo.StorageVersion);
               if (null == dataTableStatistics)
               {
                  if (logger.IsErrorEnabled)
                  {
                     logger.Error(string.Format("No Data Table Statistics for port {0} for: {1}", port, ConnectionPath));
                  }
                  return new ResponseMessage<IDdbPortInfo>(new ResultInfo(new ResultInfoErrorText(BRIROTO.StdDrive.My.Resources.Resources.FailedToLoad_Header,
                     string.Format(BRIROTO.StdDrive.My.Resources.Resources.InvalidDataTableStats_Message, port, ConnectionPath))));
               }
               // Base parameters are read using the count from the statistics; the extended load
               // then takes that object and returns the value kept from here on, with null meaning
               // failure.
               Stream_BaseParameterData baseParameterData = LoadPortBaseParameterData(storagePort, dataTableStatistics.nBaseParameters, PortType.Real, storageVersionInfo.StorageVersion);
               if (null == baseParameterData)
               {
                  return new ResponseMessage<IDdbPortInfo>(new ResultInfo(new ResultInfoErrorText(BRIROTO.StdDrive.My.Resources.Resources.FailedToLoad_Header,
                     string.Format(BRIROTO.StdDrive.My.Resources.Resources.InvalidParameterTableData_Message, port, ConnectionPath))));
               }
               baseParameterData = LoadExtendedParameterData(storagePort, dataTableStatistics.nBaseParameters, PortType.Real, baseParameterData);
               if (null == baseParameterData)
               {
                  return new ResponseMessage<IDdbPortInfo>(new ResultInfo(new ResultInfoErrorText(BRIROTO.StdDrive.My.Resources.Resources.FailedToLoad_Header,
                     string.Format(BRIROTO.StdDrive.My.Resources.Resources.InvalidParameterTableData_Message, port, ConnectionPath))));
               }
               // Only port 0 gets access levels filled in, and only when the schema holds none.
               // The levels run from 0 up to the highest parameter access level, each named by its
               // number in invariant culture.
               if(port==0 && schemaLevel.AccessLevels.Count==0)
               {
                  SortedDictionary<int,string> accessLevels=new SortedDictionary<int, string>();
                  // Starting at 0 means negative access levels are ignored and an empty parameter
                  // set still yields the single level 0.
                  int imax=0;
                  foreach(SParameter parm in baseParameterData.ParameterData.Values)
                  {
                     if(parm.nAccessLevel > imax)
                     {
                        imax=parm.nAccessLevel;
                     }
                  }
                  // For parameters with access levels 2, 0 and 1, imax is 2 and the loop adds the
                  // keys 0, 1 and 2 named "0", "1" and "2".
                  for(int i = 0; i <= imax; i++)
                  {
                     accessLevels.Add(i, i.ToString(CultureInfo.InvariantCulture));
                  }
                  schemaLevel.AccessLevels = accessLevels;
               }

               Stream_DataTableStatistics diagnosticDataTableStatistics = null;
               Stream_BaseParameterData diagnosticBaseParameterData = null;
               // Diagnostic items are loaded only when the product support bits include
               // DiagnosticItems; otherwise both diagnostic fields stay null in the result. Once
               // the bit is set, failure of any of the three diagnostic loads fails the whole
               // parse.
               if (EnumHelper.IsBitSetUInt64(schemaLevel.ProductSupportBits, DpiProductSupportOptions.DiagnosticItems))
               {
                  diagnosticDataTableStatistics = LoadPortDataTableStatistics(storagePort, PortType.Diagnostic, storageVersionInfo.StorageVersion);
                  if (null == diagnosticDataTableStatistics)
                  {
                     if (logger.IsErrorEnabled)
                     {
                        logger.Error(string.Format("No Diagnostic Items for port {0} for: {1}", port, ConnectionPath));
                     }
                     return new ResponseMessage<IDdbPortInfo>(new ResultInfo(new ResultInfoErrorText(BRIROTO.StdDrive.My.Resources.Resources.FailedToLoad_Header,
                        string.Format(BRIROTO.StdDrive.My.Resources.Resources.InvalidDiagnosticItemData_Message, port, ConnectionPath))));
                  }
                  diagnosticBaseParameterData = LoadPortBaseParameterData(storagePort, diagnosticDataTableStatistics.nBaseParameters, PortType.Diagnostic, storageVersionInfo.StorageVersion);
                  if (null == diagnosticBaseParameterData)
                  {
                     if (logger.IsErrorEnabled)
                     {
                        logger.Error(string.Format("No Diagnostic Items for port {0} for: {1}", port, ConnectionPath));
                     }
                     return new ResponseMessage<IDdbPortInfo>(new ResultInfo(new ResultInfoErrorText(BRIROTO.StdDrive.My.Resources.Resources.FailedToLoad_Header,
                        string.Format(BRIROTO.StdDrive.My.Resources.Resources.InvalidDiagnosticItemData_Message, port, ConnectionPath))));
                  }
                  diagnosticBaseParameterData = LoadExtendedParameterData(storagePort, diagnosticDataTableStatistics.nBaseParameters, PortType.Diagnostic, diagnosticBaseParameterData);
                  if (null == diagnosticBaseParameterData)
                  {
                     return new ResponseMessage<IDdbPortInfo>(new ResultInfo(new ResultInfoErrorText(BRIROTO.StdDrive.My.Resources.Resources.FailedToLoad_Header,
                        string.Format(BRIROTO.StdDrive.My.Resources.Resources.InvalidDiagnosticItemData_Message, port, ConnectionPath))));
                  }
               }

               Stream_DataTableStatistics virtualDataTableStatistics = null;
               Stream_BaseParameterData virtualBaseParameterData = null;
               Stream_FileGroupElementData virtualFileGroupElementData = null;
               // Virtual tables need both extended bits; with only one of them set, all three
               // virtual fields stay null and no virtual data is read.
               if (EnumHelper.IsBitSetUInt64(schemaLevel.ExtendedSupportBits, DpiProductExtendedSupportOptions.AdditionalFileInfoInDA)
                  && EnumHelper.IsBitSetUInt64(schemaLevel.ExtendedSupportBits, DpiProductExtendedSupportOptions.CategoryOutputOverridesReal))
               {
                  virtualDataTableStatistics = LoadPortDataTableStatistics(storagePort, PortType.Virtual, storageVersionInfo.StorageVersion);
                  if (null == virtualDataTableStatistics)
                  {
                     if (logger.IsErrorEnabled)
                     {
                        logger.Error(string.Format("No Virtual Data Table Statistics for port {0} for: {1}", port, ConnectionPath));
                     }
                     return new ResponseMessage<IDdbPortInfo>(new ResultInfo(new ResultInfoErrorText(BRIROTO.StdDrive.My.Resources.Resources.FailedToLoad_Header,
                        string.Format(BRIROTO.StdDrive.My.Resources.Resources.InvalidDataTableStats_Message,
                           port, ConnectionPath))));
                  }
                  virtualBaseParameterData = LoadPortBaseParameterData(storagePort, virtualDataTableStatistics.nBaseParameters, PortType.Virtual, storageVersionInfo.StorageVersion);
                  if (null == virtualBaseParameterData)
                  {
                     if (logger.IsErrorEnabled)
                     {
                        logger.Error(string.Format("No Virtual Parameter Items for port {0} for: {1}", port, ConnectionPath));
                     }
                     return new ResponseMessage<IDdbPortInfo>(new ResultInfo(new ResultInfoErrorText(BRIROTO.StdDrive.My.Resources.Resources.FailedToLoad_Header,
                        string.Format(BRIROTO.StdDrive.My.Resources.Resources.InvalidParameterTableData_Message,
                           port, ConnectionPath))));
                  }
                  virtualBaseParameterData = LoadExtendedParameterData(storagePort, virtualDataTableStatistics.nBaseParameters, PortType.Virtual, virtualBaseParameterData);
                  if (null == virtualBaseParameterData)
                  {
                     return new ResponseMessage<IDdbPortInfo>(new ResultInfo(new ResultInfoErrorText(BRIROTO.StdDrive.My.Resources.Resources.FailedToLoad_Header,
                        string.Format(BRIROTO.StdDrive.My.Resources.Resources.InvalidParameterTableData_Message, port, ConnectionPath))));
                  }

                  // The virtual file-group data is required once the virtual branch is taken, like
                  // the virtual parameters above.
                  virtualFileGroupElementData = LoadPortFileGroupElementData(storagePort, storageVersionInfo.StorageVersion, PortType.Virtual);
                  if (null == virtualFileGroupElementData)
                  {
                     if (logger.IsErrorEnabled)
                     {
                        logger.Error(string.Format("No File-Group data for port {0} for: {1}", port, ConnectionPath));
                     }
                     return new ResponseMessage<IDdbPortInfo>(new ResultInfo(new ResultInfoErrorText(BRIROTO.StdDrive.My.Resources.Resources.FailedToLoad_Header,
                        string.Format(BRIROTO.StdDrive.My.Resources.Resources.InvalidFileGroupData_Message, port, ConnectionPath))));
                  }
               }

               // The real file-group data and the default links are read for every port regardless
               // of support bits, and a null result from either fails the parse.
               Stream_FileGroupElementData fileGroupElementData = LoadPortFileGroupElementData(storagePort, storageVersionInfo.StorageVersion, PortType.Real);
               if (null == fileGroupElementData)
               {
                  if (logger.IsErrorEnabled)
                  {
                     logger.Error(string.Format("No File-Group data for port {0} for: {1}", port, ConnectionPath));
                  }
                  return new ResponseMessage<IDdbPortInfo>(new ResultInfo(new ResultInfoErrorText(BRIROTO.StdDrive.My.Resources.Resources.FailedToLoad_Header,
                     string.Format(BRIROTO.StdDrive.My.Resources.Resources.InvalidFileGroupData_Message, port, ConnectionPath))));
               }

               Stream_DefaultLinks defaultLinksData = LoadDefaultLinks(storagePort);
               if (null == defaultLinksData)
               {
                  return new ResponseMessage<IDdbPortInfo>(new ResultInfo(new ResultInfoErrorText(BRIROTO.StdDrive.My.Resources.Resources.FailedToLoad_Header,
                     string.Format(BRIROTO.StdDrive.My.Resources.Resources.InvalidDefaultLinks_Message, port, ConnectionPath))));
               }

               SRatingTableData ratingTableData = null;
               // Rating table data is read only when its extended bit is set; otherwise
               // RatingTableData stays null.
               if (EnumHelper.IsBitSetUInt64(schemaLevel.ExtendedSupportBits, DpiProductExtendedSupportOptions.StudioRatingTableSupport))
               {
                  ratingTableData = LoadRatingTableData(storagePort, storageVersionInfo.StorageVersion);
                  if (null == ratingTableData)
                  {
                     if (logger.IsErrorEnabled)
                     {
                        logger.Error(string.Format("Rating Table data for port {0} for: {1}", port, ConnectionPath));
                     }
                     return new ResponseMessage<IDdbPortInfo>(new ResultInfo(new ResultInfoErrorText(BRIROTO.StdDrive.My.Resources.Resources.FailedToLoad_Header,
                        string.Format(BRIROTO.StdDrive.My.Resources.Resources.InvalidRatingTableData_Message, port, ConnectionPath))));
                  }
               }

               Stream_ConfigObjectData configObjectData = null;
               // Config object data is gated by the product support bits, not the extended ones,
               // and its loader also receives the file version.
               if (EnumHelper.IsBitSetUInt64(schemaLevel.ProductSupportBits, DpiProductSupportOptions.ModuleProfileSupported))
               {
                  configObjectData = LoadConfigData(storagePort, storageVersionInfo.StorageVersion, storageVersionInfo.FileVersion);
                  if (null == configObjectData)
                  {
                     if (logger.IsErrorEnabled)
                     {
                        logger.Error(string.Format("Config Object data for port {0} for: {1}", port, ConnectionPath));
                     }
                     return new ResponseMessage<IDdbPortInfo>(new ResultInfo(new ResultInfoErrorText(BRIROTO.StdDrive.My.Resources.Resources.FailedToLoad_Header,
                        string.Format(BRIROTO.StdDrive.My.Resources.Resources.InvalidConfigObjectData_Message, port, ConnectionPath))));
                  }
               }
               Stream_CompatibleDriversData compatibleDriversData = null;
               // Compatible-driver data is gated by the DisableOptionChangeSupported extended bit;
               // when that bit is clear the field remains null.
               if (EnumHelper.IsBitSetUInt64(schemaLevel.ExtendedSupportBits, DpiProductExtendedSupportOptions.DisableOptionChangeSupported))
               {
                  compatibleDriversData = LoadCompatibleDrivers(storagePort, storageVersionInfo.StorageVersion, storageVersionInfo.FileVersion);
                  if (null == compatibleDriversData)
                  {
                     if (logger.IsErrorEnabled)
                     {
                        logger.Error(string.Format("Compatible Drivers data for port {0} for: {1}", port, ConnectionPath));
                     }
                     return new ResponseMessage<IDdbPortInfo>(new ResultInfo(new ResultInfoErrorText(BRIROTO.StdDrive.My.Resources.Resources.FailedToLoad_Header,
                        string.Format(BRIROTO.StdDrive.My.Resources.Resources.InvalidCompatibleDriversData_Message, port, ConnectionPath))));
                  }
               }

               Stream_TypeSpecificSelectionLists typeSpecificSelectionLists = null;
               // Type-specific selection lists are needed either when the extended bit is set or
               // when some real parameter carries an extended descriptor bit other than
               // CanBeUsedForAlarming.
               bool bHasParameterExtendedField = EnumHelper.IsBitSetUInt64(schemaLevel.ExtendedSupportBits,
                     DpiProductExtendedSupportOptions.AdditionalFileInfoInDA);
               if (false == bHasParameterExtendedField)
               {
                  foreach (SParameter parm in baseParameterData.ParameterData.Values)
                  {
                     // Masking out CanBeUsedForAlarming leaves only the other descriptor bits. A
                     // parameter with just that bit gives 0 and does not count; one with any other
                     // bit set gives a positive value and ends the scan.
                     if (((int)parm.ParameterExtendedDescriptor & (int)~DpiParameterExtendedDescriptor.CanBeUsedForAlarming) > 0)
                     {
                        bHasParameterExtendedField = true;
                        break;
                     }
                  }
               }
               if (bHasParameterExtendedField)
               {
                  // Once selection lists are found to be needed, a failed load fails the parse,
                  // reported with the parameter-table message.
                  typeSpecificSelectionLists = LoadTypeSpecificSelectionLists(storagePort,
                     storageVersionInfo.StorageVersion);
                  if (null == typeSpecificSelectionLists)
                  {
                     if (logger.IsErrorEnabled)
                     {
                        logger.Error(string.Format("Type-Specific Selection List data for port {0} for: {1}", port, ConnectionPath));
                     }
                     return new ResponseMessage<IDdbPortInfo>(new ResultInfo(new ResultInfoErrorText(BRIROTO.StdDrive.My.Resources.Resources.FailedToLoad_Header,
                        string.Format(BRIROTO.StdDrive.My.Resources.Resources.InvalidParameterTableData_Message,
                           port, ConnectionPath))));
                  }
               }

               Stream_ProcessDisplayData processDisplayData = null;
               // Process display data is gated by a product support bit and stays null otherwise.
               if (EnumHelper.IsBitSetUInt64(schemaLevel.ProductSupportBits, DpiProductSupportOptions.ProcessDisplaySupported))
               {
                  processDisplayData = LoadProcessDisplayData(storagePort, storageVersionInfo.StorageVersion);
                  if (null == processDisplayData)
                  {
                     if (logger.IsErrorEnabled)
                     {
                        logger.Error(string.Format("Process Display data for port {0} for: {1}", port, ConnectionPath));
                     }
                     return new ResponseMessage<IDdbPortInfo>(new ResultInfo(new ResultInfoErrorText(BRIROTO.StdDrive.My.Resources.Resources.FailedToLoad_Header,
                        string.Format(BRIROTO.StdDrive.My.Resources.Resources.InvalidProcessDisplayData_Message,
                           port, ConnectionPath))));
                  }
               }

               SDlxData dlxData = null;

               // DLX data is gated by the DataLoggingSupported extended bit and stays null
               // otherwise.
               if (EnumHelper.IsBitSetUInt64(schemaLevel.ExtendedSupportBits, DpiProductExtendedSupportOptions.DataLoggingSupported))
               {
                  dlxData = LoadDlxData(storagePort, storageVersionInfo.StorageVersion);
                  if (null == dlxData)
                  {
                     if (logger.IsErrorEnabled)
                     {
                        logger.Error(string.Format("Device Logix data for port {0} for: {1}", port, ConnectionPath));
                     }
                     return new ResponseMessage<IDdbPortInfo>(new ResultInfo(new ResultInfoErrorText(BRIROTO.StdDrive.My.Resources.Resources.FailedToLoad_Header,
                        string.Format(BRIROTO.StdDrive.My.Resources.Resources.InvalidDeviceLogixData_Message,
                           port, ConnectionPath))));
                  }
               }

               // Manufacturing data is the last required block; its failure returns without a log
               // entry.
               Stream_MfgData mfgData = LoadPortMfgData(storagePort, storageVersionInfo.StorageVersion);
               if (null == mfgData)
               {
                  return new ResponseMessage<IDdbPortInfo>(new ResultInfo(new ResultInfoErrorText(BRIROTO.StdDrive.My.Resources.Resources.FailedToLoad_Header,
                     string.Format(BRIROTO.StdDrive.My.Resources.Resources.InvalidMfgData_Message, port, ConnectionPath))));
               }

               // The result is filled only after every required and enabled optional load has
               // succeeded, so a returned DdbPortInfo never holds a partial set where a gated
               // block was expected. Blocks whose bits were clear are stored as null.
               ddbPortInfo.PortStorageVersionInfo = storageVersionInfo;
               ddbPortInfo.SchemaLevelData = schemaLevel;
               ddbPortInfo.ProductCodeListData = productCodeList;
               ddbPortInfo.DataTableStatistics = dataTableStatistics;
               ddbPortInfo.BaseParameterData = baseParameterData;
               ddbPortInfo.DiagnosticItemTableStatistics = diagnosticDataTableStatistics;
               ddbPortInfo.DiagnosticItemParameterData = diagnosticBaseParameterData;
               ddbPortInfo.VirtualDataTableStatistics = virtualDataTableStatistics;
               ddbPortInfo.VirtualBaseParameterData = virtualBaseParameterData;
               ddbPortInfo.FileGroupElementData = fileGroupElementData;
               ddbPortInfo.VirtualFileGroupElementData = virtualFileGroupElementData;
               ddbPortInfo.DefaultLinksData = defaultLinksData;
               ddbPortInfo.RatingTableData = ratingTableData;
               ddbPortInfo.ConfigObjectData = configObjectData;
               ddbPortInfo.CompatibleDriversData = compatibleDriversData;
               ddbPortInfo.TypeSpecificSelectionLists = typeSpecificSelectionLists;
               ddbPortInfo.ProcessDisplayData = processDisplayData;
               ddbPortInfo.DlxData = dlxData;
               ddbPortInfo.MfgData = mfgData;

               // Stored with the indexer so a port parsed twice at once is overwritten instead of
               // throwing; the lock matches the lookup above and the clear in Close.
               lock(this)
               {
                  m_portsInfo[port] = ddbPortInfo;
               }

               // A cached result and a freshly parsed one are returned the same way, stamped with
               // the current UTC time.
               return new ResponseMessage<IDdbPortInfo>(ddbPortInfo, DateTime.UtcNow);
            }
         }
         catch(Exception ex)
         {
            // The using block has already disposed the port storage by the time this runs. The
            // exception is logged with the port and path and returned inside the response, and
            // nothing is cached.
            if (logger.IsErrorEnabled) logger.Error(string.Format("Error parsing port data for port {0} for: {1}", port, ConnectionPath), ex);
            return new ResponseMessage<IDdbPortInfo>(ex);
         }
      }      
   }
}
