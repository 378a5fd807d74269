/*
 * Reads the full description of one diagnostic item from a DPI device in a single request: its
 * name, units, scaling factors, limits, default and current value. The reply is then split across
 * the separate sub-items of the owning diagnostic instance. AsyncRead sends the request through
 * the owner's Translator, and ReadCallback turns the reply into a time-stamped result and hands it
 * to the base class. OnReadDone writes each piece into the owner's sub-items and collects a change
 * record for each one. InternalRead works the other way, building a full record from the values
 * those sub-items last held, and a small generic class represents each read-only scaling factor.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using BRIROTO.BasicObjects;
using BRIROTO.Cip.Message;
using BRIROTO.DataModel;
using BRIROTO.DataModel.AddIns;
using BRIROTO.DataModel.UseComm;
using BRIROTO.StdDrive.DPI.BasicParameters;
using BRIROTO.StdDrive.DPI.DeviceInterface;
using BRIROTO.StdDrive.DPI.Messages;
using BRIROTO.StdDrive.DPI.Properties;
using BRIROTO.StdDrive.DPI.TransferObjects;
using BRIROTO.StdDrive.Messages.DataTypes;
using BRIROTO.StdDrive.TransferObjects;
using ElnoVan;

using ResourceStrings = BRIROTO.StdDrive.DPI.Properties.Resources;

namespace BRIROTO.StdDrive.DPI.Diagnostics
    {
    /// <summary>
    /// Readable value for the complete record of one diagnostic; apart from its own LastRead it
    /// keeps no data, and what it reads is stored in the owner's sub-items.
    /// </summary>
    internal class DpiDiagnosticReadFullValue : BasicReadableValue<DpiDiagnosticOnlineFull>,
        IDpiOnlineReadFull
        {
        #region Public Constructors

        /// <summary>
        /// The owner's InternalOwner goes to the base class; the same object supplies the port,
        /// translator, parameter list and international flag used by the read methods below.
        /// </summary>
        public DpiDiagnosticReadFullValue(
            DpiDiagnosticInstance owner
            ) : base(owner.InternalOwner)
            {
            m_owner = owner;
            }

        #endregion Public Constructors

        /// <summary>
        /// Gets the parameter item to which this instance applies.
        /// </summary>
        public IDpiBasicParameterItem Owner => m_owner;

        #region Protected Methods

        /// <summary>
        /// Pairs a decoded record with the time it was received; ReadCallback uses this for each
        /// successful reply.
        /// </summary>
        protected override KindredData<DpiDiagnosticOnlineFull> GetFullData(
            DpiDiagnosticOnlineFull data,
            DateTime timeStamp
            ) => new KindredData<DpiDiagnosticOnlineFull>(timeStamp, data);

        /// <summary>
        /// Builds a full record without contacting the device, from the LastRead value that each
        /// sub-item of the owner holds at the moment, so every sub-item needs a LastRead first.
        /// Minimum, maximum, default and current value are kept as parameter data and are packed
        /// back to raw unsigned form with GetUIntToWrite, the reverse of the
        /// DpiParameterData.Create calls in OnReadDone.
        /// </summary>
        protected override KindredData<DpiDiagnosticOnlineFull> InternalRead(
            DateTime utcTimeStamp
            )
            {
            KindredData<DpiDiagnosticOnlineFull> retData;
            // need only one read at a time.
            lock (this.LockObject)
                {
                var lastIndex = m_owner.InternalOwner.Parameters.Keys[m_owner.InternalOwner.Parameters.Count-1];

                // lookup index in dictionary.
                var currentIndex = m_owner.InternalOwner.Parameters.IndexOfKey(m_owner.Number);
                var newReadData = new DpiDiagnosticOnlineFull
                    {
                    Base = m_owner.Base.LastRead.Value_Data,
                    Default = m_owner.DefaultInternalData.LastRead.Value_Data.GetUIntToWrite(),
                    Divisor = m_owner.Divisor.LastRead.Value_Data,
                    DpiDiagnosticDescriptor = m_owner.Descriptor,
                    DpiDiagnosticExtendedDescriptor = m_owner.ExtendedDescriptor,
                    Maximum = m_owner.MaximumInternalData.LastRead.Value_Data.GetUIntToWrite(),
                    Minimum = m_owner.MinimumInternalData.LastRead.Value_Data.GetUIntToWrite(),
                    Multiplier = m_owner.Multiplier.LastRead.Value_Data,
                    Offset = m_owner.Offset.LastRead.Value_Data,
                    DiagnosticName = m_owner.Name.LastRead.Value_Data,
                    DiagnosticValue = m_owner.InternalValue.LastRead.Value_Data.GetUIntToWrite(),
                    Units = m_owner.Units.LastRead.Value_Data,
                    };
                // The caller's time stamp is used, not the times at which the sub-items were read.
                retData = new KindredData<DpiDiagnosticOnlineFull>(utcTimeStamp, newReadData);
                // Stored inside the lock, so another InternalRead cannot run between building the
                // record and storing it.
                LastRead = retData;
                }
            return retData;
            }

        /// <summary>
        /// Starts a device read of the full record; the caller's token and callback are packed into
        /// an UpdateToken so ReadCallback can restore them.
        /// </summary>
        protected override void AsyncRead(
            MessagePriority priority,
            object userToken,
            Response<KindredData<DpiDiagnosticOnlineFull>> callback
            )
            {
            // Both branches pass the same port number, virtual-device flag, diagnostic number,
            // token, priority and callback; only the translator method differs, chosen by
            // IsInternational.
            if (m_owner.InternalOwner.IsInternational)
                {
                m_owner.InternalOwner.Translator.ReadIntnlFullInfo(
                    m_owner.InternalOwner.Port.Number,
                    m_owner.InternalOwner.IsVirtualDevice,
                    m_owner.Number,
                    new UpdateToken<DpiDiagnosticOnlineFull>(userToken, callback),
                    priority,
                    ReadCallback
                    );
                }
            else
                {
                m_owner.InternalOwner.Translator.ReadFullInfo(
                    m_owner.InternalOwner.Port.Number,
                    m_owner.InternalOwner.IsVirtualDevice,
                    m_owner.Number,
                    new UpdateToken<DpiDiagnosticOnlineFull>(userToken, callback),
                    priority,
                    ReadCallback
                    );
                }
            }

        /// <summary>
        /// Runs when the translator answers, whichever of the two requests was sent, and rebuilds
        /// the reply as a response of time-stamped data for the base class.
        /// </summary>
        private void ReadCallback(
            ResponseMessage<DpiDiagnosticOnlineFull> response
            )
            {
            // The token sent by AsyncRead comes back as UserToken; it is unpacked so the caller
            // gets its own token and callback, not the wrapper.
            var updateToken = (UpdateToken<DpiDiagnosticOnlineFull>)response.UserToken;
            // Built from the raw response so its result information and timing carry over.
            var newReadResponse = new ResponseMessage<KindredData<DpiDiagnosticOnlineFull>>(response)
                {
                UserToken = updateToken.UserToken
                };

            if (response.ResultInfo.IsSuccess)
                {
                // Name and units are cleaned with TrimNullWhite in the reply object itself, before
                // it is wrapped, so OnReadDone stores the cleaned strings.
                response.ResponseData.DiagnosticName = response.ResponseData.DiagnosticName.TrimNullWhite();
                response.ResponseData.Units = response.ResponseData.Units.TrimNullWhite();
                newReadResponse.ResponseData = GetFullData(
                    response.ResponseData,
                    response.ReceiveTimeStamp);
                }
            else
                {
                // On failure only the message header is set, naming the port number and diagnostic
                // number so the error shows which item could not be read.
                newReadResponse.ResultInfo.ErrorMessage.Header =
                    String.Format(ResourceStrings.CantReadOnlineReadFull_Header,
                        m_owner.InternalOwner.Port.Number,
                        m_owner.Number
                    );
                }
            // Hands the result to the base class together with the caller's original callback.
            base.ReadHandled(newReadResponse, updateToken.Callback);
            }

        /// <summary>
        /// Spreads a successful full read over the owner's sub-items: each piece becomes that
        /// sub-item's LastRead, and a DataChangingDatum is added so change notifications cover it.
        /// All pieces share the reply's receive time stamp.
        /// </summary>
        protected override void OnReadDone(
            ResponseMessage<KindredData<DpiDiagnosticOnlineFull>> readResponse,
            Response<KindredData<DpiDiagnosticOnlineFull>> callback,
            DataChangingInfo readData
            )
            {
            // Starts from the change records the base class already gathered, so the records made
            // here are appended to them.
            var dataChanging = new List<DataChangingDatum>(readData.UpdateData);
            var resultInfo = readResponse.ResultInfo;
            // On a failed read nothing is stored and readData reaches the base class unchanged.
            if (resultInfo.IsSuccess)
                {
                DpiDiagnosticOnlineFull readValue;
                DateTime utcTimeStamp;
                KindredData<string> stringDatum;
                DpiParameterData paramData;
                KindredData<DpiParameterData> intData, intData_1, intData_2;
                KindredData<ushort> uIntData;
                KindredData<short> intDatum;
                // All sub-items of the owner are updated under LockObject_2 so they change as one
                // set.
                lock (m_owner.LockObject_2)
                    {
                    readValue = readResponse.ResponseData.Value_Data;
                    utcTimeStamp = readResponse.ReceiveTimeStamp;
                    stringDatum = new KindredData<string>(
                        utcTimeStamp,
                        readValue.DiagnosticName,
                        readValue.DiagnosticName);
                    // Name and units take the string as both value and display text.
                    m_owner.m_Name.LastRead = stringDatum;
                    dataChanging.Add(new DataChangingDatum(stringDatum, m_owner.m_Name, resultInfo));

                    stringDatum = new KindredData<string>(
                        utcTimeStamp,
                        readValue.Units,
                        readValue.Units);
                    m_owner.m_Units.LastRead = stringDatum;
                    dataChanging.Add(new DataChangingDatum(stringDatum, m_owner.m_Units, resultInfo));

                    // Scaling factors are stored first, so the limits and default below are
                    // scaled with the factors of this read.
                    uIntData = m_owner.m_Base.GetFullData(
                        readValue.Base,
                        utcTimeStamp);
                    // Each factor is wrapped by its own sub-item's GetFullData, which adds display
                    // text and a decimal form.
                    m_owner.m_Base.LastRead = uIntData;
                    dataChanging.Add(new DataChangingDatum(
                        uIntData,
                        m_owner.m_Base,
                        resultInfo
                        ));

                    uIntData = m_owner.m_Divisor.GetFullData(
                        readValue.Divisor,
                        utcTimeStamp);
                    m_owner.m_Divisor.LastRead = uIntData;
                    dataChanging.Add(new DataChangingDatum(
                        uIntData,
                        m_owner.m_Divisor,
                        resultInfo
                        ));

                    uIntData = m_owner.m_Multiplier.GetFullData(
                        readValue.Multiplier,
                        utcTimeStamp);
                    m_owner.m_Multiplier.LastRead = uIntData;
                    dataChanging.Add(new DataChangingDatum(
                        uIntData,
                        m_owner.m_Multiplier,
                        resultInfo
                        ));
                    // The offset is the only signed factor and is held as short; base, divisor and
                    // multiplier are ushort.
                    intDatum = m_owner.m_Offset.GetFullData(
                        readValue.Offset,
                        utcTimeStamp);
                    m_owner.m_Offset.LastRead = intDatum;
                    dataChanging.Add(new DataChangingDatum(
                        intDatum,
                        m_owner.m_Offset,
                        resultInfo
                        ));

                    // The raw limit becomes parameter data typed by the owner's Descriptor, then
                    // time-stamped internal data; the true flag here and in the conversion is
                    // passed for minimum and maximum, while default and current value pass false.
                    paramData = DpiParameterData.Create(readValue.Minimum, m_owner.Descriptor);
                    intData = m_owner.GetFullInternalData(
                        paramData,
                        true,
                        utcTimeStamp);
                    m_owner.m_InternalMinimum.LastRead = intData;
                    dataChanging.Add(new DataChangingDatum(
                        intData,
                        m_owner.m_InternalMinimum,
                        resultInfo
                        ));
                    // The scaled minimum is stored only if conversion succeeds; otherwise the
                    // earlier scaled minimum stays and gets no change record, though the internal
                    // minimum above is already stored. The record carries the read's resultInfo,
                    // not tempStatus.
                    ResultInfo tempStatus = m_owner.TryConvertInternalToScaled(intData, true, out intData);
                    if (tempStatus.IsSuccess)
                        {
                        m_owner.m_ScaledMinimum.LastRead = intData;
                        dataChanging.Add(new DataChangingDatum(
                            intData,
                            m_owner.m_ScaledMinimum,
                            resultInfo
                            ));
                        }
                    // The maximum goes through the same two steps as the minimum.
                    paramData = DpiParameterData.Create(readValue.Maximum, m_owner.Descriptor);
                    intData = m_owner.GetFullInternalData(
                        paramData,
                        true,
                        utcTimeStamp);
                    m_owner.m_InternalMaximum.LastRead = intData;
                    dataChanging.Add(new DataChangingDatum(
                        intData,
                        m_owner.m_InternalMaximum,
                        resultInfo
                        ));
                    tempStatus = m_owner.TryConvertInternalToScaled(intData, true, out intData);
                    if (tempStatus.IsSuccess)
                        {
                        m_owner.m_ScaledMaximum.LastRead = intData;
                        dataChanging.Add(new DataChangingDatum(
                            intData,
                            m_owner.m_ScaledMaximum,
                            resultInfo
                            ));
                        }
                    // The default follows the same pattern with the flag set to false.
                    paramData = DpiParameterData.Create(readValue.Default, m_owner.Descriptor);
                    intData = m_owner.GetFullInternalData(
                        paramData,
                        false,
                        utcTimeStamp);
                    m_owner.m_InternalDefault.LastRead = intData;
                    dataChanging.Add(new DataChangingDatum(
                        intData,
                        m_owner.m_InternalDefault,
                        resultInfo
                        ));
                    tempStatus = m_owner.TryConvertInternalToScaled(intData, false, out intData);
                    if (tempStatus.IsSuccess)
                        {
                        m_owner.m_ScaledDefault.LastRead = intData;
                        dataChanging.Add(new DataChangingDatum(
                            intData,
                            m_owner.m_ScaledDefault,
                            resultInfo
                            ));
                        }
                    // The current value is only reported as changed here; m_InternalValue and
                    // m_ScaledValue get no LastRead assignment, and the pair is stored in
                    // m_BothValues instead.
                    paramData = DpiParameterData.Create(
                        readValue.DiagnosticValue,
                        m_owner.Descriptor);
                    intData_1 = m_owner.GetFullInternalData(paramData, false, utcTimeStamp);
                    dataChanging.Add(new DataChangingDatum(
                        intData_1,
                        m_owner.m_InternalValue,
                        resultInfo
                        ));
                    tempStatus = m_owner.TryConvertInternalToScaled(intData_1, false, out intData_2);
                    if (tempStatus.IsSuccess)
                        {
                        dataChanging.Add(new DataChangingDatum(
                            intData_2,
                            m_owner.m_ScaledValue,
                            resultInfo
                            ));
                        // m_BothValues is updated only when the scaled value could be made, so
                        // this code never stores an internal value without its scaled partner.
                        var bothValues = new BasicParameterValues(
                            intData_1,
                            intData_2
                            );
                        m_owner.m_BothValues.SetLastRead_Unlocked(
                            new KindredData<BasicParameterValues>(
                                bothValues
                                )
                            );
                        }
                    // The extended list replaces readData, so the base class receives records for
                    // every sub-item updated above.
                    readData = new DataChangingInfo(dataChanging);
                    }
                }
            // Reached on failure as well, then with the original readData.
            base.OnReadDone(readResponse, callback, readData);
            }

        #endregion protected methods

        #region Member data

        private DpiDiagnosticInstance m_owner;

        #endregion Member data
        }

    /// <summary>
    /// Represents a scaling value used by the diagnostic.
    /// </summary>
    internal class DpiDiagnosticScale<TData> : IDpiBasicParameterOnOffInfo<TData>
        {
        #region Constructors

        /// <summary>
        /// Holds only the owner; the value arrives through LastRead, which only code in this
        /// assembly can set.
        /// </summary>
        public DpiDiagnosticScale(DpiDiagnosticInstance owner)
            {
            m_owner = owner;
            }

        #endregion Constructors

        #region Internal Methods

        /// <summary>
        /// Wraps a factor with its time stamp, its ToString text for display and its decimal form
        /// for arithmetic; an offset of -5 becomes the text "-5" and the number -5. TData must be
        /// convertible by Convert.ToDecimal, as the ushort and short factors in OnReadDone are.
        /// </summary>
        internal KindredData<TData> GetFullData(TData data, DateTime timeStamp)
            {
            var retValue = new KindredData<TData>(timeStamp, data, data.ToString(), Convert.ToDecimal(data));

            return retValue;
            }

        #endregion Internal Methods

        #region IDpiBasicParameterItemOnOff Members

        /// <summary>
        /// Gets the parameter item to which this instance applies.
        /// </summary>
        public IDpiBasicParameterItem Owner => m_owner;

        /// <summary>
        /// Gets the instance to which this object applies.
        /// </summary>
        public ushort Instance
            {
            get;
            internal set;
            }

        /// <summary>
        /// Gets the information obtained in the last read of this information.
        /// </summary>
        public KindredData<TData> LastRead
            {
            get;
            internal set;
            }

        /// <summary>
        /// Gets the information obtained in the last read of this information.
        /// </summary>
        KindredData IChangingValue.LastRead => LastRead;

        /// <summary>
        /// Gets the object which raises the notifications that this instance has changed values.
        /// </summary>
        public IEventSource EventSource => m_owner.InternalOwner;

        /// <summary>
        /// Get a string that is suitable for display to a user.
        /// </summary>
        /// <param name="value">The value to print</param>
        /// <returns>An unambiguous rendering of the value.</returns>
        public string GetPrintedValue(decimal value) => value.ToString();

        /// <summary>
        /// Gets how the data can be used by applications.
        /// </summary>
        public DataUsage DataUsage => DataUsage.Read;

        /// <summary>
        /// Gets the object which will have routines to obtain information from the device.
        /// </summary>
        public IReadableValue ReadSource => m_owner.OnlineReadFull;

        /// <summary>
        /// Get a string that is suitable for display to a user.
        /// </summary>
        /// <param name="value">The value to print</param>
        /// <returns>An unambiguous rendering of the value.</returns>
        public string GetPrintedValue(double value) => value.ToString();


        #endregion

        #region Member data

        private DpiDiagnosticInstance m_owner;

        #endregion Member data
        }


    }
