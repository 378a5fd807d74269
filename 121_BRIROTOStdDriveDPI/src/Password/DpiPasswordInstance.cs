/*
 * Holds one numbered password slot of a DpiPassword: its privilege flags, its access level text
 * and a DpiPasswordValue that reads and writes the password number. Initialize fills the
 * privileges and the text from saved data, from the connected device, or with empty defaults, and
 * records which source it used in initInfo. After each step it checks whether the progress task
 * was cancelled. Upload, download and configuration loading all go through the value object, which
 * reaches the device through this instance's owner.
 */
using System;

using ElnoVan;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.StdDrive.DPI.Config;
using BRIROTO.StdDrive.DPI.Utilities;

namespace BRIROTO.StdDrive.DPI.Password
{
    internal class DpiPasswordInstance : IDpiPasswordInstance
    {
        /// <summary>
        /// The field is internal so DpiPasswordValue can reach the owner's translator, port and
        /// device flags.
        /// </summary>
        internal DpiPassword m_owner;
        private DpiPasswordValue m_value;

        public DpiPasswordInstance(DpiPassword owner, ushort instance)
        {
            m_owner = owner;
            Instance = instance;

            // The owner must be set before this line, because DpiPasswordValue's constructor
            // passes owner.m_owner to its base.
            m_value = new DpiPasswordValue(this);
        }

        #region Initialization
        internal ResultInfo Initialize(DpiPassword.InitInformation initInfo)
        {
            ResultInfo ret = InitializePrivileges(initInfo);
            // Cancellation is checked before the step's result, so a cancelled run reports
            // cancellation even if the step failed.
            if (initInfo.ProgressTask.Cancel)
                return InitResult.GetCanceledResult();
            if (!ret.IsSuccess)
                return ret;

            ret = InitializeAccessLevelText(initInfo);
            if (initInfo.ProgressTask.Cancel)
                return InitResult.GetCanceledResult();

            return ret;
        }

        /// <summary>
        /// Refreshes only the language-dependent text. The privileges are left unchanged.
        /// </summary>
        internal ResultInfo InitLanguage(DpiPassword.InitInformation initInfo)
        {
            return InitializeAccessLevelText(initInfo);
        }

        private ResultInfo InitializePrivileges(DpiPassword.InitInformation initInfo)
        {
            if (initInfo.DbFromSaved)
            {
                // Instance numbers start at 1 and saved arrays at 0, so instance 1 reads index 0.
                Privileges = initInfo.ToLoad.Privileges[Instance - 1];
                initInfo.DidInitializeFrom |= InitializeFrom.Database;
            }
            else if (initInfo.DbFromConnection)
            {
                ResponseMessage<DpiPasswordPrivileges> response =
                    m_owner.Translator.ReadPrivileges(m_owner.Port.Number, m_owner.IsVirtualDevice, Instance);
                // On a failed read, Privileges keeps its previous value and the error is passed
                // back to Initialize.
                if (!response.ResultInfo.IsSuccess)
                    return response.ResultInfo;

                Privileges = response.ResponseData;
                initInfo.DidInitializeFrom |= InitializeFrom.Connection;
            }
            else
            {
                Privileges = 0;
            }

            return ResultInfo.GetSuccessResult();
        }

        private ResultInfo InitializeAccessLevelText(DpiPassword.InitInformation initInfo)
        {
            if (initInfo.LangFromSaved)
            {
                AccessLevelText = initInfo.LanguageData.LevelText[Instance - 1];
                initInfo.DidInitializeFrom |= InitializeFrom.Database;
            }
            else if (initInfo.LangFromConnection)
            {
                // The device's extended support bits choose which attribute to read: 4 (internal
                // text) on Unicode devices, 2 otherwise.
                bool unicode = DpiInterpreter.IsUnicode(m_owner.DeviceInfo.ExtendedSupportBits.LastRead.Value_Data);

                ResponseMessage<string> response;
                if(unicode)
                    response = m_owner.Translator.ReadIntnlLevelText(m_owner.Port.Number, m_owner.IsVirtualDevice, Instance);
                else
                    response = m_owner.Translator.ReadAccessLevelText(m_owner.Port.Number, m_owner.IsVirtualDevice, Instance);

                if (!response.ResultInfo.IsSuccess)
                    return response.ResultInfo;

                // Trailing nulls and white space are removed from the device text before it is
                // stored.
                AccessLevelText = response.ResponseData.TrimNullWhite();
                initInfo.DidInitializeFrom |= InitializeFrom.Connection;
            }
            else
            {
                AccessLevelText = string.Empty;
            }

            return ResultInfo.GetSuccessResult();
        }

        #endregion

        #region IDpiPasswordInstance Members

        public IDpiPassword Owner { get { return m_owner; } }

        public ushort Instance { get; private set; }

        public IDpiPasswordValue Value { get { return m_value; } }


        public string AccessLevelText { get; private set; }

        public DpiPasswordPrivileges Privileges { get; private set; }

        #endregion

        #region Implementation

        /// <summary>
        /// Sets the cached password to 0 with the given time stamp, without contacting the device.
        /// </summary>
        internal void OfflineReset(DateTime utcTimeStamp)
        {
            m_value.SetLastRead(0, utcTimeStamp);
        }

        #region Uploading

        internal ResultInfo UploadMissingConfigData(DpiConfigParsedData configData, LongTaskData taskData, MessagePriority priority)
        {
            // The password is read from the device only when the parsed configuration has no entry
            // with this value's id. If it has one, nothing is read.
            if (!configData.Contains(m_value.GetConfigId()))
            {
                var response = taskData.TryTask<KindredData<ushort>>(
                    m_value.SynchronousRead, priority);
                return response.ResultInfo;
            }

            return ResultInfo.GetSuccessResult();
        }

        internal ResultInfo UploadPiecemeal(LongTaskData taskData, MessagePriority priority)
        {
            var response = taskData.TryTask<KindredData<ushort>>(m_value.SynchronousRead, priority);
            return response.ResultInfo;
        }

        #endregion
        #region Downloading

        internal ResultInfo DownloadPiecemeal(LongTaskData taskData, MessagePriority priority)
        {
            // Writes back the value last read or loaded, so the cache has to be filled before a
            // download.
            var response = taskData.TryTask<ushort, KindredData<ushort>>(
                m_value.SynchronousWrite, m_value.LastRead.Value_Data, priority);
            return response.ResultInfo;
        }

        #endregion

        internal void LoadConfigData(ushort password, DateTime utcTimeStamp)
        {
            m_value.SetLastRead(password, utcTimeStamp);
        }
        #endregion
    }
}
