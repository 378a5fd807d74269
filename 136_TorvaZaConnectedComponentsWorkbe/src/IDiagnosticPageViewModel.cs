namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface
{
    /// <summary>
    /// Diagnostic view model.
    /// </summary>
    public interface IDiagnosticPageViewModel
    {
        /// <summary>
        /// Refresh Diagnostics page.
        /// </summary>
        void Refresh();
    }
}
