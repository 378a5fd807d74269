/*
 * A response that reports a connection status, with no user token and with ResultInfo retyped as
 * ConnectionStatusResult.
 */
using System;
using System.Diagnostics;

namespace BRIROTO.BasicObjects
{
    [DebuggerStepThrough]
    public class ConnectionStatusMessage : ResponseMessage
    {
        public ConnectionStatusMessage(ConnectionStatusResult connectionStatus, DateTime receiveTimeStamp)
            : base(null, connectionStatus, receiveTimeStamp)
        {
        }

        public new ConnectionStatusResult ResultInfo
        {
            // as yields null if a different ResultInfo type was assigned through the base
            // property.
            get => base.ResultInfo as ConnectionStatusResult;
            set => base.ResultInfo = value;
        }
    }
}
