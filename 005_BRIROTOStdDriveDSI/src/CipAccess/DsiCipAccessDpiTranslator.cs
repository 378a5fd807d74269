/*
 * Turns CIP access requests into DPI messages addressed to class 46 on a port, and turns the
 * replies into typed results. Each operation has a blocking form built on SendSynchronous and a
 * callback form built on SendMessage with a handler. Both forms build the request through the same
 * private builder and parse the reply with the same interpret method. WriteFullCipMessage sends a
 * small message as a single write, then collects the reply by reading numbered response fragments
 * until one carries the 0x8000 end flag. A larger message is split up by the nested FragmentSender
 * and sent as one batch. SetFragmentSizeForMessaging must set a nonzero size before the
 * message-data writes and response reads; until then they return an error.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

using BRIROTO.BasicObjects;
using BRIROTO.Comm;
using BRIROTO.Comm.Message;
using BRIROTO.DataModel;
using BRIROTO.DataModel.UseComm;
using BRIROTO.StdDrive.DSI.Properties;
using log4net;

namespace BRIROTO.StdDrive.DSI.CipAccess
{
    internal class DsiCipAccessDpiTranslator : DsiCommTranslator,
                                               IDsiCipAccessTranslator
    {
        #region - Object Addressing -
        private const byte CipAccessClassNumber = 46;
        private const byte MessageFragmentSizeAttribute = 1;
        private const byte MaximumInstanceNumberAttribute = 2;
        /// <summary>
        /// Shares the number 2 with MaximumInstanceNumberAttribute. The two are told apart by
        /// instance: 0 for the class-level attribute, and a connected port for message data.
        /// </summary>
        private const byte MessageDataAttribute = 2;
        private const byte ResponseMessageDataAttribute = 3;
        #endregion

        #region - Construction -
        /// <summary>
        /// A clone starts with m_fragmentSize at 0, so SetFragmentSizeForMessaging must be called
        /// on it again before any message-data write or response read.
        /// </summary>
        protected override Translator CloneWithoutData()
        {
            return new DsiCipAccessDpiTranslator();
        }
        #endregion

        #region - Send Message Fragment Size -
        /// <summary>
        /// Zero means "not set". While it is zero, both forms of WriteMessageData and
        /// ReadResponseMessageData return a "fragment size was not set" error and send nothing.
        /// Here it is only compared against zero; the sizes used for splitting come from the
        /// maxFragmentSize arguments.
        /// </summary>
        private ushort m_fragmentSize = 0;

        private static ILog logger = LogManager.GetLogger(typeof(DsiCipAccessDpiTranslator));

        public void SetFragmentSizeForMessaging(ushort size)
        {
            m_fragmentSize = size;
        }
        #endregion

        #region - Read Maximum Instance Number -
        /// <summary>
        /// Blocks until the reply arrives, then parses it as a UInt16 with no user token.
        /// </summary>
        public ResponseMessage<ushort> ReadMaximumInstanceNumber(byte portNumber, MessagePriority priority)
        {
            OnlineResponseMessage response =
                SendSynchronous(MessageReadMaximumInstanceNumber(portNumber, priority));

            return InterpretUInt16Read(response, null);
        }

        public void ReadMaximumInstanceNumber(byte portNumber,
                                              object userToken,
                                              MessagePriority priority,
                                              Response<ushort> clientCallback)
        {
            // ReadUInt16Handler parses the reply and passes the result, with userToken, to
            // clientCallback.
            SendMessage<ushort>(userToken,
                                null,
                                clientCallback,
                                ReadUInt16Handler,
                                MessageReadMaximumInstanceNumber(portNumber, priority));
        }

        private DpiMessage MessageReadMaximumInstanceNumber(byte portNumber, MessagePriority priority)
        {
            DpiMessage message = new DpiMessage();
            message.ServiceType = DpiService.GetAttributeSingle;

            message.Path = DpiMessage.GetDpiPathSegment(PathSegmentType.Port, true, portNumber);
            message.ClassNumber = CipAccessClassNumber;
            // Instance 0 addresses the class itself in CIP, so this reads a class-wide value
            // rather than a per-port one.
            message.InstanceNumber = 0;
            message.AttributeNumber = MaximumInstanceNumberAttribute;
            message.Priority = priority;

            return message;
        }
        #endregion

        #region - Read Message Fragment Size -
        /// <summary>
        /// Reads the fragment size attribute (1) of one instance and parses the reply as a UInt16,
        /// the same way the maximum instance read does.
        /// </summary>
        public ResponseMessage<ushort> ReadMessageFragmentSize(byte portNumber,
                                                               ushort instance,
                                                               MessagePriority priority)
        {
            OnlineResponseMessage response =
                SendSynchronous(MessageReadMessageFragmentSize(portNumber, instance, priority));

            return InterpretUInt16Read(response, null);
        }

        public void ReadMessageFragmentSize(byte portNumber,
                                            ushort instance,
                                            object userToken,
                                            MessagePriority priority,
                                            Response<ushort> clientCallback)
        {
            SendMessage<ushort>(userToken,
                                null,
                                clientCallback,
                                ReadUInt16Handler,
                                MessageReadMessageFragmentSize(portNumber, instance, priority));
        }

        private DpiMessage MessageReadMessageFragmentSize(byte portNumber,
                                                          ushort instance,
                                                          MessagePriority priority)
        {
            DpiMessage message = new DpiMessage();
            message.ServiceType = DpiService.GetAttributeSingle;

            message.Path = DpiMessage.GetDpiPathSegment(PathSegmentType.Port, true, portNumber);
            message.ClassNumber = CipAccessClassNumber;
            message.InstanceNumber = instance;
            message.AttributeNumber = MessageFragmentSizeAttribute;
            message.Priority = priority;

            return message;
        }
        #endregion

        #region - Read & Write Message with Fragmentation -
        //ResponseMessageData - first two bytes are the fragment id
        public ResponseMessage<CipAccessResponseMessageData> WriteMessageData(byte portNumber,
                                                                              ushort connectedPort,
                                                                              CipAccessSendMessageData data,
                                                                              MessagePriority priority)
        {
            // This check comes before building the message, so an unset size returns an error
            // result without any traffic.
            if (m_fragmentSize == 0)
            {
                return new ResponseMessage<CipAccessResponseMessageData>(new ResultInfo(new ResultInfoErrorText(Resources.UnableToSendMessage, Resources.TheMessageFragmentSizeWasNotSet)));
            }
            
            OnlineResponseMessage response =
                SendSynchronous(MessageWriteMessageData(portNumber, connectedPort, data, priority));

            return InterpretReadResponseMessageData(response, null);
        }

        public void WriteMessageData(byte portNumber,
                                     ushort connectedPort,
                                     CipAccessSendMessageData data,
                                     object userToken,
                                     MessagePriority priority,
                                     Response<CipAccessResponseMessageData> clientCallback)
        {
            if (m_fragmentSize == 0)
            {
                // The error goes to the callback at once, on the calling thread, and no message is
                // sent.
                clientCallback(new ResponseMessage<CipAccessResponseMessageData>(new ResultInfo(new ResultInfoErrorText(Resources.UnableToSendMessage, Resources.TheMessageFragmentSizeWasNotSet))));
                return;
            }
            
            SendMessage<CipAccessResponseMessageData>(userToken,
                                                      null,
                                                      clientCallback,
                                                      ReadResponseMessageDataHandler,
                                                      MessageWriteMessageData(portNumber, connectedPort, data, priority));
        }

        /// <summary>
        /// ServiceData is the 2-byte fragment id followed by the CIP bytes. The id is written in
        /// host byte order by BitConverter, so on a little-endian host id 0x8002 goes out as 0x02
        /// 0x80. For example, 26 CIP bytes give 28 bytes of ServiceData, written with
        /// ReplaceAttributeSingle to attribute 2 of instance connectedPort.
        /// </summary>
        public static DpiMessage MessageWriteMessageData(byte portNumber,
                                                         ushort connectedPort,
                                                         CipAccessSendMessageData data,
                                                         MessagePriority priority)
        {
            List<byte> dataList = new List<byte>();
            dataList.AddRange(BitConverter.GetBytes(data.FragmentId));
            dataList.AddRange(data.CipMessageData);

            DpiMessage message = new DpiMessage();
            message.ServiceType = DpiService.ReplaceAttributeSingle;

            message.Path = DpiMessage.GetDpiPathSegment(PathSegmentType.Port, true, portNumber);
            message.ClassNumber = CipAccessClassNumber;
            message.InstanceNumber = connectedPort;
            message.AttributeNumber = MessageDataAttribute;
            message.ServiceData = dataList.ToArray();
            message.Priority = priority;

            return message;
        }
        #endregion

        #region - Read & Write Full Message -
        //no fragment id, just a byte array of raw CIP message
        public ResponseMessage<byte[]> WriteFullCipMessage(byte portNumber, ushort connectedPort, ushort maxFragmentSize, CipMessage data, MessagePriority priority)
        {

            // The 2-byte fragment id is added before the CIP bytes, so the payload must leave room
            // for it. For example, with maxFragmentSize 64 a message of up to 62 bytes goes as one
            // write. The check measures the bytes that are sent, data.ToArray().
            if (data.ToArray().Length <= maxFragmentSize - 2)  // data that will be transferred in the *Set message includes the 2-byte header for the fragment number, and this data must fit in the maxFragmentSize bytes.
            {
                // Id 0x8000 means fragment number 0 with the last-fragment bit set, so the whole
                // request goes in one write.
                CipAccessSendMessageData sendData = new CipAccessSendMessageData();
                sendData.CipMessageData = data.ToArray();
                sendData.FragmentId = 0x8000;

                ResponseMessage<CipAccessResponseMessageData> response = WriteMessageData(portNumber, connectedPort, sendData, priority);

                if (!response.ResultInfo.IsSuccess)
                {
                    return new ResponseMessage<byte[]>(response);
                }

                ushort fragmentId = response.ResponseData.FragmentId;

                // The reply uses the same id scheme. If the end bit is already set, this first
                // reply holds the whole answer.
                if ((fragmentId & 0x8000) != 0)  // no fragmented response
                {             
                    return new ResponseMessage<byte[]>(response.ResponseData.MessageData, DateTime.UtcNow);        
                }

                // The hex dump is built only when debug logging is on, so the string concatenation
                // costs nothing otherwise.
                if (logger.IsDebugEnabled)
                {
                    string responseMessageString = string.Empty;
                    foreach (byte b in response.ResponseData.MessageData)
                    {
                        responseMessageString += " 0x" + b.ToString("X2", System.Globalization.CultureInfo.InvariantCulture);
                    }
                    logger.Debug(String.Format("WriteFullCipMessage received fragmented response.  Fragment Id: {0:X4}\r\nFragment Data: {1}\r\n", fragmentId, responseMessageString));
                }
               
                List<byte[]> reponseData = new List<byte[]>();
                reponseData.Add(response.ResponseData.MessageData); // add the first fragment to the list.
                while ((fragmentId & 0x8000) == 0) // continue reading the rest of the fragments.
                {
                    // The next fragment to read is the low 15 bits of the last id plus one. For
                    // example, a first reply with id 0x0000 leads to a read of fragment 1, a reply
                    // with 0x0001 to fragment 2, and a reply with 0x8002 ends the loop with three
                    // fragments collected. Any failed read returns its error, and the fragments
                    // gathered so far are dropped.
                    response = ReadResponseMessageData(portNumber, (ushort) ((fragmentId & ~0x8000) + 1), priority);

                    if (!response.ResultInfo.IsSuccess)
                    {
                        return new ResponseMessage<byte[]>(response);
                    }

                    // A reply that carries only the id has null data and adds nothing to the
                    // joined result.
                    if (response.ResponseData.MessageData != null)
                    {
                        reponseData.Add(response.ResponseData.MessageData);
                    }

                    fragmentId = response.ResponseData.FragmentId;
                    if (logger.IsDebugEnabled)
                    {
                        string responseMessageString = string.Empty;
                        foreach (byte b in response.ResponseData.MessageData ?? new byte[0])
                        {
                            responseMessageString += " 0x" + b.ToString("X2", System.Globalization.CultureInfo.InvariantCulture);
                        }
                        logger.Debug(String.Format("WriteFullCipMessage received fragmented response.  Fragment Id: {0:X4}\r\nFragment Data: {1}\r\n", fragmentId, responseMessageString));
                    }

                }

                // The fragments are joined in the order they were read, which follows the fragment
                // numbers.
                List<byte> finalData = new List<byte>();
                foreach (byte[] partialData in reponseData)
                {
                    finalData.AddRange(partialData);
                }

                return new ResponseMessage<byte[]>(finalData.ToArray(), DateTime.UtcNow);
            }

            // we'll be sending fragmented data also
            FragmentSender fragmentSender = new FragmentSender();
            // Messages too large for one write go through a new FragmentSender, because it keeps
            // per-call state (owner and message count). This path does not check m_fragmentSize.
            // Its result holds only the bytes from the reply to the last fragment.
            ProgressTask progressTask = new ProgressTask(null, null);


            ResponseMessage<List<byte[]>> responses = fragmentSender.FragmentAndSendMessage(this, portNumber, connectedPort, maxFragmentSize, data, progressTask);

            if (!responses.ResultInfo.IsSuccess)
            {
                return new ResponseMessage<byte[]>(responses);
            }
                           
            List<byte> messageData = new List<byte>();
            foreach (byte[] responseData in responses.ResponseData)
            {
                // Fragments whose reply failed to interpret, or that only acknowledge a fragment,
                // are stored as null and are left out of the join.
                if (!ReferenceEquals(responseData, null))
                {
                    messageData.AddRange(responseData);
                }
            }

            // This path takes its timestamp from the batch reply, while the single-write path uses
            // the current UTC time.
            return new ResponseMessage<byte[]>(messageData.ToArray(), responses.ReceiveTimeStamp);

        }

        /// <summary>
        /// Builds fragment writes of maxFragmentSize bytes each without sending them. Every message
        /// gets MessagePriority.Message regardless of the caller's priority.
        /// </summary>
        public static List<DpiMessage> GetDpiWrappedCipMessages(byte portNumber,
                                                          ushort connectedPort,
                                                          CipMessage data,
                                                          ushort maxFragmentSize,
                                                          MessagePriority priority)
        {

            List<DpiMessage> messages = new List<DpiMessage>();

            byte[] cipMessage = data.ToArray();

            int messageLength = cipMessage.Length;
            // The fragment count is the ceiling of length divided by maxFragmentSize. For 130
            // bytes and a size of 64 that is 3 fragments of 64, 64 and 2 bytes, with ids 0x0000,
            // 0x0001 and 0x8002. An empty message gives zero fragments and an empty list.
            uint maxFragments = (uint)Math.Ceiling((double)messageLength / maxFragmentSize);

            // break the message into fragments of maxFragmentSize bytes, or less for the last fragment
            for (ushort fragmentNumber = 0; fragmentNumber < maxFragments; fragmentNumber++)
            {
                // load up the fragment id
                CipAccessSendMessageData fragmentedData = new CipAccessSendMessageData();
                byte[] fragment;  // the actual cipMessage being sent

                // By this point, messageLength has been reduced by every earlier full fragment, so
                // the last fragment copies exactly the remainder.
                if (fragmentNumber == maxFragments - 1) // last fragment
                {
                    fragmentedData.FragmentId = 0x8000;
                    fragment = new byte[messageLength];
                    Array.Copy(cipMessage, fragmentNumber * maxFragmentSize, fragment, 0, messageLength);

                    messageLength = 0;
                }
                else
                {
                    fragmentedData.FragmentId = 0;
                    fragment = new byte[maxFragmentSize];
                    Array.Copy(cipMessage, fragmentNumber * maxFragmentSize, fragment, 0, maxFragmentSize);
                    messageLength -= maxFragmentSize;
   
                }

                fragmentedData.CipMessageData = fragment;

                // load up the fragment_number (includes possible message end token)
                fragmentedData.FragmentId += fragmentNumber;

                messages.Add(MessageWriteMessageData(portNumber, connectedPort, fragmentedData, MessagePriority.Message));

            }

            return messages;

        }
        #endregion

        #region - Read Response Message Data -
        /// <summary>
        /// Reads attribute 3 with the fragment number placed in the instance field.
        /// WriteFullCipMessage calls this with consecutive numbers starting at 1.
        /// </summary>
        public ResponseMessage<CipAccessResponseMessageData> ReadResponseMessageData(byte portNumber,
                                                                                     ushort fragmentNumber,
                                                                                     MessagePriority priority)
        {
            if (m_fragmentSize == 0)
            {
                return new ResponseMessage<CipAccessResponseMessageData>(new ResultInfo(new ResultInfoErrorText(Resources.UnableToSendMessage, Resources.TheMessageFragmentSizeWasNotSet)));
            }
            
            OnlineResponseMessage response =
                SendSynchronous(MessageReadResponseMessageData(portNumber, fragmentNumber, priority));

            return InterpretReadResponseMessageData(response, null);
        }

        public void ReadResponseMessageData(byte portNumber,
                                            ushort fragmentNumber,
                                            object userToken,
                                            MessagePriority priority,
                                            Response<CipAccessResponseMessageData> clientCallback)
        {
            if (m_fragmentSize == 0)
            {
                clientCallback(new ResponseMessage<CipAccessResponseMessageData>(new ResultInfo(new ResultInfoErrorText(Resources.UnableToSendMessage, Resources.TheMessageFragmentSizeWasNotSet))));
                return;
            }
            
            SendMessage<CipAccessResponseMessageData>(userToken,
                                                      null,
                                                      clientCallback,
                                                      ReadResponseMessageDataHandler,
                                                      MessageReadResponseMessageData(portNumber, fragmentNumber, priority));
        }

        private void ReadResponseMessageDataHandler(OnlineResponseMessage response,
                                                    object userToken,
                                                    Response<CipAccessResponseMessageData> clientCallback)
        {
            // Parses with the caller's userToken so the callback gets its token back.
            clientCallback(InterpretReadResponseMessageData(response, userToken));
        }


        private ResponseMessage<CipAccessResponseMessageData> InterpretReadResponseMessageData(OnlineResponseMessage response,
                                                                                               object userToken)
        {
            int index = 0;

            // InterpretBaseDpi checks the DPI reply and advances index past its header. The -1
            // argument is passed through as it stands.
            ResponseMessage<CipAccessResponseMessageData> message =
                InterpretBaseDpi<CipAccessResponseMessageData>(response, userToken, -1, ref index);

            if (response.ResultInfo.IsSuccess)
            {
                // At least the 2-byte fragment id must follow the header. A shorter reply is
                // reported as too small and keeps whatever result InterpretBaseDpi produced.
                if (response.ResponseData.Length < index + 2)
                {
                    message.ResultInfo = new ResultInfo(new ResultInfoErrorText(Resources.ResponseTooSmall_Header, Resources.ResponseTooSmall_Message));
                    return message;
                }

                // The id is read in host order, which matches how MessageWriteMessageData writes
                // ids.
                ushort fragmentId = BitConverter.ToUInt16(response.ResponseData, index);

                index += 2;

                // Stays null when nothing follows the id, for example in a reply that carries only
                // an end marker.
                byte[] messageData = null;
                int fragmentSize = response.ResponseData.Length - index;
                if (fragmentSize > 0)
                {
                    messageData = new byte[fragmentSize];
                    Array.Copy(response.ResponseData, index, messageData, 0, fragmentSize);
                }

                message.ResponseData = new CipAccessResponseMessageData(fragmentId, messageData);
            }

            return message;
        }

        private DpiMessage MessageReadResponseMessageData(byte portNumber,
                                                          ushort fragmentNumber,
                                                          MessagePriority priority)
        {
            DpiMessage message = new DpiMessage();
            message.ServiceType = DpiService.GetAttributeSingle;

            message.Path = DpiMessage.GetDpiPathSegment(PathSegmentType.Port, true, portNumber);
            message.ClassNumber = CipAccessClassNumber;
            // The fragment number goes in the instance field, not in the payload; this is how one
            // attribute can serve every response fragment.
            message.InstanceNumber = fragmentNumber;
            message.AttributeNumber = ResponseMessageDataAttribute;
            message.Priority = priority;

            return message;
        }
        #endregion

        #region --- WriteFullCipMessageSender ---
        /// <summary>
        /// Sends prebuilt fragment writes as one batch and keeps the raw bytes after the DPI
        /// header and the 2-byte fragment id from the reply to the last fragment.
        /// </summary>
        private class FragmentSender : MultiMessage<byte[]>
        {
            /// <summary>
            /// Used to reach InterpretBaseDpi and the connection of the translator that started the
            /// send.
            /// </summary>
            private DsiCipAccessDpiTranslator m_owner;
            /// <summary>
            /// Set before sending so that InterpretResponse can tell which reply belongs to the
            /// last fragment.
            /// </summary>
            private int m_messageCount;
            public ResponseMessage<List<byte[]>> FragmentAndSendMessage(DsiCipAccessDpiTranslator owner,
                                                                        byte portNumber,
                                                                        ushort connectedPort,
                                                                        ushort maxFragmentSize,
                                                                        CipMessage data,
                                                                        ProgressTask progressTask)
            {
                m_owner = owner;

                List<OnlineMessage> messages = new List<OnlineMessage>();

                byte[] cipMessage = data.ToArray();

                int messageLength = cipMessage.Length;
                // Each write also carries the 2-byte fragment id, so fragments hold at most
                // maxFragmentSize minus 2 bytes, with only the last one short.
                int payloadSize = maxFragmentSize - 2;
                // Splits on payloadSize, not maxFragmentSize. For example, 150 bytes with a
                // maxFragmentSize of 64 give a payloadSize of 62 and ceil(150/62) = 3 fragments of
                // 62, 62 and 26 bytes, with ids 0x0000, 0x0001 and 0x8002.
                uint maxFragments = (uint)Math.Ceiling((double)messageLength / payloadSize);

                // break the message into fragments of payloadSize bytes, or less for the last fragment
                for (ushort fragmentNumber = 0; fragmentNumber < maxFragments; fragmentNumber++)
                {
                    // load up the fragment id
                    CipAccessSendMessageData fragmentedData = new CipAccessSendMessageData();
                    byte[] fragment;  // the actual cipMessage being sent

                    if (fragmentNumber == maxFragments - 1) // last fragment
                    {
                        fragmentedData.FragmentId = 0x8000;
                        fragment = new byte[messageLength];
                        Array.Copy(cipMessage, fragmentNumber * payloadSize, fragment, 0, messageLength);

                        messageLength = 0;
                    }
                    else
                    {
                        fragmentedData.FragmentId = 0;
                        fragment = new byte[payloadSize];
                        Array.Copy(cipMessage, fragmentNumber * payloadSize, fragment, 0, payloadSize);
                        messageLength -= payloadSize;
                    }

                    fragmentedData.CipMessageData = fragment;

                    // load up the fragment_number (includes possible message end token)
                    fragmentedData.FragmentId += fragmentNumber;

                    // Every fragment write is given MessagePriority.Message.
                    messages.Add(MessageWriteMessageData(portNumber, connectedPort, fragmentedData, MessagePriority.Message));
                }

                m_messageCount = messages.Count;
                // The whole list is handed to ReadData on the owner's connection, cast to
                // CommConnection, and each reply comes back through InterpretResponse.
                return ReadData((CommConnection) owner.Connection, messages, progressTask);
            }

            protected override ResponseMessage<byte[]> InterpretResponse(
                OnlineResponseMessage response,
                int messageSentIndex,
                out int listIndex)
            {
                // Each reply is stored at the index of the message it answers, so the result list
                // keeps the fragment order.
                listIndex = messageSentIndex;
                int index = 0;

                // On success, index points past the DPI header; the fragment id is skipped and the
                // remaining bytes are copied.
                ResponseMessage<byte[]> readMessage = m_owner.InterpretBaseDpi<byte[]>(response, null, -1, ref index);

                // Stays null for a failed reply or an acknowledgement of an earlier fragment, and
                // WriteFullCipMessage skips nulls when joining.
                byte[] messageData = null;

                // Only the reply to the last fragment is copied. Replies to earlier fragments are
                // treated as acknowledgements.
                if (readMessage.ResultInfo.IsSuccess && messageSentIndex == m_messageCount - 1)
                {
                    index += 2;  // skip the fragment id
                    int fragmentSize = response.ResponseData.Length - index;
                    if (fragmentSize > 0)
                    {
                        messageData = new byte[fragmentSize];
                        Array.Copy(response.ResponseData, index, messageData, 0, fragmentSize);
                    }
                }

                readMessage.ResponseData = messageData;
                return readMessage;
            }

            protected override void UpdateProgress(ProgressTask progressTask,
                                                   double percentDone,
                                                   int messagesReceived)
            {
                // messagesReceived + 1 gives a count that starts at one in the progress text.
                progressTask.UpdateCompletion(percentDone,
                                              string.Format(Resources.ReadingCipAccessMessage,
                                                            (messagesReceived + 1)));
            }
        }
        #endregion
    }
}
