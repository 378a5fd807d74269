/*
 * Changes a configuration password on the target by sending the old and new passwords, each cut to
 * 8 characters and passed through EncryptPassword8. SendPasswordChange prepares both arrays and
 * then calls the inherited SendMessage. BuildBodyForNet writes the two arrays, and no answer body
 * is read.
 */
using System;
using System.IO;
using System.Security;
using System.Net.Sockets;
using ZalveLia.OPC.Globalization;

namespace ZalveLia.OPC.DA
{
  internal class CipPasswordChange : CipMessageProc
  {
    private const byte ISA_RQ_CONFPASSWD_CHANGE = 122;
    private const byte MAX_PWD_NAME = 8;
    private byte[] newPasswordEncrypted;
    private byte[] oldPasswordEncrypted;

    public CipPasswordChange()
    {
      requestCode = ISA_RQ_CONFPASSWD_CHANGE;
      requestSize = 26;
    }

    public bool SendPasswordChange(NetworkStream theNetStream, BinaryReader br,
      string theNewPwd, string theOldPwd, UInt16 notificationID)
    {
      try
      {
        bool ok = true;

        // Longer passwords are cut, not rejected: "abcdefghij" becomes "abcdefgh". A null password
        // throws here and is reported as a system exception.
        if (theNewPwd.Length > MAX_PWD_NAME)
        {
          theNewPwd = theNewPwd.Remove(MAX_PWD_NAME);
        }
        if (theOldPwd.Length > MAX_PWD_NAME)
        {
          theOldPwd = theOldPwd.Remove(MAX_PWD_NAME);
        }

        char[] charpwd = theNewPwd.ToCharArray();
        newPasswordEncrypted = PasswordFunctions.EncryptPassword8(charpwd);

        charpwd = theOldPwd.ToCharArray();
        oldPasswordEncrypted = PasswordFunctions.EncryptPassword8(charpwd);

        ok = SendMessage(theNetStream, br, notificationID);

        return ok;
      }
      catch (System.IO.IOException ioex)
      {
        etcpStatus = EtcpError.Etcp_Err_TimeOut;
        OpcForm.OPCLog.Error("SendPasswordChange : Timeout ", ioex);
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
        // Disposal runs on success and on both rethrow paths.
        Dispose();
      }
    }

    public override void BuildBodyForNet(System.IO.BinaryWriter bw)
    {
      // The old password goes first, even though the method takes the new one first.
      bw.Write(oldPasswordEncrypted);
      bw.Write(newPasswordEncrypted);
    }

    public override void ReadBodyFromNet(System.IO.BinaryReader br)
    {
      // No answer
    }
  }
}
