using System;
using System.IO;
using System.Net.Sockets;

namespace ZalveLia.OPC.DA
{
    /// <summary>
    /// Sends one block of configuration data at a given offset; the reply echoes the size and
    /// offset.
    /// </summary>
    internal class CipDownloadConfigPacket : CipMessageProc
    {
        private const byte ISA_RQ_DWN_CONF_PKT = 17;
        private byte reservedByte;
        private uint configPacketOffset;
        private uint configPacketSize;
        private byte[] configPacketData;

        /// <summary>
        /// Constructor of the CipDownloadConfigPacket Class
        /// </summary>
        public CipDownloadConfigPacket()
            : base()
        {
            this.requestCode = ISA_RQ_DWN_CONF_PKT;
            this.reservedByte = 0;
            this.configPacketSize = 0;
            this.configPacketOffset = 0;
        }

        /// <summary>
        /// Send the Download Config Packet request and Receive the response
        /// </summary>
        /// <param name="theNetStream">i communication network stream</param>
        /// <param name="br">i network stream reader</param>
        /// <param name="cfgPacketOffset">i the Optional Module config packet offset</param>
        /// <param name="cfgPacketData">i the Optional Module config packet data</param>
        /// <param name="notificationID">i a client refence number for asynchronous service call</param>
        /// <returns>false if a fatal internal error had occurred</returns>
        public bool SendDownloadConfigPacket(NetworkStream theNetStream, BinaryReader br, uint cfgPacketOffset, byte[] cfgPacketData, ushort notificationID)
        {
            try
            {
                bool status = true;

                this.configPacketData = cfgPacketData;
                // Throws if the data array is null; the exception is logged and rethrown like any
                // other.
                this.configPacketSize = (uint)cfgPacketData.Length;
                this.configPacketOffset = cfgPacketOffset;
                // Size is 12 + 8 + data length + 1; a 100-byte packet gives 121.
                this.requestSize = 12;
                this.requestSize += 8;
                this.requestSize += this.configPacketSize;
                this.requestSize += 1;
                status = this.SendMessage(theNetStream, br, notificationID);

                return status;
            }
            catch (System.IO.IOException io)
            {
                this.etcpStatus = EtcpError.Etcp_Err_TimeOut;             // report the error
                OpcForm.OPCLog.Error("SendDownloadConfigPacket : Timeout ", io);
                throw;
            }
            catch (Exception ex)
            {
                this.etcpStatus = EtcpError.Etcp_Err_SystemException;     // report the error
                OpcForm.OPCLog.Error("SendDownloadConfigPacket : Exception ", ex);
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
            // Three reserved bytes lead the body, before size and offset.
            bw.Write(this.reservedByte);
            bw.Write(this.reservedByte);
            bw.Write(this.reservedByte);
            if (BitConverter.IsLittleEndian)
                bw.WriteLittleEndianUInt32(this.configPacketSize);
            else
                bw.Write(this.configPacketSize);
            if (BitConverter.IsLittleEndian)
                bw.WriteLittleEndianUInt32(this.configPacketOffset);
            else
                bw.Write(this.configPacketOffset);
            // The array is written raw with no length prefix; the receiver relies on the size
            // field written just before it.
            bw.Write(this.configPacketData);
        }

        /// <summary>
        /// Read the body of the frame from the net stream
        /// </summary>
        /// <param name="br">i BinaryReader that contains the body of the frame</param>
        public override void ReadBodyFromNet(BinaryReader br)
        {
            // The reply carries two reserved bytes, unlike the three sent.
            this.reservedByte = br.ReadByte();
            this.reservedByte = br.ReadByte();
            if (BitConverter.IsLittleEndian)
                this.configPacketSize = br.ReadLittleEndianUInt32();
            else
                this.configPacketSize = br.ReadUInt32();
            if (BitConverter.IsLittleEndian)
                this.configPacketOffset = br.ReadLittleEndianUInt32();
            else
                this.configPacketOffset = br.ReadUInt32();
        }
    }
}
