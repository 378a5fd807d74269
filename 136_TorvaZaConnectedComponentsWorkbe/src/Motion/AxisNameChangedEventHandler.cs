namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.Motion
{
    /// <summary>
    /// Delegate for axis name change event.
    /// </summary>
    public delegate void AxisNameChangedEventHandler(object sender, AxisNameChangedEventArgs args);
}
