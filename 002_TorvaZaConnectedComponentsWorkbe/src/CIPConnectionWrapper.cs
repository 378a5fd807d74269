/*
 * Sends CIP service requests to a controller through a pipe client and drives multi-packet file
 * uploads and downloads. A factory returns the file-transfer subclass when the data object reports
 * itself as a CIP file, and the base class otherwise. ExecuteAction walks the service commands the
 * data object produces for an action. For each command it repeatedly preprocesses a payload, sends
 * it, and postprocesses the reply until a last-packet type is seen or a send fails, then passes
 * the reply to the command's callback. The file subclass overrides these hooks to build and parse
 * transfer packets, keeping the transfer number, negotiated packet size, packet type and
 * whole-file buffer as instance state across those calls, and it serializes whole actions with a
 * static semaphore.
 */
namespace TorvaZa.ConnectedComponentsWorkbench.ConnectedControllerConfigComms
{
    using System;
    using System.Linq;
    using System.Text;
    using System.Threading;
    using TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationServiceInterface;
    using SELDALOR.Logger;
    using SELDALOR.PipeBase;
    using SELDALOR.PipeClient;

    #region CIP Connection Wrapper

    /// <summary>
    /// Holds the transfer state for one action; the static ExecuteAction builds a fresh instance
    /// per call, so the state starts from the constructor's defaults.
    /// </summary>
    public class CIPConnectionWrapper
    {
        #region Statics

        private static CCWLogger logger_ = CCWLogger.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        #endregion

        #region Constructor

        /// <summary>
        /// Chooses the subclass by IsCIPFile(); the base class passes payloads and replies through
        /// unchanged.
        /// </summary>
        public static CIPConnectionWrapper CreateConnectionWrapper(ICIPObject obj)
        {
            if (obj.IsCIPFile())
            {
                return new CIPFileConnectionWrapper(obj);
            }

            return new CIPConnectionWrapper(obj);
        }

        protected CIPConnectionWrapper(ICIPObject dataObj)
        {
            DataObj = dataObj;
            DataBuffer = null;
            DataSize = 0;
            TransferNumber = 0;
            MaxPacketSize = 0;
            // Starting as FirstLast makes IsLastPacket true, so in the base class each command
            // finishes after one successful send.
            TransferPacketType = (byte)PacketType.TransferPacketTypeFirstLast;
        }

        #endregion

        #region Member Variables

        protected ICIPObject DataObj { get; set; }

        /// <summary>
        /// Whole file being transferred; packet N occupies bytes starting at MaxPacketSize * N.
        /// </summary>
        protected byte[] DataBuffer { get; set; }

        /// <summary>
        /// Length used for packet counting; set together with DataBuffer.
        /// </summary>
        protected uint DataSize { get; set; }

        /// <summary>
        /// Zero-based index of the current packet; being a byte, it limits a transfer to 256
        /// packets.
        /// </summary>
        protected byte TransferNumber { get; set; }

        /// <summary>
        /// Negotiated with the device during an initiate service; zero means not yet known.
        /// </summary>
        protected byte MaxPacketSize { get; set; }

        /// <summary>
        /// Holds a PacketType value, either computed locally for downloads or read from the
        /// device's reply for uploads.
        /// </summary>
        protected byte TransferPacketType { get; set; }

        #endregion

        #region Protected Members

