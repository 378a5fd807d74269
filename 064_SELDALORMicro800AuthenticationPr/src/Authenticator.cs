/*
 * Runs a message-by-message authentication or password-management exchange with a controller over
 * a pipe Client. One of the Initialize methods checks the KeyedState, records the operation, IDs
 * and passwords, builds an AccessAuthenticationProtocol or ChangePasswordProtocol around this
 * Authenticator and starts it. ExecuteProtocol then loops: it asks the protocol for each outgoing
 * transaction, sends it through the Client and feeds the reply back, until the protocol completes
 * or a step fails. TrafficControl is the state shared between setup and the loop; only Continue
 * keeps the loop running, and only Stop counts as success.
 */
namespace SELDALOR.Micro800.AuthenticationProtocol
{
    using System;
    using System.Linq;
    using System.Security;
    using System.Reflection;
    using SELDALOR.Logger;
    using SELDALOR.PipeBase;
    using SELDALOR.PipeClient;
    using SELDALOR.Micro800.Security;

    using static TorvaZa.ConnectedComponentsWorkbench.IXL.IXLConfigStandard;

    //-------------------------------------------------------------------------
    public enum TrafficControl
    {
        /// <summary>
        /// NoState is the zero value, so a new Authenticator that no Initialize call has started
        /// makes ExecuteProtocol skip its loop and return false.
        /// </summary>
        NoState,
        /// <summary>
        /// Set only by StartProtocol; it is the single value that keeps the ExecuteProtocol loop
        /// running.
        /// </summary>
        Continue,
        /// <summary>
        /// The only outcome for which ExecuteProtocol returns true.
        /// </summary>
        Stop,
        Failed,
        InternalError,
        /// <summary>
        /// Set when an Initialize method gets a KeyedState it does not handle; no protocol is
        /// built, so ExecuteProtocol returns false at once.
        /// </summary>
        ImproperInitialization
    }//TrafficControl

    //-------------------------------------------------------------------------
    /// <summary>
    /// The connected controller reads each operation under further names, which share its value.
    /// </summary>
    public enum Operation
    {
        NoOp,
        AccessDevice,
        SetPassword,
        ChangePassword,
        ClearPassword,
        /// <summary>
        /// Each alias shares its value with a main member, so parsing any of the names gives the
        /// same value, while ToString on such a value may return any one of the names that share
        /// it.
        /// </summary>
        ACCESS_AUTHENTICATION = AccessDevice,
        accessDevice = AccessDevice,
        SET_PASSWORD = SetPassword,
        setNewKey = SetPassword,
        SetKey = SetPassword,
        CHANGE_PASSWORD = ChangePassword,
        changeKey = ChangePassword,
        ChangeKey = ChangePassword,
        CLEAR_PASSWORD = ClearPassword,
        clearKey = ClearPassword,
        ClearKey = ClearPassword
    }//Operation

    //-------------------------------------------------------------------------
    public sealed class Authenticator  : IDisposable
    {
        public static Micro800AuthenticationFactoryVersion Version
        {
            // The constructor passes this value to Micro800AuthenticationFactoryFactory, so it
            // chooses the factory that every Authenticator uses.
            get { return Micro800AuthenticationFactoryVersion.MD5; }
        }//do not change!!- this must be the only place this constant is defined
        public static AuthenticationLevelOfService LevelOfService
        {
            // Every Initialize method sets ServiceIndex to this same level.
            get { return AuthenticationLevelOfService.DataConnections; }
        }

        //---------------------------------------------------------------------
        private Authenticator()
        {
        }//Authenticator

        //---------------------------------------------------------------------
        public Authenticator(Client client)
        {
            // A null Client is rejected here because ExecuteProtocol sends every message through
            // it without checking.
            if (client == null)
                throw new ArgumentNullException();

            Client = client;
            Factory = Micro800AuthenticationFactoryFactory.GetAuthenticationFactory(Version);

            // This stays null unless a send fails in ExecuteProtocol.
            this.AuthenticationErrorObject = null;

        }//Authenticator

