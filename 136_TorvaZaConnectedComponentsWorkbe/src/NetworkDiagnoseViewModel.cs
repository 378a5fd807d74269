/*
 * Drives the network diagnostics page by building three selection lists from device capability
 * queries: communication port types, serial channels (embedded and plug-in slots) and Ethernet
 * protocols. Each list entry carries a display ItemIndex. The Change*Index methods map a selected
 * index back to a slot, port type or protocol and store it in CommonDiagnoseFunction's shared
 * selection state. They then raise the matching event, recompute the conflict caption flag and
 * notify the bound properties. InitDiagnoseViewModel must run first: it creates the lists and
 * subscribes to configuration refreshes, which CleanUp later removes. Going online rebuilds the
 * lists, while going offline or refreshing the configuration closes the diagnose tool window.
 */
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
using SELDALOR.Micro800.Globalization;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface
{
    /// <summary>
    /// 
    /// Class represents the whole UI Diagnosis perspective view
    /// </summary>
    public class NetworkDiagnoseViewModel : DiagnoseViewModelBase, IDiagnosticPageViewModel
    {
        /// <summary>
        /// Recomputed as "online and not the same configuration" on every selection change, online
        /// or download change, and in RefreshDiagnoseConflictCaption;
        /// NetworkDiagnoseConflictCaption returns empty while it is false.
        /// </summary>
        private bool isDiagnoseConflictCaptionShown;
        /// <summary>
        /// initlizie DiagnoseViewModel
        /// </summary>
        public void InitDiagnoseViewModel(){
            // The lists are created before the Initialize calls because each Initialize method
            // returns early when its list is null; calling those methods before this one has no
            // effect.
            this.PortTypeList = new ObservableCollection<ChannelElementViewModel>();
            
            this.CommPortTypeList = new ObservableCollection<PortTypeElementViewModel>();

            this.EthernetProtocolList = new ObservableCollection<ProtocolElementViewModel>();

            this.InitializeCommPortTypeList();
            this.InitializePortTypeList();
            this.InitializeProtocolList();

            if (DeviceInfoInstance != null)
            {
                // Rebuilds all three lists whenever the device configuration is refreshed; CleanUp
                // removes this handler.
                DeviceInfoInstance.ConfigurationRefreshed += this.DeviceInfoConfigurationRefreshed;
            }
        }
        /// <summary>
        /// If the serial slot number supports diagnose, returns the serial channel item name.
        /// Else, return empty.
        /// </summary>
        /// <param name="slot">Serial Plugin or Embedded slot number</param>
        /// <returns>serial channel item name</returns>
        private string GetPlugInDes(ushort slot)
        {
            if (!CommonDiagnoseFunction.IsPluginSerialDiagnoseSupported(slot))
            {
                return string.Empty;
            }

            // The caption receives a one-based slot number and the channel ID (UNIV_SLOT_MIN plus
            // the slot), so slot 0 is shown as 1 together with COMMSChannelID_UNIV_SLOT_MIN.
            return string.Format(PresentationAndUIRes.Micro800ToolBarMenuSerialIsoSubItemCaption, slot + 1, PPICDConstants.COMMSChannelID_UNIV_SLOT_MIN + slot);
        }
        /// <summary>
        /// Initialize the whole diagnose port list
        /// </summary>
        private void InitializePortTypeList()
        {
            if (PortTypeList == null)
            {
                return;
            }

            PortTypeList.Clear();

            // itemIndex advances only when an entry is added, so display indices run from 0 with
            // no gaps. For example, if embedded diagnosis and slot 0 are unsupported but slot 1 is
            // supported, slot 1 gets index 0.
            ushort itemIndex = 0;
            if (IsEmbeddedDiagnoseSupported())
            {
                // The embedded entry stores COMMSChannelID_EMBD_SERIAL_1 as its SlotId, which
                // GetSerialPortRelatedCaption later compares against.
                this.PortTypeList.Add(new ChannelElementViewModel(itemIndex++, PPICDConstants.COMMSChannelID_EMBD_SERIAL_1, PresentationAndUIRes.Micro800ToolBarMenuEmbeddedSerialItemCaption));
            }
            
            // Covers plug-in slots 0 to NumUPM minus 1; GetPlugInDes returns an empty string for
            // unsupported slots, and those slots are skipped.
            for (ushort slotIndex = 0; slotIndex < SuperTDB.Instance.NumUPM; slotIndex++)
            {
                var portDes = this.GetPlugInDes(slotIndex);
                if (!string.IsNullOrWhiteSpace(portDes))
                {
                    // SlotId holds the channel ID (UNIV_SLOT_MIN plus slotIndex), not the raw slot
                    // index, and GetDiagnoseSlot hands that value to CommonDiagnoseFunction.
                    this.PortTypeList.Add(new ChannelElementViewModel(itemIndex++, (ushort)(PPICDConstants.COMMSChannelID_UNIV_SLOT_MIN + slotIndex), portDes));
                }
            }
        }
        /// <summary>
        /// Initialize the CommPort Type List
        /// </summary>
        private void InitializeCommPortTypeList()
        {
            if (CommPortTypeList == null)
            {
                return;
            }

            CommPortTypeList.Clear();

            ushort itemIndex = 0;
            // A single serial entry stands for both the embedded and plug-in serial channels;
            // which channel is used is chosen from PortTypeList.
            if (this.IsEmbeddedDiagnoseSupported() || this.IsPluginSerialDiagnoseSupported())
            {
                this.CommPortTypeList.Add(new PortTypeElementViewModel(itemIndex++, DiagnosePortType.SerialPort, PresentationAndUIRes.Micro800ToolBarMenuSerialPortItemCaption));
            }

            if (SuperTDB.Instance.IsEthernetSupported)
            {
                this.CommPortTypeList.Add(new PortTypeElementViewModel(itemIndex++, DiagnosePortType.EthernetPort, PresentationAndUIRes.Micro800ToolBarMenuEthernetItemCaption));
            }

            if (IsDeviceNetDiagnoseSupported())
            {
                // itemIndex is not incremented because no entry follows.
                this.CommPortTypeList.Add(new PortTypeElementViewModel(itemIndex, DiagnosePortType.DeviceNetPort, PresentationAndUIRes.Micro800ToolBarMenuDeviceNetItemCaption));
            }
        }
        /// <summary>
        /// Initialize the ethernet protocal type list
        /// </summary>
        private void InitializeProtocolList()
        {
            if (this.EthernetProtocolList == null)
            {
                return;
            }

            this.EthernetProtocolList.Clear();

            ushort itemIndex = 0;

            // General is always present at index 0; Socket takes index 1 only when socket
            // programming is supported.
            this.EthernetProtocolList.Add(new ProtocolElementViewModel(itemIndex++, EthernetProtocolType.General, PresentationAndUIRes.EthernetProtocolGeneralValue));

            if (SuperTDB.Instance.IsSocketProgrammingSupported)
            {
                this.EthernetProtocolList.Add(new ProtocolElementViewModel(itemIndex, EthernetProtocolType.Socket, PresentationAndUIRes.EthernetProtocolSocketValue));
            }
        }
        /// <summary>
        /// Get channel item slot number by index
        /// </summary>
        /// <param name="selectedIndex">selected combox box item disaply index</param>
        /// <returns>slot</returns>
        public ushort GetDiagnoseSlot(int selectedIndex)
        {
            // Returns the first entry whose ItemIndex matches and throws when none does, for
            // example when the index is outside the current list after a rebuild.
            foreach (var item in this.PortTypeList.Where(channelElementViewModel => channelElementViewModel.ItemIndex == selectedIndex))
            {
                return item.SlotId;
            }

            throw new Exception("Can't locate the selected index.");
        }
        /// <summary>
        /// Get Port type by selectedIndex
        /// </summary>
        /// <param name="selectedIndex">selected combox box item disaply index</param>
        /// <returns>port type</returns>
        public DiagnosePortType GetCommPortType(int selectedIndex)
        {
            foreach (var item in this.CommPortTypeList.Where(portTypeElementViewModel => portTypeElementViewModel.ItemIndex == selectedIndex))
            {
                return item.PortType;
            }

            throw new Exception("Can't locate the selected index.");
        }

        /// <summary>
        /// Get Protocal type by selectedIndex
        /// </summary>
        /// <param name="selectedIndex">selected combox box item disaply index</param>
        /// <returns>ethenet protocal type</returns>
        public EthernetProtocolType GetProtocolType(int selectedIndex)
        {
            // Performs the same lookup as the two methods above, written as an explicit loop; it
            // throws when no protocol has the index.
            foreach (ProtocolElementViewModel protocol in this.EthernetProtocolList)
            {
                if (protocol.ItemIndex == selectedIndex)
                {
                    return protocol.EthernetProtocolType;
                }
            }

            throw new Exception("Can't locate the protocol index.");
        }
        /// <summary>
        /// raise the PortTypeChanged event.
        /// </summary>
        /// <param name="e">Event Argu</param>
        private void OnPortTypeIndexChanged(EventArgs e)
        {
            EventHandler handler = null;
            // The delegate is copied into a local before testing it, so a handler removed between
            // the null check and the call cannot leave a null delegate to invoke; the three
            // raisers below use the same pattern.
            Interlocked.Exchange(ref handler, this.PortTypeIndexChanged);
            if (handler != null)
            {
                handler(this, e);
            }
        }
        /// <summary>
        /// Raise the Comm Port Type Changed event.
        /// </summary>
        /// <param name="e">event argu</param>
        private void OnCommPortTypeChanged(EventArgs e)
        {
            EventHandler handler = null;
            Interlocked.Exchange(ref handler, this.CommPortTypeIndexChanged);
            if (handler != null)
            {
                handler(this, e);
            }
        }
        /// <summary>
        /// Raise the Protocal Type Changed event.
        /// </summary>
        /// <param name="e">event argu</param>
        private void OnProtocolTypeChanged(EventArgs e)
        {
            EventHandler handler = null;
            Interlocked.Exchange(ref handler, this.ProtocolTypeIndexChanged);
            if (handler != null)
            {
                handler(this, e);
            }
        }
        /// <summary>
        /// Raise the ResetCounter event.
        /// </summary>
        /// <param name="e">event argu</param>
        private void OnResetCounterClicked(EventArgs e)
        {
            EventHandler handler = null;
            Interlocked.Exchange(ref handler, this.ResetCountersClicked);
            if (handler != null)
            {
                handler(this, e);
            }
        }
        #region Private Methods

        /// <summary>
        /// A new configuration can change which ports and protocols exist, so all lists are rebuilt
        /// and any open diagnose tool window is closed.
        /// </summary>
        private void DeviceInfoConfigurationRefreshed(object sender, EventArgs e)
        {
            this.InitializeCommPortTypeList();
            this.InitializePortTypeList();
            this.InitializeProtocolList();
            this.CloseDiagnoseToolWindow();
        }
        /// <summary>
        /// Get the current diagnostic port settings caption.
        /// </summary>
        /// <returns>current diagnostic port setting.</returns>
        private string GetCurrentConfigSettingCaption()
        {
            string diagnosticPortSetting = string.Empty;
            // Port types without a case here, such as USBPort, leave the caption empty.
            switch (this.GetCurrentDiagnoseType())
            {
                case DiagnosePortType.SerialPort:
                    diagnosticPortSetting = this.GetSerialPortRelatedCaption();
                    break;
                case DiagnosePortType.EthernetPort:
                    diagnosticPortSetting = this.GetEthernetCaption();
                    break;
                case DiagnosePortType.DeviceNetPort:
                    diagnosticPortSetting = this.GetDeviceNetCaption();
                    break;
            }

            return diagnosticPortSetting;
        }
        /// <summary>
        /// Network Diagnose Cnflict Caption - Ethernet
        /// </summary>
        /// <returns>caption of current diagnostic port setting</returns>
        private string GetEthernetCaption()
        {
            var ethernetPortContent = PresentationAndUIRes.Micro800ToolBarMenuEthernetItemCaption;

            return string.Format(PresentationAndUIRes.CommDiagnoseConflictInfoLblCaption, ethernetPortContent); //combine caption
        }
        /// <summary>
        /// Network Diagnose Cnflict Caption - Serial
        /// </summary>
        private string GetSerialPortRelatedCaption()
        {
            ushort slot = this.GetCurrentSlot();
            // Only the embedded channel ID gets the embedded caption; any other slot value is
            // passed into the plug-in caption unchanged, with no one-based adjustment like the one
            // in GetPlugInDes.
            if (PPICDConstants.COMMSChannelID_EMBD_SERIAL_1 == slot)
            {
                return string.Format(PresentationAndUIRes.CommDiagnoseConflictInfoLblCaption, PresentationAndUIRes.Micro800ToolBarMenuEmbeddedSerialItemCaption);
            }
            else
            {
                string plugInSerial = string.Format(PresentationAndUIRes.DiagnosticsPlugInConflictSettingCaption, slot);

                return string.Format(PresentationAndUIRes.PlugInConflictSettingCaption, plugInSerial);
            }
        }
        /// <summary>
        /// Network Diagnose Cnflict Caption - DeviceNet
        /// </summary>
        private string GetDeviceNetCaption()
        {
            int? slotIndex = this.GetDeviceNetDiagnoseSlot();
            // A null slot falls back to the generic DeviceNet caption; otherwise the slot is shown
            // one-based, so slot 0 is shown as 1.
            string channelDescription = slotIndex.HasValue ? string.Format(PresentationAndUIRes.DiagnosticsDNETConflictSettingCaption, slotIndex.Value + 1) : PresentationAndUIRes.DiagnosticsDNETCaption;
            return string.Format(PresentationAndUIRes.PlugInDNETConflictSettingCaption, channelDescription);
        }
        #endregion

        public event EventHandler PortTypeIndexChanged;

        public void ChangePortTypeIndex(int selectedIndex)
        {
            // While offline, a selection is ignored entirely: nothing is stored, raised or
            // notified.
            if (!IsOnline)
            {
                return;
            }

            // GetDiagnoseSlot throws for an unknown index before the shared selection is changed
            // or the event is raised.
            CommonDiagnoseFunction.DiagnoseSelectedSlot = this.GetDiagnoseSlot(selectedIndex);
            // sent out port type select changed event
            OnPortTypeIndexChanged(new EventArgs());

            // IsOnline is already known to be true past the guard, so this reduces to
            // "configuration differs".
            this.isDiagnoseConflictCaptionShown = IsOnline && !this.IsSameConfiguration();
            // if caption was shown, notify the view change event directly.
            NotifyPropertyChanged("IsDiagnoseConflictCaptionShown");
            NotifyPropertyChanged("NetworkDiagnoseConflictCaption");

            NotifyPropertyChanged("IsResetButtonEnabled");
            NotifyPropertyChanged("DriverName");
            NotifyPropertyChanged("IsModbusRTUDriver");
            NotifyPropertyChanged("IsCIPSerialDriver");
            NotifyPropertyChanged("IsEthernetPort");
            NotifyPropertyChanged("IsResetButtonVisibleForEthernetPort");
        }

        public event EventHandler CommPortTypeIndexChanged;

        public void ChangeCommPortTypeIndex(int selectedIndex)
        {
            if (!IsOnline)
            {
                return;
            }

            // Same order as ChangePortTypeIndex: store the new selection, raise the event, then
            // recompute the caption flag and notify.
            CommonDiagnoseFunction.DiagnoseSelectedPortType = this.GetCommPortType(selectedIndex);
            OnCommPortTypeChanged(new EventArgs());

            this.isDiagnoseConflictCaptionShown = IsOnline && !this.IsSameConfiguration();
            // if caption was shown, notify the view change event directly.
            NotifyPropertyChanged("IsDiagnoseConflictCaptionShown");
            NotifyPropertyChanged("NetworkDiagnoseConflictCaption");

            NotifyPropertyChanged("IsResetButtonEnabled");
            NotifyPropertyChanged("DriverName");
            NotifyPropertyChanged("IsModbusRTUDriver");
            NotifyPropertyChanged("IsCIPSerialDriver");
            NotifyPropertyChanged("IsSerialPortSelected");
            NotifyPropertyChanged("IsEthernetPort");
            NotifyPropertyChanged("IsResetButtonVisibleForEthernetPort");
            // Only a comm-port change also notifies ProtocolSelection, since switching the port
            // type can bring the Ethernet protocol choice into view.
            NotifyPropertyChanged("ProtocolSelection");
        }

        public event EventHandler ProtocolTypeIndexChanged;

        public void ChangeProtocolTypeIndex(int selectedIndex)
        {
            if (!IsOnline)
            {
                return;
            }
            
            // GetProtocolType throws for an unknown index, which leaves the stored protocol and
            // its event untouched.
            CommonDiagnoseFunction.EthernetSelectedProtocolType = this.GetProtocolType(selectedIndex);
            OnProtocolTypeChanged(new EventArgs());

            this.isDiagnoseConflictCaptionShown = IsOnline && !this.IsSameConfiguration();
            // if caption was shown, notify the view change event directly.
            NotifyPropertyChanged("IsDiagnoseConflictCaptionShown");
            NotifyPropertyChanged("NetworkDiagnoseConflictCaption");

            NotifyPropertyChanged("IsResetButtonEnabled");
            NotifyPropertyChanged("DriverName");
            NotifyPropertyChanged("IsModbusRTUDriver");
            NotifyPropertyChanged("IsCIPSerialDriver");
            NotifyPropertyChanged("IsSerialPortSelected");
            NotifyPropertyChanged("IsEthernetPort");
            NotifyPropertyChanged("IsResetButtonVisibleForEthernetPort");
        }

        public event EventHandler ResetCountersClicked;

        public void ResetCounters()
        {
            if (!IsOnline)
            {
                return;
            }
         
            // No reset happens here; subscribers to ResetCountersClicked perform it, and the event
            // is raised only while online.
            this.OnResetCounterClicked(new EventArgs());
        }
        /// <summary>
        /// PortType selection list
        /// </summary>
        public ObservableCollection<ChannelElementViewModel> PortTypeList
        {
            get;
            set;
        }
        /// <summary>
        /// Communication Port type list.
        /// </summary>
        public ObservableCollection<PortTypeElementViewModel> CommPortTypeList
        {
            get;
            set;
        }
        /// <summary>
        /// Current selected item index (of slot list)
        /// </summary>
        public ushort PortTypeSelection
        {
            get
            {
                try
                {
                    // When no channel has the current slot, FirstOrDefault yields 0, which selects
                    // the first item; any exception, including a list not yet created, also falls
                    // back to 0.
                    var index = this.GetCurrentSlot();
                    return this.PortTypeList.Where(channelElementViewModel => channelElementViewModel.SlotId == index)
                                            .Select(channelElementViewModel => channelElementViewModel.ItemIndex)
                                            .FirstOrDefault();
                }
                catch (System.Exception)
                {
                    return 0;
                }
            }
        }
        /// <summary>
        /// Communication Protocal list. including sokect, http, ethernet...
        /// </summary>
        public ObservableCollection<ProtocolElementViewModel> EthernetProtocolList { get; set; }

        /// <summary>
        /// Current selected communication protocol index.
        /// </summary>
        public ushort ProtocolSelection
        {
            get
            {
                try
                {
                    var currentProtocolType = CommonDiagnoseFunction.EthernetSelectedProtocolType;
                    // Same fallback as PortTypeSelection: an unmatched protocol or an exception
                    // selects index 0.
                    return this.EthernetProtocolList.Where(protocolElementViewModel => protocolElementViewModel.EthernetProtocolType == currentProtocolType)
                                                .Select(protocolElementViewModel => protocolElementViewModel.ItemIndex)
                                                .FirstOrDefault();
                }
                catch (System.Exception)
                {
                    return 0;
                }
            }
        }
        /// <summary>
        /// Virtual method to get the current slot.
        /// </summary>
        public virtual ushort GetCurrentSlot()
        {
            // These virtual members pass straight through to CommonDiagnoseFunction, so derived
            // classes can supply their own slot, port type and support checks.
            return CommonDiagnoseFunction.GetSelectedSlot();
        }
        /// <summary>
        /// Virtual method to get the current diagnose port type.
        /// </summary>
        public virtual DiagnosePortType GetCurrentDiagnoseType()
        {
            return CommonDiagnoseFunction.GetCommPortType();
        }
        /// <summary>
        /// Virtual method to get the current serial port object.
        /// </summary>
        /// <returns>serial port object</returns>
        public virtual SerialPortObject GetCurrentSerialPortObj()
        {
            return CommonDiagnoseFunction.GetSerialObject();
        }
        /// <summary>
        /// Virtual method to determine whether is embedded diagnose or not.
        /// </summary>
        /// <returns>true if support, otherwise, false</returns>
        public virtual bool IsEmbeddedDiagnoseSupported()
        {
            return CommonDiagnoseFunction.IsEmbeddedDiagnoseSupported();
        }
        /// <summary>
        /// Virtual method to determine whether is plugin diagnose or not.
        /// </summary>
        /// <returns>true if support, otherwise, false</returns>
        public virtual bool IsPluginSerialDiagnoseSupported()
        {
            return CommonDiagnoseFunction.IsPluginSerialDiagnoseSupported();
        }
        /// <summary>
        /// Virtual method to determine whether is plugin diagnose or not.
        /// </summary>
        /// <returns>true if support, otherwise, false</returns>
        public virtual bool CheckIsPluginSerialDiagnoseSupported(int slot)
        {
            return CommonDiagnoseFunction.IsPluginSerialDiagnoseSupported(slot);
        }
        /// <summary>
        /// Virtual Method to deterimine whether is DeviceNet diagnose or not.
        /// </summary>
        /// <returns>true if supports, otherwise, false</returns>
        public virtual bool IsDeviceNetDiagnoseSupported()
        {
            return CommonDiagnoseFunction.IsDeviceNetDiagnoseSupported();
        }
        /// <summary>
        /// Virtual method to get DeviceNetDiagnose slot
        /// </summary>
        protected virtual int? GetDeviceNetDiagnoseSlot()
        {
            return CommonDiagnoseFunction.GetDeviceNetDiagnoseSlot();
        }
        /// <summary>
        /// CommPort Type Selection
        /// </summary>
        public ushort CommPortTypeSelection
        {
            get
            {
                try
                {
                    var portType = this.GetCurrentDiagnoseType();
                    // An unmatched port type or an exception falls back to item 0.
                    return this.CommPortTypeList.Where(portTypeElementViewModel => portTypeElementViewModel.PortType == portType)
                                                 .Select(portTypeElementViewModel => portTypeElementViewModel.ItemIndex)
                                                 .FirstOrDefault();
                }
                catch (System.Exception)
                {
                    return 0;
                }
            }
        }
        /// <summary>
        /// Whether need to show the conflict caption. For disgonse combox item changed.
        /// </summary>
        public bool IsDiagnoseConflictCaptionShown
        {
            get
            {
                return this.isDiagnoseConflictCaptionShown;
            }

            set
            {
                // The setter raises no notification; callers use NotifyPropertyChanged or Refresh
                // to update the view.
                this.isDiagnoseConflictCaptionShown = value;
            }
        }
        /// <summary>
        /// Virtual Method to determine whether the diagnostic and comms are using same communications port.
        /// </summary>
        public virtual bool IsSameConfiguration()
        {
           return CommonDiagnoseFunction.IsSameConfiguration();
        }
        /// <summary>
        /// Network ping type selected fail caption
        /// </summary>
        public string NetworkDiagnoseConflictCaption
        {
            get
            {
                if(!IsDiagnoseConflictCaptionShown)
                {
                    // With the flag off, the view gets an empty string instead of a conflict
                    // message.
                    return string.Empty;
                }
                return this.GetCurrentConfigSettingCaption();
            }
        }

        public bool IsCIPSerialDriver
        {
            get
            {
                // Both driver checks return false when the serial port is not selected or no
                // serial object is available.
                if (!IsSerialPortSelected)
                {
                    return false;
                }

                SerialPortObject tempObj = this.GetCurrentSerialPortObj();

                if (null == tempObj)
                {
                    return false;
                }

                return (tempObj.ComDriver == SerialPortObject.eComDriver.CIP);
            }
        }

        public bool IsModbusRTUDriver
        {
            get
            {
                if (!IsSerialPortSelected)
                {
                    return false;
                }

                SerialPortObject tempObj = this.GetCurrentSerialPortObj();
                
                if (null == tempObj)
                {
                    return false;
                }

                return (tempObj.ComDriver == SerialPortObject.eComDriver.ModbusRTU);
            }
        }

        public bool IsResetButtonEnabled
        {
            // Reset is allowed only while online and when the diagnose port matches the comms
            // configuration.
            get { return IsOnline && this.IsSameConfiguration(); }
        }

        public bool IsEthernetPort
        {
            get 
            { 
                return (this.GetCurrentDiagnoseType() == DiagnosePortType.EthernetPort); 
            }
        }
        /// <summary>
        /// Reset button visible control 
        /// </summary>
        public bool IsResetButtonVisibleForEthernetPort
        {
            get
            {
                // protocol socket not show
                if (this.GetCurrentDiagnoseType() != DiagnosePortType.EthernetPort)
                {
                    return false;
                }
                // Only Ethernet diagnosis shows this reset button, and it stays hidden when the
                // socket protocol is selected.
                return !CommonDiagnoseFunction.IsSocketProtocolType;
            }
        }
        /// <summary>
        /// Whether the serial port diagnose port is selected.
        /// </summary>
        public bool IsSerialPortSelected
        {
            get
            {
                return (this.GetCurrentDiagnoseType() == DiagnosePortType.SerialPort);
            }
        }

        public bool IsViewEnabled
        {
            get
            {
                return IsOnline && !IsDownloading;
            }
        }

        public string DriverName
        {
            get
            {
                switch (this.GetCurrentDiagnoseType())
                {
                    case DiagnosePortType.EthernetPort:
                        return PresentationAndUIRes.Micro800ToolBarMenuEthernetItemCaption;
                    case DiagnosePortType.USBPort:
                        return PresentationAndUIRes.Micro800ToolBarMenuUSBItemCaption;
                    case DiagnosePortType.SerialPort:
                        return this.GetSerialPortDriverName();
                    case DiagnosePortType.DeviceNetPort:
                        return PresentationAndUIRes.Micro800ToolBarMenuDeviceNetItemCaption;
                    default:
                        return string.Empty;
                }           
            }
        }
        /// <summary>
        /// Get string name base on associate serial object
        /// </summary>
        /// <returns>driver string mapping</returns>
        private string GetSerialPortDriverName()
        {
            var tempObj = this.GetCurrentSerialPortObj();
            if (null != tempObj)
            {
                switch(tempObj.ComDriver)
                {
                    case SerialPortObject.eComDriver.ModbusRTU:
                        {
                            return PresentationAndUIRes.SerialPortEComDriverModbusRtuRangeValue;
                        }
                    case SerialPortObject.eComDriver.CIP:
                        {
                            // The CIP driver is shown with the DF1 caption resource.
                            return PresentationAndUIRes.SerialPortEComDriverDF1RangeValue;
                        }
                    case SerialPortObject.eComDriver.ASCII:
                        {
                            return PresentationAndUIRes.SerialPortEComDriverASCIIRangeValue;
                        }
                    default:
                        {
                            // Any other driver value is shown with the shutdown caption; a missing
                            // serial object gives an empty string.
                            return PresentationAndUIRes.SerialPortEComDriverShutdownRangeValue;
                        }
                }
            }
            return string.Empty;
        }
        /// <summary>
        /// notify all update.
        /// </summary>
        public void Refresh()
        {
            // Dirty monitoring is turned off for the duration of these notifications and turned
            // back on afterwards.
            this.SetEnableDirtyMonitor(false);

            base.OnPropertyChanged("IsDiagnoseConflictCaptionShown");
            base.OnPropertyChanged("IsResetButtonEnabled");
            base.OnPropertyChanged("CommPortTypeSelection");
            base.OnPropertyChanged("PortTypeSelection");
            base.OnPropertyChanged("DriverName");
            base.OnPropertyChanged("IsSerialPortSelected");
            base.OnPropertyChanged("IsModbusRTUDriver");
            base.OnPropertyChanged("IsCIPSerialDriver");
            base.OnPropertyChanged("NetworkDiagnoseConflictCaption");
            base.OnPropertyChanged("ProtocolSelection");

            this.SetEnableDirtyMonitor(true);
        }

        protected override void ControllerIsOnlineChanged(object sender, EventArgs e)
        {
            base.ControllerIsOnlineChanged(sender, e);

            // Coming online rebuilds the lists and recomputes the caption flag; going offline only
            // closes the tool window and leaves the flag as it was.
            if (IsOnline)
            {
                this.InitializeCommPortTypeList();
                this.InitializePortTypeList();
                this.InitializeProtocolList();

                this.isDiagnoseConflictCaptionShown = IsOnline && !this.IsSameConfiguration();
                NotifyPropertyChanged("IsViewEnabled");
                NotifyPropertyChanged("IsDiagnoseConflictCaptionShown");
                NotifyPropertyChanged("IsResetButtonEnabled");
                NotifyPropertyChanged("NetworkDiagnoseConflictCaption");
            }
            else
            {
                this.CloseDiagnoseToolWindow();
            }
        }
        /// <summary>
        /// Base class utility method to be override by subclass for subclass specfic
        /// cleanup actions.
        /// </summary>
        public override void CleanUp()
        {
            // The finally block makes base.CleanUp run even if removing the handler throws.
            try
            {
                if (DeviceInfoInstance != null)
                {
                    DeviceInfoInstance.ConfigurationRefreshed -= this.DeviceInfoConfigurationRefreshed;
                }
            }
            finally
            {
                base.CleanUp();
            }
        }

        protected override void OnDownloadingModeChanged(object sender, EventArgs e)
        {
            base.OnDownloadingModeChanged(sender, e);

            // A download mode change recomputes the caption flag but does not rebuild the lists.
            this.isDiagnoseConflictCaptionShown = IsOnline && !this.IsSameConfiguration();
            NotifyPropertyChanged("IsViewEnabled");
            NotifyPropertyChanged("IsDiagnoseConflictCaptionShown");
            NotifyPropertyChanged("IsResetButtonEnabled");
            NotifyPropertyChanged("NetworkDiagnoseConflictCaption");
        }

        /// <summary>
        /// Refresh the caption. Called only by View directly.
        /// </summary>
        public void RefreshDiagnoseConflictCaption()
        {
           // Applies the same flag rule as the selection handlers, without raising any selection
           // event.
           this.isDiagnoseConflictCaptionShown = IsOnline && !this.IsSameConfiguration();

           NotifyPropertyChanged("IsDiagnoseConflictCaptionShown");
           NotifyPropertyChanged("NetworkDiagnoseConflictCaption");
        }
    }
}
