/*
 * Mute block that, after base construction, replaces its alias with a unique one built from the
 * toolbox item's default prefix.
 */
using TORLELIX.SLE.Interfaces;

namespace TORLELIX.SLE.ViewModel
{
    public class MuteFunctionBlockVmV7 : MuteFunctionBlockVM
    {
        public MuteFunctionBlockVmV7(ToolboxItemData data, int instanceID, VMBase parent)
            : base(data, instanceID, parent)
        {
            Alias = EditorVM.GenerateUniqueFBAlias(toolboxItem_.DefaultAliasPrefix);
        }
    }
}
