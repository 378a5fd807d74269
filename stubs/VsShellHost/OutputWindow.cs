// Stand-in for the Visual Studio shell's output window (SVsOutputWindow): panes created and found by their GUID,
// each keeping the text written to it, so a part that writes to the build pane runs here.
using System;
using System.Collections.Generic;
using System.Text;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;

namespace VsShellHost
{
    public class OutputWindow : IVsOutputWindow
    {
        private readonly Dictionary<Guid, OutputWindowPane> panes = new Dictionary<Guid, OutputWindowPane>();

        public int GetPane(ref Guid rguidPane, out IVsOutputWindowPane ppPane)
        {
            OutputWindowPane pane;
            panes.TryGetValue(rguidPane, out pane);
            ppPane = pane;
            return pane == null ? VSConstants.E_FAIL : VSConstants.S_OK;
        }

        public int CreatePane(ref Guid rguidPane, string pszPaneName, int fInitVisible, int fClearWithSolution)
        {
            panes[rguidPane] = new OutputWindowPane(pszPaneName);
            return VSConstants.S_OK;
        }

        public int DeletePane(ref Guid rguidPane)
        {
            return panes.Remove(rguidPane) ? VSConstants.S_OK : VSConstants.E_FAIL;
        }
    }

    public class OutputWindowPane : IVsOutputWindowPane
    {
        private readonly StringBuilder text = new StringBuilder();
        private string name;

        public OutputWindowPane(string name)
        {
            this.name = name;
        }

        public int OutputString(string pszOutputString)
        {
            text.Append(pszOutputString);
            return VSConstants.S_OK;
        }

        public int Activate() { return VSConstants.S_OK; }

        public int Hide() { return VSConstants.S_OK; }

        public int Clear()
        {
            text.Clear();
            return VSConstants.S_OK;
        }

        public int FlushToTaskList() { return VSConstants.S_OK; }

        /// <summary>
        /// Writes only the text; the shell's pane also adds a task list item, which never happens
        /// here.
        /// </summary>
        public int OutputTaskItemString(string pszOutputString, VSTASKPRIORITY nPriority, VSTASKCATEGORY nCategory, string pszSubcategory, int nBitmap, string pszFilename, uint nLineNum, string pszTaskItemText)
        {
            return OutputString(pszOutputString);
        }

        public int OutputTaskItemStringEx(string pszOutputString, VSTASKPRIORITY nPriority, VSTASKCATEGORY nCategory, string pszSubcategory, int nBitmap, string pszFilename, uint nLineNum, string pszTaskItemText, string pszLookupKwd)
        {
            return OutputString(pszOutputString);
        }

        public int GetName(ref string pbstrPaneName)
        {
            pbstrPaneName = name;
            return VSConstants.S_OK;
        }

        public int SetName(string pszPaneName)
        {
            name = pszPaneName;
            return VSConstants.S_OK;
        }

        public int OutputStringThreadSafe(string pszOutputString)
        {
            return OutputString(pszOutputString);
        }
    }
}
