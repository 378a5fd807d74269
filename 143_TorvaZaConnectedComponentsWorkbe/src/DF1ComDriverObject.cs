/*
 * Holds the settings of a DF1 driver object, a CIP object of class code 162, and converts them to
 * and from device messages. FromPacket decodes a byte buffer into the live settings, the
 * diagnostic counters and a read-only Pending_ copy. SetToServiceConversion turns the live
 * settings back into a list of single-attribute writes, and adds the half-duplex ones only in a
 * half-duplex mode. ActionToServiceConversion routes the Set and GetAndClear actions to the
 * builders here and hands any other action to the base class. GetUploadDownloadInfo offers a
 * download only when the serial port object with the same instance number is set to the DF1
 * driver. Both constructors start from the values in ResetDefaultValues.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationServiceInterface;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
using TorvaZa.ConnectedComponentsWorkbench.Utilities;

namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel
{
    [Serializable]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    [TypeVersion("1.0")]
    public class DF1ComDriverObject : CIPObject
    {
        #region constructor
        /// <summary>
        /// Instance 2 is used when no instance is given; both constructors then load
        /// ResetDefaultValues, so a new object starts from those values rather than from the type
        /// defaults.
        /// </summary>
        public DF1ComDriverObject()
             : base(162, 2)
        {
            ResetDefaultValues();
        }

        public DF1ComDriverObject(UInt16 instance)
             : base(162, instance)
        {
            ResetDefaultValues();
        }
        #endregion

        #region Enum definations
        /// <summary>
        /// The names added below share values with the originals, so a cast byte matches both
        /// names, and Enum.ToString may print either one.
        /// </summary>
        public enum eDF1Mode
        {
            PointToPoint = 0x00,
            HD_Slave = 0x01,
            HD_Master = 0x02,
            Shutdown = 0xff,
            // Added for 136: its names for the values above.
            HalfDuplexSlave = HD_Slave,
            HalfDuplexMaster = HD_Master,
            ShutDown = Shutdown,
        }


        public enum eErrorDetection
        {
            BCC = 0x00,
            CRC = 0x01
        }

        public enum eEmbeddedResponse
        {
            AfterOneReceived = 0x00,
            Unconditionally = 0x01,
            // Added for 136: its names for the values above.
            RespondAfterOneScan = AfterOneReceived,
            RespondAfterUnConditionally = Unconditionally,
        }
        //17.0 Enhanced polling mode
        public enum ePollingMode
        {
            MessageBased_DoNotAllowSlaveInitiate = 0x00,
            MessageBased_AllowSlaveInitiate = 0x01,
            SingleMessageXferPerScan = 0x02,
            MultipleMessageXferPerScan = 0x03,
            // Added for 136: its names for the values above, by its captions (136 DF1DriverPresenter); the two
            // "multiple per scan" captions keep distinct values there, so NormalOnly takes the one left, 0.
            MultiplePerScanNormalOnly = MessageBased_DoNotAllowSlaveInitiate,
            MultiplePerScanMsgPolling = MessageBased_AllowSlaveInitiate,
            MultiplePerScanAlteratingMessages = MultipleMessageXferPerScan,
            OneMsgPerScanAlteratingMessages = SingleMessageXferPerScan,
        }

        public enum eMasterMessageTransmit
        {
            PollBetweenStations = 0x00,
            PollInSequence = 0x01
        }

        public enum eEOTSupression
        {
            EOT_Included = 0x00,
            EOT_Supressed = 0x01
        }
        #endregion

        #region private member variables
        /// <summary>
        /// 19 counters of 2 bytes each, so the diagnostic block in a packet spans 38 bytes.
        /// </summary>
        private const int DIAGNOSTIC_DATA_ARRAY_SIZE = 19;

        public UInt16[] DiagnosticData_ = new UInt16[DIAGNOSTIC_DATA_ARRAY_SIZE];

        #endregion

        #region public properties

        [Category("DF1 Driver Settings")]
        public bool DuplicateDetection { get; set; }
        [Category("DF1 Driver Settings")]
        public eErrorDetection ErrorDetection { get; set; }
        [Category("DF1 Driver Settings")]
        public eEmbeddedResponse EmbeddedResponseEnable { get; set; }
        //We don't need DiagnosticBuffer settable, it's output only
        [Category("DF1 Driver Settings")]
        public UInt16[] DiagnosticData
        {
            // The getter hands out this same array, not a copy, so writing through DiagnosticData
            // changes the object; FromPacket refills it in place.
            get { return DiagnosticData_; }
        }
        [Category("DF1 Driver Settings")]
        public eDF1Mode DF1Mode { get; set; }
        [Category("DF1 Driver Settings")]
        public UInt32 AckTimeout { get; set; }
        [Category("DF1 Driver Settings")]
        public byte NakReceiveLimit { get; set; }
        [Category("DF1 Driver Settings")]
        public byte DF1ENQTransmitLimit { get; set; }
        [Category("DF1 Driver Settings")]
        public byte TransmitRetries { get; set; }
        [Category("DF1 Driver Settings")]
        public UInt16 StationAddress { get; set; }
        [Category("DF1 Driver Settings")]
        public UInt32 ReplyMessageWait { get; set; }
        //17.0 Enhanced Polling Mode
        [Category("DF1 Driver Settings")]
        public ePollingMode PollingMode { get; set; }
        [Category("DF1 Driver Settings")]
        public UInt16 NormalPollGroupSize { get; set; }
        [Category("DF1 Driver Settings")]
        public UInt32 SlavePollTimeout { get; set; }
        [Category("DF1 Driver Settings")]
        public bool EOTSupression { get; set; }
        //Not changing the priority from UI,use the default one
        [Category("DF1 Driver Settings")]
        public byte MaxPriorityPolledNode { get; set; }
        [Category("DF1 Driver Settings")]
        public byte MinPriorityPolledNode { get; set; }
        [Category("DF1 Driver Settings")]
        public byte MaxNormalPolledNode { get; set; }
        [Category("DF1 Driver Settings")]
        public byte MinNormalPolledNode { get; set; }

        #region Pending properties

        /// <summary>
        /// The Pending_ set mirrors the live settings except the diagnostics and the four
        /// polled-node limits. FromPacket and ResetDefaultValues fill it, SetToServiceConversion
        /// does not send it, and Equals does not compare it.
        /// </summary>
        [Category("DF1 Driver Settings"), ReadOnly(true)]
        public bool Pending_DuplicateDetection { get; set; }
        [Category("DF1 Driver Settings"), ReadOnly(true)]
        public eErrorDetection Pending_ErrorDetection { get; set; }
        [Category("DF1 Driver Settings"), ReadOnly(true)]
        public eEmbeddedResponse Pending_EmbeddedResponseEnable { get; set; }
        [Category("DF1 Driver Settings"), ReadOnly(true)]
        public eDF1Mode Pending_DF1Mode { get; set; }
        [Category("DF1 Driver Settings"), ReadOnly(true)]
        public UInt32 Pending_AckTimeout { get; set; }
        [Category("DF1 Driver Settings"), ReadOnly(true)]
        public byte Pending_NakReceiveLimit { get; set; }
        [Category("DF1 Driver Settings"), ReadOnly(true)]
        public byte Pending_DF1ENQTransmitLimit { get; set; }
        [Category("DF1 Driver Settings"), ReadOnly(true)]
        public byte Pending_TransmitRetries { get; set; }
        [Category("DF1 Driver Settings"), ReadOnly(true)]
        public UInt16 Pending_StationAddress { get; set; }
        [Category("DF1 Driver Settings"), ReadOnly(true)]
        public UInt32 Pending_ReplyMessageWait { get; set; }
        //17.0 Enhanced Polling Mode
        [Category("DF1 Driver Settings"), ReadOnly(true)]
        public ePollingMode Pending_PollingMode { get; set; }
        [Category("DF1 Driver Settings"), ReadOnly(true)]
        public UInt16 Pending_NormalPollGroupSize { get; set; }
        [Category("DF1 Driver Settings"), ReadOnly(true)]
        public UInt32 Pending_SlavePollTimeout { get; set; }
        [Category("DF1 Driver Settings"), ReadOnly(true)]
        public eEOTSupression Pending_EOTSupression { get; set; }
        #endregion
        #endregion

        #region private functions
        /// <summary>
        /// Reads the 19 diagnostic words back to back from startingOffset and returns the offset
        /// just past them; starting at 3, it reads bytes 3 to 40 and returns 41. BitConverter uses
        /// host byte order, which is little-endian on the usual platforms, and throws if fewer than
        /// 2 bytes remain for a word.
        /// </summary>
        private int GetDiagnosticDataFromPacket(byte[] data, int startingOffset)
        {
            int offset = startingOffset;
            for (int i = 0; i < DIAGNOSTIC_DATA_ARRAY_SIZE; i++)
            {
                DiagnosticData_[i] = BitConverter.ToUInt16(data, offset);//seems we can pass in the offset
                offset += 2;
            }
            return offset;
        }
        #endregion

        public override Guid GetGuid()
        {
            return SuperTDBConstants.GUID_DF1;
        }

        /// <summary>
        /// A download is offered only when the serial port object with this object's instance
        /// number exists and uses the DF1 driver; otherwise the result is null. Any request type
        /// other than a download gets upload info built on a Get action.
        /// </summary>
        public override IUploadDownloadInfo GetUploadDownloadInfo(eUploadDownload uploadDownloadType)
        {
            if (uploadDownloadType == eUploadDownload.TYPE_DOWNLOAD_INSTANCE)
            {
                SerialPortObject serialPortObj = (SerialPortObject)DeviceInfo.Instance.FindObject(SuperTDBConstants.GUID_SerialPort, CIPInstance());
                if (serialPortObj != null)
                {
                    if (serialPortObj.ComDriver == SerialPortObject.eComDriver.DF1)
                    {
                        return new UploadDownloadInfo(eUploadDownload.TYPE_DOWNLOAD_INSTANCE, new List<Guid>() { SuperTDBConstants.GUID_Set, SuperTDBConstants.GUID_Apply }, 6);
                    }
                }
            }
            else
            {
                return new UploadDownloadInfo(eUploadDownload.TYPE_UPLOAD_INSTANCE, new List<Guid>() { SuperTDBConstants.GUID_Get }, 6);
            }
            return null;
        }

        #region Actions To ServiceCommand Conversion
        /// <summary>
        /// Only Set and GetAndClear are built here; every other action, Get included, falls through
        /// to the base conversion.
        /// </summary>
        public override List<ICIPServiceCommand> ActionToServiceConversion(Guid action)
        {
            if (action == SuperTDBConstants.GUID_Set)
            {
                return SetToServiceConversion();
            }
            if (action == SuperTDBConstants.GUID_GetAndClear)
            {
                return GetAndClearToServiceConversion();
            }
            return base.ActionToServiceConversion(action);
        }

        private List<ICIPServiceCommand> GetAndClearToServiceConversion()
        {
            List<ICIPServiceCommand> ret = new List<ICIPServiceCommand>();
            // The request carries a null payload; the other values are passed to the request
            // constructor as they stand.
            ret.Add(new CIPObject.CIPServiceRequestNoReply("DF1GetAndClear", 75, this.ClassCode, this.Instance, 65535, null));
            return ret;
        }
        #endregion

        /// <summary>
        /// Decodes a fixed layout by walking bytePos forward. The live settings with the diagnostic
        /// block take bytes 0 to 80, then the Pending_ copy without diagnostics takes 81 to 123,
        /// and gaps are stepped over unread. The last byte read is 120, so a buffer shorter than
        /// 121 bytes throws. cmd is not used.
        /// </summary>
        public override void FromPacket(ICIPServiceCommand cmd, byte[] data)
        {
            int bytePos = 0;

            // Any nonzero byte counts as true.
            DuplicateDetection = (data[bytePos++] == 0 ? false : true);
            // Enum casts accept any byte value, so an unknown code is kept as an unnamed enum
            // value instead of failing.
            ErrorDetection = (eErrorDetection)data[bytePos++];
            EmbeddedResponseEnable = (eEmbeddedResponse)data[bytePos++];

            // Diagnostics occupy bytes 3 to 40, which leaves bytePos at 41 for DF1Mode.
            bytePos = GetDiagnosticDataFromPacket(data, bytePos);

            DF1Mode = (eDF1Mode)data[bytePos++];
            AckTimeout = BitConverter.ToUInt32(data, bytePos);
            bytePos += 4;
            // Bytes 46 and 47 are stepped over, so AckTimeout at 42 to 45 is followed by
            // NakReceiveLimit at 48.
            bytePos += 2;
            NakReceiveLimit = data[bytePos++];
            DF1ENQTransmitLimit = data[bytePos++];
            TransmitRetries = data[bytePos++];
            // StationAddress comes from bytes 51 and 52, and ReplyMessageWait from 53 to 56.
            StationAddress = BitConverter.ToUInt16(data, bytePos);
            bytePos += 2;
            ReplyMessageWait = BitConverter.ToUInt32(data, bytePos);
            bytePos += 4;
            PollingMode = (ePollingMode)data[bytePos++];
            bytePos++;//MasterMessageTransmit filed is disabled
            bytePos += 4;//MasterFrame rely timeout isn't exposed to UI,skipp parsing it
            // NormalPollGroupSize sits at bytes 63 and 64, after the five skipped bytes at 58 to
            // 62.
            NormalPollGroupSize = BitConverter.ToUInt16(data, bytePos);
            bytePos += 2;
            // The eight bytes at 65 to 72 are skipped, so SlavePollTimeout below is read from
            // bytes 73 to 76.
            bytePos += 4;//SlavePollTimeout
            bytePos += 4;//SlavePollPauseTime
            SlavePollTimeout = BitConverter.ToUInt32(data, bytePos);
            bytePos += 4;
            // The EOT flag is at byte 77; bytes 78 to 80 are skipped, and the pending block begins
            // at 81.
            EOTSupression = (data[bytePos++] == 0 ? false : true);
            bytePos++;//ActiveStations,Make it skip,for we relly on messages to get active station instaed of attribute 34.detected
            bytePos++;
            bytePos++;

            // The pending block repeats the live layout without the 38 diagnostic bytes, so from
            // DF1Mode on each field here sits 43 bytes after its live twin; for example, DF1Mode
            // is at 41 and Pending_DF1Mode at 84.
            Pending_DuplicateDetection = (data[bytePos++] == 0 ? false : true);
            Pending_ErrorDetection = (eErrorDetection)data[bytePos++];
            Pending_EmbeddedResponseEnable = (eEmbeddedResponse)data[bytePos++];

            //After testing,DF1 driver doesn't support getting pending atttribute value

            Pending_DF1Mode = (eDF1Mode)data[bytePos++];
            Pending_AckTimeout = BitConverter.ToUInt32(data, bytePos);
            bytePos += 4;
            bytePos += 2;
            Pending_NakReceiveLimit = data[bytePos++];
            Pending_DF1ENQTransmitLimit = data[bytePos++];
            Pending_TransmitRetries = data[bytePos++];
            Pending_StationAddress = BitConverter.ToUInt16(data, bytePos);
            bytePos += 2;
            Pending_ReplyMessageWait = BitConverter.ToUInt32(data, bytePos);
            bytePos += 4;
            Pending_PollingMode = (ePollingMode)data[bytePos++];
            bytePos++;//MasterMessageTransmit filed is disabled
            bytePos += 4;//MasterFrame rely timeout isn't exposed to UI,skipp parsing it
            Pending_NormalPollGroupSize = BitConverter.ToUInt16(data, bytePos);
            bytePos += 2;
            bytePos += 4;//SlavePollTimeout
            bytePos += 4;//SlavePollPauseTime
            Pending_SlavePollTimeout = BitConverter.ToUInt32(data, bytePos);
            bytePos += 4;
            // Unlike the live bool, the pending EOT byte is kept as eEOTSupression, so 0 maps to
            // EOT_Included and 1 to EOT_Supressed.
            Pending_EOTSupression = (eEOTSupression)data[bytePos++];
            bytePos++;//ActiveStations,Make it skip,for we relly on messages to get active station instaed of attribute 34.detected
            bytePos++;
            bytePos++;
            bytePos += 4;
            bytePos++;
            bytePos += 4;
            bytePos++;
        }

        /// <summary>
        /// Gives the live settings and the Pending_ copy the same starting values, so both sets
        /// agree until FromPacket overwrites them.
        /// </summary>
        public void ResetDefaultValues()
        {
            DuplicateDetection = true;
            ErrorDetection = eErrorDetection.CRC;
            EmbeddedResponseEnable = eEmbeddedResponse.AfterOneReceived;
            DF1Mode = eDF1Mode.PointToPoint;
            AckTimeout = 50;
            NakReceiveLimit = 3;
            DF1ENQTransmitLimit = 3;
            TransmitRetries = 3;
            StationAddress = 1;
            ReplyMessageWait = 5;
            PollingMode = ePollingMode.MessageBased_AllowSlaveInitiate;
            SlavePollTimeout = 3000;
            EOTSupression = false;
            // The polled-node limits default to the range 0 to 254. They have no Pending_ twin,
            // and FromPacket never reads them; they are only written out.
            MaxPriorityPolledNode = 254;
            MinPriorityPolledNode = 0;
            MaxNormalPolledNode = 254;
            MinNormalPolledNode = 0;

            Pending_DuplicateDetection = true;
            Pending_ErrorDetection = eErrorDetection.CRC;
            Pending_EmbeddedResponseEnable = eEmbeddedResponse.AfterOneReceived;
            Pending_DF1Mode = eDF1Mode.PointToPoint;
            Pending_AckTimeout = 50;
            Pending_NakReceiveLimit = 3;
            Pending_DF1ENQTransmitLimit = 3;
            Pending_TransmitRetries = 3;
            Pending_StationAddress = 1;
            Pending_ReplyMessageWait = 5;
            Pending_PollingMode = ePollingMode.MessageBased_AllowSlaveInitiate;
            Pending_SlavePollTimeout = 3000;
            Pending_EOTSupression = eEOTSupression.EOT_Included;
        }

        /// <summary>
        /// Builds one single-attribute write per setting in a fixed order. Attributes 101 to 105
        /// and 107 to 110 are always written; 111, 112, 115, 118 and 119 only in a half-duplex
        /// mode; then 150 to 153. That gives 18 writes in a half-duplex mode and 13 otherwise.
        /// </summary>
        private List<ICIPServiceCommand> SetToServiceConversion()
        {
            List<ICIPServiceCommand> listAction = new List<ICIPServiceCommand>();
            // Booleans go out as a single byte, 1 or 0.
            byte[] duplicateDetect = { (byte)(DuplicateDetection ? 1 : 0) };
            byte[] errDetectConfig = { (byte)ErrorDetection };
            byte[] embeddedResponseConfig = { (byte)EmbeddedResponseEnable };
            //DiagnosticBuffer is read only,no need set it back
            byte[] DF1ModeConfig = { (byte)DF1Mode };
            // BitConverter.GetBytes sizes the payload from the property type, so AckTimeout sends
            // 4 bytes and StationAddress sends 2, in host byte order.
            byte[] ackTimeoutConfig = BitConverter.GetBytes(AckTimeout);
            byte[] nakReceiveLimitConfig = { NakReceiveLimit };
            byte[] ENQTransmitLimitConfig = { DF1ENQTransmitLimit };
            byte[] transmitRetriesConfig = { TransmitRetries };
            byte[] stationAddressConfig = BitConverter.GetBytes(StationAddress);
            byte[] maxPriorityConfig = { this.MaxPriorityPolledNode };
            byte[] minPriorityConfig = { this.MinPriorityPolledNode };
            byte[] maxNormalPolledConfig = { this.MaxNormalPolledNode };
            byte[] minNormalPolledConfig = { this.MinNormalPolledNode };
            //17.0 Enhanced polling
            listAction.Add(SetAttributeSingle(Instance, 101, duplicateDetect));
            listAction.Add(SetAttributeSingle(Instance, 102, errDetectConfig));
            listAction.Add(SetAttributeSingle(Instance, 103, embeddedResponseConfig));
            listAction.Add(SetAttributeSingle(Instance, 104, DF1ModeConfig));
            listAction.Add(SetAttributeSingle(Instance, 105, ackTimeoutConfig));
            listAction.Add(SetAttributeSingle(Instance, 107, nakReceiveLimitConfig));
            listAction.Add(SetAttributeSingle(Instance, 108, ENQTransmitLimitConfig));
            listAction.Add(SetAttributeSingle(Instance, 109, transmitRetriesConfig));
            listAction.Add(SetAttributeSingle(Instance, 110, stationAddressConfig));

            // PointToPoint, Shutdown and any other mode value leave out the reply-wait and polling
            // attributes.
            if (this.DF1Mode == eDF1Mode.HD_Master || this.DF1Mode == eDF1Mode.HD_Slave)
            {
                byte[] replyMessageWaitConfig = BitConverter.GetBytes(ReplyMessageWait);
                byte[] pollingMode = { (byte)PollingMode };
                byte[] normalPollGroupSize = BitConverter.GetBytes(NormalPollGroupSize);
                byte[] slavePollTimeout = BitConverter.GetBytes(SlavePollTimeout);
                // This local hides the EOTSupression property inside the block, which is why the
                // property is read through this.
                byte[] EOTSupression = this.EOTSupression ? new byte[] { 1 } : new byte[] { 0 };

                listAction.Add(SetAttributeSingle(Instance, 111, replyMessageWaitConfig));
                listAction.Add(SetAttributeSingle(Instance, 112, pollingMode));
                listAction.Add(SetAttributeSingle(Instance, 115, normalPollGroupSize));
                listAction.Add(SetAttributeSingle(Instance, 118, slavePollTimeout));
                listAction.Add(SetAttributeSingle(Instance, 119, EOTSupression));
            }

            // The polled-node limits are written in every mode, after the half-duplex group.
            listAction.Add(SetAttributeSingle(Instance, 150, maxPriorityConfig));
            listAction.Add(SetAttributeSingle(Instance, 151, minPriorityConfig));
            listAction.Add(SetAttributeSingle(Instance, 152, maxNormalPolledConfig));
            listAction.Add(SetAttributeSingle(Instance, 153, minNormalPolledConfig));
            return listAction;
        }

        #region Equals, GetHashCode implementation for DF1Comdriver

        /// <summary>
        /// Equal only when the references match, or when base.Equals holds and all 18 live settings
        /// match. DiagnosticData and the Pending_ copy are left out, so objects that differ only in
        /// those still compare equal.
        /// </summary>
        public override bool Equals(object obj)
        {

            if (object.ReferenceEquals(this, obj))
            {
                return true;
            }
            bool isEqual = false;
            // base.Equals runs first, so whatever the base class compares must match before any
            // DF1 field is looked at.
            if (base.Equals(obj))
            {
                DF1ComDriverObject test = obj as DF1ComDriverObject;
                if (test != null)
                {
                    isEqual = test.DuplicateDetection == this.DuplicateDetection &&
                              test.ErrorDetection == this.ErrorDetection &&
                              test.EmbeddedResponseEnable == this.EmbeddedResponseEnable &&
                              test.DF1Mode == this.DF1Mode &&
                              test.AckTimeout == this.AckTimeout &&
                              test.NakReceiveLimit == this.NakReceiveLimit &&
                              test.DF1ENQTransmitLimit == this.DF1ENQTransmitLimit &&
                              test.TransmitRetries == this.TransmitRetries &&
                              test.StationAddress == this.StationAddress &&
                              test.ReplyMessageWait == this.ReplyMessageWait &&
                              test.PollingMode == this.PollingMode &&
                              test.NormalPollGroupSize == this.NormalPollGroupSize &&
                              test.SlavePollTimeout == this.SlavePollTimeout &&
                              test.EOTSupression == this.EOTSupression &&
                              test.MaxPriorityPolledNode == this.MaxPriorityPolledNode &&
                              test.MinPriorityPolledNode == this.MinPriorityPolledNode &&
                              test.MaxNormalPolledNode == this.MaxNormalPolledNode &&
                              test.MinNormalPolledNode == this.MinNormalPolledNode;
                }
            }
            return isEqual;
        }

        /// <summary>
        /// Returning the base hash keeps equal objects hashing alike, because Equals only returns
        /// true for the same reference or when base.Equals holds, as long as the base keeps its own
        /// Equals and hash in step.
        /// </summary>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
        #endregion
    }
}
