using System;
using System.Linq;
using BRIROTO.DataModel;
using BRIROTO.StdDrive.DPI;
using BRIROTO.BasicObjects;
using BRIROTO.Comm.Message;
using System.Diagnostics.Contracts;
using ElnoVan;
using System.Xml;
using BRIROTO.DataModel.AddIns;
using BRIROTO.StdDrive.DSI.RA_Modbus;
using BRIROTO.StdDrive.DPI.MultiDrive_Modbus;
using System.Globalization;

namespace BRIROTO.StdDrive.DSI.MultiDrive_Modbus
{
    /// <summary>
    /// DSI drive data for a Modbus multi-drive connection
    /// </summary>
    internal class DsiDriveModbus : DsiModuleData, IDsiDriveModbus
    {
        #region Static

        /// <summary>
        /// MELVIZA Module ID's
        /// </summary>
        internal const string IDsiDriveModbusGuid = "F9DD103B-55F2-402E-9270-CDC7D37592B3";

        #endregion
        
        #region Private Fields

        /// <summary>
        /// These are set only by InitializeDsi from the config XML. m_multiDriveCfg stays null when
        /// the XML has no Pf520Multidrive element.
        /// </summary>
        private DsiNodeAddr m_nodeAddr;
        private DsiDriveDataRate m_dataRate;
        private DsiCommFormat m_commFormat;
        private Pf520MultiDriveCfg m_multiDriveCfg;

        /// <summary>
        /// Each parameter value added to Items raises Update, which m_update_Update routes to the
        /// matching field.
        /// </summary>
        private readonly DirectUpdate m_update = new DirectUpdate();

        #endregion
        
        #region Construction

        /// <summary>
        /// constructor
        /// </summary>
        public DsiDriveModbus()
            : base(new Guid(IDsiDriveModbusGuid))
        {
            // The handler is attached in the constructor, so instances made by CloneWithoutData
            // route updates too.
            m_update.Update += new EventHandler<EventArgs<DirectUpdateInfo>>(m_update_Update);
            m_update.CallbackData = CallbackData.CheckConnection;
        }

        #endregion

        #region IDsiDriveModbus

        /// <summary>
        /// Comm Node Addr parameter
        /// </summary>
        public IDsiCommNodeAddr CommNodeAddr
        {
            get { return m_nodeAddr; }
        }

        /// <summary>
        /// Comm Data Rate parameter
        /// </summary>
        public IDsiDriveDataRate CommDataRate
        {
            get { return m_dataRate; }
        }

        /// <summary>
        /// Comm Format parameter
        /// </summary>
        public IDsiCommFormat CommFormat
        {
            get { return m_commFormat; }
        }

        /// <summary>
        /// Pf520 multi-drive parameter
        /// </summary>
        public IPf520MultiDriveCfg Pf520Multidrive
        {
            get { return m_multiDriveCfg; }
        }

        #endregion
        
        #region DsiModuleData Implementation
        
        /// <summary>
        /// ObjectVersion
        /// </summary>
        protected override Version ObjectVersion
        {
            get { return Version2_PF520; }
        }


