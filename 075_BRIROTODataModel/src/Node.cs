/*
 * Defines the abstract base for a node that owns a tree of modules and module sets, a connection
 * shared among nodes, and an optional base/child cache pairing. Initialize runs the inherited
 * BaseInitialize. A connected node first builds and initializes a base-cache copy of itself, then
 * hands its XML definition to the subclass. SaveConfigData turns the node into a store section
 * with a header plus one entry per module, and LoadConfigData either reuses matching modules or
 * creates new ones before the subclass loads its settings. Child caches are built by saving this
 * node's configuration, cloning the node with this node as base, and loading the saved section
 * into the clone; UploadFull does its device upload in such a child and then pushes the child's
 * data back. A static table counts how many nodes use each connection, and a connection is
 * disposed only when its last user leaves it.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Drawing;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel.ConfigXml;
using BRIROTO.DataModel.Storage;
using ElnoVan;
using log4net;

namespace BRIROTO.DataModel
{
	/// <summary>
	/// Subclasses supply the node-specific parts: module info, compatibility rules, and how
	/// configuration is saved, loaded and uploaded. This class handles cache pairing, connection
	/// use counting, access to sub-elements, dispose order and events.
	/// </summary>
	public abstract class Node : DataManager, INode
	,IEventSource, IDisposable, IModuleSet
	{
		private static ILog logger = LogManager.GetLogger(typeof(Node));

		/// <summary>
		/// Shared by every Node instance and locked on itself. SetConnection adds one use for the
		/// new connection. RemoveConnectionUse subtracts one, and at zero it drops the entry and,
		/// when disposing, disposes the connection.
		/// </summary>
		private static WeakKeyDictionary<IConnection, int> s_connectionsUsed =
			new WeakKeyDictionary<IConnection, int>();

		private NativeSaving m_nativeSaving;
		private IConnection m_connection;
		private ObjectCollection<int, SubElement> m_subElements;
		private Module m_primaryModule;
		private Module m_connectedModule;
		private SavedConnectionChange m_lastConnection;
		private ManageConnection m_manageConnection;
		/// <summary>
		/// Carried over to every clone and base cache made from this node, so copies keep the same
		/// id as their source.
		/// </summary>
		internal ModuleId OriginalId;

		/// <summary>构造</summary>
		protected Node() : base(Guid.Empty)
		{
			// Each helper is built around this node, so they must exist before any property that
			// reads them, such as SavedConnection, is used.
			m_nativeSaving = new NativeSaving(this);
			m_subElements = new ObjectCollection<int, SubElement>();
			m_subElements.Owner = this;
			m_lastConnection = new SavedConnectionChange(this);
			m_manageConnection = new ManageConnection(this);
			// m_connection is still null at this point, so the RemoveConnectionUse call inside
			// SetConnection returns early, and the unconnected instance's use count goes up by
			// one.
			SetConnection(Connection_Unconnected.Instance);
		}

		public abstract ModuleInfo GetModuleInfo(Module module);

		public abstract string Name { get; }
		public abstract string Description { get; }

		public abstract Image LargeImage { get; }

		public abstract IList<INewDeviceData> GetNewNodes();

		public void Initialize()
		{
			// Public entry point; the initialization work is done by the inherited BaseInitialize.
			BaseInitialize();
		}
	
		/// <summary>
		/// A failure while building the base cache returns before this node loads its own XML. Any
		/// exception becomes a failed InitResult at Version0 with InitializeFrom.None instead of
		/// propagating.
		/// </summary>
		internal override InitResult InternalInitialize()
		{
			try
			{
				// Only a connected node gets its own base cache here, and only if one was not
				// attached beforehand. CloneAndInit attaches a base cache before calling
				// Initialize, which is why this step is skipped for child caches.
				if (Connection != Connection_Unconnected.Instance && BaseCache == null)
				{
					// The base cache shares NodeData and OriginalId with this node and is fully
					// initialized before being attached without the compatible-only flag.
					Node baseCache = (Node) CloneWithoutData();
					baseCache.NodeData = NodeData;
					baseCache.OriginalId = OriginalId;
					InitResult result = baseCache.BaseInitialize();

					if (!result.IsSuccess)
					{
						return result;
					}

					SetBaseCache(baseCache, false);
				}

				// XmlData must be taken from NodeData before the subclass Initialize runs.
				// FillConfigData and the compatibility checks compare nodes by this reference.
				XmlData = NodeData.Node.XmlData;
				DatabaseSearcher = NodeData.DatabaseSearcher;
				ObjectCatalog.SetNodeTranslator(this, Connection);
				return Initialize(XmlData);
			}
			catch (Exception ex)
			{
				return new InitResult(new ExceptionResult(ex), Math2.Version0, InitializeFrom.None);
			}
		}

		protected abstract InitResult Initialize(XmlNode xmlNode);

		public abstract bool AreModulesCompatible(Module module1, Module module2);

		protected internal abstract void SaveConfigData(out MelvizaNodeStore data, out List<Module> modules);

		public abstract ResponseMessage UploadModuleData(LongTaskData taskData);

		public abstract ResultInfo CreateLanguageDbs(LongTaskData taskData, DbLanguagesToCreate langs,
			bool forceRecreate, bool recreateCurrentLang);

		/// <summary>
		/// Passes the cache link down to every module. Each module is paired with the module at the
		/// same index path in the base node, through GetCorrespondingModule. A module without a
		/// counterpart, or any module when baseCache is null, gets null.
		/// </summary>
		internal override void SetBaseCache(CacheableObject baseCache, bool compatibleOnly)
		{
			base.SetBaseCache(baseCache, compatibleOnly);
			if (baseCache == null)
			{
				foreach (Module module in GetAllModules())
				{
					module.SetBaseCache(null, compatibleOnly);
				}
			}
			else
			{
				Node baseNode = (Node) baseCache;
				foreach (Module module in GetAllModules())
				{
					Module baseModule = baseNode.GetCorrespondingModule(module);

					module.SetBaseCache(baseModule, compatibleOnly);
				}
			}
		}

		internal override ResultInfo FillConfigData(CacheableObject cacheToCopy, LoadConfigOptions options)
		{
			return FillConfigData(cacheToCopy, options, false);
		}

		/// <summary>
		/// Both nodes must share the same XmlData reference and the same initialized version,
		/// otherwise ArgumentException is thrown. With LoadNodeConfiguration set, the whole node is
		/// saved and reloaded through LoadConfigData. Otherwise only module data is copied, module
		/// by module.
		/// </summary>
		internal ResultInfo FillConfigData(CacheableObject cacheToCopy, LoadConfigOptions options,
			bool preDisposeAndEnableConn)
		{
			Node nodeToCopy = (Node) cacheToCopy;

			if (!nodeToCopy.XmlData.RefEquals(XmlData))
			{
				throw new ArgumentException("Cannot load data from different Node Type");
			}

			if (nodeToCopy.InitResult.InitializedTo != InitResult.InitializedTo)
			{
				throw new ArgumentException(
					"Cannot load data from Node at different version - shouldn't even be possible!");
			}

			if ((options & LoadConfigOptions.LoadNodeConfiguration) != 0)
			{
				// Module data is included in the saved section only when module data loading was
				// also requested, so LoadConfigData's module step has something to load.
				MelvizaNodeStoreSection data = nodeToCopy.SaveConfigData(
					(options & LoadConfigOptions.LoadModuleDataConfiguration) != 0
						? SaveConfigOptions.SaveModuleDataInfo
						: SaveConfigOptions.None);
				return LoadConfigData(data, options, preDisposeAndEnableConn);
			}

			// Neither node nor module data requested: nothing to copy, report success.
			if ((options & LoadConfigOptions.LoadModuleDataConfiguration) == 0)
			{
				return ResultInfo.GetSuccessResult();
			}

			List<Module> otherModules = nodeToCopy.GetAllModules();
			bool loadCompatible = (options & LoadConfigOptions.LoadCompatibleModulesData) != 0;

			foreach (Module otherModule in otherModules)
			{
				Module module = GetCorrespondingModule(otherModule);

				// && binds tighter than ||, so a module is copied when the IDs are equal, or when
				// LoadCompatibleModulesData is set and the subclass calls the pair compatible.
				// Modules with no counterpart in this node are skipped.
				if (module.IsNotNull() &&
				    (module.ModuleID.Equals(otherModule.ModuleID) ||
				     loadCompatible && AreModulesCompatible(module, otherModule)))
				{
					MelvizaModuleStoreSection section = otherModule.SaveConfigData(SaveConfigOptions.None);
					module.LoadConfigData(section, options);
				}
			}

			return ResultInfo.GetSuccessResult();
		}

		protected internal abstract uint GetConfigLoadRatio(Module module);

		protected internal abstract uint GetDefinitionLoadRatio(Module module);

		protected abstract ResultInfo LoadConfigurationData(MelvizaNodeStore loadObject, List<Module> modules,
			LoadConfigOptions options);

		protected abstract ResultInfo LoadConfigurationData(ModuleId id);

		protected abstract ResponseMessage UploadConfigData(LongTaskData taskData);

		public ForceReloadOptions ForceReload { get; private set; }

		public abstract MelvizaNodeStore GetNewConfigObj();

		protected abstract ReconnectType GetCompatibility(INode other);

		/// <summary>
		/// Resets the cached aggregate so the next TotalInitResult read recomputes it from the
		/// modules.
		/// </summary>
		internal override void ClearSubInitAmount()
		{
			m_totalInitResult = InitResult.GetUnstartedResult();
		}

		public abstract ModuleId GetProperId(ModuleId id);

		private ElnoVan.WeakEvent<DataChangingInfo> m_dataChangedEvent =
			new ElnoVan.WeakEvent<DataChangingInfo>();

		/// <summary>
		/// Cache for TotalInitResult; an InitAmount of zero means it has not been computed yet.
		/// </summary>
		InitResult m_totalInitResult = InitResult.GetUnstartedResult();

		public void Dispose()
		{
			InternalDispose(true);
		}

		/// <summary>
		/// Under the node lock, disposing with a compatible base cache hands disposal to that base
		/// and returns from inside the try. In that case this node's sub-elements, connection count
		/// and base dispose are not handled here, but the finally still raises Disposed. Otherwise
		/// a compatible child cache is disposed first, with any error logged and ignored, and then
		/// the sub-elements.
		/// </summary>
		internal override void InternalVirtDispose(bool disposing)
		{
			try
			{
				lock (this)
				{
					if (disposing)
					{
						if (CompatibleBaseCache != null)
						{
							((INode)CompatibleBaseCache).Dispose();
							return;
						}
						else if (CompatibleChildCache != null)
						{
							try
							{
								CompatibleChildCache.InternalDispose(disposing);
							}
							catch (Exception ex)
							{
								if (logger.IsErrorEnabled)
								{
									logger.Error("Dispose Child Cache Exception", ex);
								}
							}
						}

						m_subElements.Dispose(disposing);
					}
				}

				// Called outside the node lock but inside the lock on the shared table; the
				// connection itself is disposed only when disposing is true and this was its last
				// user.
				RemoveConnectionUse(disposing);

				base.InternalVirtDispose(disposing);
			}
			finally
			{
				if (disposing)
				{
					// Raised in finally so subscribers are told even if the base dispose throws; a
					// non-disposing call raises nothing.
					m_disposedEvent.Invoke(this, EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Exceptions from the subclass hook are swallowed so the primary and connected references
		/// are always cleared for a disposing module.
		/// </summary>
		internal void InternalModuleDisposing(Module module)
		{
			try
			{
				ModuleDisposing(module);
			}
			catch
			{
			}
			if (ReferenceEquals(PrimaryModule, module))
			{
				// Going through the setter runs PrimaryModuleRemove while m_primaryModule still
				// holds the old module.
				PrimaryModule = null;
			}
			if (ReferenceEquals(ConnectedModule, module))
			{
				ConnectedModule = null;
			}
		}

		protected virtual void ModuleDisposing(Module module)
		{
		}

		public override IConnection Connection
		{
			get { return m_connection; }
		}

		/// <summary>
		/// A null value means the unconnected instance. Setting the same reference again returns
		/// without touching the counts. Example: nodes X and Y share connection A, so A's count is
		/// 2. X switches to B: A drops to 1 and B rises to 1. When Y later switches, A reaches 0,
		/// is removed and is disposed.
		/// </summary>
		public void SetConnection(IConnection value)
		{
			lock (this)
			{
				if (ReferenceEquals(value ?? Connection_Unconnected.Instance, m_connection))
				{
					return;
				}

				// The old connection's use is released with disposing true, so switching away from
				// a connection this node was the last user of disposes it.
				RemoveConnectionUse(true);

				if (value == null)
				{
					value = Connection_Unconnected.Instance;
				}

				m_connection = value;

				// Lock order is this node first, then the shared table; RemoveConnectionUse called
				// from InternalVirtDispose takes only the table lock.
				lock (s_connectionsUsed)
				{
					int useCount;
					if (!s_connectionsUsed.TryGetValue(value, out useCount))
					{
						useCount = 0;
					}
					useCount++;
					s_connectionsUsed[value] = useCount;
				}
			}
		}

		/// <summary>
		/// Does nothing if the connection is not in the table. Connection is null only before the
		/// constructor's first SetConnection.
		/// </summary>
		private void RemoveConnectionUse(bool disposing)
		{
			lock (s_connectionsUsed)
			{
				if (Connection == null)
				{
					return;
				}

				int useCount;
				if (s_connectionsUsed.TryGetValue(Connection, out useCount))
				{
					useCount--;
					if (useCount <= 0)
					{
						s_connectionsUsed.Remove(Connection);
						if (disposing)
						{
                            Connection.Dispose();
						}
					}
					else
					{
						s_connectionsUsed[Connection] = useCount;
					}
				}
			}
		}

		/// <summary>
		/// A disposed node reports an error with two causes; otherwise the result depends on the
		/// connection and Translator. CanWrite below follows the same path with the write-specific
		/// header text.
		/// </summary>
		public override CanWorkResult CanRead()
		{
			if (IsDisposed)
			{
				IList<string> causes = new List<string>(2);
				causes.Add(My.Resources.Resources.RWDisposed_Cause1);
				causes.Add(My.Resources.Resources.RWDisposed_Cause2);
				return
					new CanWorkResult(new ResultInfoErrorText(string.Empty, My.Resources.Resources.ReadDisposed, causes,
						null));
			}

			return CanReadWrite(Translator);
		}

		public override CanWorkResult CanWrite()
		{
			if (IsDisposed)
			{
				IList<string> causes = new List<string>(2);
				causes.Add(My.Resources.Resources.RWDisposed_Cause1);
				causes.Add(My.Resources.Resources.RWDisposed_Cause2);
				return
					new CanWorkResult(new ResultInfoErrorText(string.Empty, My.Resources.Resources.WriteDisposed, causes,
						null));
			}

			return CanReadWrite(Translator);
		}

		/// <summary>
		/// The checks run in order: unconnected returns InternalOnly before any connectivity test,
		/// so an offline node is never reported as a broken connection. Then a dropped or invalid
		/// connection, then a missing translator, and only then DoWork.
		/// </summary>
		internal CanWorkResult CanReadWrite(Translator translator)
		{
			IConnection connection = Connection;
			if (connection == Connection_Unconnected.Instance)
			{
				return CanWorkResult.InternalOnly;
			}

			if (!connection.IsConnected || !BRIROTO.DataModel.Translator.IsValidConnection(connection))
			{
				return new CanWorkResult(new ResultInfoErrorText(My.Resources.Resources.Header_CommError,
					CommonStrings.BrokenConnection()));
			}

			if (translator == null)
			{
				return new CanWorkResult(new ResultInfoErrorText(My.Resources.Resources.Header_CommError,
					My.Resources.Resources.NoTranslator));
			}

			return CanWorkResult.DoWork;
		}

		internal void SendDataRead(DataChangingInfo toSend)
		{
			FireDataRead(toSend);
		}

		ObjectCollection<int, SubElement> IModuleSet.SubElements
		{
			get
			{
				lock (this)
				{
					CheckDisposed();
					return m_subElements;
				}
			}
		}

		/// <summary>
		/// The node is the root of its module tree: it has no owner and index -1.
		/// GetCorrespondingModule stops climbing when it reaches an INode.
		/// </summary>
		IModuleSet IModuleSet.Owner
		{
			get { return null; }
		}

		int IModuleSet.Index
		{
			get { return -1; }
		}

		/// <summary>
		/// A top-level InitAmount of zero is returned as is. Otherwise a cached aggregate is
		/// reused, or built by OR-combining each module's InitResult and DataInitResult, stopping
		/// at the first failure. The aggregate stays cached until ClearSubInitAmount resets it.
		/// </summary>
		public InitResult TotalInitResult
		{
			get
			{
				InitResult topResult = InitResult;

				if (topResult.InitAmount == 0)
				{
					return topResult;
				}

				if (IsDisposed)
				{
					return new InitResult(new ResultInfoErrorText());
				}

				InitResult result = m_totalInitResult;

				if (result.InitAmount != 0)
				{
					return result;
				}

				result = new InitResult(Math2.Version0, InitializeFrom.None);

				foreach (Module module in GetAllModules())
				{
					result |= module.InitResult;
					result |= module.DataInitResult;
					if (!result.IsSuccess)
					{
						break;
					}
				}

				m_totalInitResult = result;
				return result;
			}
		}

		protected ObjectCollection<int, SubElement> SubElements
		{
			get
			{
				lock (this)
				{
					CheckDisposed();
					return m_subElements;
				}
			}
		}

		/// <summary>
		/// Depth-first walk using Values_NoInitialize, so listing modules does not trigger their
		/// initialization. Every element that is not a Module is treated as a ModuleSet and its
		/// children are pushed. The result follows stack pop order, not slot order.
		/// </summary>
		private List<Module> GetAllModules()
		{
			List<Module> modules = new List<Module>();
			Stack<SubElement> pending = new Stack<SubElement>(m_subElements.Values_NoInitialize);

			while (pending.Count > 0)
			{
				SubElement element = pending.Pop();

				if (element is Module)
				{
					modules.Add(element as Module);
				}
				else
				{
					foreach (SubElement child in (element as ModuleSet).SubElements_NoCheck.Values_NoInitialize)
					{
						pending.Push(child);
					}
				}
			}

			return modules;
		}

		/// <summary>
		/// The first pass collects each module's config load ratio and runs BaseInitialize, so
		/// subTasks[i] is weighted for modules[i]. Example: ratios {1, 3} give the second module
		/// three quarters of the task's progress. The second pass initializes children and stops at
		/// the first module whose InitResult or DataInitResult failed.
		/// </summary>
		protected internal void InitAllModules(ProgressTask task)
		{
			List<Module> modules = GetAllModules();
			List<uint> ratios = new List<uint>();

			foreach (Module module in modules)
			{
				ratios.Add(GetConfigLoadRatio(module));
				module.BaseInitialize();
			}

			IList<ProgressTask> subTasks = task.CreateSubTasks(ratios);

			for (int i = 0; i < modules.Count; i++)
			{
				Module module = modules[i];
				module.InitAllChildren(subTasks[i]);

				if (!module.InitResult.IsSuccess)
				{
					break;
				}

				if (!module.DataInitResult.IsSuccess)
				{
					return;
				}
			}
		}

		/// <summary>
		/// Only NodeCacheable elements are accepted, and only when their node is this node or
		/// another node of the same concrete type. Every Element_ helper below throws
		/// ArgumentException otherwise.
		/// </summary>
		protected bool Element_IsAccessible(IModuleSet element)
		{
			if (!(element is NodeCacheable))
			{
				return false;
			}

			Node node = (Node) element.Node;

			if (node == null)
			{
				return false;
			}

			if (ReferenceEquals(node, this))
			{
				return true;
			}

			if (GetType() == node.GetType())
			{
				return true;
			}

			return false;
		}

		protected void Element_Add(IModuleSet element, int slot, SubElement subElement)
		{
			if (!Element_IsAccessible(element))
			{
				throw new ArgumentException("element is not part of the Node managed by this Node");
			}
			// DataLoaded is set before the collection call, so it is already true even if that
			// call throws; each mutating helper follows this order.
			DataLoaded = true;
			element.SubElements.Add(slot, subElement);
		}

		protected bool Element_Remove(IModuleSet element, int slot)
		{
			if (!Element_IsAccessible(element))
			{
				throw new ArgumentException("element is not part of the Node managed by this Node");
			}
			DataLoaded = true;
			return element.SubElements.Remove(slot);
		}

		protected bool Element_Remove(IModuleSet element, SubElement subElement)
		{
			if (!Element_IsAccessible(element))
			{
				throw new ArgumentException("element is not part of the Node managed by this Node");
			}
			DataLoaded = true;
			return element.SubElements.Remove(subElement);
		}

		protected bool Element_TryGetAt(IModuleSet element, int slot, out SubElement subElement)
		{
			if (!Element_IsAccessible(element))
			{
				throw new ArgumentException("element is not part of the Node managed by this Node");
			}
			// Read-only helpers leave DataLoaded unchanged.
			return element.SubElements.TryGetValue(slot, out subElement);
		}

		protected SubElement Element_GetAt(IModuleSet element, int slot)
		{
			if (!Element_IsAccessible(element))
			{
				throw new ArgumentException("element is not part of the Node managed by this Node");
			}
			return element.SubElements[slot];
		}

		protected void Element_SetAt(IModuleSet element, int slot, SubElement subElement)
		{
			if (!Element_IsAccessible(element))
			{
				throw new ArgumentException("element is not part of the Node managed by this Node");
			}
			DataLoaded = true;
			element.SubElements.SetAt(slot, subElement);
		}

		protected void Element_Rearrange(IModuleSet element, IEnumerable<KeyValuePair<int, SubElement>> newLocations)
		{
			if (!Element_IsAccessible(element))
			{
				throw new ArgumentException("element is not part of the Node managed by this Node");
			}
			DataLoaded = true;
			element.SubElements.Rearrange(newLocations);
		}

		protected void Element_Clear(IModuleSet element)
		{
			if (!Element_IsAccessible(element))
			{
				throw new ArgumentException("element is not part of the Node managed by this Node");
			}
			DataLoaded = true;
			element.SubElements.Clear();
		}

		/// <summary>Primary module</summary>
		public Module PrimaryModule
		{
			get
			{
				lock (this)
				{
					CheckDisposed();
					return m_primaryModule;
				}
			}
			// Null clears the primary after calling the PrimaryModuleRemove hook. A non-null
			// module must belong to this node and pass IsCompatiblePrimaryModule, otherwise
			// ArgumentException or InvalidOperationException is thrown.
			protected internal set
			{
				lock (this)
				{
					CheckDisposed();

					if (value == null)
					{
						PrimaryModuleRemove();
						m_primaryModule = null;
						return;
					}

					if (!ReferenceEquals(value.Node, this))
					{
						throw new ArgumentException("Primary device must be a child of this Node.");
					}

					if (!IsCompatiblePrimaryModule(value.ModuleID))
					{
						throw new InvalidOperationException("Module cannot be the PrimaryModule, it is not compatible");
					}

					m_primaryModule = value;
				}
			}
		}

		public Module ConnectedModule
		{
			get
			{
				lock (this)
				{
					CheckDisposed();
					return m_connectedModule;
				}
			}
			// Same ownership rule as PrimaryModule, but with no compatibility check; null runs
			// ConnectedModuleRemove before clearing.
			protected internal set
			{
				lock (this)
				{
					CheckDisposed();

					if (value == null)
					{
						ConnectedModuleRemove();
						m_connectedModule = null;

						return;
					}

					if (!ReferenceEquals(value.Node, this))
					{
						throw new ArgumentException("Connected device must be a child of this Node.");
					}

					m_connectedModule = value;
				}
			}
		}

		protected virtual void ConnectedModuleRemove()
		{
		}

		protected virtual void PrimaryModuleRemove()
		{
		}

		public IManageConnection ManageConnection
		{
			get { return m_manageConnection; }
		}

		public ISavedConnectionChange SavedConnection
		{
			get { return m_lastConnection; }
		}

		public INativeSaving NativeSaving
		{
			get { return m_nativeSaving; }
		}

		public IDatabaseSearcher DatabaseSearcher { get; private set; }

		public INode BaseCache
		{
			get { return InternalBaseCache as Node; }
		}

		public INode ChildCache
		{
			get { return InternalChildCache as Node; }
		}

		private NodeCacheable Owner
		{
			get { return null; }
		}

		public object Tag { get; set; }

		public string ApplicationName { get; set; }

		public XmlNode CustomXmlTag { get; set; }

		/// <summary>已经加载节点的Config数据</summary>
		public bool DataLoaded { get; private set; }

		/// <summary>
		/// Stored as an int so Interlocked.Exchange can swap it atomically.
		/// </summary>
		private int m_isDirty = 0;

		public bool IsDirty
		{
			get { return m_isDirty != 0; }
			// The old value comes back from the exchange, and DirtyChanged fires only when the
			// value actually flips. Two threads setting true at once raise one event.
			set
			{
				int exVal = value ? 1 : 0;
				int val = Interlocked.Exchange(ref m_isDirty, exVal);

				if (exVal != val)
				{
					m_dirtyEvent.Invoke(this, new DirtyEventArgs(value));
				}
			}
		}

		WeakEvent<DirtyEventArgs> m_dirtyEvent = new WeakEvent<DirtyEventArgs>();

		public event EventHandler<DirtyEventArgs> DirtyChanged
		{
			add { m_dirtyEvent.Add(value); }
			remove { m_dirtyEvent.Remove(value); }
		}

		WeakEvent<EventArgs> m_disposedEvent = new WeakEvent<EventArgs>();

		public event EventHandler<EventArgs> Disposed
		{
			add { m_disposedEvent.Add(value); }
			remove { m_disposedEvent.Remove(value); }
		}

		public event EventHandler<DataChangingInfo> DataChanged
		{
			add { m_dataChangedEvent.Add(value); }
			remove { m_dataChangedEvent.Remove(value); }
		}

		public virtual void FireDataChanged(DataChangingDatum datum)
		{
			// Wraps a single datum so subscribers always receive a DataChangingInfo.
			m_dataChangedEvent.Invoke(this, new DataChangingInfo(datum));
		}

		public virtual void FireDataChanged(DataChangingInfo data)
		{
			m_dataChangedEvent.Invoke(this, data);
		}

		public INode CloneAndInitOffline()
		{
			// Clone with the unconnected instance, no last connection and no base cache.
			return CloneAndInit(Connection_Unconnected.Instance, null, null);
		}

		internal NodeIuxInfo NodeData { get; set; }

		public INode CloneAndInit()
		{
			// Clone that keeps this node's connection and last connection; with no base cache
			// passed, the clone's own initialization builds one if it is connected.
			return CloneAndInit(Connection, SavedConnection.LastConnection, null);
		}

		/// <summary>
		/// The connection and translator are set before SetBaseCache and Initialize, because
		/// InternalInitialize checks Connection and BaseCache to decide whether to build a base
		/// cache.
		/// </summary>
		private Node CloneAndInit(IConnection connection, ConnectionInfo lastConnection, Node baseCache)
		{
			Node newNode = (Node) CloneWithoutData();
			newNode.NodeData = NodeData;
			newNode.OriginalId = OriginalId;
			newNode.SetConnection(connection);
			newNode.SavedConnection.LastConnection = lastConnection;
			ObjectCatalog.SetNodeTranslator(newNode, connection);
			newNode.SetBaseCache(baseCache, false);
			newNode.Initialize();
			return newNode;
		}

		public ResponseMessage<INode> CreateChildCache()
		{
			return CreateChildCache(Connection);
		}

		/// <summary>
		/// Under the node lock, only one child is allowed. A connected node must be given the same
		/// connection. The configuration is saved without module data, cloned with this node as
		/// base, and loaded into the clone. Any exception becomes a failed response.
		/// </summary>
		private ResponseMessage<INode> CreateChildCache(IConnection connection)
		{
			ResponseMessage<INode> retVal;

			try
			{
				lock (this)
				{
					CheckDisposed();

					if (ChildCache != null)
					{
						throw new InvalidOperationException("Cannot make a child cache.  This cache already has a " +
						                                    "child cache.");
					}

					if (Connection != Connection_Unconnected.Instance &&
					    !ReferenceEquals(Connection, connection))
					{
						throw new InvalidOperationException("Cannot have a base cache that is connected to a data source");
					}

					MelvizaNodeStoreSection data = SaveConfigData(SaveConfigOptions.None);

					if (data.IsNull())
					{
						retVal =
							new ResponseMessage<INode>(new ExceptionResult(new Exception("Node didn't save any data!")));
					}
					else
					{
						Node newCache = CloneAndInit(connection, SavedConnection.LastConnection, this);

						ResultInfo result = newCache.LoadConfigData(data, LoadConfigOptions.LoadNodeConfiguration);

						if (!result.IsSuccess)
						{
							retVal = new ResponseMessage<INode>(result);
						}
						else
						{
							retVal = new ResponseMessage<INode>(newCache, DateTime.UtcNow);
						}
					}
				}
			}
			catch (Exception ex)
			{
				retVal = new ResponseMessage<INode>(ex);
			}

			return retVal;
		}

		/// <summary>
		/// The source node must share XmlData, have a primary module compatible with this node, and
		/// this node must have no child yet. Locks are taken on this node, then on the source.
		/// </summary>
		public ResponseMessage<INode> CreateChildCache(INode cacheToCopy)
		{
			if (cacheToCopy == null)
			{
				throw new ArgumentNullException("cacheToCopy", "Cannot create a 'null' child cache");
			}

			Node nodeToCopy = (Node) cacheToCopy;

			if (!ReferenceEquals(XmlData, nodeToCopy.XmlData))
			{
				throw new ArgumentException("Cannot create a child cache of a different type of node", "cacheToCopy");
			}

			if (Connection != Connection_Unconnected.Instance &&
			    !ReferenceEquals(Connection, cacheToCopy.Connection))
			{
				throw new InvalidOperationException("Cannot have a base cache that is connected to a data source");
			}

			ResponseMessage<INode> retVal;
			lock (this)
			{
				lock (cacheToCopy)
				{
					if (cacheToCopy.PrimaryModule == null)
					{
						throw new InvalidOperationException(
							"Cannot create a child cache that is lacking a Primary Module");
					}

					if (!IsCompatiblePrimaryModule(cacheToCopy.PrimaryModule.ModuleID))
					{
						throw new ArgumentException("The Primary Module of the cache to copy (" +
						                            cacheToCopy.PrimaryModule.ModuleID + ") is not compatible with " +
						                            "the current Primary Module of this cache.", "cacheToCopy");
					}

					if (ChildCache != null)
					{
						throw new InvalidOperationException("Cannot make a child cache.  This cache already has a " +
						                                    "child cache.");
					}

					CheckDisposed();
					nodeToCopy.CheckDisposed();

					MelvizaNodeStoreSection data = cacheToCopy.SaveConfigData(SaveConfigOptions.None);

					if (data.IsNull())
					{
						retVal =
							new ResponseMessage<INode>(new ExceptionResult(new Exception("Node didn't save any data!")));
						return retVal;
					}

					// The source's connection is carried over only when its SaveConnection flag is
					// set; otherwise the child starts unconnected.
					IConnection conn = (cacheToCopy.Connection.SaveConnection)
						                   ? cacheToCopy.Connection
						                   : Connection_Unconnected.Instance;

					try
					{
						Node newCache = CloneAndInit(conn, cacheToCopy.SavedConnection.LastConnection, this);

						ResultInfo result = newCache.LoadConfigData(data, LoadConfigOptions.LoadNodeConfiguration);

						if (!result.IsSuccess)
						{
							retVal = new ResponseMessage<INode>(result);
						}
						else
						{
							retVal = new ResponseMessage<INode>(newCache, DateTime.UtcNow);
						}
					}
					catch (Exception ex)
					{
						// If building or loading the child throws, whatever is attached as
						// ChildCache is disposed before the exception is rethrown.
						IDisposable d = ChildCache;

						if (d != null)
						{
							d.Dispose();
						}

						throw ex;
					}
				}
			}

			return retVal;
		}

		/// <summary>
		/// Node creation is delegated to the saved connection with this node passed in. On failure,
		/// SeparateChildCache disposes any child already attached. A created child whose primary
		/// module is incompatible is separated and disposed, and a mismatch error is returned
		/// instead.
		/// </summary>
		public ResponseMessage<INode> CreateChildCache(LongTaskData taskData, ConnectionInfo savedConnection)
		{
			if (ChildCache != null)
			{
				throw new InvalidOperationException("Cannot make a child cache.  This cache already has a " +
				                                    "child cache.");
			}
			CheckDisposed();

			ResponseMessage<INode> retVal =
				ResponseMessage<INode>.Copy(savedConnection.CreateNode(taskData, this));

			if (!retVal.ResultInfo.IsSuccess)
			{
				SeparateChildCache(true);
				return retVal;
			}

			INode childNode = retVal.ResponseData;

			lock (this)
			{
				if (!IsCompatiblePrimaryModule(childNode.PrimaryModule.ModuleID))
				{
					// The description is read before SeparateChildCache, which disposes the child.
					string descr = childNode.Description;
					SeparateChildCache(true);
					string msg = string.Format(My.Resources.Resources.Mismatch_Message, descr, Description);
					retVal = new ResponseMessage<INode>(new ResultInfo(new ResultInfoErrorText(
						My.Resources.Resources.Mismatch_Header, msg)));
				}
				else if (IsDisposed)
				{
                    // If this node was disposed while the child was being created, the child is
                    // disposed and CheckDisposed is called.
                    childNode.Dispose();
					CheckDisposed();
				}
			}
			return retVal;
		}

		/// <summary>
		/// Returns without action when disposed or when there is no child. Disposing detaches the
		/// child and then disposes it. Keeping the child first initializes all its modules and then
		/// detaches it so it stands alone. In both cases a reconnect is started if needed.
		/// </summary>
		public void SeparateChildCache(bool disposeChild)
		{
			lock (this)
			{
				if (IsDisposed)
				{
					return;
				}

				Node child = (Node) ChildCache;
				if (child == null)
				{
					return;
				}

				if (disposeChild)
				{
					child.SetBaseCache(null, false);
					child.Dispose();
				}
				else
				{
					((Node) ChildCache).InitAllModules(new ProgressTask(null, null));
					((Node) ChildCache).SetBaseCache(null, false);
				}

				m_manageConnection.InitiateReconnectIfNeeded();
			}
		}

		public void PushAllDataToBaseCache(LoadConfigOptions options)
		{
			InternalPushDataToBaseCache(options);
		}

		public void ResetAllDataFromBaseCache(LoadConfigOptions options)
		{
			InternalResetDataFromBaseCache(options);
		}

		public bool IsCompatiblePrimaryModule(ModuleId id)
		{
			// Compatible only when the node data found for the id is the very same NodeIuxInfo
			// instance this node uses and the subclass hook allows it; a failed lookup gives
			// false.
			ResponseMessage<NodeIuxInfo> checkNodeData = NodeFileData.GetNodeData(id);

			if (!checkNodeData.ResultInfo.IsSuccess)
			{
				return false;
			}

			return NodeData.RefEquals(checkNodeData.ResponseData) && ModuleCanBePrimaryModule(id);
		}

		/// <summary>
		/// False when either node lacks a primary module or their XmlData references differ;
		/// otherwise the subclass compares the two primary modules.
		/// </summary>
		public bool AreNodesCompatible(INode otherNode)
		{
			if (PrimaryModule.IsNull() || otherNode.PrimaryModule.IsNull())
			{
				return false;
			}

			if (!ReferenceEquals(((Node) otherNode).XmlData, XmlData))
			{
				return false;
			}

			return AreModulesCompatible(PrimaryModule, otherNode.PrimaryModule);
		}

		/// <summary>
		/// Concrete type, XmlData reference and exact primary module ID must all match before the
		/// subclass grades the reconnect; any mismatch is Incompatible.
		/// </summary>
		internal ReconnectType GetNodeCompatibility(INode other)
		{
			if (other.GetType() != GetType())
			{
				return ReconnectType.Incompatible;
			}
			else if (!ReferenceEquals(((Node) other).XmlData, XmlData))
			{
				return ReconnectType.Incompatible;
			}
			else if (PrimaryModule.ModuleID != other.PrimaryModule.ModuleID)
			{
				return ReconnectType.Incompatible;
			}

			return GetCompatibility(other);
		}

		/// <summary>
		/// Returns null for a null or disposed module, a module without a node, a different
		/// XmlData, or a different initialized version. Otherwise the module's index path up to its
		/// node is recorded and followed through this node's tree.
		/// </summary>
		public Module GetCorrespondingModule(Module otherModule)
		{
			if (otherModule.IsNull() || otherModule.IsDisposed || otherModule.Node.IsNull() ||
			    !((Node) otherModule.Node).XmlData.RefEquals(XmlData) ||
			    otherModule.Node.InitResult.InitializedTo != InitResult.InitializedTo)
			{
				return null;
			}

			Stack<int> indicies;
			NodeCacheable subEle;
			lock (this)
			{
				indicies = new Stack<int>();

				// Lock order is this node first, then the other module's node.
				lock (otherModule.Node)
				{
					indicies.Push(otherModule.Index);
					IModuleSet owner = otherModule.Owner;

					// The stack receives the module's own index first, so the root-most index is
					// popped first. Example: a module at slot 3 inside a set at slot 1 pushes 3,
					// then 1. Walking down reads this node's slot 1, then slot 3 of that set.
					while (!ReferenceEquals(owner, null) && !(owner is INode))
					{
						indicies.Push(owner.Index);
						owner = owner.Owner;
					}
				}

				subEle = this;

				while (indicies.Count != 0)
				{
					IModuleSet set = subEle as IModuleSet;

					if (set == null)
					{
						return null;
					}

					int i = indicies.Pop();
					SubElement sub;

					if (!set.SubElements.TryGetValue(i, out sub))
					{
						return null;
					}

					subEle = sub;

					if (ReferenceEquals(subEle, null))
					{
						return null;
					}
				}
			}

			// A slot holding something other than a Module yields null through the as-cast.
			return subEle as Module;
		}

		public MelvizaNodeStoreSection SaveConfigData(bool saveModuleDataInfo)
		{
			return SaveConfigData(saveModuleDataInfo ? SaveConfigOptions.SaveModuleDataInfo : SaveConfigOptions.None);
		}

		/// <summary>
		/// The subclass fills the header and module list, and this method adds the application
		/// name, custom tag, last connection, primary module ID and version. PrimaryModule must be
		/// set, because its ModuleID is read.
		/// </summary>
		public MelvizaNodeStoreSection SaveConfigData(SaveConfigOptions options)
		{
			List<Module> modules;
			MelvizaNodeStore header;
			SaveConfigData(out header, out modules);

			header.ApplicationName = ApplicationName;
			header.CustomXmlTag = CustomXmlTag;
			header.LastConnection = SavedConnection.LastConnection;
			header.ModuleID = new UnknownId(PrimaryModule.ModuleID.AllIdParts);
			header.SavedVersion = InitResult.InitializedTo;

			MelvizaNodeStoreSection retVal = new MelvizaNodeStoreSection();
			retVal.Header = header;

			foreach (Module module in modules)
			{
				// Null modules keep their position as null entries, because
				// LoadModuleDataConfigData pairs sections and modules by index.
				if (module == null)
				{
					retVal.Modules.Add(null);
					continue;
				}

				if ((options & SaveConfigOptions.SaveModuleDataInfo) != 0)
				{
					retVal.Modules.Add(module.SaveConfigData(options));
				}
				else
				{
					// Without module data info, each module gets only a header holding its ID, its
					// version and the module itself as ModuleNodePathSet.
					MelvizaModuleStoreSection modSection = new MelvizaModuleStoreSection();
					modSection.Header = new MelvizaModuleStore
					                    	{
					                    		ModuleID = new UnknownId(module.ModuleID.AllIdParts),
					                    		SavedVersion = module.InitResult.InitializedTo,
					                    		ModuleNodePathSet = module
					                    	};
					retVal.Modules.Add(modSection);
				}
			}
			return retVal;
		}

		public void Save(string saveFile)
		{
			// Saving takes the node lock so the tree cannot be disposed during the write.
			lock (this)
			{
				CheckDisposed();
				m_nativeSaving.Save(saveFile);
			}
		}

		public void Save(Stream saveStream)
		{
			lock (this)
			{
				CheckDisposed();
				m_nativeSaving.Save(saveStream);
			}
		}

		public ResultInfo LoadConfigData(MelvizaNodeStoreSection loadObject, LoadConfigOptions options)
		{
			return LoadConfigData(loadObject, options, false);
		}

		internal ResultInfo LoadConfigData(MelvizaNodeStoreSection loadObject, LoadConfigOptions options,
			bool preDisposeAndEnableConn)
		{
			// The node step always runs. Example: passing only LoadModuleDataConfiguration becomes
			// both flags, so modules are matched or created before their data is loaded.
			options |= LoadConfigOptions.LoadNodeConfiguration;

			ResponseMessage<List<Module>> nodeRes = LoadNodeConfigData(loadObject, options, preDisposeAndEnableConn);

			if (!nodeRes.ResultInfo.IsSuccess || (options & LoadConfigOptions.LoadModuleDataConfiguration) == 0)
			{
				return nodeRes.ResultInfo;
			}

			return LoadModuleDataConfigData(loadObject, nodeRes.ResponseData, options);
		}

		/// <summary>加载模块的配置，已经下载</summary>
		private ResultInfo LoadModuleDataConfigData(MelvizaNodeStoreSection loadObject, List<Module> modules,
			LoadConfigOptions options)
		{
			// Pairs modules[i] with section i and skips the pair when either is null or the module
			// has no node. The result is success whatever the per-module loads do.
			for (int i = 0; i < modules.Count; ++i)
			{
				if (!modules[i].IsNull() && !loadObject.Modules[i].IsNull() && !modules[i].Node.IsNull())
				{
					modules[i].LoadConfigData(loadObject.Modules[i], options);
				}
			}
			return ResultInfo.GetSuccessResult();
		}

		/// <summary>
		/// For each saved module section, a null stays a null placeholder. When the saved version
		/// equals this node's version, the matching existing module is reused if its ID is
		/// equivalent. The primary module is additionally checked for compatibility, and a mismatch
		/// aborts with an error. Any other section creates a new module from the subclass's proper
		/// ID, and a creation failure aborts the load.
		/// </summary>
		private ResponseMessage<List<Module>> LoadNodeConfigData(MelvizaNodeStoreSection loadObject,
			LoadConfigOptions options, bool preDisposeAndEnableConn)
		{
			List<Module> modules = new List<Module>();

			for (int i = 0; i < loadObject.Modules.Count; ++i)
			{
				MelvizaModuleStoreSection moduleSection = loadObject.Modules[i];

				if (moduleSection.IsNull())
				{
					modules.Add(null);
					continue;
				}

				if (loadObject.Header.SavedVersion == InitResult.InitializedTo)
				{
					Module newModule = moduleSection.GetCorrespondingModule(this);

					if (newModule.IsNotNull())
					{
						//确保主模块相同
						if (newModule.RefEquals(this.PrimaryModule))
						{
							ModuleId properId = GetProperId(moduleSection.Header.ModuleID);

							if (!IsCompatiblePrimaryModule(properId))
							{
								return new ResponseMessage<List<Module>>(new ResultInfo(new ResultInfoErrorText(
									My.Resources.Resources.Mismatch_Header,
									My.Resources.Resources.MismatchNode_Load)));
							}
						}
					}

					if (newModule.IsNotNull() && moduleSection.Header.ModuleID.EquivanentTo(
						newModule.ModuleID))
					{
						modules.Add(newModule);
						continue;
					}
				}

				ResponseMessage<Module> response = Module.Create(GetProperId(moduleSection.Header.ModuleID), this);

				if (!response.ResultInfo.IsSuccess)
				{
					return new ResponseMessage<List<Module>>(response.ResultInfo);
				}
				modules.Add(response.ResponseData);
			}

			// With preDisposeAndEnableConn, every current module not in the loaded list is
			// disposed and the connection is marked validated. Otherwise the header's application
			// name and custom tag are copied, and the saved last connection too when it is
			// present.
			if (preDisposeAndEnableConn)
			{
				HashSet<Module> keepModules = new HashSet<Module>(RefEqualityComparer<Module>.Instance);

				foreach (Module module in modules)
				{
					if (module.IsNotNull())
					{
						keepModules.Add(module);
					}
				}

				foreach (Module module in GetAllModules())
				{
					if (!module.IsNull() && !keepModules.Contains(module))
					{
						module.InternalDispose(true);
					}
				}

				BRIROTO.DataModel.Translator.ConnectionValidated(Connection);
			}
			else
			{
				ApplicationName = loadObject.NodeHeader.ApplicationName;
				CustomXmlTag = loadObject.NodeHeader.CustomXmlTag;
				if (loadObject.NodeHeader.LastConnection.IsNotNull())
				{
					SavedConnection.LastConnection = loadObject.NodeHeader.LastConnection;
				}
			}
			ClearSubInitAmount();
			ResultInfo res = LoadConfigurationData(loadObject.NodeHeader, modules, options);
			// The module list is returned even when the subclass reports failure; callers check
			// ResultInfo first.
			return new ResponseMessage<List<Module>>(null, res, modules, DateTime.MinValue);
		}

		/// <summary>
		/// Default lets any compatible module be primary; subclasses narrow this for
		/// IsCompatiblePrimaryModule.
		/// </summary>
		protected virtual bool ModuleCanBePrimaryModule(ModuleId id)
		{
			return true;
		}

		/// <summary>
		/// Loads a node from a save file on a background thread.
		/// </summary>
		/// <param name="loadFile">The node save file</param>
		/// <param name="userToken">Optional token to be returned in the callback</param>
		/// <param name="callback">Execution method that will be called when the file 
		/// is loaded</param>
		public static void Load(string loadFile, object userToken, Response<INode> callback)
		{
			ThreadInvoker.BeginInvoke((Action<LoadInfo>) Load2,
				new LoadInfo {LoadFile = loadFile, UserToken = userToken, Callback = callback});
		}

		private class LoadInfo
		{
			public string LoadFile;
			public object UserToken;
			public Response<INode> Callback;
		}

		/// <summary>
		/// Any exception from loading becomes a response that carries the user token. The callback
		/// call sits outside the try, so an exception thrown by the callback itself does not
		/// produce a second callback.
		/// </summary>
		private static void Load2(LoadInfo loadInfo)
		{
			ResponseMessage<INode> retVal;

			try
			{
				retVal = BRIROTO.DataModel.NativeSaving.Load(loadInfo.LoadFile);
				retVal.UserToken = loadInfo.UserToken;
			}
			catch (Exception ex)
			{
				loadInfo.Callback(new ResponseMessage<INode>(loadInfo.UserToken, ex));
				return;
			}

			loadInfo.Callback(retVal);
		}

		/// <summary>
		/// Read once when the type initializes; if it is null, NativeFileExtension falls back to
		/// ".".
		/// </summary>
		private static INativeSaveLoad m_nativeSaveLoad = ObjectCatalog.GetNativeSaveLoad().ResponseData;

		public static string NativeFileExtension
		{
			get
			{
				if (m_nativeSaveLoad != null)
				{
					return m_nativeSaveLoad.FileExtension;
				}

				return ".";
			}
		}

		/// <summary>
		/// The stream is read later by the invoked Load2, so it must stay open until the callback
		/// arrives.
		/// </summary>
		public static void Load(Stream loadStream, object userToken, Response<INode> callback)
		{
			//从这里读了，吧 stream参数传进去
			ThreadInvoker.BeginInvoke((Action<LoadInfo2>) Load2,
				new LoadInfo2 {LoadStream = loadStream, UserToken = userToken, Callback = callback});
		}

		private class LoadInfo2
		{
			public Stream LoadStream;
			public object UserToken;
			public Response<INode> Callback;
		}

		private static void Load2(LoadInfo2 loadInfo)
		{
			ResponseMessage<INode> retVal;

			try
			{
				// "stream" is passed as the source name since there is no file path.
				retVal = BRIROTO.DataModel.NativeSaving.Load(loadInfo.LoadStream, "stream");
				retVal.UserToken = loadInfo.UserToken;
			}
			catch (Exception ex)
			{
				loadInfo.Callback(new ResponseMessage<INode>(loadInfo.UserToken, ex));
				return;
			}

			loadInfo.Callback(retVal);
		}

		/// <summary>
		/// Clears the cached aggregate before the subclass loads, so TotalInitResult is recomputed.
		/// </summary>
		public ResultInfo LoadConfigData(ModuleId id)
		{
			ClearSubInitAmount();
			var t = LoadConfigurationData(id);
			return t;
		}
		
		/// <summary>
		/// ForceReload is visible to the subclass only during this call and is reset to None in
		/// finally. Exceptions become a failed response.
		/// </summary>
		public ResponseMessage UploadConfigData(LongTaskData taskData, ForceReloadOptions forceRecreate)
		{
			lock (this)
			{
			}
			ForceReload = forceRecreate;

			ResponseMessage retVal = null;

			try
			{
				ClearSubInitAmount();
				retVal = UploadConfigData(taskData);
			}
			catch (Exception ex)
			{
				retVal = new ResponseMessage(null, new ExceptionResult(ex), DateTime.UtcNow);
			}
			finally
			{
				ForceReload = ForceReloadOptions.None;
			}

			return retVal;
		}

		public virtual bool CanUploadFull
		{
			// An unconnected node gets InternalOnly from CanRead, so it cannot upload.
			get { return (CanRead().CanWork == CanWork.DoWork); }
		}

		/// <summary>
		/// Progress is split 1:9, giving configuration a tenth and module data nine tenths. The
		/// upload runs in a fresh child cache on this node's connection. Cancellation and child
		/// creation failure are checked before any upload starts.
		/// </summary>
		public ResponseMessage UploadFull(LongTaskData taskData, bool pushToBaseCache)
		{
			IList<ProgressTask> subTasks = taskData.ProgressTask.CreateSubTasks(new uint[] {1, 9});

			ResponseMessage retVal = null;

			ResponseMessage<INode> response = CreateChildCache();

			try
			{
				if (taskData.ProgressTask.Cancel)
				{
					return new ResponseMessage(taskData.UserToken, ResultInfo.GetCanceledResult(), DateTime.UtcNow);
				}

				if (!response.ResultInfo.IsSuccess)
				{
					return new ResponseMessage(taskData.UserToken, response.ResultInfo, DateTime.UtcNow);
				}

				if (taskData.OwnerTask.IsNotNull())
				{
					// Lets the owning task abort or retry through the child's reconnect task; it
					// is cleared again in the outer finally.
					taskData.OwnerTask.RetryAbortTask = response.ResponseData.ManageConnection.ReconnectTask;
				}

				// Any reconnect during the upload that is not an exact match makes the handler set
				// an error reply.
				response.ResponseData.ManageConnection.ReconnectFinishing += Child_ReconnectFinishing;

				// Timed updates are paused for the upload and resumed in finally even on failure
				// or early return.
				TimedUpdates.Pause(Connection);
				try
				{
					retVal = response.ResponseData.UploadConfigData(new LongTaskData(subTasks[0], taskData),
						ForceReloadOptions.None);

					if (!retVal.ResultInfo.IsSuccess)
					{
						return new ResponseMessage(taskData.UserToken, retVal.ResultInfo, DateTime.UtcNow);
					}

					retVal = response.ResponseData.UploadModuleData(new LongTaskData(subTasks[1], taskData));

					if (!retVal.ResultInfo.IsSuccess)
					{
						return new ResponseMessage(taskData.UserToken, retVal.ResultInfo, DateTime.UtcNow);
					}
				}
				finally
				{
					TimedUpdates.Resume(Connection);
					response.ResponseData.ManageConnection.ReconnectFinishing -=
						Child_ReconnectFinishing;
				}
			}
			finally
			{
				// Runs on every path, including failures: whatever the child holds is pushed to
				// this node, then the child is detached and disposed.
				if (ChildCache != null)
				{
					ChildCache.PushAllDataToBaseCache(LoadConfigOptions.LoadNodeConfiguration |
					                                  LoadConfigOptions.LoadModuleDataConfiguration);
				}
				SeparateChildCache(true);
				if (taskData.OwnerTask.IsNotNull())
				{
					taskData.OwnerTask.RetryAbortTask = null;
				}
			}

			// Optionally forwards this node's data one level further to its own base cache.
			if (pushToBaseCache)
			{
				PushAllDataToBaseCache(LoadConfigOptions.LoadNodeConfiguration |
				                       LoadConfigOptions.LoadModuleDataConfiguration);
			}
			return new ResponseMessage(taskData.UserToken, ResultInfo.GetSuccessResult(), DateTime.UtcNow);
		}

		void Child_ReconnectFinishing(object sender, ReconnectReply e)
		{
			// Any reconnect type other than ExactMatch gets a device-changed error reply with two
			// causes and one solution.
			if (e.ReconnectedType != ReconnectType.ExactMatch)
			{
				string header = My.Resources.Resources.DeviceChanged_Header;
				string message = My.Resources.Resources.DeviceChanged_UploadMessage;
				string[] causes = {My.Resources.Resources.DeviceChanged_Cause1, My.Resources.Resources.DeviceChanged_Cause2};
				string[] solutions = {My.Resources.Resources.DeviceChanged_Solution1};
				ResultInfo reply = new ResultInfo(new ResultInfoErrorText(header, message, causes, solutions));
				e.Reply = reply;
			}
		}

		/// <summary>
		/// Any classification other than Drives or CipEds maps to the Unknown text.
		/// </summary>
		public static string GetClassificationText(NodeClassification classification)
		{
			switch (classification)
			{
				case NodeClassification.Drives:
					return My.Resources.Resources.Drives;
				case NodeClassification.CipEds:
					return My.Resources.Resources.CipEds;
				default:
					return My.Resources.Resources.Unknown;
			}
		}
	}
}
