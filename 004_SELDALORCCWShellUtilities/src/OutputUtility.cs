/*
 * Writes each message to the named output pane and, for non-verbose messages when requested, to
 * the error list, then saves output data to the log path if one is given.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using Microsoft.VisualStudio.Shell.Interop;
using TorvaZa.ConnectedComponentsWorkbench.CCWUtilities;

namespace SELDALOR.CCWShellUtilities
{
    public static class OutputUtility
    {
        public static void GenerateOutput(string OutputPaneTitle, List<OutputMessage> Messages, bool ClearOutputPane, string LogFilePath, bool errorListShown)
        {
            foreach (var message in Messages)
            {
                OutputWindowUtility.Show(OutputPaneTitle, message, ClearOutputPane);
                // Only the first message may clear the pane, so later messages append to it
                // instead of wiping earlier ones.
                ClearOutputPane = false;
                if (message.GetMessageType() != MessageType.Verbose )
                {
                    if (errorListShown == true)
                    {
                        ErrorListOutputUtility.Show(message); 
                    }
                }
            }

            // An empty path skips saving.
            if (LogFilePath != string.Empty)
            {
                FileOutputUtility.SaveOutputData(LogFilePath);
            } 
        }

        public static void WriteToStatusBar(string Message)
        {
            CCWShellUtilities.Instance.OutputToStatusBar(Message);
        }
    }
}
