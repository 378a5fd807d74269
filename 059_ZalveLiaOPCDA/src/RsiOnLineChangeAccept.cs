using System;
using System.IO;

namespace ZalveLia.OPC.DA
{
	/// <summary>
	/// Summary description for RsiOnLineChangeAccept.
	/// This class is used to accept an online change process
	/// </summary>
	internal class RsiOnLineChangeAccept : RsiMessageProc
	{
		private const byte ISA_RQ_DWNMDF_DLT_ACCEPT		= 34;
		/// <summary>
		/// These are bit flags. ISA_SPC_RESALLSAVE is 3, which is RESCODE | RESMDF (1 | 2), and
		/// does not include RESSYM (4).
		/// </summary>
		private const uint ISA_SPC_RESCODE_SAVE			= 1;
		private const uint ISA_SPC_RESMDF_SAVE			= 2;
		private const uint ISA_SPC_RESSYM_SAVE			= 4;
		private const uint ISA_SPC_RESALLSAVE			= 3;

		private uint saveOptions;
		
		#region properties
		public uint SaveOptions
		{
			get
			{
				return this.saveOptions;
			}
			set
			{
				this.saveOptions = value;
			}
		}
		#endregion

		/// <summary>
		/// Request RI_DWNCHG_DLT_ACCEPT
		/// 4 d Save options
		/// </summary>
		public RsiOnLineChangeAccept()
		{
			this.requestCode	= ISA_RQ_DWNMDF_DLT_ACCEPT;
			// 8 + 4 + 1 + 4 + 4 + 4 = 25 bytes. BuildBodyForNet writes only the 4-byte save
			// options.
			this.requestSize	= 8 + 4 + 1 + 4 + 4 + 4;
			
			// The default constructor requests only ISA_SPC_RESMDF_SAVE.
			this.saveOptions	= ISA_SPC_RESMDF_SAVE;
		}

		/// <summary>
		/// build this request with the savOpt
		/// </summary>
		/// <param name="saveOpt"></param>
		public RsiOnLineChangeAccept(uint saveOpt)
		{
			this.requestCode	= ISA_RQ_DWNMDF_DLT_ACCEPT;
			this.requestSize	= 8 + 4 + 1 + 4 + 4 + 4;
			
			this.saveOptions	= saveOpt;
		}

		/// <summary>
		/// Send the RI_DWNCHG_DLT_ACCEPT message to Server, then read the answer
		/// </summary>
		/// <param name="theNetStream"></param>
		/// <param name="br"></param>
		public bool SendOnLineChangeAccept(Stream theNetStream, BinaryReader br, ushort destResNumber, ushort rsiChannel)
		{			
			try
			{
				bool retVal = true;
				
				// Dispose runs whether the send succeeds or throws.
				retVal = SendMessage(theNetStream, br, destResNumber, rsiChannel);

				return retVal; //we got an answer from server
			}
			catch (IOException ex) 
			{
				this.rsiStatus = RsiError.Rsi_Err_TimeOut;
				OpcForm.OPCLog.Error("SendOnLineChangeAccept : Timeout " , ex);
				throw;
			}
			catch (Exception ex) 
			{
				this.rsiStatus = RsiError.Rsi_Err_SystemException;
				OpcForm.OPCLog.Error("SendOnLineChangeAccept : Exception " , ex);		
				throw;
			}
			finally
			{
				Dispose();
			}
		}

		/// <summary>
		/// Write the body of the RI_DWNCHG_DLT_ACCEPT message in network container
		/// 4 d Save options
		/// </summary>
		/// <param name="bw"></param>
		public override void BuildBodyForNet(BinaryWriter bw)
		{
			//4 d Save options
			if (BitConverter.IsLittleEndian)
			{
				bw.WriteLittleEndianUInt32(this.saveOptions);
			}
			else
			{
				bw.Write(this.saveOptions);
			}
		}

		/// <summary>
		/// Read the body of the network container, return the save options
		/// </summary>
		/// <param name="br"></param>
		public override void ReadBodyFromNet(BinaryReader br)
		{
			if (BitConverter.IsLittleEndian)
			{
				// The answer overwrites SaveOptions, so after a send it holds the server's value,
				// not the one requested.
				this.SaveOptions = br.ReadLittleEndianUInt32();
			}
			else
			{
				this.SaveOptions = br.ReadUInt32();
			}
		}

	}//RsiOnLineChangeAccept
}//ns
