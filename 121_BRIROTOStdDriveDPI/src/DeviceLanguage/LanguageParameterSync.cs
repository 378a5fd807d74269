/*
 * Keeps the drive's language value and a drive parameter that encodes it in step, in both
 * directions. The constructor builds a reverse map from parameter value to language and subscribes
 * to the parameter's updates. Parameter updates set the language through
 * UpdateLanguageForParameter, and UpdateParameterForLanguage writes the parameter when the
 * language changes. In each direction the newer timestamp wins. m_synchronizing blocks a change
 * made by one direction from being echoed back by the other while it is still running.
 */
using System;
using System.Collections.Generic;

using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.StdDrive.DPI.BasicParameters;
using BRIROTO.StdDrive.DPI.DataTypes;
using BRIROTO.StdDrive.DPI.Parameters;
using ElnoVan;


namespace BRIROTO.StdDrive.DPI.DeviceLanguage
{
    internal class LanguageParameterSync
    {
        /// <summary>
        /// The language value being synchronized; its LastRead is updated and its owner fires the
        /// change events.
        /// </summary>
        private DpiLanguageValue m_owner;

        private IDpiParameterInstance m_parameter;
        private IDictionary<StdDrvLanguage, int> m_langToPar;
        /// <summary>
        /// Built from m_langToPar, so two languages with the same parameter value make the
        /// constructor throw on Add.
        /// </summary>
        private IDictionary<int, StdDrvLanguage> m_parToLang;
        private Response<StdDrvLanguage> m_callback;
        private DirectUpdate m_update = new DirectUpdate();
        /// <summary>
        /// Set for the whole of either update method; a nested call in either direction returns
        /// canceled at once.
        /// </summary>
        private bool m_synchronizing;

        public LanguageParameterSync(DpiLanguageValue owner,
                                     IDpiParameterInstance languageParameter,
                                     IDictionary<StdDrvLanguage, int> langToPar,
                                     Response<StdDrvLanguage> callback)
        {
            m_owner = owner;
            m_parameter = languageParameter;
            m_callback = callback;
            m_langToPar = langToPar;

            m_parToLang = new Dictionary<int, StdDrvLanguage>();
            foreach (var item in m_langToPar)
            {
                m_parToLang.Add(item.Value, item.Key);
            }

            // With no parameter instance the maps are built but no update subscription is made,
            // and every update call returns canceled.
            if (m_parameter.IsNull()) return;
            m_update.CallbackData = CallbackData.AsyncRead;
            m_update.Items.Add(languageParameter.InternalValue);
            m_update.Update += Parameter_Update;
        }

        private void Parameter_Update(object sender, EventArgs<DirectUpdateInfo> e)
        {
            // Only updates from the parameter's own value are handled; other sources on the
            // DirectUpdate are ignored.
            if (e.Value.DataSource.RefEquals(m_parameter.InternalValue))
            {
                UpdateLanguageForParameter((KindredData<DpiParameterData>)e.Value.Data);
            }
        }


        public ResultInfo UpdateParameterForLanguage(KindredData<StdDrvLanguage> langValue)
        {
            //language parameter must already be initialized
            if (m_parameter.IsNull())
            {
                return ResultInfo.GetCanceledResult();
            }
            if (m_synchronizing)
            {
                return ResultInfo.GetCanceledResult();
            }

            m_synchronizing = true;

            try
            {
                var paramLastRead = m_parameter.InternalValue.LastRead.UtcTimeStamp;
                //  only change the parameter value if the language is newer
                if (langValue.UtcTimeStamp <= paramLastRead)
                {
                    return ResultInfo.GetCanceledResult();
                }
                int newParamValue;
                // A language missing from the map has no parameter value, so an error is returned
                // and nothing is written.
                if (!m_langToPar.TryGetValue(langValue.Value_Data, out newParamValue))
                {
                    return new ResultInfo(new ResultInfoErrorText(Properties.Resources.CantWriteNextLang_Header, String.Empty));
                }

                //  write the language to the parameter
                return m_parameter.InternalValue.SynchronousWrite(DpiParameterData.Create((uint)newParamValue, m_parameter.Descriptor), MessagePriority.High).ResultInfo;
            }
            finally
            {
                m_synchronizing = false;
            }
        }

        private ResultInfo UpdateLanguageForParameter(KindredData<DpiParameterData> paramValue)
        {

            if (m_synchronizing)
            {
                return ResultInfo.GetCanceledResult();
            }

            m_synchronizing = true;

            try
            {
                var currentLang = m_owner.LastRead.UtcTimeStamp;
                // A parameter that is not newer is ignored, unless the language was never read
                // (DateTime.MinValue), in which case any parameter value is accepted.
                if (paramValue.UtcTimeStamp <= currentLang && currentLang != DateTime.MinValue)
                {
                    return ResultInfo.GetCanceledResult();
                }
                StdDrvLanguage newValue;
                if (!m_parToLang.TryGetValue((int)paramValue.Value_Data.GetUIntToWrite(), out newValue))
                {
                    // An unknown parameter value still sets the language, to
                    // default(StdDrvLanguage) with the parameter's timestamp, and notifies
                    // listeners before the error is returned.
                    m_owner.SetLastRead(default(StdDrvLanguage), paramValue.UtcTimeStamp);
                    ((DataManager)m_owner.Owner).FireDataRead(new DataChangingDatum(m_owner.GetFullData2(default(StdDrvLanguage), paramValue.UtcTimeStamp),
                                                                                  m_owner,
                                                                                  ResultInfo.GetSuccessResult()));
                    return new ResultInfo(new ResultInfoErrorText(Properties.Resources.CantWriteNextLang_Header, String.Empty));
                }

                // The language takes the parameter's timestamp, so a later
                // UpdateParameterForLanguage with this value is not newer and does not write back.
                m_owner.SetLastRead(newValue, paramValue.UtcTimeStamp);
                ((DataManager)m_owner.Owner).FireDataRead(new DataChangingDatum(m_owner.GetFullData2(newValue, paramValue.UtcTimeStamp), m_owner, ResultInfo.GetSuccessResult()));
                return ResultInfo.GetSuccessResult();
            }
            finally
            {
                m_synchronizing = false;
            }
        }
    }
}
