/*
 * Enum parameter item that gives its byte-keyed texts both as a read-only sorted list and as a
 * collection of pairs.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using ElnoVan;

namespace BRIROTO.StdDrive.DPI.BasicParameters
{
    public interface IDpiBasicParameterItemEnum : IDpiBasicParameterItem
    {
        ReadOnlySortedList<byte, string> EnumValues { get; }
        ReadOnlyCollection<KeyValuePair<byte, string>> EnumList { get; }
    }
}
