/*
 * SOF block that, once the base constructor has run, replaces its alias with a unique one
 * generated from the toolbox item's default alias prefix.
 */
using TORLELIX.SLE.Interfaces;


namespace TORLELIX.SLE.ViewModel
{
    public class SOFFunctionBlockVmV7 : SOFFunctionBlockVM
    {
        #region Constructor

        public SOFFunctionBlockVmV7(ToolboxItemData data, int instanceID, VMBase parent)
            : base(data, instanceID, parent)
        {
            Alias = EditorVM.GenerateUniqueFBAlias(this.toolboxItem_.DefaultAliasPrefix);
        }
        #endregion

    }
}
