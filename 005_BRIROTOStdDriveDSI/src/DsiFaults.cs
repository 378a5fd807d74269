/*
 * Keeps a drive's fault buffer as numbered fault slots and lets callers run fault commands such as
 * clearing faults or resetting the device. InitializeDsi builds an InitInformation from the
 * allowed sources and calls InitializeFaults. InitializeFaults takes the buffer size from the
 * device, from a saved definition, or from both, and then creates one DsiFault per slot. Each
 * DsiFault reads its own code and text through the owner's translator and port, and
 * DsiFaultServices sends commands the same way. Both wrap the caller's token and callback in a
 * ValuePair so their completion handlers can unpack them and answer the original caller.
 */
using System;
using System.Collections.Generic;

using ElnoVan;
using BRIROTO.Comm;
using BRIROTO.Cip.Basic;
using BRIROTO.DataModel;
using BRIROTO.DataModel.Storage;
using BRIROTO.BasicObjects;

namespace BRIROTO.StdDrive.DSI
{
    /// <summary>
    /// Owns the fault slots, the fault-service object and the buffer size. The slots are built
    /// once, during initialization, from that size.
    /// </summary>
    internal class DsiFaults : DsiModuleData, IDsiFaults
    {
        #region Constants

        /// <summary>
        /// Passed to the base constructor as this module's identity, and CloneWithoutData reuses it
        /// through the parameterless constructor.
        /// </summary>
        internal const string IDsiFaultsGuid = "ae9f14a7-f0b5-4a65-9c43-edfa9d3c329d";

        #endregion

        #region Member Vars

        /// <summary>
        /// Keyed by fault number, which runs from 1 up to the buffer size. SortedList keeps the
        /// keys in ascending order.
        /// </summary>
        SortedList<ushort, IDsiFault> m_faults;
        /// <summary>
        /// A read-only view over m_faults rather than a separate collection, so faults added later
        /// by PopulateFaultList show up through Faults.
        /// </summary>
        ReadOnlyDictionary<ushort, IDsiFault> m_roFaults;
        DsiFaultServices m_faultServices;
        /// <summary>
        /// Number of slots the fault buffer holds. It stays 0 until InitializeFaults sets it, so
        /// Faults is empty before that.
        /// </summary>
        ushort m_sizeOfFaultBuffer;

        #endregion

        public IDsiFaultService FaultService { get { return m_faultServices; } }
        public ReadOnlyDictionary<ushort, IDsiFault> Faults { get { return m_roFaults; } }
        public int SizeOfFaultBuffer { get { return m_sizeOfFaultBuffer; } }

        /// <summary>
        /// Uses an `as` cast, so this returns null if the base translator does not implement
        /// IDsiFaultsTranslator.
        /// </summary>
        internal IDsiFaultsTranslator Translator { get { return base.Translator as IDsiFaultsTranslator; } }

        public DsiFaults()
            :
            base(new Guid(IDsiFaultsGuid))
        {
            m_faults = new SortedList<ushort, IDsiFault>();
            m_roFaults = new ReadOnlyDictionary<ushort, IDsiFault>(m_faults);
            m_faultServices = new DsiFaultServices(this);
        }

        /// <summary>
        /// When both sources are allowed, the device is still queried first, but the saved size
        /// then overwrites it, and only FromFile is recorded. When neither source is allowed, the
        /// size stays 0 and no slots are created.
        /// </summary>
        public void InitializeFaults(InitInformation initInfo)
        {
            m_sizeOfFaultBuffer = 0;
            if (initInfo.FromConnection)
            {
                var response = Translator.ReadSizeOfFaultBuffer(Port);
                m_sizeOfFaultBuffer = response.ResponseData;
            }

            if (initInfo.FromSaved)
            {
                m_sizeOfFaultBuffer = initInfo.ToLoad.SizeOfFaultBuffer;
                initInfo.DidInitializeFrom |= InitializeFrom.FromFile;
            }
            else if (initInfo.FromConnection)
            {
                initInfo.DidInitializeFrom |= InitializeFrom.FromDevice;
            }

            // Runs after the size is settled, so the slot count matches whichever source won.
            PopulateFaultList();
        }

