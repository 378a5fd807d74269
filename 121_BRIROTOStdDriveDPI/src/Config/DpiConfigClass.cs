using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.DataModel.Storage;
using ElnoVan;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Xml;
using BRIROTO.StdDrive.DPI.Properties;

namespace BRIROTO.StdDrive.DPI.Config {
	internal class DpiConfigClass : DpiModuleData, IDpiConfigClass, IDpiLoadModuleData, IDefinitionModuleData {
		/// <summary>
		/// GUID for the configuration object.
		/// </summary>
		internal const string IDpiConfigObjectGuid = "DAB390E8-43F1-4fc2-9118-40C7B66563E0";

		private DpiInstanceCountValue m_instanceCount;
		private DpiConfigBlockData m_orderDependantInfo;
		private DpiConfigParsedData m_orderDependantParsed;
		private DpiConfigHelper m_helper;
		private DpiCommandValue m_configCommand;

		/// <summary>
		/// Gets a value indicating if the hard-coded data marks the device as having no copy cat support.
		/// </summary>
		public bool NoCopyCats { get; private set; }

		/// <summary>
		/// Initializes a new instance of the DpiConfigClass class.
		/// </summary>
		public DpiConfigClass()
			: base(new Guid(IDpiConfigObjectGuid)) {
			m_instanceCount = new DpiInstanceCountValue(this);
			m_helper = new DpiConfigHelper(this);
			m_configCommand = new DpiCommandValue(this);
		}

		/// <summary>
		/// Gets the translator that is reading/writing the data.
		/// </summary>
		internal new IDpiConfigTranslator Translator { get { return base.Translator as IDpiConfigTranslator; } }

		/// <summary>
		/// Gets a value indicating if the configuration object is available based on the product support options.
		/// </summary>
		/// <param name="options">The support options to check.</param>
		/// <returns>True if the config object is supported, false otherwise.</returns>
		public static bool IsConfigSupported(DpiProductSupportOptions options) { return options.IsBitSetUInt64(DpiProductSupportOptions.ConfigurationObj); }

