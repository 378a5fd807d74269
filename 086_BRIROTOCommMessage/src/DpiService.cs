namespace BRIROTO.Comm.Message
{
    /// <summary>
    /// DPI service codes. Get/Set Attribute Single, Get Attributes All and Get/Set Attribute List
    /// carry the CIP service numbers; the codes from 0x4B on are vendor specific.
    /// </summary>
    public enum DpiService : byte
    {
        GetAttributeAll = 0x01,
        GetAttributeList = 0x03,
        SetAttributeList = 0x04,
        GetAttributeSingle = 0x0E,
        SetAttributeSingle = 0x10,
        ExecutePccc = 0x4B,
        GenericService = 0x50,
        Custom = 0x51,
        CreateMessageMode = 0x52,
        DeviceSpecificObjectGetAttributeSingle = 0x53,
        DeviceSpecificObjectSetAttributeSingle = 0x54,
        GetBulk = 0x55,
        BlockWrite = 0x56,
        GetElectronicDataSheet = 0x57,
        ReplaceAttributeSingle = 0x58,
        SetAttributeSinglePlusNoAck = 0x59,
        Inhibit_Nack = 0x5A,
        Read = 0x62,
        Write = 0x63,

        // Other names callers use for the services above.
        GetSingleAttribute = GetAttributeSingle,
        Get_Attribute_Single = GetAttributeSingle,
        ServiceCodeGetAttributeSingle = GetAttributeSingle,
        SetSingleAttribute = SetAttributeSingle,
        Set_Attribute_Single = SetAttributeSingle,
        ServiceCodeSetAttributeSingle = SetAttributeSingle,
        SetAttribute = SetAttributeSingle,
        READ_CMD = Read,
        WRITE_CMD = Write,
    }

    /// <summary>
    /// Further DPI service codes, used cast to DpiService.
    /// </summary>
    public enum DpiServiceEx : byte
    {
        SetMultipleAttributesSingle = 0x5B,
    }

    /// <summary>
    /// The kinds of DPI path segment that DpiMessage.GetDpiPathSegment encodes.
    /// </summary>
    public enum PathSegmentType
    {
        Dpi,
        Network,
        SI,

        // Other names callers use: a port on the DPI bus, a network (subnet) address.
        Port = Dpi,
        PortNumber = Dpi,
        LocalPort = Dpi,
        LogicalPort = Dpi,
        BusNumber = Dpi,
        SimpleDataAlphanumeric = Dpi,
        SubnetAddress = Network,
    }
}
