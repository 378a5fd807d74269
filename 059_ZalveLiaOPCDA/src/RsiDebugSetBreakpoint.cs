using System;
using System.IO;

namespace ZalveLia.OPC.DA
{
  /// <summary>
  /// ISA_RQS_DBG_BKP_SET class definition
  /// </summary>
  class RsiDebugSetBreakpoint : RsiMessageProc
  {
    #region Mendatory Variables Declarations

    /// <summary>
    /// The core of the message
    /// </summary>
    //=============================================
    // ISA_RQS_DBG_BKP_SET  | ISA_RQS_DBG_BKP_SET = 53
    //==================+===+===============================
    // Parameters         |BOX| 
    //--------------------+---+------+--------+------------
    //                    |   | BYTE | ====== | Reserved0
    //--------------------+---+------+--------+------------
    // breakpointVA       |   | STR  | ====== | specific behavior
    //--------------------+---+------+--------+------------
    private const byte ISA_RQ_DBG_BKP_SET = 53;
    /// <summary>
    /// Question Reerved byte
    /// </summary>
    private byte reservedByte;
    /// <summary>
    /// Breakpoint to set
    /// </summary>
    private Str_breakpoint breakpointToSet;
    #endregion Optional Variables Declarations

    #region Constructors
    /// <summary>
    /// ISA_RQS_DBG_BKP_SET default constructor
    /// </summary>
    public RsiDebugSetBreakpoint()
    {
      // Request body is the reserved byte, then the 16-bit POU number, then the 32-bit step ID.
      requestCode = ISA_RQ_DBG_BKP_SET;
      requestSize = 28;
      reservedByte = 0;
      breakpointToSet.pouNumber = 0;
      breakpointToSet.stepID = 0;
    }
    #endregion Constructors

    #region Public Methods
    /// <summary>
    /// Send the a ISA_RQS_DBG_BKP_SET to the CMG32
    /// </summary>
    /// <param name="theNetStream"></param>
    /// <param name="br"></param>
    /// <param name="theBreakpoint"></param>
    /// <param name="destResNumber"></param>
    /// <param name="rsiChannel"></param>
    /// <returns>
    /// true success
    /// false error
    /// </returns>
    //---------------------------------------------------------------------------------
    // ==================================
    // = SendDebugSetBreakpoint =
    // ==================================
    // This method sends a ISA_RQS_DBG_BKP_SET request to the application CMG32 
    // The method builds the message according to the Rsi Protocol Specification, 
    // then send it and wait for the response.  
    //---------------------------------------------------------------------------------
    // Return code : true : success false : error
    // Return code in rsiStatus= datamember inherited from RsiMessageProc
    //---------------------------------------------------------------------------------
    public bool SendDebugSetBreakpoint(Stream theNetStream, BinaryReader br, Str_breakpoint theBreakpoint, UInt16 destResNumber, UInt16 rsiChannel)
    {
      try
      {
        bool rc = true;
        // The breakpoint is stored by value, since it is copied into the field before the send
        // builds the body.
        breakpointToSet = theBreakpoint;

        rc = SendMessage(theNetStream, br, destResNumber, rsiChannel);

        return rc;
      }
      catch (System.IO.IOException theIoException)
      {
        rsiStatus = RsiError.Rsi_Err_TimeOut;

        OpcForm.OPCLog.Error("SendDebugSetBreakpoint : Timeout ", theIoException);
        throw;
      }
      catch (System.Exception theException)
      {
        rsiStatus = RsiError.Rsi_Err_SystemException;

        OpcForm.OPCLog.Error("SendDebugSetBreakpoint : Exception ", theException);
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
    /// Writing the fields in a different order would break the wire layout.
    /// </summary>
    public override void BuildBodyForNet(BinaryWriter bw)
    {
      // Write the Reserved0 byte
      bw.Write(reservedByte);

      // Write breakpoint pouNumber
      if (BitConverter.IsLittleEndian)
      {
        bw.WriteLittleEndianUInt16(breakpointToSet.pouNumber);
      }
      else
      {
        bw.Write(breakpointToSet.pouNumber);
      }

      // Write breakpoint stepID
      if (BitConverter.IsLittleEndian)
      {
        bw.WriteLittleEndianUInt32(breakpointToSet.stepID);
      }
      else
      {
        bw.Write(breakpointToSet.stepID);
      }
    }

    public override void ReadBodyFromNet(BinaryReader br)
    {
	    // not applicable
    }

    #endregion Public Overrides Methods
  }
}
