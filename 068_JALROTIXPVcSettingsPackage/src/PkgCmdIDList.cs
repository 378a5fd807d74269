/*
 * Holds the numeric command ID, 0x101, for the settings command.
 */
namespace JALROTIX.PVcSettingsPackage
{
    static class PkgCmdIDList
    {
        public const uint cmdidPVcSettings = 0x101;
    }

}
