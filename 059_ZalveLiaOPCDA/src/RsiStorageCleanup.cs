using System;
using System.IO;

namespace ZalveLia.OPC.DA
{
    //Message used to send the Storage_cleanup message during initialisation
    internal class RsiStorageCleanup : RsiMessageProc
    {
        /// <summary>
        /// Request code 90 selects the storage cleanup request.
        /// </summary>
        private const byte ISA_RQ_CMG_CLEANUP	= 90; //0x5A

        private byte reservedByte;

        public RsiStorageCleanup()
        {
            requestCode		= ISA_RQ_CMG_CLEANUP;
            // Fixed counted size for this request; keep it in step with the one-byte body.
            requestSize		= 22; //# of bytes sent
            reservedByte	= 0;
        }

        /// <summary>
        /// Send the Storage_cleanup message
        /// </summary>
        /// <param name="theNetStream">the stream to use for network message</param>
        /// <returns>True if success or False</returns>
        public bool SendStorageCleanup(Stream theNetStream, 
            BinaryReader br,
            ushort destResNumber, 
            ushort rsiChannel)
        {
            try
            {
                bool functionReturnValue = true;

                //send the message
                functionReturnValue = SendMessage(theNetStream, br, destResNumber, rsiChannel);
                return functionReturnValue;
            }
            catch (System.IO.IOException ex)
            {
                // IOException is recorded as a timeout, anything else as a system exception; both
                // are logged and rethrown.
                rsiStatus = RsiError.Rsi_Err_TimeOut;
                OpcForm.OPCLog.Error("SendStorageCleanup : Timeout ", ex);
                throw;
            }
            catch (Exception ex)
            {
                rsiStatus = RsiError.Rsi_Err_SystemException;
                OpcForm.OPCLog.Error("SendStorageCleanup : Exception ", ex);
                throw;
            }
            finally
            {
                // Disposes the message after every attempt, whatever the outcome.
                Dispose();
            }
        }

        //-------------------------------------------
        // PROTECTED and PRIVATE Functions
        //-------------------------------------------

        /// <summary>
        /// Build the body serializing structure (not in network order)
        /// </summary>
        public override void BuildBodyForNet(BinaryWriter bw)
        {
            // The body is a single reserved zero byte.
            bw.Write(reservedByte);
        }

        /// <summary>
        /// Read the body of the message from the network which is not in the right order
        /// </summary>
        public override void ReadBodyFromNet(BinaryReader br)
        {
            //do nothing; kept for infrastructure
        }
    }
}
