/*
 * Builds the Modbus master's view of its drive-count, slave node-address and optional PF520
 * multi-drive parameters from an XML config node, then keeps them current from parameter updates.
 * InitializeDsi maps each child element to a parameter number in the owner's DSI parameter list,
 * wraps that parameter, and adds its internal value to the single DirectUpdate's items.
 * m_update_Update receives those values and routes each one to the wrapper whose parameter number
 * matches. The handler relies on InitializeDsi having created the wrappers first.
 */
using System;
using System.Collections.Generic;
using BRIROTO.DataModel;
using BRIROTO.StdDrive.DPI;
using BRIROTO.BasicObjects;
using BRIROTO.Comm.Message;
using System.Collections.ObjectModel;
using System.Diagnostics.Contracts;
using ElnoVan;
using System.Xml;
using BRIROTO.StdDrive.DPI.RA_Modbus;
using BRIROTO.StdDrive.DSI.RA_Modbus;
using System.Globalization;

namespace BRIROTO.StdDrive.DSI.MultiDrive_Modbus
{
    /// <summary>
    /// class for the comm devices
    /// </summary>
    public class DsiModbusMaster : DsiModuleData, IDsiModbusMaster
    {
        #region Static

        /// <summary>
        /// MELVIZA Module ID's
        /// </summary>
        internal const string IDsiModbusMasterGuid = "CF4C8293-F77B-4E56-8755-B67E15E56F46";

        #endregion
        
        #region Private Fields

        /// <summary>
        /// Set from the required DriveCount element.
        /// </summary>
        private DsiCommDriveCount m_driveCount;
        /// <summary>
        /// Set only when a Pf520Multidrive element is present, so it may stay null.
        /// </summary>
        private Pf520MultiDriveCfg m_multiDriveCfg;

        /// <summary>
        /// Shared by every wrapped parameter, so a single handler receives all of their updates.
        /// </summary>
        private readonly DirectUpdate m_update = new DirectUpdate();

        #endregion
        
        #region Construction

        /// <summary>
        /// constructor
        /// </summary>
        public DsiModbusMaster()
            :base(new Guid(IDsiModbusMasterGuid))
        {
            m_update.Update += new EventHandler<EventArgs<DirectUpdateInfo>>(m_update_Update);
            // The handler is attached once here, before InitializeDsi adds any items.
            m_update.CallbackData = CallbackData.CheckConnection; 
        }


        #endregion

        #region DsiModuleData Implementation
        