        /// <summary>
        /// Sends a CIP message down the pipe to the controller
        /// </summary>
        public int SendCIPServiceCode( string serviceName, byte serviceCode, ushort classCode, ushort instance,
                                        ushort attribute, byte[] dataToSend, out byte [] response )
        {
            PipeTransaction CIPMessage = new CIPMessageTransaction( classCode, instance, attribute, serviceCode, dataToSend );

            Client pipeClient = new Client();
            // A false return means the communication layer did not deliver an expected CIP reply.
            bool result = pipeClient.SendMessage( ref CIPMessage );

            // The reply data is copied before the result is checked, so the caller receives
            // whatever data the transaction holds even on failure.
            response = (CIPMessage as CIPMessageTransaction).Data.ToArray();

            if( false == result )
            {
                // communication layer error, receive callback was called, but we didn't get
                // an expected CIP response message, return error code and log the hresult

                logger_.ErrorFormat( "Error sending CIPMessage GeneralStatus: 0x{0:X2}, HResult: 0x{1:X8}",
                                     CIPMessage.GeneralStatus, CIPMessage.GetHResult() );

                return (int)CIPMessage.GeneralStatus;
            }

            int iGeneralStatus = (int)CIPMessage.GeneralStatus;

            // A nonzero general status is reported as success when the error object carries
            // ErrorCode 11; for example, a status of 0x0C with ErrorCode 11 returns 0.
            if(CIPMessage.GeneralStatus != 0 &&
                CIPMessage.ErrorObject != null &&
                CIPMessage.ErrorObject.ErrorCode == 11)
            {
                iGeneralStatus = 0;
            }

            return iGeneralStatus;
        }

        /// <summary>
        /// Unlike SendCIPServiceCode, this ignores SendMessage's return value, returns the error
        /// object's ErrorCode in place of the general status when an error object is present, and
        /// leaves response null when the transaction has no data.
        /// </summary>
        public int SendCIPServiceCode2(string serviceName, byte serviceCode, ushort classCode, ushort instance,
                                ushort attribute, byte[] dataToSend, out byte[] response)
        {
            int result = 0;
            response = null;

            PipeTransaction CIPMessage = new CIPMessageTransaction(classCode, instance, attribute, serviceCode, dataToSend);

            Client pipeClient = new Client();
            pipeClient.SendMessage(ref CIPMessage);

            result = (int)CIPMessage.GeneralStatus;
            if (CIPMessage.ErrorObject != null)
            {
                result = (int)CIPMessage.ErrorObject.ErrorCode;
            }

            if ((CIPMessage as CIPMessageTransaction).Data != null)
            {
                response = (CIPMessage as CIPMessageTransaction).Data.ToArray();
            }
            
            return result;
        }
        /// <summary>
        /// Checksum computation
        /// </summary>
        /// <param name="data">Original calculate data</param>
        /// <param name="start">Calculate data start offset</param>
        /// <param name="len">Calculate data length</param>
        public static ushort Checksum(byte[] data, int start, int len)
        {
            // Sums bytes into a uint; any wrap past 32 bits does not change the low 16 bits that
            // are kept. The result is the 16-bit two's complement of the sum. For example, bytes
            // 0x01 and 0x02 sum to 3, giving 0x10000 - 3 = 0xFFFD. A low sum of 0 gives 0x10000,
            // which casts to 0, so the data sum plus the checksum is always 0 modulo 0x10000.
            uint sum = 0;
            for (int i = 0; i < len; i++)
            {
                sum += data[start + i];
            }

            // take 2 lowest significant bytes
            sum &= 0x0000FFFF;

            // take two's complement
            sum = 0x10000 - sum;

            return (ushort)sum;
        }

        #endregion

        #region Public Members

        /// <summary>
        /// Performs the specified DataObj action 
        /// </summary>
        /// <param name="action">RSLogix 5000 CIP data object action</param>
        public static int ExecuteAction(Guid action, ICIPObject o)
        {
            // A new wrapper per call means transfer state from earlier actions never carries over.
            CIPConnectionWrapper Wrapper = CreateConnectionWrapper(o);
            return Wrapper.ExecuteAction(action);
        }

