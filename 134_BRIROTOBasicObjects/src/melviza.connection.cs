using System;
using ElnoVan;

namespace BRIROTO.BasicObjects
{
    /// <summary>
    /// Contract for a link to a device or data source. Open returns a result instead of throwing.
    /// </summary>
    public interface IConnection : IDisposable
    {
        ResultInfo Open(string path);
        ValidateResponse<string> ValidatePath(string path);
        void Close();

        bool IsConnected { get; }
        bool IsOnline { get; }

        TimeSpan MessageTimeout { get; }

        /// <summary>
        /// This is the Type for this connection class.
        /// </summary>
        Guid PrimaryConnectionType { get; }

        /// <summary>
        /// Upper bound on requests in flight at one time on this connection.
        /// </summary>
        uint MaximumOutstandingMessages { get; }

        string ConnectionPath { get; }
        bool SaveConnection { get; }

        string Name { get; }

        IConnectionStatus Status { get; }
        bool IsDisposed { get; }

        bool CanGetDatabaseData { get;}
        bool CanGetConfigurationData { get;}


        /// <summary>
        /// Cancels every pending request on this connection.
        /// </summary>
        void CancelAllMessages();

        void TestConnection();
    }

    /// <summary>
    /// These are the known types of errors that could be seen when trying to open a connection.
    /// </summary>
    public enum ConnectionStatus : uint
    {
        /// <summary>
        /// This is the value returned when a connection was successful.
        /// </summary>
        Established = 0,

        /// <summary>
        /// This status means that the connection object was closed normally. i.e. The close method was called.
        /// </summary>
        ClosedManually,

        /// <summary>
        /// The connection object is getting closed for another reason.  This value should never be returned from the Open Method,
        /// because if the Open has completed, then it really is not closing.
        /// </summary>
        ClosedWithError,

        /// <summary>
        /// This means that the connection had some sort of ressource allocation issue.
        /// </summary>
        CreationFailed,

        /// <summary>
        /// The creation method was unable to connection in the requested time.
        /// </summary>
        ClosedByTimeout,

        // Other names callers use for the states above.
        Open = Established,
        ClosedSuccessfully = ClosedManually,
        ClosedByApplication = ClosedManually,
        Error = ClosedWithError,
        FailedToOpen = CreationFailed,
        TimedOut = ClosedByTimeout,

        /// <summary>
        /// No connection was made.
        /// </summary>
        Disconnected,

        /// <summary>
        /// The status could not be obtained.
        /// </summary>
        Failure
    };
}
