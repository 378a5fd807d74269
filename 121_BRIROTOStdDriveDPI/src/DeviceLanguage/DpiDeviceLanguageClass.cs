/*
 * Reads the drive's language settings from its definition XML and exposes three values: the
 * current language, whether a language was selected, and the supported languages. InitializeDpi
 * parses the XML into a map from language to parameter value and sets NoLanguageParameter before
 * the supported-languages value reads that flag to choose its list. The current language learns
 * about drive parameters once they are fully initialized. That happens either right away in
 * InitializeDpi or later in ModulesInitialized, whichever sees the parameter module ready. The
 * config members move the language between the device, saved config objects and download pieces,
 * and the upload paths read it from the device.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Xml;

using log4net;

using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.DataModel.Storage;
using BRIROTO.StdDrive.DPI.Config;
using BRIROTO.StdDrive.DPI.Parameters;
using ElnoVan;


namespace BRIROTO.StdDrive.DPI.DeviceLanguage
{
    /// <summary>
    /// Module data for the drive language, combining DPI module behavior with the config, load and
    /// definition interfaces.
    /// </summary>
    internal class DpiDeviceLanguageClass : DpiModuleData, 
                                            IDpiDeviceLanguageClass, IDpiLoadModuleData, IDefinitionModuleData
    {
        internal const string IDpiDeviceLanguageGuid = "DCAFE153-943C-4BA9-91C8-52073041F1AA";

        private static ILog logger = LogManager.GetLogger(typeof(DpiDeviceLanguageClass));

        /// <summary>
        /// Owned value objects, created once in the constructor with this instance as their owner
        /// and filled in InitializeDpi.
        /// </summary>
        private DpiLanguageValue m_language;
        private DpiLanguageWasSelectedValue m_languageWasSelected;
        private DpiSupportedLanguagesValue m_supportedLanguages;


//Init {IMelvizaModule}

        public DpiDeviceLanguageClass()
            : base(new Guid(IDpiDeviceLanguageGuid))
        {
            m_language = new DpiLanguageValue(this);
            m_languageWasSelected = new DpiLanguageWasSelectedValue(this);
            m_supportedLanguages = new DpiSupportedLanguagesValue(this);
        }


//Init {IDPIModuleData}

        protected override ResultInfo InitializeDpi(MelvizaModuleDataStore loadObject,
                                                    XmlNode loadNode,
                                                    ProgressTask progressTask,
                                                    InitializeFrom canInitializeFrom,
                                                    out InitializeFrom didInitializeFrom)
        {
            // Starts at None; the supported-languages initialization ORs in flags, and the value
            // becomes Module if nothing else was set.
            didInitializeFrom = InitializeFrom.None;

            bool objectOnly = false;

            // Null when loadObject is absent or of another type; the supported-languages value
            // then falls back to a database read or an empty list.
            var definitionData = loadObject as DpiDeviceLanguageDefinitionData;

            //  the language parameter which controls the language change
            Dictionary<StdDrvLanguage, int> parameterLanguages = new Dictionary<StdDrvLanguage, int>();
            UInt16 languageParameterNum = 0;

            // In boot mode the method returns success with didInitializeFrom still None and none
            // of the three values initialized.
            if (DpiInterpreter.IsInBootMode(DeviceInfo.SupportBits.LastRead.Value_Data))
            {
                //  no data is defined for bootloaders
                return ResultInfo.GetSuccessResult();
            }

            //  parse the data
            foreach (XmlNode childNode in loadNode.ChildNodes)
            {
                switch (childNode.Name)
                {
                    case "LanguageParameter":
                    {
                        // An unparsable parameter number is reset to 0, the same value as when no
                        // LanguageParameter node appears.
                        if (!UInt16.TryParse(childNode.InnerText, out languageParameterNum))
                        {
                            languageParameterNum = 0;
                        }
                    } break;

                    case "StdDrvLanguage":
                    {
                        int stdLang;
                        // The inner text is the parameter value for this language; an unparsable
                        // one skips the node through the foreach's continue.
                        if (!Int32.TryParse(childNode.InnerText, out stdLang)) continue;

                        int code;
                        // The parse result is ignored, so an unparsable EnumValue leaves code at 0
                        // and the entry is keyed by language 0.
                        Int32.TryParse(childNode.Attributes["EnumValue"].Value, out code);
                        // The cast keeps only the low byte, so an EnumValue of 257 becomes
                        // language 1; Dictionary.Add throws ArgumentException if two nodes map to
                        // the same language.
                        parameterLanguages.Add((StdDrvLanguage)(byte)code, stdLang);
                    } break;

                    case "ObjectOnly":
                    {
                        if (!Boolean.TryParse(childNode.InnerText, out objectOnly))
                        {
                            objectOnly = false;
                        }
                    } break;
                }
            }

            // Must be set before m_supportedLanguages.Initialize, which reads this flag to pick
            // the database list or the parameter-map keys.
            NoLanguageParameter = objectOnly;

            //  initialize the supported language
            var languagesResult = m_supportedLanguages.Initialize(progressTask,
                                                                  definitionData, canInitializeFrom,
                                                                  parameterLanguages,
                                                                  ref didInitializeFrom);
            // A failed or canceled supported-languages load aborts before the language values are
            // initialized.
            if (!languagesResult.IsSuccess) return languagesResult;


            //  initialize the language and the languageWasSelected
            m_language.Initialize(languageParameterNum, parameterLanguages);

            m_languageWasSelected.Initialize();


            //  if we haven't initialized from anything, that's fine
            if (didInitializeFrom == InitializeFrom.None)
            {
                didInitializeFrom = InitializeFrom.Module;
            }
            
            //  if the language parameter is already initialized, call
            var langParameter = Owner.Data_GetValue_NoInitialize<IDpiParameterClass>();
            // If the parameter module is already fully initialized, the language is hooked to it
            // now, because ModulesInitialized may already have run.
            if (langParameter.InitResult.InitAmount == InitializedAmount.Full)
            {
                m_language.ParametersInitialized();
            }

            return ResultInfo.GetSuccessResult();
        }

        public bool NoLanguageParameter
        {
            get;
            private set;
        }

        protected override CacheableObject CloneWithoutData()
        {
            return new DpiDeviceLanguageClass();
        }

        internal new IDpiDeviceLanguageTranslator Translator
        {
            [DebuggerStepThrough]
            get { return base.Translator as IDpiDeviceLanguageTranslator; }
        }


//Access {IConfig}

        public ResultInfo SetDataFromUpload(bool resetToDefaultByDefault, DpiConfigParsedData data)
        {
            // The parsed upload data goes to the language value; listeners are notified even if
            // applying it fails, and then the result is returned.
            var result = m_language.ApplyValue(resetToDefaultByDefault, data);

            FireDataRead(new DataChangingInfo());
            return result;
        }

        public uint UploadConfigLoadRatio
        {
            get { return 1; }
        }

        public uint NonConfigLoadRatio
        {
            get { return 0; }
        }
        
        public ResultInfo UploadPiecemeal(LongTaskData taskData, DpiUploadDataOptions options, MessagePriority priority)
        {
            ResultInfo result;
            // Each entry is one synchronous device read, queued according to the option bits and
            // run in order.
            List<Func<MessagePriority, ResponseMessage>> calls = new List<Func<MessagePriority, ResponseMessage>>();
            //check if the data will be uploaded during initialize
            if (options.IsBitSetUInt32(DpiUploadDataOptions.ConfigData))
            {
                calls.Add(m_language.SynchronousRead);
            }
            // The was-selected flag is read only when it is requested and the device supports it.
            if (options.IsBitSetUInt32(DpiUploadDataOptions.NonConfigData) && LanguageWasSelected.IsSupported)
            {
                calls.Add(LanguageWasSelected.SynchronousRead);
            }

            for (int i = 0; i < calls.Count; i++)
            {
                // The first failed read stops the loop and returns its result; later reads are not
                // attempted.
                result = taskData.TryTask(calls[i], priority).ResultInfo;
                if (!result.IsSuccess)
                {
                    return result;
                }
                // Progress is reported before i is counted as done: with two calls it goes to 0.0
                // after the first and 0.5 after the second.
                taskData.ProgressTask.UpdateCompletion(1.0 * i / calls.Count, taskData.ProgressTask.CurrentTask);
            }

            return ResultInfo.GetSuccessResult();
        }
        
        public List<DpiConfigDataPiece> GetDownloadData(DpiConfigParsedData requiredData, bool includeDefaultData)
        {
            var result = new List<DpiConfigDataPiece>();

            // A null piece means the language has nothing to contribute for these options, so the
            // list stays empty.
            var langPiece = m_language.GetConfigPart(requiredData, includeDefaultData);
            if (!ReferenceEquals(langPiece, null))
            {
                result.Add(langPiece);
            }

            return result;
        }

        public void LoadConfigData(MelvizaModuleDataStore loadObject, LoadConfigOptions options)
        {
            // A direct cast, so a store of another type throws InvalidCastException.
            var dataSrc = (DpiDeviceLanguageConfigData)loadObject;
            m_language.SetLastRead(dataSrc.Language, dataSrc.UtcTimeStamp);

            FireDataRead(new DataChangingInfo());
        }

        public MelvizaModuleDataStore SaveConfigData()
        {
            return SaveConfigData(SaveConfigOptions.None);
        }

        /// <summary>
        /// The options are not used; only the last-read language value is stored.
        /// </summary>
        public MelvizaModuleDataStore SaveConfigData(SaveConfigOptions options)
        {
            var lang = m_language.LastRead;
            return new DpiDeviceLanguageConfigData
            {
                Language = lang.Value_Data
            };
        }

        public void ResetInternalValues(DateTime utcTimeStamp) { }

        public MelvizaModuleDataStore GetNewConfigObj()
        {
            return new DpiDeviceLanguageConfigData();
        }


//Access {IDefinition}

        public MelvizaModuleDataStore SaveDefinitionData()
        {
            // The offline languages are copied into a new list so the saved object does not hold
            // the read-only wrapper.
            return new DpiDeviceLanguageDefinitionData
            {
                Languages = new List<StdDrvLanguage>(SupportedLanguages.OfflineLanguages)
            };
        }

        public uint DefinitionLoadRatio
        {
            get { return 1; }
        }

        public MelvizaModuleDataStore GetNewDefinitionObj()
        {
            return new DpiDeviceLanguageDefinitionData();
        }


//Access {IDPIDeviceLanguageClass}

        public IDpiLanguageValue Language { get { return m_language; } }

        public IDpiSupportedLanguagesValue SupportedLanguages { get { return m_supportedLanguages; } }

        public IDpiLanguageWasSelectedValue LanguageWasSelected { get { return m_languageWasSelected; } }

        /// <summary>
        /// Runs after other modules initialize; each parameter-class module in the list triggers
        /// the language's parameter hookup.
        /// </summary>
        protected override void ModulesInitialized(IList<ModuleData> moduleData)
        {
            base.ModulesInitialized(moduleData);

            //  nothing to finish up unless fully initialized
            if (InitResult.InitAmount != InitializedAmount.Full) return;

            foreach (var module in moduleData)
            {
                if (module is IDpiParameterClass)
                {
                    m_language.ParametersInitialized();
                }
            }
            
        }


//Imp {IFlashDpiExtraConfigLoadModule}

        public ResponseMessage<uint> GetUploadExtraConfigLoadRatio(LongTaskData taskData, MessagePriority priority)
        {
            // Reports no extra upload work, with DateTime.MinValue as its timestamp.
            return new ResponseMessage<uint>(0, DateTime.MinValue);
        }

        public uint DownloadExtraConfigLoadRatio
        {
            get { return 0; }
        }

        public ResultInfo UploadExtraConfigData(DpiConfigParsedData configData, LongTaskData taskData, MessagePriority priority)
        {
            // Identifier of the language message, used to tell whether the parsed config already
            // carries the language.
            var languageId = (DpiConfigId)DpiDeviceLanguageDpiTranslator.MessageLanguageCode(Port.Number, IsVirtualDevice, MessagePriority.High);

            // The language is read here only when config data exists and lacks it; a null
            // configData means nothing is uploaded.
            if (configData.IsNotNull() && !configData.Contains(languageId))
            {
                //  upload the language
                var result = taskData.TryTask(Language.SynchronousRead, priority).ResultInfo;
                if (!result.IsSuccess) return result;
            }

            return ResultInfo.GetSuccessResult();
        }

        public ResultInfo DownloadExtraConfigData(LongTaskData taskData, MessagePriority priority)
        {
            //nothing to download
            return ResultInfo.GetSuccessResult();
        }

        /// <summary>
        /// Explicit interface implementations that forward to the base class's cache handling.
        /// </summary>
        void IConfigModuleData.PushConfigDataToBaseCache(LoadConfigOptions options)
        {
            base.PushConfigDataToBaseCache(options);
        }

        void IConfigModuleData.ResetConfigDataFromBaseCache(LoadConfigOptions options)
        {
            base.ResetConfigDataFromBaseCache(options);
        }
    }
}
