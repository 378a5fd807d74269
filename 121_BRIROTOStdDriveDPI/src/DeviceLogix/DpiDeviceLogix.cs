using System;
using System.Data;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;

using log4net;

using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.DataModel.Storage;
using BRIROTO.DeviceLogix;
using BRIROTO.StdDrive.DPI.Comm;
using BRIROTO.StdDrive.DPI.Comm.DtmiOps;
using BRIROTO.StdDrive.DPI.Config;
using BRIROTO.StdDrive.DPI.DeviceInfo;
using BRIROTO.StdDrive.DPI.CipAccess;
using BRIROTO.StdDrive.DPI.Node;
using BRIROTO.StdDrive.DPI.ParameterLink;
using ElnoVan;
using BRIROTO.StdDrive.DPI.Properties;
using BRIROTO.Comm;
using BRIROTO.Comm.Message;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace BRIROTO.StdDrive.DPI.DeviceLogix
{
   #warning Do not remove the following comment. It is required for AutoString set to work correctly.
   // RESX:[resxFileName, "BRIROTO.StdDrive.DPI.Properties.Resources", no_touch_statics, fail_on_empty_maps]

   /// <summary>Module data that encapsulates the DPI Device Logix information.</summary>
   /// <threadsafety instance="true" static="false"/>
   public class DpiDeviceLogix : DpiModuleData,
                                 IDpiDeviceLogix, IConfigModuleData, IComparableModuleData, IDefinitionModuleData, IDpiExtraConfigLoadModuleData, IDeviceLogixClientInfo
   {
      #region Private members

      private static ILog logger = LogManager.GetLogger(typeof(DpiDeviceLogix));

      /// <summary>The IDpiDeviceLogix interface GUID.</summary>
      internal const string IDpiDeviceLogixGuid = "62B92289-CCF6-421F-9CAC-AA0C5B54645F";

      private DpiDlxProgress m_Progress;
      private DpiDlxClientSite m_clientSite;
      internal DeviceLogixPlugin m_DlxAccess;
      private DpiDlxEditorMessaging m_EditorMessaging;
      private IDpiCipAccess m_cipAccess;
      private bool isEditorLaunched = false;
      private bool isMyEditorLaunched = false;
      private bool m_forceDlxToUseOffline = false;
      private byte[] m_dlxHlpData;
      private byte[] m_defaultHlpData;
      private bool m_bManualOverrideForceEditorDrivenDownload = false;

      public byte[] DeviceLogixCapabilities { get; private set; }
      public bool Supported { get; private set; }
      internal bool MyEditorWasClosed { get; set; }

      #endregion

      public byte[] DefaultHlpData { get { return m_defaultHlpData; } }

      public DeviceLogixPlugin DeviceLogixPlugin { get { return m_DlxAccess; } }

      #region Constructors

      /// <summary>Constructs an <see cref="DpiDeviceLogix"/> instance.</summary>
      public DpiDeviceLogix() : base(new Guid(IDpiDeviceLogixGuid))
      {
         DeviceLogixCapabilities = null;
         DeviceLogixHlpData = null;
         isEditorLaunched = false;
         m_forceDlxToUseOffline = false;
         MyEditorWasClosed = false;
         m_defaultHlpData = null;
         isMyEditorLaunched = false;
      }

      #endregion Constructors

      #region CacheableObject implementation

      /// <summary>Creates a new instance of <see cref="DpiDeviceLogix"/>.</summary>
      /// <returns>A new instance of <see cref="DpiDeviceLogix"/>.</returns>
      protected override CacheableObject CloneWithoutData()
      {
         return new DpiDeviceLogix();
      }

      /// <summary>Overridden to dispose of the BRIROTO.DeviceLogix.DeviceLogixPlugin.</summary>
      /// <param name="disposing">Allow Dispose If is disposing.</param>
      protected override void Dispose(bool disposing)
      {
         // The plugin exists only when the device supports the feature, hence the null check.
         if (disposing && !object.ReferenceEquals(m_DlxAccess, null))
         {
            m_DlxAccess.Dispose();
         }
         // The base dispose runs after the plugin is disposed.
         base.Dispose(disposing); // do this before allowing the tables to be cleaned up, because certain classes may use these values up until they are being disposed.
      }

      protected override ResultInfo InitializeDpi(MelvizaModuleDataStore loadObject, XmlNode loadNode, ProgressTask progressTask, InitializeFrom canInitializeFrom, out InitializeFrom didInitializeFrom)
      {
         didInitializeFrom = InitializeFrom.None;

         progressTask.UpdateCompletion(0, BRIROTO.StdDrive.DPI.Properties.Resources.SettingupDeviceLogixInformation);
         try
         {
            DpiDeviceLogixDefinitionData dlxData = null;

            // An unsupported device leaves all helpers (progress, client site, plugin, messaging)
            // null; every member that uses them either checks Supported first or must not be
            // reached.
            Supported = EnumHelper.IsBitSetUInt64(this.DeviceInfo.ExtendedSupportBits.ConstantOptions, DpiProductExtendedSupportOptions.DeviceLogix);
            if (!Supported)
            {
               return ResultInfo.GetSuccessResult();
            }

            //
            // Look for special XML tags
            //
            foreach (XmlNode xmlNode in loadNode.ChildNodes)
            {
               if (xmlNode.Name == "ManualOverrideForceEditorDrivenDownload")
               {
                  m_bManualOverrideForceEditorDrivenDownload = true;
               }
            }

            m_Progress = new DpiDlxProgress(this);
            m_clientSite = new DpiDlxClientSite(this, m_Progress);
            m_cipAccess = Owner.Data_GetValue<IDpiCipAccess>();
            m_DlxAccess = new DeviceLogixPlugin(this);
            m_EditorMessaging = new DpiDlxEditorMessaging(this);
            m_EditorMessaging.Initialize(m_cipAccess);

            if (EnumHelper.IsBitSetUInt32(canInitializeFrom, InitializeFrom.Definition))
            {
               // Assumes the load object is a DpiDeviceLogixDefinitionData whenever Definition is
               // allowed; any other type gives null and throws on the next line.
               dlxData = loadObject as DpiDeviceLogixDefinitionData;
               DeviceLogixCapabilities = dlxData.dlxCapabilities;
               if (!object.ReferenceEquals(DeviceLogixCapabilities, null))
               {
                  didInitializeFrom |= InitializeFrom.Definition;
               }
            }

            // Can't block on important stuff during module initialization.
            // Skip this if we got data from the file above.
            //
            if (object.ReferenceEquals(DeviceLogixCapabilities, null) && EnumHelper.IsBitSetUInt32(canInitializeFrom, InitializeFrom.UploadCln))
            {
               var uploadResult = this.m_DlxAccess.UploadDeviceLogixCapabilities();
               if (!uploadResult.ResultInfo.IsSuccess)
               {
                  return uploadResult.ResultInfo;
               }

               DeviceLogixCapabilities = uploadResult.ResponseData;
               didInitializeFrom |= InitializeFrom.Definition | InitializeFrom.UploadCln;
            }

            // Skip this if we got data from the file above.
            //
            if (object.ReferenceEquals(DeviceLogixCapabilities, null) && Connection != null
                                                                      && Connection is IDdbFileConnection)
            {
               IDdbFileConnection connection = this.Connection as IDdbFileConnection;
               ResponseMessage<IDdbPortInfo> ddbPortResult = connection.ParseDdbPort(Port.Number);
               if (!ddbPortResult.ResultInfo.IsSuccess)
               {
                  return ddbPortResult.ResultInfo;
               }

               DeviceLogixCapabilities = ddbPortResult.ResponseData.DlxData.dlxCapabilities;
               didInitializeFrom |= InitializeFrom.Definition | InitializeFrom.UploadCln;
            }

            // The program fetched here becomes both the current program and the default, and the
            // defaults are later compared against it; nothing is fetched without capabilities.
            if (!object.ReferenceEquals(DeviceLogixCapabilities, null))
            {
               ResponseMessage<byte[]> hlpResult = m_DlxAccess.GetDeviceLogixHlpData(false);
               if (hlpResult.ResultInfo.IsSuccess)
               {
                  DeviceLogixHlpData = hlpResult.ResponseData;
                  m_defaultHlpData = hlpResult.ResponseData;
               }
            }

            return ResultInfo.GetSuccessResult();
         }
         finally
         {
            // Progress is always completed, including on early returns and exceptions.
            progressTask.UpdateCompletion(1, string.Empty);
         }
      }



      #endregion CacheableObject implementation

      #region IDefinitionModuleData implementation

      /// <summary>Give this a somewhat high priority for the definition load since all the other modules uploading things is probably better.</summary>
      public uint DefinitionLoadRatio { get { return 5; } }

      /// <summary>Gets a new IDefinitionData object that has the DeviceLogix definition data.</summary>
      /// <returns>A new DpiDeviceLogixDefinitionData object.</returns>
      public MelvizaModuleDataStore GetNewDefinitionObj()
      {
         return new DpiDeviceLogixDefinitionData();
      }

      /// <summary>Gets information about the current item to be saved.</summary>
      /// <returns>The data stored inside a DpiDeviceLogixDefinitionData object.</returns>
      public MelvizaModuleDataStore SaveDefinitionData()
      {
         return new DpiDeviceLogixDefinitionData
                {
                   dlxCapabilities = this.DeviceLogixCapabilities,
                };
      }

      #endregion IDefinitionModuleData implementation

      #region IEventSource Implementation

      public override CanWorkResult CanRead()
      {
         if (!object.ReferenceEquals(this.Owner, null) && 
             !object.ReferenceEquals(this.Owner.Data_GetValue<IDpiCipAccess>(), null))
            return this.Owner.Data_GetValue<IDpiCipAccess>().CanRead();
         return base.CanRead();
      }

      public override CanWorkResult CanWrite()
      {
         CanWorkResult result;
         if (!object.ReferenceEquals(this.Owner, null) &&
             !object.ReferenceEquals(this.Owner.Data_GetValue<IDpiCipAccess>(), null))
            result = this.Owner.Data_GetValue<IDpiCipAccess>().CanWrite();
         else
            result = base.CanWrite();

         // Even when communication allows writes, an unsupported device is limited to internal
         // writes.
         if (result.CanWork == CanWork.Yes && !Supported)
            result = CanWorkResult.InternalOnly;
         
         return result;
      }

      #endregion IEventSource Implementation

      #region IConfigModuleData implementation

      public MelvizaModuleDataStore GetNewConfigObj()
      {
         return new DpiDeviceLogixConfigurationData();
      }


      public void LoadConfigData(MelvizaModuleDataStore loadObject, LoadConfigOptions options)
      {
         DpiDeviceLogixConfigurationData configData = (DpiDeviceLogixConfigurationData)loadObject;

         // A config with no program keeps the current one instead of clearing it.
         if (configData.dlxHlpData.IsNotNull())
         {
            DeviceLogixHlpData = configData.dlxHlpData;
         }
      }

      /// <summary>Save the current value of DpiDeviceLogix. Save config is called by SavePartnerDataToProject, which is called when the device is downloaded to the controller.</summary>
      public MelvizaModuleDataStore SaveConfigData()
      {
         return this.SaveConfigData(SaveConfigOptions.None); 
      }

      public MelvizaModuleDataStore SaveConfigData(SaveConfigOptions options)
      {
         return new DpiDeviceLogixConfigurationData
                {
                   dlxHlpData = DeviceLogixHlpData,
                };
      }

      void IConfigModuleData.PushConfigDataToBaseCache(LoadConfigOptions options)
      {
         base.PushConfigDataToBaseCache(options);
      }

      void IConfigModuleData.ResetConfigDataFromBaseCache(LoadConfigOptions options)
      {
         base.ResetConfigDataFromBaseCache(options);
      }

      #endregion IConfigModuleData implementation

      #region IDeviceLogixClientInfo Implementation

      #region Low-level Helper methods

      /// <summary>
      /// Starts the Editor app and returns
      /// </summary>
      /// <param name="guiThread">ThreadInvoker for the progress dialog thread - needed for modality reasons</param>
      /// <param name="callback">async callback</param>
      public void LaunchDeviceLogixEditor(ThreadInvoker guiThread, Response callback)
      {
         // The editor's progress dialog needs the GUI thread so it can be modal to the right
         // window.
         m_Progress.GuiThread = guiThread;
         this.isMyEditorLaunched = true;
         m_DlxAccess.LaunchDeviceLogixEditor(callback);
      }
      #endregion

      /// <summary>
      /// Returns if the Editor been launched - it doesn't indicate if the Editor was launched by us or
      ///                                       if the we are notified that Editor was launched by an 
      ///                                       external application running on the same machine.
      /// </summary>
      public bool EditorLaunched
      {
         [DebuggerStepThrough]
         get { return this.isEditorLaunched; }
         internal set
         {

            //
            // event subscribers have to be notified outside the lock
            //
            lock (this)
            {
               if (!value)
               {
                  this.isMyEditorLaunched = false;
               }

               // Setting the same value again returns before the event, so subscribers see only
               // real transitions.
               if (this.isEditorLaunched == value)
               {
                  return;
               }

               this.isEditorLaunched = value;
            }
            // Raised outside the lock so handlers that call back into this object cannot deadlock
            // on it.
            m_editorOpenEvent.Invoke(this, new DeviceLogixOpenEventArgs(value));

            // If this is an editor close event and we had launched the editor,
            // we need to upload the latest HLP from the editor for us to update
            // the memory snapshot on close.
            if (this.MyEditorWasClosed)
            {
               this.MyEditorWasClosed = false;
               ThreadInvoker.BeginInvoke(new Action<bool>(GetLatestHlpFromEditor), false);
            }
         }
      }

      /// <summary>
      /// The argument is ignored; the fetch always passes false to the plugin. On failure the
      /// previous program is kept.
      /// </summary>
      void GetLatestHlpFromEditor(bool bDoUpload)
      {
         ResponseMessage<byte[]> hlpData = this.m_DlxAccess.GetDeviceLogixHlpData(false);
         if (hlpData.ResultInfo.IsSuccess)
         {
            this.DeviceLogixHlpData = hlpData.ResponseData;
         }
      }

      /// <summary>
      /// Closes the external Device Logix editor based on its handle, if editor is running.
      /// </summary>
      public ResultInfo CloseDeviceLogixEditor()
      {
         // Only an editor started from here is closed; an editor launched by another application
         // is left running.
         if (this.isMyEditorLaunched)
         {
            return m_DlxAccess.CloseDeviceLogixEditor();
         }
         return ResultInfo.GetSuccessResult();
      }

      /// <summary>
      /// Returns the isMyEditorLaunched private member - resetting it is handled
      ///                                                 in the EditorLaunched property
      /// </summary>
      public bool IsMyEditorLaunched
      {
         get { return this.isMyEditorLaunched; }
      }

      /// <summary>
      /// Compares the version of the editor opened from the no.file's directory to version we have
      /// </summary>
      public bool VerifyEditorConfiguration()
      {
         // When the editor was not started from here there is nothing to check, so it passes.
         if (!this.isMyEditorLaunched)
         {
            return true;
         }

         ResponseMessage<bool> verifyResult = this.m_DlxAccess.VerifyEditorConfiguration();
         if (!verifyResult.ResultInfo.IsSuccess)
         {
            return true; // Dlx has its own verification - this is considered bad, but we continue
         }

         return verifyResult.ResponseData;
      }


      #region Interface elements to be implemented by Device Logix Editor

      /// <summary>
      /// Called by the Editor to get access to CipAccess Upload/Download
      /// </summary>
      public IExmCipComms CommAccess
      {
         get
         {
            if (this.m_EditorMessaging != null)
            {
               return m_EditorMessaging;
            }

            return null;
         }
      }

      /// <summary>
      /// Called by the Editor for User interaction, message box display and editor's visibility
      /// </summary>
      public IDlxMelvizaClientSite ClientSite
      {
         get
         {
            return this.m_clientSite;
         }
      }

      /// <summary>
      /// Called by the Editor's Progress dlg to display progress on the Upload/Download
      /// </summary>
      public IDlxProgressDlg ProgressDialog
      {
         get
         {
            return this.m_Progress;
         }
      }

      /// <summary>
      /// Called by the Editor to check online/offline state
      /// </summary>
      public bool IsOnline
      {
         get
         {
            // Forced offline while padded data or a comparison is built, so the editor uses local
            // binary data.
            if (m_forceDlxToUseOffline)
               return false;
            return this.Connection.IsOnline;
         }
      }

      /// <summary>
      /// Called by the Editor to get the  Device logix hlp file
      /// </summary>
      public byte[] DeviceLogixHlpData
      {
         get
         {
            // Null falls back to the default program, so clearing the current program (for example
            // in ResetInternalValues) shows the defaults instead of nothing.
            if (this.m_dlxHlpData == null)
            {
               return this.m_defaultHlpData;
            }

            return m_dlxHlpData;
         }
         private set
         {
            this.m_dlxHlpData = value;
         }
      }

      /// <summary>
      /// Called by the Editor to set the dlx module in a running state
      /// </summary>
      public void SetEditorLaunchedState(bool isEditorLaunched)
      {
         this.EditorLaunched = isEditorLaunched;
      }

      /// <summary>
      /// Called by the Editor to determine if writes are allowed - drive always blocks writes
      /// during allow test injection
      /// </summary>
      public bool AllowWrites
      {
         get
         {
            // Offline editing is always writable; online, writes follow the node's last-read
            // write-enable state.
            if (!this.Connection.IsOnline)
               return true;

            return this.Node.WriteEnabled.LastRead.Value_Data.CanWrite;
         }
      }

      /// <summary>
      /// Notifies the Editor when it's being turned off or on
      /// </summary>
      private ElnoVan.WeakEvent<DeviceLogixOpenEventArgs> m_editorOpenEvent = new ElnoVan.WeakEvent<DeviceLogixOpenEventArgs>();
      public event EventHandler<DeviceLogixOpenEventArgs> EditorOpenChanged
      {
         [DebuggerStepThrough]
         add { m_editorOpenEvent.Add(value); }
         [DebuggerStepThrough]
         remove { m_editorOpenEvent.Remove(value); }
      }

      #endregion Interface elements to be implemented by Device Logix Editor

      #endregion IDeviceLogixClientInfo Implementation

      #region IDpiExtraConfigLoadModuleData Implementation

      /// <summary>
      /// No-op: the program is uploaded only through UploadExtraConfigData.
      /// </summary>
      public ResultInfo SetDataFromUpload(bool resetToDefaultByDefault, DpiConfigParsedData data)
      {
         // This class has no support for a config load and apply the
         // data - that is fully handled by 
         //    GetUploadExtraConfigLoadRatio\UploadExtraConfigData
         //
         return ResultInfo.GetSuccessResult();
      }

      /// <summary>
      /// Zero ratios: this module adds no time to regular config or non-config loads.
      /// </summary>
      public uint UploadConfigLoadRatio
      {
         [DebuggerStepThrough]
         get { return 0; }
      }
      public uint NonConfigLoadRatio
      {
         [DebuggerStepThrough]
         get { return 0; }
      }

      public ResultInfo UploadPiecemeal(LongTaskData taskData, DpiUploadDataOptions options, MessagePriority priority)
      {
         // This class has no support for a config load and apply the
         // data - that is fully handled by 
         //    GetUploadExtraConfigLoadRatio\UploadExtraConfigData
         //
         return ResultInfo.GetSuccessResult();
      }

      public List<DpiConfigDataPiece> GetDownloadData(DpiConfigParsedData requiredData, bool includeDefaultData)
      {
         // We don't add any dlx specific things if we don't support dlx
         //
         if (!Supported)
         {
            return null;
         }

         // With the manual override, nothing is added to the config message stream;
         // DownloadExtraConfigData sends the program through the editor instead.
         if (m_bManualOverrideForceEditorDrivenDownload)
         {
            return null;
         }

         //
         // Are we downloading this in the XML as well (for a verify at present)
         //
         IDpiDeviceInfoClass di;
         // When the device info asks for the program as individual messages in the XML, the
         // editor-driven path in DownloadExtraConfigData handles it, so no pieces are built here.
         // This test must stay in step with DownloadExtraConfigLoadRatio and
         // DownloadExtraConfigData.
         if (this.Node.PrimaryModule.Data_TryGetValue<IDpiDeviceInfoClass>(out di) &&
             EnumHelper.IsBitSetUInt32 (di.DownloadXmlOptions, DpiXmlLoadOptions.DlxInIndividualMessages_DlxModule))
         {
            return null;
         }

         //
         // Force the plugin to use the offline\binary data
         //
         m_forceDlxToUseOffline = true;
         ResponseMessage<byte[]> result = this.m_DlxAccess.GetPaddedConfigData();
         m_forceDlxToUseOffline = false;

         //
         // Helpful log, we only log a failure, this is not a great failure mode and we
         // can fix it with more errors if it gets reported.
         //
         if (!result.ResultInfo.IsSuccess)
         {
            if (logger.IsErrorEnabled)
            {
               logger.Error("GetPaddedConfigData returned an error. ResultInfo Error Message: " + result.ResultInfo.ErrorMessage.Message);
            }
            return null;
         }


         //
         // Convert the big blob of data into downloaded\CIP messages
         //
         ResponseMessage<List<CipAccessCipMessage>> msgs = GetCipMessagesFromPaddedConfig(result.ResponseData);
         if (!msgs.ResultInfo.IsSuccess)
         {
            if (logger.IsErrorEnabled)
            {
               logger.Error("Failed to parse the padded config data into CIP messages. ResultInfo Error Message: " + msgs.ResultInfo.ErrorMessage.Message);
            }
            return null;
         }

         List<DpiConfigDataPiece> configDataPieces = new List<DpiConfigDataPiece>();
         
         // The port is cast to a byte and raised to at least 1, so a zero or negative connected
         // port never reaches the translator.
         byte portNumber = (byte) Node.ConnectedPortNumber;
         if (portNumber < 1)
            portNumber = 1; // This module data won't go offline

         // Index counts source CIP messages, not wrapped DPI messages, so every DPI fragment of
         // one CIP message shares the same progress and error number.
         int index = 1;
         foreach (CipAccessCipMessage csm in msgs.ResponseData)
         {
            List<DpiMessage> cipMsgs;

            // 57 is passed through unchanged as in the existing call; each CIP message may become
            // several DPI messages.
            cipMsgs = DpiCipAccessDpiTranslator.GetDpiWrappedCipMessages(Port.Number,
                                                                               IsVirtualDevice, // is virualnode
                                                                               portNumber,
                                                                               csm,
                                                                               57,
                                                                               MessagePriority.Normal);


            foreach (DpiMessage msg in cipMsgs)
            {
               var configDataPiece = new DpiConfigDataPiece((DpiConfigId)msg,
                                                            msg.ServiceData,
                                                            string.Format(BRIROTO.StdDrive.DPI.Properties.Resources.DownloadingDeviceLogixProgram, index.ToString()),
                                                            string.Format(BRIROTO.StdDrive.DPI.Properties.Resources.CantWriteDeviceLogixProgram_Header, index.ToString()));

               // Each piece gets the callback so CIP-level errors embedded in an otherwise
               // successful DPI reply are still reported.
               configDataPiece.WriteCallback = ConfigWriteCallback;

               configDataPieces.Add(configDataPiece);
            }
            index++;
         }


         return configDataPieces;
      }

      private ResultInfo DoEditorDrivenUpload(LongTaskData taskData)
      {
         // Using a file, make sure we got back the hlp data from the file,
         // otherwise we have to go online and use the DlxEditor (while dealing with what the
         // user wants to upload).
         //
         if (this.Connection is IDnoFileConnection)
         {
            IDnoFileConnection dnoFileConn = this.Connection as IDnoFileConnection;
            ResponseMessage<IDnoPortInfo> dnoPortResult = dnoFileConn.ParseDnoPort(Port.Number);
            if (dnoPortResult.ResultInfo.IsSuccess)
            {
               DeviceLogixHlpData = dnoPortResult.ResponseData.DlxData.dlxHlpData;
            }

            return dnoPortResult.ResultInfo;
         }
         else if (this.Connection is ICsfFileConnection)
         {
            ICsfFileConnection csfFileConn = this.Connection as ICsfFileConnection;

            ResponseMessage<ICsfPortInfo> csfPortResult = csfFileConn.ParseCsfPort(Port.Number);
            if (csfPortResult.ResultInfo.IsSuccess)
            {
               DeviceLogixHlpData = csfPortResult.ResponseData.VirtualDualInfo.DeviceLogixHlpData;
            }

            return csfPortResult.ResultInfo;
         }
         else
         {
            // Only the online path goes through the editor (true requests an upload), with
            // progress routed to the caller's task for its duration.
            m_Progress.TaskData = taskData;

            ResponseMessage<byte[]> hlpResult = this.m_DlxAccess.GetDeviceLogixHlpData(true);
            if (hlpResult.ResultInfo.IsSuccess)
            {
               DeviceLogixHlpData = hlpResult.ResponseData;
            }

            m_Progress.TaskData = null;

            return hlpResult.ResultInfo;
         }
      }


      /// <summary>
      /// Return the timeout ratio for performing an upload of data against the load
      /// </summary>
      /// <param name="taskData"></param>
      /// <param name="priority"></param>
      public ResponseMessage<uint> GetUploadExtraConfigLoadRatio(LongTaskData taskData, MessagePriority priority)
      {
         // 250 is the upload weight when supported; 0 makes this module take no share of the
         // upload time.
         return new ResponseMessage<uint>(Supported ? 250u : 0u, DateTime.UtcNow);
      }

      public uint DownloadExtraConfigLoadRatio
      {
         get
         {
            if (!Supported)
            {
               return 0;
            }

            // Must return a non-zero ratio exactly when DownloadExtraConfigData will do an
            // editor-driven download, and 0 when GetDownloadData supplies the pieces instead.
            if (m_bManualOverrideForceEditorDrivenDownload)
            {
               return 250;
            }

            //
            // Are we downloading this in the XML as well (for a verify at present)
            //
            if (Node.PrimaryModule.Data_TryGetValue<IDpiDeviceInfoClass>(out IDpiDeviceInfoClass di) &&
                EnumHelper.IsBitSetUInt32(di.DownloadXmlOptions, DpiXmlLoadOptions.DlxInIndividualMessages_DlxModule))
            {
               return 250;
            }

            return 0;
         }
      }

      /// <summary>
      /// Implemented here to use the Editor + CipAccess to upload the Device Logix data
      /// </summary>
      public ResultInfo UploadExtraConfigData(DpiConfigParsedData configData, LongTaskData taskData, MessagePriority priority)
      {
         ResultInfo result = ResultInfo.GetSuccessResult();
         if (!Supported)
         {
            return result;
         }

         // Supported devices always go through the editor or file path; nothing else is uploaded
         // here.
         result = DoEditorDrivenUpload(taskData);

         return result;
      }

      public ResultInfo DownloadExtraConfigData(LongTaskData taskData, MessagePriority priority)
      {
         ResultInfo result = ResultInfo.GetSuccessResult();

         // Offline connections skip the download entirely and report success; the program is
         // downloaded only when a device is connected.
         if (Supported && this.Connection.IsOnline)
         {
            //
            // Are we downloading this in the XML as well (for a verify at present)
            //
            if (this.m_bManualOverrideForceEditorDrivenDownload ||
                this.Node.PrimaryModule.Data_TryGetValue<IDpiDeviceInfoClass>(out IDpiDeviceInfoClass di) &&
                EnumHelper.IsBitSetUInt32(di.DownloadXmlOptions, DpiXmlLoadOptions.DlxInIndividualMessages_DlxModule))
            {
               // The progress object gets the task only while the editor runs, so editor progress
               // is routed to this task and to no other.
               this.m_Progress.TaskData = taskData;
               result = this.m_DlxAccess.DownloadDeviceLogixHlpData(this.DeviceLogixHlpData);
               this.m_Progress.TaskData = null;
            }
         }
         return result;
      }

      private ResultInfo ConfigWriteCallback(DpiConfigDataPiece configDataPiece, OnlineResponseMessage onlineResponse)
      {
         int offset = 0;
         // Interprets the DPI-level status first; a failure there is reported under this piece's
         // write-error header instead of the generic one.
         ResponseMessage response = DpiCommTranslator.InterpretBaseDpi<bool>(onlineResponse, null, 0, ref offset, this.Connection);
         if (!response.ResultInfo.IsSuccess)
         {
            response.ResultInfo.ErrorMessage.Header = configDataPiece.WriteErrorHeader;
            return response.ResultInfo;
         }

         // A response that ends right after the base DPI status carries no extended status, and
         // that counts as success.
         if (onlineResponse.ResponseData.Length < offset + 2)
         {
            return response.ResultInfo;  // Not an error, success, no error data
         }
         // Extra comm Status from the target
         ushort code = BitConverter.ToUInt16(onlineResponse.ResponseData, offset);
         offset += 2;

         // Parse the CIP messages error codes from the response - we interpret the error message
         // data here instead of the editor\dnp-plugin to avoid serializing the DNP data into
         // that proj (where it'll be garbage upon loading the device on another machine)
         //
         int remainingBytes = onlineResponse.ResponseData.Length - offset;
         byte[] addCodeSizeAndCont = new byte[remainingBytes];
         Array.Copy(onlineResponse.ResponseData, offset, addCodeSizeAndCont, 0, remainingBytes);
         MessageResponseData msgResp = DpiDlxEditorMessaging.GenerateMessageResponse(0, addCodeSizeAndCont);
         // 0xFFFF in both the general and additional codes is treated as "no CIP error"; any other
         // value fails this piece with the piece's own write header.
         if (msgResp.CipGenErrCode != 0xFFFF || msgResp.CipAddErrCode != 0xFFFF)
         {
            return new ResultInfo(new ResultInfoErrorText(configDataPiece.WriteErrorHeader,
                                                          string.Format(BRIROTO.StdDrive.DPI.Properties.Resources.DeviceLogixDownloadCipError,
                                                                        string.Format("0x{0:X}", msgResp.CipGenErrCode), 
                                                                        string.Format("0x{0:X}", msgResp.CipAddErrCode))));
         }

         return ResultInfo.GetSuccessResult();
      }

      ResponseMessage<List<CipAccessCipMessage>> GetCipMessagesFromPaddedConfig(byte[] fullData)
      {
         //
         // Just wrap any errors that are hit with one single error message, the exception is empty data - we return our
         // own error that helps the user figure out what went wrong with this data.
         //
         if (fullData.Length == 0)
         {
            return new ResponseMessage<List<CipAccessCipMessage>>(new ResultInfo(new ResultInfoErrorText(BRIROTO.StdDrive.DPI.Properties.Resources.InvalidDeviceLogixProgramData,
                                                                                                          BRIROTO.StdDrive.DPI.Properties.Resources.NoDataWasReturnedFromTheEditor)));
         }

         int i = 0;
         bool formatError = false;
         List<CipAccessCipMessage> messages = new List<CipAccessCipMessage>();

         // Parses the editor's padded blob as a sequence of records: service (1 byte), path size
         // in words (1 byte), path (size * 2 bytes), data size (2 bytes, little-endian per
         // BitConverter on Windows), data. For example, bytes 0x10, 0x02, four path bytes, 0x03
         // 0x00 and three data bytes form one 11-byte record.
         while(i < fullData.Length)
         {
            CipAccessCipMessage Csm = new CipAccessCipMessage();

            //
            // CipService has a byte
            //
            if (fullData.Length - i < (1 + 1))
            {
               formatError = true;
               break;
            }
            Csm.CipService = fullData[i++];

            //
            // CipRequestPathSize has a byte
            //
            Csm.CipRequestPathSize = fullData[i++];

            //
            // CipRequestPath has (CipRequestPathSize * 2) bytes
            //
            int length = Csm.CipRequestPathSize * 2;
            // The "+ 2" also guarantees the data-size field is present before BitConverter reads
            // it at the new offset.
            if (fullData.Length < i + length + 2)
            {
               formatError = true;
               break;
            }

            Csm.CipRequestPath = new byte[length];
            Array.Copy(fullData, i, Csm.CipRequestPath, 0, length);
            i += length;

            //
            // CipServiceDataSize has ushort(2 bytes)
            //
            ushort dataSize = BitConverter.ToUInt16(fullData, i);
            i += 2;

            // A declared data size longer than what remains stops parsing; any records already
            // collected are discarded because formatError wins.
            if (fullData.Length < i + dataSize)
            {
               formatError = true;
               break;
            }

            //
            // CipServiceData has (dataSize) bytes
            //
            Csm.CipServiceData = new byte[dataSize];
            Array.Copy(fullData, i, Csm.CipServiceData , 0, dataSize);
            i += dataSize;

            messages.Add(Csm);
         }

         // Any truncated record fails the whole conversion, so a partial program is never turned
         // into download messages.
         if (formatError)
         {
            return new ResponseMessage<List<CipAccessCipMessage>>(new ResultInfo(new ResultInfoErrorText(BRIROTO.StdDrive.DPI.Properties.Resources.InvalidDeviceLogixProgramData,
                                                                                                          BRIROTO.StdDrive.DPI.Properties.Resources.InvalidDataFormatReturned)));
         }

         return new ResponseMessage<List<CipAccessCipMessage>>(messages, DateTime.UtcNow);
      }

      #endregion

      #region ICacheCleanup Implementation

      /// <summary>
      /// Clears only the current program; the default program is kept and the getter falls back to
      /// it.
      /// </summary>
      public void ResetInternalValues(DateTime utcTimeStamp)
      {
         DeviceLogixHlpData = null;
      }
      #endregion ICacheCleanup Implementation

      #region IComparableModuleData Implementation

      public bool CanCompare
      {
         get
         {
            return true;
         }
      }

      public DataSet CompareToDefaults()
      {
         DataSet compareData = new DataSet(BRIROTO.StdDrive.DPI.Properties.Resources.DeviceLogix);

         if (!this.Supported)
         {
            return compareData;
         }

         ModuleDataTable changeItemTable = new ModuleDataTable(BRIROTO.StdDrive.DPI.Properties.Resources.DeviceLogix, CompareTableType.Default);
         changeItemTable.Columns.Add(BRIROTO.StdDrive.DPI.Properties.Resources.Category);
         changeItemTable.Columns.Add(BRIROTO.StdDrive.DPI.Properties.Resources.CompareResult);

         // With our editor open, the stored program may be stale, so no comparison is attempted
         // and an explanatory row is returned instead.
         if (this.isMyEditorLaunched)
         {
            changeItemTable.Rows.Add(BRIROTO.StdDrive.DPI.Properties.Resources.DeviceLogix, BRIROTO.StdDrive.DPI.Properties.Resources.DlxCannotCompareWhileEditorOpen_Message);
            compareData.Tables.Add(changeItemTable);
            return compareData;
         }
         
         // Compare against the default hlp data first
         ResponseMessage<CompareResult> cr = this.CompareToTarget(this.m_defaultHlpData);
         if (!cr.ResultInfo.IsSuccess)
         {
            // might not have defaults, use the default hlp if it exists to check to the online comparison

            ResponseMessage<bool> defaultCompare = this.m_DlxAccess.CompareToDefault();
            if (defaultCompare.ResultInfo.IsSuccess)
            {
               changeItemTable.Rows.Add( BRIROTO.StdDrive.DPI.Properties.Resources.DeviceLogix, defaultCompare.ResponseData ? BRIROTO.StdDrive.DPI.Properties.Resources.DlxCompareToDefaultsMatch_Message : BRIROTO.StdDrive.DPI.Properties.Resources.DlxCompareToDefaultsMismatch_Message);
            }
            else
            {
               changeItemTable.Rows.Add(BRIROTO.StdDrive.DPI.Properties.Resources.DeviceLogix, BRIROTO.StdDrive.DPI.Properties.Resources.DlxCompareToDefaultsError_Message);
            }

            compareData.Tables.Add(changeItemTable);
            return compareData;
         }
         CompareResult compResult = cr.ResponseData;

         // A 0 flag means different; any other value means same.
         changeItemTable.Rows.Add(BRIROTO.StdDrive.DPI.Properties.Resources.Value, compResult.isValueSame == 0 ? BRIROTO.StdDrive.DPI.Properties.Resources.Different : BRIROTO.StdDrive.DPI.Properties.Resources.Same);
         changeItemTable.Rows.Add(BRIROTO.StdDrive.DPI.Properties.Resources.Logic, compResult.isLogicSame == 0 ? BRIROTO.StdDrive.DPI.Properties.Resources.Different : BRIROTO.StdDrive.DPI.Properties.Resources.Same);
         changeItemTable.Rows.Add(BRIROTO.StdDrive.DPI.Properties.Resources.ScreenFormat, compResult.isScreenFormatSame == 0 ? BRIROTO.StdDrive.DPI.Properties.Resources.Different : BRIROTO.StdDrive.DPI.Properties.Resources.Same);

         compareData.Tables.Add(changeItemTable);

         return compareData;
      }

      public DataSet Compare(Module target)
      {
         DataSet compareData = new DataSet(BRIROTO.StdDrive.DPI.Properties.Resources.DeviceLogix);

         if (!this.Supported)
            return compareData;

         bool hasTarget = !object.ReferenceEquals(target, null);

         ModuleDataTable changeItemTable = new ModuleDataTable(BRIROTO.StdDrive.DPI.Properties.Resources.DeviceLogix, CompareTableType.Difference);
         changeItemTable.Columns.Add(BRIROTO.StdDrive.DPI.Properties.Resources.Category);
         changeItemTable.Columns.Add(BRIROTO.StdDrive.DPI.Properties.Resources.CompareResult);

         if (hasTarget)
         {
            IDpiDeviceLogix targetDlx;
            if (!target.Data_TryGetValue<IDpiDeviceLogix>(out targetDlx))
            {
               // A target without this module yields an empty DataSet with no table.
               return compareData; // not sure if this should be considered an error. Emit no data.
            }

            if (this.isMyEditorLaunched)
            {
               changeItemTable.Rows.Add(BRIROTO.StdDrive.DPI.Properties.Resources.DeviceLogix, BRIROTO.StdDrive.DPI.Properties.Resources.DlxCannotCompareWhileEditorOpen_Message);
               compareData.Tables.Add(changeItemTable);
               return compareData;
            }

            byte[] targetHlp = targetDlx.DeviceLogixHlpData;
            ResponseMessage<CompareResult> cr = this.CompareToTarget(targetHlp);
            if (!cr.ResultInfo.IsSuccess)
            {
               // A failed comparison against the target also yields an empty DataSet, so the
               // failure is not reported.
               return compareData;
            }
            CompareResult compResult = cr.ResponseData;

            changeItemTable.Rows.Add(BRIROTO.StdDrive.DPI.Properties.Resources.Value, compResult.isValueSame == 0 ? BRIROTO.StdDrive.DPI.Properties.Resources.Different : BRIROTO.StdDrive.DPI.Properties.Resources.Same);
            changeItemTable.Rows.Add(BRIROTO.StdDrive.DPI.Properties.Resources.Logic, compResult.isLogicSame == 0 ? BRIROTO.StdDrive.DPI.Properties.Resources.Different : BRIROTO.StdDrive.DPI.Properties.Resources.Same);
            changeItemTable.Rows.Add(BRIROTO.StdDrive.DPI.Properties.Resources.ScreenFormat, compResult.isScreenFormatSame == 0 ? BRIROTO.StdDrive.DPI.Properties.Resources.Different : BRIROTO.StdDrive.DPI.Properties.Resources.Same);
         }

         compareData.Tables.Add(changeItemTable);

         return compareData;
      }
      #endregion IComparableModuleData Implementation

      #region Helper Methods

      private ResponseMessage<CompareResult> CompareToTarget(byte[] targetProgram)
      {
         CompareResult result;
         result = new CompareResult();

         // When either side is missing, both missing counts as identical in all three categories
         // and only one missing counts as different in all three; the plugin is not called.
         if (object.ReferenceEquals(targetProgram, null) ||
             object.ReferenceEquals(DeviceLogixHlpData, null))
         {
            if (object.ReferenceEquals(targetProgram, null) &&
                object.ReferenceEquals(DeviceLogixHlpData, null))
            {
               result.isLogicSame = 1;
               result.isScreenFormatSame = 1;
               result.isValueSame = 1;
            }
            else
            {
               result.isLogicSame = 0;
               result.isScreenFormatSame = 0;
               result.isValueSame = 0;
            }
         }
         else
         {
            // Same offline forcing as for the download data: the comparison must use the binary
            // data held here, not live device data.
            m_forceDlxToUseOffline = true;
            ResponseMessage<CompareResult> cr = this.m_DlxAccess.CompareToTarget(targetProgram);

            m_forceDlxToUseOffline = false;
            if (!cr.ResultInfo.IsSuccess)
            {
               return new ResponseMessage<CompareResult>(cr);
            }

            result = cr.ResponseData;
         }

         return new ResponseMessage<CompareResult>(result, DateTime.UtcNow);

      }
      #endregion
   }
}
