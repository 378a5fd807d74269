/*
 * Sends a framed read request for a table of ReadWriteRequest entries and decodes the reply into
 * those entries, checking both a header checksum and a body checksum. SendRequest builds a header
 * addressed to a remote resource number and channel, then writes the variable list and a body
 * checksum straight to the caller's stream. It reads the reply header from the caller's reader,
 * buffers the reply body in memory, decodes it variable by variable and then compares the trailing
 * checksum. Checksum failures do not stop decoding; they only make the call return false, with the
 * status set. ErrNo, RetCheck and RsiStatus report the latest call.
 */
using System;
using System.IO;
using System.Collections;
using System.Net.Sockets; 

using System.Collections.Generic;

namespace ZalveLia.OPC.DA
{
	/// <summary>
	/// Class used to send a Read Request message and receive the answer
	/// </summary>
	internal class RsiReadRequest
	{
		/// <summary>
		/// Command code for the request header; 0x81 leads to decoding, 0xC1 to an error body, and
		/// any other reply code fails the read.
		/// </summary>
		private const byte INL_ISXL_READ_QUE      = 0x01;

		private const byte NORMAL_READ_ANS			  = 0x81; 
		private const byte GENERIC_MSG_PROC_ANS   = 0xC1; 

		/// <summary>
		/// The transmit header is rebuilt on every SendRequest because it carries that call's
		/// resource number and channel; the receive header is reused and refilled from each reply.
		/// </summary>
		private RsiCommonHeader txHeader;
		private RsiCommonHeader rxHeader;
		/// <summary>
		/// Scratch block for the VA, type and array size of the reply block being decoded; its
		/// received type chooses how the value bytes are read.
		/// </summary>
		private EtcpReadVariableBlock rxVarBlock;
        private UInt32 errNo = 0;
        private IsaReturnedCheck retCheck = IsaReturnedCheck.ISA_RC_SUCCESSFUL;
        /// <summary>
        /// Reset at the start of each call and then set by each failure found. Header and body
        /// checksum failures do not stop processing, so a later failure can replace their status.
        /// </summary>
        private RsiError rsiStatus = RsiError.Rsi_Err_OK;

        /// <summary>
        /// Variable count sent in the body, cast from the table's Count, so 65,536 entries wrap to
        /// 0.
        /// </summary>
        private ushort txNumberOfVariable = 0;
		/// <summary>
		/// Scratch holders for decoded values; each is overwritten for every variable of its type
		/// and copied into the ReadWriteRequest.
		/// </summary>
		private bool rxBoolValue;
		private sbyte rxSintValue;
		private byte rxUsintValue;
		private Int16 rxIntValue;
		private UInt16 rxUintValue;
		private Int32 rxDintValue;
		private UInt32 rxUdintValue;
		private UInt32 rxTimeValue;
		private UInt32 rxDateValue;
		private float rxRealValue;
		private double rxDoubleValue;
        private Int64 rxLintValue;
        private UInt64 rxUlintValue;
        private byte rxStringSize;
        private byte rxStringMaxSize;
        /// <summary>
        /// Writer and buffer for the outgoing message, created once and cleared at the start of
        /// each SendRequest; Dispose closes both.
        /// </summary>
        private BinaryWriter bw;
        private MemoryStream txMemStream;

		/// <summary>
		/// Build an Object to send a Read Request to a Specified Target
		/// </summary>
		public RsiReadRequest()
		{
			// txHeader is not created here; SendRequest sets it on every call before using it.
			rxHeader = new RsiCommonHeader();
			rxVarBlock = new EtcpReadVariableBlock();
            errNo = 0;
            retCheck = IsaReturnedCheck.ISA_RC_SUCCESSFUL;
            rsiStatus = RsiError.Rsi_Err_OK;
            txMemStream = new MemoryStream();
            bw = new System.IO.BinaryWriter(txMemStream);
		}

		/// <summary>
		/// Closes the transmit buffer and writer and nulls them, so a later SendRequest fails
		/// inside its try block and marks every variable BAD_COMM_FAILURE.
		/// </summary>
		public void Dispose()
		{
			if(txMemStream != null)
			{
                txMemStream.Close();
				txMemStream = null;
			}

			if(bw != null)
			{
                bw.Close();
				bw = null;
			}
		}


		/// <summary>
		/// Error number provided by the target
		/// </summary> 
        public UInt32 ErrNo
		{
            get
			{
				return errNo;
			}
		}


