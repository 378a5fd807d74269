using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;

namespace SELDALOR.RunModeDownload.TaskImpl
{
    /// <summary>
    /// Defines the task imp for executing download action.
    /// </summary>
    internal class ExecuteDownloadActionSubtask : IRmdExecutableTask
    {
        /// <summary>
        /// Excute @IRmdExcutableTask
        /// </summary>
        public void Execute()
        {
            // The download starts only when the feature is unavailable. When it is available, this
            // subtask does nothing.
            if (!IsRmcAvailable())
            {
                //If RMC is not available we assume that online or offline download is initiated
                GetCCWShellUtilities().ExecuteDownload();
            }
        }

        /// <summary>
        /// Determines whether RMC is available.
        /// </summary>
        /// <returns>
        /// Returns true if RMC is available in edition and User Mode otherwise else false.
        /// </returns>
        protected virtual bool IsRmcAvailable()
        {
            // This is overridable. The default asks RmdUtilities each time it is called.
            return RmdUtilities.IsRmcAvailable();
        }

        /// <summary>
        /// Gets the CCWShellUtilities object.
        /// </summary>
        /// <returns>
        /// Returns the CCWShellUtilities object.
        /// </returns>
        protected virtual ICCWShellUtilities GetCCWShellUtilities()
        {
            // This is overridable. The default returns the shell utilities from RmdUtilities.
            return RmdUtilities.GetCCWShellUtilities();
        }
    }
}
