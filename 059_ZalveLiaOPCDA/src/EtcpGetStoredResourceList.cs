using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;

namespace ZalveLia.OPC.DA
{
    #region Stored Resource List Get Messages
    /// <summary>
    /// Stored Resource List Get Message preparation
    ///  <br>Object contains Body of OPC->ET-TCP message asking a TCP/IP target for list of stored Resources</br>
    /// <br>It also decodes the ET-Tcp message back from the target.</br>
    /// </summary>
    internal class EtcpGetStoredResourceList : EtcpMessageProc
    {

        /// <summary>
        /// Request code sent to the target for the list of stored resources.
        /// </summary>
        private const byte ISA_RQ_CMG_RES_STOREDLISTGET = 0x54;

        /// <summary>
        /// The most entries asked for in one reply; 0x20 is 32.
        /// </summary>
        private const byte MAX_RESOURCES_IN_LIST = 0x20;

        // attributes
        private byte reservedByte;
        /// <summary>
        /// Sent in the request as the largest number of resource numbers the reply may hold.
        /// </summary>
        private UInt16 resourceCountMax;
        /// <summary>
        /// Total stored on the target, which can exceed the count actually returned in the list.
        /// </summary>
        private UInt16 storedResourceCount;
        private UInt16 storedResourceCountInList;
        private UInt16[] storedResourceList;
        private int index;

        // Properties read only
        public UInt16 StoredResourceCount { get { return storedResourceCount; } }

        // public methods
        // the constructor
        public EtcpGetStoredResourceList()
        {
            requestCode = ISA_RQ_CMG_RES_STOREDLISTGET;
            requestSize = 13;
            reservedByte = 0x00;
            resourceCountMax = MAX_RESOURCES_IN_LIST;
            storedResourceCountInList = 0;
            storedResourceCount = 0;
            index = 0;
        }

        /// <summary>
        /// Reset index of resource list
        /// </summary>
        public void ResetListIndex()
        {
            index = 0;
        }

        // public methods
        /// <summary>
        /// Get next resource number on the internal resource list.
        /// </summary>
        public UInt16 NextStoredResource
        {
            // Returns 0 on an empty list, and once at the last entry it keeps returning that last
            // entry, so callers must bound iteration by the list count, not by a 0 result.
            get
            {
                if (storedResourceCountInList > 0)
                {
                    UInt16 ret = storedResourceList[index];
                    if (index < (storedResourceCountInList - 1)) index++;
                    return ret;
                }
                return 0;
            }
        }

        /// <summary>
        /// This call formats a stored resource list request and reads back the answer.
        /// </summary>
        /// <param name="theNetStream">NetWork Stream</param>
        /// <param name="br">Binary Reader</param>
        /// <param name="notificationID">Notification id</param>
        /// <returns>TRUE if function success</returns>
        public bool SendGetStoredResourceList(NetworkStream theNetStream, BinaryReader br, UInt16 notificationID)
        {
            Boolean bAnswer = true;
            // Counts and cursor reset before sending so a failed call reads as an empty list.
            storedResourceCount = 0;
            storedResourceCountInList = 0;
            index = 0;

            try
            {
                bAnswer = base.SendMessage(theNetStream, br, notificationID);
                return bAnswer;
            }
            catch (IOException ioe)
            {
                etcpStatus = EtcpError.Etcp_Err_TimeOut;
                OpcForm.OPCLog.Error("SendGetStoredResourceList : Timeout ", ioe);
                throw;
            }
            catch (Exception e)
            {
                etcpStatus = EtcpError.Etcp_Err_SystemException;
                OpcForm.OPCLog.Error("SendGetStoredResourceList : Exception ", e);
                throw;
            }
            finally
            {
                this.Dispose();
            }
        }

        /// <summary>
        /// Body creation for object message
        /// </summary>
        /// <param name="bw">Binary Writer</param>
        public override void BuildBodyForNet(BinaryWriter bw)
        {
            // Body: one reserved byte followed by the 16-bit maximum entry count.
            bw.Write(reservedByte);
            if (BitConverter.IsLittleEndian)
                bw.WriteLittleEndianUInt16(resourceCountMax);
            else
                bw.Write(resourceCountMax);
        }

        /// <summary>
        /// Body of get stored resource list return message decode
        /// </summary>
        /// <param name="br">Binary reader</param>
        public override void ReadBodyFromNet(BinaryReader br)
        {
            // Reply layout: total count, count in list, then that many 16-bit resource numbers.
            if (BitConverter.IsLittleEndian)
                storedResourceCount = br.ReadLittleEndianUInt16();
            else
                storedResourceCount = br.ReadUInt16();
            if (BitConverter.IsLittleEndian)
                storedResourceCountInList = br.ReadLittleEndianUInt16();
            else
                storedResourceCountInList = br.ReadUInt16();

            // The array is sized from the reply count; a count of 0 gives an empty array and the
            // getter returns 0.
            storedResourceList = new UInt16[storedResourceCountInList];
            for (UInt16 i = 0; i < storedResourceCountInList; i++)
            {
                if (BitConverter.IsLittleEndian)
                    storedResourceList[i] = br.ReadLittleEndianUInt16();
                else
                    storedResourceList[i] = br.ReadUInt16();
            }
        }
    }
    #endregion
}
