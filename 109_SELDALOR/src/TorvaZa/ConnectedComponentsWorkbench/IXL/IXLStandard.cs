using System;
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;

namespace TorvaZa.ConnectedComponentsWorkbench.IXL
{
    using SELDALOR.Logger;
    using System.Reflection;
    using System.Xml;
    using System.IO;

    /// <summary>
    /// Owner identity of machine and user, written and read as an ownerID element with machine and
    /// userName children.
    /// </summary>
    public sealed class OwnerID
    {
        private readonly string OwnerID_ElemName = "ownerID";
        private readonly string Machine_ElemName = "machine";
        private readonly string UserName_ElemName = "userName";

        private static SELDALOR.Logger.CCWLogger logger_ = SELDALOR.Logger.CCWLogger.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Built lazily without locking, so two threads reading it first at once may each create an
        /// instance.
        /// </summary>
        public static OwnerID MyOwnerID
        {
            get
            {
                if (myOwnerID_ == null)
                {
                    myOwnerID_ = new OwnerID();
                    myOwnerID_.MachineName = Environment.MachineName;
                    myOwnerID_.UserName = Environment.UserName;
                    myOwnerID_.IsValid = true;

                    logger_.DebugFormat("Creating MyOwnerID singleton: {0}", myOwnerID_.ToString());
                }

                return myOwnerID_;
            }
        }

        /// <summary>
        /// Never throws on malformed XML; check IsValid on the result instead.
        /// </summary>
        public static OwnerID CreateFromXML(string xmlSnippet)
        {
            logger_.DebugFormat("Creating OwnerID from string: {0}", xmlSnippet);
            OwnerID result = new OwnerID();
            result.FromString(xmlSnippet);
            return result;
        }

        private OwnerID()
        {
        }

        public string MachineName
        {
            get;
            private set;
        }

        public string UserName
        {
            get;
            private set;
        }

        public bool IsValid
        {
            get;
            private set;
        }

        private static OwnerID myOwnerID_ = null;

        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();

            // An invalid owner serialises to an empty string rather than partial XML.
            if (IsValid)
            {
                XmlWriterSettings xmlWriterSettings = new XmlWriterSettings();
                // No declaration, so the text can be embedded as a snippet and fed back to
                // CreateFromXML.
                xmlWriterSettings.OmitXmlDeclaration = true;

                using (XmlWriter xmlWriter = XmlWriter.Create(builder, xmlWriterSettings))
                {
                    xmlWriter.WriteStartElement(OwnerID_ElemName);
                    xmlWriter.WriteElementString(Machine_ElemName, MachineName);
                    xmlWriter.WriteElementString(UserName_ElemName, UserName);
                    xmlWriter.WriteEndElement();
                }
            }

            return builder.ToString();
        }

