using System;
using System.IO;
using System.Net.Sockets;


namespace ZalveLia.OPC.DA
{
	/// <summary>
	/// Summary description for EtcpHotRestartBackup.
	/// 060520 ajout de SendMessage remplacant l'ancien SendEtcpRequest
	/// 060520 suppression de ReceiveAnswer et ReadBytes
	/// </summary>
	internal class EtcpHotRestartBackup : EtcpMessageProc
	{
		
		private const byte ISA_RQ_HOT_BACKUP = 47;		//backup all

		/// <summary>
		/// Request the Server to save data on the disk : 
		/// the ISA_RQ_HOT_BACKUP request message
		/// 8 (common request number) + 2
		/// </summary>
		public EtcpHotRestartBackup()
		{
			this.requestCode	= ISA_RQ_HOT_BACKUP;
			// 8 + 2 = 10 bytes, and BuildBodyForNet writes no body.
			this.requestSize	= 8 + 2;
		}

		/// <summary>
		/// Send the ISA_RQ_HOT_BACKUP message to Server, then read the Server answer
		/// Server answer is a positive value
		/// </summary>
		/// <param name="theNetStream"></param>
		/// <param name="br"></param>
		public bool SendHotRestartBackup(NetworkStream theNetStream, BinaryReader br, 
			ushort notificationID )
		{
			
			try
			{
				bool retVal = true;
	
				// The result depends only on SendMessage, since no answer body is read.
				retVal = SendMessage(theNetStream, br, notificationID);

				return retVal; //we got an answer from server
			}
			catch (IOException ex) 
			{
				this.etcpStatus = EtcpError.Etcp_Err_TimeOut;
				OpcForm.OPCLog.Error("SendHotRestartBackup : Timeout " , ex);
				throw;

			}
			catch (Exception ex) 
			{
				this.etcpStatus = EtcpError.Etcp_Err_SystemException;
				OpcForm.OPCLog.Error("SendHotRestartBackup : Exception " , ex);
				throw;
			}
			finally
			{
				// Dispose runs whether the send succeeds or throws.
				Dispose();
			}
		}

		/// <summary>
		/// Write the body of the ISA_RQ_HOT_BACKUP message in network container
		/// no body for this message
		/// </summary>
		/// <param name="bw"></param>
		public override void BuildBodyForNet(BinaryWriter bw)
		{

		}
		
		/// <summary>
		/// Read the body of the network container, no body in this answer
		/// </summary>
		/// <param name="br"></param>
		public override void ReadBodyFromNet(BinaryReader br)
		{

		}


	}//EtcpHotRestartBackup
}//ns
