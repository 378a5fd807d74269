/*
 * Builds the fault module for a drive: initialization takes the fault count and the fault data
 * list either from a stored definition object or from the online device, then fills a sorted list
 * with one fault object per instance. Support flags read from the device info decide whether the
 * data list is queried at all. SaveDefinitionData copies the count and data list into
 * DpiFaultsDefinitionData, which writes and reads them as XML with hex-encoded values.
 * InitializeDpi casts its load object back to that type when the definitions-tool source is
 * allowed.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.DataModel.Storage;
using BRIROTO.StdDrive.DPI.BasicParameters;
using BRIROTO.StdDrive.DPI.Faults;
using BRIROTO.StdDrive.DPI.Parameters;
using log4net;
using ElnoVan;

namespace BRIROTO.StdDrive.DPI
{
    /// <summary>
    /// The Faults Basic Module.
    /// </summary>
    internal class DpiFaults : DpiModuleData, IDpiFaults, IDefinitionModuleData
    {
        #region Class Members
        internal static ILog logger = LogManager.GetLogger(typeof(DpiFaults));
        /// <summary>
        /// Parsed into the Guid passed to the base constructor, so it identifies this module to the
        /// base class.
        /// </summary>
        internal const string IDpiFaultsGuid = "02FAE38C-5B12-4cad-9D10-C11045A23040";
        private DpiFaultCommand m_faultCommand;
        /// <summary>
        /// Keyed by 1-based fault instance number, kept in ascending order; filled only by
        /// InitializeDpi.
        /// </summary>
        private SortedList<ushort, IDpiFault> m_faults;
        private ReadOnlyDictionary<ushort, IDpiFault> m_roFaults;
        private FaultTripInstance m_faultTripInstance;
        private FaultParameterReference m_faultParameterReference;
        private NumberOfRecordedFaults m_numberOfRecordedFaults;
        #endregion

        #region Constructors
        /// <summary>
        /// The command, trip instance, parameter reference and recorded-count helpers each receive
        /// this module as their owner. The read-only Faults view is built once here over m_faults.
        /// </summary>
        public DpiFaults()
            : base(new Guid(IDpiFaultsGuid))
        {
            m_faultCommand = new DpiFaultCommand(this);
            m_faults = new SortedList<ushort, IDpiFault>();
            m_roFaults = new ReadOnlyDictionary<ushort, IDpiFault>(m_faults);
            m_faultTripInstance = new FaultTripInstance(this);
            m_faultParameterReference = new FaultParameterReference(this);
            m_numberOfRecordedFaults = new NumberOfRecordedFaults(this);
        }
        #endregion

        #region OverridenMethods
        /// <summary>
        /// The definitions-tool source is checked first, so it wins when both source bits are set.
        /// If neither bit is set, the fault count stays 0 and FaultDataList is not assigned, yet
        /// the call still reports success.
        /// </summary>
        protected override ResultInfo InitializeDpi(MelvizaModuleDataStore loadObject, XmlNode loadNode, 
            ProgressTask progressTask, InitializeFrom canInitializeFrom, out InitializeFrom didInitializeFrom)
        {
            // The out value must be set before any return; it stays None for boot mode,
            // cancellation and failed reads.
            didInitializeFrom = InitializeFrom.None;
            // The finally block reports full completion to the progress task on every exit,
            // including early returns and exceptions.
            try
            {
                // A device in boot mode returns success with no faults, and IsInternational and
                // the support flags keep their previous values.
                if (DpiInterpreter.IsInBootMode(DeviceInfo.SupportBits.LastRead.Value_Data))
                {
                    return ResultInfo.GetSuccessResult();
                }

                // Can Assume Device Info is Loaded by this time.
                IsInternational = DpiInterpreter.IsUnicode(DeviceInfo.ExtendedSupportBits.LastRead.Value_Data);

                // Both flags come from the constant option bits. SupportsFaultDataList gates the
                // data-list read on the online path.
                SupportsFaultDataList = EnumHelper.IsBitSetUInt64(DeviceInfo.SupportBits.ConstantOptions, DpiProductSupportOptions.FaultData);
                SupportsOnlyFirstInstance = EnumHelper.IsBitSetUInt64(DeviceInfo.SupportBits.ConstantOptions, DpiProductSupportOptions.Fault_OnlyInstance1);

                // Stays 0 unless a source branch sets it, in which case the creation loop below
                // adds nothing.
                ushort numberOfInstance = 0;
                // Filled only on the online path; the definitions path takes its list straight
                // from the load object.
                Dictionary<ushort, DpiParameterDescriptor> dataList = new Dictionary<ushort, DpiParameterDescriptor>();
                // Read the Items
                if (EnumHelper.IsBitSetUInt32(canInitializeFrom, InitializeFrom.DefinitionsTool))
                {
                    // *********************************************************** METHOD 1 START **************************************************************
                    // From the file
                    DpiFaultsDefinitionData defData = (DpiFaultsDefinitionData)loadObject;

                    // 1A. Get the NumberOfFaults
                    numberOfInstance = defData.NumberOfFaults;

                    // 1B. Get the FaultDataList
                    FaultDataList = new ReadOnlyDictionary<ushort, DpiParameterDescriptor>(defData.FaultDataList);

                    // Records which source was actually used, so the caller can tell it from the
                    // sources that were merely allowed.
                    didInitializeFrom |= InitializeFrom.DefinitionsTool;
                    // *********************************************************** METHOD 1 END ****************************************************************
                }
                else if (EnumHelper.IsBitSetUInt32(canInitializeFrom, InitializeFrom.OnlineDevice))
                {
                    // *********************************************************** METHOD 2 START **************************************************************
                    // OR from the online device (fallback)
                    // 2A. Get the number of faults
                    ResponseMessage<ushort> numInstResp = Translator.ReadNumberOfInstances(Port.Number, IsVirtualDevice, MessagePriority.LowPriority_2);
                    // Cancellation is checked before the read result, so a cancel wins over a
                    // failed read.
                    if (progressTask.Cancel)
                    {
                        return ResultInfo.GetCanceledResult();
                    }
                    if (!numInstResp.ResultInfo.IsSuccess)
                    {
                        // The translator's failure result is passed back unchanged, and no faults
                        // are created.
                        return numInstResp.ResultInfo;
                    }
                    numberOfInstance = numInstResp.ResponseData;

                    // 2B. Get the FaultDataList
                    if (SupportsFaultDataList)
                    {
                        // When the device does not advertise fault data, dataList stays empty and
                        // FaultDataList becomes an empty view.
                        ResponseMessage<Dictionary<ushort, ushort>> faultListResp = Translator.ReadFaultDataList(Port.Number,
                            IsVirtualDevice, MessagePriority.LowPriority_2);
                        if (progressTask.Cancel)
                        {
                            return ResultInfo.GetCanceledResult();
                        }
                        if (!faultListResp.ResultInfo.IsSuccess)
                        {
                            return faultListResp.ResultInfo;
                        }

                        // 2C. Convert the ParameterNumbers to ParameterDescriptors
                        IDpiParameterClass parameterClass;
                        // If the owner has no parameter class, the device list is dropped and
                        // initialization still succeeds with an empty data list.
                        if (Owner.Data_TryGetValue<IDpiParameterClass>(out parameterClass))
                        {
                            // The response keys are not used. Each entry is keyed by its value,
                            // the parameter number, and numbers that are not found among the
                            // parameters are skipped.
                            foreach (KeyValuePair<ushort, ushort> kvp in faultListResp.ResponseData)
                            {
                                IDpiParameterInstance instance;
                                if (parameterClass.Parameters.TryGetValue(kvp.Value, out instance))
                                {
                                    dataList.Add(kvp.Value, instance.Descriptor);
                                }
                            }
                        }
                    }
                    // Assigned even when empty, so after an online load FaultDataList is never
                    // null.
                    FaultDataList = new ReadOnlyDictionary<ushort, DpiParameterDescriptor>(dataList);
                    didInitializeFrom |= InitializeFrom.OnlineDevice;
                    // *********************************************************** METHOD 2 END ****************************************************************
                }

                // Instance numbers start at 1. For example, numberOfInstance = 3 adds keys 1, 2
                // and 3, each with a DpiFault built for that number.
                for (ushort i = 0; i < numberOfInstance; i++)
                {
                    m_faults.Add((ushort)(i + 1), new DpiFault(this, (ushort)(i + 1)));
                }

                return ResultInfo.GetSuccessResult();
            }
            finally
            {
                progressTask.UpdateCompletion(1.0d, string.Empty);
            }
        }

        /// <summary>
        /// Returns a fresh module with no faults and no data list; it is filled only by a later
        /// initialization.
        /// </summary>
        protected override CacheableObject CloneWithoutData()
        {
            return new DpiFaults();
        }
        #endregion

        /// <summary>
        /// Returns null when the base translator does not implement IDpiFaultsTranslator, because
        /// of the as cast.
        /// </summary>
        internal IDpiFaultsTranslator Translator
        {
            get
            {
                return base.Translator as IDpiFaultsTranslator;
            }
        }
        #region IDpiFaults Members

        public bool IsInternational { get; private set; }

        public IDpiFaultCommand FaultCommand
        {
            get 
            { 
                return m_faultCommand;
            }
        }

        public ReadOnlyDictionary<ushort, IDpiFault> Faults
        {
            get
            {
                return m_roFaults;
            }
        }

        public IDpiFaultTripInstance FaultTripInstance
        {
            get
            {
                return m_faultTripInstance;
            }
        }

        /// <summary>
        /// Set by InitializeDpi from whichever source was used.
        /// </summary>
        public ReadOnlyDictionary<ushort, DpiParameterDescriptor> FaultDataList { get; internal set; }

        public IDpiNumberOfRecordedFaults NumberOfRecordedFaults
        {
            get
            {
                return m_numberOfRecordedFaults;
            }
        }

        public IDpiFaultParameterReference FaultParameterReference
        {
            get
            {
                return m_faultParameterReference;
            }
        }

        public bool SupportsFaultDataList { get; internal set; }

        public bool SupportsOnlyFirstInstance { get; internal set; }
        #endregion

        #region Definitions
        public uint DefinitionLoadRatio
        {
            get
            {
                return 0x000002;
            }
        }

        public MelvizaModuleDataStore GetNewDefinitionObj()
        {
            return new DpiFaultsDefinitionData();
        }

        /// <summary>
        /// The saved count is the number of faults created at initialization. The data list is
        /// copied into a new Dictionary, so changes to the returned object do not reach this
        /// module.
        /// </summary>
        public MelvizaModuleDataStore SaveDefinitionData()
        {
            DpiFaultsDefinitionData loadObj = new DpiFaultsDefinitionData();
            loadObj.NumberOfFaults = (ushort)m_faults.Count;
            loadObj.FaultDataList = new Dictionary<ushort, DpiParameterDescriptor>(this.FaultDataList);
            return loadObj;
        }
        #endregion
    }

    /// <summary>
    /// Holds the fault count and the map from parameter number to descriptor that DpiFaults saves
    /// and reloads.
    /// </summary>
    internal class DpiFaultsDefinitionData : MelvizaModuleDataStore
    {
        #region Xml Strings
        private const string XmlNumberOfFaults = "NumberOfFaults";
        private const string XmlFaultDataList = "FaultDataList";
        private const string XmlFaultItem = "FaultItem";
        private const string XmlFaultPar = "FaultPar";
        private const string XmlParDesc = "ParDesc";
        #endregion

        public ushort NumberOfFaults;
        public Dictionary<ushort, DpiParameterDescriptor> FaultDataList;

        /// <summary>
        /// Both fields are reset first, so a missing element loads as 0 or an empty list. Children
        /// are dispatched on reader.Name, and unknown element names are ignored.
        /// </summary>
        public override void LoadData(XmlReaderEx reader)
        {
            NumberOfFaults = 0;
            FaultDataList = new Dictionary<ushort, DpiParameterDescriptor>();

            string strValue;
            foreach (string childs in reader.ChildNodes)
            {
                switch (reader.Name)
                {
                    case XmlNumberOfFaults:
                        strValue = reader.ReadElementContentAsString();
                        // The count is stored as hex text. Text that does not parse throws, with
                        // the raw value in the message.
                        if (!Math2.TryParseHex(strValue, out NumberOfFaults))
                        {
                            throw new Exception("Unable to parse the number of faults in the list from DB: " + strValue);
                        }
                        break;
                    case XmlFaultDataList:
                        ReadFaultDataList(reader);
                        break;
                }
            }
        }

        /// <summary>
        /// Each FaultItem must carry both attributes as hex; a missing or unparsable attribute
        /// throws. Other child elements are skipped. A repeated FaultPar overwrites the earlier
        /// entry through the indexer, so the last one wins.
        /// </summary>
        private void ReadFaultDataList(XmlReaderEx reader)
        {
            ushort faultPar;
            uint parDesc;
            foreach (string childs in reader.ChildNodes)
            {
                if (reader.Name == XmlFaultItem)
                {
                    if (!reader.MoveToAttribute(XmlFaultPar))
                    {
                        throw new Exception("Fault Parameter not found in DB");
                    }
                    if (!Math2.TryParseHex(reader.Value, out faultPar))
                    {
                        throw new Exception("Fault Parameter could not be parsed from DB: " + reader.Value);
                    }
                    if (!reader.MoveToAttribute(XmlParDesc))
                    {
                        throw new Exception("Fault Parameter Desc. not found in DB");
                    }
                    if (!Math2.TryParseHex(reader.Value, out parDesc))
                    {
                        throw new Exception("Fault Parameter Desc. could not be parsed from DB: " + reader.Value);
                    }
                    FaultDataList[faultPar] = (DpiParameterDescriptor)parDesc;
                }
            }
        }

        /// <summary>
        /// The count element is always written. The list element is left out when the list is
        /// empty, which LoadData reads back as an empty dictionary.
        /// </summary>
        public override void SaveData(System.Xml.XmlWriter writer)
        {
            writer.WriteElementString(XmlNumberOfFaults, Math2.ToHexString(NumberOfFaults));
            if (FaultDataList.Count > 0)
            {
                writer.WriteStartElement(XmlFaultDataList);
                foreach (KeyValuePair<ushort, DpiParameterDescriptor> kvp in FaultDataList)
                {
                    writer.WriteStartElement(XmlFaultItem);
                    writer.WriteAttributeString(XmlFaultPar, Math2.ToHexString(kvp.Key));
                    // The descriptor is written as its uint value, matching the uint parse and
                    // cast in ReadFaultDataList.
                    writer.WriteAttributeString(XmlParDesc, Math2.ToHexString((uint)kvp.Value));
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }
        }
    }
}
