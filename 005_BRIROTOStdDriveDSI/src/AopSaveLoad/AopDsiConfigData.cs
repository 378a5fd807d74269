using System.Collections.Generic;
using System.Linq;
using BRIROTO.BasicObjects;
using BRIROTO.Comm.Message;
using BRIROTO.DataModel;
using BRIROTO.DataModel.Storage;
using BRIROTO.StdDrive.DPI;
using BRIROTO.StdDrive.DPI.Config;
using ElnoVan;
namespace BRIROTO.StdDrive.DSI.AopSaveLoad
{
    /// <summary>
    /// Provides calls to interpret 500.DSI.Config and 500.DSI.Direct messages from PC to PD.
    /// </summary>
    public class AopDsiConfigData
    {
        /// <summary>
        /// Port we are connected to. Not used for loading data to OAI format.
        /// </summary>
        public byte ConnectedPort { get; set; }
        /// <summary>
        /// Primary Port. Not used for loading data to OAI format.
        /// </summary>
        public byte PrimaryPort { get; set; }
        /// <summary>
        /// Dpi Configuration Messages.
        /// </summary>
        public Dictionary<byte, AopDsiPortData> PortConfigData { get; private set; }
        /// <summary>
        /// Constructs an empty Object.
        /// </summary>
        public AopDsiConfigData()
        {
            PortConfigData = new Dictionary<byte, AopDsiPortData>();
        }
    }