        /// <summary>
        /// Numbers the slots from 1, not 0. For example, a size of 3 gives keys 1, 2 and 3.
        /// SortedList.Add throws on a key that is already present, so m_faults must be empty when
        /// this runs.
        /// </summary>
        private void PopulateFaultList()
        {
            for (ushort i = 0; i < m_sizeOfFaultBuffer; i++)
            {
                // The fault number given to each DsiFault is later used as the instance number in
                // its read request.
                m_faults.Add((ushort)(i + 1), new DsiFault(this, (ushort)(i + 1)));
            }
        }

        #region IDefinitionModuleData Members

        public uint DefinitionLoadRatio
        {
            get { return 2; }
        }

        /// <summary>
        /// Turns the loader's InitializeFrom bit mask into InitInformation flags and reports back
        /// only the sources that were actually used.
        /// </summary>
        protected override ResultInfo InitializeDsi(MelvizaModuleDataStore loadObject, 
                                                    System.Xml.XmlNode loadNode, 
                                                    ProgressTask progressTask,
                                                    InitializeFrom canInitializeFrom,
                                                    out InitializeFrom didInitializeFrom)
        {
            didInitializeFrom = InitializeFrom.Undefined;

            // When the device reports boot mode, this returns success without reading anything.
            // didInitializeFrom stays Undefined and no fault slots are created.
            if (DeviceInfo.SupportBits.LastRead.Value_Data.IsBitSetUInt16(DsiSupportBits.BootMode))
            {
                return ResultInfo.GetSuccessResult();
            }

            // The cast of loadObject happens before the try block. A store of another type
            // therefore throws to the caller instead of becoming an ExceptionResult.
            InitInformation info = new InitInformation()
            {
                FromSaved = canInitializeFrom.IsBitSetUInt32(DataModel.InitializeFrom.FromFile),
                FromConnection = canInitializeFrom.IsBitSetUInt32(DataModel.InitializeFrom.FromDevice),
                ToLoad = (DsiFaultsDefinitionDataV2)loadObject,
            };

            try
            {
                InitializeFaults(info);
                didInitializeFrom |= info.DidInitializeFrom;
            }
            catch (Exception ex)
            {
                // Any failure during the device read or the population of slots is returned as a
                // result, not thrown.
                return new ExceptionResult(ex);
            }

            return ResultInfo.GetSuccessResult();
        }

        public MelvizaModuleDataStore GetNewDefinitionObj()
        {
            return new DsiFaultsDefinitionDataV2();
        }

        /// <summary>
        /// Only the buffer size is saved. The fault codes and texts are not saved, and they are
        /// read again from the device.
        /// </summary>
        public MelvizaModuleDataStore SaveDefinitionData()
        {
            DsiFaultsDefinitionDataV2 saveObject = new DsiFaultsDefinitionDataV2();

            saveObject.SizeOfFaultBuffer = m_sizeOfFaultBuffer;

            return saveObject;
        }
        #endregion

        #region CacheableObject Members

        /// <summary>
        /// Returns a fresh instance with an empty fault list and a buffer size of 0.
        /// </summary>
        protected override CacheableObject CloneWithoutData()
        {
            return new DsiFaults();
        }

        #endregion

        #region Helper Class
        /// <summary>
        /// Carries the allowed sources and the saved definition into InitializeFaults.
        /// DidInitializeFrom collects the sources that InitializeFaults actually used.
        /// </summary>
        internal class InitInformation
        {
            public bool FromSaved;
            public bool FromConnection;

            public DsiFaultsDefinitionDataV2 ToLoad;

            public InitializeFrom DidInitializeFrom;
        }
        #endregion
    }

    /// <summary>
    /// One slot in the fault buffer. It reads its code and text from the device on demand through
    /// the owner's translator.
    /// </summary>
    internal class DsiFault : BasicReadableValue<DsiFaultData>, IDsiFault
    {
        private DsiFaults m_owner;