        /// <summary>
        /// Initialize from load object
        /// </summary>
        /// <param name="loadObject">gets the Dsi Config Data object to initialize with (may be null)</param>
        /// <param name="loadNode">load node</param>
        /// <param name="progressTask">global progress task for the loadobject (is never null)</param>
        /// <param name="canInitializeFrom">A flag containing the initialization sources that can be picked</param>
        /// <param name="didInitializeFrom">A flag containing the initialization sources that were actually used</param>
        protected override ResultInfo InitializeDsi(BRIROTO.DataModel.Storage.MelvizaModuleDataStore loadObject, XmlNode loadNode, ProgressTask progressTask, InitializeFrom canInitializeFrom, out InitializeFrom didInitializeFrom)
        {
            // Assigned first because it is an out parameter. Boot mode and missing data then
            // report that no source was used.
            didInitializeFrom = InitializeFrom.None;

            //if the device is in boot mode, don't try to load the rest of the data
            if(DeviceInfo.SupportBits.LastRead.Value_Data.HasBit(DsiSupportBits.BootMode))
            {
                return ResultInfo.GetSuccessResult();
            }

            // The parameter numbers read from the XML are indexes into this collection.
            IDsiParameters dsiParameters = Owner.Data_GetValue<IDsiParameters>();

            //extract the node information
            foreach (XmlNode childNode in loadNode.ChildNodes)
            {
                switch(childNode.Name)
                {
                    case "NodeAddr":
                        {
                            // InvariantCulture makes the parse independent of the locale. Text
                            // that is not numeric, or is above 65535, throws.
                            ushort parameterNumb = ushort.Parse(childNode.InnerText, CultureInfo.InvariantCulture);
                            m_nodeAddr = new DsiNodeAddr(this, dsiParameters.Parameters[parameterNumb]);
                            // Registering the value makes later reads of this parameter update
                            // m_nodeAddr through m_update_Update.
                            m_update.Items.Add(dsiParameters.Parameters[parameterNumb].InternalValue);
                        }
                        break;

                    case "DataRate":
                        {
                            ushort parameterNumb = ushort.Parse(childNode.InnerText, CultureInfo.InvariantCulture);
                            // The Valid attribute is required here. If it is missing, indexing
                            // Attributes returns null and reading Value throws.
                            ushort validValue = ushort.Parse(childNode.Attributes["Valid"].Value, CultureInfo.InvariantCulture);
                            m_dataRate = new DsiDriveDataRate(this, dsiParameters.Parameters[parameterNumb], validValue);
                            m_update.Items.Add(dsiParameters.Parameters[parameterNumb].InternalValue);
                        }
                        break;

                    case "CommFormat":
                        {
                            ushort parameterNumb = ushort.Parse(childNode.InnerText, CultureInfo.InvariantCulture);
                            ushort validValue = ushort.Parse(childNode.Attributes["Valid"].Value, CultureInfo.InvariantCulture);
                            m_commFormat = new DsiCommFormat(this, dsiParameters.Parameters[parameterNumb], validValue);
                            m_update.Items.Add(dsiParameters.Parameters[parameterNumb].InternalValue);
                        }
                        break;

                    case "Pf520Multidrive":
                        {
                            ushort parameterNumb = ushort.Parse(childNode.InnerText, CultureInfo.InvariantCulture);
                            m_multiDriveCfg = new Pf520MultiDriveCfg(this, dsiParameters.Parameters[parameterNumb]);
                            m_update.Items.Add(dsiParameters.Parameters[parameterNumb].InternalValue);
                        }
                        break;
                }
            }

            //make sure we got all info
            if (m_dataRate.IsNull() || m_nodeAddr.IsNull() || m_commFormat.IsNull())
            {
                // Node address, data rate and format are required. Pf520Multidrive is optional.
                return new ExceptionResult(new Exception("IUX config file is missing information for: " + Owner.ModuleID));
            }

            //set up as successful
            didInitializeFrom = InitializeFrom.FileOrCopy;

            // if the file, if we're force reloading, download the data
            if (Node.ForceReload == ForceReloadOptions.NodeAndDetails)
            {
                // NodeAndDetails re-reads only the node address. ConfigDetails also re-reads rate,
                // format and multidrive. Read failures are ignored here, so initialization still
                // succeeds.
                UploadAddrData_Small(new LongTaskData(progressTask));
            }
            // check if we're just doing a config + details
            else if (Node.ForceReload == ForceReloadOptions.ConfigDetails)
            {
                UploadAddrData_Small(new LongTaskData(progressTask));
                UploadRequiredData_Small(new LongTaskData(progressTask));
            }
            


            //return success
            return ResultInfo.GetSuccessResult();
        }

        /// <summary>
        /// CloneWithoutData
        /// </summary>
        /// <returns></returns>
        protected override CacheableObject CloneWithoutData()
        {
            return new DsiDriveModbus();
        }

        #endregion

        #region Update
        #region DirectUpdate

        void m_update_Update(object sender, EventArgs<DirectUpdateInfo> e)
        {
            //get the parameter item
            IDsiParameterValue<DsiInternalValue> paramValue = e.Value.DataSource as IDsiParameterValue<DsiInternalValue>;
            // Updates whose source is not a parameter value are ignored.
            if (paramValue.IsNull()) { return; }

            // Matching is by parameter number, checked in this order: data rate, format, node
            // address.
            if (m_dataRate.Parameter.Number == paramValue.ParameterItem.Number)
            {
                m_dataRate.UpdateValue(m_dataRate.GetIsValid(((KindredData<DsiInternalValue>)e.Value.Data).Value_Data.Value), e.Value.Data.UtcTimeStamp);
            }
            else if (m_commFormat.Parameter.Number == paramValue.ParameterItem.Number)
            {
                m_commFormat.UpdateValue(m_commFormat.GetIsValid(((KindredData<DsiInternalValue>)e.Value.Data).Value_Data.Value), e.Value.Data.UtcTimeStamp);
            }
            else if (m_nodeAddr.Parameter.Number == paramValue.ParameterItem.Number)
            {
                // The value is cast to byte, which keeps only the low 8 bits. For example, 0x0102
                // becomes 2.
                m_nodeAddr.UpdateValue((byte)((KindredData<DsiInternalValue>)e.Value.Data).Value_Data.Value, e.Value.Data.UtcTimeStamp);
            }
            //update our multidrive value
            else
            {
                // Any other registered parameter is treated as the multidrive setting.
                m_multiDriveCfg.UpdateValue(m_multiDriveCfg.GetIsValid(((KindredData<DsiInternalValue>)e.Value.Data).Value_Data.Value), e.Value.Data.UtcTimeStamp);
            }
        }

