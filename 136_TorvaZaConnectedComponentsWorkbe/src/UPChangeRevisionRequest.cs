/*
 * Carries the slot, the module's vendor and physical IDs, and the source and target revisions for
 * one revision change.
 */
namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface
{
    public class UPChangeRevisionRequest
    {
        public int Slot { get; set; }
        public ushort VenderID { get; set; }
        public ushort PhysicalID { get; set; }
        public ushort SourceRevision { get; set; }
        public ushort TargetRevsion { get; set; }
    }
}
