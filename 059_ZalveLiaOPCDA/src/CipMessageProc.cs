using System;
using System.IO;
using System.Net.Sockets;
using System.Security;
using ZalveLia.OPC.Globalization;

namespace ZalveLia.OPC.DA
{
  /// <summary>
  /// Status codes for Rsi frames. 0x00 to 0x09 match EtcpError value for value. 0x0A and 0x0B, the
  /// checksum errors, exist only here.
  /// </summary>
  enum RsiError : byte
  {
    Rsi_Err_OK                    = 0x00,
    Rsi_Err_TimeOut               = 0x01,
    Rsi_Err_RxBadAnswerSize       = 0x02,
    Rsi_Err_RxBadVarCount         = 0x03,
    Rsi_Err_RxBadAnswerCode       = 0x04,   // Rx answer code shall be answered code (+128)
    Rsi_Err_RxBadIxlAnswerCode    = 0x05,   // Both answer codes doesn't corresponds
    Rsi_Err_RxBadRetCheck         = 0x06,   // RetCheck is not set to IXL_RC_SUCCESSFUL
    Rsi_Err_RxGenericError        = 0x07,   // Used when error is not a XLFC answer error.
    Rsi_Err_SystemException       = 0x08,   // System_exception error
    Rsi_Err_BadParameter          = 0x09,   // Bad parameter.
    Rsi_Err_BadHeaderChecksum     = 0x0A,   // MacAddress or protocol checksum are wrong 
    Rsi_Err_BadBodyChecksum       = 0x0B    // body checksum wrong
  }

  /// <summary>
  /// Return-check codes sent by the target. Values are wire values and must not be renumbered. Any
  /// nonzero value means failure.
  /// </summary>
  enum IsaReturnedCheck : byte
  {
    /* For XSERVER transaction */
    ISA_RC_SUCCESSFUL = 0x00,   /* no error                      The Isa_Successful define is now obsolete. Use the principle "if <> 0 then in error" */
    ISA_RC_RC_BAD_RET = 0x01,   /* server                        Emulation of old RC_BAD_RET define */ /* ERREUR INTERNE SUR LE SERVEUR */
    ISA_RC_SRV_OPENMSGQ = 0x02,   /* Server Messages Queue error   Value not use any more since the V17 code revision */
    ISA_RC_SRV_FULLCONNECT = 0x03,   /* Full connection error         Emulation of old May be an error for some unit tests */ /* LE SERVEUR EST SATURE PAR LES REQUETES */
    ISA_RC_SRV_MSGDISCARDED = 0x04,  /*                               May be a limitation of the TCP stack?? */  /* MESSAGE JETE PAR EXEMPLE PAR MANQUE DESPACE SUR LA CIBLE */
    ISA_RC_SRV_MSGQFULL = 0x05,  /*                               May be a limitation of the TCP stack??*/ /* INFORMATION PERDUE SI PAS DE RECUPERATION ASSEZ RAPIDE */
    ISA_RC_SRV_NOANSWER = 0x06,   /* no answer from server         Emulation of old Client side error */ /* LE SERVEUR N'EMET PAS DE REPONSE */
    ISA_RC_HSD_MSGDISCARDED = 0x07,   /*                               May be a limitation of the TCP stack?? */  /* TOO MANY COMMUNICATION with a target */
    ISA_RC_SRV_BADRESNUM = 0x08,   /* bad resource number           Numéro de ressource erroné, il doit être compris entre 0 et  (nombre de ressource -1) */
    ISA_RC_SRV_TOOMANYVAR = 0x09,   /* too many variables            */
    ISA_RC_SRV_ERROR = 0x0f,   /* bad server answer             */ /* LE SERVEUR A RENVOYE UN CODE INCORRECT */

    /* for IXD transaction */
    ISA_RC_IXD_ERROR = 0x10,   /* bad answer code               WAS ERROR */
    /// <summary>
    /// Codes are grouped in ranges: 0x0x server, 0x1x IXD, 0x20 socket, 0x3x protocol, 0x7x to 0x8x
    /// kernel and modification, 0x9x debugger, 0xAx password.
    /// </summary>
    ISA_RC_IXD_ANSWCORRUPT = 0x11,

    /* Error coming from BSD sockets */
    ISA_RC_NET_ERROR = 0x20,   /* net error                     */

