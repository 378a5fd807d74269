/*
 * Module data holding its parameter items in a read-only sorted list keyed by ushort.
 */
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using ElnoVan;

namespace BRIROTO.StdDrive.DPI.BasicParameters
{
    public interface IDpiBasicParameters : IDpiModuleData
    {
        ReadOnlySortedList<ushort, IDpiBasicParameterItem> Parameters { get; }
    }
}
