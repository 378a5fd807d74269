/*
 * Binds one controller serial channel's configuration to the view by wrapping the serial port,
 * ASCII, Modbus and DF1 CIP objects for that channel, plus a remote LCD record, and exposing their
 * attributes as properties that write straight into those objects and raise change notifications.
 * SetCIPObjects looks the objects up by GUID and channel instance and then calls Refresh, so it
 * has to run before most properties are read, because they dereference the objects without null
 * checks. Changing the driver or the control line cascades into dependent settings, into the
 * option lists offered and into the availability flags. Localized display strings are mapped to
 * enum values in both directions. When the remote LCD is configured on the embedded port, it
 * forces that port to DF1 at a fixed baud rate and disables editing. Validation is done per
 * property name, and online and debug state decide editability and the diagnose button.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
using SELDALOR.Micro800.Globalization;
using SELDALOR.UI.Framework;

namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.ViewModel
{
    public class SerialPortViewModel: DiagnoseViewModelBase
    {
        /// <summary>
        /// Extends the serial object's control-line choices with an RS485 entry.
        /// enhancedControlLine maps the first four members to eControlLine by numeric cast, while
        /// RS485 is stored as a hardware implementation rather than as a control line.
        /// </summary>
        public enum EnhancedControlLine
        {
            No_Handshake,
            Full_Duplex,
            Half_Duplex,
            Half_Duplex_Continuous_Carrier,
            RS485
        }

        /// <summary>
        /// Used only by EnterRemoteLCDMode.
        /// </summary>
        private const int REMOTELCD_BAUDRATE = 38400;

        /// <summary>
        /// CIP objects for the current channel, filled by SetCIPObjects. Nearly every property
        /// below dereferences one of them, so they must be set before bindings read those
        /// properties.
        /// </summary>
        SerialPortObject serialPortObj;
        ASCIIComDriverObject asciiObj;
        ModbusSerialLinkObject modbusObj;
        DF1ComDriverObject df1Obj;
        /// <summary>
        /// Looked up with the fixed instance ushort.MaxValue instead of the channel instance, so
        /// every channel's view model uses the same lookup key.
        /// </summary>
        RemoteLCDConfig remoteLCDObj;
        /// <summary>
        /// Holds ushort.MaxValue only until the constructor assigns the real channel ID.
        /// </summary>
        private ushort instance = ushort.MaxValue;
        RelayCommand showDiagnoseAction;
        bool isDiagnoseButtonEnable;
        /// <summary>
        /// Cached localized name of the chosen control line. When it is null or empty, the next
        /// read of SelectedControlLine rebuilds it from enhancedControlLine.
        /// </summary>
        string selectedControlLine;
        /// <summary>
        /// True while the remote LCD does not own the port. It starts true and is set false only
        /// while the channel is the embedded one.
        /// </summary>
        private bool remoteLCDNotConfigured = true;
        /// <summary>
        /// Set by the RemoteLCDNotConfigured getter when UserConfigured no longer matches the
        /// cached flag. Refresh consumes it to reset the port when the LCD is released.
        /// </summary>
        private bool remoteLCDSerialConfigChange = false;
        
        public SerialPortViewModel(int slot)
        {
            SetEnableDirtyMonitor(true);
            remoteLCDNotConfigured = true;
            // A slot of -1 selects the embedded serial channel. Any other slot is cast to ushort
            // and converted to a channel ID by UPSlot2COMMSChannel.
            Instance = slot == -1 ? PPICDConstants.COMMSChannelID_EMBD_SERIAL_1 : PPICDConstants.UPSlot2COMMSChannel((ushort)slot);
        }

        public ushort Instance
        {
            get { return instance; }
            set
            {
                // The assignment raises no change notification. SetCIPObjects bypasses this setter
                // and writes the field directly.
                if (instance != value)
                {
                    instance = value;
                }
            }
        }

        public override void CleanUp()
        {
            try
            {
            }
            finally
            {
                base.CleanUp();
            }
        }

        protected override void OnPropertyChanged(string propertyName)
        {
            // A ControlLine change also changes the derived enhancedControlLine and its localized
            // SelectedControlLine, so both are announced here. The nested call passes a different
            // name, so it goes straight to the base and does not recurse.
            if (String.Equals(propertyName, "ControlLine", StringComparison.Ordinal))
            {
                OnPropertyChanged("enhancedControlLine");
                NotifyPropertyChanged("SelectedControlLine");
            }
            base.OnPropertyChanged(propertyName);
        }

        private bool IsEmbeddedSerialPort
        {
            get { return (this.Instance == PPICDConstants.COMMSChannelID_EMBD_SERIAL_1); }
        }

        #region Properties

        public SerialPortObject SerialObject
        {
            get { return serialPortObj; }
            set
            {
                // A plain reference swap with no notification. The caller, SetCIPObjects, follows
                // up with Refresh.
                if (value != serialPortObj)
                {
                    serialPortObj = value;
                }
            }
        }

        public ASCIIComDriverObject ASCIIObject
        {
            get { return asciiObj; }
            set
            {
                if (value != asciiObj)
                {
                    asciiObj = value;
                }
            }
        }

        public ModbusSerialLinkObject ModbusObject
        {
            get { return modbusObj; }
            set
            {
                if (value != modbusObj)
                {
                    modbusObj = value;
                }
            }
        }

        public DF1ComDriverObject DF1Object
        {
            get { return df1Obj; }
            set
            {
                if (value != df1Obj)
                {
                    df1Obj = value;
                }
            }
        }

        public RemoteLCDConfig RemoteLCDObject 
        {
            get { return remoteLCDObj; }
            set
            {
                // The cached flag is recomputed only when the reference changes. On the embedded
                // channel it mirrors !UserConfigured; on any other channel, or for null, the port
                // counts as not configured. Later changes to UserConfigured on the same object are
                // picked up by the RemoteLCDNotConfigured getter.
                if (value != remoteLCDObj)
                {
                    remoteLCDObj = value;
                    if ((null != remoteLCDObj) && (IsEmbeddedSerialPort))
                    {
                        remoteLCDNotConfigured = !remoteLCDObj.UserConfigured;
                    }
                    else
                    {
                        remoteLCDNotConfigured = true;
                    }
                }
            }
        }

        public RelayCommand ShowDiagnoseAction
        {
            get
            {
                // Created on first access and then reused. The command parameter is ignored.
                if (showDiagnoseAction == null)
                {
                    showDiagnoseAction = new RelayCommand(param => this.ShowDiagnoseControl());
                }
                return showDiagnoseAction;
            }
        }

        #endregion

        protected override void OnRmdModeChanged(object sender, RmdModeChangedEventArgs args)
        {
            // Editing is allowed only while the controller is offline and not in RMD mode.
            IsViewEditable = !IsOnline && !IsInRmdMode();

            // The other state handlers are replayed so each one re-evaluates against the new mode.
            // IsControlEnabled is raised last because it reads the IsViewEditable value set above.
            ControllerIsOnlineChanged(this, EventArgs.Empty);
            OnControllerStateChanged(this, EventArgs.Empty);
            OnDebugModeChanged(this, EventArgs.Empty);
            OnBuildModeChanged(this, EventArgs.Empty);
            OnDownloadingModeChanged(this, EventArgs.Empty);
            NotifyPropertyChanged("IsControlEnabled");
        }

        public void SetCIPObjects(ushort instance)
        {
            // do not monitor changes while restoring values
            SetEnableDirtyMonitor(false);

            // Writes the field directly, skipping the Instance setter. The lookups below use the
            // parameter.
            this.instance = instance;

            // With no device info attached, the previously held objects stay in place and Refresh
            // still runs against them. Each as-cast yields null when the found object has a
            // different type.
            if (DeviceInfoInstance != null)
            {
                SerialObject = DeviceInfoInstance.FindObject(SuperTDBConstants.GUID_SerialPort, instance) as SerialPortObject;
                ASCIIObject = DeviceInfoInstance.FindObject(SuperTDBConstants.GUID_ASCII, instance) as ASCIIComDriverObject;
                ModbusObject = DeviceInfoInstance.FindObject(SuperTDBConstants.GUID_Modbus, instance) as ModbusSerialLinkObject;
                DF1Object = DeviceInfoInstance.FindObject(SuperTDBConstants.GUID_DF1, instance) as DF1ComDriverObject;
                // The remote LCD record is looked up with ushort.MaxValue, not the channel
                // instance. The null check and the as-cast together leave RemoteLCDObject null
                // when nothing is found or the type differs.
                var rObj = DeviceInfoInstance.FindObject(SuperTDBConstants.GUID_RemoteLCDConfig, ushort.MaxValue) ;
                if ( rObj != null )
                    RemoteLCDObject = rObj as RemoteLCDConfig;
                else
                    RemoteLCDObject = null;
            }

            // Refresh runs while the dirty monitor is still off, so its remote LCD adjustments and
            // control-line resync happen inside the same restore window. Monitoring is re-enabled
            // only afterwards.
            Refresh();
            SetEnableDirtyMonitor(true);
        }

        /// <summary>
        /// Returns null for valid values and for any property name not listed. Each case reads the
        /// matching CIP object field directly, so the object behind that property must be non-null.
        /// Each bounds array passes element 0 and element 1 as the range shown in the message.
        /// </summary>
        protected override string GetValidationError(string propertyName)
        {
            string error = null;

            switch (propertyName)
            {
                case "FirstAppendChar":
                    // ValidateFirstChar receives the whole AppendChars array, not just element 0.
                    // The same applies to TermiChars below.
                    if (!SerialPortValidator.ValidateFirstChar(asciiObj.AppendChars))
                    {
                        error = String.Format(PresentationAndUIRes.ASCIIDriverCharsFormatMessage, Validators.GetFriendlyLabelName((PresentationAndUIRes.ASCIIDriverAppendCharsCaption)));
                    }
                    break;

                case "FirstTermChar":
                    if (!SerialPortValidator.ValidateFirstChar(asciiObj.TermiChars))
                    {
                        error = String.Format(PresentationAndUIRes.ASCIIDriverCharsFormatMessage, Validators.GetFriendlyLabelName((PresentationAndUIRes.ASCIIDriverTermCharsCaption)));
                    }
                    break;

                case "StationAddress":
                    if (!SerialPortValidator.ValidateStationAddress(df1Obj.StationAddress))
                    {
                        error = String.Format(PresentationAndUIRes.DF1StationAddressOutRangeMessage, PPICDConstants.DF1StationAddrBounds[0], PPICDConstants.DF1StationAddrBounds[1]);
                    }
                    break;

                case "ACKTimeout":
                    if (!SerialPortValidator.ValidateACKTimeout(df1Obj.AckTimeout))
                    {
                        error = String.Format(PresentationAndUIRes.DF1ACKTimeOutRangeMessage, PPICDConstants.DF1AckTimeoutBounds[0], PPICDConstants.DF1AckTimeoutBounds[1]);
                    }
                    break;

                case "ENQRetries":
                    if (!SerialPortValidator.ValidateENQRetries(df1Obj.DF1ENQTransmitLimit))
                    {
                        error = String.Format(PresentationAndUIRes.DF1ENQRetriesOutRangeMessage, PPICDConstants.DF1EnqRetriesBounds[0], PPICDConstants.DF1EnqRetriesBounds[1]);
                    }
                    break;

                case "NAKRetries":
                    if (!SerialPortValidator.ValidateNAKRetries(df1Obj.NakReceiveLimit))
                    {
                        error = String.Format(PresentationAndUIRes.DF1NAKRetiresOutRangeMessage, PPICDConstants.DF1NakRetriesBounds[0], PPICDConstants.DF1NakRetriesBounds[1]);
                    }
                    break;

                case "TransmitRetries":
                    if (!SerialPortValidator.ValidateTransRetries(df1Obj.TransmitRetries))
                    {
                        error = String.Format(PresentationAndUIRes.DF1TransmitRetiresOutRangeMessage, PPICDConstants.DF1XmitRetriesBounds[0], PPICDConstants.DF1XmitRetriesBounds[1]);
                    }
                    break;

                case "UnitAddress":
                    // Whether a unit address is valid depends on the Modbus role, which is why the
                    // ModbusRole setter re-raises UnitAddress.
                    if (!SerialPortValidator.VerifyUnitAddress(modbusObj.ModbusRole, modbusObj.UnitAddress))
                    {
                        error = String.Format(PresentationAndUIRes.ModbusSLUnitAddressInvalidMessage, 
                        PPICDConstants.MBChanelConfigUnitAddressMin, PPICDConstants.MBChanelConfigUnitAddressMax );
                    }
                    break;

                case "RTSPreDelay":
                    if (!SerialPortValidator.ValidateRTSPreDelay(modbusObj.Delay.RTSPreDelay))
                    {
                        error = String.Format(PresentationAndUIRes.MBRTSPreDelayOutRangeMessage, PPICDConstants.MBUDINTBounds[0], 
                        PPICDConstants.MBUDINTBounds[1], PresentationAndUIRes.MicroSecondCaption);
                    }
                    break;

                case "RTSPostDelay":
                    if (!SerialPortValidator.ValidateRTSPostDelay(modbusObj.Delay.RTSPostDelay))
                    {
                        error = String.Format(PresentationAndUIRes.MBRTSPostDelayOutRangeMessage, PPICDConstants.MBUDINTBounds[0], 
                        PPICDConstants.MBUDINTBounds[1], PresentationAndUIRes.MicroSecondCaption);
                    }
                    break;

                case "InterFrameDelay":
                    if (!SerialPortValidator.ValidateInterFrameDelay(modbusObj.Delay.InterFrameDelay))
                    {
                        error = String.Format(PresentationAndUIRes.InterFrameDelayOutRangeMessage, PPICDConstants.MBUDINTBounds[0], 
                        PPICDConstants.MBUDINTBounds[1], PresentationAndUIRes.MicroSecondCaption);
                    }
                    break;

                case "RTSSendDelay":
                    // The serial RTS delays reuse the Modbus pre- and post-delay message formats
                    // but fill them with the serial port's own bounds and unit caption.
                    if (!SerialPortValidator.ValidateRTSSendDelay(serialPortObj.RTSSendDelay))
                    {
                        error = String.Format(PresentationAndUIRes.MBRTSPreDelayOutRangeMessage, PPICDConstants.RtsSendDelayBounds[0], 
                        PPICDConstants.RtsSendDelayBounds[1], PresentationAndUIRes.SerialRTSDelayUnitCaption);
                    }
                    break;

                case "RTSOffDelay":
                    if (!SerialPortValidator.ValidateRTSOffDelay(serialPortObj.RTSOffDelay))
                    {
                        error = String.Format(PresentationAndUIRes.MBRTSPostDelayOutRangeMessage, PPICDConstants.RtsOffBounds[0], 
                        PPICDConstants.RtsOffBounds[1], PresentationAndUIRes.SerialRTSDelayUnitCaption);
                    }
                    break;

                case "ResponseTimer":
                    if (!SerialPortValidator.ValidateResponseTime(modbusObj.ResponseTimer))
                    {
                        // The ResponseTimer, BroadcastPause and Gap messages take only the two
                        // bounds, with no unit argument.
                        error = string.Format(PresentationAndUIRes.MBResponseTimerOutRangeMessage, PPICDConstants.MBUDINTBounds[0], 
                        PPICDConstants.MBUDINTBounds[1]);
                    }
                    break;

                case "BroadcastPause":
                    if (!SerialPortValidator.ValidateBroadcastPause(modbusObj.Delay.BroadcastPause))
                    {
                        error = string.Format(PresentationAndUIRes.MBBroadcastPauseOutRangeMessage, 
                        PPICDConstants.MBUDINTBounds[0], PPICDConstants.MBUDINTBounds[1]);
                    }
                    break;

                case "Gap":
                    if (!SerialPortValidator.ValidateInterCharTimeout(modbusObj.Delay.Gap))
                    {
                        error = String.Format(PresentationAndUIRes.MBInterCharTimeoutOutRangeMessage, PPICDConstants.MBUDINTBounds[0], 
                        PPICDConstants.MBUDINTBounds[1]);
                    }
                    break;
            }

            return error;
        }

        private void Refresh()
        {
            // Reading RemoteLCDNotConfigured can itself set remoteLCDSerialConfigChange, so the
            // first condition must be evaluated before the second. Example: the LCD was configured
            // (cached flag false) and UserConfigured is now false. The getter sees false == false,
            // flips the cached flag to true and sets the change flag. The first branch then fails,
            // and the second resets the port and clears the flag.
            if (RemoteLCDObject != null )
            {
                if (!RemoteLCDNotConfigured && IsEmbeddedSerialPort)
                {
                    // Forces DF1 at the remote LCD baud rate on the embedded port whenever the LCD
                    // is configured.
                    EnterRemoteLCDMode();
                }
                else if (remoteLCDSerialConfigChange && IsEmbeddedSerialPort)
                {
                    LeaveRemoteLCDMode();
                    this.remoteLCDSerialConfigChange = false;
                }
            }

            if (null != SerialObject)
            {
                // Rebuilds the localized name of the current enhancedControlLine and assigns it
                // through the setter. The setter writes to the CIP object only if the string
                // differs from the cached one, and the explicit notification afterwards covers the
                // unchanged case.
                this.SelectedControlLine = LocalizedEnumExtensions.GetControlLineLocalizedNames(
                    Enum.GetValues(typeof(TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.ViewModel.SerialPortViewModel.EnhancedControlLine))
                    .Cast<TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.ViewModel.SerialPortViewModel.EnhancedControlLine>()
                    .Where(x => x == this.enhancedControlLine)).FirstOrDefault();
                NotifyPropertyChanged("SelectedControlLine");
            }
        }

        public SerialPortObject.eHardwareImplementation HardwareImplementation
        {
            get
            {
                // The attribute is stored as a byte. A value that is not a defined
                // eHardwareImplementation member is overwritten in the CIP object with RS232 and
                // logged, so this getter can change the object it reads.
                SerialPortObject.eHardwareImplementation hardwareImplementation = (SerialPortObject.eHardwareImplementation)serialPortObj.HardwareImplementation;
                if (Enum.IsDefined(typeof(SerialPortObject.eHardwareImplementation), hardwareImplementation))
                {
                    return hardwareImplementation;
                }
                else
                {
                    //invalid model, so set this to some default and log...
                    serialPortObj.HardwareImplementation = (byte)SerialPortObject.eHardwareImplementation.RS232;
                    // Re-reads the attribute just written so the returned value matches what the
                    // object now holds.
                    hardwareImplementation = (SerialPortObject.eHardwareImplementation)serialPortObj.HardwareImplementation;
                    Logger.Error("Invalid Serial CIP object attribute (HardwareImplementation) found and recovered automatically!");
                    return hardwareImplementation;
                }
            }

            set
            {
                // Compared as bytes because that is how the serial object stores the attribute.
                if (serialPortObj.HardwareImplementation != (byte)value)
                {
                    serialPortObj.HardwareImplementation = (byte)value;
                    OnPropertyChanged("HardwareImplementation");
                }
            }
        }

        public SerialPortObject.eComDriver Driver
        {
            get
            {
                return serialPortObj.ComDriver;
            }
            set
            {
                // Only an actual driver change cascades: the serial object's UpdateBaudRate is
                // called and every driver-dependent flag and option list is announced.
                if (serialPortObj.ComDriver != value)
                {
                    serialPortObj.ComDriver = value;
                    serialPortObj.UpdateBaudRate();
                    OnPropertyChanged("Driver");
                    OnPropertyChanged("BaudRate");
                    OnPropertyChanged("IsASCIIDriver");
                    OnPropertyChanged("IsDF1Driver");
                    OnPropertyChanged("IsModbusDriver");
                    OnPropertyChanged("IsDriverShutDown");
                    OnPropertyChanged("IsShowUnitAddress");
                    OnPropertyChanged("IsXONXOFFAndEchoModeApplicable");
                    // DF1 and Modbus slave both run without handshake. These writes go straight to
                    // the serial object and bypass the ControlLine setter, which is why
                    // ControlLine is announced explicitly further down.
                    if (serialPortObj.ComDriver == SerialPortObject.eComDriver.DF1)
                    {
                        serialPortObj.ControlLine = SerialPortObject.eControlLine.NO_Handshake;
                    }

                    // Modbus slave also forces eight data bits and RS485 half-duplex media. This
                    // dereferences modbusObj, so a Modbus object must exist for the channel before
                    // this driver is selected.
                    if (serialPortObj.ComDriver == SerialPortObject.eComDriver.ModbusSlave)
                    {
                        serialPortObj.ControlLine = SerialPortObject.eControlLine.NO_Handshake;
                        serialPortObj.DataBits = SerialPortObject.eDataBits.EightBits;
                        OnPropertyChanged("DataBits");
                        modbusObj.Characteristics.Media = ModbusSerialLinkObject.eMedia.RS485_Half_Duplex;
                        OnPropertyChanged("SelectedMedia");
                    }

                    // Every driver change resets the selection to the No_Handshake name. For ASCII
                    // or None this is the only path that rewrites hardware implementation and
                    // control line, through the SelectedControlLine and enhancedControlLine
                    // setters, and only when the cached name differs.
                    this.SelectedControlLine = LocalizedEnumExtensions.GetControlLineLocalizedNames(
                        Enum.GetValues(typeof(TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.ViewModel.SerialPortViewModel.EnhancedControlLine))
                        .Cast<TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.ViewModel.SerialPortViewModel.EnhancedControlLine>()
                        .Where(x => x == EnhancedControlLine.No_Handshake)).FirstOrDefault();
                    OnPropertyChanged("ControlLine");
                    OnPropertyChanged("ControlLineList");
                    OnPropertyChanged("IsDiagnoseSupported");
                    OnPropertyChanged("IsRTSDelayApplicable");
                }
            }
        }

        public uint BaudRate
        {
            get
            {
                return serialPortObj.BaudRate;
            }
            set
            {
                // Unlike Driver, a direct baud change touches no other setting.
                if (serialPortObj.BaudRate != value)
                {
                    serialPortObj.BaudRate = value;
                    OnPropertyChanged("BaudRate");
                }
            }
        }
        
        public SerialPortObject.eParity Parity
        {
            get
            {
                return serialPortObj.Parity;
            }
            set
            {
                if (serialPortObj.Parity != value)
                {
                    serialPortObj.Parity = value;
                    OnPropertyChanged("Parity");
                }
            }
        }

        public bool IsDF1Driver
        {
            get
            {
                return serialPortObj.ComDriver == SerialPortObject.eComDriver.DF1;
            }
        }

        public bool IsModbusDriver
        {
            get { return serialPortObj.ComDriver == SerialPortObject.eComDriver.ModbusSlave; }
        }

        public bool IsASCIIDriver
        {
            get { return serialPortObj.ComDriver == SerialPortObject.eComDriver.ASCII; }
        }

        public bool IsDriverShutDown
        {
            get { return serialPortObj.ComDriver == SerialPortObject.eComDriver.None; }
        }

        public bool IsDiagnoseSupported
        {
            get
            {
                // Diagnosis is offered only for the DF1 and Modbus slave drivers. The Driver
                // setter re-raises this flag on every change.
                return (this.serialPortObj.ComDriver == SerialPortObject.eComDriver.DF1 ||
                    this.serialPortObj.ComDriver == SerialPortObject.eComDriver.ModbusSlave);
            }
        }

        public bool IsDiagnoseButtonEnable
        {
            get { return isDiagnoseButtonEnable; }
            set
            {
                // Raises the notification only on an actual change, so repeated online or debug
                // events with the same result stay silent.
                if (value != isDiagnoseButtonEnable)
                {
                    isDiagnoseButtonEnable = value;
                    NotifyPropertyChanged("IsDiagnoseButtonEnable");
                }
            }
        }

        public IEnumerable<string> ControlLineList
        {
            get
            {
                // Starts from every EnhancedControlLine except Half_Duplex_Continuous_Carrier,
                // which is never offered.
                var controlLines = Enum.GetValues(typeof(TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.ViewModel.SerialPortViewModel.EnhancedControlLine))
                                    .Cast<TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.ViewModel.SerialPortViewModel.EnhancedControlLine>()
                                    .Where(x => x != TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.ViewModel.SerialPortViewModel.EnhancedControlLine.Half_Duplex_Continuous_Carrier);
                // The Micro820 embedded port additionally drops both duplex modes.
                if (IsMicro820SerialPort && IsEmbeddedSerialPort)
                {
                    controlLines = controlLines.Where(x => (x != TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.ViewModel.SerialPortViewModel.EnhancedControlLine.Half_Duplex) && (x != TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.ViewModel.SerialPortViewModel.EnhancedControlLine.Full_Duplex));
                }
                // RS485 is offered only for the ASCII driver on controllers that support it
                if ((IsASCIIRS485SerialPort == false && Driver == SerialPortObject.eComDriver.ASCII) || (Driver != SerialPortObject.eComDriver.ASCII))
                {
                    controlLines = controlLines.Where(x => x != EnhancedControlLine.RS485);
                }
                // Example: a Micro820 embedded port with the ASCII driver and the RS485 feature
                // yields No_Handshake and RS485; the same port with DF1 yields only No_Handshake.
                // The names are localized, and the SelectedControlLine setter maps them back.
                return LocalizedEnumExtensions.GetControlLineLocalizedNames(controlLines);
            }
        }

        public string SelectedControlLine
        {
            get
            {
                // The cache is filled lazily from the current CIP state. Once filled it is
                // returned as is, so it can go stale until Refresh or a Driver change reassigns
                // it.
                if (string.IsNullOrEmpty(selectedControlLine))
                {
                    this.selectedControlLine = LocalizedEnumExtensions.GetControlLineLocalizedNames(
                        Enum.GetValues(typeof(TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.ViewModel.SerialPortViewModel.EnhancedControlLine))
                        .Cast<TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.ViewModel.SerialPortViewModel.EnhancedControlLine>()
                        .Where(x => x == enhancedControlLine)).FirstOrDefault();
                    return this.selectedControlLine;
                }
                else
                return selectedControlLine;
            }
            set
            {
                // Null is ignored and an identical name does nothing, so re-selecting the same
                // entry writes nothing to the CIP object.
                if ((null != value) && !String.Equals(selectedControlLine, value, StringComparison.Ordinal))
                {
                    selectedControlLine = value;
                    // Maps the localized name back to the enum (an unrecognized name becomes
                    // No_Handshake). The enhancedControlLine setter then writes the hardware
                    // implementation and the control line.
                    enhancedControlLine = GetControlLineFromLocalizedNames(selectedControlLine);
                    NotifyPropertyChanged("SelectedControlLine");
                    // XON/XOFF, echo and RTS delay availability all depend on whether half duplex
                    // is selected.
                    OnPropertyChanged("IsXONXOFFAndEchoModeApplicable");
                    OnPropertyChanged("IsRTSDelayApplicable");
                }
            }
        }

        public EnhancedControlLine enhancedControlLine
        {
            get
            {
                // RS485 is not a control-line value. It is signalled by the hardware
                // implementation attribute, which takes precedence over whatever control line is
                // stored.
                if (this.HardwareImplementation == SerialPortObject.eHardwareImplementation.RS485)
                {
                    return EnhancedControlLine.RS485;
                }
                
                // The cast is by numeric value, so it relies on eControlLine and the first four
                // EnhancedControlLine members having matching numbers.
                return (EnhancedControlLine)ControlLine;
            }
            set
            {
                // Any value with no eControlLine member of the same number is treated as RS485:
                // the hardware becomes RS485 and the control line reverts to no handshake.
                // Otherwise the hardware is forced back to RS232, which undoes any earlier RS485
                // choice.
                if (!Enum.IsDefined(typeof(SerialPortObject.eControlLine), (int)value))
                {
                    this.HardwareImplementation = SerialPortObject.eHardwareImplementation.RS485;
                    this.ControlLine = SerialPortObject.eControlLine.NO_Handshake;
                }
                else
                {
                    this.HardwareImplementation = SerialPortObject.eHardwareImplementation.RS232;
                    this.ControlLine = (SerialPortObject.eControlLine)value;
                }

                // Raised unconditionally, even when the setters above found nothing to change. The
                // ControlLine name also makes the OnPropertyChanged override announce
                // enhancedControlLine and SelectedControlLine.
                OnPropertyChanged("HardwareImplementation");
                OnPropertyChanged("ControlLine");
            }
        }

        public SerialPortObject.eControlLine ControlLine
        {
            get
            {
                return serialPortObj.ControlLine;
            }
            set
            {
                if (serialPortObj.ControlLine != value)
                {
                    serialPortObj.ControlLine = value;
                    // Announced as ControlLine, which the override expands into the derived
                    // control-line names.
                    OnPropertyChanged("ControlLine");
                }
            }
        }

        public bool IsNotNOHandshake
        {
            // Reads the raw control line, so an RS485 selection, which is stored as NO_Handshake,
            // counts as no handshake.
            get { return (this.ControlLine != SerialPortObject.eControlLine.NO_Handshake); }
        }

        public SerialPortObject.eDataBits DataBits
        {
            get
            {
                return serialPortObj.DataBits;
            }
            set
            {
                if (serialPortObj.DataBits != value)
                {
                    serialPortObj.DataBits = value;
                    OnPropertyChanged("DataBits");
                }
            }
        }      

        public SerialPortObject.eStopBits StopBits
        {
            get
            {
                return serialPortObj.StopBits;
            }
            set
            {
                if (serialPortObj.StopBits != value)
                {
                    serialPortObj.StopBits = value;
                    OnPropertyChanged("StopBits");
                }
            }
        }
        
        public ASCIIComDriverObject.eDeletionMode DeletionMode
        {
            get
            {
                return asciiObj.DeletionMode;
            }
            set
            {
                if (asciiObj.DeletionMode != value)
                {
                    asciiObj.DeletionMode = value;
                    OnPropertyChanged("DeletionMode");
                }
            }
        }

        public bool IsXONXOFFAndEchoModeApplicable
        {
            get
            {
                // Offered only with the ASCII driver and only outside half duplex; RS485 and full
                // duplex still allow it.
                return IsASCIIDriver && (this.enhancedControlLine != EnhancedControlLine.Half_Duplex);
            }
        }

        public bool XONXOFFEnable
        {
            get
            {
                return asciiObj.XONXOFFEnable;
            }
            set
            {
                if (asciiObj.XONXOFFEnable != value)
                {
                    asciiObj.XONXOFFEnable = value;
                    OnPropertyChanged("XONXOFFEnable");
                }
            }
        }

        public bool EchoMode
        {
            get
            {
                return asciiObj.EchoMode;
            }
            set
            {
                if (asciiObj.EchoMode != value)
                {
                    asciiObj.EchoMode = value;
                    OnPropertyChanged("EchoMode");
                }
            }
        }

        public Byte FirstAppendChar
        {
            get
            {
                // Indexes the append array directly. The second-character properties need the
                // array to hold at least two entries.
                return asciiObj.AppendChars[0];
            }
            set
            {
                if (asciiObj.AppendChars[0] != value)
                {
                    asciiObj.AppendChars[0] = value;
                    OnPropertyChanged("FirstAppendChar");
                }
            }
        }

        public Byte SecondAppendChar
        {
            get
            {
                return asciiObj.AppendChars[1];
            }
            set
            {
                if (asciiObj.AppendChars[1] != value)
                {
                    asciiObj.AppendChars[1] = value;
                    OnPropertyChanged("SecondAppendChar");
                    // The first character is re-raised too, because its validation checks the
                    // whole AppendChars array and its result can change when the second byte does.
                    OnPropertyChanged("FirstAppendChar");
                }
            }
        }

        public Byte FirstTermChar
        {
            get
            {
                return asciiObj.TermiChars[0];
            }
            set
            {
                if (asciiObj.TermiChars[0] != value)
                {
                    asciiObj.TermiChars[0] = value;
                    OnPropertyChanged("FirstTermChar");
                }
            }
        }

        public Byte SecondTermChar
        {
            get
            {
                return asciiObj.TermiChars[1];
            }
            set
            {
                if (asciiObj.TermiChars[1] != value)
                {
                    asciiObj.TermiChars[1] = value;
                    OnPropertyChanged("SecondTermChar");
                    // Re-raises the first termination character because its validation checks the
                    // whole TermiChars array.
                    OnPropertyChanged("FirstTermChar");
                }
            }
        }

        public ushort RTSSendDelay
        {
            get
            {
                return serialPortObj.RTSSendDelay;
            }
            set
            {
                if (serialPortObj.RTSSendDelay != value)
                {
                    serialPortObj.RTSSendDelay = value;
                    OnPropertyChanged("RTSSendDelay");
                }
            }
        }

        public ushort RTSOffDelay
        {
            get
            {
                return serialPortObj.RTSOffDelay;
            }
            set
            {
                if (serialPortObj.RTSOffDelay != value)
                {
                    serialPortObj.RTSOffDelay = value;
                    OnPropertyChanged("RTSOffDelay");
                }
            }
        }

        public ushort StationAddress
        {
            get
            {
                return df1Obj.StationAddress;
            }
            set
            {
                if (df1Obj.StationAddress != value)
                {
                    df1Obj.StationAddress = value;
                    OnPropertyChanged("StationAddress");
                }
            }
        }

        /// <summary>
        /// Expose the DF1 station address range to the view; these are the same bounds the
        /// validation message reports.
        /// </summary>
        public int StationAddressMinValue
        {
            get { return PPICDConstants.DF1StationAddrBounds[0]; }
        }

        public int StationAddressMaxValue
        {
            get { return PPICDConstants.DF1StationAddrBounds[1]; }
        }

        /// <summary>
        /// Read-only here; the DF1 mode is not editable through this view model.
        /// </summary>
        public DF1ComDriverObject.eDF1Mode DF1Mode
        {
            get
            {
                return df1Obj.DF1Mode;
            }
        }

        public DF1ComDriverObject.eErrorDetection ErrorDetection
        {
            get
            {
                return df1Obj.ErrorDetection;
            }
            set
            {
                if (df1Obj.ErrorDetection != value)
                {
                    df1Obj.ErrorDetection = value;
                    OnPropertyChanged("ErrorDetection");
                }
            }
        }

        public DF1ComDriverObject.eEmbeddedResponse EmbeddedResponses
        {
            get
            {
                return df1Obj.EmbeddedResponseEnable;
            }
            set
            {
                if (df1Obj.EmbeddedResponseEnable != value)
                {
                    df1Obj.EmbeddedResponseEnable = value;
                    OnPropertyChanged("EmbeddedResponses");
                }
            }
        }

        public uint ACKTimeout
        {
            get
            {
                return df1Obj.AckTimeout;
            }
            set
            {
                if (df1Obj.AckTimeout != value)
                {
                    df1Obj.AckTimeout = value;
                    OnPropertyChanged("AckTimeout");
                }
            }
        }

        public Byte ENQRetries
        {
            get
            {
                return df1Obj.DF1ENQTransmitLimit;
            }
            set
            {
                if (df1Obj.DF1ENQTransmitLimit != value)
                {
                    df1Obj.DF1ENQTransmitLimit = value;
                    OnPropertyChanged("ENQRetries");
                }
            }
        }

        public Byte NAKRetries
        {
            get
            {
                return df1Obj.NakReceiveLimit;
            }
            set
            {
                if (df1Obj.NakReceiveLimit != value)
                {
                    df1Obj.NakReceiveLimit = value;
                    OnPropertyChanged("NAKRetries");
                }
            }
        }

        public Byte TransmitRetries
        {
            get
            {
                return df1Obj.TransmitRetries;
            }
            set
            {
                if (df1Obj.TransmitRetries != value)
                {
                    df1Obj.TransmitRetries = value;
                    OnPropertyChanged("TransmitRetries");
                }
            }
        }

        public bool IsDuplicateDetection
        {
            get
            {
                return df1Obj.DuplicateDetection;
            }
            set
            {
                if (df1Obj.DuplicateDetection != value)
                {
                    df1Obj.DuplicateDetection = value;
                    OnPropertyChanged("IsDuplicateDetection");
                }
            }
        }

        public ModbusSerialLinkObject.eModbusRole ModbusRole
        {
            get
            {
                return modbusObj.ModbusRole;
            }
            set
            {
                if (modbusObj.ModbusRole != value)
                {
                    // A role change re-raises UnitAddress so its role-dependent validation reruns,
                    // and IsShowUnitAddress because visibility depends on the role.
                    modbusObj.ModbusRole = value;
                    OnPropertyChanged("ModbusRole");
                    OnPropertyChanged("UnitAddress");
                    OnPropertyChanged("IsShowUnitAddress");
                }
            }
        }

        public Byte UnitAddress
        {
            get
            {
                return modbusObj.UnitAddress;
            }
            set
            {
                if (modbusObj.UnitAddress != value)
                {
                    modbusObj.UnitAddress = value;
                    OnPropertyChanged("UnitAddress");
                }
            }
        }

        public bool IsShowUnitAddress
        {
            get
            {
                // The unit address is shown only for the Modbus slave driver when the role is
                // anything other than Slave.
                if (serialPortObj.ComDriver != SerialPortObject.eComDriver.ModbusSlave)
                {
                    return false;
                }
                else if (ModbusSerialLinkObject.eModbusRole.Slave == modbusObj.ModbusRole)
                {
                    return false;
                }

                return true;
            }
        }
        
        public IEnumerable<string> MediaList
        {
            get
            {
                // RS422 and four-wire RS485 are never offered. The Micro820 embedded port also
                // loses RS232 with RTS/CTS, and every other eMedia member remains.
                List<ModbusSerialLinkObject.eMedia> enumList = Enum.GetValues(typeof(ModbusSerialLinkObject.eMedia)).Cast<ModbusSerialLinkObject.eMedia>().ToList();
                if (IsMicro820SerialPort && IsEmbeddedSerialPort )
                {
                    return LocalizedEnumExtensions.GetMediaLocalizedNames(enumList.Cast<ModbusSerialLinkObject.eMedia>().Where(x => (x != ModbusSerialLinkObject.eMedia.RS232_With_RTSCTS) && (x != ModbusSerialLinkObject.eMedia.RS422) && (x != ModbusSerialLinkObject.eMedia.RS485_4Wire)));
                }
                else
                {
                return LocalizedEnumExtensions.GetMediaLocalizedNames(enumList.Cast<ModbusSerialLinkObject.eMedia>().Where(x => x != ModbusSerialLinkObject.eMedia.RS422 && x != ModbusSerialLinkObject.eMedia.RS485_4Wire));
                }
            }
        }

        public string SelectedMedia
        {
            get
            {
                // Localized name of the current Media value, built the same way as the
                // control-line name.
                return LocalizedEnumExtensions.GetMediaLocalizedNames(
                    Enum.GetValues(typeof(ModbusSerialLinkObject.eMedia))
                    .Cast<ModbusSerialLinkObject.eMedia>()
                    .Where(x => x == Media)).FirstOrDefault();
            }
            set
            {
                // Names that are not recognized fall back to RS232 without RTS/CTS. SelectedMedia
                // is announced even when Media did not change.
                Media = GetMediaFromLocalizedNames(value);
                OnPropertyChanged("SelectedMedia");
            }
        }
        
        public ModbusSerialLinkObject.eMedia Media
        {
            get
            {
                return modbusObj.Characteristics.Media;
            }
            set
            {
                if (modbusObj.Characteristics.Media != value)
                {
                    modbusObj.Characteristics.Media = value;
                    OnPropertyChanged("Media");
                    // Whether RTS delays apply depends on the media, so that flag is refreshed
                    // too.
                    OnPropertyChanged("IsRTSDelayApplicable");
                }
            }
        }

        public bool IsRTSDelayApplicable
        {
            get
            {
                // Example: a Modbus slave on RS232 with RTS/CTS shows the RTS delay settings, but
                // the same driver on RS485 half duplex, the media the Driver setter forces, does
                // not. ASCII shows them only in half duplex.
                return (IsModbusDriver && modbusObj.Characteristics.Media == ModbusSerialLinkObject.eMedia.RS232_With_RTSCTS)
                    || (IsASCIIDriver && this.enhancedControlLine == EnhancedControlLine.Half_Duplex);
            }
        }

        /// <summary>
        /// Each Modbus timing value below writes into modbusObj.Delay, except ResponseTimer, which
        /// writes into modbusObj itself. All of them are range-checked against MBUDINTBounds in
        /// GetValidationError.
        /// </summary>
        public uint RTSPreDelay
        {
            get
            {
                return modbusObj.Delay.RTSPreDelay;
            }
            set
            {
                if (modbusObj.Delay.RTSPreDelay != value)
                {
                    modbusObj.Delay.RTSPreDelay = value;
                    OnPropertyChanged("RTSPreDelay");
                }
            }
        }

        public uint RTSPostDelay
        {
            get
            {
                return modbusObj.Delay.RTSPostDelay;
            }
            set
            {
                if (modbusObj.Delay.RTSPostDelay != value)
                {
                    modbusObj.Delay.RTSPostDelay = value;
                    OnPropertyChanged("RTSPostDelay");
                }
            }
        }

        public uint InterFrameDelay
        {
            get
            {
                return modbusObj.Delay.InterFrameDelay;
            }
            set
            {
                if (modbusObj.Delay.InterFrameDelay != value)
                {
                    modbusObj.Delay.InterFrameDelay = value;
                    OnPropertyChanged("InterFrameDelay");
                }
            }
        }

        public uint ResponseTimer
        {
            get
            {
                return modbusObj.ResponseTimer;
            }
            set
            {
                if (modbusObj.ResponseTimer != value)
                {
                    modbusObj.ResponseTimer = value;
                    OnPropertyChanged("ResponseTimer");
                }
            }
        }

        public uint BroadcastPause
        {
            get
            {
                return modbusObj.Delay.BroadcastPause;
            }
            set
            {
                if (modbusObj.Delay.BroadcastPause != value)
                {
                    modbusObj.Delay.BroadcastPause = value;
                    OnPropertyChanged("BroadcastPause");
                }
            }
        }

        public uint Gap
        {
            get
            {
                return modbusObj.Delay.Gap;
            }
            set
            {
                if (modbusObj.Delay.Gap != value)
                {
                    modbusObj.Delay.Gap = value;
                    OnPropertyChanged("Gap");
                }
            }
        }

        public bool RemoteLCDNotConfigured
        {
            get
            {
                // Although it is a getter, on the embedded channel this resynchronizes the cached
                // flag with UserConfigured and records remoteLCDSerialConfigChange for Refresh.
                // When the two are in sync the cached flag is the negation of UserConfigured, so
                // equality signals a change. On other channels the cached value is returned
                // untouched.
                if (IsEmbeddedSerialPort)
                {
                    if (RemoteLCDObject != null)
                    {
                        if (this.remoteLCDNotConfigured == RemoteLCDObject.UserConfigured)
                        {
                            this.remoteLCDNotConfigured = !RemoteLCDObject.UserConfigured;
                            this.remoteLCDSerialConfigChange = true;
                        }
                    }
                    else
                        this.remoteLCDNotConfigured = true;
                }
                return this.remoteLCDNotConfigured;
            }
        }

        public bool IsControlEnabled
        {
            // Controls are editable only when the view is editable and the remote LCD does not own
            // the port.
            get { return (IsViewEditable && RemoteLCDNotConfigured); }
        }

        #region Private Methods

        public override void ShowDiagnoseControl()
        {
            // Stores the port type and this channel's instance on CommonDiagnoseFunction before
            // delegating to the base implementation.
            CommonDiagnoseFunction.DiagnoseSelectedPortType = DiagnosePortType.Serial_Serial;
            CommonDiagnoseFunction.DiagnoseSelectedSlot = this.Instance;
            base.ShowDiagnoseControl();
        }

        private void EnterRemoteLCDMode()
        {
            // Starts from the serial object's defaults, then selects DF1 through the Driver setter
            // so its handshake reset and notifications apply.
            this.SerialObject.ResetDefaultValues();
            this.Driver = SerialPortObject.eComDriver.DF1;
            // Assigned after the driver switch because the Driver setter calls UpdateBaudRate.
            // Setting it last leaves 38400 as the final rate.
            this.BaudRate = REMOTELCD_BAUDRATE;

            // The channel may have no DF1 object; its defaults are restored only when one is
            // present.
            if (DF1Object != null)
            {
                DF1Object.ResetDefaultValues();
            }
        }

        private void LeaveRemoteLCDMode()
        {
            // Releasing the port restores the serial and DF1 defaults only. No driver is chosen
            // explicitly, so the serial object's defaults decide it.
            this.SerialObject.ResetDefaultValues();

            if (DF1Object != null)
            {
                DF1Object.ResetDefaultValues();
            }
        }

        public virtual bool IsMicro820SerialPort
        {
            // Virtual so the feature checks can be overridden; both properties query
            // ControllerFeatureManager by feature name.
            get { return ControllerFeatureManager.Instance.IsFeatureSupported("Serial Port - Micro820"); }
        }

        /// <summary>
        /// Whether using a Micro8xx Serial Port requiring RS485 ( requiring specific CIP Attributes and mappings ).
        /// </summary>
        public virtual bool IsASCIIRS485SerialPort
        {
            get { return ControllerFeatureManager.Instance.IsFeatureSupported("Serial Port - ASCII_RS485"); }
        }

        private EnhancedControlLine GetControlLineFromLocalizedNames(string name)
        {
            // Compares against the localized resource strings with ordinal equality. Null or any
            // unmatched name falls back to No_Handshake.
            if (name == PresentationAndUIRes.SerialPortEControlLineFullDuplexRangeValue)
            {
                return EnhancedControlLine.Full_Duplex;
            }
            else if(name == PresentationAndUIRes.SerialPortEControlLineHalfDuplexRangeValue)
            {
                return EnhancedControlLine.Half_Duplex;
            }
            else if(name == PresentationAndUIRes.SerialPortEControlLineHalfDuplexContinuousCarrierRangeValue)
            {
                return EnhancedControlLine.Half_Duplex_Continuous_Carrier;
            }
            else if(name == PresentationAndUIRes.SerialPortEControlLineNoHandshakeRangeValue)
            {
                return EnhancedControlLine.No_Handshake;
            }
            else if(name == PresentationAndUIRes.SerialPortEControlLineRS485)
            {
                return EnhancedControlLine.RS485;
            }

            return EnhancedControlLine.No_Handshake;
        }

        private ModbusSerialLinkObject.eMedia GetMediaFromLocalizedNames(string name)
        {
            // Only three localized names are recognized; anything else, including null, yields
            // RS232 without RTS/CTS.
            if (name == PresentationAndUIRes.ModbusDriverMediaRS2323WireRangeValue)
            {
                return ModbusSerialLinkObject.eMedia.RS232_No_RTSCTS;
            }
            else if (name == PresentationAndUIRes.ModbusDriverRS232RtsCtsRangeValue)
            {
                return ModbusSerialLinkObject.eMedia.RS232_With_RTSCTS;
            }
            else if (name == PresentationAndUIRes.ModbusDriverRS4853WireRangeValue)
            {
                return ModbusSerialLinkObject.eMedia.RS485_Half_Duplex;
            }

            return ModbusSerialLinkObject.eMedia.RS232_No_RTSCTS;
        }

        protected override void ControllerIsOnlineChanged(object sender, EventArgs e)
        {
            base.ControllerIsOnlineChanged(sender, e);
            // The diagnose button needs an online connection and the connected controller in debug
            // mode. IsControlEnabled is re-raised because it reads IsViewEditable, which
            // OnRmdModeChanged derives from IsOnline.
            IsDiagnoseButtonEnable = IsOnline && ConnectedControllerInstance.Debugging;
            NotifyPropertyChanged("IsControlEnabled");
        }

        protected override void OnDebugModeChanged(object sender, EventArgs e)
        {
            base.OnDebugModeChanged(sender, e);
            // Applies the same enablement rule as ControllerIsOnlineChanged whenever debug mode
            // changes.
            IsDiagnoseButtonEnable = IsOnline && ConnectedControllerInstance.Debugging;
        }

        #endregion
    }
}
