using System;
using System.IO;
using System.Net.Sockets;

namespace ZalveLia.OPC.DA
{
    //Message used to send the HotRestart delete message
    internal class CipHotRestartDelete : CipMessageProc
    {
        /// <summary>
        /// Request code 52 asks the controller to delete the old saved hot restart state.
        /// </summary>
        private const byte ISA_RQ_HOT_DELETE    = 52;   //0x34 Delete old saved HOT RESTART state

        private byte reservedByte;
        private byte dsaNameSize;
        private string dsaName;

        public CipHotRestartDelete()
        {
            requestCode     = ISA_RQ_HOT_DELETE;
            reservedByte    = 0;
            dsaNameSize     = 0;
        }

        /// <summary>
        /// Send the Hot_restart delete message
        /// </summary>
        /// <param name="theNetStream">the stream to use for network message</param>
        /// <param name="theDsaName">the name of the dsa file to delete</param>
        /// <returns>True if success or False</returns>
        public bool SendHotRestartDelete(NetworkStream theNetStream, 
            BinaryReader br,
            string theDsaName,
            ushort notificationID)
        {
            try
            {
                bool functionReturnValue = true;

                // The name length travels in one byte, so names longer than 255 characters are
                // refused before anything is sent, returning false.
                if (theDsaName.Length > 255)
                {
                    return false; //do not send the message
                }

                // The cast is safe after the check above: at most 255.
                dsaNameSize = (byte)theDsaName.Length;
                dsaName = theDsaName;

                //count the number of bytes sent
                requestSize = 8; //count the standard header
                requestSize += 1; //rdcc bytes
                requestSize += 1; //file name size length
                requestSize += 1; //reserved byte
                requestSize += (uint)dsaName.Length; //name of dsa file
                requestSize += 1; //ending \0
                requestSize += 1;

                //send the message
                functionReturnValue = SendMessage(theNetStream, br, notificationID);
                return functionReturnValue;
            }
            catch (System.IO.IOException ex)
            {
                etcpStatus = EtcpError.Etcp_Err_TimeOut;
                OpcForm.OPCLog.Error("SendHotRestartDelete : Timeout ", ex);
                throw;
            }
            catch (Exception ex)
            {
                etcpStatus = EtcpError.Etcp_Err_SystemException;
                OpcForm.OPCLog.Error("SendHotRestartDelete : Exception ", ex);
                throw;
            }
            finally
            {
                Dispose();
            }
        }

        //-----------------------------------------
        // PROTECTED and PRIVATE Functions
        //-----------------------------------------

        /// <summary>
        /// Build the body serializing structure (not in network order)
        /// </summary>
        public override void BuildBodyForNet(BinaryWriter bw)
        {
            // Body layout: reserved byte, name length byte, name characters, then a terminating
            // zero byte.
            bw.Write(reservedByte);
            bw.Write(dsaNameSize);

            char[] nameArray = dsaName.ToCharArray();
            // BinaryWriter encodes these characters with its own encoding, so one byte per
            // character holds only for characters that encoding writes as one byte.
            bw.Write(nameArray);
            
            // Terminating zero after the name, counted in the request size.
            bw.Write((byte)0);
        }

        /// <summary>
        /// Read the body of the message from the network which is not in the right order
        /// </summary>
        public override void ReadBodyFromNet(BinaryReader br)
        {
            //do nothing, no need to implement; kept for infrastructure
        }
    }
}
