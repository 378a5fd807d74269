using System;
using System.Net.Sockets;
using System.IO;

namespace ZalveLia.OPC.DA
{
  /// <summary>
  /// ISA_CMD_IO_UNLOCK class definition
  /// </summary>
  class CipIoUnlock : CipMessageProc
  {
    #region Mendatory Variables Declarations

    /// <summary>
    /// The core of the message
    /// </summary>
    //==================================================
    // ISA_CMD_IO_UNLOCK  |  ISA_CMD_IOU = 36
    //==================+===+===============================
    // Parameters         |BOX| 
    //--------------------+---+------+--------+------------
    //                    |   | BYTE | ====== | Reserved0
    //--------------------+---+------+--------+------------
    // IO_VA              |   | UINT | ====== |
    //--------------------+---+------+--------+------------
    private const byte ISA_RQ_IO_UNLOCK = 36;
    private const byte QUESTION_SIZE = 15;
    private const byte ANSWER_SIZE = 11;
    /// <summary>
    /// Question Reserved byte
    /// </summary>
    private byte reservedByte;
    /// <summary>
    /// IO_VA Value
    /// </summary>
    private UInt32 ioVA;
    #endregion Optional Variables Declarations

    #region Constructors
    /// <summary>
    /// ISA_CMD_IO_UNLOCK default constructor
    /// </summary>
    public CipIoUnlock()
    {
      // QUESTION_SIZE is used as the request size; ANSWER_SIZE is not used anywhere in this class.
      requestCode = ISA_RQ_IO_UNLOCK;
      requestSize = QUESTION_SIZE;
      reservedByte = 0;
    }
    #endregion Constructors

    #region Public Methods
    /// <summary>
    /// Send the a ISA_CMD_IO_UNLOCK to the CMG32
    /// </summary>
    /// <param name="theNetStream"></param>
    /// <param name="br"></param>
    /// <param name="theVA"></param>
    /// <param name="notificationID"></param>
    /// <returns>
    /// true success
    /// false error
    /// </returns>
    //---------------------------------------------------------------------------------
    // =================
    // = SendIoUnlock  =
    // =================
    // This method sends a ISA_CMD_IO_UNLOCK request to the application CMG32 
    // The method builds the message according to the Rsi Protocol Specification, 
    // then send it and wait for the response.  
    //---------------------------------------------------------------------------------
    // Return code : true : success false : error
    // Return code in etcpStatus= datamember inherited from CipMessageProc
    //---------------------------------------------------------------------------------
    public bool SendIoUnlock(NetworkStream theNetStream, BinaryReader br, UInt32 theVA, UInt16 notificationID)
    {
      try
      {
	      bool rc = true;
        // ioVA must be set before SendMessage, because the body is built from this field during
        // the send.
        ioVA = theVA;

        rc = SendMessage(theNetStream, br, notificationID);

        return rc;
      }
      catch (System.IO.IOException theIoException)
      {
	      // Any IOException, not only a timeout, is recorded as a timeout status before being
	      // rethrown.
	      etcpStatus = EtcpError.Etcp_Err_TimeOut;

        OpcForm.OPCLog.Error("SendIoUnlock : Timeout ", theIoException);
	      throw;
      }
      catch (System.Exception theException)
      {
	      etcpStatus = EtcpError.Etcp_Err_SystemException;

        OpcForm.OPCLog.Error("SendIoUnlock : Exception ", theException);
        throw;
      }
      finally
      {
	      // Always disposes, even on success, so each unlock needs a new instance.
	      Dispose();
      }
    }
    #endregion Public Methods

    #region Public Overrides Methods
    /// <summary>
    /// Body is the reserved byte and then the 32-bit IO address, written little-endian on
    /// little-endian hosts.
    /// </summary>
    public override void BuildBodyForNet(BinaryWriter bw)
    {
      // Write reserved byte
      bw.Write(reservedByte);

      // Write Io VA Value
      if (BitConverter.IsLittleEndian)
      {
        bw.WriteLittleEndianUInt32(ioVA);
      }
      else
      {
        bw.Write(ioVA);
      }
    }

    public override void ReadBodyFromNet(BinaryReader br)
    {
	    // Not applicable
    }

    #endregion Public Overrides Methods
  }
}
