/*
 * Writable value that sends a command/reference pair to the drive behind the owning DpiNode.
 * Validate and the LastWritten setter both fill a null half from the previous write, so a caller
 * can change only the command or only the reference. AsyncWrite first records the pair on the
 * primary module's network I/O. It then picks a translator call by port type and sends the reply
 * through WriteCallback into the base WriteHandled. After that, OnWriteDone either updates the
 * network I/O again or reports the failure to DpiControl. Initialize has to run before a failed
 * write reaches OnWriteDone, because that is where m_control gets set.
 */
using System;

using ElnoVan;
using BRIROTO.DataModel;
using BRIROTO.BasicObjects;

using BRIROTO.StdDrive.DPI.NetworkIo;
using BRIROTO.StdDrive.DPI.BasicParameters;
using BRIROTO.StdDrive.DPI.PeripheralPorts;

namespace BRIROTO.StdDrive.DPI.Node
{
    internal class DpiCommandReferenceValue : BasicWritableValue<CommandReference>, IDpiCommandReferenceValue
    {
        private DpiNode m_owner;
        public IDpiNode Owner { get { return m_owner; } }

        /// <summary>
        /// Set only by Initialize; OnWriteDone calls CmdRefWriteFailed on it whenever a write
        /// fails.
        /// </summary>
        private DpiControl m_control;

        //=================================================
        //Constructors
        public DpiCommandReferenceValue(DpiNode owner)
            : base(owner)
        {
            m_owner = owner;

            // Seeds LastWritten with zeros, so the first partial write has concrete values to
            // merge with.
            this.LastWritten = new KindredData<CommandReference>(new CommandReference(0, 0));
        }

        public void Initialize()
        {
            m_control = (DpiControl)m_owner.Control;
        }


        public override ResultInfo TryParse(string strData, out KindredData<CommandReference> data)
        {
            // Text parsing is not offered: the out data is a zero pair and the result is canceled.
            data = new KindredData<CommandReference>(new CommandReference());

            return ResultInfo.GetCanceledResult();
        }

        public override ValidateResponse<CommandReference> Validate(CommandReference data)
        {
            // Example: last written (5, 100) and incoming (null, 200) give (5, 200); both halves
            // null give (5, 100).
            if (data.Command.HasValue == false)
            {
                data = new CommandReference(this.LastWritten.Value_Data.Command, data.Reference);
            }

            if (data.Reference.HasValue == false)
            {
                data = new CommandReference(data.Command, this.LastWritten.Value_Data.Reference);
            }

            return new ValidateResponse<CommandReference>(data);
        }

        public override KindredData<CommandReference> LastWritten
        {
            get
            {
                return base.LastWritten;
            }
            set
            {
                // Same merge as Validate, applied to the stored value; the incoming timestamp is
                // kept, and the previous value is read through base.LastWritten by the getter.
                value = new KindredData<CommandReference>(value.UtcTimeStamp,
                    new CommandReference(
                        value.Value_Data.Command.HasValue ? value.Value_Data.Command : this.LastWritten.Value_Data.Command,
                        value.Value_Data.Reference.HasValue ? value.Value_Data.Reference : this.LastWritten.Value_Data.Reference));

                base.LastWritten = value;
            }
        }
        //=================================================

