/*
 * Configures multidrive Modbus communication for a drive module. During initialization it reads
 * its config node to find the port of the Modbus master module and the multidrive master type,
 * then resolves the master's IDsiModbusMaster and builds the required-data and address-data config
 * objects. When the node forces a reload, it reads the drive addresses first and then the drive
 * count and Pf520 multidrive setting from the master, without waiting on the user. A port change
 * that touches the master's port looks the master up again. LoadRequiredMultidriveValues fills
 * master and drive config values under one timestamp without any device communication.
 */
using System;
using BRIROTO.DataModel;
using ElnoVan;
using BRIROTO.BasicObjects;
using System.Linq;
using System.Xml;
using BRIROTO.StdDrive.DPI;

namespace BRIROTO.StdDrive.DSI.MultiDrive_Modbus
{
    #region Class DsiCommModbus
    internal class DsiCommModbus : DsiModuleData, IDsiCommModbus
    {
        /// <summary>
        /// Passed to the base constructor; CloneWithoutData uses the parameterless constructor, so
        /// clones keep this identity.
        /// </summary>
        internal const string IDsiCommModbusGuid = "9752259A-3DDD-4DDC-BE1F-B7E5F9EFB559";

        //Fields our class should initialize during initialize module
        #region
        private DsiCommRequired m_commRequired;
        private DsiAddrData m_addrData;
        private DsiModbusMaster m_modbusMaster;
        #endregion

        /// <summary>
        /// Initialize.
        /// </summary>
        public DsiCommModbus()
            : base(new Guid(DsiCommModbus.IDsiCommModbusGuid))
        {
            // Stays -1 until a numeric ModbusMaster entry is parsed, and RefreshMasterPort is only
            // reached after that.
            ModbusMasterPort = -1;
        }

        #region IInitialize Members

        protected override ResultInfo InitializeDsi(BRIROTO.DataModel.Storage.MelvizaModuleDataStore loadObject, XmlNode loadNode,
            ProgressTask progressTask, InitializeFrom canInitializeFrom, out InitializeFrom didInitializeFrom)
        {
            didInitializeFrom = InitializeFrom.NotInitialized;

            // In boot mode this returns success before any config is parsed. didInitializeFrom
            // stays NotInitialized, and the required-data and address-data objects stay null.
            if (this.DeviceInfo.SupportBits.LastRead.Value_Data.HasBit(DsiSupportBits.BootMode))
            {
                return ResultInfo.GetSuccessResult();
            }

            bool gotMulti = false, gotModbus = false;
            byte port;
            foreach (XmlNode child in loadNode.ChildNodes)
            {
                switch (child.Name)
                {
                    case "ModbusMaster":
                        // A numeric value names the master's port. The PortsChanged handler is
                        // attached here so later moves of that port re-resolve the master. Any
                        // other text takes the master interface from this module's Owner, and the
                        // cast requires it to be a DsiModbusMaster.
                        if (byte.TryParse(child.InnerText, out port))
                        {
                            this.Node.PortsChanged += Node_PortsChanged;
                            this.ModbusMasterPort = port;
                            RefreshMasterPort();
                        }
                        else
                        {
                            m_modbusMaster = (DsiModbusMaster)this.Owner.Data_GetValue<IDsiModbusMaster>();
                        }
                        gotModbus = true;
                        break;
                    case "MultiDriveMaster":
                        gotMulti = true;
                        // Enum.Parse throws if the text names no MultiDriveMaster member; this is
                        // not caught here.
                        this.MasterType = (MultiDriveMaster)Enum.Parse(typeof(MultiDriveMaster), child.InnerText);
                        break;
                }
            }

            // Both entries must be present in the node, or initialization fails with an exception
            // result that names the module.
            if (!gotModbus || !gotMulti)
            {
                return new ExceptionResult(new Exception("IUX config file is missing information for: " + this.Owner.ModuleID.ToString()));
            }

            m_commRequired = new DsiCommRequired(this);
            m_addrData = new DsiAddrData(this);

            didInitializeFrom = InitializeFrom.Config;

            // Both reload options run the same two uploads. Their results are not checked, so a
            // failed read leaves initialization successful.
            if (this.Node.ForceReload == ForceReloadOptions.CommParameters)
            {
                UploadAddrData_Small(new LongTaskData(progressTask));
                UploadRequiredData_Small(new LongTaskData(progressTask));
            }
            else if (this.Node.ForceReload == ForceReloadOptions.ForceComplete)
            {
                //Should never happen since we can't be configured already.  Left for saftey.
                UploadAddrData_Small(new LongTaskData(progressTask));
                UploadRequiredData_Small(new LongTaskData(progressTask));
            }

            return ResultInfo.GetSuccessResult();
        }

