/*
 * Runs a named-pipe server that takes transactions from clients, executes each one against itself
 * and sends it back, and also owns one comm connection whose status arrives by callback. The
 * constructor creates the events and a KeepAlive, then starts a thread that serves one client per
 * loop pass until ServerStop is set, and sets ServerQuit when the loop ends. SendPipeMessage is
 * the static client side of the same exchange. SetPathAndConnect opens and connects the driver,
 * then blocks until ConnStatusCallBack reports a first status. Dispose ends the loop by setting
 * ServerStop and sending an EmptyTransaction to release the pending accept.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO.Pipes;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using TORLELIX.CommsException;
using TORLELIX.Logger;
using TORLELIX.PipeBase;
using BRIROTO.BasicObjects;
using BRIROTO.Comm;
using BRIROTO.Comm.Message;

#endregion

namespace TORLELIX.PipeServer
{
  public class Server : IDisposable, IPipeServer
  {
#region Properties

    /***************************************************************************
    * PipeServer Logger                                                        *
    ***************************************************************************/

    private static BELMEMEXLogger logger_;

    /// <summary>
    /// Created on first use for the declaring type, Server, and then cached in the static field.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private static BELMEMEXLogger Logger
    {
      get
      {
        if(logger_ == null)
        {
          logger_ = BELMEMEXLogger.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);
        }
        return logger_;
      } // get
    } // Logger

    /// <summary>
    /// Properties
    /// </summary>

    //PipeName
    public string PipeName { get; set; }                          //NamedPipe Name


    //ServerReadyEventName
    public static readonly string ServerReadyStr = "ServerReady";
    /// <summary>
    /// Client and server open the same system event by this name, for example PipeName "Drv1" gives
    /// "Drv1ServerReady".
    /// </summary>
    public string ServerReadyEventName
    {
      get { return PipeName + ServerReadyStr; }                   //ServerReady event name to the Driver
    } // ServerReadyEventName

    //ServerReadyEvent
    public EventWaitHandle ServerReadyEvent { get; private set; } //ServerReady event to the Driver

    //ServerStop
    public ManualResetEvent ServerStop { get; private set; }      //Stop event from the Driver | Pressure the pipe

    //ServerQuit
    public ManualResetEvent ServerQuit { get; private set; }      // OK event for ServerStop to the Driver


    /***************************************************************************
    * Driver Members                                                           *
    ***************************************************************************/

    //CommConnection CommDriver
    public CommConnection CommDriver { get; private set; }

    //ConnectionStatusLock_
    private ReaderWriterLockSlim connectionStatusLock_ = new ReaderWriterLockSlim(LockRecursionPolicy.NoRecursion);

    //ConnectionStatus
    public ConnectionStatus ConnectionStatus
    {
      // The lock is needed because the status is written both by the driver's callback thread and
      // by SetPathAndConnect.
      get
      {
        try
        {
          connectionStatusLock_.EnterReadLock();
          var retVal = connectionStatus_;
          return retVal;
        } // try
        finally
        {
          connectionStatusLock_.ExitReadLock();
        } // finally
      } // get
      private set
      {
        try
        {
          connectionStatusLock_.EnterWriteLock();
          connectionStatus_ = value;
        } // try
        finally
        {
          connectionStatusLock_.ExitWriteLock();
        } // finally
      } // set
    } // ConnectionStatus

    //IsConnected
    public Boolean IsConnected
    {
      get
      {
        // Returns true only when the driver supports ICipConnectedMessaging, both of its connected
        // flags are true, and the last status reported by callback is Established.
        var isdriver = CommDriver as ICipConnectedMessaging;
        if(isdriver == null) return false;
        Boolean isConn = CommDriver.IsConnected && isdriver.IsCipConnected && ConnectionStatus == ConnectionStatus.Established;
        return isConn;
      } // get
    } // IsConnected

    //CxnParams
    private ConnectedMessagingParameters cxnParams_ = new ConnectedMessagingParameters();

    #endregion

