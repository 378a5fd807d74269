using System;
using System.IO;
using System.Net.Sockets;

namespace ZalveLia.OPC.DA
{
    /// <summary>
    /// Request that asks the controller whether a hot restart can be done at a given check level;
    /// the reply gives a 32-bit error info value.
    /// </summary>
    internal class CipHotRestartCheck : CipMessageProc
    {
        private const byte ISA_RQ_HOT_CHECK = 48;
        public const byte ISA_HOTCHK_COMP_LOW = 0;
        public const byte ISA_HOTCHK_COMP_MID = 1;
        public const byte ISA_HOTCHK_COMP_HIGH = 2;
        private byte checkLevel;
        private uint errorInfo;

        public byte CheckLevel
        {
            set { checkLevel = value; }
            get { return checkLevel; }
        }

        public uint ErrorInfo
        {
            get { return errorInfo; }
        }

        /// <summary>
        /// Constructor of the CipHotRestartCheck Class
        /// </summary>
        public CipHotRestartCheck()
            : base()
        {
            this.requestCode = ISA_RQ_HOT_CHECK;
            // Fixed size: the body is a single check-level byte.
            this.requestSize = 11;
            this.checkLevel = ISA_HOTCHK_COMP_LOW;
        }

        /// <summary>
        /// Send the Hot Restart Check request and Receive the response
        /// </summary>
        /// <param name="theNetStream">i communication network stream</param>
        /// <param name="br">i network stream reader</param>
        /// <param name="theCheckLevel">i the level of check to execute</param>
        /// <param name="notificationID">i a client refence number for asynchronous service call</param>
        /// <returns>false if a fatal internal error had occurred</returns>
        public bool SendHotRestartCheck(NetworkStream theNetStream, BinaryReader br, byte theCheckLevel, ushort notificationID)
        {
            try
            {
                bool status = true;

                this.checkLevel = theCheckLevel;
                // Only levels 0, 1 and 2 are allowed; a higher level returns false without
                // sending, though the level is already stored and the finally block still
                // disposes.
                if (this.checkLevel > ISA_HOTCHK_COMP_HIGH) // a not allowed value
                    return false;
                // Cleared so a failed exchange does not keep the result of a previous check.
                this.errorInfo = 0;
                status = this.SendMessage(theNetStream, br, notificationID);

                return status;
            }
            catch (System.IO.IOException io)
            {
                this.etcpStatus = EtcpError.Etcp_Err_TimeOut;             // report the error
                OpcForm.OPCLog.Error("SendHotRestartCheck : Timeout ", io);
                throw;
            }
            catch (Exception ex)
            {
                this.etcpStatus = EtcpError.Etcp_Err_SystemException;     // report the error
                OpcForm.OPCLog.Error("SendHotRestartCheck : Exception ", ex);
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
        public override void BuildBodyForNet(BinaryWriter bw)
        {
            bw.Write(this.checkLevel);
        }

        /// <summary>
        /// Read the body of the frame from the net stream
        /// </summary>
        /// <param name="br">i BinaryReader that contains the body of the frame</param>
        public override void ReadBodyFromNet(BinaryReader br)
        {
            if (BitConverter.IsLittleEndian)
                this.errorInfo = br.ReadLittleEndianUInt32();
            else
                this.errorInfo = br.ReadUInt32();

        }
    }
}