		#region Internal Members
		/// <summary>
		/// Initializes the module variables from the specified source.
		/// </summary>
		/// <param name="loadObject">The saved module data.</param>
		/// <param name="loadNode">The hard-coded module data (if any).</param>
		/// <param name="progressTask">The progress for this initialization.</param>
		/// <param name="canInitializeFrom">The source to initialize from.</param>
		/// <param name="didInitializeFrom">The source that was initialized from.</param>
		/// <returns>True if the object was initialized, false otherwise.</returns>
		protected override ResultInfo InitializeDpi(MelvizaModuleDataStore loadObject, XmlNode loadNode, BRIROTO.BasicObjects.ProgressTask progressTask, InitializeFrom canInitializeFrom, out InitializeFrom didInitializeFrom) {
			// Set first so the early boot-mode return reports that nothing was initialized.
			didInitializeFrom = InitializeFrom.None;
			// DPI ADI devices in boot mode do not support this object.
			if (DeviceInfo.SupportBits.LastRead.Value_Data.IsBitSetUInt64(DpiProductSupportOptions.DeviceInBootMode)) { return ResultInfo.GetSuccessResult(); }
			// The hard-coded data is read before the support check so NoCopyCats is known even
			// when the object is unsupported.
			LoadHardCodedXml(loadNode);
			IsSupported = IsConfigSupported(DeviceInfo.SupportBits.ConstantOptions);
			ResultInfo info;

			InitInformation initInfo = new InitInformation() {
				FromSaved = canInitializeFrom.IsBitSetUInt32(InitializeFrom.SavedData),
				FromConnection = canInitializeFrom.IsBitSetUInt32(InitializeFrom.Connection),
				ToLoad = loadObject as DpiConfigDefinitionData,
				ProgressTask = progressTask,
				DidInitializeFrom = InitializeFrom.None
			};
			m_instanceCount.Initialize();

			// The order matters: InitInstance1 needs the descriptor's support state, and
			// InitOrderDependantBlocks reads the descriptor bit and uses Instances[0], which
			// InitInstance1 adds.
			List<Func<InitInformation, ResultInfo>> commands = new List<Func<InitInformation, ResultInfo>>() {
				InitDescriptor,
				InitInstance1,
				InitOrderDependantBlocks
			};
			foreach (var command in commands) {
				info = command.Invoke(initInfo);
				// Cancellation is checked before the step result, so a cancel is reported as
				// canceled even when the step also failed.
				if (progressTask.Cancel) { return ResultInfo.GetCanceledResult(); }
				if (!info.IsSuccess) { return info; }
			}

			m_configCommand.Initialize();

			// Each step ORs in its source, so the result can hold both SavedData and Connection if
			// the steps took different sources.
			didInitializeFrom = initInfo.DidInitializeFrom;
			return ResultInfo.GetSuccessResult();
		}
		/// <summary>
		/// Every child element named "NoCopyCats" sets the flag; any other element name is ignored,
		/// and the flag is never cleared here, so it stays true once any load has set it.
		/// </summary>
		private void LoadHardCodedXml(XmlNode loadNode) {
			foreach (XmlNode node in loadNode.ChildNodes) {
				switch (node.Name) {
					case "NoCopyCats": { NoCopyCats = true; break; }
				}
			}
		}
		private ResultInfo InitOrderDependantBlocks(InitInformation initInfo) {
			// Without the descriptor bit, default header blocks are used even when saved or live
			// data exists.
			if (!IsSupported || !Descriptor.IsBitSetUInt32(DpiConfigClassDescriptor.OrderDependantBlocks)) {
				InitNoOrderDependantBlocks();
			} else if (initInfo.FromSaved && initInfo.ToLoad.SavedVersion >= DpiModuleData.Version1) {
				m_orderDependantInfo = initInfo.ToLoad.OrderDependantInfo;
				initInfo.DidInitializeFrom |= InitializeFrom.SavedData;
			} else if (initInfo.FromConnection && base.Translator.DataSourceVersion >= DpiModuleData.Version1) {
				ResponseMessage<ushort> numBlocksResult = Translator.ReadNumOrderDependantBlocks(Port.Number, IsVirtualDevice);
				if (!numBlocksResult.ResultInfo.IsSuccess) { return numBlocksResult.ResultInfo; }
				if (initInfo.ProgressTask.Cancel) { return InitResult.GetCanceledResult(); }
				// The read asks for the reported count plus two, for example 5 reported blocks
				// gives a request for 7. The extra two match the two header blocks that
				// InitNoOrderDependantBlocks also builds. Instances[0] must exist here, which
				// InitInstance1 ensures when the object is supported.
				ResponseMessage<List<DpiConfigBlock>> blocksResult = Translator.ReadDataBlocks(Port.Number, IsVirtualDevice, Instances[0].Instance, 0, (ushort)(numBlocksResult.ResponseData + 2), MessagePriority.GUI, initInfo.ProgressTask);
				if (!blocksResult.ResultInfo.IsSuccess) { return blocksResult.ResultInfo; }
				m_orderDependantInfo = new DpiConfigBlockData(blocksResult.ResponseData);
				initInfo.DidInitializeFrom |= InitializeFrom.Connection;
			} else {
				InitNoOrderDependantBlocks();
			}

			// The parse runs over every block whichever branch filled m_orderDependantInfo, so the
			// defaults must also parse.
			ResponseMessage<DpiConfigParsedData> blockResult = DpiConfigParsedData.TryParseDataBlocks(m_orderDependantInfo, 0, m_orderDependantInfo.Blocks.Count, true);
			if (!blockResult.ResultInfo.IsSuccess) { return blockResult.ResultInfo; }
			ResultInfo parseResult = blockResult.ResponseData.TryParseConfigDataBlocks();
			if (!parseResult.IsSuccess) { return parseResult; }
			// The parsed data is stored only after both parse stages succeed; on failure the raw
			// blocks stay set but the parsed data is left as before.
			m_orderDependantParsed = blockResult.ResponseData;
			return ResultInfo.GetSuccessResult();
		}
		/// <summary>
		/// Builds the two header blocks, at indexes 0 and 1, that stand in when no order-dependent
		/// data is available. The parse result is not checked here.
		/// </summary>
		private void InitNoOrderDependantBlocks() {
			// header block one
			// header block two
			List<DpiConfigBlock> defaultBlocks = new List<DpiConfigBlock>() {
				new DpiConfigHeaderBlockOne(2, Port.DpiId, 0, 1, 0, Guid.Empty, string.Empty).TryAssemble(0).ResponseData,
				new DpiConfigHeaderBlockTwo(string.Empty, DpiConfigSourceType.OriginalFormat, Port.Number, 0, new DpiId(new Version(), default(RaStdDrvBrandCode), 0, 0, 0, new Version()), 0, string.Empty).TryAssemble(1).ResponseData
			};
			m_orderDependantInfo = new DpiConfigBlockData(defaultBlocks);
			m_orderDependantParsed = DpiConfigParsedData.TryParseDataBlocks(m_orderDependantInfo, 0, 2, false).ResponseData;
		}

