/*
 * Holds the identity and description of one device port: support bits, family, config and
 * customization text, series number, compatible family codes, virtual-port and logic parameter
 * indexes, plus the readable values hanging off them. Initialize first applies hints from the load
 * XML, then runs a fixed list of steps that each take values either from a saved definition or
 * from the live connection, and always rebuilds DeviceDescription afterwards. Saved definitions
 * and config snapshots round-trip through SaveDefinitionData/SaveConfigData and LoadConfigData.
 * Comparison tables, piecemeal upload of status objects and the user-text download piece are also
 * produced here.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent; 
using System.Collections.ObjectModel;
using System.Globalization;
using System.Xml;
using System.Data;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Text;

using log4net;

using ElnoVan;
using BRIROTO.Comm;
using BRIROTO.Comm.Message;
using BRIROTO.Cip;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.DataModel.Storage;
using BRIROTO.StdDrive.Namespaces;
using BRIROTO.StdDrive.DPI.Config;
using BRIROTO.StdDrive.DPI.DeviceLanguage;
using BRIROTO.StdDrive.DPI.Interpreter;
using BRIROTO.StdDrive.DPI.Node;
using BRIROTO.StdDrive.DPI.RatingTable;


namespace BRIROTO.StdDrive.DPI.DeviceInfo
{
    internal partial class DpiDeviceInfoClass : ModuleData, IDpiDeviceInfoClass, IDpiLoadModuleData, IDefinitionModuleData
    {
        /// <summary>
        /// Shared log4net logger; the download port in the sibling file also logs through it.
        /// </summary>
        internal static ILog logger = LogManager.GetLogger(typeof(DpiDeviceInfoClass));

        /// <summary>
        /// Identity passed to the ModuleData base constructor; it must stay stable so this module
        /// type is found again.
        /// </summary>
        internal const string IDpiDeviceInfoGuid = "e8bbf14d-f7d3-4bdf-8a80-6099ef6f550b";
        /// <summary>A tech support line is a SHORT_STRING: one length byte.</summary>
        internal const int TECH_SUPPORT_TEXT_LENGTH_MAX = 255;

        /// <summary>
        /// Each readable value below is built once in the constructor with this object as its owner
        /// and exposed through an interface-typed property further down.
        /// </summary>
        DpiSupportBitsValue m_supportBits;
        DpiExtendedSupportBitsValue m_extSupportBits;
        DpiUserTextValue m_userText;
        DpiStatusTextValue m_statusText;
        DpiNvsCrcValue m_nvsCrc;
        DpiDateOfManufactureValue m_dateOfManufacture;
        DpiSerialNumberValue m_serialNumber;
        DpiLgcStsRedefinitionValue m_bitRedef;
        DpiTechSupportText1Value m_techSupportText1;
        DpiTechSupportText2Value m_techSupportText2;
        DpiAdcConfigSignatureValue m_adcConfigSignature;
        DpiComponentCountValue m_componentCount;
        DpiUploadPort m_uploadPort;
        DpiDownloadPort m_downloadPort;

        /// <summary>
        /// Filled lazily by the Image getter and then reused, so Node.GetImage runs at most once
        /// per instance.
        /// </summary>
        Image m_image;

        /// <summary>
        /// Set from the BadTimeObject element of the load XML and consumed by
        /// InitializeConstantSupportBits to strip time-based and unit-conversion bits; a missing or
        /// unparsable element leaves it false.
        /// </summary>
        bool m_badTimeObject;

        protected override Version ObjectVersion
        {
            get
            {
                return DpiModuleData.Version1;
            }
        }

        public DpiXmlLoadOptions UploadXmlOptions { get; private set; }
        public DpiXmlLoadOptions DownloadXmlOptions { get; private set; }
        public bool BadCfgUserText { get; private set; }

        /// <summary>
        /// Backing list for the read-only Components view; UpdateComponentList edits it in place,
        /// so the view created in the constructor reflects every change without being rebuilt.
        /// </summary>
        private List<IDpiDeviceInfoInstance> m_components = new List<IDpiDeviceInfoInstance>();

        //This struct should only be written by IModuleData.Initialize() or when DataSource is destroyed (same place as Initialize()).
        //The ConcurrentDictionary already makes it a thread safe struct to read from many threads.
        internal DdbLoadedData DdbLoadedData = new DdbLoadedData();

        /// <summary>
        /// The Components wrapper must be created after m_components exists; the extra texts start
        /// empty so that Initialize and the description builder never see null.
        /// </summary>
        public DpiDeviceInfoClass() : base(new Guid(IDpiDeviceInfoGuid))
        {
            m_supportBits = new DpiSupportBitsValue(this);
            m_extSupportBits = new DpiExtendedSupportBitsValue(this);
            m_userText = new DpiUserTextValue(this);
            m_statusText = new DpiStatusTextValue(this);
            m_nvsCrc = new DpiNvsCrcValue(this);
            m_dateOfManufacture = new DpiDateOfManufactureValue(this);
            m_serialNumber = new DpiSerialNumberValue(this);
            m_bitRedef = new DpiLgcStsRedefinitionValue(this);
            m_techSupportText1 = new DpiTechSupportText1Value(this);
            m_techSupportText2 = new DpiTechSupportText2Value(this);
            m_adcConfigSignature = new DpiAdcConfigSignatureValue(this);
            m_componentCount = new DpiComponentCountValue(this);
            m_uploadPort = new DpiUploadPort(this);
            m_downloadPort = new DpiDownloadPort(this);

            this.Components = new ReadOnlyCollection<IDpiDeviceInfoInstance>(m_components);

            this.ExtraFamilyText = string.Empty;
            this.ExtraConfigText = string.Empty;
            this.PreferredDefaultPort = -1; //Start with nothing set so we can compare this value against other DDBs on dual port drives.
        }

        /// <summary>
        /// Refuses a write when the node's last WriteEnabled read carries a failed write result,
        /// returning that error; otherwise the base class rules decide.
        /// </summary>
        public override CanWorkResult CanWrite()
        {
            ResultInfo result = Node.WriteEnabled.LastRead.Value_Data.WriteResult;

            if (!result.IsSuccess)
            {
                return new CanWorkResult(result.ErrorMessage);
            }

            return base.CanWrite();
        }

        /// <summary>
        /// Produces an empty instance of the same type; the value objects are rebuilt by the
        /// constructor, not copied.
        /// </summary>
        protected override CacheableObject CloneWithoutData()
        {
            return new DpiDeviceInfoClass();
        }

        public MelvizaModuleDataStore GetNewDefinitionObj()
        {
            return new DpiDeviceInfoDefinitionData();
        }

        public uint DefinitionLoadRatio
        {
            get
            {
                return 10;
            }
        }

        /// <summary>
        /// Clears didInitializeFrom before anything else so every early return, including the error
        /// for InitializeFrom.None and a cancel, reports that nothing was loaded. When
        /// initialization succeeds the flags gathered by the steps are reported, unless the device
        /// says it is in boot mode.
        /// </summary>
        protected override ResultInfo Initialize(MelvizaModuleDataStore loadObject, XmlNode loadNode, ProgressTask progressTask, InitializeFrom canInitializeFrom, out InitializeFrom didInitializeFrom)
        {   
            didInitializeFrom = InitializeFrom.None;
            DpiId id = (DpiId)this.Owner.ModuleID;

            // Port must be resolved before the progress text below formats Port.Number.
            RefreshPortNumber();

            progressTask.UpdateCompletion(0, string.Format(Properties.Resources.SettingUpConfig, Port.Number));

            if (canInitializeFrom == InitializeFrom.None)
            {
                return new ResultInfo(new ResultInfoErrorText(string.Format(Properties.Resources.NoLoadDevInfo_Header, Port.Number),
                    string.Format(Properties.Resources.NoLoadDevInfo_Message, Port.Number)));
            }

            // Shared state handed to every step: which sources may be used, the saved definition
            // (null if loadObject is a different type), and the DidInitializeFrom flags that the
            // steps OR together.
            InitInformation initInfo = new InitInformation()
            {
                FromSaved = canInitializeFrom.IsBitSetUInt32(InitializeFrom.Definition),
                FromConnection = canInitializeFrom.IsBitSetUInt32(InitializeFrom.Connection),
                ToLoad = loadObject as DpiDeviceInfoDefinitionData,
                ProgressTask = progressTask,
                DidInitializeFrom = InitializeFrom.None,
                ID = id
            };

            // Becomes true only when a ChecksumGood element is present; its text is ignored.
            bool checksumGood = false;

            // Child elements of the load XML are matched by name; unknown names are skipped and a
            // later duplicate overwrites an earlier one.
            foreach (XmlNode childNode in loadNode.ChildNodes)
            {
                if (childNode.Name == "SiDriverCode") //All upload XML files should use a decimal string for SiDriverCode since that is what the DDB and AssemblyView know how to use.
                {
                    int signedCode;

                    // Example: "0x1F" goes to the hex parser as "1F" and "31" takes the decimal
                    // path; both give 31. A string that parses either way leaves
                    // OverrideSiDriverCode at -1, which means no override.
                    if (childNode.InnerText.StartsWith("0x", StringComparison.OrdinalIgnoreCase)) //But AOP interfaces may use hex, so make sure we look for 0x as well.
                    {
                        if (Math2.TryParseHex(childNode.InnerText.Substring(2), out signedCode))
                        {
                            initInfo.OverrideSiDriverCode = signedCode;
                        }
                    }
                    else if (int.TryParse(childNode.InnerText, NumberStyles.Integer, CultureInfo.InvariantCulture, out signedCode))
                    {
                        initInfo.OverrideSiDriverCode = signedCode;
                    }
                }
                else if (childNode.Name == "ChecksumGood")
                {
                    checksumGood = true;
                }
                else if (childNode.Name == "ExtraFamilyText")
                {
                    this.ExtraFamilyText = childNode.InnerText;
                }
                else if (childNode.Name == "PreferredDefaultPort")
                {
                    int signedPort;

                    // Same hex-or-decimal rule as SiDriverCode; an unparsable value keeps the -1
                    // set in the constructor.
                    if (childNode.InnerText.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
                    {
                        if (Math2.TryParseHex(childNode.InnerText.Substring(2), out signedPort))
                        {
                            this.PreferredDefaultPort = signedPort;
                        }
                    }
                    else if (int.TryParse(childNode.InnerText, NumberStyles.Integer, CultureInfo.InvariantCulture, out signedPort))
                    {
                        this.PreferredDefaultPort = signedPort;
                    }
                }
                else if (childNode.Name == "UploadOptions")
                {
                    // The text must be a DpiXmlLoadOptions name, or comma-separated names for
                    // combined flags, as Enum.Parse accepts.
                    this.UploadXmlOptions = (DpiXmlLoadOptions)Enum.Parse(typeof(DpiXmlLoadOptions), childNode.InnerText);
                }
                else if (childNode.Name == "DownloadOptions")
                {
                    this.DownloadXmlOptions = (DpiXmlLoadOptions)Enum.Parse(typeof(DpiXmlLoadOptions), childNode.InnerText);
                }
                else if (childNode.Name == "BadTimeObject")
                {
                    bool timeObj = false;

                    if (bool.TryParse(childNode.InnerText, out timeObj))
                    {
                        m_badTimeObject = timeObj;
                    }
                }
                else if (childNode.Name == "CompatibleFamilyCodes")
                {
                    List<byte> familyCodes;
                    // CompatibleFamilyCodes is replaced only on a successful parse; if it stays
                    // null, InitializeCompatibleFamilyCodes treats it as not supplied.
                    if (Math2.TryParseHexList(childNode.InnerText, out familyCodes))
                    {
                        this.CompatibleFamilyCodes = new ReadOnlyCollection<byte>(familyCodes);
                    }
                }
                else if (childNode.Name == "ExtraConfigText")
                {
                    this.ExtraConfigText = childNode.InnerText;
                }
                else if (childNode.Name == "BadCfgUserText")
                {
                    this.BadCfgUserText = true;  //Presence of element sets the bool
                }
            }

            // True only when a saved definition older than Version1 is opened while connected to a
            // data source at Version1 or later; the steps guarded by this flag then skip the saved
            // values and reread from the device.
            DdbLoadedData.ReloadNotTrustedDdbInfo = loadObject != null && loadObject.SavedVersion < DpiModuleData.Version1 && initInfo.FromConnection && base.Translator.DataSourceVersion >= DpiModuleData.Version1;

            // Reset before the steps so the description built in the finally block works on empty
            // strings, not stale or null ones, if a step fails or is cancelled early.
            this.FamilyText = string.Empty;
            this.CustomizationText = string.Empty;
            this.ConfigText = string.Empty;

            try
            {
                //Step 1: All order independent task
                List<Func<InitInformation, ResultInfo>> taskList = new List<Func<InitInformation, ResultInfo>>();
                // The two basic checks read the support bits, then the extended bits if announced,
                // from the device; InitializeConstantSupportBits and the later steps rely on those
                // reads.
                taskList.Add(InitializeBasicChecks);
                taskList.Add(InitializeBasicChecks2);
                taskList.Add(InitializeConstantSupportBits);
                taskList.Add(InitializeExtendedSupportBits);
                taskList.Add(InitializeFamilyText);
                taskList.Add(InitializeConfigText);
                taskList.Add(InitializeCustomizationText);
                taskList.Add(InitializeProductSeriesNumber);
                taskList.Add(InitializeCompatibleFamilyCodes);
                taskList.Add(InitializeSupportedVirtualPorts);
                taskList.Add(InitializeSiLgcCmdParIndex);
                taskList.Add(InitializeSiLgcStsParIndex);
                taskList.Add(InitializeSiDriverCode); //Task depends on ExtendedSupportBits.ConstantOptions, which is set by InitializeExtendedSupportBits
                taskList.Add(InitializeDisplayLanguage);

                // Held as a double so i/taskTotal is a fraction; with the fourteen steps listed,
                // step 7 reports 7/14 = 0.5 before it runs.
                double taskTotal = taskList.Count;

                for (int i = 0; i < taskList.Count; i++)
                {
                    progressTask.UpdateCompletion(i/taskTotal, string.Format(Properties.Resources.SettingUpConfig, Port.Number));

                    ResultInfo result = taskList[i](initInfo);

                    // Cancel is checked after each step finishes, so a step already started is
                    // never interrupted, and cancelling wins over that step's own error.
                    if (progressTask.Cancel)
                    {
                        return InitResult.GetCanceledResult();
                    }

                    if (!result.IsSuccess)
                    {
                        return result;
                    }
                }

                // In boot mode the steps still ran and their values stay set, but the caller is
                // told nothing was initialized.
                if (this.m_supportBits.LastRead.Value_Data.IsBitSetUInt64(DpiProductSupportOptions.DeviceInBootMode))
                {
                    didInitializeFrom = InitializeFrom.None;
                    //Since the device led us here, we might not be able to connect with it.
                    //And we're not sure if must have given us the right data either.
                    //Bad things can probably happen if we did connect, so just skip Initializing it.
                }
                else
                {
                    didInitializeFrom = initInfo.DidInitializeFrom;
                }

                //Values that don't depend on Boot Mode:
                m_userText.Initialize();
                m_statusText.Initialize();
                m_dateOfManufacture.Initialize();
                m_serialNumber.Initialize();
                m_bitRedef.Initialize();
                m_techSupportText1.Initialize();
                m_techSupportText2.Initialize();
                m_adcConfigSignature.Initialize();

                // Only the presence of ChecksumGood in the load XML marks the NVS checksum as
                // known good.
                m_nvsCrc.KnownGoodChecksum = checksumGood;

                // The ADC signature is flagged done here, whereas NvsCrc is initialized lazily by
                // its property getter.
                m_adcConfigSignature.InitDone = true;

                return ResultInfo.GetSuccessResult();
            }
            finally
            {
                //Include Rating Text since we say the RatingTable ModuleType has enough to initialize the description properly.
                //Not a perfect solution since Rating Text could change after this module was loaded, but oh well.
                StringBuilder deviceDesc = new StringBuilder();
                // Runs on success, failure and cancel alike, so DeviceDescription always matches
                // whatever text the steps managed to set. Example: no customization text, family
                // "A", config "B", extra config "C", rating "D" gives "A B (C) D".
                this.DeviceDescription = string.Empty;

                // Customization text takes the place of family text; the family text is used only
                // when the customization text is empty after trimming.
                string localStr = this.CustomizationText.TrimNullWhite();
                if (!string.IsNullOrEmpty(localStr))
                {
                    deviceDesc.Append(localStr);
                }
                else if(!string.IsNullOrEmpty(this.FamilyText))
                {
                    deviceDesc.Append(this.FamilyText.TrimNullWhite());
                }

                localStr = this.ConfigText.TrimNullWhite();
                if (!string.IsNullOrEmpty(this.ConfigText))
                {
                    if (deviceDesc.Length > 0)
                    {
                        deviceDesc.Append(" ");
                    }

                    deviceDesc.Append(localStr);
                }

                // Extra config text is wrapped in parentheses and added after a leading space,
                // even if nothing came before it.
                if (!string.IsNullOrEmpty(this.ExtraConfigText))
                {
                    deviceDesc.Append(" (");
                    deviceDesc.Append(this.ExtraConfigText);
                    deviceDesc.Append(")");
                }

                //Since Rating Table instances generally merge other modules into this module, we can't count on owner.Data_TryGetValue<IDpiRatingTable>,
                //to find the module on its first Initialize call.
                if (DpiRatingTable.IsRatingTableSupported(ExtendedSupportBits.ConstantOptions))
                {
                    var ratingValues = Owner.Data_GetValue<IDpiRatingTable>();
                    localStr = ratingValues.ActiveRatingText.LastRead.Value_Data;

                    if (!string.IsNullOrEmpty(localStr))
                    {
                        if (deviceDesc.Length > 0)
                        {
                            deviceDesc.Append(" ");
                        }

                        deviceDesc.Append(localStr.TrimNullWhite());
                    }
                }

                this.DeviceDescription = deviceDesc.ToString();

                // Marks this module complete and, if there is a parent task, shows the port number
                // and the new description in its status.
                progressTask.UpdateCompletion(1, string.Empty);
                if(progressTask.Parent != null)
                {
                    progressTask.Parent.UpdateCompletion(string.Format(Properties.Resources.CreatePortX, this.Port.Number, this.DeviceDescription));
                }
            }
        }

        /// <summary>
        /// When connected, performs the opening read of the basic support bits; its failure ends
        /// Initialize with that result.
        /// </summary>
        private ResultInfo InitializeBasicChecks(InitInformation initInfo)
        {
            if (initInfo.FromConnection)
            {
                ResultInfo result = m_supportBits.OpeningRead(MessagePriority.Now).ResultInfo;
                return result;
            }

            return ResultInfo.GetSuccessResult();
        }

        /// <summary>
        /// When connected, the extended support bits are read only if the basic bits just read
        /// announce ExtendedProductOptions; otherwise there is nothing more to read.
        /// </summary>
        private ResultInfo InitializeBasicChecks2(InitInformation initInfo)
        {
            if (initInfo.FromConnection)
            {
                if (!m_supportBits.LastRead.Value_Data.IsBitSetUInt64(DpiProductSupportOptions.ExtendedProductOptions))
                {
                    //No extended product support options, done here.
                    return ResultInfo.GetSuccessResult();
                }

                ResultInfo result = m_extSupportBits.OpeningRead(MessagePriority.Now).ResultInfo;
                return result;
            }

            return ResultInfo.GetSuccessResult();
        }

        /// <summary>
        /// Saved support bits take priority. Validation runs on the bits last read from the device
        /// when only the connection is used, or when an old saved definition (before Version1) is
        /// opened while connected. Validation drops FlashObjComponent and ExtendedProductOptions,
        /// forces DeviceIsPeripheral for family code 0 or 255, and drops time-based and
        /// unit-conversion bits if the time object was bad.
        /// </summary>
        private ResultInfo InitializeConstantSupportBits(InitInformation initInfo)
        {
            bool applyValidation = false;
            bool addWrongSupportBitsToDatabase = false;

            if (initInfo.FromSaved)
            {
                this.m_supportBits.ConstantOptions = initInfo.ToLoad.SupportBits;
                initInfo.DidInitializeFrom |= InitializeFrom.Definition;

                if ((initInfo.ToLoad.SavedVersion < DpiModuleData.Version1) && initInfo.FromConnection)
                {
                    applyValidation = true;
                    addWrongSupportBitsToDatabase = true;  //We can't trust the DDB or connected device enough to refresh definition data or not, but must err on the side of caution, thus definition set value is final.
                }
            }
            else if (initInfo.FromConnection)
            {
                applyValidation = true;
            }
            else //No info, clear Support Bits for good measure.
            {
                this.m_supportBits.ConstantOptions = DpiProductSupportOptions.None;
            }

            if (applyValidation)
            {
                DpiProductSupportOptions bits = SupportBits.LastRead.Value_Data;

                //Remove bad support bits
                //FlashObjComponent and ExtendedProductOptions are masked off separately because I'm not sure DeviceInBootMode should be masked off.
                bits &= ~(DpiProductSupportOptions.FlashObjComponent | DpiProductSupportOptions.ExtendedProductOptions);

                //Peripheral should be forced if the family code implies it.
                if (initInfo.ID.FamilyCode == 0 || initInfo.ID.FamilyCode == 255)
                {
                    bits |= DpiProductSupportOptions.DeviceIsPeripheral;
                }

                //Remove unit conversion if the time attribute was bad (according to ParsePort logic that creates this BadTimeObject attribute).
                if (m_badTimeObject)
                {
                    bits &= ~DpiProductSupportOptions.TimeBasedAttributesSupported;
                    bits &= ~DpiProductSupportOptions.UnitConversionObject;
                }

                // Example: an old saved definition has FlashObjComponent set; after validation the
                // bits differ, so the saved value is kept in DdbLoadedData and
                // DdbSupportBitsWereInvalid is set before the validated bits replace it.
                if (addWrongSupportBitsToDatabase)
                {
                    DdbLoadedData.SupportBits = m_supportBits.ConstantOptions;

                    if (m_supportBits.ConstantOptions != bits)
                    {
                        DdbLoadedData.DdbSupportBitsWereInvalid = true;
                    }
                }

                m_supportBits.ConstantOptions = bits;
            }

            return ResultInfo.GetSuccessResult();
        }

        /// <summary>
        /// Does nothing unless the constant support bits announce ExtendedProductOptions.
        /// Validation strips that bit, so a definition-free connection never reaches the read-back
        /// below.
        /// </summary>
        private ResultInfo InitializeExtendedSupportBits(InitInformation initInfo)
        {
            if (!this.m_supportBits.ConstantOptions.IsBitSetUInt64(DpiProductSupportOptions.ExtendedProductOptions))
            {
                return ResultInfo.GetSuccessResult();
            }

            if (initInfo.FromSaved)
            {
                m_extSupportBits.ConstantOptions = initInfo.ToLoad.ExtendedSupportBits;
                initInfo.DidInitializeFrom |= InitializeFrom.Definition;
            }

            // When both sources are allowed, the connected value overwrites the saved one but only
            // the Definition flag is reported.
            if (initInfo.FromConnection)
            {
                m_extSupportBits.ConstantOptions = m_extSupportBits.LastRead.Value_Data;

                if (!initInfo.FromSaved)
                {
                    initInfo.DidInitializeFrom |= InitializeFrom.Connection;
                }
            }
            else
            {
                // With no connection, LastRead is seeded from the constant so readers of LastRead,
                // such as the Unicode test in InitializeCustomizationText, see the saved bits.
                m_extSupportBits.LastRead = new KindredData<DpiProductExtendedSupportOptions>(m_extSupportBits.ConstantOptions);
            }

            //Note: If Connection is not used to open up the MELVIZA document, we don't check ExtSupportBits for Invalid Things.
            //It should have been checked when the document was created though, so we shouldn't need to worry about it for regular document opening.

            return ResultInfo.GetSuccessResult();
        }

        /// <summary>
        /// Saved family text is used unless DdbLoadedData.ReloadNotTrustedVirtualOnDualDdbInfo is
        /// set; otherwise it is read from the device, and a failed read aborts Initialize with its
        /// result.
        /// </summary>
        private ResultInfo InitializeFamilyText(InitInformation initInfo)
        {
            if (initInfo.FromSaved && !DdbLoadedData.ReloadNotTrustedVirtualOnDualDdbInfo)
            {
                this.FamilyText = initInfo.ToLoad.FamilyText;
                initInfo.DidInitializeFrom |= InitializeFrom.Definition;
            }
            else if (initInfo.FromConnection)
            {
                var result = Translator.ReadFamilyText(Port.Number, this.IsVirtualDevice);

                if (!result.ResultInfo.IsSuccess)
                {
                    return result.ResultInfo;
                }

                this.FamilyText = result.ResponseData.TrimNullWhite();
                initInfo.DidInitializeFrom |= InitializeFrom.Connection;
            }
            else
            {
                this.FamilyText = string.Empty;
            }

            return ResultInfo.GetSuccessResult();
        }

        /// <summary>
        /// Config text follows the same saved-then-device order, but it is guarded by
        /// ReloadNotTrustedDdbInfo, so it is reread for the old definitions flagged in Initialize.
        /// </summary>
        private ResultInfo InitializeConfigText(InitInformation initInfo)
        {
            if (initInfo.FromSaved && !DdbLoadedData.ReloadNotTrustedDdbInfo)
            {
                this.ConfigText = initInfo.ToLoad.ConfigText;
                initInfo.DidInitializeFrom |= InitializeFrom.Definition;
            }
            else if (initInfo.FromConnection)
            {
                var result = Translator.ReadConfigurationText(Port.Number, this.IsVirtualDevice);

                if (!result.ResultInfo.IsSuccess)
                {
                    return result.ResultInfo;
                }

                this.ConfigText = result.ResponseData.TrimNullWhite();
                initInfo.DidInitializeFrom |= InitializeFrom.Connection;
            }
            else
            {
                this.ConfigText = string.Empty;
            }

            return ResultInfo.GetSuccessResult();
        }

        /// <summary>
        /// The device is asked only when the support bits announce CustomizedDevice; the extended
        /// bits decide whether the international (Unicode) or the plain text service is used.
        /// </summary>
        private ResultInfo InitializeCustomizationText(InitInformation initInfo)
        {
            if (initInfo.FromSaved && !DdbLoadedData.ReloadNotTrustedVirtualOnDualDdbInfo)
            {
                this.CustomizationText = initInfo.ToLoad.CustomizationText;
                initInfo.DidInitializeFrom |= InitializeFrom.Definition;
            }
            else if (initInfo.FromConnection && this.SupportBits.ConstantOptions.IsBitSetUInt64(DpiProductSupportOptions.CustomizedDevice))
            {
                ResponseMessage<string> result;

                if (DpiInterpreter.IsUnicode(this.ExtendedSupportBits.LastRead.Value_Data))
                {
                    result = Translator.ReadIntrntnlCustomizationText(Port.Number, this.IsVirtualDevice);
                }
                else
                {
                    result = Translator.ReadCustomizationText(Port.Number, this.IsVirtualDevice);
                }

                if (!result.ResultInfo.IsSuccess)
                {
                    return result.ResultInfo;
                }

                this.CustomizationText = result.ResponseData.TrimNullWhite();
                initInfo.DidInitializeFrom |= InitializeFrom.Connection;
            }
            else
            {
                this.CustomizationText = string.Empty;
            }

            return ResultInfo.GetSuccessResult();
        }

        /// <summary>
        /// Series number from the definition or the device, otherwise 0.
        /// </summary>
        private ResultInfo InitializeProductSeriesNumber(InitInformation initInfo)
        {
            if (initInfo.FromSaved && !DdbLoadedData.ReloadNotTrustedVirtualOnDualDdbInfo)
            {
                this.ProductSeriesNumber = initInfo.ToLoad.ProductSeriesNumber;
                initInfo.DidInitializeFrom |= InitializeFrom.Definition;
            }
            else if (initInfo.FromConnection)
            {
                var result = Translator.ReadSeriesNumber(Port.Number, this.IsVirtualDevice);

                if (!result.ResultInfo.IsSuccess)
                {
                    return result.ResultInfo;
                }

                this.ProductSeriesNumber = result.ResponseData;
                initInfo.DidInitializeFrom |= InitializeFrom.Connection;
            }
            else
            {
                this.ProductSeriesNumber = 0;
            }

            return ResultInfo.GetSuccessResult();
        }

        /// <summary>
        /// CompatibleFamilyCodes may already hold a list parsed from the load XML. An empty saved
        /// or device list then keeps that list, and a non-empty one replaces it. With neither
        /// source, null becomes an empty list and an existing list is left as is.
        /// </summary>
        private ResultInfo InitializeCompatibleFamilyCodes(InitInformation initInfo)
        {
            if (initInfo.FromSaved && !DdbLoadedData.ReloadNotTrustedVirtualOnDualDdbInfo)
            {
                //If we already opened the DDB, and only used the DoeSaveRead file, use the Saved Data, even if it is empty, instead of using the "compatible with all" default.
                if (this.CompatibleFamilyCodes != null && initInfo.ToLoad.CompatibleFamilyCodes.Count == 0)
                {
                    return ResultInfo.GetSuccessResult();
                }

                this.CompatibleFamilyCodes = new ReadOnlyCollection<byte>(initInfo.ToLoad.CompatibleFamilyCodes);
                initInfo.DidInitializeFrom |= InitializeFrom.Definition;
            }
            else if (initInfo.FromConnection && this.SupportBits.ConstantOptions.IsBitSetUInt64(DpiProductSupportOptions.FamilyCodeListAttribute))
            {
                var result = Translator.ReadFamilyCodeList(Port.Number, this.IsVirtualDevice);

                if (!result.ResultInfo.IsSuccess)
                {
                    return result.ResultInfo;
                }

                //If we already opened the DDB, and only used the DoeSaveRead file, use the Saved Data, even if it is empty, instead of using the "compatible with all" default.
                if (this.CompatibleFamilyCodes != null && result.ResponseData.Count == 0)
                {
                    return ResultInfo.GetSuccessResult();
                }

                this.CompatibleFamilyCodes = new ReadOnlyCollection<byte>(result.ResponseData);
                initInfo.DidInitializeFrom |= InitializeFrom.Connection;
            }
            else if (this.CompatibleFamilyCodes == null)
            {
                this.CompatibleFamilyCodes = new ReadOnlyCollection<byte>(new List<byte>());
            }

            return ResultInfo.GetSuccessResult();
        }

        /// <summary>
        /// Virtual ports are read from the device only for a non-peripheral that announces
        /// VirtualAccess_Router; otherwise the list is empty.
        /// </summary>
        private ResultInfo InitializeSupportedVirtualPorts(InitInformation initInfo)
        {
            if (initInfo.FromSaved && !DdbLoadedData.ReloadNotTrustedDdbInfo)
            {
                this.SupportedVirtualPorts = new ReadOnlyCollection<byte>(initInfo.ToLoad.SupportedVirtualPorts);
                initInfo.DidInitializeFrom |= InitializeFrom.Definition;
            }
            else if (initInfo.FromConnection && !this.SupportBits.IsPeripheral && this.ExtendedSupportBits.ConstantOptions.IsBitSetUInt64(DpiProductExtendedSupportOptions.VirtualAccess_Router))
            {
                var result = Translator.ReadSupportedVirtualPorts(Port.Number, this.IsVirtualDevice);

                if (!result.ResultInfo.IsSuccess)
                {
                    return result.ResultInfo;
                }

                this.SupportedVirtualPorts = new ReadOnlyCollection<byte>(result.ResponseData);
                initInfo.DidInitializeFrom |= InitializeFrom.Connection;
            }
            else
            {
                this.SupportedVirtualPorts = new ReadOnlyCollection<byte>(new List<byte>());
            }

            return ResultInfo.GetSuccessResult();
        }

        /// <summary>
        /// The device read additionally needs a data source at Version1 or later; otherwise the
        /// index is 0.
        /// </summary>
        private ResultInfo InitializeSiLgcCmdParIndex(InitInformation initInfo)
        {
            if (initInfo.FromSaved && !DdbLoadedData.ReloadNotTrustedDdbInfo)
            {
                this.LogicCommandParameter = initInfo.ToLoad.LogicCommandParameter;
                initInfo.DidInitializeFrom |= InitializeFrom.Definition;
            }
            else if (initInfo.FromConnection &&
                !this.SupportBits.IsPeripheral &&
                this.ExtendedSupportBits.ConstantOptions.IsBitSetUInt64(DpiProductExtendedSupportOptions.VirtualAccess_Router) &&
                base.Translator.DataSourceVersion >= DpiModuleData.Version1)  //Because of word swapping issues, it is not possible to properly load this value from very old DDBs.
            {
                var result = Translator.ReadSiLgcCmdParIndex(Port.Number, this.IsVirtualDevice);

                if (!result.ResultInfo.IsSuccess)
                {
                    return result.ResultInfo;
                }

                this.LogicCommandParameter = result.ResponseData;
                initInfo.DidInitializeFrom |= InitializeFrom.Connection;
            }
            else
            {
                this.LogicCommandParameter = 0;
            }

            return ResultInfo.GetSuccessResult();
        }

        /// <summary>
        /// Same rules as InitializeSiLgcCmdParIndex, applied to the logic status index.
        /// </summary>
        private ResultInfo InitializeSiLgcStsParIndex(InitInformation initInfo)
        {
            if (initInfo.FromSaved && !DdbLoadedData.ReloadNotTrustedDdbInfo)
            {
                this.LogicStatusParameter = initInfo.ToLoad.LogicStatusParameter;
                initInfo.DidInitializeFrom |= InitializeFrom.Definition;
            }
            else if (initInfo.FromConnection &&
                !this.SupportBits.IsPeripheral &&
                this.ExtendedSupportBits.ConstantOptions.IsBitSetUInt64(DpiProductExtendedSupportOptions.VirtualAccess_Router) &&
                base.Translator.DataSourceVersion >= DpiModuleData.Version1)  //Because of word swapping issues, it is not possible to properly load this value from very old DDBs.
            {
                var result = Translator.ReadSiLgcStsParIndex(Port.Number, this.IsVirtualDevice);

                if (!result.ResultInfo.IsSuccess)
                {
                    return result.ResultInfo;
                }

                this.LogicStatusParameter = result.ResponseData;
                initInfo.DidInitializeFrom |= InitializeFrom.Connection;
            }
            else
            {
                this.LogicStatusParameter = 0;
            }

            return ResultInfo.GetSuccessResult();
        }

        /// <summary>
        /// Must run after InitializeExtendedSupportBits because it tests the extended
        /// VirtualObjects bit. Fallback order: saved value, device read, XML override, then family
        /// code 255 gives 65535 (ushort.MaxValue) and every other family code gives 0.
        /// </summary>
        private ResultInfo InitializeSiDriverCode(InitInformation initInfo)
        {
            if (initInfo.FromSaved && !DdbLoadedData.ReloadNotTrustedDdbInfo)
            {
                this.SiDriverCode = initInfo.ToLoad.SiDriverCode;
                initInfo.DidInitializeFrom |= InitializeFrom.Definition;
            }
            else if (initInfo.FromConnection && this.ExtendedSupportBits.ConstantOptions.IsBitSetUInt64(DpiProductExtendedSupportOptions.VirtualObjects))
            {
                var result = Translator.ReadSiDriverCode(Port.Number, this.IsVirtualDevice);

                if (!result.ResultInfo.IsSuccess)
                {
                    return result.ResultInfo;
                }

                this.SiDriverCode = result.ResponseData;
                initInfo.DidInitializeFrom |= InitializeFrom.Connection;
            }
            else if(initInfo.OverrideSiDriverCode != -1)
            {
                this.SiDriverCode = (ushort)initInfo.OverrideSiDriverCode;
            }
            else if(Port.DpiId.FamilyCode == 0)
            {
                this.SiDriverCode = 0;
            }
            else if(Port.DpiId.FamilyCode == 255)
            {
                this.SiDriverCode = ushort.MaxValue;
            }
            else
            {
                this.SiDriverCode = 0;
            }

            return ResultInfo.GetSuccessResult();
        }

        /// <summary>
        /// When connected, performs the opening read of the language on the device-language module
        /// of the same owner; a failure ends Initialize.
        /// </summary>
        private ResultInfo InitializeDisplayLanguage(InitInformation initInfo)
        {
            if (initInfo.FromConnection)
            {
                ResultInfo result = Owner.Data_GetValue<IDpiDeviceLanguageClass>().Language.OpeningRead(MessagePriority.Now).ResultInfo;

                if (!result.IsSuccess)
                {
                    return result;
                }
            }

            return ResultInfo.GetSuccessResult();
        }

        /// <summary>
        /// A moved node can map to a different port, so the cached port and real/virtual flags are
        /// refreshed.
        /// </summary>
        protected override void MovedInNodeTree()
        {
            base.MovedInNodeTree();
            this.RefreshPortNumber();
        }

        /// <summary>
        /// Node.GetPort reports whether the owner is the real device; IsVirtualDevice is always its
        /// opposite, and the translator calls pass that flag.
        /// </summary>
        private void RefreshPortNumber()
        {
            bool isReal = false; //Just to simply acquiring the Port number. Can always override depending on the device.
            this.Port = Node.GetPort(Owner, out isReal);
            this.IsRealDevice = isReal;
            this.IsVirtualDevice = !isReal;
        }

        /// <summary>
        /// The family-code and virtual-port lists are copied into new lists so the saved definition
        /// does not share storage with this object.
        /// </summary>
        public MelvizaModuleDataStore SaveDefinitionData()
        {
            return new DpiDeviceInfoDefinitionData()
            {
                FamilyText = this.FamilyText,
                ConfigText = this.ConfigText,
                CustomizationText = this.CustomizationText,
                SupportBits = this.m_supportBits.ConstantOptions,
                ProductSeriesNumber = this.ProductSeriesNumber,
                ExtendedSupportBits = this.ExtendedSupportBits.ConstantOptions,
                CompatibleFamilyCodes = new List<byte>(this.CompatibleFamilyCodes),
                SupportedVirtualPorts = new List<byte>(this.SupportedVirtualPorts),
                LogicCommandParameter = this.LogicCommandParameter,
                LogicStatusParameter = this.LogicStatusParameter,
                SiDriverCode = this.SiDriverCode
            };
        }

        /// <summary>
        /// Ignored until initialization reached the maximum amount. After that, the NVS checksum
        /// and ADC signature are invalidated only if they were last read before the config change
        /// time, and the node is marked dirty.
        /// </summary>
        public void ConfigValueChanged(DateTime utcTimeStamp)
        {
            if (InitResult.InitAmount != BRIROTO.DataModel.InitializedAmount.Maximum)
            {
                return; //Don't have all info, can't mate to config!
            }

            //This method must clear out anything that is dependent on config values outside of "config values" (since they need to be saved in downloaded configs, and these values need to be checked against the connected dev)
            if(this.NvsCrc.LastRead.UtcTimeStamp < utcTimeStamp)
            {
                m_nvsCrc.SetInvalidChecksum();
            }

            if (m_adcConfigSignature.LastRead.UtcTimeStamp < utcTimeStamp)
            {
                m_adcConfigSignature.SetInvalidSignature();
            }

            this.Node.IsDirty = true; //Checksum (which is not a config value) needs to be recalculated so the connected dev will take the config.
        }

        /// <summary>
        /// Locks on this instance so concurrent callers create the image once.
        /// </summary>
        public Image Image
        {
            get
            {
                lock (this)
                {
                    if (object.ReferenceEquals(m_image, null))
                    {
                        m_image = Node.GetImage((DpiId)Owner.ModuleID);
                    }

                    return m_image;
                }
            }
        }

        public string DeviceHelpPath
        {
            get
            {
                return Node.GetDeviceHelpLocation((DpiId)Owner.ModuleID);
            }
        }

        public DpiPort Port { get; private set; }

        public bool IsRealDevice { get; private set; }
        public bool IsVirtualDevice { get; private set; }
        public string DeviceDescription { get; private set; }
        public string FamilyText { get; private set; }
        public string ExtraFamilyText { get; private set; }
        public string ExtraConfigText { get; private set; }
        public string ConfigText { get; private set; }
        public IDpiExtendedSupportBitsValue ExtendedSupportBits { get { return m_extSupportBits; } }
        public byte ProductSeriesNumber { get; private set; }
        public IDpiComponentCountValue ComponentCount { get { return m_componentCount; } }
        public ReadOnlyCollection<IDpiDeviceInfoInstance> Components { get; private set; }
        public IDpiUserTextValue UserText { get { return m_userText; } }
        public IDpiStatusTextValue StatusText { get { return m_statusText; } }

        /// <summary>
        /// The NVS checksum value is initialized on first access under a lock on the value itself;
        /// later calls skip straight to returning it.
        /// </summary>
        public IDpiNvsCrcValue NvsCrc
        {
            get
            {
                lock (m_nvsCrc)
                {
                    if (!m_nvsCrc.InitDone)
                    {
                        m_nvsCrc.Initialize();
                        m_nvsCrc.InitDone = true;
                    }
                }
                return m_nvsCrc;
            }
        }

        public IDpiSupportBitsValue SupportBits { get { return m_supportBits; } }
        public IDpiDateOfManufactureValue DateOfManufacture { get { return m_dateOfManufacture; } }
        public IDpiSerialNumberValue SerialNumber { get { return m_serialNumber; } }
        public IDpiLgcStsRedefinitionValue LogicStatusRedefinition { get { return m_bitRedef; } }
        public IDpiTechSupportTextValue TechSupportText1 { get { return m_techSupportText1; } }
        public IDpiTechSupportTextValue TechSupportText2 { get { return m_techSupportText2; } }
        public ReadOnlyCollection<byte> CompatibleFamilyCodes { get; private set; }
        public ReadOnlyCollection<byte> SupportedVirtualPorts { get; private set; }
        public ushort LogicCommandParameter { get; private set; }
        public ushort LogicStatusParameter { get; private set; }
        public IDpiAdcConfigSignatureValue AdcConfigSignature { get { return m_adcConfigSignature; } }
        public ushort SiDriverCode { get; private set; }
        public string CustomizationText { get; private set; }
        public int PreferredDefaultPort { get; private set; }
        public IDpiUploadPort UploadPort { get { return m_uploadPort; } }
        public IDpiDownloadPort DownloadPort { get { return m_downloadPort; } }

        /// <summary>
        /// Reports success without sending anything when the connection is wholly offline or no
        /// device-info translator is attached.
        /// </summary>
        public ResultInfo TestConnection()
        {
            if (this.Connection.IsWhollyOffline() ||
                Translator == null)
            {
                return ResultInfo.GetSuccessResult();
            }

            return Translator.TestConnection(Port.Number, IsVirtualDevice);
        }

        public IDpiDeviceInfoClass DeviceInfo { get { return this; } }

        /// <summary>
        /// Null when the base translator does not implement IDpiDeviceInfoTranslator.
        /// </summary>
        internal IDpiDeviceInfoTranslator Translator
        {
            get { return base.Translator as IDpiDeviceInfoTranslator; }
        }

        public IDpiNode Node
        {
            get { return base.Node as IDpiNode; }
        }

        /// <summary>
        /// Keeps existing instances in order and creates new ones only for slots beyond the old
        /// count. Example: 2 old components and count 3 keep both and add instance 3; count 1 keeps
        /// the first and drops the rest.
        /// </summary>
        internal void UpdateComponentList(byte count)
        {
            Queue<IDpiDeviceInfoInstance> oldComponents = new Queue<IDpiDeviceInfoInstance>(m_components);

            m_components.Clear();

            for (int i = 0; i < count; i++)
            {
                if (oldComponents.Count > 0)
                {
                    m_components.Add(oldComponents.Dequeue());
                }
                else
                {
                    m_components.Add(new DpiDeviceInfoInstance(this, (byte)(i+1)));
                }
            }
        }

        public bool CanCompare
        {
            get { return true; }
        }

        /// <summary>
        /// Builds a single-table set in which the default column is NotApplicable for every row
        /// except user text (empty). Revision prints the minor version with three digits, so
        /// version 2.5 shows as "2.005".
        /// </summary>
        public DataSet CompareToDefaults()
        {
            DataSet compareSet = new DataSet(BRIROTO.StdDrive.DPI.Properties.Resources.DeviceInfo);

            var compareTable = new ModuleDataTable(Properties.Resources.DeviceInfo, CompareTableType.Basic);
            compareTable.Columns.Add(Properties.Resources.Category);
            compareTable.Columns.Add(Properties.Resources.Source);
            compareTable.Columns.Add(Properties.Resources.Default);

            Version ver = Port.DpiId.NormalVersion;

            compareTable.Rows.Add(new object[] { Properties.Resources.Revision, ver.Major + "." + ver.Minor.ToString("000"), Properties.Resources.NotApplicable });
            compareTable.Rows.Add(new object[] { Properties.Resources.FamilyText, this.FamilyText, Properties.Resources.NotApplicable });
            if(Port.DpiId.CustomCode != 0)
            {
                compareTable.Rows.Add(new object[] { Properties.Resources.CustomText, CustomizationText, Properties.Resources.NotApplicable });
            }
            if(!String.IsNullOrEmpty(ConfigText.TrimNullWhite()))
            {
                compareTable.Rows.Add(new object[] { Properties.Resources.ConfigText, ConfigText, Properties.Resources.NotApplicable });
            }
            else if (ExtendedSupportBits.ConstantOptions.IsBitSetUInt64(DpiProductExtendedSupportOptions.RatingTableObj) &&
                Port.DefaultModule.Data_TryGetValue<IDpiRatingTable>(out var rtItf))
            {
                string str = string.Empty;

                if (String.IsNullOrEmpty(rtItf.ActiveRatingText.LastRead.Value_String))
                {
                    str = (string)rtItf.ActiveRatingText.SynchronousRead(MessagePriority.Now).ResponseData;
                }
                else
                {
                    str = rtItf.ActiveRatingText.LastRead.Value_String;
                }

                compareTable.Rows.Add(new object[] { Properties.Resources.ConfigText, str, Properties.Resources.NotApplicable });
            }
            // Series number 1 is shown as 'A' and 2 as 'B'.
            compareTable.Rows.Add(new object[] { Properties.Resources.SeriesText, (char)('A' + (this.ProductSeriesNumber - 1)), Properties.Resources.NotApplicable });
            compareTable.Rows.Add(new object[] { Properties.Resources.UserText, UserText.LastRead.Value_Data, string.Empty });

            compareSet.Tables.Add(compareTable);

            return compareSet;
        }

        /// <summary>
        /// A null target gives a one-sided table with NotApplicable in the target column. A target
        /// without device-info data returns the DataSet with no table at all.
        /// </summary>
        public DataSet Compare(Module target)
        {
            DataSet compareSet = new DataSet(BRIROTO.StdDrive.DPI.Properties.Resources.DeviceInfo);

            bool sameDeviceCompare = target != null;

            var compareTable = new ModuleDataTable(Properties.Resources.DeviceInfo, CompareTableType.Basic);
            compareTable.Columns.Add(Properties.Resources.Category);
            compareTable.Columns.Add(Properties.Resources.Source);
            compareTable.Columns.Add(Properties.Resources.Target);

            if (sameDeviceCompare)
            {
                IDpiDeviceInfoClass target_dev;

                if (target.Data_TryGetValue<IDpiDeviceInfoClass>(out target_dev) == false)
                {
                    return compareSet;
                }

                Version source_ver = Port.DpiId.NormalVersion;
                Version target_ver = target_dev.Port.DpiId.NormalVersion;

                compareTable.Rows.Add(new object[] { Properties.Resources.Revision, source_ver.Major + "." + source_ver.Minor.ToString("000"), target_ver.Major + "." + target_ver.Minor.ToString("000") });
                compareTable.Rows.Add(new object[] { Properties.Resources.FamilyText, this.FamilyText, target_dev.FamilyText });
                if(Port.DpiId.CustomCode != 0 || target_dev.Port.DpiId.CustomCode != 0)
                {
                    compareTable.Rows.Add(new object[] { Properties.Resources.CustomText, this.CustomizationText, target_dev.CustomizationText });
                }

                // The config row is added only if at least one side has config text or rating
                // text; a side with neither shows NotApplicable. Each side's text ends up in its
                // own column.
                bool givenSource = false;
                bool givenTarget = false;
                string sourceConfig = Properties.Resources.NotApplicable;
                string targetConfig = Properties.Resources.NotApplicable;
                if (!String.IsNullOrEmpty(ConfigText.TrimNullWhite()))
                {
                    givenSource = true;
                    targetConfig = this.ConfigText;
                }
                else if(ExtendedSupportBits.ConstantOptions.IsBitSetUInt64(DpiProductExtendedSupportOptions.RatingTableObj) &&
                    Port.DefaultModule.Data_TryGetValue<IDpiRatingTable>(out var rtItfSource))
                {
                    if (String.IsNullOrEmpty(rtItfSource.ActiveRatingText.LastRead.Value_String))
                    {
                        targetConfig = (string)rtItfSource.ActiveRatingText.SynchronousRead(MessagePriority.Now).ResponseData;
                    }
                    else
                    {
                        targetConfig = rtItfSource.ActiveRatingText.LastRead.Value_String;
                    }
                    givenSource = true;
                }

                if (!String.IsNullOrEmpty(target_dev.ConfigText.TrimNullWhite()))
                {
                    givenTarget = true;
                    sourceConfig = target_dev.ConfigText;

                }
                else if (target_dev.ExtendedSupportBits.ConstantOptions.IsBitSetUInt64(DpiProductExtendedSupportOptions.RatingTableObj) &&
                    target_dev.Port.DefaultModule.Data_TryGetValue<IDpiRatingTable>(out var rtItfTarget))
                {
                    if (String.IsNullOrEmpty(rtItfTarget.ActiveRatingText.LastRead.Value_String))
                    {
                        sourceConfig = (string)rtItfTarget.ActiveRatingText.SynchronousRead(MessagePriority.Now).ResponseData;
                    }
                    else
                    {
                        sourceConfig = rtItfTarget.ActiveRatingText.LastRead.Value_String;
                    }
                    givenTarget = true;
                }

                if(givenSource || givenTarget)
                {
                    compareTable.Rows.Add(new object[] { Properties.Resources.ConfigText, targetConfig, sourceConfig });
                }

                compareTable.Rows.Add(new object[] { Properties.Resources.SeriesText, (char)('A' + (this.ProductSeriesNumber - 1)), 
                    (char)('A' + (target_dev.ProductSeriesNumber - 1)) });
                compareTable.Rows.Add(new object[] { Properties.Resources.UserText, UserText.LastRead.Value_Data, target_dev.UserText.LastRead.Value_Data });
            }
            else
            {
                Version ver = Port.DpiId.NormalVersion;
                string isnsApp = Properties.Resources.NotApplicable;

                compareTable.Rows.Add(new object[] { Properties.Resources.Revision, ver.Major + "." + ver.Minor.ToString("000"), isnsApp });
                compareTable.Rows.Add(new object[] { Properties.Resources.FamilyText, this.FamilyText, isnsApp });
                if(Port.DpiId.CustomCode != 0)
                {
                    compareTable.Rows.Add(new object[] { Properties.Resources.CustomText, CustomizationText, isnsApp });
                }

                if (!String.IsNullOrEmpty(ConfigText.TrimNullWhite()))
                {
                    compareTable.Rows.Add(new object[] { Properties.Resources.ConfigText, ConfigText, isnsApp });
                }
                else if (ExtendedSupportBits.ConstantOptions.IsBitSetUInt64(DpiProductExtendedSupportOptions.RatingTableObj) &&
                    Port.DefaultModule.Data_TryGetValue<IDpiRatingTable>(out var rtItfSource))
                {
                    // Unlike the target comparison, this branch uses only the cached rating text
                    // and never reads the device.
                    compareTable.Rows.Add(new object[] { Properties.Resources.ConfigText, rtItfSource.ActiveRatingText.LastRead.Value_String, isnsApp });
                }

                compareTable.Rows.Add(new object[] { Properties.Resources.SeriesText, (char)('A' + (this.ProductSeriesNumber - 1)), isnsApp });
                compareTable.Rows.Add(new object[] { Properties.Resources.UserText, UserText.LastRead.Value_Data, isnsApp });
            }

            compareSet.Tables.Add(compareTable);

            return compareSet;
        }

        /// <summary>
        /// Only user text is taken from uploaded config data; listeners are notified only if
        /// applying it succeeded.
        /// </summary>
        public ResultInfo SetDataFromUpload(bool resetToDefaultByDefault, DpiConfigParsedData data)
        {
            ResultInfo result = m_userText.ApplyValue(resetToDefaultByDefault, data);

            if (!result.IsSuccess)
            {
                return result;
            }

            this.FireDataRead(new DataChangingInfo());

            return result;
        }

        public uint UploadConfigLoadRatio
        {
            get { return 2; }
        }

        public uint NonConfigLoadRatio
        {
            get { return 25; } //This is done when choosing to include NonConfig or Config device data objects at once. If NonConfig is there, it is ~ most of the work.
        }

        /// <summary>
        /// Reads are queued as delegates so one loop can run them through TryTask. Progress is
        /// split between the queued reads and a fixed weight of 11 for the component walk, which is
        /// 0 when non-config data is not requested. Example: 9 queued reads give weights 9 and 11.
        /// </summary>
        public ResultInfo UploadPiecemeal(LongTaskData taskData, DpiUploadDataOptions options, MessagePriority priority)
        {
            ResultInfo result;

            IList<ProgressTask> subTaskList;
            List< Func<MessagePriority, ResponseMessage>> messageQ = new List<Func<MessagePriority, ResponseMessage>>();

            if (options.IsBitSetUInt32(DpiUploadDataOptions.ConfigData))
            {
                messageQ.Add(UserText.SynchronousRead);
            }

            if (options.IsBitSetUInt32(DpiUploadDataOptions.NonConfigData))
            {
                messageQ.Add(StatusText.SynchronousRead);
                messageQ.Add(SupportBits.SynchronousRead);

                if (DateOfManufacture.IsSupported)
                {
                    messageQ.Add(DateOfManufacture.SynchronousRead);
                }

                if (SerialNumber.IsSupported)
                {
                    messageQ.Add(SerialNumber.SynchronousRead);
                }

                if (LogicStatusRedefinition.IsSupported)
                {
                    messageQ.Add(LogicStatusRedefinition.SynchronousRead);
                }

                if (TechSupportText1.IsSupported)
                {
                    messageQ.Add(TechSupportText1.SynchronousRead);
                }

                if (TechSupportText2.IsSupported)
                {
                    messageQ.Add(TechSupportText2.SynchronousRead);
                }

                messageQ.Add(ComponentCount.SynchronousRead);

                subTaskList = taskData.ProgressTask.CreateSubTasks(new uint[] { (uint)messageQ.Count, 11 }); //The extra 11 is for Components and Flash Obj in a single message each (5 [obj] + 6 [attrs]).
            }
            else
            {
                subTaskList = taskData.ProgressTask.CreateSubTasks(new uint[] { (uint)messageQ.Count, 0 });
            }

            LongTaskData subData = new LongTaskData(subTaskList[0], taskData);

            for (int i = 0; i < messageQ.Count; i++)
            {
                result = subData.TryTask(messageQ[i], priority).ResultInfo;

                if (!result.IsSuccess)
                {
                    return result;
                }

                // Completion is reported after read i as i/Count, so the last read reports
                // (Count-1)/Count and the subtask never shows full completion here.
                subData.ProgressTask.UpdateCompletion(1d * i / messageQ.Count, null); //No custom text here, Model Uploading is using Module.Data_Upload, which handles that when we call into it below.
            }

            if (options.IsBitSetUInt32(DpiUploadDataOptions.NonConfigData))
            {
                subData = new LongTaskData(subTaskList[1], taskData);
                subData.ProgressTask.UpdateCompletion(Properties.Resources.ReadComponentAndFlash);

                int i;
                // The walk uses the component count just read by the queued ComponentCount read;
                // each component's flash count is read before its flash objects are visited.
                int objCount = ComponentCount.LastRead.Value_Data;
                try
                {
                    for (i = 0; i < objCount; i++)
                    {
                        IDpiDeviceInfoInstance comp = Components[i];

                        result = subData.TryTask(comp.Name.SynchronousRead, priority).ResultInfo;
                        if (!result.IsSuccess)
                        {
                            return result;
                        }

                        result = subData.TryTask(comp.Revision.SynchronousRead, priority).ResultInfo;
                        if (!result.IsSuccess)
                        {
                            return result;
                        }

                        if (comp.SerialNumber.IsSupported)
                        {
                            result = subData.TryTask(comp.SerialNumber.SynchronousRead, priority).ResultInfo;
                            if (!result.IsSuccess)
                            {
                                return result;
                            }
                        }


                        result = subData.TryTask(comp.ChangeNumber.SynchronousRead, priority).ResultInfo;
                        if (!result.IsSuccess)
                        {
                            return result;
                        }

                        result = subData.TryTask(comp.FlashObjectCount.SynchronousRead, priority).ResultInfo;
                        if (!result.IsSuccess)
                        {
                            return result;
                        }

                        ushort flashCount = comp.FlashObjectCount.LastRead.Value_Data;
                        for (int j = 0; j < flashCount; j++)
                        {
                            IDpiFlashInstance flash = comp.FlashObjects[j];
                            result = subData.TryTask(flash.Name.SynchronousRead, priority).ResultInfo;
                            if (!result.IsSuccess)
                            {
                                return result;
                            }

                            result = subData.TryTask(flash.Revision.SynchronousRead, priority).ResultInfo;
                            if (!result.IsSuccess)
                            {
                                return result;
                            }

                            result = subData.TryTask(flash.Checksum.SynchronousRead, priority).ResultInfo;
                            if (!result.IsSuccess)
                            {
                                return result;
                            }
                        }

                        subData.ProgressTask.UpdateCompletion(1d * i / objCount, null);
                    }                    
                }
                catch (Exception e)
                {
                    return new ExceptionResult(e);
                }
            }

            return ResultInfo.GetSuccessResult();
        }

        /// <summary>
        /// User text is this module's only config piece; a null piece from GetConfigPart yields an
        /// empty list.
        /// </summary>
        public List<DpiConfigDataPiece> GetDownloadData(DpiConfigParsedData requiredData, bool includeDefaultData)
        {
            List<DpiConfigDataPiece> pieces = new List<DpiConfigDataPiece>();

            DpiConfigDataPiece piece = m_userText.GetConfigPart(requiredData, includeDefaultData);

            if (!object.ReferenceEquals(piece, null))
            {
                pieces.Add(piece);
            }

            return pieces;
        }

        /// <summary>
        /// Clears user text with the given timestamp and notifies listeners; other values are left
        /// alone.
        /// </summary>
        public void ResetInternalValues(DateTime utcTimeStamp)
        {
            m_userText.SetLastRead(string.Empty, utcTimeStamp);
            this.FireDataRead(new DataChangingInfo());
        }

        public MelvizaModuleDataStore GetNewConfigObj()
        {
            return new DpiDeviceInfoConfigData();
        }

        public MelvizaModuleDataStore SaveConfigData()
        {
            return SaveConfigData(SaveConfigOptions.None);
        }

        /// <summary>
        /// NvsCrcIsValid also requires the snapshot to still equal the current last read, so a
        /// checksum replaced between the two reads is saved as not valid.
        /// </summary>
        public MelvizaModuleDataStore SaveConfigData(SaveConfigOptions options)
        {
            KindredData<string> userText = this.m_userText.LastRead;
            KindredData<uint> nvsCrc = this.NvsCrc.LastRead;

            return new DpiDeviceInfoConfigData()
            {
                UserText = userText.Value_Data,
                NvsCrc = nvsCrc.Value_Data,
                NvsCrcIsValid = this.NvsCrc.IsValid && (nvsCrc.Value_Data == this.NvsCrc.LastRead.Value_Data) //Make sure we save the correct state of this validation
            };
        }

        /// <summary>
        /// Missing user text becomes empty and a missing checksum becomes invalid, unless
        /// ClearMissingInfo is set, in which case the current values are kept.
        /// </summary>
        public void LoadConfigData(MelvizaModuleDataStore loadObject, LoadConfigOptions options)
        {
            DpiDeviceInfoConfigData data = (DpiDeviceInfoConfigData)loadObject; 

            if (data.UserText != null)
            {
                m_userText.SetLastRead(data.UserText, data.UtcTimeStamp);
            }
            else if (!options.HasBit(LoadConfigOptions.ClearMissingInfo)) //Not loading up *Research*.doe, so blank out unset user text.
            {
                m_userText.SetLastRead(string.Empty, data.UtcTimeStamp);
            }

            if (data.NvsCrc.HasValue)
            {
                ((DpiNvsCrcValue)NvsCrc).SetLastRead(data.NvsCrc.Value, data.UtcTimeStamp, data.NvsCrcIsValid);
            }
            else if (!options.HasBit(LoadConfigOptions.ClearMissingInfo))
            {
                m_nvsCrc.SetInvalidChecksum();
            }

            this.FireDataRead(new DataChangingInfo());
        }

        /// <summary>
        /// Builds the description the same way as the finally block of Initialize, but with the new
        /// rating text passed in and without the extra config text.
        /// </summary>
        internal void UpdateDeviceDescriptionForRatingChange(string newRatingText)
        {
            StringBuilder deviceDesc = new StringBuilder();
            string localStr = this.CustomizationText.TrimNullWhite();
            if (!string.IsNullOrEmpty(localStr))
            {
                deviceDesc.Append(localStr);
            }
            else if (!string.IsNullOrEmpty(this.FamilyText))
            {
                deviceDesc.Append(this.FamilyText.TrimNullWhite());
            }

            localStr = this.ConfigText.TrimNullWhite();
            if (!string.IsNullOrEmpty(this.ConfigText))
            {
                if (deviceDesc.Length > 0)
                {
                    deviceDesc.Append(" ");
                }

                deviceDesc.Append(localStr);
            }

            if (!string.IsNullOrEmpty(newRatingText))
            {
                if (deviceDesc.Length > 0)
                {
                    deviceDesc.Append(" ");
                }

                deviceDesc.Append(newRatingText.TrimNullWhite());
            }

            this.DeviceDescription = deviceDesc.ToString();
        }

        /// <summary>
        /// Both explicit interface members forward straight to the base-class cache handling.
        /// </summary>
        void IConfigModuleData.PushConfigDataToBaseCache(LoadConfigOptions a)
        {
            base.PushConfigDataToBaseCache(a);
        }

        void IConfigModuleData.ResetConfigDataFromBaseCache(LoadConfigOptions a)
        {
            base.ResetConfigDataFromBaseCache(a);
        }

        /// <summary>
        /// Per-call state for the Initialize steps; OverrideSiDriverCode keeps -1 unless the load
        /// XML supplied a parsable SiDriverCode.
        /// </summary>
        private class InitInformation
        {
            public bool FromSaved;
            public bool FromConnection;
            public DpiDeviceInfoDefinitionData ToLoad;
            public InitializeFrom DidInitializeFrom;
            public ProgressTask ProgressTask;
            public DpiId ID;
            public bool ReloadBadDdbInfo;
            public bool ReloadBadDdbDualPortInfo;
            public int OverrideSiDriverCode = -1;
        }
    }
}
