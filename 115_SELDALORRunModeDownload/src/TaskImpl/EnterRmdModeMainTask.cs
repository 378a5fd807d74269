using System.Collections.Generic;

namespace SELDALOR.RunModeDownload.TaskImpl
{
    /// <summary>
    /// Represents the main task of entering run mode download mode.
    /// </summary>
    class EnterRmdModeMainTask : AbstractMainTask
    {
        internal EnterRmdModeMainTask()
        {
            Initialize();
        }

        /// <summary>
        /// The mode is switched before the change event fires, and only after that is the LCD
        /// variable window closed.
        /// </summary>
        internal override IList<IRmdExecutableTask> GetSubtasks()
        {
            IList<IRmdExecutableTask> taskList = new List<IRmdExecutableTask>();

            #region Add executable tasks. The sequence of that is meaningful, do not change it randomly.

            // Changes RMD to the in-process mode.
            taskList.Add(new ChangeRmdModeToInProcessSubtask());
            // Fires the event which indicates the RMD mode has changed.
            taskList.Add(new FireRmdModeChangeEventSubtask());

            // Closes the LCD device variable window, if it is open.
            taskList.Add(new CloseToolWindowSubTask());

            #endregion

            return taskList;
        }
    }
}
