/*
 * A set of Modbus config values owned by an IDsiCommModbus. The set can be reset at a UTC time,
 * saved to or loaded from a MelvizaModuleDataStore, or moved between program and device as long
 * tasks.
 */
using System;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.DataModel.Storage;

namespace BRIROTO.StdDrive.DSI.MultiDrive_Modbus
{
    public interface IDsiModbusConfig
    {
        IDsiCommModbus Owner
        {
            get;
        }
        void ResetInternalValues(DateTime utcTimeStamp);
        MelvizaModuleDataStore SaveConfigData(SaveConfigOptions options = SaveConfigOptions.None);

        /// <summary>
        /// Unlike SaveConfigData, options has no default here.
        /// </summary>
        void LoadConfigData(MelvizaModuleDataStore loadObject,
                            LoadConfigOptions options);

        MelvizaModuleDataStore GetNewConfigObj();

        ResponseMessage UploadConfigData(LongTaskData taskData,
                                         DsiUploadDataOptions options);

        ResponseMessage DownloadConfigData(LongTaskData taskData);

    }
}
