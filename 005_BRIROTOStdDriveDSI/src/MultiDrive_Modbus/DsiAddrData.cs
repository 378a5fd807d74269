using System;
using System.Collections.Generic;
using System.Linq;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.DataModel.Storage;
using ElnoVan;

namespace BRIROTO.StdDrive.DSI.MultiDrive_Modbus
{
    /// <summary>
    /// Keeps the node addresses of the master's drives and of the other drive ports on the node,
    /// and saves, loads, resets, uploads and downloads them as one configuration block.
    /// </summary>
    internal class DsiAddrData : IDsiModbusConfig
    {
        private DsiCommModbus m_owner = null;

        public DsiAddrData(DsiCommModbus owner)
        {
            m_owner = owner;
        }

        public IDsiCommModbus Owner
        {
            get { return m_owner; }
        }

        public void ResetInternalValues(DateTime utcTimeStamp)
        {
            // Reset the MasterDrive node address
            if (m_owner.ModbusMaster.IsNotNull())
            {
                // Reset the drive count
                ((DsiParameterItem)m_owner.ModbusMaster.DriveCount.Parameter).ResetInternalValues(utcTimeStamp);

                // A null entry in DriveAddresses is skipped here, and saved as 0 in
                // SaveConfigData, so list positions stay aligned.
                foreach (IDsiCommNodeAddr nodeAddr in m_owner.ModbusMaster.DriveAddresses)
                {
                    if (nodeAddr.IsNotNull())
                    {
                        ((DsiParameterItem)nodeAddr.Parameter).ResetInternalValues(utcTimeStamp);
                    }
                }
            }

            // Grab all the other ports
            IDsiDriveModbus drvModbus = null;
            // The query is lazy and reuses drvModbus as its out target, so each yielded item is
            // the value set by that element's own Data_TryGetValue call; ports holding no
            // IDsiDriveModbus are skipped.
            IEnumerable<IDsiDriveModbus> drives = from m
                                                  in m_owner.Node.Ports.Values
                                                  where m.Data_TryGetValue<IDsiDriveModbus>(out drvModbus)
                                                  select drvModbus;

            foreach (IDsiDriveModbus drive in drives)
            {
                // We don't need to delete any drive that is RS-232.  This configuration
                // is held inside the RS-232 module.
                if ((drive.Port != m_owner.ModbusMasterPort) &&
                    (drive.Port != this.Owner.Port))
                {
                    ((DsiParameterItem)drive.CommDataRate.Parameter).ResetInternalValues(utcTimeStamp);
                    ((DsiParameterItem)drive.CommNodeAddr.Parameter).ResetInternalValues(utcTimeStamp);
                }
            }
        }

        public MelvizaModuleDataStore SaveConfigData(SaveConfigOptions options)
        {
            DsiCommModbusConfigData data = new DsiCommModbusConfigData();

            data.CommNodes = new List<byte>();
            data.SlaveData = new List<SlaveConfigData>();

            if (m_owner.ModbusMaster.IsNotNull())
            {
                // Save the MasterDrive drives' node addr
                foreach (IDsiCommNodeAddr nodeAddr in m_owner.ModbusMaster.DriveAddresses)
                {
                    if (nodeAddr.IsNull())
                    {
                        // A placeholder 0 keeps CommNodes indexed like DriveAddresses;
                        // LoadConfigData reads it back by position.
                        data.CommNodes.Add(0);
                    }
                    else
                    {
                        data.CommNodes.Add(nodeAddr.LastRead.Value_Data);
                    }
                }
            }

            // Grab all the other ports
            IDsiDriveModbus drvModbus = null;
            IEnumerable<IDsiDriveModbus> drives = from m
                                                  in m_owner.Node.Ports.Values
                                                  where m.Data_TryGetValue<IDsiDriveModbus>(out drvModbus)
                                                  select drvModbus;
            foreach (IDsiDriveModbus drive in drives)
            {
                // We don't need to delete any drive that is RS-232.  This configuration
                // is held inside the RS-232 module.
                if ((drive.Port != m_owner.ModbusMasterPort) &&
                    (drive.Port != this.Owner.Port))
                {
                    // Slaves are keyed by port rather than by position, so a load matches them to
                    // whatever drives are present then.
                    SlaveConfigData newSlave = new SlaveConfigData()
                    {
                        Port = drive.Port,
                        DriveNode = drive.CommNodeAddr.LastRead.Value_Data
                    };
                    data.SlaveData.Add(newSlave);
                }
            }

            return data;
        }

