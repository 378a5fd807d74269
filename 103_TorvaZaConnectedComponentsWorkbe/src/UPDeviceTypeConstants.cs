namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata
{
    /// <summary>Constants of plug-in (UP) modules.</summary>
    public static class UPDeviceTypeConstants
    {
        /// <summary>The direction of a module's channels.</summary>
        public enum eInputOutput
        {
            Input,
            Output,
        }
    }
}