        public virtual int ExecuteAction(Guid action)
        {
            int result = 0;
            // Commands are executed in the order the data object returns them for this action.
            foreach (ICIPServiceCommand cmd in DataObj.ActionToServiceConversion(action)) // WALK OBJECT COMMANDS
            {
                bool bSendCommand = true;
                // The same command is resent for each packet of a multi-packet transfer.
                while( bSendCommand )
                {
                    // The payload is rebuilt on every pass so that it reflects the current
                    // TransferNumber.
                    byte[] DataToSend = PreprocessPacket( cmd );

                    logger_.DebugFormat( "Sending: {0}", cmd.ServiceName() );

                    byte[] response;
                    result = SendCIPServiceCode( cmd.ServiceName(),
                                                 cmd.ServiceCode(),
                                                 cmd.ClassCode(), cmd.Instance(), cmd.Attribute(),
                                                 DataToSend,
                                                 out response );

                    logger_.DebugFormat( "Sent: {0}, result: 0x{1:x4}", cmd.ServiceName(), result );

                    // Only a zero result is postprocessed; exceptions thrown by PostprocessPacket
                    // propagate out of ExecuteAction.
                    if( result == 0 )
                    {
                        response = PostprocessPacket( cmd, response );

                        logger_.DebugFormat( "After PostprocessPacket: {0} xfer={1:d}", cmd.ServiceName(), TransferNumber );

                        // The callback receives the postprocessed reply, which for a finished file
                        // upload is the whole file buffer.
                        if( IsLastPacket() )
                        {
                            bSendCommand = false;
                            logger_.DebugFormat( "Calling cmd.ResponseCallback: {0}", cmd.ServiceName() );
                            var callback = cmd.ResponseCallback();
                            if( callback != null )
                            {
                                callback( cmd, response );
                            }
                        }
                        else
                        {
                            // TransferNumber is incremented here only; the hooks read it to pick
                            // buffer offsets and check reply numbers.
                            TransferNumber++;
                        }
                    }
                    else
                    {
                        // A failed send ends this command, but the remaining commands still run
                        // unless IsActionAbort returns true.
                        ProcessErrorCode( result );
                        bSendCommand = false;
                    }
                }

                // exits if it reached the last packet or aborted
                if( IsActionAbort( cmd, result ) )
                {
                    // The base class never aborts; the file subclass stops the remaining commands
                    // when an initiate service fails.
                    logger_.DebugFormat( "Abort: {0}, result: 0x{1:x4}", cmd.ServiceName(), result );
                    break;
                }
            }

            // Returns the result of the last command sent, so an earlier failure followed by a
            // successful command yields 0.
            return result;
        }

        /// <summary>
        /// Default hook: sends the command's own payload unchanged.
        /// </summary>
        protected virtual byte[] PreprocessPacket(ICIPServiceCommand cmd)
        {
            return cmd.DataToSend();
        }

        /// <summary>
        /// Default hook: returns the reply unchanged.
        /// </summary>
        protected virtual byte[] PostprocessPacket(ICIPServiceCommand cmd, byte[] buf)
        {
            return buf;
        }
        
      
        /// <summary>
        /// Only logs; codes 18 and 145 get specific messages and every other code gets a generic
        /// one.
        /// </summary>
        protected virtual void ProcessErrorCode(int result)
        {
            switch (result)
            {
                case 18:
                    logger_.ErrorFormat("I/O operation did not complete in time");
                    break;
                case 145:
                    logger_.ErrorFormat("Connection lost.");
                    break;
                default:
                    logger_.ErrorFormat("Unknown error code during CIP transfer.");
                    break;
            }
        }

        /// <summary>
        /// Default is false, so every command of an action is attempted.
        /// </summary>
        protected virtual bool IsActionAbort(ICIPServiceCommand cmd, int result)
        {
            return false;
        }

        protected void SetMaxPacketSize(byte packetSize)
        {
            MaxPacketSize = packetSize;
        }

        /// <summary>
        /// True for the FirstLast and Last types, which end the resend loop in ExecuteAction.
        /// </summary>
        protected virtual bool IsLastPacket()
        {
            return ((TransferPacketType == (byte)PacketType.TransferPacketTypeFirstLast) || (TransferPacketType == (byte)PacketType.TransferPacketTypeLast));
        }

