namespace SELDALOR.RunModeDownload.TaskImpl
{
    using System.Collections.Generic;

    /// <summary>
    /// Defines the main task for entering in test logic
    /// </summary>
    internal class EnterTestLogicMainTask : AbstractMainTask
    {
        #region Constructor
        /// <summary>Creates an instance of EnterTestLogicMainTask.</summary>
        internal EnterTestLogicMainTask()
        {
            // Base setup runs at construction.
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
            // The mode is switched to in-process before the mode-change event fires, so
            // subscribers are notified after the switch.
            var subTask = new List<IRmdExecutableTask>();
            subTask.Add(new ChangeTestLogicModeToInProcessSubtask());
            subTask.Add(new FireRmdModeChangeEventSubtask());
            return subTask;
        }

        #endregion
    }
}
