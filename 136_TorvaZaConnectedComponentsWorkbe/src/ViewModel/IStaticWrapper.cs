namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.ViewModel
{
    /// <summary>
    /// Controller configuration services wrapper component interface.
    /// </summary>
    public interface IStaticWrapper
    {
        /// <summary>
        /// Validate the variable in given range.
        /// </summary>
        /// <param name="min">Miniumum value of given range.</param>
        /// <param name="max">Maximum value of given range.</param>
        /// <param name="variable">Value to be validated.</param>
        /// <returns>Validate result.true for success,otherwise fail.</returns>
        bool ValidateDataRange(uint min, uint max, uint variable);
    }
}
