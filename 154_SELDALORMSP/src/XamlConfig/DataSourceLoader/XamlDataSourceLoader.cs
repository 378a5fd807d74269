using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using SELDALOR.DataAccessor;
using SELDALOR.MSP.XamlConfig.Base;
using SELDALOR.VersionControlFramework;

namespace SELDALOR.MSP.XamlConfig.DataSourceLoader
{
    /// <summary>
    /// Reads a data source definition file, version 1.0:
    /// <code>
    /// &lt;XamlDataSources Version="1.0"&gt;
    ///   &lt;DataSource Name="Speed" Type="UInt16" Offset="2" Min="0" Max="1000" ErrorTextID="SpeedRange" /&gt;
    /// &lt;/XamlDataSources&gt;
    /// </code>
    /// Each data source is a value of the given type at a byte offset of the module's configuration
    /// data (config item ConfigItem, by default the configuration data block).
    /// </summary>
    [FileLoaderExport(Category = DataSourceLoaderFactory.CategoryName, Name = "XamlDataSourceLoader v1.0", Version = "1.0")]
    public class XamlDataSourceLoader : IXamlDataSourceLoader, IFileLoader
    {
        public IEnumerable<IXamlDataSource> LoadXamlDataSource(string file, IPkgResMgr resMgr, IConfigDataAccessor dataAccessor, Action configDataChanged, CultureInfo culture)
        {
            // Only direct DataSource children of the root are read. ToList builds them all now, so
            // one bad element fails the whole load.
            return XElement.Load(file).Elements("DataSource")
                .Select(element => (IXamlDataSource)new XamlDataSource(element, resMgr, dataAccessor, configDataChanged, culture))
                .ToList();
        }
    }

    /// <summary>
    /// A value inside a configuration data block, read and written through the accessor.
    /// </summary>
    internal class XamlDataSource : IXamlDataSource, INotifyPropertyChanged
    {
        public const string ConfigDataItemName = "7DD0EB59-6620-4c2e-8BE3-29B3BBE332ED";

        private readonly IPkgResMgr resMgr;
        private readonly IConfigDataAccessor dataAccessor;
        private readonly Action configDataChanged;
        private readonly CultureInfo culture;
        private readonly string configItem;
        private readonly int offset;
        private readonly decimal? min;
        private readonly decimal? max;
        private readonly string errorTextID;

