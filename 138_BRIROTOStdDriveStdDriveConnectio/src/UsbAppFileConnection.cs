/*
 * Treats a .pf5 file as a read-only connection that can supply configuration data but not database
 * data. Open checks that the file exists and keeps a read stream on it for the life of the
 * connection. It parses the contents once through UsbAppFileImportExport.LoadFileInfo into m_data
 * and then raises CommunicationsConnected. CreateNode later builds the node from that cached
 * m_data, so the node reflects the file as read by the last successful Open. Close and Dispose
 * release the stream and raise the matching status events.
 */
using System;
using BRIROTO.DataModel;
using BRIROTO.BasicObjects;
using ElnoVan;
using System.IO;
using BRIROTO.StdDrive.DSI._520UsbApp;
using BRIROTO.DataModel.UseFile;
using System.Runtime.InteropServices;

namespace BRIROTO.StdDrive.StdDriveConnections
{
    [Guid("B6EE7561-C2BA-43A5-B14F-621116857960")]
    public class UsbAppFileConnection : FileConnection, IStdDrvConnection
    {
        private string m_strConnectionPath;
        /// <summary>
        /// Starts as an empty object so CreateNode has something before any Open. Each successful
        /// Open replaces it with the parsed file contents.
        /// </summary>
        private UsbAppFileData m_data = new UsbAppFileData();
        private FileStream m_fileStream;
        private bool m_isConnected;

        public override bool CanGetDatabaseData
        {
            get { return false; }
        }

        public override bool CanGetConfigurationData
        {
            get { return true; }
        }

        public override string FileExtension
        {
            get { return ".pf5"; }
        }

        public override string FileExtensionDescription
        {
            get { return My.Resources.Resources.UsbApp520FileDesc; }
        }

        public override bool IsConnected
        {
            get { return m_isConnected; }
        }

        public override string ConnectionPath
        {
            get { return m_strConnectionPath; }
        }

        public override ResultInfo Open(string path)
        {
            // Stored before the existence check, so ConnectionPath reports the requested path even
            // when opening fails.
            m_strConnectionPath = path;
            try
            {
                if (!File.Exists(path))
                {
                    return new ResultInfo(
                        new ResultInfoErrorText(string.Empty, string.Format(My.Resources.Resources.FileNotExist, path)));
                }
                // The file is opened for reading with no sharing. The stream stays open until
                // Close, so the file cannot be opened elsewhere while connected.
                m_fileStream = File.Open(path, FileMode.Open, FileAccess.Read);
                // Set before parsing. If LoadFileInfo throws, the catch calls Close, which clears
                // this flag and disposes the stream.
                m_isConnected = true;
                
                if (ReferenceEquals(m_fileStream, null))
                {
                    return new ResultInfo(
                        new ResultInfoErrorText(string.Empty, string.Format(My.Resources.Resources.CannotOpenFile, path)));
                }

                m_data = UsbAppFileImportExport.LoadFileInfo(m_fileStream);

                OnCommStatusChange(StatusConnection.CommunicationsConnected, DateTime.UtcNow);
                return ResultInfo.GetSuccessResult();
            }
            catch (Exception ex)
            {
                // Releases the stream on any failure so a partly opened file is not left locked by
                // this connection.
                Close();
                return new ExceptionResult(ex);
            }
        }

        /// <summary>
        /// Disconnected is raised only when a stream was actually open, so repeated Close calls
        /// raise it at most once.
        /// </summary>
        public override void Close()
        {
            m_isConnected = false;
            if (!ReferenceEquals(m_fileStream, null))
            {
                m_fileStream.Dispose();
                m_fileStream = null;
                OnCommStatusChange(StatusConnection.Disconnected, DateTime.UtcNow);
            }
        }

        public override ResponseMessage<INode> CreateNode(Func<ModuleId, ResponseMessage<Node>> createNodeOnThisConnection, ProgressTask progressTask, ForceReloadOptions forceRecreate)
        {
            // The factory delegate, progress task and reload options are not used here. The node
            // is built only from the data cached by Open.
            return UsbAppFileImportExport.CreateNode(m_data);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Close();
                // Raised after Close, so listeners see Disconnected (when a stream was open)
                // before FullyDisposed.
                OnCommStatusChange(StatusConnection.FullyDisposed, DateTime.UtcNow);
            }
        }

        public override Guid PrimaryConnectionType
        {
            // Reads the Guid attribute declared on this class.
            get { return this.GetType().GUID; }
        }

        protected override InitialIdCreator CloneWithoutData()
        {
            return new UsbAppFileConnection();
        }

        public StdDrvConnectionOptions Options
        {
            get { return StdDrvConnectionOptions.SupportsHostSideComm; }
        }
    }

    /// <summary>
    /// Port numbers compared with IDsiNode.GetPort and used as keys into a node's Ports. Virtual
    /// (2) is the port that UsbAppFileImportExport maps to the Peripheral section of the file.
    /// </summary>
    public enum PortType
    {
        Real = 1,
        Virtual = 2,
        Diagnostic = 3
    }
}