    /* protocol errors */
    ISA_RC_INTERNAL = 0x30,   /* internal error                Emulation of old */ /*UTILISER SEULEMENT POUR DES ERREURS INTERNES DE PROGRAMME */
    ISA_RC_INVALIDREQUEST = 0x31,  /*                               Emulation of old */
    ISA_RC_RQFAILED = 0x32,  /* request failed                */
    ISA_RC_RQLOCKED = 0x33,  /* request locked                */
    ISA_RC_UNKNOWNTYPE = 0x34,  /* unknown type                  */
    ISA_RC_INVALIDCNX = 0x35,  /* invalid connection id         */
    ISA_RC_NORESRUNNING = 0x36,  /* no resource running           */
    ISA_RC_RESRUNNING = 0x37,  /* some resource are running     */

    ISA_RC_BUFFER_OVERFLOW = 0x71,  /* read,uploadsystemfiles and alarm capability buffer are too small */
    ISA_RC_BADKERSTATE = 0x72,  /* bad kernel state              */
    ISA_RC_SPCALLOC = 0x73,  /* spc allocation                */
    ISA_RC_SPCALLOCEXISTS = 0x74,
    ISA_RC_BADPARAM = 0x75,  /* bad parameter                 */
    ISA_RC_BADTGTNAME = 0x76,  /* bad target name               */
    ISA_RC_BADRDCCVERS = 0x77,  /* bad rdcc version              */
    ISA_RC_BADRDBCRC = 0x78,  /* bad cfb crc                   */
    ISA_RC_BADMODNAME = 0x79,  /* bad module name               */
    ISA_RC_BADRESNAME = 0x7a,  /* bad resource name             */
    ISA_RC_CORRUPTMODULE = 0x7b,  /* corrupted bridged             */
    ISA_RC_TGTNONSGMTD = 0x7c,  /* tgt is not sgmtd              */
    ISA_RC_SPCSAVE = 0x7d,
    ISA_RC_MDFNOTINIT = 0x7e,  /* mdf not init                  */
    ISA_RC_MDFMEMTOOSHORT = 0x7f,  /* object memory too short       */
    ISA_RC_MDFNOMODIF = 0x80,  /* no modif in bridged           */
    ISA_RC_MDFBADPOUOBJ = 0x81,  /* bad pou object                */
    ISA_RC_MDFSAVENOCODE = 0x82,  /* no code to save               */
    ISA_RC_IOMISMATCH = 0x83,  /* io mismatch                   */
    ISA_RC_OMISMATCH = 0x84,  /* output mismatch               */
    ISA_RC_IMISMATCH = 0x85,  /* input mismatch                */
    ISA_RC_BKPALREADYSET = 0x86,  /* bkp already set               */
    ISA_RC_BKPTOOMANYSET = 0x87,  /* too many bkp set              */
    ISA_RC_BKPTOOMANYTRACLR = 0x88,  /* too many tracelines           */
    ISA_RC_UPLDATAINVALIDID = 0x89,  /* invalid data id for upload    */
    ISA_RC_UPLDATANOTAVAIL = 0x8a,  /* upload data no more available */
    ISA_RC_MDFNOTALLOWED = 0x8b,  /* Modification are not allowed*/
    ISA_RC_HOTSPCMISSING = 0x8c,  /* Hot shutdown error*/
    ISA_RC_HOTFAILED = 0x8d,  /* Hot startup error*/
    ISA_RC_SYSWNG = 0x8e,  /* System warning, can be error when Log is activated */

    ISA_RC_DBG_TOO_MANY_BKP = 0x90,
    ISA_RC_DBG_INVALID_POU_NUM = 0x91,
    ISA_RC_DBG_INVALID_STEP_ID = 0x92,
    ISA_RC_DBG_INVALID_STATE = 0x93,
    ISA_RC_DBG_INVALID_STATE_DIV_0 = 0x94,
    ISA_RC_DBG_INVALID_STATE_BOUND_ERROR = 0x95,
    ISA_RC_DBG_NOT_DEFINED_NOT_ENABLED = 0x96,

    /* These codes are for password error on ISA_RQ_CONFPASSWD_CHANGE request. Must be equals to RTD values. */
    ISA_RC_PASSWDINVALID = 0xa0,
    /// <summary>
    /// 0xa1 is the last value. New codes must not reuse any existing number.
    /// </summary>
    ISA_RC_CONFPASSWD = 0xa1
    /* End of password codes */
  }


