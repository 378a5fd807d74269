/*
 * Holds a parameter's link: a ushort naming another parameter on the same device as its source,
 * where 0 means no link. Text input is parsed as a number or as a parameter name, then validated
 * against the sink and source descriptor bits and against a walk of the existing link chain that
 * rejects cycles. Reads and writes go through the device's translator, and their callbacks turn
 * the raw number into data whose display text is the source parameter's name. Every assignment to
 * LastRead updates, under the device's LockObject_1, the device's reverse table from source number
 * to the parameters that link to it.
 */
using System;
using System.Collections.Generic;
using BRIROTO.GUI.Utilities;
using System.Windows.Forms;
using BRIROTO.StdDrive.DPI.Parameters;
using BRIROTO.StdDrive.DPI.UI;
using BRIROTO.DataModel;
using BRIROTO.Comm.Message;
using ra = BRIROTO.DataModel;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel.AddIns;
using BRIROTO.DataModel.UseComm;
using log4net;
using System.Collections.ObjectModel;
using BRIROTO.StdDrive.DPI.Properties;
using System.Diagnostics;
using ElnoVan;

namespace BRIROTO.StdDrive.DPI.Parameters
{
    /// <summary>
    /// Parameter link.
    /// <list type = "bullet">
    /// <item><see cref="DpiParameterDescriptor.NotALinkSink"/> not set</item>
    /// <item><see cref="DpiParameterDescriptor.NotALinkSource"/> not set</item>
    /// <item>No cycle detected in new link list</item>
    /// <item>Write changes LinkSource table: remove old value and add new value</item>
    /// </list>
    /// </summary>
    class DpiLinkValue : DataModel.BasicReadWrite<ushort>, IDpiLinkValue
    {
        /// <summary>
        /// The parameter this link belongs to: its Number is the sink number, and its InternalOwner
        /// supplies the device's parameter table, lock, translator and port.
        /// </summary>
        private DpiParameterInstance m_owner;

        public IDpiParameterInstance Owner
        {
            [DebuggerStepThrough]get{return m_owner;}
        }
        public DpiLinkValue(DpiParameterInstance owner)
            :base(owner.InternalOwner)
        {
            m_owner = owner;

        }
        #region ParsableReadWrite<uint,uint> Members

        /// <summary>
        /// Null becomes empty and other input is trimmed. Numeric text such as " 42 " yields 42
        /// without checking that parameter 42 exists, since existence is left to Validate. Other
        /// text is matched against every parameter's offline name ignoring case, so "accel time"
        /// finds a parameter named "Accel Time" and yields its number. With no match, data is null
        /// and an error result is returned.
        /// </summary>
        public override BRIROTO.BasicObjects.ResultInfo TryParse(string strData, out BRIROTO.BasicObjects.KindredData<ushort> data)
        {
            if (strData == null)
            {
                strData = String.Empty;
            }
            else
            {
                strData = strData.Trim();
            }
            ushort parsedData;
            if (UInt16.TryParse(strData, out parsedData))
            {
                //A parameter number
                data = GetFullData(parsedData, DateTime.UtcNow);
                return ResultInfo.GetSuccessResult();
            }
            else
            {
                //a string
                foreach (IDpiParameterInstance par in m_owner.InternalOwner.Parameters.Values)
                {
                    // The first matching name wins if several parameters share it, in the
                    // enumeration order of Parameters.Values.
                    if (par.Name.OfflineValue.Value_Data.Equals(strData, StringComparison.OrdinalIgnoreCase))
                    {
                        // strData is the name of a parameter
                        data = GetFullData(par.Number, DateTime.UtcNow);
                        return ResultInfo.GetSuccessResult();
                    }
                }
                data = null;
                return new ResultInfo(new ResultInfoErrorText(Resources.UnableToParse,
                    String.Format(Resources.UnableToParseLink_Message, strData)));
            }
        }

