/*
 * Groups a drive's Modbus settings: node address, data rate, format and the Pf520Multidrive flag.
 * Data rate and format name this interface as owner, while the node address names an
 * IDsiCommModbus.
 */
using System;
using System.Runtime.InteropServices;
using BRIROTO.DataModel;
using BRIROTO.BasicObjects;

namespace BRIROTO.StdDrive.DSI.MultiDrive_Modbus
{
    [Guid("F9DD103B-55F2-402E-9270-CDC7D37592B3")]
    public interface IDsiDriveModbus : IDsiModuleData
    {

        IDsiCommNodeAddr CommNodeAddr
        {
            get;
        }

        IDsiDriveDataRate CommDataRate
        {
            get;
        }

        IDsiCommFormat CommFormat
        {
            get;
        }

        IPf520MultiDriveCfg Pf520Multidrive
        {
            get;
        }
    } 
} 