  /// <summary>
  /// This interface should be implemented by every class
  /// that needs to send/receive etcp frame body to/from remote server
  /// </summary>
  interface ICipBodySerialization
  {
    /// <summary>
    /// convert Etcp message body to network binary. 
    /// This method is called by IEtcpMessage::EtcpSend when sending a message.
    /// </summary>
    /// <param name="BinaryWriter">BinaryWriter</param>
    void BuildBodyForNet(BinaryWriter bw);

    /// <summary>
    /// convert Etcp message body network binary to object. 
    /// This method is called by IEtcpMessage::EtcpRecieve when sending a message.
    /// </summary>
    /// <param name="BinaryReader">BinaryReader</param>
    void ReadBodyFromNet(BinaryReader br);
  }

  /// <summary>
  /// This interface should be implemented by every class
  /// that needs to send/receive etcp frame body to/from remote server
  /// </summary>
  interface ICipHeaderSerialization
  {
    /// <summary>
    /// convert Etcp message body to network binary. 
    /// This method is called by IEtcpMessage::EtcpSend when sending a message.
    /// </summary>
    /// <param name="BinaryWriter">BinaryWriter</param>
    void BuildHeaderForNet(BinaryWriter bw);

    /// <summary>
    /// convert Etcp message body network binary to object. 
    /// This method is called by IEtcpMessage::EtcpRecieve when sending a message.
    /// </summary>
    /// <param name="BinaryReader">BinaryReader</param>
    void ReadHeaderFromNet(BinaryReader br);
  }

  /// <summary>
  /// Body serialization for Rsi frames sent to/received from remote server
  /// </summary>
  interface IRsiBodySerialization
  {
    /// <summary>
    /// Same member shapes as ICipBodySerialization, kept as a separate interface for Rsi frames.
    /// </summary>
    void BuildBodyForNet(BinaryWriter bw);

    void ReadBodyFromNet(BinaryReader br);
  }

  /// <summary>
  /// Header serialization for Rsi frames sent to/received from remote server
  /// </summary>
  interface IRsiHeaderSerialization
  {
    void BuildHeaderForNet(BinaryWriter bw);

    void ReadHeaderFromNet(BinaryReader br);
  }

  // Cip Message procedures 

  enum EtcpError : byte
  {
    /// <summary>
    /// Kept as a byte so it can be stored as the message status. Values 0x00 to 0x09 match
    /// RsiError.
    /// </summary>
    Etcp_Err_OK                   = 0x00,
    Etcp_Err_TimeOut              = 0x01,
    Etcp_Err_RxBadAnswerSize      = 0x02,
    Etcp_Err_RxBadVarCount        = 0x03,
    Etcp_Err_RxBadAnswerCode      = 0x04,   // Rx answer code shall be answered code (+128)
    Etcp_Err_RxBadIxlAnswerCode   = 0x05,   // Both answer codes doesn't corresponds
    Etcp_Err_RxBadRetCheck        = 0x06,   // RetCheck is not set to IXL_RC_SUCCESSFUL
    Etcp_Err_RxGenericError       = 0x07,   // Used when error is not a XLFC answer error.
    Etcp_Err_SystemException      = 0x08,   // System_exception error
    Etcp_Err_BadParameter         = 0x09    // Bad parameter.
  }

  /// <summary>
  /// This interface should be implemented by every class
  /// that needs to send/receive etcp frame body to/from remote server
  /// </summary>
  interface IEtcpBodySerialization
  {
    /// <summary>
    /// convert Etcp message body to network binary. 
    /// This method is called by IEtcpMessage::EtcpSend when sending a message.
    /// </summary>
    /// <param name="BinaryWriter">BinaryWriter</param>
    void BuildBodyForNet(BinaryWriter bw);

    /// <summary>
    /// convert Etcp message body network binary to object. 
    /// This method is called by IEtcpMessage::EtcpRecieve when sending a message.
    /// </summary>
    /// <param name="BinaryReader">BinaryReader</param>
    void ReadBodyFromNet(BinaryReader br);
  }

