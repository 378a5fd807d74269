/*
 * Identifies a DPI standard drive by brand, family, custom code, config code, custom revision and
 * normal version, and walks a catalog tree of IDatabaseSearcher levels keyed by
 * ModuleCatalogIdPart to find databases for such IDs. The tree descends from a root through T=3,
 * S=DPI, then B, F, C, G, R, M and m levels, with optional H/h host entries under each minor
 * level. The TryGet methods look up child keys one level at a time, while the GetAll methods list
 * children whose header char and number range fit that level. CreateId and GetAllIdParts convert
 * between an ID and its parts, packing two-part versions as major<<8|minor, and AssembleHostLevel
 * and TryParseHostId pack and unpack a whole host ID into two numbers. GetDatabasesInConfig
 * combines these walks to pair standalone and host-side databases per revision.
 */
using System;
using System.Collections.Generic;

using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using ElnoVan;
using log4net;

namespace BRIROTO.StdDrive
{
    /// <summary>
    /// A DPI drive ID whose base version is chosen by GetVersion; NormalVersion and CustomVersion
    /// keep both versions so that ID parts and host numbers can encode them separately.
    /// </summary>
    [Serializable]
    public class DpiId : RaStdDriveId
    {
        /// <summary>
        /// Header char of the custom revision part, used both in ID parts and as the key of the R
        /// level in the catalog tree, where the revision is packed as major&lt;&lt;8|minor.
        /// </summary>
        public const char CustomRevisionChar = 'R';

        /// <summary>
        /// A zero custom code hands the normal version to the base; any other custom code hands
        /// over the custom version. E.g. normal 3.1 and custom 1.0 give 3.1 when customCode is 0
        /// and 1.0 when customCode is 5.
        /// </summary>
        private static Version GetVersion(Version normalVersion, Version customVersion, uint customCode)
        {
            if (customCode == 0)
            {
                return normalVersion;
            }
            else
            {
                return customVersion;
            }
        }

        /// <summary>
        /// The M/m version, kept apart from the base version, which equals it only when the custom
        /// code is zero.
        /// </summary>
        public Version NormalVersion { get; private set; }
        /// <summary>
        /// The R-level revision; stored even when the custom code is zero, because GetAllIdParts
        /// and AssembleHostLevel encode it in every case.
        /// </summary>
        public Version CustomVersion { get; private set; }

        /// <summary>
        /// Argument order is familyCode, configCode, customCode, while ID parts and host numbers
        /// list custom before config; callers here pass by position, so swapping the two yields a
        /// different ID.
        /// </summary>
        public DpiId(Version normalVersion, RaStdDrvBrandCode brandCode, uint familyCode, uint configCode, uint customCode, Version customVersion)
            : base(RaStandardDriveEnumType.DPI, GetVersion(normalVersion, customVersion, customCode), brandCode, familyCode, configCode, customCode)
        {
            NormalVersion = normalVersion;
            CustomVersion = customVersion;
        }

        /// <summary>
        /// Builds a DPI ID with Math2.Version0, brand code 1 and zero codes; NormalVersion and
        /// CustomVersion are not assigned here and stay null.
        /// </summary>
        protected DpiId()
            : base(RaStandardDriveEnumType.DPI, Math2.Version0, (RaStdDrvBrandCode)1, 0, 0)
        {
        }

        /// <summary>
        /// Expects at least nine parts in the fixed order T, S, B, F, C, G, R, M, m; parts past the
        /// ninth are ignored and the T part's number is not checked.
        /// </summary>
        public static DpiId CreateId(IList<ModuleCatalogIdPart> idParts)
        {
            if (idParts[0].HeaderChar != 'T' || idParts[1].HeaderChar != 'S' ||
                idParts[2].HeaderChar != 'B' || idParts[3].HeaderChar != 'F' ||
                idParts[4].HeaderChar != 'C' || idParts[5].HeaderChar != 'G' ||
                idParts[6].HeaderChar != CustomRevisionChar || idParts[7].HeaderChar != 'M' ||
                idParts[8].HeaderChar != 'm')
            {
                throw new ArgumentException("Invalid parts");
            }

            // The S number must be the DPI drive type, so IDs of other drive types with the same
            // layout are rejected.
            if (idParts[1].Number != (uint)RaStandardDriveEnumType.DPI)
            {
                throw new ArgumentException("Not DPI ID");
            }
            // Config comes from index 5 (G) and custom from index 4 (C) to match the constructor
            // order. The R number is unpacked as high bits = major, low byte = minor, so 0x0205
            // becomes custom version 2.5; the normal version comes from M and m.
            return new DpiId(new Version((int)idParts[7].Number, (int)idParts[8].Number), (RaStdDrvBrandCode) idParts[2].Number, (uint) idParts[3].Number, (uint) idParts[5].Number,
                (uint) idParts[4].Number, new Version((int)(idParts[6].Number >> 8), (int)(idParts[6].Number & 0xff)));
        }