		/// <summary>
		/// The instance is built up front and dropped when unsupported, so an unsupported object
		/// ends with no instance added.
		/// </summary>
		private ResultInfo InitInstance1(InitInformation initInfo) {
			DpiConfigInstance instance1 = new DpiConfigInstance(this, 1);
			if (!IsSupported) {
				instance1 = null;
			} else if (initInfo.FromSaved && initInfo.ToLoad.SavedVersion >= DpiModuleData.Version1) {
				instance1.Initialize(initInfo.ToLoad.Inst1Desc);
				initInfo.DidInitializeFrom |= InitializeFrom.SavedData;
			} else if (initInfo.FromConnection && base.Translator.DataSourceVersion >= DpiModuleData.Version1) {
				ResponseMessage<DpiConfigInstanceDescriptor> desc = Translator.ReadConfigurationDescriptor(Port.Number, IsVirtualDevice, instance1.Instance);
				if (!desc.ResultInfo.IsSuccess) { return desc.ResultInfo; }
				instance1.Initialize(desc.ResponseData);
				initInfo.DidInitializeFrom |= InitializeFrom.Connection;
			} else {
				// With no usable source, the instance still exists but carries a descriptor of
				// None.
				instance1.Initialize(DpiConfigInstanceDescriptor.None);
			}

			// The instance is appended to whatever is already in the list, and the list is never
			// cleared here.
			lock (m_instances) {
				if (!ReferenceEquals(instance1, null)) { m_instances.Add(instance1); }
			}

			return ResultInfo.GetSuccessResult();
		}
		/// <summary>
		/// Every path sets Descriptor, so later steps never see a value left over from an earlier
		/// load.
		/// </summary>
		private ResultInfo InitDescriptor(InitInformation initInfo) {
			if (!IsSupported) {
				Descriptor = DpiConfigClassDescriptor.None;
				return ResultInfo.GetSuccessResult();
			} else if (initInfo.FromSaved && initInfo.ToLoad.SavedVersion >= DpiModuleData.Version1) {
				Descriptor = initInfo.ToLoad.Descriptor;
				initInfo.DidInitializeFrom |= InitializeFrom.SavedData;
				return ResultInfo.GetSuccessResult();
			} else if (initInfo.FromConnection && base.Translator.DataSourceVersion >= DpiModuleData.Version1) {
				ResponseMessage<DpiConfigClassDescriptor> desc = Translator.ReadClassDescriptor(Port.Number, IsVirtualDevice);
				if (!desc.ResultInfo.IsSuccess) { return desc.ResultInfo; }
				Descriptor = desc.ResponseData;
				initInfo.DidInitializeFrom |= InitializeFrom.Connection;
				return ResultInfo.GetSuccessResult();
			} else {
				Descriptor = DpiConfigClassDescriptor.None;
				return ResultInfo.GetSuccessResult();
			}
		}
		/// <summary>
		/// Gets an object that represents the downloadable data in the configuration data.
		/// </summary>
		/// <returns>An object that represents the downloadable data in the configuration data.</returns>
		public MelvizaModuleDataStore GetNewDefinitionObj() { return new DpiConfigDefinitionData(); }
		/// <summary>
		/// Saves the downloadable data into an XML storage file.
		/// </summary>
		/// <returns>An XML object that contains the downloadable data.</returns>
		public MelvizaModuleDataStore SaveDefinitionData() {
			// An empty list, for example when the object is unsupported, saves a descriptor of
			// None.
			List<IDpiConfigInstance> instances = Instances;
			DpiConfigDefinitionData data = new DpiConfigDefinitionData() {
				Descriptor = Descriptor,
				Inst1Desc = instances.Count > 0 ? instances[0].Descriptor : DpiConfigInstanceDescriptor.None,
				OrderDependantInfo = OrderDependantBlocks
			};
			return data;
		}
		/// <summary>
		/// Copies the module without any data.
		/// </summary>
		/// <returns>The copy of the module data without any data.</returns>
		protected override CacheableObject CloneWithoutData() { return new DpiConfigClass(); }
		#endregion Internal Members
		#region IDpiConfigClass Members
		/// <summary>
		/// Gets the ratio of loading the definition part of the module data.
		/// </summary>
		public uint DefinitionLoadRatio { get { return 2 + 2; } }
		/// <summary>
		/// Gets a value that indicates optional features of the configuration object.
		/// </summary>
		public DpiConfigClassDescriptor Descriptor { get; private set; }
		/// <summary>
		/// Gets a value indicating if the configuration is supported by the device.
		/// </summary>
		public bool IsSupported { get; private set; }
		/// <summary>
		/// Gets a list of the configuration instances.
		/// </summary>
		public List<IDpiConfigInstance> Instances { get { lock (m_instances) { return new List<IDpiConfigInstance>(m_instances); } } }
		private List<IDpiConfigInstance> m_instances = new List<IDpiConfigInstance>();
		/// <summary>
		/// Gets the block data for the order dependant blocks.
		/// </summary>
		public DpiConfigBlockData OrderDependantBlocks { get { return m_orderDependantInfo; } }
		/// <summary>
		/// Gets the parsed data for the order dependant blocks.
		/// </summary>
		public DpiConfigParsedData OrderDependantData { get { return m_orderDependantParsed; } }
		/// <summary>
		/// Gets the number of booted configuration instances on the device.
		/// </summary>
		public IDpiInstanceCountValue InstanceCount { get { return m_instanceCount; } }
		/// <summary>
		/// Gets the helper for dealing with the configuration data.
		/// </summary>
		public IDpiConfigHelper ConfigHelper { get { return m_helper; } }
		/// <summary>
		/// Gets an object for executing a configuration command.
		/// </summary>
		public IDpiCommandValue ConfigCommand { get { return m_configCommand; } }

