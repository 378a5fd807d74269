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
using SELDALOR.CCWCommsExceptions;
using SELDALOR.Logger;
using SELDALOR.PipeBase;
using BRIROTO.BasicObjects;
using BRIROTO.Comm;
using BRIROTO.Comm.Message;

#endregion

namespace SELDALOR.PipeServer
{
  /// <summary>
  /// The CCW pipe communication server: one named pipe with a fixed name, served by the caller's
  /// thread in ProcessPipeLoop until Stop. (The TORLELIX copy of this class, 058, starts its own
  /// loop thread and takes the pipe name from its caller.)
  /// </summary>
  public class Server : IDisposable, IPipeServer
  {
#region Properties

    /***************************************************************************
    * PipeServer Logger                                                        *
    ***************************************************************************/

    private static CCWLogger logger_;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private static CCWLogger Logger
    {
      get
      {
        if(logger_ == null)
        {
          logger_ = CCWLogger.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);
        }
        return logger_;
      } // get
    } // Logger

    //PipeName
    private const string PipeName = "_SELDALOR.CommunicationServer.Pipe";  //NamedPipe Name (fixed)

    //ServerReadyEventName
    public static readonly string ServerReadyStr = "ServerReady";
    public static string CCWServerReadyEvent
    {
      get { return PipeName + ServerReadyStr; }                   //ServerReady event name to the clients
    } // CCWServerReadyEvent

    //ServerReadyEvent
    public EventWaitHandle ServerReadyEvent { get; private set; } //ServerReady event to the Driver

    //ServerStop
    public ManualResetEvent ServerStop { get; private set; }      //Stop event from the Driver | Pressure the pipe

    //ServerQuit
    public ManualResetEvent ServerQuit { get; private set; }      // OK event for ServerStop to the Driver

