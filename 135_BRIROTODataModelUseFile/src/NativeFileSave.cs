/*
 * Reads and writes the native ".iuu" node file. Saving gathers the node's V1-compatible store
 * data, the custom, definition and config bytes of each module, and the last connection into a
 * NativeSaveData. It writes a 4-byte class version and then the formatter-serialized object,
 * through a Deflate stream for files. Loading reverses this: it writes definition and custom data
 * back to the database, gets the node from ObjectCatalog, and loads config in two passes, first
 * the node's initial store and then each module's secondary store. After the compressed block,
 * Load(string) may also pick up a second payload read through NativeSaving.
 */
using BRIROTO.BasicObjects;
using ElnoVan;
namespace BRIROTO.DataModel.UseFile {
	[System.Serializable]
	public class NativeSaveData {
		public ModuleId PrimaryModuleID;
		/// <summary>
		/// Formatter-serialized bytes of the object produced by the V1 store's SaveData; on load it
		/// goes back into LoadData together with NodeManagerVersion.
		/// </summary>
		public byte[] NodeManagerData;
		/// <summary>
		/// One entry per module store, in save order; null entries keep the positions of absent
		/// stores.
		/// </summary>
		public System.Collections.Generic.List<NativeSaveModuleData> ModuleData;
		public SavedConnection LastConnection;
		public System.Version NodeManagerVersion;
	}

	[System.Serializable]
	public class NativeSaveModuleData {
		public ModuleId ModuleID;
		public byte[] CustomData;
		public byte[] DefinitionData;
		public byte[] ConfigData;
	}

	/// <summary>
	/// Represents a file that was
	/// saved natively.
	/// </summary>
	public class NativeFileSave : ModuleData, INativeFileSave, IFileSaving, INativeSaveLoad {
		internal new const string INativeFileSaveGuid = "211107fd-5285-4882-a175-52dafd2b8896";
		private static log4net.ILog logger = log4net.LogManager.GetLogger(typeof(NativeFileSave));
		protected internal static readonly System.Version Version1 = new System.Version(1, 0);
		/// <summary>
		/// Written as the first four bytes of every saved stream; Load warns but carries on when it
		/// reads a larger number.
		/// </summary>
		private const int ClassVersion = 1;
		/// <summary>
		/// Extension this class loads and saves
		/// </summary>
		public new const string NativeFileExtension = ".iuu";
		public static readonly string NativeExtensionDescription = My.Resources.Resources.NativeFile;
		/// <summary>
		/// Returns null, and so saves nothing, when the config header is not a V1-compatible store.
		/// One MemoryStream is reused for every blob: each use resets Position and length to zero
		/// first, and ToArray copies out only what was just written.
		/// </summary>
		protected static NativeSaveData Save(INode node, bool saveDefinitionData) {
			if (node is null) {
				throw new System.ArgumentNullException("Cannot save null Node");
			}
			NativeSaveData result = new NativeSaveData();
			using (System.IO.MemoryStream memStream = new System.IO.MemoryStream()) {
				result.PrimaryModuleID = node.PrimaryModule.ModuleID;
				var saveConfig = node.SaveConfigData(SaveConfigOptions.AllConfigDataForSave);
				DataModel.V1Files.INodeStoredDataNativeV1 store = saveConfig.Header as DataModel.V1Files.INodeStoredDataNativeV1;
				if (store.IsNull() || !store.IsV1Compatible) {
					return null;
				}
				object saveData = null;
				System.Version nmVersion = null;
				store.SaveData(node.Tag, out saveData, out nmVersion);
				ElnoVan.DefaultFormatter.Serialize(memStream, saveData);
				result.NodeManagerData = memStream.ToArray();
				if (node.SavedConnection.LastConnection is not null) {
					result.LastConnection = SavedConnection.Create(node.SavedConnection.LastConnection);
				}

				result.NodeManagerVersion = nmVersion;

				result.ModuleData = new System.Collections.Generic.List<NativeSaveModuleData>(saveConfig.Modules.Count);

				// Null store sections stay as null entries so module positions match the config
				// list; a failing module is logged and its exception rethrown, which aborts the
				// save.
				foreach (BRIROTO.DataModel.Storage.MelvizaModuleStoreSection moduleStore in saveConfig.Modules) {
					NativeSaveModuleData data;
					if (moduleStore != null) {
						data = new NativeSaveModuleData();
						try {
							Module module = moduleStore.GetCorrespondingModule(node);
							data.ModuleID = module.ModuleID;
							// Custom and definition data are included only when saveDefinitionData
							// is true; config data is always saved.
							if (saveDefinitionData) {
								memStream.Position = 0;
								memStream.SetLength(0);
								V1Files.StoreInfoV1.SaveCustomDataToStream(module, memStream);
								data.CustomData = memStream.ToArray();
							}
							if (saveDefinitionData) {
								memStream.Position = 0;
								memStream.SetLength(0);
								V1Files.StoreInfoV1.SaveDefinitionData(module, memStream);
								data.DefinitionData = memStream.ToArray();
							}
							memStream.Position = 0;
							memStream.SetLength(0);
							V1Files.StoreInfoV1.SaveDataAsV1(moduleStore, memStream);
							data.ConfigData = memStream.ToArray();
						} catch (System.Exception ex) {
							if (logger.IsErrorEnabled) {
								logger.Error("Exception", ex);
							}
							throw;
						}
					} else {
						data = null;
					}
					result.ModuleData.Add(data);
				}
			}
			return result;
		}

