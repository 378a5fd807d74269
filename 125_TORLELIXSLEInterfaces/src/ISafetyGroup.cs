using System.Collections.Generic;

namespace TORLELIX.SLE.Interfaces
{
    /// <summary>
    /// One lane's toolbox content.
    /// </summary>
    public interface ISafetyGroup
    {
        /// <summary>
        /// Can be either SMF, LLA, LLB, or SOF
        /// </summary>
        SafetyFunctionLane GroupTag { get; }

        /// <summary>
        /// All defined expanders in one group.
        /// </summary>
        List<ISafetyCategory> Categories { get; }

    }
}
