using System;
using System.IO;
using System.Collections;
using System.Net.Sockets;
using System.Text;

namespace ZalveLia.OPC.DA
{

    /// <summary>
    /// Write request for a list of variables of a target.
    /// </summary>
    internal class CipWriteRequest
    {
        #region Local Constants
        /// <summary>
        /// Command code placed in the outgoing request header by the constructor.
        /// </summary>
        private const Byte INL_ISXL_WRITE_QUE = 2;
        /// <summary>
        /// Answer command code expected after a write; any other code except GENERIC_MSG_PROC_ANS
        /// makes SendRequest report a communication failure.
        /// </summary>
        private const Byte NORMAL_WRITE_ANS = 130;
        /// <summary>
        /// Answer command code for an error reply; its body is decoded as a CipGenericAnswerBody
        /// and every item is marked as a device failure.
        /// </summary>
        private const byte GENERIC_MSG_PROC_ANS = 194;
        #endregion

        #region Local Fields
        /// <summary>
        /// Header of the outgoing request; its MessageLength is recomputed on every SendRequest
        /// before the header is written.
        /// </summary>
        private CipCommonHeader txHeader;
        /// <summary>
        /// Receives the answer header; only its CommandCode is used to choose how the rest of the
        /// answer is handled.
        /// </summary>
        private CipCommonHeader rxHeader;
        /// <summary>
        /// Body of a normal write answer, created once and refilled by each SendRequest.
        /// </summary>
        private CipGenericAnswerBody rxBody;
        /// <summary>
        /// Set to 0xAA just before it is written as the last byte of the request.
        /// </summary>
        private Byte integrityFlag;
        /// <summary>
        /// Entry count written right after the header; it comes from the request list count cast to
        /// 16 bits.
        /// </summary>
        private UInt16 numberOfVariable;
        /// <summary>
        /// Per-type copies of the value currently being written; each one is overwritten by the
        /// next item of the same type.
        /// </summary>
        private Boolean txBoolValue;
        private sbyte txSintValue;
        private Byte txUsintValue;
        private Int16 txIntValue;
        private UInt16 txUintValue;
        private Int32 txDintValue;
        private UInt32 txUdintValue;
        private UInt32 txTimeValue;
        private UInt32 txDateValue;
        private float txRealValue;
        private double txDoubleValue;
        private Int64 txLintValue;
        private UInt64 txUlintValue;
        /// <summary>
        /// Also used while sizing, where it holds the string of the most recently sized string
        /// item.
        /// </summary>
        private String txStringValue;
        /// <summary>
        /// Writer over txMemStream; both are created once in the constructor and rewound, not
        /// recreated, for each request.
        /// </summary>
        private BinaryWriter bw;
        private MemoryStream txMemStream;
        /// <summary>
        /// Error number copied from an error or failed answer; reset to zero at the start of each
        /// request.
        /// </summary>
        private UInt32 errNo;
        /// <summary>
        /// Return check copied from an error or failed answer; reset to ISA_RC_SUCCESSFUL at the
        /// start of each request.
        /// </summary>
        private IsaReturnedCheck retCheck;
        /// <summary>
        /// Outcome of the last SendRequest, also set on the exception paths before the exception is
        /// rethrown.
        /// </summary>
        private EtcpError etcpStatus;
        private UInt16 m_notificationID;
        #endregion

