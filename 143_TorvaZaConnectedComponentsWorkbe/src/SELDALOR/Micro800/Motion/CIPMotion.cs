/*
 * Holds the controller's motion configuration and converts it to and from the byte packet
 * exchanged with the device. The MotionTDB constructor builds one default PTO per metadata channel
 * from metadata defaults, scales them with NormalizePto and records which PTO properties carry
 * [ReadOnly]. Axes are added by cloning a free default PTO, looked up by logical id or name, and
 * removed. ToPacket lays out a header, a two-word entry per axis and one configuration block per
 * axis, placing each field at the word and bit offsets the metadata gives; FromPacket reads the
 * same layout back and replaces the configured axis list in one step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TorvaZa.ConnectedComponentsWorkbench.Utilities;
using TorvaZa.ConnectedComponentsWorkbench.CCWUtilities;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
using TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationServiceInterface;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
using SELDALOR.Micro800.Globalization;
using System.ComponentModel;
using System.Reflection;

namespace SELDALOR.Micro800.Motion
{
    #region cipMotion

    /// <summary>
    /// The data structure sent to/from the device
    /// </summary>
    [Serializable]
    [TypeVersion("2.0")]
    public partial class CIPMotion : CIPFile
    {
        /// <summary>
        /// Offsets in the metadata and in the axis header count 16-bit words; multiplying by
        /// BytePerWord gives the byte index into the packet.
        /// </summary>
        [NonSerialized]
        private const int BytePerWord = 2;
        [NonSerialized]
        private const int BitPerByte = 8;
        /// <summary>
        /// Word index of the first per-axis header entry; words 0 to 2 hold the axis count,
        /// configuration version and engine interval.
        /// </summary>
        [NonSerialized]
        private const UInt16 FirstAxisOffsetAddress = 4;
        /// <summary>
        /// Each per-axis header entry is two words, logical id then the word offset of that axis's
        /// block; the same value is also passed as the byte count of one-word writes.
        /// </summary>
        [NonSerialized]
        private const int HeaderItemSize = 2;

        #region member variables
        /// <summary>
        /// Not serialized; the MotionTDB getter refills it from SuperTDB.Instance.Motion on first
        /// use, for example after deserialization or after the parameterless constructor.
        /// </summary>
        [NonSerialized]
        private MotionTDB m_motionTDB;

        private List<PTO> PTOS { get; set; }

        public MotionTDB MotionTDB
        {
            get
            {
                if (m_motionTDB == null)
                {
                    m_motionTDB = SuperTDB.Instance.Motion;
                }
                return m_motionTDB;
            }
        }

        /// <summary>
        /// Target through FWVersion are copied from the metadata by the MotionTDB constructor and
        /// stay null after the parameterless one.
        /// </summary>
        public string Target { get; private set; }
        public string SWVersion { get; private set; }
        public string McTDBVersion { get; private set; }
        public string InstanceID { get; private set; }
        public string FWVersion { get; private set; }
        /// <summary>
        /// Starts as the metadata channel count; ToPacket overwrites it with the number of
        /// configured axes and FromPacket with the count read from the device.
        /// </summary>
        public UInt16 AxisNum { get; set; }
        /// <summary>
        /// Dotted version text; ToPacket needs at least two parts that each parse to a byte, for
        /// example "2.1", otherwise it throws.
        /// </summary>
        public string McCfgVersion { get; set; }
        public UInt16 McEngInterval { get; set; }
        /// <summary>
        /// One template PTO per metadata channel, in metadata order; several methods use a PTO id
        /// directly as an index into this list.
        /// </summary>
        public List<PTO> DefaultPtos { get; set; }
        /// <summary>
        /// 0 when DefaultPtos has not been built.
        /// </summary>
        public int NumAxisSupported
        {
            get
            {
                int num = 0;
                if (DefaultPtos != null)
                {
                    num = DefaultPtos.Count;
                }
                return num;
            }
        }

        /// <summary>
        /// This method returns the current list of configured axes
        /// </summary>
        public List<Axis> ConfiguredAxis
        {
            // Returns the live list, so changes made through it alter the configuration that
            // ToPacket writes.
            get { return this.configuredAxis; }
        }

        /// <summary>
        /// This method returns only those Axes who has an 'Assigned' or 'AxisActivationFlag' =true.
        /// </summary>
        public List<Axis> AssignedAxis
        {
            get
            {
                // FindAll builds a new list on each call; removing from it does not remove axes
                // from the configuration.
                return this.configuredAxis.FindAll(
                                                axis => axis.IsAxisUnAssigned == false
                                             );
            }
        }

        /// <summary>
        /// Names of PTO properties marked [ReadOnly], filled by the MotionTDB constructor and read
        /// by Axis when switching channel or previewing a switch; empty after the parameterless
        /// constructor.
        /// </summary>
        private List<string> readonlyPTOProperties = new List<string>();
        /// <summary>
        /// Every axis in this list, assigned or not, is written by ToPacket; FromPacket clears and
        /// refills this same instance.
        /// </summary>
        private List<Axis> configuredAxis = new List<Axis>();
        #endregion member variables

        /// <summary>
        /// The default corresponds to the no overlay project loaded
        /// </summary>
        public CIPMotion()
            : base(329, 60u)
        {
        }

        /// <summary>
        /// Seeds sizes, header values and default PTOs from the metadata; it also fills
        /// readonlyPTOProperties, which Axis needs before any channel switch.
        /// </summary>
        public CIPMotion(MotionTDB _motion)
            : base(329, 60u)
        {
            // Size is 4 plus, per channel, 1 plus CfgDataSize; e.g. 2 channels with CfgDataSize 50
            // give 4 + 2 + 100 = 106.
            this.FileSize = 4 + Convert.ToUInt32(_motion.PTOS.Count + _motion.PTOS.Count * Convert.ToInt32(_motion._CfgDataSize.Value));
            this.m_motionTDB = _motion;
            this.Target = this.m_motionTDB.Target;
            this.SWVersion = this.m_motionTDB.SWVersion;
            this.McTDBVersion = this.m_motionTDB.McTDBVersion;
            this.InstanceID = this.m_motionTDB.InstanceID;
            this.FWVersion = this.m_motionTDB.FWOSVersion;
            // At this point AxisNum counts metadata channels, not configured axes.
            this.AxisNum = Convert.ToUInt16(this.m_motionTDB.PTOS.Count);
            this.McCfgVersion = this.m_motionTDB._McCfgVersion.Value;
            this.McEngInterval = Convert.ToUInt16(this.m_motionTDB._McEngInterval.Def);
            CreatePTOReadnlyPropertyList();
            DefaultPtos = new List<PTO>();
            UInt16 index = 0;
            // Each default PTO takes its id from the metadata ID text, which must parse as UInt16,
            // starts inactive, gets metadata defaults from Init and is then scaled by
            // NormalizePto; the order matters because NormalizePto divides the values Init has
            // just set.
            foreach (MotionTDB.PTO motionPTO in this.m_motionTDB.PTOS)
            {
                PTO pto = new PTO();
                pto.MotionPtoId = UInt16.Parse(motionPTO.ID);
                pto.AxisActivationFlag = false;
                this.Init(pto, this.m_motionTDB, motionPTO);
                NormalizePto(pto);
                this.DefaultPtos.Add(pto);
                index++;
            }
        }

        #region methods

        /// <summary>
        /// Gets the upload download information supported by this Motion plugin
        /// </summary>
        /// <param name="uploadDownloadType"></param>
        /// <returns></returns>
        public override IUploadDownloadInfo GetUploadDownloadInfo(eUploadDownload uploadDownloadType)
        {
            // Any type other than Download is answered with the upload information.
            if (uploadDownloadType == eUploadDownload.Download)
            {
                return new UploadDownloadInfo(eUploadDownload.Download, new List<Guid> { SuperTDBConstants.GUID_Download }, 23);
            }
            else
            {
                return new UploadDownloadInfo(eUploadDownload.Upload, new List<Guid> { SuperTDBConstants.GUID_Upload }, 23);
            }
        }

        public override string GetDescription()
        {
            // Fixed, non-localized description text.
            return "Motion Configuration";
        }

        public override byte[] ToPacket(ICIPServiceCommand cmd)
        {
            // assignedAxis: motion configuration to send to target
            byte[] data;
            // The header takes words 0 to 3, followed by two words per axis; e.g. 2 axes put the
            // first block at word 4 + 2 * 2 = 8.
            const Int32 FIRST_AXIS_OFFSET_WORD = 4;         // 4 words
            // Every configured axis is included, whether assigned or not; the activation bit in
            // each block carries that state to the device.
            List<Axis> assignedAxis = new List<Axis>();
            assignedAxis.AddRange(configuredAxis);
            int offset = FIRST_AXIS_OFFSET_WORD + assignedAxis.Count() * BytePerWord;
            // Length in bytes is (header words + CfgDataSize words per axis) * 2; e.g. 2 axes and
            // CfgDataSize 50 give (8 + 100) * 2 = 216. The new array is zeroed, which the OR-based
            // WriteToBit helpers depend on.
            data = new byte[(offset + Convert.ToUInt16(MotionTDB._CfgDataSize.Value) * assignedAxis.Count()) * BytePerWord];
            // AxisNum is updated as a side effect so it matches the count written into word 0.
            AxisNum = Convert.ToUInt16(assignedAxis.Count());
            WriteToBit(data, BitConverter.GetBytes(BigEndian.SwapUInt16(AxisNum)), 0, HeaderItemSize);

            string[] texts = McCfgVersion.Split('.');
            byte McCfgVersion_Left = Convert.ToByte(texts[0]);
            byte McCfgVersion_Right = Convert.ToByte(texts[1]);
            // The right part of the version goes into byte 2 and the left part into byte 3: "2.1"
            // puts 1 in byte 2 and 2 in byte 3, the order FromPacket reads back.
            WriteToBit(data, new byte[] { McCfgVersion_Right, McCfgVersion_Left }, 2, HeaderItemSize);
            WriteToBit(data, BitConverter.GetBytes(BigEndian.SwapUInt16(McEngInterval)), 4, HeaderItemSize);

            for (int index = 0; index < assignedAxis.Count(); index++)
            {
                // Some field positions come from the channel's own metadata entry, found by PTO
                // id; an axis whose id has no entry keeps an all-zero header entry and block.
                MotionTDB.PTO tDB_PTO = MotionTDB.PTOS.FirstOrDefault(pto => pto.ID == (assignedAxis[index].Pto.MotionPtoId).ToString());
                if (tDB_PTO != null)
                {
                    UInt16 cfgByteLength = Convert.ToUInt16(assignedAxis[index].Pto.CfgDataSize);
                    // Block start in words is 4 + per-axis CfgDataSize * index + 2 * AxisNum.
                    // Example with 2 axes and CfgDataSize 50: axis 0 starts at word 8 and axis 1
                    // at word 58.
                    UInt16 axisOffset = Convert.ToUInt16(FIRST_AXIS_OFFSET_WORD + cfgByteLength * index + AxisNum * HeaderItemSize);
                    // Header entry i sits at word 4 + 2i for the logical id and 5 + 2i for the
                    // block offset; e.g. axis 1 writes at bytes 12 and 14.
                    int currentByte = (index * HeaderItemSize + FIRST_AXIS_OFFSET_WORD) * 2;
                    WriteToBit(data, BitConverter.GetBytes(BigEndian.SwapUInt16(assignedAxis[index].LogicalAxisId)), currentByte, HeaderItemSize);
                    currentByte = (index * HeaderItemSize + FIRST_AXIS_OFFSET_WORD + 1) * 2;
                    WriteToBit(data, BitConverter.GetBytes(BigEndian.SwapUInt16(axisOffset)), currentByte, HeaderItemSize);
                    // Inside the block, the block size goes at the metadata offset for
                    // CfgDataSize, word 1 holds the PTO id and bit 0 of word 2 the activation
                    // flag.
                    currentByte = (MotionTDB._CfgDataSize.WordOffset + axisOffset) * 2;
                    WriteToBit(data, BitConverter.GetBytes(BigEndian.SwapUInt16(cfgByteLength)), currentByte, MotionTDB._CfgDataSize.WordLength * BytePerWord);
                    currentByte = (1 + axisOffset) * 2;
                    WriteToBit(data, BitConverter.GetBytes(BigEndian.SwapUInt16(assignedAxis[index].Pto.MotionPtoId)), currentByte, HeaderItemSize);
                    currentByte = (2 + axisOffset) * 2;
                    // Bit fields use the five-argument WriteToBit, which ORs only the named bits
                    // of one byte so several flags can share a word.
                    WriteToBit(data, BitConverter.GetBytes(BigEndian.SwapUInt16(Convert.ToUInt16(assignedAxis[index].Pto.AxisActivationFlag))), currentByte, 0, 1);

                    // From here on each field sits at its metadata word offset plus axisOffset;
                    // enables and ports take their offsets from the channel entry tDB_PTO, the
                    // remaining settings from the shared MotionTDB layout.
                    currentByte = (tDB_PTO._ServoOnEn.WordOffset + axisOffset) * BytePerWord;
                    WriteToBit(data, BitConverter.GetBytes(BigEndian.SwapUInt16(Convert.ToUInt16(assignedAxis[index].Pto.ServoOnEn))), currentByte, tDB_PTO._ServoOnEn.BitOffset, tDB_PTO._ServoOnEn.BitLength);
                    currentByte = (MotionTDB._ActivationLevel._ServoOn.WordOffset + axisOffset) * BytePerWord;
                    WriteToBit(data, BitConverter.GetBytes(BigEndian.SwapUInt16(Convert.ToUInt16(assignedAxis[index].Pto.ActivationLevelServoOn))), currentByte, MotionTDB._ActivationLevel._ServoOn.BitOffset, MotionTDB._ActivationLevel._ServoOn.BitLength);
                    currentByte = (tDB_PTO._ServoOnPort.WordOffset + axisOffset) * BytePerWord;
                    WriteToBit(data, BitConverter.GetBytes(BigEndian.SwapUInt16(Convert.ToUInt16(assignedAxis[index].Pto.ServoOnPort))), currentByte, tDB_PTO._ServoOnPort.BitOffset, tDB_PTO._ServoOnPort.BitLength);
                    currentByte = (tDB_PTO._ServoReadyEn.WordOffset + axisOffset) * BytePerWord;				// Not on M100
                    WriteToBit(data, BitConverter.GetBytes(BigEndian.SwapUInt16(Convert.ToUInt16(assignedAxis[index].Pto.ServoReadyEn))), currentByte, tDB_PTO._ServoReadyEn.BitOffset, tDB_PTO._ServoReadyEn.BitLength);
                    currentByte = (MotionTDB._ActivationLevel._ServoReady.WordOffset + axisOffset) * BytePerWord;					// Not on M100
                    WriteToBit(data, BitConverter.GetBytes(BigEndian.SwapUInt16(Convert.ToUInt16(assignedAxis[index].Pto.ActivationLevelServoReady))), currentByte, MotionTDB._ActivationLevel._ServoReady.BitOffset, MotionTDB._ActivationLevel._ServoReady.BitLength);
                    currentByte = (tDB_PTO._ServoReadyPort.WordOffset + axisOffset) * BytePerWord;					// Not on M100
                    WriteToBit(data, BitConverter.GetBytes(BigEndian.SwapUInt16(Convert.ToUInt16(assignedAxis[index].Pto.ServoReadyPort))), currentByte, tDB_PTO._ServoReadyPort.BitOffset, tDB_PTO._ServoReadyPort.BitLength);
                    currentByte = (tDB_PTO._InPosEn.WordOffset + axisOffset) * BytePerWord;
                    WriteToBit(data, BitConverter.GetBytes(BigEndian.SwapUInt16(Convert.ToUInt16(assignedAxis[index].Pto.InPosEn))), currentByte, tDB_PTO._InPosEn.BitOffset, tDB_PTO._InPosEn.BitLength);
                    currentByte = (MotionTDB._ActivationLevel._InPosition.WordOffset + axisOffset) * BytePerWord;
                    WriteToBit(data, BitConverter.GetBytes(BigEndian.SwapUInt16(Convert.ToUInt16(assignedAxis[index].Pto.ActivationLevelInPosition))), currentByte, MotionTDB._ActivationLevel._InPosition.BitOffset, MotionTDB._ActivationLevel._InPosition.BitLength);
                    currentByte = (tDB_PTO._InPosPort.WordOffset + axisOffset) * BytePerWord;
                    WriteToBit(data, BitConverter.GetBytes(BigEndian.SwapUInt16(assignedAxis[index].Pto.InPosPort)), currentByte, tDB_PTO._InPosPort.BitOffset, tDB_PTO._InPosPort.BitLength);
                    currentByte = (tDB_PTO._TouchProEn.WordOffset + axisOffset) * BytePerWord;
                    WriteToBit(data, BitConverter.GetBytes(BigEndian.SwapUInt16(Convert.ToUInt16(assignedAxis[index].Pto.TouchProEn))), currentByte, tDB_PTO._TouchProEn.BitOffset, tDB_PTO._TouchProEn.BitLength);
                    currentByte = (MotionTDB._ActivationLevel._TouchProb.WordOffset + axisOffset) * BytePerWord;
                    WriteToBit(data, BitConverter.GetBytes(BigEndian.SwapUInt16(Convert.ToUInt16(assignedAxis[index].Pto.ActivationLevelTouchProb))), currentByte, MotionTDB._ActivationLevel._TouchProb.BitOffset, MotionTDB._ActivationLevel._TouchProb.BitLength);
                    currentByte = (MotionTDB._UserPositionUnit.WordOffset + axisOffset) * BytePerWord;
                    // The unit text is ASCII, cut off or left zero-padded at the field's
                    // WordLength * 2 bytes.
                    WriteToBit(data, Encoding.ASCII.GetBytes(assignedAxis[index].Pto.UserPositionUnit.ToCharArray()), currentByte, MotionTDB._UserPositionUnit.WordLength * BytePerWord);
                    currentByte = (MotionTDB._Direction._Polarity.WordOffset + axisOffset) * BytePerWord;
                    WriteToBit(data, BitConverter.GetBytes(BigEndian.SwapUInt16(Convert.ToUInt16(assignedAxis[index].Pto.DirectionPolarity))), currentByte, MotionTDB._Direction._Polarity.BitOffset, MotionTDB._Direction._Polarity.BitLength);
                    currentByte = (MotionTDB._Direction._Mode.WordOffset + axisOffset) * BytePerWord;
                    WriteToBit(data, BitConverter.GetBytes(BigEndian.SwapUInt16(Convert.ToUInt16(assignedAxis[index].Pto.DirectionMode))), currentByte, MotionTDB._Direction._Mode.BitOffset, MotionTDB._Direction._Mode.BitLength);
                    currentByte = (MotionTDB._Direction._ChangeDelay.WordOffset + axisOffset) * BytePerWord;
                    WriteToBit(data, BitConverter.GetBytes(BigEndian.SwapUInt16(assignedAxis[index].Pto.DirectionChangeDelay)), currentByte, MotionTDB._Direction._ChangeDelay.BitOffset, MotionTDB._Direction._ChangeDelay.BitLength);
                    currentByte = (MotionTDB._StepsPerRev.WordOffset + axisOffset) * BytePerWord;
                    // Float fields are written as four bytes after BigEndian.SwapSingle;
                    // FromPacket applies the same swap when reading them.
                    WriteToBit(data, BitConverter.GetBytes(BigEndian.SwapSingle(assignedAxis[index].Pto.StepsPerRev)), currentByte, 4);
                    currentByte = (MotionTDB._TravelPerRev.WordOffset + axisOffset) * BytePerWord;
                    WriteToBit(data, BitConverter.GetBytes(BigEndian.SwapSingle(assignedAxis[index].Pto.TravelPerRev)), currentByte, 4);
                    currentByte = (tDB_PTO._UpperLimEn.WordOffset + axisOffset) * BytePerWord;
                    WriteToBit(data, BitConverter.GetBytes(BigEndian.SwapUInt16(Convert.ToUInt16(assignedAxis[index].Pto.UpperLimEn))), currentByte, tDB_PTO._UpperLimEn.BitOffset, tDB_PTO._UpperLimEn.BitLength);
                    currentByte = (tDB_PTO._LowerLimEn.WordOffset + axisOffset) * BytePerWord;
                    WriteToBit(data, BitConverter.GetBytes(BigEndian.SwapUInt16(Convert.ToUInt16(assignedAxis[index].Pto.LowerLimEn))), currentByte, tDB_PTO._LowerLimEn.BitOffset, tDB_PTO._LowerLimEn.BitLength);
                    currentByte = (MotionTDB._ActivationLevel._UpperLimit.WordOffset + axisOffset) * BytePerWord;
                    WriteToBit(data, BitConverter.GetBytes(BigEndian.SwapUInt16(Convert.ToUInt16(assignedAxis[index].Pto.ActivationLevelUpperLimit))), currentByte, MotionTDB._ActivationLevel._UpperLimit.BitOffset, MotionTDB._ActivationLevel._UpperLimit.BitLength);
                    currentByte = (MotionTDB._ActivationLevel._LowerLimit.WordOffset + axisOffset) * BytePerWord;
                    WriteToBit(data, BitConverter.GetBytes(BigEndian.SwapUInt16(Convert.ToUInt16(assignedAxis[index].Pto.ActivationLevelLowerLimit))), currentByte, MotionTDB._ActivationLevel._LowerLimit.BitOffset, MotionTDB._ActivationLevel._LowerLimit.BitLength);
                    currentByte = (MotionTDB._HardStopOnLimitSen.WordOffset + axisOffset) * BytePerWord;
                    WriteToBit(data, BitConverter.GetBytes(BigEndian.SwapUInt16(Convert.ToUInt16(assignedAxis[index].Pto.HardStopOnLimitSen))), currentByte, MotionTDB._HardStopOnLimitSen.BitOffset, MotionTDB._HardStopOnLimitSen.BitLength);
                    currentByte = (MotionTDB._UpperSWLimOn.WordOffset + axisOffset) * BytePerWord;
                    WriteToBit(data, BitConverter.GetBytes(BigEndian.SwapUInt16(Convert.ToUInt16(assignedAxis[index].Pto.UpperSWLimOn))), currentByte, MotionTDB._UpperSWLimOn.BitOffset, MotionTDB._UpperSWLimOn.BitLength);
                    currentByte = (MotionTDB._LowerSWLimOn.WordOffset + axisOffset) * BytePerWord;
                    WriteToBit(data, BitConverter.GetBytes(BigEndian.SwapUInt16(Convert.ToUInt16(assignedAxis[index].Pto.LowerSWLimOn))), currentByte, MotionTDB._LowerSWLimOn.BitOffset, MotionTDB._LowerSWLimOn.BitLength);
                    currentByte = (MotionTDB._UpperSWLimValue.WordOffset + axisOffset) * BytePerWord;
                    WriteToBit(data, BitConverter.GetBytes(BigEndian.SwapSingle(assignedAxis[index].Pto.UpperSWLimValue)), currentByte, 4);
                    currentByte = (MotionTDB._LowerSWLimValue.WordOffset + axisOffset) * BytePerWord;
                    WriteToBit(data, BitConverter.GetBytes(BigEndian.SwapSingle(Convert.ToSingle(assignedAxis[index].Pto.LowerSWLimValue))), currentByte, 4);
                    currentByte = (MotionTDB._OffsetVelocity.WordOffset + axisOffset) * BytePerWord;
                    WriteToBit(data, BitConverter.GetBytes(BigEndian.SwapSingle(assignedAxis[index].Pto.OffsetVelocity)), currentByte, 4);
                    currentByte = (MotionTDB._MaximumVelocity.WordOffset + axisOffset) * BytePerWord;
                    WriteToBit(data, BitConverter.GetBytes(BigEndian.SwapSingle(assignedAxis[index].Pto.MaximumVelocity)), currentByte, 4);
                    currentByte = (MotionTDB._MaximumAcceleration.WordOffset + axisOffset) * BytePerWord;
                    WriteToBit(data, BitConverter.GetBytes(BigEndian.SwapSingle(assignedAxis[index].Pto.MaximumAcceleration)), currentByte, 4);
                    currentByte = (MotionTDB._MaximumDecelaration.WordOffset + axisOffset) * BytePerWord;
                    WriteToBit(data, BitConverter.GetBytes(BigEndian.SwapSingle(assignedAxis[index].Pto.MaximumDecelaration)), currentByte, 4);
                    currentByte = (MotionTDB._MaximumJerk.WordOffset + axisOffset) * BytePerWord;
                    WriteToBit(data, BitConverter.GetBytes(BigEndian.SwapSingle(assignedAxis[index].Pto.MaximumJerk)), currentByte, 4);
                    currentByte = (MotionTDB._EmergencyStop._StopType.WordOffset + axisOffset) * BytePerWord;
                    WriteToBit(data, BitConverter.GetBytes(BigEndian.SwapUInt16(Convert.ToUInt16(assignedAxis[index].Pto.EmergencyStopStopType))), currentByte, MotionTDB._EmergencyStop._StopType.BitOffset, MotionTDB._EmergencyStop._StopType.BitLength);
                    currentByte = (tDB_PTO._HomeSenEn.WordOffset + axisOffset) * BytePerWord;
                    WriteToBit(data, BitConverter.GetBytes(BigEndian.SwapUInt16(Convert.ToUInt16(assignedAxis[index].Pto.HomeSenEn))), currentByte, tDB_PTO._HomeSenEn.BitOffset, tDB_PTO._HomeSenEn.BitLength);
                    currentByte = (tDB_PTO._HomeMarkEn.WordOffset + axisOffset) * BytePerWord;
                    WriteToBit(data, BitConverter.GetBytes(BigEndian.SwapUInt16(Convert.ToUInt16(assignedAxis[index].Pto.HomeMarkEn))), currentByte, tDB_PTO._HomeMarkEn.BitOffset, tDB_PTO._HomeMarkEn.BitLength);
                    currentByte = (MotionTDB._HomeDirection.WordOffset + axisOffset) * BytePerWord;
                    WriteToBit(data, BitConverter.GetBytes(BigEndian.SwapUInt16(Convert.ToUInt16(assignedAxis[index].Pto.HomeDirection))), currentByte, MotionTDB._HomeDirection.BitOffset, MotionTDB._HomeDirection.BitLength);
                    currentByte = (MotionTDB._ActivationLevel._HomeSen.WordOffset + axisOffset) * BytePerWord;
                    WriteToBit(data, BitConverter.GetBytes(BigEndian.SwapUInt16(Convert.ToUInt16(assignedAxis[index].Pto.ActivationLevelHomeSen))), currentByte, MotionTDB._ActivationLevel._HomeSen.BitOffset, MotionTDB._ActivationLevel._HomeSen.BitLength);
                    currentByte = (MotionTDB._ActivationLevel._HomeMark.WordOffset + axisOffset) * BytePerWord;
                    WriteToBit(data, BitConverter.GetBytes(BigEndian.SwapUInt16(Convert.ToUInt16(assignedAxis[index].Pto.ActivationLevelHomeMark))), currentByte, MotionTDB._ActivationLevel._HomeMark.BitOffset, MotionTDB._ActivationLevel._HomeMark.BitLength);
                    currentByte = (tDB_PTO._HomeMarkPort.WordOffset + axisOffset) * BytePerWord;
                    WriteToBit(data, BitConverter.GetBytes(BigEndian.SwapUInt16(Convert.ToUInt16(assignedAxis[index].Pto.HomeMarkPort))), currentByte, tDB_PTO._HomeMarkPort.BitOffset, tDB_PTO._HomeMarkPort.BitLength);
                    currentByte = (MotionTDB._EmergencyStop._EOffsetVelocity.WordOffset + axisOffset) * BytePerWord;
                    WriteToBit(data, BitConverter.GetBytes(BigEndian.SwapSingle(assignedAxis[index].Pto.EmergencyStopEOffsetVelocity)), currentByte, 4);
                    currentByte = (MotionTDB._EmergencyStop._Decelaration.WordOffset + axisOffset) * BytePerWord;
                    WriteToBit(data, BitConverter.GetBytes(BigEndian.SwapSingle(assignedAxis[index].Pto.EmergencyStopDecelaration)), currentByte, 4);
                    currentByte = (MotionTDB._EmergencyStop._Jerk.WordOffset + axisOffset) * BytePerWord;
                    WriteToBit(data, BitConverter.GetBytes(BigEndian.SwapSingle(assignedAxis[index].Pto.EmergencyStopJerk)), currentByte, 4);
                    currentByte = (MotionTDB._HomeVelocity.WordOffset + axisOffset) * BytePerWord;
                    WriteToBit(data, BitConverter.GetBytes(BigEndian.SwapSingle(assignedAxis[index].Pto.HomeVelocity)), currentByte, 4);
                    currentByte = (MotionTDB._HomeAcceleration.WordOffset + axisOffset) * BytePerWord;
                    WriteToBit(data, BitConverter.GetBytes(BigEndian.SwapSingle(assignedAxis[index].Pto.HomeAcceleration)), currentByte, 4);
                    currentByte = (MotionTDB._HomeDecelaration.WordOffset + axisOffset) * BytePerWord;
                    WriteToBit(data, BitConverter.GetBytes(BigEndian.SwapSingle(assignedAxis[index].Pto.HomeDecelaration)), currentByte, 4);
                    currentByte = (MotionTDB._HomeJerk.WordOffset + axisOffset) * BytePerWord;
                    WriteToBit(data, BitConverter.GetBytes(BigEndian.SwapSingle(assignedAxis[index].Pto.HomeJerk)), currentByte, 4);
                    currentByte = (MotionTDB._HomeCreepVelocity.WordOffset + axisOffset) * BytePerWord;
                    WriteToBit(data, BitConverter.GetBytes(BigEndian.SwapSingle(assignedAxis[index].Pto.HomeCreepVelocity)), currentByte, 4);
                    currentByte = (MotionTDB._HomeOffset.WordOffset + axisOffset) * BytePerWord;
                    WriteToBit(data, BitConverter.GetBytes(BigEndian.SwapSingle(assignedAxis[index].Pto.HomeOffset)), currentByte, 4);
                }
            }
            return data;
        }

        /// <summary>
        /// Reads the layout ToPacket produces and rebuilds the configured axes from it.
        /// </summary>
        public override void FromPacket(ICIPServiceCommand cmd, byte[] data)
        {
            // Header: axis count in bytes 0-1, version with its left part in byte 3 and its right
            // part in byte 2, engine interval in bytes 4-5.
            UInt16 axisNum = BigEndian.SwapUInt16(BitConverter.ToUInt16(data, 0));
            string mcCfgVersion = string.Format("{0}.{1}", data[3], data[2]);
            UInt16 mcEngInterval = BigEndian.SwapUInt16(BitConverter.ToUInt16(data, 4));
            // A count above the number of metadata channels is rejected before anything is
            // changed.
            if (axisNum > MotionTDB.PTOS.Count)
            {
                throw new ArgumentOutOfRangeException("data");
            }
            List<Axis> receivedAxis = new List<Axis>();
            for (int i = 0; i < axisNum; i++)
            {
                PTO tempPto = new PTO();
                // The two-argument constructor marks the axis active; the activation bit read
                // below overwrites that.
                Axis newElement = new Axis(this, tempPto);
                // Header entry i starts at word 4 + 2i: logical id first, then the block offset in
                // words.
                int currentByte = (FirstAxisOffsetAddress + i * HeaderItemSize) * BytePerWord;
                newElement.LogicalAxisId = BigEndian.SwapUInt16(BitConverter.ToUInt16(data, currentByte));
                currentByte = (FirstAxisOffsetAddress + i * HeaderItemSize + 1) * BytePerWord;
                UInt16 axisOffset = BigEndian.SwapUInt16(BitConverter.ToUInt16(data, currentByte));
                // The block layout matches ToPacket: size at the CfgDataSize offset, PTO id in
                // word 1, activation flag in bit 0 of word 2.
                currentByte = (MotionTDB._CfgDataSize.WordOffset + axisOffset) * BytePerWord;
                tempPto.CfgDataSize = BigEndian.SwapUInt16(BitConverter.ToUInt16(data, currentByte)).ToString();
                currentByte = (1 + axisOffset) * BytePerWord;
                tempPto.MotionPtoId = BigEndian.SwapUInt16(BitConverter.ToUInt16(data, currentByte));
                currentByte = (2 + axisOffset) * BytePerWord;
                // ReadFromBit takes the word as BitConverter produced it and swaps it itself, so
                // each bit-field read passes the raw value.
                tempPto.AxisActivationFlag = Convert.ToBoolean(ReadFromBit(BitConverter.ToUInt16(data, currentByte), 0, 1));
                // Only active axes get their [ReadOnly] ports from the matching default PTO; those
                // ports are not in the packet, so inactive axes keep them at zero.
                if (tempPto.AxisActivationFlag == true)
                {
                    newElement.ChangePTOChannel(tempPto.MotionPtoId.ToString());
                }
                // The channel's metadata entry is found by id; when none matches, the entry at the
                // same position as this axis is used instead.
                MotionTDB.PTO tDB_PTO = MotionTDB.PTOS.FirstOrDefault(pto => pto.ID == tempPto.MotionPtoId.ToString()) ?? MotionTDB.PTOS[i];
                currentByte = (tDB_PTO._ServoOnEn.WordOffset + axisOffset) * BytePerWord;				// Not on M100
                tempPto.ServoOnEn = (UseSelection)ReadFromBit(BitConverter.ToUInt16(data, currentByte), tDB_PTO._ServoOnEn.BitOffset, tDB_PTO._ServoOnEn.BitLength);
                currentByte = (MotionTDB._ActivationLevel._ServoOn.WordOffset + axisOffset) * BytePerWord;
                tempPto.ActivationLevelServoOn = (ActiveLevel)ReadFromBit(BitConverter.ToUInt16(data, currentByte), MotionTDB._ActivationLevel._ServoOn.BitOffset, MotionTDB._ActivationLevel._ServoOn.BitLength);
                currentByte = (tDB_PTO._ServoOnPort.WordOffset + axisOffset) * BytePerWord;
                tempPto.ServoOnPort = ReadFromBit(BitConverter.ToUInt16(data, currentByte), tDB_PTO._ServoOnPort.BitOffset, tDB_PTO._ServoOnPort.BitLength);
                currentByte = (tDB_PTO._ServoReadyEn.WordOffset + axisOffset) * BytePerWord;				// Not on M100
                tempPto.ServoReadyEn = (UseSelection)ReadFromBit(BitConverter.ToUInt16(data, currentByte), tDB_PTO._ServoReadyEn.BitOffset, tDB_PTO._ServoReadyEn.BitLength);
                currentByte = (MotionTDB._ActivationLevel._ServoReady.WordOffset + axisOffset) * BytePerWord;					// Not on M100
                tempPto.ActivationLevelServoReady = (ActiveLevel)ReadFromBit(BitConverter.ToUInt16(data, currentByte), MotionTDB._ActivationLevel._ServoReady.BitOffset, MotionTDB._ActivationLevel._ServoReady.BitLength);
                currentByte = (tDB_PTO._ServoReadyPort.WordOffset + axisOffset) * BytePerWord;				// Not on M100
                tempPto.ServoReadyPort = ReadFromBit(BitConverter.ToUInt16(data, currentByte), tDB_PTO._ServoReadyPort.BitOffset, tDB_PTO._ServoReadyPort.BitLength);
                currentByte = (tDB_PTO._InPosEn.WordOffset + axisOffset) * BytePerWord;
                tempPto.InPosEn = (UseSelection)ReadFromBit(BitConverter.ToUInt16(data, currentByte), tDB_PTO._InPosEn.BitOffset, tDB_PTO._InPosEn.BitLength);
                currentByte = (MotionTDB._ActivationLevel._InPosition.WordOffset + axisOffset) * BytePerWord;
                tempPto.ActivationLevelInPosition = (ActiveLevel)ReadFromBit(BitConverter.ToUInt16(data, currentByte), MotionTDB._ActivationLevel._InPosition.BitOffset, MotionTDB._ActivationLevel._InPosition.BitLength);
                currentByte = (tDB_PTO._InPosPort.WordOffset + axisOffset) * BytePerWord;
                tempPto.InPosPort = ReadFromBit(BitConverter.ToUInt16(data, currentByte), tDB_PTO._InPosPort.BitOffset, tDB_PTO._InPosPort.BitLength);
                currentByte = (tDB_PTO._TouchProEn.WordOffset + axisOffset) * BytePerWord;
                tempPto.TouchProEn = (UseSelection)ReadFromBit(BitConverter.ToUInt16(data, currentByte), tDB_PTO._TouchProEn.BitOffset, tDB_PTO._TouchProEn.BitLength);
                currentByte = (MotionTDB._ActivationLevel._TouchProb.WordOffset + axisOffset) * BytePerWord;
                tempPto.ActivationLevelTouchProb = (ActiveLevel)ReadFromBit(BitConverter.ToUInt16(data, currentByte), MotionTDB._ActivationLevel._TouchProb.BitOffset, MotionTDB._ActivationLevel._TouchProb.BitLength);
                currentByte = (MotionTDB._UserPositionUnit.WordOffset + axisOffset) * BytePerWord;
                // Trailing NUL padding from the fixed-width field is trimmed.
                tempPto.UserPositionUnit = Encoding.ASCII.GetString(data, currentByte, MotionTDB._UserPositionUnit.WordLength * BytePerWord).TrimEnd(new char[] { '\0' });
                currentByte = (MotionTDB._Direction._Polarity.WordOffset + axisOffset) * BytePerWord;
                tempPto.DirectionPolarity = (DirectionPolarity)ReadFromBit(BitConverter.ToUInt16(data, currentByte), MotionTDB._Direction._Polarity.BitOffset, MotionTDB._Direction._Polarity.BitLength);
                currentByte = (MotionTDB._Direction._Mode.WordOffset + axisOffset) * BytePerWord;
                tempPto.DirectionMode = (DirectionMode)ReadFromBit(BitConverter.ToUInt16(data, currentByte), MotionTDB._Direction._Mode.BitOffset, MotionTDB._Direction._Mode.BitLength);
                currentByte = (MotionTDB._Direction._ChangeDelay.WordOffset + axisOffset) * BytePerWord;
                tempPto.DirectionChangeDelay = ReadFromBit(BitConverter.ToUInt16(data, currentByte), MotionTDB._Direction._ChangeDelay.BitOffset, MotionTDB._Direction._ChangeDelay.BitLength);
                currentByte = (MotionTDB._StepsPerRev.WordOffset + axisOffset) * BytePerWord;
                // Floats are read with BitConverter and passed through BigEndian.SwapSingle,
                // mirroring ToPacket.
                tempPto.StepsPerRev = BigEndian.SwapSingle(BitConverter.ToSingle(data, currentByte));
                currentByte = (MotionTDB._TravelPerRev.WordOffset + axisOffset) * BytePerWord;
                tempPto.TravelPerRev = BigEndian.SwapSingle(BitConverter.ToSingle(data, currentByte));
                currentByte = (tDB_PTO._UpperLimEn.WordOffset + axisOffset) * BytePerWord;
                tempPto.UpperLimEn = (UseSelection)ReadFromBit(BitConverter.ToUInt16(data, currentByte), tDB_PTO._UpperLimEn.BitOffset, tDB_PTO._UpperLimEn.BitLength);
                currentByte = (tDB_PTO._LowerLimEn.WordOffset + axisOffset) * BytePerWord;
                tempPto.LowerLimEn = (UseSelection)ReadFromBit(BitConverter.ToUInt16(data, currentByte), tDB_PTO._LowerLimEn.BitOffset, tDB_PTO._LowerLimEn.BitLength);
                currentByte = (MotionTDB._ActivationLevel._UpperLimit.WordOffset + axisOffset) * BytePerWord;
                tempPto.ActivationLevelUpperLimit = (ActiveLevel)ReadFromBit(BitConverter.ToUInt16(data, currentByte), MotionTDB._ActivationLevel._UpperLimit.BitOffset, MotionTDB._ActivationLevel._UpperLimit.BitLength);
                currentByte = (MotionTDB._ActivationLevel._LowerLimit.WordOffset + axisOffset) * BytePerWord;
                tempPto.ActivationLevelLowerLimit = (ActiveLevel)ReadFromBit(BitConverter.ToUInt16(data, currentByte), MotionTDB._ActivationLevel._LowerLimit.BitOffset, MotionTDB._ActivationLevel._LowerLimit.BitLength);
                currentByte = (MotionTDB._HardStopOnLimitSen.WordOffset + axisOffset) * BytePerWord;																	// Not on M100
                tempPto.HardStopOnLimitSen = (HardStop)ReadFromBit(BitConverter.ToUInt16(data, currentByte), MotionTDB._HardStopOnLimitSen.BitOffset, MotionTDB._HardStopOnLimitSen.BitLength);
                currentByte = (MotionTDB._UpperSWLimOn.WordOffset + axisOffset) * BytePerWord;
                tempPto.UpperSWLimOn = (SoftwareLimitUse)ReadFromBit(BitConverter.ToUInt16(data, currentByte), MotionTDB._UpperSWLimOn.BitOffset, MotionTDB._UpperSWLimOn.BitLength);
                currentByte = (MotionTDB._LowerSWLimOn.WordOffset + axisOffset) * BytePerWord;
                tempPto.LowerSWLimOn = (SoftwareLimitUse)ReadFromBit(BitConverter.ToUInt16(data, currentByte), MotionTDB._LowerSWLimOn.BitOffset, MotionTDB._LowerSWLimOn.BitLength);
                currentByte = (MotionTDB._UpperSWLimValue.WordOffset + axisOffset) * BytePerWord;
                tempPto.UpperSWLimValue = BigEndian.SwapSingle(BitConverter.ToSingle(data, currentByte));
                currentByte = (MotionTDB._LowerSWLimValue.WordOffset + axisOffset) * BytePerWord;
                tempPto.LowerSWLimValue = BigEndian.SwapSingle(BitConverter.ToSingle(data, currentByte));
                currentByte = (MotionTDB._OffsetVelocity.WordOffset + axisOffset) * BytePerWord;
                tempPto.OffsetVelocity = BigEndian.SwapSingle(BitConverter.ToSingle(data, currentByte));
                currentByte = (MotionTDB._MaximumVelocity.WordOffset + axisOffset) * BytePerWord;
                tempPto.MaximumVelocity = BigEndian.SwapSingle(BitConverter.ToSingle(data, currentByte));
                currentByte = (MotionTDB._MaximumAcceleration.WordOffset + axisOffset) * BytePerWord;
                tempPto.MaximumAcceleration = BigEndian.SwapSingle(BitConverter.ToSingle(data, currentByte));
                currentByte = (MotionTDB._MaximumDecelaration.WordOffset + axisOffset) * BytePerWord;
                tempPto.MaximumDecelaration = BigEndian.SwapSingle(BitConverter.ToSingle(data, currentByte));
                currentByte = (MotionTDB._MaximumJerk.WordOffset + axisOffset) * BytePerWord;
                tempPto.MaximumJerk = BigEndian.SwapSingle(BitConverter.ToSingle(data, currentByte));
                currentByte = (MotionTDB._EmergencyStop._StopType.WordOffset + axisOffset) * BytePerWord;
                tempPto.EmergencyStopStopType = (EmergencyStopType)ReadFromBit(BitConverter.ToUInt16(data, currentByte), MotionTDB._EmergencyStop._StopType.BitOffset, MotionTDB._EmergencyStop._StopType.BitLength);
                currentByte = (tDB_PTO._HomeSenEn.WordOffset + axisOffset) * BytePerWord;
                tempPto.HomeSenEn = (UseSelection)ReadFromBit(BitConverter.ToUInt16(data, currentByte), tDB_PTO._HomeSenEn.BitOffset, tDB_PTO._HomeSenEn.BitLength);
                currentByte = (tDB_PTO._HomeMarkEn.WordOffset + axisOffset) * BytePerWord;
                tempPto.HomeMarkEn = (UseSelection)ReadFromBit(BitConverter.ToUInt16(data, currentByte), tDB_PTO._HomeMarkEn.BitOffset, tDB_PTO._HomeMarkEn.BitLength);
                currentByte = (MotionTDB._HomeDirection.WordOffset + axisOffset) * BytePerWord;
                tempPto.HomeDirection = (HomeDirectionMode)ReadFromBit(BitConverter.ToUInt16(data, currentByte), MotionTDB._HomeDirection.BitOffset, MotionTDB._HomeDirection.BitLength);
                currentByte = (MotionTDB._ActivationLevel._HomeSen.WordOffset + axisOffset) * BytePerWord;
                tempPto.ActivationLevelHomeSen = (ActiveLevel)ReadFromBit(BitConverter.ToUInt16(data, currentByte), MotionTDB._ActivationLevel._HomeSen.BitOffset, MotionTDB._ActivationLevel._HomeSen.BitLength);
                currentByte = (MotionTDB._ActivationLevel._HomeMark.WordOffset + axisOffset) * BytePerWord;
                tempPto.ActivationLevelHomeMark = (ActiveLevel)ReadFromBit(BitConverter.ToUInt16(data, currentByte), MotionTDB._ActivationLevel._HomeMark.BitOffset, MotionTDB._ActivationLevel._HomeMark.BitLength);
                currentByte = (tDB_PTO._HomeMarkPort.WordOffset + axisOffset) * BytePerWord;
                tempPto.HomeMarkPort = ReadFromBit(BitConverter.ToUInt16(data, currentByte), tDB_PTO._HomeMarkPort.BitOffset, tDB_PTO._HomeMarkPort.BitLength);
                currentByte = (MotionTDB._EmergencyStop._EOffsetVelocity.WordOffset + axisOffset) * BytePerWord;
                tempPto.EmergencyStopEOffsetVelocity = BigEndian.SwapSingle(BitConverter.ToSingle(data, currentByte));
                currentByte = (MotionTDB._EmergencyStop._Decelaration.WordOffset + axisOffset) * BytePerWord;
                tempPto.EmergencyStopDecelaration = BigEndian.SwapSingle(BitConverter.ToSingle(data, currentByte));
                currentByte = (MotionTDB._EmergencyStop._Jerk.WordOffset + axisOffset) * BytePerWord;
                tempPto.EmergencyStopJerk = BigEndian.SwapSingle(BitConverter.ToSingle(data, currentByte));
                currentByte = (MotionTDB._HomeVelocity.WordOffset + axisOffset) * BytePerWord;
                tempPto.HomeVelocity = BigEndian.SwapSingle(BitConverter.ToSingle(data, currentByte));
                currentByte = (MotionTDB._HomeAcceleration.WordOffset + axisOffset) * BytePerWord;
                tempPto.HomeAcceleration = BigEndian.SwapSingle(BitConverter.ToSingle(data, currentByte));
                currentByte = (MotionTDB._HomeDecelaration.WordOffset + axisOffset) * BytePerWord;
                tempPto.HomeDecelaration = BigEndian.SwapSingle(BitConverter.ToSingle(data, currentByte));
                currentByte = (MotionTDB._HomeJerk.WordOffset + axisOffset) * BytePerWord;
                tempPto.HomeJerk = BigEndian.SwapSingle(BitConverter.ToSingle(data, currentByte));
                currentByte = (MotionTDB._HomeCreepVelocity.WordOffset + axisOffset) * BytePerWord;
                tempPto.HomeCreepVelocity = BigEndian.SwapSingle(BitConverter.ToSingle(data, currentByte));
                currentByte = (MotionTDB._HomeOffset.WordOffset + axisOffset) * BytePerWord;
                tempPto.HomeOffset = BigEndian.SwapSingle(BitConverter.ToSingle(data, currentByte));
                receivedAxis.Add(newElement);
            }
            // Header values and the axis list are only stored after every axis parsed, so an
            // exception while parsing leaves the previous configuration in place.
            this.AxisNum = axisNum;
            this.McCfgVersion = mcCfgVersion;
            this.McEngInterval = mcEngInterval;
            // The existing list is cleared and refilled rather than replaced, so references
            // obtained earlier from ConfiguredAxis see the new contents.
            if (configuredAxis == null)
            {
                configuredAxis = new List<Axis>();
            }
            else
            {
                configuredAxis.Clear();
            }
            this.configuredAxis.AddRange(receivedAxis);
        }

        public override Guid GetGuid()
        {
            return SuperTDBConstants.GUID_CIPMotion;
        }

        #region helper function to read/write BitBuilder

        /// <summary>
        /// ORs up to byteCount bytes of source into destination from byteIndex on; bytes beyond
        /// source's length are skipped, and a start beyond the destination length writes nothing.
        /// Because it ORs, the target bytes must still be zero for the value to land intact.
        /// </summary>
        private void WriteToBit(byte[] destination, byte[] source, int byteIndex, int byteCount)
        {
            if (byteIndex > destination.Length)
            {
                return;
            }
            for (int byteIndexInData = 0; byteIndexInData < byteCount; byteIndexInData++)
            {
                if (byteIndexInData < source.Length)
                {
                    destination[byteIndex + byteIndexInData] |= source[byteIndexInData];
                }
            }
        }

        /// <summary>
        /// Write value to bit
        /// Returns the matched bit set
        /// </summary>
        /// <param name="destination"> the destination of it</param>
        /// <param name="source">the value to be writed</param>
        /// <param name="byteIndex">the byte index of destination</param>
        /// <param name="bitIndex">the bit index of destination</param>
        /// <param name="bitCount">the number of bit</param>
        private void WriteToBit(byte[] destination, byte[] source, int byteIndex, int bitIndex, int bitCount)
        {
            // bitIndex counts from the low bit of a 16-bit word and must be 0 to 15, otherwise
            // IndexOutOfRangeException is thrown.
            int bitCountInSource = 2 * BitPerByte;
            if (bitIndex < 0 || bitIndex > ((bitCountInSource) - 1))
            {
                throw new IndexOutOfRangeException();
            }
            // Nothing is written for an empty source or a bitIndex beyond its bits.
            if (source.Length == 0 || bitIndex >= source.Length * BitPerByte)
            {
                return;
            }
            // Only source[1], the second byte of the swapped two-byte value, supplies the field's
            // bits; its low bitCount bits are placed.
            byte sourceTempByte = source[1];
            // Word bits 0 to 7 live in the word's second byte and bits 8 to 15 in its first, so a
            // low bitIndex moves to the next byte and a high one is reduced by 8. Example:
            // bitIndex 3, bitCount 2 and value 2 put value bit 0 at bit 3 and value bit 1, which
            // is set, at bit 4 of byte byteIndex + 1.
            if (bitIndex < BitPerByte)
            {
                byteIndex = byteIndex + 1;
            }
            else
            {
                bitIndex -= BitPerByte;
            }
            byte tempByte = 0;
            for (int i = 0; i < bitCount; i++)
            {
                tempByte = BitMath.SetBit(tempByte, bitIndex + i, BitMath.BitIsSet(sourceTempByte, i));
            }

            // OR keeps the bits of other fields already written into the same byte.
            destination[byteIndex] |= tempByte;
        }

        /// <summary>
        /// Read bit from UInt16
        /// Returns the matched bit Set
        /// </summary>
        /// <param name="source">the value to be read</param>
        /// <param name="bitIndex">the bit index of source</param>
        /// <param name="bitCount">the number of bit</param>
        private byte ReadFromBit(UInt16 source, int bitIndex, int bitCount)
        {
            // Uses the same 0 to 15 bit numbering as the five-argument writer.
            int bitCountInSource = BytePerWord * BitPerByte;
            if (bitIndex < 0 || bitIndex > ((bitCountInSource) - 1))
            {
                throw new IndexOutOfRangeException();
            }
            byte tempByte = 0;
            // Undoes the swap of the word as BitConverter read it, so bit n here is bit n of the
            // word as WriteToBit laid it out.
            source = BigEndian.SwapUInt16(source);
            for (int i = 0; i < bitCount; i++)
            {
                // Copies bitCount bits starting at bitIndex into the low bits of the result; with
                // bit 4 set, bitIndex 3 and bitCount 2 it returns 2. Only eight bits fit in the
                // returned byte.
                tempByte = BitMath.SetBit(tempByte, i, BitMath.BitIsSet(source, bitIndex));
                bitIndex++;
            }
            return tempByte;
        }

        #endregion helper function to read/write BitBuilder

        /// <summary>
        /// Get the first PTO Id that is not yet added to the configured axis collection
        /// </summary>
        /// <returns></returns>
        private int GetFirstAvailablePTOId()
        {
            // Returns the id of the first default PTO that no configured axis uses, counting
            // unassigned axes too, or -1 when all are taken or when the search throws, for example
            // because DefaultPtos is null.
            int retVal = -1;

            try
            {
                foreach (PTO defaultPto in DefaultPtos)
                {
                    if (!configuredAxis.Exists(axis => (axis.Pto.MotionPtoId == defaultPto.MotionPtoId)))
                    {
                        // The id, not the list position, is returned; AddAxis then uses it as a
                        // position, so the two have to agree.
                        retVal = defaultPto.MotionPtoId;
                        break;
                    }
                }
            }
            catch (Exception)
            {
                retVal = -1;
            }

            return retVal;
        }


        /// <summary>
        /// This method shall create the list of PTO fields that are read only
        /// </summary>
        private void CreatePTOReadnlyPropertyList()
        {
            // Collects public PTO properties that carry a ReadOnlyAttribute at all; IsDefined does
            // not look at the attribute's true or false argument. Each call appends to the list.
            PropertyInfo[] properties = typeof(PTO).GetProperties();
            foreach (PropertyInfo pTOItem in properties)
            {
                if (Attribute.IsDefined(pTOItem, typeof(ReadOnlyAttribute)) == true)
                {
                    readonlyPTOProperties.Add(pTOItem.Name);
                }
            }
        }

        private void NormalizePto(PTO pto)
        {
            if (pto == null)
            {
                return;
            }
            // A zero TravelPerRev leaves the PTO unscaled and avoids dividing by zero.
            if (pto.TravelPerRev == 0f)
            {
                return;
            }
            // Values are divided by StepsPerRev / TravelPerRev. Example: 1000 steps and 10 travel
            // per revolution give a ratio of 100, so a MaximumVelocity of 50000 becomes 500.
            // StepsPerRev, TravelPerRev and the non-float fields keep their values.
            float conversionRatio = pto.StepsPerRev / pto.TravelPerRev;
            pto.UpperSWLimValue /= conversionRatio;
            pto.LowerSWLimValue /= conversionRatio;
            pto.OffsetVelocity /= conversionRatio;
            pto.MaximumVelocity /= conversionRatio;
            pto.MaximumAcceleration /= conversionRatio;
            pto.MaximumDecelaration /= conversionRatio;
            pto.MaximumJerk /= conversionRatio;
            pto.EmergencyStopEOffsetVelocity /= conversionRatio;
            pto.EmergencyStopDecelaration /= conversionRatio;
            pto.EmergencyStopJerk /= conversionRatio;
            pto.HomeVelocity /= conversionRatio;
            pto.HomeCreepVelocity /= conversionRatio;
            pto.HomeAcceleration /= conversionRatio;
            pto.HomeDecelaration /= conversionRatio;
            pto.HomeJerk /= conversionRatio;
            pto.HomeOffset /= conversionRatio;
        }

        /// <summary>
        /// Add an axis to the configured axis collection
        /// </summary>
        /// <param name="axis">The axis to be added</param>
        public void AddAxis(Axis axis)
        {
            // Appends without any checks, so this overload accepts duplicate names, logical ids or
            // PTO ids.
            configuredAxis.Add(axis);
        }

        public void RemoveAxis(Axis axis)
        {
            // Removes the first matching entry; Axis does not override Equals, so the match is by
            // reference.
            this.configuredAxis.Remove(axis);
        }

        /// <summary>
        /// Add an axis with the specified name in the configured axis collection
        /// </summary>
        /// <param name="name"></param>
        public Axis AddAxis(string name, UInt16 logicalID)
        {
            // Returns null when every channel already has an axis, when the name
            // (case-insensitive) or the logical id is taken, or when no default PTO is free.
            if (configuredAxis.Count >= DefaultPtos.Count)
            {
                return null;
            }
            if ((GetConfiguredAxis(name) != null) || (GetConfiguredAxis(logicalID) != null))
            {
                return null;
            }

            int retrievedDefaultPTOId = GetFirstAvailablePTOId();
            if (retrievedDefaultPTOId >= 0)
            {
                // The id serves as an index into DefaultPtos. Cloning gives the axis its own PTO
                // so edits leave the template unchanged; the new axis starts active.
                PTO pto = (this.DefaultPtos[retrievedDefaultPTOId]).Clone() as PTO;                     //clone from array

                Axis axis = new Axis(this, pto, logicalID);
                axis.Name = name;
                this.configuredAxis.Add(axis);
                return axis;
            }
            return null;
        }

        /// <summary>
        /// Removes the axis with the specified id to the configured axis collection
        /// </summary>
        /// <param name="axisId">id of the axis to be removed</param>
        /// <returns>
        /// True if one or more item has been removed successfully otherwise false
        /// </returns>
        public bool RemoveAxis(UInt16 axisId)
        {
            // Removes every axis with that logical id and returns true if at least one was
            // removed.
            if (configuredAxis.RemoveAll(axis => axis.LogicalAxisId == axisId) <= 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Get the configured axis with the specified id
        ///     Null if none found
        /// </summary>
        /// <param name="axisId"></param>
        /// <returns></returns>
        public Axis GetConfiguredAxis(UInt16 axisId)
        {
            // Returns null for an empty list, otherwise the first axis with that logical id.
            if ((configuredAxis == null) || (configuredAxis.Count() == 0))
            {
                return null;
            }

            return configuredAxis.FirstOrDefault<Axis>(
                (axis) => (axis.LogicalAxisId == axisId)
                );
        }

        /// <summary>
        /// Get the configured axis with the specified name
        ///     Null if none found
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public Axis GetConfiguredAxis(string name)
        {
            if ((configuredAxis == null) || (configuredAxis.Count() == 0))
            {
                return null;
            }

            // Names compare case-insensitively, so "Axis1" finds an axis named "AXIS1".
            return configuredAxis.FirstOrDefault<Axis>(
                (axis) => (string.Compare(axis.Name, name, true) == 0)
                );
        }

        /// <summary>
        /// Get all the available PTOs
        /// </summary>
        /// <returns></returns>
        public string[] GetAvailablePTOs()
        {
            List<string> availablePTOs = new List<string>();
            foreach (PTO defaultPto in DefaultPtos)
            {
                // Unlike GetFirstAvailablePTOId, a channel held only by an unassigned axis counts
                // as available here. Ids come back as decimal strings, the form ChangePTOChannel
                // accepts.
                if (configuredAxis.Exists(axis => (axis.Pto.MotionPtoId == defaultPto.MotionPtoId) && (axis.IsAxisUnAssigned == false)) == false)
                {
                    availablePTOs.Add(defaultPto.MotionPtoId.ToString());
                }
            }


            return availablePTOs.ToArray();
        }

        /// <summary>
        /// Copies metadata defaults into cipPto: settings shared by all channels come from
        /// motionTDB, the port and enable settings of one channel from motionTDB_PTO. Numeric
        /// defaults pass through Convert, so each must be convertible to its target type;
        /// MotionPtoId and AxisActivationFlag are left to the caller.
        /// </summary>
        public void Init(PTO cipPto, MotionTDB motionTDB, MotionTDB.PTO motionTDB_PTO)
        {
            cipPto.CfgDataSize = motionTDB._CfgDataSize.Value;
            cipPto.ActivationLevelServoOn = motionTDB._ActivationLevel._ServoOn.Def;
            cipPto.ActivationLevelLowerLimit = motionTDB._ActivationLevel._LowerLimit.Def;
            cipPto.ActivationLevelUpperLimit = motionTDB._ActivationLevel._UpperLimit.Def;
            cipPto.ActivationLevelHomeSen = motionTDB._ActivationLevel._HomeSen.Def;
            cipPto.ActivationLevelHomeMark = motionTDB._ActivationLevel._HomeMark.Def;
            cipPto.ActivationLevelTouchProb = motionTDB._ActivationLevel._TouchProb.Def;
            cipPto.ActivationLevelServoReady = motionTDB._ActivationLevel._ServoReady.Def;
            cipPto.ActivationLevelInPosition = motionTDB._ActivationLevel._InPosition.Def;
            cipPto.UserPositionUnit = motionTDB._UserPositionUnit.Def;
            cipPto.DirectionPolarity = motionTDB._Direction._Polarity.Def;
            cipPto.DirectionMode = motionTDB._Direction._Mode.Def;
            cipPto.DirectionChangeDelay = Convert.ToUInt16(motionTDB._Direction._ChangeDelay.Def);
            cipPto.StepsPerRev = Convert.ToSingle(motionTDB._StepsPerRev.Def);
            cipPto.TravelPerRev = Convert.ToSingle(motionTDB._TravelPerRev.Def);
            cipPto.HardStopOnLimitSen = motionTDB._HardStopOnLimitSen.Def;
            cipPto.UpperSWLimOn = motionTDB._UpperSWLimOn.Def;
            cipPto.UpperSWLimValue = Convert.ToSingle(motionTDB._UpperSWLimValue.Def);
            cipPto.LowerSWLimOn = motionTDB._LowerSWLimOn.Def;
            cipPto.LowerSWLimValue = Convert.ToSingle(motionTDB._LowerSWLimValue.Def);
            cipPto.OffsetVelocity = Convert.ToSingle(motionTDB._OffsetVelocity.Def);
            cipPto.MaximumVelocity = Convert.ToSingle(motionTDB._MaximumVelocity.Def);
            cipPto.MaximumAcceleration = Convert.ToSingle(motionTDB._MaximumAcceleration.Def);
            cipPto.MaximumDecelaration = Convert.ToSingle(motionTDB._MaximumDecelaration.Def);
            cipPto.MaximumJerk = Convert.ToSingle(motionTDB._MaximumJerk.Def);
            cipPto.EmergencyStopStopType = motionTDB._EmergencyStop._StopType.Def;
            cipPto.EmergencyStopEOffsetVelocity = Convert.ToSingle(motionTDB._EmergencyStop._EOffsetVelocity.Def); ;
            cipPto.EmergencyStopDecelaration = Convert.ToSingle(motionTDB._EmergencyStop._Decelaration.Def);
            cipPto.EmergencyStopJerk = Convert.ToSingle(motionTDB._EmergencyStop._Jerk.Def);
            cipPto.HomeDirection = motionTDB._HomeDirection.Def;
            cipPto.HomeVelocity = Convert.ToSingle(motionTDB._HomeVelocity.Def);
            cipPto.HomeCreepVelocity = Convert.ToSingle(motionTDB._HomeCreepVelocity.Def);
            cipPto.HomeAcceleration = Convert.ToSingle(motionTDB._HomeAcceleration.Def);
            cipPto.HomeDecelaration = Convert.ToSingle(motionTDB._HomeDecelaration.Def);
            cipPto.HomeJerk = Convert.ToSingle(motionTDB._HomeJerk.Def);
            cipPto.HomeOffset = Convert.ToSingle(motionTDB._HomeOffset.Def);
            // Port defaults come from the channel entry, including the [ReadOnly] ones that a
            // later channel switch copies into an axis.
            cipPto.PTOPort = Convert.ToUInt16(motionTDB_PTO._PTOPort.Def);
            cipPto.PTODirPort = Convert.ToUInt16(motionTDB_PTO._PTODirPort.Def);
            cipPto.ServoOnEn = motionTDB_PTO._ServoOnEn.Def;
            cipPto.ServoOnPort = Convert.ToUInt16(motionTDB_PTO._ServoOnPort.Def);
            cipPto.LowerLimEn = motionTDB_PTO._LowerLimEn.Def;
            cipPto.LowerLimPort = Convert.ToUInt16(motionTDB_PTO._LowerLimPort.Def);
            cipPto.UpperLimEn = motionTDB_PTO._UpperLimEn.Def;
            cipPto.UpperLimPort = Convert.ToUInt16(motionTDB_PTO._UpperLimPort.Def);
            cipPto.HomeSenEn = motionTDB_PTO._HomeSenEn.Def;
            cipPto.HomeSenPort = Convert.ToUInt16(motionTDB_PTO._HomeSenPort.Def);
            cipPto.HomeMarkEn = motionTDB_PTO._HomeMarkEn.Def;
            cipPto.HomeMarkPort = Convert.ToUInt16(motionTDB_PTO._HomeMarkPort.Def);
            cipPto.TouchProEn = motionTDB_PTO._TouchProEn.Def;
            cipPto.TouchProPort = Convert.ToUInt16(motionTDB_PTO._TouchProPort.Def);
            cipPto.ServoReadyEn = motionTDB_PTO._ServoReadyEn.Def;
            cipPto.ServoReadyPort = Convert.ToUInt16(motionTDB_PTO._ServoReadyPort.Def);
            cipPto.InPosEn = motionTDB_PTO._InPosEn.Def;
            cipPto.InPosPort = Convert.ToUInt16(motionTDB_PTO._InPosPort.Def);
        }

        #endregion methods
    }
    #endregion cipMotion
}
