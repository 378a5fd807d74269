/*
 * Builds nodes from files on disk. A file path is matched against the extensions of every
 * registered FileConnection, and the first match picks the connection type. That connection is
 * then opened and handed to the base NodeCreator. The FileConnection override builds the node
 * through the connection, runs post-processing and closes the connection. One lazily built static
 * list of FileFilterInfo backs both the extension matching and the file-dialog filter string.
 */
using ElnoVan;
namespace BRIROTO.DataModel.UseFile {
	public sealed class FileNodeCreator : NodeCreator {
		private static log4net.ILog logger = log4net.LogManager.GetLogger(typeof(FileNodeCreator));
		/// <summary>
		/// Only FileConnection instances are accepted; any other IConnection throws before any work
		/// is done. A mismatching primaryConnectionType only logs a warning, and Guid.Empty skips
		/// that check.
		/// </summary>
		public override BRIROTO.BasicObjects.ResponseMessage<INode> CreateNode(BasicObjects.LongTaskData taskData, INode baseCache, BasicObjects.IConnection connection, System.Guid primaryConnectionType, ForceReloadOptions forceRecreate) {
			if (!(connection is FileConnection)) {
				throw new System.ArgumentException("connection must be a FileConnection");
			}
			BRIROTO.BasicObjects.ResponseMessage<INode> result;
			try {
				if (primaryConnectionType != System.Guid.Empty && connection.PrimaryConnectionType != primaryConnectionType && logger.IsWarnEnabled) {
					logger.Warn("Primary Connection type doesn't match file's connection type");
				}
				BRIROTO.BasicObjects.ResultInfo resInfo;
				// Captures this creator and the connection, so the FileConnection can create nodes
				// from a ModuleId alone through CreateInitializedNode with a null first argument.
				CreateNodeClass nodeCreation = new CreateNodeClass { NodeCreator = this, Connection = connection };
				result = ((FileConnection)connection).CreateNode(nodeCreation.CreateNode, taskData.ProgressTask, forceRecreate);
				// A node that was returned but whose initialization failed becomes a failure
				// carrying that init result, so the steps below never work on a half-initialized
				// node.
				if (result.ResultInfo.IsSuccess && result.ResponseData.TotalInitResult.IsSuccess == false) {
					result = new BRIROTO.BasicObjects.ResponseMessage<INode>(result.ResponseData.TotalInitResult);
				}

				if (!result.ResultInfo.IsSuccess) {
					return result;
				}

				// Module data is uploaded only when the connection can supply configuration data
				// and the node is not wholly offline; on an upload failure the node stays in the
				// response but the result is marked failed.
				if (connection.CanGetConfigurationData && result.ResponseData.Connection.IsWhollyOffline() == false) {
					resInfo = result.ResponseData.UploadModuleData(BasicObjects.LongTaskData.GetDefault()).ResultInfo;
					if (!resInfo.IsSuccess) {
						result.ResultInfo = resInfo;
						return result;
					}
				}

				// Lets the concrete FileConnection veto or finish the node; on failure the node is
				// dropped from the response.
				resInfo = ((FileConnection)connection).NodeInitialized(result.ResponseData);
				if (!resInfo.IsSuccess) {
					return new BRIROTO.BasicObjects.ResponseMessage<INode>(resInfo);
				}

				// For a node that is not wholly offline, all configuration is pushed into its base
				// cache, the base cache replaces the node as the response, and
				// SeparateChildCache(true) is then called on it.
				if (result.ResponseData.Connection.IsWhollyOffline() == false) {
					result.ResponseData.PushAllDataToBaseCache(LoadConfigOptions.AllConfigData);
					result.ResponseData = result.ResponseData.BaseCache;
					result.ResponseData.SeparateChildCache(true);
				}
			} catch (System.Exception ex) {
				return new BRIROTO.BasicObjects.ResponseMessage<INode>(ex);
			} finally {
				// The connection is closed on every path, whether creation succeeded, returned
				// early or threw.
				try {
					connection.Close();
				} catch (System.Exception ex) {
					result = new BRIROTO.BasicObjects.ResponseMessage<INode>(ex);
				}
			}
			return result;
		}
		/// <summary>
		/// Reports whether the connection can open connectionPath by actually opening it; the
		/// connection is left open, and exceptions become error responses.
		/// </summary>
		public override BRIROTO.BasicObjects.ResponseMessage<bool> CanCreateNode(BasicObjects.IConnection connection, string connectionPath) {
			if (!(connection is FileConnection)) {
				throw new System.ArgumentException("connection must be a FileConnection");
			}
			try {
				BRIROTO.BasicObjects.ResultInfo result = connection.Open(connectionPath);
				return new BRIROTO.BasicObjects.ResponseMessage<bool>(result.IsSuccess, System.DateTime.UtcNow);
			} catch (System.Exception ex) {
				return new BRIROTO.BasicObjects.ResponseMessage<bool>(ex);
			}
		}
		/// <summary>
		/// Returns a fresh creator, since the class keeps no instance fields, only static ones.
		/// </summary>
		protected override NodeCreator CloneWithoutData() {
			return new FileNodeCreator();
		}
		private class CreateNodeClass {
			public FileNodeCreator NodeCreator;
			public BRIROTO.BasicObjects.IConnection Connection;
			public BRIROTO.BasicObjects.ResponseMessage<Node> CreateNode(ModuleId id) {
				return NodeCreator.CreateInitializedNode(null, id, Connection);
			}
		}
		/// <summary>
		/// No error escapes this method: a missing path or file throws inside the try and becomes
		/// an error response. The first filter whose extension matches decides the connection type,
		/// so if two connections both register ".abc", the one earlier in the filter list wins.
		/// </summary>
		public BRIROTO.BasicObjects.ResponseMessage<INode> CreateNode(BRIROTO.BasicObjects.LongTaskData taskData, string filePath) {
			BRIROTO.BasicObjects.ResponseMessage<INode> result;
			try {
				if (string.IsNullOrEmpty(filePath)) {
					throw new System.ArgumentException(My.Resources.Resources.NoFileSpecified_EN);
				}

				System.IO.FileInfo fileInfo = new System.IO.FileInfo(filePath);
				if (!fileInfo.Exists) {
					if (logger.IsErrorEnabled) {
						logger.Error(string.Format(My.Resources.Resources.FileNotExist_EN, filePath));
					}
					throw new System.ArgumentException(string.Format(My.Resources.Resources.FileNotExist_EN, filePath));
				}

				PopulateFilter();
				System.Guid connectionGuid = System.Guid.Empty;
				foreach (FileFilterInfo fileFilter in s_filterList) {
					if (ExtensionMatches(fileFilter, filePath)) {
						connectionGuid = fileFilter.ConnectionGuid;
						break;
					}
				}

				if (connectionGuid == System.Guid.Empty) {
					return new BRIROTO.BasicObjects.ResponseMessage<INode>(new BRIROTO.BasicObjects.ResultInfo(new BRIROTO.BasicObjects.ResultInfoErrorText(My.Resources.Resources.UnknFileExt_Header, string.Format(My.Resources.Resources.UnknFileExt_Message, fileInfo.FullName))));
				}
				// Looks up the registered FileConnection instance for that type; null means none
				// is registered for it.
				FileConnection creator = InitialIdCreator.GetInitialIdCreator<FileConnection>(connectionGuid);
				if (creator == null) {
					if (logger.IsErrorEnabled) {
						logger.Error(string.Format(My.Resources.Resources.CantConnectToFile_EN, filePath));
					}
					return new BRIROTO.BasicObjects.ResponseMessage<INode>(new BRIROTO.BasicObjects.ResultInfo(new BRIROTO.BasicObjects.ResultInfoErrorText(My.Resources.Resources.NoConnection_Header, string.Format(My.Resources.Resources.NoConnection_Message, fileInfo.FullName))));
				}
				// The connection must be open before base.CreateNode runs; a failed open is
				// returned unchanged.
				BRIROTO.BasicObjects.ResultInfo opened = creator.Open(filePath);
				if (!opened.IsSuccess) {
					return new BRIROTO.BasicObjects.ResponseMessage<INode>(opened);
				}

				result = base.CreateNode(taskData, null, creator, creator.PrimaryConnectionType);
			} catch (System.Exception ex) {
				result = new BRIROTO.BasicObjects.ResponseMessage<INode>(ex);
			}
			return result;
		}

