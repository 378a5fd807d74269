using System;
using System.Linq;
using JALROTIX.CommonLibrary.Designtime.ComponentModel;
using JALROTIX.CommonLibrary.Runtime.TagManager;

namespace JALROTIX.CommonLibrary.Runtime.TagManager
{
    /// <summary>
    /// Represents a tag. This is the base class for all tags.
    /// </summary>
    [Serializable]
    public class Tag
    {
        /// <summary>
        /// The data type of the tag.
        /// </summary>
        protected VarTypeEnum m_DataType;

        /// <summary>
        /// Initializes a new instance of the <see cref="Tag"/> class.
        /// </summary>
        public Tag()
        {
            // A new tag starts with Id 0, the name "TAG" and type MvVT_I2. The subclasses keep I2
            // as their starting type.
            Id = 0;
            Name = "TAG";
            Description = string.Empty;
            m_DataType = VarTypeEnum.MvVT_I2;
        }
        /// <summary>
        /// Gets or sets the id of the tag.
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Gets or sets the name of the tag, i.e. the alias.
        /// </summary>
        [RuntimeProperty(Name = "Alias")]
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        /// <value>The description.</value>
        [RuntimeProperty(Name = "Description")]
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets the data type.
        /// </summary>
        /// <value>The type of the data.</value>
        [RuntimeProperty(Name = "type")]
        public int DataType
        {
            get
            {
                return (int)m_DataType;
            }
            set
            {
                // The cast accepts any int, even one with no VarTypeEnum member. The base setter
                // sets no limits.
                m_DataType = (VarTypeEnum)value;
            }
        }
    }

    /// <summary>
    /// Represents an external tag. An external tag is a tag that is linked to an external data source like a PLC.
    /// </summary>
    [Serializable]
    public class ExternalTag : Tag
    {
        /// <summary>
        /// The access type of the tag.
        /// </summary>
        private AccessTypeEnum m_AccessType;

        /// <summary>
        /// Initializes a new instance of the <see cref="ExternalTag"/> class.
        /// </summary>
        public ExternalTag()
        {
            Controller = string.Empty;
            Address = string.Empty;
            // Each default matches what the DataType setter would give for I2: a range of -32768
            // to 32767. The scaling defaults form a 1..2 to 1..2 identity mapping.
            UpdateRate = 500;
            Scaling = false;
            m_AccessType = AccessTypeEnum.MvDE_ReadingWriting;
            RawMin = 1;
            RawMax = 2;
            ScaledMin = 1;
            ScaledMax = 2;
            m_DataType = VarTypeEnum.MvVT_I2;
            MinValue = -32768;
            MaxValue = 32767;
        }

