/*
 * Presents one group's name as a value that can be read from and written to the drive. Reads and
 * writes go through the file-groups translator, which picks the international or the legacy
 * group-name message by the device's Unicode flag, and replies are trimmed and stamped with the
 * receive time. Until the first read or set, the value is the default name with a minimum
 * timestamp, which UpdateLanguage may still replace. A change to the stored value notifies the
 * device info, and SaveValueAsConfigData wraps a value in a one-group DsiFileGroupConfigData.
 * Owner is the group, its Owner is the file, and the next Owner is the DsiFileGroups object.
 */
using System;
using System.Collections.Generic;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.StdDrive.DPI.FileGroups;
using BRIROTO.StdDrive.DSI.FileGroup;
using ElnoVan;

namespace BRIROTO.StdDrive.DSI.FileGroup
{
    internal class DsiGroupName : BasicReadWrite<string>, IDsiGroupName
    {
        /// <summary>
        /// Sets the value through the base property, so the starting default neither runs the
        /// change check in LastRead nor marks the configuration changed; DateTime.MinValue marks
        /// the value as never read.
        /// </summary>
        public DsiGroupName(IDsiGroup owner, string defaultName)
            : base((DsiFileGroups) owner.Owner.Owner)
        {
            Owner = owner;
            defaultName = defaultName.TrimNullWhite();
            DefaultName = defaultName;
            base.LastRead = GetFullData(defaultName, DateTime.MinValue);
        }

        /// <summary>
        /// Replaces the shown value with a new default name only while it has never been read or
        /// set; once a real timestamp exists, only DefaultName changes.
        /// </summary>
        internal void UpdateLanguage(string defaultName)
        {
            DataChangingDatum handlers = null;
            lock (this)
            {
                defaultName = defaultName.TrimNullWhite();
                if (LastRead.UtcTimeStamp == DateTime.MinValue)
                {
                    base.LastRead = GetFullData(defaultName, DateTime.MinValue);
                    handlers = new DataChangingDatum(base.LastRead, this, ResultInfo.GetSuccessResult());
                }
            }
            // The read event fires after the lock is released, and only when the shown value was
            // replaced.
            if (handlers.IsNotNull())
                ((DsiFileGroups) Owner.Owner.Owner).FireDataRead(handlers);
            DefaultName = defaultName;
        }

        public string DefaultName { get; private set; }

        /// <summary>
        /// With ignoreOfflineComm true and a wholly offline connection, use is always allowed.
        /// Otherwise, a connected module that is not an HS DSI device and is not the module owning
        /// these file groups blocks use, matching the rule in DsiFileGroupConfigData.Save.
        /// </summary>
        public bool CanUse(bool ignoreOfflineComm)
        {
            var node = Owner.Owner.Owner.Node;
            if (!ignoreOfflineComm || !node.Connection.IsWhollyOffline())
            {
                if (node.ConnectedModule.IsNotNull() && 
                    ! node.ConnectedModule.Data_GetValue<IDsiDeviceInfo>().ExtendedSupportBits.LastRead.Value_Data.HasBit(DsiExtendedSupportBits.IsHsDsiDevice) &&
                    ! node.ConnectedModule.RefEquals(Owner.Owner.Owner.Owner))
                    return false;
            }
            return true;
        }

        public override CanWorkResult CanRead()
        {
            if (!CanUse(true))
                return new CanWorkResult(new ResultInfoErrorText());
            return base.CanRead();
        }

        public override CanWorkResult CanWrite()
        {
            // Read-only groups are checked first, so they report the read-only message rather than
            // the generic error from CanUse.
            if (!Owner.Descriptor.IsBitSetUInt16(DpiFileGroupDescriptor.Erasable))
                return new CanWorkResult(new ResultInfoErrorText(Properties.Resources.UnableToWrite, Properties.Resources.WriteROGroup));
            if (!CanUse(true))
                return new CanWorkResult(new ResultInfoErrorText());
            return base.CanWrite();
        }

        public bool Unicode
        {
            get { return Owner.Owner.Owner.DeviceInfo.Unicode; }
        }

        public override KindredData<string> LastRead
        {
            get { return base.LastRead; }
            // Under the lock, a change in the stored string calls ConfigValueChanged with the new
            // timestamp, while an equal string only refreshes the stored data.
            protected set
            {
                KindredData<string> existing;
                lock (this)
                {
                    existing = base.LastRead;
                    base.LastRead = value;
                    if (existing.Value_Data != value.Value_Data)
                        Owner.Owner.Owner.DeviceInfo.ConfigValueChanged(value.UtcTimeStamp);
                }
            }
        }

        internal void SetLastRead(string data, DateTime timestamp)
        {
            LastRead = GetFullData(data, timestamp);
        }

        /// <summary>
        /// Never fails: null becomes empty and the value is stamped with the current UTC time.
        /// Length and characters are checked only by Validate.
        /// </summary>
        public override ResultInfo TryParse(string strData, out KindredData<string> data)
        {
            if (strData.IsNull())
                strData = string.Empty;
            data = GetFullData(strData, DateTime.UtcNow);
            return ResultInfo.GetSuccessResult();
        }

