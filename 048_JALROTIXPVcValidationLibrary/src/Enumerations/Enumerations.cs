using System.ComponentModel;

namespace JALROTIX.PVcValidationLibrary.Enumerations
{
    /// <summary>
    /// Communication protocols. The rule tables name a protocol by its number in parentheses,
    /// "(1)". The driver names of the settings (SLCDF1, ModbusTCPIP, ...) are the same protocols.
    /// </summary>
    public enum EnumProtocol
    {
        DF1 = 1,
        CONTROLLOGIX_ETHERNET = 2,
        MODBUS = 3,
        MODBUS_ASCII = 4,
        MODBUS_ETHERNET = 5,
        MODBUS_UNSOLICITED = 6,
        MILEDEX_DH485 = 7,
        MILEDEX_MICRO800_SERIAL = 8,
        MILEDEX_MICRO800_ETHERNET = 9,
        MILEDEX_ETHERNET = 10,

        SLCDF1 = DF1,
        SLCABDHIP = CONTROLLOGIX_ETHERNET,
        ModbusSerial = MODBUS,
        ModbusSerialADV = MODBUS_ASCII,
        ModbusTCPIP = MODBUS_ETHERNET,
        ModbusUnsolicited = MODBUS_UNSOLICITED,
        SLCABDH = MILEDEX_DH485,
    }

    /// <summary>
    /// Controller types; rule tables name them by number, "(5)".
    /// </summary>
    public enum EnumController
    {
        MICROLOGIX = 1,
        SLC_500_FIXED_IO = 2,
        SLC_500_MODULAR_IO = 3,
        SLC_5_01 = 4,
        SLC_5_02 = 5,
        SLC_5_03 = 6,
        SLC_5_04 = 7,
        SLC_5_05 = 8,
        PLC_5 = 9,
        ENI_MICROLOGIX = 10,
        ENI_SLC_500_FIXED_IO = 11,
        ENI_SLC_500_MODULAR_IO = 12,
        ENI_PLC_5 = 13,
        MICROLOGIX_1100 = 14,
        MICROLOGIX_1400 = 15,
        SLC_5_05_OPEN = 16,
        PLC_5_FAMILY = 17,
        MODICON = 18,
        WAGO750 = 19,
        WAGO767 = 20,
        CTM240 = 21,
        CPM230 = 22,
        PPCR = 23,
        ECOM_CDP = 24,
        FCMII = 25,
        MICRO800 = 26,
    }

    /// <summary>
    /// Data file kinds of a controller address; I/O file words and bits are octal on a PLC-5.
    /// </summary>
    public enum EnumFileType
    {
        DATA = 0,
        INPUT = 1,
        OUTPUT = 2,
    }

    /// <summary>
    /// Tag data types; the numbers are those of the tag's DataType (VarTypeEnum).
    /// </summary>
    public enum EnumPVcDataType
    {
        [Description("Int16")] INT16 = 2,
        [Description("Int32")] INT32 = 3,
        [Description("Real")] REAL = 4,
        [Description("String")] STRING = 8,
        [Description("Boolean")] BOOLEAN = 11,
        [Description("Byte")] BYTE = 16,
        [Description("Unsigned8")] UINT8 = 17,
        [Description("Unsigned16")] UINT16 = 18,
        [Description("Unsigned32")] UINT32 = 19,
    }
}
