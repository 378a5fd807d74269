using System;
using System.IO;

namespace ZalveLia.OPC.DA
{
  /// <summary>
  /// ISA_RQS_HOT_RESTART_REALIZE class definition
  /// </summary>
  class RsiHotRestartRestore : RsiMessageProc
  {
    #region Mendatory Variables Declarations

    //==============================================
    // ISA_RQS_HOT_RESTART_REALIZE | ISA_RQS_HOT_REALIZE = 49
    //===============================+=================
    // Parameters                    |BOX| 
    //-------------------------------+---+--------
    // SAFE_RESTORE                  |   | BOOL
    //-------------------------------+---+--------
    // ERROR_INFO                    | o | UINT
    //-------------------------------+---+--------
    private const byte ISA_RQ_HOT_REALIZE = 49;
    /// <summary>
    /// Question SafeRestore boolean status
    /// </summary>
    private bool safeRestore;

    /// <summary>
    /// Answer Error Info
    /// </summary>
    private UInt32 errorInfo;

    #endregion Optional Variables Declarations

    #region Properties
    /// <summary>
    /// safeRestore Value Property
    /// </summary>
    public bool SafeRestore { get { return safeRestore; } set { safeRestore = value; } }

    /// <summary>
    /// ErrorInfo Value Property
    /// </summary>
    public UInt32 ErrorInfo { get { return errorInfo; } }

    #endregion Properties

    #region Constructors
    /// <summary>
    /// ISA_RQS_HOT_RESTART_REALIZE default constructor
    /// </summary>
    public RsiHotRestartRestore()
    {
      requestCode = ISA_RQ_HOT_REALIZE;
      // The question body is a single bool, and the answer carries a 32-bit error info.
      requestSize = 22;
      // Defaults to a safe restore until a caller sets it otherwise.
      safeRestore = true;
    }
    #endregion Constructors
    
    #region Public Methods
    /// <summary>
    ///  Send the ISA_RQS_HOT_RESTART_REALIZE to the CMG32
    /// </summary>
    /// <param name="theNetStream"></param>
    /// <param name="br"></param>
    /// <param name="theSafeFlag"></param>
    /// <param name="destResNumber"></param>
    /// <param name="rsiChannel"></param>
    /// <returns>
    /// true success
    /// false error
    /// </returns>
    //---------------------------------------------------------------------------------
    // ==================
    // = SendHotRestartRestore =
    // ==================
    // This method sends a ISA_RQS_HOT_RESTART_REALIZE request to the application CMG32 
    // The method builds the message according to the Rsi Protocol Specification, 
    // then send it and wait for the response.  
    //---------------------------------------------------------------------------------
    // Return code : true : success false : error
    // Return code in rsiStatus= datamember inherited from RsiMessageProc
    //---------------------------------------------------------------------------------
    public bool SendHotRestartRestore(Stream theNetStream, BinaryReader br, bool theSafeFlag, UInt16 destResNumber, UInt16 rsiChannel)
    {
      try
      {
        bool rc = true;
        safeRestore = theSafeFlag;
        // errorInfo is cleared before the send, so a failed exchange does not leave an earlier
        // answer's value.
        errorInfo = 0;

        rc = SendMessage(theNetStream, br, destResNumber, rsiChannel);

        return rc;
      }
      catch (System.IO.IOException theIoException)
      {
        rsiStatus = RsiError.Rsi_Err_TimeOut;

        OpcForm.OPCLog.Error("SendHotRestartRestore : Timeout ", theIoException);
        throw;
      }
      catch (System.Exception theException)
      {
        rsiStatus = RsiError.Rsi_Err_SystemException;

        OpcForm.OPCLog.Error("SendHotRestartRestore : Exception ", theException);
        throw;
      }
      finally
      {
        Dispose();
      }
    }
    #endregion Public Methods
  
    #region Public Overrides Methods

    /// <summary>
    /// BinaryWriter writes a bool as a single byte, 1 or 0.
    /// </summary>
    public override void BuildBodyForNet(BinaryWriter bw)
    {
      // Write message body
      bw.Write(safeRestore);
    }

    public override void ReadBodyFromNet(BinaryReader br)
    {
      // Read Error Info
      if (BitConverter.IsLittleEndian)
      {
        // Error info comes back little-endian on little-endian hosts.
        errorInfo = br.ReadLittleEndianUInt32();
      }
      else
      {
        errorInfo = br.ReadUInt32();
      }
    }
    #endregion Public Overrides Methods
  }
}
