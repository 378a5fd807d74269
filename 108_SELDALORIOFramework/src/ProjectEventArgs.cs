using System;

namespace SELDALOR.IOFramework
{
    /// <summary>
    /// ProjectEventArgs
    /// </summary>
    public class ProjectEventArgs : EventArgs
    {
        /// <summary>
        /// ProjectEventArgs
        /// </summary>
        /// <param name="projectPath">project path</param>
        public ProjectEventArgs(string projectPath)
        {
            // The path is stored as given, with no check.
            ProjectPath = projectPath;
        }

        /// <summary>
        /// Project path
        /// </summary>
        public string ProjectPath
        {
            get;
            private set;
        }
    }
}
