/*
 * Maps a module id to the database file that stores its data, under a Data folder in the
 * machine-wide application data directory, and checks for or opens that package. A static
 * FileSystemWatcher over that folder turns file and folder changes into invalidations of the
 * matching search levels of every node in ObjectCatalog. A 1.5-second timer, restarted on each
 * change, then raises ObjectCatalog.s_catalogUpdated once changes settle. The static constructor
 * sets the folder, creates the timer and starts watching on first use of the class.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Diagnostics;
using System.Collections.Generic;
using ElnoVan;
using BRIROTO.DataModel.ConfigXml;
using System.Timers;

namespace BRIROTO.DataModel.Package
{
    public static class DatabasesV2
    {
        internal const string DbFileExtension = ".iudx";
        internal const string ConfigExtension = ".iucx";

        /// <summary>
        /// Writes the id parts as one element's text, each followed by a dash, so parts A and B
        /// give "A-B-".
        /// </summary>
        static internal void SaveIdAsElement(string element, XmlWriter writer, ModuleId id)
        {
            writer.WriteStartElement(element);
            foreach (var v in id.AllIdParts)
            {
                writer.WriteString(v.ToString());
                writer.WriteString("-");
            }
            writer.WriteEndElement();
        }
        /// <summary>
        /// Builds only the file name: "D_" plus the eight-digit uppercase hex of ObjectCatalog's
        /// hash of the id parts, then the config or database extension.
        /// </summary>
        internal static String GetModuleDataFileName(ModuleId id, bool config)
        {
            var sb = new StringBuilder();
            sb.Append("D_");
            sb.Append(ObjectCatalog.GetHashForId(id.AllIdParts).ToString("X8"));
            if (config)
                sb.Append(ConfigExtension);
            else
                sb.Append(DbFileExtension);
            return sb.ToString();
        }

        internal static readonly log4net.ILog logger = log4net.LogManager.GetLogger(typeof(DatabasesV2));
        internal static string m_strDatabaseDirectory;

        static DatabasesV2()
        {
            m_strDatabaseDirectory = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\Rockwell\MELVIZA\Data\";

            // Created stopped; FileWatcherUpdate starts it and its Elapsed handler stops it, so it
            // fires once per burst of changes.
            m_dirEventTimer = new System.Timers.Timer(1500);
            m_fileWatcher = null;
            m_dirEventTimer.Elapsed += m_dirEventTimer_Elapsed;
            UpdateFileWatcher();
        }

        /// <summary>
        /// Returns null for a null id or on any exception, which is logged and asserted in debug
        /// builds. With forceEmptyPackage the file is opened with FileMode.Create and write access
        /// instead of as an existing package.
        /// </summary>
        internal static PackageManager GetModuleDbPackage(ModuleId id, bool forceEmptyPackage)
        {
            if (id == null)
            {
                return null;
            }
            else
            {
                try
                {
                    var mciParts = id.AllIdParts;

                    string filePath = PathForDatabase(mciParts, true);

                    if (forceEmptyPackage)
                    {
                        return PackageManager.GetPackage(null, FileMode.Create, FileAccess.Write, filePath, true);
                    }
                    else
                    {
                        return PackageManager.GetPackage(filePath, true);
                    }
                }
                catch (Exception ex)
                {
                    System.Diagnostics.Debug.Assert(false);
                    if (logger.IsErrorEnabled)
                        logger.Error("Unexpected exception: GetModulePackage", ex);
                    return null;
                }
            }
        }

        /// <summary>
        /// Same lookup, passing false to GetPackage; a null manager or any exception yields false.
        /// </summary>
        internal static bool TryGetExistingDb(ModuleId id, out PackageManager manager)
        {
            manager = null;
            if (id == null)
            {
                return false;
            }
            else
            {
                try
                {
                    var mciParts = id.AllIdParts;

                    string filePath = PathForDatabase(mciParts, true);

                    manager = PackageManager.GetPackage(filePath, false);
                    if (manager == null)
                        return false;

                    return true;
                }
                catch (Exception ex)
                {
                    System.Diagnostics.Debug.Assert(false);
                    if (logger.IsErrorEnabled)
                        logger.Error("Unexpected exception: GetModulePackage", ex);
                    return false;
                }
            }
        }

        public static bool DoesDatabaseExist(ModuleId id)
        {
            if (id.IsNull())
                return false;

            var mciParts = id.AllIdParts;

            string filePath = PathForDatabase(mciParts, true);

            if (System.IO.File.Exists(filePath))
                return true;

            return false;
        }

        /// <summary>
        /// Builds the folder from the base directory plus each part and a backslash, chaining
        /// IntHashAlgorithm over the parts from 0. Parts P1 and P2 give
        /// &lt;base&gt;P1\P2\D_hhhhhhhh, plus the extension when asked. X8 renders a negative hash
        /// as its 32-bit two's complement, so -1 gives FFFFFFFF.
        /// </summary>
        public static string PathForDatabase(IList<ModuleCatalogIdPart> parts, bool includeExtension)
        {
            int hash = 0;
            var sb = new StringBuilder(m_strDatabaseDirectory);

            foreach (var v in parts)
            {
                hash = IntHashAlgorithm.GetHashCode(new object[] { v }, hash);

                sb.Append(v.ToString() + "\\");
            }

            return sb.ToString() + "D_" + hash.ToString("X8")
                + (includeExtension ? DbFileExtension : string.Empty);
        }

        /// <summary>
        /// Name only, using ObjectCatalog.GetHashForId rather than the chained hash above.
        /// </summary>
        public static string DatabaseName(IList<ModuleCatalogIdPart> parts, bool includeExtension)
        {
            var hash = ObjectCatalog.GetHashForId(parts);
            return "D_" + hash.ToString("X8")
                + (includeExtension ? DbFileExtension : string.Empty);
        }

        /// <summary>
        /// Same walk as PathForDatabase, split into folder and file name; the extension is always
        /// appended.
        /// </summary>
        internal static void PathForDatabase(IList<ModuleCatalogIdPart> parts, out string subFolder, out string fileName)
        {
            int hash = 0;
            var sb = new StringBuilder(m_strDatabaseDirectory);

            foreach (var v in parts)
            {
                hash = IntHashAlgorithm.GetHashCode(new object[] { v }, hash);

                sb.Append(v.ToString() + "\\");
            }

            subFolder = sb.ToString();
            fileName = "D_" + hash.ToString("X8") + DbFileExtension;
        }



        static System.Timers.Timer m_dirEventTimer;
        static FileSystemWatcher m_fileWatcher;

        /// <summary>
        /// Rebuilds the watcher when none exists or the base folder is gone; CreateDirectory does
        /// nothing if the folder already exists. Subdirectories are watched, and only creation,
        /// deletion, rename and watcher errors are handled.
        /// </summary>
        static private void UpdateFileWatcher()
        {
            if (!Directory.Exists(m_strDatabaseDirectory) || m_fileWatcher == null)
            {
                Directory.CreateDirectory(m_strDatabaseDirectory);

                if (m_fileWatcher != null)
                    m_fileWatcher.Dispose();

                m_fileWatcher = new FileSystemWatcher(m_strDatabaseDirectory);
                m_fileWatcher.IncludeSubdirectories = true;
                m_fileWatcher.Created += FileWatcherUpdate;
                m_fileWatcher.Deleted += FileWatcherUpdate;
                m_fileWatcher.Renamed += FileWatcherUpdate;
                m_fileWatcher.Error += FileWatcherUpdate;
                m_fileWatcher.EnableRaisingEvents = true;
            }
        }

        /// <summary>
        /// After a watcher error the watcher is rebuilt and the whole base folder is invalidated
        /// with all sub-levels, since such an error means events may have been dropped.
        /// </summary>
        static void FileWatcherUpdate(object sender, ErrorEventArgs e)
        {
            m_fileWatcher.Dispose();
            m_fileWatcher = null;
            UpdateFileWatcher();
            FileWatcherUpdate(m_strDatabaseDirectory, true);
        }

        static void FileWatcherUpdate(object sender, RenamedEventArgs e)
        {
            FileWatcherUpdate(Directory.GetParent(e.FullPath).FullName, true);
        }

        /// <summary>
        /// A deletion may have removed the watched folder itself, so the watcher is checked first
        /// and the parent is invalidated with sub-levels; a creation invalidates only the parent
        /// level.
        /// </summary>
        static void FileWatcherUpdate(object sender, FileSystemEventArgs e)
        {
            if (e.ChangeType == WatcherChangeTypes.Deleted)
            {
                UpdateFileWatcher();
                FileWatcherUpdate(Directory.GetParent(e.FullPath).FullName, true);
            }
            else if (e.ChangeType == WatcherChangeTypes.Created)
            {
                FileWatcherUpdate(Directory.GetParent(e.FullPath).FullName, false);
            }
        }

        /// <summary>
        /// A path naming an existing file is narrowed to its folder. A missing folder is logged and
        /// ignored, as is a path CatalogPathInfo cannot split into parts. For each node the walk
        /// follows the parts down its searcher's sub-levels, stops at the first part with no match,
        /// and invalidates any non-null level reached.
        /// </summary>
        static void FileWatcherUpdate(string changedDirectory, bool updateSubLevels)
        {
            FileInfo fi = new FileInfo(changedDirectory);
            if (fi.Exists)
            {
                changedDirectory = fi.DirectoryName;
            }

            if (!Directory.Exists(changedDirectory))
            {
                if (DatabasesV2.logger.IsErrorEnabled)
                    DatabasesV2.logger.Error("Changed Directory doesn't exist: " + changedDirectory);
                return;
            }

            IDatabaseSearcher level;
            
            var cpi = CatalogPathInfo.GetPartsForPath(changedDirectory);
            if (cpi == null)
                return;

            foreach (var nii in ObjectCatalog.Nodes)
            {
                level = nii.DatabaseSearcher;
                foreach (var v in cpi)
                {
                    if (!level.SubLevels.TryGetValue(v, out level))
                        break;
                }

                if (level != null)
                    level.InvalidateLevel(updateSubLevels);
            }
            // Stop then Start restarts the 1.5-second countdown, so each change delays the update
            // event.
            m_dirEventTimer.Stop();
            m_dirEventTimer.Start();
        }

        /// <summary>
        /// Runs on a thread-pool thread, since the timer has no synchronizing object; the event is
        /// raised with a null sender.
        /// </summary>
        static void m_dirEventTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            m_dirEventTimer.Stop();
            ObjectCatalog.s_catalogUpdated.Invoke(null, EventArgs.Empty);
        }
    }
}
