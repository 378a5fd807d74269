using System;
using System.Linq;
using System.ComponentModel;

namespace JALROTIX.PVcSettingsPackage.Communication.CommXmlParser
{
    /// <summary>
    /// This class can be used to expose a user-friendly string representation
    /// of the EnumValueType enumeration.
    /// </summary>
    internal class EnumValueTypeConverter : EnumConverter
    {
        public const string XS_STRING = "xs-string";
        public const string XS_BOOLEAN = "xs-boolean";
        public const string XS_UNSIGNEDINT = "xs-unsignedInt";
        public const string XS_UNSIGNEDLONG = "xs-unsignedLong";
        public const string SEQUENCE = "sequence";
        /// <summary>
        /// The empty string stands for an element with no children, so ConvertFrom maps an empty or
        /// all-blank string to NONE.
        /// </summary>
        public const string NONE = "";   // The Element has no children.

        public EnumValueTypeConverter()
            : base(typeof(EnumValueType))
        {
        }

        /// <summary>
        /// Converts from a string to the embedded enumeration type equivalent
        /// (i.e. EnumValueType)
        /// </summary>
        /// <param name="context">Supplies the context information</param>
        /// <param name="culture">Supplies the culture information</param>
        /// <param name="value">Supplies the string representation of the EnumValueType</param>
        /// <returns>An EnumValueType</returns>
        /// <exception cref="ArgumentException">If no valid EnumValueType is found</exception>
        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            if (value is string)
            {
                // Surrounding whitespace is trimmed, but matching is case-sensitive: "XS-String"
                // throws.
                string svalue = ((string)value).Trim();

                 switch (svalue)
                {
                   case XS_STRING:
                        return EnumValueType.XS_STRING;

                    case XS_BOOLEAN:
                        return EnumValueType.XS_BOOLEAN;

                    case XS_UNSIGNEDINT:
                        return EnumValueType.XS_UNSIGNEDINT;

                    case XS_UNSIGNEDLONG:
                        return EnumValueType.XS_UNSIGNEDLONG;

                    case SEQUENCE:
                        return EnumValueType.SEQUENCE;

                    case NONE:
                        return EnumValueType.NONE;

                    // An unknown text throws rather than falling back to XS_STRING.
                    default:
                        throw new ArgumentException(string.Format("Invalid EnumValueType value: {0}", svalue));
                }
            }
            // A value that is not a string goes to the base EnumConverter.
            return base.ConvertFrom(context, culture, value);
        }

        /// <summary>
        /// Converts a given enumeration value to its string representation.
        /// </summary>
        /// <param name="context">Supplies the context information</param>
        /// <param name="culture">Supplies the culture information</param>
        /// <param name="value">Supplies the EnumValueType value</param>
        /// <param name="destinationType">Supplies the destination type. Must be String</param>
        /// <returns>A string representation of the EnumValueType value</returns>
        /// <exception cref="ArgumentException">If the value passed is not a valid EnumValueType</exception>
        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            // A null value, or a target type other than string, goes to the base class.
            if (destinationType == typeof(string) && value != null)
            {
                // The cast throws InvalidCastException when value is not an EnumValueType.
                switch ((EnumValueType)value)
                {
                    case EnumValueType.XS_STRING:
                        return XS_STRING;

                    case EnumValueType.XS_BOOLEAN:
                        return XS_BOOLEAN;

                    case EnumValueType.XS_UNSIGNEDINT:
                        return XS_UNSIGNEDINT;

                    case EnumValueType.XS_UNSIGNEDLONG:
                        return XS_UNSIGNEDLONG;

                    case EnumValueType.SEQUENCE:
                        return SEQUENCE;

                    case EnumValueType.NONE:
                        return NONE;

                    default:
                        throw new ArgumentException(string.Format("Invalid EnumAlignment value: {0}", value));
                }
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
