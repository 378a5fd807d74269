using System;

namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.ViewModel
{
    /// <summary>
    /// Carries the logical ID of the axis whose pairing with a feedback axis changed.
    /// </summary>
    public class PairingInfoChangedEventArgs : EventArgs
    {
        /// <summary>
        /// current axis logical id
        /// </summary>
        public ushort LogicalID;

        /// <summary>
        /// Initialize
        /// </summary>
        /// <param name="logicalAxisID">current axis logical id</param>
        public PairingInfoChangedEventArgs(ushort logicalAxisID)
        {
            LogicalID = logicalAxisID;
        }
    }
}
