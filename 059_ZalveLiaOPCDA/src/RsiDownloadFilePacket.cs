// RSI form of EtcpDownloadFilePacket (ZalveLia.protocol.tcp.common_EtcpMessages.cs): the same request, sent over the RSI link.
using System;
using System.IO;
using System.Net.Sockets;
using Softing.OPCToolbox;

namespace ZalveLia.OPC.DA
{
    class RsiDownloadFilePacket : RsiMessageProc {
        private const byte ISA_RQ_DWN_FIL_PKT = 0x3b;   // 59
        private const byte MAX_FILE_NAME = 31;

        private byte reservedByte;
        private uint totalSize;
        private uint packetSize;
        private uint packetOffset;
        private byte[] packetData;

        private string fileName;
        public string FileName {
            get { return fileName; }
            set { fileName = value; }
        }
        public uint TotalSize {
            get { return totalSize; }
            set { totalSize = value; }
        }
        public uint PacketSize {
            get { return packetSize; }
            set { packetSize = value; }
        }
        public uint PacketOffset {
            get { return packetOffset; }
            set { packetOffset = value; }
        }

        public RsiDownloadFilePacket(string theFileName, uint theTotalSize) {
            requestCode = ISA_RQ_DWN_FIL_PKT;

            reservedByte = 0;
            totalSize = theTotalSize;
            packetSize = 0;
            packetOffset = 0;
            fileName = theFileName;
        }

        public bool SendDownloadFilePacket(System.IO.Stream theNetStream, BinaryReader br, uint filePacketOffset, byte[] filePacketData, ushort destResNumber, ushort rsiChannel) {
            try {
                bool returnResult = true;

                packetData = filePacketData;
                packetSize = (uint)filePacketData.Length;
                packetOffset = filePacketOffset;
                // The declared size is header 10, name 31, reserved 1, three 4-byte fields, the
                // data and 1 more byte. For a 100-byte packet that is 10 + 31 + 1 + 12 + 100 + 1 =
                // 155.
                requestSize = 10; // for COMMON header EXCEPT HUGE BODY SIZE  NOT USED
                requestSize += MAX_FILE_NAME;
                requestSize ++;
                requestSize += 4; // size of packetSize
                requestSize += 4; // size of packetOffset
                requestSize += 4; // size of totalSize
                requestSize += packetSize;
                requestSize ++;
                returnResult = SendMessage(theNetStream, br, destResNumber, rsiChannel);

                return returnResult;

            } catch (IOException e) {
                rsiStatus = RsiError.Rsi_Err_TimeOut;
                OpcForm.OPCLog.Error("SendDownloadFilePacket : Timeout ", e);
                throw;
            } catch (Exception e) {
                rsiStatus = RsiError.Rsi_Err_SystemException;
                OpcForm.OPCLog.Error("SendDownloadFilePacket : Exception ", e);
                throw;
            } finally {
                Dispose();
            }
        }

        #region Overrides on ICipBodySerialization
        public override void BuildBodyForNet(BinaryWriter bw)
        {
            bw.Write(reservedByte);

            // The file name is cut or padded to exactly 31 characters. PadRight pads with spaces,
            // not NUL, and ToCharArray is written through the writer's encoding, which gives 31
            // bytes only for single-byte characters.
            if (fileName.Length > MAX_FILE_NAME) {
                fileName = fileName.Remove(MAX_FILE_NAME);
            }
            // Pad the request variable with '\0'.
            fileName = fileName.PadRight(MAX_FILE_NAME);
            char[] fileChar = fileName.ToCharArray();
            bw.Write(fileChar);

            bw.Write((byte)0x00);   // reserved

            // Write packet size in the message.
            if (BitConverter.IsLittleEndian) // Convert to Big-Endian format
            {
                bw.WriteLittleEndianUInt32(packetSize);
            } else {
                bw.Write(packetSize);
            }
            // Write packet offset in the message.
            if (BitConverter.IsLittleEndian) // Convert to Big-Endian format
            {
                bw.WriteLittleEndianUInt32(packetOffset);
            } else {
                bw.Write(packetOffset);
            }

            // Write Total size in the message.
            if (BitConverter.IsLittleEndian) // Convert to Big-Endian format
            {
                bw.WriteLittleEndianUInt32(totalSize);
            } else {
                bw.Write(totalSize);
            }

            bw.Write(packetData);

        }
        public override void ReadBodyFromNet(BinaryReader br) { }   // ERROR : This method is not used
        #endregion
        }
}
