/*
 * Defines request messages for the target protocol: unlocking an IO memory area, stopping a
 * resource, sending one packet of a file download and removing an SFC breakpoint. Each class sets
 * requestCode, and requestSize as the 10-byte common header plus its body. Each Send method stores
 * its arguments in fields, calls the inherited SendMessage and returns that result.
 * BuildBodyForNet writes those same fields, using the little-endian extension writer on
 * little-endian hosts and BinaryWriter.Write otherwise. An IOException sets Etcp_Err_TimeOut and
 * any other exception sets Etcp_Err_SystemException; both are logged and rethrown, and Dispose
 * runs in every case.
 */
using System;
using System.IO;
using System.Net.Sockets;
using Softing.OPCToolbox;

namespace ZalveLia.OPC.DA {

    /// <summary>
    /// Body is one reserved byte followed by the IO area offset and size.
    /// </summary>
    class EtcpUnlock : EtcpMessageProc {
        private const byte ISA_RQ_IO_UNLOCK_ENH = 0x3f; // 63
        // Request Body
        private byte reservedByte;
        private uint varVA;
        private uint varSize;

        public EtcpUnlock() {
            requestCode = ISA_RQ_IO_UNLOCK_ENH;
            // 19 = 10-byte header + 1 reserved byte + 4-byte offset + 4-byte size.
            requestSize = 19;
            // Body init
            reservedByte = 0;
        }
        /// <summary>
        /// Offset and size are stored before sending, because the body is written from these
        /// fields.
        /// </summary>
        public bool SendIoUnlockEnh(NetworkStream theNetStream, BinaryReader br, uint theVA, uint theSize, ushort notificationID) {
            try {
                bool returnResult = true;

                varVA = theVA;
                varSize = theSize;

                returnResult = SendMessage(theNetStream, br, notificationID);

                return returnResult;
            } catch (IOException e) {
                etcpStatus = EtcpError.Etcp_Err_TimeOut;
                OpcForm.OPCLog.Error("SendIoUnlockEnh : Timeout ", e);
                throw;
            } catch (Exception e) {
                etcpStatus = EtcpError.Etcp_Err_SystemException;
                OpcForm.OPCLog.Error("SendIoUnlockEnh : Exception ", e);
                throw;
            } finally {
                // Runs after a successful send and after a rethrow alike.
                Dispose();
            }
        }

        #region Overrides on ICipBodySerialization
        public override void BuildBodyForNet(BinaryWriter bw) {
            bw.Write(reservedByte);
            // Write IO memory area offset to the message.
            if (BitConverter.IsLittleEndian) {// is is a Little-Endian architecture.
                bw.WriteLittleEndianUInt32(varVA);
            } else {
                bw.Write(varVA);
            }
            // Write IO memory area size to the message.
            if (BitConverter.IsLittleEndian) {// is is a Little-Endian architecture.
                bw.WriteLittleEndianUInt32(varSize);
            } else {
                bw.Write(varSize);
            }
        }

        public override void ReadBodyFromNet(BinaryReader br) { }   // ERROR : This method is not used
        #endregion
    }   // end of class EtcpUnlock

    /// <summary>
    /// Request with an empty body.
    /// </summary>
    class EtcpResourceStop : EtcpMessageProc {
        private const byte ISA_RQ_CTL_RESSTOP = 0x19;

        public EtcpResourceStop() {
            requestCode = ISA_RQ_CTL_RESSTOP;
            // Header only; BuildBodyForNet writes no bytes.
            requestSize = 10;
        }
        public bool SendResourceStop(NetworkStream theNetStream, BinaryReader br, ushort notificationID)
        {
            try {
                bool returnResult = true;

                returnResult = SendMessage(theNetStream, br, notificationID);

                return returnResult;
            } catch (IOException e) {
                etcpStatus = EtcpError.Etcp_Err_TimeOut;
                OpcForm.OPCLog.Error("SendResourceStop : Timeout ", e);
                throw;
            } catch (Exception e) {
                etcpStatus = EtcpError.Etcp_Err_SystemException;
                OpcForm.OPCLog.Error("SendResourceStop : Exception ", e);
                throw;
            } finally {
                Dispose();
            }
        }

        #region Overrided from ICipBodySerialization
        public override void BuildBodyForNet(BinaryWriter bw) { }   // ERROR : This method is not used
        public override void ReadBodyFromNet(BinaryReader br) { } // ERROR : This method is not used
        #endregion

    }   // end of class EtcpResourceStop

    /// <summary>
    /// One packet of a named file: the name and total size come from the constructor, and the data
    /// and offset come from each send.
    /// </summary>
    class EtcpDownloadFilePacket : EtcpMessageProc {
        private const byte ISA_RQ_DWN_FIL_PKT = 0x3b;   // 59
        /// <summary>
        /// File names are cut or padded to exactly this many characters in the body.
        /// </summary>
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

