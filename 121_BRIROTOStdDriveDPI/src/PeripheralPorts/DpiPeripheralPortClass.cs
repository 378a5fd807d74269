/*
 * Builds and maintains the peripheral-port data of a DPI drive node. This covers which peripheral
 * ports exist, one instance per port, the user-set and access-level selection lists, the smart and
 * status parameter lists, and several mask and reference values. InitializeDpi first reads XML
 * settings. It then runs a fixed list of Init steps that share one InitInformation record; each
 * step picks saved data or an online read and ORs the source it used into DidInitializeFrom. Later
 * steps depend on earlier ones, for example instances are built from the available-port bits and
 * choice text needs the choice lists. Save, load, upload, download and language methods then walk
 * the port instances, mostly for their access levels, while rating-table and
 * access-level-parameter hooks keep values in step after init.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BRIROTO.BasicObjects;
using BRIROTO.Comm;
using ElnoVan;
using ElnoVan.PerformanceMonitoring;
using BRIROTO.StdDrive.DPI.Parameters;
using BRIROTO.StdDrive.DPI.Selections;

#region Namespaces
using BRIROTO.DataModel;
using BRIROTO.DataModel.Storage;
using BRIROTO.StdDrive.DPI.RatingTable;
using BRIROTO.SharedUI;
using System.Diagnostics;
using BRIROTO.Comm.Message;
using BRIROTO.StdDrive.DPI.Node;
using BRIROTO.StdDrive.DPI.Config;
using BRIROTO.StdDrive.DPI.ComponentParameters;
using System.Collections;
using TELVEVIO.Logix.Cip.Basic;
using ParameterInstance = BRIROTO.StdDrive.DPI.Parameters.DpiParameterInstance;
using ParameterInstanceEnum = BRIROTO.StdDrive.DPI.Parameters.DpiParameterInstanceEnum;
using ParameterInstanceBit = BRIROTO.StdDrive.DPI.Parameters.DpiParameterInstanceBit;
using BRIROTO.StdDrive.DPI.DisplayLanguage;
using BRIROTO.StdDrive.DPI.Properties;
using System.Xml;
using BRIROTO.StdDrive.DPI.PeripheralPorts.PC;
using BRIROTO.StdDrive.DPI.Services;

#endregion

namespace BRIROTO.StdDrive.DPI.PeripheralPorts
{
    internal class DpiPeripheralPortClass : DpiLangModuleData, IDpiPeripheralPortClass, IDpiModuleData, IDpiLoadModuleData, IConfigModuleData, IDefinitionModuleData
    {
        #region Xml Strings

        /// <summary>
        /// Parsed into the Guid handed to the base constructor, so every instance of this class
        /// carries this identifier.
        /// </summary>
        internal const string IDpiPeripheralPortsGuid = "DE0256A2-451A-42A8-A55C-52613A022258";
        /// <summary>
        /// Element and attribute names compared exactly with XmlNode.Name and attribute lookups in
        /// InitializeDpi, UpdateDisallowedPeripherals and the driver-info parsers; XML that spells
        /// a name differently is silently skipped.
        /// </summary>
        internal const string UseActivePortsString = "UseActivePorts";
        internal const string DefaultAvailablePeriphPortsString = "DefaultAvailablePeriphPorts";
        internal const string DisallowedPeripheralsString = "DisallowedPeripherals";
        internal const string ExcludeString = "Exclude";
        internal const string FamilyString = "Family";
        internal const string ConfigString = "Config";
        internal const string PortString = "Port";
        internal const string PortNumberString = "PortNumber";
        internal const string DriverInfoStructureString = "DriverInfoStructure";
        internal const string DriverString = "Driver";
        internal const string DriverCodeString = "DriverCode";
        internal const string AdditionalSlotsString = "AdditionalSlots";
        internal const string QuantityLimitString = "QuantityLimit";

        #endregion

        #region Internal Class

        /// <summary>
        /// Per-call state passed to every Init step in turn: which sources are allowed, the saved
        /// stores, progress, XML fallbacks, and the union of sources the steps actually used.
        /// </summary>
        private class InitInformation
        {
            /// <summary>
            /// These four flags are decoded from the dbCanInitFrom and langCanInitFrom bit masks;
            /// Db flags steer definition steps, Lang flags steer the choice-text steps.
            /// </summary>
            public bool DbFromSaved;
            public bool DbFromConnection;
            public bool LangFromSaved;
            public bool LangFromConnection;
            /// <summary>
            /// Filled by an as-cast, so it is null when the store passed in has another type;
            /// LoadLanguage and ReloadLanguage set DbData to null and both Db flags to false.
            /// </summary>
            public DpiPeripheralPortsDefinitionData DbData;
            public DpiPeripheralPortLanguageData LangData;
            /// <summary>
            /// Each step ORs SavedData or OnlineConnection in here; InitializeDpi copies the total
            /// to its out parameter only when every step succeeds.
            /// </summary>
            public InitializeFrom DidInitializeFrom;
            public ProgressTask ProgressTask;
            /// <summary>
            /// Port bits from the DefaultAvailablePeriphPorts element; used only when an online
            /// read of peripheral ports fails on a data source older than Version1.
            /// </summary>
            public PortBitFlags XmlPortBitFlags;
            /// <summary>
            /// Driver lists keyed by port number from the XML; passed to each instance's
            /// LoadDefinitionData when ports are read online.
            /// </summary>
            public SortedList<ushort, List<DriverInfo>> XmlDriverInfo;
        }
        
        #endregion

        #region Fields

        private DpiLogicMaskActiveValue m_logicMaskActive;
        private DpiManualReferenceInformationValue m_manualReferenceInfo;
        private DpiPortMaskActiveValue m_portMaskActive;
        private DpiClassReferenceAndFeedbackValue m_referenceAndFeedbackInfo;
        private DpiSIClassReferenceAndFeedbackValue m_siReferenceAndFeedbackInfo;
        private DpiSmartParameterListValue m_smartParameterList;
        private DpiStatusParameterListValue m_statusParameterList;
        private DpiUserSetCommandValue m_userSetCommandWrite;
        private DpiWriteMaskActiveValue m_writeMaskActive;
        /// <summary>
        /// Keyed by peripheral port instance number; being a SortedList, every loop over
        /// PeripheralPorts.Values runs in ascending port order.
        /// </summary>
        private SortedList<ushort, IDpiPeripheralPortInstance> m_peripheralPorts;
        /// <summary>
        /// Appended to by InitAccessLevels only; its text comes from InitAccessLevelText, from the
        /// language data, or lazily from the access-level parameter's enum names.
        /// </summary>
        private List<SelectionChoice> m_AccessLevelSelections = new List<SelectionChoice>();
        internal object LockObject_1 = new object();
        /// <summary>
        /// Null until InitAccessLevelParamSync creates it once a non-zero AccessLevelParameter is
        /// found among the parameters; SyncAccessLevel uses it only while offline.
        /// </summary>
        private AccessLevelParameterSync m_accessLevelSync;

        /// <summary>
        /// Set from the UseActivePorts XML element; when true, upload, download and GetDownloadData
        /// iterate the node's ports (skipping port 0) instead of every peripheral instance.
        /// </summary>
        private bool m_useActivePorts;
        /// <summary>
        /// Family code to config codes read from DisallowedPeripherals; an empty set means the
        /// whole family is excluded, a non-empty set excludes only the listed configs.
        /// </summary>
        private Dictionary<uint, HashSet<uint>> m_excludedFamilyConfig = new Dictionary<uint, HashSet<uint>>();
        /// <summary>
        /// Set only when the owner holds a rating table; m_updates then watches its RatingCode so
        /// UpdateForRating reruns whenever the rating changes.
        /// </summary>
        private IDpiRatingTable m_ratingTable;
        private DirectUpdate m_updates;
        /// <summary>
        /// Virtual-device bits taken from the current rating's entry; RequiredVirtualDevs ORs them
        /// with m_RequiredVirtuals, and they are reset to 0 when no entry or no definition exists.
        /// </summary>
        private ushort m_RatingRequiredVirtuals;
        private RequiredVirtualDevices m_RequiredVirtuals;

        #endregion

        #region Constructors
        /// <summary>
        /// Creates every value object bound to this owner so the properties are never null, even
        /// for a port whose InitializeDpi later marks it unsupported.
        /// </summary>
        public DpiPeripheralPortClass()
            : base(new Guid(IDpiPeripheralPortsGuid))
        {
            m_peripheralPorts = new SortedList<ushort, IDpiPeripheralPortInstance>();
            m_logicMaskActive = new DpiLogicMaskActiveValue(this);
            m_manualReferenceInfo = new DpiManualReferenceInformationValue(this);
            m_portMaskActive = new DpiPortMaskActiveValue(this);
            m_referenceAndFeedbackInfo = new DpiClassReferenceAndFeedbackValue(this);
            m_siReferenceAndFeedbackInfo = new DpiSIClassReferenceAndFeedbackValue(this);
            m_smartParameterList = new DpiSmartParameterListValue(this);
            m_statusParameterList = new DpiStatusParameterListValue(this);
            m_userSetCommandWrite = new DpiUserSetCommandValue(this);
            m_writeMaskActive = new DpiWriteMaskActiveValue(this);

            // Provisional; InitializeDpi recomputes this from the port number before anything else
            // runs.
            IsSupported = true;
        }

        #endregion

        #region MelvizaModuleData Overrides
        /// <summary>
        /// Runs the XML read, then the ordered Init steps, then the rating and access-level hooks.
        /// The first failing step's result is returned; a cancel flagged during any step returns
        /// the canceled result; any exception is wrapped in an ExceptionResult. The finally block
        /// reports completion 1 on every path.
        /// </summary>
        protected override ResultInfo InitializeDpi(MelvizaModuleDataStore dbObject, MelvizaModuleDataStore langObject, XmlNode loadNode,
            ProgressTask progressTask, InitializeFrom dbCanInitFrom,
            InitializeFrom langCanInitFrom, out InitializeFrom didInitializeFrom)
        {
            // Cleared first so that every early return, whether boot mode, unsupported, failed or
            // canceled, reports that nothing was initialized.
            didInitializeFrom = 0;
            Version timeStamp = new Version();

            progressTask.UpdateCompletion(0, Resources.SettingUpPeripheralPorts);
            ResultInfo resultInfo;

            try
            {

                // Only the port-0 instance of this module is supported; on other ports the XML is
                // not parsed and the method returns success before any Init step runs.
                IsSupported = (Port.Number == 0);

                //No support for this based on drive
                if (DpiInterpreter.IsInBootMode(DeviceInfo.SupportBits.LastRead.Value_Data))
                    return ResultInfo.GetSuccessResult();

                // When the drive has the password object, the access-level instance, choice and
                // text steps, GetDownloadData and UpdateAccessLevel all do nothing.
                IsPasswordObjSupported = EnumHelper.IsBitSetUInt64(DeviceInfo.SupportBits.ConstantOptions,
                    DpiProductSupportOptions.PasswordObj);

                // These three mask values are initialized even when IsSupported is false, so they
                // are ready on every non-boot port.
                m_logicMaskActive.Initialize();
                m_portMaskActive.Initialize();
                m_writeMaskActive.Initialize();

                #region XML Read

                // Defaults kept when an element is missing: no fallback port bits, no driver info,
                // and access-level parameter 0, which turns off parameter sync and the lazy text
                // lookup.
                PortBitFlags xmlAvailablePorts = 0;
                SortedList<ushort, List<DriverInfo>> xmlDriverInfo = null;
                ushort xmlAccessLevelInstance = 0;

                if (IsSupported)
                {
                    foreach (XmlNode subNode in loadNode.ChildNodes)
                    {
                        if (subNode.Name == DefaultAvailablePeriphPortsString)
                        {
                            xmlAvailablePorts = ParseXmlPeriphPortList(subNode);
                        }
                        else if (subNode.Name == DriverInfoStructureString)
                        {
                            xmlDriverInfo = ParseXmlCompatibleDriverInfo(subNode);
                        }
                        else if (subNode.Name == UseActivePortsString)
                        {
                            bool value = false;

                            // Text that bool.TryParse rejects leaves m_useActivePorts at its
                            // previous value, false on a fresh object.
                            if (bool.TryParse(subNode.InnerText, out value))
                            {
                                this.m_useActivePorts = value;
                            }
                        }
                        else if (subNode.Name == "AccessLevelParameter")
                        {
                            // A failed parse writes 0 into the out variable, giving the same
                            // result as a missing element.
                            ushort.TryParse(subNode.InnerText, out xmlAccessLevelInstance);
                        }
                        else if (subNode.Name == DisallowedPeripheralsString)
                        {
                            // Several DisallowedPeripherals elements merge into the same
                            // dictionary rather than replacing each other.
                            UpdateDisallowedPeripherals(subNode);
                        }
                    }
                }

                #endregion

                if (!IsSupported)
                {
                    return ResultInfo.GetSuccessResult();
                }

                // Assigned before the steps so InitAccessLevelTextViaParam and
                // InitAccessLevelParamSync see the XML value.
                this.AccessLevelParameter = xmlAccessLevelInstance;

                InitInformation initInfo = new InitInformation
                {
                    DbFromSaved = EnumHelper.IsBitSetUInt32(dbCanInitFrom, InitializeFrom.SavedData),
                    DbFromConnection = EnumHelper.IsBitSetUInt32(dbCanInitFrom, InitializeFrom.OnlineConnection),
                    LangFromSaved = EnumHelper.IsBitSetUInt32(langCanInitFrom, InitializeFrom.SavedData),
                    LangFromConnection = EnumHelper.IsBitSetUInt32(langCanInitFrom, InitializeFrom.OnlineConnection),
                    DbData = dbObject as DpiPeripheralPortsDefinitionData,
                    LangData = langObject as DpiPeripheralPortLanguageData,
                    ProgressTask = progressTask,
                    DidInitializeFrom = InitializeFrom.NoInit,
                    XmlDriverInfo = xmlDriverInfo,
                    XmlPortBitFlags = xmlAvailablePorts
                };

                // Order matters. The selection instance must precede its choices and their text,
                // and the same holds for the access-level trio. InitAvailablePeripheralPorts must
                // precede InitPeripheralPorts, whose online path builds instances from the
                // AvailablePeripheralPorts bits.
                List<Func<InitInformation, ResultInfo>> initFuncs = new List<Func<InitInformation, ResultInfo>>()
                {
                    InitAvailablePeripheralPorts,
                    InitSmartParameters,
                    InitSelectionInstance,
                    InitSelections,
                    InitSelectionText,
                    InitStatusParameters,
                    InitAccessLevelInstance,
                    InitAccessLevels,
                    InitAccessLevelText,
                    InitControlSourceSelectParameters,
                    InitAvailablePorts,
                    InitRequiredVirtualDevices,
                    InitPeripheralPorts,
                    InitWriteMask,
                };

                foreach (Func<InitInformation, ResultInfo> initFunc in initFuncs)
                {
                    // Steps run one at a time; cancellation is tested only after a step returns,
                    // so a canceled run still finishes the step in progress and reports canceled
                    // even if that step failed.
                    resultInfo = initFunc(initInfo);

                    //if Canceled
                    if (progressTask.Cancel)
                        return InitResult.GetCanceledResult();

                    // The first failure stops the sequence; later steps do not run and
                    // didInitializeFrom stays 0.
                    if (!resultInfo.IsSuccess)
                        return resultInfo;
                }

                if (Owner.Data_TryGetValue(out this.m_ratingTable) && this.m_ratingTable.Supported)
                {
                    // Both callback kinds are requested for the RatingCode item; each update
                    // reaches Rating_Update, which recomputes the per-port driver lists.
                    this.m_updates = new DirectUpdate();
                    this.m_updates.CallbackData = CallbackData.Both;
                    this.m_updates.Update += Rating_Update;
                    this.m_updates.Items.Add(this.m_ratingTable.RatingCode);

                    // Applied once now so the ports reflect the current rating without waiting for
                    // the first change event.
                    UpdateForRating();
                }

                // Fetched without forcing its initialization; if it is already fully initialized
                // the sync is set up here, otherwise ModulesInitialized does it once the parameter
                // class reports in.
                IDpiParameterClass parameterClass = Owner.Data_GetValue_NoInitialize<IDpiParameterClass>();

                if (parameterClass.InitResult.InitAmount == InitializedAmount.FullInit)
                {
                    InitAccessLevelParamSync();
                }

                // Union of every source the steps used, for example SavedData | OnlineConnection
                // when some values came from the store and others from the drive.
                didInitializeFrom = initInfo.DidInitializeFrom;

                return ResultInfo.GetSuccessResult();

            }
            catch (Exception ex)
            {
                return new ExceptionResult(ex);
            }
            finally
            {
                progressTask.UpdateCompletion(1, string.Empty);
            }
        }

        /// <summary>
        /// Reads Exclude children that carry a Family attribute. For example Family=5 alone maps 5
        /// to an empty set, excluding the whole family; a second element Family=5 Config=2 adds 2
        /// to that same set, after which only config 2 of family 5 is excluded. Children with other
        /// names, or without a parsable Family, are ignored.
        /// </summary>
        private void UpdateDisallowedPeripherals(XmlNode node)
        {
            XmlAttribute attr;
            uint familyCode;
            HashSet<uint> configCodes;
            uint configCode;
            
            foreach (XmlNode childNode in node.ChildNodes)
            {
                if (childNode.Name == ExcludeString)
                {
                    // The attribute indexer yields null when the attribute is absent, hence the
                    // IsNotNull check before parsing.
                    attr = childNode.Attributes[FamilyString];

                    if (attr.IsNotNull() && Math2.TryParseInteger(attr.Value, out familyCode))
                    {
                        //Try to get the config inclusion list from the dictionary
                        if (!this.m_excludedFamilyConfig.TryGetValue(familyCode, out configCodes))
                        {
                            //Lazy Initialization
                            configCodes = new HashSet<uint>();
                            // The set is stored as soon as the family parses, so an Exclude with a
                            // missing or unparsable Config still marks the family present with
                            // whatever configs other elements add.
                            this.m_excludedFamilyConfig[familyCode] = configCodes;
                        }

                        attr = childNode.Attributes[ConfigString];

                        if (attr.IsNotNull() && Math2.TryParseInteger(attr.Value, out configCode))
                        {
                            configCodes.Add(configCode);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Answers from m_excludedFamilyConfig: an unknown family gives false, a family with an
        /// empty set gives true, and otherwise the result is whether the set holds the id's
        /// ConfigCode.
        /// </summary>
        public bool IsPeripheralExcluded(DpiId id)
        {
            HashSet<uint> exclusionConfigs;

            if (!this.m_excludedFamilyConfig.TryGetValue(id.FamilyCode, out exclusionConfigs))
                return false;

            if (exclusionConfigs.Count == 0)
                return true;

            return exclusionConfigs.Contains(id.ConfigCode);
        }

        /// <summary>
        /// Covers the order where the parameter class finishes initializing after this module.
        /// Nothing happens unless this module reached FullInit, and InitAccessLevelParamSync itself
        /// does nothing if a sync already exists, so a repeat call here is harmless.
        /// </summary>
        protected override void ModulesInitialized(IList<ModuleData> moduleData)
        {
            base.ModulesInitialized(moduleData);

            if (base.InitResult.InitAmount != InitializedAmount.FullInit)
                return;

            foreach (ModuleData module in moduleData)
            {
                if (module is IDpiParameterClass)
                {
                    InitAccessLevelParamSync();
                    // One matching module is enough, since the sync is built from the owner's
                    // parameter class, not from the module in the list.
                    break;
                }
            }

        }

        #region Init

        /// <summary>
        /// Picks the port bits in priority order. Saved data older than Version1, with a connection
        /// whose source is Version1 or newer, is re-read online. Otherwise saved data is used, then
        /// an online read, and with neither source the bits are 0. An online read failure falls
        /// back to the XML bits only when the source is older than Version1; otherwise the failure
        /// aborts init.
        /// </summary>
        private ResultInfo InitAvailablePeripheralPorts(InitInformation initInfo)
        {
            if (!IsSupported)
            {
                AvailablePeripheralPorts = 0;
                return ResultInfo.GetSuccessResult();
            }

            if (initInfo.DbFromSaved && initInfo.DbData.SavedVersion < Version1 && initInfo.DbFromConnection && (Translator.DataSourceVersion >= Version1))
            {

                // Re-reading here replaces pre-Version1 saved bits with the drive's current list.
                ResponseMessage<PortBitFlags> aPorts = Translator.ReadAvailablePeripheralPorts();

                if (!aPorts.ResultInfo.IsSuccess)
                {
                    if (Translator.DataSourceVersion < Version1)
                    {
                        aPorts.ResponseData = initInfo.XmlPortBitFlags;
                    }
                    else
                    {
                        return aPorts.ResultInfo;
                    }
                }

                // Either the drive's answer or, after a tolerated failure, the XML fallback
                // assigned just above.
                AvailablePeripheralPorts = aPorts.ResponseData;

                initInfo.DidInitializeFrom |= InitializeFrom.OnlineConnection;

                return ResultInfo.GetSuccessResult();
            }
            else if (initInfo.DbFromSaved)
            {
                // Saved data of any version is taken as is when the Version1 re-read condition
                // above did not hold.
                AvailablePeripheralPorts = initInfo.DbData.AvailablePeripheralPorts;
                initInfo.DidInitializeFrom |= InitializeFrom.SavedData;

                return ResultInfo.GetSuccessResult();
            }
            else if (initInfo.DbFromConnection)
            {
                ResponseMessage<PortBitFlags> aPorts = Translator.ReadAvailablePeripheralPorts();

                if (!aPorts.ResultInfo.IsSuccess)
                {
                    if (Translator.DataSourceVersion < Version1)
                    {
                        aPorts.ResponseData = initInfo.XmlPortBitFlags;
                    }
                    else
                    {
                        return aPorts.ResultInfo;
                    }
                }

                AvailablePeripheralPorts = aPorts.ResponseData;
                initInfo.DidInitializeFrom |= InitializeFrom.OnlineConnection;

                return ResultInfo.GetSuccessResult();
            }
            else
            {
                // No source at all leaves no peripheral ports, so InitPeripheralPorts creates no
                // instances online.
                AvailablePeripheralPorts = 0;
                return ResultInfo.GetSuccessResult();
            }
        }

        /// <summary>
        /// Saved lists are used only from Version1 or newer stores. Online, the list's opening read
        /// is started only when the drive reports SmartListFunction, yet OnlineConnection is
        /// recorded either way. With no usable source the list value is left as constructed.
        /// </summary>
        private ResultInfo InitSmartParameters(InitInformation initInfo)
        {
            if (initInfo.DbFromSaved && initInfo.DbData.SavedVersion >= Version1)
            {
                ((DpiSmartParameterListValue)SmartParameterList).SetValue(DateTime.MinValue, initInfo.DbData.SmartParameterList);
                initInfo.DidInitializeFrom |= InitializeFrom.SavedData;

                return ResultInfo.GetSuccessResult();
            }
            else if (initInfo.DbFromConnection && (Translator.DataSourceVersion >= Version1))
            {
                if (EnumHelper.IsBitSetUInt64(DeviceInfo.SupportBits.ConstantOptions, DpiProductSupportOptions.SmartListFunction))
                {
                    this.m_smartParameterList.OpeningRead(MessagePriority.High);
                }

                initInfo.DidInitializeFrom |= InitializeFrom.OnlineConnection;

                return ResultInfo.GetSuccessResult();
            }

            return ResultInfo.GetSuccessResult();
        }

        /// <summary>
        /// Resets the instance to 0, then takes a saved non-zero value from a Version1 or newer
        /// store. Failing that it reads online when the drive supports UserSet_PeripheralInst. For
        /// example, a saved instance of 0 with a connection falls through to the online read. A
        /// failed read aborts init; an instance left at 0 stops the online paths of InitSelections
        /// and InitSelectionText.
        /// </summary>
        private ResultInfo InitSelectionInstance(InitInformation initInfo)
        {
            bool readOnline = false;
            UserSetSelectionInstance = 0;

            if (initInfo.DbFromSaved && initInfo.DbData.SavedVersion >= Version1 && initInfo.DbData.UserSetSelectionInstance > 0)
            {
                UserSetSelectionInstance = initInfo.DbData.UserSetSelectionInstance;

                initInfo.DidInitializeFrom |= InitializeFrom.SavedData;
            }
            else if (initInfo.DbFromConnection && (Translator.DataSourceVersion >= Version1) && EnumHelper.IsBitSetUInt64(DeviceInfo.SupportBits.ConstantOptions, DpiProductSupportOptions.UserSet_PeripheralInst))
            {
                readOnline = true;
            }
            else
            {
                return ResultInfo.GetSuccessResult();
            }

            if (readOnline)
            {
                ResponseMessage<uint> instance = Translator.ReadUserSetSelectionInstance();

                if (!instance.ResultInfo.IsSuccess)
                {
                    return instance.ResultInfo;
                }

                UserSetSelectionInstance = instance.ResponseData;

                initInfo.DidInitializeFrom |= InitializeFrom.OnlineConnection;
            }

            return ResultInfo.GetSuccessResult();
        }

        /// <summary>
        /// Always starts from a new empty list. Saved Version1 or newer choices become entries
        /// whose text is the value as digits. Online, the choice count is read for
        /// UserSetSelectionInstance through the selections module's translator, using the
        /// international call when the drive has InternationalStrings. For example, a count of 3
        /// yields values 0, 1 and 2 with text "0", "1" and "2".
        /// </summary>
        private ResultInfo InitSelections(InitInformation initInfo)
        {
            bool readOnline = false;
            UserSetSelections = new List<SelectionChoice>();

            if (initInfo.DbFromSaved && initInfo.DbData.SavedVersion >= Version1)
            {
                foreach (ushort choice in initInfo.DbData.UserSetSelections)
                {
                    UserSetSelections.Add(new SelectionChoice { ChoiceValue = choice, ChoiceText = choice.ToString() });
                }

                initInfo.DidInitializeFrom |= InitializeFrom.SavedData;
            }
            else if (initInfo.DbFromConnection && (UserSetSelectionInstance != 0) && (Translator.DataSourceVersion >= Version1) && EnumHelper.IsBitSetUInt64(DeviceInfo.SupportBits.ConstantOptions, DpiProductSupportOptions.UserSet_PeripheralInst))
            {
                readOnline = true;
            }
            else
            {
                return ResultInfo.GetSuccessResult();
            }

            {
                // A missing selections module clears readOnline, so the step succeeds with an
                // empty list instead of failing.
                DpiSelections selection = Owner.Data_GetValue<IDpiSelections>() as DpiSelections;

                readOnline &= selection.IsNotNull();

                if (readOnline)
                {
                    ResponseMessage<ushort> choiceCount;

                    if (EnumHelper.IsBitSetUInt64(DeviceInfo.ExtendedSupportBits.ConstantOptions, DpiProductExtendedSupportOptions.InternationalStrings))
                    {
                        choiceCount = selection.Translator.ReadInternationalNumberOfChoices(0, false, UserSetSelectionInstance);
                    }
                    else
                    {
                        choiceCount = selection.Translator.ReadNumberOfChoices(0, false, UserSetSelectionInstance);
                    }

                    if (!choiceCount.ResultInfo.IsSuccess)
                    {
                        return choiceCount.ResultInfo;
                    }

                    // Capacity preset to the reported count; the list is assigned only after every
                    // entry is built, so a failed count read above leaves the empty list from the
                    // start of the step.
                    List<SelectionChoice> selectionChoices = new List<SelectionChoice>(choiceCount.ResponseData);

                    for (int i = 0; i < choiceCount.ResponseData; i++)
                    {
                        selectionChoices.Add(new SelectionChoice { ChoiceValue = (ushort)i, ChoiceText = i.ToString() });
                    }

                    UserSetSelections = selectionChoices;

                    initInfo.DidInitializeFrom |= InitializeFrom.OnlineConnection;
                }

                return ResultInfo.GetSuccessResult();
            }
        }

        /// <summary>
        /// Replaces the placeholder text of the user-set choices. Saved language data is applied by
        /// index up to the shorter list; for example 4 choices and 3 saved strings leave choice 3
        /// showing "3". Online, each choice is read by index, and the first failed read aborts,
        /// keeping the text already applied to earlier choices.
        /// </summary>
        private ResultInfo InitSelectionText(InitInformation initInfo)
        {
            bool readOnline = false;

            // With no choices there is nothing to name, so the step returns before checking any
            // source.
            if (UserSetSelections.Count == 0)
            {
                return ResultInfo.GetSuccessResult();
            }

            if (initInfo.LangFromSaved && initInfo.LangData.SavedVersion >= Version1)
            {
                for (int i = 0; (i < UserSetSelections.Count) && (i < initInfo.LangData.UserSetSelections.Count); i++)
                {
                    UserSetSelections[i].ChoiceText = initInfo.LangData.UserSetSelections[i];
                }

                initInfo.DidInitializeFrom |= InitializeFrom.SavedData;

                return ResultInfo.GetSuccessResult();
            }
            else if (initInfo.LangFromConnection && (UserSetSelectionInstance != 0) && (Translator.DataSourceVersion >= Version1) && EnumHelper.IsBitSetUInt64(DeviceInfo.SupportBits.ConstantOptions, DpiProductSupportOptions.UserSet_PeripheralInst))
            {
                readOnline = true;
            }
            else
            {
                return ResultInfo.GetSuccessResult();
            }

            // As in InitSelections, a missing selections module means no online text and still
            // success.
            DpiSelections selection = Owner.Data_GetValue<IDpiSelections>() as DpiSelections;

            readOnline &= selection.IsNotNull();

            if (readOnline)
            {
                for (int i = 0; i < UserSetSelections.Count; i++)
                {
                    ResponseMessage<SelectionChoice> choice;

                    if (EnumHelper.IsBitSetUInt64(DeviceInfo.ExtendedSupportBits.ConstantOptions, DpiProductExtendedSupportOptions.InternationalStrings))
                    {
                        choice = selection.Translator.ReadInternationalChoice(0, false, UserSetSelectionInstance, (byte)i);
                    }
                    else
                    {
                        choice = selection.Translator.ReadChoice(0, false, UserSetSelectionInstance, (byte)i);
                    }

                    if (!choice.ResultInfo.IsSuccess)
                    {
                        return choice.ResultInfo;
                    }

                    UserSetSelections[i].ChoiceText = choice.ResponseData.ChoiceText;
                }

                initInfo.DidInitializeFrom |= InitializeFrom.OnlineConnection;
            }

            return ResultInfo.GetSuccessResult();

        }

        /// <summary>
        /// Same pattern as InitSmartParameters but for the status list, gated online by the
        /// StatusListFunction bit.
        /// </summary>
        private ResultInfo InitStatusParameters(InitInformation initInfo)
        {
            if (initInfo.DbFromSaved && initInfo.DbData.SavedVersion >= Version1)
            {
                ((DpiStatusParameterListValue)StatusParameterList).SetValue(DateTime.MinValue, initInfo.DbData.StatusParameterList);
                initInfo.DidInitializeFrom |= InitializeFrom.SavedData;

                return ResultInfo.GetSuccessResult();
            }
            else if (initInfo.DbFromConnection && (Translator.DataSourceVersion >= Version1))
            {
                if (EnumHelper.IsBitSetUInt64(DeviceInfo.SupportBits.ConstantOptions, DpiProductSupportOptions.StatusListFunction))
                {
                    this.m_statusParameterList.OpeningRead(MessagePriority.High);
                }

                initInfo.DidInitializeFrom |= InitializeFrom.OnlineConnection;

                return ResultInfo.GetSuccessResult();
            }

            return ResultInfo.GetSuccessResult();
        }

        /// <summary>
        /// Skipped entirely when the password object is supported, leaving the instance at 0. A
        /// saved non-zero Version1 or newer value is used first. Otherwise any connection triggers
        /// a read with no version or feature check, and a failed read aborts init.
        /// </summary>
        private ResultInfo InitAccessLevelInstance(InitInformation initInfo)
        {
            bool readOnline = false;
            AccessLevelSelectionInstance = 0;

            if (IsPasswordObjSupported)
                return ResultInfo.GetSuccessResult();

            if (initInfo.DbFromSaved && initInfo.DbData.SavedVersion >= Version1 && initInfo.DbData.AccessLevelSelectionInstance > 0)
            {
                AccessLevelSelectionInstance = initInfo.DbData.AccessLevelSelectionInstance;

                initInfo.DidInitializeFrom |= InitializeFrom.SavedData;
            }
            else if (initInfo.DbFromConnection)
            {
                readOnline = true;
            }
            else
            {
                return ResultInfo.GetSuccessResult();
            }

            if (readOnline)
            {
                ResponseMessage<uint> instance = Translator.ReadAccessLevelSelectionInstance();

                if (!instance.ResultInfo.IsSuccess)
                {
                    return instance.ResultInfo;
                }

                AccessLevelSelectionInstance = instance.ResponseData;

                initInfo.DidInitializeFrom |= InitializeFrom.OnlineConnection;
            }

            return ResultInfo.GetSuccessResult();
        }

        /// <summary>
        /// Does nothing when the password object is supported. The source is chosen in order:
        /// Version1 or newer saved data, then an online read when the access-level instance is
        /// non-zero, then saved data of any older version. Choices are appended to
        /// m_AccessLevelSelections, and online text starts as the index in digits.
        /// </summary>
        private ResultInfo InitAccessLevels(InitInformation initInfo)
        {
            bool readOnline = false;
            bool readSaved = false;

            if (IsPasswordObjSupported)
                return ResultInfo.GetSuccessResult();

            if (initInfo.DbFromSaved && initInfo.DbData.SavedVersion >= Version1)
            {
                readSaved = true;
            }
            else if (initInfo.DbFromConnection && (AccessLevelSelectionInstance != 0))
            {
                readOnline = true;
            }
            else if (initInfo.DbFromSaved)
            {
                readSaved = true;
            }
            else
            {
                return ResultInfo.GetSuccessResult();
            }

            DpiSelections selection = Owner.Data_GetValue<IDpiSelections>() as DpiSelections;

            // Only the online path needs the selections module; saved choices are copied even when
            // it is missing.
            readOnline &= selection.IsNotNull();

            if (readSaved)
            {
                foreach (ushort choice in initInfo.DbData.AccessLevelSelections)
                {
                    m_AccessLevelSelections.Add(new SelectionChoice { ChoiceValue = choice, ChoiceText = choice.ToString() });
                }

                initInfo.DidInitializeFrom |= InitializeFrom.SavedData;
            }

            if (readOnline)
            {
                ResponseMessage<ushort> choiceCount;

                if (EnumHelper.IsBitSetUInt64(DeviceInfo.ExtendedSupportBits.ConstantOptions, DpiProductExtendedSupportOptions.InternationalStrings))
                {
                    choiceCount = selection.Translator.ReadInternationalNumberOfChoices(0, false, AccessLevelSelectionInstance);
                }
                else
                {
                    choiceCount = selection.Translator.ReadNumberOfChoices(0, false, AccessLevelSelectionInstance);
                }

                if (!choiceCount.ResultInfo.IsSuccess)
                {
                    DpiResultInfo dri = choiceCount.ResultInfo as DpiResultInfo;

                    // A PeripheralNotPresent error on the count read is treated as success with no
                    // access-level choices; any other failure aborts init.
                    if (dri.IsNotNull() && (dri.ErrorCode == DpiError.PeripheralNotPresent))
                    {
                        return ResultInfo.GetSuccessResult();
                    }

                    return choiceCount.ResultInfo;
                }

                for (int i = 0; i < choiceCount.ResponseData; i++)
                {
                    m_AccessLevelSelections.Add(new SelectionChoice { ChoiceValue = (ushort)i, ChoiceText = i.ToString() });
                }

                initInfo.DidInitializeFrom |= InitializeFrom.OnlineConnection;
            }

            return ResultInfo.GetSuccessResult();
        }

        /// <summary>
        /// Mirrors InitSelectionText for the access-level choices. It returns early when the
        /// password object is supported or no choices exist. Saved text is applied by index up to
        /// the shorter list, and online text is read per index; online text needs a non-zero
        /// access-level instance and a Version1 or newer source.
        /// </summary>
        private ResultInfo InitAccessLevelText(InitInformation initInfo)
        {
            bool readOnline = false;

            if (IsPasswordObjSupported || (m_AccessLevelSelections.Count == 0))
            {
                return ResultInfo.GetSuccessResult();
            }

            if (initInfo.LangFromSaved && initInfo.LangData.SavedVersion >= Version1)
            {
                for (int i = 0; (i < m_AccessLevelSelections.Count) && (i < initInfo.LangData.AccessLevelSelections.Count); i++)
                {
                    m_AccessLevelSelections[i].ChoiceText = initInfo.LangData.AccessLevelSelections[i];
                }

                initInfo.DidInitializeFrom |= InitializeFrom.SavedData;

                return ResultInfo.GetSuccessResult();
            }
            else if (initInfo.LangFromConnection && (AccessLevelSelectionInstance != 0) && (Translator.DataSourceVersion >= Version1))
            {
                readOnline = true;
            }
            else
            {
                return ResultInfo.GetSuccessResult();
            }

            DpiSelections selection = Owner.Data_GetValue<IDpiSelections>() as DpiSelections;

            readOnline &= selection.IsNotNull();

            if (readOnline)
            {
                for (int i = 0; i < m_AccessLevelSelections.Count; i++)
                {
                    ResponseMessage<SelectionChoice> choice;

                    if (EnumHelper.IsBitSetUInt64(DeviceInfo.ExtendedSupportBits.ConstantOptions, DpiProductExtendedSupportOptions.InternationalStrings))
                    {
                        choice = selection.Translator.ReadInternationalChoice(0, false, AccessLevelSelectionInstance, (byte)i);
                    }
                    else
                    {
                        choice = selection.Translator.ReadChoice(0, false, AccessLevelSelectionInstance, (byte)i);
                    }

                    if (!choice.ResultInfo.IsSuccess)
                    {
                        return choice.ResultInfo;
                    }

                    m_AccessLevelSelections[i].ChoiceText = choice.ResponseData.ChoiceText;
                }

                initInfo.DidInitializeFrom |= InitializeFrom.OnlineConnection;
            }

            return ResultInfo.GetSuccessResult();
        }

        /// <summary>
        /// Lazy fallback used by the AccessLevelSelections getter. It runs only when choices exist,
        /// AccessLevelParameter is non-zero and the first choice has empty or null text. It then
        /// names each choice from the parameter's enum values keyed by the choice value cast to
        /// byte; choices without an enum entry keep their text.
        /// </summary>
        private void InitAccessLevelTextViaParam()
        {
            if (this.m_AccessLevelSelections.Count == 0 || this.AccessLevelParameter == 0 || !string.IsNullOrEmpty(this.m_AccessLevelSelections[0].ChoiceText))
                return;

            IDpiParameterClass parameterClass = Owner.Data_GetValue<IDpiParameterClass>();
            IDpiParameterInstance parameter;

            // A parameter number not present in the parameter class, or one that is not an enum
            // parameter, leaves the text untouched.
            if (!parameterClass.Parameters.TryGetValue(this.AccessLevelParameter, out parameter))
                return;

            IDpiParameterInstanceEnum enumParameter = parameter as IDpiParameterInstanceEnum;

            if (enumParameter.IsNull())
                return;

            string name;

            foreach (SelectionChoice choice in m_AccessLevelSelections)
            {
                if (enumParameter.EnumValues.TryGetValue((byte)choice.ChoiceValue, out name))
                {
                    choice.ChoiceText = name;
                }
            }
        }

        /// <summary>
        /// Saved Version1 or newer lists are taken as stored. Online, the list is read only when
        /// the drive reports PeriphSelParmList; a failed read sets an empty list and aborts init,
        /// and without that bit the property is left unchanged while OnlineConnection is still
        /// recorded. With no usable source the list is set empty.
        /// </summary>
        private ResultInfo InitControlSourceSelectParameters(InitInformation initInfo)
        {
            if (initInfo.DbFromSaved && initInfo.DbData.SavedVersion >= Version1)
            {
                ControlSourceSelectParameterList = initInfo.DbData.ControlSourceSelectParameterList;
                initInfo.DidInitializeFrom |= InitializeFrom.SavedData;

                return ResultInfo.GetSuccessResult();
            }
            else if (initInfo.DbFromConnection && (Translator.DataSourceVersion >= Version1))
            {
                if (EnumHelper.IsBitSetUInt64(DeviceInfo.SupportBits.ConstantOptions, DpiProductSupportOptions.PeriphSelParmList))
                {
                    ResponseMessage<ParameterList> paramList = Translator.ReadControlSourceSelectParameterList();

                    if (!paramList.ResultInfo.IsSuccess)
                    {
                        ControlSourceSelectParameterList = new ParameterList();

                        return paramList.ResultInfo;
                    }

                    ControlSourceSelectParameterList = paramList.ResponseData;
                }

                initInfo.DidInitializeFrom |= InitializeFrom.OnlineConnection;

                return ResultInfo.GetSuccessResult();
            }

            ControlSourceSelectParameterList = new ParameterList();
            return ResultInfo.GetSuccessResult();
        }

        /// <summary>
        /// Same source order as InitAvailablePeripheralPorts, but a failed online read is not an
        /// error. AvailablePorts keeps its prior value, OnlineConnection is still recorded, and no
        /// XML fallback applies.
        /// </summary>
        private ResultInfo InitAvailablePorts(InitInformation initInfo)
        {
            if (!IsSupported)
            {
                AvailablePorts = 0;
                return ResultInfo.GetSuccessResult();
            }

            if (initInfo.DbFromSaved && initInfo.DbData.SavedVersion < Version1 && initInfo.DbFromConnection && (Translator.DataSourceVersion >= Version1))
            {
                ResponseMessage<PortBitFlags> aPorts = Translator.ReadAvailablePorts();

                if (aPorts.ResultInfo.IsSuccess)
                {
                    AvailablePorts = aPorts.ResponseData;
                }

                initInfo.DidInitializeFrom |= InitializeFrom.OnlineConnection;

                return ResultInfo.GetSuccessResult();
            }
            else if (initInfo.DbFromSaved)
            {
                AvailablePorts = initInfo.DbData.AvailablePorts;
                initInfo.DidInitializeFrom |= InitializeFrom.SavedData;

                return ResultInfo.GetSuccessResult();
            }
            else if (initInfo.DbFromConnection)
            {
                ResponseMessage<PortBitFlags> aPorts = Translator.ReadAvailablePorts();

                if (aPorts.ResultInfo.IsSuccess)
                {
                    AvailablePorts = aPorts.ResponseData;
                }

                initInfo.DidInitializeFrom |= InitializeFrom.OnlineConnection;

                return ResultInfo.GetSuccessResult();
            }
            else
            {
                AvailablePorts = 0;
                return ResultInfo.GetSuccessResult();
            }
        }

        /// <summary>
        /// Saved virtual-device bits are taken whatever the saved version. The online read happens
        /// only when the drive has VirtualAccess_Router, and its failure aborts init; in every
        /// other case the bits are None.
        /// </summary>
        private ResultInfo InitRequiredVirtualDevices(InitInformation initInfo)
        {
            //If not supported or this is the peripheral we don't want to do anything
            if (!IsSupported)
            {
                m_RequiredVirtuals = RequiredVirtualDevices.None;
                return ResultInfo.GetSuccessResult();
            }

            if (initInfo.DbFromSaved)
            {
                this.m_RequiredVirtuals = initInfo.DbData.RequiredVirtualDevs;
                initInfo.DidInitializeFrom |= InitializeFrom.SavedData;
            }
            else if (initInfo.DbFromConnection && EnumHelper.IsBitSetUInt64(DeviceInfo.ExtendedSupportBits.ConstantOptions, DpiProductExtendedSupportOptions.VirtualAccess_Router))
            {
                ResponseMessage<RequiredVirtualDevices> tempData = Translator.ReadRequiredVirtualDevices();

                if (!tempData.ResultInfo.IsSuccess)
                    return tempData.ResultInfo;

                this.m_RequiredVirtuals = tempData.ResponseData;

                initInfo.DidInitializeFrom |= InitializeFrom.OnlineConnection;
            }
            else
            {
                m_RequiredVirtuals = RequiredVirtualDevices.None;
            }

            return ResultInfo.GetSuccessResult();
        }

        /// <summary>
        /// Builds the port instances. Pre-Version1 saved data with a Version1 or newer connection,
        /// or a connection alone, reads every port online; other saved data restores instances from
        /// the stored items. Online, each port bit from 1 to 14 set in AvailablePeripheralPorts
        /// gets an instance loaded with the XML driver info. For example, bits 1 and 3 (0x0A) give
        /// instances 1 and 3.
        /// </summary>
        private ResultInfo InitPeripheralPorts(InitInformation initInfo)
        {
            if (!IsSupported)
            {
                m_peripheralPorts = new SortedList<ushort, IDpiPeripheralPortInstance>();
                return ResultInfo.GetSuccessResult();
            }

            bool readOnline = false;

            if (initInfo.DbFromSaved && initInfo.DbData.SavedVersion < Version1 && initInfo.DbFromConnection && (Translator.DataSourceVersion >= Version1))
            {
                readOnline = true;
            }
            else if (initInfo.DbFromSaved)
            {
                DpiPeripheralPortInstance tmpPeriphInst;

                foreach (DpiPeripheralPortItemDefinitionData itemData in initInfo.DbData.PeripheralPortItems)
                {
                    tmpPeriphInst = new DpiPeripheralPortInstance(this, itemData.Instance);

                    tmpPeriphInst.SetDefinitionData(itemData);

                    // SortedList.Add throws on a repeated instance number; the exception reaches
                    // InitializeDpi's catch and becomes an ExceptionResult.
                    m_peripheralPorts.Add(itemData.Instance, tmpPeriphInst);
                }

                initInfo.DidInitializeFrom |= InitializeFrom.SavedData;
            }
            else if (initInfo.DbFromConnection)
            {
                readOnline = true;
            }
            else
            {
                m_peripheralPorts = new SortedList<ushort, IDpiPeripheralPortInstance>();
            }

            if (readOnline)
            {
                // A fresh list is used online so that reloading from the drive never mixes with
                // instances from an earlier load.
                m_peripheralPorts = new SortedList<ushort, IDpiPeripheralPortInstance>();

                // Bit 0 and bits 15 and above are never examined, so no instance is created for
                // them even if set.
                for (ushort i = 1; i < 15; i++)
                {
                    if ((AvailablePeripheralPorts & (PortBitFlags)(1 << i)) != 0)
                    {
                        DpiPeripheralPortInstance periph = new DpiPeripheralPortInstance(this, i);
                        ResultInfo partResult = periph.LoadDefinitionData(this.DeviceInfo, initInfo.XmlDriverInfo);

                        if (!partResult.IsSuccess)
                        {
                            // The first port that fails to load aborts init; ports already added
                            // stay in m_peripheralPorts.
                            return partResult;
                        }

                        m_peripheralPorts.Add(i, periph);
                    }
                }

                initInfo.DidInitializeFrom |= InitializeFrom.OnlineConnection;
            }

            return ResultInfo.GetSuccessResult();
        }

        /// <summary>
        /// Reads the write mask synchronously at high priority when a connection is allowed and the
        /// value is supported; that read's result becomes the step's result.
        /// </summary>
        private ResultInfo InitWriteMask(InitInformation initInfo)
        {
            if (initInfo.DbFromConnection && WriteMaskActive.IsSupported)
            {
                return WriteMaskActive.SynchronousRead(MessagePriority.High).ResultInfo;
            }

            return ResultInfo.GetSuccessResult();
        }

        /// <summary>
        /// Maps each Port element's PortNumber to its list of drivers. Other elements, and Port
        /// elements without a PortNumber, are skipped. Non-numeric text makes ushort.Parse throw,
        /// and a repeated port number makes SortedList.Add throw; either surfaces through
        /// InitializeDpi's catch.
        /// </summary>
        private SortedList<ushort, List<DriverInfo>> ParseXmlCompatibleDriverInfo(XmlNode xmlData)
        {
            SortedList<ushort, List<DriverInfo>> compatiblePorts = new SortedList<ushort, List<DriverInfo>>();

            ushort portID;
            XmlAttribute portNumberAttribute;
            foreach (XmlNode child in xmlData)
            {
                switch (child.Name)
                {
                    case PortString:
                        portNumberAttribute = child.Attributes[PortNumberString];
                        if (portNumberAttribute.IsNotNull())
                        {
                            portID = ushort.Parse(portNumberAttribute.Value);
                            compatiblePorts.Add(portID, ParseXmlDriverInfos(child));
                        }

                        break;
                    default:
                        break;
                }
            }

            return compatiblePorts;
        }

        /// <summary>
        /// Adds a DriverInfo only when DriverCode, AdditionalSlots and QuantityLimit all parse; a
        /// driver missing any of them is silently dropped. Parsed values are narrowed by casts, so
        /// in the default unchecked context an AdditionalSlots of 255 becomes -1 and a DriverCode
        /// of 65536 becomes 0.
        /// </summary>
        private List<DriverInfo> ParseXmlDriverInfos(XmlNode xmlData)
        {
            List<DriverInfo> drivers = new List<DriverInfo>();
            XmlAttribute attribute;
            ushort driverCode;
            sbyte additionalSlots;
            byte quantityLimit;
            uint tempID;
            foreach (XmlNode child in xmlData)
            {
                switch (child.Name)
                {
                    case DriverString:
                        attribute = child.Attributes[DriverCodeString];
                        if (attribute.IsNotNull() && DpiNodeXml.TryParseUInt(attribute.Value, out tempID))
                        {
                            driverCode = (ushort)tempID;

                            attribute = child.Attributes[AdditionalSlotsString];
                            if (attribute.IsNotNull() && DpiNodeXml.TryParseUInt(attribute.Value, out tempID))
                            {
                                additionalSlots = (sbyte)tempID;

                                attribute = child.Attributes[QuantityLimitString];
                                if (attribute.IsNotNull() && DpiNodeXml.TryParseUInt(attribute.Value, out tempID))
                                {
                                    quantityLimit = (byte)tempID;
                                    drivers.Add(new DriverInfo(additionalSlots, driverCode, quantityLimit));
                                }
                            }
                        }
                        break;
                    default:
                        break;
                }
            }

            return drivers;
        }

        /// <summary>
        /// Turns comma-separated port numbers into a bit mask; empty entries are dropped and
        /// int.Parse accepts surrounding spaces. For example "1, 3" gives (1 &lt;&lt; 1) | (1
        /// &lt;&lt; 3) = 0x0A. Text that is not a number makes int.Parse throw, and InitializeDpi's
        /// catch returns that exception.
        /// </summary>
        private PortBitFlags ParseXmlPeriphPortList(XmlNode item)
        {
            string[] periphPorts = item.InnerText.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            int portID;
            int portValue;
            PortBitFlags rtn = 0;

            foreach (string s in periphPorts)
            {
                portValue = 0x01;
                portID = int.Parse(s);
                portValue <<= portID;

                rtn |= (PortBitFlags)portValue;
            }

            return rtn;
        }

        #endregion

        #region Save/Load
        public MelvizaModuleDataStore GetNewDefinitionObj()
        {
            return new DpiPeripheralPortsDefinitionData();
        }

        /// <summary>
        /// Snapshots the definition data for saving: port bit masks, parameter list, virtual-device
        /// bits, the last read smart and status lists, and each instance's own definition data.
        /// Each instance is cast to DpiPeripheralPortInstance, so any other implementation in the
        /// list throws InvalidCastException.
        /// </summary>
        public MelvizaModuleDataStore SaveDefinitionData()
        {

            //create empty lists
            List<DpiPeripheralPortItemDefinitionData> peripheralPortItems = new List<DpiPeripheralPortItemDefinitionData>();

            //save data for port items
            foreach (IDpiPeripheralPortInstance periph in PeripheralPorts.Values)
            {
                peripheralPortItems.Add(((DpiPeripheralPortInstance)periph).GetDefinitionData());
            }

            DpiPeripheralPortsDefinitionData definitionData = new DpiPeripheralPortsDefinitionData
            {
                AvailablePeripheralPorts = AvailablePeripheralPorts,
                AvailablePorts = AvailablePorts,
                ControlSourceSelectParameterList = ControlSourceSelectParameterList,
                RequiredVirtualDevs = this.m_RequiredVirtuals,
                SmartParameterList = SmartParameterList.LastRead.Value_Data,
                StatusParameterList = StatusParameterList.LastRead.Value_Data,
                PeripheralPortItems = peripheralPortItems,
            };

            // Both lists start empty so the stored object never holds null lists, even when
            // nothing is added below.
            definitionData.AccessLevelSelections = new List<ushort>();
            definitionData.UserSetSelections = new List<ushort>();

            // User-set data is written only when the module initialized to Version1 or later;
            // access-level choices below are written in every case.
            if (base.InitResult.InitializedTo >= Version1)
            {
                definitionData.UserSetSelectionInstance = UserSetSelectionInstance;
                definitionData.AccessLevelSelectionInstance = AccessLevelSelectionInstance;

                foreach (SelectionChoice choice in UserSetSelections)
                {
                    definitionData.UserSetSelections.Add(choice.ChoiceValue);
                }
            }

            foreach (SelectionChoice choice in m_AccessLevelSelections)
            {
                definitionData.AccessLevelSelections.Add(choice.ChoiceValue);
            }

            return definitionData;
        }

        public uint DefinitionLoadRatio
        {
            get { return 67; }
        }

        public MelvizaModuleDataStore GetNewConfigObj()
        {
            return new DpiPeripheralPortsConfigData();
        }

        /// <summary>
        /// Applies saved access levels to the current ports, matched by instance number. Null items
        /// are skipped, and a later item for the same instance overwrites an earlier one. Ports
        /// with no saved item are reset offline unless NoDefaultData is set, and items for ports
        /// that do not exist are ignored. Both paths use the file's UTC timestamp.
        /// </summary>
        public void LoadConfigData(MelvizaModuleDataStore loadObject, LoadConfigOptions options)
        {
            // Cast Object
            DpiPeripheralPortsConfigData configData = (DpiPeripheralPortsConfigData)loadObject;
            DpiPeripheralPortItemConfigData tmpData;

            if (configData.IsNotNull())
            {
                Dictionary<ushort, DpiPeripheralPortItemConfigData> perphData
                    = new Dictionary<ushort, DpiPeripheralPortItemConfigData>();

                foreach (DpiPeripheralPortItemConfigData itemData in configData.PeripheralPortItems)
                {
                    if (itemData.IsNotNull())
                    {
                        perphData[itemData.Instance] = itemData;
                    }
                }

                foreach (IDpiPeripheralPortInstance periph in PeripheralPorts.Values)
                {
                    if (perphData.TryGetValue(periph.PortInstance, out tmpData))
                    {
                        ((DpiAccessLevelValue)periph.AccessLevel).SetValue(configData.UtcTimeStamp, tmpData.AccessLevel);
                    }
                    else if (!options.HasBit(LoadConfigOptions.NoDefaultData))
                    {
                        ((DpiAccessLevelValue)periph.AccessLevel).OfflineReset(configData.UtcTimeStamp);
                    }
                }
            }
        }

        public MelvizaModuleDataStore SaveConfigData()
        {
            return SaveConfigData(SaveConfigOptions.None);
        }

        /// <summary>
        /// Collects each instance's config data keyed by its port instance number; keys cannot
        /// repeat because they come from the sorted port list.
        /// </summary>
        public MelvizaModuleDataStore SaveConfigData(SaveConfigOptions options)
        {
            // Create Dictionary
            Dictionary<ushort, DpiPeripheralPortItemConfigData> perphData
                = new Dictionary<ushort, DpiPeripheralPortItemConfigData>();

            // Populate Dictionary
            foreach (IDpiPeripheralPortInstance periph in PeripheralPorts.Values)
            {
                perphData.Add(periph.PortInstance, ((DpiPeripheralPortInstance)periph).GetConfigData());
            }

            DpiPeripheralPortsConfigData configData = new DpiPeripheralPortsConfigData
            {
                PeripheralPortItems = new List<DpiPeripheralPortItemConfigData>(perphData.Values),
            };

            return configData;
        }

        #endregion

        #region Clone

        /// <summary>
        /// Returns a fresh instance with no ports or values; state is not copied here.
        /// </summary>
        protected override CacheableObject CloneWithoutData()
        {
            return new DpiPeripheralPortClass();
        }

        #endregion

        #region IDpiPeripheralPortClass


        /// <summary>
        /// Wraps m_peripheralPorts in a new read-only wrapper object on every access, so callers
        /// cannot add or remove ports through it.
        /// </summary>
        public ReadOnlySortedList<ushort, IDpiPeripheralPortInstance> PeripheralPorts
        {
            get { return new ReadOnlySortedList<ushort, IDpiPeripheralPortInstance>(m_peripheralPorts); }
        }

        /// <summary>
        /// As-cast of the base translator, so it is null if the base holds a translator of another
        /// type.
        /// </summary>
        internal IDpiPeripheralPortsTranslator Translator
        {
            [DebuggerStepThrough]
            get { return base.Translator as IDpiPeripheralPortsTranslator; }
        }

        #endregion


        private uint AccessLevelSelectionInstance { get; set; }

        /// <summary>
        /// Reading this property may fill empty choice text from the access-level parameter's enum
        /// names before returning the live list.
        /// </summary>
        public List<SelectionChoice> AccessLevelSelections
        {
            get
            {
                InitAccessLevelTextViaParam();
                return m_AccessLevelSelections;
            }
        }

        public PortBitFlags AvailablePeripheralPorts { get; private set; }

        public PortBitFlags AvailablePorts { get; private set; }

        public bool IsSupported { get; private set; }

        public ParameterList ControlSourceSelectParameterList { get; private set; }

        public IDpiLogicMaskActiveValue LogicMaskActive
        {
            get { return m_logicMaskActive; }
        }

        public IDpiManualReferenceInformationValue ManualReferenceInfo
        {
            get { return m_manualReferenceInfo; }
        }

        public IDpiPortMaskActiveValue PortMaskActive
        {
            get { return m_portMaskActive; }
        }

        public IDpiClassReferenceAndFeedbackValue ReferenceAndFeedbackInfo
        {
            get { return m_referenceAndFeedbackInfo; }
        }

        internal bool IsPasswordObjSupported
        {
            get;
            private set;
        }

        public ushort AccessLevelParameter
        {
            get;
            private set;
        }

        /// <summary>
        /// Combines the module's own bits with the rating's; for example 0x1 from the drive and 0x4
        /// from the rating give 0x5.
        /// </summary>
        public RequiredVirtualDevices RequiredVirtualDevs
        {
            get
            {
                return this.m_RequiredVirtuals | (RequiredVirtualDevices)this.m_RatingRequiredVirtuals;
            }
        }

        public IDpiSIClassReferenceAndFeedbackValue SIReferenceAndFeedbackInfo
        {
            get { return m_siReferenceAndFeedbackInfo; }
        }

        public IDpiSmartParameterListValue SmartParameterList
        {
            get { return m_smartParameterList; }
        }

        public IDpiStatusParameterListValue StatusParameterList
        {
            get { return m_statusParameterList; }
        }

        public IDpiUserSetCommandValue UserSetCommandWrite
        {
            get { return m_userSetCommandWrite; }
        }

        public List<SelectionChoice> UserSetSelections { get; private set; }

        private uint UserSetSelectionInstance { get; set; }

        public IDpiWriteMaskActiveValue WriteMaskActive
        {
            get { return m_writeMaskActive; }
        }

        #endregion

        #region IDpiModuleData

        /// <summary>
        /// Both overrides only defer to the base class checks.
        /// </summary>
        public override CanWorkResult CanRead()
        {
            return base.CanRead();
        }

        public override CanWorkResult CanWrite()
        {
            return base.CanWrite();
        }

        #endregion

        #region IDpiLoadModuleData

        public uint UploadConfigLoadRatio
        {
            get { return 14; }
        }

        public uint NonConfigLoadRatio
        {
            get { return 25; }
        }

        /// <summary>
        /// Collects synchronous read delegates, then runs them in order through taskData.TryTask
        /// and stops at the first failure. ConfigData adds each port's access level. NonConfigData
        /// adds the three masks on security-aware drives, the class-level reference when
        /// PeriphClassReference is absent, and the SI reference with VirtualAccess_Router. It also
        /// adds port allocation, plus per-port reference when PeriphClassReference is present, for
        /// ports 1 to 6.
        /// </summary>
        public ResultInfo UploadPiecemeal(LongTaskData taskData, DpiUploadDataOptions options, MessagePriority priority)
        {
            ResultInfo resultInfo = ResultInfo.GetSuccessResult();

            if (!IsSupported)
                return resultInfo;

            List<Func<MessagePriority, ResponseMessage>> funcList = new List<Func<MessagePriority, ResponseMessage>>();

            if (EnumHelper.IsBitSetUInt32(options, DpiUploadDataOptions.ConfigData))
            {
                if (this.m_useActivePorts)
                {
                    // In active-ports mode the node's port numbers index PeripheralPorts directly,
                    // port 0 excluded.
                    foreach (DpiPort port in this.Node.Ports.Values)
                    {
                        if (port.Number == 0)
                            continue;

                        funcList.Add(this.PeripheralPorts[port.Number].AccessLevel.SynchronousRead);
                    }
                }
                else
                {
                    foreach (DpiPeripheralPortInstance instance in this.PeripheralPorts.Values)
                    {
                        funcList.Add(instance.AccessLevel.SynchronousRead);
                    }
                }
            }

            if (EnumHelper.IsBitSetUInt32(options, DpiUploadDataOptions.NonConfigData))
            {
                if (this.DeviceInfo.ExtendedSupportBits.ConstantOptions.IsBitSetUInt64(DpiProductExtendedSupportOptions.SecurityAware))
                {
                    funcList.Add(LogicMaskActive.SynchronousRead);
                    funcList.Add(PortMaskActive.SynchronousRead);
                    funcList.Add(WriteMaskActive.SynchronousRead);
                }

                if (!this.DeviceInfo.SupportBits.ConstantOptions.IsBitSetUInt64(DpiProductSupportOptions.PeriphClassReference))
                {
                    funcList.Add(ReferenceAndFeedbackInfo.SynchronousRead);
                }

                if (this.DeviceInfo.ExtendedSupportBits.ConstantOptions.IsBitSetUInt64(DpiProductExtendedSupportOptions.VirtualAccess_Router))
                {
                    funcList.Add(SIReferenceAndFeedbackInfo.SynchronousRead);
                }

                if (this.m_useActivePorts)
                {
                    foreach (DpiPort port in this.Node.Ports.Values)
                    {
                        if (port.Number == 0)
                            continue;

                        // Port numbers 1 to 6 only; this matches the instance.PortInstance < 7
                        // test used in the other branch.
                        if (port.Number <= 6)
                        {
                            funcList.Add(this.PeripheralPorts[port.Number].PortAllocation.SynchronousRead);

                            if (this.DeviceInfo.SupportBits.ConstantOptions.IsBitSetUInt64(DpiProductSupportOptions.PeriphClassReference))
                            {
                                funcList.Add(this.PeripheralPorts[port.Number].ReferenceAndFeedbackInformation.SynchronousRead);
                            }
                        }
                    }
                }
                else
                {
                    foreach (DpiPeripheralPortInstance instance in this.PeripheralPorts.Values)
                    {
                        if (instance.PortInstance < 7)
                        {
                            funcList.Add(instance.PortAllocation.SynchronousRead);

                            if (this.DeviceInfo.SupportBits.ConstantOptions.IsBitSetUInt64(DpiProductSupportOptions.PeriphClassReference))
                            {
                                funcList.Add(instance.ReferenceAndFeedbackInformation.SynchronousRead);
                            }
                        }
                    }
                }
            }

            for (int i = 0; i < funcList.Count; i++)
            {
                // Progress goes 0, 1/n, ..., (n-1)/n before each read; with 4 reads it reports 0,
                // 0.25, 0.5 and 0.75.
                taskData.ProgressTask.UpdateCompletion((1.0 * i) / funcList.Count, null);

                resultInfo = taskData.TryTask(funcList[i], priority).ResultInfo;

                if (!resultInfo.IsSuccess)
                {
                    return resultInfo;
                }
            }

            return resultInfo;
        }

        /// <summary>
        /// Writes each port's last read access level back to the drive, through the node's non-zero
        /// ports in active-ports mode or through every instance otherwise. The first failure stops
        /// the loop and is returned; unsupported modules return success at once.
        /// </summary>
        public ResultInfo DownloadPiecemeal(LongTaskData taskData, MessagePriority priority)
        {
            ResultInfo resultInfo = ResultInfo.GetSuccessResult();

            if (!IsSupported)
                return resultInfo;

            if (this.m_useActivePorts)
            {
                foreach (DpiPort port in this.Node.Ports.Values)
                {
                    if (port.Number == 0)
                        continue;

                    resultInfo = taskData.TryTask(this.PeripheralPorts[port.Number].AccessLevel.SynchronousWrite,
                        this.PeripheralPorts[port.Number].AccessLevel.LastRead.Value_Data, priority).ResultInfo;

                    if (!resultInfo.IsSuccess)
                    {
                        break;
                    }
                }
            }
            else
            {
                //Store/Download Config Data
                foreach (DpiPeripheralPortInstance instance in this.PeripheralPorts.Values)
                {
                    resultInfo = taskData.TryTask(instance.AccessLevel.SynchronousWrite,
                        instance.AccessLevel.LastRead.Value_Data, priority).ResultInfo;

                    if (!resultInfo.IsSuccess)
                    {
                        break;
                    }
                }
            }

            return resultInfo;
        }

        /// <summary>
        /// Builds the config pieces to download. Nothing is returned when the password object is
        /// supported. Each port's access-level piece is kept only if requiredData lists its config
        /// id; if none matched, the piece of the last port visited is added alone, so the result is
        /// non-empty whenever at least one port exists.
        /// </summary>
        public List<DpiConfigDataPiece> GetDownloadData(DpiConfigParsedData requiredData, bool includeDefaultData)
        {
            List<DpiConfigDataPiece> configData = new List<DpiConfigDataPiece>();

            DpiConfigDataPiece defaultdata = null;

            if (!IsPasswordObjSupported)
            {
                if (this.m_useActivePorts)
                {
                    foreach (DpiPort port in this.Node.Ports.Values)
                    {
                        if (port.Number == 0)
                            continue;

                        defaultdata = ((DpiAccessLevelValue)this.PeripheralPorts[port.Number].AccessLevel).GetConfigPart(requiredData, includeDefaultData);

                        if (requiredData.Contains(((DpiAccessLevelValue)this.PeripheralPorts[port.Number].AccessLevel).GetConfigId()))
                        {
                            configData.Add(defaultdata);
                        }
                    }
                }
                else
                {
                    //Store/Download Config Data
                    foreach (DpiPeripheralPortInstance instance in this.PeripheralPorts.Values)
                    {
                        defaultdata = ((DpiAccessLevelValue)instance.AccessLevel).GetConfigPart(requiredData, includeDefaultData);

                        if (requiredData.Contains(((DpiAccessLevelValue)instance.AccessLevel).GetConfigId()))
                        {
                            configData.Add(defaultdata);
                        }
                    }
                }

                // defaultdata still holds the last port's piece from the loop; it stays null only
                // when no port was visited.
                if (configData.Count == 0 && !object.ReferenceEquals(defaultdata, null))
                {
                    configData.Add(defaultdata);
                }
            }

            return configData;
        }

        /// <summary>
        /// Applies uploaded data to each port's access level in port order; the first failure is
        /// returned without raising DataRead. After all ports succeed, one DataRead event with
        /// empty change info is raised.
        /// </summary>
        public ResultInfo SetDataFromUpload(bool resetToDefaultByDefault, DpiConfigParsedData data)
        {
            ResultInfo resultInfo = ResultInfo.GetSuccessResult();

            foreach (DpiPeripheralPortInstance periphInst in PeripheralPorts.Values)
            {
                resultInfo = ((DpiAccessLevelValue)periphInst.AccessLevel).ApplyValue(resetToDefaultByDefault, data);

                if (!resultInfo.IsSuccess)
                {
                    return resultInfo;
                }
            }

            this.FireDataRead(new DataChangingInfo());

            return resultInfo;
        }

        /// <summary>
        /// Resets every port's access level offline with the given timestamp, then raises a single
        /// DataRead event with empty change info.
        /// </summary>
        public void ResetInternalValues(DateTime utcTimeStamp)
        {
            foreach (DpiPeripheralPortInstance periph in this.PeripheralPorts.Values)
            {
                ((DpiAccessLevelValue)periph.AccessLevel).OfflineReset(utcTimeStamp);
            }

            FireDataRead(new DataChangingInfo());
        }
        #endregion

        #region Rating Table

        /// <summary>
        /// The event arguments are not used; every rating update simply recomputes from the current
        /// RatingCode.
        /// </summary>
        private void Rating_Update(object sender, EventArgs<DirectUpdateInfo> e)
        {
            UpdateForRating();
        }

        /// <summary>
        /// Looks up the current RatingCode in the rating table XML. With no entry, each port
        /// receives an empty compatible-driver list and the rating virtual bits are cleared.
        /// Otherwise each port receives the entry's compatible drivers, and the entry's
        /// virtual-device bits are taken only when defined, else 0.
        /// </summary>
        private void UpdateForRating()
        {
            RatingInfoSet ratingInfoSet;

            if (!this.m_ratingTable.RatingTableXml.RatingInfos.TryGetValue(this.m_ratingTable.RatingCode.LastRead.Value_Data, out ratingInfoSet))
            {
                ReadOnlySortedList<ushort, CompatibleDriverList> emptyList = new ReadOnlySortedList<ushort, CompatibleDriverList>(new SortedList<ushort, CompatibleDriverList>());

                foreach (DpiPeripheralPortInstance periphPort in this.PeripheralPorts.Values)
                {
                    periphPort.UpdateItemForRating(emptyList);
                }

                m_RatingRequiredVirtuals = 0;

                //Fail, no rating found
                return;
            }

            foreach (DpiPeripheralPortInstance periphPort in this.PeripheralPorts.Values)
            {
                periphPort.UpdateItemForRating(ratingInfoSet.CompatibleDrivers);
            }

            if (ratingInfoSet.RequiredVirtualDevicesDefined)
            {
                m_RatingRequiredVirtuals = ratingInfoSet.RequiredVirtualDevices;
            }
            else
            {
                m_RatingRequiredVirtuals = 0;
            }
        }

        #endregion

        #region AccessLevel Sync

        /// <summary>
        /// Creates the sync at most once: it needs a non-zero AccessLevelParameter, an existing
        /// m_accessLevelSync of null, and a parameter class holding that parameter.
        /// UpdateAccessLevel is passed as the callback, and the sync is then initialized from the
        /// parameter. It can be reached from InitializeDpi and from ModulesInitialized, and
        /// whichever comes first creates it.
        /// </summary>
        internal void InitAccessLevelParamSync()
        {
            if (this.AccessLevelParameter != 0 && this.m_accessLevelSync.IsNull())
            {
                IDpiParameterClass parameterClass;
                Owner.Data_TryGetValue<IDpiParameterClass>(out parameterClass);

                IDpiParameterInstance parameter;

                if (parameterClass.IsNotNull() && parameterClass.Parameters.TryGetValue(this.AccessLevelParameter, out parameter))
                {
                    this.m_accessLevelSync = new AccessLevelParameterSync();
                    this.m_accessLevelSync.Init(this, parameter as DpiParameterInstance, this.UpdateAccessLevel);
                    this.m_accessLevelSync.InitFromParameter();
                }
            }
        }

        /// <summary>
        /// Callback from the access-level parameter sync. A successful value is copied to every
        /// port's access level with the message's receive timestamp, and all changes go out in one
        /// DataRead event. Failed responses, or drives with the password object, change nothing.
        /// </summary>
        public void UpdateAccessLevel(ResponseMessage<byte> value)
        {
            if (IsPasswordObjSupported || !value.ResultInfo.IsSuccess)
                return;

            KindredData<byte> actveVal;
            List<DataChangingDatum> actvUpdates = new List<DataChangingDatum>();

            foreach (DpiPeripheralPortInstance periphInst in this.PeripheralPorts.Values)
            {
                actveVal = ((DpiAccessLevelValue)periphInst.AccessLevel).SetValue(value.ReceiveTimeStamp, value.ResponseData);
                actvUpdates.Add(new DataChangingDatum(actveVal, periphInst.AccessLevel, value.ResultInfo));
            }

            FireDataRead(new DataChangingInfo(actvUpdates));
        }

        /// <summary>
        /// Copies one port's new access level to every other port, skipping the port that owns
        /// sender. While disconnected or offline, and once a sync exists, it returns the parameter
        /// update result and raises no DataRead event. Otherwise it raises one DataRead with the
        /// other ports' changes and returns a ResultInfo built from a new ResultInfoErrorText.
        /// </summary>
        public ResultInfo SyncAccessLevel(KindredData<byte> value, IDpiAccessLevelValue sender)
        {
            KindredData<byte> actveVal;
            List<DataChangingDatum> actvUpdates = new List<DataChangingDatum>();

            foreach (DpiPeripheralPortInstance periphInst in this.PeripheralPorts.Values)
            {
                if (!ReferenceEquals(periphInst, sender.Owner))
                {
                    actveVal = ((DpiAccessLevelValue)periphInst.AccessLevel).SetValue(value.UtcTimeStamp, value.Value_Data);
                    actvUpdates.Add(new DataChangingDatum(actveVal, periphInst.AccessLevel, ResultInfo.GetSuccessResult()));
                }
            }

            if (!this.Node.Connection.IsConnected || !this.Node.Connection.IsOnline)
            {
                if (this.m_accessLevelSync.IsNotNull())
                {
                    return this.m_accessLevelSync.UpdateParameterForAccessLevel(value);
                }
            }
            
            this.FireDataRead(new DataChangingInfo(actvUpdates));

            return new ResultInfo(new ResultInfoErrorText());
        }
        #endregion

        #region Language


        /// <summary>
        /// Empty language store used when saved language data is created or read.
        /// </summary>
        protected internal override MelvizaModuleDataStore GetNewLanguageObj()
        {
            return new DpiPeripheralPortLanguageData();
        }

        /// <summary>
        /// Reapplies saved choice text through the same steps used during init. Only LangFromSaved
        /// is set, and only when the store casts to the expected type; otherwise neither step finds
        /// a source and both return success with text unchanged. User-set text is applied first,
        /// and a failure stops before access-level text.
        /// </summary>
        protected override ResultInfo LoadLanguage(MelvizaModuleDataStore langData)
        {
            InitInformation initInfo = new InitInformation
            {
                DbData = null,
                DbFromConnection = false,
                DbFromSaved = false,
                DidInitializeFrom = InitializeFrom.NoInit,
                LangData = langData as DpiPeripheralPortLanguageData,
                LangFromConnection = false,
                ProgressTask = new ProgressTask(null, null),
            };

            initInfo.LangFromSaved = initInfo.LangData.IsNotNull();

            ResultInfo result = InitSelectionText(initInfo);

            if (!result.IsSuccess)
                return result;

            result = InitAccessLevelText(initInfo);

            return result;
        }

        /// <summary>
        /// Writes each choice's text in list order, which is the index order InitSelectionText and
        /// InitAccessLevelText use to read it back. Text is stored only when the display language
        /// initialized to Version1 or later; otherwise both lists are saved empty.
        /// </summary>
        protected override ResultInfo SaveLanguage(out MelvizaModuleDataStore saveObject)
        {
            DpiPeripheralPortLanguageData langData = new DpiPeripheralPortLanguageData();
            langData.UserSetSelections = new List<string>();
            langData.AccessLevelSelections = new List<string>();

            if (DisplayLangInit.InitializedTo >= Version1)
            {
                foreach (SelectionChoice choice in UserSetSelections)
                {
                    langData.UserSetSelections.Add(choice.ChoiceText);
                }

                foreach (SelectionChoice choice in m_AccessLevelSelections)
                {
                    langData.AccessLevelSelections.Add(choice.ChoiceText);
                }
            }

            saveObject = langData;
            return ResultInfo.GetSuccessResult();
        }

        /// <summary>
        /// Re-reads all choice text from the drive by allowing only the connection as a language
        /// source. The Db flags do not matter here because the text steps look only at the Lang
        /// flags and the existing choice lists.
        /// </summary>
        protected override ResultInfo ReloadLanguage(ProgressTask progressTask)
        {
            InitInformation initInfo = new InitInformation
            {
                DbData = null,
                DbFromConnection = false,
                DbFromSaved = false,
                DidInitializeFrom = InitializeFrom.NoInit,
                LangData = null,
                LangFromConnection = true,
                LangFromSaved = false,
                ProgressTask = progressTask,
            };

            progressTask.UpdateCompletion(0, Resources.SettingUpPeripheralPorts);

            ResultInfo result = InitSelectionText(initInfo);

            if (!result.IsSuccess)
                return result;

            result = InitAccessLevelText(initInfo);

            return result;
        }
        #endregion

        #region IConfigModuleData

        /// <summary>
        /// Both explicit interface members only forward to the base cache methods.
        /// </summary>
        void IConfigModuleData.PushConfigDataToBaseCache(LoadConfigOptions options)
        {
            base.PushConfigDataToBaseCache(options);
        }

        void IConfigModuleData.ResetConfigDataFromBaseCache(LoadConfigOptions options)
        {
            base.ResetConfigDataFromBaseCache(options);
        }

        #endregion IConfigModuleData
    }
}