        /// <summary>
        /// Produces the parts in the same order CreateId reads them from index 1 on; the leading T
        /// part is not added by this method.
        /// </summary>
        protected override List<ModuleCatalogIdPart> GetAllIdParts()
        {
            List<ModuleCatalogIdPart> idParts = new List<ModuleCatalogIdPart>();
            idParts.Add(new ModuleCatalogIdPart('S', (uint) RaStandardDriveType));
            idParts.Add(new ModuleCatalogIdPart('B', (ushort) BrandCode));
            idParts.Add(new ModuleCatalogIdPart('F', FamilyCode));
            idParts.Add(new ModuleCatalogIdPart('C', CustomCode));
            idParts.Add(new ModuleCatalogIdPart('G', ConfigCode));
            // Packs the custom version as major<<8 | low byte of minor: 2.5 gives 0x0205 (517),
            // and a minor above 255 loses its high bits.
            idParts.Add(new ModuleCatalogIdPart(CustomRevisionChar, (uint) CustomVersion.Major << 8 | (byte) CustomVersion.Minor));
            idParts.Add(new ModuleCatalogIdPart('M', (uint) NormalVersion.Major));
            idParts.Add(new ModuleCatalogIdPart('m', (uint) NormalVersion.Minor));
            return idParts;
        }

        /// <summary>
        /// Succeeds only when topLevel is a root with no parent; it descends to the T=3 child and
        /// then to that child's S=DPI child, which is returned through dpiLevel.
        /// </summary>
        private static bool TryParseTopLevel(IDatabaseSearcher topLevel, out IDatabaseSearcher dpiLevel)
        {
            if (!ReferenceEquals(topLevel.ParentLevel, null))
            {
                dpiLevel = null;
                return false;
            }

            if (!topLevel.SubLevels.TryGetValue(new ModuleCatalogIdPart('T', 3), out dpiLevel))
            {
                dpiLevel = null;
                return false;
            }

            // dpiLevel serves as both input and output of this lookup; on a miss it is reset to
            // null so callers never receive the intermediate T level.
            if (!dpiLevel.SubLevels.TryGetValue(new ModuleCatalogIdPart('S', (uint)RaStandardDriveEnumType.DPI), out dpiLevel))
            {
                dpiLevel = null;
                return false;
            }

            return true;
        }

