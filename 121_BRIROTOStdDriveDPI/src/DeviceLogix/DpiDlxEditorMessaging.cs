/*
 * Carries CIP requests from the DeviceLogix editor to the drive and returns the replies.
 * TransmitMessage and TransmitMessageNoAbort copy the editor's unmanaged request bytes, build a
 * class, instance and optional attribute request path, and send the message through the
 * DpiCipAccess given to Initialize, with the editor's message ID as the user token.
 * TransmitCallbackHandler turns each reply, or a send failure, into a MessageResponseData through
 * GenerateMessageResponse and passes it to the owner's m_DlxAccess. The UserCanceled flag, set
 * from the progress dialog, makes the next TransmitMessage abort instead of sending.
 */
using System;
using System.Linq;
using BRIROTO.DeviceLogix;
using BRIROTO.BasicObjects;
using ElnoVan;
using log4net;
using BRIROTO.StdDrive.DPI.CipAccess;
using System.Runtime.InteropServices;
using System.Globalization;


namespace BRIROTO.StdDrive.DPI.DeviceLogix
{
    public class DpiDlxEditorMessaging : IExmCipComms
    {
        /// <summary>
        /// Set by DpiDlxProgress.Step when the user cancels the progress task; the next
        /// TransmitMessage call consumes it.
        /// </summary>
        internal bool UserCanceled { get; set; }
        DpiDeviceLogix m_owner;
        DpiCipAccess m_cipAccess;

        static ILog logger = LogManager.GetLogger(typeof(DpiDlxEditorMessaging));

        public DpiDlxEditorMessaging(DpiDeviceLogix owner)
        {
            m_owner = owner;
            UserCanceled = false;
        }

        /// <summary>
        /// Must run before any transmit call, since both transmit methods send through m_cipAccess;
        /// the cast requires the concrete DpiCipAccess type.
        /// </summary>
        public void Initialize(IDpiCipAccess cipAccess)
        {
            m_cipAccess = (DpiCipAccess) cipAccess;
        }

        /// <summary>
        /// Error reports from the editor are accepted and dropped.
        /// </summary>
        public HResult ReportError(string message, string errorCode, uint severity, string helpFile, string topic, string url)
        {
            return HResult.S_OK;
        }

        public HResult TransmitMessage(
                        IntPtr msgId,
                        byte svcCode,
                        uint uClass,
                        uint uInstance,
                        int attributeIndluded,
                        uint uAttribute,
                        ushort reqDataLen,
                        IntPtr reqData,
                        ushort maxNumRespDataBytes)
        {
            // A pending cancel rejects exactly one request with E_ABORT and resets the flag, so
            // later requests are sent again.
            if (UserCanceled)
            {
                UserCanceled = false;
                return HResult.E_ABORT;
            }

            // msgId points at a 32-bit ID supplied by the editor. It is read once here and travels
            // as the user token, so the callback can label the reply with it.
            uint msgLocalId = (uint)Marshal.ReadInt32(msgId);

            byte[] msgBytes = new byte[reqDataLen];
            Marshal.Copy(reqData, msgBytes, 0, reqDataLen);

            // An attributeIndluded value of zero means no attribute segment is added to the path.
            CipAccessCipMessage msg = CreateCipMessageStruct(
                                                    svcCode,
                                                    uClass,
                                                    uInstance,
                                                    (attributeIndluded == 0) ? true : false,
                                                    uAttribute,
                                                    msgBytes);
            // The hex dump is built only when debug logging is on, because it concatenates a new
            // string for every byte.
            if (logger.IsDebugEnabled)
            {
                string msgData = "Editor called TransmitMessage.  MsgId: {0}\r\nMessage Data: {1}\r\n";
                byte[] tmp = msg.ToArray();
                string val = string.Empty;
                foreach (byte b in tmp)
                {
                    val += (" 0x" + b.ToString("X2", CultureInfo.InvariantCulture));
                }
                logger.Debug(string.Format(msgData, msgLocalId, val));
            }

            // The result is delivered to TransmitCallbackHandler rather than returned, so S_OK
            // here reports only that the request was handed on.
            m_cipAccess.SendCipMessage(
                                    msg,
                                    MessagePriority.ScheduledAccess,
                                    msgLocalId,
                                    TransmitCallbackHandler);

            return HResult.S_OK;
        }