  /// <summary>
  /// This interface should be implemented by every class
  /// that needs to send/receive etcp frame body to/from remote server
  /// </summary>
  interface IEtcpHeaderSerialization
  {
    /// <summary>
    /// convert Etcp message body to network binary. 
    /// This method is called by IEtcpMessage::EtcpSend when sending a message.
    /// </summary>
    /// <param name="BinaryWriter">BinaryWriter</param>
    void BuildHeaderForNet(BinaryWriter bw);

    /// <summary>
    /// convert Etcp message body network binary to object. 
    /// This method is called by IEtcpMessage::EtcpRecieve when sending a message.
    /// </summary>
    /// <param name="BinaryReader">BinaryReader</param>
    void ReadHeaderFromNet(BinaryReader br);
  }

  /// <summary>
  /// Request code are a xlfcdev.h define (isa_id_xyz)
  /// </summary>
  enum EtcpRequestCode : int
  {
    /// <summary>
    /// This numbering is separate from the byte request codes the message classes put on the wire.
    /// For example, cleanup is 73 here but 90 in CipStorageCleanup.
    /// </summary>
    IsaNoRequest                          =  0,
    IsaCommAverageTime                    =  1,
    IsaCommMaxTime                        =  2,
    IsaCommMinTime                        =  3,
    IsaCommNumber                         =  4,
    IsaRequestNumber                      =  5,
    IsaRequestNumberPending               =  6,
    IsaScheduledOthersRequestsPending     =  7,
    IsaChangeLock                         =  8,
    IsaDownloadSymbolTable                =  9,
    IsaDownloadModification               =  10,
    IsaDownloadModificationAndSave        =  11,
    IsaDownloadModificationForAgreement   =  12,
    IsaDownloadedModificationAccept       =  13,
    IsaDownloadedModificationAcceptAndSave =  14,
    IsaDownloadProject                     =  15,
    IsaDownloadProjectAndSave              =  16,
    IsaGetCompileCrc                       =  17,
    IsaGetCompileDate                      =  18,
    IsaGetCompileVersion                   =  19,
    IsaGetCurrentBreakFBname               =  20,
    IsaGetCycleTime                        =  21,
    IsaGetDownloadResFile                  =  22,
    IsaGetDownloadResPercentage            =  23,
    IsaGetDownloadProjectFile              =  24,
    IsaGetDownloadProjectPercentage        =  25,
    IsaGetLock                             =  26,
    IsaGetPouInfo                         =  27,
    IsaGetResourceCapabilities             =  28,
    IsaGetResourceInfo                     =  29,
    IsaGetResourceRunningState             =  30,
    IsaGetRunningCrc                       =  31,
    IsaGetRunningDate                      =  32,
    IsaGetRunningVersion                   =  33,
    IsaGetStoredCrc                        =  34,
    IsaGetStoredDate                       =  35,
    IsaGetStoredVersion                    =  36,
    IsaHotRestartFreeze                    =  37,
    IsaHotRestartRestore                   =  38,
    IsaLoadSymbols                         =  39,
    IsaRead                                =  40,
    IsaRestoreResource                     =  41,
    IsaSaveResourceCode                    =  42,
    IsaSetCycleTime                        =  43,
    IsaStartResource                       =  44,
    IsaStopResource                        =  45,
    /// <summary>
    /// IsaUploadFiles is 46 in this numbering only. The byte request code 46 used by
    /// CipOnLineChangeCrcAdd belongs to the other numbering.
    /// </summary>
    IsaUploadFiles                         =  46,
    IsaWrite                               =  47,

    IsaGetResourceBreakList                =  48,
    IsaGetResourceCallStack                =  49,
    IsaRemoveBreakpoint                    =  50,
    IsaRemoveAllBreakpoint                 =  51,
    IsaSetBreakpoint                       =  52,
    IsaSetToGetResourceBreakList           =  53,
    IsaStepCommand                         =  54,

    IsaChangePassword                      =  55,
    IsaCheckPassword                       =  56,

    IsaDownloadNetworkConf                 =  57,

    IsaCreateResource                      =  58,
    IsaCustomCommand                       =  59,
    IsaDownloadUserFiles                   =  60,
    IsaKillResource                        =  61,
    
    IsaGetActiveResList                    =  62,
    IsaGetCustomCommandServerState         =  63,
    IsaGetCustomCommandReturnCode          =  64,
    IsaGetCustomCommandReturnCodeString    =  65,
    IsaGetStoredResList                    =  66,
    IsaGetSystemEvents                     =  67,
    
