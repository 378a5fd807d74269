namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel
{
    /// <summary>Property-grid categories of the configuration objects.</summary>
    public static class CIPObjectConstants
    {
        public const string CATEGORY_USBDRIVER = "USB Driver Settings";
    }
}
