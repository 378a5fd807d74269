/*
 * Reads configuration and status attributes of a DeviceNet scanner module over unconnected
 * messages and exposes them as parsed properties. Callers must call SetMessageType first, since
 * that creates the proxy every connection call goes through. Next comes OpenConnection, which
 * keeps the proxy's connection, and then GetAttributesValue, which starts a background fetch of
 * six attributes. The fetch stores each raw response in a field, and the public properties
 * re-parse those fields on every read, falling back to defaults when a response is absent or
 * empty. Node status codes become text through a resource lookup.
 */
using System;
using System.Text;
using BRIROTO.Comm;
using BRIROTO.BasicObjects;
using SELDALOR.CommsUtility;
using SELDALOR.Micro800.Globalization;
using System.ComponentModel;

namespace Micro800CommunicationWrapper
{
    public class DNETCommunicationWrapper : IDNETCommWrapper
    {
        public CommunicationMetadata.CommunicationMessageType MessageType { get; set; }
        /// <summary>
        /// Each property below parses the last stored response on every access and sends no
        /// message. Before any fetch they yield false, 0, 0, false, 64 false entries and an empty
        /// string.
        /// </summary>
        public bool DNETModuleMode { get { return ParseDNETModuleModeValue(); } }
        public int DNETModuleBandRate { get { return ParseDNETModuleBandRateValue(); } }
        public int DNETModuleNodeAddress { get { return ParseDNETModuleNodeAddressValue(); } }
        public bool DNETModuleAutoScanMode { get { return ParseDNETModuleAutoScanValue(); } }
        public bool[] DNETModuleActiveTable { get { return ParseDNETModuleActiveTableValue(); } }
        public string DNETModuleStatus { get { return ParseDNETModuleStatusValue(); } }

        private const int DNETModuleModeIndex = 0;
        private const int DNETModuleModeMinValueLength = 0;
        private const int DNETModuleBandRateDefaultValue = 0;
        private const int DNETModuleBandRateIndex = 0;
        private const int DNETModuleBandRateMaxValue = 2;
        private const byte DNETModuleNodeAddressDefaultValue = 0;
        private const int DNETModuleNodeAddrMinValueLength = 0;
        private const int DNETModuleNodeIndex = 0;
        private const int DNETModuleAutoScanIndex = 0;
        private const int DNETModuleAutoScanMinValueLength = 0;
        /// <summary>
        /// Number of node slots in the active table, filled from up to 8 response bytes at 8 bits
        /// each.
        /// </summary>
        private const int DNETModuleDefaultActiveNodeValue = 64;
        private const int ResponseDataTypeSize = 8;
        private const int DNETModuleSatusMinValueLength = 0;
        private const int DNETModuleNodeConnectedStatusValue = 0;
        /// <summary>
        /// Format for the resource key of a status code; the code is inserted as a decimal number.
        /// </summary>
        private const string DNETStrIDPrefix = "DNETCommunication_ModuleStatus_{0}";

        /// <summary>
        /// Status, mode, autoscan and the active table are read from class 0x90, while baud rate
        /// and node address come from class 0x03, all on instance 1.
        /// </summary>
        private const int ScannerConfigurationObjClassCode = 0x90;
        private const int DNETModuleInstanceID = 0x01;
        private const int DNETModuleStatusAttr = 0x0C;
        private const int DNETModuleModeAttr = 0x0D;
        private const int DNETModuleBaudrateAttr = 0x02;
        private const int DeviceNetObjClassCode = 0x03;
        private const int DNETModuleAddressAttr = 0x01;
        private const int DNETModuleAutoscanAttr = 0x10;
        private const int DNETModuleActiveTableAttr = 0x15;

        /// <summary>
        /// Raw responses are written by the background fetch and read by the parsing properties.
        /// Each keeps its last value until a later fetch overwrites it, so a fetch that stops early
        /// leaves older responses in place for the attributes it did not reach.
        /// </summary>
        private OnlineResponseMessage moduleModeResponseValue;
        private OnlineResponseMessage moduleBaudRateResponseValue;
        private OnlineResponseMessage moduleNodeAddressResponseValue;
        private OnlineResponseMessage moduleAutoScanResponseValue;
        private OnlineResponseMessage moduleActiveTableResponseValue;
        private OnlineResponseMessage moduleStatusResponseValue;