    IsaGetTargetState                      =  68,
    IsaIsResourceCrcMismatch               =  69,
    IsaIsTargetAlive                       =  70,
    IsaReadRedundancy                      =  71,
    IsaReadUseSecondaryIP                  =  72,
    
    IsaStorageCleanup                      =  73,
    IsaUseSecondaryIP                      =  74,

    IsaWriteRedundancy                     =  75,
    IsaConnect                             =  76
  }
  
  /// <summary>
  /// a structure for section value, section name pair.
  /// </summary>
  public struct Str_section_value
  {
    public UInt32 sectionValue;
    public string sectionName;
  }

  /// <summary>
  /// Various project element in the tree
  /// </summary>
  public enum EnumIsaProjectElement
  {
    /// <summary>
    /// -1 marks an element that could not be classified. Real elements start at 0.
    /// </summary>
    UNKNOWN               = -1,
    PROJECT               =  0,
    CONFIG                =  1,
    RESOURCE              =  2,
    VARIABLE              =  3,
    RESOURCE_MANAGEMENT   =  4,
    VARIABLE_LOCKED       =  5
  }

  public enum DataStructureType : int
  {
    /// <summary>
    /// Values 0 to 2 are the stored kinds. NotDefined (3) is the fallback.
    /// </summary>
    Single    = 00, //IEC
    Array     = 01, //IXL
    Structure = 02, //IXL
    NotDefined= 03,
    Basic     = Single
  }

  public struct ArrayRange
  {
    /// <summary>
    /// Both bounds are unsigned, so a range cannot start below 0.
    /// </summary>
    public UInt32 minimum;
    public UInt32 maximum;
  }

  /// <summary>
  /// ZalveLia Variable types
  /// </summary>
  public enum EnumIsaVarMemory
  {
    /// <summary>
    /// -1 marks an unknown memory class. Wire classes are 0 to 2.
    /// </summary>
    UNKNOWN               = -1,
    INPUT                 =  0,
    OUTPUT                =  1,
    INTERNAL              =  2
  }

  /// <summary>
  /// ZalveLia Variable simple types defined in IXL as defined in ZalveLia standard.
  /// </summary>
  public enum IsaVariableIXLSimpleType : byte
  {
    /// <summary>
    /// The sizes in the comments are per element. IsaBlock has no fixed size.
    /// </summary>
    IsaUnknown    =  0,      /* should never happen */
    IsaBool       =  1,      /* 1 bit */
    IsaSint       =  2,      /* 1 byte */
    IsaDint       =  3,      /* 4 bytes */
    IsaTime       =  4,      /* 4 bytes */
    IsaReal       =  5,      /* 4 bytes */
    IsaString     =  6,      /* 4 bytes */
    IsaBlock      =  7,      /* ? bytes */
    IsaUsint      =  8,      /* 1 byte */
    IsaInt        =  9,      /* 2 bytes */
    IsaUint       =  10,     /* 2 bytes */
    IsaUdint      =  11,     /* 4 bytes */
    IsaLint       =  12,     /* 8 bytes */
    IsaUlint      =  13,     /* 8 bytes */
    IsaDate       =  14,     /* 8 bytes */
    IsaLreal      =  15,     /* 8 bytes */
    IsaLword      =  16,     /* 8 bytes */
    // names of the newer code for the same types
    IsaNone            = IsaUnknown,
    BOOL               = IsaBool,
    ISA_BOOLEAN_SIMPLE = IsaBool,
    DINT               = IsaDint,
    INT                = IsaInt,
    ISA_FLOAT32_SIMPLE = IsaReal,
    ISA_UINT32_SIMPLE  = IsaUdint,
    DIRTY16            = IsaUint,    /* 16-bit dirty pointer */
    DIRTY32            = IsaUdint    /* 32-bit dirty pointer */
  }

  enum IsaSfcBreakpointType : byte
  {
    /// <summary>
    /// 0 is the unset value. Real breakpoint kinds are 1 to 3.
    /// </summary>
    IsaSfcBreakpointUnknown            = 0,
    IsaSfcBreakpointStepBegin          = 1,
    IsaSfcBreakpointStepEnd            = 2,
    IsaSfcBreakpointTransition         = 3
  }

