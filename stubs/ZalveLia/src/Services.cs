// Stand-in for the ZalveLia workbench services the controller parts ask the shell for (namespaces
// ZalveLia.Workbench.Aam.Dictionary, ZalveLia.Workbench.Internal.LogicalValues, ZalveLia.DataUploadDownload,
// ZalveLia.CCW.RMD.Vsx, ZalveLia.ZalveLia5.Control, ZalveLia.ZalveLia5.Workbench.LCDDisplay.Aam,
// ZalveLia.Customization.CCW, ZalveLia.Acf.ProjectType.Concrete, ZalveLia.Acf.VsxBase.Utility): the variable selector,
// logical values, rebuild marks and the shell's documents. The real workbench is a host that can't be had; its
// dialogs, tool windows and controller transfers are not here.
namespace ZalveLia.Acf.Control
{
    /// <summary>What a selection dialog hands back.</summary>
    public interface IAcfElementAccess
    {
    }

    public interface IAcfVariableAccess : IAcfElementAccess
    {
        IAcfVariable Variable { get; }

        IAcfDataType DataType { get; }

        /// <summary>The index and member accesses that follow the variable.</summary>
        IAcfCollection<ZalveLia.Acf.Control.Imperative.IAcfExpression> Statements { get; }
    }
}

namespace ZalveLia.Workbench.Aam.Dictionary
{
    using ZalveLia.Acf;
    using ZalveLia.Acf.Control;

    /// <summary>The shell's variable selection dialog (a service of the shell); the GUID names it to the shell's service lookup.</summary>
    [System.Runtime.InteropServices.Guid("37fe70c6-8dd2-4cf2-b1c2-d565499cacbe")]
    public interface IWbVariableSelectorManager
    {
        IAcfElementAccess ShowSelectionDialog(IAcfElement scope, IAcfElementAccess current, bool allowComplex, WbVisibleGridType grids);
    }
}

namespace ZalveLia.Workbench.Internal.LogicalValues
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using ZalveLia.Acf;
    using ZalveLia.Acf.Control;

    /// <summary>The service id of the logical values.</summary>
    public interface SLogicalValues
    {
    }

    /// <summary>A variable with its logical value.</summary>
    public class LogicalVariableAccess
    {
        public IAcfVariable Variable { get; internal set; }

        public IAcfValue LogicalValue { get; internal set; }
    }

    /// <summary>The logical (saved online) values of a resource's variables, by the variables' full names.</summary>
    public class LogicalValueManager : SLogicalValues
    {
        private readonly IAcfVariableCollectionProvider resource;
        private readonly Dictionary<string, IAcfValue> values = new Dictionary<string, IAcfValue>(StringComparer.OrdinalIgnoreCase);

        public LogicalValueManager(IAcfVariableCollectionProvider resource)
        {
            this.resource = resource;
        }

        public IEnumerable<LogicalVariableAccess> GetAllVariableAccess()
        {
            return resource.Variables.Where(v => values.ContainsKey(v.FullName))
                .Select(v => new LogicalVariableAccess { Variable = v, LogicalValue = values[v.FullName] }).ToList();
        }

        /// <summary>Sets the logical value of the variable with the full name; false when the resource has none.</summary>
        public bool SetLogicalValue(string fullName, IAcfValue value, bool notify)
        {
            if (!resource.Variables.Any(v => string.Equals(v.FullName, fullName, StringComparison.OrdinalIgnoreCase)))
            {
                return false;
            }
            values[fullName] = value;
            return true;
        }
    }
}

namespace ZalveLia.CCW.RMD.Vsx
{
    using System.Collections.Generic;
    using ZalveLia.ZalveLia5.Control.Iec61131;

    /// <summary>Marks controller projects that need a rebuild before a run-mode download.</summary>
    public interface IRmdManager
    {
        void SetNeedToRebuild(IIsa5Library library);

        bool IsRebuildNeeded(IIsa5Library library);
    }

    public class RmdManager : IRmdManager
    {
        private readonly HashSet<IIsa5Library> marked = new HashSet<IIsa5Library>();

        public void SetNeedToRebuild(IIsa5Library library)
        {
            marked.Add(library);
        }

        public bool IsRebuildNeeded(IIsa5Library library)
        {
            return marked.Contains(library);
        }
    }
}

namespace ZalveLia.ZalveLia5.Control
{
    using ZalveLia.Acf.Control;

