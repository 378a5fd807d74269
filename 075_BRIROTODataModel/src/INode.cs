using System;
using System.IO;
using System.Collections.Generic;
using System.Drawing;
using System.Xml;

using BRIROTO.BasicObjects;
using BRIROTO.BasicObjects.UiTranslation;
using BRIROTO.DataModel.Storage;

namespace BRIROTO.DataModel
{
    /// <summary>
    /// Contract for a device node that may be online or offline; BaseCache and ChildCache link it
    /// to separate node instances, so disposal and separation rules below apply to both ends of
    /// that link.
    /// </summary>
    public interface INode : IEventSource, IDisposable
    {
        /// <summary>
        /// How the node was initialized, in a general sense that might not be
        /// perfectly understood.  This is for compatibility with old code which needs to
        /// know about the status but wouldn't otherwise know which object the status is
        /// associated with.
        /// </summary>
        InitResult InitResult { get; }
        /// <summary>
        /// Aggregate counterpart of InitResult; the shown contract does not say which objects it
        /// combines, so do not assume it equals InitResult.
        /// </summary>
        InitResult TotalInitResult { get; }

        /// <summary>Module identifier of the device at this node.</summary>
        /// <remarks>The object identified is of type implementing IModuleId.  It's
        /// probably a more specific type, which is made available in the interface, so it
        /// would be possible to call one of the interface methods with an inappropriate type
        /// of argument, so be careful.  In 99% of cases you should do better than calling
        /// methods with your own type argument.
        /// Prior to connection or provisioning, setting PrimaryModuleId does by default
        /// create an object with the designated id.</remarks>
        Module PrimaryModule { get; }

        /// <summary>Module identifier of the connected device.</summary>
        /// <remarks>It will be null if there is no device connected.</remarks>
        Module ConnectedModule { get; }

        /// <summary>Class used to connect to the device at this node.</summary>
        /// <remarks>This returns a class of type IManageConnection, which may not be the
        /// most specific type, in which case some conversion might be required to access
        /// appropriate class members.</remarks>
        IManageConnection ManageConnection { get; }

        /// <summary>The connection information saved from the ManageConnection when it was
        /// connected to the node.</summary>
        ISavedConnectionChange SavedConnection { get; }

        /// <summary>Interface to class that can search for modules based parameters of a drive.</summary>
        IDatabaseSearcher DatabaseSearcher { get; }

        /// <summary>Information on how and when to force a reload of data associated with this module</summary>
        ForceReloadOptions ForceReload { get; }

        /// <summary>Get per-module information, relative to an arbitrary module.</summary>
        /// <param name="module">Any module in the node, which may be used to determine the node behavior.
        /// Can be null to get behavior on an overall node basis.</param>
        /// <returns>The ModuleInfo structure for generic behaviors of the node relative to the module.</returns>
        ModuleInfo GetModuleInfo(Module module);

        /// <summary>Device name</summary>
        /// <remarks>This can change independently of the actual data in this object when
        /// accessed from online (and possibly other) sources.</remarks>
        string Name { get; }
        /// <summary>Device description</summary>
        /// <remarks>This can change independently of the actual data in this object when
        /// accessed from online (and possibly other) sources.
        ///
        /// This is fairly low level.  Depending on the type of node, different members will
        /// be added or subtracted from the description depending on what is loaded.  For
        /// example, offline descriptions will include the modification time, and developer
        /// mode descriptions will indicate the cache source.</remarks>
        string Description { get; }

        /// <summary>
        /// Large image for the node; unlike Name and Description, no change notification is
        /// declared for it.
        /// </summary>
        Image LargeImage { get; }

