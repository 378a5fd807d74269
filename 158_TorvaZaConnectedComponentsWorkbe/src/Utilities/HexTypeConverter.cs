using System;
using System.ComponentModel;
using System.Globalization;

namespace TorvaZa.ConnectedComponentsWorkbench.Utilities
{
    /// <summary>
    /// Shows an integral property in hexadecimal ("0x1F") in a property grid and reads it back from hex,
    /// with or without the "0x" prefix.
    /// </summary>
    public class HexTypeConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return destinationType == typeof(string) || base.CanConvertTo(context, destinationType);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value != null && value.GetType().IsPrimitive)
            {
                // Integers print as their own width's two's complement: 31 gives "0x1F", and an
                // int -1 gives "0xFFFFFFFF".
                return string.Format(CultureInfo.InvariantCulture, "0x{0:X}", value);
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            string text = value as string;
            if (text == null)
            {
                return base.ConvertFrom(context, culture, value);
            }
            text = text.Trim();
            if (text.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
            {
                text = text.Substring(2);
            }
            // Accepts 1 to 16 hex digits with no sign. Empty text throws FormatException, and more
            // digits throw OverflowException.
            ulong raw = ulong.Parse(text, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            // Without a property descriptor, the result is a ulong.
            Type target = context != null && context.PropertyDescriptor != null ? context.PropertyDescriptor.PropertyType : typeof(ulong);
            target = Nullable.GetUnderlyingType(target) ?? target;
            // Signed targets are cast unchecked, so "FFFF" on a short property gives -1. Other
            // types go through ChangeType, which throws OverflowException, for example "100" for a
            // byte.
            if (target == typeof(short)) return unchecked((short)raw);
            if (target == typeof(int)) return unchecked((int)raw);
            if (target == typeof(long)) return unchecked((long)raw);
            if (target == typeof(sbyte)) return unchecked((sbyte)raw);
            return Convert.ChangeType(raw, target, CultureInfo.InvariantCulture);
        }
    }
}
