// Stand-in for the drive-access server's (RADrvAPI) parameter identifiers and value records: a parameter is named
// by its port and number; two identifiers are equal when both match.
using System;

namespace RADrvAPI
{
    /// <summary>Data type of a drive parameter, as the wizard pages name it.</summary>
    public enum ParameterType { Integer, INT, UINT, RAParamLong, RAParamFloat }

    public class ParameterID
    {
        public ParameterID(int port, int number, ParameterType type)
        {
            Port = port;
            Number = number;
            Type = type;
        }

        public ParameterID(int port, int number, bool isFloat, bool isUnsigned)
            : this(port, number, isFloat ? ParameterType.RAParamFloat : isUnsigned ? ParameterType.UINT : ParameterType.RAParamLong)
        {
        }

        public int Port { get; }
        public int Number { get; }
        public ParameterType Type { get; }

        /// <summary>Number 0 is the "no parameter" placeholder.</summary>
        public bool IsValid => Number > 0;

        /// <summary>The value an indirect (link) parameter holds to point at this parameter.</summary>
        public int LinkValue => (Port << 16) | Number;

        public static ParameterID FromLinkValue(int value) => new ParameterID(value >> 16, value & 0xFFFF, ParameterType.RAParamLong);

        public override bool Equals(object obj) => obj is ParameterID other && other.Port == Port && other.Number == Number;
        public override int GetHashCode() => (Port << 16) ^ Number;
        public static bool operator ==(ParameterID a, ParameterID b) => ReferenceEquals(a, b) || (!ReferenceEquals(a, null) && a.Equals(b));
        public static bool operator !=(ParameterID a, ParameterID b) => !(a == b);
        public override string ToString() => "Port " + Port + " P" + Number;
    }

    /// <summary>A parameter with its value (engineering text and internal value) and, for a link, the target.</summary>
    public class ParameterValue_ID
    {
        public ParameterValue_ID(ParameterID id, string engineeringValue, int internalValue, ParameterID linkID)
        {
            ParameterID = id;
            EngineeringValue = engineeringValue;
            InternalValue = internalValue;
            LinkID = linkID;
        }

        public ParameterID ParameterID { get; }
        public string EngineeringValue { get; }
        public int InternalValue { get; }
        public ParameterID LinkID { get; }
    }

    public class ParameterName_ID
    {
        public ParameterName_ID(ParameterID id, string name)
        {
            ParameterID = id;
            Name = name;
        }

        public ParameterID ParameterID { get; }
        public string Name { get; }
        public override string ToString() => Name;
    }

    public class DescriptorAttributes
    {
        public bool bParameterHiddenType;
        public bool bReadOnly;
    }

    /// <summary>A parameter's information in internal units.</summary>
    public class ParameterInfo
    {
        public string strName;
        public int nValue;
        public string[] strEnumTexts = new string[0];
        public DescriptorAttributes Descriptor = new DescriptorAttributes();
    }

    /// <summary>A parameter's value and limits in engineering units.</summary>
    public class ParameterEngInfo
    {
        public string strEngValue, strEngMin, strEngMax, strUnits;
    }
}