        /// <summary>
        /// The node storing basic configuration details when in online mode.  If *this* is
        /// offline, this returns null.  Otherwise, if *this* node has configuration from a
        /// device, this node will be returned.  And if *this* node will not or may not have
        /// device configuration, then the BaseCache for the child node will be returned.  If
        /// the child has no BaseCache, then this will return *this*.  Finally, in cases when
        /// we don't know what will happen, null will be returned.  These cases are PrimaryData
        /// not loaded and ForceReload.HasFlag(FromConnection | FromLoadConfig).
        /// </summary>
        /// <remarks>
        /// As much as possible, to access configuration data in a generic manner, the object
        /// which references the data should contain the reference
        /// (node with child, this) and use that object to access data.
        ///
        /// If skipping all this magic stuff in the getter and referring to the selected
        /// backing objects is desired, they'e accessible as the _BaseCache property.
        /// </remarks>
        INode BaseCache { get; }
        /// <summary>
        /// Similar to BaseCache, except usually returns the child if one exists. See the
        /// description to BaseCache for exactly when it returns this.
        /// </summary>
        /// <remarks>
        /// As much as possible, to access configuration data in a generic manner, the object
        /// which references the data should contain the reference
        /// (node with child, this) and use that object to access data.
        ///
        /// If skipping all this magic stuff in the getter and referring to the selected
        /// backing objects is desired, they'e accessible as the _ChildCache property.
        /// </remarks>
        INode ChildCache { get; }

        /// <summary>Object provided by clients to store whatever they want while they remain
        /// there lifetimes</summary>
        object Tag { get; set; }

        /// <summary>Report whether data has been loaded</summary>
        bool DataLoaded { get; }
        /// <summary>
        /// Returns true if the configuration data has changed since loaded or saved.
        /// Setting to false sets all configuration data that is to be saved with the document
        /// to and unchanged condition.
        /// </summary>
        bool IsDirty { get; set; }
        /// <summary>
        /// Lets holders of a shared cache reference detect that the linked node was disposed, since
        /// after separation either side may be disposed first.
        /// </summary>
        bool IsDisposed { get; }

        /// <summary>Application name to use with WCF</summary>
        /// <remarks>By default, this is left as the empty string, which in WCF context means
        /// the default behavior.  The only application that needs to set it are those which
        /// interact with the application-specific 3rd party WCF interactions.</remarks>
        string ApplicationName { get; set; }

        /// <summary>Store custom XML data which is loaded and can be saved again.</summary>
        /// <remarks>This might not remain in the exact same form as it was loaded if some
        /// other custom node code requires it to change while the object is in memory.</remarks>
        XmlNode CustomXmlTag { get; set; }

        /// <summary>
        /// Access to the node's native storage; returned as an interface, so callers need a
        /// conversion to reach V1 or V2 specific members.
        /// </summary>
        INativeSaving NativeSaving { get; }

        /// <summary>
        /// Raised when IsDirty changes, including when a caller sets IsDirty to false to mark saved
        /// data as unchanged.
        /// </summary>
        event EventHandler<DirtyEventArgs> DirtyChanged;
        /// <summary>
        /// Raised once the node is disposed; linked caches can use it to drop references instead of
        /// touching a disposed node.
        /// </summary>
        event EventHandler<EventArgs> Disposed;
        /// <summary>
        /// Raised for configuration data changes, which is separate from the dirty notification
        /// above.
        /// </summary>
        event EventHandler<DataChangingInfo> DataChanged;

        #region Clone

        /// <summary>
        /// Creates a clone node in an uninitialized condition
        /// </summary>
        /// <returns>A new object uninitialized matching this one, and needing that
        /// initialization), or null if it could not be created</returns>
        INode CloneAndInitOffline();

        /// <summary>
        /// Creates a clone node and performs a full initialization, capturing *both* the
        /// device data and the configuration.
        ///
        /// It is expected that the module data will be fully updated as well,
        /// either by implict additional reads, or by requring CMNode.HandleAllUpdate to be
        /// performed before.
        /// </summary>
        /// <returns>Clone of this Node with the current device data</returns>
        INode CloneAndInit();

        #endregion Clone

        #region Node Cache and Separation