        public DsiFault(DsiFaults owner, ushort faultNumber)
            : base(owner)
        {
            m_owner = owner;
            this.FaultNumber = faultNumber;

            // Default data...
            LastRead = new KindredData<DsiFaultData>(DateTime.MinValue,
                                                     new DsiFaultData(DsiFaultCode.NoFault, DsiFaultCode.NoFault.ToString()),
                                                     ((ushort)DsiFaultCode.NoFault) + " - " + DsiFaultCode.NoFault,
                                                     0,
                                                     0);
        }

        public IDsiFaults Owner { get { return m_owner; } }
        public ushort FaultNumber
        {
            get;
            private set;
        }

        /// <summary>
        /// The caller's token and callback travel together as a ValuePair in the translator's user
        /// token. ReadCallback casts the token back, so the two must keep the same type.
        /// </summary>
        protected override void AsyncRead(MessagePriority priority,
                                          object userToken,
                                          Response<KindredData<DsiFaultData>> callback)
        {
            m_owner.Translator.ReadFaultData(m_owner.Port,
                                             this,
                                             new ValuePair<object, Response<KindredData<DsiFaultData>>>(userToken, callback),
                                             priority,
                                             ReadCallback);
        }

        /// <summary>
        /// Builds the display string as "code - text". For example, code 12 with the text
        /// "Overload" gives "12 - Overload". The numeric value is the code widened to decimal.
        /// </summary>
        protected override KindredData<DsiFaultData> GetFullData(DsiFaultData data, DateTime timeStamp)
        {
            return new KindredData<DsiFaultData>(timeStamp,
                                                 data,
                                                 ((ushort)data.Code) + " - " + data.FaultText,
                                                 (decimal)(ushort)data.Code);
        }

        private void ReadCallback(ResponseMessage<DsiFaultData> response)
        {
            if (!response.ResultInfo.IsSuccess)
            {
                // Update size of fault buffer in case it goes from 8 to 0,
                // it won't tell us.
                ((IDsiFaultsTranslator)Owner.Translator).ReadSizeOfFaultBuffer(Owner.Port);
            }

            // Restores the caller's own token on the response before it is handed back.
            var localUserToken = (ValuePair<object, Response<KindredData<DsiFaultData>>>)response.UserToken;
            ResponseMessage<KindredData<DsiFaultData>> localResponse 
                = new ResponseMessage<KindredData<DsiFaultData>>(response);
            localResponse.UserToken = localUserToken.Value1;

            // ResponseData is only filled in on success. On failure, the response carries the
            // error result from the translator.
            if (response.ResultInfo.IsSuccess)
            {
                localResponse.ResponseData = new KindredData<DsiFaultData>(response.ReceiveTimeStamp,
                                                 response.ResponseData,
                                                 ((ushort)response.ResponseData.Code) + " - " + response.ResponseData.FaultText,
                                                 0,
                                                 (decimal)(ushort)response.ResponseData.Code);
            }

            // Completes the read through the base class with the caller's original callback.
            ReadHandled(localResponse, localUserToken.Value2);
        }

        public DataUsage DataUsage { get { return DataUsage.ByDefinition; } }
        public IReadableValue ReadSource { get { return this; } }
    }

    /// <summary>
    /// A writable value whose writes are fault commands, sent to the device through the owner's
    /// translator.
    /// </summary>
    internal class DsiFaultServices : BasicWritableValue<DsiFaultService>, IDsiFaultService
    {
        DsiFaults m_owner;

        public DsiFaultServices(DsiFaults owner)
            :
            base(owner)
        {
            m_owner = owner;
        }

        public IDsiFaults Owner { get { return m_owner; } }

