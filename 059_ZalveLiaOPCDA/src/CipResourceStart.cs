// Start form of CipResourceStop (OpcOnTcp.cs); the request code is the one of RsiResourceStart.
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
	class CipResourceStart: CipMessageProc
	{
		const byte ISA_RQ_CTL_RESSTART = 24;

		public CipResourceStart()
			: base()
		{
			this.requestCode = ISA_RQ_CTL_RESSTART;
			this.requestSize = 10;
		}

		public bool SendResourceStart(NetworkStream theNetStream, BinaryReader br, UInt16 notificationID)	
		{
			try
			{
				bool ok = true;

				ok = this.SendMessage(theNetStream, br, notificationID);

				return ok;
			}
			catch ( System.IO.IOException ex)
			{
				this.etcpStatus = EtcpError.Etcp_Err_TimeOut;
				OpcForm.OPCLog.Error("SendResourceStart : Timeout ", ex);
				throw;
			} 
			catch ( Exception ex)
			{
				this.etcpStatus = EtcpError.Etcp_Err_SystemException;
				OpcForm.OPCLog.Error("SendResourceStart : Exception ", ex);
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
		}

		//------------------------------------------------------------------------------
		// Read the body of the message from the received message
		//------------------------------------------------------------------------------
		public override void ReadBodyFromNet(BinaryReader br)
		{
		}
	}
}