        /// <summary>
        /// requestSize is not set here; SendDownloadFilePacket computes it for each packet from the
        /// data length.
        /// </summary>
        public EtcpDownloadFilePacket(string theFileName, uint theTotalSize) {
            requestCode = ISA_RQ_DWN_FIL_PKT;

            reservedByte = 0;
            totalSize = theTotalSize;
            packetSize = 0;
            packetOffset = 0;
            fileName = theFileName;
        }

        public bool SendDownloadFilePacket(NetworkStream theNetStream, BinaryReader br, uint filePacketOffset, byte[] filePacketData, ushort notificationID) {
            try {
                bool returnResult = true;

                packetData = filePacketData;
                packetSize = (uint)filePacketData.Length;
                packetOffset = filePacketOffset;
                // Sum: 10 header + 31 name + 1 + 4 size + 4 offset + 4 total + data + 1, which is
                // 55 plus the packet length; a 100-byte packet gives 155.
                requestSize = 10; // for COMMON header EXCEPT HUGE BODY SIZE  NOT USED
                requestSize += MAX_FILE_NAME;
                requestSize ++;
                requestSize += 4; // size of packetSize
                requestSize += 4; // size of packetOffset
                requestSize += 4; // size of totalSize
                requestSize += packetSize;
                requestSize ++;
                returnResult = SendMessage(theNetStream, br, notificationID);

                return returnResult;

            } catch (IOException e) {
                etcpStatus = EtcpError.Etcp_Err_TimeOut;
                OpcForm.OPCLog.Error("SendDownloadFilePacket : Timeout ", e);
                throw;
            } catch (Exception e) {
                etcpStatus = EtcpError.Etcp_Err_SystemException;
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

            // Longer names are truncated to 31 characters, and PadRight then brings shorter ones
            // up to 31.
            if (fileName.Length > MAX_FILE_NAME) {
                fileName = fileName.Remove(MAX_FILE_NAME);
            }
            // Pad the request variable with '\0'.
            fileName = fileName.PadRight(MAX_FILE_NAME);
            char[] fileChar = fileName.ToCharArray();
            bw.Write(fileChar);

            // Reserved byte between the name and the size fields.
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

            // Packet data goes last, after the three 4-byte fields.
            bw.Write(packetData);

        }
        public override void ReadBodyFromNet(BinaryReader br) { }   // ERROR : This method is not used
        #endregion
        }   // end of class EtcpDownloadFilePacket

    /// <summary>
    /// Body carries the step or transition virtual address of the breakpoint to delete.
    /// </summary>
    class EtcpDebugRemoveSfcBreakpoint : EtcpMessageProc {
        private const byte ISA_RQ_BKPSFC_DEL = 0x2c;

        private byte reservedByte;
        private uint stepOrTransitionVa;

        public EtcpDebugRemoveSfcBreakpoint() {
            requestCode = ISA_RQ_BKPSFC_DEL;
            // 16 = 10-byte header + 2 reserved bytes + 4-byte address.
            requestSize = 16;

            reservedByte = 0;
            stepOrTransitionVa = 0x00000000;
        }
        public bool SendDebugRemoveSfcBreakpoint(NetworkStream theNetStream, BinaryReader br, uint theBreakpointVA, ushort notificationID) {
            try {
                bool returnResult = true;

                stepOrTransitionVa = theBreakpointVA;

                returnResult = SendMessage(theNetStream, br, notificationID);

                return returnResult;
            } catch (IOException e) {
                etcpStatus = EtcpError.Etcp_Err_TimeOut;
                OpcForm.OPCLog.Error("SendDebugRemoveSfcBreakpoint : Timeout ", e);
                throw;
            } catch (Exception e) {
                etcpStatus = EtcpError.Etcp_Err_SystemException;
                OpcForm.OPCLog.Error("SendDebugRemoveSfcBreakpoint : Exception ", e);
                throw;
            } finally {
                Dispose();
            }
        }

        #region Overrided from ICipBodySerialization
        public override void BuildBodyForNet(BinaryWriter bw) {
            bw.Write(reservedByte);
            bw.Write(reservedByte); // 2 bytes alignment for FF version
            // Write the Step or Transition Virtual Address of the breakpoint to delete.
            if (BitConverter.IsLittleEndian) // Convert to Big-Endian format
            {
                // The address is stored by SendDebugRemoveSfcBreakpoint just before the send; the
                // constructor's zero is used only if it is never set.
                bw.WriteLittleEndianUInt32(stepOrTransitionVa);
            } else {
                bw.Write(stepOrTransitionVa);
            }
        }
        public override void ReadBodyFromNet(BinaryReader br) { } // ERROR : This method is not used
        #endregion
    }   // end of class EtcpDebugRemoveSfcBreakpoint 
}