        #region Data Required

        /// <summary>
        /// Uploads small amounts of changing data from the drive
        /// </summary>
        /// <remarks>This function and UploadConstantX_Small form the minimum amount of data needed to have a functional drive connection</remarks>
        /// <param name="taskData">The task's data</param>
        /// <returns>Returns success or failure</returns>
        internal ResultInfo UploadAddrData_Small(LongTaskData taskData)
        {
            //Upload shared data
            ResultInfo result = taskData.TryTask(() => CommNodeAddr.SynchronousRead(MessagePriority.Medium)).ResultInfo;
            // TryTask wraps the read. The first failure is returned unchanged.
            if (!result.IsSuccess) { return result; }

            return ResultInfo.GetSuccessResult();
        }

        /// <summary>
        /// Attempts to upload the data required for the parent drive
        /// </summary>
        /// <param name="taskData">Th task's data</param>
        /// <returns>Returns success or failure</returns>
        internal ResultInfo UploadRequiredData_Small(LongTaskData taskData)
        {
            //Upload shared data
            ResultInfo result = taskData.TryTask(() => CommDataRate.SynchronousRead(MessagePriority.Medium)).ResultInfo;
            // Reads stop at the first failure, so later values keep their previous LastRead.
            if (!result.IsSuccess) { return result; }

            result = taskData.TryTask(() => CommFormat.SynchronousRead(MessagePriority.Medium)).ResultInfo;
            if (!result.IsSuccess) { return result; }

            //if we have the multidrive command, read it as well.
            if (Pf520Multidrive.IsNotNull())
            {
                result = taskData.TryTask(() => Pf520Multidrive.SynchronousRead(MessagePriority.Medium)).ResultInfo;
                if (!result.IsSuccess) { return result; }
            }

            //return success
            return ResultInfo.GetSuccessResult();
        }
        #endregion

        #region Download
        /// <summary>
        /// Sends the comm node data to the drive
        /// </summary>
        /// <param name="taskData">The task's data</param>
        /// <returns>Returns success or failure</returns>
        internal ResultInfo DownloadAddrData_Small(LongTaskData taskData)
        {
            //upload the comm node data
            ResultInfo result = taskData.TryTask(() => CommNodeAddr.SynchronousWrite((byte)CommNodeAddr.LastRead, MessagePriority.Low)).ResultInfo;
            if (!result.IsSuccess) { return result; }

            return ResultInfo.GetSuccessResult();
        }

        /// <summary>
        /// Downloads the parent commands
        /// </summary>
        /// <param name="taskData">The task's data</param>
        /// <returns>Returns success or failure</returns>
        internal ResultInfo DownloadRequiredData_Small(LongTaskData taskData)
        {
            //upload the parent command data
            ResultInfo result = taskData.TryTask(() => CommDataRate.SynchronousWrite((bool)CommDataRate.LastRead, MessagePriority.Low)).ResultInfo;
            if (!result.IsSuccess) { return result; }

            //only upload this if it's true
            if (CommFormat.LastRead.Value_Data)
            {
                result = taskData.TryTask(() => CommFormat.SynchronousWrite(true, MessagePriority.Low)).ResultInfo;
                if (!result.IsSuccess) { return result; }
            }

            //only upload this if it's true
            if (CommDataRate.LastRead.Value_Data)
            {
                result = taskData.TryTask(() => CommDataRate.SynchronousWrite(true, MessagePriority.Low)).ResultInfo;
                if (!result.IsSuccess) { return result; }
            }

            //if we have the multi drive, upload it.
            if (Pf520Multidrive.IsNotNull() && Pf520Multidrive.LastRead.Value_Data)
            {
                result = taskData.TryTask(() => Pf520Multidrive.SynchronousWrite(true, MessagePriority.Low)).ResultInfo;
                if (!result.IsSuccess) { return result; }
            }

            //return success
            return ResultInfo.GetSuccessResult();
        }
        #endregion

        #endregion

        #endregion
    }
}
