/*
 * Wraps the DPI base translator's response interpretation for DSI. The base method parses the
 * response first. When it fails with a DPI error code outside a fixed list, SetConnectionError is
 * called with the translator's Connection, and the same response is then returned. Because the
 * method is declared with new rather than override, only calls made through a
 * DsiCommTranslator-typed reference or from derived classes reach this version.
 */
using System.Diagnostics.CodeAnalysis;
using BRIROTO.BasicObjects;
using BRIROTO.Comm;
using BRIROTO.Comm.Message;
using BRIROTO.DataModel.Storage;
using BRIROTO.DataModel.UseComm;
using BRIROTO.StdDrive.DPI;

namespace BRIROTO.StdDrive.DSI
{
    /// <summary>
    /// Provides DSI translation of ModuleDataTranslator data objects.
    /// </summary>
    public abstract class DsiCommTranslator : DpiCommTranslator
    {
        /// <summary>
        /// Constructor if no MelviZaConnection is required.
        /// </summary>
        protected DsiCommTranslator() : base() { }
        /// <summary>
        /// Interprets a base DPI message.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        protected new ResponseMessage<TData> InterpretBaseDpi<TData>(OnlineResponseMessage response,
            object userToken, int expectedDataSize, ref int startIndex)
        {
            // startIndex is passed by ref, so whatever position the base method leaves in it
            // reaches the caller unchanged.
            ResponseMessage<TData> responseMessage = base.InterpretBaseDpi<TData>(response, userToken,
                                                                      expectedDataSize, ref startIndex);
            
            // Only failures carrying a DpiResultInfo are examined; successes and failures with any
            // other ResultInfo type skip the switch.
            if (!responseMessage.ResultInfo.IsSuccess &&
                responseMessage.ResultInfo is DpiResultInfo)
            {
                DpiResultInfo info = responseMessage.ResultInfo as DpiResultInfo;
                
                switch (info.ErrorCode)
                {
                    // These listed codes count as ordinary errors: the failed response is returned
                    // without touching the connection.
                    case DpiError.InvalidCommand:
                    case DpiError.InvalidNumberOfElementsOrStringLength:
                    case DpiError.NonARetryableErrorRaisedByHost:
                    case DpiError.DpiControlWrongDirectionToChangeState:
                    case DpiError.DpiControlRequiredToChangeState:
                    case DpiError.InvalidPointOfEntryForCommand:
                    case DpiError.MaximumConnectionsExceeded:
                    case DpiError.IncompatibleConfigurationData:
                    case DpiError.NotConnectedToLowerLayer:
                    case DpiError.OperationFailedDueToLowerLayer:
                    case DpiError.PointOfEntryNotConnectedAtLowerLayer:
                    case DpiError.NewConfigurationInitiatedBeforePreviousCompleted:
                        //Normal error.
                        break;
                    // Any other error code passes Connection to SetConnectionError, but the failed
                    // response itself is still returned as is.
                    default:
                        //Unknown state.
                        SetConnectionError(Connection);
                        break;
                }
            }
            
            return responseMessage;
        }
    }
}
