using System;
using System.IO;
using System.Net.Sockets;

namespace ZalveLia.OPC.DA
{
    //OnLineChange_New message for ETCP
    internal class EtcpOnLineChangeNew : EtcpMessageProc
    {
        // offline download on OLC connection
        private const byte ISA_RQ_DWNMDF_DLT_NEW	= 31;

        /// <summary>
        /// Delta type codes written into the body's second byte; the public constants let callers
        /// pick one without a raw number.
        /// </summary>
        public const byte ISA_MDF_DLTTYP_POU		= 1; // Interpreter module
        public const byte ISA_MDF_DLTTYP_CST		= 2; // Table of constant resource
        public const byte ISA_MDF_DLTTYP_CNF		= 3; // Configuration application delta
        public const byte ISA_MDF_DLTTYP_UPD		= 4; // Updated resource delta

        private byte reservedByte;					// reserved byte
        private byte deltaType;						// Type of delta to download
        private uint deltaSize;						// number of byte of the delta to download
        private uint maxPacketSize;					// maximum packet size to transit
        private ushort deltaID;						// Id of delta downloaded

        /// <summary>
        /// Setter allows the delta type to be preset, but SendOnLineChangeNew overwrites it from
        /// its argument before sending.
        /// </summary>
        public byte DeltaType { get { return deltaType; } set { deltaType = value; } }
        public uint DeltaSize { get { return deltaSize; } set { deltaSize = value; } }
        /// <summary>
        /// Only filled by ReadBodyFromNet from the controller's answer; zero-initialised until a
        /// reply has been parsed.
        /// </summary>
        public ushort DeltaID { get { return deltaID; } }
        /// <summary>
        /// Filled from the reply; a caller can use it to size download packets after this request
        /// succeeds.
        /// </summary>
        public uint MaxPacketSize { get { return maxPacketSize; } }

        public EtcpOnLineChangeNew()
        {
            requestCode			= ISA_RQ_DWNMDF_DLT_NEW;
            // Fixed length counted for this request, kept separate from the bytes BuildBodyForNet
            // actually writes, so both must change together if the body layout changes.
            requestSize			= 16;	//count OLC_New bytes
            reservedByte		= 0;
            deltaSize			= 0;
            maxPacketSize		= 0;
        }

        /// <summary>
        /// Send the OnLineChange_New message
        /// </summary>
        /// <param name="theNetStream">the stream to use for network message</param>
        /// <param name="theDeltaTypeToDownload">the type of delta to download</param>
        /// <param name="theDeltaSizeToDownload">the delta size in byte to download</param>
        /// <returns>True if success or False</returns>
        public bool SendOnLineChangeNew(NetworkStream theNetStream, 
            BinaryReader br, 
            byte theDeltaTypeToDownload, 
            uint theDeltaSizeToDownload,
            ushort notificationID
            )
        {
            try
            {
                bool functionReturnValue = true;

                // Clears the previous reply's packet size so a failed exchange does not leave a
                // stale value from an earlier send.
                maxPacketSize		= 0;
                deltaType			= theDeltaTypeToDownload;
                deltaSize			= theDeltaSizeToDownload;

                //send the message
                functionReturnValue = SendMessage(theNetStream, br, notificationID);
                return functionReturnValue;
            }
            catch (System.IO.IOException ex)
            {
                etcpStatus = EtcpError.Etcp_Err_TimeOut;
                OpcForm.OPCLog.Error("SendOnLineChangeNew : Timeout ", ex);
                // The status is recorded and logged, then the exception is rethrown, so callers
                // see both the status field and the exception.
                throw;
            }
            catch (Exception ex)
            {
                etcpStatus = EtcpError.Etcp_Err_SystemException;
                OpcForm.OPCLog.Error("SendOnLineChangeNew : Exception ", ex);
                throw;
            }
            finally
            {
                // Runs on success, false return and exception alike, so the message object is
                // disposed after every send attempt.
                Dispose();
            }
        }

        //-----------------------------------------
        // PROTECTED and PRIVATE Functions
        //-----------------------------------------

        public override void BuildBodyForNet(BinaryWriter bw)
        {
            // Body layout: reserved byte, delta type, then the 4-byte delta size, six bytes in
            // all.
            bw.Write(reservedByte);
            bw.Write(deltaType);

            // The size goes through the little-endian writer on little-endian hosts and
            // BinaryWriter.Write otherwise; the read side follows the same branching so both stay
            // symmetric.
            if (System.BitConverter.IsLittleEndian)
            {
                bw.WriteLittleEndianUInt32(deltaSize);
            }
            else
            {
                bw.Write(deltaSize);
            }
        }

        /// <summary>
        /// Reply layout: reserved byte, delta type, 4-byte size, 4-byte max packet size, 2-byte
        /// delta id, twelve bytes read in this exact order.
        /// </summary>
        public override void ReadBodyFromNet(BinaryReader br)
        {
            reservedByte	= br.ReadByte();
            deltaType		= br.ReadByte();
            
            if( System.BitConverter.IsLittleEndian)
            {
                deltaSize = br.ReadLittleEndianUInt32();
            }
            else
            {
                deltaSize = br.ReadUInt32();
            }

            if (System.BitConverter.IsLittleEndian)
            {
                maxPacketSize = br.ReadLittleEndianUInt32();
            }
            else
            {
                maxPacketSize = br.ReadUInt32();
            }

            if (System.BitConverter.IsLittleEndian)
            {
                deltaID = br.ReadLittleEndianUInt16();
            }
            else
            {
                deltaID = br.ReadUInt16();
            }
        }
    }
}
