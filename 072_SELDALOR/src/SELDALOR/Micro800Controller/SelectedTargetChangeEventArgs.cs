using System;
using TorvaZa.ConnectedComponentsWorkbench.Micro800Controller;

namespace SELDALOR.Micro800Controller
{
    /// <summary>
    /// Event arguments that are used to send information about the selected target.
    /// </summary>
    public sealed class SelectedTargetChangeEventArgs : EventArgs
    {
        /// <summary>
        /// The config solutions target that was selected
        /// </summary>
        public ConfigSolutionsTarget TargetSelectedObject { get; private set; }

        /// <summary>
        /// Default constructor has been disabled
        /// </summary>
        private SelectedTargetChangeEventArgs()
        {
        }

        /// <summary>
        /// The constructor to create the event args using a particular target selected object.
        /// </summary>
        /// <param name="targetSelectedObject">The config solutions target that was selected.</param>
        public SelectedTargetChangeEventArgs(ConfigSolutionsTarget targetSelectedObject)
        {
            // Stored as given, with no null check. The private setter keeps the target fixed after
            // construction.
            TargetSelectedObject = targetSelectedObject;
        }
    }
}