		/// <summary>
		/// Splits the filter's extension on ';' and '*' and drops empty entries, so "*.abc;*.xyz"
		/// yields ".abc" and ".xyz". The path matches if it ends with any of them, and the
		/// comparison is case-sensitive.
		/// </summary>
		bool ExtensionMatches(FileFilterInfo filter, string filePath) {
			string exts = filter.Extension;
			foreach (string ext in exts.Split(new char[] { ';', '*' }, System.StringSplitOptions.RemoveEmptyEntries)) {
				if (filePath.EndsWith(ext)) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Applies the same validation and matching as the path overload of CreateNode, but opens
		/// nothing; it returns true on the first match and otherwise an unknown-extension error.
		/// </summary>
		public BRIROTO.BasicObjects.ResponseMessage<bool> CanCreateNode(string filePath) {
			BRIROTO.BasicObjects.ResponseMessage<bool> result;
			try {
				if (string.IsNullOrEmpty(filePath)) {
					throw new System.ArgumentException(My.Resources.Resources.NoFileSpecified_EN);
				}

				System.IO.FileInfo fileInfo = new System.IO.FileInfo(filePath);
				if (!fileInfo.Exists) {
					if (logger.IsErrorEnabled) {
						logger.Error(string.Format(My.Resources.Resources.FileNotExist_EN, filePath));
					}
					throw new System.ArgumentException(string.Format(My.Resources.Resources.FileNotExist_EN, filePath));
				}

				PopulateFilter();
				foreach (FileFilterInfo filter in s_filterList) {
					if (ExtensionMatches(filter, filePath)) {
						return new BRIROTO.BasicObjects.ResponseMessage<bool>(true, System.DateTime.UtcNow);
					}
				}
				result = new BRIROTO.BasicObjects.ResponseMessage<bool>(new BRIROTO.BasicObjects.ResultInfo(new BRIROTO.BasicObjects.ResultInfoErrorText(My.Resources.Resources.UnknFileExt_Header, string.Format(My.Resources.Resources.UnknFileExt_Message, fileInfo.FullName))));
			} catch (System.Exception ex) {
				result = new BRIROTO.BasicObjects.ResponseMessage<bool>(ex);
			}
			return result;
		}


		/// <summary>
		/// Filled once by PopulateFilter; a non-null s_fileFilter marks that population has already
		/// run, including after a failed run.
		/// </summary>
		static System.Collections.Generic.List<FileFilterInfo> s_filterList = new System.Collections.Generic.List<FileFilterInfo>();
		static string s_fileFilter = null;
		/// <summary>
		/// The result is read-only, but the wrapper views the live list rather than a copy.
		/// </summary>
		public static System.Collections.Generic.IList<FileFilterInfo> GetFileFilterInfo() {
			PopulateFilter();
			return new System.Collections.ObjectModel.ReadOnlyCollection<FileFilterInfo>(s_filterList);
		}
		/// <summary>
		/// The lock on the list makes concurrent first calls build it only once. For connections
		/// ".abc" described as "A" and "*.def" described as "D", the string becomes
		/// AllSupportedTypes + "|*.abc;*.def|A|*.abc|D|*.def". That is the description|pattern pair
		/// form used by file dialogs.
		/// </summary>
		static void PopulateFilter() {
			lock (s_filterList) {
				if (s_fileFilter.IsNotNull()) {
					return;
				}

				try {
					var fileConnections = InitialIdCreator.GetAllInitialIdCreators<FileConnection>();
					System.Text.StringBuilder allExtensions = new System.Text.StringBuilder();
					System.Text.StringBuilder ultSaveExtensions = new System.Text.StringBuilder();
					foreach (FileConnection fileConnection in fileConnections) {
						// Add extension to open & save (OpenFileDialog.Filter & SaveFileDialog.Filter)
						s_filterList.Add(new FileFilterInfo(fileConnection));
						allExtensions.Append(fileConnection.FileExtensionDescription).Append("|");
						if (fileConnection.FileExtension.StartsWith("*") == false) {
							allExtensions.Append('*');
							ultSaveExtensions.Append('*');
						}
						allExtensions.Append(fileConnection.FileExtension).Append('|');
						ultSaveExtensions.Append(fileConnection.FileExtension).Append(';');
					}
					// Drops the trailing separators. With no registered connections the length
					// would go negative, which throws, and the catch then leaves the filter as an
					// empty string.
					allExtensions.Length -= 1;
					ultSaveExtensions.Length -= 1;
					s_fileFilter = My.Resources.Resources.AllSupportedTypes + "|" + ultSaveExtensions.ToString() + "|" + allExtensions.ToString();
				} catch (System.Exception ex) {
					logger.Error("Error populating UDC file filter", ex);
					s_fileFilter = string.Empty;
				}
			}
		}
		public static string GetOpenFileFilter() {
			PopulateFilter();
			return s_fileFilter;
		}
	}

	/// <summary>
	/// Exposes a FileConnection's extension, description and primary connection type to the filter
	/// list; each value is read live from the connection on every access.
	/// </summary>
	public class FileFilterInfo {
		internal FileConnection Connection { get; private set; }
		public string Extension { 
			get { 
				return Connection.FileExtension; 
			} 
		}
		public string Description { 
			get { 
				return Connection.FileExtensionDescription; 
			} 
		}
		public System.Guid ConnectionGuid {
			get {
				return Connection.PrimaryConnectionType;
			}
		}

		/// <summary>
		/// With Description "A" and Extension ".abc" this yields "A (*.abc)"; an extension that
		/// already starts with '*' gets a second one.
		/// </summary>
		public override string ToString() {
			return string.Format("{0} (*{1})",Description,Extension);
		}
		public FileFilterInfo(FileConnection connection) {
			this.Connection = connection;
		}
	}

}
