namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface
{
    /// <summary>
    /// Interface for validation rule
    /// </summary>
    interface IValueValidator
    {
        /// <summary>
        /// Validate the value
        /// </summary>
        /// <returns>the reason (string) of why the validation fails.</returns>
        string Validate();
    }
}
