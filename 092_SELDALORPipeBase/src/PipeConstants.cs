/*
 * Shared constants for CIP connections and pipe timing, used by the transactions in this
 * namespace.
 */
using System.Runtime.Serialization.Formatters.Binary;

using BRIROTO.Comm;
using BRIROTO.BasicObjects;
using BRIROTO.Comm.Message;
using TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationServiceInterface;
using SELDALOR.Logger;

namespace SELDALOR.PipeBase
{
    public class PipeConstants
    {
        public const uint CIP_CONNECTION_MAX_PACKET_SIZE = 502;
        
        public const uint CIP_CONNECTION_RPI_DEFAULT_VALUE = 7500;
        public const uint CIP_CONNECTION_TIMEOUT_DEFAULT_VALUE = 20000;
   
        public const uint CIP_MESSAGEROUTER_CLASS = 2;
        public const uint CIP_MESSAGEROUTER_INSTANCE = 1;

        public const uint ConnUserToken = 0x00123123;
        /// <summary>
        /// ReplyUserToken is passed as the user token with every CIPMessageTransaction send.
        /// </summary>
        public const uint ReplyUserToken = 0x00321321;

        /// <summary>
        /// CIPMessageTransaction.Execute waits this long for the driver callback before recording
        /// ERR_COMMSNORESPONSE.
        /// </summary>
        public const int SERVER_SENDMESSAGE_TIMEOUT = 60000;    // 1 minute
        public const int CLIENT_CONNECT_TO_PIPE_TIMEOUT = 120000; // 2 minutes
        public const int SERVER_WAIT_FOR_READY_EVENT = 10000; // 10 seconds

        /// <summary>
        /// AddErrorObject writes this into GeneralStatus for every recorded error, so Succeeded
        /// fails on the status alone.
        /// </summary>
        public static byte UnspecifiedCommError = 0xFF;
    }
}
