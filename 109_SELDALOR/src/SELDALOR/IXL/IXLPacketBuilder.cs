using TorvaZa.ConnectedComponentsWorkbench.IXL;

namespace SELDALOR.IXL
{
    /// <summary>
    /// Builds request packets; every packet starts with the resource id big-endian in bytes 0-1,
    /// the queue code in byte 2, a length in byte 6, and byte 9 and the last byte set to the format
    /// id.
    /// </summary>
    public static class IXLPacketBuilder
    {
        private const byte IXL_STANDARD_FORMAT_ID = 0xAA;

        /// <summary>
        /// Byte 6 counts everything after byte 7 up to and including the trailing format id, so for
        /// an 8-byte password it is 10 + 8 = 18 in a 20-byte buffer.
        /// </summary>
        public static byte[] CheckPasswordPacket( uint toResource, byte[] encryptedPassword )
        {
            // 11 header bytes plus one trailing format id; the password sits between them.
            byte[] buffer = new byte[12 + encryptedPassword.Length ];
            int i = 0;

            // Only the low 16 bits of toResource are sent; higher bits are dropped, so 0x10203
            // goes out as 0x02, 0x03.
            buffer[0]                      = (byte) ((toResource >> 8) & 0xFF);
            buffer[1]                      = (byte) (( toResource       ) & 0xFF);
            buffer[2] = IXLStandard.INL_ISXS_MSG_PROC_QUE;
            buffer[3] = 0;
            buffer[4] = 0;
            buffer[5] = 0;
            // The length field is one byte, so a password longer than 245 bytes wraps this value.
            buffer[6] = (byte)( 10 + encryptedPassword.Length );
            buffer[7] = 0;
            buffer[8] = 0;
            buffer[9] = IXL_STANDARD_FORMAT_ID;
            buffer[10] = IXLStandard.ISA_RQ_CONFPASSWD_CHECK;

            for (i = 0; i < encryptedPassword.Length; i++)
            {
                buffer[ 11 + i ] = encryptedPassword[i];
            }

            // After the loop i equals the password length, so this writes the final byte; with an
            // empty password it lands at index 11.
            buffer[ 11 + i ] = IXL_STANDARD_FORMAT_ID;

            return buffer;
        }

        /// <summary>
        /// The old and new passwords are sent back to back with no separator or length of their
        /// own, so the receiver must know where one ends.
        /// </summary>
        public static byte[] SetPasswordPacket( uint toResource, byte[] oldPassword, byte[] newPassword )
        {                      
            byte[] buffer = new byte[ 12 + oldPassword.Length + newPassword.Length ];

			int i = 0;
            int j = 0;

            buffer[0] = (byte)((toResource >> 8) & 0xFF);
            buffer[1] = (byte)((toResource) & 0xFF);
            buffer[2] = IXLStandard.INL_ISXS_MSG_PROC_QUE;
            buffer[3] = 0;
            buffer[4] = 0;
            buffer[5] = 0;
            // Same one-byte length rule as the check packet, over both passwords together.
            buffer[6] = (byte)(10 + oldPassword.Length + newPassword.Length );
            buffer[7] = 0;
            buffer[8] = 0;
            buffer[9] = IXL_STANDARD_FORMAT_ID;
            buffer[10] = IXLStandard.ISA_RQ_CONFPASSWD_CHANGE;

            for (i = 0; i < oldPassword.Length; i++)
            {
                buffer[11 + i ] = oldPassword[i];
            }
           
			for( j = 0 ; j < newPassword.Length; j++)
			{
                // i is the old password length here, so the new password starts right after it.
                buffer[11 + i + j] = newPassword[j];
            }

            // Last index of the buffer, 11 + old length + new length.
            buffer[11 + i + j ] = IXL_STANDARD_FORMAT_ID;

            return buffer;
        }         

