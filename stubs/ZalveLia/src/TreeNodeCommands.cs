// Stand-in for the ZalveLia workbench tree's commands and styles (namespaces ZalveLia.Acf.Core.Authoring,
// .ProjectType.Concrete, .ProjectType.Authoring): the command handlers a node type attaches to a node type's menu
// commands, the node styles (icons) the tree shows, and the project node type. The real framework is a host that
// can't be had; its menus call QueryStatus and Execute, which a caller here plays.
namespace ZalveLia.Acf.Core.Authoring
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Design;
    using System.Drawing;

    /// <summary>A menu command's state, with the shell's command flag values (supported 1, enabled 2, invisible 16).</summary>
    [Flags]
    public enum AcfCommandStatus
    {
        Visible = 1,
        Enabled = 2,
        Invisible = 16,
        DISABLED = Visible,
        ENABLED = Visible | Enabled,
        SupportedAndEnabled = Visible | Enabled,
        EnabledAndSupported = Visible | Enabled,
        VisibleEnabledAndSupported = Visible | Enabled,
        SupportedAndInvisible = Visible | Invisible
    }

    public delegate void TreeNodeCommandQueryHandler(IAcfTreeNode node, ref AcfCommandStatus status, ref string text);

    public delegate void TreeNodeCommandInvokeHandler(IAcfTreeNode node);

    /// <summary>One menu command of a node type: asked for its state, then invoked on the selected node.</summary>
    public interface IAcfTreeNodeCommand
    {
        event TreeNodeCommandQueryHandler Query;

        event TreeNodeCommandInvokeHandler Invoke;
    }

    public class AcfTreeNodeCommand : IAcfTreeNodeCommand
    {
        public event TreeNodeCommandQueryHandler Query;

        public event TreeNodeCommandInvokeHandler Invoke;

        /// <summary>The command's state on the node, as the handlers set it; not supported when none is attached.</summary>
        public AcfCommandStatus QueryStatus(IAcfTreeNode node, ref string text)
        {
            AcfCommandStatus status = 0;
            Query?.Invoke(node, ref status, ref text);
            return status;
        }

        public void Execute(IAcfTreeNode node)
        {
            Invoke?.Invoke(node);
        }
    }

    /// <summary>The node types registered by the loaded packages, and their command handlers.</summary>
    public class AcfTreeNodeTypeService : IAcfSystemService
    {
        private static readonly Dictionary<Tuple<Guid, CommandID>, AcfTreeNodeCommand> commands = new Dictionary<Tuple<Guid, CommandID>, AcfTreeNodeCommand>();

        public IAcfTreeNodeType GetNodeType(Guid nodeType)
        {
            return AcfTreeNodeType.Find(nodeType);
        }

        /// <summary>The handler of the command on the node type; one per type and command.</summary>
        public static AcfTreeNodeCommand GetCommandHandler(Guid nodeType, CommandID command)
        {
            var key = Tuple.Create(nodeType, command);
            AcfTreeNodeCommand handler;
            if (!commands.TryGetValue(key, out handler))
            {
                commands[key] = handler = new AcfTreeNodeCommand();
            }
            return handler;
        }
    }

    /// <summary>The node styles (icon and name) that the tree shows, known by GUID. The shell's service; the GUID names it to the shell's service lookup (Mono gives none to a type without one).</summary>
    [System.Runtime.InteropServices.Guid("08507edc-c366-42a3-9939-f30e11fa7aa9")]
    public interface IAcfStyleManager
    {
        void RegisterStyle(Guid style, string name, string description, Image image);
    }

    public class AcfStyleManager : IAcfStyleManager
    {
        public readonly Dictionary<Guid, string> Styles = new Dictionary<Guid, string>();

        /// <summary>The styles registered with any style manager, in order: a node's image index is its style's position.</summary>
        internal static readonly List<Guid> Registered = new List<Guid>();

        public void RegisterStyle(Guid style, string name, string description, Image image)
        {
            Styles[style] = name;
            lock (Registered)
            {
                if (!Registered.Contains(style)) Registered.Add(style);
            }
        }
    }
}

namespace ZalveLia.Acf.ProjectType.Concrete
{
    using System;

    /// <summary>The GUIDs of the framework's own node types.</summary>
    public static class NodeTypes
    {
        public static readonly Guid Project = new Guid("6d2c7a8e-3f1b-4c55-9a0e-1b7f6c2d9e40");
    }
}

namespace ZalveLia.Acf.ProjectType.Authoring
{
    using System;
    using ZalveLia.Acf.Core.Authoring;
    using ZalveLia.Acf.ProjectType.Concrete;

    /// <summary>The project node: the root of a project's tree.</summary>
    public class ProjectNodeType : AcfTreeNodeType
    {
        public override Guid StyleDefault
        {
            get { return NodeTypes.Project; }
        }

        public override AcfTreeNode CreateAcfTreeNode()
        {
            return new AcfTreeNode();
        }
    }
}
