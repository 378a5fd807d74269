// Stand-in for the ZalveLia workbench solution model and shell helpers (namespaces ZalveLia.Acf.Core.Authoring,
// .VsxBase.Hierarchy, .VsxBase.Shell, .VsxBase.Utility, .DebugEngine, .DeviceManagement): solution, projects,
// documents, tree selection and debugger/online state, kept in memory. The real framework is a host that can't
// be had.
namespace ZalveLia.Acf.Core.Authoring
{
    using System;
    using System.Collections.Generic;
    using ZalveLia.Acf;

    public interface IAcfDocument
    {
        string Moniker { get; }

        bool IsDirty { get; }

        /// <summary>Raised before the document is written, with the file it goes to.</summary>
        event EventHandler<AcfDocumentSavingEventArgs> DocumentSaving;

        /// <summary>Raised once the document is written.</summary>
        event EventHandler<AcfDocumentSavedEventArgs> DocumentSaved;
    }

    public interface IAcfCamProject : IAcfElement
    {
        IAcfDocument Document { get; }

        ZalveLia.Acf.Fieldbus.Monitor.IAcfOnlineSessionManager OnlineSessionManager { get; }
    }

    public interface IAcfProject
    {
        string Name { get; }

        IAcfCamProject CamProject { get; }

        IAcfTreeNode FindTreeNode(object element);

        /// <summary>The folder of the project's document.</summary>
        string ProjectFolder { get; }

        /// <summary>The project's file (its document's moniker).</summary>
        string ProjectFile { get; }

        /// <summary>The project's hierarchy in the shell.</summary>
        object Hierarchy { get; }

        /// <summary>The data that the package keeps with the project.</summary>
        IAcfProjectExtension GetModuleExtension(Guid package);
    }

    /// <summary>The shell's solution service; the GUID names it to the shell's service lookup (Mono gives none to a type without one).</summary>
    [System.Runtime.InteropServices.Guid("e8676e06-6f97-4690-a010-1d7c1278b793")]
    public interface IAcfSolution
    {
        string FullName { get; }

        IList<IAcfProject> Projects { get; }
    }

    public interface IAcfTreeNode
    {
        IAcfTreeNode Parent { get; }

        IAcfSelection Selection { get; }

        System.Collections.ObjectModel.ReadOnlyCollection<IAcfTreeNode> Nodes { get; }

        /// <summary>Takes a child node out of the tree.</summary>
        void RemoveChild(IAcfTreeNode child);

        /// <summary>Redraws the node's children in the shell's tree.</summary>
        void RefreshChildren();

        string UniqueId { get; }

        string Caption { get; }

        IAcfTreeNodeFactory GetFactory(Guid nodeType);

        IAcfTreeNodeType NodeType { get; }

        string Path { get; }

        uint ItemId { get; }

        object Hierarchy { get; }

        void Refresh();
    }

    public interface IAcfSelection
    {
        IAcfProject Project { get; }

        IAcfTreeNode Node { get; }

        IAcfCamProject CamProject { get; }

        /// <summary>The document of the node's project.</summary>
        IAcfDocument Library { get; }

        object Tag { get; }
    }

    /// <summary>A solution file with its projects.</summary>
    public class AcfSolution : IAcfSolution
    {
        public AcfSolution(string fullName)
        {
            FullName = fullName;
            Projects = new List<IAcfProject>();
        }

        public string FullName { get; private set; }

        public IList<IAcfProject> Projects { get; private set; }

        /// <summary>The automation project of the solution's project whose controller project is the element, or null.</summary>
        public EnvDTE.Project FindProject(IAcfElement element)
        {
            foreach (IAcfProject project in Projects)
            {
                if (ReferenceEquals(project.CamProject, element))
                {
                    return new AcfDteProject(project);
                }
            }
            return null;
        }
    }

    /// <summary>A project of the solution, wrapping the controller project (its configurations), with its tree.</summary>
    public class AcfProject : IAcfProject
    {
        private readonly AcfTreeNode rootNode;
        private readonly Dictionary<Guid, AcfProjectExtension> extensions = new Dictionary<Guid, AcfProjectExtension>();

        public AcfProject(IAcfCamProject camProject)
        {
            CamProject = camProject;
            rootNode = new AcfTreeNode();
            rootNode.Name = camProject.Name;
            rootNode.Attach(this, null, camProject);
        }

