using System;
using System.Collections.Generic;
using Microsoft.VisualStudio.Shell;

namespace TORLELIX.ModelInterface
{
    /// <summary>
    /// The editor's errors in the Visual Studio Error List.
    /// </summary>
    public interface IErrorTaskService
    {
        List<ErrorTask> ErrorTasks { get; }

        void ShowErrorPane();

        void AddErrorTask(ErrorTask task, bool isShownInVs = true);

        /// <summary>
        /// Clears every entry, or only the editor's own (IErrorTask) entries.
        /// </summary>
        void ClearErrors(bool isAll);

        /// <summary>
        /// Raised when the user navigates to one of the errors.
        /// </summary>
        event EventHandler<EventArgs> ErrorNavigation;
    }
}
