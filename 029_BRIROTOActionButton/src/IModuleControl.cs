/*
 * Exposes a readable and settable module port for controls that track one.
 */
using BRIROTO.GUI;
using IBaseUserControl = BRIROTO.GUI.IBaseUserControl;

namespace BRIROTO.ActionButton
{
    public interface IModuleControl
    {
        IBaseUserControl.ModulePort CurrentModulePort { get; set; }
    }
}
