// Stand-in for the Visual Studio shell's automation output window (DTE2.ToolWindows.OutputWindow): panes added and
// found by name, each keeping the text written to it, so a part that writes its messages through the DTE runs here
// and a caller can read them back. The window frame only takes Activate; the other automation members, which
// nothing here calls, are not supported.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using EnvDTE;

namespace VsShellHost
{
    public class DteToolWindows : EnvDTE80.ToolWindows
    {
        public DteOutputWindow DteOutputWindow { get; } = new DteOutputWindow();
        public EnvDTE.OutputWindow OutputWindow { get { return DteOutputWindow; } }
        public object GetToolWindow(string Name) { throw new NotSupportedException(); }
        public CommandWindow CommandWindow { get { throw new NotSupportedException(); } }
        public DTE DTE { get { throw new NotSupportedException(); } }
        public EnvDTE80.ErrorList ErrorList { get { throw new NotSupportedException(); } }
        public UIHierarchy SolutionExplorer { get { throw new NotSupportedException(); } }
        public TaskList TaskList { get { throw new NotSupportedException(); } }
        public ToolBox ToolBox { get { throw new NotSupportedException(); } }
    }

    public class DteOutputWindow : EnvDTE.OutputWindow, OutputWindowPanes
    {
        private readonly List<DteOutputWindowPane> panes = new List<DteOutputWindowPane>();

        public EnvDTE.OutputWindowPane ActivePane { get; private set; }
        public DTE DTE { get { throw new NotSupportedException(); } }
        public OutputWindowPanes OutputWindowPanes { get { return this; } }
        public Window Parent { get; } = new DteWindow();
        EnvDTE.OutputWindow OutputWindowPanes.Parent { get { return this; } }
        public int Count { get { return panes.Count; } }

        public EnvDTE.OutputWindowPane Add(string Name)
        {
            var pane = new DteOutputWindowPane(Name, this);
            panes.Add(pane);
            return pane;
        }

        /// <summary>The pane of that name (or 1-based index); an unknown name throws ArgumentException as in the shell.</summary>
        public EnvDTE.OutputWindowPane Item(object index)
        {
            DteOutputWindowPane pane = index is int ? panes.ElementAtOrDefault((int)index - 1) : panes.FirstOrDefault(p => p.Name == (string)index);
            if (pane == null)
            {
                throw new ArgumentException("No output pane " + index);
            }
            return pane;
        }

        public IEnumerator GetEnumerator() { return panes.GetEnumerator(); }

        internal void SetActive(EnvDTE.OutputWindowPane pane) { ActivePane = pane; }
    }

    public class DteOutputWindowPane : EnvDTE.OutputWindowPane
    {
        private readonly StringBuilder text = new StringBuilder();
        private readonly DteOutputWindow window;

        public DteOutputWindowPane(string name, DteOutputWindow window)
        {
            Name = name;
            this.window = window;
        }

        public string Name { get; }
        /// <summary>All that was written since the pane was last cleared.</summary>
        public string Text { get { return text.ToString(); } }
        public void Activate() { window.SetActive(this); }
        public void Clear() { text.Clear(); }
        public void OutputString(string Text) { text.Append(Text); }
        public void ForceItemsToTaskList() { throw new NotSupportedException(); }
        /// <summary>
        /// Throws here, while the shell's pane writes the text and adds a task list item.
        /// </summary>
        public void OutputTaskItemString(string Text, vsTaskPriority Priority, string SubCategory, vsTaskIcon Icon, string FileName, int Line, string Description, bool Force) { throw new NotSupportedException(); }
        public OutputWindowPanes Collection { get { return window; } }
        public DTE DTE { get { throw new NotSupportedException(); } }
        public string Guid { get { throw new NotSupportedException(); } }
        /// <summary>
        /// Throws here, while the shell gives the pane's contents as a text document; read Text
        /// instead.
        /// </summary>
        public TextDocument TextDocument { get { throw new NotSupportedException(); } }
    }

    /// <summary>The tool window frame: activating it shows it.</summary>
    public class DteWindow : Window
    {
        /// <summary>
        /// Only marks the frame shown; the shell's Activate also gives it focus.
        /// </summary>
        public void Activate() { Visible = true; }
        public bool Visible { get; set; }
        public void Attach(IntPtr lWindowHandle) { throw new NotSupportedException(); }
        public void Close(vsSaveChanges SaveChanges) { throw new NotSupportedException(); }
        public void Detach() { throw new NotSupportedException(); }
        public void SetFocus() { throw new NotSupportedException(); }
        public void SetKind(vsWindowType eKind) { throw new NotSupportedException(); }
        public void SetSelectionContainer(ref object[] Objects) { throw new NotSupportedException(); }
        public void SetTabPicture(object Picture) { throw new NotSupportedException(); }
        public bool AutoHides { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        public string Caption { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        public EnvDTE.Windows Collection { get { throw new NotSupportedException(); } }
        public ContextAttributes ContextAttributes { get { throw new NotSupportedException(); } }
        public Document Document { get { throw new NotSupportedException(); } }
        public object get_DocumentData(string bstrWhichData) { throw new NotSupportedException(); }
        public DTE DTE { get { throw new NotSupportedException(); } }
        public int Height { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        public IntPtr HWnd { get { throw new NotSupportedException(); } }
        public bool IsFloating { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        public string Kind { get { throw new NotSupportedException(); } }
        public int Left { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        public bool Linkable { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        public Window LinkedWindowFrame { get { throw new NotSupportedException(); } }
        public LinkedWindows LinkedWindows { get { throw new NotSupportedException(); } }
        public object Object { get { throw new NotSupportedException(); } }
        public string ObjectKind { get { throw new NotSupportedException(); } }
        public Project Project { get { throw new NotSupportedException(); } }
        public ProjectItem ProjectItem { get { throw new NotSupportedException(); } }
        public object Selection { get { throw new NotSupportedException(); } }
        public int Top { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        public vsWindowType Type { get { throw new NotSupportedException(); } }
        public int Width { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        public vsWindowState WindowState { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
    }
}
