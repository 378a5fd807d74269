/*
 * Builds and reads the full online record of one DPI parameter: its name, units, scaling,
 * neighbouring parameter numbers, link, value, descriptors and limits. InternalRead fills the
 * record from the owner's cached offline values. AsyncRead asks the device for it through the
 * translator, and ReadCallback trims the strings and wraps the reply with its receive time.
 * OnReadDone then copies each field into the owner's matching sibling values, holding both owner
 * locks. It adds one change entry per updated value before handing over to the base class.
 */
using System;
using System.Collections.Generic;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.StdDrive.DPI.BasicParameters;
using ElnoVan;

namespace BRIROTO.StdDrive.DPI.Parameters
{
    class DpiOnlineFullValue : BasicReadableValue<DpiOnlineFull>, IDpiOnlineReadFull
    {
        /// <summary>
        /// The parameter instance this record describes; its InternalOwner supplies the parameter
        /// list, translator, port and locks used below.
        /// </summary>
        private DpiParameterInstance m_owner;

        public IDpiBasicParameterItem Owner
        {
            get { return m_owner; }
        }

        /// <summary>
        /// The base class is bound to the device-level owner, while m_owner keeps the single
        /// parameter.
        /// </summary>
        public DpiOnlineFullValue(DpiParameterInstance owner)
            : base(owner.InternalOwner)
        {
            m_owner = owner;
        }

        /// <summary>
        /// Wraps a record with its time stamp, using the record's ToString text as the printable
        /// form.
        /// </summary>
        protected override KindredData<DpiOnlineFull> GetFullData(DpiOnlineFull data, DateTime timeStamp)
        {
            return new KindredData<DpiOnlineFull>(timeStamp, data, data.ToString());
        }

        /// <summary>
        /// Builds the record locally from cached offline data instead of a device message, then
        /// stores it as LastRead.
        /// </summary>
        protected override KindredData<DpiOnlineFull> InternalRead(DateTime utcTimeStamp)
        {
            lock (LockObject)
            {
                // Keys are read by position, so Parameters must hold at least one entry; Keys[0]
                // on an empty list throws.
                ushort first = m_owner.InternalOwner.Parameters.Keys[0];
                ushort last = m_owner.InternalOwner.Parameters.Keys[m_owner.InternalOwner.Parameters.Count - 1];
                // The owner's Number must be one of the keys, because index + 1 and index - 1 are
                // used directly to find its neighbours.
                int index = m_owner.InternalOwner.Parameters.IndexOfKey(m_owner.Number);

                // Next and previous wrap around the key list: with keys 1, 2 and 5, parameter 5
                // gets next 1 and previous 2, and parameter 1 gets previous 5.
                DpiOnlineFull internalData = new DpiOnlineFull()
                {
                    ParameterName = m_owner.Name.OfflineValue.Value_Data,
                    Units = m_owner.Units.OfflineValue.Value_Data,
                    Base = m_owner.TraceOfflineScale_1(m_owner.m_Base),
                    Multiplier = m_owner.TraceOfflineScale_1(m_owner.m_Multiplier),
                    Divisor = m_owner.TraceOfflineScale_1(m_owner.m_Divisor),
                    Offset = m_owner.TraceOfflineScale_1(m_owner.m_Offset),
                    NextParameter = m_owner.Number == last ? first : m_owner.InternalOwner.Parameters.Keys[index + 1],
                    PreviousParameter = m_owner.Number == first ? last : m_owner.InternalOwner.Parameters.Keys[index - 1],
                    DpiLink = m_owner.m_Link.LastRead.Value_Data,
                    ParameterValue = m_owner.TraceOfflineValue_1(),
                    DpiDescriptor = m_owner.Descriptor,
                    DpiExtendedDescriptor = m_owner.ExtendedDescriptor,
                    Default = m_owner.TraceCurrentOfflineValue(m_owner.m_InternalDefault,true).GetUIntToWrite(),
                    Minimum = m_owner.TraceCurrentOfflineValue(m_owner.m_InternalMinimum,false).GetUIntToWrite(),
                    Maximum = m_owner.TraceCurrentOfflineValue(m_owner.m_InternalMaximum,false).GetUIntToWrite(),
                };

                KindredData<DpiOnlineFull> result = GetFullData(internalData, utcTimeStamp);
                LastRead = result;

                return result;
            }
        }

