/*
 * Client-side access to a pipe server that drives a controller connection: requests travel as
 * transaction objects whose Execute method works against an IPipeServer and fills in result
 * properties. Client.SendMessage sends a transaction under a standard exception policy, replaces
 * the caller's reference with the transaction that comes back, and turns its general status and
 * error object into a single pass/fail result. Each Client keeps its own communication flag and
 * last error object, and the error object is guarded by a read-write lock. IXLClient builds
 * ordered lists of IXL packets, each list opened by a start-dialog packet and closed by a
 * stop-dialog packet. It sends each list as one PipeMultiTransaction and reads results by fixed
 * positions in the returned list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using SELDALOR.CCWCommsExceptions;
using SELDALOR.IXL;
using SELDALOR.Logger;
using SELDALOR.PipeBase;
using SELDALOR.PipeServer;
using BRIROTO.BasicObjects;
using BRIROTO.Comm;


namespace SELDALOR.PipeClient
{
   #region Transaction Subclasses

   /// <summary>
   /// Asks the server for its connection status; if Execute never runs, the result keeps its
   /// constructor default of Failure.
   /// </summary>
   [Serializable]
   public class ConnectionStatusTransaction : PipeTransaction
   {
      public ConnectionStatus ConnectionStatus { get; private set; }

      public ConnectionStatusTransaction( )
      {
         this.ConnectionStatus = ConnectionStatus.Failure;
      }

      /// <summary>
      /// Overwrites the default with whatever the server currently reports, so the caller only sees
      /// a real status after the round trip.
      /// </summary>
      public override void Execute(IPipeServer server)
      {
         logger_.Debug("ConnectionStatusTransaction" + server.ConnectionStatus);

         this.ConnectionStatus = server.ConnectionStatus;
      }
   }

   [Serializable]
   public class DisconnectTransaction : PipeTransaction
   {
      public DisconnectTransaction()
      {
      }

      /// <summary>
      /// Asks the server to drop its connection; the transaction carries no data in either
      /// direction.
      /// </summary>
      public override void Execute( SELDALOR.PipeBase.IPipeServer server )
      {
         logger_.Debug( "Disconnect" );
         server.Disconnect();
      }
   }


   [Serializable]
   public class StopServerTransaction : PipeTransaction
   {
      public StopServerTransaction()
      {
      }

      /// <summary>
      /// Stops the pipe server itself rather than only its connection, so later transactions depend
      /// on the server being started again.
      /// </summary>
      public override void Execute( SELDALOR.PipeBase.IPipeServer server )
      {
         logger_.Debug( "Stop Pipe Server" );
         server.Stop();
      }
   }

   [Serializable]
   public class IsConnectedTransaction : PipeTransaction
   {
      public bool Connected { get; set; }

      public IsConnectedTransaction( )
      {
         this.Connected = false;
      }

      /// <summary>
      /// Copies the server's live IsConnected value; the constructor sets false so a transaction
      /// that never executed reads as not connected.
      /// </summary>
      public override void Execute( SELDALOR.PipeBase.IPipeServer server )
      {
         logger_.Debug( "IsConnected" );
         this.Connected = server.IsConnected;
      }
   }

   [Serializable]
   public class SetCIPPathTransaction : PipeTransaction
   {
      public String CIPPath { get; set; }

      public SetCIPPathTransaction()
      {
      }

      public SetCIPPathTransaction( String cipPath )
      {
         this.CIPPath = cipPath;
      }

      /// <summary>
      /// A failed connect does not throw; it records an error object with code 0xFFFFFFFF, which
      /// the client side later sees through the transaction's ErrorObject.
      /// </summary>
      public override void Execute( SELDALOR.PipeBase.IPipeServer server )
      {
         logger_.Debug( "SetPath: " + this.CIPPath );
         if ( false == server.SetPathAndConnect( this.CIPPath ) )
         {
            AddErrorObject( 0xFFFFFFFF, "Unable to connect to " + this.CIPPath );
         } 
      }

      public override string ToString()
      {
         return String.Format( "SetCipPath: {0}", this.CIPPath );
      }
   }

   [Serializable]
   public class GetCIPPathTransaction : PipeTransaction
   {
      public String CIPPath { get; private set; }

      public GetCIPPathTransaction()
      {
      }

      public override void Execute( SELDALOR.PipeBase.IPipeServer server )
      {
         // With no comm driver the path comes back as an empty string, the same value the client
         // returns when the send fails.
         this.CIPPath = (server.CommDriver != null) ? server.CommDriver.ConnectionPath : "";
         logger_.Debug( "GetPath: " + this.CIPPath );
      }

      public override string ToString()
      {
         return String.Format( "GetCipPath: {0}", this.CIPPath );
      }
   }

   [Serializable]
   public class ControllerModeTransaction : PipeTransaction
   {
      public ControllerOperatingState ControllerMode { get; private set; }

      public ControllerModeTransaction()
      {
         this.ControllerMode = ControllerOperatingState.Invalid;
      }

      public override void Execute( SELDALOR.PipeBase.IPipeServer server )
      {
         // Ignores the server argument and builds a fresh IXLClient, so the mode comes from a
         // separate multi-transaction sequence; Invalid remains if that never completes.
         this.ControllerMode = new IXLClient().GetControllerMode();
      }

      public override string ToString()
      {
         return String.Format( "ControllerModeTransaction: mode: {0}", ControllerMode );
      }
   }

   [Serializable]
   public class IXLMessageTransaction : CIPMessageTransaction
   {
      public Byte Command { get; set; }

      public IXLMessageTransaction()
      {
      }


      public IXLMessageTransaction( UInt32 classCode, UInt32 instance, UInt32 attribute, Byte serviceCode )
         : base( classCode, instance, attribute, serviceCode)
      {
         throw new NotImplementedException("Please don't use this constructor");
      }


      /// <summary>
      /// The data must hold at least three bytes, because index 2 is taken as the IXL command byte
      /// that the reply is checked against.
      /// </summary>
      public IXLMessageTransaction( UInt32 classCode, UInt32 instance, UInt32 attribute, Byte serviceCode, Byte[] data )
         : base( classCode, instance, attribute, serviceCode, data )
      {
         this.Command = data[2];
      }


      public IXLMessageTransaction( UInt32 classCode, UInt32 instance, UInt32 attribute, Byte serviceCode, List< Byte > data )
         : base( classCode, instance, attribute, serviceCode, data )
      {
         // Same rule as the array overload: a list shorter than three bytes makes the indexer
         // throw during construction.
         this.Command = data[2];
      }


      /// <summary>
      /// Runs the plain CIP send first, then adds an IXL-level check on top of the CIP general
      /// status.
      /// </summary>
      public override void Execute( SELDALOR.PipeBase.IPipeServer server )
      {
         Boolean isValidResponse = false;

         base.Execute( server );

         // A valid reply needs general status 0, at least two data bytes, and a first byte equal
         // to the command with its top bit set. For example, command 0x05 expects 0x85.
         if ( (0x00 == this.GeneralStatus) &&
              (this.Data.Count >= 2) )
         {
            // command response has MSb = 1
            isValidResponse = (this.Data[ 0 ] == (this.Command | (0x80)));
         }

         //anything other than the command response is an error (or possibly timeout)
         if (!isValidResponse) 
         {
            // Any other reply is recorded as an IXL error object; when no data came back, the
            // reported reply byte is 0.
            AddErrorObject( new CCWIXLErrorObject( 0xFFFFFFFF, string.Format("IXL Reply Error: 0x{0:x2}, GeneralStatus: 0x{1:x2}",
                                                                             (this.Data.Count > 0) ? this.Data[ 0 ] : 0,
                                                                             this.GeneralStatus)));
         }
      }
   }

   #endregion Transaction Subclasses

   //=====================================================
   public class Client
   {
      /// <summary>
      /// Opens the server's ready event by name inside the exception policy; if OpenExisting throws
      /// and the policy absorbs it, serverReadyEvent_ stays null and that null is what
      /// SendPipeMessage passes to the server.
      /// </summary>
      public Client()
      {
         new PipeCommsExceptionPolicy().Process( () =>
            {
               serverReadyEvent_ = EventWaitHandle.OpenExisting( SELDALOR.PipeServer.Server.CCWServerReadyEvent );
            } );
      }


      #region Properties

      #region public properties
      /// <summary>
      /// Holds the last error taken from a transaction by EvaluateResponse; reads and writes go
      /// through the read-write lock so another thread never sees a half-made swap.
      /// </summary>
      public CCWErrorObject ErrorObject
      {
         get
         {
            // The lock is created with NoRecursion, so re-entering it on a thread that already
            // holds it throws instead of deadlocking.
            this.lock_.EnterReadLock();
            CCWErrorObject tempErrorObject = errorObject_;
            this.lock_.ExitReadLock();
            return tempErrorObject;
         }
         protected set
         {
            this.lock_.EnterWriteLock();
            this.errorObject_ = value;
            this.lock_.ExitWriteLock();
         }
      }
      #endregion public properties


      #region protected properties
      //=====================================================
      public Boolean Connected
      {
         // Answers from local state only, with no pipe traffic: false after Disconnect, otherwise
         // true unless the stored error says the link is down.
         get
         {
            if ( false == connected )
            {
               return false;
            }

            // Store a reference that we can test not changing before we perform the long running call, without locking
            CCWErrorObject currentError = null;
            Interlocked.Exchange( ref currentError, ErrorObject );

            // A stored error does not by itself mean disconnected; only its IsConnected answer
            // decides, and no error at all counts as connected.
            return (currentError == null) || currentError.IsConnected();
         }
      }

      #endregion protected properties

      #endregion Properties


      #region Public functions

      //=====================================================
      public Boolean SetCIPPath( String cipPath )
      {
         // Resetting the flag and clearing the old error first lets a client that was
         // disconnected, or that failed before, try again with a new path.
         connected = true;
         ErrorObject = null;

         PipeTransaction pipe = new SetCIPPathTransaction( cipPath );

         // The result is SendMessage's verdict, so a server-side connect failure reaches the
         // caller only through the error object added by SetCIPPathTransaction.
         return SendMessage( ref pipe ); 
      }

      //=====================================================
      public String GetCIPPath()
      {
         PipeTransaction pipe = new GetCIPPathTransaction();

         Boolean result = SendMessage( ref pipe );
         if ( result )
         {
            // The cast uses the reference returned by SendMessage, which may be a different object
            // from the one built above.
            return (pipe as GetCIPPathTransaction).CIPPath;
         }
         else
         {
            return "";
         }
      }

      //=====================================================
      public ConnectionStatus GetConnectionStatus()
      {
         // The SendMessage result is ignored, so a failed send shows up only as the status the
         // returned transaction happens to hold.
         PipeTransaction pipe = new ConnectionStatusTransaction();

         this.SendMessage( ref pipe);

         return (pipe as ConnectionStatusTransaction).ConnectionStatus;

      }

      //=====================================================
      public void Disconnect()
      {
         // Clearing the flag before sending means only the first of repeated Disconnect calls
         // reaches the server; later IsConnected calls then return false without a round trip.
         if ( connected )
         {
            connected = false;

            PipeTransaction pipe = new DisconnectTransaction();
            SendMessage( ref pipe );
         }
      }

      //=====================================================
      public void Stop()
      {
         // Unlike Disconnect, this does not touch the connected flag, so IsConnected still does a
         // round trip, and that round trip depends on the stopped server.
         PipeTransaction pipe = new StopServerTransaction();
         SendMessage( ref pipe );
      }

      //=====================================================
      public Boolean IsConnected()
      {
         // A cleared flag short-circuits the query, which keeps a disconnected client from sending
         // any further traffic.
         if ( connected == false )
         {
            return false;
         }

         PipeTransaction pipe = new IsConnectedTransaction();

         Boolean result = SendMessage( ref pipe );

         // Both the send must pass EvaluateResponse and the server must report connected; either
         // one failing gives false.
         return (result && ((pipe as IsConnectedTransaction).Connected == true) );
      }

      //=====================================================
      // retrieves the Generic status of the connection, right after restoration
      public UInt16 GetGeneralStatus(ref Boolean bTimedOut)
      {
         // The out flag starts as timed out and is cleared only when SendMessage reports success,
         // so any failed send leaves it true.
         bTimedOut = true;

         PipeTransaction pipe = CIPMessageTransaction.GeneralStatusTransaction;
         // On success with no error object, the first two data bytes are read as a UInt16 in
         // machine byte order. For example, data 0x10 0x00 gives 16 on a little-endian machine,
         // and fewer than two bytes makes BitConverter throw.
         if (SendMessage(ref pipe))
         {
            bTimedOut = false;
            
            if (pipe.ErrorObject == null)
               return BitConverter.ToUInt16(((CIPMessageTransaction)pipe).Data.ToArray(), 0);
         }

         // Reached on a failed send or when an error object is present; the CIP general status
         // itself is returned instead of the data word.
         return (UInt16)pipe.GeneralStatus;
      }

      #endregion Public functions


      #region Virtual Functions
      //=====================================================
      public virtual Boolean SendMessage(ref PipeTransaction cipParam)
      {
         // The ref parameter is replaced with the transaction that came back through the pipe, so
         // callers must read results from their variable after the call, not from an object they
         // kept earlier.
         cipParam = SendPipeWithExceptionPolicy( cipParam );

         Boolean result = EvaluateResponse( cipParam );

         return result;
      }
      #endregion Virtual Functions


      #region Protected functions

      //=====================================================
      protected Boolean EvaluateResponse( PipeTransaction cipParam )
      {
         // With general status 0, the result stays true unless an attached error says the device
         // did not answer; such an error is also stored in ErrorObject even when the result is
         // true.
         Boolean result = true;

         // A nonzero general status fails at once and leaves the stored ErrorObject unchanged. For
         // example, status 0x08 returns false while an earlier error stays in place.
         if ( cipParam.GeneralStatus == 0 )
         {
            // Check for any extended status, or communication error
            if (cipParam.ErrorObject != null)
            {
               ErrorObject = cipParam.ErrorObject;

               if ( cipParam.ErrorObject.ResponseFailed )
               {
                  // we did not hear back from the device
                  result = false;
               }
            }
         }
         else
         {
            // failures that we don't know about
            result = false;
         }

         return result;
      }

      #endregion Protected functions

      #region Private Functions
      //=====================================================

      /// <summary>
      /// Wraps the Pipe communication call with a standardized CCW Pipe communication policy
      /// </summary>
      /// <param name="cipParam"></param>
      /// <returns></returns>
      protected PipeTransaction SendPipeWithExceptionPolicy( PipeTransaction cipParam )
      {
         // A fresh policy per call, so the HRESULT checked below belongs to this send only.
         PipeCommsExceptionPolicy exceptionPolicy = new PipeCommsExceptionPolicy();
         exceptionPolicy.Process<PipeTransaction>( SendPipeMessage, ref cipParam );
         // A nonzero HRESULT is attached to the transaction as an error object, so
         // EvaluateResponse and callers see policy exceptions the same way as device errors.
         if ( exceptionPolicy.HRESULT != 0 )
         {
            cipParam.AddErrorObject( new CCWExceptionErrorObject( exceptionPolicy.HRESULT, "Exception Policy Error" ) );
         }

         return cipParam;
      }

      //=====================================================
      void SendPipeMessage( ref PipeTransaction cipParam)
      {
         // Passes the ready event and a fixed 120000 value to the server's static send, which may
         // swap the transaction through the ref parameter.
         Server.SendPipeMessage( ref cipParam, this.serverReadyEvent_, 120000 );
      }

      #endregion private functions

      //-------------------------------------------------------------------------
      // variables

      EventWaitHandle serverReadyEvent_;

      /// <summary>
      /// Written only by EvaluateResponse through the ErrorObject setter and cleared by SetCIPPath;
      /// stays null until a transaction returns an error with general status 0.
      /// </summary>
      CCWErrorObject errorObject_ = null;

      // establish a global communication state variable to allow some use cases (e.g. disconnect) to inhibit futher communication
      private Boolean connected = true;

      /// <summary>
      /// One lock per Client, so the error objects of separate Client instances are never
      /// coordinated.
      /// </summary>
      private ReaderWriterLockSlim lock_ = new ReaderWriterLockSlim( LockRecursionPolicy.NoRecursion );

      //=====================================================
      static CCWLogger logger_ = CCWLogger.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
   }

   //=====================================================
   public class IXLClient : Client
   {

      //=====================================================
      public IXLClient()
         : base()
      {
      }



      //=====================================================
      public ControllerOperatingState GetControllerMode()
      {
         // Fault is the answer whenever the read times out or the mode matches none of the cases
         // below.
         ControllerOperatingState controllerState = ControllerOperatingState.Fault;

         int mode;
         byte switchPosition;
         Boolean commsError;

         // The inner overload sends through a new Client, so this instance's connected flag and
         // ErrorObject neither block nor record that traffic.
         GetControllerMode( out mode, out switchPosition, out commsError);

         if ( false == commsError )
         {
            // Configuration-type modes map to Program and running-type modes to Run; for example,
            // IXL_RUN with switch position 0x01 gives RunKeyed.
            switch ( (IXLCNFG)mode )
            {
               case IXLCNFG.IXL_CONFIGURE:
               case IXLCNFG.IXL_HW_CONFIG:
               case IXLCNFG.IXL_DIGITAL_IO_SETUP:
                  {
                     controllerState = ControllerOperatingState.Program;

                     // The switch value defaults to 0xFF when its read fails, which never equals
                     // 0x01, so a failed switch read always gives the unkeyed state.
                     if ( 0x01 == switchPosition )
                     {
                        controllerState = ControllerOperatingState.ProgramKeyed;
                     }

                     break;
                  }
               case IXLCNFG.IXL_RUN:
               case IXLCNFG.IXL_LOAD:
               case IXLCNFG.IXL_STARTUP:
               case IXLCNFG.IXL_SOFT_DISABLED:
               case IXLCNFG.IXL_FAULT:
                  {
                     controllerState = ControllerOperatingState.Run;

                     if ( 0x01 == switchPosition )
                     {
                        controllerState = ControllerOperatingState.RunKeyed;
                     }

                     break;
                  }
               case IXLCNFG.IXL_CALIBRATION:
                  {
                     controllerState = ControllerOperatingState.Calibration;
                     break;
                  }
               case IXLCNFG.IXL_INVALID:
                  {
                     controllerState = ControllerOperatingState.Fault;
                     break;
                  }
            }
         }

         return controllerState;
      }

      //===================================================================
      // Verifying the controller password is a multi transaction which 
      // requires information from every transaction to determine result
      // therefore it could not use the standard SendMessage function 
      // and require its own custom code
      //===================================================================
      public Boolean CheckControllerPassword( UInt16 resourceID, byte[] encryptedPasswd )
      {
         // Three transactions in order: start dialog, check password, stop dialog, all for the
         // given resource.
         List<PipeTransaction> transArea = CheckControllerPasswordStartTransactionList(resourceID, encryptedPasswd);

         PipeTransaction cipParam = new PipeMultiTransaction(transArea);

         // Success needs the send to pass, one status back for every transaction, and the
         // check-password transaction at index 1 to succeed; a start or stop failure alone does
         // not decide the result.
         if ( new Client().SendMessage(ref cipParam) &&
              cipParam.AdditionalStatus.Count == transArea.Count &&
              ((cipParam as PipeMultiTransaction).TransactionList[1].Succeeded()))
         {
            // Transaction Succeeded! Return Success
            return true;
         }

         return false;
      }

      //===================================================================
      // Setting the controller password is a multi transaction which 
      // requires information from every transaction to determine result
      // therefore it could not use the standard SendMessage function 
      // and require its own custom code
      //===================================================================
      public Boolean SetControllerPassword( UInt16 resourceID, byte[] oldPasswd, byte[] newPassword )
      {
         // The same three-step bracket as the password check, with the set-password packet at
         // index 1 carrying both old and new passwords.
         List<PipeTransaction> transArea = SetControllerPasswordStartTransactionList(resourceID, oldPasswd, newPassword);

         PipeTransaction cipParam = new PipeMultiTransaction(transArea);

         // Index 1 is the set-password transaction, so its outcome alone decides the result once
         // every transaction has returned a status.
         if ( new Client().SendMessage(ref cipParam) &&
              cipParam.AdditionalStatus.Count == transArea.Count &&
              ((cipParam as PipeMultiTransaction).TransactionList[1].Succeeded()))
         {
            // Transaction Succeeded! Return Success
            return true;
         }

         return false;
      }

      //===================================================================
      // Getting the controller mode is a multi transaction
      // and require its own custom code
      //===================================================================
      private void GetControllerMode( out Int32 mode, out Byte switchPos, out Boolean bTimedOut)
      {
         // Defaults stand for a failed read: mode 0, switch position 0xFF and timed out, and each
         // is overwritten only by the step that succeeds.
         mode = 0;
         switchPos = 0xFF;
         bTimedOut = true;

         // Four transactions: start dialog, read mode, read switch position, stop dialog; the
         // indexes used below depend on this order.
         List<PipeTransaction> transArea = GetControllerModeTransactionList();

         PipeTransaction cipParam = new PipeMultiTransaction(transArea);

         // A full reply means one status per transaction; only then are the reads attempted, and
         // each read is taken independently of the other.
         if ( new Client().SendMessage(ref cipParam) &&
              cipParam.AdditionalStatus.Count == transArea.Count )
         {
            bTimedOut = false;

            if ( (cipParam as PipeMultiTransaction).TransactionList[1].Succeeded( ))
            {
               // The value is taken from byte 19 of the reply data for both reads, so a reply
               // shorter than 20 bytes makes the indexer throw.
               mode = ((cipParam as PipeMultiTransaction).TransactionList[1] as CIPMessageTransaction).Data[19];
            }

            if ( (cipParam as PipeMultiTransaction).TransactionList[2].Succeeded( ))
            {
               switchPos = ((cipParam as PipeMultiTransaction).TransactionList[2] as CIPMessageTransaction).Data[19];
            }
         }
         else
         {
            logger_.DebugFormat( "GetControllerMode timed out: {0:d} transactions returned status.", cipParam.AdditionalStatus.Count );
            // Checks for at least one status before touching index 1, then looks only at the
            // mode-read transaction to decide whether this was a real timeout.
            if (cipParam.AdditionalStatus.Count > 0 && ((cipParam as PipeMultiTransaction).TransactionList[1].ErrorObject != null))
            {
               PipeTransaction transaction = (cipParam as PipeMultiTransaction).TransactionList[ 1 ];
               logger_.DebugFormat( "GetControllerMode get resource: general status=0x{0:x4} error code=0x{1:x8} response failed={2}.",
                                    transaction.GeneralStatus,
                                    transaction.ErrorObject.ErrorCode,
                                    transaction.ErrorObject.ResponseFailed.ToString() );
               // An error that is not marked response-failed and carries code 0xffffffff clears
               // the timeout flag, so GetControllerMode maps the mode without taking the Fault
               // path from a timeout. The mode and switch stay at 0 and 0xFF because no read
               // succeeded.
               if ( (false == transaction.ErrorObject.ResponseFailed) &&
                    (transaction.ErrorObject.ErrorCode == 0xffffffff) )
               {
                  // The transaction list (3) is expected to return one response less than transmission. We can assume a missed response here means timeout.
                  bTimedOut = false;
               }

            }
         }
      }

      //=====================================================
      public Boolean DownloadMode( Byte[] encryptedPasswd )
      {
         logger_.Debug( "DownloadMode" );

         Boolean result = false;

         // Four transactions on resource 0xFFF: start dialog, check password, stop resource, stop
         // dialog.
         List<PipeTransaction> transArea = SetDownloadTransactionList(encryptedPasswd);

         PipeTransaction cipParam = new PipeMultiTransaction(transArea);

         // Here index 2, the stop-resource step, decides success instead of the password check,
         // and all four statuses must come back.
         if ( new Client().SendMessage(ref cipParam) &&
              cipParam.AdditionalStatus.Count == transArea.Count &&
              ((cipParam as PipeMultiTransaction).TransactionList[2].Succeeded( )))
         {
            // Transaction Succeeded! Return Success
            result = true;
         }

         return result;
      }

      //=====================================================
      public  Boolean ProgramMode()
      {
         logger_.Debug( "ProgramMode" );
         Boolean result = false;

         // Program mode is requested by setting the controller to IXL_CONFIGURE inside a
         // start/stop dialog bracket.
         List<PipeTransaction> transArea = SetControllerModeTransactionList((uint)IXLCNFG.IXL_CONFIGURE);

         PipeTransaction cipParam = new PipeMultiTransaction(transArea);

         // Index 1 is the set-mode transaction; a full set of statuses plus its success gives
         // true.
         if ( new Client().SendMessage(ref cipParam) &&
              cipParam.AdditionalStatus.Count == transArea.Count &&
              ((cipParam as PipeMultiTransaction).TransactionList[1].Succeeded( )))
         {
            // Transaction Succeeded! Return Success
            result = true;
         }

         return result;
      }

      //=====================================================
      public  Boolean RunMode()
      {
         logger_.Debug( "RunMode" );
         Boolean result = false;

         // Same three-step sequence as ProgramMode, with IXL_RUN as the requested mode.
         List<PipeTransaction> transArea = SetControllerModeTransactionList((uint)IXLCNFG.IXL_RUN);

         PipeTransaction cipParam = new PipeMultiTransaction(transArea);

         // As in ProgramMode, only the set-mode step at index 1 is checked among the returned
         // transactions.
         if ( new Client().SendMessage(ref cipParam) &&
              cipParam.AdditionalStatus.Count == transArea.Count &&
              ((cipParam as PipeMultiTransaction).TransactionList[1].Succeeded( )))
         {
            // Transaction Succeeded! Return Success
            result = true;
         }

         return result;
      }

      //=====================================================
      // as we need this for C++ we are going to name this as a query function for the user 
      // since there is no set of this value
      public String QueryTargetCatalogID()
      {
         // The reply must not exceed maxLength characters; a longer length byte returns an empty
         // string rather than truncating.
         UInt32 attribute = 0x03;	            // Attribute 3
         UInt32 maxLength = 20;

         // IsConnected does a round trip unless Disconnect was called, so a down link returns an
         // empty string before any attribute read.
         if ( false == IsConnected() )
         {
            return "";
         }
         else
         {
            String returnString = "";

            // A single CIP request, sent through this instance's SendMessage, so any error is
            // stored in this client's ErrorObject.
            PipeTransaction trans = new CIPMessageTransaction(0x0350, 0x0001, attribute, 0x0E);
            SendMessage( ref trans);
            Byte[] response = (trans as CIPMessageTransaction).Data.ToArray();

            // Only general status 0 yields text; every other status falls to the default and
            // returns an empty string.
            switch ((int)trans.GeneralStatus)
            {
               case 0x00:
                  {
                     // The first data byte is the length and the text follows it. For example,
                     // data 3, 'A', 'B', 'C' gives "ABC"; the reply must hold length+1 bytes or
                     // GetString throws.
                     UInt16 length = response[0];
                     if ( length <= maxLength )
                     {
                        returnString = System.Text.Encoding.ASCII.GetString(response, 1, length);
                     }

                     break;
                  }

               default:
                  {
                     break;
                  }
            }

            return returnString;
         }
      }

      //-------------------------------------------------------------------------
      private static List<PipeTransaction> CheckControllerPasswordStartTransactionList(UInt16 resourceID, Byte[] encryptedPasswd)
      {
         // All three transactions share class 0x0350, instance 1, attribute 0xffff and service
         // 0x4b; only the packet differs, and callers rely on index 1 being the password check.
         List<PipeTransaction> transArea = new List<PipeTransaction>();

         transArea.Add( new IXLMessageTransaction(0x0350, 0x0001, 0xffff, 0x4b, IXLPacketBuilder.GetStartDialogPacket(resourceID)));

         transArea.Add( new IXLMessageTransaction(0x0350, 0x0001, 0xffff, 0x4b, IXLPacketBuilder.CheckPasswordPacket(resourceID, encryptedPasswd)));

         transArea.Add( new IXLMessageTransaction(0x0350, 0x0001, 0xffff, 0x4b, IXLPacketBuilder.GetStopDialogPacket(resourceID)));

         return transArea;
      }


      /// <summary>
      /// Same layout as the check-password list, so the caller's index 1 test applies to the
      /// set-password packet.
      /// </summary>
      private static List<PipeTransaction> SetControllerPasswordStartTransactionList(UInt16 resourceID, Byte[] oldPassword, Byte[] newPassword)
      {
         List<PipeTransaction> transArea = new List<PipeTransaction>();

         transArea.Add( new IXLMessageTransaction(0x0350, 0x0001, 0xffff, 0x4b, IXLPacketBuilder.GetStartDialogPacket(resourceID)));

         transArea.Add( new IXLMessageTransaction(0x0350, 0x0001, 0xffff, 0x4b, IXLPacketBuilder.SetPasswordPacket(resourceID, oldPassword, newPassword)));

         transArea.Add( new IXLMessageTransaction(0x0350, 0x0001, 0xffff, 0x4b, IXLPacketBuilder.GetStopDialogPacket(resourceID)));


         return transArea;
      }

      /// <summary>
      /// Resource 1 is used throughout; index 1 reads the mode and index 2 the switch position,
      /// which the private GetControllerMode reads at those fixed indexes.
      /// </summary>
      private static List<PipeTransaction> GetControllerModeTransactionList()
      {
         List<PipeTransaction> transArea = new List<PipeTransaction>();

         transArea.Add( new IXLMessageTransaction(0x0350, 0x0001, 0xffff, 0x4b, IXLPacketBuilder.GetStartDialogPacket(1)));                    // Start Dialog for Handheld is 1

         transArea.Add( new IXLMessageTransaction(0x0350, 0x0001, 0xffff, 0x4b, IXLPacketBuilder.GetGetSYSResModeValuePacket(1)));  // Get Controller Mode values

         transArea.Add( new IXLMessageTransaction(0x0350, 0x0001, 0xffff, 0x4b, IXLPacketBuilder.GetGetSysRemoteValuePacket(1)));   // Get Switch Position

         transArea.Add( new IXLMessageTransaction(0x0350, 0x0001, 0xffff, 0x4b, IXLPacketBuilder.GetStopDialogPacket(1)));                    // Stop Dialog

         return transArea;
      }


      /// <summary>
      /// The mode is passed straight to the packet builder, so ProgramMode and RunMode differ only
      /// in this value.
      /// </summary>
      private static List<PipeTransaction> SetControllerModeTransactionList(UInt32 mode)
      {
         List<PipeTransaction> transArea = new List<PipeTransaction>();

         transArea.Add( new IXLMessageTransaction(0x0350, 0x0001, 0xffff, 0x4b, IXLPacketBuilder.GetStartDialogPacket(1)));                    // Start Dialog for Handheld is 1

         transArea.Add( new IXLMessageTransaction(0x0350, 0x0001, 0xffff, 0x4b, IXLPacketBuilder.GetSetSYSResModePacket(1, mode)));  // Set Controller Mode values

         transArea.Add( new IXLMessageTransaction(0x0350, 0x0001, 0xffff, 0x4b, IXLPacketBuilder.GetStopDialogPacket(1)));                    // Stop Dialog

         return transArea;
      }

      /// <summary>
      /// Every packet uses resource 0xFFF, and DownloadMode checks index 2, the stop-resource step,
      /// so inserting a step would shift that index.
      /// </summary>
      private static List<PipeTransaction> SetDownloadTransactionList(Byte[] encryptedPassword)
      {
         List<PipeTransaction> transArea = new List<PipeTransaction>();

         transArea.Add( new IXLMessageTransaction(0x0350, 0x0001, 0xffff, 0x4b, IXLPacketBuilder.GetStartDialogPacket(0xFFF)));                        // Start Dialog

         transArea.Add( new IXLMessageTransaction(0x0350, 0x0001, 0xffff, 0x4b, IXLPacketBuilder.CheckPasswordPacket(0xFFF, encryptedPassword)));  // Check Password

         transArea.Add( new IXLMessageTransaction(0x0350, 0x0001, 0xffff, 0x4b, IXLPacketBuilder.GetStopResourcePacket(0xFFF)));                      // Stop Nested Generic-SIO Resource

         transArea.Add( new IXLMessageTransaction(0x0350, 0x0001, 0xffff, 0x4b, IXLPacketBuilder.GetStopDialogPacket(0xFFF)));                        // Stop Dialog

         return transArea;
      }

      //-------------------------------------------------------------------------
      // private vars

      //===================================================================
      static CCWLogger logger_ = CCWLogger.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
   }
} // end of SELDALOR.PipeClient namespace
