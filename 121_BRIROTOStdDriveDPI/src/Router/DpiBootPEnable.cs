/*
 * Keeps a router's BootP selection readable and writable through the router's translator, and ties
 * it to a parameter in the drive's parameter set. Initialize seeds LastRead from that parameter's
 * last read value. Reads and writes go to the translator, and their callbacks wrap the raw
 * BootPSelection into KindredData before passing it to the base class. After a successful write, a
 * BootPParameterSync pushes the new value into the parameter module; it is created lazily, and
 * only while the connection is wholly offline. Its ParameterUpdated callback feeds parameter-side
 * changes back into LastRead and the router's data-read event.
 */
using System;
using System.Collections.Generic;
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
    internal class DpiBootPEnable : BasicReadWrite<BootPSelection>, IDpiBootPEnable
    {
        /// <summary>
        /// Concrete router, used for translator calls, the port number, the virtual-device flag and
        /// FireDataRead.
        /// </summary>
        private DpiRouter m_owner;
        /// <summary>
        /// Parameter looked up by m_paramNum; it stays null when the parameter set has no such
        /// entry.
        /// </summary>
        private IDpiParameterInstance m_parameterItem;
        private UInt16 m_paramNum;
        /// <summary>
        /// Stays null until InitParamSync runs while wholly offline; once it is set, nothing here
        /// replaces it.
        /// </summary>
        private BootPParameterSync m_parameterSync;
        /// <summary>
        /// Mapping handed to BootPParameterSync when that object is created.
        /// </summary>
        private Dictionary<BootPSelection, int> _bootPSelections;

        public DpiBootPEnable(DpiRouter owner)
            : base(owner)
        {
            this.m_owner = owner;
        }

        /// <summary>
        /// Must run before ParametersInitialized, because InitParamSync relies on the m_paramNum
        /// and _bootPSelections stored here.
        /// </summary>
        public void Initialize(UInt16 parameter, Dictionary<BootPSelection, int> bootPSelections)
        {
            m_paramNum = parameter;
            _bootPSelections = bootPSelections;
            BootPSelection currentBootpEnableValue;
            // Initialize data based on last read value from the parameter set
            IDpiParameterClass parameterSet =
                Owner.Owner.Data_GetValue<IDpiParameterClass>();
            // TryGetValue leaves m_parameterItem null on a missing key, and the next check turns
            // that into an early return with LastRead untouched.
            parameterSet.Parameters.TryGetValue(m_paramNum, out m_parameterItem);
            if (m_parameterItem == null)
                return;

            // The stored integer is cast straight to the enum with no range check, so a last read
            // of 1 becomes the BootPSelection whose underlying value is 1.
            currentBootpEnableValue = (BootPSelection)(int)m_parameterItem.InternalValue.LastRead.Value_Integer;
            // Uses DateTime.MinValue as the timestamp, since the value comes from the stored
            // parameter set and not from a device response.
            LastRead = GetFullData(currentBootpEnableValue, DateTime.MinValue);
        }

        public void ParametersInitialized()
        {
            InitParamSync();
        }

        /// <summary>
        /// Creates the sync object at most once; when online, or once the sync exists, the call
        /// does nothing, so OnWriteDone may call it repeatedly.
        /// </summary>
        private void InitParamSync()
        {
            if (m_parameterSync.IsNull() && Owner.Connection.IsWhollyOffline())
            {
                // initialize parameter and data in offline mode only
                if (m_paramNum > 0)
                {
                    IDpiParameterClass parameterSet = Owner.Owner.Data_GetValue<IDpiParameterClass>();
                    parameterSet.Parameters.TryGetValue(m_paramNum, out m_parameterItem);
                }

                // ParameterUpdated is the route by which the sync reports parameter-side changes
                // back to this object.
                m_parameterSync = new BootPParameterSync(this, m_parameterItem, _bootPSelections, this.ParameterUpdated);
            }
        }

        public IDpiRouter Owner
        {
            get
            {
                return this.m_owner;
            }
        }

        /// <summary>
        /// Failed updates are dropped and LastRead is left unchanged; a successful one replaces
        /// LastRead and raises the router's data-read event with the response's result info.
        /// </summary>
        private void ParameterUpdated(ResponseMessage<BootPSelection> response)
        {
            if (!response.ResultInfo.IsSuccess)
                return;

            KindredData<BootPSelection> fulllData = GetFullData(response.ResponseData, response.ReceiveTimeStamp);
            LastRead = fulllData;
            m_owner.FireDataRead(new DataChangingDatum(fulllData, this, response.ResultInfo));
        }

        public override ResultInfo TryParse(string strData, out KindredData<BootPSelection> data)
        {
            data = new KindredData<BootPSelection>(BootPSelection.Disabled, strData);
            return ResultInfo.GetSuccessResult();
        }

        public override ValidateResponse<BootPSelection> Validate(BootPSelection data)
        {
            return new ValidateResponse<BootPSelection>(data);
        }

        /// <summary>
        /// The caller's token and callback are packed into an UpdateToken that travels with the
        /// request and is unpacked again in WriteCallback.
        /// </summary>
        protected override void AsyncWrite(BootPSelection data, MessagePriority priority, object userToken,
            Response<KindredData<BootPSelection>> callback)
        {
            m_owner.Translator.WriteBootPEnable(
                m_owner.Port.Number, m_owner.IsVirtualDevice, data, new UpdateToken<BootPSelection>(userToken, callback), priority, WriteCallback);
        }

        /// <summary>
        /// Rebuilds the response as KindredData, restores the caller's own user token, and hands
        /// the result to WriteHandled together with the caller's callback.
        /// </summary>
        private void WriteCallback(BRIROTO.BasicObjects.ResponseMessage<BootPSelection> response)
        {
            UpdateToken<BootPSelection> updateToken = (UpdateToken<BootPSelection>)response.UserToken;

            ResponseMessage<KindredData<BootPSelection>> response2 =
                new ResponseMessage<KindredData<BootPSelection>>(response);
            response2.UserToken = updateToken.UserToken;

            // On success the data carries the device's receive timestamp; on failure ResponseData
            // is left unset and the error header is cleared before the base class sees it.
            if (response.ResultInfo.IsSuccess)
                response2.ResponseData = GetFullData(response.ResponseData, response.ReceiveTimeStamp);
            else
                response2.ResultInfo.ErrorMessage.Header = string.Empty;

            base.WriteHandled(response2, updateToken.Callback);
        }

        /// <summary>
        /// Acts only on success: it first makes sure the sync exists, creating it here if the
        /// connection has gone wholly offline since, then mirrors the written value into the
        /// parameter module. The base handler runs afterwards in every case.
        /// </summary>
        protected override void OnWriteDone(ResponseMessage<KindredData<BootPSelection>> writeResponse,
            Response<KindredData<BootPSelection>> callback, DataChangingInfo readData)
        {
            if (writeResponse.ResultInfo.IsSuccess)
            {
                InitParamSync();
                // this will update the Parameter Module for consistency
                if (m_parameterSync.IsNotNull())
                    m_parameterSync.UpdateParameterForBootP(writeResponse.ResponseData);
            }
             base.OnWriteDone(writeResponse, callback, readData);
        }

        /// <summary>
        /// The display text is the enum name produced by ToString.
        /// </summary>
        protected override KindredData<BootPSelection> GetFullData(BootPSelection data, DateTime timeStamp)
        {
            return new KindredData<BootPSelection>(timeStamp, data, data.ToString());
        }

        /// <summary>
        /// Mirrors AsyncWrite; ReadCallback unpacks the same kind of UpdateToken.
        /// </summary>
        protected override void AsyncRead(MessagePriority priority, object userToken, Response<KindredData<BootPSelection>> callback)
        {
            m_owner.Translator.ReadBootPEnable(
                m_owner.Port.Number, m_owner.IsVirtualDevice, new UpdateToken<BootPSelection>(userToken, callback), priority, ReadCallback);
        }

        /// <summary>
        /// Does the same wrapping as WriteCallback, but hands the result to ReadHandled.
        /// </summary>
        private void ReadCallback(BRIROTO.BasicObjects.ResponseMessage<BootPSelection> response)
        {
            UpdateToken<BootPSelection> updateToken = (UpdateToken<BootPSelection>)response.UserToken;

            ResponseMessage<KindredData<BootPSelection>> response2 =
                new ResponseMessage<KindredData<BootPSelection>>(response);
            response2.UserToken = updateToken.UserToken;

            if (response.ResultInfo.IsSuccess)
                response2.ResponseData = GetFullData(response.ResponseData, response.ReceiveTimeStamp);
            else
                response2.ResultInfo.ErrorMessage.Header = string.Empty;

            base.ReadHandled(response2, updateToken.Callback);
        }

        /// <summary>
        /// Sets LastRead directly, with no device call and no data-read event.
        /// </summary>
        internal void SetLastRead(BootPSelection toWrite, DateTime dateTime)
        {
            this.LastRead = this.GetFullData(toWrite, dateTime);
        }

        /// <summary>
        /// Exposes the protected GetFullData to other types in the assembly.
        /// </summary>
        internal KindredData<BootPSelection> GetFullData2(BootPSelection toWrite, DateTime dateTime)
        {
            return GetFullData(toWrite, dateTime);
        }

        public object SaveValueAsConfigData(KindredData data)
        {
            return null;
        }
    }
}
