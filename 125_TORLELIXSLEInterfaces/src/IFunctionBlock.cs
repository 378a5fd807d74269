using System;
using System.Collections.Generic;
using System.Drawing;

namespace TORLELIX.SLE.Interfaces
{
    /// <summary>
    /// Definition of one function block type shown in the toolbox and the editor.
    /// </summary>
    public interface IFunctionBlock
    {     
        /// <summary>
        /// The category id.
        /// </summary>
        Guid CategoryId { get; }

        /// <summary>
        /// The first sub type id.
        /// </summary>
        byte FirmwareType { get; set; }

        /// <summary>
        /// The alternative sub type ids.
        /// </summary>
        byte[] AlternativeFirmwareTypes { get; set; }

        /// <summary>
        /// The unique id to distinguish all function blocks.
        /// </summary>
        byte UniqueId { get; set; }

        /// <summary>
        /// If it can be shown in the toolbox panel
        /// </summary>
        bool ShowInToolbox { get; set; }

        string DefaultAliasPrefix { get; set; }

        bool AllowManualConnect { get; set; }

        /// <summary>
        /// Category for the block.
        /// </summary>
        FunctionBlockCategory Category { get; set; }

        /// <summary>
        /// Number of safety outputs possible.
        /// </summary>
        byte FunctionTargetCount { get; set; }

        /// <summary>
        /// Possible choices of input terminals.
        /// </summary>
        InputsType InputsType { get; set; }

        /// <summary>
        /// Name displayed in Safety logic editor toolbox.
        /// </summary>
        string ResourceId { get; set; }

        /// <summary>
        /// Get the displayed name for the function block
        /// </summary>
        string DisplayedName { get; }

        /// <summary>
        /// Short name for the function block
        /// </summary>
        string ShortNameResourceId { get; set; }

        /// <summary>
        /// Short Name displayed in FW matrix and User manual.
        /// </summary>
        string ShortName { get; }

        /// <summary>
        /// Category name displayed in safety logic toolbox.
        /// </summary>
        string CategoryResourceId { get; set; }

        /// <summary>
        /// The category name.
        /// </summary>
        string CategoryName { get; }

        /// <summary>
        /// The icon of function block displayed in the toolbox panel
        /// </summary>
        string ThumbnailsIconFileName { get; set; }

        /// <summary>
        /// The icon of function block displayed in editor
        /// </summary>
        string FunctionIconFileName { get; set; }

        /// <summary>
        /// The icon of function block displayed in the tool box
        /// </summary>
        Bitmap ThumbnailsIcon { get; }

        /// <summary>
        /// The icon of function block displayed in editor
        /// </summary>
        Bitmap FunctionIcon { get; }

        /// <summary>
        /// The lane this block belongs to.
        /// </summary>
        SafetyFunctionLane GroupTag { get; set; }

        string F1String { get; set; }

        /// <summary>
        /// Copies the definition so that placed blocks do not share settings with the template.
        /// </summary>
        IFunctionBlock Clone();

        /// <summary>
        /// The number of input terminals for the function block
        /// </summary>
        int InputCount { get; }

        /// <summary>
        /// The input terminal ScrewID(TerminalType) values.
        /// </summary>
        string InputTerminalTypes { get; }

        /// <summary>
        /// Symbol to be appended at end of terminal pins for any input.
        /// </summary>
        string InputPinLabels { get; }

        /// <summary>
        /// PulseTestingType is a flags enum, so more than one mode can be set.
        /// </summary>
        PulseTestingType PulseTestingTypes { get; set; }

        PulseTestingType DefaultPulseTestingType { get; set; }
        
        int OutputCount { get; }

        string ParamsEditorDesc { get; }

        string ViewModelDesc { get; }

        string ViewModelArguments { get; }

        /// <summary>
        /// Other blocks bound to this one.
        /// </summary>
        List<IFunctionBlock> BindingFunctionBlocks { get; }

        /// <summary>
        /// The muting type.
        /// </summary>
        MuteType? MutingType { get; set; }

        /// <summary>
        /// Null when the block has no override.
        /// </summary>
        OverrideOptions? OverrideStatus { get; set; }
    }
}
