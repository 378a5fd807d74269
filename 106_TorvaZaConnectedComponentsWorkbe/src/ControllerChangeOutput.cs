/*
 * Collects the log of a controller change and sends it to the shell's output pane and status bar
 * through one shared instance. Messages flow through WriteToOutputWindowPane, which counts errors
 * and warnings as they pass. Those counters feed the result line and the final project tally. A
 * run is expected to start with WriteHeaderToOutputWindowPane, which clears the pane and zeroes
 * the counters. It ends with WriteFooterToOutputWindowPane, which logs the saved source project,
 * the log file location and the success and failure counts. Project counts arrive through
 * SetProjectCount and the source path through SetSourceProjectPath, both before the footer runs.
 */
using TorvaZa.ConnectedComponentsWorkbench.CCWSingletons;
using TorvaZa.ConnectedComponentsWorkbench.CCWUtilities;
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
using System;
using System.Collections.Generic;
using System.IO;
using SELDALOR.Micro800.Globalization;

namespace TorvaZa.ConnectedComponentsWorkbench.ControllerChange
{
    enum Status
    {
        Warning,
        Error,
        Information
    }

    public class ControllerChangeOutput
    {
        /// <summary>
        /// Wraps the source project path in double quotes when it is logged.
        /// </summary>
        const string quote = "\"";
        /// <summary>
        /// The project tallies are supplied by SetProjectCount and reported only in SaveOutputData,
        /// while ErrorCount and WarningCount are accumulated by WriteToOutputWindowPane.
        /// </summary>
        private int ProjectSuccessCount { get; set; }
        private int ProjectFailedCount{ get; set; }
        private int WarningCount { get; set; }
        private int ErrorCount { get; set; }
        /// <summary>
        /// Set by SetSourceProjectPath; LogSourceProjectSaveMessage may replace a folder path here
        /// with the first solution file found inside it.
        /// </summary>
        private string SourceProjectPath { get; set; }

        /// <summary>
        /// The static constructor creates the only instance, so every caller shares the same
        /// counters until the next header resets them.
        /// </summary>
        static ControllerChangeOutput()
        {
            Instance = new ControllerChangeOutput();
        }     
        
        public static ControllerChangeOutput Instance
        {
            get;
            private set;
        }

        public void WriteHeaderToOutputWindowPane(string ProjectName)
        {
            // Counters are zeroed here so that errors or warnings from an earlier run do not leak
            // into this project's result.
            ResetCount();
            List<OutputMessage> messageTypes = new List<OutputMessage>();
            messageTypes.Add(new OutputMessage(String.Format(PresentationAndUIRes.ControllerChangeLogNewProjectName, ProjectName) + Environment.NewLine,
                 MessageType.Information));

            // clearWindow is true only here, so the header starts a fresh pane and every later
            // write appends to it.
            WriteToOutputWindowPane(messageTypes, true, String.Empty);
        }

        public void OutputConversionResult()
        {
            List<OutputMessage> messageTypes = new List<OutputMessage>();
            // Reports the totals counted since the last header, which cover only messages that
            // went through WriteToOutputWindowPane.
            messageTypes.Add(new OutputMessage(Environment.NewLine + 
                                    String.Format(PresentationAndUIRes.ControllerChangeLogImportResult, ErrorCount, WarningCount) + Environment.NewLine, 
                                    MessageType.Information));

            WriteToOutputWindowPane(messageTypes, false, String.Empty);
        }

        public void WriteFooterToOutputWindowPane()
        {
            List<OutputMessage> messageTypes = new List<OutputMessage>();
            messageTypes.Add(new OutputMessage(Environment.NewLine + PresentationAndUIRes.ControllerChangeLogEndOfConversionMessage + Environment.NewLine, MessageType.Information));

            WriteToOutputWindowPane(messageTypes, false, String.Empty);

            // Order matters here: the source-save message comes before SaveOutputData, whose final
            // write is the one that carries the log file path.
            LogSourceProjectSaveMessage();
            SaveOutputData();

            // The status bar gets the success text whatever the error count is.
            WriteToStatusBar(PresentationAndUIRes.ControllerChangeLogSuccessStatus);
        }

        public void WriteToStatusBar(String Message)
        {
            ICCWShellUtilities shellUtils = GetShellUtilities();

            if (shellUtils != null)
            {
                shellUtils.WriteToStatusBar(Message);
            }
        }

        public void SetSourceProjectPath(String ProjectPath)
        {
            SourceProjectPath = ProjectPath;
        }

        /// <summary>
        /// Adjusts the caller's tallies when any error was logged. For example, 3 succeeded and 0
        /// failed with ErrorCount 2 becomes 2 succeeded and 1 failed. Exactly one project is moved,
        /// however many errors there were.
        /// </summary>
        public void SetProjectCount(int ProjectSuccessCount, int ProjectFailedCount)
        {
            this.ProjectSuccessCount = ProjectSuccessCount;
            this.ProjectFailedCount = ProjectFailedCount;

            if (ErrorCount > 0)
            {
                this.ProjectFailedCount++;
                this.ProjectSuccessCount--;
            }              
        }