        /// <summary>
        /// Zero clears the link and is accepted before any check, even on a parameter that is not a
        /// link sink. Any other value is checked in this order: the owner may be a sink, the target
        /// exists, the target may be a source, and no cycle forms.
        /// </summary>
        public override ValidateResponse<ushort> Validate(ushort data)
        {
            if (data == 0)
            {
                //Clear
                return new ValidateResponse<ushort>(data);
            }

            if (m_owner.Descriptor.IsBitSetUInt32(BasicParameters.DpiParameterDescriptor.NotALinkSink))
            {
                return new ValidateResponse<ushort>(new ValidateResultInfo(ValidateResult.Error,
                    new ResultInfoErrorText(Resources.IllegalLink_Header,
                    String.Format(Resources.ParNotLinkSink_Message, m_owner.Number))));
            }

            IDpiParameterInstance par;
            if (!m_owner.InternalOwner.Parameters.TryGetValue(data, out par))
            {
                //link is not a valid parameter number
                return new ValidateResponse<ushort>(new ValidateResultInfo(ValidateResult.Error,
                    new ResultInfoErrorText(Resources.IllegalLink_Header,
                    String.Format(Resources.IllegalLink_Message, data))));
            }

            if (par.Descriptor.IsBitSetUInt32(BasicParameters.DpiParameterDescriptor.NotALinkSource))
            {
                return new ValidateResponse<ushort>(new ValidateResultInfo(ValidateResult.Error,
                    new ResultInfoErrorText(Resources.IllegalLink_Header,
                    String.Format(Resources.ParNotLinkSource_Message, data, par.Name))));
            }
            //Detect cycle.  Cycle may have been formed upstream.
            //Walk through links: to find a parameter already visited the chain
            List<ushort> links;
            ushort link;
            // Takes the same lock as the LastRead setter, so link values and the link table cannot
            // change during the walk.
            lock (m_owner.InternalOwner.LockObject_1)
            {
                links = new List<ushort>();
                // Seeding the list with the owner's own number catches a chain that leads back to
                // it.
                links.Add(m_owner.Number);
                link = data;
                // The walk ends at the first number that is not a parameter, including 0. Example:
                // owner 10 gets data 20, 20 links to 30, and 30 links to 10. The list starts as
                // [10], 20 is added, then 30, and then 10 is found in the list, so the link is
                // rejected as a cycle.
                while (Owner.Owner.Parameters.TryGetValue(link, out par))
                {
                    if (links.Contains(link))
                    {
                        return new ValidateResponse<ushort>(new ValidateResultInfo(ValidateResult.Error,
                            new ResultInfoErrorText(Resources.IllegalLink_Header,
                            String.Format(Resources.LinkCycle, data))));
                    }
                    links.Add(link);
                    // Follows each parameter's last-read link, so the check uses the values last
                    // known here rather than the device's current ones.
                    link = m_owner.InternalOwner.Parameters[link].Link.LastRead.Value_Data;
                }
            }
            return new ValidateResponse<ushort>(data);
        }

        /// <summary>
        /// The caller's token and callback are wrapped in an UpdateToken so WriteCallback can
        /// unwrap them and reply to the right caller.
        /// </summary>
        protected override void AsyncWrite(ushort data, MessagePriority priority,
            Object userToken, Response<KindredData<ushort>> callback)
        {
            m_owner.InternalOwner.Translator.WriteLink(m_owner.InternalOwner.Port.Number, m_owner.InternalOwner.IsVirtualDevice,
                m_owner.Number, data, new UpdateToken<ushort>(userToken, callback),
                priority, WriteCallback);
        }

