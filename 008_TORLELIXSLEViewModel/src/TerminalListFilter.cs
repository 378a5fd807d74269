using System.Linq;
using System.Windows.Data;
using TORLELIX.SLE.Interfaces;

namespace TORLELIX.SLE.ViewModel
{
    /// <summary>
    /// Filters a list of terminal items by the terminal types an input pin accepts.
    /// </summary>
    public static class TerminalListFilter
    {
        /// <summary>
        /// A new view, grouped by CategoryName like the I/O lists, of the items whose terminal
        /// types share a flag with the filter; the source view is left as it is.
        /// </summary>
        public static ListCollectionView RefreshListByFilter(this ListCollectionView list, SMFInputTerminalType filter)
        {
            var items = list.Cast<TerminalItemVM>().Where(t => (GetTerminalTypes(t) & filter) != 0).ToList();
            return new ListCollectionView(items)
            {
                GroupDescriptions =
                {
                    new PropertyGroupDescription("CategoryName"),
                }
            };
        }

        /// <summary>
        /// The terminal types of an input item: the fixed embedded inputs are COM0, the embedded
        /// multi-function terminals COM1, both taking NC, NO and single wire (T) devices; plug-in
        /// inputs are COM2 with their slot's flag; Modbus inputs control nothing safety related.
        /// </summary>
        public static SMFInputTerminalType GetTerminalTypes(TerminalItemVM item)
        {
            const SMFInputTerminalType wired = SMFInputTerminalType.NC | SMFInputTerminalType.NO | SMFInputTerminalType.T;
            switch (item.Source)
            {
                case IOSource.Embedded:
                    if (item.Type == IOPinType.Input)
                    {
                        return SMFInputTerminalType.COM0 | wired;
                    }
                    return item.Type == IOPinType.Multifunction ? SMFInputTerminalType.COM1 | wired : 0;
                case IOSource.PlugIn1:
                    return SMFInputTerminalType.COM2 | SMFInputTerminalType.Plugin1;
                case IOSource.PlugIn2:
                    return SMFInputTerminalType.COM2 | SMFInputTerminalType.Plugin2;
                case IOSource.Modbus:
                    return SMFInputTerminalType.NonControl | SMFInputTerminalType.Modbus;
                default:
                    return 0;
            }
        }
    }
}