        //---------------------------------------------------------------------
        public void Initialize(KeyedState keyedState, string ownerID)
        {
            // Only NotSecured is accepted here; any other state leaves the earlier fields and
            // Protocol unchanged and blocks execution.
            switch (keyedState)
            {
                case KeyedState.NotSecured:
                    {

                        ServiceIndex = AuthenticationLevelOfService.DataConnections;

                        Operation = Operation.AccessDevice;

                        KeyedState = keyedState;

                        OwnerID = ownerID;

                        //select the correct negotiated protocol
                        Protocol = new AccessAuthenticationProtocol(this);

                        // The fields above are assigned before the protocol that receives this
                        // instance is built and started.
                        StartProtocol();

                        break;
                    }//case
                default:
                    {
                        TrafficControl = TrafficControl.ImproperInitialization;
                        break;
                    }//default
            }//keyedState
        }//Initialize

        //---------------------------------------------------------------------
        public void Initialize(KeyedState keyedState, String ownerID, String targetID, SecureString password)
        {
            // A non-Secured state falls through to the two-argument overload, so NotSecured still
            // starts an access exchange, but targetID and password are not stored.
            switch (keyedState)
            {
                case KeyedState.Secured:
                    {
                        ServiceIndex = AuthenticationLevelOfService.DataConnections;

                        Operation = Operation.AccessDevice;

                        KeyedState = keyedState;

                        OwnerID = ownerID;

                        // Assigning through the property disposes any SecureString stored by an
                        // earlier call, so this object takes over the one passed in.
                        Password = password;

                        TargetID = targetID;

                        Protocol = new AccessAuthenticationProtocol(this);

                        StartProtocol();

                        break;
                    }//case
                default:
                    {
                        Initialize(keyedState, ownerID);
                        break;
                    }//default
            }//keyedState
        }//Initialize

        //---------------------------------------------------------------------
        public void InitializeSetPassword(KeyedState keyedState, String ownerID, String targetID, SecureString newPassword)
        {
            // Setting a password is allowed only while the controller is NotSecured or
            // PartiallySecured; only NewPassword is assigned here, not Password.
            switch (keyedState)
            {
                case KeyedState.NotSecured:
                case KeyedState.PartiallySecured:
                    {
                        ServiceIndex = AuthenticationLevelOfService.DataConnections;

                        Operation = Operation.SetPassword;

                        KeyedState = keyedState;

                        OwnerID = ownerID;

                        NewPassword = newPassword;

                        TargetID = targetID;

                        // Set, change and clear all use ChangePasswordProtocol, which can tell
                        // them apart only through the Operation value assigned above.
                        Protocol = new ChangePasswordProtocol(this);

                        StartProtocol();

                        break;
                    }//case
                default:
                    {
                        TrafficControl = TrafficControl.ImproperInitialization;
                        break;
                    }//default
            }//keyedState
        }//InitializeSetPassword

        //---------------------------------------------------------------------
        public void InitializeChangePassword(KeyedState keyedState, String ownerID, String targetID, SecureString password,  SecureString newPassword)
        {
            // Changing needs the current password, so only the Secured and PartiallyUnlocked
            // states are accepted.
            switch (keyedState)
            {
                case KeyedState.Secured:
                case KeyedState.PartiallyUnlocked:
                    {
                        ServiceIndex = AuthenticationLevelOfService.DataConnections;

                        Operation = Operation.ChangePassword;

                        KeyedState = keyedState;

                        OwnerID = ownerID;

                        Password = password;

                        NewPassword = newPassword;

                        TargetID = targetID;

                        Protocol = new ChangePasswordProtocol(this);

                        StartProtocol();

                        break;
                    }//case
                default:
                    {
                        TrafficControl = TrafficControl.ImproperInitialization;
                        break;
                    }//default
            }//keyedState
        }//InitializeChangePassword

        //---------------------------------------------------------------------
        public void InitializeClearPassword(KeyedState keyedState, String ownerID, String targetID, SecureString oldPassword)
        {
            // Clearing accepts the same states as changing, but only the old password is stored
            // and NewPassword keeps any earlier value.
            switch (keyedState)
            {
                case KeyedState.Secured:
                case KeyedState.PartiallyUnlocked:
                    {
                        ServiceIndex = AuthenticationLevelOfService.DataConnections;

                        Operation = Operation.ClearPassword;

                        KeyedState = keyedState;

                        OwnerID = ownerID;

                        Password = oldPassword;

                        TargetID = targetID;

                        Protocol = new ChangePasswordProtocol(this);

                        StartProtocol();

                        break;
                    }//case
                default:
                    {
                        TrafficControl = TrafficControl.ImproperInitialization;
                        break;
                    }//default
            }//keyedState
        }//InitializeClearPassword