        /// <summary>
        /// On success, the echoed number becomes full data stamped with the receive time. On
        /// failure, the error header names the port, the parameter number and the attempted value.
        /// Both cases are passed to WriteHandled with the caller's original callback.
        /// </summary>
        private void WriteCallback(ResponseMessage<ushort> response)
        {
            UpdateToken<ushort> token = (UpdateToken<ushort>)response.UserToken;
            ResponseMessage<KindredData<ushort>> data = new ResponseMessage<KindredData<ushort>>(response);
            data.UserToken = token.UserToken;
            if (response.ResultInfo.IsSuccess)
            {
                data.ResponseData = GetFullData(response.ResponseData, response.ReceiveTimeStamp);
            }
            else
            {
                data.ResultInfo.ErrorMessage.Header = String.Format(Resources.CantWriteParameterLink_Header,
                    m_owner.InternalOwner.Port.Number, m_owner.Number, response.ResponseData);
            }
            WriteHandled(data, token.Callback);
        }
        /// <summary>
        /// Public pass-through that exposes the protected GetFullData.
        /// </summary>
        public KindredData<ushort> GetFullData2(ushort data, DateTime timeStamp)
        {
            return GetFullData(data, timeStamp);
        }
        /// <summary>
        /// Assigns through the overriding setter below, so the config-change notice and the link
        /// table update still happen; the setter takes LockObject_1 itself.
        /// </summary>
        internal void SetLastRead_Unlocked_1(KindredData<ushort> value)
        {
            LastRead = value;
        }
        public override KindredData<ushort> LastRead
        {
            get
            {
                return base.LastRead;
            }
            // The config-change notice is raised only when the number differs. Inside the lock,
            // the old value is captured, stored and reconciled against the link table together, so
            // no other holder of LockObject_1 sees a value and table that disagree.
            protected set
            {
                if (value.Value_Data != this.LastRead.Value_Data)
                {
                    m_owner.InternalOwner.DeviceInfo.ConfigValueChanged(value.UtcTimeStamp);
                }
                ushort oldValue;
                lock (m_owner.InternalOwner.LockObject_1)
                {
                    oldValue = this.LastRead.Value_Data;
                    base.LastRead = value;
                    UpdateLinkSourceTable_Unlocked_1(oldValue, value.Value_Data);
                }
            }
        }

        //CPR 7.0: Add warnings to Link Source table PR 7622
        /// <summary>
        /// Update link source table.
        /// </summary>
        /// <param name="oldValue">Old data; could be zero</param>
        /// <param name="newValue">New data; maybe zero</param>
        private void UpdateLinkSourceTable_Unlocked_1(ushort oldValue, ushort newValue)
        {
            if (newValue == oldValue)
            {
                return;
            }
            List<ushort> links;
            if (oldValue != 0)
            {
                links = m_owner.InternalOwner.m_ParameterLinks1[oldValue];
                links.Remove(m_owner.Number);
                if (links.Count == 0)
                {
                    m_owner.InternalOwner.m_ParameterLinks1.Remove(oldValue);
                    m_owner.InternalOwner.m_ParameterLinks2.Remove(oldValue);
                }
            }
            if (newValue != 0)
            {
                if (!m_owner.InternalOwner.m_ParameterLinks1.TryGetValue(newValue, out links))
                {
                    links = new List<ushort>();
                    m_owner.InternalOwner.m_ParameterLinks1.Add(newValue, links);
                    m_owner.InternalOwner.m_ParameterLinks2.Add(newValue, new ReadOnlyCollection<ushort>(links));
                }
                links.Add(m_owner.Number);
            }
        }
        #endregion
        /// <summary>
        /// The display text is the linked parameter's offline name when the number is a parameter;
        /// otherwise it is the number as text, so 0 shows as "0".
        /// </summary>
        protected override KindredData<ushort> GetFullData(ushort data, DateTime timeStamp)
        {
            string displayedVal = data.ToString();
            IDpiParameterInstance p;
            if (m_owner.InternalOwner.Parameters.TryGetValue(data, out p))
            {
                displayedVal = (string)p.Name.OfflineValue;
            }
            return new KindredData<ushort>(timeStamp, data, displayedVal, data);
        }

