/*
 * Asks the device for its resource state with an empty request body and reads a single-byte reply
 * into ResourceState. The instance is disposed on every exit from SendResourceGetState, and
 * failures are logged, recorded in etcpStatus and rethrown.
 */
using System;
using System.IO;
using System.Net.Sockets;

namespace ZalveLia.OPC.DA
{
	internal class EtcpResourceGetState : EtcpMessageProc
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

    public EtcpResourceGetState()
		{
			requestCode = ISA_RQ_CTL_KSTATEGET;
			requestSize = 10;
		}

		public bool SendResourceGetState(NetworkStream theNetStream, BinaryReader br, UInt16 notificationID)
		{
			try
			{
        bool toBeReturned = true;

        // Reset before sending, so a call that never parses a reply leaves the invalid state
        // instead of the previous result.
        resourceState = IsaResourceState.IsaResStateInvalid; // Start with unknown state.

        toBeReturned = this.SendMessage(theNetStream, br, notificationID);

        return (toBeReturned);
      }
      catch (IOException e)
      {
        etcpStatus = EtcpError.Etcp_Err_TimeOut;
        OpcForm.OPCLog.Error("SendResourceGetState : Timeout ", e);
        throw;
      }
      catch (Exception e)
      {
        etcpStatus = EtcpError.Etcp_Err_SystemException;        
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
      // The byte is cast without a range check; a value with no named enum member is kept as that
      // number.
      resourceState = (IsaResourceState) br.ReadByte();
    }    
  }
}
