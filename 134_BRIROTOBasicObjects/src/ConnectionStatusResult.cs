/*
 * A result that carries a ConnectionStatus together with its status text.
 */
namespace BRIROTO.BasicObjects
{
    public class ConnectionStatusResult : ResultInfo
    {
        /// <summary>
        /// Only ClosedSuccessfully and ClosedManually count as success; any other status is a
        /// failure.
        /// </summary>
        public ConnectionStatusResult(ConnectionStatus status, string statusText)
            : base(status == ConnectionStatus.ClosedSuccessfully || status == ConnectionStatus.ClosedManually)
        {
            ConnectionStatus = status;
            // The text goes into the lazily created ErrorMessage even when the result is a
            // success.
            ErrorMessage.Message = statusText;
        }

        /// <summary>
        /// Always records ClosedManually; the flag decides only whether that close succeeded.
        /// </summary>
        public ConnectionStatusResult(bool manualCloseSuccessful, string statusText)
            : base(manualCloseSuccessful)
        {
            ConnectionStatus = ConnectionStatus.ClosedManually;
            ErrorMessage.Message = statusText;
        }

        public ConnectionStatus ConnectionStatus { get; private set; }
    }
}
