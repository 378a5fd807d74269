namespace TorvaZa.ConnectedComponentsWorkbench.ControllerChange
{
    /// <summary>
    /// The converter named EmbeddedIOConverter in the feature metadata (FeatureManagementConstants.EmbeddedIOConverterID):
    /// the embedded I/O objects of the source are carried to the target the base way, by their guids.
    /// </summary>
    public class EmbeddedIOConverter : FeatureConverterBase
    {
    }

    /// <summary>
    /// The converter named HSCAppModeConverter in the feature metadata (FeatureManagementConstants.HSCAppModeConverterId):
    /// the HSC application mode objects are carried to the target the base way, by their guids.
    /// </summary>
    public class HSCAppModeConverter : FeatureConverterBase
    {
    }
}
