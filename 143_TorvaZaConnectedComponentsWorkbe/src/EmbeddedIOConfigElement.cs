/*
 * Holds the configuration record for a controller's embedded I/O. Its core is a 16-bit controller
 * type word whose bits 0–3, 4–7 and 8–11 carry the power supply, output type and input type.
 * Alongside it are the series, channel counts, a data address offset and an edge-configure word.
 * The constructor fills in defaults and, when DeviceInfo.Instance.Controller is set, overwrites
 * them from that controller. FromPacket reads the record at the position given by the owning
 * IOObjectEmbedded, and ToPacket writes the same fields in the same order while recording two
 * positions in the fixup table.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Collections.Specialized;
using System.Linq;

using TorvaZa.ConnectedComponentsWorkbench;
using TorvaZa.ConnectedComponentsWorkbench.Utilities;

namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel
{   
    /// <summary>
    /// Embedded Config IO object element
    /// </summary>
    [Serializable]
    public class EmbeddedIOConfigElement : PacketElement
    {
        /// <summary>
        /// The owning embedded I/O object. Its FixupTable is handed to the base class, and its
        /// structure element gives FromPacket its read position.
        /// </summary>
        private IOObjectEmbedded m_Embedded;
        /// <summary>
        /// Bit vector encapsulation of the controller info
        /// </summary>
        [NonSerialized]
        private BitVector32.Section controllerPowerSupply_;
        /// <summary>
        /// Bit vector encapsulation of the output type
        /// </summary>
        [NonSerialized]
        private BitVector32.Section controllerOutputType_;
        /// <summary>
        /// Bit vector encapsulation of the input type
        /// </summary>
        [NonSerialized]
        private BitVector32.Section controllerInputType_;
        /// <summary>
        /// Cached value of bit vector
        /// </summary>
        private UInt16 bvControllerTypeValue_;

        /// <summary>
        /// Constructor
        /// </summary>
        public EmbeddedIOConfigElement(IOObjectEmbedded embedded) : base(embedded.FixupTable)
        {
            // get the reference to the object by the element for later GUI display
            m_Embedded = embedded;
            // Set some defaults
            Series = 0;
            // These defaults apply when no controller is known. The address offset stays at 0xFFFF
            // until FromPacket reads a value or a caller assigns one.
            NumberOfInputChannels = 1;
            NumberOfOutputChannels = 1;
            OutputType = (byte)eOutputType.DontCare;
            InputType = (byte)eInputType.DontCare;
            PowerSupply = (byte)ePS.DontCare;
            AddressOffsetOfDataElement = 0xFFFF;
            EIIEdgeConfigure = 0x0;
            // When a controller is present, its base product type replaces the whole controller
            // type word. This overwrites the DontCare nibbles that were just set.
            if (DeviceInfo.Instance.Controller != null)
            {
                SetControllerType((UInt16)DeviceInfo.Instance.Controller.BaseProductType);
                Series = (byte)DeviceInfo.Instance.Controller.Series;
                Series = 0x1;
                NumberOfInputChannels = (byte)DeviceInfo.Instance.Controller.NumberOfEmbeddedInputs;
                NumberOfOutputChannels = (byte)DeviceInfo.Instance.Controller.NumberOfEmbeddedOutputs;
            }
        }

        public IOObject GetIOObject()
        {
            return m_Embedded;
        }

        /// <summary>
        /// Get the expected offset where the data for this element is located
        /// </summary>
        [Browsable(false)]
        public override UInt16 AddressOffset
        {
            // The base class offset for this element is whatever AddressOffsetOfDataElement holds,
            // not a position computed from the writer.
            get
            {
                return AddressOffsetOfDataElement;
            }
        }

        /// <summary>
        /// Each of these enums has values that fit in four bits, matching the nibble of the type
        /// word the getters read them from.
        /// </summary>
        public enum eOutputType
        {
            DontCare = 0,
            Relay_W = 1,
            _24VDC_Source_B = 2,
            _24VDC_Sink_V = 3,
            _24VDC_SourceAndRelay_X = 4,
            _24VDC_SinkAndRelay_Y = 5
        };

        public enum eInputType
        {
            DontCare = 0,
            AC_A = 1,
            _24VDC_Q = 2
        };

        public enum ePS
        {
            DontCare = 0,
            _24VDC_B = 1
        };

        /// <summary>
        /// Two elements are equal when the controller type word and both channel counts match.
        /// Series, the address offset and EIIEdgeConfigure are not compared.
        /// </summary>
        public override bool Equals(object obj)
        {
            // Are they same object
            if (Object.ReferenceEquals(this, obj))
                return true;

            EmbeddedIOConfigElement ei = obj as EmbeddedIOConfigElement;
            // Not the correct type
            if (null == ei)
                return false;

            if (ControllerType == ei.ControllerType &&
                NumberOfInputChannels == ei.NumberOfInputChannels &&
                NumberOfOutputChannels == ei.NumberOfOutputChannels)
                return true;
            return false;
        }

        public override int GetHashCode()
        {
            return 0;
        }

        public override void FromPacket(OptimusReader reader)
        {
            // ConfigurationStructureIndex is multiplied by two to give the byte position, counted
            // from the start of the stream; index 5 reads from byte 10.
            reader.BaseStream.Seek(m_Embedded.GetObjectStructureElement().ConfigurationStructureIndex * 2, SeekOrigin.Begin);
            // Fields follow in a fixed order that ToPacket mirrors: type word, series, output
            // count, then input count, address offset and edge word. The output count comes before
            // the input count.
            ControllerType = reader.ReadUInt16();
            Series = reader.ReadUInt16();
            NumberOfOutputChannels = reader.ReadByte();
            NumberOfInputChannels = reader.ReadByte();
            AddressOffsetOfDataElement = reader.ReadUInt16();
            EIIEdgeConfigure = reader.ReadUInt16();
        }

        /// <summary>
        /// This is read-only in the property grid and shown in hex. Setting it in code replaces the
        /// whole word, including all three nibbles.
        /// </summary>
        [ReadOnly(true)]
        [TypeConverter(typeof(HexTypeConverter))]
        public UInt16 ControllerType
        {
            get
            {
                return bvControllerTypeValue_;
            }
            set
            {
                SetControllerType(value);
            }
        }

        /// <summary>
        /// Input type is bits 8 to 11 of the type word. For 0x0213 this gives 2, output type (bits
        /// 4 to 7) gives 1, and power supply (bits 0 to 3) gives 3.
        /// </summary>
        public byte InputType
        {
            get
            {
                return (byte)((bvControllerTypeValue_ >> 8) & 0xF);
            }
            set
            {
                SetControllerInputType(value);
            }
        }

        public byte OutputType
        {
            get
            {
                return (byte)((bvControllerTypeValue_ >> 4) & 0xF);
            }
            set
            {
                SetControllerOutputType(value);
            }
        }

        public byte PowerSupply
        {
            get
            {
                // Mask off other bits
                return (byte)(bvControllerTypeValue_ & 0xF);
            }
            set
            {
                SetControllerPowerSupply(value);
            }
        }
        public UInt16 Series
        {
            get;
            set;
        }

        public byte NumberOfInputChannels
        {
            get;
            set;
        }
        public byte NumberOfOutputChannels
        {
            get;
            set;
        }
        
        [TypeConverter(typeof(HexTypeConverter))]
        public UInt16 AddressOffsetOfDataElement
        {
            get;
            set;
        }

        [TypeConverter(typeof(HexTypeConverter))]
        public UInt16 EIIEdgeConfigure
        {
            get;
            set;
        }

        /// <summary>
        /// Each of the three nibble setters copies the cached word into a BitVector32, writes the
        /// byte through its section field, and stores the result back through SetControllerType.
        /// Convert.ToUInt16 throws OverflowException if temp.Data falls outside 0 to 65535.
        /// </summary>
        public void SetControllerPowerSupply(byte ps)
        {
            GetControlTypeBitSession();
            BitVector32 temp = new BitVector32(bvControllerTypeValue_);
            temp[controllerPowerSupply_] = ps;
            SetControllerType(Convert.ToUInt16(temp.Data));
        }

        public void SetControllerInputType(byte ps)
        {

            GetControlTypeBitSession();
            BitVector32 temp = new BitVector32(bvControllerTypeValue_);
            temp[controllerInputType_] = ps;
            SetControllerType(Convert.ToUInt16(temp.Data));
        }

        public void SetControllerOutputType(byte ps)
        {

            GetControlTypeBitSession();
            BitVector32 temp = new BitVector32(bvControllerTypeValue_);
            temp[controllerOutputType_] = ps;
            SetControllerType(Convert.ToUInt16(temp.Data));
        }

        /// <summary>
        /// This is the only place the cached type word is stored. The ControllerType setter, the
        /// nibble setters and the constructor all end here.
        /// </summary>
        public void SetControllerType(UInt16 controllerType)
        {
            bvControllerTypeValue_ = controllerType;
        }

        private void UpdateControllerType()
        {
            ControllerType = bvControllerTypeValue_;
        }

        private void GetControlTypeBitSession()
        {
        }
       
        /// <summary>
        /// StructureObj is recorded at the writer count before the first field, and ConfigObj at
        /// the count just before the address offset, so the fixup table holds both positions in the
        /// output.
        /// </summary>
        public override void ToPacket(OptimusWriter writer)
        {
            fixup_.PickupBreadcrumb(FixupTable.eSubElement.StructureObj, (UInt16)writer.Count);
            writer.Add(ControllerType);
            writer.Add(Series);
            writer.Add(NumberOfOutputChannels);
            writer.Add(NumberOfInputChannels);
            fixup_.DropBreadcrumb(FixupTable.eSubElement.ConfigObj, (UInt16)writer.Count);
            writer.Add(AddressOffsetOfDataElement);
            writer.Add(EIIEdgeConfigure);
        }
    }
}