    //TraceProvider: receives one line per server event and transaction
    public ITraceProvider TraceProvider { get; set; }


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
    public Server()
    {
      // ServerReasyEvent can not fail in dispose or finalise
      var policyPipe = new PipeCommsExceptionPolicy(true);
      policyPipe.Process(delegate
      {
        ServerReadyEvent = new EventWaitHandle(false, EventResetMode.AutoReset, CCWServerReadyEvent);
        ServerStop = new ManualResetEvent(false);
        ServerQuit = new ManualResetEvent(false);
        connectionStatusEvent_ = new ManualResetEvent(false);
        KeepAlive = new KeepAlive(this);
      } // delegate
      );
    } // Server 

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
      ConnectionStatus = ConnectionStatus.ClosedManually;
      if (cipPath != null && cipPath.Length > 0)
      {
        if (CommDriver != null)
        {
          Trace(MessageType.INFO, string.Format("Disposing comm connection to: {0}", CommDriver.ConnectionPath));
          CommDriver.Dispose();
          CommDriver = null;
        } // if

        ReadOnlyCollection<CommBrowser> browserList = CommBrowser.GetBrowserList();
        foreach (var browserInList in browserList)
        {
          if (browserInList.ToString() == "BRIROTO.Comm.FenleRo.FenleRoCommBrowser")
          {
            browser_ = browserInList;
            CommDriver = browser_.CreateComm();
            Logger.DebugFormat("Creating comm connection ...");
            break;
          } // if
        } // foreach
        if (CommDriver == null)
        {
          Trace(MessageType.ERROR, "Unable to find FenleRo Browser");
          return false;
        } // if

        var driver = CommDriver as ICipConnectedMessaging;
        cxnParams_.ConnectionTimeout = 20000;   //Communication TimeOut
        cxnParams_.PacketSize = 300;            //Packet size
        cxnParams_.RPI = 7500;                  //constantly running request
        cxnParams_.IOI = CipMessage.CreateIoi(2, 1, true);
        cxnParams_.UserToken = 0x123123;
        cxnParams_.ConnectionStatusDelegate = ConnStatusCallBack;

        ResultInfo result = CommDriver.Open(cipPath);
        if (result.IsSuccess)
        {
          if (connectionStatusEvent_ != null)
            connectionStatusEvent_.Reset();

          result = driver.Connect(cxnParams_);
          Trace(MessageType.INFO, string.Format("Created comm connection to: {0}", CommDriver.ConnectionPath));
        } // if

        if (result.IsSuccess)
        {
          if (connectionStatusEvent_ != null)
          {
            if (!connectionStatusEvent_.WaitOne(60000))
            {
              Trace(MessageType.ERROR, string.Format("Timed-out waiting for connection status from comm connection to: {0}.", CommDriver.ConnectionPath));
              bRetval = false;
            }
            else
            {
              Logger.DebugFormat("Initial connection status received from comm connection to: {0}.", CommDriver.ConnectionPath);
              if (ConnectionStatus != ConnectionStatus.Established)
                bRetval = false;
            } // if..else
          } // if
        }
        else
        {
          Trace(MessageType.ERROR, result.ToString());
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
      KeepAlive.Stop();
      if (CommDriver != null)
      {
        if (CommDriver.IsConnected)
          CommDriver.Close();
      }
      CommDriver = null;
      Logger.Debug("Disconnect");
    } // Disconnect

    //Stop: the loop ends after the transaction being served
    public void Stop()
    {
      Trace(MessageType.INFO, "Pipe server stop requested");
      ServerStop.Set();
    } // Stop

    //ProcessPipeLoop
    public void ProcessPipeLoop()
    {
      try
      {
        Trace(MessageType.INFO, "Initializing Pipe Server, loop thread is started.");

        do
        {
          var policyPipe = new PipeCommsExceptionPolicy(true);
          policyPipe.Process(ProcessPipeMessage);

        } while (!(ServerStop.WaitOne(0)));

        if (nextPipe_ != null)
        {
          nextPipe_.Close();
          nextPipe_ = null;
        }
        Trace(MessageType.INFO, "Loop thread is ended.");
      }
      finally
      {
        ServerQuit.Set(); //Release quit event for ServerStop
      }
    } // ProcessPipeLoop

    private NamedPipeServerStream NewPipe()
    {
      return new NamedPipeServerStream(PipeName, PipeDirection.InOut, NamedPipeServerStream.MaxAllowedServerInstances, PipeTransmissionMode.Byte, PipeOptions.WriteThrough);
    }

    private void ProcessPipeMessage()
    {
      NamedPipeServerStream server = nextPipe_ ?? NewPipe();
      nextPipe_ = null;
      if(server != null)
      {
      // create new named pipe

      try
      {
        server.WaitForConnection();

        var bf = new BinaryFormatter { Binder = new PipeTransactionBinder() };
        // Free ServerReadyEvent ( <connection event> )
        // During this process client process waits up to 10 seconds.	
        ServerReadyEvent.Set();
        var txn = bf.Deserialize(server) as PipeTransaction;
        txn.Execute(this); //Without send/receive message
        Trace(txn.Succeeded() ? MessageType.INFO : MessageType.WARN,
              (txn.ErrorObject == null) ? txn.ToString() : txn.ToString() + " " + txn.ErrorObject.ToString());

        // Serialize data and Write TO Client
        bf.Serialize(server, txn);
        WaitForPipeDrain(server);

      }
      finally
      {
        // The next instance is made before this one closes: where the pipe instances share one
        // listening socket (Mono), a client connecting meanwhile then waits for it.
        if (!ServerStop.WaitOne(0))
          nextPipe_ = NewPipe();
        server.Close();
      } // try...finally
      } // if
    } // ProcessPipeMessage

    //WaitForPipeDrain is Windows only; elsewhere the written bytes stay readable after Close
    private static void WaitForPipeDrain(PipeStream pipe)
    {
      if (Environment.OSVersion.Platform == PlatformID.Win32NT)
        pipe.WaitForPipeDrain();
    }
    
    //SendPipeMessage
    public static void SendPipeMessage(ref PipeTransaction txn, EventWaitHandle serverReadyEvent, int connectionTimeout)
    {
      NamedPipeClientStream client = new NamedPipeClientStream(PipeName);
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


        if (!serverReadyEvent.WaitOne(PipeConstants.SERVER_WAIT_FOR_READY_EVENT))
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
        WaitForPipeDrain(client);

        // Read the transaction sent back by the Server
        txn = (PipeTransaction)bfwrite.Deserialize(client);
      }
      finally
      {
        client.Close();
      }
    } // SendPipeMessage

