/*
 * Models a tree of catalog database directories, with one DatabaseSearcher per level. Each
 * searcher lazily scans its directory for subdirectories whose names parse as ModuleCatalogIdPart.
 * It also caches its database file paths and whether either file exists. Setting
 * DataUpdatedSinceLastRead to true, or calling InvalidateLevel, clears those caches and marks
 * every ancestor; the next SubLevels read rescans and reuses existing child searchers for ids
 * still on disk. DatabaseStream holds a database file's bytes in memory: read streams are views
 * over the current byte array, and closing a non-empty write stream replaces that array and
 * rewrites the file. Each searcher's caches are guarded by locking the instance.
 */
using System;
using System.Collections.Generic;
using System.IO;

using ElnoVan;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel.ConfigXml;

namespace BRIROTO.DataModel
{
    class DatabaseSearcher : IDatabaseSearcher
    {
        /// <summary>
        /// True when this level must be rescanned or when a descendant was marked changed.
        /// Ancestors learn of descendant changes only through the setter below.
        /// </summary>
        public bool DataUpdatedSinceLastRead
        {
            get { return m_dataUpdatedSinceLastRead || m_subDirUpdatedSinceLastRead; }
            set
            {
                lock (this)
                {
                    this.m_dataUpdatedSinceLastRead = value;
                    if (m_dataUpdatedSinceLastRead)
                    {
                        // Walks up through ParentLevel so each ancestor reports a change below it.
                        // The walk stops at the root or at a parent that is not a
                        // DatabaseSearcher.
                        for (DatabaseSearcher parent = this.ParentLevel as DatabaseSearcher; parent != null; parent = parent.ParentLevel as DatabaseSearcher)
                        {
                            parent.m_subDirUpdatedSinceLastRead = true;
                        }

                        // Dropping the cached existence flag and paths forces HasDatabase and both
                        // path properties to recompute from disk on their next read.
                        m_hasDatabase = null;
                        m_databasePathV2 = null;
                        m_databasePathV1 = null;
                    }
                }
            }
        }

        IDatabaseSearcher m_ParentLevel;

        /// <summary>
        /// The catalog position of this level; it supplies the database directory, the XML
        /// directory and both database file paths.
        /// </summary>
        CatalogPathInfo m_currentLevel;

        public ModuleCatalogIdPart CurrentLevel { get { return m_currentLevel.IdPart; } }
        string m_databasePathV2;
        string DatabasePathV2
        {
            get
            {
                lock (this)
                {
                    // Computed once and reused until a data update or InvalidateLevel sets the
                    // field back to null.
                    if (m_databasePathV2 == null)
                    {
                        m_databasePathV2 = m_currentLevel.GetDatabasePathV2();
                    }
                }
                return m_databasePathV2;
            }
        }
        string m_databasePathV1;
        string DatabasePathV1
        {
            get
            {
                lock (this)
                {
                    if (m_databasePathV1 == null)
                    {
                        m_databasePathV1 = m_currentLevel.GetDatabasePathV1();
                    }
                }
                return m_databasePathV1;
            }
        }

        public string XmlPath { get { return m_currentLevel.XmlDirectory; } }

        /// <summary>
        /// Null means unknown. The first read of HasDatabase fills it by checking the V2 path and
        /// then the V1 path, so a level with only the older file still counts as having a database.
        /// </summary>
        bool? m_hasDatabase = null;
        public bool HasDatabase
        {
            get
            {
                lock (this)
                {
                    if (m_hasDatabase == null)
                    {
                        m_hasDatabase = File.Exists(DatabasePathV2) || File.Exists(DatabasePathV1);
                    }
                }
                return (bool)m_hasDatabase;
            }
        }

        /// <summary>
        /// When true, HasPrimaryDatabase is false even if a database file exists. New children
        /// inherit this value, OR'ed with their configured ExcludePrimaryModule values.
        /// </summary>
        bool m_excludePrimaryModule;