		/// <summary>
		/// Rebuilds the list to exactly count entries. Existing instances are kept in order; only
		/// the missing tail is created, with instance numbers starting at 1. Returns the count on
		/// success, or the index reached when an instance fails to initialize.
		/// </summary>
		internal ResponseMessage<ushort> UpdateInstanceList(ushort count, DpiConfigConfigData data) {
			lock (m_instances) {
				// error to not be in the instance count list at all
				if (count == 0 && IsSupported) {
					return new ResponseMessage<ushort>(null, new ResultInfo(new ResultInfoErrorText(String.Format(Resources.ZeroCfgInstances_Header, Port.Number), "")), (ushort)m_instances.Count, DateTime.UtcNow);
				}

				// copy the instances to see what existed before
				Queue<IDpiConfigInstance> oldInstances = new Queue<IDpiConfigInstance>(m_instances);
				// When count is below the old size, the surplus instances are dropped.
				m_instances.Clear();
				for (ushort i = 0; i < count; i++) {
					if (oldInstances.Count > 0) {
						m_instances.Add(oldInstances.Dequeue());
					} else {
						DpiConfigInstance instance = new DpiConfigInstance(this, (ushort)(i + 1));
						ResultInfo result;
						// Saved data is preferred for a new instance. A live read is the next
						// choice. With neither, the instance is marked as a storage instance so it
						// still takes part in storage handling.
						if (!ReferenceEquals(data, null) && (data.InstanceData.Count > i)) {
							instance.Initialize(data.InstanceData[i].Descriptor);
							result = ResultInfo.GetSuccessResult();
						} else if (CanRead().CanWork == CanWork.Yes) {
							result = instance.Initialize();
						} else {
							logger.Warn("Can't read config instance descriptor & don't have saved data!");
							instance.Initialize(DpiConfigInstanceDescriptor.StorageInstance);
							result = ResultInfo.GetSuccessResult();
						}
						// On failure the list keeps only the instances added so far, so it can be
						// shorter than count.
						if (!result.IsSuccess) { return new ResponseMessage<ushort>(null, result, i, DateTime.UtcNow); }

						m_instances.Add(instance);
					}
				}
			}
			return new ResponseMessage<ushort>(count, DateTime.UtcNow);
		}