        //---------------------------------------------------------------------
        public Operation Operation { get; private set; }

        //---------------------------------------------------------------------
        public AuthenticationLevelOfService ServiceIndex { get; private set; }

        //---------------------------------------------------------------------
        public KeyedState KeyedState { get; private set; }

        //---------------------------------------------------------------------
        public String OwnerID { get; private set; }

        //---------------------------------------------------------------------
        public AuthenticationErrorObject AuthenticationErrorObject { get; private set; }

        //---------------------------------------------------------------------
        public SecureString NewPassword
        {
            get
            {
                return newPassword_;
            }
            // Replacing the value disposes the previous SecureString, so a caller must not go on
            // using an instance it handed over once a later call has replaced it.
            private set
            {
                // cleanup any existing SecureString memory allocations
                if (newPassword_ != null) newPassword_.Dispose();
                // assign new SecureString
                newPassword_ = value;
            }
        }

        //---------------------------------------------------------------------
        public SecureString Password
        {
            get
            {
                return password_;
            }
            // Same ownership rule as NewPassword: the earlier SecureString is disposed when a new
            // one is assigned.
            private set
            {
                // cleanup any existing SecureString memory allocations
                if (password_ != null) password_.Dispose();
                // assign new SecureString
                password_ = value;
            }
        }

        //---------------------------------------------------------------------
        public String TargetID { get; private set; }

        //---------------------------------------------------------------------
        internal TrafficControl TrafficControl { get; private set; }

        //---------------------------------------------------------------------
        internal Client Client { get; private set; }

        //---------------------------------------------------------------------
        internal NegotiatedProtocol Protocol { get; private set; }

        //---------------------------------------------------------------------
        internal Micro800AuthenticationFactory Factory { get; private set; }

        //---------------------------------------------------------------------
        internal Micro800Authentication KeyGenerator { get; private set; }

        //---------------------------------------------------------------------
        internal Byte[] ExchangeKey { get; set; }

        //---------------------------------------------------------------------
        private SecureString newPassword_ = null;  //wrapped encrypted password
        private SecureString password_ = null;  //wrapped encrypted password

        //---------------------------------------------------------------------
        internal PipeTransaction LastPipeTransaction
        {
            get
            {
                return lastPipeTransaction_;
            }
            private set
            {
                lastPipeTransaction_ = value;
            }
        }

        //---------------------------------------------------------------------
        internal UInt16 CapabilityMask
        {
            get
            {
                // Folds the factory's capability list into one bit mask with bitwise OR, starting
                // from 0; for example values 0x0001 and 0x0004 give 0x0005, and an empty list
                // gives 0.
                return (Factory.CapabilityList.Aggregate((UInt16)0, (mask, cap) => mask |= (UInt16)cap));
            }//CapabilityMask
        }//CapabilityMask

        //---------------------------------------------------------------------
        internal Micro800CryptographicCapability Capability
        {
            get
            {
                // NoChoice stands in until a capability has been chosen through the setter.
                return (KeyGenerator != null) ? KeyGenerator.Capability : Micro800CryptographicCapability.NoChoice;
            }//get
            set
            {
                // Setting a capability replaces the key generator with the one the factory makes
                // for that capability.
                KeyGenerator = Factory.GetAuthenticationObject(value);
            }//set
        }//Capability

        //---------------------------------------------------------------------
        private PipeTransaction lastPipeTransaction_ = null;
        /// <summary>
        /// Set only when Dispose(true) runs; it makes later Dispose calls do nothing.
        /// </summary>
        private bool disposed_ = false;

