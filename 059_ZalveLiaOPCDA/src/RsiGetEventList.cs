/*
 * Requests the target's event list and decodes the reply into typed records. SendGetEventList
 * clears the counts, runs the base class message exchange and disposes the object on every exit
 * path. The two overrides supply the request body and parse the reply for that exchange. After a
 * reply, the counts, the GMT flag and the EventList array hold what the target sent.
 */
namespace ZalveLia.OPC.DA
{
    using System;
    using System.IO;

    /// <summary>
    /// This class reads the event list from the target
    /// </summary>
    internal class RsiGetEventList : RsiMessageProc
    {
        // RQ message code
        private const byte ISA_RQ_WNGGET = 86;

        // Includes GMT and local time
        private const byte EVENT_WITH_GMT = 88; 

        // Only includes local time
        private const byte EVENT_WITHOUT_GMT = 89; 

        // Size of our event list
        private const UInt16 MAX_EVENT_IN_LIST = 32; 

        // Parameters of the RQ
        private byte reservedByte ;

        // Datas from the reply message
        private byte withGmtOrNot ;
        /// <summary>
        /// Sets the size of the EventList array and the number of records the parse loop reads.
        /// </summary>
        private UInt16 eventCountInList ;
        /// <summary>
        /// Read from the reply and only exposed through EventCountRemaining; nothing in this class
        /// acts on it.
        /// </summary>
        private UInt16 eventCountRemaining ;
        /// <summary>
        /// Null until a reply has been parsed, then replaced by a new array on each parse.
        /// </summary>
        private Str_event[] eventList ;

        #region Properties

        public bool IsWithGmt
        {
            // True only when the reply's first byte equals 88; 89 or any other value reads as
            // false.
            get { return (this.withGmtOrNot == EVENT_WITH_GMT) ; }
        }

        public UInt16 EventCountInList
        {
            get { return this.eventCountInList ; }
        }

        public UInt16 EventCountRemaining
        {
            get { return this.eventCountRemaining ; }
        }

        public UInt16 EventMaxCountInList
        {
            // The same fixed 32 is written into every request body.
            get { return MAX_EVENT_IN_LIST ; }
        }

        public Str_event[] EventList
        {
            get { return this.eventList ; }
        }

        #endregion Properties

        /// <summary>
        /// Constructor
        /// </summary>
        public RsiGetEventList()
            : base()
        {
            // Set the request code
            requestCode = ISA_RQ_WNGGET ;

            // Set the request size
            requestSize = 25 ;  // 24 + 1

            // Initialize the class
            reservedByte = 0 ;
            // Counts start at zero, so the properties read zero before any reply.
            eventCountInList = 0 ;
            eventCountRemaining = 0 ;
        }

        public bool SendGetEventList(Stream theNetStream, 
                                     BinaryReader br,
                                     UInt16 destResNumber, 
                                     UInt16 rsiChannel)
        {
            try
            {
                bool status = true ;
                // Counts are cleared before sending, so a failed exchange leaves them at zero,
                // while EventList keeps whatever array the last parse produced.
                this.eventCountInList = 0 ;
                this.eventCountRemaining = 0 ;
                status = this.SendMessage(theNetStream, br, destResNumber, rsiChannel) ;

                return status ;
            }
            catch (System.IO.IOException e)
            {
                // An IOException is recorded as a timeout status, logged and rethrown. This catch
                // must precede the general one because C# requires the more specific type first.
                this.rsiStatus = RsiError.Rsi_Err_TimeOut ;
                OpcForm.OPCLog.Error("SendGetEventList : Timeout ", e) ;
                throw ;
            }
            catch (System.Exception e)
            {
                // Any other exception is recorded as a system-exception status, logged and
                // rethrown unchanged.
                this.rsiStatus = RsiError.Rsi_Err_SystemException ;
                OpcForm.OPCLog.Error("SendGetEventList : Exception ", e) ;
                throw ;
            }
            finally
            {
                // Dispose runs after success as well as after failure, so every call ends with it.
                this.Dispose() ;
            }
        }

