/*
 * Builds a main task whose Execute runs ChangeRmdModeToNoneSubtask and then
 * FireRmdModeChangeEventSubtask, in that order.
 */
using System.Collections.Generic;

namespace SELDALOR.RunModeDownload.TaskImpl
{
    internal class ExitRmdModeMainTask : AbstractMainTask
    {
        internal ExitRmdModeMainTask()
        {
            // Fills the subtask list; without this call Execute would run nothing.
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