        //Brands
        public static bool TryGetBrand(IDatabaseSearcher topLevel, RaStdDrvBrandCode brand, out IDatabaseSearcher brandLevel)
        {
            // Fails with a null level when topLevel is not a root or has no DPI branch; otherwise
            // looks up the B child keyed by the brand code as a ushort.
            if (!TryParseTopLevel(topLevel, out brandLevel))
            {
                brandLevel = null;
                return false;
            }

            if (!brandLevel.SubLevels.TryGetValue(new ModuleCatalogIdPart('B', (ushort)brand), out brandLevel))
            {
                brandLevel = null;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Pairs every DPI-level child that parses as a brand with its brand code, in
        /// SubLevels.Values order; an empty list means there is no DPI branch or no brands, not an
        /// error.
        /// </summary>
        public static List<ValuePair<RaStdDrvBrandCode, IDatabaseSearcher>> GetAllBrands(IDatabaseSearcher topLevel)
        {
            List<ValuePair<RaStdDrvBrandCode, IDatabaseSearcher>> allBrands = new List<ValuePair<RaStdDrvBrandCode, IDatabaseSearcher>>();

            IDatabaseSearcher dpiLevel;
            if (!TryParseTopLevel(topLevel, out dpiLevel))
            {
                return allBrands;
            }

            RaStdDrvBrandCode brand;
            foreach (var brandLevel in dpiLevel.SubLevels.Values)
            {
                if (TryParseBrand(brandLevel, out brand))
                {
                    allBrands.Add(new ValuePair<RaStdDrvBrandCode, IDatabaseSearcher>(brand, brandLevel));
                }
            }

            return allBrands;
        }

        /// <summary>
        /// Accepts a level only if its header is 'B' and its number fits in 16 bits; on rejection
        /// the out value AB is a placeholder that callers here ignore because false is returned.
        /// </summary>
        private static bool TryParseBrand(IDatabaseSearcher brandLevel, out RaStdDrvBrandCode brand)
        {
            if (brandLevel.CurrentLevel.HeaderChar == 'B' && brandLevel.CurrentLevel.Number <= ushort.MaxValue)
            {
                brand = (RaStdDrvBrandCode)brandLevel.CurrentLevel.Number;
                return true;
            }
            else
            {
                brand = RaStdDrvBrandCode.AB;
                return false;
            }
        }

        //Families
        private static bool TryGetFamily(IDatabaseSearcher brandLevel, uint familyCode, out IDatabaseSearcher familyLevel)
        {
            // No range check is made here, unlike the 255 limit in TryParseFamily; the key is
            // matched as given.
            if (!brandLevel.SubLevels.TryGetValue(new ModuleCatalogIdPart('F', familyCode), out familyLevel))
            {
                familyLevel = null;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Keeps only children with header 'F' and a number up to 255; the parsed code is
        /// discarded, so callers read the family code from the level's CurrentLevel.Number.
        /// </summary>
        private static List<IDatabaseSearcher> GetAllFamilies(IDatabaseSearcher brandLevel)
        {
            List<IDatabaseSearcher> allFamilies = new List<IDatabaseSearcher>();

            uint familyCode;
            foreach (var familyLevel in brandLevel.SubLevels.Values)
            {
                if (TryParseFamily(familyLevel, out familyCode))
                {
                    allFamilies.Add(familyLevel);
                }
            }

            return allFamilies;
        }

        /// <summary>
        /// Family and config numbers are limited to a byte, the width of their fields in
        /// AssembleHostLevel; custom codes allow 16 bits.
        /// </summary>
        private static bool TryParseFamily(IDatabaseSearcher familyLevel, out uint familyCode)
        {
            if (familyLevel.CurrentLevel.HeaderChar == 'F' && familyLevel.CurrentLevel.Number <= byte.MaxValue)
            {
                familyCode = (uint)familyLevel.CurrentLevel.Number;
                return true;
            }
            else
            {
                familyCode = 0;
                return false;
            }
        }

        //Custom Level
        private static bool TryGetCustom(IDatabaseSearcher familyLevel, uint customCode, out IDatabaseSearcher customLevel)
        {
            if (!familyLevel.SubLevels.TryGetValue(new ModuleCatalogIdPart('C', customCode), out customLevel))
            {
                customLevel = null;
                return false;
            }
            return true;
        }

        private static List<IDatabaseSearcher> GetAllCustom(IDatabaseSearcher familyLevel)
        {
            List<IDatabaseSearcher> allCustom = new List<IDatabaseSearcher>();

            uint customCode;
            foreach (var customLevel in familyLevel.SubLevels.Values)
            {
                if (TryParseCustom(customLevel, out customCode))
                {
                    allCustom.Add(customLevel);
                }
            }

            return allCustom;
        }

        /// <summary>
        /// Custom codes may go up to 65535, matching the 16-bit field they fill in the host number.
        /// </summary>
        private static bool TryParseCustom(IDatabaseSearcher customLevel, out uint customCode)
        {
            if (customLevel.CurrentLevel.HeaderChar == 'C' && customLevel.CurrentLevel.Number <= ushort.MaxValue)
            {
                customCode = (uint)customLevel.CurrentLevel.Number;
                return true;
            }
            else
            {
                customCode = 0;
                return false;
            }
        }

        //Config level
        private static bool TryGetConfig(IDatabaseSearcher customLevel, uint configCode, out IDatabaseSearcher configLevel)
        {
            if (!customLevel.SubLevels.TryGetValue(new ModuleCatalogIdPart('G', configCode), out configLevel))
            {
                configLevel = null;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Configs come back in SubLevels.Values order; GetDatabasesInCustom stops at the first
        /// config that yields a result, so this order decides what TryGetFirstDatabaseInCustom
        /// returns.
        /// </summary>
        private static List<IDatabaseSearcher> GetAllConfig(IDatabaseSearcher customLevel)
        {
            List<IDatabaseSearcher> allConfigs = new List<IDatabaseSearcher>();

            uint configCode;
            foreach (var configLevel in customLevel.SubLevels.Values)
            {
                if (TryParseConfig(configLevel, out configCode))
                {
                    allConfigs.Add(configLevel);
                }
            }

            return allConfigs;
        }

        private static bool TryParseConfig(IDatabaseSearcher configLevel, out uint config)
        {
            if (configLevel.CurrentLevel.HeaderChar == 'G' && configLevel.CurrentLevel.Number <= byte.MaxValue)
            {
                config = (uint)configLevel.CurrentLevel.Number;
                return true;
            }
            else
            {
                config = 0;
                return false;
            }
        }

        //Custom Rev
        private static bool TryGetCustomRev(IDatabaseSearcher configLevel, Version customRev, out IDatabaseSearcher customRevLevel)
        {
            // Packs the requested revision the same way as GetAllIdParts, so 1.2 looks up key
            // 0x0102 (258).
            uint customRevNumber = (uint)customRev.Major << 8 | (byte)customRev.Minor;
            if (!configLevel.SubLevels.TryGetValue(new ModuleCatalogIdPart(CustomRevisionChar, customRevNumber), out customRevLevel))
            {
                customRevLevel = null;
                return false;
            }
            return true;
        }

        private static List<IDatabaseSearcher> GetAllCustomRevs(IDatabaseSearcher configLevel)
        {
            List<IDatabaseSearcher> allCustomRevs = new List<IDatabaseSearcher>();

            Version customRev;
            foreach (var customRevLevel in configLevel.SubLevels.Values)
            {
                if (TryParseCustomRev(customRevLevel, out customRev))
                {
                    allCustomRevs.Add(customRevLevel);
                }
            }

            return allCustomRevs;
        }

        /// <summary>
        /// Reverses the major&lt;&lt;8|minor packing for numbers up to 0xFFFF, so 0x0203 gives 2.3;
        /// larger numbers are rejected, so a revision whose major exceeds 255 is not listed.
        /// </summary>
        private static bool TryParseCustomRev(IDatabaseSearcher customRevLevel, out Version customRev)
        {
            ulong number = customRevLevel.CurrentLevel.Number;
            if (customRevLevel.CurrentLevel.HeaderChar == CustomRevisionChar && number <= ushort.MaxValue)
            {
                byte minor = (byte)(number & 0xFF);
                byte major = (byte)((number & 0xFF00) >> 8);
                customRev = new Version(major, minor);
                return true;
            }
            else
            {
                customRev = null;
                return false;
            }
        }

        //Version
        private static bool TryGetMajorRev(IDatabaseSearcher customRevLevel, int majorRev, out IDatabaseSearcher majorRevLevel)
        {
            // Negative values fail here instead of being cast to a huge ulong key.
            if (majorRev < 0)
            {
                majorRevLevel = null;
                return false;
            }

            if (!customRevLevel.SubLevels.TryGetValue(new ModuleCatalogIdPart('M', (ulong)majorRev), out majorRevLevel))
            {
                majorRevLevel = null;
                return false;
            }
            return true;
        }

        private static List<IDatabaseSearcher> GetAllMajorRevs(IDatabaseSearcher customRevLevel)
        {
            List<IDatabaseSearcher> allMajorRevs = new List<IDatabaseSearcher>();

            int majorRev;
            foreach (var majorRevLevel in customRevLevel.SubLevels.Values)
            {
                if (TryParseMajorRev(majorRevLevel, out majorRev))
                {
                    allMajorRevs.Add(majorRevLevel);
                }
            }

            return allMajorRevs;
        }

        /// <summary>
        /// Majors, like minors, are limited to 255 when listing, and the number is returned as int
        /// for building a Version.
        /// </summary>
        private static bool TryParseMajorRev(IDatabaseSearcher majorRevLevel, out int majorRev)
        {
            if (majorRevLevel.CurrentLevel.HeaderChar == 'M' && majorRevLevel.CurrentLevel.Number <= byte.MaxValue)
            {
                majorRev = (int)majorRevLevel.CurrentLevel.Number;
                return true;
            }
            else
            {
                majorRev = 0;
                return false;
            }
        }

        //SubVersion
        private static bool TryGetMinorRev(IDatabaseSearcher majorRevLevel, int minorRev, out IDatabaseSearcher minorRevLevel)
        {
            // As with majors, a negative minor fails before any cast to a key.
            if (minorRev < 0)
            {
                minorRevLevel = null;
                return false;
            }

            if (!majorRevLevel.SubLevels.TryGetValue(new ModuleCatalogIdPart('m', (ulong)minorRev), out minorRevLevel))
            {
                minorRevLevel = null;
                return false;
            }
            return true;
        }

        private static List<IDatabaseSearcher> GetAllMinorRevs(IDatabaseSearcher majorRevLevel)
        {
            List<IDatabaseSearcher> allMinorRevs = new List<IDatabaseSearcher>();

            int minorRev;
            foreach (var minorRevLevel in majorRevLevel.SubLevels.Values)
            {
                if (TryParseMinorRev(minorRevLevel, out minorRev))
                {
                    allMinorRevs.Add(minorRevLevel);
                }
            }

            return allMinorRevs;
        }

        private static bool TryParseMinorRev(IDatabaseSearcher minorRevLevel, out int minorRev)
        {
            if (minorRevLevel.CurrentLevel.HeaderChar == 'm' && minorRevLevel.CurrentLevel.Number <= byte.MaxValue)
            {
                minorRev = (int)minorRevLevel.CurrentLevel.Number;
                return true;
            }
            else
            {
                minorRev = 0;
                return false;
            }
        }

        //Host
        private static bool TryGetHostId(IDatabaseSearcher minorRevLevel, DpiId hostId, out IDatabaseSearcher hostLevel1, out IDatabaseSearcher hostLevel2)
        {
            ulong hostNum;
            ulong hostNum2;
            // The host ID is packed into the H key (brand, family, custom, config and custom
            // revision) and the h key (normal version). Both levels must exist, and a miss at h
            // resets both outs to null, not just the second.
            AssembleHostLevel(hostId, out hostNum, out hostNum2);

            if (!minorRevLevel.SubLevels.TryGetValue(new ModuleCatalogIdPart('H', hostNum), out hostLevel1))
            {
                hostLevel1 = null;
                hostLevel2 = null;
                return false;
            }

            if (!hostLevel1.SubLevels.TryGetValue(new ModuleCatalogIdPart('h', hostNum2), out hostLevel2))
            {
                hostLevel1 = null;
                hostLevel2 = null;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Pairs every H child with each of its h children whose number fits 16 bits. H numbers get
        /// no range check because all 64 bits are used, and HasDatabase is not checked at this
        /// stage.
        /// </summary>
        private static List<ValuePair<IDatabaseSearcher, IDatabaseSearcher>> GetAllHostIds(IDatabaseSearcher minorRevLevel)
        {
            List<ValuePair<IDatabaseSearcher, IDatabaseSearcher>> allHosts = new List<ValuePair<IDatabaseSearcher, IDatabaseSearcher>>();

            foreach (var level1 in minorRevLevel.SubLevels.Values)
            {
                if (level1.CurrentLevel.HeaderChar == 'H')
                {
                    foreach (var level2 in level1.SubLevels.Values)
                    {
                        if (level2.CurrentLevel.HeaderChar == 'h' && level2.CurrentLevel.Number <= ushort.MaxValue)
                        {
                            allHosts.Add(new ValuePair<IDatabaseSearcher, IDatabaseSearcher>(level1, level2));
                        }
                    }
                }
            }

            return allHosts;
        }

        /// <summary>
        /// Layout of hostNumber1: brand in bits 48-63, family 40-47, custom 24-39, config 16-23,
        /// custom major 8-15, custom minor 0-7. Brand 1, family 2, custom 3, config 4 and custom
        /// version 5.6 give 0x0001020003040506; normal version 7.1 gives hostNumber2 0x0701. Values
        /// are not masked, so each field must already fit its width.
        /// </summary>
        protected static void AssembleHostLevel(DpiId hostId, out ulong hostNumber1, out ulong hostNumber2)
        {
            hostNumber1 = ((ulong)hostId.BrandCode << 48) | ((ulong)hostId.FamilyCode << 40) | ((ulong)hostId.CustomCode << 24) | ((ulong)hostId.ConfigCode << 16) | ((ulong)hostId.CustomVersion.Major << 8) | (byte)hostId.CustomVersion.Minor;
            hostNumber2 = ((ulong)hostId.NormalVersion.Major << 8) | (byte)hostId.NormalVersion.Minor;
        }

        private static bool TryParseHostId(IDatabaseSearcher hostLevel1, IDatabaseSearcher hostLevel2, out DpiId hostId)
        {
            return TryParseHostId(hostLevel1.CurrentLevel.Number, hostLevel2.CurrentLevel.Number, out hostId);
        }

        /// <summary>
        /// Reverses AssembleHostLevel field by field; every 64-bit hostNum decodes, so only a
        /// hostNum2 above 0xFFFF fails. The result follows the constructor rule, so a zero custom
        /// field gives it the normal version as base version.
        /// </summary>
        protected static bool TryParseHostId(ulong hostNum, ulong hostNum2, out DpiId hostId)
        {
            byte customMinor = (byte)(hostNum & 0xff);
            byte customMajor = (byte)((hostNum & 0xff00) >> 8);
            byte configNum = (byte)((hostNum & 0xff0000) >> 16);
            ushort customNum = (ushort)((hostNum & 0xffff000000) >> 24);
            byte familyNum = (byte)((hostNum & 0xff0000000000) >> 40);
            RaStdDrvBrandCode brand = (RaStdDrvBrandCode)(ushort)((hostNum & 0xffff000000000000) >> 48);
            if (hostNum2 > ushort.MaxValue)
            {
                hostId = null;
                return false;
            }

            byte normalMinor = (byte)(hostNum2 & 0xff);
            byte normalMajor = (byte)((hostNum2 & 0xff00) >> 8);

            // Arguments follow constructor order (family, config, custom), not bit order.
            hostId = new DpiId(new Version(normalMajor, normalMinor), brand, familyNum, configNum, customNum, new Version(customMajor, customMinor));
            return true;
        }

        /// <summary>
        /// Runs the config search in stop-at-first mode; when nothing matches, firstDb is a
        /// default-constructed pair and false is returned.
        /// </summary>
        public static bool TryGetFirstDatabaseInConfig(IDatabaseSearcher configLevel, DpiId hostId, DpiId idSoFar, bool primaryDatabase, DpiIdType expectedType, out ValuePair<DpiId, DpiSiId> firstDb)
        {
            List<ValuePair<DpiId, DpiSiId>> results = GetDatabasesInConfig(configLevel, hostId, idSoFar, primaryDatabase, expectedType, true);
            if (results.Count == 0)
            {
                firstDb = new ValuePair<DpiId, DpiSiId>();
                return false;
            }
            else
            {
                firstDb = results[0];
                return true;
            }
        }

        /// <summary>
        /// Searches every config under the custom level and takes the first pair from the first
        /// config that yields anything.
        /// </summary>
        public static bool TryGetFirstDatabaseInCustom(IDatabaseSearcher customLevel, DpiId hostId, DpiId idSoFar, bool primaryDatabase, DpiIdType expectedType, out ValuePair<DpiId, DpiSiId> firstDb)
        {
            List<ValuePair<DpiId, DpiSiId>> results = GetDatabasesInCustom(customLevel, hostId, idSoFar, primaryDatabase, expectedType, true);
            if (results.Count == 0)
            {
                firstDb = new ValuePair<DpiId, DpiSiId>();
                return false;
            }
            else
            {
                firstDb = results[0];
                return true;
            }
        }

        /// <summary>
        /// Collects every match instead of stopping at the first.
        /// </summary>
        public static List<ValuePair<DpiId, DpiSiId>> GetAllDatabasesInConfig(IDatabaseSearcher configLevel, DpiId hostId, DpiId idSoFar, bool primaryDatabase, DpiIdType expectedType)
        {
            return GetDatabasesInConfig(configLevel, hostId, idSoFar, primaryDatabase, expectedType, false);
        }

        public static List<ValuePair<DpiId, DpiSiId>> GetAllDatabasesInCustom(IDatabaseSearcher customLevel, DpiId hostId, DpiId idSoFar, bool primaryDatabase, DpiIdType expectedType)
        {
            return GetDatabasesInCustom(customLevel, hostId, idSoFar, primaryDatabase, expectedType, false);
        }

        /// <summary>
        /// Walks every major/minor under one custom revision and collects h levels whose decoded
        /// host ID equals hostId under == and that hold a database, each paired with a DpiSiId of
        /// the revision ID and hostId. The revision ID takes its custom version from idSoFar, not
        /// from customRevLevel.
        /// </summary>
        private static List<ValuePair<DpiSiId, IDatabaseSearcher>> GetHostsInCustomRev(IDatabaseSearcher customRevLevel, DpiId hostId, DpiId idSoFar)
        {
            List<ValuePair<DpiSiId, IDatabaseSearcher>> hostDbs = new List<ValuePair<DpiSiId, IDatabaseSearcher>>();
            foreach (var majorRevLevel in GetAllMajorRevs(customRevLevel))
            {
                foreach (var minorRevLevel in GetAllMinorRevs(majorRevLevel))
                {
                    Version normalVersion = new Version((int)majorRevLevel.CurrentLevel.Number, (int)minorRevLevel.CurrentLevel.Number);
                    DpiId idToHost = new DpiId(normalVersion, idSoFar.BrandCode, idSoFar.FamilyCode, idSoFar.ConfigCode, idSoFar.CustomCode, idSoFar.CustomVersion);

                    foreach (var hostIdLevels in GetAllHostIds(minorRevLevel))
                    {
                        DpiId inHostId;
                        if (TryParseHostId(hostIdLevels.Value1, hostIdLevels.Value2, out inHostId) && inHostId == hostId)
                        {
                            if (!hostIdLevels.Value2.HasDatabase)
                            {
                                //Found the ID, but there is no database. Let's not waste time comparing database ID's
                                continue;
                            }

                            hostDbs.Add(new ValuePair<DpiSiId, IDatabaseSearcher>(new DpiSiId(idToHost, hostId), hostIdLevels.Value2));
                        }
                    }
                }
            }

            return hostDbs;
        }

        /// <summary>
        /// Single-minor form of the same matching rule: idToHost is supplied by the caller as the
        /// first half of each DpiSiId, and h levels without a database are dropped.
        /// </summary>
        private static List<ValuePair<DpiSiId, IDatabaseSearcher>> GetHostsInMinorRev(IDatabaseSearcher minorRevLevel, DpiId hostId, DpiId idToHost)
        {
            List<ValuePair<DpiSiId, IDatabaseSearcher>> hostDbs = new List<ValuePair<DpiSiId, IDatabaseSearcher>>();
            foreach (var hostIdLevels in GetAllHostIds(minorRevLevel))
            {
                DpiId inHostId;
                if (TryParseHostId(hostIdLevels.Value1, hostIdLevels.Value2, out inHostId) && inHostId == hostId && hostIdLevels.Value2.HasDatabase)
                {
                    hostDbs.Add(new ValuePair<DpiSiId, IDatabaseSearcher>(new DpiSiId(idToHost, hostId), hostIdLevels.Value2));
                }
            }

            return hostDbs;
        }

        /// <summary>
        /// Returns pairs of standalone ID and host-side ID for each custom revision and normal
        /// version under configLevel. A standalone ID exists only when the minor level itself holds
        /// a database, and host-side entries come from GetHostsInMinorRev. expectedType decides
        /// which combinations are kept, and stopAtFirstDatabase returns as soon as one pair is
        /// added.
        /// </summary>
        private static List<ValuePair<DpiId, DpiSiId>> GetDatabasesInConfig(IDatabaseSearcher configLevel, DpiId hostId, DpiId idSoFar, bool primaryDatabase, DpiIdType expectedType, bool stopAtFirstDatabase)
        {
            List<ValuePair<DpiId, DpiSiId>> dbIds = new List<ValuePair<DpiId, DpiSiId>>();
            Version customRev;
            // Tells whether the current minor level has its own database; every path that reaches
            // the host search sets it for that minor, so it never carries over between minors.
            bool nonHostSideExist = false;

            foreach (var customRevLevel in GetAllCustomRevs(configLevel))
            {
                // GetAllCustomRevs already kept only levels this parse accepts; the parse is
                // repeated to get the Version value.
                if (TryParseCustomRev(customRevLevel, out customRev))
                {
                    // Host entries are collected for each major/minor pair below. idSoFar's own
                    // custom revision is replaced by the one parsed here.
                    foreach (var majorRevLevel in GetAllMajorRevs(customRevLevel))
                    {
                        foreach (var minorRevLevel in GetAllMinorRevs(majorRevLevel))
                        {
                            // Version numbers come straight from the M and m levels, which the
                            // listing limited to 255, so the int casts keep their values.
                            DpiId normalRev = new DpiId(new Version((int)majorRevLevel.CurrentLevel.Number, (int)minorRevLevel.CurrentLevel.Number), idSoFar.BrandCode, idSoFar.FamilyCode, idSoFar.ConfigCode, idSoFar.CustomCode, customRev);

                            // Virtual ignores any database on the minor level itself and looks
                            // only at host entries, each paired with a null standalone ID.
                            if (expectedType == DpiIdType.Virtual)
                            {
                                nonHostSideExist = false;
                            }
                            else
                            {
                                if (minorRevLevel.HasDatabase)
                                {
                                    // With primaryDatabase set, a minor whose own database is not
                                    // primary is skipped entirely, including its host entries.
                                    if (primaryDatabase && !minorRevLevel.HasPrimaryDatabase)
                                    {
                                        continue;
                                    }

                                    nonHostSideExist = true;

                                    // Real wants only standalone databases, so the pair has a null
                                    // host side and host entries are not searched.
                                    if (expectedType == DpiIdType.Real)
                                    {
                                        dbIds.Add(new ValuePair<DpiId, DpiSiId>(normalRev, null));
                                        if (stopAtFirstDatabase)
                                        {
                                            return dbIds;
                                        }
                                        else
                                        {
                                            continue;
                                        }
                                    }
                                }
                                else
                                {
                                    // A minor without its own database is skipped when
                                    // expectedType has the Real bit, as tested by
                                    // EnumHelper.IsBitSetUInt32, since no standalone ID can be
                                    // reported for it.
                                    if (EnumHelper.IsBitSetUInt32(expectedType, DpiIdType.Real))
                                    {
                                        continue;
                                    }

                                    nonHostSideExist = false;
                                }
                            }

                            //Search all hosts
                            var hostDbs = GetHostsInMinorRev(minorRevLevel, hostId, normalRev);
                            foreach (var hostIdInRev in hostDbs)
                            {
                                // Under primaryDatabase a non-primary host database is dropped
                                // unless the minor has its own database, which was already checked
                                // above to be primary.
                                if (primaryDatabase && !hostIdInRev.Value2.HasPrimaryDatabase && !nonHostSideExist)
                                {
                                    continue;
                                }

                                // Host entries on a minor with its own database carry both IDs;
                                // otherwise the standalone side is null.
                                if (nonHostSideExist)
                                {
                                    dbIds.Add(new ValuePair<DpiId, DpiSiId>(normalRev, hostIdInRev.Value1));
                                }
                                else
                                {
                                    dbIds.Add(new ValuePair<DpiId, DpiSiId>(null, hostIdInRev.Value1)); //No Standalone in Revision
                                }

                                if (stopAtFirstDatabase)
                                {
                                    return dbIds;
                                }
                            }

                            // Except for Dual, a minor with its own database is also reported
                            // alone, after its host pairs. E.g. two matching hosts under such a
                            // minor give (rev, host1), (rev, host2), (rev, null); under Dual a
                            // minor without matching hosts adds nothing.
                            if (expectedType != DpiIdType.Dual)
                            {
                                //No host in revisions
                                if (nonHostSideExist)
                                {
                                    dbIds.Add(new ValuePair<DpiId, DpiSiId>(normalRev, null)); //No hosts in Revision
                                    if (stopAtFirstDatabase)
                                    {
                                        return dbIds;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return dbIds;
        }

        //Custom
        private static List<ValuePair<DpiId, DpiSiId>> GetDatabasesInCustom(IDatabaseSearcher customLevel, DpiId hostId, DpiId idSoFar, bool primaryDatabase, DpiIdType expectedType, bool stopAtFirstDatabase)
        {
            List<ValuePair<DpiId, DpiSiId>> dbIds = new List<ValuePair<DpiId, DpiSiId>>();

            // Each config is searched with an ID whose config code comes from that level and whose
            // custom version is 0.0, since GetDatabasesInConfig takes the custom version from each
            // R level instead.
            foreach (var configLevel in GetAllConfig(customLevel))
            {
                dbIds.AddRange(GetDatabasesInConfig(configLevel, hostId, new DpiId(idSoFar.NormalVersion, idSoFar.BrandCode, idSoFar.FamilyCode, (uint)configLevel.CurrentLevel.Number, idSoFar.CustomCode, new Version()), primaryDatabase, expectedType, stopAtFirstDatabase));
                // In stop mode the first config that adds anything ends the walk.
                if (stopAtFirstDatabase && dbIds.Count > 0)
                {
                    return dbIds;
                }
            }

            return dbIds;
        }

        /// <summary>
        /// Follows the brand, family and custom keys from the root; the config, revision and
        /// versions of id are ignored, and any miss gives null and false.
        /// </summary>
        public static bool TryGetCustomLevelForId(IDatabaseSearcher topLevel, DpiId id, out IDatabaseSearcher customLevel)
        {
            IDatabaseSearcher brandLevel = null;
            IDatabaseSearcher familyLevel = null;

            if (TryGetBrand(topLevel, id.BrandCode, out brandLevel) && TryGetFamily(brandLevel, id.FamilyCode, out familyLevel) && TryGetCustom(familyLevel, id.CustomCode, out customLevel))
            {
                return true;
            }
            else
            {
                customLevel = null;
                return false;
            }
        }

        /// <summary>
        /// Same walk as TryGetCustomLevelForId, plus the G lookup by id.ConfigCode.
        /// </summary>
        public static bool TryGetConfigLevelForId(IDatabaseSearcher topLevel, DpiId id, out IDatabaseSearcher configLevel)
        {
            IDatabaseSearcher brandLevel = null;
            IDatabaseSearcher familyLevel = null;
            IDatabaseSearcher customCodeLevel = null;
            configLevel = null;

            if (TryGetBrand(topLevel, id.BrandCode, out brandLevel) && TryGetFamily(brandLevel, id.FamilyCode, out familyLevel) && TryGetCustom(familyLevel, id.CustomCode, out customCodeLevel) && TryGetConfig(customCodeLevel, id.ConfigCode, out configLevel))
            {
                return true;
            }
            else
            {
                configLevel = null;
                return false;
            }
        }

        /// <summary>
        /// Lists every family/custom pair under the brand as a partial ID with versions 0.0 and
        /// config code 0, so only brand, family and custom code are meaningful; each ID is paired
        /// with its custom level so it can be passed to GetAllConfigs or the custom database
        /// searches.
        /// </summary>
        public static List<ValuePair<DpiId, IDatabaseSearcher>> GetAllFamilyCustom(IDatabaseSearcher topLevel, RaStdDrvBrandCode brand)
        {
            List<ValuePair<DpiId, IDatabaseSearcher>> ids = new List<ValuePair<DpiId, IDatabaseSearcher>>();

            IDatabaseSearcher brandLevel;
            if (!TryGetBrand(topLevel, brand, out brandLevel))
            {
                return ids;
            }

            foreach (var familyLevel in GetAllFamilies(brandLevel))
            {
                foreach (var customLevel in GetAllCustom(familyLevel))
                {
                    // Family and custom numbers come from levels already range-checked by
                    // GetAllFamilies and GetAllCustom, so the uint casts keep their values.
                    ids.Add(new ValuePair<DpiId, IDatabaseSearcher>(new DpiId(new Version(), brand, (uint)familyLevel.CurrentLevel.Number, 0, (uint)customLevel.CurrentLevel.Number, new Version()), customLevel));
                }
            }

            return ids;
        }

        /// <summary>
        /// Builds one partial ID per config under customLevel, copying brand, family and custom
        /// code from idSoFar and leaving both versions at 0.0.
        /// </summary>
        public static List<ValuePair<DpiId, IDatabaseSearcher>> GetAllConfigs(IDatabaseSearcher customLevel, DpiId idSoFar)
        {
            List<ValuePair<DpiId, IDatabaseSearcher>> ids = new List<ValuePair<DpiId, IDatabaseSearcher>>();

            foreach (var configLevel in GetAllConfig(customLevel))
            {
                DpiId configId = new DpiId(new Version(), idSoFar.BrandCode, idSoFar.FamilyCode, (uint)configLevel.CurrentLevel.Number, idSoFar.CustomCode, new Version());
                ids.Add(new ValuePair<DpiId, IDatabaseSearcher>(configId, configLevel));
            }

            return ids;
        }
    }
}
