using System;

namespace TORLELIX.SLE.Interfaces
{
    /// <summary>
    /// A block of firmware parameter bytes. Byte 0 is the type where the block has one, the
    /// parameters follow in order (Param0 first).
    /// </summary>
    public abstract class SafetyParams
    {
        protected readonly byte[] values_;

        protected SafetyParams(int count)
        {
            values_ = new byte[count];
        }

        /// <summary>
        /// Number of bytes of the block.
        /// </summary>
        public int Count
        {
            get { return values_.Length; }
        }

        /// <summary>
        /// The byte at a position of the firmware layout.
        /// </summary>
        public byte this[int index]
        {
            get { return values_[index]; }
            set { values_[index] = value; }
        }

        protected T CloneInto<T>(T copy) where T : SafetyParams
        {
            Array.Copy(values_, copy.values_, values_.Length);
            return copy;
        }
    }

    /// <summary>
    /// Parameters of a function block: the firmware type followed by its parameters.
    /// </summary>
    public abstract class SafetyFunctionParams : SafetyParams
    {
        protected SafetyFunctionParams(int count) : base(count)
        {
        }

        public byte Type
        {
            get { return values_[0]; }
            set { values_[0] = value; }
        }

        public byte Param0 { get { return values_[1]; } set { values_[1] = value; } }

        public byte Param1 { get { return values_[2]; } set { values_[2] = value; } }

        public byte Param2 { get { return values_[3]; } set { values_[3] = value; } }
    }

    /// <summary>
    /// Type and five parameters (SMF and LLB).
    /// </summary>
    public abstract class SixParamsType : SafetyFunctionParams
    {
        public const int ParametersCount = 6;

        protected SixParamsType() : base(ParametersCount)
        {
        }

        public byte Param3 { get { return values_[4]; } set { values_[4] = value; } }

        public byte Param4 { get { return values_[5]; } set { values_[5] = value; } }
    }

    /// <summary>
    /// Type and three parameters (LLA and SOF).
    /// </summary>
    public abstract class FourParamsType : SafetyFunctionParams
    {
        public const int ParametersCount = 4;

        protected FourParamsType() : base(ParametersCount)
        {
        }
    }

    public class SMFParams : SixParamsType
    {
        public SMFParams Clone()
        {
            return CloneInto(new SMFParams());
        }

        /// <summary>
        /// Writes the terminal ids of the input pins: pin 1 to Param4, pin 2 to Param3 and so on
        /// downward; an unconnected pin (null) writes 0.
        /// </summary>
        public void SetInputTerminals(byte?[] terminals)
        {
            for (int pin = 0; pin < terminals.Length; pin++)
            {
                values_[ParametersCount - 1 - pin] = terminals[pin] ?? 0;
            }
        }

        /// <summary>
        /// Sets the terminal ids of the first pinCount input pins back to 0.
        /// </summary>
        public void ClearInputTerminals(int pinCount)
        {
            SetInputTerminals(new byte?[pinCount]);
        }
    }

    public class LLBParams : SixParamsType
    {
        public LLBParams Clone()
        {
            return CloneInto(new LLBParams());
        }
    }

    public class LLAParams : FourParamsType
    {
        public LLAParams Clone()
        {
            return CloneInto(new LLAParams());
        }
    }

    public class SOFParams : FourParamsType
    {
        public SOFParams Clone()
        {
            return CloneInto(new SOFParams());
        }
    }

    /// <summary>
    /// One terminal of the IO configuration: its type and one parameter (debounce).
    /// </summary>
    public class IOParams : SafetyParams
    {
        public const int ParametersCount = 2;

        public IOParams() : base(ParametersCount)
        {
        }

        public IOParams(byte type, byte parameter) : this()
        {
            Type = type;
            Parameter = parameter;
        }

        public byte Type { get { return values_[0]; } set { values_[0] = value; } }

        public byte Parameter { get { return values_[1]; } set { values_[1] = value; } }
    }

    /// <summary>
    /// Four parameter bytes of one output configuration.
    /// </summary>
    public class OutputConfigParams : SafetyParams
    {
        public const int ParametersCount = 4;

        public OutputConfigParams() : base(ParametersCount)
        {
        }

        public byte Param0 { get { return values_[0]; } set { values_[0] = value; } }

        public byte Param1 { get { return values_[1]; } set { values_[1] = value; } }

        public byte Param2 { get { return values_[2]; } set { values_[2] = value; } }

        public byte Param3 { get { return values_[3]; } set { values_[3] = value; } }

        public OutputConfigParams Clone()
        {
            return CloneInto(new OutputConfigParams());
        }
    }

    /// <summary>
    /// Extra data kept per SMF instance: the definition's unique id and the pulse testing value.
    /// </summary>
    public class SMFExtraParams
    {
        public SMFExtraParams()
        {
        }

        public SMFExtraParams(byte uniqueId, byte pulseTestingValue)
        {
            UniqueId = uniqueId;
            PulseTestingValue = pulseTestingValue;
        }

        public byte UniqueId { get; set; }

        public byte PulseTestingValue { get; set; }
    }
}
