#define WRITE_STRUCTURE

using System;
using System.IO;


namespace ZalveLia.OPC.DA
{
    /// <summary>
    /// Summary description for RsiCommonHeader.
    /// </summary>
    internal class RsiCommonHeader : IRsiHeaderSerialization
    {
        /// <summary>
        /// The header is 14 bytes: command 1, length 4, notification ID 2, channel 2, RSI address
        /// 2, resource ID 2 and reserved 1. The 2-byte checksum makes 16.
        /// </summary>
        public const byte RSI_HEADER_SIZE_WO_CHECKSUM = 14;
        public const byte RSI_HEADER_SIZE = 16;
        public const byte RSI_HEADER_CHECKSUM_SIZE = 2;
        /// <summary>
        /// BITSIZE equals RSI_HEADER_SIZE, which is 16.
        /// </summary>
        public const uint BITSIZE = RSI_HEADER_SIZE;

        private const byte ISA_RC_SUCCESS = 10;
        private const byte ISA_RC_SYSRE = 137;

        byte commandCode;
        uint messageLength;
        ushort notificationID;
        ushort channelID;
        ushort remoteRsiAddress;
        ushort remoteResourceID;
        byte reservedByte;
        ushort rxHeaderChecksum;
        ushort txHeaderChecksum;
        bool rxHeaderChecksumOK;

        public byte CommandCode
        {
            get { return commandCode;      }
        }
        public uint MessageLength
        {
            get { return messageLength;     }
            set { messageLength = value; }
        }
        public bool IsRxHeaderChecksumOK
        {
            get { return rxHeaderChecksumOK;    }
        }
        
        /// <summary>
        /// commandCode and notificationID keep their default value of 0 here.
        /// </summary>
        public RsiCommonHeader()
        {
            messageLength     = 0;                 // message size computed in BuildMessageForNet()
            channelID         = 0;                 // 0 for PC
            remoteRsiAddress  = 0;                 // 0 for PC 
            remoteResourceID  = 0;                 
            reservedByte      = 0;             
            rxHeaderChecksumOK = true;             // By default
        }

		public RsiCommonHeader(
            byte command,
            uint msgSize,
            ushort remoteResNumber,
            ushort rsiChannel                
			)
		{
		    commandCode      = command;
		    messageLength    = msgSize;
		    notificationID   = 0; 
		    channelID        = rsiChannel;
		    remoteRsiAddress = 0;         
		    remoteResourceID = remoteResNumber;
		    reservedByte     = 0;              
		    rxHeaderChecksumOK = true;             // By default
		}

        /// <summary>
        /// The writer must sit on a MemoryStream that begins with this header. The checksum is
        /// taken over the stream's whole contents and is 0 unless those are exactly 14 bytes. Any
        /// other stream type throws InvalidCastException.
        /// </summary>
        public void BuildHeaderForNet(BinaryWriter bw)
        {
            bw.Write(CommandCode);              // 1 byte code
			if (BitConverter.IsLittleEndian) 
			{
				bw.WriteLittleEndianUInt32(		// 4 bytes size UInt32
					MessageLength			    // the size of the message
					);
			}
			else 
			{
				bw.Write(		                // 4 bytes size UInt32
					MessageLength			    // the size of the message
					);
			}
            if (BitConverter.IsLittleEndian)
            {
                bw.WriteLittleEndianUInt16(		// 2 bytes size UInt16
                    notificationID               // Automatically updated
                    );
            }
            else
            {
                bw.Write(		                // 2 bytes size UInt16
                    notificationID               // Automatically updated
                    );
            }
			if (BitConverter.IsLittleEndian) 
			{
				bw.WriteLittleEndianUInt16(		// 2 bytes size UInt16
					channelID			        // the RSI channel
					);
			}
			else 
			{
				bw.Write(		                // 2 bytes size UInt16
					channelID			        // the RSI channel
					);
			}
			if (BitConverter.IsLittleEndian) 
			{
				bw.WriteLittleEndianUInt16(		// 2 bytes size UInt16
					remoteRsiAddress			// 0 for the PC
					);
			}
			else 
			{
				bw.Write(		                // 2 bytes size UInt16
					remoteRsiAddress			// 0 for the PC
					);
			}
			if (BitConverter.IsLittleEndian) 
			{
				bw.WriteLittleEndianUInt16(		// 2 bytes size UInt16
					remoteResourceID			// the remote resource
					);
			}
			else 
			{
				bw.Write(		                // 2 bytes size UInt16
					remoteResourceID			// the remote resource
					);
			}
			
            // The reserved byte completes the 14 summed bytes. The checksum must be computed after
            // it and before anything else is written.
            bw.Write(reservedByte);             // 1 byte reserved
            /* write the checksum bytes */
            txHeaderChecksum = ComputeHeaderChecksum((MemoryStream) bw.BaseStream);
			if (BitConverter.IsLittleEndian) 
			{
				bw.WriteLittleEndianUInt16(		// 2 bytes size UInt16
					txHeaderChecksum			// the header checksum
					);
			}
			else 
			{
				bw.Write(		                // 2 bytes size UInt16
					txHeaderChecksum			// the header checksum
					);
			}
        }