        private ICommUtilityProxy commUtility;
        private CommConnection dnetCommConnectionPath;
        private BackgroundWorker backgroundWorker;
        /// <summary>
        /// Starts true and is changed only by the completion handler; it is read by
        /// GetAttributesValue, possibly on a different thread.
        /// </summary>
        private volatile bool getAttributeResult = true;

        public DNETCommunicationWrapper()
        {
            backgroundWorker = new BackgroundWorker();
            backgroundWorker.DoWork -= new DoWorkEventHandler(backgroundWorker_DoWork);
            backgroundWorker.DoWork += new DoWorkEventHandler(backgroundWorker_DoWork);
            backgroundWorker.RunWorkerCompleted -= new RunWorkerCompletedEventHandler(backgroundWorker_RunWorkerCompleted);
            backgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(backgroundWorker_RunWorkerCompleted);
            backgroundWorker.WorkerSupportsCancellation = true;
        }

        /// <summary>
        /// Returns false for a null, empty or whitespace path without contacting the proxy;
        /// otherwise it keeps the proxy's new connection for later attribute reads. commUtility is
        /// null until SetMessageType runs, so that call must come first.
        /// </summary>
        public bool OpenConnection(string dnetModuleCommPath)
        {
            if (string.IsNullOrWhiteSpace(dnetModuleCommPath))
            {
                return false;
            }

            bool commResult = commUtility.OpenConnection(dnetModuleCommPath);
            if (!commResult)
            {
                return false;
            }

            dnetCommConnectionPath = commUtility.CurrentCommConnection;
            return true;
        }

        public void Dispose()
        {
            CloseConnection();
        }

        /// <summary>
        /// Closes through the proxy, which throws if it was built for connected messages.
        /// dnetCommConnectionPath keeps its value afterwards, and GetAttributesValue then relies on
        /// that object's IsConnected flag.
        /// </summary>
        public void CloseConnection()
        {
            commUtility.CloseConnection();
        }

        private bool ParseDNETModuleModeValue()
        {
            if (moduleModeResponseValue == null)
            {
                return false;
            }

            byte[] moduleMode = moduleModeResponseValue.ResponseData;
            if (moduleMode == null || moduleMode.Length <= 0)
            {
                return false;
            }

            // Any nonzero first byte counts as true; later bytes are ignored.
            return moduleMode[0] != 0;
        }

        private int ParseDNETModuleBandRateValue()
        {
            if (moduleBaudRateResponseValue == null)
            {
                return DNETModuleBandRateDefaultValue;
            }

            byte[] moduleBandRate = moduleBaudRateResponseValue.ResponseData;
            if (moduleBandRate == null || moduleBandRate.Length <= 0)
            {
                return DNETModuleBandRateDefaultValue;
            }

            // Codes 0, 1 and 2 map through the shared table to 125, 250 and 500. For example, byte
            // 1 gives 250, while byte 3 skips the table and gives 0.
            byte bandRateValue = moduleBandRate[0];
            if (bandRateValue <= DNETModuleBandRateMaxValue)
            {
                return CommunicationMetadata.BaudRateMappingTable[bandRateValue];
            }

            return DNETModuleBandRateDefaultValue;
        }

        private byte ParseDNETModuleNodeAddressValue()
        {
            if (moduleNodeAddressResponseValue == null)
            {
                return DNETModuleNodeAddressDefaultValue;
            }

            byte[] nodeAddress = moduleNodeAddressResponseValue.ResponseData;
            if (nodeAddress == null || nodeAddress.Length <= 0)
            {
                return DNETModuleNodeAddressDefaultValue;
            }
            // The first byte is the address; DNETModuleNodeAddress widens it to int.
            return nodeAddress[0];
        }