#region Public Methods

    //Server constructor/destructor
    public Server(String name)
    {
      // Must be set before the delegate runs, because ServerReadyEventName is built from PipeName.
      PipeName = name;
      // ServerReasyEvent can not fail in dispose or finalise
      var policyPipe = new PipeCommsExceptionPolicy(true);
      policyPipe.Process(delegate
      {
        // An AutoReset event lets each Set release one waiting client and then resets itself.
        ServerReadyEvent = new EventWaitHandle(false, EventResetMode.AutoReset, ServerReadyEventName);
        ServerStop = new ManualResetEvent(false);
        ServerQuit = new ManualResetEvent(false);
        connectionStatusEvent_ = new ManualResetEvent(false);
        KeepAlive = new KeepAlive(this);
      } // delegate
      );
      // The loop thread sets ServerQuit after ProcessPipeLoop returns, and StopServerThread waits
      // for that signal.
      new Thread(() =>
      {
        ProcessPipeLoop(); //Start ProcessPipLoop
        ServerQuit.Set(); //Release quit event for ServerStop
      }).Start();
    } // Server 

    /// <summary>
    /// Dispose(false) only logs and marks the object disposed; it does not touch the events, the
    /// driver or the thread.
    /// </summary>
    ~Server()
    {
      Logger.Debug("~Server()");
      Dispose(false);
    } // ~Server

    //KeepAlive
    public KeepAlive KeepAlive { get; private set; }

    //SetPathAndConnect
    public Boolean SetPathAndConnect(String cipPath)
    {
      Boolean bRetval = true;
      // Resetting to ClosedManually stops an Established status left from an earlier connection
      // from passing the check further down.
      ConnectionStatus = ConnectionStatus.ClosedManually;
      if (cipPath != null && cipPath.Length > 0)
      {
        // Any earlier driver is disposed and cleared; if no browser matches below, CommDriver
        // stays null and the exception is thrown.
        if (CommDriver != null)
        {
          Logger.InfoFormat("Disposing comm connection to: {0}", CommDriver.ConnectionPath);
          CommDriver.Dispose();
          CommDriver = null;
        } // if

        ReadOnlyCollection<CommBrowser> browserList = CommBrowser.GetBrowserList();
        foreach (var browserInList in browserList)
        {
          // Browsers are matched on the type-name string that ToString returns, and the first
          // match is used.
          if (browserInList.ToString() == "BRIROTO.Comm.FenleRo.FenleRoCommBrowser")
          {
            browser_ = browserInList;
            CommDriver = browser_.CreateComm();
            Logger.DebugFormat("Creating comm connection ...");
            break;
          } // if
        } // foreach
        if (CommDriver == null)
          throw new FenleRoException(1, null, "Unable to find FenleRo Browser");

        var driver = CommDriver as ICipConnectedMessaging;
        cxnParams_.ConnectionTimeout = 20000;   //Communication TimeOut
        cxnParams_.PacketSize = 300;            //Packet size
        cxnParams_.RPI = 7500;                  //constantly running request
        cxnParams_.IOI = CipMessage.CreateIoi(2, 1, true);
        cxnParams_.UserToken = 0x123123;
        // This callback is what sets ConnectionStatus and releases connectionStatusEvent_ for the
        // wait below.
        cxnParams_.ConnectionStatusDelegate = ConnStatusCallBack;

        ResultInfo result = CommDriver.Open(cipPath);
        if (result.IsSuccess)
        {
          // The event is reset before Connect, so only a callback from this attempt can end the
          // wait.
          if (connectionStatusEvent_ != null)
            connectionStatusEvent_.Reset();

          // The result variable is reused, so an Open failure skips Connect and reaches the
          // logging else branch below.
          result = driver.Connect(cxnParams_);
          Logger.InfoFormat("Created comm connection to: {0}", CommDriver.ConnectionPath);
        } // if

        if (result.IsSuccess)
        {
          if (connectionStatusEvent_ != null)
          {
            // Waits up to 60000 ms for the first status callback; if none arrives, the method
            // returns false.
            if (!connectionStatusEvent_.WaitOne(60000))
            {
              Logger.ErrorFormat("Timed-out waiting for connection status from comm connection to: {0}.", CommDriver.ConnectionPath);
              bRetval = false;
            }
            else
            {
              Logger.DebugFormat("Initial connection status received from comm connection to: {0}.", CommDriver.ConnectionPath);
              // A callback did arrive, but any status other than Established, such as
              // CreationFailed, makes the method return false.
              if (ConnectionStatus != ConnectionStatus.Established)
                bRetval = false;
            } // if..else
          } // if
        }
        else
        {
          Logger.Debug(result);
          bRetval = false;
        } // if..else
      }
      else
      {
        Logger.DebugFormat("Invalid cip path");
        bRetval = false;
      } // if..else
      
      return bRetval;
    } // SetPathAndConnect

    //Disconnect
    public void Disconnect()
    {
      // KeepAlive is stopped first, and Close runs only if the driver reports connected;
      // CommDriver is cleared either way, so IsConnected then returns false.
      KeepAlive.Stop();
      if (CommDriver != null)
      {
        if (CommDriver.IsConnected)
          CommDriver.Close();
      }
      CommDriver = null;
      Logger.Debug("Disconnect");
    } // Disconnect

    //ProcessPipeLoop
    public void ProcessPipeLoop()
    {
      Logger.Debug("Initializing Pipe Server, loop thread is started.");

      // Each pass serves one client connection, and ServerStop is checked only after that
      // connection, with a zero timeout. Setting ServerStop alone therefore does not end a pending
      // WaitForConnection.
      do
      {
        var policyPipe = new PipeCommsExceptionPolicy(true);
        policyPipe.Process(ProcessPipeMessage);

      } while (!(ServerStop.WaitOne(0)));

      Logger.Debug("Loop thread is ended.");
    } // ProcessPipeLoop

    private void ProcessPipeMessage()
    {
      // A new server instance is made for each message and closed in the finally block after one
      // exchange.
      NamedPipeServerStream server = new NamedPipeServerStream(PipeName, PipeDirection.InOut, NamedPipeServerStream.MaxAllowedServerInstances, PipeTransmissionMode.Byte, PipeOptions.WriteThrough);
      if(server != null)
      {
      // create new named pipe

      try
      {
        // Blocks until a client connects.
        server.WaitForConnection();

        // The binder limits which types Deserialize may create; any other type throws
        // SerializationException.
        var bf = new BinaryFormatter { Binder = new PipeTransactionBinder() };
        // Free ServerReadyEvent ( <connection event> )
        // During this process client process waits up to 10 seconds.	
        ServerReadyEvent.Set();
        // The request is read after ServerReady is signaled, executed against this server, and the
        // same object, with whatever Execute changed, is written back.
        var txn = bf.Deserialize(server) as PipeTransaction;
        txn.Execute(this); //Without send/receive message

        // Serialize data and Write TO Client
        bf.Serialize(server, txn);
        // Blocks until the client has read every written byte, so the Close in the finally block
        // does not cut off the reply.
        server.WaitForPipeDrain();

      }
      finally
      {
        server.Close();
      } // try...finally
      } // if
    } // ProcessPipeMessage
    
    //SendPipeMessage
    public static void SendPipeMessage(ref PipeTransaction txn, String pipeName, EventWaitHandle serverReadyEvent, int connectionTimeout)
    {
      // The reply replaces txn through the ref parameter. Failures are recorded as error objects
      // in txn with an early return, not as exceptions.
      NamedPipeClientStream client = new NamedPipeClientStream(pipeName);
      try
      {
        //connect to server
        client.Connect(connectionTimeout);

        // Can not connect to server = Plugin of Pipeline not living
        if (!client.IsConnected)
        {
          txn.AddErrorObject(new CCWNamedPipeErrorObject(2, "NamedPipe Client Timeout"));
          Logger.DebugFormat("After Client Pipe Connect - NOT CONNECTED");
          return;
        } // if


        // Waits up to 10000 ms for the ready signal, which the server sets after its
        // WaitForConnection returns.
        if (!serverReadyEvent.WaitOne(10000))
        {
          txn.AddErrorObject(new CCWNamedPipeErrorObject(2, "NamedPipe Client ServerReady Timeout"));
          Logger.DebugFormat("After Client Pipe Connect - TIMEOUT");
          return;
        } // if

        // create new instance of BinaryFormatter
        var bfwrite = new BinaryFormatter();

        // With connectionObject serialize communication with client
        bfwrite.Serialize(client, txn);
        // Wait until there is no pipeline from Server
        client.WaitForPipeDrain();

        // Read the transaction sent back by the Server
        txn = (PipeTransaction)bfwrite.Deserialize(client);
      }
      finally
      {
        // Runs on every path, including the early returns.
        client.Close();
      }
    } // SendPipeMessage

    //ConnStatusCallback
    private void ConnStatusCallBack(ConnectionStatusMessage message)
    {
      // The status is stored before the event is set, so SetPathAndConnect reads the new value as
      // soon as its wait ends.
      ConnectionStatus = message.ResultInfo.ConnectionStatus;
      var failed = false;
      switch (message.ResultInfo.ConnectionStatus)
      {
      case ConnectionStatus.Established:
        Logger.Info("ConnectionStatus.Established");
        // Only Established starts KeepAlive; every other status, including unknown values, counts
        // as a failure.
        KeepAlive.Start();
        break;
      case ConnectionStatus.ClosedManually:
        failed = true;
        Logger.Info("ConnectionStatus.ClosedManually");
        break;
      case ConnectionStatus.ClosedWithError:
        failed = true;
        Logger.Error("ConnectionStatus.ClosedWithError");
        break;
      case ConnectionStatus.CreationFailed:
        failed = true;
        Logger.Error("ConnectionStatus.CreationFailed");
        break;
      case ConnectionStatus.ClosedByTimeout:
        failed = true;
        Logger.Info("ConnectionStatus.ClosedByTimeout");
        break;
      default:
        failed = true;
        // An unknown value is logged as eight hex digits.
        Logger.InfoFormat("Unknown ConnStatusCallback: {0:x8}", (uint)message.ResultInfo.ConnectionStatus);
        break;
      }
      // Set for every status, so a pending wait in SetPathAndConnect also ends on a failure.
      if (connectionStatusEvent_ != null)
        connectionStatusEvent_.Set();
      if (failed)
      {
        KeepAlive.Stop();
        // The handler is copied to a local first, so an unsubscribe between the null check and the
        // call cannot make it null.
        EventHandler<EventArgs> handler = ConnectionClosed;
        if (handler != null)
          handler(this, new EventArgs());
      }
    } // ConnStatusCallback


    //UpdateLastSent
    public void UpdateLastSent()
    {
      KeepAlive.UpdateLastSent();
    }

    #endregion