        /// <summary>
        /// Creates an 'ephemeral' node, completely separate from this one, with the
        /// node's configurable data loaded.
        /// Calling this method with an offline node will ignore the ManageConnection and
        /// ForceReload settings, which normally might dictate whether the real device
        /// gets loaded.
        /// </summary>
        /// <returns>A new instance of the node configured with either the online or
        /// offline data, and a reference to this one as a base cache.</returns>
        ResponseMessage<INode> CreateChildCache();

        /// <summary>
        /// Copies a an INode if possible and loads configuration data from a cache or in the
        /// instance, and creates it as a child cache of this object.  If *this* is an Online
        /// node, then the child node's ManageConnection is set to this one, and if possible
        /// it's Online ModuleData are updated.  Note that cacheToCopy is used only to locate
        /// general information.  Instance specific information is *always* to be copied from
        /// *this* object.  If you need to edit CMNode data, call ClearChildCache, then call
        /// CreateChildCache(), then edit the CreateChildCache().Value.
        /// </summary>
        /// <param name="cacheToCopy">The node to get general information from, such as node type and file.</param>
        /// <returns>A new INode instance supporting *this* according to the cache_.
        /// Can throw exceptions if this object cannot be converted or instantiated into
        /// one supported.</returns>
        ResponseMessage<INode> CreateChildCache(INode cacheToCopy);

        /// <summary>
        /// Creates an 'ephemeral' node, completely separate from this one, with the
        /// node's configurable data loaded.  Loads the configuration from the BaseCache
        /// (the offline version).  All other aspects of this node are copied, and the new
        /// node will be disconnected (but will have the base's savedConnection).
        /// </summary>
        /// <returns>A new instance of the node configured with either the online or offline data</returns>
        ResponseMessage<INode> CreateChildCache(LongTaskData taskData, ConnectionInfo savedConnection);

        /// <summary>
        /// Disconnects any child cache node to another node, allowing either the base or
        /// the child cache to be disposed separately of the other.  If the other module
        /// is disposed before this one is, the child cache will now believe it's disposed,
        /// and vice versa.  This method does nothing if no child cache is loaded.
        ///
        /// If the return value is false, the state is unknown.  It will *not* have done
        /// any cleanup work, so that the state can be totally saved and can either be
        /// fixed programmatically or recreated.  The only 2 cases that I think this could
        /// happen is if WEO has the document open but thinks it can be disposed, or if
        /// something captures a reference to the cache while it's active somehow.  Keep
        /// in mind that depending on what is accessed, the accessor may have accessed
        /// either the cache or this, which will look really confusing!
        /// </summary>
        /// <param name="disposeChild">Dispose the current child cache node after disconnecting it.
        /// Use false only if you are about to take steps to re-connect them or dispose the
        /// cache elsewhere.  Doing so might also have to do with keeping default SavedConnection
        /// setting, which would normally be copied into the node when it's separated from one
        /// sometimes.</param>
        void SeparateChildCache(bool disposeChild);

        #endregion Node Cache and Separation

        /// <summary>
        /// Assumes this module is in a just-created condition, and sets the load pointers
        /// to the current configuration as a result.
        /// This will update BaseCache and ChildCache instances to contain exactly the same
        /// parameters/values as in *this* node's configuration.  There may be cases in which
        /// this function would change the configuration values in the two cache instances
        /// (such as standard Scale parameters converted to precise), but in that case subsequent
        /// calls to set the configuration in this node should generate exactly the same
        /// configuration values as the caches already have.
        /// </summary>
        void PushAllDataToBaseCache(LoadConfigOptions options);

        /// <summary>
        /// Assumes this module is in a just-created condition, and sets the load pointers
        /// to the current configuration as a result.
        /// Instead of setting all parameters parameters to the BaseCache and ChildCache pointers,
        /// first resets all parameters to the cache parameters before setting the pointers.
        /// </summary>
        void ResetAllDataFromBaseCache(LoadConfigOptions options);

        #region ModuleData serial access

        /// <summary>
        /// Generates a list of devices connected to the node which should have module data
        /// files associated with them.
        /// The first INewModuleData in the list always should be the one returned by the PrimaryModule property.
        /// </summary>
        IList<INewDeviceData> GetNewNodes();