        /// <summary>
        /// True only when the device's reply marks the transfer as aborted.
        /// </summary>
        protected bool IsPacketAbort()
        {
            return (TransferPacketType == (byte)PacketType.TransferPacketTypeAbort);
        }

        /// <summary>
        /// Process Transfer Packet Type according to current status of transfer.
        /// </summary>
        protected void ProcessPacketType()
        {
            // get count of packets to download
            uint iPacketCount = GetPacketCount();

            // packet offsets are derived from a one-byte transfer number
            if (iPacketCount > 256)
            {
                // Thrown before any packet type is set, so TransferPacketType keeps its previous
                // value.
                throw new ArgumentException("File size is not correct.");
            }

            // process transfer packet type
            if (1 == iPacketCount)
            // Only one packet need to transfer.
            {
                // One packet means the whole file fits, regardless of TransferNumber.
                TransferPacketType = (byte)PacketType.TransferPacketTypeFirstLast;
            }
            else if (0 == TransferNumber && iPacketCount > 1)
            // first of multi-packets
            {
                TransferPacketType = (byte)PacketType.TransferPacketTypeFirst;
            }
            else if (0 != TransferNumber && TransferNumber == iPacketCount - 1)
            // last of multi-packets
            {
                // Example: DataSize 1000 and MaxPacketSize 200 give 5 packets; transfer 0 is
                // First, transfers 1 to 3 are Middle, and transfer 4 is Last.
                TransferPacketType = (byte)PacketType.TransferPacketTypeLast;
            }
            else
            // others of multi-packets
            {
                // Also reached when the count is 0 (zero packet size or empty data), because
                // iPacketCount - 1 wraps to uint.MaxValue and never equals TransferNumber.
                TransferPacketType = (byte)PacketType.TransferPacketTypeMiddle;
            }
        }

        /// <summary>
        /// Get count of packets to download
        /// </summary>
        protected uint GetPacketCount()
        {
            // Guards the division below against a packet size that has not been negotiated.
            if (0 == MaxPacketSize)
            {
                return 0;
            }

            // get count of packets to send
            uint iCount = DataSize / MaxPacketSize;
            // Rounds up, so a partial final packet counts: 1000 / 255 gives 3 with remainder 235,
            // hence 4 packets.
            if (DataSize % MaxPacketSize > 0)
            {
                iCount++;
            }

            return iCount;
        }

        /// <summary>
        /// Set data to buffer by current transfer number.
        /// </summary>
        /// <param name="data">Data to set in</param>
        /// <param name="transferNumber">Transfer number to identify offset in buffer to set to</param>
        /// <param name="size">Size to set in</param>
        protected void SetDataByTransferNumber(byte[] data, byte transferNumber, int size)
        {
            if (null == DataBuffer || null == data)
            {
                // Does nothing silently when there is no buffer or no data.
                return;
            }

            // Writes at offset MaxPacketSize * transferNumber; BlockCopy throws when size exceeds
            // the remaining space in either array.
            Buffer.BlockCopy(data, 0, this.DataBuffer, MaxPacketSize * transferNumber, size);
        }

        /// <summary>
        /// Get data from buffer by current transfer number.
        /// </summary>
        /// <param name="transferNumber">Transfer number to identify offset in buffer to set to</param>
        /// <param name="size">Size to set in</param>
        protected byte[] GetDataByTransferNumber(byte transferNumber, int size)
        {
            if (null == DataBuffer)
            {
                // Returns null when no file has been loaded.
                return null;
            }

            byte[] Data = null;

            Data = new byte[size];
            // Copies size bytes from offset MaxPacketSize * transferNumber; the caller must keep
            // offset plus size within the buffer.
            Buffer.BlockCopy(this.DataBuffer, MaxPacketSize * transferNumber, Data, 0, size);

            return Data;
        }

