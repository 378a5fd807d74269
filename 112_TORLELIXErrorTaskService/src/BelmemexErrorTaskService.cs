/*
 * Keeps a local list of error tasks and can mirror each one into a Visual Studio error list
 * provider created at construction. Added tasks have their Navigate event forwarded through
 * ErrorNavigation. Clearing always empties the local list, then empties the provider's list either
 * fully or only of IErrorTask items.
 */
using Microsoft.VisualStudio.Shell;
using TORLELIX.ModelInterface;
using TORLELIX.Utility;
using System;
using System.Collections.Generic;

namespace TORLELIX.ErrorTaskService
{
    public class BelmemexErrorTaskService : IErrorTaskService
    {
        /// <summary>
		/// 错误信息结果集
		/// </summary>
		private readonly List<ErrorTask> errorTasks_ = new List<ErrorTask>();

		public BelmemexErrorTaskService()
		{
			ErrorTaskProvider = new ErrorListProvider(ShellUtils.GetServiceProvider());
		}

        /// <summary>
        /// 错误信息服务
        /// </summary>
        private ErrorListProvider ErrorTaskProvider { get; set; }

        public List<ErrorTask> ErrorTasks
        {
            get
            {
                return errorTasks_;
            }
        }

        public void ShowErrorPane()
        {
            ErrorTaskProvider.BringToFront();
        }

        /// <summary>
		/// 将错误信息输出到错误列表
		/// </summary>
		public void AddErrorTask(ErrorTask task, bool isShownInVs = true)
		{
			if (task == null)
			{
				return;
			}

			task.Navigate += OnErrorNavigating;
			errorTasks_.Add(task);

			// With isShownInVs false the task stays only in the local list, though navigation is
			// still wired up.
			if (isShownInVs)
			{
				ErrorTaskProvider.Tasks.Add(task);
			}
		}

      public void ClearErrors(bool isAll)
      {
          ErrorTasks.Clear();

          // The local list is cleared before this check, so it is emptied even without a provider.
          if (ErrorTaskProvider == null)
          {
              return;
          }

          if (isAll)
          {
              ErrorTaskProvider.Tasks.Clear();
          }
          else
          {
              // Matches are collected first because removing from the provider's task collection
              // while enumerating it would break the loop.
              var tasks = new List<Microsoft.VisualStudio.Shell.TaskListItem>();

              foreach (var item in ErrorTaskProvider.Tasks)
              {
                  var task = item as Microsoft.VisualStudio.Shell.TaskListItem;

                  if (task == null)
                  {
                      continue;
                  }

                  if (item is IErrorTask)
                  {
                      tasks.Add(task);
                  }
              }

              foreach(var task in tasks)
              {
                 ErrorTaskProvider.Tasks.Remove(task);
              }
          }
      }

      public event EventHandler<EventArgs> ErrorNavigation;

        private void OnErrorNavigating(object sender, EventArgs e)
		{
			if (ErrorNavigation != null)
			{
				// The original task stays the sender, but its event arguments are replaced with
				// EventArgs.Empty.
				ErrorNavigation(sender, EventArgs.Empty);
			}
		}
    }
}
