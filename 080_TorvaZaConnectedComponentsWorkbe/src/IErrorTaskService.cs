using System;
using System.Windows.Forms; 

namespace TorvaZa.ConnectedComponentsWorkbench.InfoModelBase
{
    /// <summary>
    /// Provides the access for working with the ErrorTask in VS error window
    /// </summary>
    public interface IErrorTaskService
    {
        /// <summary>
        /// Clear all tasks from the list.
        /// </summary>
        void Clear();

        /// <summary>
        /// Clear all the tasks from the feature belongs to catId from the list
        /// </summary>
        /// <param name="catId">feature category</param>
        void ClearByFeature(Guid catId); 

        /// <summary>
        /// Add a task to the list
        /// </summary>
        /// <param name="task">the task to add</param>
        /// <returns>index of the added task</returns>
        int AddErrorTask(CCWBuildError task); 
    }
}
