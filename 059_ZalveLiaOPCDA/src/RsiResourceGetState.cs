// RSI form of EtcpResourceGetState (EtcpResourceGetState.cs): the same request, sent over the RSI link.
using System;
using System.IO;
using System.Net.Sockets;

namespace ZalveLia.OPC.DA
{
	/// <summary>
	/// Request that reads the running state of the controller resource as a single byte.
	/// </summary>
	internal class RsiResourceGetState : RsiMessageProc
	{
    IsaResourceState resourceState;

    public IsaResourceState ResourceState
    {
      get 
      { 
        return (resourceState); 
      }
    }
    
    private readonly byte ISA_RQ_CTL_KSTATEGET = 30;

    public RsiResourceGetState()
		{
			requestCode = ISA_RQ_CTL_KSTATEGET;
			// The request has no body; this size is the header alone.
			requestSize = 10;
		}

		public bool SendResourceGetState(System.IO.Stream theNetStream, BinaryReader br, ushort destResNumber, ushort rsiChannel)
		{
			try
			{
        bool toBeReturned = true;

        // Starts as invalid so a failed exchange never reports the state from an earlier call.
        resourceState = IsaResourceState.IsaResStateInvalid; // Start with unknown state.

        toBeReturned = this.SendMessage(theNetStream, br, destResNumber, rsiChannel);

        return (toBeReturned);
      }
      catch (IOException e)
      {
        rsiStatus = RsiError.Rsi_Err_TimeOut;
        OpcForm.OPCLog.Error("SendResourceGetState : Timeout ", e);
        throw;
      }
      catch (Exception e)
      {
        rsiStatus = RsiError.Rsi_Err_SystemException;        
        OpcForm.OPCLog.Error("SendResourceGetState : Exception ", e);
        throw;
      }
      finally
      {
			  this.Dispose();
      }
		}

    public override void BuildBodyForNet(BinaryWriter bw)
		{
    }
    
    public override void ReadBodyFromNet(BinaryReader br)
    {
      // The byte is cast without a range check, so an unknown value becomes an unnamed
      // IsaResourceState.
      resourceState = (IsaResourceState) br.ReadByte();
    }    
  }
}
