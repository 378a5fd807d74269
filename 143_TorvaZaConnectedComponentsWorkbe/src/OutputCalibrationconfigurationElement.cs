using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
using TorvaZa.ConnectedComponentsWorkbench.Utilities;
using System;
using System.IO;

namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel
{
    /// <summary>
    /// Analog output calibration pair serialized as two bytes: multiplier, then offset.
    /// </summary>
    [Serializable]
    public class OutputCalibrationconfigurationElement
    {
        /// <summary>
        /// Total packet size
        /// </summary>
        public const int Size = 2;

        /// <summary>
        /// Calibration multiplier
        /// </summary>
        public Byte Multiplier
        {
            get;
            set;
        }

        /// <summary>
        /// Calibration offset
        /// </summary>
        public Byte OffsetValue
        {
            get;
            set;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public OutputCalibrationconfigurationElement()
        {
            // Defaults reuse the analog input calibration constants.
            Multiplier = PPICDConstants.MICRO820_ANALOG_INPUT_CALIBRATION_MULTIPLIER_DEFAULT;
            OffsetValue = (Byte)PPICDConstants.MICRO820_ANALOG_INPUT_CALIBRATION_OFFSET_DEFAULT;
        }

        public OutputCalibrationconfigurationElement(Byte multiplier, Byte offset)
        {
            Multiplier = multiplier;
            OffsetValue = offset;
        }

        /// <summary>
        /// Reads from a packet reader
        /// </summary>
        /// <param name="reader">Packet reader to read from</param>
        public void FromPacket(OptimusReader reader)
        {
            // Byte order must match ToPacket: multiplier first, then offset.
            Multiplier = reader.ReadByte();
            OffsetValue = reader.ReadByte();
        }

        /// <summary>
        /// Writes to a packet writer
        /// </summary>
        /// <param name="writer">Packet writer to write to</param>
        public void ToPacket(OptimusWriter writer)
        {
            // Writes exactly Size bytes, in the same order FromPacket reads them.
            writer.Add(Multiplier);
            writer.Add(OffsetValue);
        }
    }
}
