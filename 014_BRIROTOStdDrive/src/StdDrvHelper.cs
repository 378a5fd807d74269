/*
 * Defines the enums for drive brands, enumeration kinds, id types, connection options, processor
 * types, control bar button types and control bar languages, along with StdDrvHelper. When
 * StdDrvHelper is first initialized, it builds two maps between languages and the neutral LCIDs in
 * their NeutralCulture attributes, and its LCID lookups read those maps. It also reads LCID-keyed
 * text sets from XML, parses decimal or 0x-prefixed hex numbers, and gives each language's display
 * name from resources.
 */
#region 

using System;
using System.Collections.Generic;
using System.Xml;
using log4net;
using ElnoVan;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using System.Globalization;

#endregion

namespace BRIROTO.StdDrive
{
    #region -- Enums --

    /// <summary>
    /// Brand codes as 16-bit values. The control bar header check compares only the low byte of a
    /// drive's brand code.
    /// </summary>
    public enum RaStdDrvBrandCode : ushort
    {
        AB = 1,
        Reliance = 2,
        VTAC = 3,
        OEMAX = 4,
        SprecherAndSchuh = 5,
        // Other names callers use: no brand asked for, and the maker's own brand.
        DontCareBrand = 0,
        Fenlevio = AB,
        // No brand read yet.
        Invalid = 0xFFFF
    }

    public enum RaStandardDriveEnumType : uint
    {
        Undefined = 0,
        DPI = 1,
        DSI = 2,
        SCANport = 3
    }

    /// <summary>
    /// Real and Virtual are separate bits and Dual is both of them: 1 | 2 = 3. The aliases reuse
    /// these three values.
    /// </summary>
    [Flags]
    public enum DpiIdType : uint
    {
        Unspecified = 0,
        Real = 1,
        Virtual = 2,
        Dual = 3,
        // Other names callers use.
        None = Unspecified,
        Full = Real,
        Primary = Real,
        SiCompatible = Virtual,
        Both = Dual,
        Any = Dual
    }

    /// <summary>
    /// Options combine as bit flags; for example, Piecemeal | SupportsHostSideComm is 0x5.
    /// </summary>
    [Flags]
    public enum StdDrvConnectionOptions : uint
    {
        Piecemeal = 0x00000001,
        // None is no option; any and SupportsHostSideComm take the next free bits, assigned here.
        None = 0,
        any = 0x00000002,
        SupportsHostSideComm = 0x00000004
    }

    /// <summary>
    /// Several names share one value here. Converting such a value to text through Enum gives only
    /// one of its names, and which one isn't fixed.
    /// </summary>
    public enum RaStdDrvProcessorTypes : byte
    {
        Gx2_1203 = 108,
        SCANportPeripheral = 127,
        RS1_160 = 135,
        MileDexDpi = 139,
        RelianceElectricDpi = 143,
        MileDexDsi = 150,
        RelianceElectricDsi = 151,
        FenlevioSamsungDsi = 153,
        FenlevioSamsungAutomationDpi = 157,
        SprecherShuhDpi = 158,
        // The UnknownNNN names are the types of that number; the model names take the next free values, assigned here.
        Unknown108 = Gx2_1203, Unknown127 = SCANportPeripheral, Unknown135 = RS1_160, Unknown153 = FenlevioSamsungDsi,
        C24 = 159, L30E = 160, AT3 = 161, AT10 = 162, T60HP = 163, L20HP = 164
    }

    /// <summary>
    /// The value is the type byte read at the start of each control bar button record.
    /// </summary>
    public enum StdDrvControlBarButtonType : byte
    {
        Standard = 0,
        Separator = 1,
        Latching = 2,
        // Other names the control bars use.
        PressbutttonCommand = Standard,
        TogglebuttonCommand = Latching,
        // Other names 077 reads.
        Button = Standard,
        ToggleButton = Latching
    }

