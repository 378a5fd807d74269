// RSI form of EtcpLockGetList: the same request and answer, framed for the serial link.
using System;
using System.Net.Sockets;
using System.IO;

namespace ZalveLia.OPC.DA
{
    /// <summary>
    /// Requests one page of the controller's locked-variable ranks, starting at a given rank, and
    /// keeps at most lockCountMax ranks from the answer.
    /// </summary>
    class RsiLockGetList : RsiMessageProc
    {
        const byte ISA_RQ_IO_LOCKEDLISTGET = 0x2a; /** Request Code of IoLockedListGet: code 42 (0x2a) */
        #region class data
        byte reservedByte;
        UInt16 lockStartRank;

        UInt16 lockCountMax;
        UInt16 lockTotalCount;
        UInt16 lockCountInList;

        uint[] lockList;
        int index; // Next element for caller.
        #endregion

        #region class properties

        /** Number of locks stored in the list. */
        public UInt16 LockCountInList
        {
            get { return lockCountInList; }
        }

        /** Total number of locks in the controller. */
        public UInt16 LockTotalCount
        {
            get { return lockTotalCount; }
        }

        /** Maximum number of locks that could be stored  */
        public UInt16 LockMaxCountInList
        {
            get { return lockCountMax; }
        }

        /** Next rank of the available list, 0 if no more */
        public uint NextLock
        {
            get
            {
                // With an empty answer this returns 0, so the caller cannot tell that apart from a
                // stored rank of 0; check LockCountInList first.
                if (this.lockCountInList == 0) // no locks in the answer.
                    return 0;

                uint nexRank = this.lockList[this.index];
                
                // The index stops at the last entry, so reading past the end keeps returning the
                // last rank and never throws.
                if (this.index < this.lockCountInList - 1)
                    this.index++;

                return nexRank;
            }
        }
        #endregion

        /** @brief constructor
        *   @param theAnswerMaxSize : maximum size of the answer in Bytes.*/
        public RsiLockGetList(uint theAnswerMaxSize)
        {
            this.requestCode = ISA_RQ_IO_LOCKEDLISTGET;
            this.requestSize = 15; /* Request Size of IoLockedListGet : 15Bytes */
            this.reservedByte = 0;
            this.lockStartRank = 0;

            // Reserves 17 bytes of overhead in total. Example: a 256-byte answer leaves 239 bytes,
            // 239 / 4 = 59 ranks. Any value below 17 wraps the unsigned value around and gives a
            // huge count.
            theAnswerMaxSize -= 8;   //  message header, error code and etc...
            theAnswerMaxSize -=1;    //  reserved bitbucket
            theAnswerMaxSize -=1;    //  reserved bitbucket
            theAnswerMaxSize -=2;    //  error code
            theAnswerMaxSize -=2;    //  Max count
            theAnswerMaxSize -=2;    //  Total count
            theAnswerMaxSize -=1;    //  Lock Count in list

            // Each rank is a 4-byte uint. The cast to UInt16 truncates a result above 65535.
            lockCountMax = (UInt16)(theAnswerMaxSize / 4);
            lockCountInList = 0;
            lockTotalCount = 0;
            lockList = new uint[this.lockCountMax];
            index = 0;
        }

        /** Reset the index of the next available lock in list. It must be done before any call to NextLock.*/
        public void ResetListIndex()
        {
            this.index = 0;
        }
        /** @brief Send the request about how many locks there are in the controller 
         *  @brief then returns the buffer. */
        public bool SendLockGetList(Stream theNetStream, BinaryReader br, UInt16 theStartRank, UInt16 destResNumber, UInt16 rsiChannel)
        {
            try
            {
                bool bRetVal = true;

                // The counts are cleared before sending, so if the exchange fails the results read
                // as empty rather than left over from an earlier call.
                this.lockTotalCount = 0;
                this.lockCountInList = 0;
                this.index = 0;
                this.lockStartRank = theStartRank;

                bRetVal = SendMessage(theNetStream, br, destResNumber, rsiChannel);

                return bRetVal;
            }
            catch (IOException e)
            {
                this.rsiStatus = RsiError.Rsi_Err_TimeOut;
                OpcForm.OPCLog.Error("SendLockGetList : Timeout ", e);
                throw;
            }
            catch (Exception e)
            {
                this.rsiStatus = RsiError.Rsi_Err_SystemException;
                OpcForm.OPCLog.Error("SendLockGetList : Exception ", e);
                throw;
            }
            finally
            {
                Dispose();
            }
        }
        /// <summary>
        /// The body is the reserved byte, then the start rank, then the maximum count the answer
        /// may hold.
        /// </summary>
        public override void BuildBodyForNet(BinaryWriter bw)
        {
            bw.Write(this.reservedByte);
            if (BitConverter.IsLittleEndian == true)
                bw.WriteLittleEndianUInt16(this.lockStartRank);
            else
                bw.Write(this.lockStartRank);

            if (BitConverter.IsLittleEndian == true)
                bw.WriteLittleEndianUInt16(this.lockCountMax);
            else
                bw.Write(this.lockCountMax);
        }

        public override void ReadBodyFromNet(BinaryReader br)
        {
            if (BitConverter.IsLittleEndian == true)
            this.lockStartRank = br.ReadLittleEndianUInt16();
            else
                this.lockStartRank = br.ReadUInt16();

            if (BitConverter.IsLittleEndian == true)
            this.lockTotalCount = br.ReadLittleEndianUInt16();
            else
                this.lockTotalCount = br.ReadUInt16();

            UInt16 countInAnswer;
            if (BitConverter.IsLittleEndian == true)
            countInAnswer = br.ReadLittleEndianUInt16();
            else
                countInAnswer = br.ReadUInt16();

            // The list is clipped to its own capacity, so a controller that returns more ranks
            // than asked cannot overrun lockList.
            this.lockCountInList = Math.Min(countInAnswer, this.lockCountMax);
            
            // Every rank in the answer is still read, including ones that are dropped, so the
            // stream stays aligned for whatever follows.
            for (UInt16 i = 0; i < countInAnswer; i++)
            {
                uint rank;
                if (BitConverter.IsLittleEndian == true)
                rank = br.ReadLittleEndianUInt32();
                 else
                    rank = br.ReadUInt32();

                if (i < this.lockCountInList)
                    this.lockList[i] = rank;
            }
        }
    }
}