        /// <summary>
        /// Reads headers until one is neither a bare ISA_RC_SUCCESS of 16 bytes nor ISA_RC_SYSRE,
        /// and leaves that header's fields set. Reads block, and BinaryReader throws
        /// EndOfStreamException if the stream ends.
        /// </summary>
        public void ReadHeaderFromNet(BinaryReader br)
        {
            Boolean needReceiveMore = false;
            ushort theComputedChecksum;
            MemoryStream theMemoryStream = new MemoryStream();
            BinaryWriter theBinaryWriter = new  BinaryWriter(theMemoryStream);
            
            // absolutly sure we are receiving the header.
            // the message might still not be received complete. The caller is using blocking receive.
            
            while (needReceiveMore == false) //were not receiving a responsemessage
            {
                //We write in this stream to compute the checksum
                theMemoryStream.Position = 0; //returns the read pointer at position 0
                // Rewinding on each pass lets the next header overwrite the last one. The stream
                // stays 14 bytes long, as ComputeHeaderChecksum requires.
                commandCode = br.ReadByte();  //  1 byte
                theBinaryWriter.Write(commandCode);
                
                //We check the length of the message
                if (BitConverter.IsLittleEndian)
                {
                    messageLength = br.ReadLittleEndianUInt32();    	//  4 bytes
                }
                else
                {
                    messageLength = br.ReadUInt32();    	            //  4 bytes
                }
                // Values are rewritten through BinaryWriter instead of being copied from the wire.
                // Since the checksum is a plain byte sum, the byte order of each field does not
                // change it.
                theBinaryWriter.Write(messageLength);                     //Write the other bytes in the stream
                
                if (BitConverter.IsLittleEndian)				
                {
                    notificationID = br.ReadLittleEndianUInt16();   	//  2 bytes
                }
                else
                {
                    notificationID = br.ReadUInt16();   	            //  2 bytes
                }
                theBinaryWriter.Write(notificationID);                    //Write the other bytes in the stream
                
                if (BitConverter.IsLittleEndian)				
                {	
                    channelID = br.ReadLittleEndianUInt16();    		//  2 bytes
                }
                else
                {
                    channelID = br.ReadUInt16();    		            //  2 bytes
                }
                theBinaryWriter.Write(channelID);                         //Write the other bytes in the stream
                
                if (BitConverter.IsLittleEndian)				
                {
                    remoteRsiAddress = br.ReadLittleEndianUInt16();	    //  2 bytes
                }
                else
                {
                    remoteRsiAddress = br.ReadUInt16();	                //  2 bytes
                }
                theBinaryWriter.Write(remoteRsiAddress);                  //Write the other bytes in the stream
                

                if (BitConverter.IsLittleEndian)				
                {
                    remoteResourceID = br.ReadLittleEndianUInt16();	    //  2 bytes
                }
                else
                {
                    remoteResourceID = br.ReadUInt16();	                //  2 bytes
                }
                theBinaryWriter.Write(remoteResourceID);                  //Write the other bytes in the stream
                
                reservedByte = br.ReadByte();	                        //  1 byte reserved
                theBinaryWriter.Write(reservedByte);                      //Write the other bytes in the stream
                if (BitConverter.IsLittleEndian)				
                {
                    rxHeaderChecksum = br.ReadLittleEndianUInt16();     // 2 bytes for checkSum
                }
                else
                {
                    rxHeaderChecksum = br.ReadUInt16();                 // 2 bytes for checkSum
                }
                /* compute my checksum to check if the message which we received is not corrupted */
                theComputedChecksum = ComputeHeaderChecksum(theMemoryStream);
                // A mismatch only sets the flag and reading goes on. The flag reflects the last
                // header read.
                if (theComputedChecksum == rxHeaderChecksum)
                {
                    rxHeaderChecksumOK = true;
                }
                else
                {
                    rxHeaderChecksumOK = false;
                }
                // A bare success header carries no body and is passed over, and the loop reads the
                // next header.
                if (((commandCode == ISA_RC_SUCCESS) &&
                    (messageLength == RSI_HEADER_SIZE)))            //If we receive an ISA_RC_SUCCESS message, we need to receive a real message
                {
                    needReceiveMore = false;
                }
                else if (commandCode == ISA_RC_SYSRE)
                {
                    // The SYSRE body is consumed so that the next header starts at the right byte.
                    // With messageLength 20, four bytes are skipped.
                    for (uint i = messageLength-RSI_HEADER_SIZE ; i > 0 ; i--)
                    {
                        br.ReadByte();//We don't need data from this message type. Discard the received message.
                    }
                    needReceiveMore = false;
                }
                else
                {
                    // Any other header, including a success that has a body, ends the loop. Its
                    // body is left in the stream for the caller.
                    needReceiveMore = true;        //If we receive a real response message, we don't need to wait for an ISA_RC_SUCCESS response
                }
            }
        }

        /// <summary>
        /// This is the sum of the 14 header bytes as a 16-bit value. The maximum is 14 × 255 =
        /// 3570, so it never wraps. It returns 0 if the stream is not exactly 14 bytes long.
        /// </summary>
        private ushort ComputeHeaderChecksum(MemoryStream theStream)
        {
            ushort returnValue = 0;

            if (theStream.Length != RSI_HEADER_SIZE_WO_CHECKSUM)
            {
                return 0;
            }
            byte[] localBytes = theStream.ToArray();
            for (Int64 i = 0 ; i < RSI_HEADER_SIZE_WO_CHECKSUM ; i++)
            {
                returnValue += localBytes[i];
            }
            return returnValue;
        }  
    }
}
