/*
 * Sends one chunk of delta data to the engine, identified by a delta ID and by the chunk's byte
 * offset within the whole delta. SendOnLineChangePacket stores the chunk, recomputes requestSize
 * from the chunk length and sends through the base RSI SendMessage. It calls Dispose on every
 * path. ReadBodyFromNet reads the ID, size and offset back from the answer.
 */
using System;
using System.IO;

namespace ZalveLia.OPC.DA
{
    /// <summary>
    /// Summary description for RsiOnLineChange.
    /// </summary>
    internal class RsiOnLineChangePacket : RsiMessageProc
    {
        // ISA RSI MESSAGE CODE
        private const byte ISA_RQ_DWNMDF_DLT_PKT = 32;

        // ISA VARIABLES
        // Request packet
        private byte reservedByte;
        private UInt16 deltaID;				// used only in the packet download functions
        private UInt32 deltaPacketOffset;		// used only in the packet download functions
        private byte[] deltaPacketData;
        private UInt32 deltaPacketSize;


        // FONCTIONS
        public RsiOnLineChangePacket()
        {
            // requestSize is not set here because it depends on the chunk length; each send
            // computes it.
            requestCode = ISA_RQ_DWNMDF_DLT_PKT;
            reservedByte = 0;
            deltaID = 0;
            deltaPacketSize = 0;
            deltaPacketOffset = 0;
        }

        public bool SendOnLineChangePacket(Stream theNetStream, BinaryReader br,
                                            UInt16 theDeltaID, UInt32 theDeltaPacketOffset, byte[] theDeltaPacketData, UInt16 destResNumber, UInt16 rsiChannel)
        {
            try
            {
                bool returnValue = true;

                deltaID = theDeltaID;
                deltaPacketData = theDeltaPacketData;
                // A null array throws here. The general handler records that as a system exception
                // and rethrows it.
                deltaPacketSize = (UInt32)theDeltaPacketData.Length;
                deltaPacketOffset = theDeltaPacketOffset;

                // requestSize is 32 plus the chunk length: 16, then 4 for the message type, 8 for
                // the caller session, the data itself and 4 more. A 1024-byte chunk gives 1056.
                requestSize = 16;
                requestSize += 4; //SIZEOF_MSGTYPE;
                requestSize += 8;//SIZEOF_CALLERSESSION;
                requestSize += deltaPacketSize;
                requestSize += 4;

                returnValue = base.SendMessage(theNetStream, br, destResNumber, rsiChannel);//RSITELEGRAM

                return returnValue;
            }
            catch (IOException e)
            {
                //Timeout on netwok
                rsiStatus = RsiError.Rsi_Err_TimeOut;
                OpcForm.OPCLog.Error("SendOnLineChangePacket : Timeout ", e);
                throw;
            }
            catch (Exception e) // most likely the network socket was closed (connection lost)
            {
                //connection lost
                rsiStatus = RsiError.Rsi_Err_SystemException;
                OpcForm.OPCLog.Error("SendOnLineChangePacket : Exception ", e);
                throw;
            }
            finally
            {
                Dispose();
            }
        }

        /// <summary>
        /// Body layout: reserved byte, two-byte delta ID, four-byte size, four-byte offset, then
        /// the raw data. That is 11 bytes plus the chunk length.
        /// </summary>
        public override void BuildBodyForNet(BinaryWriter bw)
        {
            bw.Write(reservedByte);
            if (BitConverter.IsLittleEndian) BinaryStreamExtension.WriteLittleEndianUInt16(bw, deltaID); else
                bw.Write(deltaID);
            if (BitConverter.IsLittleEndian) BinaryStreamExtension.WriteLittleEndianUInt32(bw, deltaPacketSize); else
                bw.Write(deltaPacketSize);
            if (BitConverter.IsLittleEndian) BinaryStreamExtension.WriteLittleEndianUInt32(bw, deltaPacketOffset); else
                bw.Write(deltaPacketOffset);
            bw.Write(deltaPacketData);
        }

        /// <summary>
        /// The answer's ID, size and offset overwrite the values that were sent. No data bytes are
        /// read back.
        /// </summary>
        public override void ReadBodyFromNet(BinaryReader br)
        {
            if (BitConverter.IsLittleEndian) deltaID = br.ReadLittleEndianUInt16(); else
                deltaID = br.ReadUInt16();

            if (BitConverter.IsLittleEndian) deltaPacketSize = BinaryStreamExtension.ReadLittleEndianUInt32(br); else
                deltaPacketSize = br.ReadUInt32();

            if (BitConverter.IsLittleEndian) deltaPacketOffset = BinaryStreamExtension.ReadLittleEndianUInt32(br); else
                deltaPacketOffset = br.ReadUInt32();
        }
    }
}
