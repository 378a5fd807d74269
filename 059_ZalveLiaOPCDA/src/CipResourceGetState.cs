#define WRITE_LOGS

using System;
using System.IO;
using System.Net.Sockets;

namespace ZalveLia.OPC.DA
{
	/// <summary>
	/// Summary description for CipResourceGetState.
	/// </summary>
	internal class CipResourceGetState:  CipMessageProc
	{
        IsaResourceState resourceState;
        readonly byte ISA_RQ_CTL_KSTATEGET = 30;	    // 0X1E for CIP only

        public IsaResourceState ResourceState
        {
            get { return resourceState; }
        }

		/// <summary>
		/// The request is the fixed header alone, and BuildBodyForNet writes nothing.
		/// </summary>
		public CipResourceGetState()
		{
			requestCode = ISA_RQ_CTL_KSTATEGET;	// the request code for our task.
			requestSize = MSG_FIXED_HEADER_SIZE;// minimal requestSize is the size of the fix header.
            //The ISA_RQ_CTL_KSTATEGET request must not have any reserved byte at the beginning of the body
		}
        
		public bool SendResourceGetState(
			NetworkStream theNetStream, 
			BinaryReader br,
            ushort notificationID
			)
		{
		    try 
			{
				bool result = true;
                // This is reset before sending so that, if no reply body is read, ResourceState
                // reports IsaResStateInvalid instead of an earlier state.
                resourceState = IsaResourceState.IsaResStateInvalid;
				result = SendMessage(theNetStream, br, notificationID);
				return result;
            
			}
			    catch (IOException ex)
			{
				etcpStatus = EtcpError.Etcp_Err_TimeOut;
				OpcForm.OPCLog.Error("SendResourceGetState : Timeout ", ex);
				throw;
            }
			catch (Exception ex) 
			{
                etcpStatus = EtcpError.Etcp_Err_SystemException;
                OpcForm.OPCLog.Error("SendResourceGetState : Exception ", ex);
				throw;
			}
			finally 
			{
				Dispose();
			}
		}

        /* IEtcpByteConvertion Interface */
		public override void BuildBodyForNet(BinaryWriter bw)
		{
		}

		public override void ReadBodyFromNet(BinaryReader br)
		{
            // The cast does not check the byte, so a value with no named member is stored as it
            // is.
            resourceState = (IsaResourceState)br.ReadByte();	// one byte of resource state.
		}
	}
}
