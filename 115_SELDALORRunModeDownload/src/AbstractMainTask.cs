/*
 * Runs a fixed list of subtasks as one task: the subclass supplies the list through GetSubtasks,
 * and Execute runs each one in list order.
 */
using System.Collections.Generic;

namespace SELDALOR.RunModeDownload
{
    internal abstract class AbstractMainTask : IRmdExecutableTask
    {
        private readonly List<IRmdExecutableTask> _subtasks = new List<IRmdExecutableTask>();

        internal AbstractMainTask()
        {
        }

        /// <summary>
        /// A subclass must call this before Execute, or the list stays empty and Execute does
        /// nothing; a null list from GetSubtasks is skipped.
        /// </summary>
        protected void Initialize()
        {
            var subtasks = GetSubtasks();
            if (subtasks != null)
            {
                _subtasks.AddRange(subtasks);
            }
        }

        internal abstract IList<IRmdExecutableTask> GetSubtasks();

        #region IRmdExecutableTask implementation
        public void Execute()
        {
            foreach (var subtask in _subtasks)
            {
                subtask.Execute();
            }
        }
        #endregion
    }
}