#region Event ConnectionClosed

    /// <summary>
    /// Raised on the callback thread for each status other than Established.
    /// </summary>
    public event EventHandler<EventArgs> ConnectionClosed;

    #endregion

#region IDisposable Members

    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    } // Dispose

    /// <summary>
    /// isDisposed_ makes a second call only log.
    /// </summary>
    protected virtual void Dispose(bool isDisposing)
    {
      Logger.Debug("disposing");
      if (!isDisposed_)
      {
        if (isDisposing)
        {
          Logger.Debug("disposing(true)");
          // Handlers are cleared before the driver is closed, so a status callback during teardown
          // finds no subscribers.
          ConnectionClosed = null;
          // The loop thread is stopped before ServerReadyEvent is closed, because
          // ProcessPipeMessage sets that event.
          StopServerThread();
          Disconnect();
          if (ServerReadyEvent != null)
          {
            ServerReadyEvent.Close();
            ServerReadyEvent = null;
          } // if
          if (connectionStatusEvent_ != null)
          {
            connectionStatusEvent_.Close();
            connectionStatusEvent_ = null;
          } // if
        }
        else
        {
          Logger.Debug("disposing(false)");
        } // if..else

        isDisposed_ = true;
      } // if
    } // Dispose

    private void StopServerThread()
    {
      // EmptyTransaction.Execute does nothing, so this message only wakes the blocked server.
      PipeTransaction tempTxn = new EmptyTransaction();
      ServerStop.Set();
      // If ServerQuit is already set, the loop has ended and no message is needed.
      if (ServerQuit.WaitOne(0) == false)
      {
        // SendMessage and thread to ProcessPipeline
        // ServerStop.Set will throw exception at the exit
        // Pull out to it at Dispose
        var policyPipe = new PipeCommsExceptionPolicy(true);
        // Connecting with a 500 ms timeout releases the pending WaitForConnection; after serving
        // it, the loop sees ServerStop and exits.
        policyPipe.Process(() =>
          SendPipeMessage(ref tempTxn, PipeName, ServerReadyEvent, 500) // Ready Server Events and Waitting for Client to connect
        );
      }
      else
      {
        Logger.Debug("--- ServerReadyEvent has been set ---");
      }

      // ServerStop.Close must be after catching exception
      // Wait until the ServerQuit.Set
      while (!ServerQuit.WaitOne(0)) ;
      // Both events are closed only after ServerQuit is set, because the loop thread reads
      // ServerStop and sets ServerQuit.
      ServerStop.Close();
      ServerQuit.Close();
    } // StopServerThread
