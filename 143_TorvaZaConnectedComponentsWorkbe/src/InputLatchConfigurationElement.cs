/*
 * Holds a 16-bit Mask and a 16-bit State that travel through IPacketElement as four bytes, Mask
 * first, and compare by value. Both properties display in hexadecimal through HexTypeConverter.
 */
using System;
using System.ComponentModel;

namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel
{
    [Serializable]
    [TypeConverter(typeof(InputLatchConfigurationElementConverter))]
    public class InputLatchConfigurationElement : IPacketElement
    {
        /// <summary>
        /// Leaves Mask and State at 0.
        /// </summary>
        public InputLatchConfigurationElement()
        {
            
        }

        public InputLatchConfigurationElement(UInt16 mask, UInt16 state)
        {
            Mask = mask;
            State = state;
        }

        #region Public properties
        /// <summary>
        /// Two UInt16 fields give 2 + 2 = 4 bytes, the amount ToPacket writes.
        /// </summary>
        public const int Size = 4;    // sizeof(this)

        [TypeConverter(typeof(Utilities.HexTypeConverter))]
        public UInt16 Mask { get; set; }

        [TypeConverter(typeof(Utilities.HexTypeConverter))]
        public UInt16 State { get; set; }
        #endregion

        #region Packet operation
        /// <summary>
        /// The write order must match FromPacket, so reordering either method breaks the round
        /// trip.
        /// </summary>
        public void ToPacket(Utilities.OptimusWriter writer)
        {
            writer.Add(Mask);
            writer.Add(State);
        }

        public void FromPacket(Utilities.OptimusReader reader)
        {
            Mask = reader.ReadUInt16();
            State = reader.ReadUInt16();
        }
        #endregion

        /// <summary>
        /// Both ushorts are promoted to int before the XOR, for example 0x00FF ^ 0x0F0F = 0x0FF0.
        /// The result is always in the range 0 to 65535.
        /// </summary>
        public override int GetHashCode()
        {
            return Mask ^ State;
        }

        public override bool Equals(Object obj)
        {
            if (Object.ReferenceEquals(this, obj))
            {
                return true;
            }

            // The `as` cast yields null both for null and for other types, so one check covers
            // both cases.
            InputLatchConfigurationElement element = obj as InputLatchConfigurationElement;
            if (element == null)
            {
                return false;
            }
            return (Mask == element.Mask && State == element.State);
        }
    }
}