        /// <summary>
        /// Create data buffer by size
        /// </summary>
        /// <param name="data">Data to copy to buffer or NULL to leave data empty.</param>
        /// <param name="size">Data size to create</param>
        protected void CreateDataBuffer(byte[] data, uint size)
        {
            // Only the first call allocates; later calls are ignored, so the buffer and DataSize
            // keep the first size.
            if (null == DataBuffer)
            {
                DataBuffer = new byte[size];
                DataSize = size;

                if (null != data)
                {
                    // When data is given, it must hold at least size bytes.
                    Buffer.BlockCopy(data, 0, DataBuffer, 0, (int)size);
                }
            }
        }

        #endregion
    }

    #endregion

    #region CIP File Connection Wrapper

    /// <summary>
    /// Implements the file transfer services: initiate upload or download, then numbered transfer
    /// packets that are checked against a 16-bit file checksum.
    /// </summary>
    public class CIPFileConnectionWrapper : CIPConnectionWrapper
    {
        #region Statics

        private static CCWLogger logger_ = CCWLogger.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Static with one slot, so at most one file action runs at a time across all instances and
        /// threads.
        /// </summary>
        private static Semaphore sync_ = new Semaphore(1, 1);

        private const byte ServiceInitiateUpload = 0x4B;

        private const byte ServiceInitiateDownload = 0x4C;

        private const byte ServiceUploadTransfer = 0x4F;

        private const byte ServiceDownloadTransfer = 0x50;

        #endregion

        /// <summary>
        /// Adds no state of its own; transfer state lives in the base class.
        /// </summary>
        public CIPFileConnectionWrapper(ICIPObject dataObj)
            : base(dataObj)
        {
        }

        #region Public Members

        public override int ExecuteAction(Guid action)
        {
            int result = 0;

            // Transfer Object is not thread safe.
            sync_.WaitOne();
            try
            {
                result = base.ExecuteAction(action);
            }
            finally
            {
                // Released in finally so that an exception from packet processing does not leave
                // later file actions blocked.
                sync_.Release();
            }

            return result;
        }
        #endregion

        #region Protected Members
               
        protected override byte[] PreprocessPacket(ICIPServiceCommand cmd)
        {
            //CIP File Transfer
            if (ServiceUploadTransfer == cmd.ServiceCode()) // Upload Transfer
            {
                // An upload transfer request carries only the number of the packet being asked
                // for.
                byte[] data = new byte[1];
                data[0] = TransferNumber;

                return data;
            }
            else if (ServiceDownloadTransfer == cmd.ServiceCode()) // Download Transfer
            {
                // The packet type is computed first so that IsLastPacket below reflects this
                // packet.
                ProcessPacketType();

                byte[] data = null;
                int size;
                if (IsLastPacket())
                {
                    // last or the only of multi-packets
                    size = (DataBuffer.Length - MaxPacketSize * TransferNumber);
                    // Requires DataBuffer to have been filled by the Initiate Download step of
                    // this action. The last packet is laid out as [number][type][remaining
                    // bytes][2-byte checksum of the whole file]; with 1000 bytes, packet size 200
                    // and transfer 4, size is 1000 - 800 = 200 and the array is 204 bytes.
                    data = new byte[size + 4];//2-bytes + size + 2-bytes]
                    data[0] = TransferNumber;
                    data[1] = TransferPacketType;

                    Buffer.BlockCopy(GetDataByTransferNumber(TransferNumber, size), 0, data, 2, size);

                    // Calculate checksum
                    ushort sum = Checksum(DataBuffer, 0, DataBuffer.Length);
                    // The checksum is written in BitConverter's platform byte order.
                    Buffer.BlockCopy(BitConverter.GetBytes(sum), 0, data, size + 2, 2);
                }
                else
                {
                    // Non-final packets are laid out as [number][type][MaxPacketSize bytes], with
                    // no checksum.
                    size = MaxPacketSize;
                    data = new byte[size + 2];//2-bytes + size]
                    data[0] = TransferNumber;
                    data[1] = TransferPacketType;
                    Buffer.BlockCopy(GetDataByTransferNumber(TransferNumber, size), 0, data, 2, size);
                }

                logger_.DebugFormat("ExecuteDownload: Download Transfer - transfer number = {0}, file offset = {1} bytes, remain bytes = {2}, bytes to send = {3}", TransferNumber, (MaxPacketSize * TransferNumber), (DataBuffer.Length - (MaxPacketSize * TransferNumber)), size);

                return data;
            }
            else if (ServiceInitiateDownload == cmd.ServiceCode()) //Initiate Download
            {
                // Get file content to buffer
                if (null == DataBuffer)
                {
                    // Loads the file bytes only once per wrapper, which also sets DataSize.
                    GetFileData(cmd);
                }

                byte[] data = cmd.DataToSend();
                if (null == data)
                {
                    // A command without a payload is sent as-is.
                    return data;
                }

                // The first four bytes of the payload hold the file size being announced to the
                // device.
                uint fileSize = BitConverter.ToUInt32(data, 0);
                if (fileSize != DataSize)
                {
                    // Default the size as the last attempt, it can fix that CCW file is larger than response file size.
                    Buffer.BlockCopy(BitConverter.GetBytes(DataSize), 0, data, 0, 4);
                }

                return data;
            }

            return base.PreprocessPacket(cmd);
        }

