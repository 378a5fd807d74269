namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.ViewModel
{
    /// <summary>
    /// Delegate for pairing details change.
    /// </summary>
    public delegate void PairingInfoChangedEventHandler(object sender, PairingInfoChangedEventArgs args);
}
