/*
 * Answers diagnostic queries about terminals, plug-in slots and safety function instances by
 * reading byte-sized fields of a diagnostic CIP file at fixed offsets and testing single bits in
 * them. Most queries read their fields through GetFieldValue and list them lowest range first. The
 * array form of GetBitState then picks the byte as the bit index divided by eight and the bit as
 * the remainder. Plug-in queries go through a table of per-slot handlers filled in the
 * constructor, and the slot 2 handler also looks up the fitted module in the active plug-in
 * configuration. Out-of-range indexes, unknown lanes and unknown slots throw.
 */
using TORLELIX.Logger;
using TORLELIX.ModelInterface;
using TORLELIX.ModelInterface.Common;
using TORLELIX.ModuleExtensionInterface;
using TORLELIX.ServicesProvider;
using TORLELIX.SLE.Interfaces;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;

namespace TORLELIX.SLE.Model
{
    public class DiagnosticData : IDiagnosticData
    {
        private static BELMEMEXLogger logger_;

        /// <summary>
        /// Maps a zero-based slot index to the handler for that slot. Only keys 0 and 1 are added,
        /// so GetPluginTerminalState rejects any other slot index.
        /// </summary>
        private readonly Dictionary<int, GetPluginTerminalStateDelegate> getPluginTerminalStateList_ =
            new Dictionary<int, GetPluginTerminalStateDelegate>();

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        protected static BELMEMEXLogger Logger
        {
            get
            {
                if (logger_ == null) {
                    // Created once on first access and then shared by all instances. Inside this
                    // getter the declaring type is DiagnosticData, so log entries are attributed
                    // to it.
                    logger_ = BELMEMEXLogger.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
                }
                return logger_;
            }
        }

        protected IDeviceDataManager BELMEMEXDataMgr
        {
            // Looked up from the service provider on every access rather than cached, so it
            // returns whatever service is registered at that moment.
            get { return BelmemexServicesProvider.Instance.GetServiceProvider(typeof(IDeviceDataManager)) as IDeviceDataManager; }
        }

        protected IDeviceConfiguration BELMEMEXActiveDeviceConfig
        {
            get
            {
                if (BELMEMEXDataMgr != null)
                {
                    return BELMEMEXDataMgr.ActiveDeviceConfiguration;
                }
                return null;
            }
        }

        protected IModuleExtensionManager BELMEMEXExtensionMgr
        {
            get { return BelmemexServicesProvider.Instance.GetServiceProvider(typeof(IModuleExtensionManager)) as IModuleExtensionManager; }
        }

        protected IPluginConfiguration BELMEMEXActivePluginConfig
        {
            get
            {
                if (BELMEMEXExtensionMgr != null)
                {
                    return BELMEMEXExtensionMgr.ActiveConfig;
                }
                return null;
            }
        }

        private ICIPFile DiagnosticFile { get; set; }

        public event EventHandler FileContentChanged;

        /// <summary>
        /// Registers slot index 0 with the slot 1 handler and slot index 1 with the slot 2 handler.
        /// Supporting another slot means adding a key here.
        /// </summary>
        public DiagnosticData(ICIPFile diagnosticFile)
        {
            DiagnosticFile = diagnosticFile;

            getPluginTerminalStateList_.Add(0, new GetPluginTerminalStateDelegate(GetPlugin1TerminalState));
            getPluginTerminalStateList_.Add(1, new GetPluginTerminalStateDelegate(GetPlugin2TerminalState));
        }