        /// <summary>Like IsCompatibleModule, except uses less type-sensitive information.</summary>
        /// <param name="id">Id information to validate</param>
        /// <returns>True if the id information should be allowed in as a primary module (id) for this node.</returns>
        bool IsCompatiblePrimaryModule(ModuleId id);

        /// <summary>Determine if this node can hold moduleData related to module</summary>
        /// <param name="module">The module to determine compatibility for</param>
        /// <returns>true if module is logically connected to this node</returns>
        bool AreModulesCompatible(Module module1, Module module2);

        /// <summary>Determine if two Nodes are compatible for merging them.</summary>
        /// <param name="otherNode">The module to determine compatibility for</param>
        /// <returns>True if otherNode can be merged into this node.</returns>
        bool AreNodesCompatible(INode otherNode);

        /// <summary>Search for a corresponding module in this node given a module in another node.</summary>
        /// <param name="otherModule">The module to find a corresponding module for.</param>
        /// <returns>The module in this node which corresponds to otherModule, or null if no match was found.</returns>
        Module GetCorrespondingModule(Module otherModule);

        /// <summary>
        /// Peform the part of SaveConfigData that's common to V1 and V2 files.  The returrned
        /// MelvizaNodeStoreSection object must be written with shared+IStoredDataSave or with
        /// IStoredDataNativeV1 as necessary.
        /// </summary>
        [Obsolete("Use SaveConfigData(SaveConfigOptions options) method instead")]
        MelvizaNodeStoreSection SaveConfigData(bool saveModuleDataInfo);

        /// <summary>Generate settings from the current configuration.</summary>
        /// <remarks>Prefer using SaveConfigData wherever possible, since that will provide external XML parts.</remarks>
        MelvizaNodeStore GetNewConfigObj();

        /// <summary>
        /// Writes the node to a file path; the Stream overload lets the caller own the stream's
        /// lifetime.
        /// </summary>
        void Save(string saveFile);
        /// <summary>
        /// The caller keeps ownership of the stream, which is written from its current position.
        /// </summary>
        void Save(Stream saveStream);

        /// <summary>
        /// Generates a full new version after loading info from the one specified, in a manner
        /// determined by options.
        /// Normal configuration processing
        /// </summary>
        ResultInfo LoadConfigData(MelvizaNodeStoreSection store, LoadConfigOptions options);

        /// <summary>Generates a default configuration of a certain type.</summary>
        ResultInfo LoadConfigData(ModuleId id);

        /// <summary>
        /// Reads configuration from the device as a long-running task; forceRecreate chooses which
        /// reload sources are forced, using the same flags as ForceReload.
        /// </summary>
        ResponseMessage UploadConfigData(LongTaskData taskData, ForceReloadOptions forceRecreate);
        /// <summary>
        /// Reads only module data, not configuration; the result reports failure instead of relying
        /// on the task data.
        /// </summary>
        ResponseMessage UploadModuleData(LongTaskData taskData);

        /// <summary>
        /// Tells whether UploadFull may be called for this node; check it before starting a full
        /// upload.
        /// </summary>
        bool CanUploadFull { get; }

        /// <param name="pushToBaseCache">Should the ModuleData and Module identiy be set as the configuration
        /// of the BaseCache?  This occurs when it has not been state that we might best be synchronized.
        /// For example, before starting any EDS work, this should be false.  At the end of uploading full,
        /// this should be true, since we might reasonable believe it matches the BaseCache.</param>
        ResponseMessage UploadFull(LongTaskData taskData, bool pushToBaseCache);

        /// <summary>
        /// Builds language databases for the languages selected in langs; recreateCurrentLang
        /// applies only to the current language when forceRecreate is false.
        /// </summary>
        ResultInfo CreateLanguageDbs(LongTaskData taskData, DbLanguagesToCreate langs, bool forceRecreate, bool recreateCurrentLang);