        public void PopulateWarningList(List<OutputMessage> Warnings)
        {
            WriteToOutputWindowPane(Warnings, false, String.Empty);
        }

        public void WriteToOutputWindowPane(List<OutputMessage> Messages, bool clearWindow, String LogFilePath)
        {
            // If the shell service is unavailable, nothing is written and nothing is counted, so
            // the error and warning totals stay unchanged.
            ICCWShellUtilities shellUtils = GetShellUtilities();

            if (shellUtils != null)
            {
                foreach (OutputMessage message in Messages)
                {
                    // Error, Warning and Note messages get a newline appended in place, which
                    // changes the caller's message objects. Information messages pass through as
                    // built. Only errors and warnings are counted.
                    switch (message.GetMessageType())
                    {
                        case MessageType.Error:
                            ErrorCount++;
                            message.SetMessage(message.GetMessage() + Environment.NewLine);
                            break;

                        case MessageType.Warning:
                            WarningCount++;
                            message.SetMessage(message.GetMessage() + Environment.NewLine);
                            break;
                        case MessageType.Note:
                            message.SetMessage(message.GetMessage() + Environment.NewLine);
                            break;
                    }                                    
                }

                // The whole list is sent at once under the conversion label; LogFilePath is
                // non-empty only when called from SaveOutputData.
                shellUtils.GenerateOutput(PresentationAndUIRes.ControllerChangeProjectConversionLabel, Messages, clearWindow, LogFilePath, true);
            }
        }

        private void LogSourceProjectSaveMessage()
        {
            // When the stored path is not an existing file, it is treated as a folder and the
            // first *.ccwsln inside it is used. If none is found, the folder path is logged as it
            // is.
            if (!File.Exists(SourceProjectPath))
            {
                string[] files = System.IO.Directory.GetFiles(SourceProjectPath, "*.ccwsln");
                if (files!=null && files.Length > 0)
                {
                    SourceProjectPath = files[0];
                }
            }

            List<OutputMessage> messageTypes = new List<OutputMessage>();
            messageTypes.Add(new OutputMessage(Environment.NewLine + PresentationAndUIRes.ControllerChangeLogProjectFileSaveMessage + Environment.NewLine + quote + SourceProjectPath + quote + Environment.NewLine, MessageType.Information));
            WriteToOutputWindowPane(messageTypes, false, String.Empty);
        }

        private void ResetCount()
        {
            ProjectFailedCount = 0;
            ProjectSuccessCount = 0;
            WarningCount = 0;
            ErrorCount = 0;
        }

        /// <summary>
        /// The service is looked up with an "as" cast, so it is null when it is not registered or
        /// is of another type; every caller checks for null.
        /// </summary>
        private ICCWShellUtilities GetShellUtilities()
        {
            return CCWSingleton.Instance.GetServiceProvider(CCWSingleton.Provider_CCWShellUtilities) as ICCWShellUtilities;
        }

        private void SaveOutputData()
        {
            ICCWShellUtilities shellUtils = GetShellUtilities();

            if (shellUtils != null)
            {
                // The log goes two levels above the project folder: with ProjectFolder
                // "C:\W\Sol\Proj", GetParent gives "C:\W\Sol" and its Parent gives "C:\W".
                string ProjectPath = CCWSingleton.Instance.GetCCWBridgeManager().GetValue(CCWBridgeManagerConstants.ProjectFolder) as string;
                DirectoryInfo directoryInfo = System.IO.Directory.GetParent(ProjectPath);
                ProjectPath = directoryInfo.Parent.FullName;

                // The name is the resource log name, a dash, the year, month and day digits, a
                // dash, the hour, minute and second digits, then ".txt". The parts are joined
                // without zero padding, so single-digit values shorten the name.
                ProjectPath = System.IO.Path.Combine(ProjectPath, PresentationAndUIRes.ControllerChangeLogFileName + "-" + System.DateTime.Now.Year + System.DateTime.Now.Month + System.DateTime.Now.Day + "-" + System.DateTime.Now.Hour + System.DateTime.Now.Minute + System.DateTime.Now.Second + ".txt");


                List<OutputMessage> messageTypes = new List<OutputMessage>();
                messageTypes.Add(new OutputMessage(Environment.NewLine + PresentationAndUIRes.ControllerChangeLogFileMessage + Environment.NewLine + ProjectPath, MessageType.Information));
                // The tallies here are the ones set by SetProjectCount, already adjusted for
                // logged errors.
                messageTypes.Add(new OutputMessage(Environment.NewLine + String.Format(PresentationAndUIRes.ControllerChangeLogResultMessage, ProjectSuccessCount, ProjectFailedCount), MessageType.Information));
                messageTypes.Add(new OutputMessage(Environment.NewLine + String.Empty, MessageType.Information));

                // This is the only write in the class that passes a log file path to
                // GenerateOutput.
                WriteToOutputWindowPane(messageTypes, false, ProjectPath);
            }
        }
    }
}
