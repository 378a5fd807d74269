/*
 * Keeps a router's DHCP enable flag, a single byte, readable and writable through the router's
 * translator. Reads and writes carry the caller's token and callback inside an UpdateToken. The
 * callbacks unwrap that token, wrap the byte into KindredData with the device timestamp, and hand
 * the result to the base class. When a write finishes and its response carries a value, that value
 * is passed to the router's SyncDHCP.
 */
using System;
using BRIROTO.Cip.Basic;
using BRIROTO.DataModel;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel.Storage;
using ElnoVan;
using BRIROTO.DataModel.Managers;
using BRIROTO.DataModel.UseComm;
using BRIROTO.GUI.Utilities.Editors;
using BRIROTO.GUI.Utilities.Controls;
using BRIROTO.GUI.Utilities;
using BRIROTO.GUI.Utilities.Browser.Configure;
using BRIROTO.StdDrive.DPI.BasicParameters;
using BRIROTO.StdDrive.DPI.Defaults;
using BRIROTO.StdDrive.DPI.Parameters;
using BRIROTO.StdDrive.DPI.Parameters.Browser;
using BRIROTO.StdDrive.DPI.Parameters.Editors;
using BRIROTO.Comm.Message;
using BRIROTO.DataModel.AddIns;
using BRIROTO.StdDrive.DPI.Storage;

namespace BRIROTO.StdDrive.DPI.Router
{
    /// <summary>
    /// The value is a raw byte, and Validate passes any value from 0 to 255 through unchanged.
    /// </summary>
    internal class DpiDHCPEnable : BasicReadWrite<byte>, IDpiDHCPEnable
    {
        private DpiRouter m_owner;
        public IDpiRouter Owner
        {
            get{ return this.m_owner; }
        }
        public DpiDHCPEnable(DpiRouter owner)
            : base(owner)
        {
            this.m_owner = owner;
        }

        public override ResultInfo TryParse(string strData, out KindredData<byte> data)
        {
            data = new KindredData<byte>(0, strData);
            return ResultInfo.GetSuccessResult();
        }

        public override ValidateResponse<byte> Validate(byte data)
        {
            return new ValidateResponse<byte>(data);
        }

        /// <summary>
        /// Sends the byte to the translator for this router's port and virtual-device flag;
        /// WriteCallback receives the result.
        /// </summary>
        protected override void AsyncWrite(byte data, MessagePriority priority, object userToken,
            Response<KindredData<byte>> callback)
        {
            m_owner.Translator.WriteDHCPEnable(
                m_owner.Port.Number, m_owner.IsVirtualDevice, data, new UpdateToken<byte>(userToken, callback), priority, WriteCallback);
        }

        /// <summary>
        /// Swaps the UpdateToken back for the caller's own token, so the caller gets back exactly
        /// what it passed in.
        /// </summary>
        private void WriteCallback(BRIROTO.BasicObjects.ResponseMessage<byte> response)
        {
            UpdateToken<byte> updateToken = (UpdateToken<byte>)response.UserToken;

            ResponseMessage<KindredData<byte>> response2 =
                new ResponseMessage<KindredData<byte>>(response);
            response2.UserToken = updateToken.UserToken;

            // Only a success fills ResponseData; a failure leaves it empty and clears the error
            // header.
            if (response.ResultInfo.IsSuccess)
                response2.ResponseData = GetFullData(response.ResponseData, response.ReceiveTimeStamp);
            else
                response2.ResultInfo.ErrorMessage.Header = string.Empty;

            base.WriteHandled(response2, updateToken.Callback);
        }

        /// <summary>
        /// WriteCallback fills ResponseData only on success, so the non-null check keeps failed
        /// writes away from SyncDHCP; the base handler always runs afterwards.
        /// </summary>
        protected override void OnWriteDone(ResponseMessage<KindredData<byte>> writeResponse,
            Response<KindredData<byte>> callback, DataChangingInfo readData)
        {
            if ( writeResponse.ResponseData != null )
                this.m_owner.SyncDHCP(writeResponse.ResponseData.Value_Data);

            base.OnWriteDone(writeResponse, callback, readData);
        }

        /// <summary>
        /// The display text is the decimal number, so a value of 1 becomes "1".
        /// </summary>
        protected override KindredData<byte> GetFullData(byte data, DateTime timeStamp)
        {
            return new KindredData<byte>(timeStamp, data, data.ToString());
        }

        /// <summary>
        /// The read result comes back through ReadCallback, which ends in ReadHandled rather than
        /// WriteHandled.
        /// </summary>
        protected override void AsyncRead(MessagePriority priority, object userToken, Response<KindredData<byte>> callback)
        {
            m_owner.Translator.ReadDHCPEnable(
                m_owner.Port.Number, m_owner.IsVirtualDevice, new UpdateToken<byte>(userToken, callback), priority, ReadCallback);
        }

        private void ReadCallback(BRIROTO.BasicObjects.ResponseMessage<byte> response)
        {
            UpdateToken<byte> updateToken = (UpdateToken<byte>)response.UserToken;

            ResponseMessage<KindredData<byte>> response2 =
                new ResponseMessage<KindredData<byte>>(response);
            response2.UserToken = updateToken.UserToken;

            if (response.ResultInfo.IsSuccess)
                response2.ResponseData = GetFullData(response.ResponseData, response.ReceiveTimeStamp);
            else
                response2.ResultInfo.ErrorMessage.Header = string.Empty;

            base.ReadHandled(response2, updateToken.Callback);
        }

        public object SaveValueAsConfigData(KindredData data)
        {
            return null;
        }
    }
}
