using System;
using System.IO;
using System.Net.Sockets; 


namespace ZalveLia.OPC.DA
{
	/// <summary>
	/// Class used to send an EFS DownloadPouAlloc message and receive the answer
	/// </summary>
	internal class CipDownloadPouAlloc : CipMessageProc
	{
		/// <summary>
		/// Request code handed to the base class, which builds and sends the message.
		/// </summary>
		private const byte ISA_RQ_DWN_POU_ALLOC       = 0x12;

		/// <summary>
		/// Build an Object to send a Download Pou Allocation Message to a Specified Target
		/// </summary>
		public CipDownloadPouAlloc(): base()
		{
			requestCode	= ISA_RQ_DWN_POU_ALLOC;
			// requestSize is fixed at 10 because this message sends no body of its own;
			// BuildBodyForNet writes nothing.
			requestSize = 10;
		}


		/// <summary>
		/// Send a Download Pou Allocation Message to a Specified Target
		/// </summary>
		/// <param name="theNetStream">NetWork Stream</param>
		/// <param name="br">Reader receiving the answer</param>
		/// <param name="notificationID">ID used to match TX and RX message</param>
		/// <returns>
		/// TRUE   if the message is correctly sent
		/// FALSE  if error
		/// </returns>
		public bool SendDownloadPouAlloc(NetworkStream theNetStream, BinaryReader br, UInt16 notificationID)
		{  
			try
			{
				bool success=true;

				success = SendMessage(theNetStream, br, notificationID);

				return success;
			}
            catch (System.IO.IOException ioEx)
			{
				etcpStatus	= EtcpError.Etcp_Err_TimeOut;
                OpcForm.OPCLog.Error("SendDownloadPouAlloc : Timeout ", ioEx);
				throw;
			}
			catch(System.Exception ex)
			{
				etcpStatus	= EtcpError.Etcp_Err_SystemException;
                OpcForm.OPCLog.Error("SendDownloadPouAlloc : Exception ", ex);
				throw;
			}
			finally
			{
				// Dispose runs on every path, so this object sends only once and a new instance is
				// needed for each allocation.
				Dispose();
			}
		}


		/// <summary>
		/// Build the Body of the DownloadPouAlloc Message
		/// </summary>
        public override void BuildBodyForNet(BinaryWriter bw)
		{
		}


		/// <summary>
		/// Read the Body of the DownloadPouAlloc Answer
		/// </summary>
		public override void ReadBodyFromNet(BinaryReader br)
		{
		}
	}
}
