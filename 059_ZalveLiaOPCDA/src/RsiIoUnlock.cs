using System;
using System.IO;

namespace ZalveLia.OPC.DA
{
	/// <summary>
	/// Summary description for RsiIoUnlock.
	/// request to unlock a variable by its address
	/// </summary>
	internal class RsiIoUnlock : RsiMessageProc
	{
		private const byte ISA_RQ_IO_UNLOCK = 36;

		/// <summary>
		/// Request RI_IO_UNLOCK
		/// 1 c Dummy (This field is not used and shall be set to 0
		/// 4 d @V Virtual address of the I/O variable to be accessed
		/// </summary>
		public RsiIoUnlock()
		{
			this.requestCode = ISA_RQ_IO_UNLOCK;
			// 8 + 4 + 1 + 4 + 9 = 26 bytes. The 1 is the dummy byte and the 4 is the address that
			// BuildBodyForNet writes.
			this.requestSize = 8 + 4 + 1 + 4 + 9;
			this.reservedByte = 0;			
		}

		/// <summary>
		/// Send the RI_IO_UNLOCK message, then read the response
		/// </summary>
		/// <param name="theNetStream"></param>
		/// <param name="br"></param>
		/// <param name="theVA"></param>
		/// <param name="destResNumber"></param>
		/// <param name="rsiChannel"></param>
		public bool SendIoUnlock(Stream theNetStream, BinaryReader br, uint theVA, ushort destResNumber, ushort rsiChannel)
		{
			try
			{
				bool retVal = true;

				// BuildBodyForNet reads this field, so it must be set before the message is sent.
				this.ioVA = theVA;	
					
				retVal = SendMessage(theNetStream, br, destResNumber, rsiChannel);

				return retVal; //we got an answer from server
			}
			catch (IOException ex) 
			{
				// An IOException is recorded as a timeout and then rethrown, so the caller still
				// gets the exception.
				this.rsiStatus = RsiError.Rsi_Err_TimeOut;
				OpcForm.OPCLog.Error("SendIoUnlock : Timeout " , ex);
				throw;

			}
			catch (Exception ex) 
			{
				this.rsiStatus = RsiError.Rsi_Err_SystemException;
				OpcForm.OPCLog.Error("SendIoUnlock : Exception " , ex);
				throw;
			}
			finally
			{
				// Dispose runs whether the send succeeds or throws.
				Dispose();
			}
		}

		/// <summary>
		/// Write the body of the RI_IO_UNLOCK message in network container
		/// </summary>
		/// <param name="bw"></param>
		public override void BuildBodyForNet(BinaryWriter bw)
		{
			bw.Write(this.reservedByte);
			
			// The address goes out through the same host byte-order switch used by every Rsi
			// request, so the wire order does not depend on the machine.
			if (BitConverter.IsLittleEndian)
			{
				bw.WriteLittleEndianUInt32(this.ioVA);
			}
			else
			{
				bw.Write(this.ioVA);
			}
		}

		/// <summary>
		/// Read the body of the network container, no answer data for this message
		/// </summary>
		/// <param name="br"></param>
		public override void ReadBodyFromNet(BinaryReader br)
		{
			//no answer data
		}

		private byte reservedByte;
		private uint ioVA;

	}//RsiIoUnlock
}//ns
