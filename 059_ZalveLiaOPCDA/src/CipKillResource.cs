using System;
using System.Net.Sockets;
using System.IO;

namespace ZalveLia.OPC.DA
{
  /// <summary>
  /// ISA_CMD_KILL_RESOURCE_ANSWER class definition
  /// </summary>
  class CipKillResource : CipMessageProc
  {
    #region Mendatory Variables Declarations

    /// <summary>
    /// The core of the message
    /// </summary>
    //=====================================================
    // ISA_CMD_KILL_RESOURCE_ANSWER  |  ISA_CMD_KER = 82
    //===================+===+==============================
    // Parameters         |BOX|
    //--------------------+---+------+--------+-------------
    // CIP_RETCODE        |   | BYTE | ====== | 0
    //--------------------+---+------+--------+-------------
    // RESOURCE_NUMBER    |   | UINT | ====== |
    //--------------------+---+------+--------+--------------
    private const byte ISA_RQ_CMG_KER_KILL = 82;

    /// <summary>
    /// Returned code status
    /// </summary>
    private byte retCode;

    /// <summary>
    /// Resource number to kill
    /// </summary>
    private UInt16 resourceNumber;
    #endregion Optional Variables Declarations

    #region Constructors
    /// <summary>
    /// ISA_CMD_KILL_RESOURCE_ANSWER default constructor
    /// </summary>
    public CipKillResource()
    {
      // Field values set here are sent in the request built by BuildBodyForNet; retCode stays 0
      // because this object only sends.
      requestCode = ISA_RQ_CMG_KER_KILL;
      requestSize = 13;
      retCode = 0;
    }
    #endregion Constructors

    #region Public Methods
    /// <summary>
    ///  Send the ISA_CMD_KILL_RESOURCE_ANSWER to the CMG32
    /// </summary>
    /// <param name="theNetStream"></param>
    /// <param name="br"></param>
    /// <param name="resNumber"></param>
    /// <param name="notificationID"></param>
    /// <returns>
    /// true success
    /// false error
    /// </returns>
    public bool SendKillResource(NetworkStream theNetStream, BinaryReader br, UInt16 resNumber, UInt16 notificationID)
    {
      try
      {
        bool rc = true;
        resourceNumber = resNumber;

        // resourceNumber must be set before this call, since SendMessage serialises the body
        // through BuildBodyForNet.
        rc = SendMessage(theNetStream, br, notificationID);

        return rc;
      }
      catch (System.IO.IOException theIoException)
      {
        etcpStatus = EtcpError.Etcp_Err_TimeOut;

        OpcForm.OPCLog.Error("SendResourceLaunch : Timeout ", theIoException);
        // The error is logged and recorded in etcpStatus, then rethrown, so callers still have to
        // catch it.
        throw;
      }
      catch (System.Exception theException)
      {
        etcpStatus = EtcpError.Etcp_Err_SystemException;

        OpcForm.OPCLog.Error("SendResourceLaunch : Exception ", theException);
        throw;
      }
      finally
      {
        // Runs on every exit path, so this instance is disposed after one send and should not be
        // reused.
        Dispose();
      }
    }
    #endregion Public Methods

    #region Public Overrides Methods
    /// <summary>
    /// Body layout is one return code byte followed by the resource number as a 16-bit value,
    /// written little-endian on little-endian hosts.
    /// </summary>
    public override void BuildBodyForNet(BinaryWriter bw)
    {
      // Write return code
      bw.Write(retCode);

      // Write resourceNumber
      if (BitConverter.IsLittleEndian)
      {
        bw.WriteLittleEndianUInt16(resourceNumber);
      }
      else
      {
        bw.Write(resourceNumber);
      }
}

    public override void ReadBodyFromNet(BinaryReader br)
    {
	    // Not applicable
    }
    #endregion Public Overrides Methods
  }
}
