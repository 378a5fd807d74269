#define WRITE_LOGS

using System;
using System.IO;
using System.Net.Sockets;

namespace ZalveLia.OPC.DA
{
    /// <summary>
    /// Summary description for EtcpLock.
    /// </summary>
    internal class EtcpLock : EtcpMessageProc
    {
        private const byte ISA_RQ_IO_LOCK_ENH = 62;

        byte reservedByte;
        uint varVA;
        uint varSize;

        /// <summary>
        /// The body is 9 bytes: one reserved byte, the address, then the size.
        /// </summary>
        public EtcpLock()
        {
			requestCode = ISA_RQ_IO_LOCK_ENH;		// the request code for our task.
			requestSize = MSG_FIXED_HEADER_SIZE;	// minimal requestSize is the size of the fix header.
			requestSize += 1 + 4 + 4;	            // plus the reserved byte, the VA and the size.
			reservedByte = 0;		                // data to send (here reserved byte)
			varVA        = 0;
			varSize      = 0;
		}

		/// <summary>
		/// The address and size are passed through unchanged. No range check is made here, so a
		/// size of 0 is sent as it is.
		/// </summary>
		public bool SendIoLockEnh(
			NetworkStream theNetStream, 
			BinaryReader br,
			uint theVA,
			uint theSize,
            ushort notificationID
			)
		{
		    try 
			{
				bool result = true;
			    // These are stored before SendMessage because BuildBodyForNet reads the fields,
			    // not the arguments.
			    varVA   = theVA;
			    varSize = theSize;
				result = SendMessage(theNetStream, br, notificationID);
				return result;
            
			}
			    catch (IOException ex)
			{
				etcpStatus = EtcpError.Etcp_Err_TimeOut;
                OpcForm.OPCLog.Error("SendIoLockEnh : Timeout ", ex);
				throw;
            }
			catch (Exception ex) 
			{
                etcpStatus = EtcpError.Etcp_Err_SystemException;
                OpcForm.OPCLog.Error("SendIoLockEnh : Exception ", ex);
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
            bw.Write(reservedByte);             // 1 bytes reserved
			// The address precedes the size. Swapping them would send a different range with no
			// error from this code.
			if (BitConverter.IsLittleEndian) 
			{
				bw.WriteLittleEndianUInt32(			// 4 bytes UInt32
					varVA			                // the beginning of the chunk
					);
			}
			else 
			{
				bw.Write(			                // 4 bytes UInt32
					varVA			                // the beginning of the chunk
					);
			}
			if (BitConverter.IsLittleEndian) 
			{
				bw.WriteLittleEndianUInt32(			// 4 bytes UInt32
					varSize			                // the size of the chunk
					);
			}
			else 
			{
				bw.Write(			                // 4 bytes UInt32
					varSize			                // the size of the chunk
					);
			}

        }

        public override void ReadBodyFromNet(BinaryReader br)
        {
            //We don't need to read something after this message. Only the Status code is returned.
        }
    }
}
