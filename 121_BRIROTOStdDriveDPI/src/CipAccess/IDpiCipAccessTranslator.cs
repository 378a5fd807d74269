/*
 * Translator for CIP messaging over a port, addressed by port number and virtual-port flag. Most
 * operations come in a blocking form that returns a ResponseMessage and a form that takes a user
 * token and a Response callback. WriteFullCipMessage has only the blocking form, and
 * SetFragmentSizeForMessaging takes no port at all.
 */
using BRIROTO.BasicObjects;

namespace BRIROTO.StdDrive.DPI.CipAccess
{
    public interface IDpiCipAccessTranslator
    {
        void SetFragmentSizeForMessaging(ushort size);

        ResponseMessage<ushort> ReadMaximumInstanceNumber(byte portNumber, bool virtualPort, MessagePriority priority);
        void ReadMaximumInstanceNumber(byte portNumber, bool virtualPort, object userToken, MessagePriority priority, Response<ushort> clientCallback);

        ResponseMessage<ushort> ReadMessageFragmentSize(byte portNumber, bool virtualPort, ushort instance, MessagePriority priority);
        void ReadMessageFragmentSize(byte portNumber, bool virtualPort, ushort instance, object userToken, MessagePriority priority, Response<ushort> clientCallback);

        ResponseMessage<CipAccessResponseMessageData> WriteMessageData(byte portNumber, bool virtualPort, ushort connectedPort, CipAccessSendMessageData data, MessagePriority priority);
        void WriteMessageData(byte portNumber, bool virtualPort, ushort connectedPort, CipAccessSendMessageData data, object userToken, MessagePriority priority, Response<CipAccessResponseMessageData> clientCallback);

        /// <summary>
        /// Only operation that takes both a connected port and a maximum fragment size; it returns
        /// the response as raw bytes.
        /// </summary>
        ResponseMessage<byte[]> WriteFullCipMessage(byte portNumber, bool virtualPort, ushort connectedPort, ushort maxFragmentSize, CipAccessCipMessage data, MessagePriority priority);

        /// <summary>
        /// Response data is read one fragment at a time, chosen by fragment number.
        /// </summary>
        ResponseMessage<CipAccessResponseMessageData> ReadResponseMessageData(byte portNumber, bool virtualPort, ushort connectedPort, ushort fragmentNumber, MessagePriority priority);
        void ReadResponseMessageData(byte portNumber, bool virtualPort, ushort connectedPort, ushort fragmentNumber, object userToken, MessagePriority priority, Response<CipAccessResponseMessageData> clientCallback);
    }
}