        public override ValidateResponse<string> Validate(string data)
        {
            if (data.IsNull())
                data = string.Empty;
            // Names over 16 characters are refused for both encodings, so 16 characters pass and
            // 17 fail.
            if (data.Length > 16)
                return new ValidateResponse<string>(new ValidateResultInfo(ValidateResult.DataInvalid,
                    new ResultInfoErrorText(Properties.Resources.StringTooLong_Header,
                        string.Format(Properties.Resources.StringTooLong_Message, 16))));
            // Unicode devices accept any characters, while others must fit the West European
            // encoding that the legacy name message uses.
            if (Unicode)
                return new ValidateResponse<string>(data);
            if (!OtherEncoding.WestEurope.MeetsEncoding(data))
                return new ValidateResponse<string>(new ValidateResultInfo(ValidateResult.DataInvalid,
                    new ResultInfoErrorText(Properties.Resources.BadCharacter_Header,
                        Properties.Resources.BadCharacter_Message)));
            return new ValidateResponse<string>(data);
        }

        /// <summary>
        /// The caller's token and callback are packed into an UpdateToken, which ReadCallback
        /// unpacks to pass on the interpreted result.
        /// </summary>
        protected override void AsyncRead(MessagePriority priority, object userToken,
            Response<KindredData<string>> callback)
        {
            var fileGroups = (DsiFileGroups) Owner.Owner.Owner;
            if (Unicode)
                fileGroups.FileGroupsTranslator.ReadInternationalGroupName(fileGroups.Port, Owner.Owner.Number, Owner.Number,
                    new UpdateToken<string>(userToken, callback), ReadCallback);
            else
                fileGroups.FileGroupsTranslator.ReadGroupName(fileGroups.Port, Owner.Owner.Number, Owner.Number,
                    new UpdateToken<string>(userToken, callback), ReadCallback);
        }

        private void ReadCallback(ResponseMessage<string> response)
        {
            var token = (UpdateToken<string>) response.UserToken;
            ReadHandled(InterpretRead(token.UserToken, response), token.Callback);
        }

        private ResponseMessage<KindredData<string>> InterpretRead(object userToken, ResponseMessage<string> response)
        {
            var responseMessage = new ResponseMessage<KindredData<string>>(response);
            responseMessage.UserToken = userToken;
            // On success the text is trimmed and stamped with the receive time; on failure only
            // the error header is set, naming the group number.
            if (response.ResultInfo.IsSuccess)
                responseMessage.ResponseData = GetFullData(response.ResponseData.TrimNullWhite(),
                    response.ReceiveTimeStamp);
            else responseMessage.ResultInfo.ErrorMessage.Header = string.Format(
                Properties.Resources.CantGetGroupName_Header, Owner.Number);
            return responseMessage;
        }

        protected override void AsyncWrite(string data, MessagePriority priority, object userToken,
            Response<KindredData<string>> callback)
        {
            // A null name is sent as an empty name.
            if (data.IsNull())
                data = string.Empty;
            var fileGroups = (DsiFileGroups) Owner.Owner.Owner;
            if (Unicode)
                fileGroups.FileGroupsTranslator.WriteInternationalGroupName(fileGroups.Port, Owner.Owner.Number, Owner.Number,
                    data, new UpdateToken<string>(userToken, callback), WriteCallback);
            else
                fileGroups.FileGroupsTranslator.WriteGroupName(fileGroups.Port, Owner.Owner.Number, Owner.Number, data,
                    new UpdateToken<string>(userToken, callback), WriteCallback);
        }

        private void WriteCallback(ResponseMessage<string> response)
        {
            var token = (UpdateToken<string>) response.UserToken;
            WriteHandled(InterpretWrite(token.UserToken, response), token.Callback);
        }

        /// <summary>
        /// Builds the result from the reply the same way InterpretRead does, but with a set-name
        /// error header.
        /// </summary>
        private ResponseMessage<KindredData<string>> InterpretWrite(object userToken, ResponseMessage<string> response)
        {
            var responseMessage = new ResponseMessage<KindredData<string>>(response);
            responseMessage.UserToken = userToken;
            if (response.ResultInfo.IsSuccess)
                responseMessage.ResponseData = GetFullData(response.ResponseData.TrimNullWhite(),
                    response.ReceiveTimeStamp);
            else responseMessage.ResultInfo.ErrorMessage.Header = string.Format(
                Properties.Resources.CantSetGroupName_Header, Owner.Number);
            return responseMessage;
        }

        /// <summary>
        /// The same string serves as both the value and its display text.
        /// </summary>
        protected override KindredData<string> GetFullData(string data, DateTime timeStamp)
        {
            return new KindredData<string>(timeStamp, data, data);
        }

        public IDsiGroup Owner { get; private set; }

        /// <summary>
        /// Wraps the given value as configuration data holding one file and one group with this
        /// group's numbers, the trimmed name and its timestamp; no reference numbers are set.
        /// </summary>
        public object SaveValueAsConfigData(KindredData d)
        {
            var data = (KindredData<string>) d;
            var configData = new DsiFileGroupConfigData
            {
                FileData = new SortedList<ushort, DsiFileConfigData>
                {
                    {
                        Owner.Owner.Number, new DsiFileConfigData
                        {
                            Number = Owner.Owner.Number,
                            GroupData = new SortedList<ushort, DsiGroupConfigData>
                            {
                                {
                                    Owner.Number, new DsiGroupConfigData
                                    {
                                        Number = Owner.Number,
                                        Name = data.Value_Data.TrimNullWhite(),
                                        NameTime = data.UtcTimeStamp
                                    }
                                }
                            }
                        }
                    }
                }
            };
            configData.UpdateMelvizaData(Owner.Owner.Owner, true);
            return configData;
        }
    }
}
