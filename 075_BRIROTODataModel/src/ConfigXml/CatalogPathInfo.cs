/*
 * Describes one level of the configuration tree by its relative subdirectory, id part, depth and a
 * hash chained from the parent's hash, and turns these into file paths under the config and
 * database folders. Levels are built top-down: the parameterless constructor makes the root, and
 * the two-argument constructor derives each child from its parent. As a result, a level's paths
 * and file names depend on every id part above it. GetPartsForPath works the other way and turns
 * an existing database folder back into its list of id parts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using BRIROTO.DataModel.Package;
using ElnoVan;


namespace BRIROTO.DataModel.ConfigXml
{
    internal class CatalogPathInfo
    {
        /// <summary>
        /// Root is 0. Each child's value comes from hashing its id part seeded with the parent's
        /// value, and it names the level's files as eight hex digits.
        /// </summary>
        public uint Hash;
        /// <summary>
        /// Relative to both the config and database folders. It is empty for the root and otherwise
        /// ends in a backslash, such as "A\B\".
        /// </summary>
        public string SubDirectory;
        public ModuleCatalogIdPart IdPart { get; private set; }
        /// <summary>
        /// -1 for the root, 0 for its direct children, and one more for each level below.
        /// </summary>
        public int LevelIndex { get; private set; }

        /// <summary>
        /// Callers must tell three outcomes apart. An empty list means the folder is missing or
        /// outside the database folder. Null means it is the database folder itself or its first
        /// subfolder name is not an id part. Otherwise the result is the id parts of the subfolders
        /// in order, stopping at the first name that does not parse; root\A\x\B, where only A
        /// parses, yields [A].
        /// </summary>
        public static List<ModuleCatalogIdPart> GetPartsForPath(string fullDirectoryPath)
        {
            DirectoryInfo dirInfo = new DirectoryInfo(fullDirectoryPath);
            //if directory does not exist or is not part of our config tree
            if (!(dirInfo.Exists && dirInfo.FullName.StartsWith(DatabasesV2.m_strDatabaseDirectory.Trim(new char[] { '\\' }))))
            {
                if (ObjectCatalog.logger.IsWarnEnabled)
                {
                    ObjectCatalog.logger.Warn("directory path is not part of Database Directory structure: " +
                        fullDirectoryPath);
                }
                return new List<ModuleCatalogIdPart>();
            }
            //make sure that we don't have a trailing slash
            string endOfPath = dirInfo.FullName.Trim(new char[] { '\\' });

            //if directory is the root directory then return null
            if (endOfPath == DatabasesV2.m_strDatabaseDirectory.Trim(new char[] { '\\' }))
            {
                if (ObjectCatalog.logger.IsWarnEnabled)
                {
                    ObjectCatalog.logger.Warn("Called GetPartsForPath with path = DatabaseDirectory = " +
                        DatabasesV2.m_strDatabaseDirectory);
                }

                return null;
            }
            //otherwise get the folder names and convert them to ModuleCatalogIdPart

            //remove root directory, get the subfolders as string[]
            string[] subDirectoryArray = dirInfo.FullName.Substring(DatabasesV2.m_strDatabaseDirectory.Length).Split(new char[] { '\\' },
                                          StringSplitOptions.RemoveEmptyEntries);
            ModuleCatalogIdPart idPart;
            List<ModuleCatalogIdPart> partsList = new List<ModuleCatalogIdPart>();
            //for each subfolder convert to ModuleCatalogIdPart
            foreach (string subDir in subDirectoryArray)
            {
                if (!ModuleCatalogIdPart.TryParse(subDir, out idPart))
                {
                    // A bad first name gives null, like the root case, rather than an empty list.
                    if (partsList.Count <= 0) { return null; }
                    return partsList;
                }
                partsList.Add(idPart);
            }
            return partsList;
        }

        public string GetBasicFileName(string filePrefix)
        {
            // Hash 255 with prefix "D_" gives "D_000000FF", uppercase and zero-padded to eight
            // digits.
            return filePrefix + Hash.ToString("X8");
        }

        public String XmlDirectory { get { return ConfigDirectory + SubDirectory; } }
        public String DatabaseDirectory { get { return DatabasesV2.m_strDatabaseDirectory + SubDirectory; } }

        /// <summary>
        /// A fixed folder under the system's common program files folder. It ends in a backslash so
        /// SubDirectory can be appended directly.
        /// </summary>
        static internal readonly String ConfigDirectory =
                Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles) + "\\Fenlevio\\MELVIZA\\Config2\\";

        public string GetXmlPath(string filePrefix)
        {
            return XmlDirectory + GetBasicFileName(filePrefix) + ".iux";
        }

        /// <summary>
        /// V1 and V2 database files share the "D_" hash name and differ only in extension, .iudb
        /// versus .iudx.
        /// </summary>
        public string GetDatabasePathV1()
        {
            return DatabaseDirectory + GetBasicFileName("D_") + ".iudb";
        }
        public string GetDatabasePathV2()
        {
            return DatabaseDirectory + GetBasicFileName("D_") + ".iudx";
        }

        public CatalogPathInfo()
        {
            SubDirectory = string.Empty;
            Hash = 0;
            IdPart = null;
            LevelIndex = -1;
        }

        public CatalogPathInfo(CatalogPathInfo parent, ModuleCatalogIdPart idPart)
        {
            // Appending the id part text plus a backslash keeps the trailing separator, so root ""
            // becomes "A\" and then "A\B\".
            SubDirectory = parent.SubDirectory + idPart.ToString() + "\\";
            // Seeding with the parent's hash ties each level's hash to its whole chain of id
            // parts, not just its own.
            Hash = (UInt32)IntHashAlgorithm.GetHashCode(new object[] { idPart }, (int)parent.Hash);
            IdPart = idPart;
            LevelIndex = parent.LevelIndex + 1;
        }

    }
}
