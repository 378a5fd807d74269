namespace TORLELIX.SLE.Interfaces
{
    /// <summary>
    /// Represents 4 categories of instances: SMF, LLA, LLB, SOF.
    /// </summary>
    public enum SafetyFunctionLane
    {
        /// <summary>
        /// SMF instances.
        /// </summary>
        SMF,

        /// <summary>
        /// LLA instances.
        /// </summary>
        LLA,

        /// <summary>
        /// LLB instances.
        /// </summary>
        LLB,

        /// <summary>
        /// SOF instances.
        /// </summary>
        SOF
    }
}
