/*
 * Sends one packet of a POU's code: the POU number, the packet size, its offset and the data
 * bytes, addressed by resource number and channel. SendDownloadPouPacket stores the arguments,
 * takes the packet size from the data length, sets requestSize to match and calls SendMessage with
 * the resource number and channel. BuildBodyForNet writes the fields, and ReadBodyFromNet parses a
 * reply holding the POU number, size and offset back into the same fields.
 */
using System;
using System.Net.Sockets;
using System.IO;

namespace ZalveLia.OPC.DA
{
    class RsiDownloadPouPacket : RsiMessageProc
    {
        private const byte ISA_RQ_DWN_POU_PKT = 0x13; //     // Download Application code

        private byte reservedByte;  // Reserved for align on Dword
        private UInt16 pouNumber;
        private UInt32 pouPacketSize;
        private UInt32 pouPacketOffset;
        /// <summary>
        /// The caller's array itself is stored; no copy is made.
        /// </summary>
        private byte[] pouPacketData;
      
        public UInt16 PouNumber
        {
            get
            {
                return pouNumber;
            }
            set
            {
                pouNumber = value;
            }
        }
        public UInt32 PouPacketSize
        {
            get
            {
                return pouPacketSize;
            }
            set
            {
                pouPacketSize = value;
            }
        }
        public UInt32 PouPacketOffset
        {
            get
            {
                return pouPacketOffset;
            }
            set
            {
                pouPacketOffset = value;
            }
        }
#region Constructor 

        
        /// <summary>
        /// The constructor of the class.
        /// </summary>
        public RsiDownloadPouPacket()
        {
            requestCode = ISA_RQ_DWN_POU_PKT;

            reservedByte = 0;
            pouPacketSize = 0;
            pouPacketOffset = 0;
        }
        
#endregion 


        /// <summary>
        /// Takes any Stream, unlike the NetworkStream taken by the other requests here.
        /// </summary>
        public bool SendDownloadPouPacket(Stream theNetStream, BinaryReader br,
                        UInt16 thePouNumber, UInt32 thePouPacketOffset, byte[] thePouPacketData,
                        UInt16 destResNumber, UInt16 rsiChannel)
        {
            try
            {
                bool commTest = true;

                pouNumber = thePouNumber;
                // The size always comes from the data length and replaces any value set through
                // PouPacketSize. A null array throws here and is logged as a system exception.
                pouPacketSize = (UInt32)thePouPacketData.Length;
                pouPacketOffset = thePouPacketOffset;
                pouPacketData = thePouPacketData;

                // Example: a 100-byte packet gives 16 + 2 + 2 + 8 + 100 + 4 = 132.
                requestSize = (UInt32)16L;

                requestSize += sizeof(ushort);
                requestSize += sizeof(ushort);
                requestSize += (UInt32)8L;
                requestSize += pouPacketSize;
                requestSize += sizeof(uint);

                commTest = SendMessage(theNetStream, br,
                                    destResNumber, rsiChannel);

                return commTest;
            }
            catch (IOException excpt)
            {
                // Records a timeout in the RSI status, then logs and rethrows.
                rsiStatus = RsiError.Rsi_Err_TimeOut;
                OpcForm.OPCLog.Error("SendDownloadPouPacket : Timeout ", excpt);
                throw;
            }
            catch (Exception exp)
            {
                rsiStatus = RsiError.Rsi_Err_SystemException;
                OpcForm.OPCLog.Error("SendDownloadPouPacket : Exception ", exp);
                throw;
            }
            finally
            {
                // Runs on every exit, including after a rethrow.
                Dispose();
            }
        }
        public override void BuildBodyForNet(BinaryWriter bw)
        {
            // Body order is the reserved byte, POU number, size and offset, then the raw data.
            bw.Write(reservedByte);
            if (BitConverter.IsLittleEndian)
            {
                bw.WriteLittleEndianUInt16(PouNumber);
            }
            else
            {
                bw.Write(PouNumber);
            }
            if (BitConverter.IsLittleEndian)
            {
                bw.WriteLittleEndianUInt32(pouPacketSize);
            }
            else
            {
                bw.Write(pouPacketSize);
            }
            if (BitConverter.IsLittleEndian)
            {
                bw.WriteLittleEndianUInt32(pouPacketOffset);
            }
            else
            {
                bw.Write(pouPacketOffset);
            }
            // Writes every byte of the array with no extra length prefix; the size field written
            // above equals this count.
            bw.Write(pouPacketData);
        }

        public override void ReadBodyFromNet(BinaryReader br)
        {
            // The reply holds only the POU number, size and offset, with no reserved byte and no
            // data, and each replaces the value that was sent.
            if (BitConverter.IsLittleEndian)
            {
                PouNumber = br.ReadLittleEndianUInt16();
            }
            else
            {
                PouNumber = br.ReadUInt16();
            }
            if (BitConverter.IsLittleEndian)
            {
                pouPacketSize = br.ReadLittleEndianUInt32();
            }
            else
            {
                pouPacketSize = br.ReadUInt32();
            }
            if (BitConverter.IsLittleEndian)
            {
                pouPacketOffset = br.ReadLittleEndianUInt32();
            }
            else
            {
                pouPacketOffset = br.ReadUInt32();
            }
        }

    }
}
