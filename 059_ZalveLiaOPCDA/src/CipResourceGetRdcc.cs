/*
 * Requests one 32-bit value from the target and exposes it through ResourceRdcc.
 * SendResourceGetRdcc clears the value and sends a request with a fixed requestSize of 11, whose
 * body is a single reserved byte. ReadBodyFromNet stores the UInt32 read from the reply. Errors
 * are logged, flagged in etcpStatus and rethrown, and Dispose runs in every case.
 */
using System;
using System.IO;
using System.Net.Sockets;
using Softing.OPCToolbox;

namespace ZalveLia.OPC.DA
{
    class CipResourceGetRdcc : CipMessageProc
    {
        private const byte ISA_RQ_TGT_RDCCGET = 0x77;
        private byte reservedByte;

        private uint resourceRdcc;

        #region CIP Responses (the data)
        /// <summary>
        /// Stays 0 until a reply is parsed. It is reset to 0 at the start of every send, so a value
        /// from an earlier send does not carry over into a new request.
        /// </summary>
        public uint ResourceRdcc
        {
            get { return (resourceRdcc); }
        }
        #endregion

        public CipResourceGetRdcc()
        {
            this.requestCode = ISA_RQ_TGT_RDCCGET;
            this.requestSize = 11;
            this.reservedByte = 0x00;
            this.resourceRdcc = 0x00000000;
        }
        public bool SendResourceGetRdcc(NetworkStream theNetStream,
                                          BinaryReader br,
                                          ushort notificationID)
        {
            try
            {

                bool retValue = true;
                //init return fields on request
                resourceRdcc = 0x00000000;

                //proceed    
                retValue = SendMessage(theNetStream, br, notificationID);
                return (retValue);
            }
            catch (IOException e)
            {
                this.etcpStatus = EtcpError.Etcp_Err_TimeOut;
                OpcForm.OPCLog.Error("SendResourceGetRdcc : Timeout ", e);
                throw;
            }
            catch (Exception e)
            {
                this.etcpStatus = EtcpError.Etcp_Err_SystemException;
                OpcForm.OPCLog.Error("SendResourceGetRdcc : Exception ", e);
                throw;
            }
            finally
            {
                Dispose();
            }
        }
        public override void BuildBodyForNet(System.IO.BinaryWriter bw)
        {
            bw.Write(this.reservedByte);
        }
        /// <summary>
        /// Only the one UInt32 is read from the reply body. The little-endian helper is used on
        /// little-endian hosts and ReadUInt32 on others.
        /// </summary>
        public override void ReadBodyFromNet(System.IO.BinaryReader br)
        {
            if (BitConverter.IsLittleEndian)
                this.resourceRdcc = br.ReadLittleEndianUInt32();
            else
                this.resourceRdcc = br.ReadUInt32();

           
        }
    }
}
