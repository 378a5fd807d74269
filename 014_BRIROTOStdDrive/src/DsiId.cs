/*
 * Identifies a DSI drive module by brand, family, config code and a major.minor version, and maps
 * that identity to and from a tree of IDatabaseSearcher levels whose keys are a header char plus a
 * number, in the order T, S, B, F, G, M, m. CreateId parses a flat part list, while the static
 * Try/GetAll helpers each descend one level or filter one level's children by header char. The
 * finder methods combine these helpers with ModuleId searches, then rebuild a DsiId from the
 * numbers along the found path, dropping paths whose numbers do not fit int, uint or ushort.
 */
using System;
using System.Collections.Generic;
using System.Text;
using BRIROTO.DataModel;
using ElnoVan;

namespace BRIROTO.StdDrive
{
   /// <summary>
   /// Contains the key data required to identify a unique DSI module.
   /// </summary>
   [System.Serializable]
   public class DsiId :
      RaStdDriveId
   {
      //=================================================================================================================
      /// <summary>
      /// Constructor could be public
      /// </summary>
      public DsiId(System.Version version, RaStdDrvBrandCode brandCode, uint familyCode, uint configCode) :
         base(RaStandardDriveEnumType.DSI, version, brandCode, familyCode, configCode, 0)
      { }

      /// <summary>
      /// Constructor should not be public
      /// </summary>
      private DsiId() :
         base(RaStandardDriveEnumType.DSI, Math2.Version0, default(RaStdDrvBrandCode), 0, 0)
      { }

      //=================================================================================================================
      /// <summary>
      /// Creates the DSI ID from the catalog ID parts.
      /// Throws an ArgumentException if the parts are not a valid DSI ID.
      /// </summary>
      public static DsiId CreateId(IList<ModuleCatalogIdPart> idParts)
      {
         // The parts are checked by position, so the list must hold at least seven entries in T,
         // S, B, F, G, M, m order; any parts after index 6 are not looked at here.
         if (idParts[0].HeaderChar != 'T' || idParts[1].HeaderChar != 'S' ||
             idParts[2].HeaderChar != 'B' || idParts[3].HeaderChar != 'F' ||
             idParts[4].HeaderChar != 'G' || idParts[5].HeaderChar != 'M' ||
             idParts[6].HeaderChar != 'm')
            throw new System.ArgumentException("Invalid parts");

         // The S part must be the DSI drive type; other drive types with the same header layout
         // are refused here.
         if (idParts[1].Number != (uint)RaStandardDriveEnumType.DSI)
            throw new System.ArgumentException("Not DSI ID");

         // M becomes Version.Major and m becomes Version.Minor, so parts M=2 and m=5 give version
         // 2.5; B is cast into the brand enum, F becomes the family code and G the config code.
         return new DsiId(new System.Version((int)idParts[5].Number, (int)idParts[6].Number),
            (RaStdDrvBrandCode)idParts[2].Number, (uint)idParts[3].Number, (uint)idParts[4].Number);
      }

      //=================================================================================================================
      protected override List<ModuleCatalogIdPart> GetAllIdParts()
      {
         // Parts are emitted in S, B, F, G order followed by the version parts supplied by the
         // base class; the S number is the drive type held by the base, which both constructors
         // set to DSI.
         List<ModuleCatalogIdPart> idParts = new List<ModuleCatalogIdPart>();
         idParts.Add(new ModuleCatalogIdPart('S', (uint)RaStandardDriveType));
         idParts.Add(new ModuleCatalogIdPart('B', (uint)BrandCode));
         idParts.Add(new ModuleCatalogIdPart('F', FamilyCode));
         idParts.Add(new ModuleCatalogIdPart('G', ConfigCode));
         idParts.AddRange(VersionParts);
         return idParts;
      }

      /// <summary>
      /// For 156 ID format
      /// </summary>
      public static DsiId GetLastDatabase(IDatabaseSearcher familyLevel, bool primaryDatabase)
      {
         // Only a family (F) level whose number fits uint is accepted; a null or wrongly headed
         // level returns null instead of throwing.
         if (object.ReferenceEquals(familyLevel, null) || familyLevel.CurrentLevel.HeaderChar != 'F' || familyLevel.CurrentLevel.Number > uint.MaxValue)
            return null;

         // The parent must be a brand (B) level whose number fits ushort, so a B level numbered
         // 70000 makes the method return null.
         IDatabaseSearcher brandLevel = familyLevel.ParentLevel;
         if (object.ReferenceEquals(brandLevel, null) || brandLevel.CurrentLevel.HeaderChar != 'B' || brandLevel.CurrentLevel.Number > ushort.MaxValue)
            return null;

         // ModuleId.GetLastDatabase is given the G, M, m header chain below the family; the level
         // it returns is used as the minor revision, its parent as the major revision and its
         // grandparent as the config.
         IDatabaseSearcher minorRevLevel = ModuleId.GetLastDatabase(familyLevel, new char[] { 'G', 'M', 'm' });
         if (minorRevLevel == null)
            return null;
         // When primaryDatabase is true the found level must have a primary database or null is
         // returned; when it is false any found level is accepted.
         if (!minorRevLevel.HasPrimaryDatabase)
         {
            if (primaryDatabase)
               return null;
         }

         IDatabaseSearcher majorRevLevel = minorRevLevel.ParentLevel;
         IDatabaseSearcher configLevel = majorRevLevel.ParentLevel;
         // These range checks keep the casts below from wrapping: a major number of 2147483648
         // exceeds int.MaxValue and yields null instead of a negative Version component.
         if (configLevel.CurrentLevel.Number > uint.MaxValue || majorRevLevel.CurrentLevel.Number > int.MaxValue || minorRevLevel.CurrentLevel.Number > int.MaxValue)
            return null;

         // Major 3 and minor 1 on the found path give version 3.1, combined with the brand, family
         // and config numbers read from the ancestors.
         Version version = new Version((int)majorRevLevel.CurrentLevel.Number, (int)minorRevLevel.CurrentLevel.Number);
         return new DsiId(version, (RaStdDrvBrandCode)brandLevel.CurrentLevel.Number, (uint)familyLevel.CurrentLevel.Number, (uint)configLevel.CurrentLevel.Number);
      }
      /// <summary>
      /// For 156 ID format
      /// </summary>
      public static DsiId GetFirstRev(IDatabaseSearcher configLevel, bool primaryDatabase)
      {
         // Starts one level lower than GetFirstDatabase: the given level must be a config (G)
         // whose parent is a family and whose grandparent is a brand, each range-checked as in
         // GetLastDatabase.
         if (object.ReferenceEquals(configLevel, null) || configLevel.CurrentLevel.HeaderChar != 'G' || configLevel.CurrentLevel.Number > uint.MaxValue)
            return null;

         IDatabaseSearcher familyLevel = configLevel.ParentLevel;
         if (object.ReferenceEquals(familyLevel, null) || familyLevel.CurrentLevel.HeaderChar != 'F' || familyLevel.CurrentLevel.Number > uint.MaxValue)
            return null;

         IDatabaseSearcher brandLevel = familyLevel.ParentLevel;
         if (object.ReferenceEquals(brandLevel, null) || brandLevel.CurrentLevel.HeaderChar != 'B' || brandLevel.CurrentLevel.Number > ushort.MaxValue)
            return null;

         // Only the M, m chain is searched because the config is already fixed; majorRevLevel is
         // declared here but assigned only after the null and primary checks.
         IDatabaseSearcher majorRevLevel, minorRevLevel = ModuleId.GetFirstDatabase(configLevel, new char[] { 'M', 'm' });
         if (minorRevLevel == null)
            return null;
         if (!minorRevLevel.HasPrimaryDatabase)
         {
            if (primaryDatabase)
               return null;
         }
         majorRevLevel = minorRevLevel.ParentLevel;
         // The config number was checked on entry, so only the two revision numbers need checking
         // before the casts.
         if (majorRevLevel.CurrentLevel.Number > int.MaxValue || minorRevLevel.CurrentLevel.Number > int.MaxValue)
            return null;

         Version version = new Version((int)majorRevLevel.CurrentLevel.Number, (int)minorRevLevel.CurrentLevel.Number);
         return new DsiId(version, (RaStdDrvBrandCode)brandLevel.CurrentLevel.Number, (uint)familyLevel.CurrentLevel.Number, (uint)configLevel.CurrentLevel.Number);
      }
      /// <summary>
      /// Same path and checks as GetLastDatabase, differing only in asking
      /// ModuleId.GetFirstDatabase for the first database below the family rather than the last.
      /// </summary>
      public static DsiId GetFirstDatabase(IDatabaseSearcher familyLevel, bool primaryDatabase)
      {
         if (object.ReferenceEquals(familyLevel, null) || familyLevel.CurrentLevel.HeaderChar != 'F' || familyLevel.CurrentLevel.Number > uint.MaxValue)
            return null;

         IDatabaseSearcher brandLevel = familyLevel.ParentLevel;
         if (object.ReferenceEquals(brandLevel, null) || brandLevel.CurrentLevel.HeaderChar != 'B' || brandLevel.CurrentLevel.Number > ushort.MaxValue)
            return null;

         IDatabaseSearcher minorRevLevel = ModuleId.GetFirstDatabase(familyLevel, new char[] { 'G', 'M', 'm' });
         if (minorRevLevel == null)
            return null;
         if (!minorRevLevel.HasPrimaryDatabase)
         {
            if (primaryDatabase)
               return null;
         }

         IDatabaseSearcher majorRevLevel = minorRevLevel.ParentLevel;
         IDatabaseSearcher configLevel = majorRevLevel.ParentLevel;
         if (configLevel.CurrentLevel.Number > uint.MaxValue || majorRevLevel.CurrentLevel.Number > int.MaxValue || minorRevLevel.CurrentLevel.Number > int.MaxValue)
            return null;

         Version version = new Version((int)majorRevLevel.CurrentLevel.Number, (int)minorRevLevel.CurrentLevel.Number);
         return new DsiId(version, (RaStdDrvBrandCode)brandLevel.CurrentLevel.Number, (uint)familyLevel.CurrentLevel.Number, (uint)configLevel.CurrentLevel.Number);
      }

      public static bool TryGetBrand(IDatabaseSearcher topLevel,
                                      RaStdDrvBrandCode brand, out IDatabaseSearcher brandLevel)
      {
         // Descends T=RaStandardDrive, then S=DSI, then the brand; the out variable is reused for
         // each step and set to null on any miss.
         if (!topLevel.SubLevels.TryGetValue(new ModuleCatalogIdPart('T', (uint)ModuleIdType.RaStandardDrive), out brandLevel))
         {
            brandLevel = null;
            return false;
         }
         if (!brandLevel.SubLevels.TryGetValue(new ModuleCatalogIdPart('S', (uint)RaStandardDriveEnumType.DSI), out brandLevel))
         {
            brandLevel = null;
            return false;
         }
         if (!brandLevel.SubLevels.TryGetValue(new ModuleCatalogIdPart('B', (uint)brand), out brandLevel))
         {
            brandLevel = null;
            return false;
         }
         return true;
      }
      /// <summary>
      /// Returns an empty list when the T=RaStandardDrive or S=DSI level is missing; the parameter
      /// topLevel is reused to hold each deeper level.
      /// </summary>
      public static List<IDatabaseSearcher> GetAllBrands(IDatabaseSearcher topLevel)
      {
         List<IDatabaseSearcher> list = new List<IDatabaseSearcher>();
         if (!topLevel.SubLevels.TryGetValue(new ModuleCatalogIdPart('T', (uint)ModuleIdType.RaStandardDrive), out topLevel))
            return list;
         if (!topLevel.SubLevels.TryGetValue(new ModuleCatalogIdPart('S', (uint)RaStandardDriveEnumType.DSI), out topLevel))
            return list;

         // Only children headed 'B' are collected, so any other sub-levels under the DSI level are
         // skipped.
         foreach (IDatabaseSearcher subLevel in topLevel.SubLevels.Values)
         {
            if (subLevel.CurrentLevel.HeaderChar == 'B')
               list.Add(subLevel);
         }
         return list;
      }

      public static bool TryGetFamily(IDatabaseSearcher brandLevel,
                                       uint familyCode,
                                       out IDatabaseSearcher familyLevel)
      {
         // Direct child lookup keyed by header 'F' and the family code; familyLevel is null on a
         // miss.
         if (!brandLevel.SubLevels.TryGetValue(new ModuleCatalogIdPart('F', familyCode), out familyLevel))
         {
            familyLevel = null;
            return false;
         }
         return true;
      }
      public static List<IDatabaseSearcher> GetAllFamilies(IDatabaseSearcher brandLevel)
      {
         // Filters the brand's children to 'F' headers; a brand with no families gives an empty
         // list.
         List<IDatabaseSearcher> list = new List<IDatabaseSearcher>();
         foreach (IDatabaseSearcher subLevel in brandLevel.SubLevels.Values)
         {
            if (subLevel.CurrentLevel.HeaderChar == 'F')
               list.Add(subLevel);
         }
         return list;
      }

      public static bool TryGetConfig(IDatabaseSearcher familyLevel,
                                       uint configCode,
                                       out IDatabaseSearcher configLevel)
      {
         if (!familyLevel.SubLevels.TryGetValue(new ModuleCatalogIdPart('G', configCode), out configLevel))
         {
            configLevel = null;
            return false;
         }
         return true;
      }
      public static List<IDatabaseSearcher> GetAllConfigs(IDatabaseSearcher familyLevel)
      {
         List<IDatabaseSearcher> list = new List<IDatabaseSearcher>();
         foreach (IDatabaseSearcher subLevel in familyLevel.SubLevels.Values)
         {
            if (subLevel.CurrentLevel.HeaderChar == 'G')
               list.Add(subLevel);
         }
         return list;
      }

      public static bool TryGetMajorRev(IDatabaseSearcher configLevel,
                                         int majorRev,
                                         out IDatabaseSearcher majorRevLevel)
      {
         // Negative revisions are rejected before the cast to uint, since (uint)-1 would become
         // 4294967295 and could look up an unrelated key.
         if (majorRev < 0)
         {
            majorRevLevel = null;
            return false;
         }
         if (!configLevel.SubLevels.TryGetValue(new ModuleCatalogIdPart('M', (uint)majorRev), out majorRevLevel))
         {
            majorRevLevel = null;
            return false;
         }
         return true;
      }
      /// <summary>
      /// Instead of loading the database for minor revisions one by one, we only try loading the bigger major revisions and stop after finding
      /// the minor versions of particular major revision is available.
      /// </summary>
      public static bool TryGetBestVersion(IDatabaseSearcher configLevel, out IDatabaseSearcher minorRevLevel, out Version version)
      {
         // ReverseComparer orders the majors from highest to lowest, so the loop below visits the
         // newest major first; a repeated major number overwrites the earlier entry.
         SortedDictionary<int, IDatabaseSearcher> allMajors = new SortedDictionary<int, IDatabaseSearcher>(ReverseComparer<int>.Default);
         foreach (IDatabaseSearcher majorLevel in configLevel.SubLevels.Values)
         {
            if (majorLevel.CurrentLevel.HeaderChar != 'M')
               continue;

            allMajors[(int)majorLevel.CurrentLevel.Number] = majorLevel;
         }

         KeyValuePair<int, IDatabaseSearcher> bestMinor;
         foreach (KeyValuePair<int, IDatabaseSearcher> majorPair in allMajors)
         {
            // bestMinor restarts at key -1 for each major, so a key still at -1 after the inner
            // loop means that major has no minor with a database.
            bestMinor = new KeyValuePair<int, IDatabaseSearcher>(-1, null);
            foreach (IDatabaseSearcher minorLevel in majorPair.Value.SubLevels.Values)
            {
               if (minorLevel.CurrentLevel.HeaderChar != 'm')
                  continue;
               // Only minors whose HasDatabase is true count; a higher-numbered minor without one
               // is never chosen.
               if (!minorLevel.HasDatabase)
                  continue;
               int minorRev = (int)minorLevel.CurrentLevel.Number;
               // Using >= lets minor 0 replace the initial -1 key. Example: majors 4 and 3, where
               // major 4 has minors 0 and 2 without databases and major 3 has minors 1 and 5 with
               // databases; major 4 yields nothing, major 3 picks 5, and the result is version
               // 3.5.
               if(minorRev >= bestMinor.Key)
                  bestMinor = new KeyValuePair<int, IDatabaseSearcher>(minorRev, minorLevel);
            }
            // The first major, in descending order, that has any minor with a database ends the
            // search, so lower majors are never examined.
            if (bestMinor.Key >= 0)
            {
               minorRevLevel = bestMinor.Value;
               version = new System.Version(majorPair.Key, bestMinor.Key);
               return true;
            }
         }
         // Reached when there is no M level or no minor with a database under any of them; both
         // out values are null.
         minorRevLevel = null;
         version = null;
         return false;
      }
      /// <summary>
      /// Unlike TryGetBestVersion, every m level under every M level is listed regardless of
      /// HasDatabase, in the order the SubLevels collection yields them.
      /// </summary>
      public static List<ValuePair<IDatabaseSearcher, Version>> GetAllVersions(IDatabaseSearcher configLevel)
      {
         List<ValuePair<IDatabaseSearcher, Version>> list = new List<ValuePair<IDatabaseSearcher, Version>>();
         foreach (IDatabaseSearcher majorLevel in configLevel.SubLevels.Values)
         {
            if (majorLevel.CurrentLevel.HeaderChar != 'M')
               continue;

            int majorRev = (int)majorLevel.CurrentLevel.Number;
            foreach (IDatabaseSearcher minorLevel in majorLevel.SubLevels.Values)
            {
               if (minorLevel.CurrentLevel.HeaderChar != 'm')
                  continue;
               list.Add(new ValuePair<IDatabaseSearcher, System.Version>(minorLevel, new System.Version(majorRev, (int)minorLevel.CurrentLevel.Number)));
            }
         }
         return list;
      }

      public static List<IDatabaseSearcher> GetAllMajorRevs(IDatabaseSearcher configLevel)
      {
         List<IDatabaseSearcher> list = new List<IDatabaseSearcher>();
         foreach (IDatabaseSearcher subLevel in configLevel.SubLevels.Values)
         {
            if (subLevel.CurrentLevel.HeaderChar == 'M')
               list.Add(subLevel);
         }
         return list;
      }

      public static bool TryGetMinorRev(IDatabaseSearcher majorRevLevel,
                                         int minorRev,
                                         out IDatabaseSearcher minorRevLevel)
      {
         if (minorRev < 0)
         {
            minorRevLevel = null;
            return false;
         }
         if (!majorRevLevel.SubLevels.TryGetValue(new ModuleCatalogIdPart('m', (uint)minorRev), out minorRevLevel))
         {
            minorRevLevel = null;
            return false;
         }
         return true;
      }
      public static List<IDatabaseSearcher> GetAllMinorRevs(IDatabaseSearcher majorRevLevel)
      {
         List<IDatabaseSearcher> list = new List<IDatabaseSearcher>();
         foreach (IDatabaseSearcher subLevel in majorRevLevel.SubLevels.Values)
         {
            if (subLevel.CurrentLevel.HeaderChar == 'm')
               list.Add(subLevel);
         }
         return list;
      }

      public static bool TryGetVersion(IDatabaseSearcher configLevel, System.Version version,
                                          out IDatabaseSearcher minorRevLevel)
      {
         // minorRevLevel first receives the major level and is then passed into and overwritten by
         // the minor lookup; the && stops after a failed major lookup, leaving it null.
         return TryGetMajorRev(configLevel, version.Major, out minorRevLevel) &&
                  TryGetMinorRev(minorRevLevel, version.Minor, out minorRevLevel);
      }

      /// <summary>
      /// The brand, family and config come from id, while id's own version is ignored; each
      /// database found below that config yields one DsiId carrying its own major.minor.
      /// </summary>
      public static List<DsiId> GetAllRev(IDatabaseSearcher searcher,
                                                       DsiId id, bool primaryDatabase)
      {
         List<DsiId> list = new List<DsiId>();
         // searcher is reused as the cursor for each step, so after this condition it holds the
         // config level; any miss returns the empty list.
         if (!TryGetBrand(searcher, id.BrandCode, out searcher) ||
             !TryGetFamily(searcher, id.FamilyCode, out searcher) ||
             !TryGetConfig(searcher, id.ConfigCode, out searcher))
            return list;

         IDatabaseSearcher minorRevLevel;
         int majorRev, minorRev;
         // Each returned level is treated as a minor revision whose parent is the major revision;
         // levels whose numbers exceed int.MaxValue are skipped rather than failing the whole
         // list.
         List<IDatabaseSearcher> allDatabases = ModuleId.GetAllDatabases(searcher, primaryDatabase, new char[] { 'M', 'm' });
         foreach (IDatabaseSearcher level in allDatabases)
         {
            minorRevLevel = level;
            if (minorRevLevel.CurrentLevel.Number > int.MaxValue)
               continue;
            minorRev = (int)minorRevLevel.CurrentLevel.Number;
            minorRevLevel = minorRevLevel.ParentLevel;
            if (minorRevLevel.CurrentLevel.Number > int.MaxValue)
               continue;
            majorRev = (int)minorRevLevel.CurrentLevel.Number;
            list.Add(new DsiId(new Version(majorRev, minorRev), id.BrandCode, id.FamilyCode, id.ConfigCode));
         }
         return list;
      }
      /// <summary>
      /// Like GetAllRev but fixed only to brand and family, so the config code of each result is
      /// read from the tree instead of taken from id.
      /// </summary>
      public static List<DsiId> GetAllRevCfg(IDatabaseSearcher searcher,
                                                          DsiId id, bool primaryDatabase)
      {
         List<DsiId> list = new List<DsiId>();
         if (!TryGetBrand(searcher, id.BrandCode, out searcher) ||
             !TryGetFamily(searcher, id.FamilyCode, out searcher))
            return list;

         IDatabaseSearcher minorRevLevel,majorRevLevel, configLevel;
         int majorRev, minorRev;
         uint configCode;
         List<IDatabaseSearcher> allDatabases = ModuleId.GetAllDatabases(searcher, primaryDatabase, new char[] { 'G', 'M', 'm' });
         foreach (IDatabaseSearcher level in allDatabases)
         {
            minorRevLevel = level;
            if (minorRevLevel.CurrentLevel.Number > int.MaxValue)
               continue;
            minorRev = (int)minorRevLevel.CurrentLevel.Number;
            majorRevLevel = minorRevLevel.ParentLevel;
            if (majorRevLevel.CurrentLevel.Number > int.MaxValue)
               continue;
            majorRev = (int)majorRevLevel.CurrentLevel.Number;
            // The grandparent of the minor level is the config; its number must fit uint before
            // becoming the result's config code.
            configLevel = majorRevLevel.ParentLevel;
            if (configLevel.CurrentLevel.Number > uint.MaxValue)
               continue;
            configCode = (uint)configLevel.CurrentLevel.Number;
            list.Add(new DsiId(new Version(majorRev, minorRev), id.BrandCode, id.FamilyCode, configCode));
         }
         return list;
      }

      /// <summary>
      /// Produces text like B=&lt;brand enum text&gt; F=&lt;family in hex&gt; followed by the
      /// version header and version; family 255 prints as FF and version 2.1 as 2.1.
      /// </summary>
      public override string ToString()
      {
         StringBuilder builder = new StringBuilder();
         builder.Append('B');
         builder.Append("=");
         builder.Append(BrandCode.ToString());
         builder.Append(" ");
         builder.Append('F');
         builder.Append("=");
         builder.Append(FamilyCode.ToString("X"));
         builder.Append(" ");
         // Appends character 186 as the version header.
         builder.Append((char)186);
         builder.Append("=");
         builder.Append(Version.ToString());
         return builder.ToString();
      }
   }
}
