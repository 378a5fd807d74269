namespace SELDALOR.RunModeDownload.TaskImpl
{
    using System.Collections.Generic;

    /// <summary>
    /// Defines the main task for executing download action.
    /// </summary>
    internal class DownloadActionMainTask : AbstractMainTask
    {
        #region Constructor

        /// <summary>
        /// Creates an instance  of DownloadActionMainTask
        /// </summary>
        internal DownloadActionMainTask()
        {
            Initialize();
        }

        #endregion

        #region Methods
        /// <summary>
        /// Returns the Subtasks to be executed
        /// </summary>
        /// <returns>List of Subtasks</returns>
        internal override IList<IRmdExecutableTask> GetSubtasks()
        {
            // Assign one subtask into list, one main task now has only one subtask
            var subTask = new List<IRmdExecutableTask>();
            // The list always holds exactly one download subtask.
            subTask.Add(new ExecuteDownloadActionSubtask());
            return subTask;
        }

        #endregion
    }
}
