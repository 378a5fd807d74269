namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel
{
    using System;
    using System.ComponentModel;
    using System.Collections.Generic;
    using System.Runtime.Serialization;
    using TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationServiceInterface;
    using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
    using TorvaZa.ConnectedComponentsWorkbench.Utilities;

    /// <summary>
    /// SerialPortObject Contains the enum definition for SerialPortObject
    /// </summary>
    [Serializable]
    [TypeVersion("1.0")]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class SerialPortObject : CIPObject
    {
        /// <summary>
        /// Baud Rates
        /// </summary>
        private static readonly uint[] _eBaudRate = new uint[]
        {
            1200,
            2400,
            4800,
            9600,
            19200,
            38400,
        };

        /// <summary>
        /// gets the baud rate
        /// </summary>
        public static uint[] eBaudRate
        {
            get
            {
                // A clone is returned so that callers cannot change the shared baud rate table.
                return (uint[])_eBaudRate.Clone();
            }
        }

        /// <summary>
        /// Type of data bits
        /// </summary>
        public enum eDataBits
        {
            ASCII = 7,
            _8Bit = 8,
            // The presenters' names for the same values.
            eDataBits7 = ASCII,
            eDataBits8 = _8Bit,
            // Added for 136: its name for the same value.
            EightBits = _8Bit,
        }

        /// <summary>
        /// the parity types
        /// </summary>
        public enum eParity
        {
            None = 0,
            Odd = 1,
            Even = 2
        }

        /// <summary>
        /// Stopbits
        /// </summary>
        public enum eStopBits
        {
            _1StopBit = 1,
            ASCII = 2,
            // The presenters' names for the same values.
            eStopBits1 = _1StopBit,
            eStopBits2 = ASCII
        }

        /// <summary>The controller presenter's names of drivers (SerialPortObject.id.BHC).</summary>
        public static class id
        {
            public const eComDriver BHC = eComDriver.BHC;
        }

        /// <summary>
        /// Com deivers
        /// </summary>
        public enum eComDriver
        {
            DF1 = 162,
            ASCII = 163,
            MODBUS_RTU = 70,
            SHUTDOWN = 0,
            /// <summary>No protocol driver: the port is left to the user program.</summary>
            NONE_USER_CONTROLLED = SHUTDOWN,
            // The presenters' names: CIP serial runs over the DF1 driver object.
            CipSerial = DF1,
            Modbus = MODBUS_RTU,
            Shutdown = SHUTDOWN,
            // Added for 136: its names for the same values.
            CIP = DF1,
            ModbusRTU = MODBUS_RTU,
            ModbusSlave = MODBUS_RTU,
            None = SHUTDOWN,
            // Named by the build check of enabled ports (009); no value given: the next free one.
            PPIDriver = 164,
            // Added for 136 (names its callers read; no value given): the next free value.
            BHC = 165,
            // The controller change's (106) name.
            Modbus_RTU = MODBUS_RTU,
        }

        /// <summary>
        /// Specifies the control line.
        /// </summary>
        public enum eControlLine
        {
            No_Handshake = 0,
            Full_Duplex = 1,
            Half_Duplex = 2,
            Half_Duplex_Continuous_Carrier = 3,
            // The presenters' names for the same values.
            NoHandshake = No_Handshake,
            FullDuplex = Full_Duplex,
            HalfDuplex = Half_Duplex,
            // Added for 136: its name for the same value.
            NO_Handshake = No_Handshake,
            // The build check's (009) name for full duplex.
            Full = Full_Duplex,
            // The controller change's (106) name.
            no_handshake = No_Handshake,
        }

        /// <summary>
        /// Hardware implementation types
        /// </summary>
        public enum eHardwareImplementation
        {
            RS232 = 1,
            RS485 = 4
        }

        /// <summary>
        /// Gets a value indicating whether to support the Build Task.
        /// </summary>
        private bool isSupportBuildTask
        {
            // The build task is not supported on Micro810.
            get
            {
                //not support build task for Micro810.
                return !SuperTDB.Instance.IsMicro810;
            }
        }

        /// <summary>
        /// Initializes a new instance of the SerialPortObject class.
        /// </summary>
        public SerialPortObject()
            : base(111, 2)
        {
            this.ResetDefaultValues();
        }

        /// <summary>
        /// Initializes a new instance of the SerialPortObject class using instance id
        /// </summary>
        /// <param name="instance">integer which has instance Id</param>
        public SerialPortObject(ushort instance)
            : base(111, instance)
        {
            this.ResetDefaultValues();
        }

        /// <summary>
        /// Gets or sets BaudRate
        /// </summary>
        [Category("Serial Port Settings")]
        public uint BaudRate { get; set; }

        /// <summary>
        /// Gets or sets Parity
        /// </summary>
        [Category("Serial Port Settings")]
        public eParity Parity { get; set; }

        /// <summary>
        /// Gets or sets DataBits
        /// </summary>
        [Category("Serial Port Settings")]
        public eDataBits DataBits { get; set; }

        /// <summary>
        /// Gets or sets StopBits
        /// </summary>
        [Category("Serial Port Settings")]
        public eStopBits StopBits { get; set; }

        /// <summary>
        /// Gets or sets ComDriver
        /// </summary>
        [Category("Serial Port Settings")]
        public eComDriver ComDriver { get; set; }

        /// <summary>
        /// Gets or sets RTSOffDelay
        /// </summary>
        [Category("Serial Port Settings")]
        public ushort RTSOffDelay { get; set; }

        /// <summary>
        /// Gets or sets RTSSendDelay
        /// </summary>
        [Category("Serial Port Settings")]
        public ushort RTSSendDelay { get; set; }

        /// <summary>
        /// Gets or sets control
        /// </summary>
        [Category("Serial Port Settings")]
        public eControlLine ControlLine { get; set; }

        /// <summary>
        /// Gets or sets RemoteModeChangeFlag
        /// </summary>
        [Category("Serial Port Settings")]
        public bool RemoteModeChangeFlag { get; set; }

        /// <summary>
        /// Gets or sets ModeChangeAttentionChar
        /// </summary>
        [Category("Serial Port Settings")]
        public byte ModeChangeAttentionChar { get; set; }

        /// <summary>
        /// Gets or sets the System mode char
        /// </summary>
        [Category("Serial Port Settings")]
        public byte SystemModeChar { get; set; }

        /// <summary>
        /// Gets or sets UserModeChar
        /// </summary>
        [Category("Serial Port Settings")]
        public byte UserModeChar { get; set; }

        /// <summary>
        /// Gets or sets DCDDelay
        /// </summary>
        [Category("Serial Port Settings")]
        public ushort DCDDelay { get; set; }

        /// <summary>
        /// Gets or sets HardwareImplementation
        /// </summary>
        [Category("Serial Port Settings")]
        public byte HardwareImplementation { get; set; }

        /// <summary>
        /// Convert the action to service code list
        /// </summary>
        /// <param name="action">the target action</param>
        /// <returns>the converted list of ICIPServiceCommand</returns>
        public override List<ICIPServiceCommand> ActionToServiceConversion(Guid action)
        {
            if (action == SuperTDBConstants.GUID_Set)
            {
                return SetToServiceCodeConversion();
            }
            
            return base.ActionToServiceConversion(action);
        }

        /// <summary>
        /// Builds the set attribute commands for the serial port settings
        /// </summary>
        /// <returns>the list of ICIPServiceCommand</returns>
        private List<ICIPServiceCommand> SetToServiceCodeConversion()
        {
            List<ICIPServiceCommand> commands = new List<ICIPServiceCommand>();
            byte[] baudRate = BitConverter.GetBytes(this.BaudRate);
            byte[] parity = new byte[] { (byte)this.Parity };
            byte[] dataBits = new byte[] { (byte)this.DataBits };
            byte[] stopBits = new byte[] { (byte)this.StopBits };
            byte[] comDriver = new byte[] { (byte)this.ComDriver };
            byte[] rtsOffDelay = BitConverter.GetBytes(this.RTSOffDelay);
            byte[] rtsSendDelay = BitConverter.GetBytes(this.RTSSendDelay);
            byte[] controlLine = new byte[] { (byte)this.ControlLine };
            byte[] remoteModeChangeFlag = new byte[] { (byte)(this.RemoteModeChangeFlag ? 1 : 0) };
            byte[] modeChangeAttentionChar = new byte[] { this.ModeChangeAttentionChar };
            byte[] systemModeChar = new byte[] { this.SystemModeChar };
            byte[] userModeChar = new byte[] { this.UserModeChar };
            byte[] dcdDelay = BitConverter.GetBytes(this.DCDDelay);

            // Attribute 1 (hardware implementation) is sent only to firmware major revision 6 or
            // later. Older firmware gets attributes from 2 onward.
            if (DeviceInfo.Instance.Controller.FWOSRevision.MajorRev >= 6)
            {
                byte[] hardwareImplementation = new byte[] { this.HardwareImplementation };
                commands.Add(this.SetAttributeSingle(this.Instance, 1, hardwareImplementation));
            }

            // Attribute IDs are fixed and skip 7, 11 and 12. Multi-byte values use BitConverter,
            // so they follow the machine's byte order.
            commands.Add(this.SetAttributeSingle(this.Instance, 2, baudRate));
            commands.Add(this.SetAttributeSingle(this.Instance, 3, parity));
            commands.Add(this.SetAttributeSingle(this.Instance, 4, dataBits));
            commands.Add(this.SetAttributeSingle(this.Instance, 5, stopBits));
            commands.Add(this.SetAttributeSingle(this.Instance, 6, comDriver));
            commands.Add(this.SetAttributeSingle(this.Instance, 8, rtsOffDelay));
            commands.Add(this.SetAttributeSingle(this.Instance, 9, rtsSendDelay));
            commands.Add(this.SetAttributeSingle(this.Instance, 10, controlLine));
            commands.Add(this.SetAttributeSingle(this.Instance, 13, remoteModeChangeFlag));
            commands.Add(this.SetAttributeSingle(this.Instance, 14, modeChangeAttentionChar));
            commands.Add(this.SetAttributeSingle(this.Instance, 15, systemModeChar));
            commands.Add(this.SetAttributeSingle(this.Instance, 16, userModeChar));
            commands.Add(this.SetAttributeSingle(this.Instance, 17, dcdDelay));
            return commands;
        }

        /// <summary>
        /// Gets and sets GUID
        /// </summary>
        /// <returns> GUID_SerialPort </returns>
        public override Guid GetGuid()
        {
            return SuperTDBConstants.GUID_SerialPort;
        }

        /// <summary>
        /// Gets the UploadDownload Information
        /// </summary>
        /// <param name="uploadDownloadType">Eupoad or Download</param>
        /// <returns>Returns the list of UploadDownloadInfo</returns>
        public override IUploadDownloadInfo GetUploadDownloadInfo(eUploadDownload uploadDownloadType)
        {
            // A download sends Set followed by Apply, while an upload uses Get only.
            if (uploadDownloadType == eUploadDownload.Download)
            {
                return new UploadDownloadInfo(
                    eUploadDownload.Download, 
                    new List<Guid>() { SuperTDBConstants.GUID_Set, SuperTDBConstants.GUID_Apply}, 
                    7);
            }

            return new UploadDownloadInfo(
                eUploadDownload.Upload, 
                new List<Guid>() { SuperTDBConstants.GUID_Get }, 
                5);
        }

        /// <summary>
        /// according to service to parse data
        /// </summary>
        /// <param name="cmd">service</param>
        /// <param name="data">state data to be parsed</param>
        public override void FromPacket(ICIPServiceCommand cmd, byte[] data)
        {
            // This is the upload layout by byte offset. Bytes 9, 15 and 16 are skipped. The
            // BaudRate at byte 1 and DCDDelay at byte 21 are unaligned, and the data must hold at
            // least 23 bytes.
            this.HardwareImplementation = data[0];
            this.BaudRate = BitConverter.ToUInt32(data, 1);
            this.Parity = (eParity)data[5];
            this.DataBits = (eDataBits)data[6];
            this.StopBits = (eStopBits)data[7];
            this.ComDriver = (eComDriver)data[8];
            this.RTSOffDelay = BitConverter.ToUInt16(data, 10);
            this.RTSSendDelay = BitConverter.ToUInt16(data, 12);
            int tempControlLine;
            // Firmware may report 3 (continuous carrier). It is mapped to Half_Duplex because that
            // option is not offered for setting.
            if (data[14] == 3)
            //for half-dulex continuous carrier: firmware return 3 to indicate it.
            //but CCW do not provide such option for user to set this one.
            {
                tempControlLine = 2;
            }
            else
            {
                tempControlLine = data[14];
            }

            this.ControlLine = (eControlLine)tempControlLine;
            // Any nonzero byte counts as true.
            this.RemoteModeChangeFlag = data[17] == 0 ? false : true;
            this.ModeChangeAttentionChar = data[18];
            this.SystemModeChar = data[19];
            this.UserModeChar = data[20];
            this.DCDDelay = BitConverter.ToUInt16(data, 21);
            // The firmware-1 DF1-to-ASCII rule is applied to uploaded settings too.
            this.UpdateComDriverForFWOne();
        }

        /// <summary>
        /// The settings in the layout FromPacket reads: 23 bytes, bytes 9, 15 and 16 zero.
        /// </summary>
        public override byte[] ToPacket(ICIPServiceCommand cmd)
        {
            byte[] data = new byte[23];
            data[0] = this.HardwareImplementation;
            BitConverter.GetBytes(this.BaudRate).CopyTo(data, 1);
            data[5] = (byte)this.Parity;
            data[6] = (byte)this.DataBits;
            data[7] = (byte)this.StopBits;
            data[8] = (byte)this.ComDriver;
            BitConverter.GetBytes(this.RTSOffDelay).CopyTo(data, 10);
            BitConverter.GetBytes(this.RTSSendDelay).CopyTo(data, 12);
            data[14] = (byte)this.ControlLine;
            data[17] = (byte)(this.RemoteModeChangeFlag ? 1 : 0);
            data[18] = this.ModeChangeAttentionChar;
            data[19] = this.SystemModeChar;
            data[20] = this.UserModeChar;
            BitConverter.GetBytes(this.DCDDelay).CopyTo(data, 21);
            return data;
        }

        /// <summary>
        /// to hashcode
        /// </summary>
        /// <returns>hascode</returns>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// This function is used to compare SerialPortObject
        /// </summary>
        /// <param name="obj">The comparing object</param>
        /// <returns>Returns true if this instance is equal to obj value; Otherwise, false.</returns>
        public override bool Equals(object obj)
        {
            if (object.ReferenceEquals(this, obj))
            {
                return true;
            }

            SerialPortObject serialPort = obj as SerialPortObject;
            if (serialPort == null)
            {
                return false;
            }

            // HardwareImplementation is compared even though it is downloaded only for firmware
            // revision 6 or later.
            return base.Equals(obj) && 
                HardwareImplementation == serialPort.HardwareImplementation &&
                BaudRate == serialPort.BaudRate &&
                Parity == serialPort.Parity &&
                DataBits == serialPort.DataBits &&
                StopBits == serialPort.StopBits && 
                ComDriver == serialPort.ComDriver && 
                RTSOffDelay == serialPort.RTSOffDelay && 
                RTSSendDelay == serialPort.RTSSendDelay &&
                ControlLine == serialPort.ControlLine &&
                RemoteModeChangeFlag == serialPort.RemoteModeChangeFlag && 
                ModeChangeAttentionChar == serialPort.ModeChangeAttentionChar &&
                SystemModeChar == serialPort.SystemModeChar && 
                UserModeChar == serialPort.UserModeChar && 
                DCDDelay == serialPort.DCDDelay;
        }


        /// <summary>
        /// Sets Baud Rate for serial port based on the Com Driver type selected. 
        /// </summary>
        public void UpdateBaudRate()
        {
            // DF1 gets 38400. Every other driver, including SHUTDOWN, gets 19200.
            switch (this.ComDriver)
            {
                case eComDriver.DF1:
                    {
                        this.BaudRate = 38400;
                        break;
                    }

                case eComDriver.ASCII:
                    {
                        this.BaudRate = 19200;
                        break;
                    }

                case eComDriver.MODBUS_RTU:
                    {
                        this.BaudRate = 19200;
                        break;
                    }

                default:
                    {
                        this.BaudRate = 19200;
                        break;
                    }
            }
        }

        /// <summary>
        /// On serialization method to migrate the control line property to new enum type.
        /// </summary>
        /// <param name="context">Streaming context of the serialized file</param>
        [OnDeserialized]
        internal void OnSerializedMethod(StreamingContext context)
        {
            //for PP found out do not have half_dulex_continuous type so remove it 
            if (this.ControlLine == eControlLine.Half_Duplex_Continuous_Carrier)
            {
                this.ControlLine = eControlLine.Half_Duplex;
            }

            // force SerialPort to use ASCII Driver for Micro810
            this.UpdateComDriverForFWOne();
        }

        /// <summary>
        /// Resets the Serialport attributes to default values.
        /// </summary>
        public void ResetDefaultValues()
        {
            this.HardwareImplementation = (byte)eHardwareImplementation.RS232;
            this.BaudRate = 38400;
            this.Parity = eParity.None;
            this.DataBits = eDataBits._8Bit;
            this.StopBits = eStopBits._1StopBit;
            //Micro810 
            //Only ASCII mode is supported in the serial port channel.
            //FW1:DF1 mode -> Lock to ASCII only;  FW2 above-> same with Micro800 
            this.ComDriver = eComDriver.DF1;
            this.RTSOffDelay = 0;
            this.RTSSendDelay = 0;
            this.ControlLine = eControlLine.No_Handshake;
            this.RemoteModeChangeFlag = false;
            this.ModeChangeAttentionChar = 0x1B;
            this.SystemModeChar = 0x53;
            this.UserModeChar = 0x55;
            this.DCDDelay = 0;
            this.UpdateComDriverForFWOne();
        }

        /// <summary>
        /// Updates the ComDriver and BaudRate, in case of Micro810 or FW1, serial port can only be ASCII
        /// </summary>
        private void UpdateComDriverForFWOne()
        {
            // This runs from the constructor and after deserialization, where device or controller
            // info may be missing. The null checks make it a no-op then. Only DF1 is changed, and
            // the baud rate then becomes 19200.
            if (DeviceInfo.Instance != null 
                && DeviceInfo.Instance.Controller != null 
                && DeviceInfo.Instance.Controller.FWOSRevision != null
                && DeviceInfo.Instance.Controller.FWOSRevision.MajorRev == 1
                && this.ComDriver == eComDriver.DF1)
            {
                this.ComDriver = eComDriver.ASCII;
                this.UpdateBaudRate();
            }
        }
    }
}