        private void Node_PortsChanged(object sender, PortsChanged e)
        {
            // Events that arrive after disposal, or before initialization has fully completed, are
            // ignored.
            if (this.IsDisposed || this.InitResult.InitAmount != InitializedAmount.Full)
            {
                return;
            }
            bool refresh = false;
            foreach (PortChange change in e.ChangedPorts)
            {
                // A change counts when the master's port is either the source or the destination
                // of any move. ModbusMasterPort itself is not changed, so the refresh picks up
                // whatever module now sits at that port number.
                if (change.OriginalPort == this.ModbusMasterPort ||
                    change.NewPort == this.ModbusMasterPort)
                {
                    refresh = true;
                }
            }
            if (refresh)
            {
                this.RefreshMasterPort();
            }
        }
        private void RefreshMasterPort()
        {
            Module mastermod;
            // If no module occupies the port, the previously resolved master is kept.
            if (!this.Node.Ports.TryGetValue((Byte)this.ModbusMasterPort, out mastermod))
            {
                return;
            }
            IDsiModbusMaster newModbusMaster;
            // The out value is assigned even when TryGetValue fails, so a module without the
            // interface can leave the master as whatever that out value is.
            mastermod.Data_TryGetValue<IDsiModbusMaster>(out newModbusMaster);
            m_modbusMaster = (DsiModbusMaster)newModbusMaster;
        }

        #endregion

        /// <summary>
        /// Clone using only base data and not any that this class defines.
        /// </summary>
        /// <returns>Cloned instance.</returns>
        protected override CacheableObject CloneWithoutData()
        {
            return new DsiCommModbus();
        }

        /// <summary>
        /// Gets the port where our master device lives.  This may be the same as port.
        /// -1 if this is a master.
        /// </summary>
        /// <value>The modbus master port.</value>
        public int ModbusMasterPort { get; private set; }

        #region IDsiCommModbus Members

        /// <summary>
        /// Null until a master has been resolved, including in boot mode or when no module is found
        /// at the port.
        /// </summary>
        public IDsiModbusMaster ModbusMaster { get { return m_modbusMaster; } }
        public IDsiModbusConfig ModbusRequiredData { get { return m_commRequired; } }
        public IDsiModbusConfig ModbusAddrData { get { return m_addrData; } }
        public MultiDriveMaster MasterType { get; private set; }