    /// <summary>
    /// Port configuration data for DSI.
    /// </summary>
    public class AopDsiPortData
    {
        /// <summary>
        /// DsiId
        /// </summary>
        public DsiId ID { get; set; }
        /// <summary>
        /// Provides generic interface for DSI and DPI objects.
        /// </summary>
        public IDsiDeviceInfo DeviceInfo { get; private set; }
        /// <summary>
        /// Contains messages holding DSI configuration data.
        /// </summary>
        public List<OnlineMessage> ConfigurationMessages { get; private set; }
        /// <summary>
        /// Help data for DeviceLogix introduced in Version 3.003 of the DPI communication protocol.
        /// When none is used this provides a null object.
        /// </summary>
        public byte[] DeviceLogixHlpData { get; set; }
        /// <summary>
        /// Constructs an empty Object.
        /// </summary>
        public AopDsiPortData()
        {
            ConfigurationMessages = new List<OnlineMessage>();
        }
        /// <summary>
        /// Loads data from the Modules Data objects.
        /// </summary>
        /// <param name="loadFrom">Module with the relevant data objects which this object is loaded from.</param>
        public void LoadData(Module loadFrom)
        {
            ConfigurationMessages.Clear();
            // Clearing first keeps messages from an earlier load out of this list.
            ID = (DsiId)loadFrom.ModuleID;
            DeviceInfo = loadFrom.Data_GetValue<IDsiDeviceInfo>();
            DeviceLogixHlpData = null;
            byte port = DeviceInfo.Port;
            // The reset-to-defaults message goes first so the device starts from defaults before
            // the saved values are written over them.
            ConfigurationMessages.Add(DsiDeviceInfoDpiTranslator.GetResetToDefaults(port, MessagePriority.Normal));

            List<IDsiConfigModuleData> saveObjects;
            loadFrom.Data_GetAllOfInterface(out saveObjects);

            foreach (IDsiConfigModuleData moduleData in saveObjects)
            {
                // Only stores that can express themselves as DPI messages are kept; any other
                // store type gives null and is skipped.
                IModuleDataStoreDpiMessages modStore = moduleData.SaveConfigData(SaveConfigOptions.DefaultValues) as IModuleDataStoreDpiMessages;

                if (modStore.IsNotNull())
                {
                    // Messages are appended in the order the module data objects are returned,
                    // after the reset message.
                    ConfigurationMessages.AddRange(modStore.Save(moduleData, false));
                }
            }
        }
        /// <summary>
        /// Loads the data of this object into the module data.
        /// </summary>
        /// <param name="saveTo">Module with the relevant data objects for saving.</param>
        public void SaveData(Module saveTo)
        {
            List<IDsiConfigModuleData> loadObjects;
            saveTo.Data_GetAllOfInterface(out loadObjects);
            IModuleDataStoreDpiMessages modStore;
            List<DpiMessage> dpiMessages = new List<DpiMessage>();
            List<CipMessage> cipMessages = new List<CipMessage>();

            foreach (OnlineMessage onlineMessage in ConfigurationMessages)
            {
                DpiMessage dpiMessage = onlineMessage as DpiMessage;

                if (dpiMessage.IsNotNull())
                {
                    dpiMessages.Add(dpiMessage);
                    continue;
                }

                // A message that is neither DPI nor CIP is dropped here.
                CipMessage cipMessage = onlineMessage as CipMessage;

                if (cipMessage.IsNotNull())
                {
                    cipMessages.Add(cipMessage);
                }
            }

            // CIP messages are converted as if sent through port 0; the ones that cannot be
            // converted come back through the out list and are handed to each store below.
            dpiMessages.AddRange(MessageConverter.ConvertCipToDpi_ConnectedToPort(cipMessages, 0, out cipMessages));

            DpiConfigParsedData parsedData = DpiConfigParsedData.Create(dpiMessages);
            List<DpiConfigDataPiece> sortedPieces = new List<DpiConfigDataPiece>(parsedData.ConfigData);
            // The pieces are sorted by location, and a merge sort keeps pieces at the same
            // location in their original order.
            sortedPieces.MergeSort(new DpiConfigPartLocationComparer());
            // The ConfigData are not always sent in order.
            parsedData = new DpiConfigParsedData(parsedData.HeaderBlock1, parsedData.HeaderBlock2, parsedData.SubDataStores,
                sortedPieces, parsedData.UtcTimeStamp);

            foreach (IDsiConfigModuleData moduleData in loadObjects)
            {
                // A fresh store is filled from the parsed data for each module data object, so no
                // object reads another's store.
                modStore = moduleData.GetNewConfigObj() as IModuleDataStoreDpiMessages;

                if (modStore.IsNotNull())
                {
                    modStore.Load(parsedData, cipMessages);
                    moduleData.LoadConfigData((MelvizaModuleDataStore)modStore, LoadConfigOptions.DefaultValues);
                }
            }
            IDsiDeviceInfo diData;
            // Marks the CRC and signature values as initialized after the load. Both casts assume
            // the concrete DSI types; any other type gives null here and fails on assignment.
            if (saveTo.Data_TryGetValue(out diData))
            {
                (diData.NVSCRC as DsiNVSCRC).InitDone = true;
                (diData.AdcConfigSignature as DsiAdcConfigSignatureValue).InitDone = true;
            }
        }
        /// <summary>
        /// Loads the data of this object.
        /// </summary>
        /// <param name="id">DsiId of the module.</param>
        /// <param name="messages">Dpi Configuration messages.</param>
        /// <param name="deviceLogixHlpData">Optional help data.</param>
        public void LoadData(DsiId id, IEnumerable<DpiMessage> messages, IEnumerable<byte> deviceLogixHlpData)
        {
            ID = id;
            // A new list is made rather than cleared, so a list handed out earlier is left
            // unchanged.
            ConfigurationMessages = new List<OnlineMessage>();

            foreach (DpiMessage message in messages)
            {
                ConfigurationMessages.Add(message);
            }

            if (deviceLogixHlpData.IsNotNull())
            {
                // The help data is copied into a new array so later changes to the caller's
                // sequence do not reach it.
                DeviceLogixHlpData = new List<byte>(deviceLogixHlpData).ToArray();
            }
            else
            {
                DeviceLogixHlpData = null;
            }
        }
        /// <summary>
        /// Loads the data of this object.
        /// </summary>
        /// <param name="id">DsiId of the module.</param>
        /// <param name="portNumber">UCMM port used for CIP messaging, if none was used it was direct comm which is the same as port 0.</param>
        /// <param name="messages">Cip Configuration messages.</param>
        /// <param name="deviceLogixHlpData">Optional help data.</param>
        public void LoadData(DsiId id, byte portNumber, IEnumerable<CipMessage> messages, IEnumerable<byte> deviceLogixHlpData)
        {
            ID = id;
            ConfigurationMessages = new List<OnlineMessage>();
            List<CipMessage> unconvertedCipMessages;

            // Converted messages come first, then the CIP messages that could not be converted, so
            // the original relative order between the two kinds is not kept.
            foreach (DpiMessage message in MessageConverter.ConvertCipToDpi_ConnectedToPort(messages, portNumber, out unconvertedCipMessages))
            {
                ConfigurationMessages.Add(message);
            }

            foreach (CipMessage message in unconvertedCipMessages)
            {
                ConfigurationMessages.Add(message);
            }

            if (deviceLogixHlpData.IsNotNull())
            {
                DeviceLogixHlpData = new List<byte>(deviceLogixHlpData).ToArray();
            }
            else
            {
                DeviceLogixHlpData = null;
            }
        }
        /// <summary>
        /// Converts configuration messages into CIP messages.
        /// </summary>
        /// <returns>CIP configuration messages on success.</returns>
        public ResponseMessage<List<CipMessage>> GetCipMessages()
        {
            try
            {
                List<CipMessage> cipMessages = new List<CipMessage>();

                // Messages of any other type are skipped. If one conversion throws, the whole call
                // returns an exception result and no partial list.
                foreach (OnlineMessage onlineMessage in ConfigurationMessages)
                {
                    if (onlineMessage is CipMessage)
                    {
                        cipMessages.Add((CipMessage)onlineMessage);
                    }
                    else if (onlineMessage is DpiMessage)
                    {
                        cipMessages.Add(MessageConverter.ConvertDpiToCip_ConnectedToPort((DpiMessage)onlineMessage));
                    }
                }

                return new ResponseMessage<List<CipMessage>>(cipMessages, System.DateTime.UtcNow);
            }
            catch (System.Exception e)
            {
                return new ResponseMessage<List<CipMessage>>(new ExceptionResult(e));
            }
        }
        /// <summary>
        /// Merges as many consecutive messages into a config blocks as possible.
        /// </summary>
        /// <returns>Merged Config Messages.</returns>
        public ResponseMessage<DpiConfigBlockData> GetConfigBlocks()
        {
            // This needs DeviceInfo, which only the Module overload of LoadData sets. When it is
            // null the call throws, and the catch turns that into an exception result.
            try
            {
                // All pieces should be from a single device.
                // There may be multiple stores that store the same data as well as sub data.
                DsiId dsiId = (DsiId)DeviceInfo.Node.PrimaryModule.ModuleID; 
                IDsiDeviceInfo deviceInfo = DeviceInfo.Node.PrimaryModule.Data_GetValue<IDsiDeviceInfo>();
                List<DpiConfigDataPiece> dataPieces = new List<DpiConfigDataPiece>();

                foreach (OnlineMessage onlineMessage in ConfigurationMessages)
                {
                    DpiMessage dpiMessage = onlineMessage as DpiMessage;

                    if (dpiMessage.IsNotNull())
                    {
                        // Only DPI messages become pieces; CIP messages in the list are left out
                        // of the blocks.
                        dataPieces.Add(new DpiConfigDataPiece(dpiMessage));
                    }
                }

                DpiConfigAssembleBlockData assembleData = new DpiConfigAssembleBlockData();
                assembleData.AddResetToDefaults = true;
                assembleData.DataPieces = dataPieces;
                assembleData.PortNumber = DeviceInfo.Port;
                // Header block one describes this module's own ID, with revision fields zeroed.
                assembleData.HeaderBlockOne = new DpiConfigHeaderBlockOne(
                    0, new DpiId(ID.Version, ID.BrandCode, ID.FamilyCode, ID.ConfigCode, 0, Math2.Version0),
                    DeviceInfo.SeriesNumber, 1, 0, System.Guid.Empty, DeviceInfo.FamilyText);

                // Header block two describes the primary module of the node, so for a peripheral
                // the two headers name different devices.
                assembleData.HeaderBlockTwo = new DpiConfigHeaderBlockTwo(DeviceInfo.FamilyText,
                    DpiConfigSourceType.StandardDrive, DeviceInfo.Port, 0, new DpiId(dsiId.Version, dsiId.BrandCode, dsiId.FamilyCode, dsiId.ConfigCode, 0, Math2.Version0),
                    deviceInfo.SeriesNumber, DeviceInfo.ConfigText);

                List<DpiConfigDataPiece> unparsedMessages;
                return DpiConfigWorker.TryAssembleBlockData(null, assembleData, out unparsedMessages);
            }
            catch (System.Exception e)
            {
                return new ResponseMessage<DpiConfigBlockData>(new ExceptionResult(e));
            }
        }
    }
}