        public bool HasPrimaryDatabase { get { return HasDatabase && (!m_excludePrimaryModule); } }

        /// <summary>
        /// Child searchers keyed by id part. Each rescan replaces this list with a new one rather
        /// than clearing it.
        /// </summary>
        SortedList<ModuleCatalogIdPart, IDatabaseSearcher> m_subLevels = new SortedList<ModuleCatalogIdPart, IDatabaseSearcher>();
        ReadOnlySortedList<ModuleCatalogIdPart, IDatabaseSearcher> m_roSubLevels;
        ConfigDbLevelInfo m_inputData;

        /// <summary>
        /// Both start true, so the first SubLevels read scans the directory.
        /// </summary>
        bool m_dataUpdatedSinceLastRead = true;
        bool m_subDirUpdatedSinceLastRead = true;

        public ReadOnlySortedList<ModuleCatalogIdPart, IDatabaseSearcher> SubLevels
        {
            get
            {
                lock (this)
                {
                    // The flag is cleared before scanning. If the scan throws, the entries
                    // collected so far are kept until the level is marked updated again.
                    if (this.m_dataUpdatedSinceLastRead)
                    {
                        this.m_dataUpdatedSinceLastRead = false;
                        // The old list is kept only to look up existing children; new entries go
                        // into a fresh list, and the old one is not changed afterwards.
                        SortedList<ModuleCatalogIdPart, IDatabaseSearcher> saved = this.m_subLevels;
                        this.m_subLevels = new SortedList<ModuleCatalogIdPart, IDatabaseSearcher>();
                        this.m_roSubLevels = new ReadOnlySortedList<ModuleCatalogIdPart, IDatabaseSearcher>(this.m_subLevels);

                        DirectoryInfo dir = new DirectoryInfo(this.m_currentLevel.DatabaseDirectory);
                        if (dir.Exists)
                        {
                            try
                            {
                                foreach (DirectoryInfo subdir in dir.GetDirectories())
                                {
                                    ModuleCatalogIdPart nextId;
                                    if (ModuleCatalogIdPart.TryParse(subdir.Name, out nextId))
                                    {
                                        IDatabaseSearcher saved_Searcher;
                                        // Reusing the existing child keeps its cached paths, flags
                                        // and subtree, so a rescan does not rebuild the whole tree
                                        // below it.
                                        if (saved.TryGetValue(nextId, out saved_Searcher))
                                        {
                                            this.m_subLevels[nextId] = saved_Searcher;
                                        }
                                        else
                                        {
                                            ConfigDbLevelInfo inputSearcher =  null;
                                            // Example: if this level excludes the primary module,
                                            // every new child does too. If it does not, a child
                                            // whose config data has two entries, one with
                                            // ExcludePrimaryModule true, gets true. A subdirectory
                                            // with no matching config child gets this level's
                                            // value and null input data.
                                            bool inputSearcherVal = this.m_excludePrimaryModule;

                                            if (m_inputData != null && m_inputData.Children.TryGetValue(nextId, out inputSearcher))
                                            {
                                                if (inputSearcher.CommonData != null)
                                                {
                                                    foreach (CommonDataIuxInfo info in inputSearcher.CommonData.GetInfoForThisLevel())
                                                    {
                                                        inputSearcherVal |= info.ExcludePrimaryModule;
                                                    }
                                                }
                                            }

                                            // Each new child gets a CatalogPathInfo built from
                                            // this level plus the id. ParentLevel links it back so
                                            // the setter can pass change marks upward.
                                            this.m_subLevels[nextId] = new DatabaseSearcher()
                                            {
                                                ParentLevel = this,
                                                m_currentLevel = new CatalogPathInfo(this.m_currentLevel, nextId),
                                                m_inputData = inputSearcher,
                                                m_excludePrimaryModule = inputSearcherVal
                                            };
                                        }
                                    }
                                }
                            }
                            catch (FileNotFoundException e) { logger.Debug("warning: accessed folder after it was deleted",e); }
                            catch (DirectoryNotFoundException e) { logger.Debug("warning: accessed directory after it was deleted", e); }
                            catch (Exception e) { logger.Debug("warning: random exception probably related to deleting folders.", e); }
                        }
                    }
                }
                // The returned wrapper is the one built with the list from the most recent scan.
                return this.m_roSubLevels;
            }
        }

