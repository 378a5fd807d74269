namespace BRIROTO.StdDrive.DPI.DisplayLanguage
{
    using System;
    using System.Linq;
    using System.Xml;
    using BRIROTO.BasicObjects;
    using BRIROTO.DataModel;
    using BRIROTO.DataModel.Storage;
    using ElnoVan;

    /// <summary>A Parent class to add Display Language information to DPI Module Data Classes.</summary>
    public abstract partial class DpiLangModuleData : DpiModuleData
    {
        #region Fields and Constructors
        private object m_lockObj = new object();

        public DpiLangModuleData(Guid dataGuid)
            : base(dataGuid)
        {
            this.DisplayLangInit = InitResult.GetUnstartedResult();
            this.DisplayLanguage = StdDrvLanguage.Unknown;
        }
        #endregion

        #region Implementing Abstract/Virtual Implementations of DpiModuleData
        protected sealed override ResultInfo InitializeDpi(MelvizaModuleDataStore loadObject, XmlNode loadNode,
            ProgressTask progressTask, InitializeFrom canInitializeFrom, out InitializeFrom didInitializeFrom)
        {
            didInitializeFrom = InitializeFrom.None;

            MelvizaModuleDataStore langObject;
            StdDrvLanguage language;
            this.GetDriveLangLanguageData(out langObject, out language);

            ResultInfo result;
            InitializeFrom langCanInitFrom = InitializeFrom.None;
            // Language data can load from the file only if a stored language object exists, and
            // from the connection only when the drive can be read and the connection supplies
            // database data (as ModuleData sets the module's own sources).
            if (langObject.IsNotNull()) { langCanInitFrom |= InitializeFrom.File; }
            if (CanRead().CanWork == CanWork.Yes && this.Connection.CanGetDatabaseData)
            {
                langCanInitFrom |= InitializeFrom.Connection;
            }

            try
            {
                result = this.InitializeDpi(loadObject, langObject, loadNode, progressTask, canInitializeFrom,
                    langCanInitFrom, out didInitializeFrom);
            }
            catch (Exception ex)
            {
                // An exception leaves the language Unknown and is returned as the result instead
                // of being thrown.
                this.DisplayLanguage = StdDrvLanguage.Unknown;
                result = new ExceptionResult(ex);
            }

            // The lock makes DisplayLangInit and DisplayLanguage change together, so no caller
            // sees a new init state with the old language.
            lock (m_lockObj)
            {
                // With no stored language object, version 0 is used for the init amount.
                Version savedVersion = Math2.Version0;
                if (langObject.IsNotNull()) { savedVersion = langObject.SavedVersion; }
                this.DisplayLangInit = this.GetInitAmount(savedVersion, result, didInitializeFrom);
                if (result.IsSuccess) { this.DisplayLanguage = this.DeviceLanguage.Language.LastRead.Value_Data; }
                else { this.DisplayLanguage = StdDrvLanguage.Unknown; }
            }

            return result;
        }
        #endregion

        #region Abstract/Virtual methods that well-implemented Drive Types must implement/override
        protected abstract ResultInfo InitializeDpi(MelvizaModuleDataStore dbObject, MelvizaModuleDataStore langObject,
            XmlNode loadNode, ProgressTask progressTask, InitializeFrom dbCanInitFrom, InitializeFrom langCanInitFrom,
            out InitializeFrom didInitializeFrom);

        /// <summary>Creates a new object that will store language data for each module, if one doesn't already exist.</summary>
        /// <returns>The new child data object.</returns>
        protected internal abstract MelvizaModuleDataStore GetNewLanguageObj();

        /// <summary>Called during Download to convert the object the child drive uses to store language data to disk.</summary>
        protected abstract ResultInfo LoadLanguage(MelvizaModuleDataStore langData);

        /// <summary>Called during Upload to convert the object the child drive uses to save language data to disk to use on the device.</summary>
        /// <returns>SuccessResult (with the object containing the language data) if successful; ResultInfo on failure.</returns>
        protected abstract ResultInfo SaveLanguage(out MelvizaModuleDataStore saveObject);

        /// <summary>Called during Database reload to update language data from its AutoDetectSource, if so.</summary>
        protected abstract ResultInfo ReloadLanguage(ProgressTask progressTask);
        #endregion

        #region Parts of this Module Data and Input/Output Objects used to indicate Display Language Info
        /// <summary>The Drive's current Display Language (which the drive reports).</summary>
        public StdDrvLanguage DisplayLanguage { get; private set; }

        /// <summary>The initialization state of the Display Language portion of this Module Data.</summary>
        public InitResult DisplayLangInit { get; private set; }
        #endregion

        #region Actions this module data can take to update Language
        internal InitResult ReloadLang(ProgressTask progressTask)
        {
            // A reload needs a readable drive and database access; otherwise it is canceled and
            // the current language state stays as it is.
            if (!(this.CanRead().CanWork == CanWork.Yes && this.Connection.CanGetDatabaseData))
            {
                return InitResult.GetCanceledResult();
            }

            ResultInfo result;
            try
            {
                //Use our new language if we're going to successfully reload language.
                this.DisplayLanguage = this.DeviceLanguage.Language.LastRead.Value_Data;
                result = this.ReloadLanguage(progressTask);
            }
            catch (Exception ex) { result = new ExceptionResult(ex); }

            lock (m_lockObj)
            {
                // A reload always counts as initializing from the database, with version 0.
                this.DisplayLangInit = this.GetInitAmount(Math2.Version0, result, InitializeFrom.Database);
                if (this.DisplayLangInit.IsSuccess) { this.DisplayLanguage = this.DeviceLanguage.Language.LastRead.Value_Data; }
                else { this.DisplayLanguage = StdDrvLanguage.Unknown; }
                return this.DisplayLangInit;
            }
        }

        internal InitResult LoadLang(MelvizaModuleDataStore langData, StdDrvLanguage language)
        {
            ResultInfo result;
            lock (m_lockObj)
            {
                // Stored language data is applied only once the module is fully initialized;
                // otherwise the state is set as if nothing was loaded, and the language becomes
                // Unknown unless that counts as full initialization.
                if ((this.InitResult.InitAmount == InitializedAmount.FullyInitialized) && langData.IsNotNull())
                {
                    try
                    {
                        // The language is set before LoadLanguage runs so the loader can see it;
                        // line 596 then resets it to Unknown if loading fails.
                        this.DisplayLanguage = language;
                        result = this.LoadLanguage(langData);
                    }
                    catch (Exception ex) { result = new ExceptionResult(ex); }

                    this.DisplayLangInit = this.GetInitAmount(langData.SavedVersion, result, InitializeFrom.File);
                }
                else { this.DisplayLangInit = this.GetInitAmount(Math2.Version0, ResultInfo.GetSuccessResult(), InitializeFrom.None); }

                if (this.DisplayLangInit.InitAmount == InitializedAmount.FullyInitialized) { this.DisplayLanguage = language; }
                else { this.DisplayLanguage = StdDrvLanguage.Unknown; }
                return this.DisplayLangInit;
            }
        }

        /// <summary>Converts this module's language data for saving, with the language it is in.</summary>
        internal ResultInfo SaveLang(out MelvizaModuleDataStore langData, out StdDrvLanguage language)
        {
            lock (m_lockObj)
            {
                language = this.DisplayLanguage;
                try { return this.SaveLanguage(out langData); }
                catch (Exception ex)
                {
                    langData = null;
                    language = StdDrvLanguage.Unknown;
                    return new ExceptionResult(ex);
                }
            }
        }

        /// <summary>
        /// The language data saved for this module in the file of the drive's language (null when
        /// there is none), and that language.
        /// </summary>
        private void GetDriveLangLanguageData(out MelvizaModuleDataStore langObject, out StdDrvLanguage language)
        {
            langObject = null;
            language = this.DeviceLanguage.Language.LastRead.Value_Data;
            DpiDisplayLanguage displayLanguage;
            if (base.Owner.Data_TryGetValue(out displayLanguage))
            {
                displayLanguage.TryGetInitDriveLang(this, out langObject);
            }
        }
        #endregion
    }
}
