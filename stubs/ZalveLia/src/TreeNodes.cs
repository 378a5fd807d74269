// Stand-in for the ZalveLia workbench solution tree (namespaces ZalveLia.Acf.Core.Authoring, ZalveLia.Acf.ProjectType):
// tree nodes under a project, node types that create them, and the factory that adds a child of a registered type.
// The real framework is a host that can't be had.
namespace ZalveLia.Acf.Core.Authoring
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using ZalveLia.Acf.ProjectType;

    /// <summary>A kind of tree node, known by its GUID.</summary>
    public interface IAcfTreeNodeType : IAcfNodeType
    {
        Guid Guid { get; }

        IAcfTreeNodeCommand GetCommandHandler(System.ComponentModel.Design.CommandID command);
    }

    /// <summary>Adds children of one node type under one node.</summary>
    public interface IAcfTreeNodeFactory
    {
        IAcfTreeNode AddChildNode(IAcfTreeNode insertAfter, object tag);
    }

    /// <summary>What a tree node shows: its project, the element it stands for and the data it was created with.</summary>
    public class AcfSelection : IAcfSelection
    {
        public IAcfProject Project { get; internal set; }

        public IAcfTreeNode Node { get; internal set; }

        public IAcfCamProject CamProject
        {
            get { return Project is IAcfProject ? Project.CamProject : null; }
        }

        public object Element { get; internal set; }

        public IAcfDocument Library
        {
            get { return CamProject == null ? null : CamProject.Document; }
        }

        public object Tag { get; set; }
    }

    /// <summary>A node of the solution tree.</summary>
    public class AcfTreeNode : IAcfTreeNode
    {
        private readonly List<IAcfTreeNode> nodes = new List<IAcfTreeNode>();
        private readonly AcfSelection selection = new AcfSelection();
        private static uint lastItemId;
        private string uniqueId;
        private object creationTag;

        public AcfTreeNode()
        {
            selection.Node = this;
            ItemId = ++lastItemId;
        }

        /// <summary>The node's id in the solution hierarchy.</summary>
        public uint ItemId { get; private set; }

        /// <summary>The shell's hierarchy that shows the node; none in the stand-in.</summary>
        public object Hierarchy { get; set; }

        /// <summary>The type that created the node; null for a project node.</summary>
        public IAcfTreeNodeType NodeType { get; private set; }

        /// <summary>The captions from the project node down to this node, separated by backslashes.</summary>
        public string Path
        {
            get { return Parent == null ? Caption : Parent.Path + "\\" + Caption; }
        }

        /// <summary>The object the property window shows for the node: what the node stands for.</summary>
        public virtual object GetPropertyObject()
        {
            return selection.Element;
        }

        public string Name { get; set; }

        public virtual string Caption
        {
            get { return Name; }
        }

        /// <summary>Redraws the node in the shell's tree; no tree is shown here.</summary>
        public virtual void Refresh()
        {
        }

        /// <summary>Whether the tree's Delete command may remove the node; not unless its type says so.</summary>
        public virtual bool CanDeleteItem()
        {
            return false;
        }

        /// <summary>The tree's Delete command: the node leaves its parent.</summary>
        public virtual void Delete()
        {
            if (Parent != null)
            {
                Parent.RemoveChild(this);
            }
        }

        /// <summary>Called once the tree has opened the node (after its type's double-click); the shell's tree is not here.</summary>
        public virtual void Select()
        {
        }

        /// <summary>The tree's in-place rename hands the new label.</summary>
        public virtual void SetEditLabel(string label)
        {
            Name = label;
        }

        public virtual string GetEditLabel()
        {
            return Caption;
        }

        /// <summary>The node's icon: the index of its type's style among the registered styles.</summary>
        public virtual int ImageIndex
        {
            get { return GetImageIndex(NodeType == null ? Guid.Empty : NodeType.Guid); }
        }

        /// <summary>The index of a registered node style; 0 for a style not registered.</summary>
        public int GetImageIndex(Guid style)
        {
            int index = AcfStyleManager.Registered.IndexOf(style);
            return index < 0 ? 0 : index;
        }

        /// <summary>The order of two sibling nodes in the tree: by caption.</summary>
        public virtual int Compare(IAcfTreeNode node)
        {
            return string.Compare(Caption, node.Caption, StringComparison.CurrentCulture);
        }

        /// <summary>A service of the shell, as the host hands its services in.</summary>
        public object GetService(Type serviceType)
        {
            return ZalveLia.VisualStudio.Util.VsServiceUtils.GetGlobalService(serviceType);
        }

        public virtual string UniqueId
        {
            get { return uniqueId; }
        }

        public void SetUniqueID(string id)
        {
            uniqueId = id;
        }

        public IAcfTreeNode Parent { get; private set; }

        public IAcfSelection Selection
        {
            get { return selection; }
        }

        public System.Collections.ObjectModel.ReadOnlyCollection<IAcfTreeNode> Nodes
        {
            get { return nodes.AsReadOnly(); }
        }

        public void RemoveChild(IAcfTreeNode child)
        {
            nodes.Remove(child);
        }

        /// <summary>Redraws the node's children in the shell's tree; no tree is shown here.</summary>
        public virtual void RefreshChildren()
        {
        }

        /// <summary>The factory for children of the registered node type whose style or class GUID is nodeType; null if none is registered.</summary>
        public IAcfTreeNodeFactory GetFactory(Guid nodeType)
        {
            AcfTreeNodeType type = AcfTreeNodeType.Find(nodeType);
            return type == null ? null : new Factory(this, type);
        }

        /// <summary>Called once the node is in the tree; hands the creation data on as the selection's tag.</summary>
        public virtual void PostInit()
        {
            selection.Tag = creationTag;
        }

        internal void Attach(IAcfProject project, AcfTreeNode parent, object tag)
        {
            Parent = parent;
            selection.Project = project;
            selection.Element = tag;
            creationTag = tag;
        }

        internal IAcfTreeNode Find(object element)
        {
            if (ReferenceEquals(selection.Element, element))
            {
                return this;
            }
            foreach (AcfTreeNode child in nodes.OfType<AcfTreeNode>())
            {
                IAcfTreeNode found = child.Find(element);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        private class Factory : IAcfTreeNodeFactory
        {
            private readonly AcfTreeNode parent;
            private readonly AcfTreeNodeType type;

            public Factory(AcfTreeNode parent, AcfTreeNodeType type)
            {
                this.parent = parent;
                this.type = type;
            }

            public IAcfTreeNode AddChildNode(IAcfTreeNode insertAfter, object tag)
            {
                AcfTreeNode node = type.CreateAcfTreeNode();
                if (node == null)
                {
                    return null;
                }
                node.Attach(parent.selection.Project, parent, tag);
                node.NodeType = type;
                int index = insertAfter == null ? parent.nodes.Count : parent.nodes.IndexOf(insertAfter) + 1;
                parent.nodes.Insert(index, node);
                node.PostInit();
                return node;
            }
        }
    }

    /// <summary>A kind of tree node: creates its nodes. Registered on a package with [AcfTreeNodeType].</summary>
    public abstract class AcfTreeNodeType : IAcfTreeNodeType
    {
        public Guid Guid
        {
            get { return StyleDefault; }
        }

        public abstract AcfTreeNode CreateAcfTreeNode();

        private static readonly AcfTreeNodeTypeService service = new AcfTreeNodeTypeService();

        /// <summary>Raised when a node of this type is double-clicked.</summary>
        public event TreeNodeCommandInvokeHandler OnDoubleClick;

        /// <summary>The host's node type registry.</summary>
        protected AcfTreeNodeTypeService Service
        {
            get { return service; }
        }

        public IAcfTreeNodeCommand GetCommandHandler(System.ComponentModel.Design.CommandID command)
        {
            return AcfTreeNodeTypeService.GetCommandHandler(Guid, command);
        }

        /// <summary>Attaches the type's command handlers; the host calls it once the type is registered.</summary>
        public virtual void InitCommands()
        {
        }

        public virtual Guid ContextMenuGuid
        {
            get { return Guid.Empty; }
        }

        public virtual int ContextMenuId
        {
            get { return 0; }
        }

        /// <summary>The node types under which nodes of this type are shown.</summary>
        public virtual Guid[] Parents
        {
            get { return new Guid[0]; }
        }

        /// <summary>Called when a parent node is built, to add this type's nodes under it.</summary>
        protected virtual void OnParentBuild(IAcfTreeNode parentNode, IAcfTreeNodeFactory factory)
        {
        }

        /// <summary>The host builds the parent node: the type adds its nodes under it.</summary>
        public void BuildParent(IAcfTreeNode parentNode)
        {
            OnParentBuild(parentNode, parentNode.GetFactory(Guid));
        }

        /// <summary>The host's double click on a node of this type.</summary>
        public void DoubleClick(IAcfTreeNode node)
        {
            OnDoubleClick?.Invoke(node);
        }

        public virtual Guid StyleDefault
        {
            get { return GetType().GUID; }
        }

        /// <summary>The node type that a loaded package registers under the GUID, as the host finds it.</summary>
        internal static AcfTreeNodeType Find(Guid nodeType)
        {
            string framework = typeof(AcfTreeNodeTypeAttribute).Assembly.GetName().Name;
            // only a package built on the framework registers node types (the others' attributes may not even load)
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies().Where(a => a.GetReferencedAssemblies().Any(r => r.Name == framework)))
            {
                foreach (AcfTreeNodeTypeAttribute registration in SafeTypes(assembly).SelectMany(t => t.GetCustomAttributes(typeof(AcfTreeNodeTypeAttribute), false)))
                {
                    AcfTreeNodeType type = (AcfTreeNodeType)Activator.CreateInstance(registration.NodeType);
                    if (registration.NodeType.GUID == nodeType || type.StyleDefault == nodeType)
                    {
                        return type;
                    }
                }
            }
            return null;
        }

        private static IEnumerable<Type> SafeTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null);
            }
        }
    }
}

namespace ZalveLia.Acf.ProjectType
{
    using System;

    /// <summary>Registers a tree node type of a project type on a package.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class AcfTreeNodeTypeAttribute : Attribute
    {
        public AcfTreeNodeTypeAttribute(Type nodeType)
        {
            NodeType = nodeType;
        }

        public Type NodeType { get; private set; }

        public Type AcfCamProjectType { get; set; }
    }
}

namespace ZalveLia.Acf.VsxBase.Utility
{
    using System;

    /// <summary>The workbench's message box; the shell that shows it is not here, so the text goes to the console.</summary>
    public static class VSMessageBox
    {
        public static void Show(string message)
        {
            Console.WriteLine(message);
        }
    }
}
