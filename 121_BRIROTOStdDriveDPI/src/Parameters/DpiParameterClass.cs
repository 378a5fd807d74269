/*
 * Holds the table of DPI parameter instances for one device port and moves it between the device
 * connection, saved definition, language and configuration stores, comparison tables and download
 * or upload pieces. InitializeDpi builds the table first, either from a saved definition or by
 * reading offline descriptors over the connection, then initializes each instance, records which
 * parameters reference which others, and reads indirect lists, links, disabled text and scaled
 * values. At the end it hooks rating-table and port-change updates. Later calls such as config
 * load, upload parsing, language reload, resets and compares walk the same sorted table under
 * LockObject_1 and each parameter's own lock, then fire a data-read notification so listeners
 * refresh. The download and upload helpers turn parameter values, links and the write-protect
 * password into config pieces keyed by the ids of the matching read or write messages.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Xml;
using BRIROTO.BasicObjects;
using BRIROTO.Comm;
using BRIROTO.Comm.Message;
using BRIROTO.DataModel;
using BRIROTO.DataModel.Storage;
using BRIROTO.DataModel.UseComm;
using BRIROTO.StdDrive.DPI.Config;
using BRIROTO.StdDrive.DPI.DeviceInfo;
using BRIROTO.StdDrive.DPI.DisplayLanguage;
using BRIROTO.StdDrive.DPI.RatingTable;
using ElnoVan;
using log4net;
using BRIROTO.DataModel.AddIns;
using BRIROTO.StdDrive.DPI.BasicParameters;
using BRIROTO.GUI.Utilities;

namespace BRIROTO.StdDrive.DPI.Parameters
{
    internal class DpiParameterClass
        : DpiLangModuleData, IDpiParameterClass, IDpiLoadModuleData
        , IDpiExtraConfigLoadModuleData, IDefinitionModuleData
    {
        #region implementation

        static internal ILog logger = LogManager.GetLogger(typeof(DpiParameterClass));
        /// <summary>
        /// Class-wide lock taken by config load and save, language load and save, resets, rating
        /// updates and the link pass of upload parsing. Wherever a parameter's LockObject_2 is also
        /// held, this lock is taken first, so keep that order when adding code that needs both.
        /// </summary>
        internal object LockObject_1 = new Object();

        /// <summary>
        /// Passed to the base constructor as the identifier of this module data.
        /// </summary>
        internal const string IDpiParameterClassGuid = "e7e01320-e8b3-45c8-aba4-2882ab5f5650";

        /// <summary>
        /// Column name for the read-only flag in compare tables; it is a fixed string, while the
        /// other column names come from resources.
        /// </summary>
        private const string ReadOnlyHeader = "ReadOnly";

        /// <summary>
        /// Parameter instances keyed by parameter number. It is a SortedList, so iteration and
        /// Values[i] run in ascending number order; the progress math, Compare's row order and the
        /// narrowing binary searches in SetDataFromUpload all depend on that order.
        /// </summary>
        private SortedList<ushort, IDpiParameterInstance> m_Parameters = new SortedList<ushort, IDpiParameterInstance>();

        /// <summary>
        /// Holds the same instances as m_Parameters, typed for the basic-parameters interface. Both
        /// lists are filled together in InitializeDpi and must be kept in step.
        /// </summary>
        private SortedList<ushort, IDpiBasicParameterItem> m_Parameters2 = new SortedList<ushort, IDpiBasicParameterItem>();

        /// <summary>
        /// Backing dictionary for the read-only ParameterLinks view built in the constructor.
        /// </summary>
        internal Dictionary<ushort, ReadOnlyCollection<ushort>> m_ParameterLinks2 = new Dictionary<ushort,ReadOnlyCollection<ushort>>();

        internal Dictionary<ushort, List<ushort>> m_ParameterLinks1 = new Dictionary<ushort, List<ushort>>();

        /// <summary>
        /// Parameters that implement the par-ref interface, collected during initialization.
        /// Node_PortsChanged rewrites their slot-based values, and the port-change subscription is
        /// only made when this list is non-empty.
        /// </summary>
        private List<IDpiParameterInstanceParRef> m_parRefs = new List<IDpiParameterInstanceParRef>();

        #endregion

        #region interface

        /// <summary>
        /// Creates the command, checksum, datalink, upload-link and password value objects, each
        /// bound to this instance, and wraps the private lists and link dictionary in read-only
        /// views for the public properties.
        /// </summary>
        public DpiParameterClass()
            : base(new Guid(IDpiParameterClassGuid))
        {
            // Starts empty so DisabledText is never null before language data or the device
            // supplies a value.
            this.DisabledText = string.Empty;

            this.m_LinkCommand = new DpiLinkCommandValue(this);
            this.m_NvsCommand = new DpiNvsCommandValue(this);
            this.m_NvsParChecksum = new DpiNvsParameterChecksumValue(this);
            this.m_NvsLinkChecksum = new DpiNvsLinkChecksumValue(this);
            this.m_DatalinksFromNet = new DpiDatalinksFromNetValue(this);
            this.m_DatalinksToNet = new DpiDatalinksToNetValue(this);
            this.Parameters = new ReadOnlySortedList<ushort, IDpiParameterInstance>(this.m_Parameters);
            this.m_Parameters2RO = new ReadOnlySortedList<ushort, IDpiBasicParameterItem>(this.m_Parameters2);
            this.m_UploadLinks = new DpiUploadLinksValue(this);
            this.ParameterLinks = new ElnoVan.ReadOnlyDictionary<ushort, ReadOnlyCollection<ushort>>(this.m_ParameterLinks2);
            this.m_password = new DpiWriteProtectPasswordValue(this);
        }

        /// <summary>
        /// Returns a fresh, empty instance. No parameters, links or password state are carried
        /// over.
        /// </summary>
        protected override CacheableObject CloneWithoutData()
        {
            return new DpiParameterClass();
        }

        /// <summary>
        /// The base translator cast with "as", so this is null when the base holds a translator of
        /// another type.
        /// </summary>
        internal IDpiParameterTranslator Translator
        {
            get { return base.Translator as IDpiParameterTranslator; }
        }

        /// <summary>
        /// Removes the ports-changed handler that InitializeDpi adds when par refs exist; the base
        /// is disposed first.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing)
            {
                if (this.Node.IsNotNull())
                {
                    this.Node.PortsChanged -= new EventHandler<DpiPortsChanged>(Node_PortsChanged);
                }
            }
        }

        /// <summary>
        /// Returns success at once without loading anything when the device is in boot mode.
        /// Otherwise didInitializeFrom collects the SavedDatabase and Connection flags of the
        /// sources actually used by the initializers, the table build, item initialization and
        /// disabled text. Cancellation is checked after each step that can talk to the device, and
        /// the finally block marks progress complete on every exit path.
        /// </summary>
        protected override ResultInfo InitializeDpi(MelvizaModuleDataStore dbObject, MelvizaModuleDataStore langObject, XmlNode loadNode, ProgressTask progressTask, InitializeFrom dbCanInitFrom, InitializeFrom langCanInitFrom, out InitializeFrom didInitializeFrom)
        {
            didInitializeFrom = InitializeFrom.Nothing;
            // Splits progress into two subtasks sized 3 and 10. The first covers the table build
            // and is also handed to the indirect-list reads through initInfo; the second drives
            // the per-parameter initialization loop.
            IList<ProgressTask> tasks = progressTask.CreateSubTasks(new uint[] { 3, 10 });
            int i;

            // Bundles which sources may be used, whether the device reports Unicode support, and
            // the saved definition and language stores cast to their parameter types. The
            // initializers add the sources they used to its DidInitializeFrom.
            InitInformation initInfo = new InitInformation()
            {
                DbFromSaved = dbCanInitFrom.HasBit(InitializeFrom.SavedDatabase),
                DbFromConnection = dbCanInitFrom.HasBit(InitializeFrom.Connection),
                LangFromSaved = langCanInitFrom.HasBit(InitializeFrom.SavedDatabase),
                LangFromConnection = langCanInitFrom.HasBit(InitializeFrom.Connection),
                IsInternational = DpiInterpreter.IsUnicode(this.DeviceInfo.ExtendedSupportBits.LastRead.Value_Data),
                LanguageData = (DpiParameterLanguageData)langObject,
                ProgressTask = tasks[0],
                ToLoad = (DpiParameterDefinitionData)dbObject
            };
            try
            {
                tasks[0].UpdateCompletion(IsVirtualDevice ? Properties.Resources.SettingUpHostParameters : Properties.Resources.SettingUpParameters);
                // A device in boot mode has no parameter table to read, so nothing is loaded and
                // no source flags are reported.
                if (DpiInterpreter.IsInBootMode(this.DeviceInfo.SupportBits.LastRead.Value_Data))
                {
                    didInitializeFrom = InitializeFrom.Nothing;
                    return ResultInfo.GetSuccessResult();
                }
                // Runs before InitMaxPasswordValue, which reads m_password.IsSupported to choose
                // its branch.
                this.m_password.Initialize();

                IsInternational = initInfo.IsInternational;

                DpiParameterDefinitionData toLoad = initInfo.ToLoad;

                // The initializers run in order and stop at the first failure or cancellation.
                // They run even when dbCanInitFrom is Nothing, so MaximumPasswordValue and
                // NumberSiDatalinks are set before that early return below.
                List<Func<InitInformation, ResultInfo>> initializers = new List<Func<InitInformation, ResultInfo>>();

                initializers.Add(InitMaxPasswordValue);
                initializers.Add(InitNumSiDatalinks);

                for (i = 0; i < initializers.Count; i++)
                {
                    ResultInfo result = initializers[i](initInfo);
                    if (progressTask.Cancel)
                    {
                        return ResultInfo.GetCanceledResult();
                    }
                    if (!result.IsSuccess)
                    {
                        return result;
                    }
                }

                // With no definition source the table stays empty and the flags gathered by the
                // initializers are not merged into didInitializeFrom on this path.
                if (dbCanInitFrom == InitializeFrom.Nothing)
                {
                    return ResultInfo.GetSuccessResult();
                }
                didInitializeFrom |= initInfo.DidInitializeFrom;

                List<DpiOfflineFull> responseList = null;

                if (initInfo.DbFromSaved)
                {
                    // Keys come from the saved data. A null result from Create skips that number,
                    // so the table can have gaps.
                    foreach (KeyValuePair<ushort, DpiParameterInstanceDefinitionData> par in toLoad.Parameters)
                    {
                        DpiParameterInstance newInstance = DpiParameterInstance.Create(this, par.Key, par.Value.Descriptor, par.Value.ExtendedDescriptor);
                        if (!ReferenceEquals(newInstance, null))
                        {
                            m_Parameters.Add(par.Key, newInstance);
                            m_Parameters2.Add(par.Key, newInstance);
                        }
                    }
                    // No device reads happen on the saved path, so the table-build subtask is
                    // marked complete at once.
                    tasks[0].UpdateCompletion(1, string.Empty);

                    didInitializeFrom |= InitializeFrom.SavedDatabase;
                }
                else
                {
                    // The instance count is read first so the offline-full reads know how many
                    // entries to fetch. Unicode-capable devices use the international read; others
                    // use the read that includes extended descriptors.
                    ResponseMessage<ushort> numInstances = this.Translator.ReadNumberInstances(Port.Number, IsVirtualDevice);
                    if (progressTask.Cancel)
                    {
                        return ResultInfo.GetCanceledResult();
                    }
                    if (!numInstances.ResultInfo.IsSuccess)
                    {
                        return numInstances.ResultInfo;
                    }

                    if (initInfo.IsInternational)
                    {
                        ResponseMessage<List<DpiOfflineFull>> internationalFulls = this.Translator.ReadAllIntnlOfflineReadFull(this.Port.Number, this.IsVirtualDevice, numInstances.ResponseData, tasks[0]);
                        if (!internationalFulls.ResultInfo.IsSuccess)
                        {
                            return internationalFulls.ResultInfo;
                        }
                        responseList = internationalFulls.ResponseData;
                    }
                    else
                    {
                        ResponseMessage<List<DpiOfflineFull>> allOfflineFulls = this.Translator.ReadAllOfflineFullWExtDesc(Port.Number, IsVirtualDevice, numInstances.ResponseData, tasks[0]);
                        if (!allOfflineFulls.ResultInfo.IsSuccess)
                        {
                            return allOfflineFulls.ResultInfo;
                        }
                        responseList = allOfflineFulls.ResponseData;
                    }
                    ushort number;
                    DpiOfflineFull par;
                    DpiParameterInstance newInstance;

                    // Parameter numbers are list position plus one, so entry 0 becomes parameter
                    // 1. A null Create result leaves that number missing while later entries keep
                    // their positions.
                    for (i = 0; i < responseList.Count; i++)
                    {
                        number = (ushort)(i + 1);
                        par = responseList[i];
                        newInstance = DpiParameterInstance.Create(this, number, par.DpiDescriptor, par.DpiExtendedDescriptor);
                        if (!ReferenceEquals(newInstance, null))
                        {
                            m_Parameters.Add(number, newInstance);
                            m_Parameters2.Add(number, newInstance);
                        }
                    }

                    didInitializeFrom |= InitializeFrom.Connection;
                }

                // Progress text formatted with the parameter number, using the host wording on
                // virtual devices.
                string progressCompletingData = IsVirtualDevice ? Properties.Resources.SettingUpHostParameterAux : Properties.Resources.SettingUpParameterAux;
                List<KeyValuePair<ushort, DpiParRefUse>> parValues = new List<KeyValuePair<ushort, DpiParRefUse>>();

                // One info object is reused for every parameter. The three per-item fields are
                // cleared at the top of each pass so data from the previous parameter cannot carry
                // over.
                DpiParameterInstance.ItemInitializeInfo itemIinitInfo = new DpiParameterInstance.ItemInitializeInfo()
                {
                    DidInitializeFrom = InitializeFrom.Nothing,
                    DbFromConnection = initInfo.DbFromConnection,
                    DbFromSaved = initInfo.DbFromSaved,
                    LangFromConnection = initInfo.LangFromConnection,
                    LangFromSaved = initInfo.LangFromSaved,
                    FullData = initInfo.ToLoad,
                    ProgressTask = tasks[1]
                };

                // Maps a referenced parameter number to the parameters that reference it and the
                // roles involved. For example, if parameter 10 takes its multiplier and its
                // default from parameter 5, the entry for 5 holds 10 with Scaling | Default.
                Dictionary<ushort, SortedList<ushort, DpiParRefUse>> parameterUses = new Dictionary<ushort, SortedList<ushort, DpiParRefUse>>();

                for (i = 0; i < this.m_Parameters.Count; i++)
                {
                    // Every entry was made by DpiParameterInstance.Create, so the cast to the
                    // concrete type holds.
                    DpiParameterInstance par = (DpiParameterInstance)this.m_Parameters.Values[i];

                    // Fraction is position over count, so the item at index 30 of 120 reports
                    // 0.25.
                    itemIinitInfo.ProgressTask.UpdateCompletion(1.0 * i / this.m_Parameters.Count, string.Format(progressCompletingData, par.Number));

                    itemIinitInfo.ItemDefData = null;
                    itemIinitInfo.OfflineFull = null;
                    itemIinitInfo.ItemLangData = null;
                    DpiParameterInstanceLanguageData langData;
                    if (!initInfo.LanguageData.IsNull() && initInfo.LanguageData.Parameters.TryGetValue(par.Number, out langData))
                    {
                        itemIinitInfo.ItemLangData = langData;
                    }
                    DpiParameterInstanceDefinitionData defData;
                    // Offline data is found at position number minus one, matching the numbering
                    // used when the table was built from the connection. On the saved path
                    // responseList is null and OfflineFull stays null. Name and units are trimmed
                    // of nulls and whitespace in place before the instance reads them.
                    if (!responseList.IsNull() && responseList.Count > par.Number - 1)
                    {
                        itemIinitInfo.OfflineFull = responseList[par.Number - 1];
                        itemIinitInfo.OfflineFull.ParameterName = itemIinitInfo.OfflineFull.ParameterName.TrimNullWhite();
                        itemIinitInfo.OfflineFull.Units = itemIinitInfo.OfflineFull.Units.TrimNullWhite();
                    }
                    if (!initInfo.ToLoad.IsNull() && initInfo.ToLoad.Parameters.TryGetValue(par.Number, out defData))
                    {
                        itemIinitInfo.ItemDefData = defData;
                    }
                    // The instance initializes from whichever of offline, definition and language
                    // data was found; cancellation is checked before its result.
                    ResultInfo result = par.Initialize(itemIinitInfo);
                    if (progressTask.Cancel)
                    {
                        return ResultInfo.GetCanceledResult();
                    }
                    if (!result.IsSuccess)
                    {
                        return result;
                    }

                    // m_hasIndirects must be settled in this loop, before InitIndirectList runs,
                    // because IsIndirectListSupported reads it to decide whether to query the
                    // device.
                    if (!this.m_hasIndirects && par.ExtendedDescriptor.IsIndirect())
                    {
                        this.m_hasIndirects = true;
                    }
                    IDpiParameterInstanceParRef parRef = par as IDpiParameterInstanceParRef;
                    if (parRef.IsNotNull())
                    {
                        m_parRefs.Add(parRef);
                    }

                    //Process and save par refs used
                    parValues.Clear();
                    // Seven reference slots are collected per parameter: four scaling inputs plus
                    // the default, minimum and maximum sources. Instance number 0 means no
                    // reference and is skipped below.
                    parValues.Add(new KeyValuePair<ushort, DpiParRefUse>(par.Base.ParameterInstance, DpiParRefUse.Scaling));
                    parValues.Add(new KeyValuePair<ushort, DpiParRefUse>(par.Multiplier.ParameterInstance, DpiParRefUse.Scaling));
                    parValues.Add(new KeyValuePair<ushort, DpiParRefUse>(par.Divisor.ParameterInstance, DpiParRefUse.Scaling));
                    parValues.Add(new KeyValuePair<ushort, DpiParRefUse>(par.Offset.ParameterInstance, DpiParRefUse.Scaling));
                    parValues.Add(new KeyValuePair<ushort, DpiParRefUse>(par.DefaultInternalData.ParameterInstance, DpiParRefUse.Default));
                    parValues.Add(new KeyValuePair<ushort, DpiParRefUse>(par.MinimumInternalData.ParameterInstance, DpiParRefUse.Mininum));
                    parValues.Add(new KeyValuePair<ushort, DpiParRefUse>(par.MaximumInternalData.ParameterInstance, DpiParRefUse.Maximum));

                    foreach (KeyValuePair<ushort, DpiParRefUse> parameter in parValues)
                    {
                        ushort parNum = parameter.Key;
                        if (parNum != 0)
                        {
                            SortedList<ushort, DpiParRefUse> uses;
                            if (!parameterUses.TryGetValue(parNum, out uses))
                            {
                                uses = new SortedList<ushort, DpiParRefUse>();
                                parameterUses.Add(parNum, uses);
                            }
                            // A parameter can name the same source in several roles, so the flags
                            // are OR-ed into one entry rather than added twice.
                            if (!uses.ContainsKey(par.Number))
                            {
                                uses.Add(par.Number, parameter.Value);
                            }
                            else
                            {
                                uses[par.Number] |= parameter.Value;
                            }
                        }
                    }

                    // Disabled text is only fetched from the device when at least one indirect or
                    // ext par ref parameter exists.
                    if (par is DpiParameterInstanceIndirect || par is DpiParameterInstanceExtParRef)
                    {
                        this.m_HasDisabledText = true;
                    }

                }

                didInitializeFrom |= itemIinitInfo.DidInitializeFrom;

                //Initialize Indirect Lists
                {
                    // Runs after the loop so the connection path sees the final m_hasIndirects;
                    // its failure or cancellation ends initialization the same way as the loop's.
                    ResultInfo result = this.InitIndirectList(initInfo);
                    if (progressTask.Cancel)
                    {
                        return InitResult.GetCanceledResult();
                    }
                    if (!result.IsSuccess)
                    {
                        return result;
                    }
                }

                //Initialize Links
                foreach (DpiParameterInstance i_par_cc in this.m_Parameters.Values)
                {
                    i_par_cc.InitializeLink_1();
                }

                //On to second Par refs
                Dictionary<ushort, ReadOnlySortedList<ushort, DpiParRefUse>> parametersForParRef = new Dictionary<ushort, ReadOnlySortedList<ushort, DpiParRefUse>>();
                // The property is assigned before the dictionary is filled by the loop below; each
                // inner list is then wrapped read-only.
                this.ParametersForParInstance = new ElnoVan.ReadOnlyDictionary<ushort, ReadOnlySortedList<ushort, DpiParRefUse>>(parametersForParRef);

                foreach (KeyValuePair<ushort, SortedList<ushort, DpiParRefUse>> use in parameterUses)
                {
                    parametersForParRef.Add(use.Key, new ReadOnlySortedList<ushort, DpiParRefUse>(use.Value));
                }

                //disabled text
                if (initInfo.LangFromSaved)
                {
                    this.DisabledText = initInfo.LanguageData.DisabledText;
                }
                else if (initInfo.LangFromConnection && this.m_HasDisabledText)
                {
                    ResponseMessage<string> resp = this.Translator.ReadDisabledText(this.Port.Number, this.IsVirtualDevice);
                    if (progressTask.Cancel)
                    {
                        return ResultInfo.GetCanceledResult();
                    }

                    if (!resp.ResultInfo.IsSuccess)
                    {
                        return resp.ResultInfo;
                    }

                    this.DisabledText = resp.ResponseData.TrimNullWhite();
                    didInitializeFrom |= InitializeFrom.Connection;
                }

                m_Diagnostics = this.Owner.Data_GetValue<IDpiDiagnosticClass>();

                foreach (DpiParameterInstance par in this.m_Parameters.Values)
                {
                    // Scaled values are computed last, after all instances, links and indirect
                    // lists exist, because scaling can take base, multiplier, divisor and offset
                    // from other parameters. The first failure stops initialization.
                    ResultInfo result = par.InitializeScaledValues_1();
                    if (!result.IsSuccess)
                    {
                        return result;
                    }
                }

                //Ensure test refreshes happen
                ResetInternalValues(DateTime.MinValue);

            }
            finally
            {
                // Runs on every return path, including boot mode, cancellation and failure, so the
                // caller's progress always reaches completion.
                progressTask.UpdateCompletion(1, string.Empty);
            }

            // The rating hook is set up only after a successful initialization, and only when the
            // owner has a rating table that reports support.
            if (Owner.Data_TryGetValue<IDpiRatingTable>(out m_ratingTable) && m_ratingTable.Supported)
            {
                m_updates = new DirectUpdate();
                m_updates.CallbackData = BRIROTO.DataModel.CallbackData.CheckIfCallbackIsNull;
                m_updates.Update += new EventHandler<ElnoVan.EventArgs<DirectUpdateInfo>>(Rating_Update);
                m_updates.Items.Add(m_ratingTable.RatingCode);
                m_updates.Items.Add(m_ratingTable.ActiveRatingOptions);
                // Applies the current rating once with a MinValue timestamp before
                // UpdateToCurrentValues. Later changes to the rating code or active options arrive
                // through Rating_Update with the current UTC time.
                UpdateForRating(false, DateTime.MinValue);
                m_updates.UpdateToCurrentValues();
            }

            // Only parameters with slot references need remapping when ports move; Dispose removes
            // this handler.
            if (m_parRefs.Count > 0)
            {
                Node.PortsChanged += new EventHandler<DpiPortsChanged>(Node_PortsChanged);
            }

            return ResultInfo.GetSuccessResult();
        }

        /// <summary>
        /// Chooses MaximumPasswordValue: 0 when passwords are unsupported, 65535 when the device
        /// does not report a maximum or no source is allowed. A saved store of Version1 or newer
        /// supplies the value; an older store is replaced by a device read when a connection is
        /// allowed, and used as is otherwise. A connection-only data source older than Version1
        /// gives 0, a newer one is read.
        /// </summary>
        private ResultInfo InitMaxPasswordValue(InitInformation initInfo)
        {
            bool readTheValue = false;

            if (!this.m_password.IsSupported)
            {
                this.MaximumPasswordValue = 0;
            }
            else if (!this.DeviceInfo.SupportBits.ConstantOptions.IsBitSetUInt64(DpiProductSupportOptions.Parm_Max_PasswordValue))
            {
                this.MaximumPasswordValue = 65535;
            }
            else
            {
                if (initInfo.DbFromSaved)
                {
                    if (initInfo.ToLoad.SavedVersion < DpiModuleData.Version1 && initInfo.DbFromConnection)
                    {
                        //we will reload from connection since database is older.
                        readTheValue = true;
                    }
                    else
                    {
                        this.MaximumPasswordValue = initInfo.ToLoad.MaximumPasswordValue;
                        initInfo.DidInitializeFrom |= InitializeFrom.SavedDatabase;
                    }
                }
                else if (initInfo.DbFromConnection)
                {
                    if (base.Translator.DataSourceVersion < DpiModuleData.Version1)
                    {
                        this.MaximumPasswordValue = 0;
                    }
                    else
                    {
                        readTheValue = true;
                    }
                }
                else
                {
                    this.MaximumPasswordValue = 65535;
                }
            }

            // Only a device read sets the Connection flag; a failed read aborts initialization
            // with its result.
            if (readTheValue)
            {
                ResponseMessage<ushort> response = this.Translator.ReadMaximumPasswordValue(this.Port.Number, this.IsVirtualDevice);

                if (!response.ResultInfo.IsSuccess)
                {
                    return response.ResultInfo;
                }

                this.MaximumPasswordValue = response.ResponseData;
                initInfo.DidInitializeFrom |= InitializeFrom.Connection;
            }

            return ResultInfo.GetSuccessResult();
        }

        /// <summary>
        /// A saved count is only trusted from a store of Version1 or newer; an older store falls
        /// through to the connection branch when a connection is allowed. The device is asked only
        /// when its data source is Version1 or newer and the DatalinkListAttr support bit is set.
        /// Every other case gives 0.
        /// </summary>
        private ResultInfo InitNumSiDatalinks(InitInformation initInfo)
        {
            if (initInfo.DbFromSaved && initInfo.ToLoad.SavedVersion >= DpiModuleData.Version1)
            {
                this.NumberSiDatalinks = initInfo.ToLoad.NumberOfSiDatalinks;
                initInfo.DidInitializeFrom |= InitializeFrom.SavedDatabase;
            }
            else if (initInfo.DbFromConnection && base.Translator.DataSourceVersion >= DpiModuleData.Version1)
            {
                bool supported = this.DeviceInfo.ExtendedSupportBits.ConstantOptions.IsBitSetUInt64(DpiProductExtendedSupportOptions.DatalinkListAttr);
                if (supported)
                {
                    ResponseMessage<ushort> response = this.Translator.ReadNumberSIDatalinks(this.Port.Number, this.IsVirtualDevice);

                    if (!response.ResultInfo.IsSuccess)
                    {
                        return response.ResultInfo;
                    }

                    this.NumberSiDatalinks = response.ResponseData;
                    initInfo.DidInitializeFrom |= InitializeFrom.Connection;
                }
                else
                {
                    this.NumberSiDatalinks = 0;
                }
            }
            else
            {
                this.NumberSiDatalinks = 0;
            }
            return ResultInfo.GetSuccessResult();
        }

        /// <summary>
        /// Fills IndirectLists from the saved store or by reading each list kind from the device.
        /// When neither source applies the result is an empty dictionary, so IndirectLists is not
        /// null after this runs.
        /// </summary>
        private ResultInfo InitIndirectList(InitInformation initInfo)
        {
            Dictionary<DpiIndirectTypeSpecificInstances, ReadOnlyCollection<ushort>> lists = new Dictionary<DpiIndirectTypeSpecificInstances, ReadOnlyCollection<ushort>>();
            if (initInfo.DbFromSaved)
            {
                foreach (KeyValuePair<DpiIndirectTypeSpecificInstances, List<ushort>> list in initInfo.ToLoad.IndirectLists)
                {
                    // Each saved list is copied before being wrapped, so later edits to the store
                    // do not change these lists.
                    lists.Add(list.Key, new ReadOnlyCollection<ushort>(new List<ushort>(list.Value)));
                }
                initInfo.DidInitializeFrom |= InitializeFrom.SavedDatabase;
            }
            else if (initInfo.DbFromConnection && this.IsIndirectListSupported)
            {
                // Fourteen list kinds are read one by one, each identified by its enum value cast
                // to ushort.
                List<DpiIndirectTypeSpecificInstances> instances = new List<DpiIndirectTypeSpecificInstances>()
                {
                    DpiIndirectTypeSpecificInstances.MasterProducedListViaConfig,
                    DpiIndirectTypeSpecificInstances.MasterProducedListLinked,
                    DpiIndirectTypeSpecificInstances.ProducedListLinksViaConfig,
                    DpiIndirectTypeSpecificInstances.ProducedListLinksLinked,
                    DpiIndirectTypeSpecificInstances.MasterConsumedListViaConfig,
                    DpiIndirectTypeSpecificInstances.MasterConsumedListLinked,
                    DpiIndirectTypeSpecificInstances.ConsumedListLinksViaConfig,
                    DpiIndirectTypeSpecificInstances.ConsumedListLinksLinked,
                    DpiIndirectTypeSpecificInstances.MasterProducedListMinimums,
                    DpiIndirectTypeSpecificInstances.ProducedListMinimums,
                    DpiIndirectTypeSpecificInstances.MasterConsumedListMaximums,
                    DpiIndirectTypeSpecificInstances.ConsumedListMaximums,
                    DpiIndirectTypeSpecificInstances.AttributeIndirectLists,
                    DpiIndirectTypeSpecificInstances.FullyCustomizedIndirectLists
                };
                foreach (DpiIndirectTypeSpecificInstances instance in instances)
                {
                    ResponseMessage<List<ushort>> response = this.Translator.ReadIndirectList(this.Port.Number, this.IsVirtualDevice, (ushort)instance, initInfo.ProgressTask);
                    if (!response.ResultInfo.IsSuccess)
                    {
                        return response.ResultInfo;
                    }
                    // Cancellation is checked after a successful read, so a failed read is
                    // reported as its own failure rather than as a cancel.
                    if (initInfo.ProgressTask.Cancel)
                    {
                        return ResultInfo.GetCanceledResult();
                    }

                    // Empty lists are left out, so consumers see a missing key rather than an
                    // empty list for that kind.
                    if (response.ResponseData.Count > 0)
                    {
                        lists.Add(instance, new ReadOnlyCollection<ushort>(response.ResponseData));
                    }
                }
                initInfo.DidInitializeFrom |= InitializeFrom.Connection;
            }

            this.IndirectLists = new ElnoVan.ReadOnlyDictionary<DpiIndirectTypeSpecificInstances, ReadOnlyCollection<ushort>>(lists);

            return ResultInfo.GetSuccessResult();
        }


        public MelvizaModuleDataStore GetNewDefinitionObj()
        {
            return new DpiParameterDefinitionData();
        }

        /// <summary>
        /// Mirrors the saved path of InitializeDpi and InitIndirectList: indirect lists are copied
        /// into mutable lists and each instance writes its own definition data under its number. It
        /// iterates IndirectLists, so it expects InitIndirectList to have run.
        /// </summary>
        public MelvizaModuleDataStore SaveDefinitionData()
        {
            Dictionary<DpiIndirectTypeSpecificInstances, List<ushort>> lists = new Dictionary<DpiIndirectTypeSpecificInstances, List<ushort>> ();
            foreach (KeyValuePair<DpiIndirectTypeSpecificInstances, ReadOnlyCollection<ushort>> list in this.IndirectLists)
            {
                lists.Add(list.Key, new List<ushort>(list.Value));
            }

            Dictionary<ushort, DpiParameterInstanceDefinitionData> pars = new Dictionary<ushort,DpiParameterInstanceDefinitionData>();
            foreach (DpiParameterInstance par in this.m_Parameters.Values)
            {
                DpiParameterInstanceDefinitionData data = new DpiParameterInstanceDefinitionData();
                par.SaveDefinitionData(ref data);
                pars.Add(par.Number, data);
            }

            return new DpiParameterDefinitionData()
            {
                IndirectLists = lists,
                NumberOfSiDatalinks = this.NumberSiDatalinks,
                Parameters = pars,
                MaximumPasswordValue = this.MaximumPasswordValue
            };
        }

        public uint DefinitionLoadRatio { get { return 1500; } }

        /// <summary>
        /// Applies a saved configuration. Links and values present in the file are set first; when
        /// reset is allowed, absent links go back to their default link and absent values to their
        /// defaults. Scaled values are then recomputed and one data-read notification is fired.
        /// </summary>
        public void LoadConfigData(MelvizaModuleDataStore loadObject, LoadConfigOptions options)
        {
            DpiParameterConfigData fromFile = (DpiParameterConfigData)loadObject;
            ResultInfo result;

            DateTime loadTime = fromFile.UtcTimeStamp;
            HashSet<ushort> nonDefaultValues = new HashSet<ushort>();
            // NoResetToDefaults keeps the current state of anything the file does not mention.
            bool updateToDefault = !options.HasBit(LoadConfigOptions.NoResetToDefaults);

            lock (LockObject_1)
            {
                if (fromFile.Password.HasValue)
                {
                    // The password is only changed when the file carries one.
                    this.m_password.SetLastRead(fromFile.Password.Value, fromFile.UtcTimeStamp);
                }

                foreach (DpiParameterInstance par in m_Parameters.Values)
                {
                    DpiParameterInstanceConfigData data;

                    // Parameters missing from the file are not touched here; the reset pass below
                    // handles them.
                    if (fromFile.Parameters.TryGetValue(par.Number, out data))
                    {
                        lock (par.LockObject_2)
                        {
                            //Link data if provided
                            if (data.Link.HasValue)
                            {
                                par.m_Link.SetLastRead_Unlocked_1(par.m_Link.GetFullData2(data.Link.Value, fromFile.UtcTimeStamp));
                            }
                            //If link data not provided and we should update to defaults and we are not at our default state,
                            //set our link data to the our default link
                            else if (updateToDefault && par.m_Link.LastRead.Value_Data != par.DefaultLink)
                            {
                                par.m_Link.SetLastRead_Unlocked_1(par.m_Link.GetFullData2(par.DefaultLink,loadTime));
                            }
                            
                            //If we have value data, set it.
                            if (data.Value.HasValue)
                            {
                                // The number is recorded so the reset pass leaves this value
                                // alone. The method returns nothing, so a failed set is reported
                                // by throwing.
                                result = par.SetValue_2(data.Value.Value, fromFile.UtcTimeStamp, null);
                                nonDefaultValues.Add(par.Number);
                                if (!result.IsSuccess)
                                {
                                    throw new Exception("Unexpected failure to load config data for parameters");
                                }
                            }
                        }
                    }
                }
                //If we should update to defaults, reset the values of all those not included in data to set
                //to their current default values
                if (!options.HasBit(LoadConfigOptions.NoResetToDefaults))
                {
                    UpdateValuesToDefault_2(nonDefaultValues, loadTime);
                }
                
            }

            // Runs outside the class lock after every internal value and link is in place, so a
            // scaled value that depends on another parameter sees that parameter's new value. When
            // conversion fails, that parameter keeps the pair set above.
            foreach (DpiParameterInstance par in m_Parameters.Values)
            {
                par.InitializeScaledValues_1();
                KindredData<DpiParameterData> intVal = par.InternalValue.LastRead;
                KindredData<DpiParameterData> scldVal;
                if ((par.TryConvertInternalToScaled(intVal, true, out scldVal).IsSuccess))
                {
                    par.m_BothValues.SetLastRead_Unlocked(new KindredData<BasicParameterValues>(new BasicParameterValues( intVal,  scldVal)));
                }
            }

            // One notification covers the whole load.
            this.FireDataRead(new DataChangingInfo());
        }

        /// <summary>
        /// Sets the internal and scaled values of every parameter whose number is not in
        /// nonDefaultValues to its current offline defaults, stamped with timestamp. LoadConfigData
        /// and SetDataFromUpload pass the set of numbers they have just written.
        /// </summary>
        private void UpdateValuesToDefault_2(HashSet<ushort> nonDefaultValues, DateTime timestamp)
        {
            foreach (DpiParameterInstance par in m_Parameters.Values)
            {
                if (!nonDefaultValues.Contains(par.Number))
                {
                    lock (par.LockObject_2)
                    {
                        //We only call this when loading a saved configuration, so order dependancies due to CC processing are
                        //insignificant since we haven't done anything (internal values will match internal defaults at this
                        //point unless this is one that isn't downloadable)
                        par.m_BothValues.SetLastRead_Unlocked(
                            new KindredData<BasicParameterValues>(timestamp,
                                new BasicParameterValues(par.m_InternalDefault.TraceCurrentOfflineValue().ChangeTime(timestamp),
                                    par.m_ScaledDefault.TraceCurrentOfflineValue().ChangeTime(timestamp))));

                    }
                }
            }
        }


        public MelvizaModuleDataStore GetNewConfigObj()
        {
            return new DpiParameterConfigData();
        }

        public MelvizaModuleDataStore SaveConfigData()
        {
            // Delegates with no options.
            return SaveConfigData(SaveConfigOptions.None);
        }
        /// <summary>
        /// Builds the config store from the minimum set of differences. A parameter appears only if
        /// its value or its link has to be stored, and the password is always included from its
        /// last read.
        /// </summary>
        public MelvizaModuleDataStore SaveConfigData(SaveConfigOptions options)
        {
            Dictionary<ushort, DpiParameterInstanceConfigData> pars = new Dictionary<ushort, DpiParameterInstanceConfigData>();
            lock (LockObject_1)
            {
                foreach (DpiParameterInstance par in m_Parameters.Values)
                {
                    DpiParameterInstanceConfigData data = new DpiParameterInstanceConfigData();
                    bool hasData = false;
                    if (par.IsConfigParameter)
                    {
                        uint value = par.TraceOfflineValue_1();
                        // A value is stored when it differs from the default, when the device
                        // marks the current value as the default, or when the default refers to
                        // this same parameter. For example, value 5 with default 5 and neither
                        // flag is left out, and on load the reset-to-default pass recreates it.
                        if (value != par.TraceCurrentOfflineValue(par.m_InternalDefault, true).GetUIntToWrite()
                                || par.ExtendedDescriptor.IsBitSetUInt32(DpiParameterExtendedDescriptor.CurrentValueIsDefault)
                                || par.DefaultInternalData.ParameterInstance == par.Number)
                        {
                            data.Value = value;
                            hasData = true;
                        }
                    }
                    // Links are only stored for link sinks, and only when they differ from the
                    // default link.
                    if (!par.Descriptor.IsBitSetUInt32(DpiParameterDescriptor.NotALinkSink))
                    {
                        KindredData<ushort> link = par.Link.LastRead;
                        if (link.Value_Data != par.DefaultLink)
                        {
                            data.Link = link.Value_Data;
                            hasData = true;
                        }
                    }
                    // Parameters with neither a stored value nor a stored link are omitted
                    // entirely.
                    if (hasData)
                    {
                        pars.Add(par.Number, data);
                    }
                }


            }

            // Read outside the class lock; the last-read password is stored even when unchanged.
            KindredData<ushort> pwordInfo= this.m_password.LastRead;
            return new DpiParameterConfigData()
            {
                Parameters = pars,
                Password = pwordInfo.Value_Data
            };
        }

        public IDpiWriteProtectPasswordValue Password { get { return this.m_password; } }
        /// <summary>
        /// Set once by InitMaxPasswordValue during initialization.
        /// </summary>
        public ushort MaximumPasswordValue { get; private set; }

        private DpiLinkCommandValue m_LinkCommand;
        public IDpiLinkCommandValue LinkCommand { get { return this.m_LinkCommand; } }

        private DpiNvsCommandValue m_NvsCommand;
        public IDpiNvsCommandValue NvsCommandWrite { get { return this.m_NvsCommand; } }

        private DpiNvsParameterChecksumValue m_NvsParChecksum;
        public IDpiNvsParameterChecksumValue ParameterChecksum { get { return this.m_NvsParChecksum; } }

        private DpiNvsLinkChecksumValue m_NvsLinkChecksum;
        public IDpiNvsLinkChecksumValue LinkChecksum { get { return this.m_NvsLinkChecksum; } }

        /// <summary>
        /// Read-only view over m_Parameters, created in the constructor.
        /// </summary>
        public ReadOnlySortedList<ushort, IDpiParameterInstance> Parameters { get; private set; }
        /// <summary>
        /// Explicit implementation that exposes the same instances through the basic-parameter item
        /// type.
        /// </summary>
        ReadOnlySortedList<ushort, IDpiBasicParameterItem> IDpiBasicParameters.Parameters { get { return this.m_Parameters2RO; } }

        private DpiDatalinksFromNetValue m_DatalinksFromNet;
        public IDpiDatalinksFromNetValue DatalinkFromNet { get { return this.m_DatalinksFromNet; } }

        private DpiDatalinksToNetValue m_DatalinksToNet;
        public IDpiDatalinksToNetValue DatalinkToNet { get { return this.m_DatalinksToNet; } }

        /// <summary>
        /// Set from the Unicode support bit at the start of initialization.
        /// </summary>
        public bool IsInternational { get; private set; }
        /// <summary>
        /// Set by InitNumSiDatalinks; 0 when no source provides a count.
        /// </summary>
        public ushort NumberSiDatalinks { get; private set; }
        public bool IsAliasSupported
        {
            get { return DeviceInfo.SupportBits.ConstantOptions.IsBitSetUInt64(DpiProductSupportOptions.CustomerFirmwareUuid); }
        }
        public bool IsLinksSupported
        {
            get { return DeviceInfo.SupportBits.ConstantOptions.IsBitSetUInt64(DpiProductSupportOptions.ParmSupportsLinks); }
        }
        /// <summary>
        /// True on virtual devices. On real devices it is only true after InitializeDpi's item loop
        /// has found an instance with an indirect extended descriptor, so reading it before that
        /// loop gives false.
        /// </summary>
        public bool IsIndirectListSupported
        {
            get { return IsVirtualDevice || this.m_hasIndirects; }
        }

        /// <summary>
        /// Filled by InitIndirectList; kinds whose device list was empty have no key.
        /// </summary>
        public ElnoVan.ReadOnlyDictionary<DpiIndirectTypeSpecificInstances, ReadOnlyCollection<ushort>> IndirectLists { get; private set; }

        public string DisabledText { get; private set; }

        private ReadOnlySortedList<ushort, IDpiBasicParameterItem> m_Parameters2RO;
        private DpiUploadLinksValue m_UploadLinks;
        /// <summary>
        /// Set during initialization when any indirect or ext par ref parameter exists; it gates
        /// the device reads of disabled text in both InitializeDpi and ReloadLanguage.
        /// </summary>
        private bool m_HasDisabledText =false;
        private DpiWriteProtectPasswordValue m_password;
        private bool m_hasIndirects = false;
        private DirectUpdate m_updates;
        private IDpiRatingTable m_ratingTable;

        public IDpiUploadLinksValue UploadLinks { get { return m_UploadLinks; } }

        /// <summary>
        /// For each referenced parameter number, the parameters that reference it and the roles,
        /// built from the map described at parameterUses.
        /// </summary>
        public ElnoVan.ReadOnlyDictionary<ushort, ReadOnlySortedList<ushort, DpiParRefUse>> ParametersForParInstance { get; private set; }
        public ElnoVan.ReadOnlyDictionary<ushort, ReadOnlyCollection<ushort>> ParameterLinks { get; private set; }

        internal IDpiDiagnosticClass m_Diagnostics;

        #endregion

        #region download/upload

        /// <summary>
        /// A null store returns success and changes nothing. DisabledText is applied first, then
        /// each parameter in order; the first parameter with no language entry stops the loop with
        /// an error naming the port, number, display language and device, leaving earlier
        /// parameters already updated.
        /// </summary>
        protected override ResultInfo LoadLanguage(MelvizaModuleDataStore langData)
        {
            if (langData.IsNull())
            {
                return ResultInfo.GetSuccessResult();
            }

            ResultInfo result;

            lock (LockObject_1)
            {
                result = ResultInfo.GetSuccessResult();
                DpiParameterLanguageData parData = (DpiParameterLanguageData)langData;
                
                DisabledText = parData.DisabledText;
                

                foreach (DpiParameterInstance par in this.Parameters.Values)
                {
                    DpiParameterInstanceLanguageData insData;
                    if (!parData.Parameters.TryGetValue(par.Number, out insData))
                    {
                        result = new ResultInfo(
                            new ResultInfoErrorText(Properties.Resources.NoLangData_Header, string.Format( Properties.Resources.NoParLang_Message,Port, par.Number),
                                null, new string[] { string.Format(Properties.Resources.NoLangData_Solution1, DisplayLanguage.ToString(), DeviceInfo.DeviceDescription) }));
                        break;
                    }
                    par.LoadLanguageData(insData);
                }
            }

            return result;
        }

        protected internal override MelvizaModuleDataStore GetNewLanguageObj()
        {
            return new DpiParameterLanguageData();
        }

        /// <summary>
        /// Collects language data from each instance under the class lock; this never fails.
        /// </summary>
        protected override ResultInfo SaveLanguage(out MelvizaModuleDataStore saveObject)
        {
            Dictionary<ushort, DpiParameterInstanceLanguageData> pars;
            ResultInfo result;

            lock(LockObject_1)
            {
                pars = new Dictionary<ushort, DpiParameterInstanceLanguageData>();
                foreach (DpiParameterInstance par in this.m_Parameters.Values)
                {
                    DpiParameterInstanceLanguageData data = new DpiParameterInstanceLanguageData();
                    par.SaveLanguageData(ref data);
                    pars.Add(par.Number, data);
                }
                saveObject = new DpiParameterLanguageData()
                {
                    DisabledText = this.DisabledText,
                    Parameters = pars
                };
                result = ResultInfo.GetSuccessResult();
            }

            return result;
        }

        /// <summary>
        /// Needs an online read capability; any other state returns a communication error without
        /// touching anything. Disabled text is re-read only when some parameter needs it, then each
        /// parameter reloads its own language data, with cancellation checked before each one.
        /// </summary>
        protected override ResultInfo ReloadLanguage(ProgressTask progressTask)
        {
            CanWorkResult forRead = this.CanRead();
            if (!forRead.IsSuccess)
            {
                return forRead;
            }
            else if (forRead.CanWork != CanWork.Online)
            {
                return new ResultInfo(new ResultInfoErrorText(BRIROTO.DataModel.CommonStrings.Header_CommError(), BRIROTO.DataModel.CommonStrings.UnableToRead("Parameters"), null, new string[] { BRIROTO.DataModel.CommonStrings.Solution_Reconnect() }));
            }
            ResultInfo result;

            if (this.m_HasDisabledText)
            {
                ResponseMessage<string> resp = this.Translator.ReadDisabledText(this.Port.Number, this.IsVirtualDevice);
                if (progressTask.Cancel)
                {
                    return ResultInfo.GetCanceledResult();
                }
                if (!resp.ResultInfo.IsSuccess)
                {
                    return resp.ResultInfo;
                }
                DisabledText = resp.ResponseData.TrimNullWhite();
            }
            // The last key is the highest parameter number because the list is sorted; it scales
            // progress, so parameter 50 of 200 shows 25%. An empty table has nothing to reload.
            if (this.m_Parameters.Count == 0)
            {
                return ResultInfo.GetSuccessResult();
            }
            ushort max = this.m_Parameters.Keys[this.m_Parameters.Count - 1];
            foreach (DpiParameterInstance par in this.Parameters.Values)
            {
                if (progressTask.Cancel)
                {
                    result = ResultInfo.GetCanceledResult();
                    return result;
                }
                progressTask.UpdateCompletion(1.0 * par.Number / max, string.Format(Properties.Resources.SettingUpParameter, par.Number));
                result = par.ReloadLanguageData(progressTask);
                if (!result.IsSuccess)
                {
                    return result;
                }
            }

            return ResultInfo.GetSuccessResult();
        }

        #endregion

        #region Internals
        
        /// <summary>
        /// Puts every parameter back to its default link and default values, all stamped with
        /// utcTimeStamp, then fires one data-read notification outside the class lock.
        /// InitializeDpi calls it with DateTime.MinValue.
        /// </summary>
        public void ResetInternalValues(DateTime utcTimeStamp)
        {

            lock (LockObject_1)
            {
                foreach (DpiParameterInstance par in m_Parameters.Values)
                {
                    lock (par.LockObject_2)
                    {
                        // The link is reset before the values, because the values below are taken
                        // from whatever the default link points to.
                        par.m_Link.SetLastRead_Unlocked_1(par.m_Link.GetFullData2(par.m_DefaultLink, utcTimeStamp));
                        IDpiParameterInstance link;
                        // For example, a parameter whose default link is 40 takes parameter 40's
                        // default internal and scaled values; when no parameter 40 exists in the
                        // table, its own defaults are used.
                        if (!this.Parameters.TryGetValue(par.m_DefaultLink, out link))
                        {
                            link = par;
                        }

                        par.m_BothValues.SetLastRead_Unlocked(new KindredData<BasicParameterValues>(new BasicParameterValues(
                             link.DefaultInternalData.ActiveOfflineValue.ChangeTime(utcTimeStamp),
                             link.DefaultScaledData.ActiveOfflineValue.ChangeTime(utcTimeStamp))));

                    }
                }
            }

            this.FireDataRead(new DataChangingInfo());
        }
        #endregion

        #region CompareTo

        public bool CanCompare { get { return true; } }

        /// <summary>
        /// Builds a single source table with one row per parameter whose internal value differs
        /// from its internal default; scaled value, units and limits are shown but not compared.
        /// Rows follow ascending parameter number.
        /// </summary>
        public System.Data.DataSet CompareToDefaults()
        {
            DataSet sourceDataSet = new DataSet(Properties.Resources.Parameters);
            ModuleDataTable sourceTable = new ModuleDataTable(Properties.Resources.DefaultCompare, CompareTableType.CompareSource);

            DataColumn numberColumn = new DataColumn(Properties.Resources.Number, typeof(int));
            DataColumn nameColumn = new DataColumn(Properties.Resources.Name, typeof(string));
            DataColumn valueColumn = new DataColumn(Properties.Resources.Value, typeof(string));
            DataColumn unitsColumn = new DataColumn(Properties.Resources.Units, typeof(string));
            DataColumn internalValueColumn = new DataColumn(Properties.Resources.InternalValue, typeof(string));

            DataColumn defaultColumn = new DataColumn(Properties.Resources.Default, typeof(string));
            DataColumn minColumn = new DataColumn(Properties.Resources.Min, typeof(string));
            DataColumn maxColumn = new DataColumn(Properties.Resources.Max, typeof(string));
            DataColumn readOnlyColumn = new DataColumn(ReadOnlyHeader, typeof(bool));

            sourceTable.Columns.Add(numberColumn);
            sourceTable.Columns.Add(nameColumn);
            sourceTable.Columns.Add(valueColumn);
            sourceTable.Columns.Add(unitsColumn);
            sourceTable.Columns.Add(internalValueColumn);

            sourceTable.Columns.Add(defaultColumn);
            sourceTable.Columns.Add(minColumn);
            sourceTable.Columns.Add(maxColumn);
            sourceTable.Columns.Add(readOnlyColumn);

            
            foreach (IDpiParameterInstance param in this.Parameters.Values)
            {
                if (!(param.InternalValue.LastRead.Value_Data == param.DefaultInternalData.LastRead.Value_Data))
                {

                    DataRow sourceRow = sourceTable.NewRow();

                    sourceRow[Properties.Resources.Number] = param.Number.ToString();
                    sourceRow[Properties.Resources.Name] = param.Name.LastRead.Value_Data;
                    sourceRow[Properties.Resources.Value] = param.ScaledValue.LastRead.Value_String;
                    sourceRow[Properties.Resources.Units] = param.Units.LastRead.Value_Data;
                    sourceRow[Properties.Resources.InternalValue] = param.InternalValue.LastRead.Value_String;

                    sourceRow[Properties.Resources.Default] = param.DefaultScaledData.LastRead.Value_String;
                    sourceRow[Properties.Resources.Min] = param.MinimumScaledData.LastRead.Value_String;
                    sourceRow[Properties.Resources.Max] = param.MaximumScaledData.LastRead.Value_String;
                    // Read-only is the inverse of the Writable descriptor bit.
                    sourceRow[ReadOnlyHeader] = !param.Descriptor.IsBitSetUInt32(DpiParameterDescriptor.Writable);

                    sourceTable.Rows.Add(sourceRow);

                }
            }

            sourceDataSet.Tables.Add(sourceTable);

            return sourceDataSet;

        }

        /// <summary>
        /// With no target, lists every parameter. With a target, builds paired source and target
        /// tables where row i of each describes the same parameter number, showing only numbers
        /// present on one side or whose internal or scaled values differ.
        /// </summary>
        public DataSet Compare(BRIROTO.DataModel.Module target)
        {
            DataSet sourceDataSet = new DataSet();

            bool hasTarget = !ReferenceEquals(target, null);

            ModuleDataTable sourceTable = new ModuleDataTable(Properties.Resources.SourceData, CompareTableType.CompareSource);


            DataColumn numberColumn = new DataColumn(Properties.Resources.Number, typeof(int));
            DataColumn nameColumn = new DataColumn(Properties.Resources.Name, typeof(string));
            DataColumn valueColumn = new DataColumn(Properties.Resources.Value, typeof(string));
            DataColumn unitsColumn = new DataColumn(Properties.Resources.Units, typeof(string));
            DataColumn internalValueColumn = new DataColumn(Properties.Resources.InternalValue, typeof(string));

            DataColumn defaultColumn = new DataColumn(Properties.Resources.Default, typeof(string));
            DataColumn minColumn = new DataColumn(Properties.Resources.Min, typeof(string));
            DataColumn maxColumn = new DataColumn(Properties.Resources.Max, typeof(string));
            DataColumn readOnlyColumn = new DataColumn(ReadOnlyHeader, typeof(bool));

            sourceTable.Columns.Add(numberColumn);
            sourceTable.Columns.Add(nameColumn);
            sourceTable.Columns.Add(valueColumn);
            sourceTable.Columns.Add(unitsColumn);
            sourceTable.Columns.Add(internalValueColumn);

            sourceTable.Columns.Add(defaultColumn);
            sourceTable.Columns.Add(minColumn);
            sourceTable.Columns.Add(maxColumn);
            sourceTable.Columns.Add(readOnlyColumn);

            // Working copies of the table and of its keys, so removing entries during the
            // comparison leaves m_Parameters intact and does not disturb the loop over parNums.
            SortedList<ushort, IDpiParameterInstance> parameters = new SortedList<ushort,IDpiParameterInstance>(this.m_Parameters);
            SortedList<ushort, IDpiParameterInstance> targetPars = new SortedList<ushort,IDpiParameterInstance>();
            IList<ushort> parNums = new List<ushort>(parameters.Keys);

            if (hasTarget)
            {
                IDpiParameterClass targetParObj;
                target.Data_TryGetValue(out targetParObj);
                // A target without a parameter class yields a DataSet with no tables at all.
                if (ReferenceEquals(targetParObj, null))
                {
                    return sourceDataSet;
                }

                foreach (ushort key in targetParObj.Parameters.Keys)
                {
                    targetPars.Add(key, targetParObj.Parameters[key]);
                }
                ModuleDataTable targetTable = new ModuleDataTable(Properties.Resources.TargetData, CompareTableType.CompareTarget);
                DataColumn numberColumn2 = new DataColumn(Properties.Resources.Number, typeof(int));
                DataColumn nameColumn2 = new DataColumn(Properties.Resources.Name, typeof(string));
                DataColumn valueColumn2 = new DataColumn(Properties.Resources.Value, typeof(string));
                DataColumn unitsColumn2 = new DataColumn(Properties.Resources.Units, typeof(string));
                DataColumn internalValueColumn2 = new DataColumn(Properties.Resources.InternalValue, typeof(string));

                DataColumn defaultColumn2 = new DataColumn(Properties.Resources.Default, typeof(string));
                DataColumn minColumn2 = new DataColumn(Properties.Resources.Min, typeof(string));
                DataColumn maxColumn2 = new DataColumn(Properties.Resources.Max, typeof(string));
                DataColumn readOnlyColumn2 = new DataColumn(ReadOnlyHeader, typeof(bool));


                targetTable.Columns.Add(numberColumn2);
                targetTable.Columns.Add(nameColumn2);
                targetTable.Columns.Add(valueColumn2);
                targetTable.Columns.Add(unitsColumn2);
                targetTable.Columns.Add(internalValueColumn2);

                targetTable.Columns.Add(defaultColumn2);
                targetTable.Columns.Add(minColumn2);
                targetTable.Columns.Add(maxColumn2);
                targetTable.Columns.Add(readOnlyColumn2);

                // Keyed by parameter number, so rows are added in ascending order no matter which
                // loop produced them, keeping source and target rows aligned.
                SortedList<ushort, ValuePair<DataRow, DataRow>> insertionOrder = new SortedList<ushort, ValuePair<DataRow, DataRow>>();

                IList<ushort> targetKeys = new List<ushort>(targetPars.Keys);

                foreach (ushort tempNum in parNums)
                {

                    DataRow sourceRow = sourceTable.NewRow();
                    DataRow targetRow = targetTable.NewRow();

                    IDpiParameterInstance parSource = parameters[tempNum];

                    sourceRow[Properties.Resources.Number] = parSource.Number;
                    sourceRow[Properties.Resources.Name] = parSource.Name.LastRead.Value_Data;
                    sourceRow[Properties.Resources.Value] = parSource.ScaledValue.LastRead.Value_String;
                    sourceRow[Properties.Resources.Units] = parSource.Units.LastRead.Value_Data;
                    sourceRow[Properties.Resources.InternalValue] = parSource.InternalValue.LastRead.Value_String;

                    sourceRow[Properties.Resources.Default] = parSource.DefaultScaledData.LastRead.Value_String;
                    sourceRow[Properties.Resources.Min] = parSource.MinimumScaledData.LastRead.Value_String;
                    sourceRow[Properties.Resources.Max] = parSource.MaximumScaledData.LastRead.Value_String;
                    sourceRow[ReadOnlyHeader] = !parSource.Descriptor.IsBitSetUInt32(DpiParameterDescriptor.Writable);

                    // The target row always gets the number so the pair lines up even when the
                    // target lacks this parameter.
                    targetRow[Properties.Resources.Number] = parSource.Number;

                    if (targetKeys.Contains(tempNum))
                    {
                        IDpiParameterInstance parTarget = targetPars[tempNum];

                        // Only internal and scaled values are compared; a difference in name,
                        // units or limits alone does not produce a row.
                        if (parSource.InternalValue.LastRead.Value_Data != parTarget.InternalValue.LastRead.Value_Data ||
                            parSource.ScaledValue.LastRead.Value_Data != parTarget.ScaledValue.LastRead.Value_Data)
                        {
                            targetRow[Properties.Resources.Name] = parTarget.Name.LastRead.Value_Data;
                            targetRow[Properties.Resources.Value] = parTarget.ScaledValue.LastRead.Value_String;
                            targetRow[Properties.Resources.Units] = parTarget.Units.LastRead.Value_Data;
                            targetRow[Properties.Resources.InternalValue] = parTarget.InternalValue.LastRead.Value_String;

                            targetRow[Properties.Resources.Default] = parTarget.DefaultScaledData.LastRead.Value_String;
                            targetRow[Properties.Resources.Min] = parTarget.MinimumScaledData.LastRead.Value_String;
                            targetRow[Properties.Resources.Max] = parTarget.MaximumScaledData.LastRead.Value_String;
                            targetRow[ReadOnlyHeader] = !parTarget.Descriptor.IsBitSetUInt32(DpiParameterDescriptor.Writable);
                        }
                        else
                        {
                            // Equal parameters produce no row and are removed from both working
                            // lists.
                            parameters.Remove(tempNum);
                            targetPars.Remove(tempNum);
                            continue;
                        }
                        targetPars.Remove(tempNum);
                    }
                    parameters.Remove(tempNum);
                    insertionOrder.Add(tempNum, new ValuePair<DataRow, DataRow>(sourceRow, targetRow));
                }

                // Whatever remains exists only on the target. For example, with source 1 to 3,
                // target 2 to 4 and parameter 2 equal, rows come out as 1 with a blank target, 3
                // with both sides, and 4 with a blank source.
                targetKeys = new List<ushort>(targetPars.Keys);
                foreach (ushort tempNum in targetKeys)
                {
                    DataRow sourceRow = sourceTable.NewRow();
                    DataRow targetRow = targetTable.NewRow();
                    IDpiParameterInstance parTarget = targetPars[tempNum];

                    // Only the number is filled on the source side for a target-only parameter.
                    sourceRow[Properties.Resources.Number] = parTarget.Number;

                    targetRow[Properties.Resources.Number] = parTarget.Number;
                    targetRow[Properties.Resources.Name] = parTarget.Name.LastRead.Value_Data;
                    targetRow[Properties.Resources.Value] = parTarget.ScaledValue.LastRead.Value_String;
                    targetRow[Properties.Resources.Units] = parTarget.Units.LastRead.Value_Data;
                    targetRow[Properties.Resources.InternalValue] = parTarget.InternalValue.LastRead.Value_String;

                    targetRow[Properties.Resources.Default] = parTarget.DefaultScaledData.LastRead.Value_String;
                    targetRow[Properties.Resources.Min] = parTarget.MinimumScaledData.LastRead.Value_String;
                    targetRow[Properties.Resources.Max] = parTarget.MaximumScaledData.LastRead.Value_String;
                    targetRow[ReadOnlyHeader] = !parTarget.Descriptor.IsBitSetUInt32(DpiParameterDescriptor.Writable);
                    targetPars.Remove(tempNum);
                    insertionOrder.Add(tempNum, new ValuePair<DataRow, DataRow>(sourceRow, targetRow));
                }

                foreach (KeyValuePair<ushort, ValuePair<DataRow, DataRow>> insertInfo in insertionOrder)
                {
                    sourceTable.Rows.Add(insertInfo.Value.Value1);
                    targetTable.Rows.Add(insertInfo.Value.Value2);
                }

                sourceDataSet.Tables.Add(sourceTable);
                sourceDataSet.Tables.Add(targetTable);
            }
            else
            {
                // Values are added positionally, so their order must match the column order set up
                // above.
                foreach (ushort tempNum in parNums)
                {
                    IDpiParameterInstance parInstance = parameters[tempNum];
                    sourceTable.Rows.Add(
                        parInstance.Number,
                        parInstance.Name.LastRead.Value_Data,
                        parInstance.ScaledValue.LastRead.Value_String,
                        parInstance.Units.LastRead.Value_Data,
                        parInstance.InternalValue.LastRead.Value_String,

                        parInstance.DefaultScaledData.LastRead.Value_String,
                        parInstance.MinimumScaledData.LastRead.Value_String,
                        parInstance.MaximumScaledData.LastRead.Value_String,
                       !parInstance.Descriptor.IsBitSetUInt32(DpiParameterDescriptor.Writable));
                    parameters.Remove(tempNum);
                }
                sourceDataSet.Tables.Add(sourceTable);
            }


            return sourceDataSet;
        }

        #endregion

        #region ResetToDefaults

        public bool HasResetToDefaults(DpiConfigParsedData parsedData)
        {
            // The reset-to-defaults id is the id of the NVS LoadDefaults write message for this
            // port, and the parsed data is searched for it.
            DpiConfigId id = (DpiConfigId)DpiParameterDpiTranslator.MessageWriteNVSCommand(this.Port.Number, this.IsVirtualDevice, NVSWriteCommand.LoadDefaults, MessagePriority.Configuration);
            return parsedData.Contains(id);
        }

        public bool IsResetToDefaults(DpiConfigId id)
        {
            DpiConfigId ourId = (DpiConfigId)DpiParameterDpiTranslator.MessageWriteNVSCommand(this.Port.Number, this.IsVirtualDevice, NVSWriteCommand.LoadDefaults, MessagePriority.Configuration);
            return id.Equals(ourId);
        }

        /// <summary>
        /// Same test as IsResetToDefaults, but the id is built for port 0 on a non-virtual device.
        /// </summary>
        public static bool IsResetToDefaults_AnyPort(DpiConfigId id)
        {
            DpiConfigId ourId = (DpiConfigId)DpiParameterDpiTranslator.MessageWriteNVSCommand(0, false, NVSWriteCommand.LoadDefaults, MessagePriority.Configuration);
            return id.Equals(ourId);
        }

        /// <summary>
        /// The piece carries the LoadDefaults command bytes, a progress text and an error text
        /// naming this port.
        /// </summary>
        public DpiConfigDataPiece GetResetToDefaults()
        {
            return new DpiConfigDataPiece(
                        (DpiConfigId)DpiParameterDpiTranslator.MessageWriteNVSCommand(Port.Number, IsVirtualDevice, NVSWriteCommand.LoadDefaults, MessagePriority.Configuration),
                        DpiParameterDpiTranslator.GetBytesForNVSCommandWrite(NVSWriteCommand.LoadDefaults),
                        Properties.Resources.DownloadingResetToDefaults,
                        String.Format(Properties.Resources.CantWriteResetToDefaults, Port.Number));
        }

        /// <summary>
        /// The id is built for port 0 on a non-virtual device; portNumber only appears in the error
        /// text.
        /// </summary>
        public static DpiConfigDataPiece GetResetToDefaults(string portNumber)
        {
            return new DpiConfigDataPiece(
                        (DpiConfigId)DpiParameterDpiTranslator.MessageWriteNVSCommand(0, false, NVSWriteCommand.LoadDefaults, MessagePriority.Configuration),
                        DpiParameterDpiTranslator.GetBytesForNVSCommandWrite(NVSWriteCommand.LoadDefaults),
                        Properties.Resources.DownloadingResetToDefaults,
                        String.Format(Properties.Resources.CantWriteResetToDefaults, portNumber));
        }

        #endregion

        #region Upload Run-time config

        private DpiConfigId GetValueConfigId(IDpiParameterInstance item)
        {
            // Value pieces are keyed by the id of the read-value message for this parameter, the
            // same id SetDataFromUpload searches for.
            return (DpiConfigId)DpiParameterDpiTranslator.MessageReadValue(Port.Number, IsVirtualDevice, item.Number, MessagePriority.Configuration);
        }

        /// <summary>
        /// Returns null for non-config parameters. With includeDefaultData false, a value equal to
        /// its default is also dropped unless the device flags the current value as default, the
        /// default refers to this same parameter, the AlwaysUploadAndDownload bit is set, or
        /// requiredData already names this id.
        /// </summary>
        private DpiConfigDataPiece GetValueConfigPart(IDpiParameterInstance item, DpiConfigParsedData requiredData, bool includeDefaultData)
        {
            if (!item.IsConfigParameter)
            {
                return null;
            }
            DpiConfigId id =GetValueConfigId(item);
            var val = item.InternalValue.LastRead.Value_Data;
            if (!includeDefaultData && (val == item.DefaultInternalData.LastRead.Value_Data)
                    && !item.ExtendedDescriptor.IsBitSetUInt32(DpiParameterExtendedDescriptor.CurrentValueIsDefault)
                    && item.Number != item.DefaultInternalData.ParameterInstance
                    && !item.Descriptor.IsBitSetUInt32(DpiParameterDescriptor.AlwaysUploadAndDownload)
                    && !requiredData.Contains(id))
            {
                return null;
            }
            // The piece carries the internal value's write bytes, with progress and error texts in
            // host wording on virtual devices.
            return new DpiConfigDataPiece(
                    id,
                    val.GetBytesToWrite(),
                    string.Format(IsVirtualDevice ? Properties.Resources.DownloadingHostParameter : Properties.Resources.DownloadingParameter, item.Number),
                    string.Format(IsVirtualDevice ? Properties.Resources.CantWriteHostParameterValue_Header : Properties.Resources.CantWriteParameterValue_Header, Port.Number, item.Number, val.ToString())
                    );
        }

        /// <summary>
        /// Only the password can be missing from parsed config here; it is read from the device
        /// when supported and absent, and progress is then marked complete.
        /// </summary>
        public ResultInfo UploadMissingConfigData(DpiConfigParsedData configData, LongTaskData taskData, MessagePriority priority)
        {
            ResultInfo result = ResultInfo.GetSuccessResult();

            if (this.m_password.IsSupported)
            {
                if (!configData.Contains(this.m_password.GetConfigId()))
                {
                    result = taskData.TryTask(this.m_password.SynchronousRead, priority).ResultInfo;
                }
                if (!result.IsSuccess)
                {
                    return result;
                }
            }

            taskData.ProgressTask.UpdateCompletion(1, string.Empty);

            return result;
        }

        /// <summary>
        /// Applies parsed upload data in two passes, links under the class lock and then values of
        /// config parameters. When resetToDefaultByDefault is set, links and values not found are
        /// returned to their defaults. The password is applied next, scaled values are recomputed,
        /// and one notification is fired.
        /// </summary>
        public ResultInfo SetDataFromUpload(bool resetToDefaultByDefault, DpiConfigParsedData data)
        {

            DpiConfigPartLocationComparer comparer = new DpiConfigPartLocationComparer();

            List<DpiConfigDataPiece> pieces = data.GetAllNormalData(3);
            // Sorting is required for the BinarySearch calls below, which use the same comparer.
            pieces.Sort(comparer);
            int started = 0;
            int indx;

            HashSet<ushort> changedValues = new HashSet<ushort>();

            lock (LockObject_1)
            {
                foreach (DpiParameterInstance par in m_Parameters.Values)
                {
                    lock (par.LockObject_2)
                    {
                        // A probe piece built from this parameter's read-link id is searched for
                        // within the sorted pieces from started to the end.
                        indx =pieces.BinarySearch(started, pieces.Count - started, new DpiConfigDataPiece((DpiConfigId)DpiParameterDpiTranslator.MessageReadLink(Port.Number, IsVirtualDevice, par.Number, MessagePriority.Configuration), new List<byte>(), string.Empty, string.Empty), comparer);
                        // A hit moves started forward so later, higher-numbered parameters search
                        // a smaller range. A miss makes BinarySearch return a negative complement,
                        // which Math.Max ignores.
                        started = Math.Max(started, indx);
                        if (indx >= 0)
                        {
                            ResponseMessage<ushort> response = DpiParameterDpiTranslator.GetDataForLink(pieces[indx].Data.ToArray<byte>());
                            if (!response.ResultInfo.IsSuccess)
                            {
                                return response.ResultInfo;
                            }
                            par.m_Link.SetLastRead_Unlocked_1(par.m_Link.GetFullData2(response.ResponseData, data.UtcTimeStamp));
                        }
                        else if (resetToDefaultByDefault && par.m_Link.LastRead.Value_Data != par.DefaultLink)
                        {
                            par.m_Link.SetLastRead_Unlocked_1(par.m_Link.GetFullData2(par.DefaultLink, data.UtcTimeStamp));
                        }
                    }
                }
            }

            // The value pass searches from the start, and started is not advanced in this loop, so
            // every value search covers the whole list.
            started = 0;

            // The value pass takes only each parameter's lock, not the class lock.
            foreach (DpiParameterInstance par in this.m_Parameters.Values)
            {
                if (par.IsConfigParameter)
                {
                    lock (par.LockObject_2)
                    {
                        if ((indx = pieces.BinarySearch(started, pieces.Count - started, new DpiConfigDataPiece((DpiConfigId)DpiParameterDpiTranslator.MessageReadValue(Port.Number, this.IsVirtualDevice, par.Number, MessagePriority.Configuration), new List<byte>(), string.Empty, string.Empty), comparer)) >= 0)
                        {
                            ResponseMessage<DpiParameterData> response = DpiParameterDpiTranslator.GetDataForValue(pieces[indx].Data.ToArray<byte>(), par.Descriptor);
                            if (!response.ResultInfo.IsSuccess)
                            {
                                return response.ResultInfo;
                            }
                            ResultInfo result = par.SetValue_2(response.ResponseData.GetUIntToWrite(), data.UtcTimeStamp, null);
                            // Recorded so the reset pass below leaves this value alone.
                            changedValues.Add(par.Number);
                            if (!result.IsSuccess)
                            {
                                return result;
                            }
                        }
                    }
                }
            }
            if (resetToDefaultByDefault)
            {
                UpdateValuesToDefault_2(changedValues, data.UtcTimeStamp);
            }

            if (this.m_password.IsSupported)
            {
                // Applied after the values; the reset flag controls what the password does when
                // the upload carries none.
                ResultInfo result = m_password.ApplyValue(resetToDefaultByDefault, data);
                if (!result.IsSuccess)
                {
                    return result;
                }
            }

            // Recomputed after all links and values are set, as in LoadConfigData, so
            // cross-parameter scaling sees final values.
            foreach (DpiParameterInstance par in this.m_Parameters.Values)
            {
                par.InitializeScaledValues_1();
                KindredData<DpiParameterData> intVal = par.InternalValue.LastRead;
                KindredData<DpiParameterData> scldVal;
                if ((par.TryConvertInternalToScaled(intVal, true, out scldVal).IsSuccess))
                {
                    par.m_BothValues.SetLastRead_Unlocked(new KindredData<BasicParameterValues>(new BasicParameterValues( intVal,  scldVal)));
                }
            }

            this.FireDataRead(new DataChangingInfo());

            return ResultInfo.GetSuccessResult();
        }

        public uint UploadConfigLoadRatio
        {
            get { return 250; }
        }
        public uint NonConfigLoadRatio
        {
            get { return 250; }
        }

        /// <summary>
        /// Reads the password first when supported, then reads the values of the selected
        /// parameters, in one bulk query when the translator allows it and one read per parameter
        /// otherwise. Progress is reported as position over count.
        /// </summary>
        public ResultInfo UploadPiecemeal(LongTaskData taskData, DpiUploadDataOptions options, MessagePriority priority)
        {
            ResultInfo result;

            if (this.m_password.IsSupported)
            {
                result = taskData.TryTask(this.m_password.SynchronousRead, priority).ResultInfo;
                if (!result.IsSuccess)
                {
                    return result;
                }
            }

            //a hash of the index of all parameters we will read as part of the run-time config upload
            HashSet<int> pieceOfRunTimeConfigData = new HashSet<int>();

            // The config class is looked up from the owner unconditionally; its support flag
            // decides whether run-time config is consulted.
            IDpiConfigClass configClassInfo = this.Owner.Data_GetValue<IDpiConfigClass>();

            #region Read parameters involved in run-time config

            if (configClassInfo.IsSupported)
            {
                // This message is built only for its AttributeNumber, which identifies value
                // pieces among the order-dependent data.
                DpiMessage readValueMsg = DpiParameterDpiTranslator.MessageReadValue(0, false, 1, MessagePriority.Configuration);
                foreach (DpiConfigDataPiece piece in configClassInfo.OrderDependantData.GetAllNormalData(3))
                {
                    // Instance 0 is skipped; pieces with a positive instance and the value
                    // attribute name parameters that take part in run-time config.
                    if (piece.Location.InstanceNumber > 0 && piece.Location.AttributeNumber == readValueMsg.AttributeNumber /*is a value*/)
                    {
                        pieceOfRunTimeConfigData.Add(piece.Location.InstanceNumber);
                    }
                }
            }
            #endregion

            List<DpiParameterInstance> pars = new List<DpiParameterInstance>();
            List<ushort> parNumbers = new List<ushort>();

            string messageToReport = this.IsVirtualDevice ? Properties.Resources.UploadingHostParameter : Properties.Resources.UploadingParameter;

            bool readConfig = options.HasBit(DpiUploadDataOptions.ConfigData);
            bool readNonConfig = options.HasBit(DpiUploadDataOptions.NonConfigData);
            foreach (DpiParameterInstance par in this.m_Parameters.Values)
            {
                // A parameter is read when its config or non-config group is requested, when it
                // must always be uploaded, when run-time config uses it, or when it is a link
                // sink. For example, a non-config link sink is read even if only ConfigData is
                // requested.
                if ((!par.IsConfigParameter && readNonConfig) 
                    || (par.IsConfigParameter && readConfig)                    
                    || par.Descriptor.IsBitSetUInt32(DpiParameterDescriptor.AlwaysUploadAndDownload) 
                    || pieceOfRunTimeConfigData.Contains(par.Number) 
                    || !par.Descriptor.IsBitSetUInt32(DpiParameterDescriptor.NotALinkSink)
                    )
                {
                    pars.Add(par);
                    parNumbers.Add(par.Number);
                }
            }

            //use a bulk query if available
            if (this.Translator.GetType() == typeof(DpiParameterCsfTranslator))
            {
                DpiParameterCsfTranslator trans = this.Translator as DpiParameterCsfTranslator;
                ResponseMessage<SortedList<ushort, byte[]>> response = trans.ReadAllConfigData(Port.Number, IsVirtualDevice);
                if (!response.ResultInfo.IsSuccess)
                {
                    return response.ResultInfo;
                }

                for (int i = 0; i < pars.Count; i++)
                {
                    DpiParameterInstance par = pars[i];
                    taskData.ProgressTask.UpdateCompletion(1.0 * i / pars.Count, String.Format(messageToReport, pars[i].Number));

                    // Parameters missing from the bulk response keep their current values.
                    if (response.ResponseData.ContainsKey(par.Number))
                    {
                        ResponseMessage<DpiParameterData> parValue = DpiParameterDpiTranslator.GetDataForValue(response.ResponseData[par.Number], par.Descriptor);
                        if (!parValue.ResultInfo.IsSuccess)
                        {
                            return parValue.ResultInfo;
                        }

                        KindredData<DpiParameterData> intVal = new KindredData<DpiParameterData>(parValue.ResponseData);
                        KindredData<DpiParameterData> scldVal;
                        par.TryConvertInternalToScaled(intVal, true, out scldVal);
                        BasicParameterValues data = new BasicParameterValues(intVal, scldVal);
                        par.BothValues.SetLastRead_Unlocked(new KindredData<BasicParameterValues>(data));


                    }

                }
            }
            else //revert to reading individually
            {
                // The first failed read stops the upload with its result.
                for (int i = 0; i < pars.Count; i++)
                {
                    taskData.ProgressTask.UpdateCompletion(1.0 * i / pars.Count, String.Format(messageToReport, pars[i].Number));
                    result = taskData.TryTask(pars[i].OnlineReadFull.SynchronousRead, priority).ResultInfo;
                    if (!result.IsSuccess)
                    {
                        return result;
                    }
                }

            }
            return ResultInfo.GetSuccessResult();
        }

        /// <summary>
        /// Returns all link pieces first, then all value pieces, then the password piece; values
        /// are collected separately so that ordering holds.
        /// </summary>
        public List<DpiConfigDataPiece> GetDownloadData(DpiConfigParsedData requiredData, bool includeDefaultData)
        {
            List<DpiConfigDataPiece> data = new List<DpiConfigDataPiece>();
            List<DpiConfigDataPiece> valueData = new List<DpiConfigDataPiece>();

            foreach (DpiParameterInstance par in m_Parameters.Values)
            {
                DpiConfigId linkId = (DpiConfigId)DpiParameterDpiTranslator.MessageReadLink(Port.Number, IsVirtualDevice, par.Number, MessagePriority.Configuration);

                lock (par.LockObject_2)
                {
                    ushort link;
                    // Link pieces exist only when the device supports links and the parameter is a
                    // link sink. One is sent when the link differs from the default, when
                    // requiredData asks for it, or when default data is included.
                    if (this.IsLinksSupported && !par.Descriptor.IsBitSetUInt32(DpiParameterDescriptor.NotALinkSink))
                    {
                        link = par.Link.LastRead.Value_Data;

                        if (includeDefaultData || link != par.DefaultLink || requiredData.Contains(linkId))
                        {
                            data.Add(new DpiConfigDataPiece(
                                    linkId,
                                    DpiParameterDpiTranslator.GetBytesForLink(link),
                                     string.Format(Properties.Resources.DownloadingLink, par.Number)
                                    , string.Format(Properties.Resources.CantWriteParameterLink_Header, Port.Number, par.Number, link)));
                        }
                    }
                    else
                    {
                        link = 0;
                    }
                    // A value piece is considered only when the link is 0; parameters that cannot
                    // be linked are treated as link 0.
                    if (link == 0)
                    {
                        DpiConfigDataPiece pair = GetValueConfigPart(par, requiredData, includeDefaultData);
                        if (!ReferenceEquals(pair, null))
                        {
                            valueData.Add(pair);
                        }
                    }
                }
            }

            data.AddRange(valueData);

            if (this.m_password.IsSupported)
            {
                DpiConfigDataPiece pair = m_password.GetConfigPart(requiredData, includeDefaultData);
                if (!ReferenceEquals(pair, null))
                {
                    data.Add(pair);
                }
            }



            return data;
        }

        /// <summary>
        /// The password read counts as one unit of work when supported, so the ratio is 1 or 0.
        /// </summary>
        public ResponseMessage<uint> GetUploadExtraConfigLoadRatio(LongTaskData taskData, MessagePriority priority)
        {
            uint count = 0;
            if (this.m_password.IsSupported)
            {
                count++;
            }
            return new ResponseMessage<uint>(count, DateTime.UtcNow);
        }

        public uint DownloadExtraConfigLoadRatio
        {
            get { return 0; }
        }


        /// <summary>
        /// Like UploadMissingConfigData, but also skips the password read when configData is null.
        /// </summary>
        public ResultInfo UploadExtraConfigData(DpiConfigParsedData configData, LongTaskData taskData, MessagePriority priority)
        {
            ResultInfo result = ResultInfo.GetSuccessResult();

            if (this.m_password.IsSupported && configData.IsNotNull() && !configData.Contains(this.m_password.GetConfigId()))
            {
                result = taskData.TryTask(this.m_password.SynchronousRead, priority).ResultInfo;
                
                if (!result.IsSuccess)
                {
                    return result;
                }
            }

            taskData.ProgressTask.UpdateCompletion(1, string.Empty);

            return result;
        }

        /// <summary>
        /// There is no extra data to download, so this always succeeds.
        /// </summary>
        public ResultInfo DownloadExtraConfigData(LongTaskData taskData, MessagePriority priority)
        {
            return ResultInfo.GetSuccessResult();
        }

        #endregion

        #region PortsChanged Handler

        /// <summary>
        /// Remaps par-ref parameters whose values point at a port slot that moved. Values pointing
        /// at a removed port fall back to their default; the others keep parameter and bit with the
        /// new slot. Internal and scaled changes are collected and fired as one notification.
        /// </summary>
        private void Node_PortsChanged(object sender, DpiPortsChanged e)
        {

            SortedList<int, int> originalToNew = new SortedList<int, int>();
            List<DataChangingDatum> changes = new List<DataChangingDatum>();

            foreach (DpiPortChange change in e.ChangedPorts)
            {
                // Entries with a negative original port have no old slot to remap and are ignored.
                if (change.OriginalPort >= 0)
                {
                    originalToNew[change.OriginalPort] = change.NewPort;
                }
            }

            DateTime utcTime = DateTime.UtcNow;
            ResultInfo success = ResultInfo.GetSuccessResult();
            foreach (IDpiParameterInstanceParRef parRef in m_parRefs)
            {
                // The current internal value is decoded as an indirect reference to obtain its
                // slot; the IndirectMode bit only applies to indirect-type parameters.
                DpiIndirect indirect = new DpiIndirect(null,  parRef.InternalValue.LastRead.Value_Data.GetUIntToWrite(), parRef is IDpiParameterInstanceIndirect && parRef.ExtendedDescriptor.IsBitSetUInt32(DpiParameterExtendedDescriptor.IndirectMode), string.Empty);
                int newSlot;
                if (originalToNew.TryGetValue(indirect.Slot, out newSlot))
                {
                    KindredData<DpiParameterData> intVal;
                    // A negative new port means the referenced port is gone, so the default
                    // internal value is used.
                    if (newSlot < 0)
                    {
                        intVal = parRef.DefaultInternalData.LastRead.ChangeTime(utcTime);
                    }
                    else
                    {
                        // For example, a value pointing at parameter 20 on slot 3, when port 3
                        // becomes 5, is rebuilt as parameter 20 on slot 5 with the same bit
                        // selection.
                        indirect = new DpiIndirect(null, (ushort)newSlot, indirect.Parameter, indirect.BitValueIsUsed ? new byte?(indirect.Bit) : null, string.Empty);
                        intVal = indirect.InternalValue;
                    }
                    // The internal change is recorded even when scaled conversion fails;
                    // BothValues is only updated when both values are available.
                    changes.Add(new DataChangingDatum(intVal, parRef.InternalValue, success));

                    KindredData<DpiParameterData> scldVal;
                    if (parRef.TryConvertInternalToScaled(intVal, false,out scldVal).IsSuccess)
                    {
                        changes.Add(new DataChangingDatum(scldVal, parRef.ScaledValue,success));
                        ((DpiParameterInstance)parRef).m_BothValues.SetLastRead_Unlocked(new KindredData<BasicParameterValues>(new BasicParameterValues(intVal, scldVal)));
                    }  
                }
            }

            // No notification is sent when no par ref pointed at a changed port.
            if (changes.Count > 0)
            {
                this.FireDataRead(new DataChangingInfo(changes));
            }

        }

        private void Rating_Update(object sender, ElnoVan.EventArgs<DirectUpdateInfo> e)
        {
            // Each rating-code or option change reapplies rating defaults stamped with the current
            // UTC time.
            UpdateForRating(false, System.DateTime.UtcNow);
        }

        /// <summary>
        /// Looks up the rating by its current code, then the active option within it; if either is
        /// missing, nothing changes and no notification is sent. Otherwise each parameter updates
        /// itself against the option's parameter data under the class lock.
        /// </summary>
        private void UpdateForRating(bool forceUpdateValue, DateTime timestamp)
        {
            RatingInfoSet ratingInfo;

            if (!m_ratingTable.RatingTableXml.RatingInfos.TryGetValue(m_ratingTable.RatingCode.LastRead.Value_Data, out ratingInfo))
            {
                return;
            }

            RatingOption paramInfo;

            if (!ratingInfo.RatingOptions.TryGetValue(m_ratingTable.ActiveRatingOptions.LastRead.Value_Data, out paramInfo))
            {
                return;
            }

            List<DataChangingDatum> data = new List<DataChangingDatum>();
            HashSet<ushort> updatedAlready = new HashSet<ushort>();
            Dictionary<IUpdateValue, DataChangingDatum> parToChanged = new Dictionary<IUpdateValue, DataChangingDatum>();

            Dictionary<ushort, ParameterData> parInfos = new Dictionary<ushort, ParameterData>();
            // Keyed by parameter number; a later entry with the same number replaces an earlier
            // one.
            foreach (ParameterData parInfo in paramInfo.Parameters)
            {
                parInfos[(ushort)parInfo.ParameterNumber] = parInfo;
            }

            lock (LockObject_1)
            {
                foreach (DpiParameterInstance par in Parameters.Values)
                {
                    // The shared set and dictionary let each parameter skip items already updated
                    // and record each changed item once.
                    par.UpdateItemToDefault_Unlocked1(updatedAlready, parToChanged, parInfos, timestamp, forceUpdateValue);
                }
            }
            data.AddRange(parToChanged.Values);

            // Fired even when no item changed, as long as the rating and option were found.
            this.FireDataRead(new DataChangingInfo(data));
        }

        #endregion

        void IConfigModuleData.PushConfigDataToBaseCache(LoadConfigOptions options)
        {
            // Explicit interface member forwarding to the base implementation.
            base.PushConfigDataToBaseCache(options);
        }

        void IConfigModuleData.ResetConfigDataFromBaseCache(LoadConfigOptions options)
        {
            // Explicit interface member forwarding to the base implementation.
            base.ResetConfigDataFromBaseCache(options);
        }

        /// <summary>
        /// Per-call state for InitializeDpi and its helpers. The helpers read the source flags and
        /// stores and OR their sources into DidInitializeFrom, which InitializeDpi merges into its
        /// result once the definition step runs.
        /// </summary>
        internal class InitInformation
        {
            public bool DbFromSaved;
            public bool DbFromConnection;
            public bool LangFromSaved;
            public bool LangFromConnection;
            public DpiParameterDefinitionData ToLoad;
            public DpiParameterLanguageData LanguageData;
            public InitializeFrom DidInitializeFrom;
            public ProgressTask ProgressTask;
            public bool IsInternational;
        }
    }
}
