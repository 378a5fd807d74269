/*
 * Holds the list of languages a drive supports as a readable value. Initialize first builds a
 * database list from a saved definition or, if allowed, a synchronous device read. It then sets
 * OfflineLanguages from that list or from the keys of the parameter-language map, depending on the
 * owner's NoLanguageParameter flag. An internal read returns OfflineLanguages. An async read asks
 * the translator; ReadCallback unwraps the token and InterpretRead turns the reply into
 * timestamped data with a display string.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Globalization;
using System.Text;

using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.StdDrive.DPI.Parameters;
using ElnoVan;


namespace BRIROTO.StdDrive.DPI.DeviceLanguage
{
    internal class DpiSupportedLanguagesValue : BasicReadableValue<ReadOnlyCollection<StdDrvLanguage>>,
                                                IDpiSupportedLanguagesValue
    {
        /// <summary>
        /// The concrete owner, kept for its translator, port, virtual-device flag and
        /// NoLanguageParameter flag.
        /// </summary>
        private DpiDeviceLanguageClass m_owner;
        /// <summary>
        /// Languages from a saved definition or a device read; recreated on each Initialize.
        /// </summary>
        private List<StdDrvLanguage> m_databaseLanguages;
        private Dictionary<StdDrvLanguage, int> m_parameterLanguages;


//State {Internal, IModuleData}

        public bool ObjectOnly { get; private set; }

        /// <summary>
        /// Languages the value reports without talking to the device; set only in Initialize.
        /// </summary>
        public ReadOnlyCollection<StdDrvLanguage> OfflineLanguages { get; private set; }


        public DpiSupportedLanguagesValue(DpiDeviceLanguageClass owner) : base(owner)
        {
            m_owner = owner;
        }


//Init {IModuleData}

        public ResultInfo Initialize(ProgressTask progressTask,
                                     DpiDeviceLanguageDefinitionData toLoad,
                                     InitializeFrom canInitializeFrom,
                                     Dictionary<StdDrvLanguage, int> parameterLanguages,
                                     ref InitializeFrom didInitializeFrom)
        {
            // The dictionary is kept by reference, so changes the owner makes to it later are
            // visible here.
            m_parameterLanguages = parameterLanguages;

            m_databaseLanguages = new List<StdDrvLanguage>();

            // A saved definition is used only when its saved version is at least Version1.
            bool knownOfflineLanguages = toLoad.IsNotNull() && toLoad.SavedVersion >= DpiModuleData.Version1;
            if (knownOfflineLanguages)
            {
                m_databaseLanguages.AddRange(toLoad.Languages);
                // ORs the flag in, keeping any flags already set by the caller's earlier steps.
                didInitializeFrom |= InitializeFrom.Default;
            }
            else if (canInitializeFrom.IsBitSetUInt32(InitializeFrom.CachedDatabase) &&
                     Owner.Translator.DataSourceVersion >= DpiModuleData.Version1)
            {
                //  load the data synchronously
                ResultInfo result = base.SynchronousRead(MessagePriority.Initialization).ResultInfo;
                // Cancellation is checked before the result, so a canceled task returns canceled
                // even if the read succeeded.
                if (progressTask.Cancel) return ResultInfo.GetCanceledResult();
                if (!result.IsSuccess) return result;

                // Copies the languages from LastRead, which the successful read has just produced.
                m_databaseLanguages.AddRange(LastRead.Value_Data);
                didInitializeFrom |= InitializeFrom.CachedDatabase;
            }

            //  initialize the total list of supported languages
            if (m_owner.NoLanguageParameter)
            {
                // ReadOnlyCollection wraps the list without copying it, so OfflineLanguages
                // reflects m_databaseLanguages.
                OfflineLanguages = new ReadOnlyCollection<StdDrvLanguage>(m_databaseLanguages);
            }
            else
            {
                //  get the set of supported languages from the parameter language codes
                OfflineLanguages = new ReadOnlyCollection<StdDrvLanguage>(new List<StdDrvLanguage>(m_parameterLanguages.Keys));
            }

            return ResultInfo.GetSuccessResult();
        }


//Read {internal}

        protected override void AsyncRead(MessagePriority priority,
                                          object userToken,
                                          Response<KindredData<ReadOnlyCollection<StdDrvLanguage>>> callback)
        {
            // UpdateToken bundles the caller's token and callback so ReadCallback can recover both
            // from the translator's response.
            m_owner.Translator.ReadSupportedLanguages(m_owner.Port.Number, m_owner.IsVirtualDevice,
                                                      new UpdateToken<ReadOnlyCollection<StdDrvLanguage>>(userToken,
                                                                                                          callback),
                                                      priority, ReadCallback);
        }

        protected override KindredData<ReadOnlyCollection<StdDrvLanguage>> InternalRead(DateTime utcTimeStamp)
        {
            // The lock keeps building and storing LastRead together relative to other holders of
            // LockObject.
            lock (this.LockObject)
            {
                // Serves the offline list, timestamped with the given time, without contacting the
                // device.
                var lastRead = GetFullData(OfflineLanguages, utcTimeStamp);

                LastRead = lastRead;

                return lastRead;
            }
        }

        protected override void OnReadDone(ResponseMessage<KindredData<ReadOnlyCollection<StdDrvLanguage>>> readResponse,
                                           Response<KindredData<ReadOnlyCollection<StdDrvLanguage>>> callback,
                                           DataChangingInfo readData)
        {
            base.OnReadDone(readResponse, callback, readData);
        }


//Read {private}

        private void ReadCallback(ResponseMessage<List<StdDrvLanguage>> response)
        {
            // Unpacks the token created in AsyncRead so the interpreted result reaches the
            // original callback with the original token.
            var info = (UpdateToken<ReadOnlyCollection<StdDrvLanguage>>)response.UserToken;
            ReadHandled(InterpretRead(info.UserToken, response), info.Callback);
        }


//Access {External, IModuleData}

        public IDpiDeviceLanguageClass Owner { [DebuggerStepThrough] get { return m_owner; } }

        public DataUsage DataUsage { [DebuggerStepThrough] get { return DataUsage.InSystem; } }

        public IReadableValue ReadSource { [DebuggerStepThrough] get { return this; } }


//Internal Methods {private}

        private string GetDisplayStr(IList<StdDrvLanguage> languages)
        {
            StringBuilder sb = new StringBuilder();
            bool first = true;
            foreach (StdDrvLanguage lang in languages)
            {
                if (!first)
                {
                    sb.Append(CultureInfo.CurrentUICulture.TextInfo.ListSeparator + " ");
                }
                first = false;

                sb.Append(lang);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Builds the display text by joining languages with the UI culture's list separator and a
        /// space; with separator "," two languages A and B give "A, B", and an empty list gives "".
        /// </summary>
        protected override KindredData<ReadOnlyCollection<StdDrvLanguage>> GetFullData(ReadOnlyCollection<StdDrvLanguage> data, DateTime timeStamp)
        {
            StringBuilder sb = new StringBuilder();
            bool first = true;
            foreach (StdDrvLanguage lang in data)
            {
                if (!first)
                {
                    sb.Append(CultureInfo.CurrentUICulture.TextInfo.ListSeparator + " ");
                }
                first = false;

                sb.Append(lang);
            }
            return new KindredData<ReadOnlyCollection<StdDrvLanguage>>(timeStamp, data, sb.ToString());
        }

        private ResponseMessage<KindredData<ReadOnlyCollection<StdDrvLanguage>>> InterpretRead(object userToken, 
                                                                                               ResponseMessage<List<StdDrvLanguage>> response)
        {
            // The new response is built from the raw one, and its token is replaced with the
            // caller's original token.
            var interpretedResponse = new ResponseMessage<KindredData<ReadOnlyCollection<StdDrvLanguage>>>(response);
            interpretedResponse.UserToken = userToken;

            if (response.ResultInfo.IsSuccess)
            {
                // Wraps the device list read-only and timestamps it with the receive time.
                interpretedResponse.ResponseData = GetFullData(new ReadOnlyCollection<StdDrvLanguage>(response.ResponseData),
                                                               response.ReceiveTimeStamp);
            }
            else
            {
                // On failure no data is set, and the error header names the port that failed.
                interpretedResponse.ResultInfo.ErrorMessage.Header = String.Format(Properties.Resources.CantGetSupportedLang_Header,
                                                                                   m_owner.Port.Number);
            }

            return interpretedResponse;
        }
    }
}
