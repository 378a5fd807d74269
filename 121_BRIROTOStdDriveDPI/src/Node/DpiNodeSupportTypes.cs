/*
 * Supports DPI port changes and the node definition. DpiExchangePeripheral describes swapping the
 * device on one port for an exact device: it turns its DpiPortInfo entry into a fresh module set
 * for DpiNode.Rearrange and, on first request, into rating options read from the new device's
 * rating table XML. DpiPortInfo carries one port's target, source, ids and options through such
 * changes; DpiRatingOptionInfo is one rating row; StatusFeedback is a value pair compared by
 * content. DpiNodeXml parses the node definition XML into id range sets for primary, family-level,
 * config-level and peripheral modules, plus nested catalog organization sets, and uses empty
 * defaults where the XML has none.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BRIROTO.DataModel;
using BRIROTO.BasicObjects;
using ElnoVan;

namespace BRIROTO.StdDrive.DPI.Node
{
    /// <summary>
    /// Carries out the exchange as a rearrangement of one port whose target and source are the same
    /// port number.
    /// </summary>
    class DpiExchangePeripheral : IDpiToRearrange, IDpiExchangeModule, IDpiPortDisplace
    {
        /// <summary>
        /// The new device. PortRatings builds a port from it on demand.
        /// </summary>
        DpiExactDevice m_exactDevice;

        public List<DpiPortChange> ChangedPorts { get; private set; }

        /// <summary>
        /// For each port entry, creates modules from the primary and virtual ids with no node. It
        /// then asks DpiNode.CreateModuleSetForNewPort for fresh copies in a new module set, and
        /// DpiNode.Rearrange applies the resulting dictionary. A Module.Create failure ends the
        /// whole call, while a create that succeeds without a module skips only that port.
        /// </summary>
        public ResponseMessage<Dictionary<int, SubElement>> GetToChange()
        {
            Dictionary<int, SubElement> elements = new Dictionary<int, SubElement>();

            foreach (KeyValuePair<int, DpiPortInfo> p in NewPortInfo)
            {
                Module realFromDevice = null; Module virtualFromDevice = null;
                if (p.Value.ID.Value1 != null)
                {
                    ResponseMessage<Module> m = Module.Create(p.Value.ID.Value1, null);
                    if (!m.ResultInfo.IsSuccess)
                    {
                        return new ResponseMessage<Dictionary<int, SubElement>>(m.ResultInfo);
                    }
                    realFromDevice = m.ResponseData;
                    if (realFromDevice.IsNull())
                    {
                        continue;
                    }
                }
                if (p.Value.ID.Value2 != null)
                {
                    ResponseMessage<Module> m = Module.Create(p.Value.ID.Value2, null);
                    if (!m.ResultInfo.IsSuccess)
                    {
                        return new ResponseMessage<Dictionary<int, SubElement>>(m.ResultInfo);
                    }
                    virtualFromDevice = m.ResponseData;
                    if (virtualFromDevice.IsNull())
                    {
                        continue;
                    }
                }

                // This port only carries the two ids; its modules are not the ones that go into
                // the set.
                DpiPort port = new DpiPort
                {
                    Real = realFromDevice,
                    Virtual = virtualFromDevice,
                };

                ResponseMessage<ModuleSet> newSet = DpiNode.CreateModuleSetForNewPort(port);

                if (!newSet.ResultInfo.IsSuccess)
                {
                    return new ResponseMessage<Dictionary<int, SubElement>>(newSet.ResultInfo);
                }

                // Keyed by the target port number.
                elements.Add(p.Key, newSet.ResponseData);
            }

            return new ResponseMessage<Dictionary<int, SubElement>>(elements, DateTime.UtcNow);
        }

        public SortedList<int,DpiPortInfo> NewPortInfo { get; private set; }
        public DpiId DeviceId { get; private set; }
        public string Name { get; private set; }
        public string ModificationMessage { get; private set; }
        public bool ExtraChangesNeeded { get { return false; } }

        public DpiExchangePeripheral(DpiExactDevice deviceDef, int port, string description, DpiPort oldId, string oldDesc)
        {
            // A single change whose old and new port numbers are the same.
            ChangedPorts = new List<DpiPortChange>();
            ChangedPorts.Add(new DpiPortChange(port, port));

            NewPortInfo = new SortedList<int, DpiPortInfo>();
            // The port does not move: Port and OriginalPort are equal, CopyDataFromOriginal is
            // true and OwnerPort is -1.
            NewPortInfo.Add(port, 
                new DpiPortInfo
                {
                    Port = port,
                    OriginalPort =  port,
                    ID = new ElnoVan.ValuePair<DpiId,DpiSiId>(deviceDef.DpiId, deviceDef.DpiSiId),
                    CopyDataFromOriginal = true,
                    Description =  description,
                    OwnerPort = -1,
                });

            m_exactDevice = deviceDef;
            // The device's primary id when it has one, otherwise its virtual id.
            DeviceId = deviceDef.DpiId == null ? deviceDef.DpiSiId : deviceDef.DpiId;
            Name = description;
            // The confirmation text sets the old description and version against the new ones, so
            // oldId must have a DpiId.
            ModificationMessage = Properties.Resources.Confirm + Environment.NewLine
                                + string.Format(Properties.Resources.ConfirmExchange, oldDesc, oldId.DpiId.Version, description, DeviceId.Version);
        }

        public bool RequiredPortEmpty { get { throw new NotImplementedException(); } }

        private List<IDpiRatingInfo> m_portRatings = null;
        public List<IDpiRatingInfo> PortRatings
        {
            get
            {
                // Computed once, under a lock on this instance. A failed build or rating read
                // caches an empty list, so it is not retried.
                lock(this)
                {
                    if (m_portRatings == null)
                    {
                        ResponseMessage<DpiPort> resultPort = m_exactDevice.CreateMe();
                        if (resultPort.ResultInfo.IsSuccess)
                        {
                            ResponseMessage<List<IDpiRatingInfo>> ratingInfo = GetPortRatings(resultPort.ResponseData);
                            m_portRatings = ratingInfo.ResponseData;
                        }
                        if (m_portRatings == null)
                        {
                            m_portRatings = new List<IDpiRatingInfo>();
                        }
                    }
                    return m_portRatings;
                }
            }
        }

        /// <summary>
        /// Lists every rating option in the module's rating table XML as one DpiRatingOptionInfo,
        /// with texts in the module's display language. It returns an error result when there is no
        /// port, no device info, no rating table support bit or no rating table object.
        /// </summary>
        private ResponseMessage<List<IDpiRatingInfo>> GetPortRatings(DpiPort dpiPort)
        {
            if (dpiPort == null)
            {
                return new ResponseMessage<List<IDpiRatingInfo>>(new ResultInfo(new ResultInfoErrorText(Properties.Resources.CantChange_Header,
                    string.Format(Properties.Resources.NoPort_Message, string.Empty))));
            }

            DeviceInfo.IDpiDeviceInfoClass deviceInfo;
            Module portModule;
            if (dpiPort.Real != null)
            {
                portModule = dpiPort.Real;
            }
            else
            {
                portModule = dpiPort.Virtual;
            }

            if (!portModule.Data_TryGetValue(out deviceInfo))
            {
                return new ResponseMessage<List<IDpiRatingInfo>>(new ResultInfo(new ResultInfoErrorText(Properties.Resources.CantChange_Header,
                    string.Format(Properties.Resources.CantGetSupportBits_Header, dpiPort.Number))));
            }

            // The rating table support bit is taken from the constant extended options, not from a
            // device read.
            if (!EnumHelper.IsBitSetUInt64(deviceInfo.ExtendedSupportBits.ConstantOptions, DpiProductExtendedSupportOptions.RatingTableObj))
            {
                return new ResponseMessage<List<IDpiRatingInfo>>(new ResultInfo(new ResultInfoErrorText(Properties.Resources.CantChange_Header,
                    Properties.Resources.RatingTableNotSupport_Msg)));
            }

            RatingTable.IDpiRatingTable ratingTable;
            if (!portModule.Data_TryGetValue(out ratingTable))
            {
                return new ResponseMessage<List<IDpiRatingInfo>>(new ResultInfo(new ResultInfoErrorText(Properties.Resources.CantChange_Header,
                    Properties.Resources.CantGetRatingInfo_Msg)));
            }

            DisplayLanguage.IDpiDisplayLanguage displayLanguageObject;
            StdDrvLanguage valueToCheck = StdDrvLanguage.Undefined;
            // A display language other than DefaultValue selects texts in that language; otherwise
            // the Undefined entries are used.
            if (portModule.Data_TryGetValue(out displayLanguageObject) && displayLanguageObject.CurrentLanguage != StdDrvLanguage.DefaultValue)
            {
                valueToCheck = displayLanguageObject.CurrentLanguage;
            }

            // The as-cast assumes the DpiRatingTable implementation, whose XML holds the rating
            // rows.
            RatingTable.DpiRatingTable workTable = ratingTable as RatingTable.DpiRatingTable;
            RatingTable.DpiRatingTableXml ratingTableXml = workTable.m_RatingTableXml;

            List<IDpiRatingInfo> eachOption = new List<IDpiRatingInfo>();
            foreach (RatingTable.RatingInfoSet infoSet in ratingTableXml.RatingInfos.Values)
            {
                uint ratingCode = infoSet.RatingCode;

                // Both voltage summaries are built once per rating code and shared by all of its
                // options.
                string highVoltage = BuildRatingString(infoSet, RatingTable.VoltageMode.HighVoltage);
                string lowVoltage = BuildRatingString(infoSet, RatingTable.VoltageMode.LowVoltage);

                foreach (RatingTable.RatingOption ratingOption in infoSet.RatingOptions.Values)
                {
                    DpiRatingOptionInfo newInfo = new DpiRatingOptionInfo();
                    newInfo.RatingCode = ratingCode;
                    newInfo.RatingOptions = ratingOption.RatingOptions;
                    newInfo.CatalogText = ratingOption.CatalogText;

                    // Each text falls back from the chosen language to Undefined and then to the
                    // first entry, which must exist.
                    if (ratingOption.RatingText.Keys.Contains(valueToCheck))
                    {
                        newInfo.RatingText = ratingOption.RatingText[valueToCheck].Text;
                    }
                    else if (ratingOption.RatingText.Keys.Contains(StdDrvLanguage.Undefined))
                    {
                        newInfo.RatingText = ratingOption.RatingText[StdDrvLanguage.Undefined].Text;
                    }
                    else
                    {
                        newInfo.RatingText = ratingOption.RatingText.Values[0].Text;
                    }

                    if (ratingOption.DescriptiveText.Keys.Contains(valueToCheck))
                    {
                        newInfo.SpecialOptionString = ratingOption.DescriptiveText[valueToCheck].Text;
                    }
                    else if (ratingOption.DescriptiveText.Keys.Contains(StdDrvLanguage.Undefined))
                    {
                        newInfo.SpecialOptionString = ratingOption.DescriptiveText[StdDrvLanguage.Undefined].Text;
                    }
                    else
                    {
                        newInfo.SpecialOptionString = ratingOption.DescriptiveText.Values[0].Text;
                    }

                    // The bits of RatingOptions above bit 0 select the duty mode, as RatingOptions
                    // >> 1. Example: 5 gives duty mode value 2 with bit 0 set.
                    if (ratingTableXml.DutyModeTexts.DutyTexts[(RatingTable.DutyMode)(byte)(ratingOption.RatingOptions >> 1)].DutyTexts.Keys.Contains(valueToCheck))
                    {
                        newInfo.DutyString = ratingTableXml.DutyModeTexts.DutyTexts[(RatingTable.DutyMode)(byte)(ratingOption.RatingOptions >> 1)].DutyTexts[valueToCheck].Text;
                    }
                    else if (ratingTableXml.DutyModeTexts.DutyTexts[(RatingTable.DutyMode)(byte)(ratingOption.RatingOptions >> 1)].DutyTexts.Keys.Contains(StdDrvLanguage.Undefined))
                    {
                        newInfo.DutyString = ratingTableXml.DutyModeTexts.DutyTexts[(RatingTable.DutyMode)(byte)(ratingOption.RatingOptions >> 1)].DutyTexts[StdDrvLanguage.Undefined].Text;
                    }
                    else
                    {
                        newInfo.DutyString = ratingTableXml.DutyModeTexts.DutyTexts[(RatingTable.DutyMode)(byte)(ratingOption.RatingOptions >> 1)].DutyTexts.Values[0].Text;
                    }

                    bool repeatedCurrent = false;
                    // When the high and low summaries are equal (for example both empty), the
                    // rating string cannot show the voltage mode, so the mode text picked by bit 0
                    // is added to the duty text in brackets.
                    if (highVoltage == lowVoltage)
                    {
                        repeatedCurrent = true;
                    }

                    if(repeatedCurrent)
                    {
                        if (ratingTableXml.VoltageModeTexts.VoltageTexts[(RatingTable.VoltageMode)(byte)(ratingOption.RatingOptions & 1)].VoltageTexts.Keys.Contains(valueToCheck))
                        {
                            newInfo.DutyString += string.Format(" ({0})", ratingTableXml.VoltageModeTexts.VoltageTexts[(RatingTable.VoltageMode)(byte)(ratingOption.RatingOptions & 1)].VoltageTexts[valueToCheck].Text);
                        }
                        else if (ratingTableXml.VoltageModeTexts.VoltageTexts[(RatingTable.VoltageMode)(byte)(ratingOption.RatingOptions & 1)].VoltageTexts.Keys.Contains(StdDrvLanguage.Undefined))
                        {
                            newInfo.DutyString += string.Format(" ({0})", ratingTableXml.VoltageModeTexts.VoltageTexts[(RatingTable.VoltageMode)(byte)(ratingOption.RatingOptions & 1)].VoltageTexts[StdDrvLanguage.Undefined].Text);
                        }
                        else
                        {
                            newInfo.DutyString += string.Format(" ({0})", ratingTableXml.VoltageModeTexts.VoltageTexts[(RatingTable.VoltageMode)(byte)(ratingOption.RatingOptions & 1)].VoltageTexts.Values[0].Text);
                        }
                    }

                    // Bit 0 set picks the high-voltage summary; clear picks the low-voltage one.
                    newInfo.RatingString = ((ratingOption.RatingOptions & 1) > 0) ? highVoltage : lowVoltage;

                    eachOption.Add(newInfo);
                }

            }

            return new ResponseMessage<List<IDpiRatingInfo>>(eachOption, DateTime.UtcNow);
        }


        /// <summary>
        /// Summarizes every option whose bit 0 matches the voltage mode: the first match's voltage,
        /// then two spaces, the current and the duty abbreviation for each match. Example: 480 V
        /// options of 10 HD and 12 LD give "480V  10 (HD)  12 (LD)". No match gives an empty
        /// string.
        /// </summary>
        private string BuildRatingString(RatingTable.RatingInfoSet ratingInfoSet, RatingTable.VoltageMode voltageMode)
        {
            string returnString = string.Empty;

            foreach (RatingTable.RatingOption option in ratingInfoSet.RatingOptions.Values)
            {
                if ((byte)(option.RatingOptions & 1) == (byte)voltageMode)
                {
                    if (string.IsNullOrEmpty(returnString))
                    {
                        returnString = option.RatingVoltage + "V";
                    }

                    returnString += string.Format("  {0} {1}", option.RatingCurrent, GetDutyAbbreviation(option));
                }
            }

            return returnString;
        }

        private string GetDutyAbbreviation(RatingTable.RatingOption option)
        {
            string returnValue = "(Unk)";
            // The duty mode is read from the bits above bit 0, the same way GetPortRatings reads
            // it.
            RatingTable.DutyMode mode = (RatingTable.DutyMode)(byte)(option.RatingOptions >> 1);

            switch (mode)
            {
                case RatingTable.DutyMode.HeavyDuty:
                    returnValue = "(HD)";
                    break;
                case RatingTable.DutyMode.LightDuty:
                    returnValue = "(LD)";
                    break;
                case RatingTable.DutyMode.NormalDuty:
                    returnValue = "(ND)";
                    break;
                // Any other duty mode keeps "(Unk)".
                default:
                    break;
            }

            return returnValue;
        }

        public string ExtraChangesMessage { get { return string.Empty; } }
    }

    #region IDpiPortInfo
    /// <summary>
    /// One port's part in a port change, as built by DpiNode's load and by DpiExchangePeripheral.
    /// The load uses Port -1 for a removed port and OriginalPort -1 for a port with no earlier
    /// module.
    /// </summary>
    internal class DpiPortInfo
    {
        public int Port;
        public ElnoVan.ValuePair<DpiId,DpiSiId> ID;

        public DpiPortLocked PortLocked;

        public int OriginalPort;
        public bool CopyDataFromOriginal;

        public string Description;

        public ushort DriverCode;

        public SortedList<int, PeripheralPorts.DriverInfo> AvailablePorts;

        public int OwnerPort;

        public int PreferredDefaultPort;

        /// <summary>
        /// Copies every field. AvailablePorts is a reference, so the clone and the original share
        /// that list.
        /// </summary>
        public DpiPortInfo Clone()
        {
            return new DpiPortInfo
            {
                Port = Port,
                ID = ID,
                PortLocked = PortLocked,
                OriginalPort = OriginalPort,
                CopyDataFromOriginal = CopyDataFromOriginal,
                Description = Description,
                DriverCode = DriverCode,
                AvailablePorts = AvailablePorts,
                OwnerPort = OwnerPort,
                PreferredDefaultPort = PreferredDefaultPort,
            };
        }
    }
    #endregion IDpiPortInfo

    /// <summary>
    /// Plain holder for one rating row built by DpiExchangePeripheral.GetPortRatings.
    /// </summary>
    class DpiRatingOptionInfo : IDpiRatingInfo
    {
        public string RatingString { get; set;}
        public string DutyString { get; set; }
        public string SpecialOptionString { get; set; }

        public string RatingText { get; set; }
        public string CatalogText { get; set; }

        public uint RatingCode { get; set; }
        public byte RatingOptions { get; set; }

        public DpiRatingOptionInfo()
        {
        }
    }

    /// <summary>
    /// Pair of values with private setters, compared by content. The parameterless constructor sets
    /// both to zero.
    /// </summary>
    public class StatusFeedback
    {
        public uint Status { get; private set; }
        public uint Feedback { get; private set; }

        public StatusFeedback(uint status, uint feedback)
        {
            Status = status;
            Feedback = feedback;
        }
        public StatusFeedback()
        {
            Status = 0; Feedback = 0;
        }

        public override int GetHashCode()
        {
            // The hash is built from both fields, consistent with Equals.
            return ElnoVan.IntHashAlgorithm.GetHashCode(new object[] { Status, Feedback });
        }
        public override bool Equals(object obj)
        {
            // null, or any object that is not a StatusFeedback, is unequal.
            StatusFeedback that = obj as StatusFeedback;

            // verify if obj is null
            if (object.ReferenceEquals(that, null))
                return false;


            return this.Status == that.Status && this.Feedback == that.Feedback;

        }

    }

    /// <summary>
    /// Parsed node definition, built once for each DpiNode in Initialize.
    /// </summary>
    class DpiNodeXml
    {
        #region XML_Strings

        // Parent Node
        internal const string IdString = "ID";
        internal const string PrimaryModulesString = "PrimaryModules";
        internal const string AddPeripheralString = "AddPeripheral";

        internal delegate bool TryParseDel<TData>(string str, out TData parsed);

        // Child Nodes
        internal const string ModuleIdentitySetString = "ModuleIdentitySet";
        internal const string ModuleIdentityString = "ModuleIdentity";
        internal const string IdentitySetString = "IdentitySet";
        internal const string PortString = "Port";
        internal const string MinMaxString = "MinMax";
        internal const string MinString = "Min";
        internal const string MaxString = "Max";
        internal const string BrandString = "Brand";
        internal const string FamilyCodeString = "FamilyCode";
        internal const string CustomCodeString = "CustomCode";
        internal const string ConfigCodeString = "ConfigCode";
        internal const string VersionString = "Version";
        internal const string StringsString = "Strings";
        internal const string StringString = "String";
        internal const string ForString = "For";
        internal const string TextString = "Text";
        internal const string LcidString = "LCID";
        internal const string ModulesByFamilyString = "ModulesByFamily";
        internal const string ModulesByConfigString = "ModulesByConfig";
        internal const string PeripheralIdentitySetString = "PeripheralIdentitySet";
        internal const string CatalogOrganizationSetString = "CatalogOrganizationSet";

        #endregion XML_Strings

        #region Helpers

        /// <summary>
        /// Accepts hex with a 0x or 0X prefix, or plain decimal, using the invariant culture.
        /// Example: "0x1F" and "31" both give 31. A null string throws.
        /// </summary>
        public static bool TryParseUInt(string strValue, out uint nValue)
        {
            if (strValue.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
                return uint.TryParse(strValue.Substring(2), System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture, out nValue);

            return uint.TryParse(strValue, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out nValue);
        }

        #endregion Helpers

        public RaStdDrvBrandCode Brand { get; private set; }

        /// <summary>
        /// Module identity sets keyed by IdName. The PrimaryModules element names one of them.
        /// </summary>
        Dictionary<string, ModuleIdRangeSet> m_moduleSets = new Dictionary<string, ModuleIdRangeSet>();
        ModuleIdRangeSet m_modulesByFamily;
        ModuleIdRangeSet m_modulesByConfig;
		internal ModuleIdRangeSet ModulesByFamily { get { return m_modulesByFamily; } }
		internal ModuleIdRangeSet ModulesByConfig {  get { return m_modulesByConfig; } }
        ModuleIdRangeSet m_PrimayModules;
        internal ModuleIdRangeSet PrimaryModules {  get { return m_PrimayModules; }  }

        /// <summary>
        /// Peripheral groups keyed by IdName; a later set with the same name replaces the earlier
        /// one.
        /// </summary>
        Dictionary<string, ModuleIdRangeSet> m_peripheralSets = new Dictionary<string, ModuleIdRangeSet>();
        internal Dictionary<string, ModuleIdRangeSet> PeripheralSets {  get { return m_peripheralSets; } }

        /// <summary>
        /// Returns the first direct child with exactly this name, or null.
        /// </summary>
        internal static System.Xml.XmlNode GetChildNode(System.Xml.XmlNode node, string childName)
        {
            foreach (System.Xml.XmlNode child in node.ChildNodes)
            {
                if (child.Name == childName)
                    return child;
            }
            return null;
        }

        public DpiNodeXml(System.Xml.XmlNode xmlData )
        {
            // Brand defaults to DontCareBrand. Sets parsed before the Brand element get that
            // default brand, which is what the warnings below report.
            Brand = RaStdDrvBrandCode.DontCareBrand;
            bool brandDone = false;
            LocalizedStrings stringSet = new LocalizedStrings(xmlData);
            string identitySetString = null;
            // Walks the direct children in document order.
            foreach ( System.Xml.XmlNode node in xmlData )
            {
                switch ( node.Name )
                {
					case BrandString:
						{
                            uint brandValue;
                            if (!TryParseUInt(node.InnerText, out brandValue))
                            {
                                if (logger.IsWarnEnabled)
                                    logger.Warn("Invalid Brand: " + node.OuterXml);
                                break;
                            }
                            // The parsed value is cut to 16 bits, so 0x10001 becomes 1.
                            Brand = (RaStdDrvBrandCode)(UInt16)brandValue;
                            brandDone = true;
                            break;
						}
                    case PrimaryModulesString:
                        {
                            // Only the first PrimaryModules element counts. Its IdentitySet
                            // attribute is resolved after the loop, so it may name a set defined
                            // later in the file.
                            if (identitySetString != null)
                            {
                                if (logger.IsWarnEnabled)
                                    logger.Warn("More than one PrimaryModule info");
                                break;
                            }
                            System.Xml.XmlAttribute differences = node.Attributes[IdentitySetString];
                            if (differences == null)
                            {
                                if(logger.IsWarnEnabled)
                                    logger.Warn("No Identity set Number for PrimaryModules");
                                break;
                            }
                            identitySetString = differences.Value;
                            break;
                        }
                    case ModuleIdentitySetString:
                        {
                            if (!brandDone)
                            {
                                if (logger.IsWarnEnabled)
                                    logger.Warn("Identity Set being made before brand is determined.");
                            }
                            ModuleIdRangeSet thisSet = ModuleIdRangeSet.GetRangeSet(node, ModuleIdentitySetString, stringSet, Brand);
                            if (thisSet == null)
                                break;
                            // A later set with the same IdName replaces an earlier one.
                            m_moduleSets[thisSet.IdName] = thisSet;
                            break;
                        }
                    case ModulesByFamilyString:
                        {
							if (!brandDone)
							{
								if (logger.IsWarnEnabled)
									logger.Warn("Family Code IDs being made before brand is determined.");
							}
                            // The first ModulesByFamily element wins; ModulesByConfig below works
                            // the same way.
                            if (m_modulesByFamily != null)
                            {
                                if (logger.IsWarnEnabled)
                                    logger.Warn("More than one ModulesByFamily info");
                                break;
                            }
                            // Parsed with the ModuleIdentitySet element name, the same name used
                            // for module identity sets.
                            m_modulesByFamily = ModuleIdRangeSet.GetRangeSet(node, ModuleIdentitySetString, stringSet, Brand);
                            break;
                        }
                    case ModulesByConfigString:
                        {
							if (!brandDone)
							{
								if (logger.IsWarnEnabled)
									logger.Warn("Config Code IDs being made before brand is determined.");
							}
                            if (m_modulesByConfig != null)
                            {
                                if (logger.IsWarnEnabled)
                                    logger.Warn("More than one ModulesByConfig info");
                                break;
                            }
                            m_modulesByConfig = ModuleIdRangeSet.GetRangeSet(node, ModuleIdentitySetString, stringSet, Brand);
                            break;
                        }
                    case PeripheralIdentitySetString:
                        {
							if (!brandDone)
							{
								if (logger.IsWarnEnabled)
									logger.Warn("Identity Set being made before brand is determined.");
							}
							ModuleIdRangeSet thisSet = ModuleIdRangeSet.GetRangeSet(node, PeripheralIdentitySetString, stringSet, Brand);
                            if (thisSet == null)
                                break;
                            m_peripheralSets[thisSet.IdName] = thisSet;
                            break;
                        }
                    case CatalogOrganizationSetString:
                        {
                            // Each top-level CatalogOrganizationSet becomes a tree: its own range
                            // set, if any, plus nested sets parsed recursively with their owner
                            // set recorded.
                            CatalogOrganizationSet catalogSet = new CatalogOrganizationSet();
                            ModuleIdRangeSet rangeSet = ModuleIdRangeSet.GetRangeSet(node, CatalogOrganizationSetString, stringSet, Brand);
                            if (rangeSet != null)
                                catalogSet.RangeSet = rangeSet;
                            List<CatalogOrganizationSet> children = ParseCatalogOrgSet(node, catalogSet, stringSet);
                            if (children.Count > 0)
                                catalogSet.Children = children;
                            m_CatalogOrgSets.Add(catalogSet);
                            break;
                        }
                    default:
                        {
                            break;
                        }	
                }
            }

            if (identitySetString == null)
            {
                if (logger.IsWarnEnabled)
                    logger.Warn("No Identity set specified in XML file");
                identitySetString = string.Empty;
            }

            // The primary set must match a parsed module set by name. Without a match, or without
            // the attribute, an empty set is used and no id counts as primary.
            if (!m_moduleSets.TryGetValue(identitySetString, out m_PrimayModules))
            {
                if (logger.IsWarnEnabled)
                    logger.Warn("No Modules found for Primary Modules");
                m_PrimayModules = new ModuleIdRangeSet();
            }

            // Missing family or config sections also become empty sets, so the properties never
            // return null.
            if (m_modulesByFamily == null)
            {
                if (logger.IsWarnEnabled)
                    logger.Warn("No Modules by Family information found");
                m_modulesByFamily = new ModuleIdRangeSet();
            }

            if (m_modulesByConfig == null)
            {
                if (logger.IsWarnEnabled)
                    logger.Warn("No Modules by Config information found");
                m_modulesByConfig = new ModuleIdRangeSet();
            }

            if (m_peripheralSets.Count == 0)
            {
                if (logger.IsWarnEnabled)
                    logger.Warn("No peripheral Modules found");
            }
        }

        /// <summary>
        /// Recurses one level for each nested CatalogOrganizationSet element, and each child
        /// records its parent as Owner.
        /// </summary>
        private List<CatalogOrganizationSet> ParseCatalogOrgSet(System.Xml.XmlNode xmlData, CatalogOrganizationSet parent, LocalizedStrings textString)
        {
            List<CatalogOrganizationSet> sets = new List<CatalogOrganizationSet>();
            foreach (System.Xml.XmlNode node in xmlData)
            {
                if (node.Name == CatalogOrganizationSetString)
                {
                    CatalogOrganizationSet childSet = new CatalogOrganizationSet();
                    childSet.Owner = parent;
                    ModuleIdRangeSet rangeSet = ModuleIdRangeSet.GetRangeSet(node, CatalogOrganizationSetString, textString, Brand);
                    if (rangeSet != null)
                        childSet.RangeSet = rangeSet;
                    List<CatalogOrganizationSet> children = ParseCatalogOrgSet(node, childSet, textString);
                    if (children.Count > 0)
                        childSet.Children = children;
                    sets.Add(childSet);
                }
            }
            return sets;
        }

        internal static log4net.ILog logger = log4net.LogManager.GetLogger(typeof(DpiNodeXml));

        /// <summary>
        /// Tests only the family code against each primary range.
        /// </summary>
        public bool CanBePrimaryModule(uint familyCode)
        {
            foreach (ModuleIdRange range in m_PrimayModules.Ranges)
			{
				if (range.FamilyCode.IsInRange(familyCode))
					return true;
			}

			return false;
        }

		/// <summary>
		/// The family and config codes must both fall within the same range.
		/// </summary>
		public bool CanBePrimaryModule(uint familyCode, uint configCode)
		{
			foreach (ModuleIdRange range in m_PrimayModules.Ranges)
			{
                if (range.FamilyCode.IsInRange(familyCode) && range.ConfigCode.IsInRange(configCode))
                    return true;
			}

			return false;
		}

        /// <summary>
        /// Returns the group name of the first peripheral set with a matching range. Which set
        /// comes first follows the dictionary's enumeration order.
        /// </summary>
        internal bool CanBePeripheralModule(uint familyCode, out string groupNameFoundIn)
        {
            groupNameFoundIn = string.Empty;
            foreach (ModuleIdRangeSet set in m_peripheralSets.Values)
            {
                foreach ( ModuleIdRange range in set.Ranges)
                {
                    if (range.FamilyCode.IsInRange(familyCode))
                    {
                        groupNameFoundIn = set.GroupName;
                        return true;
                    }
                }
            }

            return false;
        }

        internal bool CanBePeripheralModule(uint familyCode, uint configCode, out string groupNameFoundIn)
        {
            groupNameFoundIn = string.Empty;
            foreach (ModuleIdRangeSet set in m_peripheralSets.Values)
            {
                foreach (ModuleIdRange range in set.Ranges)
                {
                    if (range.FamilyCode.IsInRange(familyCode) && range.ConfigCode.IsInRange(configCode))
                    {
                        groupNameFoundIn = set.GroupName;
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// The first top-level catalog set that classifies the id wins. When none does, the list
        /// stays null.
        /// </summary>
        internal bool Try_GetCatalogClassification(DpiId id, out string[] classificationList)
        {
            classificationList = null;
            foreach (var catOrgSet in m_CatalogOrgSets)
            {
                if (catOrgSet.Try_GetCatalogClassification(id, out classificationList))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Field initializers run before the constructor body, so the constructor can add to this
        /// list even though it is declared last.
        /// </summary>
        private List<CatalogOrganizationSet> m_CatalogOrgSets = new List<CatalogOrganizationSet>();
    }
}