    /// <summary>
    /// Values are the language byte in control bar file names and headers; Deutsch = 4, for
    /// example, makes file names start with 04. NextAvailable_Invalid and its aliases carry no
    /// NeutralCulture attribute, so they have no LCID.
    /// </summary>
    public enum StdDrvLanguage : byte
    {
        [NeutralCulture(0x0009)]
        English = 0,
        [NeutralCulture(0x000C)]
        Français = 1,
        [NeutralCulture(0x000A)]
        Español = 2,
        [NeutralCulture(0x0010)]
        Italiano = 3,
        [NeutralCulture(0x0007)]
        Deutsch = 4,
        [NeutralCulture(0x0011)]
        日本語 = 5, // Japanese,
        [NeutralCulture(0x0016)]
        Português = 6,
        [NeutralCulture(0x0004)]
        简体中文 = 7, // Chinese Simplified,
        [NeutralCulture(0x0019)]
        Русско = 8, // Russian,
        [NeutralCulture(0x0013)]
        Nederlands = 9, // Dutch,
        [NeutralCulture(0x0012)]
        한국어 = 10, // Korean,
        [NeutralCulture(0x0015)]
        Polski = 11,
        [NeutralCulture(0x7C04)]
        繁體中文 = 12, // Chinese Traditional,
        [NeutralCulture(0x001F)]
        Türkçe = 13,
        [NeutralCulture(0x0005)]
        Čeština = 14,
        NextAvailable_Invalid = 255,
        // Other names callers use: English, and no language chosen or known.
        enUS = English,
        LanguageCode_Normal = English,
        Undefined = NextAvailable_Invalid,
        Unknown = NextAvailable_Invalid,
        Unspecified = NextAvailable_Invalid,
        NotInitialized = NextAvailable_Invalid,
        LanguageCode_NotSelected = NextAvailable_Invalid,
        DefaultValue = NextAvailable_Invalid,
        None = NextAvailable_Invalid,
        NoLanguage = NextAvailable_Invalid,
        UNKNOWN = NextAvailable_Invalid,
        Invalid = NextAvailable_Invalid,
        LAST_EL = NextAvailable_Invalid // the name 118 reads
    }

    #endregion

    public static class StdDrvHelper
    {
        private const string TextString = "Text";
        private const string LcidString = "LCID";
        private static ILog logger = LogManager.GetLogger(typeof(StdDrvHelper));

        /// <summary>
        /// Both maps are filled only by the static constructor and are only read afterwards; each
        /// is the inverse of the other.
        /// </summary>
        private static Dictionary<StdDrvLanguage, int> s_lcidForStdDrv = new Dictionary<StdDrvLanguage, int>();
        private static Dictionary<int, StdDrvLanguage> s_stdDrvForLcid = new Dictionary<int, StdDrvLanguage>();

        /// <summary>
        /// Walks every public static field of StdDrvLanguage, aliases included, and adds those with
        /// a NeutralCulture attribute to both maps. Dictionary.Add throws on a repeated key, so two
        /// attributed members with the same value or the same LCID would make type initialization
        /// fail.
        /// </summary>
        static StdDrvHelper()
        {
            foreach (System.Reflection.FieldInfo fieldInfo in typeof(StdDrvLanguage).GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static))
            {
                NeutralCultureAttribute neutralCultureAttribute = Attribute.GetCustomAttribute(fieldInfo, typeof(NeutralCultureAttribute)) as NeutralCultureAttribute;
                if (neutralCultureAttribute != null)
                {
                    StdDrvLanguage stdDrvLanguage = (StdDrvLanguage)fieldInfo.GetValue(null);
                    s_lcidForStdDrv.Add(stdDrvLanguage, neutralCultureAttribute.LCID);
                    s_stdDrvForLcid.Add(neutralCultureAttribute.LCID, stdDrvLanguage);
                }

            }

        }

        /// <summary>
        /// Collects the Text children of an XML node, keyed by their LCID attribute and kept sorted
        /// by LCID. Comments are skipped silently. Other elements, Text without an LCID and an LCID
        /// that doesn't parse are each skipped with a warning. A null node gives an empty list.
        /// </summary>
        public static SortedList<uint, string> GetStrings(XmlNode stringsNode)
        {
            SortedList<uint, string> strings = new SortedList<uint, string>();
            if (stringsNode == null)
                return strings;

            foreach (XmlNode node in stringsNode.ChildNodes)
            {
                if (node is XmlComment)
                    continue;

                if (node.Name != TextString)
                {
                    if (logger.IsWarnEnabled)
                        logger.Warn("Non-Text in string set");
                    continue;
                }

                XmlAttribute lcidAttribute = node.Attributes[LcidString];
                if (lcidAttribute == null)
                {
                    if (logger.IsWarnEnabled)
                        logger.Warn("No LCID for text XmlNode");
                    continue;
                }

                uint lcid;
                if (!TryParseUInt(lcidAttribute.Value, out lcid))
                {
                    if (logger.IsWarnEnabled)
                        logger.Warn("LCID is not a number");
                    continue;
                }

                // Uses the indexer, not Add, so a later Text with the same LCID replaces the
                // earlier one. LCID="0x409" and LCID="1033" both land on key 1033, and the last
                // one wins.
                strings[lcid] = node.InnerText;
            }

            return strings;
        }