        private void OnFileContentChanged()
        {
            if (FileContentChanged != null)
            {
                FileContentChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The UI terminal number is used directly as the bit index, so terminals 0-7, 8-15 and
        /// 16-23 fall in three separate fields. For example, terminal 10 reads the 8-15 field and
        /// tests bit 10 % 8 = 2. Numbers above 23 are logged and throw ArgumentOutOfRangeException.
        /// </summary>
        public bool GetEmbeddedTerminalState(byte terminalNumberOnUI)
        {
            // The bitIndex starts from 0
            byte bitIndex = GetEmbeddedTerminalStateBitIndex(terminalNumberOnUI);

            int offset = 0;
            if (bitIndex <= 7)
            {
                offset = DiagnosticFileOffset.TerminalState0To7Offset;
            }
            else if (bitIndex <= 15)
            {
                offset = DiagnosticFileOffset.TerminalState8To15Offset;
            }
            else if (bitIndex <= 23)
            {
                offset = DiagnosticFileOffset.TerminalState16To23Offset;
            }
            else
            {
                Logger.ErrorFormat("The Embedded terminal range should be 0-23. Terminal Number:{0}", terminalNumberOnUI);
                throw new ArgumentOutOfRangeException("terminalNumberOnUI", terminalNumberOnUI, "The Embedded terminal range should be 0-23");
            }
            // Get the Field value
            byte valueByte = (byte)DiagnosticFile.GetField(offset).DataType.RealValue;

            return GetBitState(valueByte, bitIndex % ByteBitsCount);
        }

        /// <summary>
        /// Calls the handler registered for slotIndex. An unregistered index is logged and throws
        /// NotSupportedException.
        /// </summary>
        public bool GetPluginTerminalState(int slotIndex, IOPinType ioType, byte terminalNumberOnUI)
        {
            if (getPluginTerminalStateList_.ContainsKey(slotIndex))
            {
                return getPluginTerminalStateList_[slotIndex](ioType, terminalNumberOnUI);
            }

            string info = string.Format("Slot Index:{0}", slotIndex);
            Logger.Error(info);
            throw new NotSupportedException(info);
        }

        /// <summary>
        /// Routes the query to the reader for the lane. SMF covers three bytes (ids 0-23) and the
        /// other lanes two bytes (ids 0-15); larger ids throw from GetBitState.
        /// </summary>
        public bool GetFunctionBlockInstanceState(SafetyFunctionLane lane, byte instanceId)
        {
            switch (lane)
            {
                case SafetyFunctionLane.SMF:
                    return GetSMFInstanceState(instanceId);
                case SafetyFunctionLane.LLA:
                    return GetLLAInstanceState(instanceId);
                case SafetyFunctionLane.LLB:
                    return GetLLBInstanceState(instanceId);
                case SafetyFunctionLane.SOF:
                    return GetSOFInstanceState(instanceId);
                default:
                    string info = string.Format("Unsupported function lane:{0}", lane);
                    Logger.Error(info);
                    throw new NotSupportedException(info);
            }
        }

        /// <summary>
        /// The bytes are listed low range first, so instance 9 lands in the second byte at bit 1.
        /// Ids of 16 or more throw ArgumentOutOfRangeException.
        /// </summary>
        public bool GetSOFReadyToStartState(byte instanceId)
        {
            byte valueByte0 = GetFieldValue(DiagnosticFileOffset.SOFReadyToStart0To7Offset);

            byte valueByte1 = GetFieldValue(DiagnosticFileOffset.SOFReadyToStart8To15Offset);

            byte[] byteArray = { valueByte0,valueByte1};

            return GetBitState(byteArray, instanceId);
        }

        public bool GetCrossTerminalState(byte terminalNumber)
        {
            // Terminal numbers are shifted down by MultiFunctionTerminalOffset to get the bit, so
            // terminal 15 tests bit 3. A result outside 0-7 throws from GetBitState.
            int bitIndex = terminalNumber - MultiFunctionTerminalOffset;
            byte valueByte = GetFieldValue(DiagnosticFileOffset.CrossTerminal15To20Offset);
            return GetBitState(valueByte, bitIndex);
        }        

        /// <summary>
        /// Builds a four-bit fault code for one SMF instance from four separate fields. Each field
        /// holds one bit of the code for a group of eight instances.
        /// </summary>
        public byte GetSMFFaultCode(byte instanceId)
        {
            byte bitZeroState;
            byte bitOneState;
            byte bitTwoState;
            byte bitThreeState;

            // The instance id picks which group of four fields to read. Ids above 23 throw
            // NotSupportedException without logging.
            if (instanceId <= LastBitIndexOfFirstSMFByte)
            {
                bitZeroState = GetFieldValue(DiagnosticFileOffset.SMFFaultBitZero0To7Offset);
                bitOneState = GetFieldValue(DiagnosticFileOffset.SMFFaultBitOne0To7Offset);
                bitTwoState = GetFieldValue(DiagnosticFileOffset.SMFFaultBitTwo0To7Offset);
                bitThreeState = GetFieldValue(DiagnosticFileOffset.SMFFaultBitThree0To7Offset);
            }
            else if (instanceId <= LastBitIndexOfSecondSMFByte)
            {
                bitZeroState = GetFieldValue(DiagnosticFileOffset.SMFFaultBitZero8To15Offset);
                bitOneState = GetFieldValue(DiagnosticFileOffset.SMFFaultBitOne8To15Offset);
                bitTwoState = GetFieldValue(DiagnosticFileOffset.SMFFaultBitTwo8To15Offset);
                bitThreeState = GetFieldValue(DiagnosticFileOffset.SMFFaultBitThree8To15Offset);
            }
            else if (instanceId <= LastBItIndexOfThirdSMFByte)
            {
                bitZeroState = GetFieldValue(DiagnosticFileOffset.SMFFaultBitZero16To23Offset);
                bitOneState = GetFieldValue(DiagnosticFileOffset.SMFFaultBitOne16To23Offset);
                bitTwoState = GetFieldValue(DiagnosticFileOffset.SMFFaultBitTwo16To23Offset);
                bitThreeState = GetFieldValue(DiagnosticFileOffset.SMFFaultBitThree16To23Offset);
            }
            else
            {
                throw new NotSupportedException();
            }

            // Within the group, the same bit position (instanceId % 8) is tested in each of the
            // four fields.
            bool bitZeroBool = GetBitState(bitZeroState, instanceId % ByteBitsCount);
            bool bitOneBool = GetBitState(bitOneState, instanceId % ByteBitsCount);
            bool bitTwoBool = GetBitState(bitTwoState, instanceId % ByteBitsCount);
            bool bitThreeBool = GetBitState(bitThreeState, instanceId % ByteBitsCount);

            //combine 0,1,2,3 bit in a byte;
            byte valueReturn = 0;
            // Example: for instance 10, if bit 2 is set only in the bit-zero and bit-two fields,
            // the code is 0x01 | 0x04 = 5.
            valueReturn |= ConvertBoolToDigital(bitZeroBool, 0);
            valueReturn |= ConvertBoolToDigital(bitOneBool, 1);
            valueReturn |= ConvertBoolToDigital(bitTwoBool, 2);
            valueReturn |= ConvertBoolToDigital(bitThreeBool, 3);
            return valueReturn;
        }

        public bool GetSOFRetriggerFault(byte instanceId)
        {
            byte SOFRetriggerFault0To7 = GetFieldValue(DiagnosticFileOffset.SOFRetriggerFault0To7Offset);
            byte SOFRetriggerFault8To15 = GetFieldValue(DiagnosticFileOffset.SOFRetriggerFault8To15Offset);

            byte[] byteArray = {SOFRetriggerFault0To7,SOFRetriggerFault8To15};

            return GetBitState(byteArray, instanceId);
        }

        /// <summary>
        /// The low byte holds addresses 0-7 and the high byte addresses 8-15; address 16 or more
        /// throws.
        /// </summary>
        public bool GetModbusState(byte addressNumber)
        {
            byte lowByte = GetFieldValue(DiagnosticFileOffset.ModbusStateLowOffset);
            byte highByte = GetFieldValue(DiagnosticFileOffset.ModbusStateHighOffset);

            byte[] byteArray = { lowByte, highByte };
            return GetBitState(byteArray, addressNumber);
        }

        #region Private Method

        /// <summary>
        /// Inputs are read from the low state field and outputs from the high one. Only the
        /// terminal number modulo 8 selects the bit, so terminals 3 and 11 test the same bit. Other
        /// pin types are logged and throw.
        /// </summary>
        private bool GetPlugin1TerminalState(IOPinType ioType, byte terminalNumberOnUI)
        {
            int offset = 0;
            switch (ioType)
            {
                case IOPinType.InputPin:
                    offset = DiagnosticFileOffset.PluginSlot1StateLowOffset;
                    break;
                case IOPinType.OutputPin:
                    offset = DiagnosticFileOffset.PluginSlot1StateHighOffset;
                    break;
                default:
                    string info = string.Format("Plug-in does not support {0}.", ioType);
                    Logger.Error(info);
                    throw new ArgumentOutOfRangeException("ioType", info);
            }
            byte valueByte = GetFieldValue(offset);
            return GetBitState(valueByte, terminalNumberOnUI % ByteBitsCount);
        }

        private bool GetPlugin2TerminalState(IOPinType ioType, byte terminalNumberOnUI)
        {
            // With no module at index 1 of the active plug-in configuration, the terminal reads as
            // off instead of throwing.
            IModule slot2Module = BELMEMEXActivePluginConfig.GetModule(1);
            if (slot2Module == null)
            {
                Logger.Debug("There is no plug-in module in slot 2");
                return false;
            }
            int offset = DiagnosticFileOffset.PluginSlot2StateOffset;
            byte valueByte = GetFieldValue(offset);
            byte bitIndex = terminalNumberOnUI;
            // Inputs and outputs share one byte, with output bits following the module's usable
            // input terminals. With 4 inputs, output terminal 1 tests bit 5. The final modulo 8
            // wraps any index past 7 back into the byte.
            if (ioType == IOPinType.OutputPin)
            {
                bitIndex += (byte)slot2Module.ModuleIOInfo.UsableInputInfo.TerminalNumber;
            }
            return GetBitState(valueByte, bitIndex % ByteBitsCount);
        }

        private bool GetSMFInstanceState(byte instanceId)
        {
            byte state0To7 = GetFieldValue(DiagnosticFileOffset.SMFState0To7Offset);
            byte state8To15 = GetFieldValue(DiagnosticFileOffset.SMFState8To15Offset);
            byte state16To23 = GetFieldValue(DiagnosticFileOffset.SMFState16To23Offset);

            byte[] datasByte = { state0To7, state8To15, state16To23 };
            return GetBitState(datasByte, instanceId);
        }

        private bool GetLLAInstanceState(byte instanceId)
        {
            byte state0To7 = GetFieldValue(DiagnosticFileOffset.LLAState0To7Offset);
            byte state8To15 = GetFieldValue(DiagnosticFileOffset.LLAState8To15Offset);
            
            byte[] byteArray = {state0To7, state8To15};
            return GetBitState(byteArray, instanceId);
        }

        private bool GetLLBInstanceState(byte instanceId)
        {
            byte state0To7 = GetFieldValue(DiagnosticFileOffset.LLBState0To7Offset);
            byte state8To15 = GetFieldValue(DiagnosticFileOffset.LLBState8To15Offset);

            byte[] byteArray = {state0To7, state8To15};
            return GetBitState(byteArray, instanceId);
        }

        private bool GetSOFInstanceState(byte instanceId)
        {
            byte state0To7 = GetFieldValue(DiagnosticFileOffset.SOFState0To7Offset);
            byte state8To15 = GetFieldValue(DiagnosticFileOffset.SOFState8To15Offset);

            byte[] byteArray = { state0To7, state8To15 };
            return GetBitState(byteArray, instanceId);
        }


        /// <summary>
        /// Tests one bit with a shifted mask. Byte 0x24 with bit 2 gives mask 0x04 and returns
        /// true; with bit 0 it returns false. Indexes outside 0-7 are logged and throw.
        /// </summary>
        private static bool GetBitState(byte byteValue, int bitIndex)
        {
            if (bitIndex < 0 || bitIndex >= ByteBitsCount)
            {
                string info = string.Format("The bitIndex range is out of range(0-7), bitIndex:{0}", bitIndex);
                Logger.Error(info);
                throw new ArgumentOutOfRangeException("bitIndex", info);
            }

            byte mask = (byte)(1 << bitIndex);
            byte result = (byte)(byteValue & mask);
            return result != 0;
        }

        /// <summary>
        /// Treats the array as one bit field, with the first byte holding bits 0-7, so bit 12 reads
        /// byte 1 at bit 4. Because bitIndex is a byte it cannot be negative, so only the upper
        /// bound against the array length is checked.
        /// </summary>
        private static bool GetBitState(byte[] byteArray, byte bitIndex)
        {
            if (byteArray == null)
            {
                Logger.Error("The byteArry is null");
                throw new ArgumentNullException("byteArray");
            }
            int index = bitIndex / ByteBitsCount;
            if (index >= byteArray.Count())
            {
                Logger.Error(string.Format("The bitIndex is out of Range. bitIndex:{0}", bitIndex));
                throw new ArgumentOutOfRangeException("bitIndex");
            }

            byte dataByte = byteArray[index];
            return GetBitState(dataByte, bitIndex % ByteBitsCount);
        }

        /// <summary>
        /// Every reader except GetEmbeddedTerminalState goes through here. A missing field at the
        /// offset is logged and throws a plain Exception; otherwise the field's RealValue is cast
        /// to a byte.
        /// </summary>
        private byte GetFieldValue(int offset)
        {

            ICIPField field = DiagnosticFile.GetField(offset);
            if (field == null)
            {
                string info = string.Format("Failed to find such field. Offset={0}", offset);
                Logger.Error(info);
                throw new Exception(info);
            }
            byte valueByte = (byte)field.DataType.RealValue;
            return valueByte;
        }

        /// <summary>
        /// Places a bool at a bit position: true at bit 3 gives 0x08, and false gives 0. Positions
        /// of 8 or more are logged and throw.
        /// </summary>
        private static byte ConvertBoolToDigital(bool value, byte bitIndex)
        {
            if (bitIndex >= ByteBitsCount)
            {
                string info = string.Format("The bitIndex range is out of range(0-7), bitIndex:{0}", bitIndex);
                Logger.Error(info);
                throw new ArgumentOutOfRangeException("bitIndex", info);
            }
            return (byte)((value == true ? 1 : 0) << bitIndex);
        }

        /// <summary>
        /// Maps UI terminal numbers to bit indexes one to one, so terminal N is bit N.
        /// </summary>
        private static byte GetEmbeddedTerminalStateBitIndex(byte terminalNumberOnUI)
        {
            return terminalNumberOnUI;
        }
        #endregion

        #region Private Field
        /// <summary>
        /// Signature shared by the per-slot handlers stored in getPluginTerminalStateList_.
        /// </summary>
        private delegate bool GetPluginTerminalStateDelegate(IOPinType ioType, byte terminalNumber);

        /// <summary>
        /// Width of one field in bits; every split into byte index and bit position uses it.
        /// </summary>
        private static readonly byte ByteBitsCount = 8;

        /// <summary>
        /// Subtracted from cross terminal numbers in GetCrossTerminalState to get a bit index.
        /// </summary>
        private static readonly int MultiFunctionTerminalOffset = 12;

        /// <summary>
        /// Inclusive upper instance ids of the three eight-instance groups that GetSMFFaultCode
        /// chooses between.
        /// </summary>
        private static byte LastBitIndexOfFirstSMFByte = 7;
        private static byte LastBitIndexOfSecondSMFByte = 15;
        private static byte LastBItIndexOfThirdSMFByte = 23;
        #endregion
    }
}
