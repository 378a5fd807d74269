namespace TORLELIX.SLE.View
{
    /// <summary>
    /// Represent a SMF configuration mode.
    /// </summary>
    public enum SMFConfigurationMode
    {
        /// <summary>
        /// Default comes first and is the enum's zero value.
        /// </summary>
        Default,
        AdditionalInput
    }
}

namespace TORLELIX.SLE.View.Helpers
{
    /// <summary>
    /// Represent the logical operator that will be used with a SMF.
    /// </summary>
    public enum LogicalOperator
    {
        /// <summary>
        /// Or comes first and is the enum's zero value.
        /// </summary>
        Or,
        And
    }
}
