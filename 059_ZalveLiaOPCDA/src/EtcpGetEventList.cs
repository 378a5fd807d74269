/*
 * Retrieves a batch of device events with timestamps and descriptions. SendGetEventList clears
 * both counters and calls the inherited SendMessage. BuildBodyForNet writes a 4-byte request
 * asking for at most 32 events. ReadBodyFromNet decodes the reply into a freshly allocated
 * eventList sized by the count that the reply announces. Callers then read EventList,
 * EventCountInList, EventCountRemaining and IsWithGmt.
 */
using System;
using System.IO;
using System.Net.Sockets;

namespace ZalveLia.OPC.DA
{
    internal class EtcpGetEventList : EtcpMessageProc
    {
        private const byte ISA_RQ_WNGGET = 86;
        /// <summary>
        /// Values of the reply's first byte. IsWithGmt is true only for EVENT_WITH_GMT, so
        /// EVENT_WITHOUT_GMT or any other byte reads as false.
        /// </summary>
        private const byte EVENT_WITH_GMT = 88;
        private const byte EVENT_WITHOUT_GMT = 89;
        private const ushort MAX_EVENT_IN_LIST = 32;
        private byte reservedByte;
        private byte withGmtOrNot;
        private ushort eventCountInList;
        private ushort eventCountRemaining;
        /// <summary>
        /// Replaced by a new array on each decoded reply and null until the first one. EventList
        /// returns this array itself.
        /// </summary>
        private Str_event[] eventList;

        public bool IsWithGmt
        {
            get { return withGmtOrNot == EVENT_WITH_GMT; }
        }
        public ushort EventCountInList
        {
            get { return eventCountInList; }
        }

        public ushort EventCountRemaining
        {
            get { return eventCountRemaining; }
        }

        public ushort EventMaxCountInList
        {
            get { return MAX_EVENT_IN_LIST; }
        }

        public Str_event[] EventList
        {
            get { return eventList; }
        }

        /// <summary>
        /// Constructor of the EtcpGetEventList Class
        /// </summary>
        public EtcpGetEventList()
            : base()
        {
            this.requestCode = ISA_RQ_WNGGET;
            this.requestSize = 14;
            this.reservedByte = 0;
            this.eventCountInList = 0;
            this.eventCountRemaining = 0;
        }

        /// <summary>
        /// Send the Get Event List request and Receive the response
        /// </summary>
        /// <param name="theNetStream">i communication network stream</param>
        /// <param name="br">i network stream reader</param>
        /// <param name="notificationID">i a client refence number for asynchronous service call</param>
        /// <returns>false if a fatal internal error had occurred</returns>
        public bool SendGetEventList(NetworkStream theNetStream, BinaryReader br, ushort notificationID)
        {
            try
            {
                bool status = true;

                // Only the counters are cleared. If no reply is decoded, EventCountInList is 0
                // while EventList still holds the previous reply's array.
                this.eventCountInList = 0;
                this.eventCountRemaining = 0;
                status = this.SendMessage(theNetStream, br, notificationID);

                return status;
            }
            catch (System.IO.IOException io)
            {
                this.etcpStatus = EtcpError.Etcp_Err_TimeOut;             // report the error
                OpcForm.OPCLog.Error("SendGetEventList : Timeout ", io);
                throw;
            }
            catch (Exception ex)
            {
                this.etcpStatus = EtcpError.Etcp_Err_SystemException;     // report the error
                OpcForm.OPCLog.Error("SendGetEventList : Exception ", ex);
                throw;
            }
            finally
            {
                // Runs after every call, whether it returned or rethrew.
                this.Dispose();
            }
        }

        /// <summary>
        /// Build the body of the frame
        /// </summary>
        /// <param name="bw">i BinaryWriter thar representes the body of the frame</param>
        public override void BuildBodyForNet(BinaryWriter bw)
        {
            // Two reserved zero bytes, then the maximum event count: 4 bytes in all.
            bw.Write(this.reservedByte);
            bw.Write(this.reservedByte);
            if (BitConverter.IsLittleEndian)
                bw.WriteLittleEndianUInt16(MAX_EVENT_IN_LIST);
            else
                bw.Write(MAX_EVENT_IN_LIST);
        }

        /// <summary>
        /// Read the body of the frame from the net stream
        /// </summary>
        /// <param name="br">i BinaryReader that contains the body of the frame</param>
        public override void ReadBodyFromNet(BinaryReader br)
        {
            // Reply header: the GMT flag byte, a 16-bit count of events in this reply, and a
            // 16-bit count still remaining.
            this.withGmtOrNot = br.ReadByte();
            if (BitConverter.IsLittleEndian)
                this.eventCountInList = br.ReadLittleEndianUInt16();
            else
                this.eventCountInList = br.ReadUInt16();
            if (BitConverter.IsLittleEndian)
                this.eventCountRemaining = br.ReadLittleEndianUInt16();
            else
                this.eventCountRemaining = br.ReadUInt16();
            // Sized by the announced count, not by MAX_EVENT_IN_LIST, so a reply with more than 32
            // events is stored in full. A count of 0 gives an empty array.
            this.eventList = new Str_event[this.eventCountInList];
            for (ushort i = 0; i < this.eventCountInList; i++)
            {
                // Each entry starts with 17 fixed bytes: the event number and argument (32-bit
                // each), a 16-bit task ID, day, month, a 16-bit year, hour, minute and second.
                if (BitConverter.IsLittleEndian)
                {
                    this.eventList[i].eventNumber = br.ReadLittleEndianUInt32();
                    this.eventList[i].eventArgument = br.ReadLittleEndianUInt32();
                    this.eventList[i].taskID = br.ReadLittleEndianUInt16();
                    this.eventList[i].eventDay = br.ReadByte();
                    this.eventList[i].eventMonth = br.ReadByte();
                    this.eventList[i].eventYear = br.ReadLittleEndianUInt16();
                    // The year arrives as an offset from 1900, so a raw 1 is stored as 1901. The
                    // cast back to ushort wraps for raw values above 63635.
                    this.eventList[i].eventYear = (ushort)(this.eventList[i].eventYear + 1900);
                    this.eventList[i].eventHour = br.ReadByte();
                    this.eventList[i].eventMinute = br.ReadByte();
                    this.eventList[i].eventSecond = br.ReadByte();
                }
                else
                {
                    this.eventList[i].eventNumber = br.ReadUInt32();
                    this.eventList[i].eventArgument = br.ReadUInt32();
                    this.eventList[i].taskID = br.ReadUInt16();
                    this.eventList[i].eventDay = br.ReadByte();
                    this.eventList[i].eventMonth = br.ReadByte();
                    this.eventList[i].eventYear = br.ReadUInt16();
                    this.eventList[i].eventYear = (ushort)(this.eventList[i].eventYear + 1900);
                    this.eventList[i].eventHour = br.ReadByte();
                    this.eventList[i].eventMinute = br.ReadByte();
                    this.eventList[i].eventSecond = br.ReadByte();
                }
                // The description follows as a length byte, that many characters decoded by the
                // reader's encoding, and one trailing byte that is read and dropped. With one byte
                // per character, a 10-character text takes 12 bytes.
                int length = br.ReadByte();
                char[] chars = new char[length];
                chars = br.ReadChars(chars.Length);
                br.ReadByte();
                String desc = new String(chars);
                this.eventList[i].eventDescription = desc;
            }
        }
    }
}
