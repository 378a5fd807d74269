// ETCP form of CipGetIxlBufferSize (CipGetIxlBufferSize.cs): the same request, sent over the ETCP link.
using System;
using System.IO;
using System.Net.Sockets;

namespace ZalveLia.OPC.DA
{
    /// <summary>
    /// Request with an empty body that asks the target for the buffer sizes in each direction.
    /// </summary>
    internal class EtcpGetIxlBufferSize : EtcpMessageProc
    {
        private const byte ISA_RQ_TGT_GETIXLBUFSZ = 123;
        private uint clientToServerBufferSize;
        private uint serverToClientBufferSize;

        public uint ClientToServerBufferSize
        {
            get { return clientToServerBufferSize; }
        }

        public uint ServerToClientBufferSize
        {
            get { return serverToClientBufferSize; }
        }

        /// <summary>
        /// Constructor of the EtcpGetIxlBufferSize Class
        /// </summary>
        public EtcpGetIxlBufferSize()
            : base()
        {
            this.requestCode = ISA_RQ_TGT_GETIXLBUFSZ;
            // The body is empty, so this size covers only the frame without body.
            this.requestSize = 10;
            this.clientToServerBufferSize = 0;
            this.serverToClientBufferSize = 0;
        }

        /// <summary>
        /// Send the Get Ixl Buffer Size request and Receive the response
        /// </summary>
        /// <param name="theNetStream">i communication network stream</param>
        /// <param name="br">i network stream reader</param>
        /// <param name="notificationID">i a client refence number for asynchronous service call</param>
        /// <returns>false if a fatal internal error had occurred</returns>
        public bool SendGetIxlBufferSize(NetworkStream theNetStream, BinaryReader br, ushort notificationID)
        {
            try
            {
                bool status = true;

                // Reset so a failed exchange reports 0 for both directions instead of earlier
                // values.
                this.clientToServerBufferSize = 0;
                this.serverToClientBufferSize = 0;
                status = this.SendMessage(theNetStream, br, notificationID);

                return status;
            }
            catch (System.IO.IOException io)
            {
                this.etcpStatus = EtcpError.Etcp_Err_TimeOut;             // report the error
                OpcForm.OPCLog.Error("SendGetIxlBufferSize : Timeout ", io);
                throw;
            }
            catch (Exception ex)
            {
                this.etcpStatus = EtcpError.Etcp_Err_SystemException;     // report the error
                OpcForm.OPCLog.Error("SendGetIxlBufferSize : Exception ", ex);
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
        }

        /// <summary>
        /// Read the body of the frame from the net stream
        /// </summary>
        /// <param name="br">i BinaryReader that contains the body of the frame</param>
        public override void ReadBodyFromNet(BinaryReader br)
        {
            // The client-to-server size comes first, then server-to-client; swapping these reads
            // would swap the two properties.
            if (BitConverter.IsLittleEndian)
                this.clientToServerBufferSize = br.ReadLittleEndianUInt32();
            else
                this.clientToServerBufferSize = br.ReadUInt32();
            if (BitConverter.IsLittleEndian)
                this.serverToClientBufferSize = br.ReadLittleEndianUInt32();
            else
                this.serverToClientBufferSize = br.ReadUInt32();
        }
    }
}
