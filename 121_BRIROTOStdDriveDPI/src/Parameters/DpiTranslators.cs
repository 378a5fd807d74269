namespace BRIROTO.StdDrive.DPI.Parameters
{
    using System.Collections.Generic;
    using BRIROTO.BasicObjects;
    using BRIROTO.StdDrive.DPI.BasicParameters;

    /// <summary>
    /// The common interface of one class of translators for all Dpi objects of the
    /// class type (static) hierachy levels (module, parameter, fault, ...)
    /// </summary>
    public interface IDpiParameterTranslator : IDpiBasicParameterTranslator
    {
        /// <summary> Read number only</summary>
        ResponseMessage<ushort> ReadNumberInstances(byte portNumber, bool virtualPort);

        /// <summary> Read password value, modifies OWP </summary>
        void ReadWriteProtectPassword(byte portNumber, bool virtualPort, 
                                      object userToken, MessagePriority priority, 
                                      Response<ushort> clientCallback);
        /// <summary> Write password value, modifies OWP </summary>
        void WriteWriteProtectPassword(byte portNumber, bool virtualPort, ushort data,
                                      object userToken, MessagePriority priority, 
                                      Response<ushort> clientCallback);

        /// <summary> Write nvs operations. </summary>
        void WriteNVSCommand(byte portNumber, bool virtualPort, NVSWriteCommand cmd, 
                                      object userToken, MessagePriority priority, 
                                      Response<NVSWriteCommand> callback);

        /// <summary> Read Nvs CRC checksum</summary>
        void ReadNVSParameterChecksum(byte portNumber, bool virtualPort,
                                    object userToken, MessagePriority priority,
                                    Response<ushort> callback);
        /// <summary> Read Nvs CRC checksum</summary>
        void ReadNVSLinkChecksum(byte portNumber, bool virtualPort,
                                 object userToken, MessagePriority priority,
                                 Response<ushort> callback);

        /// <summary> Read the last occured/noted processing error (parameter file load error?)</summary>
        void ReadFirstParProcessingError(byte portNumber, bool virtualPort, object userToken,
                                 MessagePriority priority, Response<ushort> callback);

        /// <summary> Write link operation, reset to default links</summary>
        void WriteLinkCommand(byte portNumber, bool virtualPort, LinkCommand cmd,
                              object userToken, MessagePriority priority, 
                              Response<LinkCommand> callback);

        /// <summary> Read the maximum value for the write protect password</summary>
        ResponseMessage<ushort> ReadMaximumPasswordValue(byte portNumber, bool virtualPort);

        #region DPI Links

        /// <summary> Total number of SI links</summary>
        ResponseMessage<ushort> ReadNumberSIDatalinks(byte portNumber, bool virtualPort);

        /// <summary> Read all link numbers available for outputs</summary>
        /// <remarks>read one time (active embedded/network) or once only
        /// because it does not change after firmware revision change</remarks>
        void ReadDatalinksFromNet(byte portNumber, bool virtualPort, ushort numberDatalinks,
                                  object userToken, MessagePriority priority, 
                                  Response<List<ushort>> callback);
        /// <summary> Read all link numbers available for inputs</summary>
        /// <remarks>read one time (active embedded/network) or once only
        /// because it does not change after firmware revision change</remarks>
        void ReadDatalinksToNet(byte portNumber, bool virtualPort, ushort numberDatalinks,
                                object userToken, MessagePriority priority, 
                                Response<List<ushort>> callback);

        #endregion

        /// <summary> Read text for Parameter value zero </summary>
        ResponseMessage<string> ReadDisabledText(byte portNumber, bool virtualPort);

        #region Offline Read

        /// <summary> Read all long text informations for a parameter </summary>
        ResponseMessage<DpiOfflineFull> ReadOfflineReadFull(byte portNumber, bool virtualPort, ushort instance);

        /// <summary> Read "all" informations for all parameters in one class</summary>
        /// <param name="progressTask">Optional: For the DpiOfflineFull</param>
        ResponseMessage<List<DpiOfflineFull>> ReadAllOfflineFullWExtDesc
                (byte portNumber, bool virtualPort, ushort numberOfParameter,  ProgressTask progressTask);
        #endregion

        #region Online Read

        /// <summary> Online read for all non-long-text parts of one paramter</summary>
        void ReadOnlineReadFull(byte portNumber, bool virtualPort, ushort instance,
                                  object userToken, MessagePriority priority, 
                                  Response<DpiOnlineFull> callback);
        /// <summary> Online read for all non-long text parts of a list of parameters </summary>
        ResponseMessage<List<DpiOnlineFull>> ReadOnlineReadFull(byte portNumber, bool virtualPort, List<ushort> parameters,
                                  MessagePriority priority, ProgressTask progressTask);

        /// <summary>
        /// Read a list of link values. 
        /// </summary>
        /// <param name="parsToRead">The parameters whose links are read.</param>
        ResponseMessage<List<ushort>> ReadLinks(byte portNumber, bool virtualPort, 
                                          List<ushort> parsToRead, ProgressTask progressTask,
                                          MessagePriority priority);

        /// <summary> Read one commonly one value for one parameter. </summary>
        /// <remarks>When called too often, the Read Link Time Sensitive Attribute is valid.</remarks>
        ResponseMessage<ushort> ReadLink(byte portNumber, bool virtualPort, ushort instance,
                                         MessagePriority priority);
        /// <summary> Read one commonly one value for one parameter. </summary>
        /// <remarks>When called too often, the Read Link Time Sensitive Attribute is valid.</remarks>
        void ReadLink(byte portNumber, bool virtualPort, ushort instance,
            object userToken, MessagePriority priority, Response<ushort> callback);
        /// <summary> Write one commonly one link value for one parameter.</summary>
        void WriteLink(byte portNumber, bool virtualPort, ushort instance, ushort value, 
            object userToken, MessagePriority priority, Response<ushort> callback);

        /// <summary>Return the default link for a parameter instance (param text download is important)</summary>
        ResponseMessage<LinkDefault> ReadDpiLinkDefault(byte portNumber, bool virtualPort, ushort instance);
        #endregion

        #region International Texts

        /// <summary> Read parameter name and unit in installation language of FBE</summary>
        ResponseMessage<InternationalParmText> ReadOfflineInternationalParmText(byte portNumber, bool virtualPort, ushort instance);

        /// <summary> Translate online read full </summary>
        void ReadIntnlOnlineReadFull(byte portNumber, bool virtualPort, ushort instance,
                                  object userToken, MessagePriority priority, 
                                  Response<DpiOnlineFull> callback);

        /// <summary> Translate online read full </summary>
        ResponseMessage<List<DpiOnlineFull>> ReadIntnlOnlineReadFull(byte portNumber, bool virtualPort, List<ushort> parameters,
                                  MessagePriority priority, ProgressTask progressTask);
        
        /// <summary> Translate complete offline read </summary>
        ResponseMessage<List<DpiOfflineFull>> ReadAllIntnlOfflineReadFull
                    (byte portNumber, bool virtualPort, ushort numberOfParameter, ProgressTask progressTask);
        #endregion

        /// <summary> Return the Bit Mask for the given instance </summary>
        ResponseMessage<uint> ReadBitEnumMask(byte portNumber, bool virtualPort, ushort instance);        

        #region NEW Long Text Reads
            /// <summary> Read the zero (disabled) text for one instance</summary>
            ResponseMessage<string> ReadZeroText(byte portNumber, bool virtualPort, ushort instance);
            /// <summary>Read the key-value pairs for enums</summary>
            ResponseMessage<List<KeyValuePair<byte, string>>> ReadEnumText(byte portNumber, bool virtualPort,
                ushort parameter, byte minimumValue, byte maximumValue, ProgressTask progressTask);
            /// <summary>Read the key-value pairs for enums (international language)</summary>
            ResponseMessage<List<KeyValuePair<byte, string>>> ReadIntnlEnumText(byte portNumber, bool virtualPort,
                ushort parameter, byte minimumValue, byte maximumValue, ProgressTask progressTask);

            /// <summary> Read the whole IndirectList in one Read immediately.
            /// </summary>
            ResponseMessage<List<ushort>> ReadIndirectList(byte portNumber, bool virtualPort, ushort instance, 
                ProgressTask progressTask);
        #endregion
    }
}
