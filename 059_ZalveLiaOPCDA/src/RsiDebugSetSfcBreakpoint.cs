using System;
using System.IO;

namespace ZalveLia.OPC.DA
{
	/// <summary>
	/// Summary description for RsiDebugSetSfcBreakpoint.
	/// </summary>
	internal class RsiDebugSetSfcBreakpoint : RsiMessageProc
	{
		private const byte ISA_RQ_BKPSFC_SET = 43;

		/// <summary>
		/// Request RI_SFC_BP_SET
		/// 1 c Dummy (field not used).
		/// 1 c Dummy (This field is not used and shall be set to 0.
		/// 1 c Block type (step / transition).
		/// 4 m Step or transition vitual address.
		/// </summary>
		public RsiDebugSetSfcBreakpoint()
		{
			this.requestCode	= ISA_RQ_BKPSFC_SET;
			// 8 + 4 + 1 + 1 + 1 + 4 + 9 = 28 bytes. The body counts the two dummy bytes, the block
			// type byte and the 4-byte address.
			this.requestSize	= 8 + 4 + 1 + 1 + 1 + 4 + 9;
			this.reservedByte	= 0;			
			this.stepOrTransitionVa = 0;
			// The type stays unknown until SendDebugSetSfcBreakpoint supplies the real one.
			this.breakpointType = IsaSfcBreakpointType.IsaSfcBreakpointUnknown;
		}

		/// <summary>
		/// Send the RI_SFC_BP_SET message, then read the response
		/// </summary>
		/// <param name="theNetStream"></param>
		/// <param name="br"></param>
		/// <param name="theBreakpointType"></param>
		/// <param name="theBreakpointVA"></param>
		/// <param name="destResNumber"></param>
		/// <param name="rsiChannel"></param>
		public bool SendDebugSetSfcBreakpoint(Stream theNetStream, BinaryReader br, 
			IsaSfcBreakpointType theBreakpointType, uint theBreakpointVA, 
			ushort destResNumber, ushort rsiChannel)
		{
			try
			{
				bool retVal = true;

				// BuildBodyForNet reads both fields, so they are set before SendMessage.
				this.stepOrTransitionVa = theBreakpointVA;	
				this.breakpointType     = theBreakpointType;
					
				retVal = SendMessage(theNetStream, br, destResNumber, rsiChannel);

				return retVal; //we got an answer from server
			}
			catch (IOException ex) 
			{
				this.rsiStatus = RsiError.Rsi_Err_TimeOut;
				OpcForm.OPCLog.Error("SendDebugSetSfcBreakpoint : Timeout " , ex);
				throw;

			}
			catch (Exception ex) 
			{
				this.rsiStatus = RsiError.Rsi_Err_SystemException;
				OpcForm.OPCLog.Error("SendDebugSetSfcBreakpoint : Exception " , ex);
				throw;
			}
			finally
			{
				Dispose();
			}
		}

		/// <summary>
		/// Write the body of the RI_SFC_BP_SET message in network container
		/// </summary>
		/// <param name="bw"></param>
		public override void BuildBodyForNet(BinaryWriter bw)
		{
			bw.Write(this.reservedByte);		//1 c Dummy (This field is not used and shall be set to 0.
			bw.Write(this.reservedByte);		//1 c Dummy (This field is not used and shall be set to 0.
			
			// The enum is cast to a byte, so only its low 8 bits go on the wire.
			bw.Write( (byte) this.breakpointType);   //1 c Block type (step / transition).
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
		private IsaSfcBreakpointType		breakpointType;
		private byte		  reservedByte;
		private uint          stepOrTransitionVa;
		
		#endregion
		
	}//RsiDebugSetSfcBreakpoint
}//ns
