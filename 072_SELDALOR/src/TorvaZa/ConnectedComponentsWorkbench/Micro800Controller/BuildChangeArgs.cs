using System;

namespace TorvaZa.ConnectedComponentsWorkbench.Micro800Controller
{
    /// <summary>
    /// class for to manage args when an online control operation is in process
    /// </summary>
    public sealed class BuildChangeArgs : EventArgs
    {
        #region Properties

        /// <summary>
        /// Gets a value indicating whether isBuilding.
        /// </summary>
        public bool IsBuilding { get; private set; }
        #endregion

        #region Ctors

        /// <summary>
        /// Initializes a new instance of the <see cref="BuildChangeArgs" /> class.
        /// </summary>
        private BuildChangeArgs()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BuildChangeArgs" /> class.
        /// </summary>
        /// <param name="isBuilding">The flag controlling the state of building</param>
        public BuildChangeArgs(bool isBuilding)
        {
            // Only this constructor is public; the flag is fixed at construction and is read-only
            // to consumers.
            this.IsBuilding = isBuilding;
        }

        #endregion
    }
}