        private bool ParseDNETModuleAutoScanValue()
        {
            if (moduleAutoScanResponseValue == null)
            {
                return false;
            }

            byte[] autoScan = moduleAutoScanResponseValue.ResponseData;
            if (autoScan == null || autoScan.Length <= 0)
            {
                return false;
            }

            return autoScan[0] != 0;
        }

        private bool[] ParseDNETModuleActiveTableValue()
        {
            bool[] activeTable = new bool[DNETModuleDefaultActiveNodeValue];
            if (moduleActiveTableResponseValue == null)
            {
                return activeTable;
            }

            byte[] activeTableStatus = moduleActiveTableResponseValue.ResponseData;
            if (activeTableStatus == null)
            {
                return activeTable;
            }

            // Bits are taken least significant first, so bit i of byte k sets node 8k+i; for
            // example, a first byte of 0x05 marks nodes 0 and 2 active. Bits past node 63 are
            // ignored, and a short response leaves the remaining nodes false.
            int index = 0;
            foreach (var statusByte in activeTableStatus)
            {
                for (int i = 0; i < ResponseDataTypeSize; i++)
                {
                    if (index < DNETModuleDefaultActiveNodeValue)
                    {
                        activeTable[index] = (statusByte & (1 << i)) > 0;
                        index++;
                    }
                }
            }
            return activeTable;
        }

        private string ParseDNETModuleStatusValue()
        {
            if (moduleStatusResponseValue == null)
            {
                return string.Empty;
            }

            byte[] moduleStatus = moduleStatusResponseValue.ResponseData;
            if (moduleStatus == null || moduleStatus.Length <= 0)
            {
                return string.Empty;
            }

            // The status array is indexed by node address, so the module's own status is the entry
            // at the address parsed from its address response.
            int statusCode = moduleStatus[DNETModuleNodeAddress];
            
            return GetCorrespondingDes(statusCode);
        }

        public string GetDNETModuleNodeStatus(int nodeAddress)
        {
            if (moduleStatusResponseValue == null)
            {
                return string.Empty;
            }

            byte[] moduleStatus = moduleStatusResponseValue.ResponseData;
            // The length check turns an address outside the response into empty text rather than
            // an index exception.
            if (moduleStatus == null || moduleStatus.Length <= 0 || moduleStatus.Length <= nodeAddress)
            {
                return string.Empty;
            }

            int nodeStatus = moduleStatus[nodeAddress];
            // Status 0 means the node is connected and yields empty text, so callers get text only
            // for nodes with some other status.
            if (nodeStatus.Equals(DNETModuleNodeConnectedStatusValue))
            {
                return string.Empty;
            }

            return GetCorrespondingDes(nodeStatus);
        }

        private string GetCorrespondingDes(int moduleStatusCode)
        {
            string dnetstrID = string.Format(DNETStrIDPrefix, moduleStatusCode);
            // A code with no resource string falls back to its decimal digits; for example, code 5
            // looks up DNETCommunication_ModuleStatus_5 and returns "5" if that key is absent.
            return PresentationAndUIRes.ResourceManager.GetString(dnetstrID) ?? moduleStatusCode.ToString();
        }

        public bool GetAttributesValue()
        {
            // Returns false without starting a fetch when no connection was opened or the
            // connection has dropped.
            if (dnetCommConnectionPath == null)
            {
                return false;
            }

            if (!dnetCommConnectionPath.IsConnected)
            {
                return false;
            }

            // A fetch that is already running is not restarted, and the call reports false.
            if (!backgroundWorker.IsBusy)
            {
                backgroundWorker.RunWorkerAsync();
            }
            else
            {
                return false;
            }

            // RunWorkerAsync returns at once, so this is the result recorded by the last fetch
            // that completed (true before any), not the outcome of the fetch just started.
            return getAttributeResult;
        }

        private bool GetModuleStatusValue()
        {
            if (dnetCommConnectionPath == null)
            {
                return false;
            }

            moduleStatusResponseValue = GetCorrespondValue(dnetCommConnectionPath, ScannerConfigurationObjClassCode, DNETModuleInstanceID, DNETModuleStatusAttr);
            // The response is stored before its success flag is checked, so a failed read still
            // replaces the previous response.
            return moduleStatusResponseValue.ResultInfo.IsSuccess;
        }

