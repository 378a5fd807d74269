using System;
using System.Diagnostics;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.StdDrive.DPI.Config;
using System.Runtime.InteropServices;
using ElnoVan;

namespace BRIROTO.StdDrive.DPI.Config
{
  // Summary:
  //     A Connection for holding a DPI parsed data object.
  [Guid("26277BCC-3D34-4f07-8703-3E88458DF97B")]
  internal class DpiConfigConnection : IDpiConfigConnection
  {
     // Member variables:
    private DpiConfigParsedData m_data;
    private ConnectionStatusData<DpiConfigConnection> m_statusData;

     // Constructor(s)

    // Summary:
    //     Initializes a new instance of the DpiConfigConnection class with the specified parsed data
    //     object.
    //
    // Parameters:
    //   data:
    //     The data for this connection.
    public DpiConfigConnection(DpiConfigParsedData data)
    {
      // Only node-level parsed data can back this connection; instance-level data is rejected here
      // so every later read can assume the node layout.
      if (data.LoadType != DpiConfigLoadType.NodeAllInstances && data.LoadType != DpiConfigLoadType.NodeLoad)
        throw new ArgumentException("Parsed data is incorrect type - it must be node level data");

      m_data = data;
      // Status data is created once per connection and always returned by Status.
      m_statusData = new ConnectionStatusData<DpiConfigConnection>(this);
    }

     // Properties:
    // Summary:
    //     Gets the data in this connection.
    //
    // Returns:
    //     The data for this connection.
    public DpiConfigParsedData Data { [DebuggerStepThrough] get { return m_data; } }

    /// <summary>
    /// This connection serves stored configuration only and never database data.
    /// </summary>
    public bool CanGetConfigurationData { get { return true; } }

    public bool CanGetDatabaseData { get { return false; } }

    // Summary:
    //     Closes the connection. Note that the meaning of Close may differ depending on the
    //     type of connection.
    public void Close() { }

    #region IConnection Members

    // Summary:
    //     Gets the connection path. For this connection it is the name held in the first
    //     header block of the parsed data.
    public String ConnectionPath { get { return m_data.HeaderBlock1.Name; } }

    // Summary:
    //     Gets whether the connection is connected. An connected connection may or may
    //     not be online, but if it is not connected then it is definitely not online.
    public bool IsConnected { get { return true; } }

    // Summary:
    //     Gets whether the connection is disposed.
    public bool IsDisposed { get { return false; } }

    // Summary:
    //     Gets whether the connection is online.
    public bool IsOnline { get { return false; } }

    // Summary:
    //     Gets the maximum number of outstanding messages currently supported. A value
    //     of 0 indicates that there is no limit.
    public UInt32 MaximumOutstandingMessages { get { return 0; } }

    // Summary:
    //     Gets the length of time the driver will wait for a response before deciding that
    //     the request has timed out.
    public TimeSpan MessageTimeout { get { return TimeSpan.Zero; } }

    // Summary:
    //     Gets the name of the technology.
    public String Name { get { return "Config"; } }

    // Summary:
    //     Attempts to open the specified path.
    //
    // Parameters:
    //   path:
    //     The path to open.
    public ResultInfo Open(String path) { return ResultInfo.GetSuccessResult(); }

    // Summary:
    //     Validates whether the specified path is valid, and if so, corrects it so it will
    //     open.
    //
    // Parameters:
    //   path:
    //     The path to validate.
    public ValidateResponse<String> ValidatePath(String path) { return new ValidateResponse<string>(path); }

    // Summary:
    //     Gets the type of data language this connection represents.
    public Guid PrimaryConnectionType { get { return this.GetType().GUID; } }

    // Summary:
    //     Gets whether connections made from this connection should be saved.
    public bool SaveConnection { get { return false; } }

    // Summary:
    //     Gets the status object.
    public IConnectionStatus Status { get { return m_statusData; } }

    // Summary:
    //     Cancels all messages awaiting responses.
    void IConnection.CancelAllMessages() { }

    // Summary:
    //     Attempts to execute a simple request to test the connection.
    public void TestConnection() { }

    #endregion

    #region IDisposable Members

    // Summary:
    //     Releases all resources - does nothing.
    public void Dispose() { }

    #endregion
  }
}
