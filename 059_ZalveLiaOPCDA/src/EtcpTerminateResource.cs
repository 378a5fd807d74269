using System;
using System.IO;
using System.Net.Sockets;

namespace ZalveLia.OPC.DA
{
	/// <summary>
	/// 060520 ajout de SendMessage remplacant l'ancien SendEtcpRequest
	/// 060520 suppression de ReceiveAnswer et ReadBytes
	/// </summary>
	internal class EtcpTerminateResource : EtcpMessageProc
	{
		
		private const byte ISA_RQ_CMG_KER_TERMINATE = 81;
		
		/// <summary>
		/// Request the Kernel to terminate a specific resource :
		/// the ISA_RQ_CMG_KER_TERMINATE request message
		/// 1 c Return code
		/// 2 w Resource number to terminate
		/// </summary>
		public EtcpTerminateResource()
		{
			this.requestCode	= ISA_RQ_CMG_KER_TERMINATE;
			// 8 + 2 + 1 + 2 = 13 bytes. The body is the return-code byte and the 2-byte resource
			// number.
			this.requestSize	= 8 + 2 + 1 + 2;
			// The return code is always sent as zero in the request.
			this.retCode		= 0;
		}

		/// <summary>
		/// Send the ISA_RQ_CMG_KER_TERMINATE message to Server, then read the Server answer
		/// </summary>
		/// <param name="theNetStream"></param>
		/// <param name="br"></param>
		/// <param name="resNumber">resource number to terminate</param>
		/// <param name="notificationID"></param>
		/// <returns></returns>
		public bool SendTerminateResource(NetworkStream theNetStream, BinaryReader br, 
			ushort resNumber, ushort notificationID )
		{
			
			try
			{
				bool retVal = true;
				// BuildBodyForNet writes this field, so it must be set before SendMessage.
				this.resourceNumber = resNumber;

				retVal = SendMessage(theNetStream, br, notificationID);

				return retVal; //we got an answer from server
			}
			catch (IOException ex) 
			{
				// Etcp requests record failure in etcpStatus, not rsiStatus.
				this.etcpStatus = EtcpError.Etcp_Err_TimeOut;
				OpcForm.OPCLog.Error("SendTerminateResource : Timeout " , ex);
				throw;

			}
			catch (Exception ex) 
			{
				this.etcpStatus = EtcpError.Etcp_Err_SystemException;
				OpcForm.OPCLog.Error("SendTerminateResource : Exception " , ex);
				throw;
			}
			finally
			{
				// Dispose runs whether the send succeeds or throws.
				Dispose();
			}

		}

		/// <summary>
		/// Write the body of the ISA_RQ_CMG_KER_TERMINATE message in network container
		/// 010615 correction pour disposer d'un message complet sur 13 octets
		/// </summary>
		/// <param name="bw"></param>
		public override void BuildBodyForNet(BinaryWriter bw)
		{
			bw.Write(this.retCode);
			
			if (BitConverter.IsLittleEndian)
			{
				bw.WriteLittleEndianUInt16(this.resourceNumber);
			}
			else
			{
				bw.Write(this.resourceNumber);
			}

		}
		
		/// <summary>
		/// Read the body of the network container, no body in this answer
		/// </summary>
		/// <param name="br"></param>
		public override void ReadBodyFromNet(BinaryReader br)
		{

		}


		private byte retCode;
		private ushort resourceNumber;
		
	}//EtcpTerminateResource
}//ns