        /// <summary>
        /// Fixed 13-byte packet: header, command byte, one zero parameter, trailing format id; stop
        /// and restore differ only in byte 10.
        /// </summary>
        public static byte[] GetStartResourcePacket(uint toResource)
        {
            byte[] buffer = new byte[13];

            buffer[0] = (byte) ( ( toResource >> 8 ) & 0xFF );
            buffer[1] = (byte) ( ( toResource ) & 0xFF );
            buffer[2]  = IXLStandard.INL_ISXS_MSG_PROC_QUE;
            buffer[3]  = 0;
            buffer[4]  = 0;
            buffer[5]  = 0;
            // 0x0A is 13 minus 3, matching 10 + zero-length payload in the password packets minus
            // one byte for the extra parameter.
            buffer[6]  = 0x0A;
            buffer[7]  = 0;
            buffer[8]  = 0;
            buffer[9]  = IXL_STANDARD_FORMAT_ID;
            buffer[10] = 0x18;
            buffer[11] = 0;
            buffer[12] = IXL_STANDARD_FORMAT_ID;

            return buffer;
        }

        public static byte[] GetRestoreResourcePacket(uint toResource)
        {
            byte[] buffer = new byte[13];

            buffer[0] = (byte) ( ( toResource >> 8 ) & 0xFF );
            buffer[1] = (byte) ( ( toResource ) & 0xFF );
            buffer[2] = IXLStandard.INL_ISXS_MSG_PROC_QUE;
            buffer[3] = 0;
            buffer[4] = 0;
            buffer[5] = 0;
            buffer[6] = 0x0A;
            buffer[7] = 0;
            buffer[8] = 0;
            buffer[9] = IXL_STANDARD_FORMAT_ID;
            buffer[10] = 0x1B;
            buffer[11] = 0;
            buffer[12] = IXL_STANDARD_FORMAT_ID;


			return buffer;
        }

        public static byte[] GetStopResourcePacket(uint toResource)
        {
            byte[] buffer = new byte[13];

            buffer[0] = (byte) ( ( toResource >> 8 ) & 0xFF );
            buffer[1] = (byte) ( ( toResource ) & 0xFF );
            buffer[2]  = IXLStandard.INL_ISXS_MSG_PROC_QUE;
            buffer[3]  = 0;
            buffer[4]  = 0;
            buffer[5]  = 0;
            buffer[6]  = 0x0A;
            buffer[7]  = 0;
            buffer[8]  = 0;
            buffer[9]  = IXL_STANDARD_FORMAT_ID;
            buffer[10] = 0x19;
            buffer[11] = 0;
            buffer[12] = IXL_STANDARD_FORMAT_ID;

			return buffer;
        }

        /// <summary>
        /// Write request for the resource mode system variable; the mode is sent as a single byte.
        /// </summary>
        public static byte[] GetSetSYSResModePacket(uint toResource, uint in_ResMode)
        {
            byte[] buffer = new byte[23];

            buffer[0] = (byte) ( ( toResource >> 8 ) & 0xFF );
            buffer[1] = (byte) ( ( toResource ) & 0xFF );
            buffer[2]  = IXLStandard.INL_ISXL_WRITE_QUE;
            buffer[3]  = 0;
            buffer[4]  = 0;
            buffer[5]  = 0;
            // 21 is the buffer length 23 minus 2, the same rule as the other fixed packets.
            buffer[6]  = 21;
            buffer[7]  = 0;
            buffer[8]  = 0x1F;
            buffer[9]  = IXL_STANDARD_FORMAT_ID;
            buffer[10] = 0;
            buffer[11] = 1;
            buffer[12] = 0;
            buffer[13] = 0;
            buffer[14] = 1;
            // Bytes 15-16 spell 0x0124 low byte first, the value of IXL_SYSVA_RESMODE.
            buffer[15] = 0x24;
            buffer[16] = 2;
            buffer[17] = 0;
            buffer[18] = 0;
            buffer[19] = 0;
            buffer[20] = 1;
            
            //Set CIP Res Mode here
            buffer[21]  = (byte)in_ResMode;

	        //Add the packet tag bytes
	        buffer[22]  = IXL_STANDARD_FORMAT_ID;        

			return buffer;
        }