        #region Construction/Destruction
        /// <summary>
        /// Constructor.
        /// </summary>
        public CipWriteRequest(UInt16 notificationID)
            : base()
        {
            // The header carries the write command code; its length starts at zero and is filled
            // in by SendRequest.
            txHeader = new CipCommonHeader(INL_ISXL_WRITE_QUE, 0, notificationID);
            // Command code zero is only a starting value; ReadHeaderFromNet overwrites it with the
            // code of each answer.
            rxHeader = new CipCommonHeader(0, 0, notificationID);
            rxBody = new CipGenericAnswerBody();

            // Status starts as success so the properties read sensibly before any request is sent.
            errNo = 0;
            retCheck = IsaReturnedCheck.ISA_RC_SUCCESSFUL;
            etcpStatus = EtcpError.Etcp_Err_OK;

            // create memory stream for transmitting
            txMemStream = new MemoryStream();
            // create binary writer on stream
            bw = new BinaryWriter(txMemStream, System.Text.Encoding.Default);
            // Kept for the SendIXLMessage call in SendRequest.
            m_notificationID = notificationID;
        }
        /// <summary>
        /// Releases the transmit stream and its writer.
        /// </summary>
        public void Dispose()
        {
            // Each member is closed once and then set to null, so a second Dispose does nothing;
            // SendRequest uses both, so it has to run before Dispose.
            if (txMemStream != null)
            {
                txMemStream.Close();
                txMemStream = null;
            }

            if (bw != null)
            {
                bw.Close();
                bw = null;
            }
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Error number returned by the target
        /// </summary>
        public UInt32 ErrNo { get { return errNo; } }
        /// <summary>
        /// Returned check of the target
        /// </summary>
        public IsaReturnedCheck RetCheck { get { return retCheck; } }
        /// <summary>
        /// Status of the last request
        /// </summary>
        public EtcpError EtcpStatus { get { return etcpStatus; } }
        #endregion

        #region SendRequest
        /// <summary>
        /// Builds a write request for all items of the list, sends it and reads back the answer.
        /// The resulting quality is assigned to the items.
        /// </summary>
        /// <param name="theNetStream">NetWork stream</param>
        /// <param name="br">Binary reader</param>
        /// <param name="theRequestList">Write request list</param>
        /// <param name="targetLockable">TRUE to mark the virtual addresses as lockable</param>
        /// <returns>TRUE if function success</returns>
        public bool SendRequest(NetworkStream theNetStream, BinaryReader br, Hashtable theRequestList, Boolean targetLockable)
        {
            // Holds the send result first and then the verdict on the answer.
            Boolean bAnswer = true;
            // Becomes true when any item's Value does not match its declared type; checked only
            // once, after every item has been processed.
            Boolean checkDataTypes = false;
            Softing.OPCToolbox.EnumQuality quality = Softing.OPCToolbox.EnumQuality.OPC_QUALITY_GOOD;
            // Address of the item being written, possibly with its top bit set for lockable
            // targets.
            uint VA = 0x00000000;

            // The same Values collection is enumerated for sizing, writing and quality assignment,
            // so the list must not change during the call.
            ICollection values = theRequestList.Values;
            numberOfVariable = (UInt16)values.Count;
            // Worked example: one IsaInt item gives 8 + 2 + 1 = 11 for the fixed part, plus 4 + 1
            // + 4 = 9 for its entry and 2 for the value, so 22.
            UInt32 messageLength = 8;	// CipCommonHeader
            messageLength += 2;		// CipWriteRequest.NumberOfVariable 
            messageLength++;		// CipWriteRequest.IntegrityFlag
            IsaVariableIXLSimpleType tmpType = 0;

            // count up the lentgh of the message
            foreach (ReadWriteRequest item in values)
            {
                // Nine bytes per item, matching the address, type byte and element count written
                // in the second loop.
                messageLength += 4;	// the VA Virtual Address
                messageLength++;		// the Type of the data value
                messageLength += 4;	// the length of the data value

                // the data value is added
                tmpType = item.Type;
                // The sizes here must match what the write loop emits for each type, or the header
                // length disagrees with the bytes sent; a type not listed adds nothing.
                switch (tmpType)
                {
                    case IsaVariableIXLSimpleType.IsaBool:	// boolean number [1byte]
                    case IsaVariableIXLSimpleType.IsaSint:	// signed integer number [1byte]
                    case IsaVariableIXLSimpleType.IsaUsint:	// unsigned integer number [1byte]
                        messageLength++;
                        break;
                    case IsaVariableIXLSimpleType.IsaInt:	// integer number [2byte]
                    case IsaVariableIXLSimpleType.IsaUint:	// unsigned integer number [2byte]
                        messageLength += 2;
                        break;
                    case IsaVariableIXLSimpleType.IsaDint:	// long integer number [4byte]
                    case IsaVariableIXLSimpleType.IsaTime:	// time record [4byte]
                    case IsaVariableIXLSimpleType.IsaReal:	// real number [4byte]
                    case IsaVariableIXLSimpleType.IsaUdint:	// unsigned long integer number [4byte]
                    case IsaVariableIXLSimpleType.IsaDate:	// date record [4byte]
                        messageLength += 4;
                        break;
                    case IsaVariableIXLSimpleType.IsaLint:	// quad integer number [8byte]
                    case IsaVariableIXLSimpleType.IsaUlint:	// unsigned quad integer number [8byte]
                    case IsaVariableIXLSimpleType.IsaLreal:	// long real number [8byte]
                        messageLength += 8;
                        break;
                    case IsaVariableIXLSimpleType.IsaString:	// ASCII characters
                        txStringValue = item.ValueString;
                        // Two length bytes plus the trailing zero written in the IsaString case
                        // below, so "ABC" adds 6 bytes.
                        messageLength += (uint)(txStringValue.Length + 3);
                        break;
                }
            }

            // prepare the header for the Tx message
            txHeader.MessageLength = messageLength;

            // reset the state
            errNo = 0;
            // Cleared so ErrNo, RetCheck and EtcpStatus reflect only this call.
            retCheck = IsaReturnedCheck.ISA_RC_SUCCESSFUL;
            etcpStatus = EtcpError.Etcp_Err_OK;

            try
            {
                // reset the Tx stream
                txMemStream.SetLength(0x00);
                // Truncating and rewinding discards the previous request, so the buffer holds only
                // this message.
                txMemStream.Position = 0x00;

                // build up write request message
                txHeader.BuildHeaderForNet(bw);
                // The variable count follows the header directly.
                if (BitConverter.IsLittleEndian)
                    bw.WriteLittleEndianUInt16(this.numberOfVariable);
                else
                    bw.Write(this.numberOfVariable);

                // write all variables
                foreach (ReadWriteRequest item in values)
                {
                    // the VA
                    VA = item.VA;
                    // For a lockable target the top address bit is set, so VA 0x00001234 is sent
                    // as 0x80001234; the width stays four bytes, so the computed length is
                    // unaffected.
                    if (targetLockable)
                    {
                        VA = (VA | 0x80000000);
                    }
                    // The address goes out in little-endian order on a little-endian host through
                    // the extension writer.
                    if (BitConverter.IsLittleEndian)
                        bw.WriteLittleEndianUInt32(VA);
                    else
                        bw.Write(VA);

                    // the data type
                    bw.Write((byte)item.Type);
                    // only one item is written
                    if (BitConverter.IsLittleEndian)
                        bw.WriteLittleEndianUInt32(1);
                    else
                        bw.Write(1);

                    // the value to be written
                    switch (item.Type)
                    {
                        // Each case writes the value only when Value holds the exact CLR type for
                        // the declared Isa type; a mismatch writes nothing for that item and flags
                        // the whole request.
                        case IsaVariableIXLSimpleType.IsaBool:
                            // The is test checks the boxed runtime type, so an Int32 holding 1 for
                            // an IsaBool item is rejected rather than converted.
                            if (item.Value is Boolean)
                            {
                                txBoolValue = item.ValueBool;
                                // BinaryWriter writes a bool as one byte, matching the single byte
                                // counted while sizing.
                                bw.Write(txBoolValue);
                            }
                            else
                                checkDataTypes = true;
                            break;
                        case IsaVariableIXLSimpleType.IsaSint:
                            // IsaSint accepts only a boxed sbyte; a Byte fails here even though
                            // IsaUsint would take it.
                            if (item.Value is sbyte)
                            {
                                txSintValue = item.ValueSbyte;
                                bw.Write(txSintValue);
                            }
                            else
                                checkDataTypes = true;
                            break;
                        // IsaDint needs an Int32 and is sent as four bytes.
                        case IsaVariableIXLSimpleType.IsaDint:
                            if (item.Value is Int32)
                            {
                                txDintValue = item.ValueInt32;
                                if (BitConverter.IsLittleEndian)
                                    bw.WriteLittleEndianInt32(txDintValue);
                                else
                                    bw.Write(txDintValue);
                            }
                            else
                                checkDataTypes = true;
                            break;
                        // IsaTime, IsaUdint and IsaDate all require a UInt32 value and are sent as
                        // four bytes.
                        case IsaVariableIXLSimpleType.IsaTime:
                            if (item.Value is UInt32)
                            {
                                txTimeValue = item.ValueUInt32;
                                if (BitConverter.IsLittleEndian)
                                    bw.WriteLittleEndianUInt32(txTimeValue);
                                else
                                    bw.Write(txTimeValue);
                            }
                            else
                                checkDataTypes = true;
                            break;
                        // IsaReal takes only a Single; a Double fails this check even though
                        // IsaLreal accepts it.
                        case IsaVariableIXLSimpleType.IsaReal:
                            if (item.Value is Single)
                            {
                                txRealValue = item.ValueFloat;
                                if (BitConverter.IsLittleEndian)
                                    bw.WriteLittleEndianFloat(txRealValue);
                                else
                                    bw.Write(txRealValue);
                            }
                            else
                                checkDataTypes = true;
                            break;
                        // IsaLreal needs a Double, written as eight bytes.
                        case IsaVariableIXLSimpleType.IsaLreal:
                            if (item.Value is Double)
                            {
                                txDoubleValue = item.ValueDouble;
                                if (BitConverter.IsLittleEndian)
                                    bw.WriteLittleEndianDouble(txDoubleValue);
                                else
                                    bw.Write(txDoubleValue);
                            }
                            else
                                checkDataTypes = true;
                            break;
                        // IsaUsint needs a Byte, while IsaSint needs an sbyte.
                        case IsaVariableIXLSimpleType.IsaUsint:
                            if (item.Value is Byte)
                            {
                                txUsintValue = item.ValueByte;
                                bw.Write(txUsintValue);
                            }
                            else
                                checkDataTypes = true;
                            break;
                        // IsaInt needs an Int16 and IsaUint a UInt16, each written as two bytes.
                        case IsaVariableIXLSimpleType.IsaInt:
                            if (item.Value is Int16)
                            {
                                txIntValue = item.ValueInt16;
                                if (BitConverter.IsLittleEndian)
                                    bw.WriteLittleEndianInt16(txIntValue);
                                else
                                    bw.Write(txIntValue);
                            }
                            else
                                checkDataTypes = true;
                            break;
                        case IsaVariableIXLSimpleType.IsaUint:
                            if (item.Value is UInt16)
                            {
                                txUintValue = item.ValueUInt16;
                                if (BitConverter.IsLittleEndian)
                                    bw.WriteLittleEndianUInt16(txUintValue);
                                else
                                    bw.Write(txUintValue);
                            }
                            else
                                checkDataTypes = true;
                            break;
                        case IsaVariableIXLSimpleType.IsaUdint:
                            if (item.Value is UInt32)
                            {
                                txUdintValue = item.ValueUInt32;
                                if (BitConverter.IsLittleEndian)
                                    bw.WriteLittleEndianUInt32(txUdintValue);
                                else
                                    bw.Write(txUdintValue);
                            }
                            else
                                checkDataTypes = true;
                            break;
                        // IsaLint and IsaUlint need Int64 and UInt64 respectively, each written as
                        // eight bytes.
                        case IsaVariableIXLSimpleType.IsaLint:
                            if (item.Value is Int64)
                            {
                                txLintValue = item.ValueInt64;
                                if (BitConverter.IsLittleEndian)
                                    bw.WriteLittleEndianInt64(txLintValue);
                                else
                                    bw.Write(txLintValue);
                            }
                            else
                                checkDataTypes = true;
                            break;
                        case IsaVariableIXLSimpleType.IsaUlint:
                            if (item.Value is UInt64)
                            {
                                txUlintValue = item.ValueUInt64;
                                if (BitConverter.IsLittleEndian)
                                    bw.WriteLittleEndianUInt64(txUlintValue);
                                else
                                    bw.Write(txUlintValue);
                            }
                            else
                                checkDataTypes = true;
                            break;
                        case IsaVariableIXLSimpleType.IsaDate:
                            if (item.Value is UInt32)
                            {
                                txDateValue = item.ValueUInt32;
                                if (BitConverter.IsLittleEndian)
                                    bw.WriteLittleEndianUInt32(txDateValue);
                                else
                                    bw.Write(txDateValue);
                            }
                            else
                                checkDataTypes = true;
                            break;
                        // String layout: two bytes each holding the character count, then the
                        // characters, then a zero byte, which gives the Length + 3 counted while
                        // sizing.
                        case IsaVariableIXLSimpleType.IsaString:
                            if (item.Value is String)
                            {
                                txStringValue = item.ValueString;
                                // The characters are encoded by bw's encoding, Encoding.Default,
                                // chosen in the constructor.
                                char[] txChar = txStringValue.ToCharArray();
                                // max string length + 2 bytes
                                bw.Write((byte)txStringValue.Length);
                                bw.Write((byte)txStringValue.Length);
                                bw.Write(txChar);
                                bw.Write((byte)0x00);
                            }
                            else
                                checkDataTypes = true;
                            break;
                    }
                } // foreach item in values

                // if any type check failed
                if (checkDataTypes)
                {
                    // return fail for any items
                    foreach (ReadWriteRequest item in values)
                    {
                        // Every item gets CONFIG_ERROR, not only the mismatched ones, because the
                        // request is never sent.
                        OpcForm.OPCLog.Debug("WRITE error BAD DATA TYPE for item VA:" + item.VA);
                        item.Quality = Softing.OPCToolbox.EnumQuality.OPC_QUALITY_CONFIG_ERROR;
                    }
                    // Returns before the integrity flag is written and before any send; the
                    // partial message stays in txMemStream until the next call resets it.
                    etcpStatus = EtcpError.Etcp_Err_BadParameter;
                    return false;
                }

                // Closing byte after the last entry; it is the single byte counted after the
                // variable count when sizing.
                integrityFlag = 0xAA;
                bw.Write(integrityFlag);
                // send the message
                bAnswer = IDeviceConnect.SendIXLMessage(m_notificationID, txMemStream, out br);
                // From here quality is GOOD and the result true only when the answer code is
                // NORMAL_WRITE_ANS and its return check is ISA_RC_SUCCESSFUL.
                if (bAnswer == true)
                {
                    // the outgoing quality is good until proved other way
                    quality = Softing.OPCToolbox.EnumQuality.OPC_QUALITY_GOOD;
                    // wait and Read back the answer for object message
                    rxHeader.ReadHeaderFromNet(br);

                    // check for generic msg proc answer
                    if (rxHeader.CommandCode == GENERIC_MSG_PROC_ANS)
                    {
                        OpcForm.OPCLog.Error("WRITE returned an error");

                        // read in the error message
                        CipGenericAnswerBody txErrorMessage = new CipGenericAnswerBody();
                        // Error reply: its error number and return check are copied into ErrNo and
                        // RetCheck before every item is marked as a device failure.
                        txErrorMessage.ReadBodyFromNet(br);
                        errNo = txErrorMessage.ErrNo;
                        retCheck = txErrorMessage.Rc_Trc;
                        etcpStatus = EtcpError.Etcp_Err_RxGenericError;

                        quality = Softing.OPCToolbox.EnumQuality.OPC_QUALITY_DEVICE_FAILURE;
                        foreach (ReadWriteRequest item in values)
                            item.Quality = quality;
                        return false;
                    }

                    // check for specific answer
                    if (rxHeader.CommandCode != NORMAL_WRITE_ANS)
                    {
                        // Unexpected command code: quality becomes COMM_FAILURE and false will be
                        // returned, but the body is still read next.
                        etcpStatus = EtcpError.Etcp_Err_RxBadAnswerCode;
                        quality = Softing.OPCToolbox.EnumQuality.OPC_QUALITY_COMM_FAILURE;
                        bAnswer = false;
                    }
                    // Read whether or not the code matched; a failed return check then overrides
                    // the quality with DEVICE_FAILURE, so that case wins over a wrong command
                    // code.
                    rxBody.ReadBodyFromNet(br);
                    if (rxBody.Rc_Trc != IsaReturnedCheck.ISA_RC_SUCCESSFUL)
                    {
                        errNo = rxBody.ErrNo;
                        retCheck = rxBody.Rc_Trc;
                        etcpStatus = EtcpError.Etcp_Err_RxBadRetCheck;

                        quality = Softing.OPCToolbox.EnumQuality.OPC_QUALITY_DEVICE_FAILURE;
                        bAnswer = false;
                    }

                    // assign the outgoing quality to the items, so that it can be distributed in the callback
                    foreach (ReadWriteRequest item in values)
                        item.Quality = quality;

                    // All items now share one quality: GOOD, COMM_FAILURE or DEVICE_FAILURE.
                    return bAnswer;
                }
                else
                {
                    OpcForm.OPCLog.ErrorFormat("Unable to send message to device");
                    // Item qualities are not assigned on this path, so items keep whatever Quality
                    // they had; only EtcpStatus reports the failure.
                    etcpStatus = EtcpError.Etcp_Err_TimeOut;
                    quality = Softing.OPCToolbox.EnumQuality.OPC_QUALITY_DEVICE_FAILURE;
                    return false;
                }
            }
            catch (IOException ioe)
            {
                // I/O failures are reported as timeouts; every item is marked COMM_FAILURE before
                // the exception is rethrown to the caller.
                etcpStatus = EtcpError.Etcp_Err_TimeOut;
                OpcForm.OPCLog.Error("WriteRequest : Timeout IOException", ioe);
                foreach (ReadWriteRequest item in values)
                    item.Quality = Softing.OPCToolbox.EnumQuality.OPC_QUALITY_COMM_FAILURE;
                throw;
            }
            catch (Exception e)
            {
                // Any other exception is logged, items are marked COMM_FAILURE and the exception
                // is rethrown.
                etcpStatus = EtcpError.Etcp_Err_SystemException;
                OpcForm.OPCLog.Error("WriteRequest : Exception ", e);
                foreach (ReadWriteRequest item in values)
                    item.Quality = Softing.OPCToolbox.EnumQuality.OPC_QUALITY_COMM_FAILURE;
                throw;
            }
            finally
            {
                // Runs on every outcome, including the early return after a type mismatch, where
                // br is still the caller's reader and is closed as well.
                if (br != null)
                {
                    br.Close();
                    br = null;
                }
            }
        } // SendRequest
        #endregion 
    }
}
