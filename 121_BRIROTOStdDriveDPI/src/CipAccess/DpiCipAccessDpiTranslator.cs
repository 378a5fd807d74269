/*
 * Builds and sends DPI read and write requests to the CipAccess class at a port, so a caller can
 * push a CIP request through a connected-port instance and collect the reply. Each public
 * operation has a blocking version, which calls SendSynchronous and decodes the reply directly,
 * and a callback version, which hands a decoder and the caller's callback to SendMessage; both
 * versions share one private message builder. Requests are written to the DataToSend attribute as
 * fragments. Each fragment starts with a two-byte fragment id whose bit 15 marks the last
 * fragment, and reply chunks are read back one index at a time from the ReceivedData attribute.
 * WriteFullCipMessage ties these together, using a single write when the request fits and the
 * nested FragmentSender when it does not. SetFragmentSizeForMessaging must be given a nonzero size
 * before WriteMessageData or ReadResponseMessageData will send anything.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using log4net;
using BRIROTO;
using BRIROTO.BasicObjects;
using BRIROTO.Comm;
using BRIROTO.Comm.Message;
using BRIROTO.DataModel;
using BRIROTO.DataModel.UseComm;
using BRIROTO.DeviceLogix;
using ElnoVan;
using BRIROTO.StdDrive.DPI.Properties;

namespace BRIROTO.StdDrive.DPI.CipAccess
{
	class DpiCipAccessDpiTranslator : DpiCommTranslator, IDpiCipAccessTranslator
	{
        /// <summary>
        /// Shared by the translator and its nested FragmentSender. Every hex dump below is built
        /// only when debug logging is enabled, so the byte-by-byte string concatenation costs
        /// nothing otherwise.
        /// </summary>
        private static ILog logger = LogManager.GetLogger(typeof(DpiCipAccessDpiTranslator));


        #region TRANSLATOR OVERRIDES
		/// <summary>
		/// Returns a fresh translator, so the fragment size set on this one is not carried over. A
		/// clone starts at zero and needs SetFragmentSizeForMessaging again before its data write
		/// or reply read calls will send.
		/// </summary>
		protected override Translator CloneWithoutData()
		{
			return new DpiCipAccessDpiTranslator();
		}
		#endregion

        #region Setup (Changable throughout life of translator)
        /// <summary>
        /// Zero means not set. While it is zero, WriteMessageData and ReadResponseMessageData
        /// return an error result or hand one to the callback. Those checks only test it against
        /// zero.
        /// </summary>
        private ushort m_fragmentSize = 0;

        /// <summary>
        /// Can be called at any time and applies to the next gated call; passing zero makes the
        /// gated methods refuse again.
        /// </summary>
        public void SetFragmentSizeForMessaging(ushort size)
        {
            m_fragmentSize = size;
        }

        #endregion

        #region Reading Port Info

        /// <summary>
        /// Blocks until the reply arrives and decodes it with the base class's UInt16 reader; the
        /// overload below sends the same request without waiting.
        /// </summary>
        public ResponseMessage<ushort> ReadMaximumInstanceNumber(byte portNumber, bool virtualPort, MessagePriority priority)
        {
            OnlineResponseMessage response = SendSynchronous(MessageReadMaximumInstanceNumber(portNumber, virtualPort, priority));
            return InterpretUInt16Read(response, null);
        }
        public void ReadMaximumInstanceNumber(byte portNumber
            , bool virtualPort, object userToken, MessagePriority priority, Response<ushort> clientCallback)
        {
            SendMessage<ushort>(userToken, null, clientCallback, ReadUInt16Handler, MessageReadMaximumInstanceNumber(portNumber, virtualPort, priority));
        }
        /// <summary>
        /// Instance 0 addresses the class itself, as in CIP, so this reads a class-level attribute
        /// rather than one belonging to a connected-port instance.
        /// </summary>
        private DpiMessage MessageReadMaximumInstanceNumber(byte portNumber, bool virtualPort, MessagePriority priority)
        {
            DpiMessage msg = new DpiMessage();
            msg.ServiceType = DpiService.READ_CMD;
            msg.Path = MessagePath(portNumber, virtualPort);
            msg.ClassNumber = CipClassType.CipAccess;
            msg.InstanceNumber = 0x0000;
            msg.AttributeNumber = CipAccessAttribute.MaxInstance;
            msg.Priority = priority;
            return msg;
        }
        #endregion

        #region Reading Message Fragment Size

        /// <summary>
        /// Only returns the size; it does not store it in m_fragmentSize, so callers pass it to
        /// SetFragmentSizeForMessaging themselves.
        /// </summary>
        public ResponseMessage<UInt16> ReadMessageFragmentSize(byte portNumber, bool virtualPort, ushort instance, MessagePriority priority)
        {
            OnlineResponseMessage response = SendSynchronous(MessageReadMessageFragmentSize(portNumber, virtualPort, instance, priority));
            return InterpretUInt16Read(response, null);
        }

        public void ReadMessageFragmentSize(byte portNumber, bool virtualPort, ushort instance, object userToken, MessagePriority priority, Response<UInt16> clientCallback)
        {
            SendMessage(userToken, null, clientCallback, ReadUInt16Handler, MessageReadMessageFragmentSize(portNumber, virtualPort, instance, priority));
        }

        private DpiMessage MessageReadMessageFragmentSize(byte portNumber, bool virtualPort, ushort instance, MessagePriority priority)
        {
            DpiMessage msg = new DpiMessage();
            msg.ServiceType = DpiService.READ_CMD;
            msg.Path = MessagePath(portNumber, virtualPort);
            msg.ClassNumber = CipClassType.CipAccess;
            msg.InstanceNumber = instance;
            msg.AttributeNumber = CipAccessAttribute.MessageFragmentSize;
            msg.Priority = priority;
            return msg;
        }

        #endregion

        #region Sending Message Data

        /// <summary>
        /// Sends one already-framed fragment and decodes the reply's fragment id and payload.
        /// Nothing is split here, so data.CipMessageData goes out whole whatever its length.
        /// </summary>
        public ResponseMessage<CipAccessResponseMessageData> WriteMessageData(byte portNumber, bool virtualPort, ushort connectedPort, CipAccessSendMessageData data, MessagePriority priority)
        {
            // Checked before the message is built, so nothing is sent while the size is unset.
            if (m_fragmentSize == 0)
            {
                return new ResponseMessage<CipAccessResponseMessageData>(new ResultInfo(new ResultInfoErrorText(Resources.UnableToSendMessage, Resources.TheMessageFragmentSizeWasNotSet)));
            }
            OnlineResponseMessage response = SendSynchronous(MessageWriteMessageData(portNumber, virtualPort, connectedPort, data, priority));
            return InterpretReadResponseMessageData(response, null);
        }

        /// <summary>
        /// When the size is unset, the error reaches clientCallback directly on the caller's
        /// thread, before anything is queued.
        /// </summary>
        public void WriteMessageData(byte portNumber, bool virtualPort, ushort connectedPort, CipAccessSendMessageData data, object userToken, MessagePriority priority, Response<CipAccessResponseMessageData> clientCallback)
        {
            if (m_fragmentSize == 0)
            {
                clientCallback(new ResponseMessage<CipAccessResponseMessageData>(new ResultInfo(new ResultInfoErrorText(Resources.UnableToSendMessage, Resources.TheMessageFragmentSizeWasNotSet))));
                return;
            }
            SendMessage(userToken, null, clientCallback, ReadResponseMessageDataHandler, MessageWriteMessageData(portNumber, virtualPort, connectedPort, data, priority));
        }


        /// <summary>
        /// Static so both the single-write path and the fragment builders can share it. The target
        /// instance is connectedPort, and the service data is the fragment id followed by the CIP
        /// bytes.
        /// </summary>
        public static DpiMessage MessageWriteMessageData(byte portNumber, bool virtualPort, ushort connectedPort, CipAccessSendMessageData data, MessagePriority priority)
        {
            List<byte> dataToSend = new List<byte>();
            // BitConverter emits the id in the machine's byte order; on a little-endian host, id
            // 0x8001 becomes 0x01, 0x80 ahead of the CIP bytes.
            dataToSend.AddRange(BitConverter.GetBytes(data.FragmentId));
            dataToSend.AddRange(data.CipMessageData);

            DpiMessage msg = new DpiMessage();
            msg.ServiceType = DpiService.WRITE_CMD;
            msg.Path = MessagePath(portNumber, virtualPort);
            msg.ClassNumber = CipClassType.CipAccess;
            msg.InstanceNumber = connectedPort;
            msg.AttributeNumber = CipAccessAttribute.DataToSend;
            msg.ServiceData = dataToSend.ToArray();
            msg.Priority = priority;
            return msg;
        }

        /// <summary>
        /// Sends a whole CIP request through the connected-port instance and returns every reply
        /// chunk joined into one array. A failure at any step ends the call with that step's result
        /// wrapped.
        /// </summary>
        public ResponseMessage<byte[]> WriteFullCipMessage(byte portNumber, bool virtualPort, ushort connectedPort, ushort maxFragmentSize, CipAccessCipMessage data, MessagePriority priority)
        {
            // The whole message fits in one fragment only if the bytes sent leave room for the
            // two-byte fragment id. For example, a size of 64 allows up to 62 bytes of message.
            if (data.ToArray().Length <= (maxFragmentSize - 2)) //Subtract the 2 bytes for the fragment number
            {
                CipAccessSendMessageData sendData = new CipAccessSendMessageData();
                sendData.CipMessageData = data.ToArray();
                // Index 0 with bit 15 set, because the only fragment is also the last. Only this
                // path goes through WriteMessageData, so only this path is refused when
                // m_fragmentSize is zero.
                sendData.FragmentId = 0x8000;
                ResponseMessage<CipAccessResponseMessageData> response = WriteMessageData(portNumber, virtualPort, connectedPort, sendData, priority);
                if (!response.ResultInfo.IsSuccess)
                {
                    return new ResponseMessage<byte[]>(response);
                }
                // Bit 15 of the reply's id says whether this is the last chunk of the answer; the
                // low 15 bits give the index of the chunk just received.
                ushort fragmentId = response.ResponseData.FragmentId;
                if ((fragmentId & 0x8000) != 0)
                {
                    // A single-chunk answer is returned as is, stamped with the current UTC time
                    // rather than a time taken from the reply.
                    return new ResponseMessage<byte[]>(response.ResponseData.MessageData, DateTime.UtcNow);
                }
                else
                {
                    if (logger.IsDebugEnabled)
                    {
                        string str = string.Empty;
                        foreach (byte b in response.ResponseData.MessageData)
                        {
                            str += " 0x" + b.ToString("X2", System.Globalization.CultureInfo.InvariantCulture);
                        }
                        logger.Debug(string.Format("WriteFullCipMessage received fragmented response.  Fragment Id: {0:X4}\r\nFragment Data: {1}\r\n", fragmentId, str));
                    }

                    List<byte[]> messageDataBuff = new List<byte[]>();
                    messageDataBuff.Add(response.ResponseData.MessageData);
                    // Asks for the next chunk by index until one comes back with bit 15 set. For
                    // example, replies with ids 0x0000 and 0x0001 lead to reads of chunks 1 and 2,
                    // and a reply of 0x8002 ends the loop with three chunks collected.
                    while ((fragmentId & 0x8000) == 0)
                    {
                        response = ReadResponseMessageData(portNumber, virtualPort, connectedPort,
                            (ushort)((fragmentId & ~0x8000) + 1), priority);
                        if (!response.ResultInfo.IsSuccess)
                        {
                            return new ResponseMessage<byte[]>(response);
                        }
                        // A chunk with no bytes after its id decodes as null data and is left out,
                        // but its id still drives the loop.
                        if (response.ResponseData.MessageData != null)
                        {
                            messageDataBuff.Add(response.ResponseData.MessageData);
                        }
                        fragmentId = response.ResponseData.FragmentId;
                        if (logger.IsDebugEnabled)
                        {
                            string str = string.Empty;
                            // MessageData can be null here when a fragment had no payload.
                            foreach (byte b in response.ResponseData.MessageData ?? new byte[0])
                            {
                                str += " 0x" + b.ToString("X2", System.Globalization.CultureInfo.InvariantCulture);
                            }
                            logger.Debug(string.Format("WriteFullCipMessage received fragmented response.  Fragment Id: {0:X4}\r\nFragment Data: {1}\r\n", fragmentId, str));
                        }
                    }
                    // Chunks are joined in the order they were read, which is index order because
                    // each read asks for the previous id plus one.
                    List<byte> toReturn = new List<byte>();
                    foreach (byte[] responseData in messageDataBuff)
                    {
                        toReturn.AddRange(responseData);
                    }
                    return new ResponseMessage<byte[]>(toReturn.ToArray(), DateTime.UtcNow);
                }
            }
            else
            {
                // Larger requests are split by FragmentSender, which sends over the owner's
                // connection itself and bypasses WriteMessageData, so the m_fragmentSize check
                // does not apply on this path.
                FragmentSender sender = new FragmentSender();
                ProgressTask task = new ProgressTask(null, null);
                // InterpretResponse sets the data to null for every fragment but the last, so at
                // most the final entry carries reply bytes.
                ResponseMessage<List<byte[]>> response = sender.FragmentAndSendMessage(this, portNumber, virtualPort, connectedPort, maxFragmentSize, data, task);
                if (!response.ResultInfo.IsSuccess)
                {
                    return new ResponseMessage<byte[]>(response);
                }
                else
                {
                    List<byte> toReturn = new List<byte>();
                    foreach (byte[] b in response.ResponseData)
                    {
                        // A failed fragment interpretation, or a reply that only acknowledges a
                        // fragment, leaves a null entry, which is left out of the joined result.
                        if (!ReferenceEquals(b, null))
                        {
                            toReturn.AddRange(b);
                        }
                    }
                    // Unlike the single-write path, this uses the timestamp reported by the
                    // multi-message send rather than the current time.
                    return new ResponseMessage<byte[]>(toReturn.ToArray(), response.ReceiveTimeStamp);
                }
            }
        }

        /// <summary>
        /// Builds fragments and only returns them without sending. Every
        /// fragment but the last is exactly maxFragmentSize bytes. For example, 10 bytes at size 4
        /// give ids 0x0000, 0x0001 and 0x8002 carrying 4, 4 and 2 bytes.
        /// </summary>
        public static List<DpiMessage> GetDpiWrappedCipMessages(byte portNumber, bool virtualPort, ushort connectedPort, CipAccessCipMessage data, ushort maxFragmentSize, MessagePriority priority)
        {
            // Unlike FragmentSender, this uses the whole maxFragmentSize for message bytes and
            // leaves no room for the two-byte id. The same size therefore gives fewer, larger
            // fragments than the send path, and every message is built at System priority.
            List<DpiMessage> wrappedMessages = new List<DpiMessage>();
            byte[] cipSourceData = data.ToArray();
            int bytesLeft = cipSourceData.Length;
            // ToArray yields at least the service and path-size bytes, so there is always at least
            // one fragment and the list is never empty.
            uint totalPackets = (uint)Math.Ceiling(bytesLeft / (double)maxFragmentSize);
            for (ushort fragmentIndex = 0; fragmentIndex < totalPackets; fragmentIndex++)
            {
                CipAccessSendMessageData sendData = new CipAccessSendMessageData();
                byte[] buffer;
                // The last fragment takes the remainder, between 1 and maxFragmentSize bytes, and
                // starts from 0x8000; earlier fragments start from 0 and take a full block.
                if (fragmentIndex == (totalPackets - 1))
                {
                    sendData.FragmentId = 0x8000;
                    buffer = new byte[bytesLeft];
                    Array.Copy(cipSourceData, fragmentIndex * maxFragmentSize, buffer, 0, bytesLeft);
                    bytesLeft = 0;
                }
                else
                {
                    sendData.FragmentId = 0;
                    buffer = new byte[maxFragmentSize];
                    Array.Copy(cipSourceData, fragmentIndex * maxFragmentSize, buffer, 0, maxFragmentSize);
                    bytesLeft -= maxFragmentSize;
                }
                sendData.CipMessageData = buffer;
                // Adding the index fills the low bits, so the last fragment's id becomes 0x8000
                // plus its index.
                sendData.FragmentId += fragmentIndex;
                wrappedMessages.Add(MessageWriteMessageData(portNumber, virtualPort, connectedPort, sendData, MessagePriority.System));
            }
            return wrappedMessages;
        }

        /// <summary>
        /// Sends a prebuilt list of write-data fragments and keeps the payload bytes after the base
        /// header and the fragment id of the reply to the last fragment.
        /// </summary>
        private class FragmentSender : MultiMessage<byte[]>
        {
            /// <summary>
            /// Set on each FragmentAndSendMessage call and used by InterpretResponse to decode the
            /// DPI header, so FragmentAndSendMessage must run before any reply is interpreted.
            /// </summary>
            DpiCipAccessDpiTranslator m_owner = null;
            /// <summary>
            /// Count of fragments queued; InterpretResponse treats index m_messageCount - 1 as the
            /// last fragment, the only one whose reply payload is kept.
            /// </summary>
            int m_messageCount;
            /// <summary>
            /// Splits the request, queues every write message in order and hands the list to
            /// ReadData on the owner's connection, returning its per-message results.
            /// </summary>
            public ResponseMessage<List<byte[]>> FragmentAndSendMessage(DpiCipAccessDpiTranslator owner, byte portNumber, bool virtualPort, ushort connectedPort, ushort maxFragmentSize, CipAccessCipMessage data, ProgressTask progressTask)
            {
                m_owner = owner;

                #region Setup list of messages to send
                List<OnlineMessage> messagesToSend = new List<OnlineMessage>();
                byte[] cipSourceData = data.ToArray();
                int bytesLeft = cipSourceData.Length;
                // Each write also carries the two-byte fragment id, so a fragment holds at most
                // maxFragmentSize minus 2 bytes.
                int payloadSize = maxFragmentSize - 2;
                // For example, a size of 64 gives 62-byte payloads, so a 150-byte request needs
                // ceil(150 / 62) = 3 fragments carrying 62, 62 and 26 bytes, with ids 0x0000,
                // 0x0001 and 0x8002.
                uint totalPackets = (uint)Math.Ceiling(cipSourceData.Length / (double)payloadSize);
                for (ushort fragmentIndex = 0; fragmentIndex < totalPackets; fragmentIndex++)
                {
                    CipAccessSendMessageData sendData = new CipAccessSendMessageData();
                    byte[] buffer;
                    // The last fragment takes the remaining 1 to payloadSize bytes and starts from
                    // 0x8000.
                    if (fragmentIndex == (totalPackets - 1))
                    {
                        sendData.FragmentId = 0x8000;
                        buffer = new byte[bytesLeft];
                        Array.Copy(cipSourceData, fragmentIndex * payloadSize, buffer, 0, bytesLeft);
                        sendData.CipMessageData = buffer;
                        bytesLeft = 0;
                    }
                    else
                    {
                        sendData.FragmentId = 0;
                        buffer = new byte[payloadSize];
                        Array.Copy(cipSourceData, fragmentIndex * payloadSize, buffer, 0, payloadSize);
                        sendData.CipMessageData = buffer;
                        bytesLeft -= (payloadSize);
                    }
                    // As in GetDpiWrappedCipMessages, the index is added on top of 0 or 0x8000.
                    sendData.FragmentId += fragmentIndex;

                    if (logger.IsDebugEnabled)
                    {
                        string str = string.Empty;
                        foreach (byte b in sendData.CipMessageData)
                        {
                            str += " 0x" + b.ToString("X2", System.Globalization.CultureInfo.InvariantCulture);
                        }
                        logger.Debug(string.Format("FragmentAndSendMessage added a message to the list to send.  Fragment Id: {0:X4}\r\nFragment Data: {1}\r\n", sendData.FragmentId, str));
                    }
                    // Fragments always go at System priority; the priority given to
                    // WriteFullCipMessage does not reach them.
                    messagesToSend.Add(DpiCipAccessDpiTranslator.MessageWriteMessageData(portNumber, virtualPort, connectedPort, sendData, MessagePriority.System));
                }
                #endregion
                // Recorded once the list is complete, so InterpretResponse can recognise the final
                // reply by its index.
                m_messageCount = messagesToSend.Count;
                return ReadData(owner.Connection, messagesToSend, progressTask);
            }

            /// <summary>
            /// Maps each reply back to the slot of the message that caused it. Earlier fragments
            /// keep their decoded header result, with the data set to null.
            /// </summary>
            protected override ResponseMessage<byte[]> InterpretResponse(OnlineResponseMessage response, int messageSentIndex, out int listIndex)
            {
                listIndex = messageSentIndex;
                int readOffset = 0;
                ResponseMessage<byte[]> toReturn = m_owner.InterpretBaseDpi<byte[]>(response, null, -1, ref readOffset);
                byte[] returnBytes = null;
                // Only the reply to the last fragment carries the answer, after its fragment id.
                if (toReturn.ResultInfo.IsSuccess && messageSentIndex == m_messageCount - 1)
                {
                    // The reply's fragment id is skipped, not read, so whether the answer spans
                    // further chunks is not checked here.
                    readOffset += 2;
                    int numBytes = response.ResponseData.Length - readOffset;
                    // A reply that ends at or before the id leaves numBytes zero or negative, so
                    // the data stays null instead of the copy failing.
                    if (numBytes > 0)
                    {
                        returnBytes = new byte[numBytes];
                        Array.Copy(response.ResponseData, readOffset, returnBytes, 0, numBytes);
                    }
                }
                toReturn.ResponseData = returnBytes;
                return toReturn;
            }

            protected override void UpdateProgress(ProgressTask progressTask, double percentDone, int messagesReceived)
            {
                // messagesReceived is passed on plus one, so the progress text counts from one.
                progressTask.UpdateCompletion(percentDone, string.Format(Resources.ReadingCipAccessMessage, messagesReceived + 1));
            }
        }

        /// <summary>
        /// Reads one reply chunk by index; WriteFullCipMessage calls this with the previous reply's
        /// index plus one until a chunk comes back marked last.
        /// </summary>
        public ResponseMessage<CipAccessResponseMessageData> ReadResponseMessageData(byte portNumber, bool virtualPort, ushort connectedPort, ushort fragmentNumber, MessagePriority priority)
        {
            if (m_fragmentSize == 0)
            {
                return new ResponseMessage<CipAccessResponseMessageData>(new ResultInfo(new ResultInfoErrorText(Resources.UnableToSendMessage, Resources.TheMessageFragmentSizeWasNotSet)));
            }
            OnlineResponseMessage response = SendSynchronous(MessageReadResponseMessageData(portNumber, virtualPort, connectedPort, fragmentNumber, priority));
            return InterpretReadResponseMessageData(response, null);
        }

        /// <summary>
        /// Same gate as the blocking version; the decoded chunk reaches clientCallback through
        /// ReadResponseMessageDataHandler.
        /// </summary>
        public void ReadResponseMessageData(byte portNumber, bool virtualPort, ushort connectedPort, ushort fragmentNumber, object userToken, MessagePriority priority, Response<CipAccessResponseMessageData> clientCallback)
        {
            if (m_fragmentSize == 0)
            {
                clientCallback(new ResponseMessage<CipAccessResponseMessageData>(new ResultInfo(new ResultInfoErrorText(Resources.UnableToSendMessage, Resources.TheMessageFragmentSizeWasNotSet))));
                return;
            }
            SendMessage(userToken, null, clientCallback, ReadResponseMessageDataHandler, MessageReadResponseMessageData(portNumber, virtualPort, connectedPort, fragmentNumber, priority));
        }

        /// <summary>
        /// Shared by the asynchronous WriteMessageData and ReadResponseMessageData, since both
        /// replies have the same layout: a fragment id followed by data.
        /// </summary>
        private void ReadResponseMessageDataHandler(OnlineResponseMessage response, object userToken, Response<CipAccessResponseMessageData> clientCallback)
        {
            clientCallback(InterpretReadResponseMessageData(response, userToken));
        }

        /// <summary>
        /// Decodes the base DPI header, then a two-byte id, then any remaining bytes. For example,
        /// if the header ends at offset 4 and the reply is 9 bytes long, bytes 4 and 5 give the id
        /// and bytes 6 to 8 become 3 bytes of data.
        /// </summary>
        private ResponseMessage<CipAccessResponseMessageData> InterpretReadResponseMessageData(OnlineResponseMessage response, object userToken)
        {
            int readOffset = 0;
            ResponseMessage<CipAccessResponseMessageData> toReturn = InterpretBaseDpi<CipAccessResponseMessageData>(response, userToken, -1, ref readOffset);
            // The test is on the raw reply's result, not on toReturn; if it fails, toReturn is
            // returned as the base decoder built it.
            if (response.ResultInfo.IsSuccess)
            {
                // Fewer than two bytes after the header means there is no fragment id, so the
                // result becomes an error instead of reading past the end.
                if (response.ResponseData.Length < readOffset + 2)
                {
                    toReturn.ResultInfo = new ResultInfo(new ResultInfoErrorText(Resources.ResponseTooSmall_Header,
                        Resources.ResponseTooSmall_Message));
                    return toReturn;
                }
                // Read in the machine's byte order, the same order BitConverter uses when the
                // requests encode ids.
                ushort fragmentNumber = BitConverter.ToUInt16(response.ResponseData, readOffset);
                readOffset += 2;
                // Stays null when nothing follows the id, and callers must allow for that;
                // WriteFullCipMessage skips such chunks.
                byte[] responseData = null;
                int numBytes = response.ResponseData.Length - readOffset;
                if (numBytes > 0)
                {
                    responseData = new byte[numBytes];
                    Array.Copy(response.ResponseData, readOffset, responseData, 0, numBytes);
                }
                toReturn.ResponseData = new CipAccessResponseMessageData(fragmentNumber, responseData);
            }
            return toReturn;
        }

        /// <summary>
        /// Asks the connected-port instance's ReceivedData attribute for one chunk, sending the
        /// wanted index as service data in machine byte order.
        /// </summary>
        private DpiMessage MessageReadResponseMessageData(byte portNumber, bool virtualPort, ushort connectedPort, ushort fragmentNumber, MessagePriority priority)
        {
            DpiMessage msg = new DpiMessage();
            msg.ServiceType = DpiService.READ_CMD;
            msg.Path = MessagePath(portNumber, virtualPort);
            msg.ClassNumber = CipClassType.CipAccess;
            msg.InstanceNumber = connectedPort;
            msg.AttributeNumber = CipAccessAttribute.ReceivedData;
            msg.Priority = priority;
            msg.ServiceData = BitConverter.GetBytes(fragmentNumber);
            return msg;
        }
        #endregion
    }

    #region Internal Message Classes
    /// <summary>
    /// One write fragment as MessageWriteMessageData sends it: the id goes first, with bit 15
    /// marking the last fragment and the index in the low bits, followed by these bytes.
    /// </summary>
    public class CipAccessSendMessageData
    {
        public UInt16 FragmentId { get; set; }
        public byte[] CipMessageData { get; set; }
    }

    /// <summary>
    /// Defines an uncalculated full CIP message
    /// </summary>
    public class CipAccessCipMessage
    {
        /// <summary>
        /// The CIP opcode for the message
        /// </summary>
        public byte CipService { get; set; }
        /// <summary>
        /// The number of bytes in <see cref="CipRequestPath"/>
        /// </summary>
        public byte CipRequestPathSize { get; set; }
        /// <summary>
        /// The byte array of CIP path data to select instance
        /// </summary>
        public byte[] CipRequestPath { get; set; }
        /// <summary>
        /// The bytes of CIP data for the service
        /// </summary>
        public byte[] CipServiceData { get; set; }

        /// <summary>
        /// Converts the CIP message to a byte array
        /// </summary>
        /// <returns></returns>
        public byte[] ToArray()
        {
            // The layout is service byte, path size byte, path, then service data. The size byte
            // is written as set, not computed from CipRequestPath, and List.AddRange throws
            // ArgumentNullException if either array is null.
            List<byte> toReturn = new List<byte>();
            toReturn.Add(CipService);
            toReturn.Add(CipRequestPathSize);
            toReturn.AddRange(CipRequestPath);
            toReturn.AddRange(CipServiceData);
            return toReturn.ToArray();
        }
    }

    /// <summary>
    /// A decoded reply chunk that cannot change after construction; MessageData is null when the
    /// reply held only the fragment id.
    /// </summary>
    public class CipAccessResponseMessageData
    {
        public ushort FragmentId { get; private set; }
        public byte[] MessageData { get; private set; }
        public CipAccessResponseMessageData(ushort fragmentId, byte[] messageData)
        {
            this.FragmentId = fragmentId;
            this.MessageData = messageData;
        }
    }
    #endregion
}
