// CIP form of EtcpDebugRemoveBreakpoint (OpcOnTcp.cs): the same request, sent over the CIP link.
using System;
using System.Linq;
using System.Windows.Forms;
using System.IO.Ports;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using log4net;
using ZalveLia.OPC.Globalization;

namespace ZalveLia.OPC.DA
{
	class CipDebugRemoveBreakpoint : CipMessageProc
	{
		const byte ISA_RQ_DBG_BKP_REM = 54;

		private byte reservedByte;
		private Str_breakpoint breakpointToRemove;

		public CipDebugRemoveBreakpoint()
			: base()
		{
			this.requestCode = ISA_RQ_DBG_BKP_REM;
			// Ten header bytes plus the reserved byte, the 2-byte POU number and the 4-byte step
			// ID give 17.
			this.requestSize = 17;

			this.reservedByte = 0;
			this.breakpointToRemove.pouNumber = 0;
			this.breakpointToRemove.stepID = 0;
		}

		public bool SendDebugRemoveBreakpoint(NetworkStream theNetStream, BinaryReader br, Str_breakpoint theBreakpoint, UInt16 notificationID)
		{
			try
			{
				bool ok = true;

				this.breakpointToRemove = theBreakpoint;

				ok = this.SendMessage(theNetStream, br, notificationID);

				return ok;
			}
			catch ( System.IO.IOException ex)
			{
				this.etcpStatus = EtcpError.Etcp_Err_TimeOut;
				OpcForm.OPCLog.Error("SendDebugRemoveBreakpoint : Timeout ", ex);
				throw;
			} 
			catch ( Exception ex)
			{
				this.etcpStatus = EtcpError.Etcp_Err_SystemException;
				OpcForm.OPCLog.Error("SendDebugRemoveBreakpoint : Exception ", ex);
				throw;		
			} finally {
				this.Dispose();
			}        
		}

		//------------------------------------------------------------------------------
		// Build the body of the message for sending
		//------------------------------------------------------------------------------
		public override void BuildBodyForNet(BinaryWriter bw)
		{
			bw.Write(this.reservedByte);

			// The POU number must stay before the step ID. This order is the wire layout in both
			// branches.
			if (BitConverter.IsLittleEndian) {
				bw.WriteLittleEndianUInt16(this.breakpointToRemove.pouNumber);
				bw.WriteLittleEndianUInt32(this.breakpointToRemove.stepID);
			} else {
				bw.Write (this.breakpointToRemove.pouNumber);
				bw.Write (this.breakpointToRemove.stepID);
			}
		}

		//------------------------------------------------------------------------------
		// Read the body of the message from the received message
		//------------------------------------------------------------------------------
		public override void ReadBodyFromNet(BinaryReader br)
		{
		}
	}
}
