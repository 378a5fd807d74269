using System;
using System.IO;
using System.Net.Sockets;

namespace ZalveLia.OPC.DA
{
    /// <summary>
    /// Request that stops a resource over an RSI channel; both request and reply bodies are empty.
    /// </summary>
    internal class RsiResourceStop : RsiMessageProc
    {
        private const byte ISA_RQ_CTL_RESSTOP = 25;

        /// <summary>
        /// Constructor of the RsiResourceStop Class
        /// </summary>
        public RsiResourceStop()
            : base()
        {
            this.requestCode = ISA_RQ_CTL_RESSTOP;
            // Fixed size: no body follows the frame.
            this.requestSize = 21;
        }

        /// <summary>
        /// Send the Resource Stop request and Receive the response
        /// </summary>
        /// <param name="theNetStream">i communication network stream</param>
        /// <param name="br">i network stream reader</param>
        /// <param name="destResNumber">i the number of the destination resource</param>
        /// <param name="rsiChannel">i the RSI channel of the resource</param>
        /// <returns>false if a fatal internal error had occurred</returns>
        public bool SendResourceStop(System.IO.Stream theNetStream, BinaryReader br, ushort destResNumber, ushort rsiChannel)
        {
            try
            {
                bool status = true;

                // A return of false comes from the send itself, not from any reply content, since
                // nothing is read from the body.
                status = this.SendMessage(theNetStream, br, destResNumber, rsiChannel);

                return status;
            }
            catch (System.IO.IOException io)
            {
                this.rsiStatus = RsiError.Rsi_Err_TimeOut;                              // report the error
                OpcForm.OPCLog.Error("SendResourceStop : Timeout ", io);
                throw;
            }
            catch (Exception ex)
            {
                this.rsiStatus = RsiError.Rsi_Err_SystemException;                      // report the error
                OpcForm.OPCLog.Error("SendResourceStop : Exception ", ex);
                throw;
            }
            finally
            {
                this.Dispose();
            }
        }

        /// <summary>
        /// Build the body of the frame
        /// </summary>
        /// <param name="bw">i BinaryWriter thar representes the body of the frame</param>
        public override void BuildBodyForNet(System.IO.BinaryWriter bw)
        {
        }

        /// <summary>
        /// Read the body of the frame from the net stream
        /// </summary>
        /// <param name="br">i BinaryReader that contains the body of the frame</param>
        public override void ReadBodyFromNet(BinaryReader br)
        {
        }
    }
}
