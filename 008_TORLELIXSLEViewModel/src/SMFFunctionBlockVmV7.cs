/*
 * Calls the base constructor with true, then gives the block an alias unique in the editor, built
 * from the toolbox item's default prefix.
 */
using TORLELIX.SLE.Interfaces;

namespace TORLELIX.SLE.ViewModel
{
    public class SMFFunctionBlockVmV7 : SMFFunctionBlockVM
    {
        public SMFFunctionBlockVmV7(ToolboxItemData data, int instanceID, VMBase parent)
            : base(data, instanceID, parent, true)
        {
            this.Alias = EditorVM.GenerateUniqueFBAlias(toolboxItem_.DefaultAliasPrefix);
        }
    }
}
