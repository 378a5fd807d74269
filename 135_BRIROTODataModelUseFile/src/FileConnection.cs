/*
 * Abstract base for connections whose data comes from a file rather than a live link. Subclasses
 * supply the extension, its description, Open, Close and the node-building CreateNode. This class
 * fixes the offline behaviour: never online, zero message timeout, no outstanding messages and no
 * sample ids. Status reporting goes through one ConnectionStatusData object, which subclasses feed
 * through OnMessageReceived and OnCommStatusChange.
 */
using BRIROTO.BasicObjects;
namespace BRIROTO.DataModel.UseFile {
	[System.Diagnostics.DebuggerStepThrough]
	public abstract class FileConnection : InitialIdCreator, IConnection, System.IDisposable {
		/// <summary>
		/// Created in the constructor with this connection as its owner and returned as Status, so
		/// every reader sees the same status object.
		/// </summary>
		private ConnectionStatusData<FileConnection> m_statusData;
		public abstract string FileExtension {
			get;
		}
		public abstract string FileExtensionDescription {
			get;
		}
		public abstract bool IsConnected {
			get;
		}
		public abstract string ConnectionPath {
			get;
		}
		public abstract ResultInfo Open(string path);
		public abstract void Close();
		/// <summary>
		/// Receives a callback that turns a ModuleId into a Node; FileNodeCreator passes one bound
		/// to itself and to this connection.
		/// </summary>
		public abstract ResponseMessage<INode> CreateNode(System.Func<ModuleId, ResponseMessage<Node>> createNodeOnThisConnection, ProgressTask progressTask, ForceReloadOptions forceRecreate);
		protected abstract void Dispose(bool disposing);
		public FileConnection() {
			m_statusData = new ConnectionStatusData<FileConnection>(this);
		}
		/// <summary>
		/// Runs only when Dispose was never called, because Dispose suppresses finalization; it
		/// passes false so the subclass is told it is not being disposed explicitly.
		/// </summary>
		~FileConnection() {
			lock (this) {
				Dispose(false);
			}
		}
		public virtual void CancelAllMessages() {
		}
		public IConnectionStatus Status {
			[System.Diagnostics.DebuggerStepThrough]
			get {
				return m_statusData;
			}
		}
		public bool IsOnline {
			get {
				return false;
			}
		}
		public virtual System.TimeSpan MessageTimeout {
			get {
				return System.TimeSpan.Zero;
			}
		}
		public virtual uint MaximumOutstandingMessages {
			get {
				return 0;
			}
		}
		public virtual bool SaveConnection {
			get {
				return false;
			}
		}
		public string Name {
			get {
				return My.Resources.Resources.File;
			}
		}
		public bool IsDisposed {
			get;
			private set;
		}
		public virtual bool CanGetConfigurationData {
			[System.Diagnostics.DebuggerStepThrough]
			get {
				return false;
			}
		}
		public virtual bool CanGetDatabaseData {
			[System.Diagnostics.DebuggerStepThrough]
			get {
				return false;
			}
		}
		public sealed override ResponseMessage<ModuleId> CreateSampleId() {
			return new ResponseMessage<ModuleId>(new ResultInfo(new ResultInfoErrorText(string.Empty, My.Resources.Resources.NotSupported)));
		}
		public void Dispose() {
			// Locking on this serializes explicit disposal with the finalizer's lock; IsDisposed
			// is set only after Dispose(true) returns without throwing.
			lock (this) {
				Dispose(true);
				System.GC.SuppressFinalize(this);
				IsDisposed = true;
			}
		}
		/// <summary>
		/// Handlers are neither stored nor raised; status changes can be observed through Status
		/// instead.
		/// </summary>
		public event System.EventHandler<CommStatusChangeEventArgs> CommStatusChangeEvent {
			[System.Diagnostics.DebuggerStepThrough]
			add {
			}
			[System.Diagnostics.DebuggerStepThrough]
			remove {
			}
		}
		protected void OnMessageReceived(System.DateTime receiveTimeStamp) {
			m_statusData.OnMessageReceived(receiveTimeStamp);
		}
		protected void OnCommStatusChange(StatusConnection status, System.DateTime time) {
			m_statusData.OnStatusChanged(status,time);
		}
		/// <summary>
		/// Hook that FileNodeCreator calls after the node is built; a failing result aborts node
		/// creation. The default always succeeds.
		/// </summary>
		protected internal virtual ResultInfo NodeInitialized(INode node) {
			return ResultInfo.GetSuccessResult();
		}
		/// <summary>
		/// Checks run in order and the first failure wins: illegal path characters anywhere, then
		/// illegal file-name characters in the last segment, then whether the file exists. For
		/// example, an existing "data.abc" passes and comes back as the response data. The path
		/// must not be null, because ToCharArray is called on it.
		/// </summary>
		public virtual ValidateResponse<string> ValidatePath(string path) {
			System.Collections.Generic.HashSet<char> pathChars = new System.Collections.Generic.HashSet<char>(path.ToCharArray());
			if (pathChars.Overlaps(System.IO.Path.GetInvalidPathChars())) {
				return new ValidateResponse<string>(new ValidateResultInfo(ValidateResult.PathIllegalChars,new ResultInfoErrorText()));
			}
			if (new System.Collections.Generic.HashSet<char>(System.IO.Path.GetFileName(path)).Overlaps(System.IO.Path.GetInvalidFileNameChars())) {
				return new ValidateResponse<string>(new ValidateResultInfo(ValidateResult.PathIllegalChars,new ResultInfoErrorText()));
			}
			if (!System.IO.File.Exists(path)) {
				return new ValidateResponse<string>(new ValidateResultInfo(ValidateResult.FileNotFound,new ResultInfoErrorText()));
			}
			return new ValidateResponse<string>(path);
		}
		public void TestConnection()
		{
		}
	}
}
