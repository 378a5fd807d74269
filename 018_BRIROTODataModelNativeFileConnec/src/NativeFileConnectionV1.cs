/*
 * Opens a saved native file read-only and loads its node tree, choosing a reader by the file's
 * extension. Open checks that the file exists and picks one of two private readers: one wraps the
 * file in a deflate decompression stream, the other reads it as stored. Open keeps the chosen
 * reader in m_fileConn, and CreateNode and FileStream both go through it, so Open must succeed
 * before either is used. Close releases the reader's stream and raises a Closed status, and
 * Dispose adds a Disposed status after that.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel.UseFile;

namespace BRIROTO.DataModel.NativeFileConnection
{
    [System.Runtime.InteropServices.Guid("c3720bf9-1af7-4b41-a2c1-bf3a485d2703")]
    public class NativeFileConnectionV1 : FileConnection, INativeFileConnection
    {
        /// <summary>
        /// Reader chosen by Open, or null before Open and after a failed Open; IsConnected is
        /// derived from it.
        /// </summary>
        private INativeFileSaveConn m_fileConn;

        public System.IO.Stream FileStream
        {
            get
            {
                return m_fileConn.FileStream;
            }
        }


        public override string FileExtension
        {
            get
            {
                // Joins the two extensions with ";*" so both formats appear in one pattern; 42 is
                // only the starting buffer capacity.
                StringBuilder sb = new StringBuilder(42);
                sb.Append(NativeFileSave.NativeFileExtension);
                sb.Append(";*");
                sb.Append(NativeFileSaveV2.NativeFileExtensionV2);

                return sb.ToString();
            }
        }

        public override string FileExtensionDescription
        {
            get
            {
                return NativeFileSave.NativeExtensionDescription;
            }
        }


        public override ResultInfo Open(string path)
        {
            try
            {
                // Stored before any check, so ConnectionPath reports the requested path even when
                // Open fails.
                m_filePath = path;
                System.IO.FileInfo fileInfo = new System.IO.FileInfo(path);
                if (!fileInfo.Exists)
                {
                    return new ResultInfo(new ResultInfoErrorText(string.Empty, string.Format(My.Resources.Resources.FileNotExist, fileInfo.FullName)));
                }

                // Plain case-sensitive string equality, so an extension that differs only in
                // letter case falls through to the unknown-extension error.
                if (fileInfo.Extension == NativeFileSave.NativeFileExtension)
                {
                    m_fileConn = new NativeV1Conn();
                }
                else if (fileInfo.Extension == NativeFileSaveV2.NativeFileExtensionV2)
                {
                    m_fileConn = new NativeV2Conn();
                }
                else
                {
                    return new ResultInfo(new ResultInfoErrorText(string.Empty, string.Format(My.Resources.Resources.UnknFileExt, fileInfo.FullName)));
                }

                ResultInfo result = m_fileConn.Open(path);

                if (!result.IsSuccess)
                {
                    // Dropping the reader keeps IsConnected false after a failed open.
                    m_fileConn = null;
                    return result;
                }
                OnCommStatusChange(StatusConnection.Connected, DateTime.UtcNow);
                return ResultInfo.GetSuccessResult();
            }
            catch (Exception ex)
            {
                // A reader created before the exception is closed before it is dropped, and the
                // exception comes back as an ExceptionResult instead of being rethrown.
                if (m_fileConn != null)
                {
                    m_fileConn.Close();
                }
                m_fileConn = null;
                return new ExceptionResult(ex);
            }

        }
        private string m_filePath = string.Empty;

        public override ResponseMessage<INode> CreateNode(Func<ModuleId, ResponseMessage<Node>> createNodeOnThisConnection, ProgressTask progressTask, ForceReloadOptions forceRecreate)
        {

            // The arguments are ignored; the whole tree is read from the stream held by the
            // reader.
            return m_fileConn.CreateNode();
        }

        protected override InitialIdCreator CloneWithoutData()
        {
            // The copy starts with no reader and an empty path, so it must be opened again.
            return new NativeFileConnectionV1();
        }

        public override void Close()
        {

            // On a connection that was never opened, Close does nothing and raises no status
            // event.
            if (m_fileConn != null)
            {
                m_fileConn.Close();
                OnCommStatusChange(StatusConnection.Closed, DateTime.UtcNow);
            }

        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Close();
                // Raised only on disposing true, after any Closed event from Close.
                OnCommStatusChange(StatusConnection.Disposed, DateTime.UtcNow);
            }
        }

        public override bool IsConnected
        {
            get
            {
                return m_fileConn != null;
            }
        }


        public override System.Guid PrimaryConnectionType
        {
            get
            {
                // Read through GetType, so this is the Guid attribute of the runtime type, and a
                // subclass reports its own.
                return this.GetType().GUID;
            }
        }

        public bool IsCompact
        {
            get
            {
                return false;
            }
        }

        public override string ConnectionPath
        {
            get
            {
                return m_filePath;
            }
        }

        /// <summary>
        /// Open picks the format once through this interface, and the rest of the class treats both
        /// readers the same way.
        /// </summary>
        private interface INativeFileSaveConn
        {
            ResultInfo Open(string path);
            void Close();
            ResponseMessage<INode> CreateNode();
            System.IO.Stream FileStream { get; }
        }

        private class NativeV1Conn : INativeFileSaveConn
        {
            private System.IO.Stream m_fileStream;
            public System.IO.Stream FileStream
            {
                get
                {
                    return m_fileStream;
                }
            }

            public ResultInfo Open(string path)
            {

                // V1 files are deflate-compressed; the DeflateStream owns the inner FileStream, so
                // closing it in Close also releases the file.
                m_fileStream = new System.IO.Compression.DeflateStream(new System.IO.FileStream(path, FileMode.Open, FileAccess.Read), CompressionMode.Decompress);
                return ResultInfo.GetSuccessResult();
            }

            public void Close()
            {
                if (m_fileStream != null)
                {
                    m_fileStream.Close();
                    m_fileStream.Dispose();
                    m_fileStream = null;
                }
            }

            public ResponseMessage<INode> CreateNode()
            {
                NativeFileSave fileSave = new NativeFileSave();
                return fileSave.Load(m_fileStream);
            }
        }

        private class NativeV2Conn : INativeFileSaveConn
        {

            private System.IO.Stream m_fileStream;
            public System.IO.Stream FileStream
            {
                get
                {
                    return m_fileStream;
                }
            }

            public ResultInfo Open(string path)
            {

                // V2 files are read directly, with no decompression layer.
                m_fileStream = new System.IO.FileStream(path, FileMode.Open, FileAccess.Read);
                return ResultInfo.GetSuccessResult();
            }

            public void Close()
            {
                if (m_fileStream != null)
                {
                    m_fileStream.Close();
                    m_fileStream.Dispose();
                    m_fileStream = null;
                }
            }

            public ResponseMessage<INode> CreateNode()
            {
                return NativeSaving.Load(m_fileStream, "stream");
            }
        }
    }
}
