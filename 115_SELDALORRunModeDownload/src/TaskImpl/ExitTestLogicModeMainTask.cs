using System.Collections.Generic;

namespace SELDALOR.RunModeDownload.TaskImpl
{
    /// <summary>
    /// Represents the main task of exiting test logic mode.
    /// </summary>
    class ExitTestLogicModeMainTask : AbstractMainTask
    {
        internal ExitTestLogicModeMainTask()
        {
            Initialize();
        }

        /// <summary>
        /// The mode must become edit mode before the change event fires, so that subscribers see
        /// the new mode.
        /// </summary>
        internal override IList<IRmdExecutableTask> GetSubtasks()
        {
            IList<IRmdExecutableTask> taskList = new List<IRmdExecutableTask>();

            #region Add executable tasks. The sequence of that is meaningful, do not change it randomly.

            // Changes the test logic mode to the edit mode.
            taskList.Add(new ChangeTestLogicModeToEditModeSubtask());
            // Fires the event which indicates the RMD mode has changed.
            taskList.Add(new FireRmdModeChangeEventSubtask());

            #endregion Add executable tasks. The sequence of that is meaningful, do not change it randomly.

            return taskList;
        }
    }
}
