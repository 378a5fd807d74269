/*
 * Reads one packet of a named file from the target; the caller gives the owning resource number,
 * the file name, how many bytes to read and the offset to read from. SendUploadFilePacket checks
 * the name length, allocates a buffer of the requested size, computes requestSize from the name
 * length and sends through the base RSI SendMessage. It calls Dispose on every path.
 * ReadBodyFromNet then replaces FileData with the bytes the answer carries or, when the answer's
 * packet size is zero, fills FileSize instead.
 */
using System;
using System.IO;
using System.Net.Sockets;

namespace ZalveLia.OPC.DA
{
    /// <summary>
    /// Summary description for RsiUploadFilePacket.
    /// </summary>
    internal class RsiUploadFilePacket : RsiMessageProc
    {
        // ISA RSI MESSAGE CODE
        private const byte ISA_RQ_UPLOAD = 117; // Read into standard file 

        // ISA VARIABLES

        //  In file RSIMODUL.H:
        private const byte MAX_FILE_NAME = 31;		// including terminating character

        // request packet
        private byte reservedByte;

        // Answer packet
        private ushort resourceNumber;

        private uint packetSize;	// size of the pakcet to read

        private uint packetOffset;	// offset where to start the read;
        private byte fileIDsize;
        private string fileID;  // Contains the file name including the extension



        /// <summary>
        /// Reset to 0 for each send, and set only when the answer's packet size is 0.
        /// </summary>
        private uint fileSize;		// Set to zero unless packetSize is zero. File Size contains the number of bytes read.
        /// <summary>
        /// Allocated at the requested size by each send. It is replaced by the bytes read when the
        /// answer carries data; otherwise it stays as that zero-filled buffer.
        /// </summary>
        private byte[] packetData;	// contains the data read

        public ushort ResourceNumber
        {
            get
            {
                return resourceNumber;
            }
            set
            {
                resourceNumber = value;
            }
        }

        public uint FileSize
        {
            get
            {
                return fileSize;
            }
        }

        public byte[] FileData
        {
            get
            {
                return packetData;
            }
        }

        // FUNCTIONS

        public RsiUploadFilePacket()
        {
            requestCode = ISA_RQ_UPLOAD;//URTC_UPLOAD
            reservedByte = 0;
            // Used only until a send sets it; every send overwrites it with its own resource
            // number argument.
            resourceNumber = 1; // by default the file belongs to resource 1
            fileID = "";
        }


        public bool SendUploadFilePacket(Stream theNetStream, BinaryReader br,
                                            UInt16 theResNumber, string theFileID, uint theFilePacketSize, uint theFilePacketOffset, UInt16 destResNumber, UInt16 rsiChannel)
        {
            try
            {
                bool returnValue = true;

                // Names of up to 31 characters are accepted. A longer name makes the method return
                // false without sending, but the finally block still calls Dispose.
                if (theFileID.Length > MAX_FILE_NAME)
                {
                    return false;
                }
                fileID = theFileID;
                fileIDsize = (byte)theFileID.Length;
                packetSize = theFilePacketSize;
                packetOffset = theFilePacketOffset;
                resourceNumber = theResNumber;

                packetData = new byte[packetSize];
                fileSize = 0;

                // requestSize adds up to 34 plus the name length: 16, then 2, 2, 4 and 4, one byte
                // before the name, the name itself, one byte after it, and 4 for the file size. A
                // 7-character name gives 41.
                requestSize = 16;//urtc_upld wo String

                requestSize += 2;//resourceNumber;
                requestSize += 2;//packetSize;
                requestSize += 4;//packetOffset;
                requestSize += 4;//fileIDsize+fileID+\0
                


                requestSize += 1;
                requestSize += (uint)theFileID.Length;
                requestSize += 1;

                requestSize += 4; //.File Size;

                returnValue = base.SendMessage(theNetStream, br, destResNumber, rsiChannel);

                return returnValue;
            }
            catch (IOException e)
            {
                //Timeout on netwok
                rsiStatus = RsiError.Rsi_Err_TimeOut;
                OpcForm.OPCLog.Error("SendUploadFilePacket : Timeout ", e);
                throw;
            }
            catch (Exception e) // most likely the network socket was closed (connection lost)
            {
                //connection lost
                rsiStatus = RsiError.Rsi_Err_SystemException;
                OpcForm.OPCLog.Error("SendUploadFilePacket : Exception ", e);
                throw;
            }
            finally
            {
                Dispose();
            }
        }

        public override void BuildBodyForNet(BinaryWriter bw)
        {
            bw.Write(reservedByte);
            if (BitConverter.IsLittleEndian) BinaryStreamExtension.WriteLittleEndianUInt16(bw, resourceNumber); else
                bw.Write(resourceNumber);
            if (BitConverter.IsLittleEndian) BinaryStreamExtension.WriteLittleEndianUInt32(bw, packetSize); else
                bw.Write(packetSize);
            if (BitConverter.IsLittleEndian) BinaryStreamExtension.WriteLittleEndianUInt32(bw, packetOffset); else

                bw.Write(packetOffset);

            // The name is sent as a length byte, then its characters, then a zero byte.
            bw.Write(fileIDsize);
            char[] myChars = fileID.ToCharArray();
            bw.Write(myChars);
            bw.Write((byte)0);//terminating 
        }

        public override void ReadBodyFromNet(BinaryReader br)
        {
            // The requested size is saved before the answer overwrites packetSize, so the answer
            // can be checked against it.
            uint requestedPacketSize = packetSize;
            if (BitConverter.IsLittleEndian) resourceNumber = br.ReadLittleEndianUInt16(); else
                resourceNumber = br.ReadUInt16();
            if (BitConverter.IsLittleEndian) packetSize = BinaryStreamExtension.ReadLittleEndianUInt32(br); else
                packetSize = br.ReadUInt32();
            // An answer larger than the request, or larger than int.MaxValue (which ReadBytes
            // cannot take), is rejected. For example, a request for 512 bytes answered with 600
            // throws, while an answer of 512 or fewer passes.
            if (packetSize > requestedPacketSize || packetSize > int.MaxValue)
            {
                throw new InvalidDataException("Upload packet size " + packetSize + " exceeds requested size " + requestedPacketSize);
            }
            if (BitConverter.IsLittleEndian) packetOffset = BinaryStreamExtension.ReadLittleEndianUInt32(br); else
                packetOffset = br.ReadUInt32();

            // A zero size means the answer carries a four-byte file size in place of data.
            if (packetSize == 0)
            {
                if (BitConverter.IsLittleEndian) fileSize = BinaryStreamExtension.ReadLittleEndianUInt32(br); else
                    fileSize = br.ReadUInt32();
            }
            else
            {
                // ReadBytes returns a new array, so FileData holds exactly the bytes read:
                // packetSize bytes, or fewer if the stream ends first.
                packetData = br.ReadBytes((int)packetSize);
            }
            // The trailing name is read using the length of the name that was sent, not the
            // received length byte, and both values are discarded, so only the stream position
            // moves.
            fileIDsize = br.ReadByte();
            char[] resultChars = new char[fileID.Length];
            resultChars = br.ReadChars(resultChars.Length);
            br.ReadByte();//terminating 
        }
    }
}
