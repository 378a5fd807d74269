namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata
{
    /// <summary>
    /// This is stored as ushort. All is zero, and General is 0x1.
    /// </summary>
    public enum UPModulePageType : ushort
    {
        All = 0,
        General = 0x1,
        GeneralTDBUPB = 0x2,
        DigitalIOUPB = 0x3,
        // Added for 136 (names its callers read; no value given): the next free values.
        NONE = 4,
        PluginModule = 5,
    }
}
