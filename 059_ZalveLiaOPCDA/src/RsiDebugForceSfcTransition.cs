/*
 * Sends a single 32-bit value, held in transitionVa, to a resource over a chosen RSI channel.
 * SendDebugForceSfcTransition stores the value passed as theBreakpointVA, calls the inherited
 * SendMessage with the destination resource number and channel, and disposes the instance on every
 * exit. BuildBodyForNet writes two zero reserved bytes and then that value.
 */
using System;
using System.IO;
using System.Net.Sockets;

namespace ZalveLia.OPC.DA
{
	internal class RsiDebugForceSfcTransition : RsiMessageProc
	{
    private const byte ISA_RQ_BKPSFC_FORCETRACLRNG = 45;

    private byte reservedByte;
    private uint transitionVa;

    public RsiDebugForceSfcTransition()
		{
			requestCode = ISA_RQ_BKPSFC_FORCETRACLRNG;
			requestSize = 27;

      reservedByte = 0;
      transitionVa = 0;
		}

		public bool SendDebugForceSfcTransition(Stream theNetStream, BinaryReader br, uint theBreakpointVA, ushort destResNumber, ushort rsiChannel)
		{
			try
			{
        bool toBeReturned = true;
        
        transitionVa = theBreakpointVA;
      
        toBeReturned = this.SendMessage(theNetStream, br, destResNumber, rsiChannel);

        return (toBeReturned);
      }
      catch (IOException e)
      {
        rsiStatus = RsiError.Rsi_Err_TimeOut;
        OpcForm.OPCLog.Error("SendDebugForceSfcTransition : Timeout ", e);
        throw;
      }
      catch (Exception e)
      {
        rsiStatus = RsiError.Rsi_Err_SystemException;        
        OpcForm.OPCLog.Error("SendDebugForceSfcTransition : Exception ", e);
        throw;
      }
      finally
      {
			  this.Dispose();
      }
		}

    public override void BuildBodyForNet(BinaryWriter bw)
		{
      bw.Write(reservedByte);
      bw.Write(reservedByte);

      if (BitConverter.IsLittleEndian)
        bw.WriteLittleEndianUInt32(transitionVa);
      else
        bw.Write(transitionVa);
    }
    
    /// <summary>
    /// No reply fields are read; success is whatever SendMessage reports.
    /// </summary>
    public override void ReadBodyFromNet(BinaryReader br)
    {
    }    
  }
}
