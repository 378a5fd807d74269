/*
 * Manages the required communication configuration of a Modbus multi-drive node. This covers the
 * master drive's drive count and multidrive setting and, for each slave drive, its data rate, comm
 * format and optional multidrive type. A slave is any drive port other than the master port and
 * the owner's port. Saving and loading go through DsiCommRequiredConfigData, and reset clears the
 * slaves' parameters. Upload and download handle the master first and then each slave in turn,
 * reporting progress and stopping at the first failure.
 */
namespace BRIROTO.StdDrive.DSI.MultiDrive_Modbus
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using BRIROTO.BasicObjects;
    using BRIROTO.Comm;
    using BRIROTO.Comm.Message;
    using BRIROTO.DataModel;
    using BRIROTO.DataModel.Storage;
    using BRIROTO.DataModel.UseComm;
    using BRIROTO.DataModel.UseFile;
    using BRIROTO.StdDrive.DSI.Properties;
    using BRIROTO.StdDrive.DSI.Enums;
    using ElnoVan;

    internal class DsiCommRequired : IDsiModbusConfig
    {
        #region Properties
        public IDsiCommModbus Owner { get { return m_owner; } }
        #endregion
        #region Constructors
        public DsiCommRequired(DsiCommModbus owner)
        {
            m_owner = owner;
        }
        #endregion

        #region IDsiConfig Members
        public void ResetInternalValues(DateTime utcTimeStamp)
        {
            IDsiDriveModbus drvModbus = null;
            // Both the master and its multidrive setting may be absent, so each is checked before
            // its parameter is reset.
            if (m_owner.ModbusMaster.IsNotNull() && m_owner.ModbusMaster.Pf520Multidrive.IsNotNull())
            {
                ((DsiParameterItem)m_owner.ModbusMaster.Pf520Multidrive.Parameter).ResetInternalValues(utcTimeStamp);
            }
            // Data_TryGetValue writes to the captured drvModbus, and Select reads it at once. This
            // works because LINQ evaluates lazily, so Select runs for each element right after
            // Where accepts it.
            foreach (IDsiDriveModbus drive in m_owner.Node.Ports.Values
                                                      .Where(m => m.Data_TryGetValue(out drvModbus))
                                                      .Select(m => drvModbus))
            {
                // Skips the master port and this object's own port so only slave drives are
                // touched.
                if (drive.Port != m_owner.ModbusMasterPort && drive.Port != Owner.Port)
                {
                    if (drive.Pf520Multidrive.IsNotNull())
                    {
                        ((DsiParameterItem)drive.Pf520Multidrive.Parameter).ResetInternalValues(utcTimeStamp);
                    }
                    ((DsiParameterItem)drive.CommDataRate.Parameter).ResetInternalValues(utcTimeStamp);
                    ((DsiParameterItem)drive.CommNodeAddr.Parameter).ResetInternalValues(utcTimeStamp);
                }
            }
        }

        public MelvizaModuleDataStore SaveConfigData(SaveConfigOptions options)
        {
            DsiCommRequiredConfigData consData = new DsiCommRequiredConfigData();
            consData.SlaveData = new List<DsiCommRequiredSlaveData>();
            if (m_owner.ModbusMaster.IsNotNull())
            {
                // The drive count is stored as an integer; if there is no master it stays at the
                // new object's default.
                consData.DriveCount = DsiCommDriveCount.GetCountAsInt(m_owner.ModbusMaster.DriveCount.LastRead.Value_Data);
            }
            if (m_owner.ModbusMaster.IsNotNull() && m_owner.ModbusMaster.Pf520Multidrive.IsNotNull())
            {
                // The raw multidrive value is saved only when the master has that setting.
                consData.MultiDriveType = m_owner.ModbusMaster.Pf520Multidrive.Parameter.InternalValue.LastRead.Value_Data.Value;
            }
            IDsiDriveModbus drvModbus = null;
            foreach (IDsiDriveModbus drive in m_owner.Node.Ports.Values
                                                      .Where(m => m.Data_TryGetValue(out drvModbus))
                                                      .Select(m => drvModbus))
            {
                if (drive.Port != m_owner.ModbusMasterPort && drive.Port != Owner.Port)
                {
                    // Each slave record is keyed by port, which LoadConfigData uses to match
                    // records back to drives.
                    DsiCommRequiredSlaveData  slaveData = new DsiCommRequiredSlaveData()
                    {
                        Port = drive.Port,
                        CommDataRate = drive.CommDataRate.Parameter.InternalValue.LastRead.Value_Data.Value,
                        CommFormat = drive.CommFormat.Parameter.InternalValue.LastRead.Value_Data.Value,
                    };
                    if (drive.Pf520Multidrive.IsNotNull())
                    {
                        slaveData.MultiDriveType = drive.Pf520Multidrive.Parameter.InternalValue.LastRead.Value_Data.Value;
                    }
                    consData.SlaveData.Add(slaveData);
                }
            }
            return consData;
        }

        public void LoadConfigData(MelvizaModuleDataStore loadObject, LoadConfigOptions options)
        {
            DsiCommRequiredConfigData consData = (DsiCommRequiredConfigData)loadObject;
            // The saved count is converted even when there is no master to receive it.
            DriveCount driveCount = DsiCommDriveCount.GetCountFromValueInt(consData.DriveCount);
            if (m_owner.ModbusMaster.IsNotNull())
            {
                ((DsiCommDriveCount)m_owner.ModbusMaster.DriveCount).LoadConfigData(driveCount, loadObject.UtcTimeStamp, options);
            }
            if (m_owner.ModbusMaster.IsNotNull() && m_owner.ModbusMaster.Pf520Multidrive.IsNotNull())
            {
                // A null multidrive type leaves the master's current setting unchanged. This load
                // uses LoadConfigOptions.None rather than the caller's options.
                if (consData.MultiDriveType != null)
                {
                    ((Pf520MultiDriveCfg)m_owner.ModbusMaster.Pf520Multidrive).LoadConfigData((int)consData.MultiDriveType, loadObject.UtcTimeStamp, LoadConfigOptions.None);
                }
            }

            Dictionary<byte, DsiCommRequiredSlaveData> slaveDataDict = new Dictionary<byte, DsiCommRequiredSlaveData>();
            foreach (DsiCommRequiredSlaveData curSlave in consData.SlaveData)
            {
                // Dictionary.Add throws ArgumentException if the saved data holds the same port
                // twice.
                slaveDataDict.Add(curSlave.Port, curSlave);
            }
            IDsiDriveModbus drvModbus = null;
            foreach (IDsiDriveModbus drive in m_owner.Node.Ports.Values
                                                      .Where(m => m.Data_TryGetValue(out drvModbus))
                                                      .Select(m => drvModbus))
            {
                if (drive.Port != m_owner.ModbusMasterPort && drive.Port != Owner.Port)
                {
                    byte curPort = drive.Port;
                    // A slave with no saved record gets data rate 0 and comm format 0, and its
                    // multidrive setting is not loaded.
                    int curCommDataRate = 0;
                    int curCommFormat = 0;
                    int? curMultiDrive = null;
                    DsiCommRequiredSlaveData curSlave;
                    if (slaveDataDict.TryGetValue(curPort, out curSlave))
                    {
                        curCommDataRate = curSlave.CommDataRate;
                        curCommFormat = curSlave.CommFormat;
                        curMultiDrive = curSlave.MultiDriveType;
                    }

                    // The multidrive type is applied only when the drive has that setting and a
                    // value was saved.
                    if (drive.Pf520Multidrive.IsNotNull() && curMultiDrive != null)
                    {
                        ((Pf520MultiDriveCfg)drive.Pf520Multidrive).LoadConfigData((int)curMultiDrive, loadObject.UtcTimeStamp, LoadConfigOptions.None);
                    }
                    ((DsiDriveDataRate)drive.CommDataRate).LoadConfigData(curCommDataRate, consData.UtcTimeStamp, LoadConfigOptions.None);
                    ((DsiCommFormat)drive.CommFormat).LoadConfigData(curCommFormat, consData.UtcTimeStamp, LoadConfigOptions.None);
                }
            }
        }

        public MelvizaModuleDataStore GetNewConfigObj()
        {
            return new DsiCommRequiredConfigData();
        }
        #endregion
        #region DsiCommModbus_Required_Upload_File Code
        public ResponseMessage UploadConfigData(LongTaskData taskData, DsiUploadDataOptions options)
        {
            IDsiDriveModbus drvModbus = null;
            // The list is materialised so its count is known for the progress total and the query
            // is not run again in the loop.
            IList<IDsiDriveModbus> drives = Owner.Node.Ports.Values.Where(m => m.Data_TryGetValue(out drvModbus)).Select(m => drvModbus).ToList();

            // One step for the master and two for each listed drive. Example: three drives, one of
            // them a slave, give a total of 7. Progress reports 1/7 before the slave, then jumps
            // to 1 at the end, because the master and owner ports are counted but skipped.
            double totalDriveCount = 1 + (double)drives.Count * 2;
            int curStepCount = 0;

            // The master-side upload runs first; if it fails, nothing is uploaded from the slaves.
            ResultInfo result = m_owner.UploadRequiredData_Small(taskData);
            if (!result.IsSuccess)
            {
                return new ResponseMessage(taskData.UserToken, result, DateTime.UtcNow);
            }
            curStepCount++;

            foreach (IDsiDriveModbus drive in drives)
            {
                if (drive.Port != m_owner.ModbusMasterPort && drive.Port != Owner.Port)
                {
                    // Progress is reported before each slave's upload, so it shows the work
                    // already finished.
                    taskData.ProgressTask.UpdateCompletion(curStepCount / totalDriveCount, string.Empty);
                    curStepCount += 2;
                    result = ((DsiDriveModbus)drive).UploadRequiredData_Small(taskData);
                    if (!result.IsSuccess)
                    {
                        return new ResponseMessage(taskData.UserToken, result, DateTime.UtcNow);
                    }
                }
            }

            taskData.ProgressTask.UpdateCompletion(1, string.Empty);
            return new ResponseMessage(taskData.UserToken, ResultInfo.GetSuccessResult(), DateTime.UtcNow);
        }
        #endregion
        #region DsiCommModbus_Required_Download_File Code
        public ResponseMessage DownloadConfigData(LongTaskData taskData)
        {
            IDsiDriveModbus drvModbus = null;
            IList<IDsiDriveModbus> drives = Owner.Node.Ports.Values.Where(m => m.Data_TryGetValue(out drvModbus)).Select(m => drvModbus).ToList();

            double totalDriveCount = 1 + (double)drives.Count * 2;
            int curStepCount = 0;

            ResultInfo result;
            if (m_owner.ModbusMaster.IsNotNull())
            {
                // Writes the last-read drive count back at once; TryTask's result info decides
                // whether to go on.
                result = taskData.TryTask(() => m_owner.ModbusMaster.DriveCount.SynchronousWrite(m_owner.ModbusMaster.DriveCount.LastRead.Value_Data, MessagePriority.Immediate)).ResultInfo;
                if (!result.IsSuccess)
                {
                    return new ResponseMessage(taskData.UserToken, result, DateTime.UtcNow);
                }
                // The multidrive setting is written only when its last-read value is true. A false
                // value is never written.
                if (m_owner.ModbusMaster.Pf520Multidrive.IsNotNull() && m_owner.ModbusMaster.Pf520Multidrive.LastRead.Value_Data)
                {
                    result = taskData.TryTask(() => m_owner.ModbusMaster.Pf520Multidrive.SynchronousWrite(true, MessagePriority.Immediate)).ResultInfo;
                    if (!result.IsSuccess)
                    {
                        return new ResponseMessage(taskData.UserToken, result, DateTime.UtcNow);
                    }
                }
            }
            // The master step counts even with no master present, which keeps the progress numbers
            // the same.
            curStepCount++;

            foreach (IDsiDriveModbus drive in drives)
            {
                if (drive.Port != m_owner.ModbusMasterPort && drive.Port != Owner.Port)
                {
                    taskData.ProgressTask.UpdateCompletion(curStepCount / totalDriveCount, string.Empty);
                    curStepCount += 2;
                    // Each slave's download runs synchronously, and the first failure ends the
                    // task with that result.
                    result = ((DsiDriveModbus)drive).DownloadRequiredData_Small(taskData);
                    if (!result.IsSuccess)
                    {
                        return new ResponseMessage(taskData.UserToken, result, DateTime.UtcNow);
                    }
                }
            }

            taskData.ProgressTask.UpdateCompletion(1, string.Empty);
            return new ResponseMessage(taskData.UserToken, ResultInfo.GetSuccessResult(), DateTime.UtcNow);
        }
        #endregion
        #region Private Variables
        /// <summary>
        /// Owning comm object; it supplies the master drive, the master port, this port and the
        /// node's port table.
        /// </summary>
        private DsiCommModbus m_owner;
        #endregion
    }
}