        //---------------------------------------------------------------------
        public bool ExecuteProtocol()
        {
            logger_.DebugFormat("Authenticator - starting protocol execution");

            PipeTransaction pipeTransaction;
            // The loop runs only while no step has set Stop, Failed or InternalError, so a state
            // set during Initialize, such as ImproperInitialization, skips it entirely.
            while (TrafficControl == TrafficControl.Continue)
            {
                    pipeTransaction = Protocol.NextMessage();

                    // The protocol may report completion before producing a message; this is
                    // checked before the null test, so finishing needs no further send.
                    if (Protocol.State == ProtocolState.Completed)
                    {
                        TrafficControl = TrafficControl.Stop;


                        logger_.DebugFormat("Authenticator - protocol stopped");

                        break;
                    }

                    // A null transaction while the protocol is not complete is treated as an
                    // internal error, not as the end.
                    if (pipeTransaction != null)
                    {
                        logger_.DebugFormat("Authenticator - sending message: count {0:d}", Protocol.MessageCounter);

                        //send
                        if (Client.SendMessage(ref pipeTransaction))
                        {
                            //receive
                            logger_.DebugFormat("Authenticator - receiving message: count {0:d}", Protocol.MessageCounter);

                            // The copy is taken before NextResponse receives the transaction, so
                            // LastPipeTransaction keeps it as SendMessage left it through the ref
                            // argument.
                            lastPipeTransaction_ = pipeTransaction.DeepCopy();

                            // Only ReadyToSend continues the loop without changing TrafficControl;
                            // any state other than Completed ends it as Failed.
                            switch (Protocol.NextResponse(pipeTransaction))
                            {
                                case ProtocolState.Completed:
                                {
                                    TrafficControl = TrafficControl.Stop;

                                    logger_.DebugFormat("Authenticator - protocol stopped");

                                    break;
                                }//Completed
                                case ProtocolState.ReadyToSend:
                                {
                                    logger_.DebugFormat("Authenticator - protocol continues");
                                    break;
                                }//ReadyToSend
                                default:
                                {
                                    logger_.DebugFormat("Authenticator - indeterminate response failure: last message {0}", pipeTransaction.ToString());

                                    TrafficControl = TrafficControl.Failed;
                                    break;
                                }//default
                            }//switch
                        }
                        else
                        {
                            logger_.DebugFormat("Authenticator - message send failed: last message {0}", pipeTransaction.ToString());

                            // The error object carried by the failed transaction is converted so
                            // callers can read the failure through AuthenticationErrorObject.
                            AuthenticationErrorObject = AuthenticationErrorObject.CreateFromCCWErrorObject(pipeTransaction.ErrorObject);
                            lastPipeTransaction_ = pipeTransaction.DeepCopy();

                            TrafficControl = TrafficControl.Failed;
                        }//else
                    }
                    else
                    {
                        logger_.DebugFormat("Authenticator - internal error: no message to send");

                        TrafficControl = TrafficControl.InternalError;
                    }//else

            }//while

            logger_.DebugFormat("Authenticator - protocol execution ended: final state: {0}", TrafficControl.ToString());

            // Failed, InternalError, ImproperInitialization and NoState all give false; callers
            // can read TrafficControl or AuthenticationErrorObject for details.
            return TrafficControl == TrafficControl.Stop;

        }//ExecuteProtocol

        //---------------------------------------------------------------------
        private void StartProtocol()
        {

            // The protocol is initialized before the state turns to Continue, so ExecuteProtocol
            // never loops over a protocol that has not been initialized.
            Protocol.Initialize();

            TrafficControl = TrafficControl.Continue;

        }//StartProtocol

        // Public implementation of Dispose pattern callable by consumers.
        public void Dispose()
        {
            Dispose(true);
            // The finalizer call is suppressed once the SecureStrings have been released here.
            GC.SuppressFinalize(this);
        }

        // Private implementation of Dispose pattern.
        private void Dispose(bool disposing)
        {
            // Only the disposing path does work; a call with false changes nothing and leaves
            // disposed_ false.
            if (!this.disposed_)
            {
                if (disposing)
                {
                    // cleanup any existing SecureString memory allocations
                    if (newPassword_ != null)
                        newPassword_.Dispose();
                    // The fields are nulled as well as disposed, so the getters return null
                    // afterwards, not a disposed SecureString.
                    newPassword_ = null;
                    // cleanup any existing SecureString memory allocations
                    if (password_ != null)
                        password_.Dispose();
                    password_ = null;

                    disposed_ = true;
                }
            }
        }

        //---------------------------------------------------------------------
        private static CCWLogger logger_ = SELDALOR.Logger.CCWLogger.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

    }//Authenticator

}//namespace