        /// <summary>
        /// Preferred save entry point; SaveConfigOptions.None saves only node configuration, while
        /// SaveModuleDataInfo also adds module data info, replacing the obsolete bool overload.
        /// </summary>
        MelvizaNodeStoreSection SaveConfigData(SaveConfigOptions options);

        #endregion ModuleData serial access
    }

    /// <summary>
    /// Options when calling LoadConfigData.  Used mostly for test code and to disable
    /// a pieces of the process for debugging.
    /// </summary>
    [Flags]
    public enum LoadConfigOptions : uint
    {
        /// <summary>
        /// Zero means no optional steps are requested; the flags combine bitwise, so each new value
        /// must use a free bit.
        /// </summary>
        None = 0,
        /// <summary>Set all out-of-date timestamps back to (0) to force loading of discretionary
        /// data from the cache.</summary>
        [Obsolete]
        ClearTimeStamps = 0x1,

        /// <summary>
        /// Skip the update of existing module-specific data with missing configuration data.
        /// Primarily used for testing.</summary>
        SkipMissingData = 0x2, // only has meaning in LoadConfigData(ModuleId)
        /// <summary>
        /// Requests that node-level configuration be loaded from the store.
        /// </summary>
        LoadNodeConfiguration = 0x4,
        /// <summary>
        /// Requests that per-module data configuration be loaded, independently of the node-level
        /// flag.
        /// </summary>
        LoadModuleDataConfiguration = 0x8,
        /// <summary>
        /// Values 0x2 and 0x10 are ignored by the MelvizaNodeStoreSection overload of LoadConfigData.
        /// </summary>
        LoadCompatibleModulesData = 0x10, // only has meaning in LoadConfigData(ModuleId)
        /// <summary>Other names callers use: the node's own store, the module stores, or both.</summary>
        InitialStoreOnly = LoadNodeConfiguration,
        SecondaryStoreOnly = LoadModuleDataConfiguration,
        AllConfigData = LoadNodeConfiguration | LoadModuleDataConfiguration,
        /// <summary>Other names callers use: load a compatible module's data and keep the target's
        /// own identity; load the whole node, identity data included.</summary>
        KeepIdSpecificInformation = LoadCompatibleModulesData,
        UseIdSpecific_And_SwapId_Names = AllConfigData,
        /// <summary>Keep the module's internal (non-saved) data while loading.</summary>
        LeaveInternal = 0x20,
        /// <summary>Keep user text that the loaded data does not hold instead of blanking it.</summary>
        ClearMissingInfo = 0x40,
        /// <summary>Do not reset values missing from the loaded data to their defaults.</summary>
        NoResetToDefaults = 0x80,
        /// <summary>The loaded data holds only part of the module.</summary>
        PartialOnly = 0x100,
        /// <summary>The data comes from a download file.</summary>
        DownloadFile = 0x200,
        /// <summary>The data comes from the hardware, and change events are raised.</summary>
        HardwareWEvent = 0x400,
        /// <summary>Do not fill missing data from the defaults.</summary>
        NoDefaultData = 0x800,
        /// <summary>Load only the data that the cache can hold.</summary>
        OnlyCacheCanData = 0x1000,
        /// <summary>The data is pushed for an alias of the module.</summary>
        Alias = 0x2000,
        /// <summary>Load the device's factory defaults.</summary>
        LoadFactoryDefaults = 0x4000,
        /// <summary>Leave the non-volatile storage CRC out of the load.</summary>
        ExcludeNvsCRC = 0x8000,
        /// <summary>A refresh: the children are not initialized again.</summary>
        DoNotCallChildInitializeForRefresh = 0x10000,
        /// <summary>The static config-loading notification is not raised.</summary>
        DoNotCallOnConfigLoadingStatic = 0x20000,
        /// <summary>Overwrite values the user changed; overwrite on every load; the first load of the module.</summary>
        ForceOverwriteChanged = 0x40000,
        ForceOverwriteLoad = 0x80000,
        FirstLoad = 0x100000,
        /// <summary>The module data is known to be invalid.</summary>
        IsModuleDataInvalid = 0x200000,
        /// <summary>Other names callers use.</summary>
        DefaultValues = LoadFactoryDefaults, DoNotResetBeforeLoading = NoResetToDefaults, LoadAllData = AllConfigData,
        /// <summary>Other names callers use: the module data, the node structure, both.</summary>
        ConfigData = LoadModuleDataConfiguration, ConfigNodes = LoadNodeConfiguration, DoEverything = AllConfigData,
        /// <summary>Load only the version stamps; load only the module ids.</summary>
        VerStamp = 0x400000,
        ModuleId = 0x800000,
        /// <summary>The node or module is already created: the next free bits, assigned here.</summary>
        NodeIsAlreadyCreated = 0x1000000,
        ModuleIsAlreadyCreated = 0x2000000,
        // Names 099 reads: another name of LoadModuleDataConfiguration, then the next free bits.
        ModuleData = LoadModuleDataConfiguration,
        Cache = 0x4000000, kDriveConfig = 0x8000000, LoadIfDevicesMatch = 0x10000000, LoadSystemInfo = 0x20000000,
        KnownValues = 0x40000000, Status = 0x80000000,
        RequiredForControl = LoadModuleDataConfiguration, // no bit is free
        Hardware = HardwareWEvent, // the name 088 reads
    }