        #region String conversion methods - ToString(this) and Parse...(string) methods
        /// <summary>
        /// Parses decimal text, or hex text after a case-insensitive 0x prefix. Null or empty text
        /// fails with result 0.
        /// </summary>
        public static bool TryParseUInt(string text, out uint result)
        {
            if (String.IsNullOrEmpty(text))
            {
                result = 0;
                return false;
            }
            // The HexNumber style doesn't accept a 0x prefix, so the prefix is cut off first: 0x1F
            // parses to 31. A bare 0x leaves an empty string, which fails.
            if (text.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
                return UInt32.TryParse(text.Substring(2), System.Globalization.NumberStyles.HexNumber, CultureInfo.InvariantCulture, out result);
            else
                return UInt32.TryParse(text, System.Globalization.NumberStyles.Integer, CultureInfo.InvariantCulture, out result);
        }

        #region Enum converters
        /// <summary>The language names by language, as ToLocalString gives them (the name 099 reads).</summary>
        public static readonly LanguageDisplayNames Language_Display = new LanguageDisplayNames();

        /// <summary>
        /// Returns the resource display name for each language. Aliases share their member's value,
        /// so enUS gives the English name; NextAvailable_Invalid, its aliases and any unlisted byte
        /// give null.
        /// </summary>
        public static string ToLocalString(this StdDrvLanguage language)
        {
            switch (language)
            {
                case StdDrvLanguage.English: return Properties.Resources.Lang_English;
                case StdDrvLanguage.Français: return Properties.Resources.Lang_French;
                case StdDrvLanguage.Español: return Properties.Resources.Lang_Spanish;
                case StdDrvLanguage.Italiano: return Properties.Resources.Lang_Italian;
                case StdDrvLanguage.Deutsch: return Properties.Resources.Lang_German;
                case StdDrvLanguage.日本語: return Properties.Resources.Lang_Japanese;
                case StdDrvLanguage.Português: return Properties.Resources.Lang_Portuguese;
                case StdDrvLanguage.简体中文: return Properties.Resources.Lang_Chinese;
                case StdDrvLanguage.Русско: return Properties.Resources.Lang_Russian;
                case StdDrvLanguage.Nederlands: return Properties.Resources.Lang_Dutch;
                case StdDrvLanguage.한국어: return Properties.Resources.Lang_Korean;
                case StdDrvLanguage.Polski: return Properties.Resources.Lang_Polish;
                case StdDrvLanguage.繁體中文: return Properties.Resources.Lang_ChineseTraditional;
                case StdDrvLanguage.Türkçe: return Properties.Resources.Lang_Turkish;
                case StdDrvLanguage.Čeština: return Properties.Resources.Lang_Czech;
                case StdDrvLanguage.NextAvailable_Invalid: //fall through
                default: return null;
            }
        }
        #endregion

        #endregion

        #region - LanguageCode methods - 

        /// <summary>
        /// Finds the LCID from the member's NeutralCulture attribute; returns false for values
        /// without one, such as NextAvailable_Invalid.
        /// </summary>
        public static bool TryGetLcidForLang(StdDrvLanguage language, out int lcid)
        {
            return s_lcidForStdDrv.TryGetValue(language, out lcid);
        }

        /// <summary>
        /// The LCID is first reduced to its neutral form through CultureHelper.GetNeutralLcid,
        /// because the map keys are the neutral LCIDs from the attributes; a specific culture can
        /// then find its language.
        /// </summary>
        public static bool TryGetLanguageForLcid(int lcid, out StdDrvLanguage language)
        {
            lcid = CultureHelper.GetNeutralLcid(lcid);
            return s_stdDrvForLcid.TryGetValue(lcid, out language);
        }

        #endregion
    }

}
