/*
 * Adapts CCWCommsUtility to ICommUtilityProxy for unconnected (UCMM) messaging only, with the
 * message type fixed when the proxy is constructed. OpenConnection and CloseConnection throw when
 * that type is ConnectedMessage. Attribute reads take the connection as an argument and pass it to
 * the static CommsUcmmIXLObjectMessaging helper without checking the type.
 */
using System;
using BRIROTO.Comm;
using SELDALOR.CommsUtility;
using BRIROTO.BasicObjects;

namespace Micro800CommunicationWrapper
{
    public class CommUtilityProxy : ICommUtilityProxy
    {
        private CommunicationMetadata.CommunicationMessageType messageType;
        private CCWCommsUtility commUtility;

        public CommConnection CurrentCommConnection { get; private set; }

        public CommUtilityProxy(CommunicationMetadata.CommunicationMessageType messageType)
        {
            this.messageType = messageType;
            commUtility = new CCWCommsUtility();
        }

        public bool OpenConnection(string path)
        {
            if (messageType == CommunicationMetadata.CommunicationMessageType.ConnectedMessage)
            {
                throw new Exception("Connected message is not supported in current case.");
            }

            CurrentCommConnection = commUtility.OpenUcmmconnection(path);
            // A null connection from the utility is reported as false, but it is still stored,
            // replacing any earlier CurrentCommConnection.
            return CurrentCommConnection != null;
        }

        public void CloseConnection()
        {
            if (messageType == CommunicationMetadata.CommunicationMessageType.ConnectedMessage)
            {
                throw new Exception("Connected message is not supported in current case.");
            }

            commUtility.CloseUcmmconnection();
        }


        public OnlineResponseMessage GetUcmmSingleAttribute(CommConnection commConnection, uint classCode, uint instanceID, uint attributeID)
        {
            return CommsUcmmIXLObjectMessaging.GetUcmmSingleAttribute(commConnection, classCode, instanceID, attributeID);
        }
    }
}
