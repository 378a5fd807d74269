/*
 * Exposes the separate steps of CIP access on a port: reading the maximum instance number and the
 * message fragment size, writing message data, and reading response data by fragment number. Each
 * step is offered as a blocking call that returns a ResponseMessage. All but WriteFullCipMessage
 * also come in a callback form that takes a user token and a priority.
 */
using BRIROTO.BasicObjects;
using BRIROTO.Comm.Message;

namespace BRIROTO.StdDrive.DSI.CipAccess
{
    // This interface is intended to be internally used only at this time.
    // It allows us to hide some of the inner workings and also convert
    // the asynchronous calls into synchronous calls for those threads that want
    // to wait.

    public interface IDsiCipAccessTranslator
    {

        /// <summary>
        /// Unlike ReadMessageFragmentSize, which asks a port and instance, this takes the size
        /// directly and returns no response.
        /// </summary>
        void SetFragmentSizeForMessaging(ushort size);

        /// <summary>
        /// Blocking form: the maximum instance number comes back as the ushort inside the
        /// ResponseMessage.
        /// </summary>
        ResponseMessage<ushort> ReadMaximumInstanceNumber(byte portNumber,
                                                          MessagePriority priority);

        /// <summary>
        /// In the callback form the token comes before the priority, the reverse of
        /// IDsiCipAccess.SendCipMessage, and the result reaches clientCallback as a
        /// Response&lt;ushort&gt;.
        /// </summary>
        void ReadMaximumInstanceNumber(byte portNumber,
                                          object userToken,
                                          MessagePriority priority,
                                          Response<ushort> clientCallback);

        /// <summary>
        /// The fragment size is read for a given port and instance, not for the port alone.
        /// </summary>
        ResponseMessage<ushort> ReadMessageFragmentSize(byte portNumber,
                                                        ushort instance,
                                                        MessagePriority priority);

        void ReadMessageFragmentSize(byte portNumber,
                                     ushort instance,
                                     object userToken,
                                     MessagePriority priority,
                                     Response<ushort> clientCallback);

        /// <summary>
        /// portNumber is a byte while connectedPort is a ushort; the reply is a
        /// CipAccessResponseMessageData rather than raw bytes.
        /// </summary>
        ResponseMessage<CipAccessResponseMessageData> WriteMessageData(byte portNumber,
                                                                       ushort connectedPort,
                                                                       CipAccessSendMessageData data,
                                                                       MessagePriority priority);

        void WriteMessageData(byte portNumber,
                              ushort connectedPort,
                              CipAccessSendMessageData data,
                              object userToken,
                              MessagePriority priority,
                              Response<CipAccessResponseMessageData> clientCallback);

        /// <summary>
        /// Unlike WriteMessageData, this takes a whole CipMessage plus maxFragmentSize and returns
        /// the reply as raw bytes, and this interface declares no callback form of it.
        /// </summary>
        ResponseMessage<byte[]> WriteFullCipMessage(byte portNumber,
                                                    ushort connectedPort,
                                                    ushort maxFragmentSize,
                                                    CipMessage data,
                                                    MessagePriority priority);

        /// <summary>
        /// Reads reply data for one fragment, chosen by fragmentNumber.
        /// </summary>
        ResponseMessage<CipAccessResponseMessageData> ReadResponseMessageData(byte portNumber,
                                                                              ushort fragmentNumber,
                                                                              MessagePriority priority);

        void ReadResponseMessageData(byte portNumber,
                                     ushort fragmentNumber,
                                     object userToken,
                                     MessagePriority priority,
                                     Response<CipAccessResponseMessageData> clientCallback);

    } 

} // end namespace BRIROTO.StdDrive.DSI.CipAccess
