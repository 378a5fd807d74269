#define WRITE_LOGS

using System;
using System.IO;
using System.Net.Sockets;


namespace ZalveLia.OPC.DA
{
    /// <summary>
    /// Summary description for CipResourceCheckCrc.
    /// </summary>
    internal class CipResourceCheckCrc : CipMessageProc
    {
        private const byte ISA_RQ_RES_RDBCRCCHK = 118;
        private const byte ISA_RC_BADRDBCRC     = 120;

        byte reservedByte;
        uint crcToCheck;

        /// <summary>
        /// The body is fixed at 6 bytes, two reserved bytes and the CRC, so requestSize is set once
        /// here.
        /// </summary>
        public CipResourceCheckCrc()
        {		
			requestCode = ISA_RQ_RES_RDBCRCCHK;     // the request code for our task.
			requestSize = MSG_FIXED_HEADER_SIZE;	// minimal requestSize is the size of the fix header.
			requestSize += 2 + 4;	                // plus 2 reserved bytes and the CRC.
			reservedByte = 0;		                // data to send (here reserved byte)
        }

        /*********************************************
         * SendResourceCheckCrc
         *********************************************/
        public bool SendResourceCheckCrc(
			NetworkStream theNetStream, 
			BinaryReader br,
            uint theCrcToCheck,
            ushort notificationID
			)
		{
		    try 
			{
				bool result = true;
                // The CRC is stored before SendMessage because BuildBodyForNet reads the field,
                // not the argument.
                crcToCheck = theCrcToCheck;
				result = SendMessage(theNetStream, br, notificationID);
				return result;
            
			}
			    catch (IOException ex)
			{
				etcpStatus = EtcpError.Etcp_Err_TimeOut;
				OpcForm.OPCLog.Error("SendResourceCheckCrc : Timeout ", ex);
				throw;
            }
			catch (Exception ex) 
			{
                etcpStatus = EtcpError.Etcp_Err_SystemException;
                OpcForm.OPCLog.Error("SendResourceCheckCrc : Exception ", ex);
				throw;
			}
			finally 
			{
				Dispose();
			}
		}

        /*********************************************
         * IEtcpByteConvertion Interface
         *********************************************/

        public override void BuildBodyForNet(BinaryWriter bw)
        {
            bw.Write(reservedByte);             // 1 byte reserved
            bw.Write(reservedByte);             // 1 byte reserved
			// The CRC follows both reserved bytes. Moving it would place it at a different offset
			// in the body.
			if (BitConverter.IsLittleEndian) 
			{
				bw.WriteLittleEndianUInt32(					// 4 bytes UInt32
					crcToCheck          // CRC To verify
					);
			}
			else 
			{
				bw.Write(					// 4 bytes UInt32
					crcToCheck          // CRC To verify
					);
			}
        }

        /// <summary>
        /// No body fields are read from the reply.
        /// </summary>
        public override void ReadBodyFromNet(BinaryReader br)
        {
        }
    }
}
