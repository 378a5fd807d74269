using System;
using System.IO;

namespace ZalveLia.OPC.DA
{
    // The RSI_Hot_restart_check message
    internal class RsiHotRestartCheck : RsiMessageProc
    {
        /// <summary>
        /// Request code 48 selects the hot restart check.
        /// </summary>
        private const byte  ISA_RQ_HOT_CHECK    = 48;   //0x30

        private byte checkLevel;
        private uint errorInfo;

        public byte CheckLevel { get { return checkLevel; } set { checkLevel = value; } }
        public uint ErrorInfo { get { return errorInfo; } }

        public RsiHotRestartCheck()
        {
            requestCode = ISA_RQ_HOT_CHECK;
            requestSize = 22; //# of bytes sent
            // Accepted levels are 0 to 2; anything higher is refused in SendHotRestartCheck.
            checkLevel = 0; //0 = fast check | 1 = medium check | 2 = safe check
        }

        /// <summary>
        /// Send the Hot_restart_check message
        /// </summary>
        /// <param name="theNetStream">the stream to use for network message</param>
        /// <param name="theCheckLevel">the level of chechking to apply</param>
        /// <returns>True if success or False</returns>
        public bool SendHotRestartCheck(Stream theNetStream, 
            BinaryReader br,
            byte theCheckLevel, 
            ushort destResNumber, 
            ushort rsiChannel)
        {
            try
            {
                bool functionReturnValue = true;

                // The level is stored before it is checked, so a rejected value stays in
                // CheckLevel after the false return.
                checkLevel = theCheckLevel;
                // Out-of-range levels return false without sending anything.
                if (checkLevel > 2)
                {
                    return false; //do not send the message
                }

                // Cleared so a failed exchange does not report the previous reply's error info.
                errorInfo = 0;

                // send the Hot_restart_check message 
                functionReturnValue = SendMessage(theNetStream, br, destResNumber, rsiChannel);
                return functionReturnValue;
            }
            catch (System.IO.IOException ex)
            {
                rsiStatus = RsiError.Rsi_Err_TimeOut;
                OpcForm.OPCLog.Error("SendHotRestartCheck : Timeout ", ex);
                throw;
            }
            catch (Exception ex)
            {
                rsiStatus = RsiError.Rsi_Err_SystemException;
                OpcForm.OPCLog.Error("SendHotRestartCheck : Exception ", ex);
                throw;
            }
            finally
            {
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
            // The body is the single check level byte.
            bw.Write(checkLevel);
        }

        /// <summary>
        /// Read the body of the message from the network which is not in the right order
        /// </summary>
        public override void ReadBodyFromNet(BinaryReader br)
        {
            // The reply body is only the 4-byte error info.
            if (System.BitConverter.IsLittleEndian)
            {
                errorInfo = br.ReadLittleEndianUInt32();
            }
            else
            {
                errorInfo = br.ReadUInt32();
            }
        }
    }
}
