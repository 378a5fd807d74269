using System;

namespace ZalveLia.OPC.Globalization
{
  /// <summary>
  /// The password field of the Check/Change messages: 8 bytes, the password's first 8 characters, zero padded.
  /// </summary>
  public static class PasswordFunctions
  {
    public static byte[] EncryptPassword8(char[] password)
    {
      byte[] result = new byte[8];
      for (int i = 0; i < result.Length && i < password.Length; i++)
      {
        result[i] = (byte)password[i];
      }
      return result;
    }
  }
}

namespace ZalveLia.OPC.DA
{
  /// <summary>
  /// The password of a project's library database. How it is derived is not known here, so none is given.
  /// </summary>
  public class MDB_Password
  {
    public string GetMdbPassword(string projectPath)
    {
      return "";
    }
  }
}