        /// <summary>
        /// The request message depends on IsInternational; both paths pass the same port,
        /// virtual-device flag, parameter number and priority to ReadCallback.
        /// </summary>
        protected override void AsyncRead(BRIROTO.BasicObjects.MessagePriority priority, object userToken, BRIROTO.BasicObjects.Response<KindredData<DpiOnlineFull>> callback)
        {
            if (m_owner.InternalOwner.IsInternational)
            {
                m_owner.InternalOwner.Translator.ReadIntnlOnlineReadFull(
                    m_owner.InternalOwner.Port.Number, m_owner.InternalOwner.IsVirtualDevice, m_owner.Number,
                    new UpdateToken<DpiOnlineFull>(userToken, callback),
                    priority, ReadCallback);
            }
            else
            {
                m_owner.InternalOwner.Translator.ReadOnlineReadFull(
                    m_owner.InternalOwner.Port.Number, m_owner.InternalOwner.IsVirtualDevice, m_owner.Number,
                    new UpdateToken<DpiOnlineFull>(userToken, callback),
                    priority, ReadCallback);
            }
        }

        private void ReadCallback(ResponseMessage<DpiOnlineFull> response)
        {
            // The caller's token and callback travel inside an UpdateToken and are unpacked here
            // so the caller gets back its own token.
            UpdateToken<DpiOnlineFull> token = (UpdateToken<DpiOnlineFull>)response.UserToken;
            ResponseMessage<KindredData<DpiOnlineFull>> newResponse = new ResponseMessage<KindredData<DpiOnlineFull>>(response);
            newResponse.UserToken = token.UserToken;

            // On success the name and units are trimmed with TrimNullWhite before the record is
            // wrapped. On failure no data is set and the error header names the port and parameter
            // number.
            if (response.ResultInfo.IsSuccess)
            {
                response.ResponseData.ParameterName = response.ResponseData.ParameterName.TrimNullWhite();
                response.ResponseData.Units = response.ResponseData.Units.TrimNullWhite();

                newResponse.ResponseData = GetFullData(response.ResponseData, response.ReceiveTimeStamp);
            }
            else
            {
                newResponse.ResultInfo.ErrorMessage.Header = string.Format(Properties.Resources.CantReadOnlineReadFull_Header,
                    m_owner.InternalOwner.Port.Number, m_owner.Number);
            }

            ReadHandled(newResponse, token.Callback);
        }

