/*
 * Main task that clears RMD mode. The constructor calls the inherited Initialize, and GetSubtasks
 * returns a new list on each call with the mode-reset subtask placed ahead of the event-firing
 * subtask.
 */
using System.Collections.Generic;


namespace SELDALOR.RunModeDownload.TaskImpl
{
    internal class CleanRmdModeMainTask : AbstractMainTask
    {
        internal CleanRmdModeMainTask()
        {
            Initialize();
        }

        internal override IList<IRmdExecutableTask> GetSubtasks()
        {
            IList<IRmdExecutableTask> subtasks = new List<IRmdExecutableTask>();
            subtasks.Add(new ChangeRmdModeToNoneSubtask());
            subtasks.Add(new FireRmdModeChangeEventSubtask());
            return subtasks;
        }

    }
}
