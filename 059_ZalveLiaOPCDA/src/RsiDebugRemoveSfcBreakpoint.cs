using System;
using System.IO;

namespace ZalveLia.OPC.DA
{
	/// <summary>
	/// Summary description for RsiDebugRemoveSfcBreakpoint.
	/// </summary>
	internal class RsiDebugRemoveSfcBreakpoint : RsiMessageProc
	{
		private const byte ISA_RQ_BKPSFC_DEL = 44;

		/// <summary>
		/// Request RI_SFC_BP_DEL
		/// 1 c Dummy (field not used).
		/// 1 c Dummy (This field is not used and shall be set to 0.
		/// 4 m Step or transition vitual address.
		/// </summary>
		public RsiDebugRemoveSfcBreakpoint()
		{
			this.requestCode	= ISA_RQ_BKPSFC_DEL;
			// 8 + 4 + 1 + 1 + 4 + 9 = 27 bytes. The body is two dummy bytes and the 4-byte
			// address, with no block type as the set request has.
			this.requestSize	= 8 + 4 + 1 + 1 + 4 + 9;
			this.reservedByte	= 0;			
			this.stepOrTransitionVa = 0;
		}

		/// <summary>
		/// Send the RI_SFC_BP_DEL message, then read the response
		/// </summary>
		/// <param name="theNetStream"></param>
		/// <param name="br"></param>
		/// <param name="theBreakpointVA"></param>
		/// <param name="destResNumber"></param>
		/// <param name="rsiChannel"></param>
		public bool SendDebugRemoveSfcBreakpoint(Stream theNetStream, BinaryReader br,
			uint theBreakpointVA, ushort destResNumber, ushort rsiChannel)
		{
			try
			{
				bool retVal = true;

				// BuildBodyForNet reads this field, so it must be set before SendMessage.
				this.stepOrTransitionVa = theBreakpointVA;	
					
				retVal = SendMessage(theNetStream, br, destResNumber, rsiChannel);

				return retVal; //we got an answer from server
			}
			catch (IOException ex) 
			{
				this.rsiStatus = RsiError.Rsi_Err_TimeOut;
				OpcForm.OPCLog.Error("SendDebugRemoveSfcBreakpoint : Timeout " , ex);
				throw;

			}
			catch (Exception ex) 
			{
				this.rsiStatus = RsiError.Rsi_Err_SystemException;
				OpcForm.OPCLog.Error("SendDebugRemoveSfcBreakpoint : Exception " , ex);
				throw;
			}
			finally
			{
				Dispose();
			}
		}

		/// <summary>
		/// Write the body of the RI_SFC_BP_DEL message in network container
		/// </summary>
		/// <param name="bw"></param>
		public override void BuildBodyForNet(BinaryWriter bw)
		{
			bw.Write(this.reservedByte);		//1 c Dummy (This field is not used and shall be set to 0.
			bw.Write(this.reservedByte);		//1 c Dummy (This field is not used and shall be set to 0.

			if (BitConverter.IsLittleEndian)
			{
				bw.WriteLittleEndianUInt32( this.stepOrTransitionVa );	//4 m Step or transition va
			}
			else
			{
				bw.Write( this.stepOrTransitionVa );	//4 m Step or transition va
			}
		}

		/// <summary>
		/// Read the body of the network container, no answer datafor this function
		/// </summary>
		/// <param name="br"></param>
		public override void ReadBodyFromNet(BinaryReader br)
		{
			//no answer data
		}

		#region fields
		private byte		  reservedByte;
		private uint          stepOrTransitionVa;
		
		#endregion
		
	}//RsiDebugRemoveSfcBreakpoint
}//ns
