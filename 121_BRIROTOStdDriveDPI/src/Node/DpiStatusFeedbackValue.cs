/*
 * Readable value for the drive's status/feedback pair, the read counterpart of the
 * command/reference write. AsyncRead picks a translator call by port type. ReadCallback turns the
 * reply into timestamped data and passes it to the base ReadHandled. OnReadDone then pushes a
 * successful read into the primary module's network I/O and merges the change records from there
 * with the base's own.
 */
using System;
using System.Collections.Generic;

using ElnoVan;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;

using BRIROTO.StdDrive.DPI.NetworkIo;
using BRIROTO.StdDrive.DPI.BasicParameters;
using BRIROTO.StdDrive.DPI.PeripheralPorts;

namespace BRIROTO.StdDrive.DPI.Node
{
    internal class DpiStatusFeedbackValue : BasicReadableValue<StatusFeedback>, IDpiStatusFeedbackValue
    {
        private DpiNode m_owner;
        public IDpiNode Owner { get { return m_owner; } }

        //==============================================
        //Constructors
        public DpiStatusFeedbackValue(DpiNode owner)
            : base(owner)
        {
            m_owner = owner;
            // Starts with a zero pair stamped DateTime.MinValue, before any read.
            this.LastRead = this.GetFullData(new StatusFeedback(0, 0), DateTime.MinValue);
        }
        //==============================================

        //==============================================
        //Overrides
        protected override KindredData<StatusFeedback> GetFullData(StatusFeedback data, DateTime timeStamp)
        {
            // The display text joins status and feedback with " - ".
            return new KindredData<StatusFeedback>(timeStamp, data, data.Status.ToString() + " - " + data.Feedback.ToString());
        }

        protected override void AsyncRead(MessagePriority priority, object userToken, Response<KindredData<StatusFeedback>> callback)
        {
            bool unused;
            DpiPort port = m_owner.GetPort(m_owner.ConnectedModule, out unused);
            // With no port, the error and default data still come back through ReadCallback on
            // another thread.
            if (port == null)
            {
                ThreadInvoker.BeginInvoke(new Response<StatusFeedback>(this.ReadCallback),
                    new ResponseMessage<StatusFeedback>(new UpdateToken<StatusFeedback>(userToken, callback),
                        new ResultInfo(
                            new ResultInfoErrorText(
                                Properties.Resources.CantReadStatusFeedback_Header,
                                Properties.Resources.NoConnectedComm_StsFdbk_Message)),
                        default(StatusFeedback),
                        DateTime.UtcNow));
            }
            else if (port.Virtual != null)
            {
                // Virtual ports use the N45 read, which takes no reference/feedback definition.
                m_owner.Translator.ReadN45StsFdbkCmdRef(new UpdateToken<StatusFeedback>(userToken, callback), priority, new Response<StatusFeedback>(this.ReadCallback));
            }
            else
            {
                // Stays null when there is no network I/O or it is unsupported; the N41 read gets
                // it as-is.
                ReferenceAndFeedbackInformation command = null;

                IDpiNetworkIo network;
                if (Owner.PrimaryModule.Data_TryGetValue<IDpiNetworkIo>(out network))
                {
                    if (network.IsSupported == true)
                    {
                        command = network.DpiRefFdbkDefinition.LastRead.Value_Data;
                    }
                }

                m_owner.Translator.ReadN41StsFdbkCmdRef(new UpdateToken<StatusFeedback>(userToken,
                    callback), priority, command, new Response<StatusFeedback>(this.ReadCallback)
                );
            }
        }

        private void ReadCallback(ResponseMessage<StatusFeedback> response)
        {
            // UserToken is the UpdateToken built in AsyncRead.
            UpdateToken<StatusFeedback> updateToken = (UpdateToken<StatusFeedback>)response.UserToken;

            var readResponse = new ResponseMessage<KindredData<StatusFeedback>>(response);
            readResponse.UserToken = updateToken.UserToken;

            // The data is rebuilt with the receive timestamp only on success.
            if (response.ResultInfo.IsSuccess == true)
            {
                readResponse.ResponseData = this.GetFullData(response.ResponseData, response.ReceiveTimeStamp);
            }
            else
            {
                readResponse.ResultInfo.ErrorMessage.Header = Properties.Resources.CantReadStatusFeedback_Header;
            }

            ReadHandled(readResponse, updateToken.Callback);
        }

        protected override void OnReadDone(ResponseMessage<KindredData<StatusFeedback>> readResponse, Response<KindredData<StatusFeedback>> callback, DataChangingInfo readData)
        {
            // Changes from the network I/O come first, followed by the base's own, and the
            // combined list replaces readData in the base call.
            List<DataChangingDatum> changes = new List<DataChangingDatum>();
            IDpiNetworkIo network;
            if ((readResponse.ResultInfo.IsSuccess == true) && (m_owner.PrimaryModule != null)
                && m_owner.PrimaryModule.Data_TryGetValue<IDpiNetworkIo>(out network) && (network != null))
            {
                ((DpiNetworkIo)network).UpdateLastRead(readResponse.ResponseData.Value_Data, readResponse.ReceiveTimeStamp, changes);
            }

            changes.AddRange(readData.UpdateData);

            readData = new DataChangingInfo(changes);

            base.OnReadDone(readResponse, callback, readData);
        }
        //==============================================
    }
}