		public ResultInfo SetDataFromUpload(bool resetToDefaultByDefault, DpiConfigParsedData data) {
			return ResultInfo.GetSuccessResult();
		}

		public uint UploadConfigLoadRatio { get { return 0; } }
		public uint NonConfigLoadRatio { get { return 0; } }
		public ResultInfo UploadPiecemeal(LongTaskData taskData, DpiUploadDataOptions options, MessagePriority priority) {
			return ResultInfo.GetSuccessResult();
		}

		/// <summary>
		/// Gets the data that is to be downloaded.
		/// </summary>
		/// <param name="requiredData">Data that is required to be downloaded (null is no required portion).</param>
		/// <param name="includeDefaultData">Indicates if default data should be included.</param>
		/// <returns>A the list of data in the format to be downloaded.</returns>
		public List<DpiConfigDataPiece> GetDownloadData(DpiConfigParsedData requiredData, bool includeDefaultData) { return new List<DpiConfigDataPiece>(); }

		/// <summary>
		/// Gets the ratio for loading the extra config data on an upload.
		/// </summary>
		public ResponseMessage<uint> GetUploadExtraConfigLoadRatio(LongTaskData taskData, MessagePriority priority) {
			uint requiredLoadRatio = 0;
			if (IsSupported) {
				// The instance count is read first so the instance list reflects the device before
				// blocks are counted.
				ResultInfo readResult = taskData.TryTask(InstanceCount.SynchronousRead, priority).ResultInfo;
				if (!readResult.IsSuccess) { return new ResponseMessage<uint>(readResult); }

				List<IDpiConfigInstance> instances = Instances;
				// Index 0 is skipped in each of these loops, so only the later instances count as
				// extra storage copies.
				for (int i = 1; i < instances.Count; i++) {
					if (instances[i].Descriptor.IsBitSetUInt32(DpiConfigInstanceDescriptor.StorageInstance)) {
						readResult = taskData.TryTask(instances[i].NumberOfBlocks.SynchronousRead, priority).ResultInfo;
						if (!readResult.IsSuccess) { return new ResponseMessage<uint>(readResult); }
						requiredLoadRatio += instances[i].NumberOfBlocks.LastRead.Value_Data;
					}
				}
			}
			return new ResponseMessage<uint>(requiredLoadRatio, DateTime.UtcNow);
		}
		/// <summary>
		/// Gets the maximum ratio for loading the extra config data on a download.
		/// </summary>
		public uint DownloadExtraConfigLoadRatio {
			get {
				uint requiredLoadRatio = 0;
				if (IsSupported) {
					List<IDpiConfigInstance> instances = Instances;
					for (int i = 1; i < instances.Count; i++) {
						if (instances[i].Descriptor.IsBitSetUInt32(DpiConfigInstanceDescriptor.StorageInstance)) {
							// This stops at the first storage instance with zero blocks, so later
							// storage instances are not counted; the upload path skips such an
							// instance instead.
							if (instances[i].NumberOfBlocks.LastRead.Value_Data == 0) { break; }
							requiredLoadRatio += (uint)instances[i].ConfigLoad.LastRead.Value_Data.Blocks.Count;
						}
					}
				}
				return requiredLoadRatio;
			}
		}
		/// <summary>
		/// Gets the extra config data from the device that was not saved in the configuration data.
		/// </summary>
		/// <param name="configData">The configuration data.</param>
		/// <param name="taskData">The long task that is to process this upload.</param>
		/// <param name="priority">The priority of the request.</param>
		/// <returns>The extra config data, if any.</returns>
		public ResultInfo UploadExtraConfigData(DpiConfigParsedData configData, LongTaskData taskData, MessagePriority priority) {
			if (!IsSupported) { return ResultInfo.GetSuccessResult(); }
			List<IDpiConfigInstance> instances = Instances;
			List<uint> loadList = new List<uint>();
			List<IDpiConfigInstance> needReading = new List<IDpiConfigInstance>();
			for (int i = 1; i < instances.Count; i++) {
				if (instances[i].Descriptor.IsBitSetUInt32(DpiConfigInstanceDescriptor.StorageInstance) && instances[i].NumberOfBlocks.LastRead.Value_Data != 0) {
					needReading.Add(instances[i]);
					loadList.Add(instances[i].NumberOfBlocks.LastRead.Value_Data);
				}
			}
			ResultInfo result;
			// One subtask is made per instance to read, weighted by its block count, for example
			// counts 3 and 5 give weights of 3/8 and 5/8.
			IList<ProgressTask> subTasks = taskData.ProgressTask.CreateSubTasks(loadList);
			for (int i = 0; i < needReading.Count; i++) {
				result = taskData.TryTask(needReading[i].ConfigLoad.SynchronousRead, subTasks[i], priority).ResultInfo;
				if (taskData.ProgressTask.Cancel) { return ResultInfo.GetCanceledResult(); }
				if (!result.IsSuccess) { return result; }
			}

			return ResultInfo.GetSuccessResult();
		}
		/// <summary>
		/// Downloads the extra config data to the device that was not saved in the configuration data.
		/// </summary>
		/// <param name="taskData">The long task that is to process this upload.</param>
		/// <param name="priority">The priority of the request.</param>
		/// <returns>The extra config data, if any.</returns>
		public ResultInfo DownloadExtraConfigData(LongTaskData taskData, MessagePriority priority) {
			if (IsSupported) {
				List<IDpiConfigInstance> needWriting = new List<IDpiConfigInstance>();
				List<uint> loadList = new List<uint>();
				ResultInfo result;
				List<IDpiConfigInstance> instances = Instances;

				// use the storage copycat command if supported
				if (ConfigCommand.IsSupported) {
					taskData.ProgressTask.UpdateCompletion(Resources.DeletingCopyCat);
					// All stored copies on the device are deleted before the cached copies are
					// written back.
					result = ConfigCommand.SynchronousWrite(DpiConfigCommands.DeleteAllStorage, priority).ResultInfo;
					if (taskData.ProgressTask.Cancel) { return ResultInfo.GetCanceledResult(); }
					if (!result.IsSuccess) { return result; }
					// wait until the device has finished deleting the storage
					while (true) {
						ResponseMessage<KindredData<DpiConfigCommands>> readResult = ConfigCommand.SynchronousRead(priority);
						if (taskData.ProgressTask.Cancel) { return ResultInfo.GetCanceledResult(); }
						if (!readResult.ResultInfo.IsSuccess) { return readResult.ResultInfo; }
						if (!readResult.ResponseData.Value_Data.HasBit(DpiConfigCommands.DeleteAllStorage)) { break; }
						Thread.Sleep(250);
					}
					taskData.ProgressTask.UpdateCompletion(String.Empty);
				}

				// copy all of the data
				for (int i = 1; i < instances.Count; i++) {
					// Only storage instances with cached blocks are written. This relies on
					// ConfigLoad data left by an earlier upload.
					if (instances[i].Descriptor.IsBitSetUInt32(DpiConfigInstanceDescriptor.StorageInstance) && (instances[i].ConfigLoad.LastRead.Value_Data.Blocks.Count != 0)) {
						needWriting.Add(instances[i]);
						loadList.Add((uint)instances[i].ConfigLoad.LastRead.Value_Data.Blocks.Count);
					}
				}
				IList<ProgressTask> subTasks = taskData.ProgressTask.CreateSubTasks(loadList);
				for (int i = 0; i < needWriting.Count; i++) {
					result = taskData.TryTask(needWriting[i].ConfigLoad.SynchronousWrite, needWriting[i].ConfigLoad.LastRead.Value_Data, subTasks[i], priority).ResultInfo;
					if (taskData.ProgressTask.Cancel) { return ResultInfo.GetCanceledResult(); }
					if (!result.IsSuccess) { return result; }
				}
			}
			return ResultInfo.GetSuccessResult();
		}

