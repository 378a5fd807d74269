/*
 * Parses one XML configuration node into DSI device lookup data: the brand, hidden family/config
 * pairs, module ID ranges per driver code, modules by config, accessory modules, catalog string
 * IDs and text strings. All parsing happens in the constructor, which walks the direct children
 * once in document order. The Brand element should come before the range-set elements, because
 * ModuleIdRangeSet.GetRangeSet receives whatever brand is set at that moment. After that, the
 * accessors only read this state, and IsDeviceHidden and Try_GetCatalogClassification answer
 * queries from it.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using log4net;
using ElnoVan;
using BRIROTO.StdDrive.DSI.HostInfo;

namespace BRIROTO.StdDrive.DSI
{
    internal class DsiXmlLimiting
    {
        internal const string IdString = "ID";
        internal const string DriverCodesToIdentitiesString = "DriverCodesToIdentities";
        internal const string ModuleIdentityString = "ModuleIdentity";
        internal const string MinMaxString = "MinMax";
        internal const string MinString = "Min";
        internal const string MaxString = "Max";
        internal const string FamilyCodeString = "FamilyCode";
        internal const string ConfigCodeString = "ConfigCode";
        internal const string DriverCodeString = "DriverCode";
        internal const string StringsString = "Strings";
        internal const string StringString = "String";
        internal const string TextString = "Text";
        internal const string LcidString = "LCID";
        internal const string CodeString = "Code";
        internal const string ModulesByConfigString = "ModulesByConfig";
        internal const string AccessoryModuesString = "AccessoryModules";

        internal const string BrandString = "Brand";

        internal const string HiddenDeviceString = "HiddenDevice";

        internal const string CatalogStringsString = "CatalogStrings";

        /// <summary>
        /// Both range sets are set only in the constructor and are replaced by empty sets if no
        /// usable node was found, so after construction they are never null.
        /// </summary>
        private ModuleIdRangeSet m_modulesByConfig;
        private ModuleIdRangeSet m_accessoryModules;

        private TextStrings m_textStrings;

        /// <summary>
        /// Null unless a CatalogStrings element was present; Try_GetCatalogClassification returns
        /// false in that case.
        /// </summary>
        private string[] m_catalogStringIds;

        internal ModuleIdRangeSet ModulesByConfig
        {
            get { return m_modulesByConfig; }
        }

        internal ModuleIdRangeSet AccessoryModules
        {
            get { return m_accessoryModules; }
        }

        internal RaStdDrvBrandCode Brand { get; private set; }

        private readonly Dictionary<DsiDriverCode, ModuleIdRangeSet> m_driverCodeToPossibleId = new Dictionary<DsiDriverCode, ModuleIdRangeSet>();
        /// <summary>
        /// Keys are built as familyCode + (configCode &lt;&lt; 8), the same way IsDeviceHidden
        /// builds them.
        /// </summary>
        private readonly HashSet<ushort> m_hiddenDevices = new HashSet<ushort>();

        internal Dictionary<DsiDriverCode, ModuleIdRangeSet> DriverCodeToIdRange
        {
            get { return m_driverCodeToPossibleId; }
        }

        public TextStrings TextStrings
        {
            get { return m_textStrings; }
        }

        private static readonly ILog logger = LogManager.GetLogger(typeof (DsiXmlLimiting));


        public DsiXmlLimiting(XmlNode xmlData)
        {
            // Text strings are built from the same node before the loop, so catalog IDs can later
            // be looked up in them.
            m_textStrings = new TextStrings(xmlData);
            // Until a valid Brand element is read, the brand stays Invalid, and the range sets
            // built meanwhile receive Invalid.
            Brand = RaStdDrvBrandCode.Invalid;
            bool brandSet = false;
            foreach (XmlNode childNode in xmlData)
            {
                switch (childNode.Name)
                {
                    case BrandString:
                        int brandInt;
                        // An unparsable brand is logged and skipped, so brandSet stays false and
                        // later range sets log a warning.
                        if (!Math2.TryParseInteger(childNode.InnerText, out brandInt))
                        {
                            if (logger.IsWarnEnabled)
                            {
                                logger.Warn("Invalid Brand: " + childNode.OuterXml);
                            }
                            break;
                        }
                        Brand = (RaStdDrvBrandCode) (ushort) brandInt;
                        brandSet = true;
                        break;
                    case HiddenDeviceString:
                        byte familyCode;
                        byte configCode;
                        // Both attributes must be present. A value that does not parse as a byte
                        // skips the entry silently.
                        if(!Math2.TryParseInteger(childNode.Attributes[FamilyCodeString].Value, out familyCode) ||
                            !Math2.TryParseInteger(childNode.Attributes[ConfigCodeString].Value, out configCode))
                        {
                            break;
                        }
                        // Example: family code 5 and config code 2 give 5 + (2 << 8) = 517.
                        m_hiddenDevices.Add((ushort) (familyCode + (configCode << 8)));
                        break;
                    case DriverCodesToIdentitiesString:
                        if (!brandSet)
                        {
                             if (logger.IsWarnEnabled)
                            {
                                logger.Warn("Identity Set being made before brand is determined.");
                             }
                       }
                        foreach (XmlNode identitiesNode in childNode.ChildNodes)
                        {
                            if (identitiesNode.Name != DriverCodeString)
                            {
                                continue;
                            }
                            // UInt32.Parse throws on a missing or non-numeric Code, which aborts
                            // the whole constructor.
                            DsiDriverCode driverCode = (DsiDriverCode) UInt32.Parse(identitiesNode.Attributes[CodeString].Value);
                            var idRange = ModuleIdRangeSet.GetRangeSet(identitiesNode, Brand);
                            if (null != idRange)
                            {
                                // A later DriverCode with the same code replaces the earlier
                                // range; a null range set is left out.
                                m_driverCodeToPossibleId[driverCode] = idRange;
                            }
                        }
                        break;
                    case ModulesByConfigString:
                        if (!brandSet)
                        {
                             if (logger.IsWarnEnabled)
                            {
                                logger.Warn("Config Code IDs being made before brand is determined.");
                             }
                       }
                        // Only the first usable ModulesByConfig is kept; later ones are logged and
                        // ignored.
                        if (null != m_modulesByConfig)
                        {
                            if (logger.IsWarnEnabled)
                            {
                                logger.Warn("More than one ModulesByConfig info");
                            }
                            break;
                        }
                        m_modulesByConfig = ModuleIdRangeSet.GetRangeSet(childNode, Brand);
                        break;
                    case AccessoryModuesString:
                        if (!brandSet)
                        {
                             if (logger.IsWarnEnabled)
                            {
                                logger.Warn("Accessory IDs being made before brand is determined.");
                            }
                       }
                       // Only the first usable AccessoryModules is kept; later ones are logged and
                       // ignored.
                       if (null != m_accessoryModules)
                        {
                            if( logger.IsWarnEnabled)
                            {
                                logger.Warn("More than one AccessoryModues info");
                                 
                            }
                            break;
                        }
                        m_accessoryModules = ModuleIdRangeSet.GetRangeSet(childNode, Brand);
                        break;
                    case CatalogStringsString:
                        string temp = childNode.InnerText;
                        // The text is split on commas with empty entries dropped, so "a,,b" gives
                        // two IDs; a later CatalogStrings element replaces the list.
                        m_catalogStringIds = temp.Split(new[] {','}, StringSplitOptions.RemoveEmptyEntries);
                        break;
                }
            }
            // A missing section is replaced with an empty range set, so callers need no null
            // checks.
            if (null == m_modulesByConfig)
            {
                if (logger.IsWarnEnabled)
                {
                    logger.Warn("No Modules by Config information found");
                }
                m_modulesByConfig = new ModuleIdRangeSet();
            }
            if (null == m_accessoryModules)
            {
                if (logger.IsWarnEnabled)
                {
                    logger.Warn("No Accessory Modules information found");
                }
                m_accessoryModules = new ModuleIdRangeSet();
            }
        }

        /// <summary>
        /// Searches only the direct children and returns the first one whose name matches exactly,
        /// or null if there is none.
        /// </summary>
        internal static XmlNode GetChildNode(XmlNode node, string childName)
        {
           foreach( XmlNode childNode in  node.ChildNodes)
            {
                if( childNode.Name == childName)
                {
                    return childNode;
                }

            }
           return null;
        }

        internal delegate bool TryParseDel<TData>(string str, out TData parsed);

        internal bool IsDeviceHidden(DsiId id)
        {
            // The key must be built exactly as in the constructor's HiddenDevice case, or hidden
            // devices will not match.
            ushort idAsKey = (ushort) ((byte) id.FamilyCode + ((byte) id.ConfigCode << 8));
            return m_hiddenDevices.Contains(idAsKey);
        }

        /// <summary>
        /// All or nothing: if any catalog ID has no text, the method returns false and
        /// classificationList stays null; the list keeps the order of the IDs.
        /// </summary>
        internal bool Try_GetCatalogClassification(out string[] classificationList)
        {
            classificationList = null;
            if (m_catalogStringIds.IsNotNull())
            {
                string value;
                var list = new List<string>();
                foreach (var id in m_catalogStringIds)
                {
                    if (!m_textStrings.GetText(id, out value))
                    {
                        return false;
                    }
                    list.Add(value);
                }
                classificationList = list.ToArray();
                return true;
            }
            return false;
        }
    }
}
