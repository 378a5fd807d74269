/*
 * Progress event data: a completion percentage, the current step's text, a caller token, and the
 * first line of the step text as the top-level task.
 */
using System;

namespace BRIROTO.BasicObjects
{
    public class ProgressUpdateInfo : EventArgs
    {
        public double PercentDone { get; set; }
        public string CurrentTask { get; set; }
        public object UserToken { get; set; }
        public string TopLevelTask { get; set; }

        public ProgressUpdateInfo() { }

        public ProgressUpdateInfo(string currentTask, double percentDone, object userToken)
        {
            CurrentTask = currentTask;
            PercentDone = percentDone;
            UserToken = userToken;
            // currentTask must not be null. The search starts at index 1, so a leading newline is
            // not a split point. For example, "Load\r\nStep 2" gives "Load", and text without a
            // later newline is used whole.
            var index = currentTask.Length > 0 ? currentTask.IndexOf(Environment.NewLine,1) : -1;
            if(index>=0)
                TopLevelTask = currentTask.Substring(0,index);
            else
                TopLevelTask = currentTask;
        }
    }
}
