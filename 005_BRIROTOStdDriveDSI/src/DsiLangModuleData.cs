using System;
using System.Collections.Generic;
using BRIROTO.DataModel;
using BRIROTO.BasicObjects;
using ElnoVan;
using BRIROTO.DataModel.Storage;

namespace BRIROTO.StdDrive.DSI
{
    /// <summary>
    /// Module data whose display language initializes separately from the module itself, tracked
    /// through DisplayLanguage and DisplayLangInit.
    /// </summary>
    public abstract class DsiLangModuleData : DsiModuleData
    {
		private Object m_lockObj = new Object();
		/// <summary>
		/// Needed because the device module won't be done initializing when the device is first initialized
		/// Allows for seperate initialization of the Language
		/// </summary>
		public DsiLangModuleData(Guid dataGuid) : base(dataGuid)
		{
			DisplayLangInit = InitResult.GetUnstartedResult();
			DisplayLanguage = StdDrvLanguage.NoLanguage;
		}

		#region Initialization
		protected sealed override ResultInfo InitializeDsi(MelvizaModuleDataStore loadObject, System.Xml.XmlNode loadNode, ProgressTask progressTask, InitializeFrom canInitializeFrom, out InitializeFrom didInitializeFrom)
		{
			didInitializeFrom = InitializeFrom.NoSource;
			MelvizaModuleDataStore langObj;
			StdDrvLanguage lang;
			GetDriveLangLanguageData(out langObj, out lang);

			ResultInfo retResult;

			// Database is offered as a source only when a stored language object exists. The connection
			// is offered only when the drive can be read and the connection can fetch database data.
			InitializeFrom langCanInitializeFrom = InitializeFrom.NoSource;
			if (langObj.IsNotNull())
				langCanInitializeFrom |= InitializeFrom.Database;
			if (CanRead().CanWork == CanWork.Yes && Connection.CanGetDatabaseData)
				langCanInitializeFrom |= InitializeFrom.Connection;

			try
			{
				retResult = InitializeDsi(loadObject, langObj, loadNode, progressTask, canInitializeFrom, langCanInitializeFrom, out didInitializeFrom);
			}
			catch (Exception e)
			{
				// An exception becomes the result instead of propagating, and the language is
				// cleared.
				DisplayLanguage = StdDrvLanguage.NoLanguage;
				retResult = new ExceptionResult(e);
			}

			// The lock keeps DisplayLangInit and DisplayLanguage consistent with each other across
			// init, reload and load.
			lock (m_lockObj)
			{
				// Version0 stands in when there is no stored language object.
				Version langVer = Math2.Version0;
				if (langObj.IsNotNull())
				{
					langVer = langObj.SavedVersion;
				}
				DisplayLangInit = GetInitAmount(langVer, retResult, didInitializeFrom);

				if (retResult.IsSuccess)
				{
					// On success the language is taken from the value last read from the device,
					// not from the stored object.
					DisplayLanguage = DeviceInfo.Language.LastRead.Value_Data;
				}
				else
				{
					DisplayLanguage = StdDrvLanguage.NoLanguage;
				}
			}
			return retResult;
		}

		protected abstract ResultInfo InitializeDsi(MelvizaModuleDataStore dbObject, MelvizaModuleDataStore langObject, System.Xml.XmlNode loadNode, ProgressTask progressTask,
			InitializeFrom dbCanInitFrom, InitializeFrom langCanInitFrom, out InitializeFrom didInitializeFrom);

		protected internal abstract MelvizaModuleDataStore GetNewLanguageObj();

		protected abstract ResultInfo LoadLanguage(MelvizaModuleDataStore langData);
		#endregion

        #region Save
		protected abstract ResultInfo SaveLanguage(out MelvizaModuleDataStore saveObject);

		/// <summary>
		/// Saves this part's language data and tells which language it is in.
		/// </summary>
		internal ResultInfo SaveLang(out MelvizaModuleDataStore saveObject, out StdDrvLanguage language)
		{
			language = DisplayLanguage;
			return SaveLanguage(out saveObject);
		}

		/// <summary>
		/// The stored language data of this part in the drive's language, from the module's
		/// display language (null when it holds none).
		/// </summary>
		private void GetDriveLangLanguageData(out MelvizaModuleDataStore langObject, out StdDrvLanguage language)
		{
			langObject = null;
			language = StdDrvLanguage.None;
			List<DsiDisplayLanguage> displayLanguages;
			Owner.Data_GetAllOfInterface(out displayLanguages);
			if (displayLanguages.Count > 0)
			{
				displayLanguages[0].GetDriveLangData(this, out langObject, out language);
			}
		}
        #endregion

        #region Language
		/// <summary>
		/// This is used when the language data was loaded but the drive language is changed
		/// </summary>
		protected abstract ResultInfo ReloadLanguage(ProgressTask progressTask);

		public StdDrvLanguage DisplayLanguage
		{
			get;
			private set;
		}

		public InitResult DisplayLangInit
		{
			get;
			private set;
		}

		internal InitResult ReloadLang(ProgressTask progressTask)
		{
			// The result is canceled without touching the current language state when the drive
			// cannot be read.
			if ((CanRead().CanWork == CanWork.Yes && Connection.CanGetDatabaseData) == false)
				return InitResult.GetCanceledResult();

			ResultInfo retResult;
			try
			{
				// The language is set before reloading so the reload runs against the drive's
				// current language; it is reset below if the reload fails.
				DisplayLanguage = DeviceInfo.Language.LastRead.Value_Data;
				retResult = ReloadLanguage(progressTask);
			}
			catch (Exception e)
			{
				retResult = new ExceptionResult(e);
			}

			lock (m_lockObj)
			{
				// The data came from the device, so there is no stored version and Version0 is
				// recorded.
				DisplayLangInit = GetInitAmount(Math2.Version0, retResult, InitializeFrom.Device);

				if (DisplayLangInit.IsSuccess)
				{
					DisplayLanguage = DeviceInfo.Language.LastRead.Value_Data;
				}
				else
				{
					DisplayLanguage = StdDrvLanguage.NoLanguage;
				}
				return DisplayLangInit;
			}
		}

		internal InitResult LoadLang(MelvizaModuleDataStore langData, StdDrvLanguage language)
		{
			lock (m_lockObj)
			{
				// Language data is only applied once the module is fully initialized and data is
				// supplied. Otherwise the result is recorded as a success from no source, so the
				// requested language is still adopted below.
				if (InitResult.InitAmount == InitializedAmount.Fully && langData.IsNotNull())
				{
					ResultInfo retResult;
					try
					{
						DisplayLanguage = language;
						retResult = LoadLanguage(langData);
					}
					catch (Exception e)
					{
						retResult = new ExceptionResult(e);
					}
					DisplayLangInit = GetInitAmount(langData.SavedVersion, retResult, InitializeFrom.Database);
				}
				else
				{
					DisplayLangInit = GetInitAmount(Math2.Version0, ResultInfo.GetSuccessResult(), InitializeFrom.NoSource);
				}


				if (DisplayLangInit.IsSuccess)
				{
					DisplayLanguage = language;
				}
				else
				{
					DisplayLanguage = StdDrvLanguage.NoLanguage;
				}

				return DisplayLangInit;
			}
		}

		#endregion
	}
}