        private void TransmitCallbackHandler(ResponseMessage<byte[]> resp)
        {
            // UserToken holds the message ID passed to SendCipMessage, which ties this reply back
            // to the editor's request.
            uint msgLocalId = (uint)resp.UserToken;
            MessageResponseData msgResp;
            if (!resp.ResultInfo.IsSuccess)
            {
                if (logger.IsErrorEnabled)
                {
                    logger.Error(resp.ResultInfo);
                }
                // A failed send still answers the editor: status 11, both extended error codes set
                // to 1, the failure text, and no data.
                msgResp = new MessageResponseData(
                                            msgLocalId,
                                            11,
                                            0,
                                            new byte[0],
                                            1,
                                            1,
                                            resp.ResultInfo.ErrorMessage.Message);

                m_owner.m_DlxAccess.SetMessageResponse(msgResp);
                return;
            }

            // An empty response is only logged here; GenerateMessageResponse turns it into a reply
            // with no data.
            int len = resp.ResponseData.Length;
            if ((len == 0) && (logger.IsErrorEnabled))
            {
                logger.Error("TransmitCallbackHandler - Response returned no data");
            }

            if (logger.IsDebugEnabled)
            {
                string msgData = "TransmitCallbackHandler - MsgId: {0}\r\nFull Response Data: {1}\r\n";
                string val = string.Empty;
                foreach (byte b in resp.ResponseData)
                {
                    val += (" 0x" + b.ToString("X2", CultureInfo.InvariantCulture));
                }
                logger.Debug(string.Format(msgData, msgLocalId, val));
            }

            msgResp = GenerateMessageResponse(msgLocalId, resp.ResponseData);
            // A non-zero status is logged for debugging, but the response is delivered in the same
            // way as a success.
            if (msgResp.Status != 0)
            {
                if (logger.IsDebugEnabled)
                {
                    logger.Debug(string.Format("TransmitCallbackHandler - Cip Error Returned\r\n  Status: {0}\r\n CIP General Error: {1:X}\r\n  CIP Addition Error: {2:X}",
                            msgResp.ErrString, msgResp.CipGenErrCode, msgResp.CipAddErrCode));
                }
            }

            m_owner.m_DlxAccess.SetMessageResponse(msgResp);
        }

        /// <summary>
        /// Decodes a raw reply whose first byte is a status. 0x01 maps to status 0, 0x80 to 12,
        /// 0x81 to 12 with the next two bytes as the general and additional error codes, and any
        /// other first byte to 0. Those leading bytes are stripped and the rest becomes the
        /// response data. For example, 0x81 0x08 0x02 0xAA yields status 12, codes 0x08 and 0x02,
        /// and data 0xAA with length 1.
        /// </summary>
        public static MessageResponseData GenerateMessageResponse(uint messageId, byte[] responseData)
        {
            int respDataLen = responseData.Length;
            // An empty reply yields status 0, no data and both error codes set to 0xFFFF.
            if (respDataLen == 0)
            {
                if (logger.IsErrorEnabled)
                {
                    logger.Error("GenerateMessageResponse - Message response contains no data.");
                }
                return new MessageResponseData(
                                            messageId,
                                            0,
                                            0,
                                            new byte[0],
                                            0xFFFF,
                                            0xFFFF,
                                            string.Empty);
            }

            uint status = responseData[0];

            ushort addGenErrCode = 0xFFFF;
            ushort addCipErrCode = 0xFFFF;
            string errString = string.Empty;
            byte numBytes = 1;
            byte[] respData;

            switch (status)
            {
                // status is Success
                case 0x01:
                    status = 0;
                    break;

                // status is general error
                case 0x80:
                    if (logger.IsDebugEnabled)
                    {
                        logger.Debug("GenerateMessageResponse - Error 0x80 Happened Here.");
                    }
                    status = 12;
                    errString = "Error 0x80";
                    break;
                // status is extend error
                case 0x81:
                    if (logger.IsDebugEnabled)
                    {
                        logger.Debug("GenerateMessageResponse - Error 0x81 Happened Here.");
                    }
                    // The extended case needs the status byte plus two code bytes; a shorter reply
                    // gets the same result as an empty one.
                    if (respDataLen < 3)
                    {
                        if (logger.IsErrorEnabled)
                        {
                            logger.Error("GenerateMessageResponse - Unexpected data size for 0x81 error case");
                        }
                        return new MessageResponseData(
                                                    messageId,
                                                    0,
                                                    0,
                                                    new byte[0],
                                                    0xFFFF,
                                                    0xFFFF,
                                                    string.Empty);

                    }

                    status = 12;
                    addGenErrCode = responseData[1];
                    addCipErrCode = responseData[2];
                    errString = "Error 0x81";
                    numBytes += 2; // Error case, 2 extra bytes returned
                    break;
                // undefined
                default:
                    status = 0;
                    break;
            }

            // For example, a lone 0x01 reply has nothing after its status byte, so it gives status
            // 0 with length 0.
            if (numBytes >= respDataLen)
            {
                // data giver is messed up, must be corrupt - return empty data to editor
                respData = new byte[0];
                respDataLen = 0;
            }
            else
            {
                // For example, 0x01 0x10 0x20 has numBytes 1, so the two data bytes 0x10 and 0x20
                // are copied.
                respDataLen -= numBytes;
                respData = new byte[respDataLen];
                Array.Copy(responseData, numBytes, respData, 0, respDataLen);
            }

            // The length is cast to a byte, so only its low eight bits are passed on, while
            // respData keeps every byte.
            return new MessageResponseData(
                                        messageId,
                                        status,
                                        (byte)respDataLen,
                                        respData,
                                        addGenErrCode,
                                        addCipErrCode,
                                        errString);
        }