    /// <summary>
    /// Options to pass to SaveConfigData()
    /// </summary>
    [Flags]
    public enum SaveConfigOptions : uint
    {
        /// <summary>
        /// Include only the configuration for the node
        /// </summary>
        None = 0x0,
        /// <summary>
        /// Option to save no mechanical information.  This is not valid for many nodes, but
        /// used for the support of RCIF files.
        /// </summary>
        PureConfigDataOnly = 0x1,
        /// <summary>
        /// Same effect as passing true to the obsolete SaveConfigData(bool) overload.
        /// </summary>
        SaveModuleDataInfo = 0x2,
        /// <summary>Other name callers use for SaveModuleDataInfo.</summary>
        AllConfigDataForSave = SaveModuleDataInfo,
        /// <summary>Other names callers use: the plain node save; the save with the module data.</summary>
        Default = None,
        IdSpecificInformation = SaveModuleDataInfo,
        /// <summary>Save the default values; leave the non-volatile storage CRC out of the save.</summary>
        DefaultValues = 0x4,
        ExcludeNvsCRCFromSave = 0x8,
        Normal = None, NotUsed = None,
        ConfigData = SaveModuleDataInfo,
        /// <summary>NonModuleData is the node-only save (None); Full takes the next free bit, assigned here.</summary>
        NonModuleData = None,
        Full = 0x10,
        // Names 099 reads: the next free bits.
        CachePortInfo = 0x20, DataLink = 0x40, kUploadOnly = 0x80, SaveSystemInfo = 0x100, DownloadToOnline = 0x200,
    }

    /// <summary>This enum is to describe how and when we reinitialized a nodet at some stage of its life.</summary>
    [Flags]
    public enum InitializeFrom : uint
    {
        /// <summary>
        /// Flags may combine, for example Connection | Self is 0x6, so tests should use HasFlag and
        /// not equality.
        /// </summary>
        None = 0x0,
        /// <summary>At the end Loading of an MELVIZA file. All source data including any node stored data is loaded
        /// from the file, and related data sources are read from the files and internally loaded.  This should
        /// only happen to ModuleData, not at the node object level.  Right now it's mosstly to differentiate
        /// between self loads</summary>
        SavedObject = 0x1,
        /// <summary>Connecting to a device.  ModuleId data duplicated from the ManageConnection and nothing else.</summary>
        Connection = 0x2,
        /// <summary>
        /// self-reinitialization from the device.  Will normally copy data from
        /// the device, but could possibly create the device if that goes well, based on
        /// ManageConnection data.</summary>
        Self = 0x4,
        /// <summary>Definition data: the stored definition object the module data is handed (ModuleData sets SavedObject).</summary>
        Definition = SavedObject,

