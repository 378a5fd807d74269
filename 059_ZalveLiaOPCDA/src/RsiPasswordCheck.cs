/*
 * Sends a configuration password check, request code 121. SendPasswordCheck cuts the password to
 * at most eight characters and turns it into bytes with EncryptPassword8. BuildBodyForNet writes
 * those bytes as the whole body. No reply fields are read. Errors set rsiStatus, are logged and
 * rethrown, and Dispose runs in finally.
 */
using System;
using System.IO;

namespace ZalveLia.OPC.DA
{
    class RsiPasswordCheck : RsiMessageProc
    {
        const byte ISA_RQ_CONFPASSWD_CHECK = 121;
        const byte MAX_PWD_NAME = 8;

        private byte[] passwordEncrypted;

        public RsiPasswordCheck()
            : base()
        {
            requestCode = ISA_RQ_CONFPASSWD_CHECK;
            requestSize = 29;
        }

        public bool SendPasswordCheck(Stream theNetStream, BinaryReader br, String thePwd, UInt16 destResNumber, UInt16 rsiChannel)
        {
            try
            {
                bool retVal = true;

                // Passwords longer than eight characters are cut, so "abcdefghij" becomes
                // "abcdefgh", while shorter ones pass unchanged. A null password throws here and
                // is handled as a system exception.
                if (thePwd.Length > MAX_PWD_NAME) thePwd = thePwd.Remove(MAX_PWD_NAME);
                char[] chPassword = thePwd.ToCharArray();
                passwordEncrypted = Globalization.PasswordFunctions.EncryptPassword8(chPassword);
                retVal &= SendMessage(theNetStream, br, destResNumber, rsiChannel);
                return retVal;
            }
            catch (IOException e)
            {
                rsiStatus = RsiError.Rsi_Err_TimeOut;
                OpcForm.OPCLog.Error("SendPasswordCheck : Timeout ", e);
                throw;
            }
            catch (Exception e)
            {
                rsiStatus = RsiError.Rsi_Err_SystemException;
                OpcForm.OPCLog.Error("SendPasswordCheck : Exception ", e);
                throw;
            }
            finally
            {
                Dispose();
            }
        }
        public override void BuildBodyForNet(BinaryWriter bw)
        {
            // The array is written as raw bytes with no length prefix, so the body length is
            // whatever EncryptPassword8 returns.
            bw.Write(passwordEncrypted);
        }
        public override void ReadBodyFromNet(BinaryReader br)
        {
        }
    }
}
