using System.ComponentModel;

namespace JALROTIX.PVcSettingsPackage.Communication.CommXmlParser
{
    /// <summary>
    /// Numeric values may be stored or compared as integers, so do not renumber existing members.
    /// </summary>
    public enum EnumChannelChoice
    {
        Ethernet = 0,
        Serial = 1,
        EthernetEncapsulation = 2,
        UnsolicitedEthernetEncapsulation = 3
    }

    /// <summary>
    /// Explicit values keep stored protocol identifiers stable; add new protocols with new numbers
    /// at the end.
    /// </summary>
    public enum EnumCommProtocol
    {
        AB_DH485 = 0,
        AB_ETHERNET = 1,
        CONTROLLOGIX_ETHERNET = 2,
        DF1 = 3,
        MODBUS = 4,
        MODBUS_ASCII = 5,
        MODBUS_ETHERNET = 6,
        MODBUS_UNSOLICITED = 7,
        AB_MICRO800_SERIAL = 8,
        AB_MICRO800_ETHERNET = 9
    }

    public enum EnumDisplayStyle
    {
        FLATTEN = 0,
        POPUP_PANEL = 1,
        POPUP_GRID = 2,
        PROTOCOL_CHOICE = 3,
        // GROUP_CONTAINER and NONE are read by the editors as the group whose sub-properties get
        // their own columns, which is the FLATTEN that the parsers give every group.
        GROUP_CONTAINER = FLATTEN,
        NONE = FLATTEN
    }

    /// <summary>
    /// Converted through EnumValueTypeConverter, so any new member needs matching handling there.
    /// </summary>
    [TypeConverter(typeof(EnumValueTypeConverter))]
    public enum EnumValueType
    {
        XS_STRING = 0,
        XS_BOOLEAN = 1,
        XS_UNSIGNEDINT = 2,
        XS_UNSIGNEDLONG = 3,
        SEQUENCE = 4,
        NONE = 5
    }
}
