using System;
using System.IO;

namespace ZalveLia.OPC.DA
{
	/// <summary>
	/// Summary description for RsiDownloadFileDelete.
	/// Class to manage the message ISA_RQ_DWN_FIL_DEL
	/// </summary>
	internal class RsiDownloadFileDelete : RsiMessageProc
	{
		
		private const byte ISA_RQ_DWN_FIL_DEL = 60;
		private const byte MAX_FILE_NAME	  = 31;

		/// <summary>
		/// Request ISA_RQ_DWN_FIL_DEL
		/// 1 c Dummy (This field is not used and shall be set to 0
		/// 31 s Filename of the file to delete
		/// </summary>
		public RsiDownloadFileDelete(string theFileName)
		{
			this.requestCode	= ISA_RQ_DWN_FIL_DEL;
			// 8 + 4 + 1 + 31 + 10 = 54 bytes. The 1 is the dummy byte and the 31 is the
			// fixed-width name field.
			this.requestSize	= 8 + 4 + 1 + MAX_FILE_NAME + 10;
			this.reservedByte	= 0;
			this.fileName		= theFileName;
		}

		/// <summary>
		/// Send the ISA_RQ_DWN_FIL_DEL message to Server, then read the answer
		/// </summary>
		/// <param name="theNetStream"></param>
		/// <param name="br"></param>
		public bool SendDownloadFileDelete(Stream theNetStream, BinaryReader br, ushort destResNumber, ushort rsiChannel)
		{	
			try
			{
				bool retVal = true;
				
				retVal = SendMessage(theNetStream, br, destResNumber, rsiChannel);

				return retVal; //we got an answer from server
			}
			catch (IOException ex) 
			{
				this.rsiStatus = RsiError.Rsi_Err_TimeOut;
				OpcForm.OPCLog.Error("SendDownloadFileDelete : Timeout " , ex);
				throw;
			}
			catch (Exception ex) 
			{
				this.rsiStatus = RsiError.Rsi_Err_SystemException;
				OpcForm.OPCLog.Error("SendDownloadFileDelete : Exception " , ex);		
				throw;
			}
			finally
			{
				Dispose();
			}
		}

		/// <summary>
		/// Write the body of the ISA_RQ_DWN_FIL_DEL message in network container
		/// </summary>
		/// <param name="bw"></param>
		public override void BuildBodyForNet(BinaryWriter bw)
		{
			bw.Write(this.reservedByte);
			
			// The name field is always 31 characters. Longer names are cut and shorter ones are
			// padded with zeros as in the init request, so "a.txt" is sent as "a.txt" followed by 26 zeros.
			if (this.fileName.Length > MAX_FILE_NAME)
			{
				// This overwrites fileName, so FileName returns the cut or padded form once the
				// body has been built.
				this.fileName = this.fileName.Remove(MAX_FILE_NAME);
			}
			
			this.fileName = this.fileName.PadRight(MAX_FILE_NAME, '\0');

			// Write(char[]) encodes through the writer's encoding. The field stays 31 bytes only
			// when every character encodes to a single byte.
			char[] fnArray = this.fileName.ToCharArray();
			bw.Write(fnArray);
			// A zero byte follows the 31-character field.
			bw.Write((byte)0);

		}

		/// <summary>
		/// Read the body of the network container, no answer data for this message
		/// </summary>
		/// <param name="br"></param>
		public override void ReadBodyFromNet(BinaryReader br)
		{
		}

		/// <summary>
		/// getter/setter for file name
		/// </summary>
		public string FileName
		{
			get
			{
				return this.fileName;
			}
			set
			{
				this.fileName = value;
			}
		}

		private byte	   reservedByte;
		private string	   fileName;

	}//RsiDownloadFileDelete
}//ns
