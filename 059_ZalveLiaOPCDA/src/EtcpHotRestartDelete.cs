/*
 * Sends a request carrying a name of up to 255 chars, preceded by its length and followed by a
 * zero byte, and reads no reply body. SendHotRestartDelete checks the name, stores it and its
 * length, and works out requestSize from that length before calling SendMessage.
 */
using System;
using System.IO;
using System.Net.Sockets;


namespace ZalveLia.OPC.DA
{
    class EtcpHotRestartDelete : EtcpMessageProc
    {
        private const byte ISA_RQ_HOT_DELETE = 0x34; //    // Return standard ETCP Response Message without a Body

        private byte reservedByte;
        private byte dsaNameSize;
        private string dsaName;
#region Constructor

        /// <summary>
        /// The constructor of the class.
        /// </summary>
        public EtcpHotRestartDelete()
        {
            requestCode = ISA_RQ_HOT_DELETE;

            reservedByte = 0;
            dsaNameSize = 0;
        }
#endregion

        /// <summary>
        /// EtcpHotRestartDelete. 
        /// </summary>
        public bool SendHotRestartDelete(NetworkStream theNetStream,BinaryReader br, string theDsaName, UInt16 notificationID)
        {
            try
            {
                bool commTest = true;

                // A longer name would not fit the one-byte length, so false is returned with
                // nothing sent; Dispose still runs in finally. A null name throws here and is
                // logged as a system exception.
                if (theDsaName.Length > 255)
                {
                    return false;
                }
                dsaNameSize = (byte)theDsaName.Length;
                dsaName = theDsaName;

                // Example: a four-char name gives 8 + 3 + 4 + 2 = 17.
                requestSize = (uint)8L;
                requestSize += sizeof(byte);
                requestSize += sizeof(byte);
                requestSize += sizeof(byte);
                requestSize += (uint)dsaName.Length;
                requestSize += sizeof(byte);
                requestSize += sizeof(byte);

                commTest = SendMessage(theNetStream, br, notificationID);

                return commTest;
            }
            catch (IOException excpt)
            {
                etcpStatus = EtcpError.Etcp_Err_TimeOut;
                OpcForm.OPCLog.Error("SendHotRestartDelete : Timeout ", excpt);
                throw;
            }
            catch (Exception exp)
            {
                etcpStatus = EtcpError.Etcp_Err_SystemException;
                OpcForm.OPCLog.Error("SendHotRestartDelete : Exception ", exp);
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
            bw.Write(dsaNameSize);
            {
               // requestSize counts one byte per char, so the name's chars must each encode to one
               // byte in the writer's encoding.
               char[] strIn = dsaName.ToCharArray();
              bw.Write(strIn);
            }
            // Zero terminator after the name.
            bw.Write((byte)0);
        }

        public override void ReadBodyFromNet(BinaryReader br)
        {

        }
    }
}