        public XamlDataSource(XElement element, IPkgResMgr resMgr, IConfigDataAccessor dataAccessor, Action configDataChanged, CultureInfo culture)
        {
            Name = (string)element.Attribute("Name");
            // Enum.Parse is case-sensitive and throws when Type is missing or is not a TypeCode
            // name.
            DataTypeCode = (TypeCode)Enum.Parse(typeof(TypeCode), (string)element.Attribute("Type"));
            configItem = (string)element.Attribute("ConfigItem") ?? ConfigDataItemName;
            // A missing Offset means byte 0; a non-integer one throws here.
            offset = (int?)element.Attribute("Offset") ?? 0;
            // Min and Max are read in XML number format, for example "1.5", whatever the culture.
            // A missing one leaves that side open.
            min = (decimal?)element.Attribute("Min");
            max = (decimal?)element.Attribute("Max");
            errorTextID = (string)element.Attribute("ErrorTextID");
            this.resMgr = resMgr;
            this.dataAccessor = dataAccessor;
            this.configDataChanged = configDataChanged;
            this.culture = culture ?? CultureInfo.CurrentUICulture;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public string Name { get; private set; }

        public TypeCode DataTypeCode { get; private set; }

        private int Size
        {
            // The byte width of the type, found by serializing a zero: 1 for Boolean, 2 for
            // UInt16, 8 for Double. Types that ToBytes does not handle, such as String or Decimal,
            // throw here, so a bad Type attribute fails on first read, not at load.
            get { return ToBytes(Convert.ChangeType(0, DataTypeCode)).Length; }
        }

        public object Value
        {
            get
            {
                byte[] data = ReadConfigData();
                // Unreadable or too-short data reads as null. For example, Offset 2 with UInt16
                // needs at least 4 bytes.
                if (data == null || data.Length < offset + Size)
                {
                    return null;
                }

                // BitConverter uses the machine's byte order, as given by
                // BitConverter.IsLittleEndian.
                return FromBytes(data);
            }

            set
            {
                byte[] data = ReadConfigData();
                if (data == null || data.Length < offset + Size)
                {
                    return;
                }

                // Strings are parsed in the given culture, and fractions round to even, so 2.5
                // becomes 2 for Int16. Out-of-range values, such as 70000 for UInt16, throw
                // OverflowException. The whole block is then written back with only these bytes
                // changed.
                byte[] bytes = ToBytes(Convert.ChangeType(value, DataTypeCode, culture));
                Array.Copy(bytes, 0, data, offset, bytes.Length);

                // On failure, neither PropertyChanged nor the callback fires.
                if (dataAccessor.SetConfigItemValue(configItem, data) != (int)DataAccessorErrorCode.eErrorCode_Success)
                {
                    return;
                }

                PropertyChangedEventHandler handler = PropertyChanged;
                if (handler != null)
                {
                    handler(this, new PropertyChangedEventArgs("Value"));
                }

                if (configDataChanged != null)
                {
                    configDataChanged();
                }
            }
        }

        public string Validate()
        {
            object value = Value;
            // A value that cannot be read, or no bounds at all, counts as valid and gives an empty
            // string.
            if (value == null || (min == null && max == null))
            {
                return string.Empty;
            }

            decimal number = Convert.ToDecimal(value);
            // Both bounds are inclusive: with Min 0 and Max 1000, 1000 passes and 1001 fails.
            if ((min == null || number >= min) && (max == null || number <= max))
            {
                return string.Empty;
            }

            string text = (errorTextID != null && resMgr != null) ? resMgr.GetString(errorTextID, culture) : string.Empty;
            // The fallback text reads, for example, "Speed: 1001 is out of range 0..1000". An open
            // bound prints empty, as in "0..".
            return string.IsNullOrEmpty(text) ? string.Format(culture, "{0}: {1} is out of range {2}..{3}", Name, value, min, max) : text;
        }

        private byte[] ReadConfigData()
        {
            return dataAccessor == null ? null : dataAccessor.GetConfigItemValue(configItem) as byte[];
        }

        private static byte[] ToBytes(object value)
        {
            switch (Type.GetTypeCode(value.GetType()))
            {
                // Written as 1 or 0, while reading treats any non-zero byte as true.
                case TypeCode.Boolean: return new byte[] { (byte)((bool)value ? 1 : 0) };
                case TypeCode.SByte: return new byte[] { (byte)(sbyte)value };
                case TypeCode.Byte: return new byte[] { (byte)value };
                case TypeCode.Int16: return BitConverter.GetBytes((short)value);
                case TypeCode.UInt16: return BitConverter.GetBytes((ushort)value);
                case TypeCode.Int32: return BitConverter.GetBytes((int)value);
                case TypeCode.UInt32: return BitConverter.GetBytes((uint)value);
                case TypeCode.Int64: return BitConverter.GetBytes((long)value);
                case TypeCode.UInt64: return BitConverter.GetBytes((ulong)value);
                case TypeCode.Single: return BitConverter.GetBytes((float)value);
                case TypeCode.Double: return BitConverter.GetBytes((double)value);
                default: throw new NotSupportedException(value.GetType().Name);
            }
        }

        private object FromBytes(byte[] data)
        {
            switch (DataTypeCode)
            {
                case TypeCode.Boolean: return data[offset] != 0;
                case TypeCode.SByte: return (sbyte)data[offset];
                case TypeCode.Byte: return data[offset];
                case TypeCode.Int16: return BitConverter.ToInt16(data, offset);
                case TypeCode.UInt16: return BitConverter.ToUInt16(data, offset);
                case TypeCode.Int32: return BitConverter.ToInt32(data, offset);
                case TypeCode.UInt32: return BitConverter.ToUInt32(data, offset);
                case TypeCode.Int64: return BitConverter.ToInt64(data, offset);
                case TypeCode.UInt64: return BitConverter.ToUInt64(data, offset);
                case TypeCode.Single: return BitConverter.ToSingle(data, offset);
                case TypeCode.Double: return BitConverter.ToDouble(data, offset);
                default: throw new NotSupportedException(DataTypeCode.ToString());
            }
        }
    }
}
