using System;
using System.Net.Sockets;
using System.IO;

namespace ZalveLia.OPC.DA
{
  /// <summary>
  /// ISA_CMD_HOT_RESTART_BACKUP_RAM_ANSWER class definition
  /// </summary>
  class CipHotRestartBackup : CipMessageProc
  {
    #region Mendatory Variables Declarations

    /// <summary>
    /// The core of the message
    /// </summary>
    //=====================================================
    // ISA_CMD_HOT_RESTART_BACKUP_RAM_ANSWER | ISA_CMD_HOT_BACKUP = 47
    //=====================================+===+============
    // Parameters                           |BOX|            
    //--------------------------------------+---+------------
    // No parameters                        |   |
    //--------------------------------------+---+------------
    private const byte ISA_RQ_HOT_BACKUP = 47;
    #endregion Optional Variables Declarations

    #region Constructors
    /// <summary>
    /// ISA_RSQ_HOT_RESTART_BACKUP_RAM_ANSWER default constructor
    /// </summary>
    public CipHotRestartBackup()
    {
      requestCode = ISA_RQ_HOT_BACKUP;
      // The request has no body parameters, so this size covers only what SendMessage frames
      // around an empty body.
      requestSize = 10;
    }
    #endregion Constructors

    #region Public Methods
    /// <summary>
    ///  Send the ISA_RSQ_HOT_RESTART_BACKUP_RAM_ANSWER to the CMG32
    /// </summary>
    /// <param name="theNetStream"></param>
    /// <param name="br"></param>
    /// <param name="notificationID"></param>
    /// <returns>
    /// true success
    /// false error
    /// </returns>
    //---------------------------------------------------------------------------------
    //  ============================
    //  = SendHotRestartBackup     =
    //  ============================
    //  This method sends a ISA_CMD_HOT_RESTART_BACKUP_RAM_ANSWER to the application CMG32
    //  The method builds the message according to the Rsi Protocol Specification, 
    //  then send it.  
    //---------------------------------------------------------------------------------
    // Return code : true : success false : error
    // Return code in etcpStatus= datamember inherited from CipMessageProc
    //---------------------------------------------------------------------------------
    public bool SendHotRestartBackup(NetworkStream theNetStream, BinaryReader br, UInt16 notificationID)
    {
      try
      {
        bool rc = true;
        
        // No fields are set first because the message carries no parameters.
        rc = SendMessage(theNetStream, br, notificationID);

        return rc;
      }
      catch (System.IO.IOException theIoException)
      {
        // Any IOException is reported as a timeout in etcpStatus, and then the exception is
        // rethrown.
        etcpStatus = EtcpError.Etcp_Err_TimeOut;

        OpcForm.OPCLog.Error("SendHotRestartBackup : Timeout ", theIoException);
        throw;
      }
      catch (System.Exception theException)
      {
        etcpStatus = EtcpError.Etcp_Err_SystemException;

        OpcForm.OPCLog.Error("SendHotRestartBackup : Exception ", theException);
        throw;
      }
      finally
      {
        // Disposal in finally means the object is single-use, whatever the outcome.
        Dispose();
      }
    }
    #endregion Public Methods

    #region Public Overrides Methods
    /// <summary>
    /// Intentionally empty: the hot restart backup request has no parameters.
    /// </summary>
    public override void BuildBodyForNet(BinaryWriter bw)
    {
	    // No more data
    }

    public override void ReadBodyFromNet(BinaryReader br)
    {
	    // Not applicable
    }

    #endregion Public Overrides Methods
  }
}
