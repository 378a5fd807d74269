namespace ElnoVan
{
    using System;
    using System.IO;
    using OpenMcdf;

    /// <summary>
    /// STGM access, sharing and creation flags of a structured storage, under the names the
    /// callers use.
    /// </summary>
    [Flags]
    public enum MfcStorageFlags
    {
        Read = 0x0,
        ModeRead = Read,
        Readonly = Read,
        STGM_READ = Read,
        Write = 0x1,
        StgReadWrite = 0x2,
        STGM_READWRITE = StgReadWrite,
        StgShareExclusive = 0x10,
        STGM_SHARE_EXCLUSIVE = StgShareExclusive,
        ShareDenyWrite = 0x20,
        Create = 0x1000,
        NoScratch = 0x100000,
    }

    /// <summary>
    /// STGC commit flags.
    /// </summary>
    [Flags]
    public enum CommitFlags
    {
        SendChanges = 0x0,
        STGC_ONLYIFCURRENT = 0x2,
        Consolidate = 0x8,
        STGC_RELEASESTGLOCK = 0x10,
    }

    /// <summary>
    /// A storage (a folder) of a compound document file such as a .ddb or .dno file, handed on
    /// to OpenMcdf. The file is written in place; Commit of the root storage flushes it and
    /// Dispose of the root storage closes it.
    /// </summary>
    public class MfcStorage : IDisposable
    {
        private static readonly byte[] s_signature = { 0xD0, 0xCF, 0x11, 0xE0, 0xA1, 0xB1, 0x1A, 0xE1 };

        private readonly RootStorage m_root;
        private readonly Storage m_storage;

        private MfcStorage(RootStorage root, Storage storage)
        {
            m_root = root;
            m_storage = storage;
        }

        /// <summary>
        /// True when the file exists and starts with the compound document signature.
        /// </summary>
        public static bool IsStorageFile(string path)
        {
            if (!File.Exists(path))
                return false;
            byte[] head = new byte[s_signature.Length];
            using (FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                if (stream.Read(head, 0, head.Length) != head.Length)
                    return false;
            }
            for (int i = 0; i < head.Length; i++)
            {
                if (head[i] != s_signature[i])
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Opens the root storage of an existing file, for writing when the flags ask for it.
        /// Null when the file is no compound document.
        /// </summary>
        public static MfcStorage OpenStorageFile(string path, MfcStorageFlags flags)
        {
            if (!IsStorageFile(path))
                return null;
            FileAccess access = IsWriteMode(flags) ? FileAccess.ReadWrite : FileAccess.Read;
            RootStorage root = RootStorage.Open(path, FileMode.Open, access, StorageModeFlags.None);
            return new MfcStorage(root, root);
        }

        /// <summary>
        /// Creates a new file, replacing one that is there, and returns its root storage. The
        /// folders of its path are made first (a drive database's name holds its brand, language
        /// and family folders).
        /// </summary>
        public static MfcStorage CreateStorageFile(string path)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
            RootStorage root = RootStorage.Create(path, OpenMcdf.Version.V3, StorageModeFlags.None);
            return new MfcStorage(root, root);
        }

        /// <summary>
        /// Opens a sub-storage; null when there is none of that name.
        /// </summary>
        public MfcStorage OpenStorage(string name, MfcStorageFlags flags)
        {
            Storage storage;
            if (!m_storage.TryOpenStorage(name, out storage))
                return null;
            return new MfcStorage(null, storage);
        }

        /// <summary>
        /// Creates a sub-storage; an entry of that name is replaced.
        /// </summary>
        public MfcStorage CreateStorage(string name, MfcStorageFlags flags)
        {
            if (m_storage.ContainsEntry(name))
                m_storage.Delete(name);
            return new MfcStorage(null, m_storage.CreateStorage(name));
        }

        /// <summary>
        /// Opens a stream of this storage; null when there is none of that name.
        /// </summary>
        public MfcStream OpenStream(string name, MfcStorageFlags flags)
        {
            CfbStream stream;
            if (!m_storage.TryOpenStream(name, out stream))
                return null;
            return new MfcStream(stream);
        }

        /// <summary>
        /// Creates an empty stream; an entry of that name is replaced.
        /// </summary>
        public MfcStream CreateStream(string name, MfcStorageFlags flags)
        {
            if (m_storage.ContainsEntry(name))
                m_storage.Delete(name);
            return new MfcStream(m_storage.CreateStream(name));
        }

        /// <summary>
        /// Writes the changes to the file. The changes of a sub-storage reach the file with the
        /// root's commit or close.
        /// </summary>
        public void Commit(CommitFlags flags = CommitFlags.SendChanges)
        {
            if (m_root != null)
                m_root.Flush((flags & CommitFlags.Consolidate) != 0);
        }

        public void Dispose()
        {
            if (m_root != null)
                m_root.Dispose();
        }

        private static bool IsWriteMode(MfcStorageFlags flags)
        {
            return (flags & (MfcStorageFlags.Write | MfcStorageFlags.StgReadWrite | MfcStorageFlags.Create)) != 0;
        }
    }

    /// <summary>
    /// A stream of a compound document storage.
    /// </summary>
    public class MfcStream : Stream
    {
        private readonly Stream m_stream;

        internal MfcStream(Stream stream)
        {
            m_stream = stream;
        }

        public override bool CanRead { get { return m_stream.CanRead; } }
        public override bool CanSeek { get { return m_stream.CanSeek; } }
        public override bool CanWrite { get { return m_stream.CanWrite; } }
        public override long Length { get { return m_stream.Length; } }

        public override long Position
        {
            get { return m_stream.Position; }
            set { m_stream.Position = value; }
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            return m_stream.Read(buffer, offset, count);
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            m_stream.Write(buffer, offset, count);
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            return m_stream.Seek(offset, origin);
        }

        public override void SetLength(long value)
        {
            m_stream.SetLength(value);
        }

        public override void Flush()
        {
            m_stream.Flush();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                m_stream.Dispose();
            base.Dispose(disposing);
        }
    }
}
