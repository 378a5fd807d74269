/*
 * Stands for the state of having no connection at all, as a single shared IConnection. Opening
 * succeeds without doing anything, closing, disposing and cancelling do nothing, and every
 * property reports not connected, empty or zero. ConnectionExtensions recognises this state only
 * by reference identity with that one instance.
 */
using System;
using System.Diagnostics;
using BRIROTO.BasicObjects;

namespace BRIROTO.DataModel
{
    [DebuggerStepThrough]
    public sealed class Connection_Unconnected : IConnection
    {
        /// <summary>
        /// The status object is built around this instance in the private constructor, and Status
        /// always returns that same object.
        /// </summary>
        ConnectionStatusData<Connection_Unconnected> m_status;
        public static Connection_Unconnected Instance { get; private set; }

        /// <summary>
        /// This reports success, but IsConnected stays false afterwards.
        /// </summary>
        public ResultInfo Open(string path)
        {
            return ResultInfo.GetSuccessResult();
        }

        /// <summary>
        /// Any path is accepted and wrapped unchanged.
        /// </summary>
        public ValidateResponse<string> ValidatePath(string path)
        {
            return new ValidateResponse<string>(path);
        }

        /// <summary>
        /// The constructor is private, so Instance is the only object of this class, and
        /// IsWhollyOffline relies on that.
        /// </summary>
        static Connection_Unconnected()
        {
            Instance = new Connection_Unconnected();
        }
        private Connection_Unconnected()
        {
            m_status = new ConnectionStatusData<Connection_Unconnected>(this);
        }
        public void Close()
        {
        }

        public bool IsConnected
        {
            [DebuggerStepThrough]
            get { return false; }
        }

        public bool IsOnline
        {
            [DebuggerStepThrough]
            get { return false; }
        }

        public System.TimeSpan MessageTimeout
        {
            [DebuggerStepThrough]
            get { return TimeSpan.Zero; }
        }

        public Guid PrimaryConnectionType
        {
            [DebuggerStepThrough]
            get { return Guid.Empty; }
        }

        public uint MaximumOutstandingMessages
        {
            [DebuggerStepThrough]
            get { return 0; }
        }

        public string ConnectionPath
        {
            [DebuggerStepThrough]
            get { return string.Empty; }
        }

        public bool SaveConnection
        {
            [DebuggerStepThrough]
            get { return false; }
        }

        public string Name
        {
            [DebuggerStepThrough]
            get { return string.Empty; }
        }

        public void Dispose()
        {
        }

        public bool IsDisposed
        {
            [DebuggerStepThrough]
            get { return false; }
        }

        public IConnectionStatus Status
        {
            [DebuggerStepThrough]
            get { return m_status; }
        }

        public bool CanGetConfigurationData
        {
            [DebuggerStepThrough]
            get { return false; }
        }

        public bool CanGetDatabaseData
        {
            [DebuggerStepThrough]
            get { return false; }
        }

        /// <summary>
        /// As an explicit interface implementation, this is callable only through an IConnection
        /// reference.
        /// </summary>
        void IConnection.CancelAllMessages()
        {
        }

        public void TestConnection()
        {
        }
    }

    public static class ConnectionExtensions
    {
        /// <summary>
        /// A real connection that is merely disconnected returns false here; only the singleton
        /// counts as wholly offline.
        /// </summary>
        public static bool IsWhollyOffline(this IConnection connection)
        {
            return object.ReferenceEquals(connection, Connection_Unconnected.Instance);
        }

        // The same test on the connection of a node.
        public static bool IsWhollyOffline(this INode node)
        {
            // A node whose Connection is null yields false, because the reference test does not
            // dereference it. A null node throws when Connection is read.
            return node.Connection.IsWhollyOffline();
        }
    }
}
