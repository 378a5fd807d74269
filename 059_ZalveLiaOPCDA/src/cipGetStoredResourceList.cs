/*
 * Asks the controller for the resources it has stored and lets the caller walk through the
 * returned numbers. SendGetStoredResourceList clears the counts and the cursor before calling the
 * inherited SendMessage. BuildBodyForNet asks for up to 32 entries, and ReadBodyFromNet reads a
 * total count, a list count and that many 16-bit resource numbers into a new array.
 * NextStoredResource then hands out the entries one by one from the shared index, which
 * ResetListIndex puts back to the start.
 */
using System;
using System.Net.Sockets;
using System.IO;
//-----------------------------------------------------------------------------

namespace ZalveLia.OPC.DA
{
    class CipGetStoredResourceList : CipMessageProc
    {
        const byte ISA_RQ_CMG_RES_STOREDLISTGET = 0x54;      /** Request Code of CMG_RES_STOREDLISTGET :Code 84(0x54) */
        /// <summary>
        /// The entry count sent in the request through resourceCountMax.
        /// </summary>
        const byte MAX_RESOURCES_IN_LIST = 32;
        #region class data
        byte reservedByte;
        UInt16 resourceCountMax;

        /// <summary>
        /// Read from the answer separately from the list count that sizes storedResourceList.
        /// </summary>
        UInt16 storedResourceCount;
        UInt16 storedResourceCountInList;
        /// <summary>
        /// Allocated anew by each answer with exactly storedResourceCountInList entries; it is null
        /// until the first answer has been read.
        /// </summary>
        UInt16[] storedResourceList;
        int index; // Next element for caller.
        #endregion

        #region class properties

        /** Total number of stored resources in the controller. */
        public UInt16 StoredResourceCount
        {
            get { return storedResourceCount; }
        }
        #endregion

        /** @brief constructor */
        public CipGetStoredResourceList()
        {
            this.requestCode = ISA_RQ_CMG_RES_STOREDLISTGET;
            this.requestSize = 13; /* Request Size of CMG_RES_STOREDLISTGET : 13Bytes */
            this.reservedByte = 0;

            resourceCountMax = MAX_RESOURCES_IN_LIST;
            storedResourceCountInList = 0;
            storedResourceCount = 0;
            index = 0;
        }

        public void ResetListIndex()
        {
            index = 0;
        }

        /// <summary>
        /// Returns the entry at index and then advances, except at the last entry, so reads past
        /// the end repeat the last number; with 3 entries and index 0, reads give entries 0, 1, 2,
        /// 2. An empty list yields 0.
        /// </summary>
        public UInt16 NextStoredResource
        {
            get
            {
                if (storedResourceCountInList == 0) // no resources in the answer.
                    return 0;
                UInt16 theResource = this.storedResourceList[index];
                if (index < storedResourceCountInList - 1)
                    index++;
                return theResource;
            }
        }

        /** @brief Send the request for the list of resources stored in the controller */
        public bool SendGetStoredResourceList(NetworkStream theNetStream, BinaryReader br, UInt16 notificationID)
        {
            try
            {
                bool bRetVal = true;
                // Zeroing the list count means NextStoredResource returns 0 if the exchange fails
                // before an answer is read.
                storedResourceCount = 0;
                storedResourceCountInList = 0;
                index = 0;

                bRetVal = SendMessage(theNetStream, br, notificationID);

                return bRetVal;
            }
            catch (IOException e)
            {
                this.etcpStatus = EtcpError.Etcp_Err_TimeOut;
                OpcForm.OPCLog.Error("SendGetStoredResourceList : Timeout ", e);
                throw;
            }
            catch (Exception e)
            {
                this.etcpStatus = EtcpError.Etcp_Err_SystemException;
                OpcForm.OPCLog.Error("SendGetStoredResourceList : Exception ", e);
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
                bw.WriteLittleEndianUInt16(this.resourceCountMax);
            else
                bw.Write(this.resourceCountMax);
        }

        public override void ReadBodyFromNet(BinaryReader br)
        {
            if (BitConverter.IsLittleEndian == true)
            storedResourceCount = br.ReadLittleEndianUInt16();
            else
                storedResourceCount = br.ReadUInt16();

            if (BitConverter.IsLittleEndian == true)
            this.storedResourceCountInList = br.ReadLittleEndianUInt16();
            else
                this.storedResourceCountInList = br.ReadUInt16();
            // The array is sized from the answer's count, not the 32 requested, so a larger count
            // is still stored in full.
            this.storedResourceList = new UInt16[storedResourceCountInList];

            for (UInt16 i = 0; i < storedResourceCountInList; i++)
            {
                if (BitConverter.IsLittleEndian == true)
                storedResourceList[i] = br.ReadLittleEndianUInt16();
                else
                    storedResourceList[i] = br.ReadUInt16();
            }
        }
    }
}
//-----------------------------------------------------------------------------
