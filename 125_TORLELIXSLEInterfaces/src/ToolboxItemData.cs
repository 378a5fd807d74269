using System.Drawing;
using TORLELIX.Utility;

namespace TORLELIX.SLE.Interfaces
{
    /// <summary>
    /// A function block definition dragged from the toolbox, for one device and firmware revision.
    /// </summary>
    public class ToolboxItemData
    {
        public ToolboxItemData(string catalogId, MajorMinorRevision firmwareRevision, IFunctionBlock definition)
        {
            CatalogId = catalogId;
            FirmwareRevision = firmwareRevision;
            Definition = definition;
        }

        public string CatalogId { get; private set; }

        public MajorMinorRevision FirmwareRevision { get; private set; }

        public IFunctionBlock Definition { get; private set; }

        public SafetyFunctionLane FunctionGroup { get { return Definition.GroupTag; } }

        public FunctionBlockCategory FBCategory { get { return Definition.Category; } }

        public string Category { get { return Definition.CategoryName; } }

        /// <summary>
        /// The firmware type of the definition, unless a loaded configuration sets the one it holds.
        /// </summary>
        public byte FunctionType { get { return functionType_ ?? Definition.FirmwareType; } set { functionType_ = value; } }

        private byte? functionType_;

        public Bitmap FunctionIcon { get { return Definition.FunctionIcon; } }

        public InputsType InputsType { get { return Definition.InputsType; } }

        public OverrideOptions? OverrideStatus { get { return Definition.OverrideStatus; } }

        public byte FunctionTargetCount { get { return Definition.FunctionTargetCount; } }

        /// <summary>
        /// The bound definitions as text (SerializeUtils), so that they travel with drag and drop data.
        /// </summary>
        public string BindingFunctionBlocks { get { return SerializeUtils.Serialize(Definition.BindingFunctionBlocks); } }

        public string DefaultAliasPrefix { get { return Definition.DefaultAliasPrefix; } }

        public string InputPinLabels { get { return Definition.InputPinLabels; } }

        public string InputTerminalTypes { get { return Definition.InputTerminalTypes; } }

        /// <summary>
        /// Blocks shown in the toolbox can be dragged.
        /// </summary>
        public bool IsDragable { get { return Definition.ShowInToolbox; } }

        /// <summary>
        /// A block can be dropped only on its own lane.
        /// </summary>
        public bool CanDroppedOn(SafetyFunctionLane lane)
        {
            return lane == FunctionGroup;
        }

        /// <summary>
        /// A new item for a block placed on the lane, with its own copy of the definition.
        /// </summary>
        public static ToolboxItemData CreateToolboxItem(SafetyFunctionLane lane, ToolboxItemData data)
        {
            IFunctionBlock definition = data.Definition.Clone();
            definition.GroupTag = lane;
            return new ToolboxItemData(data.CatalogId, data.FirmwareRevision, definition);
        }
    }

    /// <summary>
    /// View model of a function block drawn in the editor.
    /// </summary>
    public interface IFunctionBlockVM
    {
    }

    /// <summary>
    /// View model of an input or output terminal drawn in the editor.
    /// </summary>
    public interface ITerminalVMBase
    {
    }

    /// <summary>
    /// View model of a connection line drawn in the editor.
    /// </summary>
    public interface IConnectLineVM
    {
    }
}
