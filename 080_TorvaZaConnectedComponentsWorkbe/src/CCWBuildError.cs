using System;

namespace TorvaZa.ConnectedComponentsWorkbench.InfoModelBase
{
    public enum CCWBuildErrorType
    {
        Error,
        Warning,
        Message,
        /// <summary>
        /// The names the build tasks (009) give: input validation and build or compile errors are
        /// errors, build warnings warnings (the values match the error list's categories).
        /// </summary>
        ERROR = Error,
        BuildError = Error,
        BUILD_ERROR = Error,
        COMPILE_ERROR = Error,
        VALIDATION = Error,
        BuildWarning = Warning,
        BUILD_WARNING = Warning
    };

    /// <summary>
    /// One row in the error task list. A double click on the row calls OnNavigate, which raises
    /// Navigate.
    /// </summary>
    public class CCWBuildError : ICCWBuildError
    {
        public event EventHandler Navigate;

        /// <summary>
        /// Type of CSS error. E.g Error, Warnings, Messages.
        /// </summary>
        public CCWBuildErrorType Type { get; set; }

        /// <summary>
        /// Description for the error to display in error tasklist.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Error resource path. To locate the error document in the tree view.
        /// </summary>
        public string ErrorPath { get; set; }

        /// <summary>
        /// The feature category that generates the error to locate the errors in Intelli-sense data store.
        /// </summary>
        public Guid FeatureCategory { get; set; }

        /// <summary>
        /// The name of the document or file in which the error occured.
        /// The value cannot be null even if the Navigate is defined.
        /// </summary>
        public string Document { get; set; }

        /// <summary>
        /// On Navigate is fired when the user double clicks the error row
        /// in the task list. 
        /// </summary>
        public virtual void OnNavigate()
        {
            // A null check is needed because no handler may be attached; without it, raising the
            // event would throw.
            if (Navigate != null)
                Navigate(this, new EventArgs());
        }
    }
}
