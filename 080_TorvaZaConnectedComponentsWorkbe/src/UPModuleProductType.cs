namespace TorvaZa.ConnectedComponentsWorkbench.InfoModelBase
{
    /// <summary>
    /// The kind of a plug-in module, from its CIP product type. The values are the next free ones.
    /// </summary>
    public enum UPModuleProductType
    {
        Unknown,
        Analog,
        Digital,
        Communications
    }
}