        /// <summary>
        /// Loads CFG objects with values as if they were read from the device but without any device
        /// communication.  The intent of this function is to prevent systems from being in an initialized
        /// but unconfigured state until the user configures the device.
        /// </summary>
        public void LoadRequiredMultidriveValues()
        {
            // One timestamp is shared by every loaded value, so they all appear to come from the
            // same read.
            DateTime timeStamp = DateTime.UtcNow;

            //This may not be available in the project
            if (this.ModbusMaster.IsNotNull())
            {
                // A null Parameter means the item is absent from the project. The count written is
                // derived from the node's current ports.
                if (this.m_modbusMaster.DriveCount.Parameter.IsNotNull())
                {
                    DsiCommDriveCount timeDrive = (DsiCommDriveCount)this.ModbusMaster.DriveCount;
                    timeDrive.LoadConfigData(timeDrive.GetDriveCountForCurrentPorts(), timeStamp, LoadConfigOptions.None);
                }

                if (this.m_modbusMaster.Pf520Multidrive.IsNotNull() && 
                    this.m_modbusMaster.Pf520Multidrive.Parameter.IsNotNull())
                {
                    Pf520MultiDriveCfg timeCfg = (Pf520MultiDriveCfg)this.m_modbusMaster.Pf520Multidrive;
                    // GetParValue(true) returns 0 for a module on a port above 0. Otherwise it
                    // returns the primary module's MasterType as an int, or the parameter default
                    // when there is no primary module or it lacks IDsiCommModbus.
                    timeCfg.LoadConfigData(timeCfg.GetParValue(true), timeStamp, LoadConfigOptions.None);
                }
            }

            IDsiDriveModbus foundModbus = null;
            // The Where lambda assigns foundModbus as a side effect, and Select then reads it.
            // This works because LINQ runs Where and Select one element at a time.
            foreach (DsiDriveModbus drvModbus in this.Node.Ports.Values.Where(m=> 
                m.Data_TryGetValue<IDsiDriveModbus>(out foundModbus)).Select(m => foundModbus))
            {
                //This may not be available in the project
                //Skip our master port since we've already got it.
                if (drvModbus.Port != this.ModbusMasterPort && drvModbus.Port != this.Port)
                {
                    if (drvModbus.CommDataRate.Parameter.IsNotNull())
                    {
                        ((DsiDriveDataRate)drvModbus.CommDataRate).LoadConfigData(
                            ((DsiDriveDataRate)drvModbus.CommDataRate).GetParValue(true), timeStamp, LoadConfigOptions.None);
                    }

                    if (drvModbus.CommFormat.Parameter.IsNotNull())
                    {
                        ((DsiCommFormat)drvModbus.CommFormat).LoadConfigData(
                            ((DsiCommFormat)drvModbus.CommFormat).GetParValue(true), timeStamp, LoadConfigOptions.None);
                    }
                    if (((Pf520MultiDriveCfg)drvModbus.Pf520Multidrive).IsNotNull() &&
                        drvModbus.Pf520Multidrive.Parameter.IsNotNull())
                    {
                        ((Pf520MultiDriveCfg)drvModbus.Pf520Multidrive).LoadConfigData(
                            ((Pf520MultiDriveCfg)drvModbus.Pf520Multidrive).GetParValue(true),
                            timeStamp, LoadConfigOptions.None);
                    }
                }
            }
        }

        /// <summary>
        /// Upload subset of the address data.
        /// </summary>
        /// <param name="taskData">Progress Tracker Object to use.</param>
        /// <returns>Result of upload attempt.</returns>
        internal ResultInfo UploadAddrData_Small(LongTaskData taskData)
        {
            ResultInfo response;
            if (this.ModbusMaster.IsNotNull())
            {
                foreach (var drvAddr in m_modbusMaster.DriveAddresses)
                {
                    //This is how "primary" is denoted in the config table
                    if (drvAddr.IsNotNull())
                    {
                        // Null entries are skipped. The first failed read returns its failure at
                        // once, and the remaining addresses are not read.
                        response = taskData.TryTask(() => drvAddr.SynchronousRead(MessagePriority.FromDeviceRetry)).ResultInfo;
                        if (!response.IsSuccess)
                        {
                            return response;
                        }
                    }
                }
            }
            return ResultInfo.GetSuccessResult();
        }

        internal ResultInfo UploadRequiredData_Small(LongTaskData taskData)
        {
            ResultInfo response;
            if (this.ModbusMaster.IsNotNull())
            {
                // The drive count is read before the Pf520 setting, and a failure returns before
                // the Pf520 read is attempted. DriveCount is not null-checked, unlike
                // Pf520Multidrive.
                response = taskData.TryTask(() => m_modbusMaster.DriveCount.SynchronousRead(MessagePriority.FromDeviceRetry)).ResultInfo;
                if (!response.IsSuccess)
                {
                    return response;
                }

                if (this.ModbusMaster.Pf520Multidrive.IsNotNull())
                {
                    response = taskData.TryTask(() => m_modbusMaster.Pf520Multidrive.SynchronousRead(MessagePriority.FromDeviceRetry)).ResultInfo;
                    if (!response.IsSuccess)
                    {
                        return response;
                    }
                }
            }
            // With no master resolved, nothing is read and success is returned.
            return ResultInfo.GetSuccessResult();
        }

        #endregion
    }
    #endregion
}