        /// <summary>
        /// The body is four bytes: two zero reserved bytes, then the 16-bit maximum list size of
        /// 32. The branch picks the write helper by host byte order.
        /// </summary>
        public override void BuildBodyForNet(BinaryWriter bw)
        {
            bw.Write(reservedByte) ;
            bw.Write(reservedByte) ;

            if(BitConverter.IsLittleEndian) //Convert to big endian
                bw.WriteLittleEndianUInt16(MAX_EVENT_IN_LIST);
            else
                bw.Write(MAX_EVENT_IN_LIST);
        }

        public override void ReadBodyFromNet(BinaryReader br)
        {
            // The reply starts with one GMT flag byte and two 16-bit counts, followed by
            // eventCountInList records.
            this.withGmtOrNot = br.ReadByte() ;

            if(BitConverter.IsLittleEndian) //Convert to big endian
                this.eventCountInList = br.ReadLittleEndianUInt16();
            else
                this.eventCountInList = br.ReadUInt16();
            
            if(BitConverter.IsLittleEndian) //Convert to big endian
                this.eventCountRemaining = br.ReadLittleEndianUInt16();
            else
                this.eventCountRemaining = br.ReadUInt16();

            // A zero count yields an empty array and skips the loop entirely.
            this.eventList = new Str_event[eventCountInList] ;

            for (UInt16 i = 0 ; i < this.eventCountInList ; i++)
            {
                if(BitConverter.IsLittleEndian) //Convert to big endian
                {
                    // Each record starts with 17 fixed bytes: two 32-bit values, a 16-bit task ID,
                    // day, month, a 16-bit year, hour, minute and second.
                    this.eventList[i].eventNumber     = br.ReadLittleEndianUInt32() ;
                    this.eventList[i].eventArgument    = br.ReadLittleEndianUInt32() ;
                    this.eventList[i].taskID            = br.ReadLittleEndianUInt16() ;
                    this.eventList[i].eventDay          = br.ReadByte() ;
                    this.eventList[i].eventMonth        = br.ReadByte() ;
                    this.eventList[i].eventYear         = br.ReadLittleEndianUInt16() ;
                    // The year field arrives as an offset from 1900 and is made absolute here, in
                    // both byte-order branches.
                    this.eventList[i].eventYear += 1900 ;
                    this.eventList[i].eventHour         = br.ReadByte() ;
                    this.eventList[i].eventMinute       = br.ReadByte() ;
                    this.eventList[i].eventSecond       = br.ReadByte() ;
                }
                else
                {
                    this.eventList[i].eventNumber     = br.ReadUInt32() ;
                    this.eventList[i].eventArgument    = br.ReadUInt32() ;
                    this.eventList[i].taskID            = br.ReadUInt16() ;
                    this.eventList[i].eventDay          = br.ReadByte() ;
                    this.eventList[i].eventMonth        = br.ReadByte() ;
                    this.eventList[i].eventYear         = br.ReadUInt16() ;
                    this.eventList[i].eventYear += 1900 ;
                    this.eventList[i].eventHour         = br.ReadByte() ;
                    this.eventList[i].eventMinute       = br.ReadByte() ;
                    this.eventList[i].eventSecond       = br.ReadByte() ;
                }

                // The description follows as a one-byte length (0 to 255) and that many
                // characters, read with the reader's encoding.
                Byte msgLength = br.ReadByte() ;

                char[] eventMsg = new char[msgLength] ;
                eventMsg = br.ReadChars(eventMsg.Length) ;

                // 1 should be ignored
                br.ReadByte() ;

                // The string is built from whatever ReadChars returned, which can be shorter than
                // msgLength at the end of the stream.
                string s_msg = new string(eventMsg);

                this.eventList[i].eventDescription = s_msg ;
            }
        }
    }
}
