// Stand-in for the BELMEMEX relay's CIP objects (files and their named values), which the real
// device data layer reads from the relay; here they are kept in memory.
using System.Collections.Generic;
using System.Globalization;
using TORLELIX.ModelInterface.Common;

namespace BelmemexRelaySimulator
{
    /// <summary>
    /// A named value of a CIP object, kept as text; RealValue is its number (0 when not numeric).
    /// </summary>
    public class CipDataType : ICIPDataType
    {
        public string Value { get; set; }

        public double RealValue
        {
            get
            {
                double value;
                return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : 0;
            }
        }
    }

    /// <summary>
    /// The bytes of a file from a byte offset on; its DataType is the byte at that offset.
    /// </summary>
    public class CipField : ICIPField
    {
        private byte[] buffer_ = new byte[0];

        public ICIPDataType DataType
        {
            get { return new CipDataType { Value = (buffer_.Length > 0 ? buffer_[0] : 0).ToString(CultureInfo.InvariantCulture) }; }
        }

        public byte[] GetBuffer()
        {
            return (byte[])buffer_.Clone();
        }

        public void SetBuffer(byte[] buffer)
        {
            buffer_ = (byte[])buffer.Clone();
        }
    }

    /// <summary>
    /// A CIP file: fields by byte offset and values by name. A safety file's user data is its
    /// field at offset 0.
    /// </summary>
    public class CipFile : ICIPFile, ICIPSafetyConfigFile
    {
        private readonly Dictionary<int, CipField> fields_ = new Dictionary<int, CipField>();
        private readonly Dictionary<string, CipDataType> values_ = new Dictionary<string, CipDataType>();

        public CipFile(string key, SafetyFileKind fileKind, byte processor, IEnumerable<string> valueNames)
        {
            Key = key;
            FileKind = fileKind;
            Processor = processor;
            foreach (string name in valueNames)
            {
                values_[name] = new CipDataType { Value = string.Empty };
            }
        }

        public string Key { get; private set; }

        public SafetyFileKind FileKind { get; private set; }

        public byte Processor { get; private set; }

        public byte[] ConfigUserData
        {
            get { return GetField(0).GetBuffer(); }
        }

        public ICIPField GetField(int offset)
        {
            CipField field;
            if (!fields_.TryGetValue(offset, out field))
            {
                field = new CipField();
                fields_[offset] = field;
            }
            return field;
        }

        public ICIPDataType GetCIPDataType(string fullName)
        {
            CipDataType value;
            return values_.TryGetValue(fullName, out value) ? value : null;
        }

        /// <summary>
        /// Copies every field and value of another file of the same key into this one.
        /// </summary>
        public void CopyFrom(CipFile other)
        {
            fields_.Clear();
            foreach (KeyValuePair<int, CipField> field in other.fields_)
            {
                GetField(field.Key).SetBuffer(field.Value.GetBuffer());
            }
            foreach (KeyValuePair<string, CipDataType> value in other.values_)
            {
                values_[value.Key] = new CipDataType { Value = value.Value.Value };
            }
        }

        public CipFile Copy()
        {
            CipFile copy = new CipFile(Key, FileKind, Processor, new string[0]);
            copy.CopyFrom(this);
            return copy;
        }
    }
}