		public NativeFileSave()
			: base(new System.Guid(INativeFileSaveGuid)) {
		}

		protected override CacheableObject CloneWithoutData() {
			return new NativeFileSave();
		}

		public string FileExtension {
			[System.Diagnostics.DebuggerStepThrough]
			get {
				return NativeFileExtension;
			}
		}

		public string FileExtensionDescription {
			[System.Diagnostics.DebuggerStepThrough]
			get {
				return NativeExtensionDescription;
			}
		}

		public FileSaveAmount SaveAmount {
			[System.Diagnostics.DebuggerStepThrough]
			get {
				return FileSaveAmount.Node;
			}
		}
		/// <summary>
		/// The extension check is an exact, case-sensitive match, so "plan.iuu" passes while
		/// "plan.IUU" or "plan" throws; this overload always includes definition data.
		/// </summary>
		public void Save(string file) {
			System.IO.FileInfo fileInfo = new System.IO.FileInfo(file);
			if (fileInfo.Extension != NativeFileExtension) {
				throw new System.ArgumentException("file type is not correct");
			}
			Save(file, true);
		}
		public void Save(string file, bool saveDefinitionData) {
			Save(this.Node, file, saveDefinitionData);
		}

		public void Save(INode node, string file, bool saveDefinitionData) {
			// FileMode.Create truncates any existing file. Disposing the inner Deflate stream
			// first flushes the compressed data before the file stream is closed.
			using (System.IO.FileStream fileStream = new System.IO.FileStream(file, System.IO.FileMode.Create)) {
				using (System.IO.Stream zipStream = new System.IO.Compression.DeflateStream(fileStream, System.IO.Compression.CompressionMode.Compress, true)) {
					Save(node, zipStream, saveDefinitionData);
				}
			}
		}

		public void Save(INode node, System.IO.Stream saveStream, bool saveDefinitionData) {
			NativeSaveData toSave = Save(node, saveDefinitionData);
			Save(toSave, saveStream);
		}
		protected void Save(NativeSaveData toSave, System.IO.Stream saveStream) {
			if (toSave is null) {
				return;
			}
			// BitConverter writes the int in the machine's byte order; Load reads it back with
			// BinaryReader.ReadInt32.
			saveStream.Write(System.BitConverter.GetBytes(ClassVersion), 0, sizeof(int));
			try {
				ElnoVan.DefaultFormatter.Serialize(saveStream, toSave);
			} catch (System.Exception ex) {
				if (logger.IsErrorEnabled) {
					logger.Error("Exception", ex);
				}
				throw;
			}
		}

