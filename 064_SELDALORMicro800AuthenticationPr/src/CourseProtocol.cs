/*
 * Drives a two-message negotiation with a device: a GetExchangeKey request whose reply supplies a
 * capability code and an exchange key, then a second request (ChallengeKey for access, ChangeKey
 * for password changes) built from that key. Each protocol class is a state machine in which
 * NextMessage and NextResponse must alternate, with MessageCounter choosing the step and State
 * gating each call. Both protocol classes read from and write to one shared Authenticator.
 * IXLConfigMessageTransactions packs the request payloads and unpacks the exchange-key reply,
 * AuthenticationErrorObject condenses a returned error into flags and codes, and the IXLClient
 * extensions create, initialise and run an Authenticator per call.
 */
#region Namespace References

using System;
using System.Linq;
using System.Text;

using SELDALOR.Logger;
using SELDALOR.PipeClient;
using SELDALOR.PipeBase;
using SELDALOR.Micro800.Security;

using static TorvaZa.ConnectedComponentsWorkbench.IXL.IXLConfigStandard;

#endregion

namespace SELDALOR.Micro800.AuthenticationProtocol
{
    #region NegotiatedProtocol CreateChallengeKey Extension Methods

    /// <summary>
    /// Shared by both protocol classes, so the access and change-password exchanges build the
    /// challenge key the same way.
    /// </summary>
    public static class NegotiatedProtocolExtensions
    {
        /// <summary>
        /// Picks a pass key by keyed state and combines it with the exchange key from the device;
        /// Authenticator.ExchangeKey must already hold the GetExchangeKey reply, which is why both
        /// protocols call this only at step 1.
        /// </summary>
        public static byte[] CreateChallengeKey(this NegotiatedProtocol protocol, Micro800Authentication keyGenerator)
        {
            switch (protocol.Authenticator.KeyedState)
            {
                // An unknown or unkeyed device is answered with the generator's default pass key,
                // so no password is read on this path.
                case KeyedState.Unknown:
                case KeyedState.NotlKeyed:
                    {
                        return keyGenerator.GetChallengeKey(keyGenerator.DefaultPassKey, protocol.Authenticator.ExchangeKey);
                    }

                // Locked and privileged devices need a pass key derived from the password and
                // target ID; the target ID object is disposed when the using block ends, after the
                // challenge key has been built from it.
                case KeyedState.Locked:
                case KeyedState.Privileged:
                    {
                        using (var targetID = keyGenerator.GetTargetID(protocol.Authenticator.TargetID))
                        {
                            var passKey = keyGenerator.GetPassKey(protocol.Authenticator.Password, targetID);
                            return keyGenerator.GetChallengeKey(passKey, protocol.Authenticator.ExchangeKey);
                        }
                    }

                // Any other keyed state throws InvalidOperationException instead of building a
                // key.
                default: throw new InvalidOperationException();
            }
        }
    }

    #endregion NegotiatedProtocol CreateChallengeKey Extension Methods

    #region NegotiatedProtocols - Abstract Classes

    /// <summary>
    /// Base for step-by-step protocols: callers alternate NextMessage and NextResponse, State says
    /// which call is expected next, and MessageCounter counts accepted replies.
    /// </summary>
    public abstract class NegotiatedProtocol : IDisposable
    {
        public ProtocolState State { get; protected set; }
        public ProtocolError Error { get; protected set; }
        /// <summary>
        /// Set by the constructor and cleared only by Dispose; subclasses read and update its
        /// fields during the exchange.
        /// </summary>
        public Authenticator Authenticator { get; private set; }
        public int MessageCounter { get; protected set; }

        private bool disposed_ = false;

        public abstract PipeTransaction NextMessage();
        public abstract ProtocolState NextResponse(PipeTransaction transaction);

        /// <summary>
        /// Keeps instances from being built without an Authenticator argument.
        /// </summary>
        private NegotiatedProtocol() { }

        public NegotiatedProtocol(Authenticator authenticator)
        {
            this.Authenticator = authenticator;
        }

        /// <summary>
        /// Must run before the first NextMessage, since NextMessage only proceeds from ReadyToSend;
        /// with a null Authenticator nothing is reset and the properties keep whatever values they
        /// had.
        /// </summary>
        public virtual void Initialize()
        {
            // Initialize protocol

            if (this.Authenticator != null)
            {
                State = ProtocolState.ReadyToSend;
                Error = ProtocolError.NoError;
                MessageCounter = 0;
            }
        }