        //=================================================
        protected override void AsyncWrite(CommandReference data, MessagePriority priority, object userToken, Response<KindredData<CommandReference>> callback)
        {
            // The network I/O sees the requested pair before it is sent, under the same lock that
            // OnWriteDone takes.
            lock (this)
            {
                IDpiNetworkIo network;
                if (m_owner.PrimaryModule != null && m_owner.PrimaryModule.Data_TryGetValue<IDpiNetworkIo>(out network))
                {
                    ((DpiNetworkIo)network).UpdateLastWritten(data);
                }
            }

            // Wraps the caller's token and callback so that WriteCallback can unpack them when the
            // translator replies.
            WriteToken token = new WriteToken()
            {
                UserToken = userToken,
                Callback = callback,
            };

            bool unused;
            DpiPort port = m_owner.GetPort(m_owner.ConnectedModule, out unused);
            // With no port for the connected module, the error is still delivered through
            // WriteCallback on another thread, just like a translator reply.
            if (port == null)
            {
                ThreadInvoker.BeginInvoke(new Response<CommandReference>(this.WriteCallback),
                    new ResponseMessage<CommandReference>(token,
                        new ResultInfo(
                            new ResultInfoErrorText(
                                Properties.Resources.CantWriteCommandReference_Header,
                                Properties.Resources.NoConnectedComm_CmdRef_Message)),
                        data,
                        DateTime.UtcNow));
            }
            else if (port.Virtual != null)
            {
                // Virtual ports use the N45 write, which takes no reference/feedback definition.
                m_owner.Translator.WriteN45StsFdbkCmdRef(data, token, priority, new Response<CommandReference>(this.WriteCallback));
            }
            else
            {
                // Stays null when there is no primary module, no network I/O, or the network I/O
                // is unsupported; the N41 write gets it as-is.
                ReferenceAndFeedbackInformation command = null;

                IDpiNetworkIo network;
                if (Owner.PrimaryModule != null && Owner.PrimaryModule.Data_TryGetValue<IDpiNetworkIo>(out network))
                {
                    if (network.IsSupported == true)
                    {
                        command = network.DpiRefFdbkDefinition.LastRead.Value_Data;
                    }
                }

                m_owner.Translator.WriteN41StsFdbkCmdRef(data, token, priority, command, new Response<CommandReference>(this.WriteCallback));
            }
        }

        #region SubClasses

        private class WriteToken
        {
            public object UserToken;
            public Response<KindredData<CommandReference>> Callback;
        }

        #endregion

        private void WriteCallback(ResponseMessage<CommandReference> response)
        {
            // UserToken is the WriteToken built in AsyncWrite; the caller's own token is restored
            // on the outgoing response.
            var writeToken = (WriteToken)response.UserToken;

            var writeResponse = new ResponseMessage<KindredData<CommandReference>>(response);
            writeResponse.UserToken = writeToken.UserToken;
            // The data is wrapped with the receive timestamp even when the write failed.
            writeResponse.ResponseData = this.GetFullData(response.ResponseData, response.ReceiveTimeStamp);

            if (response.ResultInfo.IsSuccess == false)
            {
                writeResponse.ResultInfo.ErrorMessage.Header = Properties.Resources.CantWriteCommandReference_Header;
            }

            WriteHandled(writeResponse, writeToken.Callback);
        }

        //=====================================================
        //Overrides
        protected override void OnWriteDone(ResponseMessage<KindredData<CommandReference>> writeResponse, Response<KindredData<CommandReference>> callback)
        {
            lock (this)
            {
                // On success, the network I/O gets the pair as finally written; on failure,
                // DpiControl is told on another thread and may drop control.
                if (writeResponse.ResultInfo.IsSuccess == true)
                {
                    IDpiNetworkIo network;
                    if (m_owner.PrimaryModule != null && m_owner.PrimaryModule.Data_TryGetValue<IDpiNetworkIo>(out network))
                    {
                        ((DpiNetworkIo)network).UpdateLastWritten(writeResponse.ResponseData.Value_Data);
                    }
                }
                else
                {
                    ThreadInvoker.BeginInvoke(new Action<ResultInfo>(m_control.CmdRefWriteFailed), writeResponse.ResultInfo);
                }
            }

            base.OnWriteDone(writeResponse, callback);
        }
        //=====================================================

        protected override KindredData<CommandReference> GetFullData(CommandReference data, DateTime timeStamp)
        {
            return new KindredData<CommandReference>(timeStamp, data, data.ToString());
        }

        /// <summary>
        /// Explicit interface entry that exposes the base resend of LastWritten; DpiControl's timer
        /// uses it as a keep-alive.
        /// </summary>
        void IDpiCommandReferenceValue.BeginWriteLastWritten(MessagePriority a, object b, Response d)
        {
            base.BeginWriteLastWritten(a, b, d);
        }
    }
}
