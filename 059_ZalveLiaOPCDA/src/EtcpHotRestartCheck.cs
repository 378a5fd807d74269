using System;
using System.IO;
using System.Net.Sockets;

namespace ZalveLia.OPC.DA
{
    #region Hot restart Check messages
    /// <summary>
    /// Hot restart Check Message preparation
    /// <br>Object contains Body of OPC->ET-TCP message defining Hot restart Checking with</br>
    /// <br>a given check level. It also decodes the ET-Tcp back from the target.</br>
    /// </summary>
    internal class EtcpHotRestartCheck : EtcpMessageProc
    {
        /// <summary>
        /// Request code sent to the target for a hot restart check.
        /// </summary>
        private const byte ISA_RQ_HOT_CHECK = 0x30;

        // checkLevel
        public const byte ISA_HOTCHK_COMP_LOW = 0x00;
        /// <summary>
        /// Check levels run 0 to 2; SendHotRestartCheck rejects anything above
        /// ISA_HOTCHK_COMP_HIGH.
        /// </summary>
        public const byte ISA_HOTCHK_COMP_MID = 0x01;
        public const byte ISA_HOTCHK_COMP_HIGH = 0x02;

        // attributes
        private byte checkLevel;
        private UInt32 errorInfo;

        // Properties Read/Write
        public byte CheckLevel
        {
            get { return checkLevel; }
            set { checkLevel = value; }
        }

        // Properties read only
        public UInt32 ErrorInfo { get { return errorInfo; } }


        // public methods
        // the constructor
        public EtcpHotRestartCheck()
        {
            requestCode = ISA_RQ_HOT_CHECK;
            // Body is a single byte, the check level.
            requestSize = 11;
            checkLevel = ISA_HOTCHK_COMP_LOW;
        }

        /// <summary>
        /// This call formats an Hot Restart Check request and reads back the answer.
        /// </summary>
        /// <param name="theNetStream">NetWork Stream</param>
        /// <param name="br">Binary Reader</param>
        /// <param name="theCheckLevel">Check level</param>
        /// <param name="notificationID">Notification id</param>
        /// <returns>TRUE if function success</returns>
        public bool SendHotRestartCheck(NetworkStream theNetStream, BinaryReader br, byte theCheckLevel, UInt16 notificationID)
        {
            try
            {
                Boolean bAnswer = true;
                checkLevel = theCheckLevel;
                // An out-of-range level returns false without sending, but the finally block still
                // disposes the object.
                if (checkLevel > ISA_HOTCHK_COMP_HIGH)
                    return false;
                // Cleared before sending so a failed call does not report the previous error code.
                errorInfo = 0;
                bAnswer = base.SendMessage(theNetStream, br, notificationID);
                return bAnswer;
            }
            catch (IOException ioe)
            {
                etcpStatus = EtcpError.Etcp_Err_TimeOut;
                OpcForm.OPCLog.Error("SendHotRestartCheck : Timeout ", ioe);
                throw;
            }
            catch (Exception e)
            {
                etcpStatus = EtcpError.Etcp_Err_SystemException;
                OpcForm.OPCLog.Error("SendHotRestartCheck : Exception ", e);
                throw;
            }
            finally
            {
                this.Dispose();
            }
        }

        /// <summary>
        /// Body creation for object message
        /// </summary>
        /// <param name="bw">Binary Writer</param>
        public override void BuildBodyForNet(BinaryWriter bw)
        {
            bw.Write(checkLevel);
        }
        /// <summary>
        /// Body of OPC->ET-Tcp message defining Hot restart Check return message decode
        /// </summary>
        /// <param name="br">Binary reader</param>
        public override void ReadBodyFromNet(BinaryReader br)
        {
            // The reply body is one 32-bit error code.
            if (BitConverter.IsLittleEndian)
                errorInfo = br.ReadLittleEndianUInt32();
            else
                errorInfo = br.ReadUInt32();
        }
    }
    #endregion
}
