/*
 * Exposes a device page's settable current module port and a read-only text.
 */
using BRIROTO.GUI.IBaseUserControl;

namespace BRIROTO.GUI.MainPage.IMainPage
{
    public interface IDevicePage
    {
        ModulePort CurrentModulePort { get; set; }
        string DeviceText { get; }
    }
}
