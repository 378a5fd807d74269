using System;
using System.Collections.Generic;

namespace JALROTIX.PVcSettingsPackage.Communication.CommXmlParser
{
#if ENUMVALUETYPE_COPY // a second copy of the enum in CommEnums.cs, which is built
    /// <summary>
    /// Value types a driver property can take; EnumValueTypeConverter maps each member to and from
    /// its schema text, so adding a member means adding a case there too.
    /// </summary>
    public enum EnumValueType
    {
        XS_STRING,         // Default
        XS_BOOLEAN,         //Boolean - able to toggle. true/false
        XS_UNSIGNEDINT,
        XS_UNSIGNEDLONG,
        SEQUENCE,           // Nested elements => this Element is a complex type. Weird models such as PV+ Read Options.
        NONE
    }
#endif

    /// <summary>
    /// Custom Property Descriptor class. It needed to be names as CustPropDesc as is shorter than the original one: CustomPropertyDescriptor which is so long.
    /// </summary>
    public class CustPropDesc
    {
        /// <summary>
        /// Default and current value are kept as strings whatever ValueType says; callers parse
        /// them.
        /// </summary>
        string _default;
        string _value;
        List<EnumPropDef> _values;
        List<CustPropDesc> _subProps;
        string _propPath;

        public string Name
        {
            get;
            set;
        }

        /// <summary>
        /// Empty means no limit was given, so readers should treat an empty MinValue or MaxValue as
        /// unbounded rather than as zero.
        /// </summary>
        string _minValue = string.Empty;
        string _maxValue = string.Empty;


        public string MinValue
        {
            get
            {
                return _minValue;
            }
            set
            {
                _minValue = value;
            }
        }


        public string MaxValue
        {
            get
            {
                return _maxValue;
            }
            set
            {
                _maxValue = value;
            }
        }

        public string DispName 
        {
            get;
            set;
        }

        public EnumValueType ValueType
        {
            get;
            set;
        }

        /// <summary>
        /// Display Style is used by the Driver's GridView to set the Display Style in those drivers
        /// that offer to set a driver's property with a value such:
        /// xs-unsignedInt, xs-boolean
        /// </summary>
        public EnumDisplayStyle DispStyle
        {
            get;
            set;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public CustPropDesc(string name, EnumValueType valueType)
        {
            Name = name;
            ValueType = valueType;
            // Both lists start empty, never null, so IsGroupProperty and callers can read Count
            // without a null check, unless a setter replaces them with null.
            _values = new List<EnumPropDef>();
            _subProps = new List<CustPropDesc>();
            _propPath = string.Empty;
            // FLATTEN is the default style until the driver description sets another one.
            DispStyle = EnumDisplayStyle.FLATTEN;
            // Tag starts as an empty string, not null, so callers can read it straight after
            // construction.
            Tag = string.Empty;
        }

        public List<EnumPropDef> EnumList
        {
            get
            {
                return _values;
            }
            set
            {
                _values = value;
            }
        }

        public List<CustPropDesc> SubProperties
        {
            get
            {
                return _subProps;
            }
            set
            {
                _subProps = value;
            }
        }

        /// <summary>
        /// A property counts as a group as soon as it has one sub-property, whatever its ValueType
        /// is.
        /// </summary>
        public bool IsGroupProperty
        {
            get
            {
                bool yesOrNo = false;
                // Throws if SubProperties was set to null.
                if (_subProps.Count > 0)
                {
                    yesOrNo = true;
                }
                return yesOrNo;
            }
        }

        public string DefaultValue
        {
            get
            {
                return _default;
            }
            set
            {
                _default = value;
            }
        }

        public string Value
        {
            get
            {
                return _value;
            }
            set
            {
                _value = value;
            }
        }

        public string PropPath
        {
            get
            {
                return _propPath;
            }
            set
            {
                _propPath = value;
            }
        }

        public object Tag
        {
            get;
            set;
        }
    }
}
