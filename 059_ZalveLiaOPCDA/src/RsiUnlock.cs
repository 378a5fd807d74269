// RSI form of EtcpUnlock (ZalveLia.protocol.tcp.common_EtcpMessages.cs): the same request, sent over the RSI link.
using System;
using System.IO;
using System.Net.Sockets;
using Softing.OPCToolbox;

namespace ZalveLia.OPC.DA
{
    /// <summary>
    /// Request 0x3F carries one reserved byte, the variable address and the size. Each send ends
    /// with Dispose, so an instance serves a single message.
    /// </summary>
    class RsiUnlock : RsiMessageProc {
        private const byte ISA_RQ_IO_UNLOCK_ENH = 0x3f; // 63
        // Request Body
        private byte reservedByte;
        private uint varVA;
        private uint varSize;

        public RsiUnlock() {
            requestCode = ISA_RQ_IO_UNLOCK_ENH;
            requestSize = 19;
            // Body init
            reservedByte = 0;
        }
        public bool SendIoUnlockEnh(System.IO.Stream theNetStream, BinaryReader br, uint theVA, uint theSize, ushort destResNumber, ushort rsiChannel) {
            try {
                bool returnResult = true;

                varVA = theVA;
                varSize = theSize;

                returnResult = SendMessage(theNetStream, br, destResNumber, rsiChannel);

                return returnResult;
            } catch (IOException e) {
                rsiStatus = RsiError.Rsi_Err_TimeOut;
                OpcForm.OPCLog.Error("SendIoUnlockEnh : Timeout ", e);
                throw;
            } catch (Exception e) {
                rsiStatus = RsiError.Rsi_Err_SystemException;
                OpcForm.OPCLog.Error("SendIoUnlockEnh : Exception ", e);
                throw;
            } finally {
                Dispose();
            }
        }

        #region Overrides on ICipBodySerialization
        public override void BuildBodyForNet(BinaryWriter bw) {
            bw.Write(reservedByte);
            // Write IO memory area offset to the message.
            if (BitConverter.IsLittleEndian) {// is is a Little-Endian architecture.
                // WriteLittleEndianUInt32 is the extension used on little-endian hosts so that the
                // bytes reach the wire in the controller's order, the big-endian order the other
                // files' comments name.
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

        /// <summary>
        /// The body of the answer is not parsed; only the common header result counts.
        /// </summary>
        public override void ReadBodyFromNet(BinaryReader br) { }   // ERROR : This method is not used
        #endregion
    }
}
