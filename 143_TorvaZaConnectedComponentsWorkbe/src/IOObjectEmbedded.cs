/*
 * Models a controller's embedded I/O as three packet elements: a structure element of the Embedded
 * I/O type, a configuration element, and a data element. The data element's concrete class is
 * picked from the controller's product code. The parameterless constructor takes that code from
 * DeviceInfo.Instance.Controller and leaves the data element null when no controller is set, while
 * the other constructor takes the code directly. The getters and setters expose the three elements
 * as generic PacketElements, and equality compares all three in turn.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml.Linq;
using TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationServiceInterface;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
using TorvaZa.ConnectedComponentsWorkbench.Utilities;

namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel
{
    [Serializable]
    public class IOObjectEmbedded : IOObject
    {
        private IOObjectStructureElement objectStructureElement_;

        private EmbeddedIOConfigElement configElement_;

        private EmbeddedIODataElementBase dataElement_;
        
        public IOObjectEmbedded()
        {
            // The structure and config elements are built against this object: the structure
            // element shares its FixupTable and the config element is given the object itself.
            this.objectStructureElement_ = new IOObjectStructureElement(this.FixupTable, IOObjectStructureElement.eIOType.Embedded, 0);
            this.configElement_ = new EmbeddedIOConfigElement(this);

            // Without a current controller no data element is made. Initialize, Equals and the
            // property change handler all read DataElement, so it must be set through
            // SetDataElement before they run.
            if (DeviceInfo.Instance.Controller != null)
            {
                // The product code is cast to ushort before it is passed, so only its low 16 bits
                // choose the data element class.
                this.dataElement_ = EmbeddedIODataElementFactory((ushort)DeviceInfo.Instance.Controller.ProductCode);
            }
            else
            {
                this.dataElement_ = null;
            }
        }

        public IOObjectEmbedded(uint controllerTypeCode)
        {
            this.objectStructureElement_ = new IOObjectStructureElement(this.FixupTable, IOObjectStructureElement.eIOType.Embedded, 0);
            this.configElement_ = new EmbeddedIOConfigElement(this);
            this.dataElement_ = EmbeddedIODataElementFactory(controllerTypeCode);
        }

        [TypeConverter(typeof(ExpandableObjectConverter))]
        public IOObjectStructureElement StructElement
        {
            get { return objectStructureElement_; }
        }

        [TypeConverter(typeof(ExpandableObjectConverter))]
        public EmbeddedIOConfigElement ConfigElement
        {
            get { return this.configElement_; }
        }

        [TypeConverter(typeof(ExpandableObjectConverter))]
        public EmbeddedIODataElementBase DataElement
        {
            get { return this.dataElement_; }
        }

        public override void OnPropertyValueChanged(object o, PropertyValueChangedEventArgs e)
        {
            // Reacts only to a property grid change of the input filter group count. The new value
            // is parsed as a 16-bit integer and passed, together with 1, to ResetInputGroups, and
            // any other property is ignored.
            if (e.ChangedItem.Label == "NumberOfInputFilterConfigurationGroups")
            {
                this.DataElement.ResetInputGroups(1, Utility.Int16Parse(e.ChangedItem.Value));
            }
        }

        public override void Initialize()
        {
            this.dataElement_.Initialize();
        }

        public override IOObjectStructureElement GetObjectStructureElement()
        {
            return objectStructureElement_;
        }

        public override PacketElement GetConfigElement()
        {
            return configElement_;
        }

        public override PacketElement GetDataElement()
        {
            return dataElement_;
        }

        public override void SetObjectStructureElement(IOObjectStructureElement p)
        {
            // Builds a fresh element on this object's FixupTable and copies only the index and I/O
            // type from p, so p's own fixup table is not taken over.
            IOObjectStructureElement objectStructElement = new IOObjectStructureElement(this.FixupTable);
            objectStructElement.ConfigurationStructureIndex = p.ConfigurationStructureIndex;
            objectStructElement.IOObjectType = p.IOObjectType;
            objectStructureElement_ = objectStructElement;
        }

        public override void SetConfigElement(PacketElement p)
        {
            // The as-cast sets the field to null when p is not an EmbeddedIOConfigElement.
            configElement_ = p as EmbeddedIOConfigElement;
        }

        public override void SetDataElement(PacketElement p)
        {
            // The as-cast sets the field to null when p is not an EmbeddedIODataElementBase.
            dataElement_ = p as EmbeddedIODataElementBase;
        }

        /// <summary>
        /// No XML settings are read for embedded I/O, so the call leaves the object unchanged.
        /// </summary>
        public override void Initialize(XElement xel)
        {
        }

        private EmbeddedIODataElementBase EmbeddedIODataElementFactory(uint controllerTypeCode)
        {
            // Codes 123 to 130, 135 to 145 and 157 give the 830 element, 111 to 114 give the 810
            // element, and 180 to 182 give the 820 element. Any other code, such as 131 or 150,
            // falls to the default and gives null.
            switch (controllerTypeCode)
            {
                case 123:
                case 124:
                case 125:
                case 126:
                case 127:
                case 128:
                case 129:
                case 130:
                case 135:
                case 136:
                case 137:
                case 138:
                case 139:
                case 140:
                case 141:
                case 142:
                case 143:
                case 144:
                case 145:
                case 157:
                    return new EmbeddedIODataElement830(this);
                case 111:
                case 112:
                case 113:
                case 114:
                    return new EmbeddedIODataElement810(this);
                case 180:
                case 181:
                case 182:
                    // The 820 element also receives two group numbers from PPICDConstants, each
                    // cast to byte.
                    return new EmbeddedIODataElement820(this, (byte)PPICDConstants.MICRO820_ANALOG_CALIBRATION_GROUP_NUMBER, (byte)PPICDConstants.MICRO820_INPUT_DEBOUNCE_GROUP_NUMBER);
                default:
                    return null;
            }
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            if (object.ReferenceEquals(this, obj))
            {
                return true;
            }

            IOObjectEmbedded other = obj as IOObjectEmbedded;
            if (other == null)
            {
                return false;
            }

            // Compares the structure, config and data elements in that order and stops at the
            // first mismatch.
            return this.StructElement.Equals(other.StructElement) &&
                this.ConfigElement.Equals(other.ConfigElement) &&
                this.DataElement.Equals(other.DataElement);
        }

        /// <summary>
        /// The embedded I/O always reports slot 0.
        /// </summary>
        public override int GetSlotID()
        {
            return 0;
        }
    }
}
