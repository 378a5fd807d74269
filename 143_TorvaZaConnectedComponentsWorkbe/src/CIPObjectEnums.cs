using System;
using TorvaZa.ConnectedComponentsWorkbench.IXL;

namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel
{
    /// <summary>CIP common services (numbers from the CIP specification).</summary>
    public enum eCommonCIPServices : byte
    {
        GetAttributes_All = 0x01,
        ApplyAttributes = 0x0D,
        GetAttributeSingle = 0x0E,
        SetAttributeSingle = 0x10
    }

    /// <summary>The File object's transfer services (CIP specification).</summary>
    public enum eCIPServices : byte
    {
        InitiateUpload = 0x4B,
        InitiateDownload = 0x4C,
        UploadTransfer = 0x4F,
        DownloadTransfer = 0x50
    }

    /// <summary>The service codes the objects compare replies against.</summary>
    public enum ECIPServiceCode : byte
    {
        GET_ATTRIBUTE_ALL = 0x01
    }

    public enum eCIPClass : ushort
    {
        File = 0x37
    }

    /// <summary>Instance format of a File object instance.</summary>
    public enum eFileInstanceFormat : ushort
    {
        Integer = 0
    }

    /// <summary>Lock state of a File object instance.</summary>
    public enum eFileLock : byte
    {
        Unlocked = 0,
        Locked = 1
    }

    /// <summary>Class attributes of every CIP class (CIP specification).</summary>
    public enum CIPClassAttribute : ushort
    {
        Revision = 1,
        MaxInstance = 2,
        NumberOfInstance = 3
    }

    /// <summary>Results of IConfigDataAccessor.SetConfigItemValue, as IOObject returns them.</summary>
    public enum ConfigValidationResult
    {
        CONFIG_VALIDATION_RESULT_SUCCEED = 0,
        CONFIG_VALIDATION_RESULT_FAILED = 1,
        CONFIG_VALIDATION_RESULT_FAILED_WRONGVALUE = 2
    }

    /// <summary>The expansion I/O configuration file.</summary>
    public static class CIPFileConstants
    {
        public enum FileNumbers : uint
        {
            /// <summary>The file instance after the embedded I/O configuration file (322).</summary>
            Configuration_POINT_IOConfiguration = 323
        }

        public enum ServiceCodes : byte
        {
            /// <summary>The transfer's place in the upload and download sequence.</summary>
            Point_IO_Configuration = Constants.Sequence_ExpansionIOConfig
        }
    }

    /// <summary>
    /// Major fault codes the controller reports in its system status. No file gives the
    /// controller's numbers: each takes the next free value, in the order SystemStatus names them.
    /// </summary>
    public enum MajorErrorCodeEnum : ushort
    {
        EP_NO_FAULT = 0,
        EP_UNEXPECTED,
        EP_NVRAM_ERR,
        EP_WDT_HARD_FAULT,
        EP_BASE_TYPE_MISMATCH,
        EP_MM_HARD_FAULT,
        EP_MM_XFER_ERR,
        EP_UPROG_DATA_CORRUPT,
        EP_UPROG_NOT_COMPATIBLE,
        EP_INVALID_UFR,
        EP_UNSUPPORTED_INSTRUCTION,
        EP_PTO_ERR,
        EP_PWM_ERR,
        EP_EXIO_EXCEED,
        EP_MM_UPROG_CORRUPT,
        EP_FATAL_SOFT,
        EP_FATAL_HARD,
        EP_UNEXPECTED_INTERRUPT,
        EP_SPI_COMMUNICATION_FAILED,
        EP_MALLOC_FAILED,
        EP_BASE_HARD_ERR,
        EP_OBJ_CONFIG_FILE_MISMATCH,
        EP_MM_UPROG_INCOMPATIBLE,
        EP_FLASH_ERR,
        EP_RCP_ERR,
        EP_DLG_CFG_ERR,
        EP_DLG_XFER_ERR,
        EP_PD_INFO_SAVE_FAILED,
        EP_PD_INFO_SAVE_FAILED_E,
        EP_PD_INFO_SAVE_FAILED_P,
        EP_PD_INFO_SAVE_FAILED_O,
        EP_WDT_ERR,
        EP_MOTION_CONFIG_GENERAL_ERR,
        EP_MOTION_CONFIG_ERR,
        EP_APP_EMPTY,
        EP_APP_INVALID,
        EP_APP_PWD_ERR,
        EP_APP_NO_EXIST,
        EP_PLC5_EII,
        EP_HSC,
        EP_STI,
        EP_DATA_OVERFLOW,
        EP_DATA_OUT_OF_RANGE,
        EP_DATA_CONVERSION,
        EP_STACK_OVERFLOW,
        EP_UPM_UI_ERR,
        EP_INVALID_TOW_PARA,
        EP_INVALID_DOY_PARA,
        EP_CFG_MEM_RMC_FLASH_ERR,
        EP_IOEM_CFG_ERR,
        EP_IOEM_TERMINATOR_ERR,
        EP_IOEM_EXCEED_ERR,
        EP_IOEM_DETECTION_ERR,
        EP_IOEM_MASTER_ERR,
        EP_IOEM_COMM_FAULT,
        EP_IOEM_BAUDRATE_ERR,
        EP_IOEM_MODULE_FAULT,
        EP_IOEM_POWER_FAILURE,
        EP_IOEM_CFG_MISMATCH,
        EP_MOTION_CONFIG_AXIS_ERR,
        EP_MOTION_CONFIG_LOGICAL_AXIS_ERR,
        EP_UPIO_HARD_ERR,
        EP_UPIO_CFG_ERR,
        EP_UPIO_TYPE_MISMATCH,
        EP_UPM_HARD_ERR,
        EP_UPM_CFG_ERR,
        EP_USER_CREATE_ERR
    }

    /// <summary>TCP/IP Interface object attributes (CIP specification) and the service TCPIPObject reads them with.</summary>
    public enum ePacketAttribute : byte
    {
        AttributeInterfaceStatus = 1,
        AttributeConfigCapability = 2,
        AttributeInterfaceControl = 3,
        AttributePhysicalLinkObject = 4,
        AttributeInterfaceConfig = 5,
        AttributeInterfaceHostName = 6,
        SelectACD = 10,
        ConflictDetected = 11
    }

    public enum ePackets : byte
    {
        GetCommand = 0x0E
    }

    /// <summary>Ethernet Link object attributes (CIP specification).</summary>
    public enum eEthernetAttribs : byte
    {
        INTERACECECOUNTERS = 4,
        MEDAICOUNTERS = 5,
        INTERFACECONTROL = 6,
        ADMINSTATE = 9
    }

    /// <summary>Byte offsets in the USB driver object's Get_Attributes_All reply, in attribute order.</summary>
    public enum eRawArrayIndex
    {
        LogicalAddress = 0,
        State = 1,
        Suspend = 2,
        Status = 3,
        BusSpeed = 4,
        OTGSupport = 5,
        Mode = 6,
        Length = 7,
        Rx_Good_Counter = 8,
        Rx_Bad_Counter = 12,
        Rx_Dropped_Counter = 16,
        Tx_Good_Counter = 20,
        Tx_Retry_Counter = 24,
        Tx_Dropped_Counter = 28,
        Type = 32,
        Length46 = 34,
        DiagnosticCounters = 36
    }

    /// <summary>Sizes in the USB driver object's data: the whole reply before its diagnostic block, and the Status attribute.</summary>
    public enum eRawMemberSize
    {
        Status = 1,
        SIZE = eRawArrayIndex.DiagnosticCounters
    }

    /// <summary>Attribute numbers of the USB driver object (in the order of its reply).</summary>
    public enum eRawMemberIndex : byte
    {
        Status = 4
    }

    /// <summary>The group kinds that ResetInputGroups of the Micro830 embedded I/O takes.</summary>
    public enum eEmbeddedGroupsID
    {
        eFilter = 1,
        eLatch = 2
    }

    /// <summary>Index into a {low, high} bounds pair.</summary>
    public enum eIndex
    {
        Low = 0,
        High = 1
    }

    public static class IXLConfigStandardHelper
    {
        /// <summary>The configuration class revision in a reply (little-endian); an unknown value gives OutOfRange.</summary>
        public static IXLConfigStandard.IXLConfigurationClass_Revision ParseIXLConfigurationClass_Revision(byte[] array, int index, int size)
        {
            ushort value = BitConverter.ToUInt16(array, index);
            if (value > (ushort)IXLConfigStandard.IXLConfigurationClass_Revision.Revision_2)
            {
                return IXLConfigStandard.IXLConfigurationClass_Revision.OutOfRange;
            }
            return (IXLConfigStandard.IXLConfigurationClass_Revision)value;
        }
    }
}
