using ZalveLia.Acf.Core.DistributedComponents;

namespace SELDALOR.DeviceManager
{
    /// <summary>
    /// Exports devices into the envelope it was created with.
    /// </summary>
    public class RaDeviceExportSession : IAcfExportSession
    {
        public RaDeviceExportSession(IAcfEnvelope envelope)
        {
            this.Envelope = envelope;
        }

        public IAcfEnvelope Envelope { get; private set; }
    }
}
