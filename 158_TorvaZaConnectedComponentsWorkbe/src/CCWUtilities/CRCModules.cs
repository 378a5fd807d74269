using System;

namespace TorvaZa.ConnectedComponentsWorkbench.CCWUtilities
{
    /// <summary>
    /// The checks that bind a configuration file (datalog, recipe) to the program it was built for:
    /// the CRC of the project's compiled resource, and a running CRC-16 of the file's bytes.
    /// </summary>
    public class CRCModules : ICRCModules
    {
        /// <summary>CRC-16 (reflected polynomial 0xA001, start 0) of the first crcDataLength bytes.</summary>
        public ushort GLRunningCrcGenerate(byte[] data, ushort crcDataLength)
        {
            ushort crc = 0;
            for (int i = 0; i < crcDataLength; i++)
            {
                crc ^= data[i];
                for (int bit = 0; bit < 8; bit++)
                {
                    crc = (crc & 1) != 0 ? (ushort)((crc >> 1) ^ 0xA001) : (ushort)(crc >> 1);
                }
            }
            return crc;
        }

        /// <summary>The CRC of the compiled image of the project's resource; 0 before a compile.</summary>
        public uint GetResourceCRC(string ControllerType)
        {
            var imageInfo = AcfUtil.GetCompiledImageInfo();
            return imageInfo == null ? 0u : imageInfo.Crc;
        }

        public void Dispose()
        {
        }
    }
}
