using System;
using System.IO;
using System.Net.Sockets;

namespace ZalveLia.OPC.DA
{
    //Message used to send the On Line Change Clean messsage for configuration level
    internal class CipOnLineChangeClean : CipMessageProc
    {
        /// <summary>
        /// Request code 33 selects the online change clean request.
        /// </summary>
        private const byte ISA_RQ_DWNMDF_CLEAN	= 33; //0x21

        public CipOnLineChangeClean()
        {
            requestCode			= ISA_RQ_DWNMDF_CLEAN;
            // The request is header only, so this count covers no body bytes.
            requestSize			= 10; //# of bytes sent
        }

        /// <summary>
        /// Send the On Line Change Clean message
        /// </summary>
        /// <param name="theNetStream">the stream to use for network message</param>
        /// <returns>True if success or False</returns>
        public bool SendOnLineChangeClean(NetworkStream theNetStream, 
            BinaryReader br,
            ushort notificationID)
        {
            // Any IOException is treated as a timeout; every other exception is recorded as a
            // system exception; both are rethrown.
            try
            {
                bool functionReturnValue = true;


                //send the message
                functionReturnValue = SendMessage(theNetStream, br, notificationID);
                return functionReturnValue;
            }
            catch (System.IO.IOException ex)
            {
                etcpStatus = EtcpError.Etcp_Err_TimeOut;
                OpcForm.OPCLog.Error("SendOnLineChangeClean : Timeout ", ex);
                throw;
            }
            catch (Exception ex)
            {
                etcpStatus = EtcpError.Etcp_Err_SystemException;
                OpcForm.OPCLog.Error("SendOnLineChangeClean : Exception ", ex);
                throw;
            }
            finally
            {
                // Disposes the message after every send attempt, including failed ones.
                Dispose();
            }
        }

        //-----------------------------------------
        // PROTECTED and PRIVATE Functions
        //-----------------------------------------

        /// <summary>
        /// Build the body serializing structure (not in network order)
        /// </summary>
        public override void BuildBodyForNet(BinaryWriter bw)
        {
            //do nothing; no body for On Line Change Clean
        }

        /// <summary>
        /// Read the body of the message from the network which is not in the right order
        /// </summary>
        public override void ReadBodyFromNet(BinaryReader br)
        {
            // do nothing; no body for On Line Change Clean
        }
    }
}