        public void LoadConfigData(MelvizaModuleDataStore loadObject, LoadConfigOptions options)
        {
            DsiCommModbusConfigData data = (DsiCommModbusConfigData)loadObject;

            if (m_owner.ModbusMaster.IsNotNull())
            {
                // Load the MasterDrive drives' node addr
                for (int i = 0; i < m_owner.ModbusMaster.DriveAddresses.Count; ++i)
                {
                    DsiNodeAddr nodeAddr = (DsiNodeAddr)m_owner.ModbusMaster.DriveAddresses[i];
                    if (nodeAddr.IsNotNull())
                    {
                        byte storedNodeAddr = 0;
                        // A saved list shorter than the current DriveAddresses leaves the extra
                        // addresses loaded as 0, and extra saved entries are ignored.
                        if (data.CommNodes.Count > i)
                        {
                            storedNodeAddr = data.CommNodes[i];
                        }
                        nodeAddr.LoadConfigData(storedNodeAddr, loadObject.UtcTimeStamp, options);
                    }
                }
            }

            // Create a dictionary for all the vailable drive comm node addresses
            Dictionary<byte, SlaveConfigData> slaves = new Dictionary<byte, SlaveConfigData>();
            foreach (SlaveConfigData sl in data.SlaveData)
            {
                // Dictionary.Add throws on a duplicate port, so saved data with two slaves on one
                // port fails the whole load.
                slaves.Add(sl.Port, sl);
            }

            // Grab all the other ports
            IDsiDriveModbus drvModbus = null;
            IEnumerable<IDsiDriveModbus> drives = from m
                                                  in m_owner.Node.Ports.Values
                                                  where m.Data_TryGetValue<IDsiDriveModbus>(out drvModbus)
                                                  select drvModbus;
            foreach (IDsiDriveModbus drive in drives)
            {
                // We don't need to delete any drive that is RS-232.  This configuration
                // is held inside the RS-232 module.
                if ((drive.Port != m_owner.ModbusMasterPort) &&
                    (drive.Port != this.Owner.Port))
                {
                    byte port = drive.Port;
                    byte node = 0;
                    SlaveConfigData slave;
                    // A drive with no saved entry for its port is loaded with node 0 rather than
                    // being left unchanged.
                    if (slaves.TryGetValue(port, out slave))
                    {
                        node = slave.DriveNode;
                    }
                    ((DsiNodeAddr)drive.CommNodeAddr).LoadConfigData(node, loadObject.UtcTimeStamp, options);
                }
            }
        }

        public MelvizaModuleDataStore GetNewConfigObj()
        {
            return new DsiCommModbusConfigData();
        }

        public ResponseMessage UploadConfigData(LongTaskData taskData, DsiUploadDataOptions options)
        {
            // Get our drives and include the MasterDrives count
            IDsiDriveModbus drvModbus = null;
            IList<IDsiDriveModbus> drives = (from m
                                             in m_owner.Node.Ports.Values
                                             where m.Data_TryGetValue<IDsiDriveModbus>(out drvModbus)
                                             select drvModbus).ToList();

            int nMasterDrivesCnt = 0;
            if (m_owner.ModbusMaster.IsNotNull())
            {
                nMasterDrivesCnt = m_owner.ModbusMaster.DriveAddresses.Count;
            }
            
            // Calculate total possible steps
            double total = 1 + nMasterDrivesCnt + (drives.Count * 2);
            // current only advances for uploaded drives and the master steps are never added, so
            // progress can lag before the final jump to 1.0.
            int current = 0;

            // Inform the progress control that we are starting
            taskData.ProgressTask.UpdateCompletion(current / total, String.Empty);

            // Upload the addr comm address data for the drive count and Master comm nodes
            ResultInfo result = m_owner.UploadAddrData_Small(taskData);
            if (!result.IsSuccess)
            {
                // there was a problem uploading the Master comm nodes.
                return new ResponseMessage(taskData.UserToken, result, DateTime.UtcNow);
            }

            foreach (IDsiDriveModbus drive in drives)
            {
                // We don't need to upload any drive that is RS-232.  This configuration
                // will be held inside the RS-232 data block.
                if ((drive.Port != m_owner.ModbusMasterPort) &&
                    (drive.Port != this.Owner.Port))
                {
                    // Tell the progress control that we are about to start uploading this drive
                    taskData.ProgressTask.UpdateCompletion(current / total, String.Empty);

                    // Upload the Comm data rate and Comm node address
                    current += 2;
                    result = ((DsiDriveModbus)drive).UploadAddrData_Small(taskData);
                    // The first failing drive stops the upload and its failure is returned; later
                    // drives are not uploaded.
                    if (!result.IsSuccess)
                    {
                        // there was a problem uploading this drive.
                        return new ResponseMessage(taskData.UserToken, result, DateTime.UtcNow);
                    }
                }
            }

            // Inform the progress control that we are done
            taskData.ProgressTask.UpdateCompletion(1.0, String.Empty);

            return new ResponseMessage(taskData.UserToken, ResultInfo.GetSuccessResult(), DateTime.UtcNow);
        }

        public ResponseMessage DownloadConfigData(LongTaskData taskData)
        {
            // Get our drives
            IDsiDriveModbus drvModbus = null;
            IList<IDsiDriveModbus> drives = (from m
                                             in m_owner.Node.Ports.Values
                                             where m.Data_TryGetValue<IDsiDriveModbus>(out drvModbus)
                                             select drvModbus).ToList();

            // Calculate total possible steps
            double total = 1 + (drives.Count * 2);
            int current = 0;

            // Increment for Master - This is all included in setting the number of drives
            // on the Master.
            ++current;

            foreach (IDsiDriveModbus drive in drives)
            {
                // We don't need to download any drive that is RS-232.  This configuration
                // will be held inside the RS-232 data block.
                if ((drive.Port != m_owner.ModbusMasterPort) &&
                    (drive.Port != this.Owner.Port))
                {
                    // Tell the progress control that we are about to start downloading this drive
                    taskData.ProgressTask.UpdateCompletion(current / total, String.Empty);

                    // Download the Comm data rate and Comm node address
                    current += 2;
                    ResultInfo result = ((DsiDriveModbus)drive).DownloadAddrData_Small(taskData);
                    // The first failing drive stops the download; drives already written keep
                    // their new values.
                    if (!result.IsSuccess)
                    {
                        // there was a problem downloading this drive.
                        return new ResponseMessage(taskData.UserToken, result, DateTime.UtcNow);
                    }
                }
            }

            // Inform the progress control that we are done
            taskData.ProgressTask.UpdateCompletion(1.0, String.Empty);

            return new ResponseMessage(taskData.UserToken, ResultInfo.GetSuccessResult(), DateTime.UtcNow);
        }
    }
}