        /// <summary>
        /// Builds the request path as four-byte segments, each made of a segment type byte, a zero
        /// pad byte and a 16-bit number written low byte first. The segments are class (0x21),
        /// instance (0x25) and, unless ignoreAttribute is set, attribute (0x31). CipRequestPathSize
        /// counts 16-bit words, so 4 words cover 8 bytes and 6 words cover 12.
        /// </summary>
        private CipAccessCipMessage CreateCipMessageStruct(byte svcCode,
                                                    uint uClass,
                                                    uint uInstance,
                                                    bool ignoreAttribute,
                                                    uint uAttribute,
                                                    byte[] msgBytes)
        {
            CipAccessCipMessage cipMessage = new CipAccessCipMessage();
            cipMessage.CipService = svcCode;
            byte[] reqPath;
            if (ignoreAttribute)
            {
                cipMessage.CipRequestPathSize = 4;
                reqPath = new byte[8];
            }
            else
            {
                cipMessage.CipRequestPathSize = 6;
                reqPath = new byte[12];
            }

            // Class, instance and attribute numbers are cut to 16 bits; class 0x0385, for example,
            // is written as 0x85 then 0x03.
            ushort classNum = (ushort)uClass;
            ushort instanceNum = (ushort)uInstance;

            reqPath[0] = 0x21;
            reqPath[1] = 0x00;
            reqPath[2] = (byte)(classNum % 256);
            reqPath[3] = (byte)(classNum / 256);
            reqPath[4] = 0x25;
            reqPath[5] = 0x00;
            reqPath[6] = (byte)(instanceNum % 256);
            reqPath[7] = (byte)(instanceNum / 256);

            if (!ignoreAttribute)
            {
                ushort attribNum = (ushort)uAttribute;
                reqPath[8] = 0x31;
                reqPath[9] = 0x00;
                reqPath[10] = (byte)(attribNum % 256);
                reqPath[11] = (byte)(attribNum / 256);
            }
            cipMessage.CipRequestPath = reqPath;
            cipMessage.CipServiceData = msgBytes;

            return cipMessage;
        }

        /// <summary>
        /// Works like TransmitMessage, except that it neither checks nor clears UserCanceled, so a
        /// pending cancel cannot stop this request.
        /// </summary>
        public HResult TransmitMessageNoAbort(
                                IntPtr msgId,
                                byte svcCode,
                                uint uClass,
                                uint uInstance,
                                int attributeIndluded,
                                uint uAttribute,
                                ushort reqDataLen,
                                IntPtr reqData,
                                ushort maxNumRespDataBytes)
        {
            uint msgLocalId = (uint)Marshal.ReadInt32(msgId);

            byte[] msgBytes = new byte[reqDataLen];
            Marshal.Copy(reqData, msgBytes, 0, reqDataLen);

            CipAccessCipMessage msg = CreateCipMessageStruct(
                                                    svcCode,
                                                    uClass,
                                                    uInstance,
                                                    (attributeIndluded == 0) ? true : false,
                                                    uAttribute,
                                                    msgBytes);
            if (logger.IsDebugEnabled)
            {
                string msgData = "Editor called TransmitMessageNoAbort.  MsgId: {0}\r\nMessage Data: {1}\r\n";
                byte[] tmp = msg.ToArray();
                string val = string.Empty;
                foreach (byte b in tmp)
                {
                    val += (" 0x" + b.ToString("X2", CultureInfo.InvariantCulture));
                }
                logger.Debug(string.Format(msgData, msgLocalId, val));
            }

            m_cipAccess.SendCipMessage(
                                    msg,
                                    MessagePriority.ScheduledAccess,
                                    msgLocalId,
                                    TransmitCallbackHandler);
            return HResult.S_OK;
        }
    }
}