        private static log4net.ILog logger = log4net.LogManager.GetLogger(typeof(DatabaseSearcher));

        /// <summary>
        /// This constructor creates database searchers for all subdirectories of
        /// the given directory path, and for each subdirectory recursively.
        /// </summary>
        internal DatabaseSearcher(ConfigDbLevelInfo inputData)
        {
            // The searcher is rooted at the root config level; the argument only supplies the path
            // of id parts that must exist beneath it.
            this.m_inputData = ConfigDbLevelInfo.Root;
            this.m_currentLevel = m_inputData.DirectoryPath;

            // The root itself reports no primary database, and children created under it start
            // with the exclusion set.
            this.m_excludePrimaryModule = true;

            List<ModuleCatalogIdPart> allParts = new List<ModuleCatalogIdPart>();

            // Collects id parts from the given level up to, but not including, the root. The
            // reverse below puts them root-first. Example: levels Root, A, B give [B, A], then [A,
            // B].
            while (inputData.Parent != null)
            {
                allParts.Add(inputData.DirectoryPath.IdPart);
                inputData = inputData.Parent;
            }
            allParts.Reverse();

            UnknownId inputId = new UnknownId(allParts);

            DatabaseSearcher inputSearcher = this;
			bool iisP = false;
            // ExcludePrimaryModule is OR'ed over all type info for the full id and applied only to
            // the final searcher after the walk.
            List<CommonDataIuxInfo> tdl = FullLevelInfo<CommonDataIuxInfo>.GetAllTypeInfo(inputId).ResponseData;
            foreach (CommonDataIuxInfo td in tdl)
            {
                iisP |= td.ExcludePrimaryModule;
            }
            

            for (int i = 0; i < allParts.Count; i++)
            {
                // Each SubLevels read here triggers that level's scan. A missing part gets its
                // directory created and the level marked updated, so the following SubLevels read
                // rescans and finds the new directory.
                if (!inputSearcher.SubLevels.ContainsKey(allParts[i]))
                {
                    Directory.CreateDirectory(inputSearcher.m_currentLevel.DatabaseDirectory + allParts[i].ToString());
                    inputSearcher.DataUpdatedSinceLastRead = true;
                }
                inputSearcher = inputSearcher.SubLevels[allParts[i]] as DatabaseSearcher;
            }
            inputSearcher.m_excludePrimaryModule = iisP;
        }

        /// <summary>
        /// Used only by SubLevels to create children; their fields are set by the object
        /// initializer.
        /// </summary>
        private DatabaseSearcher() { }

        public IDatabaseSearcher ParentLevel
        {
            get { return this.m_ParentLevel; }
            private set { this.m_ParentLevel = value; }
        }

