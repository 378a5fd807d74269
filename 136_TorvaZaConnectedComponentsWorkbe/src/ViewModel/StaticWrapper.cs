namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.ViewModel
{
    using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;

    /// <summary>
    /// Wrapper for static validator.
    /// </summary>
    public class StaticWrapper : IStaticWrapper
    {
        /// <summary>
        /// Validate the range.
        /// </summary>
        /// <param name="min">The minimum value.</param>
        /// <param name="max">The maximum value.</param>
        /// <param name="variable">The given variable.</param>
        /// <returns>Indicating whether the given value valid or not.</returns>
        public bool ValidateDataRange(uint min, uint max, uint variable)
        {
            // Instance wrapper over the static validator, so callers can depend on IStaticWrapper
            // and be given a substitute.
            return HSCValidator.ValidateDataRange(min, max, variable);
        }
    }
}
