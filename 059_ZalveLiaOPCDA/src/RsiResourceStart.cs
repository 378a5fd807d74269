/*
 * Sends a resource start request that carries no body of its own and reads nothing from the reply.
 * SendResourceStart runs the base class message exchange and maps an IOException to a timeout
 * status and any other exception to a system-exception status. It logs and rethrows both, and
 * disposes the object on every exit path.
 */
namespace ZalveLia.OPC.DA
{
    using System;
    using System.IO;

    /// <summary>
    /// Summary description for RsiResourceStart.
    /// </summary>
    internal class RsiResourceStart : RsiMessageProc
    {
        // RQ message code
        private const byte ISA_RQ_CTL_RESSTART = 24 ;

        /// <summary>
        /// Sets only the request code and size; all other message state is left to the base class.
        /// </summary>
        public RsiResourceStart()
            : base()
        {
            // Set the request code
            requestCode = ISA_RQ_CTL_RESSTART ;

            // Set the request size
            // 20 characters + 1
            requestSize = 21 ;
        }

        /// <param name="destResNumber">destination resource number</param>
        /// <param name="rsiChannel">1 = OTHERS (2 = KERNEL Com Port1 / 3 = KERNEL Com Port2)</param>
        public bool SendResourceStart(System.IO.Stream theNetStream, System.IO.BinaryReader br,
            UInt16 destResNumber, UInt16 rsiChannel)
        {
            try
            {
                bool status = true ;
                // The result of SendMessage is returned as it is.
                status = this.SendMessage(theNetStream, br, destResNumber, rsiChannel) ;
                return status ;
            }
            catch (System.IO.IOException e)
            {
                this.rsiStatus = RsiError.Rsi_Err_TimeOut ;
                OpcForm.OPCLog.Error("SendResourceStart : Timeout ", e) ;
                throw ;
            }
            catch (System.Exception e)
            {
                this.rsiStatus = RsiError.Rsi_Err_SystemException ;
                OpcForm.OPCLog.Error("SendResourceStart : Exception ", e) ;
                throw ;
            }
            finally
            {
                // Dispose runs after a successful send as well as after a failure.
                this.Dispose() ;
            }
        }

        /// <summary>
        /// Left empty, so the request consists only of what the base class writes.
        /// </summary>
        public override void BuildBodyForNet(BinaryWriter bw)
        {
        }

        /// <summary>
        /// No reply fields are decoded for this request.
        /// </summary>
        public override void ReadBodyFromNet(BinaryReader br)
        {
        }
    }
}