        public IAcfCamProject CamProject { get; private set; }

        public string Name
        {
            get { return CamProject.Name; }
        }

        /// <summary>The tree node that shows the element (the project node for the controller project), or null.</summary>
        public IAcfTreeNode FindTreeNode(object element)
        {
            return rootNode.Find(element);
        }

        public string ProjectFolder
        {
            get { return System.IO.Path.GetDirectoryName(CamProject.Document.Moniker); }
        }

        public string ProjectFile
        {
            get { return CamProject.Document.Moniker; }
        }

        /// <summary>The project node's hierarchy.</summary>
        public object Hierarchy
        {
            get { return rootNode.Hierarchy; }
        }

        public IAcfProjectExtension GetModuleExtension(Guid package)
        {
            AcfProjectExtension extension;
            if (!extensions.TryGetValue(package, out extension))
            {
                extensions[package] = extension = new AcfProjectExtension();
            }
            return extension;
        }
    }

    /// <summary>A controller project stored in one document; it holds configurations. Its service provider side, which nothing here calls, is not supported.</summary>
    public class AcfCamProject : AcfElement, IAcfCamProject, IAcfDocument, IAcfServiceProviderElement
    {
        public AcfCamProject(string name, string moniker) : base(name)
        {
            Moniker = moniker;
            OnlineSessionManager = new ZalveLia.Acf.DeviceManagement.AcfOnlineSessionManager();
            ZalveLia.Acf.VsxBase.Utility.Utilities.Register(this);
        }

        public string Moniker { get; private set; }

        public bool IsDirty { get; set; }

        public event EventHandler<AcfDocumentSavingEventArgs> DocumentSaving;

        public event EventHandler<AcfDocumentSavedEventArgs> DocumentSaved;

        public IAcfDocument Document
        {
            get { return this; }
        }

        public ZalveLia.Acf.Fieldbus.Monitor.IAcfOnlineSessionManager OnlineSessionManager { get; private set; }

        public object GetService(Type serviceType)
        {
            throw new NotSupportedException();
        }
    }
}

namespace ZalveLia.Acf.DeviceManagement
{
    /// <summary>Online session of a project; set while a download runs.</summary>
    public class AcfOnlineSessionManager : ZalveLia.Acf.Fieldbus.Monitor.IAcfOnlineSessionManager
    {
        public bool IsDownloading { get; set; }
    }
}

namespace ZalveLia.Acf.DebugEngine
{
    public enum AcfDBGMODE
    {
        DBGMODE_Design,
        DBGMODE_Break,
        DBGMODE_Run,
        NoDebug = DBGMODE_Design
    }
}

namespace ZalveLia.Acf.VsxBase.Utility
{
    using ZalveLia.Acf.DebugEngine;

    /// <summary>Follows the workbench debugger; design mode until a debug session starts.</summary>
    public class DebuggerListener
    {
        private static readonly DebuggerListener instance = new DebuggerListener();

        public static DebuggerListener Instance
        {
            get { return instance; }
        }

        public AcfDBGMODE DebugMode { get; set; }
    }
}

namespace ZalveLia.Acf.VsxBase.Shell
{
    using System.Collections.Generic;
    using ZalveLia.Acf.Core.Authoring;

    /// <summary>The nodes selected in the solution tree, and the same grouped by project.</summary>
    public class AcfMultiSelection
    {
        public AcfMultiSelection()
        {
            NewHierarchy = new List<IAcfSelection>();
            SelectionByProject = new Dictionary<IAcfCamProject, IList<IAcfSelection>>();
        }

        public IList<IAcfSelection> NewHierarchy { get; private set; }

        public IDictionary<IAcfCamProject, IList<IAcfSelection>> SelectionByProject { get; private set; }
    }
}

namespace ZalveLia.Acf.VsxBase.Hierarchy
{
    using ZalveLia.Acf.VsxBase.Shell;

    /// <summary>Follows the solution tree's selection.</summary>
    public static class SelectionNodeListener
    {
        private static AcfMultiSelection currentSelection = new AcfMultiSelection();

        public static AcfMultiSelection CurrentSelection
        {
            get { return currentSelection; }
            set { currentSelection = value; }
        }
    }
}