        private void FromString(string value)
        {
            // Set first so only a parse failure clears it.
            IsValid = true;

            StringReader stringReader = new StringReader(value);

            using (XmlReader xmlReader = XmlReader.Create(stringReader))
            {
                try
                {
                    // Element order must be ownerID, machine, userName; any other order or extra
                    // element raises XmlException and marks the owner invalid.
                    xmlReader.ReadStartElement(OwnerID_ElemName);
                    MachineName = xmlReader.ReadElementString(Machine_ElemName);
                    UserName = xmlReader.ReadElementString(UserName_ElemName);
                    xmlReader.ReadEndElement();
                }
                catch (XmlException)
                {
                    logger_.DebugFormat("XML error in ownerID string: {0}.", value);
                    IsValid = false;
                }
            }
        }
    }

    public static class IXLConfigStandard
    {
        /// <summary>
        /// ObjectStateConflict and InsufficientPrivilege, read by the authentication protocol, have
        /// no value given: they take the next free ones. The other added names share a value.
        /// </summary>
        public enum CIPResponse_GeneralStatus : byte
        {
            Success = 0x00,
            PrivilegeViolation = 0x0F,
            PayloadTooSmall = 0x13,
            PayloadTooBig = 0x15,
            InvalidParameter = 0x20,
            UnknownError = 0x21,
            ServiceSuccessful = Success,
            Privilege_Violation_Failure = PrivilegeViolation,
            ToManyData = PayloadTooBig,
            ObjectStateConflict = 0x22,
            InsufficientPrivilege = 0x23
        }

        /// <summary>
        /// PasswordRequired and IlegalLengthForSerialNumber have no value given: they take the next
        /// free ones. The other added names share the value of the one they mean.
        /// </summary>
        public enum PrivilegeViolation_ExtendedError : byte
        {
            LockedByUser,
            NoServiceOverUCMM,
            AuthenticationLockOut,
            ExchangeKeyExpired,
            ChallengeKeyMismatch,
            ChangeKeyFailure,
            UnknownViolation,
            DeviceLockedCommandRefusedUseKeyingFile = LockedByUser,
            VerifiedAccessConnectionRequired = NoServiceOverUCMM,
            AuthenticationLockout = AuthenticationLockOut,
            KeyPasswordAttemptIllegal = AuthenticationLockOut,
            KeyExpired = ExchangeKeyExpired,
            AuthenticationFailure = ChallengeKeyMismatch,
            VerifiedAccessAuthenticationFailure = ChallengeKeyMismatch,
            NonMatchKeyValue = ChallengeKeyMismatch,
            NoExtendedErrorCodeAvailable = UnknownViolation,
            PasswordRequired,
            IlegalLengthForSerialNumber
        }

        /// <summary>
        /// DataConnections, the level the authentication protocol asks for, has no value given: it
        /// takes the next free one.
        /// </summary>
        public enum AuthenticationLevelOfService : byte
        {
            NoService = 0x00,
            AccessLock = 0x01,
            OutOfRange = 0x02,
            DataConnections = 0x03
        }

        public enum IXLConfigurationClass_Revision : ushort
        {
            NoRevision = 0x0000,
            Revision_1 = 0x0001,
            Revision_2 = 0x0002,
            OutOfRange = 0x0003
        }

        public enum IXLConfig_GetAttributesAll_FormatVersion : ushort
        {
            Invalid = 0x0000,
            Version_1 = 0x0001,
            OutOfRange = 0x0002,
            /// <summary>The data model's name for the one layout it reads.</summary>
            eMicroLogix = Version_1
        }

        /// <summary>
        /// The names the authentication protocol and the connected controller read share the value
        /// of the state they mean. Unknown, read where no pass key is known yet, is the state
        /// where a sequence runs with no password.
        /// </summary>
        public enum KeyedState : ushort
        {
            Idle_Unprotected = 0x0000,      // Not keyed and not password protected 
            Active_Unprotected = 0x0001,    // Sequence started and not password protected
            Idle_Protected = 0x0002,        // Not keyed and password protected
            Active_Verified = 0x0003,       // Sequence started and keyed
            NotlKeyed = Idle_Unprotected,
            NotSecured = Idle_Unprotected,
            SupportedNoPermissions = Idle_Unprotected,
            Unknown = Active_Unprotected,
            Unlocked = Active_Unprotected,
            PartiallySecured = Active_Unprotected,
            NotKeyed = Active_Unprotected,
            Locked = Idle_Protected,
            Secured = Idle_Protected,
            PasswordProtected = Idle_Protected,
            Matched = Idle_Protected,
            Privileged = Active_Verified,
            PartiallyUnlocked = Active_Verified,
            Responding = Active_Verified,
            Keyed = Active_Verified
        }

        public const byte IXL_SERIVCE_GET_EXCHANGE_KEY  = 0x4C;   // CIP Service Get Exchange Key Code
        public const byte IXL_SERIVCE_CHALLENGE_KEY     = 0x4D;   // CIP Service Challenge Key Code
        public const byte IXL_SERIVCE_CHANGE_KEY        = 0x4E;   // CIP Service Change Key code
        public const byte IXL_SERIVCE_END_KEYED_ACCESS  = 0x4F;   // CIP Service End Challenge Key code	
    }

    [Serializable]
    [ClassInterface(ClassInterfaceType.None)]
	public sealed class IXLStandard
	{			
        public enum eIXL_COMMAND_STATUS : int
        {
            /// <summary>
            /// A command succeeds when the reply code equals the read answer code, 0x81.
            /// </summary>
            SUCCESS = NORMAL_READ_ANS
        }

        public enum eIXL_RESMODE_RESPONSE : int
        {
            StatusByteOffset = 0,
            /// <summary>
            /// Byte offsets into a resource mode reply; the mode sits at 19, the same as
            /// IXL_SYSVAR_INDEX.
            /// </summary>
            ModeByteOffset = 19,
            MAX_OFFSET = 20
        }

        public enum ControllerInternalSysResMode : int
        {
            ISA_RESMODE_NORES = 0,
            ISA_RESMODE_STORED = 1,
            ISA_RESMODE_READY = 2,
            ISA_RESMODE_RT = 3,
            ISA_RESMODE_CC = 4,
            ISA_RESMODE_BK = 5,
            ISA_RESMODE_STP = 7,
            ISA_RESMODE_PRG = 8,
            ISA_RESMODE_SUS = 9,
            /// <summary>
            /// Negative values below -1 are local outcomes such as timeouts or errors, not modes a
            /// controller reports.
            /// </summary>
            ISA_RESMODE_RS = -1,
            ISA_RESMODE_STP_ERR_DIV0 = -3,
            ISA_RESMODE_STP_ERR_BOUND = -4,
            ISA_RESMODE_ERROR_REPLYRECEIVED = -20,
            ISA_RESMODE_NO_REPLY_RECEIVED_TIMEDOUT = -21,
            ISA_RESMODE_NOTSET = -50
        };

        public enum ControllerRemoteSwitchPosition : byte
        {
            NotInRemotePosition = 0,
            InRemotePosition = 1,
            Unknown = 0xFF
        };

        public enum ControllerMajorFaultStatus : int
        {
            NoMajorFault = 0,
            MajorUnrecoverableFault = 1,
            MajorRecoverableFault = 2
        };

        public enum ControllerMinorFaultStatus : int
        {
            NoMinorFault = 0,
            MinorUnrecoverableFault = 1,
            MinorRecoverableFault = 2
        };

        public enum ControllerOperatingState : byte
        {
            Download = 0,
            Program = 1,
            RemoteProgram = 2,
            Run = 3,
            RemoteRun = 4,
            NotKnown = 5
        };

        public enum StartDialogResponse : byte
        {
            NoResponse = 0,
            FailedResponse = 1,
            SuccessResponse = 2
        };

        //   <INL_ISXL_..._QUE> Inline Command Request Messages
        public const byte INL_ISXL_STARTDIALOG_QUE = 0x07;
        /// <summary>
        /// Every answer code is the request code with 0x80 set for success or 0xC0 for error, so
        /// the start dialog answers are 0x87 and 0xC7.
        /// </summary>
        public const byte NORMAL_STARTDIALOG_ANS = 0x80 | INL_ISXL_STARTDIALOG_QUE;
        public const byte STARTDIALOG_ERROR_ANS = 0xC0 | INL_ISXL_STARTDIALOG_QUE;

        public const byte INL_ISXL_STOPDIALOG_QUE = 0x08;
        public const byte NORMAL_STOPDIALOG_ANS = 0x80 | INL_ISXL_STOPDIALOG_QUE;
        public const byte STOPDIALOG_ERROR_ANS = 0xC0 | INL_ISXL_STOPDIALOG_QUE;
        
        public const byte INL_ISXL_READ_QUE = 0x01;
        public const byte NORMAL_READ_ANS = 0x80 | INL_ISXL_READ_QUE;
        public const byte GENERIC_MSG_PROCREAD_ANS = 0xC0 | INL_ISXL_READ_QUE;

        public const byte INL_ISXL_WRITE_QUE = 0x02;
        public const byte NORMAL_WRITE_ANS = 0x80 | INL_ISXL_WRITE_QUE;
        public const byte GENERIC_MSG_PROCWRITE_ANS = 0xC0 | INL_ISXL_WRITE_QUE;
        
        public const byte INL_ISXS_MSG_PROC_QUE = 0x06; 
        public const byte NORMAL_MSG_PROC_ANS = 0x80 | INL_ISXS_MSG_PROC_QUE;
        public const byte ERROR_MSG_PROC_ANS = 0xC0 | INL_ISXS_MSG_PROC_QUE;

        public const byte ISA_RQ_CONFPASSWD_CHECK = 0x79;
        public const byte ISA_RQ_CONFPASSWD_CHANGE = 0x7A;


		/// <summary>
		/// Offset of the queue code in every packet built by IXLPacketBuilder.
		/// </summary>
		public const int IXL_COMMAND_INDEX = 2;	//0=RESH, 1=RESL, 2=ServiceCode

		//IXL Standard
		public const UInt16 IXL_CLASS_CODE_ = 0x0350;
        public const Byte IXL_INSTANCE_CODE_ = 0x01;
        public const Byte IXL_SERVICE_EXECUTE_ = 0x4B;

		public const UInt16 IXL_SYSVA_RESMODE = 0x0124;
		public const UInt16 IXL_SYSVA_REMOTE = 0x0180;

		/// <summary>
		/// 17 header bytes plus 2 reach the value byte in a system variable reply.
		/// </summary>
		public const int IXL_SYSVAR_INDEX = 19;	//IXL Header (17 bytes) + 2 bytes

		//IXL CMG Value
		public const UInt32 IXL_CMG = 0x00000FFF;
		
		//IXL Resource ID vlaue
		public const UInt32 IXL_RESOURCEID = (1 & 0x000000FF);
	}

}
