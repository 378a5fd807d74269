/*
 * Maps a TaskTypes value to its main task, and wraps each one in RmdExecutableTaskDecorator so
 * that every result is used through IRmdExecutableTask. A new main task and a new wrapper are
 * built on every call, so instances are never shared between callers.
 */
using SELDALOR.RunModeDownload.TaskImpl;

namespace SELDALOR.RunModeDownload
{
    /// <summary>
    /// 根据任务需要返回不同的“可执行任务包装对象”
    /// </summary>
    static class RmdExecutableTaskFactory
    {
        /// <summary>
        /// 根据特定的TaskType类型构造相应的“可执行任务包装类对象”
        /// </summary>
        /// <param name="type">指定的任务类型</param>
        /// <returns>返回“可执行任务包装类对象”</returns>
        internal static IRmdExecutableTask GetExecutableTask(TaskTypes type)
        {
            if (TaskTypes.EnterRmdMode == type)
            {
                return new RmdExecutableTaskDecorator(new EnterRmdModeMainTask());
            }
            if (TaskTypes.ExitRmdMode == type)
            {
                return new RmdExecutableTaskDecorator(new ExitRmdModeMainTask());
            }
            if (TaskTypes.EnterTestLogic == type)
            {
                return new RmdExecutableTaskDecorator(new EnterTestLogicMainTask());
            }
            if (TaskTypes.ExitTestLogic == type)
            {
                return new RmdExecutableTaskDecorator(new ExitTestLogicModeMainTask());
            }
            if (TaskTypes.CleanRmdMode == type)
            {
                return new RmdExecutableTaskDecorator(new CleanRmdModeMainTask());
            }
            if (TaskTypes.DownloadAction == type)
            {
                return new RmdExecutableTaskDecorator(new DownloadActionMainTask());
            }
            // Any TaskTypes value without a branch above returns null, so callers must check the
            // result before calling Execute.
            return null;
        }
    }
}
