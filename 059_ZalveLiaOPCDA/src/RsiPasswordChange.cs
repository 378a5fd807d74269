using System;
using System.IO;
using ZalveLia.OPC.Globalization;

namespace ZalveLia.OPC.DA
{
    //Message used to send the password_change message during initialisation
    internal class RsiPasswordChange : RsiMessageProc
    {
        /// <summary>
        /// Request code 122 selects the configuration password change.
        /// </summary>
        private const byte ISA_RQ_CONFPASSWD_CHANGE		= 122; //0x7A
        /// <summary>
        /// Passwords are cut to 8 characters before encryption; for example a 10-character password
        /// keeps its first 8.
        /// </summary>
        private const byte MAX_PWD_NAME		= 8;

        private byte[] newPasswordEncrypted;
        private byte[] oldPasswordEncrypted;

        public RsiPasswordChange()
        {
            requestCode = ISA_RQ_CONFPASSWD_CHANGE;
            // Counted size for this request; the body is the two encrypted passwords.
            requestSize = 37; //# of bytes sent
        }

        /// <summary>
        /// Send the Password_change message
        /// </summary>
        /// <param name="theNetStream">the stream to use for network message</param>
        /// <returns>True if success or False</returns>
        public bool SendPasswordChange(Stream theNetStream, 
            BinaryReader br,
            string theNewPwd, 
            string theOldPwd, 
            ushort destResNumber, 
            ushort rsiChannel)
        {
            try
            {
                bool functionReturnValue = true;

                // Truncation happens here, so callers may pass longer passwords without an error.
                if (theNewPwd.Length > MAX_PWD_NAME)
                {
                    theNewPwd = theNewPwd.Remove(MAX_PWD_NAME);
                }

                if (theOldPwd.Length > MAX_PWD_NAME)
                {
                    theOldPwd = theOldPwd.Remove(MAX_PWD_NAME);
                }

                char[] theNewPwdAsChar = theNewPwd.ToCharArray();
                newPasswordEncrypted = PasswordFunctions.EncryptPassword8(theNewPwdAsChar);

                char[] theOldPwdAsChar = theOldPwd.ToCharArray();
                oldPasswordEncrypted = PasswordFunctions.EncryptPassword8(theOldPwdAsChar);

                //send the message
                functionReturnValue = SendMessage(theNetStream, br, destResNumber, rsiChannel);
                return functionReturnValue;
            }
            catch (System.IO.IOException ex)
            {
                rsiStatus = RsiError.Rsi_Err_TimeOut;
                OpcForm.OPCLog.Error("SendPasswordChange : Timeout ", ex);
                throw;
            }
            catch (Exception ex)
            {
                rsiStatus = RsiError.Rsi_Err_SystemException;
                OpcForm.OPCLog.Error("SendPasswordChange : Exception ", ex);
                throw;
            }
            finally
            {
                Dispose();
            }
        }

        //-------------------------------------------
        // PROTECTED and PRIVATE Functions
        //-------------------------------------------

        /// <summary>
        /// Build the body serializing structure
        /// </summary>
        public override void BuildBodyForNet(BinaryWriter bw)
        {
            // The old password is written before the new one; the order is fixed by the body
            // layout.
            bw.Write(oldPasswordEncrypted);
            bw.Write(newPasswordEncrypted);
        }

        /// <summary>
        /// Read the body of the message from the network
        /// </summary>
        public override void ReadBodyFromNet(BinaryReader br)
        {
            //left empty for infrastructure
        }
    }
}
