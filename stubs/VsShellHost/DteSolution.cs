// Stand-in for the Visual Studio shell's solution as its automation model shows it (DTE.Solution): the solution file
// the host opened (Open) until it is closed. The shell's project templates are not here, so AddFromTemplate, like the
// members that nothing here calls, is not supported.
using System;
using System.Collections;
using EnvDTE;

namespace VsShellHost
{
    public class DteSolution : Solution
    {
        /// <summary>The open solution's file; empty when none is open, as in the shell.</summary>
        public string FullName { get; private set; } = string.Empty;
        public bool IsOpen { get { return FullName.Length > 0; } }
        public void Open(string FileName) { FullName = FileName; }
        public void Close(bool SaveFirst) { FullName = string.Empty; }

        public Project AddFromFile(string FileName, bool Exclusive) { throw new NotSupportedException(); }
        public Project AddFromTemplate(string FileName, string Destination, string ProjectName, bool Exclusive) { throw new NotSupportedException(); }
        public void Create(string Destination, string Name) { throw new NotSupportedException(); }
        public ProjectItem FindProjectItem(string FileName) { throw new NotSupportedException(); }
        public IEnumerator GetEnumerator() { throw new NotSupportedException(); }
        public Project Item(object index) { throw new NotSupportedException(); }
        public string ProjectItemsTemplatePath(string ProjectKind) { throw new NotSupportedException(); }
        public void Remove(Project proj) { throw new NotSupportedException(); }
        public void SaveAs(string FileName) { throw new NotSupportedException(); }
        public AddIns AddIns { get { throw new NotSupportedException(); } }
        public int Count { get { throw new NotSupportedException(); } }
        public DTE DTE { get { throw new NotSupportedException(); } }
        public object get_Extender(string ExtenderName) { throw new NotSupportedException(); }
        public string ExtenderCATID { get { throw new NotSupportedException(); } }
        public object ExtenderNames { get { throw new NotSupportedException(); } }
        public string FileName { get { throw new NotSupportedException(); } }
        public Globals Globals { get { throw new NotSupportedException(); } }
        public bool IsDirty { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        public DTE Parent { get { throw new NotSupportedException(); } }
        public Projects Projects { get { throw new NotSupportedException(); } }
        public Properties Properties { get { throw new NotSupportedException(); } }
        public bool Saved { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        public SolutionBuild SolutionBuild { get { throw new NotSupportedException(); } }
        public string get_TemplatePath(string ProjectType) { throw new NotSupportedException(); }
    }
}
