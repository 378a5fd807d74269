using System;

namespace ZalveLia.OPC.DA
{
    /// <summary>
    /// Request that announces an on-line change to a resource over an RSI channel; the reply echoes
    /// the delta type and size and adds the largest packet size and a delta ID for the transfer
    /// that follows.
    /// </summary>
    internal class RsiOnLineChangeNew : RsiMessageProc
    {
        private const byte ISA_RQ_DWNMDF_DLT_NEW = 31;
        public const byte ISA_MDF_DLTTYP_POU = 1;
        public const byte ISA_MDF_DLTTYP_CST = 2;
        public const byte ISA_MDF_DLTTYP_CNF = 3;
        public const byte ISA_MDF_DLTTYP_UPD = 4;
        private byte reservedByte;
        private byte deltaType;
        private uint deltaSize;

        private uint maxPacketSize;

        private ushort deltaID;



        public byte DeltaType
        {
            set { deltaType = value; }
            get { return deltaType; }
        }

        public uint DeltaSize
        {
            get { return deltaSize; }
            set { deltaSize = value; }
        }

        public ushort DeltaID
        {
            get { return deltaID; }
        }

        public uint MaxPacketSize
        {
            get { return maxPacketSize; }
        }

        /// <summary>
        /// Constructor of the RsiOnLineChangeNew Class
        /// </summary>
        public RsiOnLineChangeNew()
            : base()
        {
            this.requestCode = ISA_RQ_DWNMDF_DLT_NEW;
            // Fixed frame size: the body written below is always 6 bytes (reserved byte, delta
            // type, 32-bit size), so this total stays valid while that body is unchanged.
            this.requestSize = 27;
            this.reservedByte = 0;
            this.deltaSize = 0;
            this.maxPacketSize = 0;
        }


        /// <summary>
        /// Send the On-Line Change request and Receive the response
        /// </summary>
        /// <param name="theNetStream">i communication network stream</param>
        /// <param name="br">i network stream reader</param>
        /// <param name="theDeltaTypeToDownload">i the On-Line Change type to download</param>
        /// <param name="theDeltaSizeToDownload">i the On-Line Change size</param>
        /// <param name="destResNumber">i the number of the destination resource</param>
        /// <param name="rsiChannel">i the RSI channel of the resource</param>
        /// <returns>false if a fatal internal error had occurred</returns>
        public bool SendOnLineChangeNew(System.IO.Stream theNetStream, System.IO.BinaryReader br, byte theDeltaTypeToDownload, uint theDeltaSizeToDownload, ushort destResNumber, ushort rsiChannel)
        {
            try
            {
                bool status = true;

                // Cleared before sending so a failed exchange leaves 0 rather than the value from
                // an earlier reply.
                this.maxPacketSize = 0;
                this.deltaType = theDeltaTypeToDownload;
                this.deltaSize = theDeltaSizeToDownload;
                // The delta type and size must be stored before this call, since the body is
                // serialised from these fields.
                status = this.SendMessage(theNetStream, br, destResNumber, rsiChannel);

                return status;
            }
            catch (System.IO.IOException io)
            {
                this.rsiStatus = RsiError.Rsi_Err_TimeOut;                              // report the error
                OpcForm.OPCLog.Error("SendOnLineChangeNew : Timeout ", io);
                throw;
            }
            catch (Exception ex)
            {
                this.rsiStatus = RsiError.Rsi_Err_SystemException;                      // report the error
                OpcForm.OPCLog.Error("SendOnLineChangeNew : Exception ", ex);
                throw;
            }
            finally
            {
                // Runs on success, on false and after an exception is rethrown, so each instance
                // serves one exchange.
                this.Dispose();
            }
        }


        /// <summary>
        /// Build the body of the frame
        /// </summary>
        /// <param name="bw">i BinaryWriter thar representes the body of the frame</param>
        public override void BuildBodyForNet(System.IO.BinaryWriter bw)
        {
            bw.Write(this.reservedByte);
            bw.Write(this.deltaType);
            // On a little-endian host the helper writes the 32-bit size in that order; otherwise
            // BinaryWriter's own order is used.
            if (BitConverter.IsLittleEndian)
                bw.WriteLittleEndianUInt32(this.deltaSize);
            else
                bw.Write(this.deltaSize);
        }

        /// <summary>
        /// Read the body of the frame from the net stream
        /// </summary>
        /// <param name="br">i BinaryReader that contains the body of the frame</param>
        public override void ReadBodyFromNet(System.IO.BinaryReader br)
        {
            // The reply must be read in this exact order: reserved, type, size, max packet size,
            // then the 16-bit delta ID.
            this.reservedByte = br.ReadByte();
            this.deltaType = br.ReadByte();
            if (BitConverter.IsLittleEndian)
                this.deltaSize = br.ReadLittleEndianUInt32();
            else
                this.deltaSize = br.ReadUInt32();
            if (BitConverter.IsLittleEndian)
                this.maxPacketSize = br.ReadLittleEndianUInt32();
            else
                this.maxPacketSize = br.ReadUInt32();
            if (BitConverter.IsLittleEndian)
                this.deltaID = br.ReadLittleEndianUInt16();
            else
                this.deltaID = br.ReadUInt16();
        }
    }
}
