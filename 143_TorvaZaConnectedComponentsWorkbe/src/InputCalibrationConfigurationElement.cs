/*
 * Holds two bytes, Multiplier and OffsetValue, that go to and from a packet as exactly two bytes
 * in that order. Instances compare by value. The TypeConverter attribute hands design-time
 * conversion to InputCalibrationConfigurationElementConverter.
 */
using System;
using System.ComponentModel;

namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel
{
    [Serializable]
    [TypeConverter(typeof(InputCalibrationConfigurationElementConverter))]
    public class InputCalibrationConfigurationElement
    {
        /// <summary>
        /// The parameterless form defaults to Multiplier 100 and OffsetValue 0.
        /// </summary>
        public InputCalibrationConfigurationElement()
        {
            Multiplier = 100;
            OffsetValue = 0;
        }

        public InputCalibrationConfigurationElement(byte multiplier, byte offset)
        {
            Multiplier = multiplier;
            OffsetValue = offset;
        }

        /// <summary>
        /// Matches the two single bytes that ToPacket writes.
        /// </summary>
        public const int Size = 2;

        public byte Multiplier { get; set; }

        public byte OffsetValue { get; set; }

        /// <summary>
        /// Byte hashes are the byte values themselves, so (100, 0) hashes to 100 ^ 0 = 100. (0,
        /// 100) also hashes to 100 but is not equal, which is allowed; equal pairs always hash
        /// alike.
        /// </summary>
        public override int GetHashCode()
        {
            return Multiplier.GetHashCode() ^ OffsetValue.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            if (Object.ReferenceEquals(this, obj))
            {
                return true;
            }

            if (obj == null)
            { 
                return false;
            }

            InputCalibrationConfigurationElement element = obj as InputCalibrationConfigurationElement;
            if (element == null)
            {
                return false;
            }
            return (Multiplier == element.Multiplier && OffsetValue == element.OffsetValue);
        }

        /// <summary>
        /// The read order must mirror ToPacket: Multiplier first, then OffsetValue.
        /// </summary>
        public void FromPacket(Utilities.OptimusReader reader)
        {
            Multiplier = reader.ReadByte();
            OffsetValue = reader.ReadByte();
        }

        public void ToPacket(Utilities.OptimusWriter writer)
        {
            writer.Add(Multiplier);
            writer.Add(OffsetValue);
        }
    }
}