        /// <summary>
        /// Shared by every Interpret...Response method so an accepted reply moves to the next step;
        /// e.g. after the exchange-key reply the counter goes from 0 to 1 and the next NextMessage
        /// builds the second request.
        /// </summary>
        protected ProtocolState MessageReceivedSuccessfully()
        {
            // Raise message counter up and set protocol engine state to 'Ready To Send'

            MessageCounter += 1;
            State = ProtocolState.ReadyToSend;

            return State;
        }

        #region IDisposable Interface

        public virtual void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);           
        }

        /// <summary>
        /// Only the disposing path does work: it drops the Authenticator reference and marks the
        /// instance so repeated calls do nothing.
        /// </summary>
        private void Dispose(Boolean disposing)
        {
            // Dispose objects now?

            if (!disposed_)
            {
                if (disposing)
                {
                    this.Authenticator = null;
                    disposed_ = true;
                }
            }
            return;
        }

        #endregion IDisposable Interface
    }

    #endregion NegotiatedProtocols - Abstract Classes

    #region NegotiatedProtocols - Concrete Classes

    public sealed class AccessAuthenticationProtocol : NegotiatedProtocol
    {
        /// <summary>
        /// One logger per class, looked up by the declaring type during static initialisation.
        /// </summary>
        private static CCWLogger logger_ = CCWLogger.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        #region Constructor(s)

        public AccessAuthenticationProtocol(Authenticator authenticator) : base(authenticator) { }

        #endregion Constructor(s)

        /// <summary>
        /// Step 0 sends GetExchangeKey, step 1 sends ChallengeKey, step 2 marks Completed and
        /// returns null; each send flips State to ReadyToReceive so the next call must be
        /// NextResponse.
        /// </summary>
        public override PipeTransaction NextMessage()
        {
            logger_.DebugFormat("NextMessage: State: {0} Counter: {1:d}", State.ToString(), MessageCounter);

            if (State == ProtocolState.ReadyToSend)
            {
                switch (MessageCounter)
                {
                    case 0:
                        {
                            State = ProtocolState.ReadyToReceive;
                            return GetExchangeKeyMessage();
                        }

                    case 1:
                        {
                            State = ProtocolState.ReadyToReceive;
                            return ChallengeKeyMessage();
                        }

                        //// message handling is finished - set Protocol Engine state to completed
                        //
                    case 2:
                        {
                            State = ProtocolState.Completed;
                            return null;
                        }
                }
            }

            // unrecoverable...
            //
            State = ProtocolState.InternalError;
            // Reached when called out of turn (State not ReadyToSend) or with a counter past 2;
            // callers get null here as well as on completion, so State tells the two apart.
            return null;
        }

        /// <summary>
        /// Accepts a reply only while ReadyToReceive, only as a CIPMessageTransaction and only with
        /// general status 0; the payload is copied to an array and handed to the parser for the
        /// current step, and everything else yields InternalError.
        /// </summary>
        public override ProtocolState NextResponse(PipeTransaction transaction)
        {
            logger_.DebugFormat("NextMessage: State: {0} Counter: {1:d}", State.ToString(), MessageCounter);

            if (State == ProtocolState.ReadyToReceive)
            {
                if (transaction is CIPMessageTransaction)
                {
                    switch (transaction.GeneralStatus)
                    {
                        case 0x00:
                            {
                                logger_.DebugFormat("NextMessage: transaction succeeded.");
                                // ToArray gives the parser its own array of the reply bytes.
                                var data = ((CIPMessageTransaction)transaction).Data.ToArray();

                                switch (MessageCounter)
                                {
                                    case 0:
                                        {
                                            return this.InterpretGetExchangeKeyResponse(ref data);
                                        }

                                    case 1:
                                        {
                                            return this.InterpretChallengeKeyResponse(ref data);
                                        }
                                }
                            }
                            // A successful reply arriving at any counter other than 0 or 1 falls
                            // out of the inner switch and ends in InternalError.
                            break;

                        default:
                            logger_.DebugFormat("NextMessage: transaction failed {0}", ((CIPMessageTransaction)transaction).ToString());
                            break;
                    }
                }
            }

            //unrecoverable...
            //
            return ProtocolState.InternalError;
        }

        /// <summary>
        /// The capability mask from the Authenticator is the whole request payload.
        /// </summary>
        public PipeTransaction GetExchangeKeyMessage()
        {
            logger_.DebugFormat("Creating GetExchangeKey CIP message");

            ushort messageData = this.Authenticator.CapabilityMask;
            return IXLConfigMessageTransactions.GetExchangeKeyPacket(messageData);
        }

        /// <summary>
        /// Relies on step 0 having stored the exchange key; the key size, cast to a byte, also
        /// fixes how many challenge-key bytes go into the payload.
        /// </summary>
        public PipeTransaction ChallengeKeyMessage()
        {
            logger_.DebugFormat("Creating ChallengeKey CIP message");

            var keyGenerator = this.Authenticator.KeyGenerator;
            var challengeKey = this.CreateChallengeKey(keyGenerator);

            return IXLConfigMessageTransactions.ChallengeKeyPacket((ushort)Authenticator.LevelOfService, (byte)keyGenerator.KeySize, challengeKey, this.Authenticator.OwnerID);
        }

        /// <summary>
        /// Stores the capability and exchange key on the shared Authenticator for use by step 1;
        /// the exchange key array is exactly the parsed key size long.
        /// </summary>
        public ProtocolState InterpretGetExchangeKeyResponse(ref byte[] data)
        {
            // Get GetExchangeKey response

            ushort capabilityCode;
            byte keySize;
            byte[] exchangeKey;
            // Throws IndexOutOfRangeException if the reply is shorter than its own fields say,
            // before anything is stored on the Authenticator.
            IXLConfigMessageTransactions.ParseGetExchangeKeyReplyPacket(ref data, out capabilityCode, out keySize, out exchangeKey);

            this.Authenticator.Capability = (Micro800CryptographicCapability)capabilityCode;
            this.Authenticator.ExchangeKey = exchangeKey;

            logger_.DebugFormat("GetExchangeKeyResponse: {0}", this.Authenticator.Capability.ToString());

            return this.MessageReceivedSuccessfully();
        }

        /// <summary>
        /// The reply body is not read; arriving here with status 0 is what counts as success,
        /// moving the counter to 2 so the next NextMessage completes.
        /// </summary>
        public ProtocolState InterpretChallengeKeyResponse(ref byte[] data)
        {
            // Get ChallengeKey response(s)
         
            return this.MessageReceivedSuccessfully();
        }
    }

    /// <summary>
    /// Same two-step exchange as the access protocol, but the second request is ChangeKey, which
    /// carries both the challenge key and a new pass key.
    /// </summary>
    public sealed class ChangePasswordProtocol : NegotiatedProtocol
    {
        private static CCWLogger logger_ = CCWLogger.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        #region Constructor(s)

        public ChangePasswordProtocol(Authenticator authenticator) : base(authenticator) { }

        #endregion Constructor(s)

        /// <summary>
        /// Same step order and state checks as the access protocol; only step 1 differs, sending
        /// ChangeKey.
        /// </summary>
        public override PipeTransaction NextMessage()
        {
            logger_.DebugFormat("NextMessage: State: {0} Counter: {1:d}", State.ToString(), MessageCounter);

            if (State == ProtocolState.ReadyToSend)
            {
                switch (MessageCounter)
                {
                    case 0:
                        {
                            State = ProtocolState.ReadyToReceive;
                            return GetExchangeKeyMessage();
                        }

                    case 1:
                        {
                            State = ProtocolState.ReadyToReceive;
                            return ChangeKeyMessage();
                        }

                        //// message handling is finished - set Protocol Engine state to completed
                        //
                    case 2:
                        {
                            State = ProtocolState.Completed;
                            return null;
                        }
                }
            }

            // unrecoverable...
            //
            State = ProtocolState.InternalError;
            return null;
        }

        /// <summary>
        /// Same acceptance rules as the access protocol; counter 1 routes to the ChangeKey reply.
        /// </summary>
        public override ProtocolState NextResponse(PipeTransaction transaction)
        {
            logger_.DebugFormat("NextMessage: State: {0} Counter: {1:d}", State.ToString(), MessageCounter);

            if (State == ProtocolState.ReadyToReceive)
            {
                if (transaction is CIPMessageTransaction)
                {
                    switch (transaction.GeneralStatus)
                    {
                        case 0x00:
                            {
                                logger_.DebugFormat("NextMessage: transaction succeeded.");
                                var data = ((CIPMessageTransaction)transaction).Data.ToArray();

                                switch (MessageCounter)
                                {
                                    case 0:
                                        {
                                            return this.InterpretGetExchangeKeyResponse(ref data);
                                        }

                                    case 1:
                                        {
                                            return this.InterpretChangeKeyResponse(ref data);
                                        }
                                }
                            }
                            break;

                        default:
                            logger_.DebugFormat("NextMessage: transaction failed {0}", ((CIPMessageTransaction)transaction).ToString());
                            break;
                    }
                }
            }

            // unrecoverable...
            //
            return ProtocolState.InternalError;
        }

        public PipeTransaction GetExchangeKeyMessage()
        {
            logger_.DebugFormat("Creating GetExchangeKey CIP message");

            ushort messageData = this.Authenticator.CapabilityMask;
            return IXLConfigMessageTransactions.GetExchangeKeyPacket(messageData);
        }

        /// <summary>
        /// Both keys come from the shared Authenticator and its key generator, so the exchange key
        /// from step 0 must already be stored.
        /// </summary>
        public PipeTransaction ChangeKeyMessage()
        {
            logger_.DebugFormat("Creating ChangeKey CIP message");

            var keyGenerator = this.Authenticator.KeyGenerator;
            var challengeKey = this.CreateChallengeKey(keyGenerator);
            // CreatePassKey returns null for an operation it does not handle, and the packet
            // builder then throws when it copies that key.
            var newPassKey = this.CreatePassKey(keyGenerator);
            
            return IXLConfigMessageTransactions.ChangeKeyPacket((ushort)Authenticator.LevelOfService, (byte)keyGenerator.KeySize, challengeKey, newPassKey);

        }

        public ProtocolState InterpretGetExchangeKeyResponse(ref byte[] data)
        {
            // Get GetExchangeKey response

            ushort capabilityCode;
            byte keySize;
            byte[] exchangeKey;
            IXLConfigMessageTransactions.ParseGetExchangeKeyReplyPacket(ref data, out capabilityCode, out keySize, out exchangeKey);

            this.Authenticator.Capability = (Micro800CryptographicCapability)capabilityCode;
            this.Authenticator.ExchangeKey = exchangeKey;

            logger_.DebugFormat("GetExchangeKeyResponse: {0}", this.Authenticator.Capability.ToString());

            return this.MessageReceivedSuccessfully();
        }

        public ProtocolState InterpretChangeKeyResponse(ref byte[] data)
        {
            // Get ChangeKey response(s)
         
            return this.MessageReceivedSuccessfully();
        }

        /// <summary>
        /// Chooses which pair of keys goes to EncryptSafeToTransmitKey: set pairs the new key with
        /// the default key, change pairs the new key with the old one, and clear pairs the default
        /// key with the old one.
        /// </summary>
        private byte[] CreatePassKey(Micro800Authentication keyGenerator)
        {
            // Build PassKey for ChangeKey() CIP message
            
            switch (this.Authenticator.Operation)
            {
                case Operation.SetPassword:
                    {
                        // Every branch derives its keys against a target ID object that is
                        // disposed when its using block ends.
                        using (var targetID = keyGenerator.GetTargetID(this.Authenticator.TargetID))
                        {
                            var newPassKey = keyGenerator.GetPassKey(this.Authenticator.NewPassword, targetID);
                            return keyGenerator.EncryptSafeToTransmitKey(newPassKey, keyGenerator.DefaultPassKey);
                        }
                    }

                case Operation.ChangePassword:
                    {
                        using (var targetID = keyGenerator.GetTargetID(this.Authenticator.TargetID))
                        {
                            var newPassKey = keyGenerator.GetPassKey(this.Authenticator.NewPassword, targetID);
                            var oldPassKey = keyGenerator.GetPassKey(this.Authenticator.Password, targetID);
                            return keyGenerator.EncryptSafeToTransmitKey(newPassKey, oldPassKey);
                        }
                    }

                case Operation.ClearPassword:
                    {
                        using (var targetID = keyGenerator.GetTargetID(this.Authenticator.TargetID))
                        {
                            var oldPassKey = keyGenerator.GetPassKey(this.Authenticator.Password, targetID);
                            return keyGenerator.EncryptSafeToTransmitKey(keyGenerator.DefaultPassKey, oldPassKey);
                        }
                    }

                default:
                    return null;
            }
        }

    }

    #endregion NegotiatedProtocols - Concrete Classes

    #region Authentication Communication Objects

    /// <summary>
    /// Reduces an error from the comms framework to flags and two enum codes; only a fixed set of
    /// status values is copied, and anything else keeps the constructor defaults.
    /// </summary>
    public sealed class AuthenticationErrorObject
    {
        public bool Connected { get; private set; }
        public bool CommsFailure { get; private set; }
        public bool MessageDelivered { get; private set; }

        public CIPResponse_GeneralStatus GeneralStatus { get; private set; }
        public PrivilegeViolation_ExtendedError ExtendedError { get; private set; }

        /// <summary>
        /// The only way to build one, since the constructor is private; a null input gives an
        /// object holding all the defaults.
        /// </summary>
        public static AuthenticationErrorObject CreateFromCCWErrorObject(CCWErrorObject ccwErrorObject)
        {
            var authenticationErrorObject = new AuthenticationErrorObject();
            authenticationErrorObject.Initialize(ccwErrorObject);
            
            return authenticationErrorObject;
        }

        /// <summary>
        /// Defaults mean no connection, no failure and no delivered message; ObjectStateConflict
        /// remains whenever the reply status is not one of the values copied below.
        /// </summary>
        private AuthenticationErrorObject()
        {
            this.Connected = false;
            this.CommsFailure = false;
            this.MessageDelivered = false;
            this.GeneralStatus = CIPResponse_GeneralStatus.ObjectStateConflict;
            this.ExtendedError = PrivilegeViolation_ExtendedError.NoExtendedErrorCodeAvailable;
        }

        private void Initialize(CCWErrorObject ccwError)
        {
            if (ccwError == null)
            {
                return;
            }

            // is the device connected
            this.Connected = ccwError.IsConnected();

            // A CIP error object means the device answered; any other error object comes from the
            // transport.
            var ccwCipError = ccwError as CCWCipErrorObject;

            // For a transport error, CommsFailure is true exactly when ErrorCode is non-zero, and
            // MessageDelivered stays false.
            if (ccwCipError == null)
            {
                // ascertain an error from the comms framework
                this.CommsFailure = !(ccwError.ErrorCode == 0);
            }
            else
            {
                // requests an operation be performed by a device
                this.MessageDelivered = true;

                // Only these five statuses are copied; a status byte outside the list leaves
                // GeneralStatus at ObjectStateConflict, which also skips the extended-error check
                // below.
                switch (ccwCipError.GeneralStatus)
                {
                    case (byte)CIPResponse_GeneralStatus.InsufficientPrivilege:
                    case (byte)CIPResponse_GeneralStatus.InvalidParameter:
                    case (byte)CIPResponse_GeneralStatus.PrivilegeViolation:
                    case (byte)CIPResponse_GeneralStatus.ToManyData:
                    case (byte)CIPResponse_GeneralStatus.ServiceSuccessful:
                        {
                            this.GeneralStatus = (CIPResponse_GeneralStatus)ccwCipError.GeneralStatus;
                        }
                        break;
                }

                // The extended code is read only for PrivilegeViolation, and only the six listed
                // codes are copied; any other code keeps NoExtendedErrorCodeAvailable.
                if (this.GeneralStatus == CIPResponse_GeneralStatus.PrivilegeViolation)
                {
                    // handle exception for general status "PrivilageViolation"
                    switch (ccwCipError.ExtendedError)
                    {
                        case (byte)PrivilegeViolation_ExtendedError.DeviceLockedCommandRefusedUseKeyingFile:
                        case (byte)PrivilegeViolation_ExtendedError.IlegalLengthForSerialNumber:
                        case (byte)PrivilegeViolation_ExtendedError.KeyPasswordAttemptIllegal:
                        case (byte)PrivilegeViolation_ExtendedError.PasswordRequired:
                        case (byte)PrivilegeViolation_ExtendedError.VerifiedAccessAuthenticationFailure:
                        case (byte)PrivilegeViolation_ExtendedError.VerifiedAccessConnectionRequired:
                            {
                                this.ExtendedError = (PrivilegeViolation_ExtendedError)ccwCipError.ExtendedError;
                            }
                            break;
                    }
                }
            }
        }
    }

    #endregion Authentication Communication Objects

    #region IXLClient Authentication Extension Methods

    /// <summary>
    /// Each method returns null when the client is not connected, so a null result means no
    /// Authenticator was created, as opposed to a filled error object.
    /// </summary>
    public static class IXLClientExtensions
    {
        /// <summary>
        /// A fresh Authenticator is built, initialised and run per call; the caller gets its error
        /// object, not the boolean from ExecuteProtocol.
        /// </summary>
        public static AuthenticationErrorObject Authenticate_UnverifiedAccess(this IXLClient ixlClient, KeyedState keyedState, String ownerID)
        {
            if (ixlClient.Connected)
            {
                var authenticator = new Authenticator(ixlClient);
                authenticator.Initialize(keyedState, ownerID);
                authenticator.ExecuteProtocol();
                
                return authenticator.AuthenticationErrorObject;
            }

            return null;
        }

        /// <summary>
        /// Also passes the target ID and password, which CreateChallengeKey uses to derive a pass
        /// key for Locked and Privileged keyed states.
        /// </summary>
        public static AuthenticationErrorObject Authenticate_VerifiedAccess(this IXLClient ixlClient, KeyedState keyedState, String ownerID, String targetID, System.Security.SecureString password)
        {
            if (ixlClient.Connected)
            {
                var authenticator = new Authenticator(ixlClient);
                authenticator.Initialize(keyedState, ownerID, targetID, password);
                authenticator.ExecuteProtocol();           

               return authenticator.AuthenticationErrorObject;
            }

            return null;
        }

        /// <summary>
        /// Takes a single password, unlike the change variant, which takes the old and the new one.
        /// </summary>
        public static AuthenticationErrorObject Authenticate_SetPassword(this IXLClient ixlClient, KeyedState keyedState, String ownerID, String targetID, System.Security.SecureString password)
        {
            if (ixlClient.Connected)
            {
                var authenticator = new Authenticator(ixlClient);
                authenticator.InitializeSetPassword(keyedState, ownerID, targetID, password);
                bool returnValue =  false;
                returnValue = authenticator.ExecuteProtocol();

                    return authenticator.AuthenticationErrorObject;
            }

            return null;
        }


        /// <summary>
        /// The current and new passwords are passed separately, matching the change branch of
        /// CreatePassKey, which derives both keys.
        /// </summary>
        public static AuthenticationErrorObject Authenticate_ChangePassword(this IXLClient ixlClient, KeyedState keyedState, String ownerID, String targetID, System.Security.SecureString oldPassword, System.Security.SecureString newPassword)
        {
            if (ixlClient.Connected)
            {
                var authenticator = new Authenticator(ixlClient);
                authenticator.InitializeChangePassword(keyedState, ownerID, targetID, oldPassword, newPassword);
                authenticator.ExecuteProtocol();

                return authenticator.AuthenticationErrorObject;
            }

            return null;
        }

        public static AuthenticationErrorObject Authenticate_ClearPassword(this IXLClient ixlClient, KeyedState keyedState, String ownerID, String targetID, System.Security.SecureString password)
        {
            if (ixlClient.Connected)
            {
                var authenticator = new Authenticator(ixlClient);
                authenticator.InitializeClearPassword(keyedState, ownerID, targetID, password);
                authenticator.ExecuteProtocol();

                return authenticator.AuthenticationErrorObject;
            }

            return null;
        }
    }

    #endregion IXLClient Authentication Extension Methods

    /// <summary>
    /// Builds the request payloads and parses the GetExchangeKey reply; multi-byte integers go
    /// through BitConverter and so follow the machine's byte order, little-endian on common
    /// hardware.
    /// </summary>
    public sealed class IXLConfigMessageTransactions
    {
        #region Static Class Constructor

        /// <summary>
        /// Field readers for ParseItem: each receives the array, the start index and the byte count
        /// that ParseItem has already bounds-checked.
        /// </summary>
        static Func<byte[], int, int, UInt16> readUInt16 = (array, index, size) =>
            {
                return BitConverter.ToUInt16(array, index);
            };

        static Func<byte[], int, int, byte> readByte = (array, index, size) =>
            {
                return array[index];
            };

        /// <summary>
        /// Copies exactly size bytes into a new array, so the result does not share storage with
        /// the reply buffer.
        /// </summary>
        static Func<byte[], int, int, byte[]> readByteArray = (array, index, size) =>
            {
                var outputData = new byte[size];
                Array.Copy(array, index, outputData, 0, size);
                return outputData;
            };

        /// <summary>
        /// Assembles a little-endian 16-bit value byte by byte, whatever the machine order: bytes
        /// 0x34 then 0x12 give 0x1234.
        /// </summary>
        static Func<byte[], int, int, UInt16> bytesToUInt16Src = (array, index, size) =>
            {
                UInt16 output = (UInt16)((array[index+1] << 8) + (array[index]));
                return output;
            };

        /// <summary>
        /// Reads a 2-byte character count, then twice that many bytes of UTF-16 text; e.g. a count
        /// of 3 reads 6 bytes starting two bytes after index, and ParseItem checks both reads
        /// against the array length.
        /// </summary>
        static Func<byte[], int, int, string> readString = (array, index, size) =>
            {
                string result;

                UInt16 readSize = ParseItem(array, index, 2, (a, i, s) => { return (UInt16)((a[i+1]<<8)+a[i]); });

                result = ParseItem(array, index + 2, readSize * 2, (a, i, count) => { return Encoding.Unicode.GetString(a, i, count); });

                return result;
            };

        #endregion

        #region CIP Message Transactions

        /// <summary>
        /// The three key packets share the same leading constructor arguments and differ only in
        /// service code and payload.
        /// </summary>
        public static PipeTransaction GetExchangeKeyPacket(UInt16 capMask)
        {
            return new CIPMessageTransaction(0x352, 0x0001, 0xFFFF,
           serviceCode: 0x4C,
            data: GetExchangeKeyPacketData(capMask));
        }

        public static PipeTransaction ChallengeKeyPacket(UInt16 levelOfServiceIndex, Byte keySize, Byte[] challengeKey, String ownerIDString)
        {
            return new CIPMessageTransaction(0x352, 0x0001, 0xFFFF,
                serviceCode: 0x4D,
                data: ChallengeKeyPacketData(levelOfServiceIndex, keySize, challengeKey, ownerIDString));
        }

        public static PipeTransaction ChangeKeyPacket(UInt16 levelOfServiceIndex, Byte keySize, Byte[] challengeKey, Byte[] newPassKey)
        {
            return new CIPMessageTransaction(0x352, 0x0001, 0xFFFF,
                serviceCode: 0x4E,
                data: ChangeKeyPacketData(levelOfServiceIndex, keySize, challengeKey, newPassKey));
        }

        public static CIPMessageTransaction EndKeyedAccessPacket()
        {
            return new CIPMessageTransaction(0x352, 0x1, 0x4F);
        }

        #endregion CIP Message Transactions

        #region CIP Message Data

        /// <summary>
        /// The two-byte mask is the whole payload, laid out in BitConverter byte order.
        /// </summary>
        static byte[] GetExchangeKeyPacketData(UInt16 capMask)
        {
            //uint8 KeyedState;
            //uint8 SecurityCapabilities;
            return BitConverter.GetBytes(capMask);
        }

        static byte[] ChallengeKeyPacketData(UInt16 levelOfServiceIndex, Byte keySize, Byte[] challengeKey, String ownerIDString)
        {
            //uint16 LevelOfServiceIndex;
            //uint8 KeySize;
            //uint8 challengeKey[KeySize];
            //uint16 ownerIDLength;
            //wchar ownerIDString[ownerIDLength];
            UInt16 ownerSize = (UInt16)ownerIDString.Length;
            // E.g. keySize 16 and owner "AB" give 2 + 1 + 16 + 2 + 2*2 = 25 bytes: level at 0-1,
            // size at 2, key at 3-18, character count at 19-20 and text at 21-24; a null owner
            // string throws when its Length is read.
            int packetDataLength = sizeof(UInt16) + sizeof(Byte) + keySize + sizeof(UInt16) + ownerSize * sizeof(Char);
            byte[] outputData = new byte[packetDataLength];

            int destIndex = 0, count = 0;
            
            count = sizeof(UInt16);
            Array.Copy(BitConverter.GetBytes(levelOfServiceIndex), 0, outputData, destIndex, count);
            destIndex = destIndex + count;
            
            count = sizeof(Byte);
            outputData[destIndex] = keySize;
            destIndex = destIndex + count;

            count = keySize;
            // Copies keySize bytes, so challengeKey must hold at least that many or Array.Copy
            // throws.
            Array.Copy(challengeKey, 0, outputData, destIndex, count);
            destIndex = destIndex + count;

            count = sizeof(UInt16);
            // The count is in characters, not bytes; UTF-16 gives two bytes per string char, which
            // matches the space reserved above.
            Array.Copy(BitConverter.GetBytes(ownerSize), 0, outputData, destIndex, count);
            destIndex = destIndex + count;

            count = ownerSize * sizeof(Char);
            Array.Copy(Encoding.Unicode.GetBytes(ownerIDString), 0, outputData, destIndex, count);

            return outputData;
        }

        /// <summary>
        /// Both keys must hold at least keySize bytes; e.g. keySize 16 gives 2 + 1 + 16*2 = 35
        /// bytes: level at 0-1, size at 2, challenge key at 3-18 and new pass key at 19-34.
        /// </summary>
        static byte[] ChangeKeyPacketData(UInt16 levelOfServiceIndex, Byte keySize, Byte[] challengeKey, Byte[] newPassKey)
        {
            //uint16 LevelOfServiceIndex;
            //uint8 KeySize;
            //uint8 ChallengeKey[KeySize];
            //uint8 NewPassKey[KeySize];
            int packetDataLength = sizeof(UInt16) + sizeof(Byte) + keySize * 2;
            byte[] outputData = new byte[packetDataLength];
            int destIndex = 0, count = 0;

            count = sizeof(UInt16);
            Array.Copy(BitConverter.GetBytes(levelOfServiceIndex), 0, outputData, destIndex, count);
            destIndex = destIndex + count;

            count = sizeof(Byte);
            outputData[destIndex] = keySize;
            destIndex = destIndex + count;

            count = keySize;
            Array.Copy(challengeKey, 0, outputData, destIndex, count);
            destIndex = destIndex + count;

            count = keySize;
            // A null newPassKey, as CreatePassKey returns for an unhandled operation, makes this
            // copy throw ArgumentNullException.
            Array.Copy(newPassKey, 0, outputData, destIndex, count);

            return outputData;
        }

        #endregion CIP Message Data

        #region CIP Message Response Parsing

        /// <summary>
        /// Layout is capability at 0-1, key size at 2, then the key; e.g. a 19-byte reply with 16
        /// at offset 2 yields a 16-byte key from offsets 3-18, while a reply shorter than that
        /// throws.
        /// </summary>
        public static void ParseGetExchangeKeyReplyPacket(ref byte[] data, out UInt16 capabilityCode, out Byte keySize, out Byte[] exchangeKey)
        {
            capabilityCode = ParseItem(data, 0, 2, readUInt16);
            keySize = ParseItem(data, 2, 1, readByte);
            exchangeKey = ParseItem(data, 3, keySize, readByteArray);
        }

        /// <summary>
        /// Checks offset + length against the array before parsing: for a 10-byte array, offset 3
        /// and length 8 give 11 &gt; 10 and throw IndexOutOfRangeException.
        /// </summary>
        static T ParseItem<T>(byte[] data, int offset, int length, Func<byte[], int, int, T> parser)
        {
            if (offset + length > data.Length)
            {
                throw new IndexOutOfRangeException();
            }

            return parser(data, offset, length);
        }

        /// <summary>
        /// Same layout as readString, a 2-byte character count then UTF-16 text, but here the count
        /// is read with BitConverter and so in machine byte order.
        /// </summary>
        static String ParseString2(byte[] data, int offset)
        {
            String destinationString;

            UInt16 length = ParseItem(data, offset, 2, readUInt16);
            destinationString = ParseItem(data, offset + 2, length * 2, (a, i, count) => { return Encoding.Unicode.GetString(a, i, count); });

            return destinationString;
        }

        #endregion CIP Message Response Parsing
    }
}
