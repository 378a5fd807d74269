/*
 * Exposes the drive's common status bits as a readable uint, taking them from a diagnostic item
 * rather than a network value of its own. Reads go through a diagnostic class that is fetched on
 * first use. AsyncRead wraps the caller's token and callback and starts a read of diagnostic item
 * 4. ReadCallback unwraps them, converts the parameter's integer to uint and hands the result to
 * ReadHandled. CanRead defers to the same item.
 */
using System;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.StdDrive.DPI.BasicParameters;
using BRIROTO.StdDrive.DPI.Diagnostics;
using ElnoVan;

namespace BRIROTO.StdDrive.DPI.NetworkIo
{
    internal class DpiCommonStatusBits :
        BasicReadableValue<uint>, IDpiCommonStatusBits
    {
        private DpiDiagnosticClass m_diagnostics;
        private readonly DpiNetworkIo m_owner;

        /// <summary>
        /// The first access fetches the diagnostic class from the connected module and caches it.
        /// The cast requires the concrete DpiDiagnosticClass type.
        /// </summary>
        private IDpiDiagnosticClass Diagnostics
        {
            get
            {
                if (m_diagnostics.IsNull())
                {
                    m_diagnostics = (DpiDiagnosticClass)Owner.Node.ConnectedModule.Data_GetValue<IDpiDiagnosticClass>();
                }
                return m_diagnostics;
            }
        }

        public IDpiNetworkIo Owner
        {
            get { return m_owner; }
        }

        public DpiCommonStatusBits(DpiNetworkIo owner)
            : base(owner)
        {
            m_owner = owner;
        }

        protected override KindredData<uint> GetFullData(uint data, DateTime timeStamp)
        {
            return new KindredData<uint>(timeStamp, data, data.ToString());
        }

        protected override void AsyncRead(MessagePriority priority, object userToken, Response<KindredData<uint>> callback)
        {
            // The caller's token and callback are packed into a pair, and the pair into an
            // UpdateToken. ReadCallback unpacks them in the reverse order.
            var dataPair = new ValuePair<object, Response<KindredData<uint>>>(userToken, callback);
            var updateToken = new UpdateToken<DpiDiagnosticOnlineFull>(dataPair, null);
            // CanRead uses the same item index, so the two must change together.
            Diagnostics.Items[4].InternalValue.BeginRead(priority, updateToken, ReadCallback);
        }

        public override CanWorkResult CanRead()
        {
            return Diagnostics.Items[4].InternalValue.CanRead();
        }

        private void ReadCallback(ResponseMessage<KindredData<DpiParameterData>> response)
        {
            var updateToken = (UpdateToken<DpiDiagnosticOnlineFull>)response.UserToken;
            var dataPair = (ValuePair<object, Response<KindredData<uint>>>)updateToken.UserToken;

            // The response is rebuilt from the diagnostic response. Its token is swapped back to
            // the caller's own, so the caller sees the token it passed in.
            var nResponse = new ResponseMessage<KindredData<uint>>(response);
            nResponse.UserToken = dataPair.Value1;
            nResponse.ReceiveTimeStamp = response.ReceiveTimeStamp;
            nResponse.ResultInfo = response.ResultInfo;
            if (response.ResultInfo.IsSuccess)
            {
                nResponse.ResponseData = new KindredData<uint>(response.ReceiveTimeStamp, (uint)response.ResponseData.Value_Integer,
                    ((uint)response.ResponseData.Value_Integer).ToString());
            }
            else
            {
                // On failure no data is set; only the error header is replaced before the response
                // is handed on.
                nResponse.ResultInfo.ErrorMessage.Header = @"Can't Read Common Status Bits";
            }

            ReadHandled(nResponse, dataPair.Value2);
        }

        public DataUsage DataUsage
        {
            get { return DataUsage.Event; }
        }

        public IReadableValue ReadSource
        {
            get { return this; }
        }
    }
}