  /// <summary>
  /// a structure for containing SFC breakpoints in Breakpoints List.
  /// </summary>
  struct Str_breakpoint
  {
    public UInt16 pouNumber;
    public UInt32 stepID;
  }

  /// <summary>
  /// structure for containing a single call stack entry.
  /// </summary>
  struct Str_call_stack
  {
    public UInt16 pouNumber;
    public UInt32 sfcVA;
    public UInt32 codeType;
    public UInt32 instanceVA;
  }

  /// <summary>
  /// a structure for containing a event of the schedule.
  /// </summary>
  public struct Str_event
  {
    /// <summary>
    /// Date and time are kept as separate fields. eventYear is 16-bit so it can hold a full year.
    /// </summary>
    public UInt32 eventNumber;
    public UInt32 eventArgument;
    public UInt16 taskID;
    public byte eventDay;
    public byte eventMonth;
    public UInt16 eventYear;
    public byte eventHour;
    public byte eventMinute;
    public byte eventSecond;
    public string eventDescription;
  }

  /// <summary>
  /// run a step of the code.
  /// </summary>
  enum ResourceRunnningStateWrite : sbyte
  {
    /// <summary>
    /// Value 7 is not used. START jumps to 8.
    /// </summary>
    CONTINUE_TO_NEXT_CYCLE    = 1,
    STEP                      = 2,
    STEP_INTO                 = 3,
    STEP_AND_CONTINUE         = 4,
    SKIP_TO_NEXT_CYCLE        = 5,
    STOP                      = 6,
    START                     = 8
  }
  
  enum IsaStepCommand : sbyte
  {
    IsaStepCmdUnknown           =  0,
    IsaStepCmdContinueToNextCycle =  1, // Go to the end of current Pou and to the next cycle beginning
    IsaStepCmdStep                =  2, // Go until the next 'instruction'
    IsaStepCmdStepInto            =  3, // Step into the pou running when in a sfc transition.  Not Used
    IsaStepCmdContinue            =  4, // Run until the end of the code and continue
    /// <summary>
    /// 0 means no command. Values 1 to 5 match the first five ResourceRunnningStateWrite values.
    /// </summary>
    IsaStepCmdSkipToNextCycle     =  5
  }
  
  enum IsaResourceState : byte
  {
    // Legacy states 
    IsaResStateInvalid    =  0,
    /// <summary>
    /// Legacy states run from 0 to 7. Only 1, 4 and 7 are in use, per the comments.
    /// </summary>
    IsaResStateNotLoaded  =  1,     // To start a resource it needs to be bridged or reloaded 
    IsaResStateLoading    =  2,     // Not used 
    IsaResStateRestoring  =  3,     // Not used 
    IsaResStateLoaded     =  4,     // Running or restored resource 
    IsaResStateStarted    =  5,		  // Not used 
    IsaResStateUnknown    =  6,     // Not used 
    IsaResStateNotRunning =  7,     // A resource that have never been started before

    // TCP extended states
    IsaResStateJustLaunched = 0x65, // Resource in break in Initial function block 
    /// <summary>
    /// Extended states start at 0x65, above the legacy range, so they cannot collide with legacy
    /// values.
    /// </summary>
    IsaResStateLinkLost     = 0x66  // The TCP link with the target have been lost
  }

  /// <summary>
  /// run state when executing.
  /// </summary>
  enum RunnningStatusReadState : byte
  {
    KILLED        = 0,
    IDLE          = 1,
    RUNNING_CONTINUOUSLY = 2,
    RUNNING_ONE_CYCLE    = 3,
    STOP_CYCLE_BREAK     = 4,
    STOP_STEP_BREAK      = 5,
    STOP_ERROR           = 6
  }

  /// <summary>
  /// is IsaResMode.
  /// </summary>
  enum IsaResourceMode : sbyte
  {
    /// <summary>
    /// Nonnegative values are modes and negative values are error states. 0x06 is unused.
    /// </summary>
    IsaResModeNoResource   = 0x00,
    IsaResModeStored       = 0x01,
    IsaResModeReady        = 0x02,
    IsaResModeRealTime     = 0x03,
    IsaResModeSingleCycle  = 0x04,
    IsaResModeBreak        = 0x05,
    IsaResModeSingleStep   = 0x07,
    IsaResModeFatalError  = -0x01,
    IsaResModeStepError    = -0x02,
    IsaResModeStepDivZero  = -0x03,
    IsaResModeStepBound    = -0x04,
    /// <summary>
    /// StepMaxError is an alias of StepBound (-4), the lowest step error value, and can be used as
    /// a range limit.
    /// </summary>
    IsaResModeStepMaxError   = IsaResModeStepBound
  }

