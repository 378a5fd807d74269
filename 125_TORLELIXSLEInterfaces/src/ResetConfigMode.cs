namespace TORLELIX.SLE.Interfaces
{
    /// <summary>
    /// Represents manual or automatic mode of reset or restart.
    /// </summary>
    public enum ResetConfigMode
    {
        /// <summary>
        /// Indicates manual.
        /// </summary>
        Manual,

        /// <summary>
        /// Indicates automatic.
        /// </summary>
        Automatic,
        ManualReset = Manual,
        AutoReset = Automatic,
        Ram = Automatic
    }
}
