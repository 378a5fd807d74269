/*
 * Holds the list of parameter numbers assigned to one group of a DSI file, and reads, writes,
 * checks and saves that list. Every assignment to LastRead rebuilds Sorted_LastRead under a lock
 * and raises a config change on the device info when the contents differ. Reads and writes first
 * pass CanRead/CanWrite, which depend on CanUse. They then either work locally when the result
 * asks for NeedsRealData, or go through the FileGroupsTranslator with the owning file and group
 * numbers. Writes are passed through Validate, which pads short input with zeros before sending
 * it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.StdDrive.DPI.FileGroups;
using ElnoVan;
using Resources = BRIROTO.StdDrive.DSI.Properties.Resources;
using BRIROTO.Cip.Basic;

namespace BRIROTO.StdDrive.DSI.FileGroup
    {
    /// <summary>
    /// Value type is the ordered list of element values, where 0 marks an unused slot and any other
    /// value must be a known parameter number.
    /// </summary>
    internal class DsiGroupElements : BasicReadWrite<ReadOnlyCollection<ushort>>, IDsiGroupElements
        {
        /// <summary>
        /// Owning group. Its Owner is the file whose Number keys the saved config data, and that
        /// file's Owner supplies Port, Node and FileGroupsTranslator.
        /// </summary>
        private DsiGroup m_owner;
        //indexed by ordinal position of element.
        internal ReadOnlySortedList<ushort, ushort> Sorted_LastRead;
            
        /// <summary>
        /// The initial list gets DateTime.MinValue as its timestamp, and the LastRead setter builds
        /// Sorted_LastRead from it at once.
        /// </summary>
        public DsiGroupElements(DsiGroup owner, IList<ushort> elements)
            : base(owner.Owner.Owner)
            {
            this.m_owner = owner;
            this.LastRead = GetFullData(new ReadOnlyCollection<ushort>(elements), DateTime.MinValue);
            }

        /// <summary>
        /// Returns false only when a connected module is present, lacks the IsHsDsiDevice bit, and
        /// is not the same reference as Owner.Owner. With ignoreOfflineComm true and a wholly
        /// offline connection the check is skipped and the result is true.
        /// </summary>
        public bool CanUse(bool ignoreOfflineComm)
            {
            var node = Owner.Owner.Owner.Node;
            if (!ignoreOfflineComm || !node.Connection.IsWhollyOffline())
                {
                //we are connected.
                var connectedModuleInfo = node.ConnectedModule;
                //note that the ExtendedSupportBits is NOT WritableValid. The 1395.97 manual table 6-36 states that all
                //the bits are read-only.
                if (connectedModuleInfo.IsNotNull() && !connectedModuleInfo.Data_GetValue<IDsiDeviceInfo>().ExtendedSupportBits.LastRead.Value_Data.HasBit(DsiExtendedSupportBits.IsHsDsiDevice)
                    && !connectedModuleInfo.RefEquals(this.Owner.Owner))
                    {
                    //Can't use this since this is a low speed comm device and we're referring to a module that's not
                    //our ConnectedModule.
                        return false;
                    }
                }
            return true;
            }

        /// <summary>
        /// A group that CanUse rejects fails with empty error text before the base checks run.
        /// </summary>
        public override CanWorkResult CanRead()
            {
            if (!this.CanUse(true))
                {
                    return new CanWorkResult(new ResultInfoErrorText());
                }
            return base.CanRead();
            }

        /// <summary>
        /// The descriptor's Element1Editable bit is tested first, so a read-only group reports
        /// WriteROGroup even when CanUse would also fail.
        /// </summary>
        public override CanWorkResult CanWrite()
            {
            if (!this.Owner.Descriptor.IsBitSetUInt16(DpiFileGroupDescriptor.Element1Editable))
                {
                    return new CanWorkResult(new ResultInfoErrorText(
                        Resources.UnableToWrite, Resources.WriteROGroup));
                }
            if (!this.CanUse(true))
                {
                    return new CanWorkResult(new ResultInfoErrorText());
                }
            return base.CanWrite();
            }

        /// <summary>
        /// The setter keeps Sorted_LastRead in step with the stored list, so callers must assign
        /// through this property and not through base.LastRead.
        /// </summary>
        public override KindredData<ReadOnlyCollection<ushort>> LastRead
            {
            get
                {
                return base.LastRead;
                }
            protected set
                {
                KindredData<ReadOnlyCollection<ushort>> lastReadData;
                lock (this)
                    {
                        // Keys are 1-based ordinal positions: a list [5, 0, 12] becomes {1:5, 2:0,
                        // 3:12}.
                        var sortedList = new SortedList<ushort, ushort>();
                        for (var i = 0; i < value.Value_Data.Count; i++)
                            {
                                sortedList.Add((ushort) (i + 1), value.Value_Data[i]);
                            }
                        // The old value is saved before the swap so the two can be compared after
                        // it.
                        lastReadData = base.LastRead;
                        base.LastRead = value;
                        this.Sorted_LastRead = new ReadOnlySortedList<ushort, ushort>(sortedList);
                        // ConfigValueChanged fires only when the element values differ, so
                        // re-reading identical data updates the timestamp without raising a config
                        // change.
                        if (!lastReadData.Value_Data.ArrayEquals(value.Value_Data))
                        {
                        Owner.Owner.Owner.DeviceInfo.ConfigValueChanged(value.UtcTimeStamp);
                        }
                    }
                }
            }

        /// <summary>
        /// Wraps raw data with the given timestamp and routes it through the LastRead setter, so
        /// the sorted copy and change notice follow.
        /// </summary>
        internal void SetLastRead(ReadOnlyCollection<ushort> data, DateTime timestamp)
            {
            this.LastRead = this.GetFullData(data, timestamp);
            }

        /// <summary>
        /// Keeps the current length but zeroes every slot, so the group ends with no parameters
        /// assigned. It raises a config change if any slot was nonzero.
        /// </summary>
        internal void ResetToDefaults()
            {
            var count = this.LastRead.Value_Data.Count;
            var newData = new ReadOnlyCollection<ushort>(new ushort[count]);
            this.LastRead = this.GetFullData(newData, DateTime.UtcNow);
            }

        /// <summary>
        /// Input text is parsed by Math2.TryParseDecList. On failure the data is null and the error
        /// has no detail text. On success the result is stamped with the current UTC time.
        /// </summary>
        public override ResultInfo TryParse(string strData, out KindredData<ReadOnlyCollection<ushort>> data)
            {
            List<ushort> strongData;
            if (!Math2.TryParseDecList(strData, out strongData))
                {
                    data = null;
                    return new ResultInfo(new ResultInfoErrorText(
                        Resources.UnableToParse, string.Empty));
                }
            data = this.GetFullData(new ReadOnlyCollection<ushort>(strongData), DateTime.UtcNow);
            return ResultInfo.GetSuccessResult();
            }

        /// <summary>
        /// Normalizes and checks a candidate list and returns the possibly padded list as the
        /// response data, which SynchronousWrite then sends.
        /// </summary>
        public override ValidateResponse<ReadOnlyCollection<ushort>> Validate(ReadOnlyCollection<ushort> data)
            {
            IDictionary<ushort, IDsiParameterItem> d;
            List<ushort> l;

            // A null list is treated as empty, so it ends up as all zeros after padding.
            if (data.IsNull())
                {
                    data = new ReadOnlyCollection<ushort>(new List<ushort>());
                }
            // A short list is padded with zeros to the LastRead length. For example, with 8 stored
            // elements, [101, 205] becomes [101, 205, 0, 0, 0, 0, 0, 0].
            if (data.Count < this.LastRead.Value_Data.Count)
                {
                    l = new List<ushort>(data);
                    while (l.Count < this.LastRead.Value_Data.Count)
                        {
                            l.Add(0);
                        }
                    data = new ReadOnlyCollection<ushort>(l);
                }
            // A second padding step extends the list to the group's Count when that is larger
            // still.
            if (data.Count < this.m_owner.Count)
                {
                    //we only need to pad to the max number of users in the group in order to validate the data. We should receive
                    //as many elements as we write - up to the max number of users. Only after reading again do we need to ensure
                    //that there are at least as many elements as in the LastRead. (this is so that we shouldn't pad elements
                    //that wouldn't be sent).
                    l = new List<ushort>(data);
                    while (l.Count < this.m_owner.Count)
                        {
                            l.Add(0);
                        }
                    data = new ReadOnlyCollection<ushort>(l);
                }
            // After padding, the length must equal the LastRead length exactly. A list longer than
            // the stored one fails here, as does one padded past it to the group's Count.
            if (data.Count != this.LastRead.Value_Data.Count)
                {
                    return new ValidateResponse<ReadOnlyCollection<ushort>>(
                        new ValidateResultInfo(ValidateResult.Invalid,
                            new ResultInfoErrorText(Resources.GroupElementsError_Header,
                                string.Format(Resources.GroupElementsError_Message,
                                    this.LastRead.Value_Data.Count))));
                    }

            // The parameter table from the top of the owner chain is keyed by parameter number and
            // used to check each nonzero element.
            d = this.Owner.Owner.Owner.Owner.Data_GetValue<IDsiParameters>().Parameters;
            // Zero entries are skipped as empty slots. The first nonzero value missing from the
            // table is reported and ends validation.
            foreach (var t in data.Where(t => t != 0).Where(t => !d.ContainsKey(t)))
                {
                    return new ValidateResponse<ReadOnlyCollection<ushort>>(
                        new ValidateResultInfo(ValidateResult.Invalid,
                            new ResultInfoErrorText(Resources.InvParam,
                                string.Format(Resources.GroupBadParError_Message, t))));
                    }
            return new ValidateResponse<ReadOnlyCollection<ushort>>(data);
            }

        /// <summary>
        /// PerformRead runs on the ThreadInvoker thread, and its result goes straight to the
        /// callback.
        /// </summary>
        protected override void AsyncRead(MessagePriority priority, object userToken, Response<KindredData<ReadOnlyCollection<ushort>>> callback)
            {
            ThreadInvoker.BeginInvoke(new Action<Response<KindredData<ReadOnlyCollection<ushort>>>>(cb =>
                {
                var h = this.PerformRead(new LongTaskData(null), false);
                cb(h);
                }), new object[] {callback});
            }

        /// <summary>
        /// SynchronousWrite runs on the ThreadInvoker thread, so validation, the write and
        /// WriteHandled all happen there before the callback runs.
        /// </summary>
        protected override void AsyncWrite(ReadOnlyCollection<ushort> data, MessagePriority priority, object userToken,
            Response<KindredData<ReadOnlyCollection<ushort>>> callback)
            {
            ThreadInvoker.BeginInvoke(new Action<ReadOnlyCollection<ushort>, Response<KindredData<ReadOnlyCollection<ushort>>>>(
            (d, cb) =>
                {
                var h = this.SynchronousWrite(new LongTaskData(null), false, d);
                cb(h);
                
                }), new object[] { data, callback });
            }

        /// <summary>
        /// Pairs the list with its decimal text form from Math2.ToDecList and the given timestamp.
        /// </summary>
        protected override KindredData<ReadOnlyCollection<ushort>> GetFullData(ReadOnlyCollection<ushort> data, DateTime timeStamp)
            {
            return new KindredData<ReadOnlyCollection<ushort>>(timeStamp, data, Math2.ToDecList(data));
            }

        public IDsiGroup Owner
            {
            [DebuggerStepThrough]
            get
                {
                return this.m_owner;
                }
            }

        /// <summary>
        /// Reading alone does not store the data; LastRead is replaced here only on success.
        /// OnReadDone is raised in either case with the result info.
        /// </summary>
        public ResponseMessage<KindredData<ReadOnlyCollection<ushort>>> SynchronousRead(LongTaskData taskData,
            bool updateTaskText)
            {
            var retMessage = this.PerformRead(taskData, updateTaskText);
            if (retMessage.ResultInfo.IsSuccess)
                {
                    //successfully read. We should set the lastRead.
                    this.LastRead = retMessage.ResponseData;
                }
            this.OnReadDone(retMessage, null, new DataChangingInfo(
                new DataChangingDatum(retMessage.ResponseData, this, retMessage.ResultInfo)));
            return retMessage;
            }

        /// <summary>
        /// Gets the current element list from the device, or from local data, without storing it.
        /// </summary>
        private ResponseMessage<KindredData<ReadOnlyCollection<ushort>>> PerformRead(LongTaskData taskData, bool updateTaskText)
            {
            var canRead = this.CanRead();
            if (!canRead.IsSuccess)
                {
                    //can't read for whatever reason - return with failure.
                    return new ResponseMessage<KindredData<ReadOnlyCollection<ushort>>>(canRead);
                }
            
            // In the NeedsRealData case the value comes from InternalRead, stamped now, and the
            // read-done event is raised here.
            if (canRead.CanWork == CanWork.NeedsRealData)
                {
                //we shouldn't make the comm module as this group doesn't have file groups or as we're simulating with no
                //main comm module.
                var time = DateTime.UtcNow;
                var resKd = this.InternalRead(time);
                var retMessage = new ResponseMessage<KindredData<ReadOnlyCollection<ushort>>>(null, 
                    ResultInfo.GetSuccessResult(), resKd, resKd.UtcTimeStamp);
                this.OnReadDone(retMessage, null, new DataChangingInfo(
                new DataChangingDatum(resKd, this, ResultInfo.GetSuccessResult())));
                return retMessage;
                }

            // The requested count is the stored element count cast to ushort. The request goes out
            // at Immediate priority, whatever priority the caller used.
            var serverResult = this.m_owner.Owner.Owner.FileGroupsTranslator.ReadGroupElements(
                this.m_owner.Owner.Owner.Port, this.m_owner.Owner.Number, this.m_owner.Number, this.m_owner.Name,
                (ushort)this.LastRead.Value_Data.Count, updateTaskText, taskData.ProgressTask, MessagePriority.Immediate);
            if (!serverResult.ResultInfo.IsSuccess)
                {
                    return new ResponseMessage<KindredData<ReadOnlyCollection<ushort>>>(serverResult);
                }

            // The reply is timestamped with the time the server's response was received, not the
            // time of the request.
            var res = new ResponseMessage<KindredData<ReadOnlyCollection<ushort>>>(this.GetFullData(
                new ReadOnlyCollection<ushort>(serverResult.ResponseData), serverResult.ReceiveTimeStamp),
                serverResult.ReceiveTimeStamp);
            return res;
            }

        /// <summary>
        /// Validation runs before the permission check, so the padded list from Validate, not the
        /// raw input, is what gets stored or sent.
        /// </summary>
        public ResponseMessage<KindredData<ReadOnlyCollection<ushort>>> SynchronousWrite(LongTaskData taskData, bool updateTaskText, 
            IEnumerable<ushort> toWrite)
            {
            var dataWritten = new ReadOnlyCollection<ushort>(new List<ushort>(toWrite));

            var validResult = this.Validate(dataWritten);
            if (!validResult.ResultInfo.IsSuccess)
                {
                    //invalid result - return.
                    return new ResponseMessage<KindredData<ReadOnlyCollection<ushort>>>(validResult);
                }

            var canWrite = this.CanWrite();
            if (!canWrite.IsSuccess)
                {
                    //can't write for whatever reason - return with failure.
                    return new ResponseMessage<KindredData<ReadOnlyCollection<ushort>>>(canWrite);
                }

            ResponseMessage<KindredData<ReadOnlyCollection<ushort>>> retMessage;     
            // With NeedsRealData nothing is sent: the validated list becomes LastRead at once and
            // OnWriteDone reports success.
            if (canWrite.CanWork == CanWork.NeedsRealData)
                {
                //we shouldn't make the comm module as this group doesn't have file groups or as we're simulating with no
                //main comm module.
                var kd = this.GetFullData(validResult.ResponseData, DateTime.UtcNow);
                this.LastRead = kd;

                retMessage = new ResponseMessage<KindredData<ReadOnlyCollection<ushort>>>(null, 
                    ResultInfo.GetSuccessResult(), kd, kd.UtcTimeStamp);
                this.OnWriteDone(retMessage, null, new DataChangingInfo(
                new DataChangingDatum(kd, this, true, ResultInfo.GetSuccessResult())));
                return retMessage;
                }
            
            var owner = this.m_owner.Owner.Owner;
            //first attempt to synchronize data.
            var kg = owner.FileGroupsTranslator.WriteGroupElements(owner.Port, this.m_owner.Owner.Number,
                this.m_owner.Number, validResult.ResponseData, updateTaskText, taskData);
            // The response carries the translator's result info even on failure, and its data is
            // the list that was sent, stamped with the receive time.
            retMessage = new ResponseMessage<KindredData<ReadOnlyCollection<ushort>>>(null, kg.ResultInfo,
                this.GetFullData(validResult.ResponseData, kg.ReceiveTimeStamp), kg.ReceiveTimeStamp);

            this.WriteHandled(retMessage, null);
            return retMessage;
            }

        /// <summary>
        /// Wraps a KindredData of this type in a config tree with one file entry and one group
        /// entry, keyed by the owning file's and group's Numbers. The elements and their timestamp
        /// are copied into that group entry.
        /// </summary>
        public object SaveValueAsConfigData(KindredData d)
            {
            var kd = (KindredData<ReadOnlyCollection<ushort>>)d;
            var data = new DsiFileGroupConfigData()
                {
                    FileData = new SortedList<ushort, DsiFileConfigData>()
                        {
                            {
                                this.Owner.Owner.Number,
                                new DsiFileConfigData()
                                    {
                                        Number = this.Owner.Owner.Number,
                                        GroupData = new SortedList<ushort, DsiGroupConfigData>()
                                            {
                                                {
                                                    this.Owner.Number,
                                                    new DsiGroupConfigData()
                                                        {
                                                            Number = this.Owner.Number, Elements = kd.Value_Data,
                                                            ElementsTime = kd.UtcTimeStamp
                                                        }
                                                }
                                            }
                                    }
                            }
                        }
                };
            // The filled tree is passed to UpdateMelvizaData together with Owner.Owner.Owner
            // before it is returned.
            data.UpdateMelvizaData(this.Owner.Owner.Owner, true);
            return data;
            }   
        }
    }
