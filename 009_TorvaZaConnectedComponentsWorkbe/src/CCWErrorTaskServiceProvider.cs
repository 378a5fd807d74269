/*
 * Puts CCWBuildError objects into the Visual Studio error list and routes navigation back to them.
 * AddErrorTask wraps each error in a CCWErrorTask that keeps the error and its feature category.
 * ClearByFeature uses that category to remove only one feature's tasks. When the user navigates
 * from a task, OnErrorNavigation raises NavigationEvent and then lets the error navigate itself.
 * The ErrorListProvider made in the constructor is the one store that all these calls share.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.Shell;

using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;

namespace TorvaZa.ConnectedComponentsWorkbench.BuildTask
{
    public class CCWErrorTask : ErrorTask
    {
        /// <summary>
        /// ClearByFeature compares this value with its argument to pick the tasks to remove.
        /// </summary>
        public Guid FeatureCategory;
        /// <summary>
        /// OnErrorNavigation reads this back to reach the original error.
        /// </summary>
        public CCWBuildError error;
    }

    public class ErrorNavigationEventArgs : EventArgs
    {
        public CCWBuildError Error;

        public ErrorNavigationEventArgs(CCWBuildError error)
        {
            this.Error = error;
        }
    }

    public class CCWErrorTaskServiceProvider : IErrorTaskService
    {
        public event ErrorNavigationEventHandler NavigationEvent;

        private ErrorListProvider taskProvider;

        public CCWErrorTaskServiceProvider(ServiceProvider sp)
        {
            taskProvider = new ErrorListProvider(sp);
        }

        #region IErrorTaskService Members

        public int AddErrorTask(CCWBuildError error)
        {
            CCWErrorTask task = new CCWErrorTask();
            task.error = error;
            task.Text = error.Description;
            task.Document = error.Document;
            // Line and column stay 0 because navigation goes through the error object, not a text
            // position.
            task.Line = 0;
            task.Column = 0;
            task.Priority = TaskPriority.Low;
            task.Category = TaskCategory.Misc;
            task.FeatureCategory = error.FeatureCategory;
            task.HierarchyItem = null;
            task.Navigate += OnErrorNavigation;
            // The cast maps by numeric value, so each CCWBuildErrorType value must equal the
            // TaskErrorCategory it should be shown as.
            task.ErrorCategory = (TaskErrorCategory)error.Type;
            // Returns the index that the task collection gives the new entry.
            return taskProvider.Tasks.Add(task);
        }

        public void Clear()
        {
            taskProvider.Tasks.Clear();
        }

        public void ClearByFeature(Guid catId)
        {
            List<ErrorTask> tasksToDelete = new List<ErrorTask>(64);
            if (null != taskProvider)
            {
                foreach (ErrorTask et in taskProvider.Tasks)
                {
                    if (et is CCWErrorTask)
                    {
                        CCWErrorTask task = et as CCWErrorTask;
                        if (task != null && task.FeatureCategory == catId)
                        {
                            tasksToDelete.Add(et);
                        }
                    }
                }

                // Removal is done in a second pass so the task collection is not changed while it
                // is being enumerated. Tasks that are not CCWErrorTask are never removed.
                foreach (ErrorTask delTask in tasksToDelete)
                {
                    taskProvider.Tasks.Remove(delTask);
                }
            }
        }

        #endregion

        #region Private Methods

        private void OnErrorNavigation(object sender, EventArgs args)
        {
            CCWErrorTask error = sender as CCWErrorTask;
            // Tasks with no attached error are ignored, so neither the event nor OnNavigate runs
            // for them.
            if (null != error && null != error.error)
            {
                if (null != NavigationEvent)
                {
                    // Subscribers get the event before the error runs its own OnNavigate.
                    NavigationEvent(this, new ErrorNavigationEventArgs(error.error));
                }
                error.error.OnNavigate();
            }
        }

        #endregion
    }
}
