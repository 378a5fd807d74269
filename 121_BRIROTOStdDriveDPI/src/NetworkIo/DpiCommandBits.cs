using System;
using System.Diagnostics;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.StdDrive.DPI.Node;
using BRIROTO.StdDrive.DPI.BasicParameters;

namespace BRIROTO.StdDrive.DPI.NetworkIo
{
    /// <summary>
    /// handles DPI Network Io Command Bits, provides as interfaces for <see cref="IDpiCommandBits"/>
    /// </summary>
    internal class DpiCommandBits : IDpiCommandBits
    {
        private DpiNetworkIo m_owner;
        /// <summary>
        /// This stays null until Initialize runs, so every write path needs Initialize first.
        /// </summary>
        private DpiCommandReferenceValue m_cmdRef;

         #region IDpiCommandBits Members

        /// <summary>
        /// the owner of this child <see cref="IWritableValue"/>
        /// </summary>
        public IDpiNetworkIo Owner
        {
            [DebuggerStepThrough]
            get { return m_owner; }
        }

        /// <summary>
        /// initilize a new instance of <see cref="DpiCommandBits"/>
        /// </summary>
        /// <param name="owner"></param>
        public DpiCommandBits(DpiNetworkIo owner)
        {
            m_owner = owner;
            // m_owner must be assigned before this call, because GetFullData reads m_owner.IsSI.
            // This call also means LastWritten is never null, starting as 0 with
            // DateTime.MinValue.
            this.UpdateLastWritten( 0, DateTime.MinValue );
        }

        /// <summary>
        /// gets a value which indicates wether a parameter can be writable or not
        /// </summary>
        /// <returns></returns>
        public CanWorkResult CanWrite()
        {
            return Owner.CanWrite();
        }

        internal void Initialize()
        {
            // The node's CommandReference must be a DpiCommandReferenceValue, otherwise this cast
            // throws InvalidCastException.
            m_cmdRef = (DpiCommandReferenceValue)m_owner.Node.CommandReference;
        }

        /// <summary>
        /// write the value to the device asynchronously 
        /// </summary>
        /// <param name="data">the data to send</param>
        /// <param name="priority">the priority of the write request</param>
        /// <param name="userToken">a user supplied object which will be returned with the callback</param>
        /// <param name="callback">a callback which will be run when the write is completed</param>
        public void BeginWrite(uint data, MessagePriority priority, object userToken, Response<KindredData<uint>> callback)
        {
            // The reported value is built here from the caller's data and the request time, not
            // read back from the drive.
            KindredData<uint> fullData= GetFullData(data, DateTime.UtcNow);
            m_cmdRef.BeginWrite(new CommandReference(data,null),
                priority,
                new UpdateTokenData<uint>(userToken, fullData, callback),
                WriteHandler);
        }

        private void WriteHandler(ResponseMessage<KindredData<CommandReference>> response)
        {
            // This cast relies on BeginWrite passing an UpdateTokenData<uint> as the token.
            UpdateTokenData<uint> uttd = (UpdateTokenData<uint>)response.UserToken;
            // The result and receive time come from the drive; the value is the one prepared
            // before sending.
            ResponseMessage<KindredData<uint>> clientResponse = new ResponseMessage<KindredData<uint>>(uttd.UserToken, response.ResultInfo, uttd.Data, response.ReceiveTimeStamp);
            uttd.Callback.Invoke(clientResponse);
        }

        /// <summary>
        /// gets the last value written to the device
        /// </summary>
        public KindredData<uint> LastWritten {get; private set;}

        /// <summary>
        /// write the value to the device synchronously
        /// </summary>
        /// <param name="data">the data to send</param>
        /// <param name="priority">the priority of the write request</param>
        /// <returns>a <see cref="OnlineResponseMessage"/> which indicates the effect of the write attempt</returns>
        public ResponseMessage<KindredData<uint>> SynchronousWrite(uint data, MessagePriority priority)
        {
            KindredData<uint> fullData = GetFullData(data, DateTime.UtcNow);
            ResponseMessage response = m_cmdRef.SynchronousWrite(new CommandReference(data, null), priority);
            // There is no user token on the synchronous path, so null is returned in its place.
            ResponseMessage<KindredData<uint>> clientResponse = new ResponseMessage<KindredData<uint>>(null, response.ResultInfo, fullData, response.ReceiveTimeStamp);
            return clientResponse;
        }