        private bool GetModuleModeValue()
        {
            if (dnetCommConnectionPath == null)
            {
                return false;
            }

            moduleModeResponseValue = GetCorrespondValue(dnetCommConnectionPath, ScannerConfigurationObjClassCode, DNETModuleInstanceID, DNETModuleModeAttr);
            return moduleModeResponseValue.ResultInfo.IsSuccess;
        }

        private bool GetModuleBandrateValue()
        {
            if (dnetCommConnectionPath == null)
            {
                return false;
            }

            moduleBaudRateResponseValue = GetCorrespondValue(dnetCommConnectionPath, DeviceNetObjClassCode, DNETModuleInstanceID, DNETModuleBaudrateAttr);
            return moduleBaudRateResponseValue.ResultInfo.IsSuccess;
        }

        private bool GetModuleAddressValue()
        {
            if (dnetCommConnectionPath == null)
            {
                return false;
            }

            moduleNodeAddressResponseValue = GetCorrespondValue(dnetCommConnectionPath, DeviceNetObjClassCode, DNETModuleInstanceID, DNETModuleAddressAttr);
            return moduleNodeAddressResponseValue.ResultInfo.IsSuccess;
        }

        private bool GetModuleAutoscanValue()
        {
            if (dnetCommConnectionPath == null)
            {
                return false;
            }

            moduleAutoScanResponseValue = GetCorrespondValue(dnetCommConnectionPath, ScannerConfigurationObjClassCode, DNETModuleInstanceID, DNETModuleAutoscanAttr);
            return moduleAutoScanResponseValue.ResultInfo.IsSuccess;
        }

        private bool GetModuleActiveTable()
        {
            if (dnetCommConnectionPath == null)
            {
                return false;
            }

            moduleActiveTableResponseValue = GetCorrespondValue(dnetCommConnectionPath, ScannerConfigurationObjClassCode, DNETModuleInstanceID, DNETModuleActiveTableAttr);
            return moduleActiveTableResponseValue.ResultInfo.IsSuccess;
        }

        /// <summary>
        /// Only unconnected messages are supported. With the connected type set, this throws inside
        /// DoWork, which raises RunWorkerCompleted with an error and not a cancel, so
        /// getAttributeResult becomes false.
        /// </summary>
        private OnlineResponseMessage GetCorrespondValue(CommConnection commConnection, uint classCode, uint instanceID, uint attributeID)
        {
            // Explicit has the same value as UnconnectedMessage, so it takes this branch too.
            if (MessageType == CommunicationMetadata.CommunicationMessageType.UnconnectedMessage)
            {
                return commUtility.GetUcmmSingleAttribute(commConnection, classCode, instanceID, attributeID);
            }
            else
            {
                throw new Exception("Connected message is not supported for DNET module");
            }
        }

        /// <summary>
        /// A cancel, which DoWork sets on a failed read, or an error thrown in DoWork marks the
        /// fetch as failed.
        /// </summary>
        private void backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            getAttributeResult = !e.Cancelled && e.Error == null;
        }

        private void backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Reads run in a fixed order, and the first failure sets Cancel and skips the rest, so
            // the completion handler records false.
            if (!GetModuleStatusValue())
            {
                e.Cancel = true;
                return;
            }
            if (!GetModuleModeValue())
            {
                e.Cancel = true;
                return;
            }
            if (!GetModuleBandrateValue())
            {
                e.Cancel = true;
                return;
            }
            if (!GetModuleAddressValue())
            {
                e.Cancel = true;
                return;
            }
            if (!GetModuleAutoscanValue())
            {
                e.Cancel = true;
                return;
            }
            if (!GetModuleActiveTable())
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Replaces the proxy with a new one bound to the given type. Call this before
        /// OpenConnection, because the proxy field is null until the first call and every later
        /// connection call goes through it.
        /// </summary>
        public void SetMessageType(CommunicationMetadata.CommunicationMessageType messageType)
        {
            MessageType = messageType;
            commUtility = new CommUtilityProxy(MessageType);
        }
    }
}
