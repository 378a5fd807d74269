using System;

namespace TorvaZa.ConnectedComponentsWorkbench.InfoModelBase
{
    /// <summary>
    /// Global device info constants.
    /// </summary>
    public sealed class DeviceInfoConstants
    {
        /// <summary>
        /// Member of type uint16 for "ANY instance id."
        /// </summary>
        public const UInt16 ANYINSTANCE = 0xFFFF;
    }
}
