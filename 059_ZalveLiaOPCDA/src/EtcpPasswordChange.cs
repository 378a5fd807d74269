/*
 * Builds and sends a request that replaces the configuration password. Both passwords are cut to 8
 * characters, and each is turned into bytes by PasswordFunctions.EncryptPassword8. SendMessage
 * then carries the exchange, with BuildBodyForNet writing the old bytes before the new ones. No
 * reply body is read.
 */
#define WRITE_LOGS

using System;
using System.IO;
using System.Net.Sockets;
using ZalveLia.OPC.Globalization;


namespace ZalveLia.OPC.DA
{
    /// <summary>
    /// Summary description for EtcpPasswordChange.
    /// </summary>
    internal class EtcpPasswordChange : EtcpMessageProc
    {
        private const byte ISA_RQ_CONFPASSWD_CHANGE = 122;
        private const byte MAX_PWD_NAME		        = 8;

        byte[] newPasswordEncrypted;
        byte[] oldPasswordEncrypted;

        public EtcpPasswordChange()
        {
			requestCode = ISA_RQ_CONFPASSWD_CHANGE;		// the request code for our task.
			requestSize = MSG_FIXED_HEADER_SIZE;	// minimal requestSize is the size of the fix header.
			requestSize += 2*MAX_PWD_NAME;          // plus the 2 passwords.
        }

		public bool SendPasswordChange(
			NetworkStream theNetStream, 
			BinaryReader br,
			string theNewPwd, 
			string theOldPwd,
            ushort notificationID
			)
		{
		    try 
			{
				bool result = true;
                // Remove(MAX_PWD_NAME) keeps only the first 8 characters, so a 10-character
                // password becomes its first 8. A null password throws here and ends in the
                // general catch with Etcp_Err_SystemException.
                if (theNewPwd.Length > MAX_PWD_NAME)
                {
                    theNewPwd = theNewPwd.Remove(MAX_PWD_NAME);
                }
                if (theOldPwd.Length > MAX_PWD_NAME)
                {
                    theOldPwd = theOldPwd.Remove(MAX_PWD_NAME);
                }
                char[] letters = theNewPwd.ToCharArray();
                newPasswordEncrypted = PasswordFunctions.EncryptPassword8(letters);
                letters              = theOldPwd.ToCharArray();
                oldPasswordEncrypted = PasswordFunctions.EncryptPassword8(letters);
				result = SendMessage(theNetStream, br, notificationID);
				return result;
            
			}
			    catch (IOException ex)
			{
				etcpStatus = EtcpError.Etcp_Err_TimeOut;
                OpcForm.OPCLog.Error("SendPasswordChange : Timeout ", ex);
				throw;
            }
			catch (Exception ex) 
			{
                etcpStatus = EtcpError.Etcp_Err_SystemException;
                OpcForm.OPCLog.Error("SendPasswordChange : Exception ", ex);
				throw;
			}
			finally 
			{
				// Dispose runs after every send, whether it succeeded or threw.
				Dispose();
			}
		}


        /* IEtcpByteConvertion Interface */
        public override void BuildBodyForNet(BinaryWriter bw)
        {
            // The old password goes first on the wire, even though the send method takes the new
            // one first.
            bw.Write(oldPasswordEncrypted);
            bw.Write(newPasswordEncrypted);
        }

        public override void ReadBodyFromNet(BinaryReader br)
        {
        }
    }
}
