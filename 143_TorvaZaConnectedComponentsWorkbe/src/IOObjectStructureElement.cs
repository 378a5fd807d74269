/*
 * Describes one I/O object entry as two 16-bit words, the object type and a configuration
 * structure index, and reads or writes it. When writing, it records the position of the index word
 * in the FixupTable so that the value can be patched later with an address.
 */
using System;
using System.ComponentModel;
using TorvaZa.ConnectedComponentsWorkbench.Utilities;

namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel
{
    [Serializable]
    public class IOObjectStructureElement : PacketElement
    {
        /// <summary>
        /// Many names here are aliases of UP and compare equal to it; only Embedded, Expansion, UP
        /// and ExpansionTerminator are distinct values.
        /// </summary>
        public enum eIOType
        {
            Embedded           = 0,
            Expansion          = 1,
            UP                 = 2,
            uP                 = UP,
            ExpansionTerminator = 5,
            // Added for 136 (names its callers read): the plug-in module names are aliases of UP,
            // under which the writers put plug-in modules.
            IOType_UP = UP,
            Channel = UP,
            UPModule = UP,
            UniversalPort = UP,
            eUniversalIOPort = UP,
            // Named by the controller change (106), which reads a plug-in module under it: UP.
            IO_Custom = UP,
        }

        public IOObjectStructureElement(FixupTable fixup)
            :
            base (fixup)
        {
        }

        public IOObjectStructureElement(FixupTable fixup, eIOType type, UInt16 configurationStructureIndex)
            : base(fixup)
        {
            IOObjectType = (UInt16)type;
            ConfigurationStructureIndex = configurationStructureIndex;
        }

        public override int GetHashCode()
        {
            // A constant hash keeps equal objects hashing alike, since Equals looks only at
            // IOObjectType.
            return 0;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj))
                return true;

            IOObjectStructureElement other = obj as IOObjectStructureElement;
            if (other == null)
                return false;

            // Only the type is compared; ConfigurationStructureIndex is ignored.
            return this.IOObjectType == other.IOObjectType;
        }

        /// <summary>
        /// Always 4 bytes, matching the two words read and written below; assignments are ignored.
        /// </summary>
        [ReadOnly(true)]
        public int Size
        {
            get
            {
                return 4;
            }
            set
            {
            }
        }

        public override void FromPacket(OptimusReader reader)
        {
            IOObjectType = reader.ReadUInt16();
            ConfigurationStructureIndex = reader.ReadUInt16();
        }

        public override void ToPacket(OptimusWriter writer)
        {
            writer.Add(IOObjectType);
            // writer.Count is taken after the type word, so the breadcrumb points at the index
            // word about to be written.
            fixup_.DropBreadcrumb(FixupTable.eSubElement.StructureObj, (ushort)writer.Count);
            writer.Add(ConfigurationStructureIndex);
        }
        public UInt16 IOObjectType { get; set; }
        public UInt16 ConfigurationStructureIndex { get; set; }
    }
}
