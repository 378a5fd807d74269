/*
 * Command ID of the menu item that opens the Quick Start tool window.
 */
namespace SELDALOR.QuickStart
{
    static class PkgCmdIDList
    {
        public const uint cmdidQuickStartWindow = 0x800U;
    };
}
