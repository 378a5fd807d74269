/*
 * Holds extra safety-configuration tables in fixed-size arrays that are sized at construction. The
 * tables are per-SMF unique IDs and pulse-testing values, LLA and LLB logic-function pin
 * connections, LLA pass-through rows, SOF output terminals and feedback input terminals. They are
 * serialized to one flat byte buffer and stored with a two-byte version in the CIP file.
 * GetConfigData writes a 4-byte length prefix, then six blocks joined by 0xFF separators.
 * SetConfigData walks the same layout with a shared ref offset, and each parser after the first
 * consumes the separator before its block. The ConfigData setter clears every table before
 * parsing, and the public Set/Get methods key entries by index or instance ID, ignoring indexes
 * that PreCheckIndexRange rejects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TORLELIX.SLE.Interfaces;
using TORLELIX.ModelInterface.Common;

namespace TORLELIX.SLE.Model
{
    /// <summary>
    /// The six arrays are allocated once in the constructor and never resized, and the loops in
    /// this class are bounded by the target counts captured there.
    /// </summary>
    public class SafetyConfigExtraData : SafetyLogicEditorFileConfig, ISafetyConfigExtraData
    {
        private const int VersionSize = 2;
        /// <summary>
        /// Default for TotalFirmWareBufferSize, and so the cap on the payload length that the
        /// ConfigBufferSize setter accepts.
        /// </summary>
        private const int TotalFWBufferSize = 4096;
        private const int AddtionDefaultValue = 0;
        /// <summary>
        /// GetConfigData writes this byte between consecutive blocks, and CheckDataBlockBoundry
        /// requires it before every block except the first when parsing.
        /// </summary>
        private const byte DataBlockSeperator = 0XFF;

        /// <summary>
        /// Indexed by SMF position 0..SMFTargetsCount-1; a null slot serializes as a zero unique ID
        /// and a zero pulse-testing value.
        /// </summary>
        private SMFExtraParams[] smfExtraParams_;
        /// <summary>
        /// Payload length in bytes, excluding the 4-byte length prefix; it is set both when
        /// serializing and when parsing, and CheckIfBufferIsEnd reads it.
        /// </summary>
        private int configBufferSize_;
        /// <summary>
        /// Both LLA and LLB arrays are indexed by each entry's own InstanceID, since every write
        /// into them uses that ID as the slot.
        /// </summary>
        private LogicFunctionConnectionData[] llaConnectionDatas_;
        private LogicFunctionConnectionData[] llbConnectionDatas_;        
        /// <summary>
        /// Indexed by row number and sized to the larger of the SMF and LLA target counts.
        /// </summary>
        private PassThroughConnectionData[] llaPassThroughConnectionDatas_;

        /// <summary>
        /// SOF entries are sized by SOFTargetsCount and feedback entries by SMFTargetsCount; both
        /// are keyed by FunctionBlockInstanceID.
        /// </summary>
        private FunctionBlockTerminalInformation[] sofExtraParamArray_;
        private FunctionBlockTerminalInformation[] feedbackExtraParaArray_;

        /// <summary>
        /// Builds a new two-byte array on each read with the major version first, the same order
        /// LoadFromCipFile reads back.
        /// </summary>
        public byte[] Version
        {
            get
            {
                return new byte[] { MajorVersion, MinorVersion };
            }
        }

        public byte MajorVersion { get; private set; }

        public byte MinorVersion { get; private set; }

        private int SMFTargetsCount { get; set; }

        /// <summary>
        /// Public and settable, so changing it after construction moves the ceiling that the
        /// ConfigBufferSize setter enforces.
        /// </summary>
        public int TotalFirmWareBufferSize { get; set; }

        public override int TotalBufferSize
        {
            get
            {
                return 0;
            }
        }

        private int ConfigBufferSize
        {
            get
            {
                return configBufferSize_;
            }
            set
            {
                // Only the payload length is checked, not the prefix. For example, a 4096-byte
                // payload passes and gives a 4100-byte buffer, while 4097 throws.
                if (value > TotalFirmWareBufferSize)
                {
                    string errorMsg = string.Format("The specified ConfigBufferSize {0} is out of the range (TotalFirmWareBufferSize is {1}).", value, TotalFirmWareBufferSize);
                    Logger.Debug(errorMsg);
                    throw new Exception(errorMsg);
                }
                configBufferSize_ = value;
            }
        }

        public override string CipFileKey
        {
            get
            {
                return CIPDefConsts.CIP_MiscFile;
            }
        }
        public override byte[] ConfigData
        {
            get
            {
                // Reserializes the arrays on every read, which also updates ConfigBufferSize as a
                // side effect.
                return GetConfigData();
            }
            set
            {
                // Clearing first means the tables hold only what the buffer contains; if parsing
                // throws midway, the entries parsed before the failure remain.
                ClearConfigData();
                SetConfigData(value);
            }
        }

        public SafetyConfigExtraData(int smfTargetsCount, int llaTargetsCount, int llbTargetCount, int sofTargetCount)
        {
            MajorVersion = 1;
            MinorVersion = 0;

            TotalFirmWareBufferSize = TotalFWBufferSize;

            SMFTargetsCount = smfTargetsCount;
            LLATargetsCount = llaTargetsCount;
            LLBTargetsCount = llbTargetCount;
            SOFTargetsCount = sofTargetCount;
            // Pass-through rows cover whichever count is larger; for example, 4 SMF targets and 6
            // LLA targets give 6 rows.
            LLAPassThroughRowCount = Math.Max(SMFTargetsCount, LLATargetsCount);

            smfExtraParams_ = new SMFExtraParams[SMFTargetsCount];
            llaConnectionDatas_ = new LogicFunctionConnectionData[LLATargetsCount];
            llbConnectionDatas_ = new LogicFunctionConnectionData[LLBTargetsCount];
            llaPassThroughConnectionDatas_ = new PassThroughConnectionData[LLAPassThroughRowCount];
            sofExtraParamArray_ = new FunctionBlockTerminalInformation[SOFTargetsCount];
            feedbackExtraParaArray_ = new FunctionBlockTerminalInformation[SMFTargetsCount];            

            // Must run after the arrays are allocated because serialization indexes every array.
            // With all slots null it stores the empty-table layout together with version 1.0.
            SaveToCipFile();
        }

        /// <summary>
        /// Nulls every slot but keeps the array sizes and target counts; the counts used as loop
        /// bounds equal the array lengths set in the constructor.
        /// </summary>
        public override void ClearConfigData()
        {
            for (int i = 0; i < SMFTargetsCount; i++)
            {
                smfExtraParams_[i] = null;
            }

            for (int i = 0; i < LLATargetsCount; i++)
            {
                llaConnectionDatas_[i] = null;
            }
            for (int i = 0; i < LLBTargetsCount; i++)
            {
                llbConnectionDatas_[i] = null;
            }
            for (int i = 0; i < LLAPassThroughRowCount; i++)
            {
                llaPassThroughConnectionDatas_[i] = null;
            }
            for (int i = 0; i < SMFTargetsCount; i++)
            {
                feedbackExtraParaArray_[i] = null;
            }
            for (int i = 0; i < SOFTargetsCount; i++)
            {
                sofExtraParamArray_[i] = null;
            }
        }

        /// <summary>
        /// Version and data to CIP file
        /// </summary>
        public override void SaveToCipFile()
        {
            // Both writes are skipped when PreCheckCipFile returns false. Reading ConfigData here
            // reserializes the current arrays.
            if (PreCheckCipFile())
            {
                CipFile.GetField(MiscFileOffset.MatrixVersionOffset).SetBuffer(Version);
                CipFile.GetField(MiscFileOffset.MatrixBufferOffset).SetBuffer(ConfigData);
            }
        }

        /// <summary>
        /// version and data from CIP file
        /// </summary>
        public override void LoadFromCipFile()
        {
            if (PreCheckCipFile())
            {
                byte[] version = CipFile.GetField(MiscFileOffset.MatrixVersionOffset).GetBuffer();
                // Takes the first two bytes as major and minor, matching the order of Version; the
                // stored field needs at least two bytes.
                MajorVersion = version[0];
                MinorVersion = version[1];

                // Assigning through ConfigData clears every table before the parse.
                ConfigData = CipFile.GetField(MiscFileOffset.MatrixBufferOffset).GetBuffer();
            }
        }

        /// <summary>
        /// Set the SMF Extra Params by index
        /// </summary>
        /// <param name="smfExtraParams"></param>
        /// <param name="index"></param>
        public void SetSmfExtraParams(SMFExtraParams smfExtraParams, int index)
        {
            // An index that PreCheckIndexRange rejects is ignored without any error.
            if (PreCheckIndexRange(index, SMFTargetsCount))
            {
                smfExtraParams_[index] = smfExtraParams;
            }
        }

        public SMFExtraParams GetSmfExtraParams(int index)
        {
            if (PreCheckIndexRange(index, SMFTargetsCount))
            {
                return smfExtraParams_[index];
            }
            return null;
        }

        public int LLATargetsCount { get; private set; }

        public int LLBTargetsCount { get; private set; }

        public int SOFTargetsCount { get; private set; }

        public int LLAPassThroughRowCount { get; private set; }

        private void SetConfigData(byte[] sourceBuffer)
        {
            int sourceOffset = 0;
            try
            {
                // Reads the 4-byte length prefix with BitConverter, so it uses machine byte order
                // like BitConverter.GetBytes in GetConfigData. A value above
                // TotalFirmWareBufferSize throws from the setter.
                ConfigBufferSize = BitConverter.ToInt32(sourceBuffer, 0);
                sourceOffset = sourceOffset + 4;

                // A zero or negative length leaves every table empty, because the caller has
                // already cleared them.
                if (ConfigBufferSize > 0)
                {
                    // SMF Extra Data
                    SetSMFExtraData(sourceBuffer, ref sourceOffset);
                    // LLA Connecttion Data
                    SetLogicFunctionConnectionData(sourceBuffer, ref sourceOffset, SafetyFunctionLane.LLA);

                    // LLB Connection Data
                    SetLogicFunctionConnectionData(sourceBuffer, ref sourceOffset, SafetyFunctionLane.LLB);
                    // Pass Through Connection Data
                    SetLLAPassThroughConnectionData(sourceBuffer, ref sourceOffset);

                    // SOF terminals and feedback terminals share one parser; the array passed
                    // picks the destination, and its length sets the valid instance range.
                    SetFunctionBlockTerminalInformation(sourceBuffer, ref sourceOffset, sofExtraParamArray_);
                    SetFunctionBlockTerminalInformation(sourceBuffer, ref sourceOffset, feedbackExtraParaArray_);
                }
            }
            catch (Exception ex)
            {
                string errorMsg = string.Format("Error occurred while parsing the data buffer for SafetyConfigExtraData, and the detailed error is: {0}", ex.Message);
                Logger.Debug(errorMsg);
                // Rethrows the original exception after logging, so callers still see it. This
                // includes an IndexOutOfRangeException when the buffer is shorter than its blocks
                // claim.
                throw;
            }
        }

        /// <summary>
        /// Parses the first block, which has no leading separator: a count byte followed by one
        /// unique-ID/pulse-testing pair per element.
        /// </summary>
        private void SetSMFExtraData(byte[] buffer, ref int offset)
        {
            if (CheckIfBufferIsEnd(offset))
            {
                return;
            }

            // Entries are positional: the nth pair goes to SMF slot n, whatever its unique ID is.
            int smfConfiguredElements = buffer[offset++];

            for (int index = 0; index < smfConfiguredElements; index++)
            {
                byte uniqueId = buffer[offset++];
                byte pulseTestingValue = buffer[offset++];
                // Both bytes are consumed before the range check, so pairs beyond SMFTargetsCount
                // are skipped without shifting the offset for later blocks.
                if (!PreCheckIndexRange(index, SMFTargetsCount))
                {
                    continue;
                }
                // After ClearConfigData the slot is null and a new object is created; otherwise
                // the existing object is updated in place.
                if (smfExtraParams_[index] == null)
                {
                    smfExtraParams_[index] = new SMFExtraParams();
                }
                smfExtraParams_[index].UniqueId = uniqueId;
                smfExtraParams_[index].PulseTestingValue = pulseTestingValue;
            }
        }

        #region Parse Data
        /// <summary>
        /// Reads the separator and a count, then for each entry an instance ID, an input count and
        /// that many pin records; the lane argument picks the LLA or LLB array.
        /// </summary>
        private void SetLogicFunctionConnectionData(byte[] buffer, ref int offset, SafetyFunctionLane dataTypeLogicFunction)
        {
            if (CheckIfBufferIsEnd(offset))
            {
                return;
            }

            CheckDataBlockBoundry(buffer, ref offset);
            byte configuredElements = buffer[offset++];

            byte instanceID;
            byte inputCount;
            LogicFunctionConnectionData logicFunctionConnectionData;
            // The counter is a byte to match the one-byte count, so at most 255 entries are read.
            for (byte index = 0; index < configuredElements; index++)
            {
                instanceID = buffer[offset++];
                inputCount = buffer[offset++];
                logicFunctionConnectionData = new LogicFunctionConnectionData(instanceID, inputCount);

                SetPinConnectionInformation(logicFunctionConnectionData, buffer, ref offset);

                // The slot comes from the buffer's instance ID, not the loop position. A later
                // duplicate ID overwrites an earlier one, and out-of-range IDs are fully parsed
                // and then dropped.
                int instanceId = instanceID;
                if (SafetyFunctionLane.LLA == dataTypeLogicFunction && PreCheckIndexRange(instanceId, LLATargetsCount))
                {
                    llaConnectionDatas_[instanceId] = logicFunctionConnectionData;
                }
                if (SafetyFunctionLane.LLB == dataTypeLogicFunction && PreCheckIndexRange(instanceId, LLBTargetsCount))
                {
                    llbConnectionDatas_[instanceId] = logicFunctionConnectionData;
                }
            }
        }

        /// <summary>
        /// Each pin is a type byte and an instance byte, plus an index byte for LLB pins only,
        /// mirroring GetLogicFunctionConnectionData. For example, an entry with one SMF pin and one
        /// LLB pin takes 2 header bytes plus 2 + 3 pin bytes, 7 in all.
        /// </summary>
        private void SetPinConnectionInformation(LogicFunctionConnectionData fbConnectionData, byte[] buffer, ref int offset)
        {
            for (int i = 0; i < fbConnectionData.InputCount; i++)
            {
                byte pinDataType = buffer[offset++];
                byte instanceID = buffer[offset++];
                // When the instance byte is 0xFE, no pin information is set and no index byte is
                // read, whatever the type byte holds.
                if (instanceID != 0xFE) // For the input with PLATform Gatetype
                {
                    switch ((ConnectedFunctionType)pinDataType)
                    {
                        case ConnectedFunctionType.SMF:
                            fbConnectionData.SetPinConnectInformation(new PinConnectionInformation((ConnectedFunctionType)pinDataType, instanceID), i);
                            break;
                        case ConnectedFunctionType.SOF:
                            fbConnectionData.SetPinConnectInformation(new PinConnectionInformation((ConnectedFunctionType)pinDataType, instanceID), i);
                            break;
                        case ConnectedFunctionType.LLB:
                            byte index = buffer[offset++];
                            fbConnectionData.SetPinConnectInformation(new PinConnectionInformation((ConnectedFunctionType)pinDataType, instanceID, index), i);
                            break;
                        // Any other type byte aborts the whole parse; SetConfigData logs and
                        // rethrows the exception.
                        default:
                            {
                                string errorMsg = string.Format("The data type of pin doesn't exist.");
                                Logger.Error(errorMsg);
                                throw new Exception(errorMsg);
                            }
                    }
                }
            }
        }

        /// <summary>
        /// Each row is a row-number byte, a count byte, then that many SMF ID bytes.
        /// </summary>
        private void SetLLAPassThroughConnectionData(byte[] buffer, ref int offset)
        {
            if (CheckIfBufferIsEnd(offset))
            {
                return;
            }
            CheckDataBlockBoundry(buffer, ref offset);
            byte configuredRows = buffer[offset++];

            byte logicFunctionRow;
            byte passThroughCount;
            byte smfID;
            PassThroughConnectionData passThroughConnectionData;
            for (byte rowIndex = 0; rowIndex < configuredRows; rowIndex++)
            {
                logicFunctionRow = buffer[offset++];
                passThroughCount = buffer[offset++];
                passThroughConnectionData = new PassThroughConnectionData();

                for (int pinIndex = 0; pinIndex < passThroughCount; pinIndex++)
                {
                    smfID = buffer[offset++];
                    passThroughConnectionData.AddSmfID(smfID);
                }
                // The row byte, not the loop position, picks the slot. All SMF IDs are read first,
                // so the offset stays aligned even when the row is dropped.
                if (PreCheckIndexRange(logicFunctionRow, LLAPassThroughRowCount))
                {
                    llaPassThroughConnectionDatas_[logicFunctionRow] = passThroughConnectionData;
                }
            }
        }

        /// <summary>
        /// Each block is an instance ID byte, a terminal count byte, then a source byte and a
        /// number byte per terminal. For example, 3 terminals take 2 + 3 × 2 = 8 bytes.
        /// </summary>
        private void SetFunctionBlockTerminalInformation(byte[] buffer, ref int offset, FunctionBlockTerminalInformation[] ioExtraParamArray_)
        {
            if (CheckIfBufferIsEnd(offset))
            {
                return;
            }

            CheckDataBlockBoundry(buffer, ref offset);
            byte configuredFunctionBlockCount = buffer[offset++];

            byte functionBlockInstanceId;
            byte terminalsCount;
            FunctionBlockTerminalInformation functionBlockTerminalInformation;
            byte terminalSource;
            byte terminalNumber;
            int instanceID;
            for (int functionBlockIndex = 0; functionBlockIndex < configuredFunctionBlockCount; functionBlockIndex++)
            {
                functionBlockInstanceId = buffer[offset++];
                terminalsCount = buffer[offset++];

                functionBlockTerminalInformation = new FunctionBlockTerminalInformation(functionBlockInstanceId, terminalsCount);
                for (byte terminalIndex = 0; terminalIndex < terminalsCount; terminalIndex++)
                {
                    terminalSource = buffer[offset++];
                    terminalNumber = buffer[offset++];
                    functionBlockTerminalInformation.SetIOInformation(new IOInformation((IOSource)terminalSource, terminalNumber), terminalIndex);
                }

                instanceID = functionBlockInstanceId;
                if (PreCheckIndexRange(instanceID, ioExtraParamArray_.Length))
                {
                    ioExtraParamArray_[instanceID] = functionBlockTerminalInformation;
                }
            }
        }

        /// <summary>
        /// Consumes exactly one byte whether or not it matches, then throws on a mismatch.
        /// </summary>
        private void CheckDataBlockBoundry(byte[] buffer, ref int offset)
        {
            byte dataBlockSeperator = buffer[offset++];
            if (dataBlockSeperator != DataBlockSeperator)
            {
                string errorMsg = string.Format("Here should be the data block separator 0x{0:X2}, but actually it is 0x{1:X2}", DataBlockSeperator, dataBlockSeperator);
                Logger.Debug(errorMsg);
                throw new Exception(errorMsg);
            }
        }

        /// <summary>
        /// Counts the 4-byte prefix in the end position. For example, with ConfigBufferSize 15, any
        /// offset of 19 or more stops parsing, so trailing blocks may be absent and their tables
        /// stay empty.
        /// </summary>
        private bool CheckIfBufferIsEnd(int offset)
        {
            int bufferSize = ConfigBufferSize + 4;
            if (offset >= bufferSize)
            {
                return true;
            }
            return false;
        }
        #endregion
        #region Get Data
        /// <summary>
        /// Builds the payload first so its length can be written as the prefix. For example, two
        /// SMF targets with every other table empty give 5 SMF bytes, five separators and five zero
        /// count bytes, so ConfigBufferSize is 15 and the result is 19 bytes.
        /// </summary>
        private byte[] GetConfigData()
        {
            List<byte> byteList = new List<byte>();

            List<byte> tmpByteList = new List<byte>();

            List<byte> smfDataList = GetSMFExtraData();

            tmpByteList.AddRange(smfDataList);
            tmpByteList.Add(DataBlockSeperator);

            tmpByteList.AddRange(GetLogicFunctionConnectionData(llaConnectionDatas_, LLATargetsCount));
            tmpByteList.Add(DataBlockSeperator);

            tmpByteList.AddRange(GetLogicFunctionConnectionData(llbConnectionDatas_, LLBTargetsCount));
            tmpByteList.Add(DataBlockSeperator);

            tmpByteList.AddRange(GetLLAPassThroughConnectionData(llaPassThroughConnectionDatas_));
            tmpByteList.Add(DataBlockSeperator);

            tmpByteList.AddRange(GetFunctionBlockTerminalInformation(sofExtraParamArray_, SOFTargetsCount));
            tmpByteList.Add(DataBlockSeperator);

            tmpByteList.AddRange(GetFunctionBlockTerminalInformation(feedbackExtraParaArray_, SMFTargetsCount));

            // This assignment throws if the payload exceeds TotalFirmWareBufferSize, and it also
            // sets the length that CheckIfBufferIsEnd uses.
            ConfigBufferSize = tmpByteList.Count;

            byte[] bufferSizeInfor = BitConverter.GetBytes(ConfigBufferSize);
            byteList.AddRange(bufferSizeInfor);

            byteList.AddRange(tmpByteList);

            return byteList.ToArray();
        }

        private List<byte> GetSMFExtraData()
        {
            List<byte> byteList = new List<byte>();

            // Unlike the other blocks, the SMF count is the full target count rather than the
            // non-null count, so every slot is written; the cast keeps only the low 8 bits.
            byteList.Add((byte)SMFTargetsCount);

            for (int smfIndex = 0; smfIndex < SMFTargetsCount; smfIndex++)
            {
                SMFExtraParams smfParams = smfExtraParams_[smfIndex];
                byte uniqueID = 0;
                byte pulseTesting = 0;
                if (smfParams != null)
                {
                    uniqueID = smfParams.UniqueId;
                    pulseTesting = smfParams.PulseTestingValue;
                }

                byteList.Add(uniqueID);
                byteList.Add(pulseTesting);
            }

            return byteList;
        }

        private List<byte> GetLogicFunctionConnectionData(LogicFunctionConnectionData[] logicFunctionConnectionDatas, int functionTargetCount)
        {
            List<byte> byteList = new List<byte>();

            // Counts only non-null slots, which matches the number of entries the loop below
            // writes.
            byte configuredElements = GetConfiguredElementsCount(logicFunctionConnectionDatas, functionTargetCount);
            byteList.Add(configuredElements);

            for (int lafrIndex = 0; lafrIndex < functionTargetCount; lafrIndex++)
            {
                LogicFunctionConnectionData connData = logicFunctionConnectionDatas[lafrIndex];
                if (connData != null)
                {
                    // Entries are written in slot order; because slots are keyed by InstanceID,
                    // the parser puts each entry back in the same slot.
                    byteList.Add(connData.InstanceID);
                    byteList.Add(connData.InputCount);

                    for (int pinNum = 0; pinNum < connData.InputCount; pinNum++)
                    {
                        PinConnectionInformation pinInfo = connData.GetPinConnectInformation(pinNum);
                        // LLB pins carry an extra index byte, which SetPinConnectionInformation
                        // reads back only for that type.
                        if (pinInfo.PinDataType == ConnectedFunctionType.LLB)
                        {
                            byteList.Add((byte)pinInfo.PinDataType);
                            byteList.Add(pinInfo.InstanceID);
                            byteList.Add(pinInfo.Index);
                        }
                        else
                        {
                            byteList.Add((byte)pinInfo.PinDataType);
                            byteList.Add(pinInfo.InstanceID);
                        }
                    }
                }
            }

            return byteList;
        }

        private List<byte> GetLLAPassThroughConnectionData(PassThroughConnectionData[] passthroughConnectionDatas)
        {
            List<byte> byteList = new List<byte>();

            byte configuredElements = GetConfiguredElementsCount(passthroughConnectionDatas, LLAPassThroughRowCount);
            byteList.Add(configuredElements);

            for (int row = 0; row < LLAPassThroughRowCount; row++)
            {
                PassThroughConnectionData passThroughData = passthroughConnectionDatas[row];
                if (passThroughData != null)
                {
                    // Writes the slot index as the row number, which the parser uses to choose the
                    // slot; the cast keeps only the low 8 bits.
                    byte rowNum = (byte)row;
                    byteList.Add(rowNum);
                    byteList.Add(passThroughData.PassThroughCount);

                    for (int smfIndex = 0; smfIndex < passThroughData.PassThroughCount; smfIndex++)
                    {
                        byteList.Add(passThroughData.SMFIDList[smfIndex]);
                    }
                }
            }

            return byteList;
        }

        /// <summary>
        /// Counts the non-null slots among the first functionTargetCount. The result is cut to one
        /// byte, so 256 non-null slots would be written as 0.
        /// </summary>
        private byte GetConfiguredElementsCount(object[] fbConnectionDatas, int functionTargetCount)
        {
            int configuredElements = 0;
            for (int index = 0; index < functionTargetCount; index++)
            {
                if (fbConnectionDatas[index] != null)
                {
                    configuredElements++;
                }
            }
            return (byte)configuredElements;
        }

        /// <summary>
        /// Shared writer for the SOF and feedback arrays; it mirrors the byte layout that
        /// SetFunctionBlockTerminalInformation reads.
        /// </summary>
        private List<byte> GetFunctionBlockTerminalInformation(FunctionBlockTerminalInformation[] fucntionblockTerminalInformationArray, int functionblockCount)
        {
            List<byte> byteList = new List<byte>();
            byte configuredElements = GetConfiguredElementsCount(fucntionblockTerminalInformationArray, functionblockCount);
            byteList.Add(configuredElements);
            for (int functionblockType = 0; functionblockType < functionblockCount; functionblockType++)
            {
                FunctionBlockTerminalInformation functionblockInforamtion = fucntionblockTerminalInformationArray[functionblockType];
                if (functionblockInforamtion != null)
                {
                    byteList.Add(functionblockInforamtion.FunctionBlockInstanceID);
                    byteList.Add(functionblockInforamtion.TerminalsCount);

                    for (int terminalIndex = 0; terminalIndex < functionblockInforamtion.TerminalsCount; terminalIndex++)
                    {
                        IOInformation terminalInformation = functionblockInforamtion.GetIOInformation(terminalIndex);
                        byteList.Add((byte)terminalInformation.IOTerminalSource);
                        byteList.Add(terminalInformation.TerminalNumber);
                    }
                }
            }
            return byteList;
        }
        #endregion
        #region Provide operation interfaces for other modules
        /// <summary>
        /// The slot is taken from the entry's own InstanceID. A null or out-of-range entry is
        /// ignored, and an existing entry with the same ID is replaced.
        /// </summary>
        public void SetLLAConnectionData(LogicFunctionConnectionData fbConnectionData)
        {
            if (fbConnectionData == null)
            {
                return;
            }
            int constantLLA = fbConnectionData.InstanceID;
            if (PreCheckIndexRange(constantLLA, LLATargetsCount))
            {
                llaConnectionDatas_[constantLLA] = fbConnectionData;
            }
        }

        public void SetLLBConnectionData(LogicFunctionConnectionData fbConnectionData)
        {
            if (fbConnectionData == null)
            {
                return;
            }
            int constantLLB = fbConnectionData.InstanceID;
            if (PreCheckIndexRange(constantLLB, LLBTargetsCount))
            {
                llbConnectionDatas_[constantLLB] = fbConnectionData;
            }
        }

        /// <summary>
        /// The row comes from the caller rather than from the entry; null entries and rejected rows
        /// are ignored.
        /// </summary>
        public void SetLLAPassThroughConnectionData(int llaRowNo, PassThroughConnectionData passThroughConnectionData)
        {
            if (passThroughConnectionData == null)
            {
                return;
            }
            if (PreCheckIndexRange(llaRowNo, LLAPassThroughRowCount))
            {
                llaPassThroughConnectionDatas_[llaRowNo] = passThroughConnectionData;
            }
        }

        public void SetSOFOutputInformation(FunctionBlockTerminalInformation sofOutputInformation)
        {
            if (sofOutputInformation == null)
            {
                return;
            }

            int functionBlockInstanceID = sofOutputInformation.FunctionBlockInstanceID;
            if (PreCheckIndexRange(functionBlockInstanceID, SOFTargetsCount))
            {
                sofExtraParamArray_[functionBlockInstanceID] = sofOutputInformation;
            }
        }

        /// <summary>
        /// Feedback entries are bounded by SMFTargetsCount, the size of their array.
        /// </summary>
        public void SetFeedBackInputInformation(FunctionBlockTerminalInformation feedbackInputInformation)
        {
            if (feedbackInputInformation == null)
            {
                return;
            }

            int functionBlockInstanceID = feedbackInputInformation.FunctionBlockInstanceID;
            if (PreCheckIndexRange(functionBlockInstanceID, SMFTargetsCount))
            {
                feedbackExtraParaArray_[functionBlockInstanceID] = feedbackInputInformation;
            }
        }

        /// <summary>
        /// Returns null both for an empty slot and for a rejected index, so callers can't tell the
        /// two apart.
        /// </summary>
        public LogicFunctionConnectionData GetLLAConnectionData(int index)
        {
            if (PreCheckIndexRange(index, LLATargetsCount))
            {
                return llaConnectionDatas_[index];
            }
            return null;
        }

        public LogicFunctionConnectionData GetLLBConnectionData(int index)
        {
            if (PreCheckIndexRange(index, LLBTargetsCount))
            {
                return llbConnectionDatas_[index];
            }
            return null;
        }

        public PassThroughConnectionData GetLLAPassThroughConnectionData(int index)
        {
            if (PreCheckIndexRange(index, LLAPassThroughRowCount))
            {
                return llaPassThroughConnectionDatas_[index];
            }
            return null;
        }

        public FunctionBlockTerminalInformation GetSOFOutputInformation(int index)
        {
            if (PreCheckIndexRange(index, SOFTargetsCount))
            {
                return sofExtraParamArray_[index];
            }
            return null;
        }

        public FunctionBlockTerminalInformation GetFeedBackInputInformation(int index)
        {
            if (PreCheckIndexRange(index, SMFTargetsCount))
            {
                return feedbackExtraParaArray_[index];
            }
            return null;
        }

        #endregion

        /// <summary>
        /// Logs only the LLA table: instance ID, input count and each pin's instance ID for every
        /// non-null slot.
        /// </summary>
        public override void LogConfigData()
        {
            Logger.Debug("=================== Configure Data for Safety Config Extra Data [Begin] ===================");

            for (int i = 0; i < llaConnectionDatas_.Length; i++)
            {
                LogicFunctionConnectionData fbdata = llaConnectionDatas_[i];
                if (llaConnectionDatas_[i] != null)
                {
                    StringBuilder sb = new StringBuilder();
                    sb.Append("LLA InstanceID: " + fbdata.InstanceID);
                    sb.Append(", LLA InputCount: " + fbdata.InputCount);
                    string pin = ", pin ";
                    for (int j = 0; j < fbdata.InputCount; j++)
                    {
                        sb.Append(pin + fbdata.GetPinConnectInformation(j).InstanceID);
                    }

                    Logger.DebugFormat(sb.ToString());
                }
            }

            Logger.Debug("=================== Configure Data for Safety Config Extra Data [End] ===================");
        }
    }

    /// <summary>
    /// Accepts every parameter set: Verify ignores its arguments and returns true with an empty
    /// message.
    /// </summary>
    public class DummyParamsVerifier : IParamsVerifier
    {
        #region Implementation of IParamsVerifier

        public bool Verify(SafetyParams param, int instanceId, out string msg)
        {
            msg = string.Empty;
            return true;
        }

        #endregion

    }
}
