/*
 * Gives a module's Modbus master, its master type, and two config sets, required data and address
 * data. LoadRequiredMultidriveValues fills the required multidrive values.
 */
using System;
using System.Runtime.InteropServices;
using BRIROTO.DataModel;
using BRIROTO.BasicObjects;

namespace BRIROTO.StdDrive.DSI.MultiDrive_Modbus
{
    [Guid("9752259A-3DDD-4DDC-BE1F-B7E5F9EFB559")]
    public interface IDsiCommModbus : IDsiModuleData
    {

        IDsiModbusMaster ModbusMaster
        {
            get;
        }

        MultiDriveMaster MasterType
        {
            get;
        }

        void LoadRequiredMultidriveValues();

        IDsiModbusConfig ModbusRequiredData
        {
            get;
        }

        IDsiModbusConfig ModbusAddrData
        {
            get;
        }
    } 
} 
