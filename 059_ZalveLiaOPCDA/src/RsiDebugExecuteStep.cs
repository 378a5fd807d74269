using System;
using System.IO;

namespace ZalveLia.OPC.DA
{
  /// <summary>
  /// ISA_RQS_DBG_EXECUTE class definition
  /// </summary>
  class RsiDebugExecuteStep : RsiMessageProc
  {
    #region Mendatory Variables Declarations

    /// <summary>
    /// The core of the message
    /// </summary>
    //=============================================
    // ISA_RQS_DBG_EXECUTE | ISA_RQS_DBG_EXECUTE = 56
    //==================+===+=========================
    // Parameters         |BOX| 
    //--------------------+---+------+--------+------
    //                    |   | BYTE | ====== | Reserved0
    //--------------------+---+------+--------+------
    // stepCommand        |   |S_BYTE| ====== | (CLEAR(0),
    //                    |   |      |        |   RUN_TO_BREAKPOINT(1),
    //                    |   |      |        |   RUN_TO_NEXT_STEP(2),
    //                    |   |      |        |   RUN_TO_NEXT_STEP_OVER_POU(3))
    //--------------------+---+------+--------+------
    private const byte ISA_RQ_DBG_EXECUTE = 56;
    /// <summary>
    /// Question Reserved byte
    /// </summary>
    private byte reservedByte;
    /// <summary>
    /// Step Command to execute
    /// </summary>
    private IsaStepCommand stepCommand;
    #endregion Optional Variables Declarations

    #region Constructors
    /// <summary>
    /// ISA_RQS_DBG_EXECUTE default constructor
    /// </summary>
    public RsiDebugExecuteStep()
    {
      requestCode = ISA_RQ_DBG_EXECUTE;
      // Body is the reserved byte plus a single signed command byte.
      requestSize = 23;
      reservedByte = 0;
      // Starts as Unknown, so an unset command is sent as that value.
      stepCommand = IsaStepCommand.IsaStepCmdUnknown;
    }
    #endregion Constructors

    #region Public Methods
    /// <summary>
    /// Send the ISA_RQS_DBG_EXECUTE step command to the CMG32
    /// </summary>
    /// <param name="theNetStream"></param>
    /// <param name="br"></param>
    /// <param name="theStepCommand"></param>
    /// <param name="destResNumber"></param>
    /// <param name="rsiChannel"></param>
    /// <returns>
    /// true success
    /// false error
    /// </returns>
    //---------------------------------------------------------------------------------
    // ==================
    // = SendDebugExecuteStepCommand =
    // ==================
    // This method sends a ISA_RQS_DBG_EXECUTE request to the application CMG32 
    // The method builds the message according to the Rsi Protocol Specification, 
    // then send it and wait for the response.  
    //---------------------------------------------------------------------------------
    // Return code : true : success false : error
    // Return code in rsiStatus= datamember inherited from RsiMessageProc
    //---------------------------------------------------------------------------------
    public bool SendDebugExecuteStepCommand(Stream theNetStream, BinaryReader br, IsaStepCommand theStepCommand,
      UInt16 destResNumber, UInt16 rsiChannel)
    {
      try
      {
        bool rc = true;
        // stepCommand is set before SendMessage, because the body is written from this field.
        stepCommand = theStepCommand;

        rc = SendMessage(theNetStream, br, destResNumber, rsiChannel);

        return rc;
      }
      catch (System.IO.IOException theIoException)
      {
        rsiStatus = RsiError.Rsi_Err_TimeOut;

        OpcForm.OPCLog.Error("SendDebugExecuteStepCommand : Timeout ", theIoException);
        throw;
      }
      catch (System.Exception theException)
      {
        rsiStatus = RsiError.Rsi_Err_SystemException;

        OpcForm.OPCLog.Error("SendDebugExecuteStepCommand : Exception ", theException);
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
    /// The command is sent as a signed byte, so enum values must fit in the range -128..127.
    /// </summary>
    public override void BuildBodyForNet(BinaryWriter bw)
    {
      bw.Write(reservedByte);

      // Write stepCommand
      bw.Write((sbyte)stepCommand);
    }

    /// <summary>
    /// Empty: this request's answer carries no body fields.
    /// </summary>
    public override void ReadBodyFromNet(BinaryReader br)
    {

    }
    #endregion Public Overrides Methods
  }
}
