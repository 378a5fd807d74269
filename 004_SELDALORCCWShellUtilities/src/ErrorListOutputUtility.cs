using TorvaZa.ConnectedComponentsWorkbench.CCWSingletons;
using TorvaZa.ConnectedComponentsWorkbench.CCWUtilities;
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;

namespace SELDALOR.CCWShellUtilities
{
    /// <summary>
    /// Routes an output message into the error list through the error task service held by the
    /// bridge manager.
    /// </summary>
    public static class ErrorListOutputUtility
    {
        public static void Show(OutputMessage outputmessage)
        {
            var bridgeManagerServer = GetBridgeManager();

            // Without a bridge manager there is no way to reach the error list, so the message is
            // dropped silently.
            if (bridgeManagerServer == null) return;

            var errorTaskService = bridgeManagerServer.GetValue(CCWBridgeManagerConstants.ErrorTaskService)
											as IErrorTaskService;

			// The service lookup may fail or return another type; in that case nothing is added.
			if (errorTaskService != null)
			{
				//create new error
				var ccwError = new CCWBuildError();

				// message and error type
				ccwError.Type = GetMessageType(outputmessage.GetMessageType());
				ccwError.Description = outputmessage.GetMessage();

				errorTaskService.AddErrorTask(ccwError);
			}
        }

        /// <summary>
        /// Get the bridge manager
        /// </summary>
        /// <returns> bridge singleton</returns>
        private static ICCWBridgeManagerServer GetBridgeManager()
        {
            var manager = CCWSingleton.Instance.GetCCWBridgeManagerServer();
            return manager;
        }

        /// <summary>
        /// Convert CCW message type to CCW build error type.
        /// </summary>
        /// <param name="Type"> MSG Type</param>
        /// <returns>CCW build error type</returns>
        private static CCWBuildErrorType GetMessageType(MessageType Type)
        {
            // Only errors and warnings keep their severity; every other message type, including
            // verbose, is listed as a plain message.
            switch (Type)
            {
                case MessageType.Error:
                    return CCWBuildErrorType.Error;
                case MessageType.Warning:
                    return CCWBuildErrorType.Warning;
                default:
                    return CCWBuildErrorType.Message;
            }
        }
    }
}
