/*
 * Builds a read request for the variables in a table of ReadWriteRequest entries, sends it through
 * IDeviceConnect.SendIXLMessage and decodes the reply back into those same entries, setting each
 * entry's value and quality. SendRequest writes a header and body into a reusable MemoryStream and
 * sends it under the notification ID given at construction. It then walks the reply, adding up the
 * bytes it consumes and comparing the total with the length the reply header announces. ErrNo,
 * RetCheck and EtcpStatus are reset on each call and report the outcome of the most recent one.
 * Dispose releases the transmit buffer and writer, so it belongs after the last SendRequest.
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
	internal class CipReadRequest
	{
		/// <summary>
		/// Command code placed in the transmit header; the reply header is expected to carry
		/// NORMAL_READ_ANS or GENERIC_MSG_PROC_ANS instead.
		/// </summary>
		private const byte INL_ISXL_READ_QUE      = 0x01;

		/// <summary>
		/// Reply command codes: 0x81 carries the variable values and 0xC1 carries only an error
		/// body; any other code fails the whole read.
		/// </summary>
		private const byte NORMAL_READ_ANS			  = 0x81; 
		private const byte GENERIC_MSG_PROC_ANS   = 0xC1; 

		/// <summary>
		/// Built once per instance with the notification ID; only its MessageLength is changed
		/// between calls.
		/// </summary>
		private CipCommonHeader txHeader;
		/// <summary>
		/// Reused for every reply; ReadHeaderFromNet refills it before CommandCode or MessageLength
		/// is read, so both describe the latest reply.
		/// </summary>
		private CipCommonHeader rxHeader;
		/// <summary>
		/// Scratch block holding the VA, type and array size of the reply block being decoded; its
		/// received type, not the request's type, chooses how the value bytes are read.
		/// </summary>
		private CipReadVariableBlock rxVarBlock;
        /// <summary>
        /// Written as a fixed trailer byte on send; on receive it is overwritten with the reply's
        /// last byte, whose value is not checked.
        /// </summary>
        private byte integrityFlag = 0xAA;
        private UInt32 errNo = 0;
        private IsaReturnedCheck retCheck = IsaReturnedCheck.ISA_RC_SUCCESSFUL;
        /// <summary>
        /// Reset to Etcp_Err_OK at the start of each SendRequest, then set by whichever failure
        /// ends the call.
        /// </summary>
        private EtcpError etcpStatus = EtcpError.Etcp_Err_OK;

        /// <summary>
        /// Variable count sent in the body, cast from the table's Count, so a table of 65,536
        /// entries wraps to 0.
        /// </summary>
        private ushort txNumberOfVariable = 0;
		/// <summary>
		/// Scratch holders for decoded values; each is overwritten for every variable of its type
		/// and copied into the ReadWriteRequest, which is where results are kept.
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
        private ushort m_notification_Id;

		/// <summary>
		/// Build an Object to send a Read Request to a Specified Target
		/// </summary>
		/// <param name="notificationID">An ID used to match TX and RX message (0 to 65,535)</param>
		public CipReadRequest(ushort notificationID)
		{
			// The request header carries the read command code; the reply header starts with a
			// zero code and is filled by ReadHeaderFromNet.
			txHeader = new CipCommonHeader(INL_ISXL_READ_QUE, 0, notificationID);
			rxHeader = new CipCommonHeader(0,0, notificationID);
			rxVarBlock = new CipReadVariableBlock();
            errNo = 0;
            retCheck = IsaReturnedCheck.ISA_RC_SUCCESSFUL;
            etcpStatus = EtcpError.Etcp_Err_OK;
            txMemStream = new MemoryStream();
            bw = new System.IO.BinaryWriter(txMemStream);
            // Passed to SendIXLMessage with every request sent by this instance.
            m_notification_Id = notificationID;
		}

		/// <summary>
		/// Closes the buffer, then the writer, and nulls both so a second call does nothing. A
		/// later SendRequest then fails inside its try block when it touches the null buffer, and
		/// every variable is marked BAD_COMM_FAILURE.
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
        public EtcpError EtcpStatus
		{
            get
			{
                return etcpStatus;
			}
		}


		/// <summary>
		/// Send a Read Request to a Specified Target
		/// </summary>
		/// <param name="theNetStream">NetWork Stream</param>
		/// <param name="br">Reader receiving the answer</param>
		/// <param name="theRequestList">List of the variables to read</param>
		/// <returns>
		/// TRUE   if the Read Request is correctly sent
		/// FALSE  if error
		/// </returns>
		public bool SendRequest(NetworkStream theNetStream, BinaryReader br, Hashtable theRequestList)
		{
			ICollection theCacheList;
			uint messageLength, messageLengthReceive;
			ushort i;
            bool result = false;


			// intialize parameters
			txNumberOfVariable	= (ushort)theRequestList.Count;  // The TX NumberOfVar depends on the TX TempCacheList
			theCacheList	= theRequestList.Values;
			OpcForm.OPCLog.Debug("Send Read Request, number of read:" + txNumberOfVariable);


			// Value calculation (Byte array size)
			// 8  : Size of the header ("e" + "t" + "c" + "p" + Message 32bit size + Station Reserved Tx + Station Reserved Rx)
			// 2  : Size of the current transaction request number in the body
			// 1  : Integrity Flag
			// =11
			messageLength	= 11;
			// Variable block size (Addr=4bytes + Size=4bytes + Type=1bytes)
			messageLength	+= (uint)txNumberOfVariable * 9;
			// The extra 4 bytes per variable are the element count field, giving 13 bytes per
			// variable: 4 VA, 1 type, 4 count, 4 size. For 3 variables the length is 11 + 39 = 50.
			messageLength	+= (uint)txNumberOfVariable * 4;

			// Set before BuildHeaderForNet so that the header sent carries the full message
			// length.
			txHeader.MessageLength = messageLength;
            // Status fields are cleared on every call so that the properties describe only this
            // request.
            errNo = 0;
            retCheck = IsaReturnedCheck.ISA_RC_SUCCESSFUL;
			etcpStatus		= EtcpError.Etcp_Err_OK;
            try
            {
                try
                {
                    // Truncating and rewinding discards the previous request's bytes, because the
                    // buffer is reused across calls.
                    txMemStream.SetLength(0);
                    txMemStream.Position = 0;
                    // Build header
                    txHeader.BuildHeaderForNet(bw);

                    //Build body
                    //  Write number of variable to read
                    if (System.BitConverter.IsLittleEndian)
                    {
                        // Little-endian hosts use the extension writer and other hosts use
                        // BinaryWriter.Write; both branches write the same field at the same point
                        // in the message.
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
                            // fixed at 1 and the request's size, matching the 13 bytes counted
                            // above.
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

                        if (System.BitConverter.IsLittleEndian)
                        {
                            bw.WriteLittleEndianUInt32(req.Size);
                        }
                        else
                        {
                            bw.Write(req.Size);
                        }
                    }

                    // No integrity yet, but dummy 0xAA
                    integrityFlag = 0xAA;
                    // Trailer byte, counted as the 1 integrity byte among the 11 fixed bytes of
                    // messageLength.
                    bw.Write(integrityFlag);
                    OpcForm.OPCLog.Debug("Read Request: TX message, size = " + messageLength);

                    // The reply reader is returned through the out parameter and replaces the br
                    // argument; the finally block closes whichever reader br then refers to.
                    bool success = IDeviceConnect.SendIXLMessage(m_notification_Id, txMemStream, out br);

                    if(success)
                    {
                        // Define again messageLength
                        rxHeader.ReadHeaderFromNet(br);
                        // From here on, messageLength is the reply's announced length and
                        // messageLengthReceive counts the bytes actually consumed, starting with
                        // the header size.
                        messageLength = rxHeader.MessageLength;
                        messageLengthReceive = CipCommonHeader.BITSIZE;

                        // This message can be used only to get generic response: exception
                        if (rxHeader.CommandCode == GENERIC_MSG_PROC_ANS)
                        {
                            // An error reply carries ErrNo and Rc_Trc instead of values; every
                            // variable is marked as a device failure and the call returns false,
                            // and the finally block still closes the reader.
                            CipGenericAnswerBody rbody = new CipGenericAnswerBody();
                            rbody.ReadBodyFromNet(br);
                            errNo = rbody.ErrNo;
                            retCheck = rbody.Rc_Trc;
                            etcpStatus = EtcpError.Etcp_Err_RxGenericError;

                            foreach (ReadWriteRequest req in theCacheList)
                            {
                                req.Quality = Softing.OPCToolbox.EnumQuality.BAD_DEVICE_FAILURE;
                            }
                            return false;
                        }
                        // Else the command code must be 81
                        if (rxHeader.CommandCode != NORMAL_READ_ANS)
                        {
                            // A wrong answer code is skipped to its end and fails every variable.
                            etcpStatus	= EtcpError.Etcp_Err_RxBadAnswerCode;
                            OpcForm.OPCLog.Error("ReadRequest : Bad READ answer code from the target");
                            // With an announced length of BITSIZE + 20, exactly 20 bytes are read
                            // and discarded, because only the header has been consumed so far.
                            br.ReadBytes((int)(messageLength - messageLengthReceive));
                            foreach (ReadWriteRequest req in theCacheList)
                            {
                                req.Quality = Softing.OPCToolbox.EnumQuality.BAD_COMM_FAILURE;
                            }
                            return false;
                        }

                        // Message decoding and storing in the final cache of the message received
                        //  read the number of variable
                        if (System.BitConverter.IsLittleEndian)
                        {
                            // The first body field of the reply is its 2-byte variable count,
                            // which is compared with the count that was sent.
                            i = br.ReadLittleEndianUInt16();
                        }
                        else
                        {
                            i = br.ReadUInt16();
                        }
                        messageLengthReceive += 2;
                        if (txNumberOfVariable != i)
                        {
                            OpcForm.OPCLog.Error("ReadRequest : Bad READ answer var count from the target");
                            etcpStatus	= EtcpError.Etcp_Err_RxBadVarCount;
                            // On a count mismatch the field takes the received count, the rest of
                            // the reply is skipped and every variable fails.
                            txNumberOfVariable = i;
                            br.ReadBytes((int)(messageLength - messageLengthReceive));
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
                                // Each reply block is paired with the request at the same position
                                // in the enumeration; its VA is stored but never compared with
                                // req.VA.
                                rxVarBlock.VariableVA = br.ReadLittleEndianUInt32();
                            }
                            else
                            {
                                rxVarBlock.VariableVA = br.ReadUInt32();
                            }
                            messageLengthReceive += 4;
                            rxVarBlock.VariableType = (IsaVariableIXLSimpleType)br.ReadByte();
                            messageLengthReceive += 1;
                            if (System.BitConverter.IsLittleEndian)
                            {
                                // ArraySize is read to keep the reader aligned, but it does not
                                // change how many value bytes are decoded, which is one value per
                                // block.
                                rxVarBlock.ArraySize = br.ReadLittleEndianUInt32();
                            }
                            else
                            {
                                rxVarBlock.ArraySize = br.ReadUInt32();
                            }
                            messageLengthReceive += 4;

                            // A type mismatch is only logged; decoding continues with the received
                            // type, so the value lands in the request field that matches that
                            // type.
                            if(req.Type != rxVarBlock.VariableType)
                            {
                                OpcForm.OPCLog.Error("READ answer contains bad variable type, TX=" + req.Type + ", RX=" + rxVarBlock.VariableType );
                            }

                            // Quality is set to GOOD before the value is read; a later length
                            // mismatch or exception in this call overwrites it with
                            // BAD_COMM_FAILURE.
                            req.Quality = Softing.OPCToolbox.EnumQuality.GOOD;
                            // extract values
						    switch(rxVarBlock.VariableType)
                            {
                                // Each case reads the value's fixed width and adds it to the
                                // tally: 1 byte for Bool, Sint and Usint, 2 for Int and Uint, 4
                                // for Dint, Time, Real, Udint and Date, and 8 for Lreal, Lint and
                                // Ulint.
                                case IsaVariableIXLSimpleType.IsaBool:
                                    rxBoolValue = br.ReadBoolean();
                                    messageLengthReceive += 1;
                                    req.ValueBool = rxBoolValue;
                                    break;
                                case IsaVariableIXLSimpleType.IsaSint:
                                    rxSintValue = br.ReadSByte();
                                    messageLengthReceive += 1;
                                    req.ValueSbyte = rxSintValue;
                                    break;
                                case IsaVariableIXLSimpleType.IsaDint:
                                    if (System.BitConverter.IsLittleEndian)
                                    {
                                        rxDintValue = br.ReadLittleEndianInt32();
                                    }
                                    else
                                    {
                                        rxDintValue = br.ReadInt32();
                                    }
                                    messageLengthReceive += 4;
                                    req.ValueInt32 = rxDintValue;
                                    break;
                                // Time and Date use the same 4-byte unsigned read as Udint and are
                                // stored in ValueUInt32.
                                case IsaVariableIXLSimpleType.IsaTime:
                                    if (System.BitConverter.IsLittleEndian)
                                    {
                                        rxTimeValue = br.ReadLittleEndianUInt32();
                                    }
                                    else
                                    {
                                        rxTimeValue = br.ReadUInt32();
                                    }
                                    messageLengthReceive += 4;
                                    req.ValueUInt32 = rxTimeValue;
                                    break;
                                case IsaVariableIXLSimpleType.IsaReal:
                                    if (System.BitConverter.IsLittleEndian)
                                    {
                                        rxRealValue = br.ReadLittleEndianFloat();
                                    }
                                    else
                                    {
                                        rxRealValue = br.ReadSingle();
                                    }
                                    messageLengthReceive += 4;
                                    req.ValueFloat = rxRealValue;
                                    break;
                                case IsaVariableIXLSimpleType.IsaLreal:
                                    if (System.BitConverter.IsLittleEndian)
                                    {
                                        rxDoubleValue = br.ReadLittleEndianDouble();
                                    }
                                    else
                                    {
                                        rxDoubleValue = br.ReadDouble();
                                    }
                                    messageLengthReceive += 8;
                                    req.ValueDouble = rxDoubleValue;
                                    break;
                                case IsaVariableIXLSimpleType.IsaUsint:
                                    rxUsintValue = br.ReadByte();
                                    messageLengthReceive += 1;
                                    req.ValueByte = rxUsintValue;
                                    break;
                                case IsaVariableIXLSimpleType.IsaInt:
                                    if (System.BitConverter.IsLittleEndian)
                                    {
                                        rxIntValue = br.ReadLittleEndianInt16();
                                    }
                                    else
                                    {
                                        rxIntValue = br.ReadInt16();
                                    }
                                    messageLengthReceive += 2;
                                    req.ValueInt16 = rxIntValue;
                                    break;
                                case IsaVariableIXLSimpleType.IsaUint:
                                    if (System.BitConverter.IsLittleEndian)
                                    {
                                        rxUintValue = br.ReadLittleEndianUInt16();
                                    }
                                    else
                                    {
                                        rxUintValue = br.ReadUInt16();
                                    }
                                    messageLengthReceive += 2;
                                    req.ValueUInt16 = rxUintValue;
                                    break;
                                case IsaVariableIXLSimpleType.IsaUdint:
                                    if (System.BitConverter.IsLittleEndian)
                                    {
                                        rxUdintValue= br.ReadLittleEndianUInt32();
                                    }
                                    else
                                    {
                                        rxUdintValue= br.ReadUInt32();
                                    }
                                    messageLengthReceive += 4;
                                    req.ValueUInt32 = rxUdintValue;
                                    break;
                                case IsaVariableIXLSimpleType.IsaDate:
                                    if (System.BitConverter.IsLittleEndian)
                                    {
                                        rxDateValue = br.ReadLittleEndianUInt32();
                                    }
                                    else
                                    {
                                        rxDateValue = br.ReadUInt32();
                                    }
                                    messageLengthReceive += 4;
                                    req.ValueUInt32 = rxDateValue;
                                    break;
                                case IsaVariableIXLSimpleType.IsaLint:
                                    if (System.BitConverter.IsLittleEndian)
                                    {
                                        rxLintValue = br.ReadLittleEndianInt64();
                                    }
                                    else
                                    {
                                        rxLintValue = br.ReadInt64();
                                    }
                                    messageLengthReceive += 8;
                                    req.ValueInt64 = rxLintValue;
                                    break;
                                case IsaVariableIXLSimpleType.IsaUlint:
                                    if (System.BitConverter.IsLittleEndian)
                                    {
                                        rxUlintValue = br.ReadLittleEndianUInt64();
                                    }
                                    else
                                    {
                                        rxUlintValue = br.ReadUInt64();
                                    }
                                    messageLengthReceive += 8;
                                    req.ValueUInt64 = rxUlintValue;
                                    break;
                                case IsaVariableIXLSimpleType.IsaString:
                                    // A string value is a max-size byte, a length byte, the
                                    // characters and one trailing byte, so a length of 5 adds 2 +
                                    // 5 + 1 = 8 to the tally. The max size is read only to advance
                                    // the reader.
                                    rxStringMaxSize = br.ReadByte();
                                    rxStringSize = br.ReadByte();
                                    messageLengthReceive += 2;
                                    char[] charArray = new char[rxStringSize];
                                    // ReadChars can return fewer characters than requested at the
                                    // end of the stream, and the tally uses the returned length.
                                    charArray = br.ReadChars(rxStringSize);
                                    br.ReadByte();
                                    messageLengthReceive += (uint)(charArray.Length + 1);
                                    string s = new string(charArray);
                                    req.ValueString = s;
                                    break;
                                // An unknown type reads no value bytes and leaves the request's
                                // values unchanged, while its quality stays GOOD.
                                default:
                                    break;
                            }
                        }
                        // Read the integrity flag
                        integrityFlag	= br.ReadByte();
                        messageLengthReceive += 1;

                        OpcForm.OPCLog.Debug("Read Request: RX OVER, unlocked cache, size = " + messageLengthReceive);


                        // Check message length
                        if (messageLengthReceive != messageLength)
                        {
                            // The tally must equal the announced length exactly; for example, one
                            // Dint and one Bool give BITSIZE + 2 + 13 + 10 + 1 = BITSIZE + 26. On
                            // a mismatch the values already stored stay in the requests, but all
                            // of them are marked BAD_COMM_FAILURE.
                            etcpStatus	= EtcpError.Etcp_Err_RxBadAnswerSize;
                            OpcForm.OPCLog.Error("ReadRequest : Message length mismatch, TX=" + messageLength + ", RX=" + messageLengthReceive);
                            foreach (ReadWriteRequest req in theCacheList)
                            {
                                req.Quality = Softing.OPCToolbox.EnumQuality.BAD_COMM_FAILURE;
                            }
                            return false;
                        }

                        // Only a fully decoded reply whose length matches the announced length
                        // reaches this point.
                        result = true;
				    }
				    else
				    {
					    // A failed send leaves result false and every quality as it was; only the
					    // status reports the timeout.
					    etcpStatus = EtcpError.Etcp_Err_TimeOut;
                        OpcForm.OPCLog.Error("Unable to send Message to Device");
				    }
                }
                catch (System.IO.IOException ioEx)
                {
                    // I/O errors are reported as timeouts. Every variable is marked
                    // BAD_COMM_FAILURE, and the log records the count and the first and last VA in
                    // enumeration order before the exception is rethrown.
                    etcpStatus	= EtcpError.Etcp_Err_TimeOut;
                    int i_count2=0;
                    UInt32 firstVA=0, lastVA=0;
                    foreach (ReadWriteRequest req in theCacheList)
                    {
                        req.Quality = Softing.OPCToolbox.EnumQuality.BAD_COMM_FAILURE;
                        if (i_count2 == 0)
                        {
                            firstVA = req.VA;
                        }
                        lastVA = req.VA;
                        i_count2++;
                    }
                    OpcForm.OPCLog.Error("ReadRequest : IOException:" + ioEx.GetHashCode()
                        + ", Var count:" + i_count2
                        + ", First VA:" + firstVA + ", Last VA:" + lastVA);
                    throw;
                }
                catch (System.Exception e)
                {
                    // Any other exception gets the same marking and logging under a
                    // system-exception status and is then rethrown.
                    etcpStatus	= EtcpError.Etcp_Err_SystemException;
                    int i_count=0;
                    UInt32 firstVA=0, lastVA=0;
				    foreach(ReadWriteRequest req in theCacheList)
				    {
                        req.Quality = Softing.OPCToolbox.EnumQuality.BAD_COMM_FAILURE;
                        if (i_count == 0)
                        {
                            firstVA = req.VA;
                        }
                        lastVA = req.VA;
                        i_count++;
                    }
                    OpcForm.OPCLog.Error("ReadRequest : Exception:" + e.GetHashCode()
                        + ", Var count:" + i_count 
                        + ", First VA:" + firstVA + ", Last VA:" + lastVA);
                    throw;
                }
            }
            finally
            {
                // Runs on every exit, including the early returns and the rethrows, so the reply
                // reader is closed whenever br holds one.
                if (br != null)
                {
                    br.Close();
                    br = null;
                }
            }
            // Reached only when no return or rethrow happened earlier, that is after a fully
            // checked reply or after a failed send.
            OpcForm.OPCLog.Debug("Read Request End");
			return result;
		}
	}
}
