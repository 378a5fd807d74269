/*
 * Polls a DeviceNet scanner module through an IDNETCommWrapper and exposes its status, mode, baud
 * rate, address, autoscan flag and per-node table as display values for binding. When
 * IsAutoUpdating turns on, StartAutoScan opens an explicit-message connection to the module's
 * backplane path and registers the base class's poll transaction. Each poll calls
 * UpdateCommObject, which reads the attributes, builds a DeviceNetComObject and raises change
 * notifications through Refresh. Every display property falls back to an empty string, or
 * NodesList to a 64-entry default list, while offline or when no object was read. The reconnection
 * command stops polling, lets the user pick the module in a device browser, and restarts polling
 * only if a selection comes back.
 */
namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface
{
    using SELDALOR.Micro800.Globalization;
    using SELDALOR.CommsUtility;
    using SELDALOR.CustomControls.DNetScanNodeControl;
    using SELDALOR.Logger;
    using SELDALOR.Micro800Controller;
    using SELDALOR.UI.Framework;
    using BRIROTO.Comm;
    using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
    using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
    using System;
    using SELDALOR.Micro800DeviceBrowserDependency;
    using System.Collections.Generic;

    /// <summary>
    /// Displays DeviceNet scanner diagnostic data read from the DeviceNet communication wrapper.
    /// </summary>
    public class DeviceNetDiagnoseViewModel : NetworkDiagnosePortViewModelBase
    {
        /// <summary>
        /// 64 is max nodes count
        /// </summary>
        private const int ScanNodesMaximumCount = 64;

        /// <summary>
        /// 20 is the max node count for UPM-2080-DNET20
        /// </summary>
        private const int ScanNodesValidCount20 = 20;

        /// <summary>
        /// Last snapshot read from the module. Null means nothing to show, and every display
        /// property checks for it before reading.
        /// </summary>
        private DeviceNetComObject _deviceNetObject;

        private RelayCommand _reconnectionCommand;

        /// <summary>
        /// Shows the zero-based ModuleSlot as one-based, so slot 0 appears as "1".
        /// CommConnectionPath applies the same +1.
        /// </summary>
        public string ScannerSlotNumber
        {
            get
            {
                if (this.IsOnline && (this.DeviceNetObject != null))
                {
                    return (this.ModuleSlot + 1).ToString();
                }

                return string.Empty;
            }
        }

        public string ScannerStatus
        {
            get
            {
                if (this.IsOnline && (this.DeviceNetObject != null))
                {
                    return DeviceNetObject.ScannerStatus;
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Maps the boolean mode to localized text: false gives the idle caption and true the run
        /// caption.
        /// </summary>
        public string ScannerMode
        {
            get
            {
                if (this.IsOnline && (this.DeviceNetObject != null))
                {
                    if (!this.DeviceNetObject.ScannerMode)
                    {
                        return PresentationAndUIRes.DeviceNetModeIdleValue;
                    }
                    else
                    {
                        return PresentationAndUIRes.DeviceNetModeRunValue;
                    }
                }

                return string.Empty;
            }
        }

        public string ScannerBaudRate
        {
            get
            {
                if (this.IsOnline && (this.DeviceNetObject != null))
                {
                    // The integer baud rate is inserted into a localized format string from the
                    // resources.
                    return string.Format(PresentationAndUIRes.DeviceNetBaudRateKbpsCaption, DeviceNetObject.ScannerBaudRate);
                }

                return string.Empty;
            }
        }

        public string ScannerAddress
        {
            get
            {
                if (this.IsOnline && (this.DeviceNetObject != null))
                {
                    return DeviceNetObject.ScannerAddress.ToString();
                }

                return string.Empty;
            }
        }

        public string ScannerAutoscan
        {
            get
            {
                if (this.IsOnline && (this.DeviceNetObject != null))
                {
                    if (!this.DeviceNetObject.ScannerAutoscan)
                    {
                        return PresentationAndUIRes.DeviceNetAutoscanDisableValue;
                    }
                    else
                    {
                        return PresentationAndUIRes.DeviceNetAutoscanEnableValue;
                    }
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Returns the parsed node list when one was read. Otherwise it returns a fresh 64-entry
        /// list whose entries have only Address set, so the node grid always has rows.
        /// </summary>
        public List<DNetScanNodeData> NodesList
        {
            get
            {
                if (this.IsOnline && (this.DeviceNetObject != null) && (this.DeviceNetObject.ScanNodes != null))
                {
                    return this.DeviceNetObject.ScanNodes;
                }
                return GetDefaultScanNodeList();
            }
        }

        public int ModuleSlot
        {
            get;
            private set;
        }

        public DeviceNetComObject DeviceNetObject
        {
            get
            {
                return this._deviceNetObject;
            }

            set
            {
                // Every assignment, including null, goes through Refresh, so bindings re-read all
                // display properties.
                this._deviceNetObject = value;
                this.Refresh();
            }
        }

        public string CommConnectionPath
        {
            get
            {
                if (!this.IsOnline)
                {
                    return string.Empty;
                }
                // Example: a selected controller path P and ModuleSlot 2 give "P\Backplane\3". The
                // wrapper connects to this path, and the browser dependency also uses it.
                return string.Format("{0}\\Backplane\\{1}", this.GetControllerSelectedPath(), this.ModuleSlot + 1);
            }
        }

        public bool ScannerNoRespondingWarning
        {
            get
            {
                // True only while online and polling, and only after the latest GetAttributesValue
                // call failed. The flag starts true, so no warning shows before the first poll.
                return this.IsOnline && !_commWrapperGetValueOk && this.IsAutoUpdating;
            }
        }

        /// <summary>
        /// After reconnection is clicked, set the DeviceNetDiagnoseViewModel to disconnected status and launch the Ethernet Browser
        /// after DNetModule is selected in Ethernet Browser, set function back to autoscan status
        /// </summary>
        public RelayCommand ReconnectionCommand
        {
            get
            {
                // Created on first access and cached, so bindings always get the same command
                // instance. The command parameter is ignored.
                return _reconnectionCommand ?? (_reconnectionCommand = new RelayCommand(param =>
                {
                    this.ReconnectionActionCommand();

                    return;
                }));
            }
        }

        /// <summary>
        /// Set the retry number to get value from device, but not exceed 64.
        /// </summary>
        protected int ScanNodesValidCount
        {
            // The value is set from GetScanNodesValidCount in the constructor and is either 20 or
            // 0. ParseWrapperActiveTable uses it as the count of addresses above the scanner
            // address that it inspects.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets CommWrapperManager Instance
        /// </summary>
        private Micro800CommunicationWrapper.IDNETCommWrapper CommWrapper
        {
            get;
            set;
        }

        /// <summary>
        /// Chains to the slot-only constructor first, so ModuleSlot and ScanNodesValidCount are set
        /// before the wrapper is stored.
        /// </summary>
        public DeviceNetDiagnoseViewModel(int slot, Micro800CommunicationWrapper.IDNETCommWrapper manager)
            : this(slot)
        {
            this.CommWrapper = manager;
        }

        /// <summary>
        /// Result of the latest GetAttributesValue call. ScannerNoRespondingWarning reads it.
        /// </summary>
        private bool _commWrapperGetValueOk = true;

        public DeviceNetDiagnoseViewModel(int slot)
        {
            this.ModuleSlot = slot;
            // Computed once at construction; nothing else in this class changes it.
            this.ScanNodesValidCount = this.GetScanNodesValidCount(); 
        }

        /// <summary>
        /// Runs on each poll of the scan transaction. The wrapper is asked to read the attributes
        /// even when offline, but the DNETModule values are read only after that call succeeds.
        /// </summary>
        public override void UpdateCommObject()
        {
            _commWrapperGetValueOk = this.CommWrapper.GetAttributesValue();
            if (this.IsOnline && _commWrapperGetValueOk)
            {
                var moduleStatus = this.CommWrapper.DNETModuleStatus;
                // An empty module status counts as no data. The object is cleared, so the view
                // shows blanks and the default node list.
                if (!String.IsNullOrEmpty(moduleStatus))
                {
                    // A fresh snapshot is built on every poll. The active table is parsed against
                    // the node address read in the same poll.
                    this.DeviceNetObject = new DeviceNetComObject()
                    {
                        ScannerStatus = moduleStatus,
                        ScannerMode = this.CommWrapper.DNETModuleMode,
                        ScannerBaudRate = this.CommWrapper.DNETModuleBandRate,
                        ScannerAddress = this.CommWrapper.DNETModuleNodeAddress,
                        ScannerAutoscan = this.CommWrapper.DNETModuleAutoScanMode,
                        ScanNodes = ParseWrapperActiveTable(this.CommWrapper.DNETModuleActiveTable, this.CommWrapper.DNETModuleNodeAddress)
                    };
                }
                else
                {
                    this.DeviceNetObject = null;
                }
            }
            else
            {
                this.DeviceNetObject = null;
            }

            this.Refresh();
        }

        protected override void StartAutoScan()
        {
            // The message type is set and the connection opened before the base class registers
            // the poll, so polls are only scheduled once the connection is open.
            this.CommWrapper.SetMessageType(Micro800CommunicationWrapper.CommunicationMetadata.CommunicationMessageType.Explicit);
            this.CommWrapper.OpenConnection(this.CommConnectionPath);
            base.StartAutoScan();
        }

        protected override void StopAutoScan()
        {
            // The connection is closed before the poll is unregistered. The snapshot is then
            // cleared, which blanks the display.
            CommWrapper.CloseConnection();
            base.StopAutoScan();
            this.DeviceNetObject = null;
        }

        protected override bool CheckIsSameConfiguration()
        {
            // Whether the configured module matches is decided by the shared
            // CommonDiagnoseFunction helper.
            return CommonDiagnoseFunction.IsSameConfiguration();
        }

        protected virtual string GetControllerSelectedPath()
        {
            // Overridable. The result is the prefix of CommConnectionPath and the controller path
            // handed to the browser.
            return this.ConnectedControllerInstance.SelectedPath;
        }

        /// <summary>
        /// Get Max count which needs to retry getting nodes value
        /// </summary>
        protected virtual int GetScanNodesValidCount()
        {
            // Returns 20 only when the configured DeviceNet object exists with the matching vendor
            // ID and the UPM-2080-DNET20 module ID. Any other case, including no object, returns
            // 0, which makes ParseWrapperActiveTable mark every address except the scanner's as
            // NoNode.
            var builder = CommonDiagnoseFunction.GetDeviceNetObject();
            if (builder != null)
            {
                if (builder.VendorID.Equals(PPICDConstants.VendorID_RA))
                {
                    if (builder.ModuleID.Equals(PPICDConstants.UPM_2080_DNET20_PysicalID))
                    {
                        return ScanNodesValidCount20;
                    }
                }
            }

            return 0;
        }

        /// <summary>
        /// Parse active table from the table of wrapper
        /// </summary>
        private List<DNetScanNodeData> ParseWrapperActiveTable(bool[] table, int scannerAddress)
        {
            // Produces one entry per table element, with Address equal to its index. Example with
            // scannerAddress 5 and ScanNodesValidCount 20: address 5 is ScannerNode, addresses 6
            // to 25 are examined in the table, and addresses 0 to 4 and 26 upward are NoNode.
            List<DNetScanNodeData> node = new List<DNetScanNodeData>();
            if (table != null)
            {
                for (int i = 0; i < table.Length; i++)
                {
                    DNetScanNodeData nodeData = new DNetScanNodeData()
                    {
                        Address = i
                    };
                    if (i == scannerAddress)
                    {
                        nodeData.Status = ScanStatusEnum.ScannerNode;
                    }
                    else
                    {
                        if ((i > scannerAddress) && (i <= (scannerAddress + ScanNodesValidCount)))
                        {
                            // A set bit asks the wrapper for the node's status text. Non-blank
                            // text marks IOModule and blank text marks NonIO, while a clear bit
                            // gives NormalNode.
                            if (table[i])
                            {
                                var ioName = CommWrapper.GetDNETModuleNodeStatus(i);
                                nodeData.Status = string.IsNullOrWhiteSpace(ioName) ? ScanStatusEnum.NonIO : ScanStatusEnum.IOModule;
                            }
                            else
                            {
                                nodeData.Status = ScanStatusEnum.NormalNode;
                            }
                        }
                        else
                        {
                            nodeData.Status = ScanStatusEnum.NoNode;
                        }
                    }
                    node.Add(nodeData);
                }
            }
            else
            {
                // A null table yields the same 64-entry default list that the NodesList getter
                // uses.
                node = GetDefaultScanNodeList();
            }

            return node;
        }

        /// <summary>
        /// Get default node status list
        /// </summary>
        private List<DNetScanNodeData> GetDefaultScanNodeList()
        {
            // Covers addresses 0 to 63, with Status left at its default value on each entry.
            List<DNetScanNodeData> node = new List<DNetScanNodeData>();
            for (int i = 0; i < ScanNodesMaximumCount; i++)
            {
                node.Add(new DNetScanNodeData()
                {
                    Address = i
                });
            }

            return node;
        }

        /// <summary>
        /// Reconnection action
        /// </summary>
        private void ReconnectionActionCommand()
        {
            // Polling stops and the snapshot is cleared before the browser opens. StartAutoScan is
            // then called directly, so neither step changes IsAutoUpdating.
            this.StopAutoScan();
            // A blank or null result from the browser leaves polling stopped. Any other value
            // restarts it with a newly opened connection.
            if (!string.IsNullOrWhiteSpace(new CCWCommsUtility().BrowseForDeviceNetModule(GetDNETModuleBrowserItemDependency())))
            {
                this.StartAutoScan();
            }
        }

        /// <summary>
        /// Create the browser item dependencies for the controllers and the UPM-2080-DNET20 module
        /// </summary>
        private Dictionary<string, BrowserItemDependency> GetDNETModuleBrowserItemDependency()
        {
            // A single dependency object, carrying the module path and the controller path, is
            // shared by every key in the dictionary.
            var browserDependency = new DNETModuleBrowserItemDependency()
            {
                DNETModuleSelectionPath = this.CommConnectionPath,
                ControllerSelectionPath = this.GetControllerSelectedPath()
            };

            var browserDependencies = new Dictionary<string, BrowserItemDependency>();

            // Every known controller product ID maps to that dependency. The DNET20 product ID is
            // added only if the lookup finds it.
            foreach (var id in SuperTDB.ControllerProductIDs)
            {
                browserDependencies.Add(id.UniqueKey, browserDependency);
            }

            //Add DNETModuleIDs
            var val = SuperTDB.Instance.GetUPProductID(
                PPICDConstants.VendorID_RA,
                PPICDConstants.UPM_2080_DNET20_Catalog,
                PPICDConstants.UPM_2080_DNET20_ModuleRev);
            if (val != null)
            {
                browserDependencies.Add(val.UniqueKey, browserDependency);
            }

            return browserDependencies;
        }

        /// <summary>
        /// Plain snapshot of one poll's values. This view model only ever replaces it whole and
        /// never edits its fields.
        /// </summary>
        public class DeviceNetComObject
        {
            #region Public Properties Get/Set
            public string ScannerStatus
            {
                get;
                set;
            }

            public bool ScannerMode
            {
                get;
                set;
            }

            public int ScannerBaudRate
            {
                get;
                set;
            }

            public int ScannerAddress
            {
                get;
                set;
            }

            public bool ScannerAutoscan
            {
                get;
                set;
            }

            public List<DNetScanNodeData> ScanNodes
            {
                get;
                set;
            }
            #endregion
        }

        #region Override

        protected override void ControllerIsOnlineChanged(object sender, EventArgs e)
        {
            base.ControllerIsOnlineChanged(sender, e);
            // Polling runs only when online, visible and the module configuration matches. Setting
            // IsAutoUpdating starts or stops the scan through the base setter.
            this.IsAutoUpdating = this.IsOnline && this.IsViewVisible && this.CheckIsSameConfiguration();
            // When polling is off, the snapshot is cleared so earlier readings are not shown.
            if (!this.IsAutoUpdating)
            {
                this.DeviceNetObject = null;
            }
        }

        public override void OnVisibilityChanged(bool isVisible)
        {
            // The base call recomputes IsAutoUpdating from online state, visibility and
            // configuration. The snapshot is then cleared if polling ended up off.
            base.OnVisibilityChanged(isVisible);
            if (!this.IsAutoUpdating)
            {
                this.DeviceNetObject = null;
            }            
        }

        public override void Refresh()
        {
            // Each name must match a property exactly for its binding to update. NodesList and the
            // warning flag are included.
            this.NotifyPropertyChanged("ScannerSlotNumber");
            this.NotifyPropertyChanged("ScannerStatus");
            this.NotifyPropertyChanged("ScannerMode");
            this.NotifyPropertyChanged("ScannerBaudRate");
            this.NotifyPropertyChanged("ScannerAddress");
            this.NotifyPropertyChanged("ScannerAutoscan");
            this.NotifyPropertyChanged("NodesList");
            this.NotifyPropertyChanged("ScannerNoRespondingWarning");
        }

        public override void CleanUp()
        {
            try
            {
                // A failure while disposing the wrapper is logged. The finally block still runs
                // the base cleanup despite the return in the catch.
                CommWrapper.Dispose();
            }
            catch (Exception ex)
            {
                Logger.Error("Error in cleaning up DeviceNetDiagnoseViewModel class: " + ex.Message);
                return;
            }
            finally
            {
                base.CleanUp();
            }
        }
        #endregion
    }
}
