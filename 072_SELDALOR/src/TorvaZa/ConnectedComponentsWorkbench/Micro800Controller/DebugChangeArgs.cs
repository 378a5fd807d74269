using System;

namespace TorvaZa.ConnectedComponentsWorkbench.Micro800Controller
{
    /// <summary>
    /// class for to manage args when an online control operation is in process
    /// </summary>
    public sealed class DebugChangeArgs : EventArgs
    {
        #region Properties

        /// <summary>
        /// Gets a value indicating whether isDebug.
        /// </summary>
        public bool IsDebug { get; private set; }
        #endregion

        #region Ctors

        /// <summary>
        /// Initializes a new instance of the <see cref="DebugChangeArgs" /> class.
        /// </summary>
        private DebugChangeArgs()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DebugChangeArgs" /> class.
        /// </summary>
        /// <param name="isDebug">The flag controlling the state of debugging</param> 
        public DebugChangeArgs(bool isDebug)
        {
            // The parameterless constructor is private, so this flag is always set explicitly and
            // cannot change afterwards.
            this.IsDebug = isDebug;
        }

        #endregion
    }
}
