/*
 * Manages a keyed set of ModuleData items that sit under a Node and are identified by a ModuleId.
 * Initialization takes its items in one of two ways: it clones them from the Node's base-cache
 * module when the IDs match, or otherwise reads them from the module file store. It then opens or
 * creates the module's database package through ModuleInitInfo, splits progress across the items,
 * and links base and child caches, with compatible-only links where IDs differ. Each item reports
 * back through ModuleDatumInitialized, which decrements a shared pending counter. When that
 * counter reaches zero, the database is saved if data init succeeded, the init state is discarded,
 * and every item is told. Batching with StartLoadingModules/EndLoadingModules holds per-item
 * notifications and flushes them together. The remaining methods export and import config,
 * definition and custom data through Melviza store sections and database packages.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Threading;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel.ConfigXml;
using BRIROTO.DataModel.Package;
using BRIROTO.DataModel.Storage;
using BRIROTO.DataModel.V1Files;
using ElnoVan;
using log4net;
using My.Resources;

namespace BRIROTO.DataModel
{
  #region "Module class"

  /// <summary>
  /// Sealed SubElement whose base and child cache links are retyped as Module below; the
  /// constructor is private, so outside code obtains instances only through the static Create
  /// overloads.
  /// </summary>
  public sealed class Module : SubElement
  {

    #region "Public Members"

    internal const int ClassVersion = 1;
    /// <summary>
    /// Per-initialization state: the database package, the pending-item counter and the batching
    /// flags. It is set to null once all items have initialized or on dispose, and several methods
    /// treat null as "initialization already finished" and return early.
    /// </summary>
    internal ModuleInitInfo m_initInfo;
    
    /// <summary>
    /// Keyed by each item's DataGuid; the generic Data_* lookups below use typeof(TData).GUID as
    /// the key, so they only find items whose DataGuid equals their type's GUID.
    /// </summary>
    ObjectCollection<Guid, ModuleData> m_data;
    ModuleId m_moduleID;
    /// <summary>
    /// Cached aggregate of the items' init results; ClearSubInitAmount resets it to unstarted,
    /// which makes RefreshDataInitAmount recompute it on the next read.
    /// </summary>
    InitResult m_dataInitResult = InitResult.GetUnstartedResult();

    public ModuleId ModuleID
    {
      [DebuggerStepThrough]
      get
      {
        return m_moduleID;
      }
    }

    public new Module BaseCache
    {
      [DebuggerStepThrough]
      get
      {
        return InternalBaseCache as Module;
      }
    }

    public new Module ChildCache
    {
      [DebuggerStepThrough]
      get
      {
        return InternalChildCache as Module;
      }
    }

    /// <summary>
    /// Reports unstarted while the module is detached or not yet initialized itself, a disposed
    /// result after disposal, and otherwise the aggregated (possibly cached) result of all items.
    /// </summary>
    public InitResult DataInitResult
    {
      get
      {
        if (Node == null)
          return InitResult.GetUnstartedResult();
        if (InitResult.InitAmount == InitializedAmount.None)
          return InitResult.GetUnstartedResult();
        if (IsDisposed)
          return InitResult.GetDisposedResult(InitResult);
        return RefreshDataInitAmount();
      }
    }

    /// <summary>
    /// Guards outside access: it throws until the module is under a Node and has begun
    /// initializing, which is why internal setup code touches m_data directly.
    /// </summary>
    public ObjectCollection<Guid, ModuleData> Data
    {
      [DebuggerStepThrough]
      get
      {
        if (Node == null)
          throw new InvalidOperationException("Cannot access data until added to a Node");
        if (InitResult.InitAmount == InitializedAmount.None)
          throw new InvalidOperationException("Cannot access data before initialization");
        return m_data;
      }
    }

    #endregion

    #region "Create"

    /// <summary> Constructs a new Module. </summary>
    Module(ModuleId id)
    {
      CollectionKey = -1;
      m_moduleID = id;
      m_initInfo = new ModuleInitInfo(this);
      m_data = new ObjectCollection<Guid, ModuleData>();
      m_data.Owner = this;
    }

    /// <summary> Constructs a new module. </summary>
    /// <param name="id"> Id of the module. </param>
    /// <param name="owner"> Node that will become the owner of this module. </param>
    /// <returns> A response object. </returns>
    public static ResponseMessage<Module> Create(ModuleId id, INode owner)
    {
      // Defaults to requiring the database offline and to no progress task.
      return Create(id, owner, true, null);
    }

    /// <summary>
    /// Rejects a null id with ArgumentNullException and an UnknownId with ArgumentException;
    /// otherwise it wraps a new unattached module in a response stamped with the current UTC time.
    /// </summary>
    public static ResponseMessage<Module> Create(ModuleId id, INode owner, bool dbMustExistForOffline, ProgressTask progressTask)
    {
      if (object.ReferenceEquals(id, null))
      {
        throw new ArgumentNullException("id", "All Modules must have an ID.");
      }
      if (id is UnknownId)
      {
        throw new ArgumentException("id", "ID must not be UnknownId");
      }

      Module returnModule = new Module(id);
      returnModule.m_initInfo.m_progressTask = progressTask;
      return new ResponseMessage<Module>(returnModule, DateTime.UtcNow);
    }

    public static ResponseMessage<Module> Create(ModuleId id, INode owner, ProgressTask progressTask)
    {
      // This delegates to the two-argument overload, which passes a null task, so the task is
      // written afterwards and only on success.
      ResponseMessage<Module> response = Create(id, owner);
      if (response.ResultInfo.IsSuccess)
        response.ResponseData.m_initInfo.m_progressTask = progressTask;
      return response;
    }

    #endregion

    #region Cloning

    /// <summary>
    /// Modules cannot be cloned; cache copies are made at the ModuleData level instead.
    /// </summary>
    protected internal override CacheableObject CloneWithoutData()
    {
      throw new NotSupportedException();
    }

    #endregion

    #region "Initialize"

    /// <summary>
    /// Fills m_data, opens the database state and wires cache links. Returns an error InitResult if
    /// reading from file or setting translators fails, and a success at ModuleVersion otherwise.
    /// </summary>
    internal override InitResult InternalInitialize()
    {
      if (Node.IsNull())
        throw new InvalidOperationException("Cannot initialize a Module that is not under a Node");

      //Get store data
      IEnumerable<ModuleData> data;
      // Kept even when its ID differs, so the compatibility check further down can still link it
      // as a compatible-only base.
      Module baseModule = null;  //cache to set as base

      Module cacheToUse = null;
      if (Node.BaseCache.IsNotNull())
      {
        baseModule = Node.BaseCache.GetCorrespondingModule(this);
        // Only a base module with the same ID is used as a data source; a merely compatible one is
        // handled later.
        if (baseModule.IsNotNull() && baseModule.ModuleID == ModuleID)
        {
          cacheToUse = baseModule;
        }
      }
      if (cacheToUse.IsNotNull())
      {
        List<ModuleData> newData = new List<ModuleData>();
        // Each base item goes through CloneWithoutData and the results become this module's items,
        // so nothing is read from file in this branch.
        foreach (ModuleData m_Data in cacheToUse.m_data.Values_NoInitialize)
          newData.Add((ModuleData)m_Data.CloneWithoutData());
        data = newData;
        //Skip getting data from file (memory cache)
      }
      else
      {
        //not matching.  Get data from file
        var response = ModuleDataFileData.GetModuleData(ModuleID);
        // On failure nothing has been added to m_data yet and m_initInfo is not initialized.
        if (!response.ResultInfo.IsSuccess)
          return new InitResult(new ResultInfoErrorText(Resources.InitModule_Header, Resources.InitModule_Message,
            new string[] { Resources.InitModule_Cause1 },
            new string[] { Resources.InitModule_Solution1, Resources.InitModule_Solution2 }));
        data = response.ResponseData;
      }

      // Added without triggering each item's initialization; items initialize later, through
      // InitAllChildren or individual access.
      m_data.AddRange_NoInitialize(data);

      m_initInfo.Init();
      // Example: with 3 items the counter starts at 3, and each ModuleDatumInitialized call
      // decrements it; the third call brings it to 0 and lets SendAllModuleDataInitialized save
      // and finish.
      m_initInfo.m_dataToInit = m_data.Count; //Holds number of ModuleData still to be initialized
      // A same-ID base is linked fully (compatibleOnly false), after the items exist so
      // SetBaseCache can pair them by DataGuid.
      if (cacheToUse.IsNotNull())
        SetBaseCache(baseModule, false);

      // Must run after the items are added, since sub-tasks are created one per item.
      DistributeProgressTask();

      if (!ObjectCatalog.SetModuleDataTranslators(m_data.Values_NoInitialize, ModuleID, Node.Connection).IsSuccess)
        return new InitResult(new ResultInfoErrorText(Resources.InitModule_Header, Resources.InitModule_Message,
          new string[] { Resources.InitModule_Cause1 },
          new string[] { Resources.InitModule_Solution1, Resources.InitModule_Solution2 }));

      //Back track, to see if any of the base caches (i.e. baseModule) can be made the base cache of this
      if (cacheToUse.IsNull() && baseModule.IsNotNull())
      {
        // A different-ID base module becomes the base cache only if the Node judges the two
        // compatible, and then only as compatible-only.
        if (Node.AreModulesCompatible(this, baseModule))
          SetBaseCache(baseModule, true);
      }

      //Check children for compatibility
      if (Node.ChildCache.IsNotNull())
      {
        Module childModule = Node.ChildCache.GetCorrespondingModule(this);
        bool compatibleOnly = false;
        if (ReferenceEquals(childModule, null))
        {
          childModule = null;
        }
        else if (childModule.ModuleID != ModuleID)
        {
          if (Node.AreModulesCompatible(this, childModule))
            compatibleOnly = true;
          else
            childModule = null;
        }
        if (childModule.IsNotNull())
          childModule.SetBaseCache(this, compatibleOnly);
      }

      return new InitResult(ModuleVersion, InitializeFrom.None);
    }

    /// <summary>
    /// Copies config values from another module's items into this module's matching items. A null
    /// source is a successful no-op, and results from each item are combined with |=.
    /// </summary>
    internal override ResultInfo FillConfigData(CacheableObject cacheToCopy, LoadConfigOptions options)
    {
      if (cacheToCopy.IsNull())
        return ResultInfo.GetSuccessResult();
      Module cache = (Module)cacheToCopy;

      //Skip a different but compatible module unless its data is requested
      if (ModuleID != cache.ModuleID && !EnumHelper.IsBitSetUInt32(options, LoadConfigOptions.LoadCompatibleModulesData) &&
        Node.AreModulesCompatible(this, cache))
        return ResultInfo.GetSuccessResult();

      List<IConfigModuleData> configDatas;
      Data_GetAllOfInterface_NoInitialize(out configDatas);
      ModuleData moduleDataB;
      ResultInfo result = ResultInfo.GetSuccessResult();
      foreach (IConfigModuleData configModuleData in configDatas)
      {
        // Only items that initialized successfully to a non-zero version take part, on both this
        // side and the source side.
        if (configModuleData.InitResult.IsSuccess && configModuleData.InitResult.InitializedTo != Math2.Version0)
        {
          IConfigModuleData otherConfigModuleData = null;
          // The source is read through its Data property, so it must itself be attached and
          // initialized or this throws.
          if (cache.Data.TryGetValue_NoInitialize(configModuleData.DataGuid, out moduleDataB))
          {
            if (((otherConfigModuleData = moduleDataB as IConfigModuleData)) != null && 
              otherConfigModuleData.InitResult.IsSuccess &&
              otherConfigModuleData.InitResult.InitializedTo != Math2.Version0)
            {
              result |= ((ModuleData)configModuleData).FillConfigData((ModuleData)otherConfigModuleData, options);
              continue;
            }
          }
          //We are here if we didn't go to the IConfigModuleData
          configModuleData.ResetInternalValues(DateTime.MinValue);
        }
      }
      return result;
    }

    /// <summary>
    /// The base class is updated first, then each item is paired with the base module's item of the
    /// same DataGuid.
    /// </summary>
    internal override void SetBaseCache(CacheableObject baseCache, bool compatibleOnly)
    {
      base.SetBaseCache(baseCache, compatibleOnly);

      Module baseModule = (Module)baseCache;
      ModuleData otherData;

      if (ReferenceEquals(baseCache, null))
      {
        // When clearing the link during disposal, the items are not touched, because they are
        // being disposed too.
        if (Disposing)
          return;
        foreach (ModuleData moduleData in m_data.Values_NoInitialize)
        {
          moduleData.SetBaseCache(null, compatibleOnly);
        }
      }
      else
      {
        foreach (ModuleData moduleData in m_data.Values_NoInitialize)
        {
          baseModule.Data.TryGetValue_NoInitialize(moduleData.DataGuid, out otherData);
          moduleData.SetBaseCache(otherData, compatibleOnly);
        }
      }
    }

    internal override void ClearSubInitAmount()
    {
      m_dataInitResult = InitResult.GetUnstartedResult();
      ((Node)Node).ClearSubInitAmount();
    }

    /// <summary>
    /// Re-evaluates the base cache after the module moves in the node tree. A same-ID base is
    /// linked fully, a compatible one compatible-only, and anything else clears the link to null.
    /// </summary>
    protected internal override void MovedInNodeTree()
    {
      //If Node's base cache has this use it
      bool compatibleOnly = false;
      Module baseModule = null;
      if (!ReferenceEquals(Node.BaseCache, null))
      {
        baseModule = Node.BaseCache.GetCorrespondingModule(this);
        if (!ReferenceEquals(baseModule, null) && baseModule.ModuleID != ModuleID)
        {
          if (Node.AreModulesCompatible(this, baseModule))
            compatibleOnly = true;
          else
            baseModule = null;
        }
      }
      SetBaseCache(baseModule, compatibleOnly);

      // A child linked as compatible-only is re-evaluated as well, since its relationship to this
      // module may have changed.
      if (!ReferenceEquals(CompatibleChildCache, null))
        ((Module)CompatibleChildCache).MovedInNodeTree();

      base.MovedInNodeTree();
      m_data.MovedInNodeTree();
    }

    #endregion

    #region "Dispose"

    /// <summary>
    /// Disposes the init state and items and tells the Node. Any exception in these steps is caught
    /// and ignored, so base.Dispose is still reached.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        try
        {
          if (m_initInfo.IsNotNull())
          {
            m_initInfo.Dispose();
            m_initInfo = null;
          }
          m_data.Dispose(disposing);
          if (!ReferenceEquals(Node, null))
            InternalNode.InternalModuleDisposing(this);
        }
        catch
        {
        }
      }
      base.Dispose(disposing);
    }

    #endregion

    #region Config Data Update Methods

    [DebuggerStepThrough]
    public void PushConfigDataToBaseCache(LoadConfigOptions options)
    {
      InternalPushDataToBaseCache(options);
    }

    [DebuggerStepThrough]
    public void ResetConfigDataFromBaseCache(LoadConfigOptions options)
    {
      InternalResetDataFromBaseCache(options);
    }

    #endregion

    #region File Read/Write Methods

    /// <summary>
    /// Builds a config section: the header carries the module ID and this module's initialized
    /// version. Only items above version 0 that return a non-null store are included, each stamped
    /// with its guid, the shared ID and its ObjectVersion.
    /// </summary>
    public MelvizaModuleStoreSection SaveConfigData(SaveConfigOptions options)
    {
      UnknownId id = new UnknownId(m_moduleID.AllIdParts);  //Make copy for all children to use
      MelvizaModuleStoreSection store = new MelvizaModuleStoreSection();
      store.Header = new MelvizaModuleStore(){ModuleID = id, SavedVersion = InitResult.InitializedTo, ModuleNodePathSet = this};
      List<IConfigModuleData> allData;
      Data_GetAllOfInterface_NoInitialize(out allData);
      MelvizaModuleDataStore moduleDataStore;
      foreach (IConfigModuleData configData in allData)
      {
        if (configData.InitResult.InitializedTo != Math2.Version0)
        {
          moduleDataStore = configData.SaveConfigData(options);
          if (moduleDataStore.IsNotNull())
          {
            moduleDataStore.DataGuid = configData.DataGuid;
            moduleDataStore.ModuleID = id;
            moduleDataStore.SavedVersion = ((ModuleData)configData).ObjectVersion;
            store.ModuleData.Add(configData.DataGuid, moduleDataStore);
          }
        }
      }
      return store;
    }

    /// <summary>
    /// Returns each custom-definition item's custom data streams, keyed by DataGuid; the keys come
    /// from a Guid-keyed collection, so Add sees no duplicates.
    /// </summary>
    public Dictionary<Guid, List<CustomDataStream>> GetAllCustomDataAsStream()
    {
      List<ICustomDefModuleData> customDatas;
      Data_GetAllOfInterface_NoInitialize(out customDatas);

      Dictionary<Guid, List<CustomDataStream>> customStreams = new Dictionary<Guid, List<CustomDataStream>>();

      foreach (ModuleData moduleData in customDatas)
        customStreams.Add(moduleData.DataGuid, moduleData.CustomDefinitionData.GetAllCustomData());

      return customStreams;
    }

    /// <summary>
    /// Static variant that works from the catalog's items for the ID instead of a live module; it
    /// returns an empty dictionary when the catalog has no set for that ID.
    /// </summary>
    public static Dictionary<Guid, List<CustomDataStream>> GetAllCustomDataAsStream(ModuleId id)
    {
      Dictionary<Guid, List<CustomDataStream>> customStreams = new Dictionary<Guid, List<CustomDataStream>>();

      HashSet<ModuleData> moduleDatas = ObjectCatalog.GetModuleData(id).ResponseData;
      if (moduleDatas.IsNull())
        return customStreams;

      foreach (ModuleData moduleData in moduleDatas)
      {
        if (moduleData is ICustomDefModuleData)
          customStreams.Add(moduleData.DataGuid, moduleData.GetCustomDefinitionData(id).GetAllCustomData());
      }

      return customStreams;
    }

    public static Stream GetDatabaseDataAsStream(ModuleId id)
    {
      string dir, file;
      // The directory and file name come back separately and are joined by plain concatenation.
      DatabasesV2.PathForDatabase(id.AllIdParts, out dir, out file);
      return PackageManager.GetPackageStream(dir + file);
    }

    /// <summary>
    /// Reads the module's database into a store section, returning null if the database still
    /// cannot be found, the package is null or the catalog has no items.
    /// </summary>
    public static MelvizaModuleStoreSection GetDatabaseData(ModuleId id)
    {
      PackageManager packageManager;
      if (!DatabasesV2.TryGetExistingDb(id, out packageManager))
      {
        //Set up a temporary module so that its database gets created
        Module module = new Module(id);
        using (var tempNode = new TempNode())
        {
          // Attaching the module to the temporary node and disposing that node is what causes the
          // database to be created, so the lookup is retried right after.
          tempNode.SetModule(0, module);
        }
        if (!DatabasesV2.TryGetExistingDb(id, out packageManager))
          return null;
      }
      if (packageManager.IsNull())
        return null;
      using (packageManager)
      {
        MelvizaModuleStoreSection store = new MelvizaModuleStoreSection();
        HashSet<ModuleData> moduleDatas = ObjectCatalog.GetModuleData(id).ResponseData;
        if (moduleDatas.IsNull())
          return null;
        Dictionary<Guid, MelvizaModuleDataStore> storeData = new Dictionary<Guid, MelvizaModuleDataStore>();
        IDefinitionModuleData moduleData;
        foreach (ModuleData md in moduleDatas)
        {
          if (((moduleData = md as IDefinitionModuleData)) != null)
            storeData.Add(md.DataGuid, moduleData.GetNewDefinitionObj());
        }

        ModuleStoreSectionV2 storeSection = new ModuleStoreSectionV2(string.Empty, packageManager, 
          g => storeData.TryGetValue(g, out MelvizaModuleDataStore value) ? value : null);
        store.Header = storeSection.HeaderStore.Store;
        foreach (MelvizaModuleDataStore moduleStore in storeSection.GetMelvizaStore().ModuleData.Values)
          store.ModuleData.Add(moduleStore.DataGuid, moduleStore);
        return store;
      }
    }

    /// <summary>
    /// Imports a packaged database stream and returns the ModuleId read from its header. With no
    /// existing database the stream is written out as a new file; otherwise it is loaded into the
    /// existing one, merging or replacing per merge, and saved.
    /// </summary>
    public static ModuleId UpdateDatabase(Stream databaseStream, bool merge)
    {
      long startPos = databaseStream.Position;
      ModuleId moduleId;

      //Get ID of Database, just in case we need to create a new one
      using (PackageManager packageManager = PackageManager.GetPackage(databaseStream, FileMode.Open, FileAccess.Read, string.Empty, false))
      {
        ModuleStoreSectionV2 storeSection = new ModuleStoreSectionV2(string.Empty, packageManager,
          (Guid g) => new MelvizaBasicModuleDataStore());
        moduleId = storeSection.HeaderStore.Store.ModuleID;

        if (!DatabasesV2.TryGetExistingDb(moduleId, out PackageManager packageManagerExisting))
        {
          //Close the package, so we can copy it
          storeSection = null;
          // The incoming package must be closed before its stream is copied raw.
          packageManager.Dispose();

          // Reading the header moved the stream position, so it is rewound to where the caller
          // left it before copying.
          databaseStream.Position = startPos;
          //Need to make a new one
          FileInfo copyFileInfo = new FileInfo(DatabasesV2.PathForDatabase(moduleId.AllIdParts, true));
          copyFileInfo.Directory.Create();
          using (Stream newFile = copyFileInfo.Create())
          {
            databaseStream.CopyTo(newFile);
          }
          return moduleId;
        }

        using (packageManagerExisting)
        {
          ModuleStoreSectionV2 storeSectionExisting = new ModuleStoreSectionV2(string.Empty, packageManagerExisting,
          (Guid g) => new MelvizaBasicModuleDataStore());
          storeSectionExisting.LoadData(storeSection, merge);

          packageManagerExisting.Save();
        }
      }
      return moduleId;
    }

    /// <summary>
    /// Writes a section into this module's database. A missing header is filled with this module's
    /// ID and ModuleVersion, plus int.MinValue in the node path.
    /// </summary>
    public void UpdateDatabase(MelvizaModuleStoreSection storeSection, bool merge)
    {
      if (storeSection.Header.IsNull())
      {
        storeSection.Header = new MelvizaModuleStore(){ModuleID = new UnknownId(ModuleID.AllIdParts), 
          SavedVersion = ModuleVersion};
        storeSection.ModuleHeader.NodePath.Add(int.MinValue);
      }
      // !merge is passed as the flag that Init passes for a full forced reload.
      using (PackageManager savingPackage = DatabasesV2.GetModuleDbPackage(ModuleID, !merge))
      {
        ModuleStoreSectionV2 newStore = new ModuleStoreSectionV2(string.Empty, savingPackage,
          (Guid g) => new MelvizaBasicModuleDataStore());
        newStore.LoadData(storeSection, this, merge);
        savingPackage.Save();
      }
    }

    public void UpdateCustomFile(Guid guid, string file, MelvizaModuleDataStoreSection storeSection, bool merge)
    {
      // This silently does nothing when the guid is absent or the item has no custom definition
      // data; it goes through Data, so the module must be attached and initialized.
      if (!Data.TryGetValue_NoInitialize(guid, out ModuleData data) || !(data is ICustomDefModuleData))
        return;
      data.CustomDefinitionData.SaveFile(file, storeSection, merge);
    }

    /// <summary>
    /// Same shape as SaveConfigData but for definition data. The header omits ModuleNodePathSet,
    /// and each item's SavedVersion is its InitializedTo rather than its ObjectVersion.
    /// </summary>
    public MelvizaModuleStoreSection SaveDefinitionData()
    {
      UnknownId id = new UnknownId(m_moduleID.AllIdParts);  //Make copy for all children to use
      MelvizaModuleStoreSection store = new MelvizaModuleStoreSection();
      store.Header = new MelvizaModuleStore(){ModuleID = id, SavedVersion = InitResult.InitializedTo};
      List<IDefinitionModuleData> allData;
      Data_GetAllOfInterface_NoInitialize(out allData);
      MelvizaModuleDataStore moduleDataStore;
      foreach (IDefinitionModuleData defData in allData)
      {
        if (defData.InitResult.InitializedTo != Math2.Version0)
        {
          moduleDataStore = defData.SaveDefinitionData();
          if (moduleDataStore.IsNotNull())
          {
            moduleDataStore.DataGuid = defData.DataGuid;
            moduleDataStore.ModuleID = id;
            moduleDataStore.SavedVersion = defData.InitResult.InitializedTo;
            store.ModuleData.Add(defData.DataGuid, moduleDataStore);
          }
        }
      }
      return store;
    }

    /// <summary>
    /// Used when ConfigContainer is Loading a config file
    /// </summary>
    /// <param name="store"> Store to use to get all the Module's data </param>
    /// <param name="options"> What to actually load from the file </param>
    public void LoadConfigData(MelvizaModuleStoreSection store, LoadConfigOptions options)
    {
      List<IConfigModuleData> allData;
      Data_GetAllOfInterface_NoInitialize(out allData);
      MelvizaModuleDataStore moduleDataStore;
      foreach (IConfigModuleData configData in allData)
      {
        // Items at version 0, or with no entry in the store, are left unchanged.
        if (configData.InitResult.InitializedTo != Math2.Version0)
        {
          if (store.ModuleData.TryGetValue(configData.DataGuid, out moduleDataStore))
            configData.LoadConfigData(moduleDataStore, options);
        }
      }
    }

    /// <summary>
    /// Lives from InternalInitialize until every item has reported initialization, then is saved if
    /// appropriate, disposed and dropped.
    /// </summary>
    internal class ModuleInitInfo
    {
      /// <summary>
      /// Items that finished during a loading batch; the same set also serves as the lock guarding
      /// the batching flags.
      /// </summary>
      public HashSet<ModuleData> m_initializedModules = new HashSet<ModuleData>();

      private Module m_owner;
      /// <summary>
      /// Pending-item count, changed only through Interlocked; it becomes -1 once completion has
      /// fired.
      /// </summary>
      public int m_dataToInit;
      public ProgressTask m_progressTask;

      private PackageManager m_packageManager;
      public ModuleStoreSectionV2 SavingStore;
      public MelvizaModuleStoreSection ModuleStore;

      /// <summary>
      /// True between StartLoadingModules and EndLoadingModules; while set, item notifications are
      /// queued instead of sent.
      /// </summary>
      public bool m_loadingMultipleModules;
      public bool m_moduleLoadedFromConnection;

      public ModuleInitInfo(Module owner)
      {
        m_owner = owner;
      }

      /// <summary>
      /// Opens the module database. A full forced reload opens it directly; otherwise an existing
      /// one is used, and if none exists a V1 database is converted first and the package then
      /// opened.
      /// </summary>
      internal void Init()
      {
        //This sees if there is an existing db with id, if not will create
        if (m_owner.InternalNode.ForceReload == ForceReloadOptions.All)
          m_packageManager = DatabasesV2.GetModuleDbPackage(m_owner.ModuleID,(m_owner.InternalNode.ForceReload == ForceReloadOptions.All));
        else if (!DatabasesV2.TryGetExistingDb(m_owner.ModuleID, out m_packageManager))
        {
          StoreInfoV1.ConvertV1DbToV2Db(m_owner);
          m_packageManager = DatabasesV2.GetModuleDbPackage(m_owner.ModuleID, (m_owner.InternalNode.ForceReload == ForceReloadOptions.All));
        }

        // The factory gives definition items their own definition store object and every other
        // guid a basic store.
        SavingStore = new ModuleStoreSectionV2(string.Empty, m_packageManager,
          g => { return m_owner.Data.TryGetValue_NoInitialize(g, out ModuleData moduleData) && (moduleData is IDefinitionModuleData defData) ?
            defData.GetNewDefinitionObj() : new MelvizaBasicModuleDataStore();
        });
        ModuleStore = SavingStore.GetMelvizaStore();
      }

      /// <summary>
      /// Rebuilds the header from the owner's current version and writes the store back, merging
      /// unless a full forced reload is in effect. It does nothing once the package is gone.
      /// </summary>
      public void Save()
      {
        if (m_packageManager.IsNotNull())
        {
          ModuleStore.Header = new MelvizaModuleStore(){ModuleID = new UnknownId(m_owner.ModuleID.AllIdParts), 
            SavedVersion = m_owner.InitResult.InitializedTo, ModuleNodePathSet = m_owner};
          SavingStore.LoadData(ModuleStore, m_owner, !(m_owner.Node.ForceReload == ForceReloadOptions.All));
          m_packageManager.Save();
        }
      }

      /// <summary>
      /// Releases only the package; a second call finds it null and does nothing.
      /// </summary>
      public void Dispose()
      {
        if (m_packageManager.IsNotNull())
        {
          m_packageManager.Dispose();
          m_packageManager = null;
        }
      }

      public bool IsInMemory
      {
        get { return m_packageManager.IsInMemory; }
      }
    }

    #endregion

    #region Init Data Methods

    /// <summary>
    /// Locks on the module; a null init state means all items already finished, so there is nothing
    /// to do.
    /// </summary>
    public void InitializeChildren()
    {
      lock (this)
      {
        if (m_initInfo.IsNull())  //Already Initialized
          return;
        InitAllChildren(m_initInfo.m_progressTask);
      }
    }

    /// <summary>
    /// Splits the progress task into one sub-task per item, weighted by DefinitionLoadRatio for
    /// definition items and 0 for the others. Example: ratios 3 and 1 plus a plain item give [3, 1,
    /// 0].
    /// </summary>
    void DistributeProgressTask()
    {
      lock (this)
      {
        List<uint> ratios = new List<uint>();
        IDefinitionModuleData defData;
        foreach (ModuleData moduleData in Data.Values_NoInitialize)
        {
          if (((defData = moduleData as IDefinitionModuleData)) != null)
            ratios.Add(defData.DefinitionLoadRatio);
          else
            ratios.Add(0);
        }

        var task = m_initInfo.m_progressTask;
        if (task == null)
          task = new ProgressTask(null, null);
        var tasks = task.CreateSubTasks(ratios);
        int count = -1;
        // Sub-tasks are handed out by index in the same enumeration order used to build the
        // ratios.
        foreach (ModuleData moduleData in Data.Values_NoInitialize)
          moduleData.ProgressTask = tasks[++count];
      }
    }

    /// <summary>
    /// Initializes items in order inside a loading batch. It stops on cancellation, at an item that
    /// had already failed, or at the first new failure, and skips items that already succeeded.
    /// Completion is reported only when the last result succeeded; the finally block flushes
    /// batched notifications even when returning early.
    /// </summary>
    internal void InitAllChildren(ProgressTask task)
    {
      InitResult moduleInitResult = new InitResult(Math2.Version0, InitializeFrom.None);
      if (task == null)
        task = new ProgressTask(null, null);

      StartLoadingModules();
      try
      {
        foreach (var moduleData in Data.Values_NoInitialize)
        {
          if (task.Cancel)
            return;

          if (moduleData.InitResult.InitAmount != InitializedAmount.None)
          {
            if (moduleData.InitResult.IsSuccess)
              continue;
            else
              break;
          }
          moduleInitResult = moduleData.BaseInitialize();

          if (!moduleInitResult.IsSuccess)
            break;
        }

        if (moduleInitResult.IsSuccess)
          task.UpdateCompletion(1.0, string.Empty);
      }
      finally
      {
        EndLoadingModules();
      }
    }

    /// <summary>
    /// Returns the cached aggregate unless it is unstarted; in that case it combines every item's
    /// result with |= and caches the combination.
    /// </summary>
    internal InitResult RefreshDataInitAmount()
    {
      //State of subInitAmount could be incorrect, must refresh

      InitResult result = m_dataInitResult;
      Version initializedTo = Math2.Version0;
      if (result.InitAmount != InitializedAmount.None)
        return result;

      result = new InitResult(Math2.Version0, InitializeFrom.None);
      foreach (var md in Data.Values_NoInitialize)
      {
        result |= md.InitResult;
        initializedTo = Math2.Max(initializedTo, md.InitResult.InitializedTo);
      }

      //None of the data loaded
      if (initializedTo == Math2.Version0)
        m_dataInitResult = new InitResult(new ResultInfoErrorText());

      m_dataInitResult = result;
      return result;
    }

    #endregion

    #region Get Data Methods

    /// <summary>
    /// Each match is read through the collection indexer rather than the _NoInitialize accessors,
    /// inside a loading batch, so any resulting init notifications are flushed together at the end.
    /// </summary>
    public void Data_GetAllOfInterface<TInterface>(out List<TInterface> allData)
      where TInterface : class
    {
      allData = new List<TInterface>();
      StartLoadingModules();
      try
      {
        foreach (ModuleData moduleData in Data.Values_NoInitialize)
        {
          if (moduleData is TInterface)
            allData.Add(Data[moduleData.DataGuid] as TInterface);
        }
      }
      finally
      {
        EndLoadingModules();
      }
    }

    /// <summary>
    /// Filters by interface without going through the indexer; the result may include items that
    /// have not initialized.
    /// </summary>
    public void Data_GetAllOfInterface_NoInitialize<TInterface>(out List<TInterface> allData)
      where TInterface : class
    {
      allData = new List<TInterface>();
      foreach (ModuleData md in Data.Values_NoInitialize)
      {
        if (md is TInterface)
          allData.Add(md as TInterface);
      }
    }

    [DebuggerStepThrough]
    public bool Data_ContainsKey<TData>()
      where TData : class
    {
      return Data.ContainsKey(typeof(TData).GUID);
    }

    [DebuggerStepThrough]
    public TData Data_GetValue<TData>()
      where TData : class
    {
      return Data[typeof(TData).GUID] as TData;
    }

    /// <summary>
    /// Throws ArgumentOutOfRangeException when no item has the type's GUID, and returns null if the
    /// stored item is not a TData.
    /// </summary>
    public TData Data_GetValue_NoInitialize<TData>()
      where TData : class
    {
      ModuleData data;
      if (!Data.TryGetValue_NoInitialize(typeof(TData).GUID, out data))
        throw new ArgumentOutOfRangeException("Type doesn't exist");

      return data as TData;
    }

    /// <summary>
    /// Returns false both when the key is missing and when the stored item is not a TData.
    /// </summary>
    public bool Data_TryGetValue<TData>(out TData value)
      where TData : class
    {
      value = default(TData);
      ModuleData baseModuleData;
      if (Data.TryGetValue(typeof(TData).GUID, out baseModuleData))
      {
        value = baseModuleData as TData;
        return (value != null);
      }
      return false;
    }

    #endregion

    #region Module Initialized Events

    /// <summary>
    /// Starts a batch: this is a no-op once init state is discarded, and it sets the flag under the
    /// set's lock so concurrent item reports see it consistently.
    /// </summary>
    void StartLoadingModules()
    {
      if (m_initInfo.IsNull())
        return;
      lock (m_initInfo.m_initializedModules)
      {
        m_initInfo.m_loadingMultipleModules = true;
        m_initInfo.m_moduleLoadedFromConnection = false;
      }
    }

    /// <summary>
    /// Ends a batch. Queued items are copied and cleared under the lock but notified outside it,
    /// and then the pending counter is checked, because batched reports skip that check.
    /// </summary>
    void EndLoadingModules()
    {
      if (m_initInfo.IsNull())
        return;
      List<ModuleData> moduleDatas = new List<ModuleData>();
      lock (m_initInfo.m_initializedModules)
      {
        m_initInfo.m_loadingMultipleModules = false;
        moduleDatas.AddRange(m_initInfo.m_initializedModules);
        m_initInfo.m_initializedModules.Clear();
      }
      if (moduleDatas.Count > 0)
        ModuleDataInitialized(moduleDatas);
      SendAllModuleDataInitialized();
    }

    /// <summary>
    /// Called as each item finishes. Successes are queued during a batch or else announced at once;
    /// failures are never announced but still decrement the pending count.
    /// </summary>
    internal void ModuleDatumInitialized(ModuleData moduleData)
    {
      bool loadingMultipleModules;
      lock (m_initInfo.m_initializedModules)
      {
        loadingMultipleModules = m_initInfo.m_loadingMultipleModules;
      }

      if (moduleData.InitResult.IsSuccess)
      {
        lock (m_initInfo.m_initializedModules)
        {
          if (loadingMultipleModules)
            m_initInfo.m_initializedModules.Add(moduleData);
        }

        if (!loadingMultipleModules)
        {
          List<ModuleData> moduleLoaded = new List<ModuleData>();
          moduleLoaded.Add(moduleData);
          ModuleDataInitialized(moduleLoaded);
        }
      }

      Interlocked.Decrement(ref m_initInfo.m_dataToInit);
      // Inside a batch the zero check waits for EndLoadingModules. Example: two batched items take
      // the counter 2 to 1 to 0, then the check in EndLoadingModules fires once.
      if (!loadingMultipleModules)
        SendAllModuleDataInitialized();
    }

    void SendAllModuleDataInitialized()
    {
      // Fires only when the count is exactly zero. The exchange below moves it to -1 atomically, so
      // a later call cannot save, dispose and notify a second time.
      ModuleInitInfo initInfo = m_initInfo;
      if (initInfo.IsNull())
        return;
      // Save happens only if the aggregated data result succeeded; dispose and the per-item
      // notification happen either way.
      if (Interlocked.CompareExchange(ref initInfo.m_dataToInit, -1, 0) == 0)
      {
        if (DataInitResult.IsSuccess)
          initInfo.Save();
        initInfo.Dispose();
        m_initInfo = null;

        foreach (ModuleData moduleData in Data.Values_NoInitialize)
          moduleData.AllModulesInitialized();
      }
    }

    void ModuleDataInitialized(IList<ModuleData> moduleData)
    {
      // Only items whose own initialization succeeded are told, and they receive a read-only view
      // of the newly initialized batch.
      var readOnlyModules = new ReadOnlyCollection<ModuleData>(moduleData);
      foreach (ModuleData modData in m_data.Values_NoInitialize)
      {
        if (modData.InitResult.InitAmount != InitializedAmount.Succeeded)
          continue;
        modData.ModulesInitialized(readOnlyModules);
      }
    }

    #endregion

    static readonly new ILog logger = LogManager.GetLogger(typeof(Module));
    /// <summary>
    /// Version reported by a successful InternalInitialize and written into default database
    /// headers.
    /// </summary>
    static readonly Version ModuleVersion = new Version(1, 0);

  }

  #endregion

}
