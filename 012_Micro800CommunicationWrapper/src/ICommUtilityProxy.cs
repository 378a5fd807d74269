/*
 * Abstraction over the messaging utility that DNETCommunicationWrapper uses to open and close a
 * connection and to read single attributes over unconnected messages.
 */
using BRIROTO.BasicObjects;
using BRIROTO.Comm;

namespace Micro800CommunicationWrapper
{
    public interface ICommUtilityProxy
    {
        bool OpenConnection(string path);
        void CloseConnection();
        CommConnection CurrentCommConnection { get; }
        OnlineResponseMessage GetUcmmSingleAttribute(CommConnection commConnection, uint classCode, uint instanceID, uint attributeID);
    }
}
