/*
 * Requests the list of active resources, request code 83, asking for at most 32 entries, and lets
 * the caller walk the returned ids. SendGetActiveResourceList clears the counts and the cursor,
 * then calls SendMessage. BuildBodyForNet writes a reserved byte and the 16-bit maximum.
 * ReadBodyFromNet reads the total active count, the count in the list and that many 16-bit ids.
 * NextActiveResource then hands out ids from a shared index, which ResetListIndex rewinds.
 */
using System;
using System.IO;

namespace ZalveLia.OPC.DA
{
    class RsiGetActiveResourceList : RsiMessageProc
    {
        const byte ISA_RQ_CMG_RES_ACTIVELISTGET = 83;
        const byte MAX_RESOURCES_IN_LIST = 32;  // max rsi active resource in list to 32

        private byte reservedByte;
        private UInt16 resourceCountMax;        // request max resource to return
        private UInt16 activeResourceCount;     // real number of active rsi 
        private UInt16 activeResourceCountInList;// real number of rsi ids in list 

        private UInt16[] activeResourceList;
        private int index;

        public UInt16 ActiveResourceCount
        {
            get { return activeResourceCount; }
        }

        // get the next resource from the returned list
        // RETURNS: 0 if the list is empty
        public UInt16 NextActiveResource
        {
            get
            {
                // The index stops at the last entry instead of wrapping, so reads past the end
                // keep returning the last id. For the list {5, 9}, successive reads give 5, 9, 9,
                // 9. The count check also avoids touching the array before any reply has created
                // it.
                if (activeResourceCountInList != 0)
                {
                    UInt16 rsiID = activeResourceList[index];
                    if (index < activeResourceCountInList-1) index += 1;
                    return rsiID;
                }
                return 0;
            }
        }

        // constructor
        public RsiGetActiveResourceList()
            : base()
        {
            requestCode = ISA_RQ_CMG_RES_ACTIVELISTGET;
            requestSize = 24;
            reservedByte = 0;
            resourceCountMax = MAX_RESOURCES_IN_LIST;
            activeResourceCountInList = 0;
            activeResourceCount = 0;
            index = 0;
        }

        /// <summary>
        /// Rewinds the cursor so the same list can be walked again without sending a new request.
        /// </summary>
        public void ResetListIndex() {
            index = 0;
        }

        //-------------------------------------------

        public bool SendGetActiveResourceList(Stream theNetStream, BinaryReader br, UInt16 destResNumber, UInt16 rsiChannel)
        {
            try
            {
                bool retVal = true;

                // With the in-list count cleared, a failed send leaves NextActiveResource
                // returning 0 instead of ids from an earlier reply.
                activeResourceCount = 0;
                activeResourceCountInList = 0;
                index = 0;
                retVal &= SendMessage(theNetStream, br, destResNumber, rsiChannel);
                return retVal;
            }
            catch (IOException e)
            {
                rsiStatus = RsiError.Rsi_Err_TimeOut;
                OpcForm.OPCLog.Error("SendGetActiveResourceList : Timeout ", e);
                throw;
            }
            catch (Exception e)
            {
                rsiStatus = RsiError.Rsi_Err_SystemException;
                OpcForm.OPCLog.Error("SendGetActiveResourceList : Exception ", e); ;
                throw;
            }
            finally
            {
                Dispose();
            }
        }
        public override void BuildBodyForNet(BinaryWriter bw)
        {
            bw.Write(reservedByte);
            if (BitConverter.IsLittleEndian) bw.WriteLittleEndianUInt16(resourceCountMax);
            else bw.Write(resourceCountMax);
        }
        public override void ReadBodyFromNet(BinaryReader br)
        {
            if (BitConverter.IsLittleEndian) activeResourceCount = br.ReadLittleEndianUInt16(); 
            else activeResourceCount = br.ReadUInt16();

            if (BitConverter.IsLittleEndian) activeResourceCountInList = br.ReadLittleEndianUInt16(); 
            else activeResourceCountInList = br.ReadUInt16();

            // The array is sized from the count in the reply, not from resourceCountMax, so the
            // received count alone decides how many ids are read. A count of 0 gives an empty
            // array.
            activeResourceList = new UInt16[activeResourceCountInList];
            for (UInt16 i = 0; i < activeResourceCountInList; i++) 
            {
                if (BitConverter.IsLittleEndian) activeResourceList[i] = br.ReadLittleEndianUInt16();
                else activeResourceList[i] = br.ReadUInt16();
            }
        }
    }
}
