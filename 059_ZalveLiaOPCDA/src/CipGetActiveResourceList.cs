/*
 * Requests the list of running resources from the controller and serves the reply one number at a
 * time. SendGetActiveResourceList clears the previous reply state, then passes the request to the
 * inherited SendMessage. BuildBodyForNet writes a reserved byte and the fixed list capacity of 32.
 * ReadBodyFromNet parses the total count, the count carried in this reply, and that many resource
 * numbers. Callers then walk the reply through NextActiveResource and use ResetListIndex to start
 * over.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.IO;

namespace ZalveLia.OPC.DA
{
    class CipGetActiveResourceList:CipMessageProc
    {
        private const byte  ISA_RQ_CMG_RES_ACTIVELISTGET	= 0x53;		/* Get list of active (running) resources						*/

        private const byte  MAX_RESOURCES_IN_LIST           = 32;       // Max Resources List - 32


        #region Fields creation
        private byte reservedByte;                              // Reserved and should be set to 0
        private UInt16 resourceCountMax;                        // should be sent 32
        private UInt16 activeResourceCount;                     // number of actve resources according to server
        private UInt16 activeResourceCountInList;               // number of resource per iteration (32)
        private UInt16[] activeResourceList;                    // List of Number Active Resources

        private int index;
        #endregion

        public UInt16 ActiveResourceCount
        {
            get { return this.activeResourceCount; }
        }

        /// <summary>
        /// Returns the entry at the cursor and advances the cursor, but never past the last entry,
        /// so the last number repeats after the end: for a reply {3, 7}, successive reads give 3,
        /// 7, 7, 7. Returns 0 while the reply held no entries. This also covers the state before
        /// any reply, when the array is still null.
        /// </summary>
        public UInt16 NextActiveResource
        {
            get
            {
                if (activeResourceCountInList != 0)
                {
                    UInt16 currentActiveResource = activeResourceList[index];
                    if (index < activeResourceCountInList - 1) index++;
                    return currentActiveResource;
                }
                else
                    return 0;
            }
        }

        public CipGetActiveResourceList()
        {
            this.requestCode = ISA_RQ_CMG_RES_ACTIVELISTGET;
            this.requestSize = ETCP_SYS_CTRL_REQ_SIZE;
            reservedByte = 0;
            resourceCountMax = MAX_RESOURCES_IN_LIST;       // Always in Get list of active resources
            activeResourceCountInList = 0;
            activeResourceCount = 0;
            index = 0;
        }

        public void ResetListIndex()
        {
            index = 0;
        }

        public bool SendGetActiveResourceList(NetworkStream theNetStream, BinaryReader br, UInt16 notificationID)
        {
            try
            {
                bool bResponse = true;

                // Clearing the counts and cursor before sending means that if the send fails,
                // NextActiveResource returns 0 rather than entries left over from an earlier
                // reply.
                activeResourceCount = 0;
                // received the MAX_RESOURCES_IN_LIST for max resources 

                activeResourceCountInList = 0;

                index = 0;

                bResponse = SendMessage(theNetStream, br, notificationID);
                return bResponse;
            }
            catch (System.IO.IOException ex)
            {
                etcpStatus = EtcpError.Etcp_Err_TimeOut;
                OpcForm.OPCLog.Error("SendGetActiveResourceList : Timeout ", ex);
                throw;
            }
            catch (Exception e)
            {
                etcpStatus = EtcpError.Etcp_Err_SystemException;
                OpcForm.OPCLog.Error("SendGetActiveResourceList : Exception ", e);
                throw;
            }
            finally
            {
                // Runs after every attempt, whether SendMessage returned or an exception was
                // logged and rethrown.
                Dispose();
            }
        }

        #region EtcpMessageProc Implementation

        public override void BuildBodyForNet(BinaryWriter bw)
        {
            //reserved byte
            bw.Write(this.reservedByte);
            // On a little-endian host the helper reverses the two bytes, so 32 (0x0020) goes out
            // as 0x00 then 0x20.
            if (System.BitConverter.IsLittleEndian) { bw.WriteLittleEndianUInt16(resourceCountMax); }
            else { bw.Write(resourceCountMax); }
        }

        #endregion

        #region EtcpMessageProc Implementation

        public override void ReadBodyFromNet(BinaryReader br)
        {
            if (System.BitConverter.IsLittleEndian) { activeResourceCount = br.ReadLittleEndianUInt16(); }
            else { activeResourceCount = br.ReadUInt16(); }

            if (System.BitConverter.IsLittleEndian) { activeResourceCountInList = br.ReadLittleEndianUInt16(); }
            else { activeResourceCountInList = br.ReadUInt16(); }

            // The array is sized from the second field of the reply, not from resourceCountMax,
            // and is replaced on every reply.
            activeResourceList = new UInt16[activeResourceCountInList];

            for (UInt16 i = 0; i < activeResourceCountInList; i++)
            {
                if (System.BitConverter.IsLittleEndian) { activeResourceList[i] = br.ReadLittleEndianUInt16(); }
                else { activeResourceList[i]= br.ReadUInt16(); }
            }
        }
        #endregion

    }
}
