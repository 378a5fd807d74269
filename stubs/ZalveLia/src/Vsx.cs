// Stand-in for the ZalveLia workbench's variable grids and tool windows (namespaces ZalveLia.Workbench.Aam.Dictionary,
// ZalveLia.Acf.Vsx): which variable grids a selection dialog shows, and the kinds of variable tool window. The real
// workbench is a host that can't be had.
namespace ZalveLia.Workbench.Aam.Dictionary
{
    using System;

    /// <summary>The variable grids a dictionary view or selection dialog shows; combined as flags.</summary>
    [Flags]
    public enum WbVisibleGridType
    {
        VisibleGlobal = 1,
        VisibleLocal = 2,
        VisibleIO = 4,
        VisibleIterated = 8,
        GlobalVariableDisplay = VisibleGlobal,
        AllGlobals = VisibleGlobal | VisibleIO
    }
}

namespace ZalveLia.Acf.Vsx
{
    /// <summary>The variable tool windows the workbench opens.</summary>
    public enum ToolWindowKind
    {
        LCDDisplay,
        CommunicationAccess
    }
}
