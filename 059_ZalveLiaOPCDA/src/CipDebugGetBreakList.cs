/*
 * Requests one page of breakpoints for a POU and lets the caller walk the reply one entry at a
 * time. SendDebugGetBreakList clears the counters and cursor, stores the start rank and POU
 * number, then calls the inherited SendMessage. BuildBodyForNet and ReadBodyFromNet are the
 * overrides that write the request body and decode the reply into the fixed 32-slot
 * breakpointList. The caller then reads the counts and pulls entries through NextBreakpoint, and
 * calls ResetListIndex to walk the list again.
 */
using System;
using System.IO;
using System.Net.Sockets;

namespace ZalveLia.OPC.DA
{
    internal class CipDebugGetBreakList : CipMessageProc
    {
        private const byte ISA_RQ_DBG_BKP_LIST_GET = 55;
        /// <summary>
        /// Page size: the request asks for at most this many entries, and the list array has
        /// exactly this many slots, so every entry the reply can hold fits.
        /// </summary>
        private const ushort MAX_BREAKPOINT_IN_LIST = 32;
        private byte reservedByte;
        private ushort breakpointStartRank;
        private ushort pouNumber;
        private ushort breakpointTotalCount;
        private ushort breakpointCountInList;
        private Str_breakpoint[] breakpointList;
        /// <summary>
        /// Cursor for NextBreakpoint. It is zeroed by the constructor, by ResetListIndex and by
        /// each send, and it only advances while below breakpointCountInList - 1.
        /// </summary>
        private int index;

        public ushort BreakpointCountInList
        {
            get { return breakpointCountInList; }
        }

        public ushort BreakpointTotalCount
        {
            get { return breakpointTotalCount; }
        }

        public ushort BreakpointMaxCountInList
        {
            get { return MAX_BREAKPOINT_IN_LIST; }
        }

        /// <summary>
        /// Returns the entry at the cursor, then advances the cursor unless it already sits on the
        /// last entry, so past the end the last breakpoint keeps coming back. With 3 entries,
        /// successive calls return slots 0, 1, 2, 2, 2. With no entries it returns a value whose
        /// pouNumber and stepID are both 0.
        /// </summary>
        public Str_breakpoint NextBreakpoint
        {
            get
            {
                Str_breakpoint br;

                if (this.breakpointCountInList != 0)
                {
                    br = this.breakpointList[index];
                    if (index < (this.breakpointCountInList - 1))
                        index++;
                    return br;
                }
                else
                {
                    Str_breakpoint nullBr;

                    nullBr.pouNumber = 0;
                    nullBr.stepID = 0;
                    return nullBr;
                }
            }
        }

        /// <summary>
        /// Constructor of the CipDebugGetBreakList Class
        /// </summary>
        public CipDebugGetBreakList()
            : base()
        {
            this.requestCode = ISA_RQ_DBG_BKP_LIST_GET;
            this.requestSize = 13 + 4;
            this.reservedByte = 0;
            this.breakpointStartRank = 0;
            this.pouNumber = 0;
            this.breakpointCountInList = 0;
            this.breakpointTotalCount = 0;
            // Allocated once here and reused by every reply; slots beyond the current count keep
            // values from earlier replies.
            this.breakpointList = new Str_breakpoint[MAX_BREAKPOINT_IN_LIST];
            this.index = 0;
        }

        public void ResetListIndex()
        {
            index = 0;
        }