		protected override System.Version ObjectVersion {
			get {
				return Version1;
			}
		}

		/// <summary>
		/// Loads nothing from the store; it reports success and says nothing was initialized.
		/// </summary>
		protected override ResultInfo Initialize(DataModel.Storage.MelvizaModuleDataStore loadObject, System.Xml.XmlNode loadNode, ProgressTask progressTask, InitializeFrom canInitializeFrom, out InitializeFrom didInitializeFrom) {
			didInitializeFrom = InitializeFrom.None;
			return ResultInfo.GetSuccessResult();
		}

		public ResponseMessage<INode> Load(string loadFile) {
			ResponseMessage<INode> result;
			// leaveOpen is true so the raw file stream is still usable for the trailing section
			// after decompression.
			using (System.IO.FileStream fileStream = new System.IO.FileStream(loadFile, System.IO.FileMode.Open, System.IO.FileAccess.Read)) {
				using (System.IO.Stream zipStream = new System.IO.Compression.DeflateStream(fileStream, System.IO.Compression.CompressionMode.Decompress, true)) {
					result = Load(zipStream);
				}
				int newLoadLine;
				// Skips zero bytes from wherever the file stream now stands. If the next byte is 1
				// and at least 1000 bytes remain, a second payload is read by NativeSaving.Load
				// from that position. That payload wins only if it loads successfully; in every
				// other case the decompressed result is returned.
				do {
					newLoadLine = fileStream.ReadByte();
				} while (newLoadLine == 0);

				if (newLoadLine != 1 || fileStream.Position > fileStream.Length - 1000) {
					return result;
				}

				ElnoVan.MidStream streamFromPosition = new ElnoVan.MidStream(fileStream);
				ResponseMessage<INode> nodeString = DataModel.NativeSaving.Load(streamFromPosition, loadFile);
				if (nodeString.ResultInfo.IsSuccess) {
					return nodeString;
				}
			}
			return result;
		}
		/// <summary>
		/// Every exception, including a failed cast or a formatter error, becomes an error
		/// response. A version larger than ClassVersion only logs a warning.
		/// </summary>
		public ResponseMessage<INode> Load(System.IO.Stream loadStream) {
			try {
				System.IO.BinaryReader reader = new System.IO.BinaryReader(loadStream);
				int version = reader.ReadInt32();
				if (version > ClassVersion) {
					if (logger.IsWarnEnabled) {
						logger.Warn("loading data from a newer version than this file - some data may be lost");
					}
				}
				NativeSaveData native = (NativeSaveData)ElnoVan.DefaultFormatter.Deserialize(loadStream);
				System.Collections.Generic.List<BRIROTO.DataModel.Storage.MelvizaModuleStoreSection> loadedStores = new System.Collections.Generic.List<BRIROTO.DataModel.Storage.MelvizaModuleStoreSection>();
				// Definition and custom blobs go to the database before the node exists, while
				// config blobs become store sections; null module entries stay as null
				// placeholders.
				foreach (NativeSaveModuleData moduleData in native.ModuleData) {
					if (moduleData is null) {
						loadedStores.Add(null);
						continue;
					}

					if (moduleData.DefinitionData is not null) {
						using (System.IO.MemoryStream memStream = new System.IO.MemoryStream(moduleData.DefinitionData)) {
							BRIROTO.DataModel.V1Files.StoreInfoV1.SaveV1DefinitionDataToDb(moduleData.ModuleID, memStream);
						}
					}
					if (moduleData.CustomData.IsNotNull()) {
						using (System.IO.MemoryStream memStream = new System.IO.MemoryStream(moduleData.CustomData)) {
							BRIROTO.DataModel.V1Files.StoreInfoV1.SaveV1CustomDataToDb(moduleData.ModuleID, memStream);
						}
					}
					if (moduleData.ConfigData is not null) {
						BRIROTO.DataModel.Storage.MelvizaModuleStoreSection moduleStore;
						using (System.IO.MemoryStream memStream = new System.IO.MemoryStream(moduleData.ConfigData)) {
							moduleStore = BRIROTO.DataModel.V1Files.StoreInfoV1.LoadConfigDataFromV1(moduleData.ModuleID, memStream);
						}
						loadedStores.Add(moduleStore);
					}
				}
				// The node comes from ObjectCatalog by the saved primary module id; both a failed
				// lookup and a null node end the load.
				ResponseMessage<Node> msg = ObjectCatalog.GetNode(native.PrimaryModuleID);
				if (!msg.ResultInfo.IsSuccess) {
					return new ResponseMessage<INode>(msg);
				}
				var node = msg.ResponseData;
				if (node.IsNull()) {
					return new ResponseMessage<INode>(new ResultInfo(new ResultInfoErrorText(string.Empty, My.Resources.Resources.NoMakeNM)));
				}

				// The node is initialized before its new config object is requested and filled.
				node.Initialize();
				using (System.IO.MemoryStream memStream = new System.IO.MemoryStream(native.NodeManagerData)) {
					var data = ElnoVan.DefaultFormatter.Deserialize(memStream);
					var store = node.GetNewConfigObj();
					var native2 = store as DataModel.V1Files.INodeStoredDataNativeV1;
					// The fresh config object must also be V1-compatible, matching the check made
					// when saving.
					if (native2.IsNull() || !native2.IsV1Compatible) {
						return new ResponseMessage<INode>(new ExceptionResult(new System.Exception("Node being loaded isn't v1!")));
					}
					native2.LoadData(data, native.NodeManagerVersion);
					// The header store and the loaded module stores form the node store section.
					// The node loads only the initial store here, and each module loads its
					// secondary store in the loop below.
					DataModel.Storage.MelvizaNodeStoreSection nodeStore = new DataModel.Storage.MelvizaNodeStoreSection(loadedStores);
					nodeStore.Header = store;
					node.Tag = native2.GetTag(data);
					var loadInfo = node.LoadConfigData(nodeStore, LoadConfigOptions.InitialStoreOnly);
					if (!loadInfo.IsSuccess) {
						return new ResponseMessage<INode>(loadInfo);
					}
					if (native.LastConnection is not null) {
						node.SavedConnection.LastConnection = native.LastConnection.GetConnectionInfo();
					}

					// modIndex counts every entry including nulls, so it is each store's position
					// in loadedStores. It is passed as a one-element list to
					// GetCorrespondingModule, and stores with no matching module are skipped.
					int modIndex = -1;
					foreach (BRIROTO.DataModel.Storage.MelvizaModuleStoreSection moduleStore in loadedStores) {
						modIndex += 1;
						if (moduleStore.IsNull()) {
							continue;
						}

						var data2 = new System.Collections.Generic.List<int>();
						data2.Add(modIndex);
						var module = moduleStore.GetCorrespondingModule(node, data2);
						if (module.IsNull()) {
							continue;
						}

						module.LoadConfigData(moduleStore, LoadConfigOptions.SecondaryStoreOnly);
					}
					
					// The response is stamped with DateTime.MinValue rather than the current time.
					return new ResponseMessage<INode>(node, System.DateTime.MinValue);
				}
			} catch (System.Exception ex) {
				return new ResponseMessage<INode>(ex);
			}
		}

		/// <summary>
		/// These overloads always include definition data.
		/// </summary>
		public void Save(INode node, System.IO.Stream saveStream) {
			Save(node, saveStream, true);
		}

		public void Save(INode node, string file) {
			Save(node, file, true);
		}
	}
}
