/*
 * Gives read-only access to a router's switches-active byte. AsyncRead asks the router's
 * translator for it on the router's port, passing the caller's token and callback inside an
 * UpdateToken. ReadCallback restores the caller's user token and, on success, wraps the byte into
 * KindredData with the device timestamp; on failure it clears the error header. It then passes the
 * result to ReadHandled together with the caller's callback.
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
    /// Derives from BasicReadableValue, so this type has reads only, with no parse, validate or
    /// write path.
    /// </summary>
    internal class DpiSwitchesActive : BasicReadableValue<byte>, IDpiSwitchesActive
    {
        private DpiRouter m_owner;
        public IDpiRouter Owner
        {
            get{ return this.m_owner; }
        }
        public DpiSwitchesActive(DpiRouter owner)
            : base(owner)
        {
            this.m_owner = owner;
        }

        /// <summary>
        /// The display text is the byte as a decimal number.
        /// </summary>
        protected override KindredData<byte> GetFullData(byte data, DateTime timeStamp)
        {
            return new KindredData<byte>(timeStamp, data, data.ToString());
        }

        protected override void AsyncRead(MessagePriority priority, object userToken, Response<KindredData<byte>> callback)
        {
            m_owner.Translator.ReadSwitchesActive(
                m_owner.Port.Number, m_owner.IsVirtualDevice, new UpdateToken<byte>(userToken, callback), priority, ReadCallback);
        }

        /// <summary>
        /// The UpdateToken cast relies on the request having come from AsyncRead, which is the only
        /// place this callback is registered.
        /// </summary>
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
    }
}