        /// <summary>
        /// Mirrors AsyncWrite, wrapping the caller's token and callback for ReadCallback.
        /// </summary>
        protected override void AsyncRead(MessagePriority priority, object userToken, Response<KindredData<ushort>> callback)
        {
            m_owner.InternalOwner.Translator.ReadLink(m_owner.InternalOwner.Port.Number, m_owner.InternalOwner.IsVirtualDevice,
                m_owner.Number, new UpdateToken<ushort>(userToken, callback),
                priority, this.ReadCallback);
        }

        /// <summary>
        /// Same conversion as WriteCallback, except the failure header carries only the port and
        /// parameter number.
        /// </summary>
        private void ReadCallback(ResponseMessage<ushort> response)
        {
            UpdateToken<ushort> token = (UpdateToken<ushort>)response.UserToken;
            ResponseMessage<KindredData<ushort>> data = new ResponseMessage<KindredData<ushort>>(response);
            data.UserToken = token.UserToken;
            if (response.ResultInfo.IsSuccess)
            {
                data.ResponseData = GetFullData(response.ResponseData, response.ReceiveTimeStamp);
            }
            else
            {
                data.ResultInfo.ErrorMessage.Header = String.Format(Resources.CantReadParameterLink_Header,
                    m_owner.InternalOwner.Port.Number, m_owner.Number);
            }
            this.ReadHandled(data, token.Callback);
        }
        #region ParsableReadWrite<uint,uint> Members

        protected override void OnReadDone(ResponseMessage<KindredData<ushort>> readResponse, Response<KindredData<ushort>> callback, DataChangingInfo readData)
        {
            //Links are always virtual parameters.
            base.OnReadDone(readResponse, callback, readData);
        }

        protected override void OnWriteDone(ResponseMessage<KindredData<ushort>> writeResponse, Response<KindredData<ushort>> callback, DataChangingInfo readData)
        {
            base.OnWriteDone(writeResponse, callback, readData);
        }


        #endregion
        /// <summary>
        /// Values from 1 to 65535 that are parameter numbers print as that parameter's offline
        /// name. Everything else, including 0, negatives and unknown numbers, prints as the decimal
        /// itself. The cast truncates fractions, so 12.5 looks up parameter 12.
        /// </summary>
        public string GetPrintedValue(decimal value)
        {
            if (value > 0 && value <= ushort.MaxValue)
            {
                IDpiParameterInstance p;
                if (m_owner.InternalOwner.Parameters.TryGetValue((ushort)value, out p))
                {
                    return p.Name.OfflineValue.Value_Data;
                }
            }
            return value.ToString();
        }

        #region IParameterValue Members

        /// <summary>
        /// A link is always reported as virtual data.
        /// </summary>
        public BRIROTO.BasicObjects.DataUsage DataUsage
        {
            get
            {
                return DataUsage.Virtual;
            }
        }

        #endregion

        #region IDpiLinkValue Members

        /// <summary>
        /// The link is its own read source.
        /// </summary>
        public BRIROTO.BasicObjects.IReadableValue ReadSource
        {
            get
            {
                return this;
            }
        }

        #endregion
        public override string ToString()
        {
            return "Link #" + m_owner.Number + " for: " + m_owner.InternalOwner.DeviceInfo.DeviceDescription;
        }

        /// <summary>
        /// d must be a KindredData&lt;ushort&gt;, or the cast throws. Builds config data holding
        /// only this parameter's link and passes it to UpdateMelvizaData with the owning device and
        /// true before returning it.
        /// </summary>
        public object SaveValueAsConfigData(BRIROTO.BasicObjects.KindredData d)
        {
            KindredData<ushort> data = (KindredData<ushort>)d;
            DpiParameterConfigData deviceConfigData = new DpiParameterConfigData();
            deviceConfigData.Parameters = new Dictionary<ushort, DpiParameterInstanceConfigData>();
            deviceConfigData.Parameters.Add(this.Owner.Number, new DpiParameterInstanceConfigData()
            {
                Link = data.Value_Data,
            }); deviceConfigData.UpdateMelvizaData(this.Owner.Owner, true);
            return deviceConfigData;
        }
    }
}
