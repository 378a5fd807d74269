using System;
using System.IO;

using System.Net.Sockets;

using ZalveLia.OPC.Globalization;

namespace ZalveLia.OPC.DA
{
	/// <summary>
	/// used in the RICF spec V3
	/// Request the KWSERVER to check if the password is correct (PIN, write)
	/// </summary>
	internal class CipPasswordCheck : CipMessageProc
	{
		
		private const byte ISA_RQ_CONFPASSWD_CHECK = 121;
		private const byte MAX_PWD_NAME		   = 8;
		
		/// byte array to store the password encrypted in unicode
		private byte[] passwordEncrypted;

		/// <summary>
		/// Password check request message 
		/// 8 encrypted password
		/// </summary>
		public CipPasswordCheck()
		{
			this.requestCode	= ISA_RQ_CONFPASSWD_CHECK;
			// 8 + 2 + 8 = 18 bytes. The body is the 8-byte encrypted password.
			this.requestSize	= 8 + 2 + 8;			
		}
		
		/// <summary>
		/// Send the password check message to Server, then read the Server answer
		/// </summary>
		/// <param name="theNetStream"></param>
		/// <param name="br"></param>
		/// <param name="thePwd"></param>
		/// <param name="notificationID"></param>
		public bool SendPasswordCheck(NetworkStream theNetStream, BinaryReader br,
			string thePwd, ushort notificationID )
		{
			
			try
			{
				bool retVal = true;

				//truncate the string to 8 chars
				if (thePwd.Length > MAX_PWD_NAME)
				{
					// Longer passwords are cut to their first 8 characters before encryption, so a
					// 10-character password keeps 8.
					thePwd = thePwd.Remove(MAX_PWD_NAME);
				}

				char[] ciphUni				= thePwd.ToCharArray();
				// This array is written as-is, so its length must match the 8 bytes counted in
				// requestSize.
				this.passwordEncrypted		= PasswordFunctions.EncryptPassword8( ciphUni );

				retVal = SendMessage(theNetStream, br, 
										notificationID);

				return retVal; //we got an answer from server
			}
			catch (IOException ex) 
			{
				// Failures are recorded in etcpStatus with EtcpError values.
				this.etcpStatus = EtcpError.Etcp_Err_TimeOut;
				OpcForm.OPCLog.Error("SendPasswordCheck : Timeout " , ex);
				throw;

			}
			catch (Exception ex) 
			{
				this.etcpStatus = EtcpError.Etcp_Err_SystemException;
				OpcForm.OPCLog.Error("SendPasswordCheck : Exception " , ex);
				throw;
			}
			finally
			{
				Dispose();
			}
		}

		/// <summary>
		/// Write the body of the SendPasswordCheck message in network container
		/// </summary>
		/// <param name="bw"></param>
		public override void BuildBodyForNet(BinaryWriter bw)
		{			
			// Write(byte[]) writes the raw bytes with no length prefix.
			bw.Write( this.passwordEncrypted );
		}
		
		/// <summary>
		/// Read the body of the network container, no body in this answer
		/// </summary>
		/// <param name="br"></param>
		public override void ReadBodyFromNet(BinaryReader br)
		{
			//nothing
		}


	}//CipPasswordCheck
}//ns