		/// <summary>
		/// Resets all internal value objects' values such that a read of the objects will cause a device download, not read from the cache.
		/// </summary>
		/// <param name="utcTimeStamp">The timestamp of the value to set.</param>
		/// <remarks>Normal client code should not need to use this method, but some code may use it to incur a re-read.</remarks>
		public void ResetInternalValues(DateTime utcTimeStamp) {
			lock (m_instances) {
				// After the loop each index holds the last matching position, or -1 when none
				// matched.
				int instance0 = -1, instance1 = -1;
				for (int i = 0; i < m_instances.Count; i++) {
					if (m_instances[i].Descriptor.IsBitSetUInt32(DpiConfigInstanceDescriptor.StorageInstance)) {
						instance1 = i;
					} else {
						instance0 = i;
					}
				}
				// instance 1 is before instance 0 if there are bogus instance 1's present - need to clear the count of instances in this case
				if (instance1 > (instance0+1)) {
					m_instanceCount.SetLastRead((ushort)(instance0 + 2), utcTimeStamp, null);
					instance1 = instance0 + 1;
				}
				// clear instance 1's data since the internal data could have changed
				if (instance1 >= 0) {
					((DpiConfigInstance)m_instances[instance1]).ClearLoadedData(utcTimeStamp);
				}
			}
			// The event fires after the lock is released.
			FireDataRead(new DataChangingInfo());
		}
		/// <summary>
		/// Gets an object that represents the configuration data in the configuration.
		/// </summary>
		/// <returns>An object that represents the configuration data in the configuration.</returns>
		public MelvizaModuleDataStore GetNewConfigObj() { return new DpiConfigConfigData(); }
		/// <summary>
		/// Loads the device configuration data from an XML storage object.
		/// </summary>
		/// <param name="loadObject">The XML object to load data from.</param>
		/// <param name="options">The options for the configuration load.</param>
		public void LoadConfigData(MelvizaModuleDataStore loadObject, LoadConfigOptions options) {
			DpiConfigConfigData cfg = (DpiConfigConfigData)loadObject;
			// Each instance's blocks are rewrapped in a new DpiConfigBlockData before use.
			foreach (var info in cfg.InstanceData) {
				info.Data = new DpiConfigBlockData(info.Data.Blocks);
			}
			List<IDpiConfigInstance> instances;
			lock (m_instances) {
				// update the instance count list if we have to or can to
				m_instanceCount.SetLastRead((ushort)cfg.InstanceData.Count, cfg.UtcTimeStamp, cfg);
				instances = new List<IDpiConfigInstance>(m_instances);
			}
			// Only indexes present in both lists are loaded; any extra saved entries are ignored.
			for (int i = 0; i < instances.Count && i < cfg.InstanceData.Count; i++) {
				if (!cfg.InstanceData[i].IsNull()) { ((DpiConfigInstance)instances[i]).SetLoadedData(cfg.InstanceData[i], cfg.UtcTimeStamp); }
			}
		}
		/// <summary>
		/// Saves the device configuration data to an XML storage object.
		/// </summary>
		/// <returns>An XML object that contains the device configuration data.</returns>
		/// <remarks>This is useful for whole-drive uploads or allowing the user to save the config information.</remarks>
		public MelvizaModuleDataStore SaveConfigData() { return SaveConfigData(SaveConfigOptions.None); }
		/// <summary>
		/// Each entry is taken from the instance's LastRead values, not from any newer live value.
		/// </summary>
		public MelvizaModuleDataStore SaveConfigData(SaveConfigOptions options) {
			List<DpiConfigInstanceConfigData> data = new List<DpiConfigInstanceConfigData>();
			// we don't want this to be saving the CURRENT loaded values.  Only the values saved on the MOST RECENT LOAD.
			lock (m_instances) {
				foreach (IDpiConfigInstance i in m_instances) {
					KindredData<DpiConfigBlockData> d = i.ConfigLoad.LastRead;
					KindredData<string> n = i.Name.LastRead;
					data.Add(new DpiConfigInstanceConfigData() {
						Data = d.Value_Data,
						Descriptor = i.Descriptor,
						Name = n.Value_Data
					});
				}
			}
			return new DpiConfigConfigData() {
				InstanceData = data
			};
		}

		void IConfigModuleData.PushConfigDataToBaseCache(LoadConfigOptions a) { base.PushConfigDataToBaseCache(a); }
		void IConfigModuleData.ResetConfigDataFromBaseCache(LoadConfigOptions a) { base.ResetConfigDataFromBaseCache(a); }

		internal static log4net.ILog logger = log4net.LogManager.GetLogger(typeof(DpiConfigClass));

		private class InitInformation {
			public bool FromSaved;
			public bool FromConnection;
			public DpiConfigDefinitionData ToLoad;
			public InitializeFrom DidInitializeFrom;
			public ProgressTask ProgressTask;
		}
		#endregion IDpiConfigClass Members
	}
}
