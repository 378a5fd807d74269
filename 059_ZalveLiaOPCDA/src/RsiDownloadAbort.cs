using System;
using System.IO;

namespace ZalveLia.OPC.DA
{
	/// <summary>
	/// Summary description for RsiDownloadAbort.
	/// Class to manage the message RISA_RQ_DWN_ABORT
	/// </summary>
	internal class RsiDownloadAbort : RsiMessageProc
	{
		
		private const byte ISA_RQ_DWN_ABORT = 22;

		/// <summary>
		/// Request RISA_RQ_DWN_ABORT
		/// </summary>
		public RsiDownloadAbort()
		{
			this.requestCode = ISA_RQ_DWN_ABORT;
			// 8 + 4 + 1 + 8 = 21 bytes, and no body is written.
			this.requestSize = 8 + 4 + 1 + 8;		
		}

		/// <summary>
		/// Send the RISA_RQ_DWN_ABORT message to Server, then read the answer
		/// </summary>
		/// <param name="theNetStream"></param>
		/// <param name="br"></param>
		public bool SendDownloadAbort(Stream theNetStream, BinaryReader br, ushort destResNumber, ushort rsiChannel)
		{
			
			try
			{
				bool retVal = true;
				
				// Success depends only on SendMessage, since no answer body is read.
				retVal = SendMessage(theNetStream, br, destResNumber, rsiChannel);

				return retVal; //we got an answer from server
			}
			catch (IOException ex) 
			{
				this.rsiStatus = RsiError.Rsi_Err_TimeOut;
				OpcForm.OPCLog.Error("SendDownloadAbort : Timeout " , ex);
				throw;

			}
			catch (Exception ex) 
			{
				this.rsiStatus = RsiError.Rsi_Err_SystemException;
				OpcForm.OPCLog.Error("SendDownloadAbort : Exception " , ex);
				throw;
			}
			finally
			{
				Dispose();
			}
		}

		/// <summary>
		/// Write the body of the RISA_RQ_DWN_ABORT message in network container, no body for this message
		/// </summary>
		/// <param name="bw"></param>
		public override void BuildBodyForNet(BinaryWriter bw)
		{

		}

		/// <summary>
		/// Read the body of the network container, only the common header is returned
		/// </summary>
		/// <param name="br"></param>
		public override void ReadBodyFromNet(BinaryReader br)
		{
		}
		
	}//RsiDownloadAbort
}//ns
