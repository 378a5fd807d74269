#define WRITE_LOGS

using System;
using System.IO;
using System.Net.Sockets;

namespace ZalveLia.OPC.DA
{
    /// <summary>
    /// Summary description for EtcpResourceGetRdcc.
    /// </summary>
    internal class EtcpResourceGetRdcc : EtcpMessageProc
    {

        private const byte ISA_RQ_TGT_RDCCGET = 119;

        byte reservedByte;
        uint resourceRdcc;

        public uint ResourceRdcc
        {
            get { return resourceRdcc; }
        }

        /// <summary>
        /// The request body is one reserved byte, and the value comes back in the reply.
        /// </summary>
        public EtcpResourceGetRdcc()
        {		
			requestCode = ISA_RQ_TGT_RDCCGET;// the request code for our task.
			requestSize = MSG_FIXED_HEADER_SIZE;	// minimal requestSize is the size of the fix header.
			requestSize += 1;	// plus the reserved byte.
			reservedByte = 0;		// data to send (here reserved byte)
            resourceRdcc = 0;
        }

		public bool SendResourceGetRdcc(
			NetworkStream theNetStream, 
			BinaryReader br,
            ushort notificationID
			)
		{
		    try 
			{
				bool result = true;
                // This is cleared before each send so that, if no reply body is read, ResourceRdcc
                // reads 0 rather than an earlier value.
                resourceRdcc = 0;
				result = SendMessage(theNetStream, br, notificationID);
				return result;
            
			}
			    catch (IOException ex)
			{
				etcpStatus = EtcpError.Etcp_Err_TimeOut;
                OpcForm.OPCLog.Error("SendResourceGetRdcc : Timeout ", ex);
				throw;
            }
			catch (Exception ex) 
			{
                etcpStatus = EtcpError.Etcp_Err_SystemException;
                OpcForm.OPCLog.Error("SendResourceGetRdcc : Exception ", ex);
				throw;
			}
			finally 
			{
				Dispose();
			}
		}


        /* IEtcpByteConvertion Interface */
        public override void BuildBodyForNet(BinaryWriter bw)
        {
            bw.Write(reservedByte);             // 1 byte reserved
        }

        public override void ReadBodyFromNet(BinaryReader br)
        {
            // The reply body is exactly one 4-byte value.
            if (BitConverter.IsLittleEndian)
            {
                resourceRdcc = br.ReadLittleEndianUInt32();     //4 bytes uint theRdcc
            }
            else
            {
                resourceRdcc = br.ReadUInt32();                 //4 bytes uint theRdcc
            }
        }
    }
}
