using System;
using System.Net.Sockets;
using System.IO;
//-----------------------------------------------------------------------------

namespace ZalveLia.OPC.DA
{
    /// <summary>
    /// Same wire layout and paging rules as EtcpLockGetList, but built on CipMessageProc.
    /// </summary>
    class CipLockGetList : CipMessageProc
    {
        const byte ISA_RQ_IO_LOCKEDLISTGET = 0x2a; /** Request Code of ISA_RQ_IO_LOCKEDLISTGET :Code 42(0x2a) */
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
                // Returns 0 when the answer was empty, which is indistinguishable from a rank of
                // 0.
                if (this.lockCountInList == 0) // no locks in the answer.
                    return 0;

                uint nexRank = this.lockList[this.index];
                
                // The index stays on the last entry once it is reached; call ResetListIndex to
                // start reading again from the first.
                if (this.index < this.lockCountInList - 1)
                    this.index++;

                return nexRank;
            }
        }
        #endregion

        /** @brief constructor
        *   @param theAnswerMaxSize : maximum size of the answer in Bytes.*/
        public CipLockGetList(uint theAnswerMaxSize)
        {
            this.requestCode = ISA_RQ_IO_LOCKEDLISTGET;
            this.requestSize = 15; /* Request Size of IoLockedListGet : 15Bytes */
            this.reservedByte = 0;
            this.lockStartRank = 0;

            // Removes 17 bytes of overhead. Example: 512 - 17 = 495, 495 / 4 = 123 ranks. Inputs
            // under 17 underflow.
            theAnswerMaxSize -= 8;   //  message header, error code and etc...
            theAnswerMaxSize -=1;    //  reserved bitbucket
            theAnswerMaxSize -=1;    //  reserved bitbucket
            theAnswerMaxSize -=2;    //  error code
            theAnswerMaxSize -=2;    //  Max count
            theAnswerMaxSize -=2;    //  Total count
            theAnswerMaxSize -=1;    //  Lock Count in list

            // The result is truncated to UInt16 and also sizes lockList.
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
        public bool SendLockGetList(NetworkStream theNetStream, BinaryReader br, UInt16 theStartRank, UInt16 notificationID)
        {
            try
            {
                bool bRetVal = true;

                // The results are cleared so that a failed exchange leaves an empty list.
                this.lockTotalCount = 0;
                this.lockCountInList = 0;
                this.index = 0;
                this.lockStartRank = theStartRank;

                bRetVal = SendMessage(theNetStream, br, notificationID);

                return bRetVal;
            }
            catch (IOException e)
            {
                this.etcpStatus = EtcpError.Etcp_Err_TimeOut;
                OpcForm.OPCLog.Error("SendLockGetList : Timeout ", e);
                throw;
            }
            catch (Exception e)
            {
                this.etcpStatus = EtcpError.Etcp_Err_SystemException;
                OpcForm.OPCLog.Error("SendLockGetList : Exception ", e);
                throw;
            }
            finally
            {
                Dispose();
            }
        }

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

            // Keeps at most lockCountMax ranks, which guards lockList against an oversized answer.
            this.lockCountInList = Math.Min(countInAnswer, this.lockCountMax);

            // Surplus ranks are still read off the stream to keep it aligned, then thrown away.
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
//-----------------------------------------------------------------------------
