using System;

namespace TorvaZa.ConnectedComponentsWorkbench.Micro800Controller
{
    /// <summary>
    /// class to manage args when an online control operation is in process
    /// </summary>
    public sealed class DownloadUploadChangeArgs : EventArgs
    {
        #region Properties

        /// <summary>
        /// Gets a value indicating whether isInProcess.
        /// </summary>
        public bool IsInProcess { get; private set; }

        /// <summary>
        /// Gets a value indicating whether isFinished.
        /// </summary>
        public bool IsFinished { get; private set; }
        #endregion

        #region Ctors

        /// <summary>
        /// Initializes a new instance of the <see cref="DownloadUploadChangeArgs" /> class.
        /// </summary>
        private DownloadUploadChangeArgs()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DownloadUploadChangeArgs" /> class.
        /// </summary>
        /// <param name="isInProcess">The flag controlling the state of downloading</param>
        /// <param name="isFinished">The flag controlling the state of downloading </param>
        public DownloadUploadChangeArgs(bool isInProcess, bool isFinished)
        {
            // Both flags are set once here and cannot be changed by consumers; nothing in this
            // class stops them from both being true.
            this.IsInProcess = isInProcess;
            this.IsFinished = isFinished;
        }

        #endregion
    }
}
