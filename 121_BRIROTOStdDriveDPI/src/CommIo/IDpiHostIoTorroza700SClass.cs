/*
 * Adds two bit parameters to host I/O that give the datalink type in each direction.
 */
using BRIROTO.StdDrive.DPI.Parameters;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;

namespace BRIROTO.StdDrive.DPI.CommIo
{
    public interface IDpiHostIoTorroza700SClass : IDpiHostIoClass
    {
        IDpiParameterInstanceBit ToDriveDatalinkType { get; }
        IDpiParameterInstanceBit ToNetworkDatalinkType { get; }
    }
}