        /// <summary>
        /// Marks this level changed, which also marks ancestors and clears cached paths, and, if
        /// asked, does the same recursively for every child currently listed. Children are not
        /// rescanned here; that waits for the next SubLevels read.
        /// </summary>
        public void InvalidateLevel(bool invalidateChildren)
        {
            lock (this)
            {
                this.DataUpdatedSinceLastRead = true;

                this.m_hasDatabase = null;
                this.m_databasePathV2 = null;
                this.m_databasePathV1 = null;

                if (invalidateChildren)
                {
                    foreach (IDatabaseSearcher db in this.m_subLevels.Values)
                    {
                        db.InvalidateLevel(invalidateChildren);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Holds one database file in memory. The file is read once at construction; later reads come
    /// from memory, and completed writes go to memory and then to disk.
    /// </summary>
    class DatabaseStream
    {
        public string FilePath { get; private set; }


        System.Threading.ReaderWriterLock m_lock = new System.Threading.ReaderWriterLock();



        /// <summary>
        /// Null when the file did not exist or could not be read. WriteDone replaces it as a whole
        /// array and never modifies it in place.
        /// </summary>
        byte[] m_savedData;

        public DatabaseStream(string filePath)
        {
            this.FilePath = filePath;
            // With no file, m_savedData stays null and GetReadStream returns null until a write
            // completes.
            if (!File.Exists(filePath)) return;

            try
            {
                // FileShare.Read lets other readers open the file while it is copied.
                using (FileStream stream = File.Open(filePath, FileMode.OpenOrCreate, FileAccess.Read, FileShare.Read))
                {
                    MemoryStream mStream = new MemoryStream();
                    StreamHelper.CopyTo(stream, mStream);

                    m_savedData = mStream.ToArray();
                }
            }
            catch (Exception e)
            {
                if(ObjectCatalog.logger.IsErrorEnabled == true)
                    { ObjectCatalog.logger.Error("Could not open database: DatabaseStream Constructor", e); }
            }
        }


        public Stream GetReadStream()
        {
            // Reading the field once into a local means a concurrent WriteDone swap cannot change
            // the array between the null check and building the stream.
            byte[] saved = m_savedData;
            if (saved.IsNull()) return null;

            // Each caller gets its own stream position over the shared array. The stream is
            // created non-writable, so readers cannot change the cached bytes.
            return new DatabaseReadStream(this, saved);
        }

        public Stream GetWriteStream()
        {
            // Data written to the returned stream is committed only when the stream is closed.
            return new DatabaseWriteStream(this);
        }

        internal void WriteDone(DatabaseWriteStream databaseWriteStream)
        {
            // An empty write leaves both the cached data and the file unchanged.
            if (databaseWriteStream.Length == 0) return;

            byte[] arr = databaseWriteStream.ToArray();
            // Memory is updated before the file. If writing the file fails, later reads still get
            // the new data and only a log entry records the failure.
            m_savedData = arr;
            try
            {
                FileInfo info = new FileInfo(FilePath);
                // Makes sure the target folder exists, so saving into a new catalog level works.
                Directory.CreateDirectory(info.DirectoryName);
                // Create truncates an existing file, so a shorter write leaves no old trailing
                // bytes of the file in place.
                using (FileStream fs = info.Open(FileMode.Create, FileAccess.Write, FileShare.None))
                {
                    fs.Write(arr, 0, arr.Length);
                }
            }
            catch (Exception e)
            {
                if (ObjectCatalog.logger.IsErrorEnabled == true)
                    { ObjectCatalog.logger.Error("Could not open database: Saving database", e); }
            }
        }
    }

    /// <summary>
    /// A read-only MemoryStream view over a DatabaseStream's byte array; the owner reference is
    /// only stored.
    /// </summary>
    class DatabaseReadStream : System.IO.MemoryStream
    {
        DatabaseStream m_ownerStream;

        internal DatabaseReadStream(DatabaseStream owner, byte[] data)
            : base(data, false)
        {
            m_ownerStream = owner;
        }
    }
    /// <summary>
    /// Buffers written bytes in memory and hands them to the owner on Close.
    /// </summary>
    class DatabaseWriteStream : System.IO.MemoryStream
    {
        DatabaseStream m_ownerStream;
        internal DatabaseWriteStream(DatabaseStream owner)
        {
            m_ownerStream = owner;
        }

        /// <summary>
        /// Disposing the stream also ends up here because Stream.Dispose calls Close, so a using
        /// block saves the data.
        /// </summary>
        public override void Close()
        {
            lock (this)
            {
                // The owner is cleared after the first hand-off, so a second Close or Dispose does
                // not save again.
                if (m_ownerStream.IsNotNull())
                {
                    m_ownerStream.WriteDone(this);
                    m_ownerStream = null;
                }
            }
            // base.Close runs last because WriteDone reads Length, and MemoryStream's Length
            // throws once the stream is closed.
            base.Close();
        }
    }
}
