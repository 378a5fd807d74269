/*
 * A Modbus master's drive count, its Pf520Multidrive flag and its drive node addresses as a
 * read-only collection, whose entries name an IDsiCommModbus as owner.
 */
using System.Collections.ObjectModel;
using System.Runtime.InteropServices;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;

namespace BRIROTO.StdDrive.DSI.MultiDrive_Modbus
{

    [Guid("CF4C8293-F77B-4E56-8755-B67E15E56F46")]
    public interface IDsiModbusMaster : IDsiModuleData
    {

        IDsiCommDriveCount DriveCount
        {
            get;
        }

        IPf520MultiDriveCfg Pf520Multidrive
        {
            get;
        }

        ReadOnlyCollection<IDsiCommNodeAddr> DriveAddresses
        {
            get;
        }
    } 
} 
