/*
 * Keeps a module data object's custom definition files on disk in one folder per data GUID, with a
 * legacy V1 location and a current V2 location. Files are read and written as packages through
 * PackageManager and ModuleDataStoreSectionV2. Instance methods work on the owner's V2 folder. The
 * static UpdateFile and UpdateCustomData find their target folder from a module id and GUID: they
 * copy the raw bytes when the target file is missing and otherwise load into the existing package,
 * merging or replacing. ConvertV1ToV2 moves V1 files into the database and removes the V1 folder.
 * While the owner's node has ForceReload set to All or Custom, GetFiles, SaveFile and OpenFile
 * behave as if no files exist.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using ElnoVan;
using BRIROTO.DataModel.Package;

namespace BRIROTO.DataModel
{
    public class CustomDefinitionData
    {
        private static log4net.ILog logger = log4net.LogManager.GetLogger(typeof(CustomDefinitionData));
        private string m_saveFolderV1;
        private string m_saveFolderV2;
        /// <summary>
        /// The owner supplies the data GUID, the node, the module id, the initialisation result and
        /// the list of custom files.
        /// </summary>
        private ICustomDefModuleData m_owner;

        internal string SaveFolder
        {
            get { return m_saveFolderV2; }
        }
        internal string SubFolder { get; private set; }
        /// <summary>
        /// Only path strings are computed here; nothing on disk is read or created.
        /// </summary>
        internal CustomDefinitionData(ICustomDefModuleData owner, ModuleId id)
        {
            m_owner = owner;
            m_saveFolderV1 = GetCustomSaveFolderV1(owner.DataGuid, id);
            SaveCustomSaveFolderV2(owner.DataGuid, id);
        }
        /// <summary>
        /// This runs only when the owner implements the V1 interface. V1 files whose name is absent
        /// from the V2 folder are saved through SaveV1CustomDataToDb, and V1 files whose name
        /// already exists in V2 are skipped. An exception during copying propagates and leaves the
        /// V1 folder in place. A failure deleting the folder is only logged.
        /// </summary>
        internal void ConvertV1ToV2()
        {
            var v1 = m_owner as V1Files.IModuleDataCustomDefV1;
            if (v1.IsNull())
            {
                return;
            }

            HashSet<string> v1File = GetFiles(m_saveFolderV1);
            HashSet<string> v2Files = GetFiles(m_saveFolderV2);
            foreach (var f in v1File)
            {
                if (!v2Files.Contains(f))
                {
                    //load file with v1 stuff
                    DatabaseStream store = new DatabaseStream(m_saveFolderV1 + "\\" + f);
                    using (Stream s = store.GetReadStream())
                    {
                        V1Files.StoreInfoV1.SaveV1CustomDataToDb(m_owner as V1Files.IModuleDataCustomDefV1, f, s);
                    }
                }
            }
            try
            {
                DirectoryInfo di = new DirectoryInfo(m_saveFolderV1);
                if (di.Exists)
                {
                    di.Delete(true);
                }
            }
            catch (Exception e)
            {
                logger.Error("Error deleting v1 custom definition data directory: " + m_saveFolderV1, e);
            }
        }
        /// <summary>
        /// With forceEmptyPackage the package is requested with FileMode.Create, write access and
        /// no source stream. Otherwise it is opened by path alone.
        /// </summary>
        private static PackageManager GetPackage(string subFolder, string file, string packageSubFolder, bool forceEmptyPackage)
        {
            PackageManager package;
            if (forceEmptyPackage)
                package = PackageManager.GetPackage(null, FileMode.Create, FileAccess.Write, subFolder + @"\" + file, true);
            else
                package = PackageManager.GetPackage(subFolder + @"\" + file, true);
            return package;
        }
        [DebuggerStepThrough]
        internal static string GetCustomSaveFolderV1(Guid guid, ModuleId id)
        {
            // The 16 GUID bytes encode to 24 Base64 characters ending in "==". Only '/' is
            // replaced, because it is a path separator; '+' and '=' stay as they are.
            return V1Files.DatabasesV1.PathForDatabase(id, false) + @"\D_" + Convert.ToBase64String(guid.ToByteArray()).Replace('/', '-');
        }
        [DebuggerStepThrough]
        private void SaveCustomSaveFolderV2(Guid guid, ModuleId id)
        {
            SubFolder = GetSubFolderName(guid);
            m_saveFolderV2 = DatabasesV2.PathForDatabase(id.AllIdParts, false) +
                @"\" + SubFolder;
        }

        /// <summary>
        /// GetGuidForFolderName reverses this: it strips "E_" and maps '-' back to '/'.
        /// </summary>
        public static string GetSubFolderName(Guid guid)
        {
            return "E_" + Convert.ToBase64String(guid.ToByteArray()).Replace('/', '-');
        }
        /// <summary>
        /// A name without "E_" throws ArgumentException. Invalid Base64 throws FormatException, and
        /// a decoded length other than 16 bytes makes the Guid constructor throw.
        /// </summary>
        public static Guid GetGuidForFolderName(string folder)
        {
            if (!folder.StartsWith("E_"))
                throw new ArgumentException("Folder must be proper custom data folder");
            string g = folder.Substring(2).Replace('-', '/');
            byte[] bytes = Convert.FromBase64String(g);
            Guid guid = new Guid(bytes);
            return guid;
        }
        /// <summary>
        /// Only top-level file names are returned, not paths.
        /// </summary>
        public IEnumerable<string> GetFiles()
        {
            if (m_owner.Node.IsNotNull())
            {
                ForceReloadOptions forceReload = m_owner.Node.ForceReload;
                if (forceReload == ForceReloadOptions.All || forceReload == ForceReloadOptions.Custom)
                {
                    //fake out no files exist if the node was just updated
                    return new List<string>();
                }
            }

            return GetFiles(m_saveFolderV2);
        }

        /// <summary>
        /// A missing folder yields an empty set rather than an exception.
        /// </summary>
        private static HashSet<string> GetFiles(string saveFolder)
        {
            DirectoryInfo di = new DirectoryInfo(saveFolder);
            if (!di.Exists)
                return new HashSet<string>();
            FileInfo[] files = di.GetFiles("*", SearchOption.TopDirectoryOnly);
            HashSet<string> files2 = new HashSet<string>();
            for (int i = 0; i < files.Length; ++i)
            {
                files2.Add(files[i].Name);
            }
            return files2;
        }
        public bool FileExists(string file)
        {
            FileInfo f = GetFileInfoV2(file);
            return f.Exists;
        }
        public void DeleteFile(string file)
        {
            FileInfo f = GetFileInfoV2(file);
            if (!f.Exists)
                return;
            f.Delete();
        }
        /// <summary>
        /// The directory of the combined path must equal the save folder under an exact,
        /// case-sensitive comparison. A name such as "sub\x" or "..\x" throws.
        /// </summary>
        FileInfo GetFileInfoV2(string file)
        {
            FileInfo f = new FileInfo(m_saveFolderV2 + "\\" + file);
            if (f.DirectoryName != m_saveFolderV2)
                throw new ArgumentException("folder structure isn't allowed in the path");
            return f;
        }
        /// <summary>
        /// The comparison uses the full folder path with trailing separators trimmed and ignores
        /// case. For example, folder "C:\Db\E_x\" with "a.dat" gives "C:\Db\E_x", which matches,
        /// while "..\a.dat" gives "C:\Db" and throws.
        /// </summary>
        private static FileInfo GetFileInfoInFolder(string folder, string file)
        {
            FileInfo f = new FileInfo(folder + @"\" + file);
            string fullFolder = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            if (!string.Equals(f.DirectoryName, fullFolder, StringComparison.OrdinalIgnoreCase))
                throw new ArgumentException("folder structure isn't allowed in the path");
            return f;
        }

        /// <summary>
        /// Each file goes through OpenFile. A file that fails is logged and left out, so the result
        /// can be shorter than the owner's file list.
        /// </summary>
        public List<ValuePair<string, Storage.MelvizaModuleDataStoreSection>> SaveAllCustomData()
        {
            List<ValuePair<string, Storage.MelvizaModuleDataStoreSection>> allData = new List<ValuePair<string, Storage.MelvizaModuleDataStoreSection>>();
            List<string> files = m_owner.GetAllCustomFiles();
            foreach (var file in files)
            {
                //this forces the save file to be converted
                try
                {
                    allData.Add(new ValuePair<string, Storage.MelvizaModuleDataStoreSection>(file, OpenFile(file)));
                }
                catch (Exception e)
                {
                    logger.Error("Error opening file to convert to v1", e);
                }
            }
            return allData;
        }

        /// <summary>
        /// Only handles are built here; no file is opened until GetStream is called.
        /// </summary>
        internal List<CustomDataStream> GetAllCustomData()
        {
            List<CustomDataStream> res = new List<CustomDataStream>();
            List<string> files = m_owner.GetAllCustomFiles();
            foreach (var file in files)
            {
                res.Add(new CustomDataStream(m_saveFolderV2, file));
            }
            return res;
        }
        /// <summary>
        /// The stream is rewound after the version is read, so the stored bytes include the version
        /// header.
        /// </summary>
        private static VersionedSavingData<string> GetDataForFilesV1(string saveFolder)
        {
            HashSet<string> files = GetFiles(saveFolder);
            VersionedSavingData<string> res = new VersionedSavingData<string>();
            foreach (var file in files)
            {
                using (var s = File.OpenRead(saveFolder + "\\" + file))
                {
                    var br = new BinaryReader(s);
                    var v = StreamHelper.ReadVersion(br);
                    s.Seek(0, SeekOrigin.Begin);
                    res.SetData(file, v, StreamHelper.ToByteArray(s));
                }
            }
            return res;
        }
        /// <summary>
        /// A store with no ModuleID in its header is stamped with the owner's GUID, module id and
        /// initialised version; an existing header is kept. When merge is false, the package is
        /// opened empty, so the file is rebuilt from the store alone.
        /// </summary>
        public void SaveFile(string file, Storage.MelvizaModuleDataStoreSection store, bool merge)
        {
            if (m_owner.Node.IsNotNull())
            {
                ForceReloadOptions forceReload = m_owner.Node.ForceReload;
                if (forceReload == ForceReloadOptions.All || forceReload == ForceReloadOptions.Custom)
                {
                    //fake out no files exist if the node was just updated
                    merge = false;
                }
            }

            UnknownId id = new UnknownId(m_owner.Owner.ModuleID.AllIdParts);
            if (store.ModuleDataHeader.ModuleID.IsNull())
            {
                store.ModuleDataHeader.DataGuid = m_owner.DataGuid;
                store.ModuleDataHeader.ModuleID = id;
                store.ModuleDataHeader.SavedVersion = m_owner.InitResult.InitializedTo;
            }
            
            using (var p = GetPackage(m_saveFolderV2, file, string.Empty, !merge))
            {
                var ps = new ModuleDataStoreSectionV2(string.Empty, p);
                ps.LoadData(store, m_owner, merge);
                p.Save();
            }
        }


        /// <summary>
        /// A missing target file is created from the raw stream, copied from its current position.
        /// An existing target is opened as a package, loaded from the incoming package, and saved.
        /// </summary>
        public static void UpdateFile(ModuleId moduleId, Guid moduleDataGuid, string file, Stream storeStream, bool merge)
        {
            string folder = DatabasesV2.PathForDatabase(moduleId.AllIdParts, false) +
                @"\" + GetSubFolderName(moduleDataGuid);
            FileInfo fileInfo = GetFileInfoInFolder(folder, file);
            if (!fileInfo.Exists)
            {
                //if no file just create it here
                fileInfo.Directory.Create();
                using (Stream f = fileInfo.Open(FileMode.Create, FileAccess.Write, FileShare.None))
                {
                    StreamHelper.CopyTo(storeStream, f);
                }
                return;
            }

            using (var fp = GetPackage(folder, file, string.Empty, !merge))
            {
                using (var nf = PackageManager.GetPackage(storeStream, FileMode.Open,
                        FileAccess.Read, string.Empty, false))
                {
                    var fpStore = new ModuleDataStoreSectionV2(string.Empty, fp);
                    var nfStore = new ModuleDataStoreSectionV2(string.Empty, nf);
                    fpStore.LoadData(nfStore, merge);
                }
                fp.Save();
            }
        }
        /// <summary>
        /// Reading the header moves the stream forward. That is why the missing-file branch
        /// disposes the package and rewinds to startPosition before copying, so that the whole
        /// package is written, and why the stream must be seekable.
        /// </summary>
        public static void UpdateCustomData(Stream customDataStream, bool merge)
        {
            long startPosition = customDataStream.Position;
            ModuleId id;
            Guid dataGuid;
            string fileName;
            using (
                var p = PackageManager.GetPackage(customDataStream, FileMode.Open, FileAccess.Read, string.Empty, false))
            {
                var ps = new ModuleDataStoreSectionV2(string.Empty, p);
                id = ps.HeaderStore.Store.ModuleID;
                dataGuid = ((ModuleDataStoreFileV2)ps.HeaderStore).ModuleDataStore.DataGuid;
                fileName = ((ModuleDataStoreFileV2)ps.HeaderStore).FileName;
                string folder = DatabasesV2.PathForDatabase(id.AllIdParts, false) +
                    @"\" + GetSubFolderName(dataGuid);
                FileInfo fileInfo = GetFileInfoInFolder(folder, fileName);
                if (!fileInfo.Exists)
                {
                    //if no file just create it here
                    ps = null;
                    p.Dispose();
                    customDataStream.Position = startPosition;
                    fileInfo.Directory.Create();
                    using (Stream f = fileInfo.Create())
                    {
                        StreamHelper.CopyTo(customDataStream, f);
                    }
                    return;
                }
                using (var fp = PackageManager.GetPackage(fileInfo.FullName, true))
                {
                    var fpStore = new ModuleDataStoreSectionV2(string.Empty, fp);
                    fpStore.LoadData(ps, merge);
                    fp.Save();
                }
            }
        }

        /// <summary>
        /// The caller owns the returned stream and must dispose it.
        /// </summary>
        public Stream GetCustomDataAsStream(string file)
        {
            return PackageManager.GetPackageStream(m_saveFolderV2 + "\\" + file);
        }

        /// <summary>
        /// A package that yields no header produces an empty section. Otherwise its header and
        /// every module data entry are copied into a new section keyed by each entry's DataGuid.
        /// </summary>
        public Storage.MelvizaModuleDataStoreSection OpenFile(string file)
        {
            bool forceEmptyPackage = false;
            if (m_owner.Node.IsNotNull())
            {
                ForceReloadOptions forceReload = m_owner.Node.ForceReload;
                if (forceReload == ForceReloadOptions.All || forceReload == ForceReloadOptions.Custom)
                {
                    //fake out no files exist if the node was just updated
                    forceEmptyPackage = true;
                }
            }

            using (var p = GetPackage(m_saveFolderV2, file, string.Empty, forceEmptyPackage))
            {
                var ps = new ModuleDataStoreSectionV2(m_owner, string.Empty, p);
                if (ps.HeaderStore.IsNull())
                {
                    return new Storage.MelvizaModuleDataStoreSection();
                }
                var ds = new Storage.MelvizaModuleDataStoreSection();
                ds.Header = ps.HeaderStore.Store;
                var r1 = ps.GetMelvizaStore();
                foreach (var m in r1.ModuleData.Values)
                {
                    ds.ModuleData.Add(m.DataGuid, m);
                }
                return ds;
            }
        }
    }
    /// <summary>
    /// Holds only the folder and the file name. Each GetStream call opens a new package stream,
    /// which the caller must dispose.
    /// </summary>
    public class CustomDataStream
    {
        private string m_saveFolder;
        public string FileName { get; private set; }
        internal CustomDataStream(string folder, string fileName)
        {
            m_saveFolder = folder;
            FileName = fileName;
        }

        public Stream GetStream()
        {
            return PackageManager.GetPackageStream(m_saveFolder + "\\" + FileName);
        }
    }
}