        /// <summary>Other names callers use for the sources above.</summary>
        Nothing = None, NoInit = None, NoSource = None, NotInitialized = None, NoneFrom = None,
        CannotInitialize = None, Undefined = None, NoInitialization = None, FromNothing = None,
        NotImplemented = None,
        MelvizaFile = SavedObject, SavedData = SavedObject, Saved = SavedObject, SavedInitData = SavedObject,
        File = SavedObject, FromFile = SavedObject, FileOrCopy = SavedObject, LocalCache = SavedObject,
        OfflineParameterValue = SavedObject,
        OnlineConnection = Connection, Online = Connection, Communications = Connection, Comm = Connection,
        FromConnection = Connection, FromCommunication = Connection, DeviceComm = Connection,
        Driver = Connection, Translator = Connection, OnlineDevice = Connection,
        FromDevice = Connection, // its readers (DSI faults, DPI router, DPI parameter references) read the device over the connection
        DefinitionData = Connection, // its readers (DSI diagnostic items, value and bit enums) ask the translator for the texts
        Device = Self, InitFromDevice = Self, Drive = Self, Node = Self, Module = Self,
        UsedDeviceObject = Self, DeviceAlreadyInitialized = Self, Verified = Self, FromNow = Self,
        FromInit = Self, UploadCln = Self,
        Database = Definition, SavedDatabase = Definition,
        CachedDatabase = Definition, ProductFile = Definition, FromDefinitionFile = Definition,
        FromDefinitionData = Definition, DefinitionsTool = Definition, Default = Definition, Xml = Definition,
        DsiXml = Definition, MetadataFromXml = Definition, XmlVersionCheck = Definition, Config = Definition,
        Lang = Definition, AddIn = Definition, DeviceFile = Definition, AppCodeFile = Definition,
    }

    /// <summary>
    /// Stages must run in rising order; InitializeModulesOnly is -1 so it sorts before every later
    /// stage.
    /// </summary>
    internal enum InitFillCacheAmount
    {
        /// <summary>
        /// Just fill in Id, EDS path, other general settings stored, etc -
        /// </summary>
        InitializeModulesOnly = -1,
        /// <summary>
        /// (Re)initialize the cache memory (and thus, status flags.
        /// InitializeModulesOnly must be called first.
        /// </summary>
        InitializeCache = 1,
        /// <summary>
        /// Fill in timestamp, connection and cached data.
        /// InitializeCache must be called first.
        /// </summary>
        FillChangeableData = 2,
        /// <summary>
        /// Memory references, and cache references.
        /// FillChangeableData must already have been called.
        /// </summary>
        InitializeChildren = 3,
    }

    /// <summary>
    /// Tracks a changing ConnectionInfo; LastConnection keeps the connection info that was last
    /// used, separately from the current value.
    /// </summary>
    public interface ISavedConnectionChange : IChangingValue<ConnectionInfo>
    {
        ConnectionInfo LastConnection { get; set; }
    }

    /// <summary>Status of object.</summary>
    /// <remarks>Consolidates various use bits and status values which indicate initialization
    /// and updat operations which might or might not be done.</remarks>
    public enum InitializedAmount : uint
    {
        /// <summary>
        /// Either InitializeFrom == InitializeFrom.None, or always has been initialized from constructor.</summary>
        Unstarted = 0x0,
        /// <summary>
        /// Values are states, not flags: Succeeded is 0x3 and equals InProgress | Failed bitwise,
        /// so compare with equality only.
        /// </summary>
        InProgress = 0x1,

        /// <summary>ModuleId, cache and config objs both loaded.</summary>
        Failed = 0x2,
        /// <summary>ModuleId, cache and config objs both loaded.</summary>
        Succeeded = 0x3,
        /// <summary>Has been disposed.</summary>
        Disposed = 0x4,
        /// <summary>Other name callers use for Succeeded.</summary>
        All = Succeeded,
        /// <summary>Obsolete name</summary>
        Incomplete = Disposed,
        /// <summary>Other names callers use for the states above.</summary>
        None = Unstarted,
        Full = Succeeded, Fully = Succeeded, FullInit = Succeeded, FullyInitialized = Succeeded,
        FinalInitialized = Succeeded, Initialized = Succeeded, Maximum = Succeeded,
        Secondhand = Incomplete, Verified = Succeeded,
    }