        /// <summary>
        /// Read request for the resource mode system variable; same layout as the set packet but
        /// with four extra bytes in place of the mode.
        /// </summary>
        public static byte[] GetGetSYSResModeValuePacket(uint toResource)
        {
            byte[] buffer = new byte[26];

            buffer[0]  = (byte) ( ( toResource >> 8 ) & 0xFF );
            buffer[1]  = (byte) ( ( toResource ) & 0xFF );
            buffer[2]  = IXLStandard.INL_ISXL_READ_QUE;
            buffer[3]  = 0;
            buffer[4]  = 0;
            buffer[5]  = 0;
            buffer[6]  = 24;
            buffer[7]  = 0;
            buffer[8]  = 0x1F;
            buffer[9]  = IXL_STANDARD_FORMAT_ID;
            buffer[10] = 0;
            buffer[11] = 1;
            buffer[12] = 0;
            buffer[13] = 0;
            buffer[14] = 1;
            buffer[15] = 0x24;
            buffer[16] = 2;
            buffer[17] = 0;
            buffer[18] = 0;
            buffer[19] = 0;
            buffer[20] = 1;
            buffer[21] = 0;
            buffer[22] = 0;
            buffer[23] = 0;
            buffer[24] = 4;

            //Add the packet tag bytes
            buffer[25] = IXL_STANDARD_FORMAT_ID;

            return buffer;
        }

        public static byte[] GetGetSysRemoteValuePacket(uint toResource)
        {
            byte[] buffer = new byte[23];

            buffer[0]  = (byte) ( ( toResource >> 8 ) & 0xFF );
            buffer[1]  = (byte) ( ( toResource ) & 0xFF );
            buffer[2]  = IXLStandard.INL_ISXL_READ_QUE;
            buffer[3]  = 0;
            buffer[4]  = 0;
            buffer[5]  = 0;
            buffer[6]  = 21;
            buffer[7]  = 0;
            buffer[8]  = 0x1F;
            buffer[9]  = IXL_STANDARD_FORMAT_ID;
            buffer[10] = 0;
            buffer[11] = 1;
            buffer[12] = 0;
            buffer[13] = 0;
            buffer[14] = 1;
            // Bytes 15-16 spell 0x0180 low byte first, the value of IXL_SYSVA_REMOTE.
            buffer[15] = 0x80;
            buffer[16] = 1;
            buffer[17] = 0;
            buffer[18] = 0;
            buffer[19] = 0;
            buffer[20] = 1;
            buffer[21] = 1;

	        //Add the packet tag bytes            
	        buffer[22]  = IXL_STANDARD_FORMAT_ID;

			return buffer;
        }

        /// <summary>
        /// Unlike the other packets, byte 12 also carries the format id in the middle of the body.
        /// </summary>
        public static byte[] GetStartDialogPacket(uint toResource)
        {
            byte[] buffer = new byte[20];

            buffer[0]  = (byte) ( ( toResource >> 8 ) & 0xFF );
            buffer[1]  = (byte) ( ( toResource ) & 0xFF );
            buffer[2]  = IXLStandard.INL_ISXL_STARTDIALOG_QUE;
            buffer[3]  = 0;
            buffer[4]  = 0;
            buffer[5]  = 0;
            buffer[6]  = 18;
            buffer[7]  = 0;
            buffer[8]  = 0x1E;
            buffer[9]  = IXL_STANDARD_FORMAT_ID;
            buffer[10] = 0;
            buffer[11] = 1;
            buffer[12] = IXL_STANDARD_FORMAT_ID;
            buffer[13] = 0;
            buffer[14] = 1;
            buffer[15] = 0;
            buffer[16] = 1;
            buffer[17] = 0;
            buffer[18] = 0;

			//Add the packet tag bytes            
            buffer[19]  = IXL_STANDARD_FORMAT_ID;

			return buffer;
        }

        /// <summary>
        /// Body bytes 10-14 are all zero; only the queue code and length tell it apart.
        /// </summary>
        public static byte[] GetStopDialogPacket(uint toResource)
        {
            byte[] buffer = new byte[16];

            buffer[0]  = (byte) ( ( toResource >> 8 ) & 0xFF );
            buffer[1]  = (byte) ( ( toResource ) & 0xFF );
            buffer[2]  = IXLStandard.INL_ISXL_STOPDIALOG_QUE;
            buffer[3]  = 0;
            buffer[4]  = 0;
            buffer[5]  = 0;
            buffer[6]  = 14;
            buffer[7]  = 0;
            buffer[8]  = 0;
            buffer[9]  = IXL_STANDARD_FORMAT_ID;
            buffer[10]  = 0;
            buffer[11]  = 0;
            buffer[12]  = 0;
            buffer[13]  = 0;
            buffer[14]  = 0;
			
			//Add the packet tag bytes            
	        buffer[15]  = IXL_STANDARD_FORMAT_ID;
			return buffer;
        }
    }
}
