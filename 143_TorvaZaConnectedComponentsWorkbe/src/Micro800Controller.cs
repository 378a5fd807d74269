/*
 * Holds a Micro800 controller's identity and capability counts, copied from the SuperTDB
 * singleton, and builds its default offline configuration objects. Both the constructor and
 * Initialize run PreInitialize, which marks every count -1 as unloaded and clears the decoded
 * types. Initialize then overwrites the counts from SuperTDB, chooses a family name, decodes
 * input, output and power supply types from BaseProductType, and subscribes to user name changes
 * through the bridge manager. GetDefaultConfiguration turns each GUID that SuperTDB lists into a
 * new CIP object and appends a universal port auto configuration. The family checks and universal
 * port queries read SuperTDB directly.
 */
using ZalveLia.Acf;
using ZalveLia.Acf.Control.Iec61131;
using TorvaZa.ConnectedComponentsWorkbench;
using TorvaZa.ConnectedComponentsWorkbench.CCWSingletons;
using TorvaZa.ConnectedComponentsWorkbench.CCWUtilities;
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel.DataProtection;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel.DLGRCP;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
using System;
using System.Collections.Generic;
using System.Linq;
using SELDALOR.Micro800.Motion;

namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel
{
    public class Micro800Controller : IMicro800Controller
    {
        #region Public Methods 

        /// <summary>
        /// Runs the same reset as Initialize, so a controller that was never initialized reports -1
        /// for every count and the enum zero values for the three decoded types.
        /// </summary>
        public Micro800Controller()
        {
            PreInitialize();
        }

        /// <summary>
        /// Identification of the Modular product
        /// </summary>
        public CIPProductID ProductID
        {
            get;
            private set;
        }

        /// <summary>
        /// Catalog ID
        /// </summary>
        public string CatalogID
        {
            get;
            private set;
        }

        /// <summary>
        /// Vendor (CIP assigned) Product code of the product
        /// </summary>
        public int ProductCode
        {
            get;
            private set;
        }

        /// <summary>
        /// Micro800 series
        /// </summary>
        public int Series
        {
            get;
            private set;
        }

        /// <summary>
        /// FW OS revision
        /// </summary>
        public MajorMinorRevision FWOSRevision
        {
            get;
            private set;
        }

        public string ProductFamilyName
        {
            get;
            private set;
        }

        /// <summary>
        /// Number of Embedded Inputs
        /// </summary>
        public int NumberOfEmbeddedInputs
        {
            get;
            private set;
        }

        /// <summary>
        /// Number of Embedded Outputs
        /// </summary>
        public int NumberOfEmbeddedOutputs
        {
            get;
            private set;
        }

        /// <summary>
        /// Number of filter groups
        /// </summary>
        public int NumberOfFilterGroups
        {
            get;
            private set;
        }

        /// <summary>
        /// Number of latch groups
        /// </summary>
        public int NumberOfLatchGroups
        {
            get;
            private set;
        }

        /// <summary>
        /// Number of PTO Engines
        /// </summary>
        public int NumberOfPTOs
        {
            get;
            private set;
        }

        /// <summary>
        /// Number of HSCs
        /// </summary>
        public int NumberOfHSCs
        {
            get;
            private set;
        }

        /// <summary>
        /// Number of EIIs
        /// </summary>
        public int NumberOfEIIs
        {
            get;
            private set;
        }

        /// <summary>
        /// Number of EII Cfg Objects
        /// </summary>
        public int NumberOfEIICfgs
        {
            get;
            private set;
        }

        /// <summary>
        /// Number of STIs
        /// </summary>
        public int NumberOfSTIs
        {
            get;
            private set;
        }

        /// <summary>
        /// Number of Embedded serial ports
        /// </summary>
        public int NumberOfEmbeddedSerialPorts
        {
            get;
            private set;
        }

        /// <summary>
        /// Number of Embedded Ethernet ports.
        /// </summary>
        public int NumberofEmbeddedEthernetPorts
        {
            get;
            private set;
        }

        /// <summary>
        /// Number of Universal Ports 
        /// </summary>
        public int NumberOfUPMs
        {
            get;
            private set;
        }

        /// <summary>
        /// Number of NEOs
        /// </summary>
        public int NumberOfNeos
        {
            get;
            // Unlike the other counts, this setter is public, so code outside the class can
            // replace the value that Initialize reads from SuperTDB.
            set;
        }

        /// <summary>
        /// Packed word from which UpdateDerivedProperties decodes the input, output and power
        /// supply types; -1 means it has not been loaded.
        /// </summary>
        public int BaseProductType
        {
            get;
            private set;
        }

        /// <summary>
        /// Number of Interrupts
        /// </summary>
        public int NumberOfInterrupts
        {
            get;
            private set;
        }

        /// <summary>
        /// The maximum memory
        /// </summary>
        public int MaxUserMemory
        {
            get;
            private set;
        }

        /// <summary>
        /// The maximum DATA memory
        /// </summary>
        public int MaxUserDataMemory
        {
            get;
            private set;
        }
        /// <summary>
        /// The maximum LCD Variable Count
        /// </summary>
        public int MaxLCDVariable
        {
            get;
            private set;
        }
        /// <summary>
        /// Null whenever BaseProductType is -1; it is set only by UpdateDerivedProperties, like the
        /// two fields below.
        /// </summary>
        ControllerInputType? inputType;

        /// <summary>
        /// The Controller Input type bit
        /// </summary>
        public ControllerInputType InputType
        {
            // Falls back to the enum's zero value when nothing has been decoded, so an unloaded
            // controller reads the same as a decoded zero field.
            get { return inputType ?? default(ControllerInputType); }
        }

        ControllerOutputType? outputType;

        /// <summary>
        /// The Controller Output type bit
        /// </summary>
        public ControllerOutputType OutputType
        {
            get { return outputType ?? default(ControllerOutputType); }
        }

        ControllerPowerSupplyType? powerSupplyType;

        /// <summary>
        /// The Controller Power Supply type bit
        /// </summary>
        public ControllerPowerSupplyType PowerSupplyType
        {
            get { return powerSupplyType ?? default(ControllerPowerSupplyType); }
        }

        /// <summary>
        /// Set by Initialize and replaced later whenever HandleUserNameChange receives a bridge
        /// notification.
        /// </summary>
        public string UserName { get; set; }

        /// <summary>
        /// Marks every numeric capability as unknown with -1, then clears the decoded types.
        /// CatalogID, ProductID, FWOSRevision, ProductFamilyName and UserName are left as they
        /// were.
        /// </summary>
        private void PreInitialize()
        {
            NumberOfEmbeddedInputs = -1;
            NumberOfEmbeddedOutputs = -1;
            NumberOfFilterGroups = -1;
            NumberOfLatchGroups = -1;
            NumberOfPTOs = -1;
            NumberOfHSCs = -1;
            NumberOfEIIs = -1;
            NumberOfEIICfgs = -1;
            NumberOfSTIs = -1;
            NumberOfEmbeddedSerialPorts = -1;
            NumberofEmbeddedEthernetPorts = -1;
            NumberOfUPMs = -1;
            NumberOfNeos = -1;
            NumberOfInterrupts = -1;
            BaseProductType = -1;
            ProductCode = -1;
            MaxUserMemory = -1;
            MaxUserDataMemory = -1;
            Series = -1;
            MaxLCDVariable = -1;
            // BaseProductType is -1 at this point, so this always sets the three decoded type
            // fields to null.
            UpdateDerivedProperties();
        }

        /// <summary>
        /// The catalog ID and user name come from the caller; everything else comes from SuperTDB,
        /// so the result reflects whatever product SuperTDB currently describes.
        /// </summary>
        public void Initialize(string catalogID, string userName)
        {
            CatalogID = catalogID;
            UserName = userName;

            // ProductID is read before the reset, which does not touch it.
            ProductID = SuperTDB.Instance.ProductID;
            // Clears the counts and decoded types before the fresh reads below replace them.
            PreInitialize();
            BaseProductType = SuperTDB.Instance.BaseProdType;
            ProductCode = SuperTDB.Instance.ProdCode;
            Series = SuperTDB.Instance.Series;
            FWOSRevision = SuperTDB.Instance.FWOSRevision;
            NumberOfEmbeddedInputs = SuperTDB.Instance.NumEmIn;
            NumberOfEmbeddedOutputs = SuperTDB.Instance.NumEmOut;
            NumberOfFilterGroups = SuperTDB.Instance.NumFilGp;
            NumberOfLatchGroups = SuperTDB.Instance.NumLatGp;
            NumberOfPTOs = SuperTDB.Instance.NumPTO;
            NumberOfHSCs = SuperTDB.Instance.NumHSC;
            NumberOfEIIs = SuperTDB.Instance.NumEII;
            NumberOfEIICfgs = SuperTDB.Instance.NumEIICfg;
            NumberOfSTIs = SuperTDB.Instance.NumSTI;
            NumberOfEmbeddedSerialPorts = SuperTDB.Instance.NumEmSer;
            NumberofEmbeddedEthernetPorts = SuperTDB.Instance.NumEmEth;
            NumberOfUPMs = SuperTDB.Instance.NumUPM;
            NumberOfNeos = SuperTDB.Instance.NumNEO;
            NumberOfInterrupts = SuperTDB.Instance.TotalInt;
            MaxUserDataMemory = SuperTDB.Instance.MaxUserDataMemory;
            MaxUserMemory = SuperTDB.Instance.MaxUserMemory;
            MaxLCDVariable = SuperTDB.Instance.MaxLCDVariable;
            // Takes the first family check that is true, in the order 810, 820, 830, 850. Any
            // other product, including one for which only IsMicro870 is true, is named Micro8x0.
            ProductFamilyName = IsMicro810() ? "Micro810" :
                                IsMicro820() ? "Micro820" :
                                IsMicro830() ? "Micro830" :
                                IsMicro850() ? "Micro850" :
                                "Micro8x0";
            // Must run after BaseProductType is set above. A loaded value other than -1 then fills
            // inputType, outputType and powerSupplyType instead of leaving them null.
            UpdateDerivedProperties();

            CCWSingleton.Instance.GetCCWBridgeManager().Unsubscribe(CCWBridgeManagerConstants.ControllerUserName, HandleUserNameChange);
            // Each value published under ControllerUserName is passed to HandleUserNameChange,
            // which overwrites UserName.
            CCWSingleton.Instance.GetCCWBridgeManager().Subscribe(CCWBridgeManagerConstants.ControllerUserName, (obj) => { HandleUserNameChange(obj); });
        }

        /// <summary>
        /// The payload is cast directly: a null payload sets UserName to null, and a non-string
        /// payload throws InvalidCastException.
        /// </summary>
        protected void HandleUserNameChange(object obj)
        {
            UserName = (String)obj;
        }

        /// <summary>
        /// The family checks query SuperTDB on each call rather than using values captured by
        /// Initialize.
        /// </summary>
        public bool IsMicro810()
        {
            return SuperTDB.Instance.IsMicro810;
        }
        public bool IsMicro820()
        {
            return SuperTDB.Instance.IsMicro820;
        }
        public bool IsMicro830()
        {
            return SuperTDB.Instance.IsMicro830;
        }
        public bool IsMicro850()
        {
            return SuperTDB.Instance.IsMicro850;
        }

        public bool IsMicro870()
        {
            return SuperTDB.Instance.IsMicro870;
        }

        public bool IsSimulator()
        {
            return SuperTDB.Instance.IsSimulator;
        }

        /// <summary>
        /// Returns false before Initialize, because NumberOfUPMs is then -1, and also for products
        /// with zero universal ports.
        /// </summary>
        public bool SupportUPM()
        {
            return NumberOfUPMs > 0;
        }

        /// <summary>
        /// Combines the local port count with SuperTDB's module lookup: with no ports it answers
        /// false without consulting SuperTDB.
        /// </summary>
        public bool SupportUPM(ushort venderID, ushort physicalID, ushort revision)
        {
            // Sanity check
            if (!SupportUPM())
                return false;

            return SuperTDB.Instance.IsSupportedUPM(venderID, physicalID, revision);
        }

        /// <summary>
        /// Uses the same port-count guard as SupportUPM, but the lookup asks whether the module is
        /// valid for the controller's firmware OS rather than whether it is supported.
        /// </summary>
        public bool IsValidForCurrentController(ushort vendorID, ushort physicalID, ushort revision)
        {
            if (!SupportUPM())
                return false;

            return SuperTDB.Instance.IsValidUPModuleForFWOS(vendorID, physicalID, revision);
        }

        /// <summary>
        /// Returns one object per recognized GUID from SuperTDB's offline configuration, in
        /// SuperTDB's order. A universal port auto configuration follows, added even when the
        /// controller has no universal ports.
        /// </summary>
        public List<ICIPConfigObject> GetDefaultConfiguration()
        {
            List<ICIPConfigObject> configObjects = new List<ICIPConfigObject>();

            // Get the defaults created from TDB.
            List<Guid> defaultObjects = SuperTDB.Instance.CreateOfflineConfiguration();
            foreach (Guid guid in defaultObjects)
            {
                // GUIDs that CreateCIPObject does not recognize come back null and are dropped
                // rather than added.
                CIPObject cipObject = CreateCIPObject(guid);
                if (cipObject != null)
                    configObjects.Add(cipObject);
            }

            // Built from the current universal port count, cast to ushort, and always placed last
            // in the list.
            UPAutoConfig universalPortAutoConfig = new UPAutoConfig((ushort)this.NumberOfUPMs);
            configObjects.Add(universalPortAutoConfig);

            return configObjects;
        }

        /// <summary>
        /// Compares the GUID against each known constant in turn and returns a new instance for the
        /// first match, so every call yields fresh objects; an unknown GUID returns null.
        /// </summary>
        private CIPObject CreateCIPObject(Guid guid)
        {
            if (guid == SuperTDBConstants.GUID_SerialPort)
                return new SerialPortObject();

            if (guid == SuperTDBConstants.GUID_DF1)
                return new DF1ComDriverObject();

            if (guid == SuperTDBConstants.GUID_Modbus)
                return new ModbusSerialLinkObject();

            if (guid == SuperTDBConstants.GUID_IOConfig)
                return new IOConfig();

            if (guid == SuperTDBConstants.GUID_IOAutoConfig)
                return new IOAutoConfig();

            if (guid == SuperTDBConstants.GUID_StatusFile)
                return new SystemStatus();

            if (guid == SuperTDBConstants.GUID_TrimPot)
                return new TrimPot();

            if (guid == SuperTDBConstants.GUID_ASCII)
                return new ASCIIComDriverObject();

            if (guid == SuperTDBConstants.GUID_USB)
                return new USBComDriverObject();

            if (guid == SuperTDBConstants.GUID_Port)
                return new PortClass();

            if (guid == SuperTDBConstants.GUID_RTCFile)
                return new RealTimeClock();

            if (guid == SuperTDBConstants.GUID_MemoryModule)
                return new MemoryModule();

            // Sized by the controller's universal port count, like the auto configuration added in
            // GetDefaultConfiguration.
            if (guid == SuperTDBConstants.GUID_UPConfig)
                return new UniversalPortConfig((ushort)this.NumberOfUPMs);

            if (guid == SuperTDBConstants.GUID_Identify)
            {
                // The service lookup uses an as cast, so a missing or differently typed provider
                // leaves ccwShellUtilities null. The identity object then keeps whatever name its
                // constructor gave it.
                ICCWShellUtilities ccwShellUtilities = CCWSingleton.Instance.GetServiceProvider(CCWSingleton.Provider_CCWShellUtilities) as ICCWShellUtilities;

                IdentityObject identityObject = new IdentityObject(SuperTDB.Instance.ProductID);
                if (ccwShellUtilities != null)
                {
                    IEnumerable<IAcfConfiguration> configs = ccwShellUtilities.GetConfigurations(ccwShellUtilities.GetServiceProvider());
                    // Only the first configuration's name is used; if there are none,
                    // Assigned_Name is not set.
                    if (configs != null && configs.FirstOrDefault() != null)
                        identityObject.Assigned_Name = configs.FirstOrDefault().Name;
                }
                return identityObject;
            }

            if (guid == SuperTDBConstants.GUID_TechSupportFaultLog)
                return new TechnicalSupportFaultLog();

            if (guid == SuperTDBConstants.GUID_PHI)
                return new ProcessorHardwareInformation();

            if (guid == SuperTDBConstants.GUID_EDS)
                return new EmbeddedEDS();

            if (guid == SuperTDBConstants.GUID_WallClockTime)
                return new WallClockTimeObject();

            if (guid == SuperTDBConstants.GUID_MODBUSMAP)
                return new MB_Server();

            if (guid == SuperTDBConstants.GUID_LCDOBJ)
                return new LCDObject();

            if (guid == SuperTDBConstants.GUID_TCPIP)
                return new TCPIPObject();

            if (guid == SuperTDBConstants.GUID_EthernetLink)
                return new EthernetLinkObject();

            if (guid == SuperTDBConstants.GUID_CIPMotionStatus)
                return new CIPMotionStatus(334);

            if (guid == SuperTDBConstants.GUID_CIPMotionEngineDiag)
                return new CIPMotionEngineDiag();

            // The motion objects are built from SuperTDB's current Motion and FBMotion data rather
            // than from this controller's fields.
            if (guid == SuperTDBConstants.GUID_CIPMotion)
                return new CIPMotion(SuperTDB.Instance.Motion);

            if (guid == SuperTDBConstants.GUID_ExpansionIOConfig)
                return new ExpansionIOConfig();

            if (guid == SuperTDBConstants.GUID_ExpansionIOAutoConfig)
                return new ExpansionIOAutoConfig();
            
            if (guid == SuperTDBConstants.GUID_ExpansionIOInputData)
                return new ExpansionIOInputData();

            if (guid == SuperTDBConstants.GUID_CIPFBMotion)
                return new CIPFBMotion(SuperTDB.Instance.FBMotion);

            if (guid == SuperTDBConstants.GUID_MotionHSCApplicationCIP)
                return new MotionHSCApplicationCIP();

            if (guid == SuperTDBConstants.GUID_HSCInstructionCIP)
                return new HSCInstructionsCIP();

            if (guid == SuperTDBConstants.GUID_RemoteLCDConfig)
                return new RemoteLCDConfig();

            if (guid == SuperTDBConstants.GUID_RemoteLCDBootConfig)
                return new RemoteLCDBootMessageConfig();

            if (guid == SuperTDBConstants.GUID_DatalogConfig)
            {
                // The datalog and recipe objects each get their own new DLGRCP_Config, so the two
                // managers do not share a configuration instance.
                DLGRCP_Config dlgrcpConfig = new DLGRCP_Config();
                DLG_Manager dlgManager = new DLG_Manager(dlgrcpConfig);
                return new DatalogObject(dlgManager);
            }

            if (guid == SuperTDBConstants.GUID_RecipeConfig)
            {
                DLGRCP_Config dlgrcpConfig = new DLGRCP_Config();
                RCP_Manager rpcManager = new RCP_Manager(dlgrcpConfig);
                return new RecipeObject(rpcManager);
            }

            if (guid == SuperTDBConstants.GUID_DataProtectionConfig)
                return new DataProtectionConfig();

            // Null signals an unrecognized GUID, which GetDefaultConfiguration skips.
            return null;
        }

        #endregion

        #region Private Methods
        /// <summary>
        /// Decodes three fields from BaseProductType with BitMath.Bits: ranges 8 to 11 for input, 4
        /// to 7 for output and 0 to 3 for power supply. The unloaded sentinel -1 yields nulls
        /// instead.
        /// </summary>
        private void UpdateDerivedProperties()
        {
            if (this.BaseProductType != -1)
            {
                this.inputType = (ControllerInputType)BitMath.Bits(this.BaseProductType, 8, 11);
                this.outputType = (ControllerOutputType)BitMath.Bits(this.BaseProductType, 4, 7);
                this.powerSupplyType = (ControllerPowerSupplyType)BitMath.Bits(this.BaseProductType, 0, 3);
            }
            else
            {
                this.inputType = null;
                this.outputType = null;
                this.powerSupplyType = null;
            }
        }

        #endregion
    }
}