    /// <summary>Options when getting the status of updating data</summary>
    [Flags]
    public enum UpdateStatus : uint
    {
        /// <summary>
        /// Flags combine, for example 0x3 means instance started while static work is running.
        /// </summary>
        None = 0x0,
        /// <summary>Does not mean complete has started - mostly just a progress indicator.</summary>
        InstanceStarted = 0x1,
        /// <summary>
        /// Static update work is running; it can be set together with InstanceStarted.
        /// </summary>
        StaticRunning = 0x2,
    }

    internal enum UpdateResult : uint
    {
        /// <summary>
        /// Fail is the zero default, so an uninitialized result reads as a failure.
        /// </summary>
        Fail = 0x0,
        /// <summary>
        /// Success and Skipped are separate values; callers that treat Skipped as done must check
        /// for it themselves.
        /// </summary>
        Success = 0x1,
        /// <summary>
        /// The update was not done, which is neither success nor failure.
        /// </summary>
        Skipped = 0x2,
        /// <summary>Other name callers use for Fail.</summary>
        Failure = Fail,
    }

    /// <summary>Type of node, for generic identification code, when type info is unknown.</summary>
    public enum NodeClassification
    {
        /// <summary>
        /// Unknown is last and is the fallback when the node type cannot be identified.
        /// </summary>
        Drives,
        /// <summary>
        /// Nodes identified by a CIP EDS description rather than as drives.
        /// </summary>
        CipEds,
        /// <summary>
        /// Returned when type information cannot classify the node.
        /// </summary>
        Unknown
    }

    /// <summary>
    /// Type of reconnection
    /// </summary>
    public enum ReconnectType
    {
        /// <summary>
        /// The reconnected device has the same module identity.
        /// </summary>
        ExactMatch,
        /// <summary>
        /// A module changed but the node can still connect to it.
        /// </summary>
        ModuleChanged,
        /// <summary>
        /// The device found cannot be held by this node.
        /// </summary>
        Incompatible,
        /// <summary>
        /// The reconnect did not finish, so the node keeps its previous state.
        /// </summary>
        ReconnectAborted,
        /// <summary>Other names callers use for the types above.</summary>
        SameDevice = ExactMatch,
        Identical = ExactMatch,
        Compatible = ExactMatch,
        NewSameType = ModuleChanged,
        DifferentType = Incompatible,
        NotCompatible = Incompatible,
    }

    /// <summary>
    /// Types of identifiers used in ModuleId.GetIdType
    /// </summary>
    public enum ModuleIdType : ulong
    {
        /// <summary>
        /// Zero means no identifier type is known; check for this before using the id.
        /// </summary>
        Undefined = 0,
        /// <summary>Device has a CIP product code that we can use to identify the device.
        /// The product code is globally unique by strong convention, allocated by Odva.</summary>
        CIP = 0x1,
        /// <summary>Device has a standard serial number that we can use to
        /// identify the device.  The serial number identifies the product family of device,
        /// and the revision of the interface of the device.  The serial number *should* be
        /// globally unique, though errors in the field could possibly cause a conflict in
        /// this value for different device types.</summary>
        RaStandardDrive = 0x3,
    }

    /// <summary>
    /// Result state of a value translation.
    /// </summary>
    public enum TranslatorStatus
    {
        /// <summary>Value was either not resovled or did not have a translation available.</summary>
        Open,
        /// <summary>Value was resolved to a specific valid representative object.</summary>
        Closed,
        /// <summary>Names the connection status uses: a usable connection is Open, a broken one Closed.</summary>
        Good = Open,
        Error = Closed,
    }
}
