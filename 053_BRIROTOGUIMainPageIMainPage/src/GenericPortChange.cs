/*
 * Carries one port change: the old and new port numbers and the new module port.
 */
using BRIROTO.GUI.IBaseUserControl;

namespace BRIROTO.GUI.MainPage.IMainPage
{
    public struct GenericPortChange
    {
        public int nOldPort;
        public int nNewPort;
        public ModulePort NewModulePort;
    }
}
