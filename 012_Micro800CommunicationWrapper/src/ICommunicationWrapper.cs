/*
 * Common calls for a module wrapper: choose the message type, open and close a connection, and
 * fetch attribute values.
 */
namespace Micro800CommunicationWrapper
{
    public interface ICommunicationWrapper
    {
        bool GetAttributesValue();

        void SetMessageType(CommunicationMetadata.CommunicationMessageType messageType);

        bool OpenConnection(string path);

        void CloseConnection();
    }
}