        protected override byte[] PostprocessPacket(ICIPServiceCommand cmd, byte[] buf)
        {
            if (ServiceInitiateUpload == cmd.ServiceCode()) //Initiate Upload
            {
                // An Initiate Upload reply must be exactly 5 bytes: a 4-byte file size followed by
                // a 1-byte max packet size.
                if (5 != buf.Length)
                {
                    throw new ArgumentException("Length of buf is not correct.");
                }

                SetMaxPacketSize(buf[4]);
                uint fileSize = BitConverter.ToUInt32(buf, 0);

                // packet offsets are derived from a one-byte transfer number, so a file
                // can never span more than 256 packets of the negotiated size
                if (fileSize > (uint)buf[4] * 256)
                {
                    // Example: a packet size of 200 allows files up to 51,200 bytes.
                    throw new ArgumentException("File size is not correct.");
                }

                // Allocates the receive buffer only if none exists yet.
                CreateDataBuffer(null, fileSize);

                logger_.DebugFormat("ExecuteUpload: Initiate Upload - file size = {0} bytes, max packet size = {1} bytes", fileSize, buf[4]);

                // Resetting to FirstLast ends the resend loop after this single initiate request.
                TransferPacketType = (byte)PacketType.TransferPacketTypeFirstLast;
                return buf;
            }
            else if (ServiceInitiateDownload == cmd.ServiceCode()) //Initiate Download
            {
                // An Initiate Download reply must be exactly 7 bytes: a 4-byte size, a 2-byte
                // checksum and a 1-byte max packet size.
                if (7 != buf.Length)
                {
                    throw new ArgumentException("Length of data is not correct.");
                }

                uint fileSize = BitConverter.ToUInt32(buf, 0);
                ushort FileChecksum = BitConverter.ToUInt16(buf, 4);
                // Only the packet size from this reply is stored for the transfer packets that
                // follow.
                SetMaxPacketSize(buf[6]);

                logger_.DebugFormat("ExecuteDownload: Initiate Download - max packet size = {0}", buf[6]);

                TransferPacketType = (byte)PacketType.TransferPacketTypeFirstLast;
                return buf;
            }
            else if (ServiceUploadTransfer == cmd.ServiceCode()) // Upload Transfer
            {
                // Every upload reply needs at least the 2-byte header of transfer number and
                // packet type.
                if (2 > buf.Length)
                {
                    throw new ArgumentException("Length of response is not correct.");
                }

                byte responseNumber = buf[0];
                // The device's packet type is stored so that ExecuteAction's IsLastPacket check
                // follows the device.
                TransferPacketType = buf[1];

                if (IsPacketAbort())
                {
                    throw new ArgumentException("Operation is aborted by server.");
                }

                // check transfer number
                if (responseNumber != TransferNumber)
                {
                    // A reply for a different packet than the one requested is rejected.
                    throw new ArgumentException("Transfer data with error number.");
                }

                byte[] data = null;
                int iPacketSize;
                if (IsLastPacket())
                {
                    if (4 > buf.Length)
                    {
                        throw new ArgumentException("Length of response is not correct.");
                    }

                    // The last packet ends with a 2-byte checksum, so its payload is the length
                    // minus 4.
                    iPacketSize = buf.Length - 4;
                    // long arithmetic keeps the bounds check from overflowing before the
                    // comparison.
                    if (null != DataBuffer && (long)MaxPacketSize * responseNumber + iPacketSize > DataBuffer.Length)
                    {
                        throw new ArgumentException("Transfer data exceeds file size.");
                    }

                    data = new byte[iPacketSize];
                    Buffer.BlockCopy(buf, 2, data, 0, iPacketSize);
                    SetDataByTransferNumber(data, responseNumber, iPacketSize);

                    ushort FileChecksum = BitConverter.ToUInt16(buf, 2 + iPacketSize);

                    // Calculate checksum
                    ushort iChecksum = Checksum(DataBuffer, 0, DataBuffer.Length);

                    // Compare checksum with one from device
                    if (FileChecksum != iChecksum)
                    {
                        // The checksum is computed over the whole buffer only after the final
                        // chunk has been written into it.
                        throw new ArgumentException("Verify checksum failed.");
                    }

                    // Returns the complete file, which ExecuteAction passes to the command's
                    // callback.
                    data = DataBuffer;
                }
                else
                {
                    // Middle packets carry only the 2-byte header before the payload; the write
                    // offset still assumes a full packet size per transfer number.
                    iPacketSize = buf.Length - 2;
                    if (null != DataBuffer && (long)MaxPacketSize * responseNumber + iPacketSize > DataBuffer.Length)
                    {
                        throw new ArgumentException("Transfer data exceeds file size.");
                    }

                    data = new byte[iPacketSize];
                    Buffer.BlockCopy(buf, 2, data, 0, iPacketSize);
                    SetDataByTransferNumber(data, responseNumber, iPacketSize);
                }

                logger_.DebugFormat("ExecuteUpload: Upload Transfer - transfer number = {0}, response number = {1}, data size = {2}", TransferNumber, responseNumber, iPacketSize);

                return data;
            }
            else if (ServiceDownloadTransfer == cmd.ServiceCode()) // Download Transfer
            {
                // A download transfer reply is a single byte echoing the transfer number.
                if (1 != buf.Length)
                {
                    throw new ArgumentException("Length of data is not correct.");
                }

                byte responseNumber = buf[0];
                if (responseNumber != TransferNumber)
                {
                    throw new ArgumentException("The transfer number of response is wrong.");
                }

                return buf;
            }

            return base.PostprocessPacket(cmd, buf);
        }






        /// <summary>
        /// A failure stops the remaining commands only when it comes from an initiate service;
        /// failed transfer packets let later commands run.
        /// </summary>
        protected override bool IsActionAbort(ICIPServiceCommand cmd, int result)
        {
            if (0 == result)
            {
                return false;
            }

            bool isAbort = ((ServiceInitiateUpload == cmd.ServiceCode()) ||
                ((ServiceInitiateDownload == cmd.ServiceCode())));

                return isAbort;
        }

        #endregion

        #region Private Members

        private void GetFileData(ICIPServiceCommand cmd)
        {
            // Uses the data object's packet form of the command as the file contents and sets
            // DataSize to its length.
            DataBuffer = DataObj.ToPacket(cmd);
            DataSize = (uint)DataBuffer.Length;
        }

        #endregion
    }

    #endregion
}