    /// <summary>Writes a custom command for an element into the compiled project (a service of the project).</summary>
    public interface IIsa5CustomCommandWriter
    {
        void WriteCustomCommand(int command, IAcfSymbolicElement element);
    }
}

namespace ZalveLia.ZalveLia5.Workbench.LCDDisplay.Aam
{
    using ZalveLia.Acf.Vsx;

    /// <summary>The shell's variable tool windows for the LCD display and communication access.</summary>
    public interface IWbLCDDisplayToolWindowService
    {
        void SetF1Keyword(ToolWindowKind window, string keyword);

        void ShowToolWindow(ToolWindowKind window);

        void SetToolWindowColumnVisibility(ToolWindowKind window, bool visible, string columnName);
    }
}

namespace ZalveLia.Customization.CCW
{
    using System;

    public static class CCWFeatureDefinition
    {
        /// <summary>The feature-rights component of the CCW package.</summary>
        public static readonly Guid GuidCCWVsxPkg = new Guid("3D0B9E5C-71A4-4B8E-9F26-5C1D8A7E4B30");
    }
}

namespace ZalveLia.Acf.ProjectType.Concrete
{
    using ZalveLia.Acf.Core.Authoring;

    /// <summary>The node type of a program (POU) in the solution tree.</summary>
    public class NodeTypeProgram : AcfTreeNodeType
    {
        public override AcfTreeNode CreateAcfTreeNode()
        {
            return new AcfTreeNode();
        }
    }
}

namespace ZalveLia.Acf.VsxBase.Utility
{
    using System;
    using System.Collections.Generic;

    public static class Utilities
    {
        /// <summary>The running document table: the documents of the model (controller projects) by moniker.</summary>
        private static readonly Dictionary<string, ZalveLia.Acf.Core.Authoring.IAcfDocument> documents =
            new Dictionary<string, ZalveLia.Acf.Core.Authoring.IAcfDocument>(StringComparer.OrdinalIgnoreCase);

        internal static void Register(ZalveLia.Acf.Core.Authoring.IAcfDocument document)
        {
            if (document.Moniker == null) return;
            lock (documents) documents[document.Moniker] = document;
        }

        /// <summary>
        /// The document data (an added IUnknown reference, which the caller releases) of the document with this moniker,
        /// or IntPtr.Zero when the model holds none.
        /// </summary>
        public static IntPtr BrowseVsRdtForDocument(string moniker)
        {
            ZalveLia.Acf.Core.Authoring.IAcfDocument document;
            lock (documents)
            {
                if (moniker == null || !documents.TryGetValue(moniker, out document)) return IntPtr.Zero;
            }
            return System.Runtime.InteropServices.Marshal.GetIUnknownForObject(document);
        }
    }
}

namespace ZalveLia.DataUploadDownload
{
    using System;
    using System.Collections.Generic;
    using ZalveLia.Acf.Control;
    using ZalveLia.ZalveLia5.Control.Iec61131;

    /// <summary>The service id of the data value transfer.</summary>
    public interface SDataValueManager
    {
    }

    /// <summary>
    /// Transfers the values of a resource's variables to and from the controller. The controller is simulated: its
    /// data values are kept here by the variables' full names.
    /// </summary>
    public class DataValueManager : SDataValueManager
    {
        public static readonly Dictionary<string, string> ControllerValues = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        private IIsa5Resource resource;

        public void Initialize(IIsa5Resource resource)
        {
            this.resource = resource;
        }

        /// <summary>Reads the controller's values into the variables' values.</summary>
        public bool ExecuteDataUpload()
        {
            if (resource == null) return false;
            foreach (IAcfVariable variable in resource.Variables)
            {
                var value = variable.InitialValue as IAcfElementaryValue;
                string controllerValue;
                if (value != null && ControllerValues.TryGetValue(variable.FullName, out controllerValue))
                {
                    value.StringValue = controllerValue;
                }
            }
            return true;
        }

        /// <summary>Writes the variables' values to the controller.</summary>
        public bool ExecuteDataDownload()
        {
            if (resource == null) return false;
            foreach (IAcfVariable variable in resource.Variables)
            {
                var value = variable.InitialValue as IAcfElementaryValue;
                if (value != null && value.StringValue != null)
                {
                    ControllerValues[variable.FullName] = value.StringValue;
                }
            }
            return true;
        }
    }
}
