/*
 * Declares the states a negotiated protocol reports after each message step and a set of error
 * categories for the exchange.
 */
namespace SELDALOR.Micro800.AuthenticationProtocol
{
    public enum ProtocolState
    {
        NoState,
        ReadyToSend,
        ReadyToReceive,

        /// <summary>
        /// Either a message step or a response step can report Completed, and Authenticator then
        /// ends with Stop.
        /// </summary>
        Completed,
        Failed,
        InternalError
    }//ProtocolState

    //-------------------------------------------------------------------------
    public enum ProtocolError
    {
        NoError,
        Disonnected,
        GeneralStatusError,
        ExtendedStatusError,
        UnknownError
    }

}//namespace
