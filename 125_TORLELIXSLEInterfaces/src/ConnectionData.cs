using System;
using System.Collections.Generic;

namespace TORLELIX.SLE.Interfaces
{
    /// <summary>
    /// What each input pin of one logic function block (LLA or LLB) is connected to.
    /// </summary>
    public class LogicFunctionConnectionData
    {
        private readonly PinConnectionInformation[] pins_;

        public LogicFunctionConnectionData(byte instanceID, byte inputCount)
        {
            InstanceID = instanceID;
            InputCount = inputCount;
            pins_ = new PinConnectionInformation[inputCount];
        }

        public byte InstanceID { get; private set; }

        public byte InputCount { get; private set; }

        public PinConnectionInformation GetPinConnectInformation(int pinIndex)
        {
            return pins_[pinIndex];
        }

        public void SetPinConnectInformation(PinConnectionInformation information, int pinIndex)
        {
            pins_[pinIndex] = information;
        }
    }

    /// <summary>
    /// The SMF instances passed straight through one LLA row.
    /// </summary>
    public class PassThroughConnectionData
    {
        private readonly List<byte> smfIds_ = new List<byte>();

        public List<byte> SMFIDList
        {
            get { return smfIds_; }
        }

        public byte PassThroughCount
        {
            get { return (byte)smfIds_.Count; }
        }

        public void AddSmfID(byte smfId)
        {
            smfIds_.Add(smfId);
        }
    }

    /// <summary>
    /// One terminal that a function block uses: where it is (IO source) and its number.
    /// </summary>
    public class IOInformation
    {
        public IOInformation(IOSource source, byte terminalNumber)
        {
            IOTerminalSource = source;
            TerminalNumber = terminalNumber;
        }

        public IOSource IOTerminalSource { get; private set; }

        public byte TerminalNumber { get; private set; }
    }

    /// <summary>
    /// The terminals one function block instance uses (SOF outputs or feedback inputs).
    /// </summary>
    public class FunctionBlockTerminalInformation
    {
        private readonly IOInformation[] terminals_;

        public FunctionBlockTerminalInformation(byte functionBlockInstanceID, byte terminalsCount)
        {
            FunctionBlockInstanceID = functionBlockInstanceID;
            TerminalsCount = terminalsCount;
            terminals_ = new IOInformation[terminalsCount];
        }

        public byte FunctionBlockInstanceID { get; private set; }

        public byte TerminalsCount { get; private set; }

        public IOInformation GetIOInformation(int terminalIndex)
        {
            return terminals_[terminalIndex];
        }

        public void SetIOInformation(IOInformation information, int terminalIndex)
        {
            terminals_[terminalIndex] = information;
        }
    }

    /// <summary>
    /// A function block bound to another one in the definitions: its lane and unique id.
    /// </summary>
    public class BindingFunctionBlockItem
    {
        public SafetyFunctionLane GroupTag { get; set; }

        public byte Id { get; set; }
    }

    /// <summary>
    /// One rule violation: the row (instance) and column (lane) it was found at, and its text.
    /// </summary>
    public class ValidationError
    {
        public int Row { get; set; }

        public int Column { get; set; }

        public string Message { get; set; }
    }
}
