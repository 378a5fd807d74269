namespace BRIROTO.StdDrive.DPI.Password
{
    using BRIROTO.BasicObjects;

    /// <summary> Dpi password module translator (Read only)</summary>
    public interface IDpiPasswordTranslator
    {
        /// <summary> Read only count for instance data</summary>
        ResponseMessage<ushort> ReadInstanceCount(byte portNumber, bool virtualPort);
        /// <summary> Read access type for Gui</summary>
        ResponseMessage<byte> ReadAccessType(byte portNumber, bool virtualPort);
        /// <summary> Read a raw value from device. </summary>
        void ReadPasswordValue(byte portNumber, bool virtualPort, ushort instance,
                                  object userToken, MessagePriority priority, 
                                  Response<ushort> clientCallback);
        /// <summary> Write raw values to a device. </summary>
        void WritePasswordValue(byte portNumber, bool virtualPort, ushort instance, ushort data, 
                                  object userToken, MessagePriority priority, 
                                  Response<ushort> clientCallback);

        /// <summary> Read offline informations offline to a instance. </summary>
        ResponseMessage<string> ReadAccessLevelText(byte portNumber, bool virtualPort, ushort instance);
        /// <summary> Read privilege of an instance (password level). </summary>
        ResponseMessage<DpiPasswordPrivileges> ReadPrivileges(byte portNumber, bool virtualPort, ushort instance);
        /// <summary> Read international text. </summary>
        ResponseMessage<string> ReadIntnlLevelText(byte portNumber, bool virtualPort, ushort instance);
    }
}
