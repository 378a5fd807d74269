// Stand-in for the shell's automation project (EnvDTE.Project) of a workbench project: the view that
// AcfSolution.FindProject hands back, over the in-memory project. The shell itself is a host that can't be had.
namespace ZalveLia.Acf.Core.Authoring
{
    using System;

    /// <summary>The automation project of a solution's project: its name, its file and its dirty state.</summary>
    public class AcfDteProject : EnvDTE.Project
    {
        private readonly IAcfProject project;

        public AcfDteProject(IAcfProject project)
        {
            this.project = project;
        }

        public string Name
        {
            get { return project.Name; }
            set { throw new NotSupportedException(); }
        }

        public string FileName
        {
            get { return project.CamProject.Document.Moniker; }
        }

        public string FullName
        {
            get { return FileName; }
        }

        public string UniqueName
        {
            get { return FileName; }
        }

        /// <summary>Dirty while the controller project's document holds unsaved changes.</summary>
        public bool IsDirty
        {
            get { return project.CamProject.Document.IsDirty; }
            set { throw new NotSupportedException(); }
        }

        public bool Saved
        {
            get { return !IsDirty; }
            set { throw new NotSupportedException(); }
        }

        public object Object
        {
            get { return project; }
        }

        // The shell's automation model (items, properties, code model, extenders) is not here.
        public EnvDTE.Projects Collection { get { throw new NotSupportedException(); } }
        public EnvDTE.DTE DTE { get { throw new NotSupportedException(); } }
        public string Kind { get { throw new NotSupportedException(); } }
        public EnvDTE.ProjectItems ProjectItems { get { throw new NotSupportedException(); } }
        public EnvDTE.Properties Properties { get { throw new NotSupportedException(); } }
        public object ExtenderNames { get { throw new NotSupportedException(); } }
        public string ExtenderCATID { get { throw new NotSupportedException(); } }
        public EnvDTE.ConfigurationManager ConfigurationManager { get { throw new NotSupportedException(); } }
        public EnvDTE.Globals Globals { get { throw new NotSupportedException(); } }
        public EnvDTE.ProjectItem ParentProjectItem { get { throw new NotSupportedException(); } }
        public EnvDTE.CodeModel CodeModel { get { throw new NotSupportedException(); } }
        public object get_Extender(string ExtenderName) { throw new NotSupportedException(); }
        public void SaveAs(string NewFileName) { throw new NotSupportedException(); }
        public void Save(string FileName = "") { throw new NotSupportedException(); }
        public void Delete() { throw new NotSupportedException(); }
    }
}
