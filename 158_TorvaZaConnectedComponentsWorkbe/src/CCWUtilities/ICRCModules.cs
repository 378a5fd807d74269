using System;

namespace TorvaZa.ConnectedComponentsWorkbench.CCWUtilities
{
    /// <summary>
    /// This is the interface to the CRC module.
    /// </summary>
    public interface ICRCModules: IDisposable
    {
        /// <summary>
        /// Calculate CRC on the input data
        /// </summary>
        /// <param name="data">input data</param>
        /// <param name="crcDataLength">length of the data that we want CRC on</param>
        /// <returns>CRC value of the input data</returns> 
        ushort GLRunningCrcGenerate(byte[] data, ushort crcDataLength);

        /// <summary>
        /// Resource CRC result
        /// </summary>
        /// <returns>CRC value of this RSL</returns> 
        uint GetResourceCRC(string ControllerType);
    }
}
