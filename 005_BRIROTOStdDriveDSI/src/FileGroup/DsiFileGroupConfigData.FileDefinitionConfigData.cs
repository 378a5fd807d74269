/*
 * Configuration of one file: its number and its groups sorted by group number.
 */
namespace BRIROTO.StdDrive.DSI.FileGroup
{
    internal class DsiFileConfigData
    {
        public ushort Number;
        public System.Collections.Generic.SortedList<ushort, DsiGroupConfigData> GroupData;
    }
}