        /// <summary>
        /// Send the Debug Get Break List request and Receive the response
        /// </summary>
        /// <param name="theNetStream">i communication network stream</param>
        /// <param name="br">i network stream reader</param>
        /// <param name="theStartRank">i the rank of the first breakpoint to return in the response</param>
        /// <param name="thePouNumber">i the number of the ZalveLia POU</param>
        /// <param name="notificationID">i a client refence number for asynchronous service call</param>
        /// <returns>false if a fatal internal error had occurred</returns>
        public bool SendDebugGetBreakList(NetworkStream theNetStream, BinaryReader br, ushort theStartRank, ushort thePouNumber, ushort notificationID)
        {
            try
            {
                bool status = true;

                // Clearing the counts and cursor first means that, if no reply body is decoded,
                // NextBreakpoint reports the empty case instead of stale entries.
                this.breakpointTotalCount = 0;
                this.breakpointCountInList = 0;
                this.index = 0;
                this.breakpointStartRank = theStartRank;
                this.pouNumber = thePouNumber;
                status = this.SendMessage(theNetStream, br, notificationID);

                return status;
            }
            catch (System.IO.IOException io)
            {
                this.etcpStatus = EtcpError.Etcp_Err_TimeOut;             // report the error
                OpcForm.OPCLog.Error("SendDebugGetBreakList : Timeout ", io);
                // The exception is rethrown after the status is set, so a timeout reaches the
                // caller as an exception, not as a false return.
                throw;
            }
            catch (Exception ex)
            {
                this.etcpStatus = EtcpError.Etcp_Err_SystemException;     // report the error
                OpcForm.OPCLog.Error("SendDebugGetBreakList : Exception ", ex);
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
            // Request body is 7 bytes: a reserved byte, the start rank, the requested count
            // (always MAX_BREAKPOINT_IN_LIST) and the POU number, with each 16-bit value written
            // through the IsLittleEndian branch.
            bw.Write(this.reservedByte);
            if (BitConverter.IsLittleEndian)
                bw.WriteLittleEndianUInt16(this.breakpointStartRank);
            else
                bw.Write(this.breakpointStartRank);
            if (BitConverter.IsLittleEndian)
                bw.WriteLittleEndianUInt16(MAX_BREAKPOINT_IN_LIST);
            else
                bw.Write(MAX_BREAKPOINT_IN_LIST);
            if (BitConverter.IsLittleEndian)
                bw.WriteLittleEndianUInt16(this.pouNumber);
            else
                bw.Write(this.pouNumber);
        }

        /// <summary>
        /// Read the body of the frame from the net stream
        /// </summary>
        /// <param name="br">i BinaryReader that contains the body of the frame</param>
        public override void ReadBodyFromNet(BinaryReader br)
        {
            // Reply layout: the echoed start rank, the total breakpoint count, the number of
            // entries in this reply, then that many 6-byte entries, each a 16-bit POU number
            // followed by a 32-bit step ID.
            if (BitConverter.IsLittleEndian)
                this.breakpointStartRank = br.ReadLittleEndianUInt16();
            else
                this.breakpointStartRank = br.ReadUInt16();
            if (BitConverter.IsLittleEndian)
                this.breakpointTotalCount = br.ReadLittleEndianUInt16();
            else
                this.breakpointTotalCount = br.ReadUInt16();
            ushort countReceived;
            if (BitConverter.IsLittleEndian)
                countReceived = br.ReadLittleEndianUInt16();
            else
                countReceived = br.ReadUInt16();
            // Every announced entry is read even when it cannot be stored, so the reader stays
            // aligned on the stream. With 40 entries announced, 240 bytes are consumed and only
            // the first 32 are kept.
            for (ushort i = 0; i < countReceived; i++)
            {
                ushort pou;
                uint step;
                if (BitConverter.IsLittleEndian)
                {
                    pou = br.ReadLittleEndianUInt16();
                    step = br.ReadLittleEndianUInt32();
                }
                else
                {
                    pou = br.ReadUInt16();
                    step = br.ReadUInt32();
                }
                if (i < this.breakpointList.Length)
                {
                    this.breakpointList[i].pouNumber = pou;
                    this.breakpointList[i].stepID = step;
                }
            }
            // Capped at the array length, so NextBreakpoint never indexes past slot 31; 40
            // received gives 32 here.
            this.breakpointCountInList = (ushort)Math.Min(countReceived, this.breakpointList.Length);
        }
    }
}