        /// <summary>
        /// Reset is detected with a bit test, so any value whose bits include ResetDevice's bits
        /// arranges for reconnection. Reconnection is arranged before the command is sent.
        /// </summary>
        protected override void AsyncWrite(DsiFaultService data, 
                                           MessagePriority priority, 
                                           object userToken, 
                                           Response<KindredData<DsiFaultService>> callback)
        {
            // The 15-second TimeSpan is passed to DelayReconnectUntilSuccess together with the
            // device's connection test.
            if (data.IsBitSetUInt32(DsiFaultService.ResetDevice))
            {
                // Start attempting to reconnect...
                m_owner.Node.ManageConnection.DelayReconnectUntilSuccess(m_owner.DeviceInfo.TestConnection, 
                                                                         new TimeSpan(0, 0, 15));
            }

            m_owner.Translator.ExecuteFaultService(m_owner.Port, 
                                                   data, 
                                                   new ValuePair<object, Response<KindredData<DsiFaultService>>>(userToken, callback), 
                                                   priority, 
                                                   WriteHandler);
        }

        /// <summary>
        /// The display text is the enum name, and the numeric value is the enum's integer value.
        /// </summary>
        protected override KindredData<DsiFaultService> GetFullData(DsiFaultService data, DateTime timeStamp)
        {
            return new KindredData<DsiFaultService>(timeStamp, data, ((object)data).ToString(), (decimal)(int)data);
        }

        /// <summary>
        /// On success, the parsed value is timestamped with the current UTC time. On failure, data
        /// is null and the error text includes the input string.
        /// </summary>
        public override ResultInfo TryParse(string strData, out KindredData<DsiFaultService> data)
        {
            DsiFaultService value;
            if (EnumHelper.TryParseValueEnum(strData, out value))
            {
                data = GetFullData(value, DateTime.UtcNow);
                return ResultInfo.GetSuccessResult();
            }

            data = null;
            return new ResultInfo(new ResultInfoErrorText(CommonStrings.Header_InvalidValue(),
                                                          string.Format(Properties.Resources.UnknownFaultService_Message, strData)));
        }

        /// <summary>
        /// Accepts exactly four values. Any other value, including a combination of these flags,
        /// fails with FailCompare.
        /// </summary>
        public override ValidateResponse<DsiFaultService> Validate(DsiFaultService data)
        {
            if ((data == DsiFaultService.Undefined)
                || (data == DsiFaultService.ClearFaults)
                || (data == DsiFaultService.ClearFaultQueue)
                || (data == DsiFaultService.ResetDevice))
            {
                return new ValidateResponse<DsiFaultService>(data);
            }

            return new ValidateResponse<DsiFaultService>(
                new ValidateResultInfo(ValidateResult.FailCompare,
                                       new ResultInfoErrorText(CommonStrings.Header_InvalidValue(),
                                                               string.Format(Properties.Resources.UnknownFaultService_Message, data.ToString()))));
        }

        public override CanWorkResult CanWrite()
        {
            CanWorkResult canWork = base.CanWrite();
            if (canWork.CanWork == CanWork.Work)
            {
                canWork = new CanWorkResult(new ResultInfoErrorText(CommonStrings.Header_CommError(),
                                                                    Properties.Resources.NeedOnline));
            }

            return canWork;
        }

        /// <summary>
        /// Uses the same token-unpacking pattern as DsiFault.ReadCallback. The full data is built
        /// only when the write succeeds.
        /// </summary>
        private void WriteHandler(ResponseMessage<DsiFaultService> response)
        {
            var localUserToken = (ValuePair<object, Response<KindredData<DsiFaultService>>>)response.UserToken;
            ResponseMessage<KindredData<DsiFaultService>> localResponse 
                = new ResponseMessage<KindredData<DsiFaultService>>(response);
            localResponse.UserToken = localUserToken.Value1;

            if (localResponse.ResultInfo.IsSuccess)
            {
                localResponse.ResponseData = GetFullData(response.ResponseData, response.ReceiveTimeStamp);
            }

            WriteHandled(localResponse, localUserToken.Value2);
        }
    }

    /// <summary>
    /// An immutable pair of a fault code and its display text, produced by the translator's fault
    /// read.
    /// </summary>
    public class DsiFaultData
    {
        public DsiFaultCode Code
        {
            get; 
            private set;
        }
        public string FaultText
        {
            get;
            private set;
        }

        public DsiFaultData(DsiFaultCode code, string faultText)
        {
            Code = code;
            FaultText = faultText;
        }
    }
}
