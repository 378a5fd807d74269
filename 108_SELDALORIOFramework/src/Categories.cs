using System;

namespace SELDALOR.IOFramework
{
    /// <summary>
    /// Backplane module category
    /// </summary>
    [Flags]
    public enum Categories
    {
        /// <summary>
        /// Flags values; a module normally combines a signal bit, a kind bit and a placement bit,
        /// such as input | digital | expansion.
        /// </summary>
        none           = 0x0000,
        output         = 0x0001,
        input          = 0x0002,
        digital        = 0x0004,
        analog         = 0x0008,
        communication  = 0x0010,
        specialty      = 0x0020,
        expansion      = 0x0040,
        UPM            = 0x0080,
    }
}
