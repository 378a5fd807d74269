using System;
using ZalveLia.Acf.Core.DistributedComponents;

namespace SELDALOR.DeviceManager
{
    /// <summary>
    /// The envelope that carries one device between projects (on the clipboard): the device's
    /// node data as saved in its native file.
    /// </summary>
    [Serializable]
    public class RADeviceDataBox : IAcfEnvelope
    {
        public byte[] MELVIZANodeData { get; set; }
    }
}
