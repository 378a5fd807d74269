/*
 * Sends a debug step command to the controller. SendDebugExecuteStepCommand stores the command and
 * calls the inherited SendMessage, then disposes the instance. BuildBodyForNet writes a reserved
 * byte and the command as a single byte, and nothing is read from the answer body.
 */
using System;
using System.Net.Sockets;
using System.IO;

namespace ZalveLia.OPC.DA
{
    class EtcpDebugExecuteStep : EtcpMessageProc
    {
        const byte ISA_RQ_DBG_EXECUTE = 0x38; /** Request code : Debug_Execute :  Code(0x38)*/

        #region class data
        byte reservedByte;
        IsaStepCommand stepCommand;
        #endregion

        public EtcpDebugExecuteStep()
        {
            this.requestCode = ISA_RQ_DBG_EXECUTE;
            this.requestSize = 12; /* Request Size of Debug_Execute : 12Bytes */
            reservedByte = 0;
            // Stays at the unknown value until a command is passed to SendDebugExecuteStepCommand.
            stepCommand = IsaStepCommand.IsaStepCmdUnknown;
        }

        public bool SendDebugExecuteStepCommand(NetworkStream theNetStream, BinaryReader br, IsaStepCommand theStepCommand, UInt16 notificationID)
        {
            try
            {
                bool bRetVal = true;

                stepCommand = theStepCommand;

                bRetVal = SendMessage(theNetStream, br, notificationID);

                return bRetVal;
            }
            catch (IOException e)
            {
                this.etcpStatus = EtcpError.Etcp_Err_TimeOut;
                OpcForm.OPCLog.Error("SendDebugExecuteStepCommand : Timeout ", e);
                throw;
            }
            catch (Exception e)
            {
                this.etcpStatus = EtcpError.Etcp_Err_SystemException;
                OpcForm.OPCLog.Error("SendDebugExecuteStepCommand : Exception ", e);
                throw;
            }
            finally
            {
                Dispose();
            }
        }

        public override void BuildBodyForNet(BinaryWriter bw)
        {
            bw.Write(this.reservedByte);
            // The cast keeps only the low byte, so a command value reaches the controller
            // unchanged only if it lies in 0 to 255.
            bw.Write((byte)this.stepCommand);
        }

        public override void ReadBodyFromNet(BinaryReader br)
        {

        }
    }
}