		/// <summary>
		/// EFS Return and Trace code
		/// </summary> 
        public IsaReturnedCheck RetCheck
		{
            get
			{
                return retCheck;
			}
		}


		/// <summary>
		/// Communication error status
		/// </summary> 
        public RsiError RsiStatus
		{
            get
			{
                return rsiStatus;
			}
		}

		/// <summary>
		/// Send a Read Request to a Specified Target
		/// </summary>
		/// <param name="theNetStream">NetWork Stream</param>
		/// <param name="brNet">Reader receiving the answer</param>
		/// <param name="theRequestList">List of the variables to read</param>
		/// <param name="remoteResNumber">Index of the remote resource</param>
		/// <param name="rsiChannel">Communication channel</param>
		/// <returns>
		/// TRUE   if the Read Request is correctly sent
		/// FALSE  if error
		/// </returns>
		public bool SendRequest(Stream theNetStream, BinaryReader brNet, Hashtable theRequestList, UInt16 remoteResNumber, 
            UInt16 rsiChannel)
		{
            // Verify the stream and setup the TX header
            if (theNetStream == null || brNet == null)
            {
                // A missing stream or reader ends the call before anything is sent, and the
                // request qualities are left unchanged.
                errNo = 0;
                retCheck = IsaReturnedCheck.ISA_RC_INVALIDCNX;
                rsiStatus = RsiError.Rsi_Err_BadParameter;
                return false;
            }

			// The header takes the read command code together with this call's remote resource
			// number and channel.
			txHeader = new RsiCommonHeader(INL_ISXL_READ_QUE, 0, remoteResNumber, rsiChannel);

			ICollection theCacheList;
			uint messageLength, messageLengthReceive;
			ushort i;
            bool returnResult;

			// intialize parameters
            returnResult = true;
			// The same Values collection is enumerated for building and for decoding, and reply
			// blocks are paired with requests by that position, so the table must not change
			// during the call.
			txNumberOfVariable	= (ushort)theRequestList.Count;  // The TX NumberOfVar depends on the TX TempCacheList
			theCacheList	= theRequestList.Values;
			OpcForm.OPCLog.Debug("Send Read Request, number of read:" + txNumberOfVariable);


			// Value calculation (Byte array size)
			// 16  : Size of the header ("e" + "t" + "c" + "p" + Message 32bit size + Station Reserved Tx + Station Reserved Rx)
			// 2  : Size of the current transaction request number in the body
			// 4  : Body checksum
			// =22
			messageLength	= 16;
			messageLength	+= 2;
			// These 4 bytes are the body checksum, which brings the fixed part to 16 + 2 + 4 = 22
			// bytes.
			messageLength	+= 4;
			// Variable block size (Addr=4bytes + Size=4bytes + Type=1bytes)
			messageLength	+= (uint)txNumberOfVariable * 9;
			// 13 bytes per variable: 4 VA, 1 type, 4 element count and 4 size. For 3 variables the
			// length is 22 + 39 = 61.
			messageLength	+= (uint)txNumberOfVariable * 4;

			// Set before BuildHeaderForNet so that the header sent carries the full message
			// length.
			txHeader.MessageLength = messageLength;
            errNo = 0;
            retCheck = IsaReturnedCheck.ISA_RC_SUCCESSFUL;
			rsiStatus = RsiError.Rsi_Err_OK;
            try
            {
                // Truncating and rewinding discards the previous request, because the buffer is
                // reused across calls.
                txMemStream.SetLength(0);
                txMemStream.Position = 0;
                // Build header
                txHeader.BuildHeaderForNet(bw);

                //Build body
                //  Write number of variable to read
                if (System.BitConverter.IsLittleEndian)
                {
                    // Little-endian hosts use the extension writer and other hosts use
                    // BinaryWriter.Write; both branches write the same field at the same point.
                    bw.WriteLittleEndianUInt16(txNumberOfVariable);
                }
                else
                {
                    bw.Write(txNumberOfVariable);
                }

                //  Loop for write variable list
                foreach (ReadWriteRequest req in theCacheList)
                {
                    if (System.BitConverter.IsLittleEndian)
                    {
                        // Per-variable block: the 4-byte VA, the 1-byte type, an element count
                        // fixed at 1 and the requested size.
                        bw.WriteLittleEndianUInt32(req.VA);
                    }
                    else
                    {
                        bw.Write(req.VA);
                    }
                    bw.Write((byte)req.Type);
                    if (System.BitConverter.IsLittleEndian)
                    {
                        bw.WriteLittleEndianUInt32(1);  //number of element return
                    }
                    else
                    {
                        bw.Write((UInt32)1);  //number of element return
                    }

					// A string request always asks for 255 bytes whatever req.Size holds; every
					// other type sends req.Size unchanged.
					uint requestSize = req.Size;
                    // String stored in PLC has a 256 buffer at the begining of a string.
					if (req.Type == IsaVariableIXLSimpleType.IsaString)
					{
						requestSize = 255;
					}

                    if (System.BitConverter.IsLittleEndian)
                    {
                        bw.WriteLittleEndianUInt32(requestSize);
                    }
                    else
                    {
                        bw.Write(requestSize);
                    }
                }

                // Compute and store body checksum
                uint checkSumCompute;
                // The checksum is computed over the writer's buffer after the variable list is
                // written and before the checksum is appended; the cast holds because bw wraps
                // txMemStream.
                checkSumCompute = RsiMessageProc.ComputeTxBodyChecksum((MemoryStream)bw.BaseStream);
                if (System.BitConverter.IsLittleEndian)
                {
                    bw.WriteLittleEndianUInt32(checkSumCompute);
                }
                else
                {
                    bw.Write(checkSumCompute);
                }
                OpcForm.OPCLog.Debug("Read Request: TX message, size = " + messageLength);

                // Write a read request to the target
                theNetStream.Write(txMemStream.ToArray(), 0, (int)txMemStream.Length);

                // The reply header is read straight from the network reader. A bad header checksum
                // only sets the status and return value, and processing goes on, so the requests
                // can still be filled even though the call returns false.
                rxHeader.ReadHeaderFromNet(brNet);
                if (!rxHeader.IsRxHeaderChecksumOK)
                {
                    rsiStatus = RsiError.Rsi_Err_BadHeaderChecksum;
                    returnResult = false;
                }

                // messageLength now holds the reply's announced length, and messageLengthReceive
                // counts the consumed bytes, starting with the header size.
                messageLength = rxHeader.MessageLength;
                messageLengthReceive = RsiCommonHeader.BITSIZE;

                // This message can be used only to get generic response: exception
                if (rxHeader.CommandCode == GENERIC_MSG_PROC_ANS)
                {
                    // An error reply carries ErrNo and Rc_Trc instead of values; every variable is
                    // marked as a device failure and the call returns false.
                    RsiGenericAnswerBody rbody = new RsiGenericAnswerBody();
                    rbody.ReadBodyFromNet(brNet);
                    errNo = rbody.ErrNo;
                    retCheck = rbody.Rc_Trc;
                    rsiStatus = RsiError.Rsi_Err_RxGenericError;

                    foreach (ReadWriteRequest req in theCacheList)
                    {
                        req.Quality = Softing.OPCToolbox.EnumQuality.BAD_DEVICE_FAILURE;
                    }
                    return false;
                }
                // Else the command code must be 81
                if (rxHeader.CommandCode != NORMAL_READ_ANS)
                {
                    rsiStatus = RsiError.Rsi_Err_RxBadAnswerCode;
                    OpcForm.OPCLog.Error("ReadRequest : Bad READ answer code from the target");
                    // Skip the body and checksum so the stream stays aligned
                    brNet.ReadBytes((int)(messageLength - RsiCommonHeader.BITSIZE));
                    foreach (ReadWriteRequest req in theCacheList)
                    {
                        req.Quality = Softing.OPCToolbox.EnumQuality.BAD_COMM_FAILURE;
                    }
                    return false;
                }

                // Get the message body
                messageLength = rxHeader.MessageLength;
                // The announced length must cover at least the header and the 4-byte checksum;
                // anything shorter fails every variable before any body byte is read.
                if (messageLength < RsiCommonHeader.BITSIZE + 4)
                {
                    rsiStatus = RsiError.Rsi_Err_RxBadAnswerSize;
                    OpcForm.OPCLog.Error("ReadRequest : Message length too small, RX=" + messageLength);
                    foreach (ReadWriteRequest req in theCacheList)
                    {
                        req.Quality = Softing.OPCToolbox.EnumQuality.BAD_COMM_FAILURE;
                    }
                    return false;
                }
                // The body length excludes the header and the checksum, so an announced length of
                // BITSIZE + 19 gives a 15-byte body.
                uint l_rxBodyLength = messageLength - RsiCommonHeader.BITSIZE - 4;
                MemoryStream bodyMemStream = new MemoryStream();
                BinaryWriter bodyBw = new System.IO.BinaryWriter(bodyMemStream);
                uint l_remaining = l_rxBodyLength;
                // Reads in chunks of at most 4096 bytes, so a 10,000-byte body arrives as 4096,
                // 4096 and 1808. An empty read at the end of the stream stops the loop and leaves
                // a shorter buffer.
                while (l_remaining > 0)
                {
                    byte[] bodyReadTab = brNet.ReadBytes((int)Math.Min(l_remaining, 4096u));
                    if (bodyReadTab.Length == 0)
                    {
                        break;
                    }
                    bodyBw.Write(bodyReadTab);
                    l_remaining -= (uint)bodyReadTab.Length;
                }

                uint l_checkSumCompute;
                // The receive checksum covers only the buffered body, not the header and not the
                // trailing checksum.
                l_checkSumCompute = RsiMessageProc.ComputeRxBodyChecksum(bodyMemStream);

                // Switch back position to the beginning of the MEM
                bodyMemStream.Position = 0;

                // Bind MEM whith reader
                BinaryReader bodyBr = new System.IO.BinaryReader(bodyMemStream);

                // Message decoding and storing in the final cache of the message received
                //  read the number of variable
                if (System.BitConverter.IsLittleEndian)
                {
                    // Decoding runs on the buffered body, while the trailing checksum is still
                    // unread on the network reader.
                    i = bodyBr.ReadLittleEndianUInt16();
                }
                else
                {
                    i = bodyBr.ReadUInt16();
                }
                messageLengthReceive += 2;
                // The received count replaces the requested one, and a mismatch stops decoding.
                if (txNumberOfVariable != i)
                {
                    OpcForm.OPCLog.Error("ReadRequest : Bad READ answer var count from the target");
                    rsiStatus = RsiError.Rsi_Err_RxBadVarCount;
                    txNumberOfVariable = i;
                    // Consume the trailing checksum so the stream stays aligned
                    brNet.ReadUInt32();
                    foreach (ReadWriteRequest req in theCacheList)
                    {
                        req.Quality = Softing.OPCToolbox.EnumQuality.BAD_COMM_FAILURE;
                    }
                    return false;
                }

                //  Loop for variable list
                foreach (ReadWriteRequest req in theCacheList)
                {
                    // Read the beginning of the message
                    if (System.BitConverter.IsLittleEndian)
                    {
                        // Each reply block is paired with the request at the same position; its VA
                        // is stored but never compared with req.VA.
                        rxVarBlock.VariableVA = bodyBr.ReadLittleEndianUInt32();
                    }
                    else
                    {
                        rxVarBlock.VariableVA = bodyBr.ReadUInt32();
                    }
                    messageLengthReceive += 4;
                    rxVarBlock.VariableType = (IsaVariableIXLSimpleType)bodyBr.ReadByte();
                    messageLengthReceive += 1;
                    if (System.BitConverter.IsLittleEndian)
                    {
                        // ArraySize is read to keep the body reader aligned; one value is decoded
                        // per block whatever it holds.
                        rxVarBlock.ArraySize = bodyBr.ReadLittleEndianUInt32();
                    }
                    else
                    {
                        rxVarBlock.ArraySize = bodyBr.ReadUInt32();
                    }
                    messageLengthReceive += 4;

                    // A type mismatch is only logged; decoding continues with the received type
                    // and stores the value in the field that matches it.
                    if(req.Type != rxVarBlock.VariableType)
                    {
                        OpcForm.OPCLog.Error("READ answer contains bad variable type, TX=" + req.Type + ", RX=" + rxVarBlock.VariableType );
                    }
                    
                    // GOOD is set before the value is read. A later length mismatch or exception
                    // overwrites it, but a checksum failure does not.
                    req.Quality = Softing.OPCToolbox.EnumQuality.GOOD;
                    // extract values
						switch(rxVarBlock.VariableType)
                        {
                            // Each case reads the value's fixed width and adds it to the tally: 1
                            // byte for Bool, Sint and Usint, 2 for Int and Uint, 4 for Dint, Time,
                            // Real, Udint and Date, and 8 for Lreal, Lint and Ulint.
                            case IsaVariableIXLSimpleType.IsaBool:
                                rxBoolValue = bodyBr.ReadBoolean();
                                messageLengthReceive += 1;
                                req.ValueBool = rxBoolValue;
                                break;
                            case IsaVariableIXLSimpleType.IsaSint:
                                rxSintValue = bodyBr.ReadSByte();
                                messageLengthReceive += 1;
                                req.ValueSbyte = rxSintValue;
                                break;
                            case IsaVariableIXLSimpleType.IsaDint:
                                if (System.BitConverter.IsLittleEndian)
                                {
                                    rxDintValue = bodyBr.ReadLittleEndianInt32();
                                }
                                else
                                {
                                    rxDintValue = bodyBr.ReadInt32();
                                }
                                messageLengthReceive += 4;
                                req.ValueInt32 = rxDintValue;
                                break;
                            case IsaVariableIXLSimpleType.IsaTime:
                                if (System.BitConverter.IsLittleEndian)
                                {
                                    rxTimeValue = bodyBr.ReadLittleEndianUInt32();
                                }
                                else
                                {
                                    rxTimeValue = bodyBr.ReadUInt32();
                                }
                                messageLengthReceive += 4;
                                req.ValueUInt32 = rxTimeValue;
                                break;
                            case IsaVariableIXLSimpleType.IsaReal:
                                if (System.BitConverter.IsLittleEndian)
                                {
                                    rxRealValue = bodyBr.ReadLittleEndianFloat();
                                }
                                else
                                {
                                    rxRealValue = bodyBr.ReadSingle();
                                }
                                messageLengthReceive += 4;
                                req.ValueFloat = rxRealValue;
                                break;
                            case IsaVariableIXLSimpleType.IsaLreal:
                                if (System.BitConverter.IsLittleEndian)
                                {
                                    rxDoubleValue = bodyBr.ReadLittleEndianDouble();
                                }
                                else
                                {
                                    rxDoubleValue = bodyBr.ReadDouble();
                                }

                                messageLengthReceive += 8;
                                req.ValueDouble = rxDoubleValue;
                                break;
                            case IsaVariableIXLSimpleType.IsaUsint:
                                rxUsintValue = bodyBr.ReadByte();
                                messageLengthReceive += 1;
                                req.ValueByte = rxUsintValue;
                                break;
                            case IsaVariableIXLSimpleType.IsaInt:
                                if (System.BitConverter.IsLittleEndian)
                                {
                                    rxIntValue = bodyBr.ReadLittleEndianInt16();
                                }
                                else
                                {
                                    rxIntValue = bodyBr.ReadInt16();
                                }
                                messageLengthReceive += 2;
                                req.ValueInt16 = rxIntValue;
                                break;
                            case IsaVariableIXLSimpleType.IsaUint:
                                if (System.BitConverter.IsLittleEndian)
                                {
                                    rxUintValue = bodyBr.ReadLittleEndianUInt16();
                                }
                                else
                                {
                                    rxUintValue = bodyBr.ReadUInt16();
                                }
                                messageLengthReceive += 2;
                                req.ValueUInt16 = rxUintValue;
                                break;
                            case IsaVariableIXLSimpleType.IsaUdint:
                                if (System.BitConverter.IsLittleEndian)
                                {
                                    rxUdintValue= bodyBr.ReadLittleEndianUInt32();
                                }
                                else
                                {
                                    rxUdintValue= bodyBr.ReadUInt32();
                                }
                                messageLengthReceive += 4;
                                req.ValueUInt32 = rxUdintValue;
                                break;
                            case IsaVariableIXLSimpleType.IsaDate:
                                if (System.BitConverter.IsLittleEndian)
                                {
                                    rxDateValue = bodyBr.ReadLittleEndianUInt32();
                                }
                                else
                                {
                                    rxDateValue = bodyBr.ReadUInt32();
                                }
                                messageLengthReceive += 4;
                                req.ValueUInt32 = rxDateValue;
                                break;
                            case IsaVariableIXLSimpleType.IsaLint:
                                if (System.BitConverter.IsLittleEndian)
                                {
                                    rxLintValue = bodyBr.ReadLittleEndianInt64();
                                }
                                else
                                {
                                    rxLintValue = bodyBr.ReadInt64();
                                }
                                messageLengthReceive += 8;
                                req.ValueInt64 = rxLintValue;
                                break;
                            case IsaVariableIXLSimpleType.IsaUlint:
                                if (System.BitConverter.IsLittleEndian)
                                {
                                    rxUlintValue = bodyBr.ReadLittleEndianUInt64();
                                }
                                else
                                {
                                    rxUlintValue = bodyBr.ReadUInt64();
                                }

                                messageLengthReceive += 8;
                                req.ValueUInt64 = rxUlintValue;
                                break;
                            // A string value is a max-size byte, a length byte, the characters and
                            // one trailing byte, so a length of 5 adds 2 + 5 + 1 = 8. The max size
                            // is read only to advance the reader.
                            case IsaVariableIXLSimpleType.IsaString:
                                rxStringMaxSize = bodyBr.ReadByte();
                                rxStringSize = bodyBr.ReadByte();
                                messageLengthReceive += 2;
                                char[] charArray = new char[rxStringSize];
                                // ReadChars can return fewer characters than requested at the end
                                // of the buffer, and the tally uses the returned length.
                                charArray = bodyBr.ReadChars(rxStringSize);
                                bodyBr.ReadByte();
                                messageLengthReceive += (uint)(charArray.Length + 1);
                                string s = new string(charArray);
                                req.ValueString = s;
                                break;
                            // An unknown type reads no value bytes and leaves the request's values
                            // unchanged with quality GOOD.
                            default:
                                break;
                        }
                }

                // Read the body checksum
                UInt32 checkSum;
                if (System.BitConverter.IsLittleEndian)
                {
                    // The 4-byte checksum follows the body on the network reader and is compared
                    // with the value computed over the buffered body.
                    checkSum = brNet.ReadLittleEndianUInt32();
                }
                else
                {
                    checkSum = brNet.ReadUInt32();
                }

                if (l_checkSumCompute != checkSum)
                {
                    // A checksum mismatch only sets the status and return value; the decoded
                    // values and their GOOD quality stay in place.
                    rsiStatus = RsiError.Rsi_Err_BadBodyChecksum;
                    returnResult = false;
                }

                // Release used ressource for the body
                if (bodyMemStream != null)
                {
                    bodyMemStream.Close();
                    bodyMemStream = null;
                }
                if (bodyBw != null)
                {
                    bodyBw.Close();
                    bodyBw = null;
                }
                if (bodyBr != null)
                {
                    bodyBr.Close();
                    bodyBr = null;
                }

                // Counts the checksum so that the tally covers the whole reply; one Real variable
                // gives BITSIZE + 2 + 9 + 4 + 4 = BITSIZE + 19.
                messageLengthReceive += 4;
                OpcForm.OPCLog.Debug("Read Request: RX OVER, unlocked cache, size = " + messageLengthReceive);


				// Check message length
				if (messageLengthReceive != messageLength)
				{
					// A length mismatch marks every variable BAD_COMM_FAILURE but, unlike the
					// earlier failures, does not return at once; the call still ends with false.
					rsiStatus = RsiError.Rsi_Err_RxBadAnswerSize;
					OpcForm.OPCLog.Error("ReadRequest : Message length mismatch, TX="+messageLength+", RX="+messageLengthReceive);
					returnResult = false;
					foreach (ReadWriteRequest req in theCacheList)
					{
						req.Quality = Softing.OPCToolbox.EnumQuality.BAD_COMM_FAILURE;
					}
				}
            }
            catch (System.TimeoutException ex)
            {
				// A timeout marks every variable and rethrows. This method never closes the
				// caller's reader on any path.
				rsiStatus = RsiError.Rsi_Err_TimeOut;
                ex.GetHashCode();
                OpcForm.OPCLog.Error("ReadRequest : Timeout");

				foreach(ReadWriteRequest req in theCacheList)
				{
                    req.Quality = Softing.OPCToolbox.EnumQuality.BAD_COMM_FAILURE;
                }
                throw;
            }
            catch (System.IO.IOException ioEx)
            {
				// An I/O error is reported with the system-exception status, not the timeout
				// status, before every variable is marked and the exception rethrown.
				rsiStatus	= RsiError.Rsi_Err_SystemException;
                OpcForm.OPCLog.Error("ReadRequest : IO ", ioEx);
                foreach(ReadWriteRequest req in theCacheList)
                {
                    req.Quality = Softing.OPCToolbox.EnumQuality.BAD_COMM_FAILURE;
                }
                throw;
            }
            catch (System.Exception e)
            {
				// Any other exception gets the same status, marking and rethrow as an I/O error.
				rsiStatus	= RsiError.Rsi_Err_SystemException;
                OpcForm.OPCLog.Error("ReadRequest : Exception ", e);
				foreach(ReadWriteRequest req in theCacheList)
				{
                    req.Quality = Softing.OPCToolbox.EnumQuality.BAD_COMM_FAILURE;
				}
                throw;
            }
            // Reached after a complete pass, with returnResult false if the header checksum, the
            // body checksum or the length check failed.
            OpcForm.OPCLog.Debug("Read Request End");
            return returnResult;
		}
	}
}
