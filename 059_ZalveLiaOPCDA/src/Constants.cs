using System;

namespace ZalveLia.OPC.DA
{
  /// <summary>
  /// File types of the download and on-line change messages.
  /// </summary>
  public enum EnumCipFileTypes : byte
  {
    ETCP_DWL_FTYPE_CONF = 1,
    ETCP_DWL_FTYPE_CONST = 2,
    ETCP_DWL_FTYPE_POU = 3,
    ETCP_DWL_FTYPE_LINK = 4
  }

  /// <summary>
  /// IXL data types of the command variables written by the resource threads.
  /// </summary>
  public enum IsaDataType : byte
  {
    IsaDtBool = IsaVariableIXLSimpleType.IsaBool,
    IsaDtByte = IsaVariableIXLSimpleType.IsaUsint,
    IsaDtInt32 = IsaVariableIXLSimpleType.IsaDint,
    IsaDtInt32Unsigned = IsaVariableIXLSimpleType.IsaUdint
  }

  /// <summary>
  /// Capability bits of a resource (ResCapabilities).
  /// </summary>
  [Flags]
  public enum EnumResourceCapabilities : uint
  {
    ISA_CAP_WRITE_WITHOUT_ANSWER = 0x00000400,   // bit 10, the one LogResourceCapabilities leaves out
    ISA_CAP_MODULATING_BLKTIME = 0x00008000
  }

  /// <summary>
  /// Reserved VAs that stand for a request rather than a variable.
  /// </summary>
  public enum IsaPredefinedVariableAddresses : uint
  {
    IsaPreDefVaLockGetList = 0xFFFFFFF0
  }

  /// <summary>
  /// RDCC levels of the project utilities.
  /// </summary>
  public enum EnumIsaProjectUtilityManagement : uint
  {
    ETCP_RDCC_MODIFICATION_MIN = 5,
    ETCP_RDCC_IXL_MODIFIED_SIZES = 7
  }

  public enum EnumRdcc : int
  {
    RDCC_TIC_4 = 4
  }

  /// <summary>
  /// Fixed request sizes of some ETCP messages (header included).
  /// </summary>
  public static class EtcpMessageCode
  {
    public const uint ETCP_RQ_HDR_SIZE = EtcpMessageProc.MSG_FIXED_HEADER_SIZE;
    public const uint ETCP_DWN_FIL_DEL_REQ_SIZE = ETCP_RQ_HDR_SIZE + 3;
    public const uint ETCP_DBG_BKP_SET_REQ_SIZE = ETCP_RQ_HDR_SIZE + 9;
  }

  /// <summary>
  /// Frames sent by the target on its own.
  /// </summary>
  public enum EtcpModuleToHost : int
  {
    EtcpMessageConnectAnswerFrame = EtcpMessageProc.EtcpAnswerCode + EtcpRequestCode.IsaConnect
  }

  /// <summary>
  /// RSI protocol constants.
  /// </summary>
  public enum RsiEnumerations : byte
  {
    ISA_OLC_NEW_CFG0UPD = 1,
    ISA_OLC_NEW_CFG0CST = 2,
    ISA_OLC_NEW_MDF = 3,
    ISA_OLC_TYPE_NEW_POU = 4,
    ISA_RDCC_50 = 50,
    TYPE_BYTE = IsaVariableIXLSimpleType.IsaUsint,
    MD_RUN = 1
  }
}