        /// <summary>
        /// given a string containing bit(s) representing 1('1') or 0('0'), attempts to parse the 
        /// string into value of type <see cref="UInt32"/>
        /// </summary>
        /// <param name="strData">the string representing bits to be parsed</param>
        /// <param name="data">the output value</param>
        /// <returns>a <see cref="ResultInfo"/> indicating if parse operation was successful or not, 
        /// returns <see cref="ResultInfo.SuccessfulResultInfo"/> on success</returns>
        public ResultInfo TryParse(string strData, out KindredData<uint> data)
        {
            // SI nodes parse up to 32 bits, others up to 16, so the cast below cannot lose bits
            // that were parsed.
            TypeCode tryParseType = (m_owner.IsSI ? TypeCode.UInt32 : TypeCode.UInt16);
            ulong tempData;
            ResultInfo result = DpiBitArray.TryParseBitString(strData, tryParseType, out tempData);
            // data is assigned even when parsing fails, so check result before using it.
            data = GetFullData((uint)tempData,DateTime.UtcNow);
            return result;
        }

        /// <summary>
        /// validate the value <paramref name="data"/> against any acceptable range or pattern for attempted write.
        /// </summary>
        /// <param name="data">the value to validate.</param>
        /// <returns>a <see cref="ValidateResponse"/> which contains the original data and indicates wether data is acceptable or not.</returns>
        public ValidateResponse<uint> Validate(uint data)
        {
            return new ValidateResponse<uint>(data);
        }

        /// <summary>
        /// write the last value written to the device asynchronously
        /// </summary>
        /// <param name="priority">the priority of the write request</param>
        /// <param name="userToken">a user supplied object which will be returned with the callback</param>
        /// <param name="callback">a callback which will be run when the write is completed</param>
        public void BeginWriteLastWritten(MessagePriority priority, object userToken, Response callback)
        {
            m_cmdRef.BeginWriteLastWritten(priority, new ElnoVan.ValuePair<object, Response>(userToken, callback), WriteLastWrittenHandler);
        }

        private void WriteLastWrittenHandler(ResponseMessage response)
        {
            // Unlike BeginWrite, the value and timestamp here are taken from the drive's response.
            ResponseMessage<KindredData<CommandReference>> cmdRefResponse = (ResponseMessage<KindredData<CommandReference>>)response;
            // This cast relies on BeginWriteLastWritten passing a ValuePair of user token and
            // callback.
            ElnoVan.ValuePair<object, Response> uData = (ElnoVan.ValuePair<object, Response>)response.UserToken;
            KindredData<uint> data = GetFullData(cmdRefResponse.ResponseData.Value_Data.Command.Value, cmdRefResponse.ReceiveTimeStamp);
            uData.Value2.Invoke(new ResponseMessage<KindredData<uint>>(uData.Value1, cmdRefResponse.ResultInfo, data, cmdRefResponse.ReceiveTimeStamp));
        }

        /// <summary>
        /// gets a value representing the source of event that has occured and subcribers are awaiting.
        /// see <see cref="IEventSource"/>.
        /// </summary>
        public IEventSource EventSource
        {
            [DebuggerStepThrough]
            get { return m_owner.Owner.Node; }
        }
        #endregion

        
        internal void UpdateLastWritten(uint command, DateTime timestamp)
        {
            LastWritten = GetFullData(command, timestamp);
        }

        private KindredData<uint> GetFullData(uint command, DateTime timestamp)
        {
            // On non-SI nodes only the bit-string text is cut to 16 bits; the numeric forms keep
            // the full value. For example, 0x00010005 shows the bits of 5 but keeps 65541 as its
            // number.
            return new KindredData<uint>(timestamp, command, 
                (m_owner.IsSI ?  ElnoVan.Math2.ToBitString(command) : ElnoVan.Math2.ToBitString((ushort)command)),
                command, command);
        }
    }
}
