/*
 * Holds a drive's file and group tree, keyed by file number, and builds it during initialization
 * from saved definition data or from a file count read from the device. InitializeDsi decides the
 * source, and LoadFileGroups then creates the files 1..N in order, giving each file its own
 * progress subtask. Language data moves through the files by position, so the save and load orders
 * must match. The configuration members act only on groups whose descriptor has the configurable
 * bit. They read, write, reset or transfer those groups one by one and fire a data-read event
 * after bulk changes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml;
using log4net;
using BRIROTO.BasicObjects;
using BRIROTO.Comm;
using BRIROTO.Comm.Message;
using BRIROTO.DataModel;
using BRIROTO.DataModel.Storage;
using BRIROTO.StdDrive.DSI.FileGroup;
using ElnoVan;

namespace BRIROTO.StdDrive.DSI
{
	internal class DsiFileGroups : DsiLangModuleData, IDsiFileGroups, IDsiConfigModuleData
	{
		private static readonly ILog logger = LogManager.GetLogger(typeof(DsiFileGroups));

		internal const string IDsiFileGroupsGuid = "46bcb807-5b00-4f0d-9a8c-aec8bebe0bc7";

		/// <summary>
		/// Keyed by file number, which LoadFileGroups assigns as 1..N; the sorted order is the
		/// order every loop and every positional language list uses.
		/// </summary>
		private SortedList<ushort, IDsiFile> m_files;
		/// <summary>
		/// Read-only wrapper over m_files itself, so it shows later additions; callers get this
		/// view and never the mutable list.
		/// </summary>
		private ReadOnlySortedList<ushort, IDsiFile> m_roFiles;

		public DsiFileGroups() : this(new Guid(IDsiFileGroupsGuid)) { }

		internal DsiFileGroups(Guid dataGuid)
			: base(dataGuid)
		{
			m_files = new SortedList<ushort, IDsiFile>();
			m_roFiles = new ReadOnlySortedList<ushort, IDsiFile>(m_files);
		}

		internal IDsiFileGroupsTranslator FileGroupsTranslator => Translator as IDsiFileGroupsTranslator;

		internal IDsiParameters Parameters { get; private set; }

		protected override Version ObjectVersion => Version2_PF520;

		public ReadOnlySortedList<ushort, IDsiFile> Files => m_roFiles;

		protected internal override MelvizaModuleDataStore GetNewLanguageObj() => new DsiFileGroupsLanguageDataV2();

		/// <summary>
		/// Matches saved entries to files by position, not by number. If the saved list is shorter,
		/// the remaining files get an empty name and no group data; for example, 3 files and 2
		/// entries give file 3 an empty entry. Extra saved entries are ignored.
		/// </summary>
		protected override ResultInfo LoadLanguage(MelvizaModuleDataStore langData)
		{
			DsiFileGroupsLanguageDataV2 lang = (DsiFileGroupsLanguageDataV2)langData;

			int idx = 0;
			foreach (DsiFile vFile in Files.Values)
			{
				DsiFileLanguageDataV2 fileLang;
				if (idx >= lang.FileLanguageData.Count)
				{
					fileLang = new DsiFileLanguageDataV2() {
						GroupLanguageData = new List<DsiGroupLanguageDataV2>(),
						Name = string.Empty,
					};
				}
				else { fileLang = lang.FileLanguageData[idx]; }
				++idx;

				vFile.LoadLanguageData(fileLang);
			}

			return ResultInfo.GetSuccessResult();
		}

		/// <summary>
		/// Output order follows Files.Values, which is the positional order LoadLanguage expects
		/// when the data is read back.
		/// </summary>
		protected override ResultInfo SaveLanguage(out MelvizaModuleDataStore saveObject)
		{
			List<DsiFileLanguageDataV2> lstFiileLang = new List<DsiFileLanguageDataV2>();
			foreach (DsiFile vFile in Files.Values)
			{
				lstFiileLang.Add(vFile.GetLanguageData());
			}

			saveObject = new DsiFileGroupsLanguageDataV2() {
				FileLanguageData = lstFiileLang
			};
			return ResultInfo.GetSuccessResult();
		}

		protected override ResultInfo ReloadLanguage(ProgressTask progressTask)
		{
			// A null progress task is replaced with a placeholder, so the loop below needs no null
			// checks.
			if (progressTask == null) { progressTask = new ProgressTask(null, null); }

			CanWorkResult canRead = this.CanRead();
			if (!canRead.IsSuccess) { return canRead; }
			// A successful CanRead that still isn't Yes is reported as a communication error
			// asking the user to reconnect.
			if (canRead.CanWork != CanWork.Yes)
			{
				return new ResultInfo(
					new ResultInfoErrorText(
						BRIROTO.DataModel.CommonStrings.Header_CommError(),
						BRIROTO.DataModel.CommonStrings.UnableToRead("FileGroups"),
						null,
						new[] { BRIROTO.DataModel.CommonStrings.Solution_Reconnect() }));
			}

			StdDrvLanguage lang = DeviceInfo.Language.LastRead.Value_Data;
			foreach (DsiFile vFile in Files.Values)
			{
				if (progressTask.Cancel) { return ResultInfo.GetCanceledResult(); }
				// Progress is (number - 1) / highest key. With files 1..4 it goes 0, 0.25, 0.5,
				// 0.75. The divisor is only evaluated inside the loop, so an empty file list never
				// reaches it.
				progressTask.UpdateCompletion(
						(double)(vFile.Number - 1) / m_files.Keys[m_files.Keys.Count - 1],
						string.Empty);
				ResultInfo result = vFile.LoadLanguageData(progressTask);
				if (!result.IsSuccess) { return result; }
			}

			return ResultInfo.GetSuccessResult();
		}

		protected override CacheableObject CloneWithoutData()
		{
			return new DsiFileGroups();
		}

		protected override ResultInfo InitializeDsi(MelvizaModuleDataStore dbObject, MelvizaModuleDataStore langObject, XmlNode loadNode, ProgressTask progressTask, InitializeFrom dbCanInitFrom, InitializeFrom langCanInitFrom, out InitializeFrom didInitializeFrom)
		{
			// Parameters is fetched before any early return, so it is set even when no files are
			// loaded.
			didInitializeFrom = InitializeFrom.Nothing;
			ushort loadFileCount = 0;
			Parameters = this.Owner.Data_GetValue<IDsiParameters>();

			if (dbCanInitFrom == InitializeFrom.Nothing) { return ResultInfo.GetSuccessResult(); }
			// In boot mode the call succeeds with no files loaded and the result marked as
			// Nothing.
			if (DeviceInfo.SupportBits.LastRead.Value_Data.HasBit(DsiSupportBits.BootMode))
			{
				return ResultInfo.GetSuccessResult();
			}

			InitInformation initInfo = new InitInformation() {
				DbFromSaved = dbCanInitFrom.HasBit(InitializeFrom.Saved),
				DbFromConnection = dbCanInitFrom.HasBit(InitializeFrom.Connection),
				LangFromSaved = langCanInitFrom.HasBit(InitializeFrom.Saved),
				LangFromConnection = langCanInitFrom.HasBit(InitializeFrom.Connection),
				DbData = dbObject as DsiFileGroupsDefinitionDataV2,
				LanguageData = langObject as DsiFileGroupsLanguageDataV2,
				ProgressTask = progressTask,
				DidInitializeFrom = InitializeFrom.Nothing,
			};

			// When both sources are allowed, saved data is dropped in favour of the connection if
			// the translator's data source version is newer than the version the data was saved
			// with. Language data gets the same check below.
			if (initInfo.DbFromSaved && initInfo.DbFromConnection)
			{
				if (Translator.DataSourceVersion > dbObject.SavedVersion) { initInfo.DbFromSaved = false; }
			}

			if (initInfo.LangFromSaved && initInfo.LangFromConnection)
			{
				if (Translator.DataSourceVersion > langObject.SavedVersion) { initInfo.LangFromSaved = false; }
			}

			if (initInfo.DbFromSaved)
			{
				// Saved definition data must be a DsiFileGroupsDefinitionDataV2 here, because its
				// file list is both the count and the per-file source.
				loadFileCount = (ushort)initInfo.DbData.Files.Count;
				didInitializeFrom |= InitializeFrom.Saved;
			}
			else
			{
				ResponseMessage<ushort> msgResult = FileGroupsTranslator.GetNumberOfFiles(DeviceInfo.Port, MessagePriority.Command);
				if (progressTask.Cancel) { return ResultInfo.GetCanceledResult(); }
				if (!msgResult.ResultInfo.IsSuccess)
				{
					DpiResultInfo rslt = msgResult.ResultInfo as DpiResultInfo;
					// This device error is treated as having no file directory. Initialization
					// succeeds with zero files but is still marked as from Connection.
					if (rslt.IsNotNull() && rslt.ErrorCode == DpiError.InvalidFileDirectoryType)
					{
						didInitializeFrom |= InitializeFrom.Connection;
						return ResultInfo.GetSuccessResult();
					}
					else { return msgResult.ResultInfo; }
				}
				loadFileCount = msgResult.ResponseData;
				didInitializeFrom |= InitializeFrom.Connection;
			}

			ResultInfo result = LoadFileGroups(initInfo, loadFileCount);
			if (!result.IsSuccess) { return result; }
			// Adds whatever the per-file creation recorded, for example if language data came from
			// the connection.
			didInitializeFrom |= initInfo.DidInitializeFrom;
			return result;
		}

		private ResultInfo LoadFileGroups(InitInformation initInfo, ushort fileCount)
		{
			// Each file gets one equal-weight subtask, so 4 files give four quarters of the parent
			// progress.
			List<uint> lstFileStepCounts = new List<uint>();
			for (int ii = 1; ii <= fileCount; ii++)
			{
				lstFileStepCounts.Add(1);
			}
			var lstFileProgress = initInfo.ProgressTask.CreateSubTasks(lstFileStepCounts);
			for (int ii = 1; ii <= fileCount; ii++)
			{
				DsiFileDefinitionDataV2 fileDb;
				if (initInfo.DbFromSaved) { fileDb = initInfo.DbData.Files[ii - 1]; }
				else { fileDb = null; }

				DsiFileLanguageDataV2 fileLang;
				// Saved language is used only when an entry exists at this position. Otherwise
				// Create gets null and has to find language elsewhere.
				if (initInfo.LangFromSaved && initInfo.LanguageData.FileLanguageData.Count >= ii)
				{ fileLang = initInfo.LanguageData.FileLanguageData[ii - 1]; }
				else { fileLang = null; }

				// initInfo is shared across files, so its ProgressTask is swapped to this file's
				// subtask before Create. After the loop it is left pointing at the last subtask.
				initInfo.ProgressTask = lstFileProgress[ii - 1];
				DsiFile file;
				ResultInfo result = DsiFile.Create(this, (ushort)ii, fileDb, fileLang, initInfo, out file);
				// Cancel is checked before success, so a cancelled file is never added. Files
				// created before a cancel or failure stay in m_files.
				if (initInfo.ProgressTask.Cancel) { return ResultInfo.GetCanceledResult(); }
				if (!result.IsSuccess) { return result; }

				m_files.Add((ushort)ii, file);
			}

			return ResultInfo.GetSuccessResult();
		}

		/// <summary>
		/// Mutable context passed to every DsiFile.Create call. The From flags are chosen once in
		/// InitializeDsi, and DidInitializeFrom collects the results from the files.
		/// </summary>
		internal class InitInformation
		{
			public bool DbFromSaved;
			public bool DbFromConnection;
			public bool LangFromSaved;
			public bool LangFromConnection;
			public DsiFileGroupsDefinitionDataV2 DbData;
			public DsiFileGroupsLanguageDataV2 LanguageData;
			public InitializeFrom DidInitializeFrom;
			public ProgressTask ProgressTask;
		}

		#region IDsiModuleData Members

		public MelvizaModuleDataStore GetNewDefinitionObj()
		{
			return new DsiFileGroupsDefinitionDataV2();
		}

		/// <summary>
		/// Definitions are stored in file order, which LoadFileGroups reads back by index (number -
		/// 1).
		/// </summary>
		public MelvizaModuleDataStore SaveDefinitionData()
		{
			DsiFileGroupsDefinitionDataV2 definition = new DsiFileGroupsDefinitionDataV2() {
				Files = new List<DsiFileDefinitionDataV2>(),
			};

			foreach (DsiFile vFile in m_files.Values)
			{
				definition.Files.Add(vFile.GetDefinitionData());
			}

			return definition;
		}

		public uint DefinitionLoadRatio => 600;

		public bool Supported { get; private set; }

		#endregion



		#region IDsiConfigModuleData Members

		public uint ConfigLoadRatio
		{
			get
			{
				// Each configurable group weighs its element count plus one, so groups of 3 and 5
				// elements give 4 + 6 = 10. Upload and download use the same weights for their
				// subtasks.
				uint ret = 0;
				foreach (var vFile in Files.Values)
				{
					foreach (var vGroup in vFile.Groups.Values)
					{
						if (vGroup.Descriptor.IsBitSetUInt08(BRIROTO.StdDrive.DPI.FileGroups.DpiFileGroupDescriptor.ConfigurableGroup))
						{
							ret += (uint)vGroup.Count + 1;
						}
					}
				}
				return ret;
			}
		}

		public uint NonConfigLoadRatio
		{
			get { return 0; }
		}

		/// <summary>
		/// Does nothing and reports success unless extended support bits are present and the
		/// options ask for config data. Groups are uploaded in file-then-group order, one progress
		/// subtask each. The first failure stops the loop and is returned, and groups already
		/// uploaded stay uploaded.
		/// </summary>
		public ResponseMessage UploadConfigData(LongTaskData taskData, DsiUploadDataOptions options)
		{
			// Check support bits are supported - if NOT just return success
			if (this.DeviceInfo.SupportBits.LastRead.Value_Data.IsBitSetUInt16(DsiSupportBits.ExtendedSupportBits)
				&& options.IsBitSetUInt32(DsiUploadDataOptions.ConfigData))
			{
				List<uint> lstGroupSteps = new List<uint>();
				List<IDsiGroup> lstGroups = new List<IDsiGroup>();
				foreach (var vFile in Files.Values)
				{
					foreach (var vGroup in vFile.Groups.Values)
					{
						if (vGroup.Descriptor.IsBitSetUInt08(BRIROTO.StdDrive.DPI.FileGroups.DpiFileGroupDescriptor.ConfigurableGroup))
						{
							lstGroupSteps.Add((uint)vGroup.Count + 1);
							lstGroups.Add(vGroup);
						}
					}
				}

				var lstProgress = taskData.ProgressTask.CreateSubTasks(lstGroupSteps);

				for (int ii = 0; ii < lstProgress.Count; ii++)
				{
					var vGroup = lstGroups[ii];
					var groupTaskData = new LongTaskData(lstProgress[ii], taskData);
					var result = vGroup.Upload(groupTaskData).ResultInfo;
					if (!result.IsSuccess) { return new ResponseMessage(taskData.UserToken, result, DateTime.UtcNow); }
				}
			}
			return new ResponseMessage(taskData.UserToken, ResultInfo.GetSuccessResult(), DateTime.UtcNow);
		}

		/// <summary>
		/// Same collection and stop-on-first-failure loop as UploadConfigData, but gated only on
		/// extended support bits, with no options check.
		/// </summary>
		public ResponseMessage DownloadConfigData(LongTaskData taskData)
		{
			// Check support bits are supported - if NOT just return success
			if (this.DeviceInfo.SupportBits.LastRead.Value_Data.IsBitSetUInt16(DsiSupportBits.ExtendedSupportBits))
			{
				List<uint> lstGroupSteps = new List<uint>();
				List<IDsiGroup> lstGroups = new List<IDsiGroup>();
				foreach (var vFile in Files.Values)
				{
					foreach (var vGroup in vFile.Groups.Values)
					{
						if (vGroup.Descriptor.IsBitSetUInt08(BRIROTO.StdDrive.DPI.FileGroups.DpiFileGroupDescriptor.ConfigurableGroup))
						{
							lstGroupSteps.Add((uint)vGroup.Count + 1);
							lstGroups.Add(vGroup);
						}
					}
				}

				var lstProgress = taskData.ProgressTask.CreateSubTasks(lstGroupSteps);

				for (int ii = 0; ii < lstProgress.Count; ii++)
				{
					var vGroup = lstGroups[ii];
					var groupTaskData = new LongTaskData(lstProgress[ii], taskData);
					var result = vGroup.Download(groupTaskData).ResultInfo;
					if (!result.IsSuccess) { return new ResponseMessage(taskData.UserToken, result, DateTime.UtcNow); }
				}
			}
			return new ResponseMessage(taskData.UserToken, ResultInfo.GetSuccessResult(), DateTime.UtcNow);
		}

		public void LoadConfigData(MelvizaModuleDataStore loadObject, LoadConfigOptions options)
		{
			// Entries are matched by file and group number. Entries whose file or group is missing
			// here are skipped silently.
			DsiFileGroupConfigData load = (DsiFileGroupConfigData)loadObject;

			IDsiFile vFile;
			IDsiGroup vGroup;
			foreach (var vFileLoad in load.FileData.Values)
			{
				if (m_files.TryGetValue(vFileLoad.Number, out vFile))
				{
					foreach (var vGroupLoad in vFileLoad.GroupData.Values)
					{
						if (vFile.Groups.TryGetValue(vGroupLoad.Number, out vGroup))
						{
							// A null element list means no saved elements. The group is reset to
							// defaults unless LoadFactoryDefaults is set, in which case its
							// current values are left alone.
							if (vGroupLoad.Elements.IsNotNull())
							{
								((DsiGroupElements)vGroup.CustomElements).SetLastRead(
									new ReadOnlyCollection<ushort>(vGroupLoad.Elements),
									load.UtcTimeStamp);
							}
							else if (!options.HasBit(LoadConfigOptions.LoadFactoryDefaults))
							{
								((DsiGroupElements)vGroup.CustomElements).ResetToDefaults();
							}

							// Null names follow the same rule as the elements. A present name is
							// trimmed and stamped with the load's timestamp.
							if (vGroupLoad.Name.IsNotNull())
							{
								((DsiGroupName)vGroup.GroupName).SetLastRead(vGroupLoad.Name.TrimNullWhite(), load.UtcTimeStamp);
							}
							else if (!options.HasBit(LoadConfigOptions.LoadFactoryDefaults))
							{
								((DsiGroupName)vGroup.GroupName).SetLastRead(vGroup.GroupName.DefaultName, load.UtcTimeStamp);
							}

						}
					}
				}
			}

			// One data-read event is fired for the whole load, not one per group.
			FireDataRead(new DataChangingInfo());
		}

		public MelvizaModuleDataStore SaveConfigData()
		{
			return SaveConfigData(SaveConfigOptions.NotUsed);
		}
		public MelvizaModuleDataStore SaveConfigData(SaveConfigOptions options)
		{
			// A file entry is created only when the file has its first configurable group, so
			// files without one are left out of the saved data.
			DsiFileGroupConfigData save = new DsiFileGroupConfigData();
			save.FileData = new SortedList<ushort, DsiFileConfigData>();

			DsiFileConfigData fileData;
			foreach (var vFile in Files.Values)
			{
				fileData = null;

				foreach (var vGroup in vFile.Groups.Values)
				{
					if (vGroup.Descriptor.IsBitSetUInt16(BRIROTO.StdDrive.DPI.FileGroups.DpiFileGroupDescriptor.ConfigurableGroup))
					{
						if (fileData.IsNull())
						{
							fileData = new DsiFileConfigData();
							fileData.Number = vFile.Number;
							fileData.GroupData = new SortedList<ushort, DsiGroupConfigData>();
							save.FileData[vFile.Number] = fileData;
						}

						// Saves the last-read values together with their own timestamps, not a
						// timestamp for the whole save.
						var name = vGroup.GroupName.LastRead;
						var custom = vGroup.CustomElements.LastRead;
						fileData.GroupData.Add(
							vGroup.Number,
							new DsiGroupConfigData() {
								Number = vGroup.Number,
								Elements = custom.Value_Data,
								ElementsTime = custom.UtcTimeStamp,
								Name = name.Value_Data,
								NameTime = name.UtcTimeStamp,
							});
					}
				}
			}
			return save;
		}

		public MelvizaModuleDataStore GetNewConfigObj()
		{
			return new DsiFileGroupConfigData();
		}

		public void ResetInternalValues(DateTime utcTimeStamp)
		{
			foreach (var vFile in Files.Values)
			{
				foreach (var vGroup in vFile.Groups.Values)
				{
					// Each configurable group goes back to its default name and default elements.
					// One data-read event follows the whole reset.
					if (vGroup.Descriptor.HasBit(BRIROTO.StdDrive.DPI.FileGroups.DpiFileGroupDescriptor.ConfigurableGroup))
					{
						((DsiGroupName)vGroup.GroupName).SetLastRead(vGroup.GroupName.DefaultName, DateTime.UtcNow);
						((DsiGroupElements)vGroup.CustomElements).ResetToDefaults();
					}
				}
			}

			FireDataRead(new DataChangingInfo());
		}

		#region IConfigModuleData And Interface Members

		/// <summary>
		/// Explicit interface members that only forward to the base class cache handling.
		/// </summary>
		void IConfigModuleData.PushConfigDataToBaseCache(LoadConfigOptions options)
		{
			base.PushConfigDataToBaseCache(options);
		}

		void IConfigModuleData.ResetConfigDataFromBaseCache(LoadConfigOptions options)
		{
			base.ResetConfigDataFromBaseCache(options);
		}

		#endregion

		#endregion
	}
}
