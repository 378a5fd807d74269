using System.Collections.Generic;

namespace TORLELIX.SLE.Interfaces
{
    /// <summary>
    /// Defines a category for an edit field in SLE Expander UserControl
    /// </summary>
    public interface ISafetyCategory
    {
        /// <summary>
        /// A group of function blocks in one toolbox expander.
        /// </summary>
        string DisplayedName { get; }

        SafetyFunctionLane GroupTag { get; set; }

        List<IFunctionBlock> Children { get; }

        void AddChild(IFunctionBlock element);

        bool ShowInToolbox { get; set; }
    }
}