    //ConnStatusCallback
    private void ConnStatusCallBack(ConnectionStatusMessage message)
    {
      ConnectionStatus = message.ResultInfo.ConnectionStatus;
      var failed = false;
      switch (message.ResultInfo.ConnectionStatus)
      {
      case ConnectionStatus.Established:
        Trace(MessageType.INFO, "ConnectionStatus.Established");
        KeepAlive.Start();
        break;
      case ConnectionStatus.ClosedManually:
        failed = true;
        Trace(MessageType.INFO, "ConnectionStatus.ClosedManually");
        break;
      case ConnectionStatus.ClosedWithError:
        failed = true;
        Trace(MessageType.ERROR, "ConnectionStatus.ClosedWithError");
        break;
      case ConnectionStatus.CreationFailed:
        failed = true;
        Trace(MessageType.ERROR, "ConnectionStatus.CreationFailed");
        break;
      case ConnectionStatus.ClosedByTimeout:
        failed = true;
        Trace(MessageType.INFO, "ConnectionStatus.ClosedByTimeout");
        break;
      default:
        failed = true;
        Trace(MessageType.INFO, string.Format("Unknown ConnStatusCallback: {0:x8}", (uint)message.ResultInfo.ConnectionStatus));
        break;
      }
      if (connectionStatusEvent_ != null)
        connectionStatusEvent_.Set();
      if (failed)
      {
        KeepAlive.Stop();
      }
    } // ConnStatusCallback


    //UpdateLastSent
    public void UpdateLastSent()
    {
      KeepAlive.UpdateLastSent();
    }

    //Trace: to the trace provider, if one is set
    internal void Trace(MessageType type, string message)
    {
      ITraceProvider trace = TraceProvider;
      if (trace != null)
        trace.WriteMessage(type, message);
    }

    #endregion

#region IDisposable Members

    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    } // Dispose

    protected virtual void Dispose(bool isDisposing)
    {
      Logger.Debug("disposing");
      if (!isDisposed_)
      {
        if (isDisposing)
        {
          Logger.Debug("disposing(true)");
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
      PipeTransaction tempTxn = new EmptyTransaction();
      ServerStop.Set();
      if (ServerQuit.WaitOne(0) == false)
      {
        // SendMessage and thread to ProcessPipeline
        // ServerStop.Set will throw exception at the exit
        // Pull out to it at Dispose
        var policyPipe = new PipeCommsExceptionPolicy(true);
        policyPipe.Process(() =>
          SendPipeMessage(ref tempTxn, ServerReadyEvent, 500) // Ready Server Events and Waitting for Client to connect
        );
      }
      else
      {
        Logger.Debug("--- ServerReadyEvent has been set ---");
      }

      // ServerStop.Close must be after catching exception
      // Wait until the ServerQuit.Set
      while (!ServerQuit.WaitOne(0)) ;
      ServerStop.Close();
      ServerQuit.Close();
    } // StopServerThread
#endregion

#region Private Fields

    private bool isDisposed_;
    private ConnectionStatus connectionStatus_;
    private ManualResetEvent connectionStatusEvent_;
    private CommBrowser browser_; 
    private NamedPipeServerStream nextPipe_;
    
    #endregion
  } // class Server

  [Serializable]
  public class EmptyTransaction : PipeTransaction
  {
    public EmptyTransaction(): base()
    {
    }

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
    public override Type BindToType(string assemblyName, string typeName)
    {
      Type type = Type.GetType(typeName + ", " + assemblyName, true);
      Type held = type.IsArray ? type.GetElementType() : type;
      if (typeof(PipeTransaction).IsAssignableFrom(held) || typeof(CCWErrorObject).IsAssignableFrom(held) || held.IsEnum ||
          type == typeof(List<uint>) || type == typeof(List<byte>) || type == typeof(List<PipeTransaction>))
        return type;
      throw new SerializationException("Unexpected type in a pipe transaction: " + type);
    }
  }
} // namespace SELDALOR.PipeServer
