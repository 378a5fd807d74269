namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.ViewModel
{
    /// <summary>
    /// Validator relevant to HSC.
    /// </summary>
    public static class HSCValidator
    {
        /// <summary>
        /// Validate the data range.
        /// </summary>
        /// <param name="min">The minimum value.</param>
        /// <param name="max">The maximum value.</param>
        /// <param name="variable">The given variable.</param>
        /// <returns>Indicating whether the given value valid or not.</returns>
        public static bool ValidateDataRange(uint min, uint max, uint variable)
        {
            // Gives the result of the shared range check for the given minimum and maximum.
            return Validators.ValidateValueRange<uint>(min, max, variable);
        }
    }
}