  /// <summary>
  /// for XLUI API functions SetToPrivateModifID() and GetCurrentPrivateModifID().
  /// </summary>
  enum ThreadCommandStatus : int
  {
    /// <summary>
    /// Thread status values. They differ from RunnningStatusReadState, where 1 means IDLE rather
    /// than RUNNING.
    /// </summary>
    KILLED        = 0,
    RUNNING       = 1,
    IDLE          = 2,
    STOPPED_BY_REQUEST = 3
  }

  /// <summary>
  /// list enumeration for XLUI API function GetPouUserName()
  /// </summary>
  enum SymbolTableSection : int
  {
    /// <summary>
    /// NONE (0) means no section. Real sections are 1 to 4.
    /// </summary>
    NONE           = 0,
    MAIN           = 1,
    POU            = 2,
    TYPE           = 3,
    VARIABLE       = 4
  }

  public struct Str_nwmain
  {
    public UInt32 info;
    public UInt32 routing;
  }

  public struct Str_nwconfinfo
  {
    /// <summary>
    /// nb is a count and offset a position. Both are 16-bit, so values are limited to 65535.
    /// </summary>
    public UInt16 nb;
    public UInt16 offset;
  }

  public struct Str_nwrouting
  {
    public UInt16 nb;
    public UInt16 offset;
  }

  public struct Str_nwdriver
  {
    /// <summary>
    /// These fields are stored as UInt32 references, not as strings or inline data.
    /// </summary>
    public UInt32 drvname;
    public UInt32 oemnetwork;
    public UInt32 oemhardware;
    public UInt32 oemnetsize;
    public UInt32 oemhardsize;
  }

  public struct Str_nwresid
  {
    /// <summary>
    /// Resource number. The target expects 0 to (resource count - 1); see ISA_RC_SRV_BADRESNUM.
    /// </summary>
    public UInt16 resnum;
    public UInt16 loc;
    public UInt32 drvname;
    public UInt32 oems;
    public UInt32 oemsize;
    public UInt32 confname;
    public UInt32 resname;
  }
  
  public enum IXL_TO_CIP_CONNECTION_PARAMTERES : int
  {
    /// <summary>
    /// CIP path: Message Router class 2, instance 1; IXL object class 0x0350, instance 1; service
    /// code 0x4b.
    /// </summary>
    MessageRouterClass = 0x02,
    MessageRouterInstance = 0x01,
    IXLObjectClass = 0x0350,
    IXLObjectInstance = 0x01,
    IXLObjectServiceCode = 0x4b
  }

  public enum IsaProVariableField
  {
    /// <summary>
    /// Field indexes of a variable record, in stored order. Renumbering shifts every field read.
    /// </summary>
    POUReference=0,
    VariableAdress=1,
    Alpha=2,
    Usadd=3,
    Usaddorder=4,
    Type=5,
    Memory=6,
    Access=7,
    Bind=8,
    /// <summary>
    /// Len is used only by string variables.
    /// </summary>
    Len=9, // for string only.
    // names used by the loader for the same field positions
    POUNb = POUReference,
    IsaVarVa = VariableAdress,
    IxlVarType = Type,
    MemoryRegion = Memory,
    Line = Access,
    PageNb = Bind,
    IsaVarSize = Len
  }
  
  public enum IsaProTypeField
  {
    /// <summary>
    /// Field indexes of a type record. The array fields apply only when DataStructureType is Array.
    /// </summary>
    DataStructureType = 0,
    Size=1,
    Type=2,
    ArrayNbElements=3,
    ArrayIXLType=4,
    ArrayNbDimension=5,
    IsaSize = Size,
    IsaVariableIXLSimpleType = Type,
    IsaArrayData = ArrayNbElements
  }

  public enum IsaProFieldOfComplex
  {
    /// <summary>
    /// StringSize is used only when the member is a string.
    /// </summary>
    TypeRef=0,
    Offset=1,
    StringSize=2,
    IndexProType = TypeRef,
    VAOffset = Offset,
    FieldStringSize = StringSize
  }
}
