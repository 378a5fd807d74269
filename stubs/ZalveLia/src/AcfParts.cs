// Stand-in for the ZalveLia workbench framework's part contracts (namespaces ZalveLia.Acf, ZalveLia.Acf.Control,
// ZalveLia.Acf.Core.Authoring, ZalveLia.Acf.ProjectType.TreeNodes) that the operator-panel package (120) implements:
// parts, scopes and symbol tables of the element model, the tree node service that reports the tree's selection,
// and the project node. The real framework is a host that can't be had; its calls on these contracts are not here.
namespace ZalveLia.Acf
{
    /// <summary>A collection of elements, whatever their type.</summary>
    public interface IAcfCollection
    {
    }

    /// <summary>A part of an element (a configuration, a resource, a POU).</summary>
    public interface IAcfPart
    {
    }

    /// <summary>An element that reports its changes to the host.</summary>
    public interface IAcfNotifyChange
    {
    }
}

namespace ZalveLia.Acf.Control
{
    /// <summary>The symbols of a symbolic element, as the compiler writes them.</summary>
    public interface IAcfSymbolicElementTable
    {
    }

    /// <summary>An access path to a variable of a remote configuration.</summary>
    public interface IAcfAccessPath
    {
    }

    /// <summary>An element whose variables form a scope of their own.</summary>
    public interface IAcfScope
    {
    }

    /// <summary>An element that holds resources.</summary>
    public interface IAcfResourceCollectionProvider
    {
        IAcfCollection<IAcfResource> Resources { get; }
    }
}

namespace ZalveLia.Acf.Core.Authoring
{
    /// <summary>The host's tree node service: reports the nodes selected in the solution tree.</summary>
    public interface IAcfTreeNodeService
    {
        event System.Action<IAcfTreeNode[]> SelectionChanged;
    }

    /// <summary>A kind of node the host knows.</summary>
    public interface IAcfNodeType
    {
    }

    /// <summary>The host's registry of node types, as a node type reaches it.</summary>
    public interface IAcfSystemService
    {
        IAcfTreeNodeType GetNodeType(System.Guid nodeType);
    }
}

namespace ZalveLia.Acf.ProjectType.TreeNodes
{
    using ZalveLia.Acf.Core.Authoring;
    using ZalveLia.Acf.ProjectType.Authoring;

    /// <summary>The project node type under which a package registers its own project node.</summary>
    public class NodeTypeProject : ProjectNodeType
    {
    }

    /// <summary>The root node of a project's tree.</summary>
    public class NodeProject : AcfTreeNode
    {
    }
}