        /// <summary>
        /// Initialization
        /// </summary>
        /// <param name="loadObject">gets the Dsi Config Data object to initialize with (may be null)</param>
        /// <param name="loadNode">load node</param>
        /// <param name="progressTask">global progress task for the loadobject (is never null)</param>
        /// <param name="canInitializeFrom">object as initialization options, but for now.</param>
        /// <param name="didInitializeFrom">indicating how object was initialized</param>
        protected override ResultInfo InitializeDsi(BRIROTO.DataModel.Storage.MelvizaModuleDataStore loadObject, XmlNode loadNode, ProgressTask progressTask, InitializeFrom canInitializeFrom, out InitializeFrom didInitializeFrom)
        {
            // Stays None on the boot-mode return and on the missing-data failure.
            didInitializeFrom = InitializeFrom.None;

            //if the device is in boot mode, don't try to load the rest of the data
            if(DeviceInfo.SupportBits.LastRead.Value_Data.HasBit(DsiSupportBits.BootMode))
            {
                // In boot mode every wrapper and DriveAddresses stay unset, yet the result is
                // still success.
                return ResultInfo.GetSuccessResult();
            }

            // Each element's inner text is a parameter number used as an index into these
            // parameters.
            IDsiParameters dsiParameters = Owner.Data_GetValue<IDsiParameters>();

            foreach (XmlNode childNode in loadNode.ChildNodes)
            {
                switch(childNode.Name)
                {
                    // Both the parameter number and the OneDrive attribute are parsed with the
                    // invariant culture, and ushort.Parse throws on malformed text.
                    case "DriveCount":
                        {
                            //pull out the device count information
                            ushort parameterNumb = ushort.Parse(childNode.InnerText, CultureInfo.InvariantCulture);
                            // OneDrive is read unconditionally, unlike FirstSlave below.
                            ushort oneDriveAttr = ushort.Parse(childNode.Attributes["OneDrive"].Value, CultureInfo.InvariantCulture);

                            m_driveCount = new DsiCommDriveCount(this, dsiParameters.Parameters[parameterNumb], oneDriveAttr);
                            m_update.Items.Add(dsiParameters.Parameters[parameterNumb].InternalValue);
                        }
                        break;

                    // Builds one address wrapper per drive index below 5, taken from consecutive
                    // parameters that start at the given number.
                    case "Slaves":
                        {
                            ushort parameterNumb = ushort.Parse(childNode.InnerText, CultureInfo.InvariantCulture);
                            // With no FirstSlave attribute, index 0 maps to the first parameter.
                            ushort firstSlave = 0;
                            XmlAttribute firstSlaveAttr = childNode.Attributes["FirstSlave"];
                            if (firstSlaveAttr.IsNotNull())
                            {
                                firstSlave = ushort.Parse(firstSlaveAttr.Value, CultureInfo.InvariantCulture);
                            }
                            ushort driveAddr;
                            List<IDsiCommNodeAddr> tmpDcsAddrList = new List<IDsiCommNodeAddr>();
                            // Indices below FirstSlave get null entries so that list position
                            // still equals drive index.
                            for (driveAddr = 0; driveAddr < firstSlave; driveAddr++)
                            {
                                tmpDcsAddrList.Add(null); 
                            }
                            for (; driveAddr < 5; driveAddr++)
                            {
                                // The offset keeps parameters consecutive from parameterNumb, for
                                // example parameterNumb 10 and FirstSlave 1 give index 0 null and
                                // indices 1 to 4 using parameters 10 to 13.
                                IDsiParameterItem tmpDcsAddrParam = dsiParameters.Parameters[(ushort)(parameterNumb + driveAddr - firstSlave)];
                                tmpDcsAddrList.Add(new DsiNodeAddr(this, tmpDcsAddrParam));
                                m_update.Items.Add(tmpDcsAddrParam.InternalValue);
                            }
                            // Replaces any earlier collection, so a repeated Slaves element keeps
                            // only the last one.
                            this.DriveAddresses = new ReadOnlyCollection<IDsiCommNodeAddr>(tmpDcsAddrList);
                        }
                        break;

                    // Optional, and its absence does not fail initialization.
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
            if (m_driveCount.IsNull() || this.DriveAddresses.IsNull())
            {
                // DriveCount and Slaves are required, and the check runs only after all child
                // elements have been read.
                return new ExceptionResult(new Exception("IUX config file is missing information for: " + Owner.ModuleID));
            }

            //set up as successful
            didInitializeFrom = InitializeFrom.FileOrCopy;

            //return success
            return ResultInfo.GetSuccessResult();
        }

        /// <summary>
        /// Create a clone without data
        /// </summary>
        /// <returns>Returns a new instance of the object without any data</returns>
        protected override CacheableObject CloneWithoutData()
        {
            // Only a fresh instance is returned, so the wrappers and addresses are rebuilt by a
            // later InitializeDsi.
            return new DsiModbusMaster();
        }

        #endregion

        #region Update

        #region DirectUpdate

        /// <summary>
        /// Matches the incoming value's parameter number against the drive count, then the
        /// multi-drive parameter, then each drive address, and updates the first kind that matches.
        /// </summary>
        void m_update_Update(object sender, EventArgs<DirectUpdateInfo> e)
        {
            //get the parameter item
            IDsiParameterValue<DsiInternalValue> paramValue = e.Value.DataSource as IDsiParameterValue<DsiInternalValue>;
            // Values whose source is not a DSI parameter value are ignored.
            if (paramValue.IsNull()) { return; }

            if (m_driveCount.Parameter.Number == paramValue.ParameterItem.Number)
            {
                // The raw internal value is converted to a count by the wrapper before it is
                // stored with the update's timestamp.
                m_driveCount.UpdateValue(m_driveCount.GetCountValue(((KindredData<DsiInternalValue>)e.Value.Data).Value_Data.Value), e.Value.Data.UtcTimeStamp);
            }
            else if (m_multiDriveCfg.IsNotNull() && m_multiDriveCfg.Parameter.Number == paramValue.ParameterItem.Number)
            {
                // Guarded by IsNotNull because this wrapper exists only when its element was
                // configured.
                m_multiDriveCfg.UpdateValue(m_multiDriveCfg.GetIsValid(((KindredData<DsiInternalValue>)e.Value.Data).Value_Data.Value), e.Value.Data.UtcTimeStamp);
            }
            else
            {
                // The address list is scanned last, so a parameter number shared with the count or
                // the multi-drive parameter never reaches it.
                foreach (DsiNodeAddr driveAddr in DriveAddresses)
                {
                    // Skips the null padding entries below FirstSlave.
                    if (driveAddr.IsNull()) { continue; }
                    if (driveAddr.Parameter.Number == paramValue.ParameterItem.Number)
                    {
                        // The raw internal value is truncated to a byte to form the node address.
                        driveAddr.UpdateValue((byte)((KindredData<DsiInternalValue>)e.Value.Data).Value_Data.Value, e.Value.Data.UtcTimeStamp);
                    }
                }
            }

        }




        #endregion
        #endregion

        #region IDsiCommDrive::IDsiCommDrive

        /// <summary>
        /// Gets the device count
        /// </summary>
        public IDsiCommDriveCount DriveCount
        {
            // Null until InitializeDsi reads a DriveCount element.
            get { return m_driveCount; }
        }

        /// <summary>
        /// Gets the multidrive command
        /// </summary>
        public IPf520MultiDriveCfg Pf520Multidrive
        {
            // Null when no Pf520Multidrive element was configured.
            get { return m_multiDriveCfg; }
        }

        /// <summary>
        /// A collection of child drives
        /// </summary>
        public ReadOnlyCollection<IDsiCommNodeAddr> DriveAddresses { get; private set; }


        #endregion
    }
}
