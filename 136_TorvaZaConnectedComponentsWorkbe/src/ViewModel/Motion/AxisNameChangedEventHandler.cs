namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.ViewModel.Motion	
{
    /// <summary>
    /// Delegate for axis name change event.
    /// </summary>
    public delegate void AxisNameChangedEventHandler(ushort axisId);
}