        /// <summary>
        /// Copies a successful record into the owner's separate values so later reads of name,
        /// units, scaling or limits see this reply.
        /// </summary>
        protected override void OnReadDone(BRIROTO.BasicObjects.ResponseMessage<BRIROTO.BasicObjects.KindredData<DpiOnlineFull>> readResponse, BRIROTO.BasicObjects.Response<BRIROTO.BasicObjects.KindredData<DpiOnlineFull>> callback, BRIROTO.BasicObjects.DataChangingInfo readData)
        {
            // Starts from the change entries already gathered, so entries added here come after
            // them.
            List<DataChangingDatum> changeData = new List<DataChangingDatum>(readData.UpdateData);
            ResultInfo resultInfo = readResponse.ResultInfo;

            if (resultInfo.IsSuccess)
            {
                DpiOnlineFull dpiData = readResponse.ResponseData.Value_Data;
                DateTime timeStamp = readResponse.ReceiveTimeStamp;

                // The device lock is taken before the parameter lock. Every update below happens
                // while both are held, so all of these values change together for one reply.
                lock (m_owner.InternalOwner.LockObject_1)
                {
                    lock (m_owner.LockObject_2)
                    {
                        KindredData<string> tempString = new KindredData<string>(timeStamp,dpiData.ParameterName,dpiData.ParameterName);
                        m_owner.m_Name.LastRead = tempString;
                        changeData.Add(new DataChangingDatum(tempString, m_owner.m_Name, resultInfo));

                        tempString = new KindredData<string>(timeStamp, dpiData.Units, dpiData.Units);
                        m_owner.m_Units.LastRead = tempString;
                        changeData.Add(new DataChangingDatum(tempString, m_owner.m_Units, resultInfo));

                        // The link value is stored through its own GetFullData2 and
                        // SetLastRead_Unlocked_1 calls, while the other scale fields set LastRead
                        // directly.
                        KindredData<ushort> tempUShort = m_owner.m_Link.GetFullData2(dpiData.DpiLink, timeStamp);
                        m_owner.m_Link.SetLastRead_Unlocked_1(tempUShort);
                        changeData.Add(new DataChangingDatum(tempUShort, m_owner.m_Link, resultInfo));

                        tempUShort = m_owner.m_Base.GetFullData(dpiData.Base, timeStamp);
                        m_owner.m_Base.LastRead = tempUShort;
                        changeData.Add(new DataChangingDatum(tempUShort, m_owner.m_Base, resultInfo));

                        tempUShort = m_owner.m_Divisor.GetFullData(dpiData.Divisor, timeStamp);
                        m_owner.m_Divisor.LastRead = tempUShort;
                        changeData.Add(new DataChangingDatum(tempUShort, m_owner.m_Divisor, resultInfo));

                        tempUShort = m_owner.m_Multiplier.GetFullData(dpiData.Multiplier, timeStamp);
                        m_owner.m_Multiplier.LastRead = tempUShort;
                        changeData.Add(new DataChangingDatum(tempUShort, m_owner.m_Multiplier, resultInfo));

                        KindredData<short> tempShort = m_owner.m_Offset.GetFullData(dpiData.Offset, timeStamp);
                        m_owner.m_Offset.LastRead = tempShort;
                        changeData.Add(new DataChangingDatum(tempShort, m_owner.m_Offset, resultInfo));

                        // Minimum, maximum and default are each stored in internal form first. The
                        // scaled copy and its change entry are added only when
                        // TryConvertInternalToScaled succeeds; otherwise the earlier scaled
                        // LastRead stays as it was.
                        DpiParameterData data = DpiParameterData.Create(dpiData.Minimum, m_owner.Descriptor);
                        KindredData<DpiParameterData> tempData = m_owner.GetFullInternalData(data, true, timeStamp);
                        m_owner.m_InternalMinimum.LastRead = tempData;
                        changeData.Add(new DataChangingDatum(tempData, m_owner.m_InternalMinimum, resultInfo));
                        if (m_owner.TryConvertInternalToScaled(tempData, true, out tempData).IsSuccess)
                        {
                            m_owner.m_ScaledMinimum.LastRead = tempData;
                            changeData.Add(new DataChangingDatum(tempData, m_owner.m_ScaledMinimum, resultInfo));
                        }

                        data = DpiParameterData.Create(dpiData.Maximum, m_owner.Descriptor);
                        tempData = m_owner.GetFullInternalData(data, true, timeStamp);
                        m_owner.m_InternalMaximum.LastRead = tempData;
                        changeData.Add(new DataChangingDatum(tempData, m_owner.m_InternalMaximum, resultInfo));
                        if (m_owner.TryConvertInternalToScaled(tempData, true, out tempData).IsSuccess)
                        {
                            m_owner.m_ScaledMaximum.LastRead = tempData;
                            changeData.Add(new DataChangingDatum(tempData, m_owner.m_ScaledMaximum, resultInfo));
                        }

                        data = DpiParameterData.Create(dpiData.Default, m_owner.Descriptor);
                        tempData = m_owner.GetFullInternalData(data, false, timeStamp);
                        m_owner.m_InternalDefault.LastRead = tempData;
                        changeData.Add(new DataChangingDatum(tempData, m_owner.m_InternalDefault, resultInfo));
                        if (m_owner.TryConvertInternalToScaled(tempData, false, out tempData).IsSuccess)
                        {
                            m_owner.m_ScaledDefault.LastRead = tempData;
                            changeData.Add(new DataChangingDatum(tempData, m_owner.m_ScaledDefault, resultInfo));
                        }

                        // The parameter value itself is only reported in the change list.
                        // m_BothValues, which pairs the internal and scaled forms, is updated only
                        // when scaling succeeds.
                        data = DpiParameterData.Create(dpiData.ParameterValue, m_owner.Descriptor);
                        KindredData<DpiParameterData> offlineValue = m_owner.GetFullInternalData(data, false, timeStamp);
                        changeData.Add(new DataChangingDatum(offlineValue, m_owner.m_InternalValue, resultInfo));
                        KindredData<DpiParameterData> scaledData;
                        if (m_owner.TryConvertInternalToScaled(offlineValue, false, out scaledData).IsSuccess)
                        {
                            changeData.Add(new DataChangingDatum(scaledData, m_owner.m_ScaledValue, resultInfo));

                            m_owner.m_BothValues.SetLastRead_Unlocked(new KindredData<BasicParameterValues>(readResponse.ReceiveTimeStamp,
                                new BasicParameterValues(offlineValue, scaledData)));
                        }

                        // readData is replaced only on success; a failed read passes the original
                        // change info to the base class unchanged.
                        readData = new DataChangingInfo(changeData);
                    }
                }
            }

            base.OnReadDone(readResponse, callback, readData);
        }

        /// <summary>
        /// Shows the parameter number and the device description, for example "Online Full #12 for:
        /// " followed by the description text.
        /// </summary>
        public override string ToString()
        {
            return "Online Full #" + m_owner.Number + " for: " + m_owner.InternalOwner.DeviceInfo.DeviceDescription;
        }
    }
}