        /// <summary>
        /// Gets or sets the type of the data.
        /// </summary>
        /// <value>The type of the data.</value>
        [RuntimeProperty(Name = "type")]
        public new int DataType
        {
            get
            {
                return (int)m_DataType;
            }
            set
            {
                // Every type change replaces the limits, so any limits set earlier are lost. Types
                // with no case, such as BSTR and BOOL, get null limits.
                m_DataType = (VarTypeEnum)value;
                switch (m_DataType)
                {
                    case VarTypeEnum.MvVT_I1:
                        {
                            MinValue = -128;
                            MaxValue = 127;
                            break;
                        }
                    case VarTypeEnum.MvVT_I2:
                        {
                            MinValue = -32768;
                            MaxValue = 32767;
                            break;
                        }
                    case VarTypeEnum.MvVT_I4:
                        {
                            MinValue = -2147483648;
                            MaxValue = 2147483647;
                            break;
                        }
                    case VarTypeEnum.MvVT_UI1:
                        {
                            MinValue = 0;
                            MaxValue = 255;
                            break;
                        }
                    case VarTypeEnum.MvVT_UI2:
                        {
                            MinValue = 0;
                            MaxValue = 65535;
                            break;
                        }
                    case VarTypeEnum.MvVT_UI4:
                        {
                            MinValue = 0; //uint
                            MaxValue = 4294967295;
                            break;
                        }
                    case VarTypeEnum.MvVT_R4:
                        {
                            // R4 is held to plus or minus 9999999 rather than the full float
                            // range.
                            MinValue = -9999999;
                            MaxValue = 9999999;
                            break;
                        }
                    default:
                        {
                            MinValue = null;
                            MaxValue = null;
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// Gets or sets the max value of the tag.
        /// </summary>
        [RuntimeProperty(Name = "MaxValue")]
        public double? MaxValue { get; set; }

        /// <summary>
        /// Gets or sets the min value of the tag.
        /// </summary>
        [RuntimeProperty(Name = "MinValue")]
        public double? MinValue { get; set; }

        /// <summary>
        /// Gets or sets the controller, i.e. the data source.
        /// </summary>
        [RuntimeProperty(Name = "DeviceName")]
        public string Controller { get; set; }

        /// <summary>
        /// Gets or sets the address of the tag, i.e. the topic from which the tag gets its values.
        /// </summary>
        [RuntimeProperty(Name = "ValueSource")]
        public string Address { get; set; }

        /// <summary>
        /// Gets or sets the access type of the tag.
        /// </summary>
        [RuntimeProperty(Name = "AccessType")]
        public int AccessType
        {
            get
            {
                return (int)m_AccessType;
            }
            set
            {
                m_AccessType = (AccessTypeEnum)value;
            }
        }

        /// <summary>
        /// Gets or sets the update rate of the tag.
        /// </summary>
        [RuntimeProperty(Name = "UpdateRate")]
        public int UpdateRate { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the tag values should be scaled.
        /// </summary>
        [RuntimeProperty(Name = "EnableLinearScaling")]
        public bool Scaling { get; set; }

        /// <summary>
        /// A scalor input value.
        /// </summary>
        [RuntimeProperty(Name = "Scalor.Input_1")]
        public float? RawMin { get; set; }

        /// <summary>
        /// A scalor input value.
        /// </summary>
        [RuntimeProperty(Name = "Scalor.Input_2")]
        public float? RawMax { get; set; }

        /// <summary>
        /// A scalor output value.
        /// </summary>
        [RuntimeProperty(Name = "Scalor.Output_1")]
        public float? ScaledMin { get; set; }

        /// <summary>
        /// A scalor output value.
        /// </summary>
        [RuntimeProperty(Name = "Scalor.Output_2")]
        public float? ScaledMax { get; set; }
    }

    /// <summary>
    /// Represents a global connection in a global connection table.
    /// </summary>
    public class GlobalConnection
    {
        /// <summary>
        /// Gets or sets the id of the global connection.
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Gets or sets the associated read tag name.
        /// </summary>
        [RuntimeProperty(Name = "ReadTagName")]
        public string ReadTagName { get; set; }

        /// <summary>
        /// Gets or sets the caption.
        /// </summary>
        [RuntimeProperty(Name = "Caption")]
        public string Caption { get; set; }

        /// <summary>
        /// Gets or sets the associated write tag name.
        /// </summary>
        [RuntimeProperty(Name = "WriteTagName")]
        public string WriteTagName { get; set; }

        /// <summary>
        /// The access type of the tag.
        /// </summary>
        private AccessTypeEnum m_AccessType;

        /// <summary>
        /// Gets or sets the access type of the tag.
        /// </summary>
        [RuntimeProperty(Name = "AccessType")]
        public int AccessType
        {
            get
            {
                return (int)m_AccessType;
            }
            set
            {
                m_AccessType = (AccessTypeEnum)value;
            }
        }
    }

    /// <summary>
    /// Represents a memory tag. A memory tag is a tag that keeps the values internaly in the panel app.
    /// The values are represented in a table in the panel app.
    /// </summary>
    [Serializable]
    public class MemoryTag : Tag
    {
        /// <summary>
        /// Gets or sets whether the tag values should be retentive, i.e. persistent across power downs.
        /// </summary>
        [RuntimeProperty(Name = "Retentive")]
        public bool Retentive { get; set; }

        #region Public Properties

        /// <summary>
        /// Gets or sets the type of the data.
        /// </summary>
        /// <value>The type of the data.</value>
        [RuntimeProperty(Name = "type")]
        public new int DataType
        {
            get
            {
                return (int)m_DataType;
            }
            set
            {
                // A type change clears InitialValue, so a value of the old type is never left in
                // place. Set the type before the initial value, not after.
                m_DataType = (VarTypeEnum)value;
                InitialValue = null;
            }
        }

        /// <summary>
        /// Gets or sets the initial value of the tag.
        /// </summary>
        [RuntimeProperty(Name = "InitialValue")]
        public object InitialValue { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="MemoryTag"/> class.
        /// </summary> 
        public MemoryTag()
        {
            Retentive = false;
            m_DataType = VarTypeEnum.MvVT_I2;
            InitialValue = null;
        }

        #endregion Public Properties
    }

    /// <summary>
    /// Represents a system tag. A system tag is a tag that represents a value in another
    /// subsystem that you can read from. system tags are read-only.
    /// </summary>
    public class SystemTag : Tag
    {
        /// <summary>
        /// The access type of the tag, representing whether you can read/write from/to the tag.
        /// </summary>
        private AccessTypeEnum m_AccessType = AccessTypeEnum.MvDE_Reading;

        /// <summary>
        /// Gets or sets the access type of the tag.
        /// </summary>
        [RuntimeProperty(Name = "AccessType")]
        public int AccessType
        {
            get
            {
                return (int)m_AccessType;
            }
            set
            {
                m_AccessType = (AccessTypeEnum)value;
            }
        }
    }
}
