/*
 * Asks the module for its list of active resources, at most 32 entries per reply, and lets callers
 * walk the returned list. SendGetActiveResourceList clears the counts and the cursor, then sends
 * the request. ReadBodyFromNet fills the total count, the in-list count and the array.
 * NextActiveResource then hands out one entry per call from a cursor that ResetListIndex rewinds.
 */
using System;
using System.IO;
using System.Net.Sockets;
using Softing.OPCToolbox;

namespace ZalveLia.OPC.DA
{
    class EtcpGetActiveResourceList : EtcpMessageProc
    {
        private const byte ISA_RQ_CMG_RES_ACTIVELISTGET = 0x53;
        
        private const byte MAX_RESOURCES_IN_LIST = 32;

        private byte reservedByte;
        /// <summary>
        /// Sent in the request body as the largest number of entries wanted; it is set from
        /// MAX_RESOURCES_IN_LIST and is not changed afterwards.
        /// </summary>
        private ushort resourceCountMax;    //maximum number of resource in list

        private ushort activeResourceCount; //number of resources in the whole module
        private ushort activeResourceCountInList; //number of resources in this truncated list

        private ushort[] activeResourceList;    //the active resourceis
        /// <summary>
        /// Cursor into activeResourceList for NextActiveResource. It is reset by ResetListIndex and
        /// by every send, and it never moves past the last entry.
        /// </summary>
        private int index;

        #region CIP Responses (the data)
        public ushort ActiveResourceCount
        {
            get { return (activeResourceCount); }
        }
        
        #endregion
        #region Accessors (the data)

        /// <summary>
        /// Returns the entry at the cursor, then advances, but the cursor halts on the last entry.
        /// For a list {5, 7, 9}, successive reads give 5, 7, 9, 9, 9. With an empty list the getter
        /// returns 0, which cannot be told apart from a resource numbered 0.
        /// </summary>
        public ushort NextActiveResource
        {
            get 
            {
                if (this.activeResourceCountInList != 0)
                {
                    ushort currentActiveResource = this.activeResourceList[index];
                    if (index < (this.activeResourceCountInList - 1))
                    {
                        index++;
                    }
                    return (currentActiveResource);
                }
                else
                {
                    return (0);
                }
            }
        }
        #endregion


        public EtcpGetActiveResourceList()
        {
            this.requestCode = ISA_RQ_CMG_RES_ACTIVELISTGET;
            this.requestSize = 13;
            this.reservedByte = 0x00;
            this.resourceCountMax = MAX_RESOURCES_IN_LIST;
            this.activeResourceCountInList = 0;
            this.activeResourceCount = 0;
            this.index = 0;
        }

        public void ResetListIndex()
        {
            this.index = 0;
        }
        public bool SendGetActiveResourceList(NetworkStream theNetStream, 
                                          BinaryReader br,
                                          ushort notificationID)
        {
            try
            {

                bool retValue = true;
                //init return fields on request
                this.activeResourceCount = 0;
                // With the in-list count at 0, NextActiveResource returns 0 until a new reply is
                // parsed, even though the previous array object is kept.
                this.activeResourceCountInList = 0;
                this.index = 0;
                //proceed    
                retValue = SendMessage(theNetStream, br, notificationID);
                return (retValue);
            }
            catch (IOException e)
            {
                this.etcpStatus = EtcpError.Etcp_Err_TimeOut;
                OpcForm.OPCLog.Error("SendGetActiveResourceList : Timeout ", e);
                throw;
            }
            catch (Exception e)
            {
                this.etcpStatus = EtcpError.Etcp_Err_SystemException;
                OpcForm.OPCLog.Error("SendGetActiveResourceList : Exception ", e);
                throw;
            }
            finally
            {
                Dispose();
            }
        }
        /// <summary>
        /// The body is the reserved byte followed by the requested maximum as a UInt16.
        /// </summary>
        public override void BuildBodyForNet(System.IO.BinaryWriter bw)
        {
            bw.Write(this.reservedByte);
            if (BitConverter.IsLittleEndian)
                bw.WriteLittleEndianUInt16(this.resourceCountMax);
            else
                bw.Write(this.resourceCountMax);
        }
        /// <summary>
        /// Reads the total count, then the in-list count, then exactly that many UInt16 entries
        /// into a freshly sized array. The array length follows the received in-list count only, so
        /// a count of 0 yields an empty array.
        /// </summary>
        public override void ReadBodyFromNet(System.IO.BinaryReader br)
        {
            if (BitConverter.IsLittleEndian)
                this.activeResourceCount = br.ReadLittleEndianUInt16();
            else
                this.activeResourceCount = br.ReadUInt16();
            
            if (BitConverter.IsLittleEndian)
                this.activeResourceCountInList = br.ReadLittleEndianUInt16();
            else
                this.activeResourceCountInList = br.ReadUInt16();
            this.activeResourceList = new ushort[this.activeResourceCountInList];
            for (ushort i = 0; i < this.activeResourceCountInList; i++)
            {
                if (BitConverter.IsLittleEndian)
                    this.activeResourceList[i] = br.ReadLittleEndianUInt16();
                else
                    this.activeResourceList[i] = br.ReadUInt16();
            }
        }
    }
}