#endregion

#region Private Fields

    /// <summary>
    /// Set only by Dispose(bool), after the first call.
    /// </summary>
    private bool isDisposed_;
    private ConnectionStatus connectionStatus_;
    /// <summary>
    /// Reset before Connect and set by every status callback; Dispose closes it and sets it to
    /// null, which the null checks allow for.
    /// </summary>
    private ManualResetEvent connectionStatusEvent_;
    /// <summary>
    /// The browser that created the current CommDriver.
    /// </summary>
    private CommBrowser browser_; 
    
    #endregion
  } // class Server

  /// <summary>
  /// Marked serializable so it can pass through the pipe; StopServerThread uses it as a wake-up
  /// message.
  /// </summary>
  [Serializable]
  public class EmptyTransaction : PipeTransaction
  {
    /***************************************************************************
    * EmptyTransaction Logger                                                  *
    ***************************************************************************/

    private static BELMEMEXLogger logger_;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private static BELMEMEXLogger Logger
    {
      get
      {
        if (logger_ == null)
        {
          logger_ = BELMEMEXLogger.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);
        }
        return logger_;
      } // get
    } // Logger

    public EmptyTransaction(): base()
    {
    }

    /// <summary>
    /// Does nothing, so the server echoes it back unchanged.
    /// </summary>
    public override void Execute(IPipeServer server)
    {
    }
  }

  /// <summary>
  /// Reads from the pipe only the types a transaction holds: transactions, error objects, enum values and
  /// the lists of status, data and transactions. Any other type is refused.
  /// </summary>
  internal class PipeTransactionBinder : SerializationBinder
  {
    /// <summary>
    /// Resolves the type with throwOnError true, so an unknown name throws. Arrays are judged by
    /// their element type: for example, PipeTransaction[] is accepted, but List&lt;string&gt; is
    /// refused because only the three listed generic types pass.
    /// </summary>
    public override Type BindToType(string assemblyName, string typeName)
    {
      Type type = Type.GetType(typeName + ", " + assemblyName, true);
      Type held = type.IsArray ? type.GetElementType() : type;
      if (typeof(PipeTransaction).IsAssignableFrom(held) || typeof(BELMEMEXErrorObject).IsAssignableFrom(held) || held.IsEnum ||
          type == typeof(List<uint>) || type == typeof(List<byte>) || type == typeof(List<PipeTransaction>))
        return type;
      throw new SerializationException("Unexpected type in a pipe transaction: " + type);
    }
  }
} // namespace TORLELIX.PipeServer
