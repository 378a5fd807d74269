/*
 * Abstract base for the data held by a module: it initializes itself from stored definition data
 * and/or the live connection, and copies configuration data to and from its base cache.
 * InternalInitialize first looks up stored data through a static cache shared by all instances and
 * keyed by owner module id and data guid, then calls the derived Initialize, and GetInitAmount
 * turns the outcome into the version reached. After the first BaseInitialize, SaveDbData puts
 * freshly read definition data back into that cache. Each instance holding a cache entry counts as
 * one reference, and disposal releases it.
 */
using System;
using System.Xml;
using System.Diagnostics;
using System.Collections.Generic;
using System.Windows;
using System.Linq;
using System.Reflection;

using log4net;
using ElnoVan;
using BRIROTO.BasicObjects;
using My.Resources;
using BRIROTO.DataModel.Storage;

namespace BRIROTO.DataModel
{
	/// <summary>
	/// This class must be derived from!
	/// </summary>
	public abstract class ModuleData : DataManager, IModuleData, IEventSource
#region Private variables and constructors
	{
		private static ILog logger = LogManager.GetLogger( typeof( ModuleData ) );

		/// <summary>
		/// Created lazily by GetCustomDefinitionData; it stays null until then, and the
		/// CustomDefinitionData property returns it as is while the owner or its module id is
		/// missing.
		/// </summary>
		internal CustomDefinitionData SaveInfo;

		[DebuggerStepThrough]
		protected ModuleData( Guid dataGuid )
			: base( dataGuid )
		{ }
#endregion Private variables and constructors

#region User Initialization
		/// <summary>
		/// User derived classes must override this function in order to get data from the database.
		/// </summary>
		protected abstract ResultInfo Initialize( MelvizaModuleDataStore loadObject,
			XmlNode loadNode, ProgressTask progressTask, InitializeFrom canInitializeFrom, out InitializeFrom didInitializeFrom );

		/// <summary>
		/// Version of the data layout this class writes; GetInitAmount uses it as the upper bound
		/// on the version reached.
		/// </summary>
		protected internal abstract Version ObjectVersion { get; }
#endregion User Initialization

#region State Properties
		internal DbCacheDataId DefinitionData { get; private set; }

		internal ProgressTask ProgressTask { get; set; }

		public Version ConfigDataVersion
		{
			get { return this.ObjectVersion; }
		}

		/// <summary>
		/// On the first call this builds the custom definition data and converts it from the v1.0
		/// format once; later calls return the same instance. It throws when the derived class does
		/// not implement ICustomDefModuleData.
		/// </summary>
		internal CustomDefinitionData GetCustomDefinitionData( ModuleId ownerId )
		{
			if( this.SaveInfo == null )
			{
				ICustomDefModuleData customObj = this as ICustomDefModuleData;
				if( customObj.IsNull() )
					throw new InvalidOperationException( "Cannot access custom definition data unless ICustomDefModuleData is implemented" );
				this.SaveInfo = new CustomDefinitionData( customObj, ownerId );

				// Convert from v1.0 Custom Definitions format
				this.SaveInfo.ConvertV1ToV2();
			}
			return this.SaveInfo;
		}//GetCustomDefinitionData

		protected internal CustomDefinitionData CustomDefinitionData
		{
			[DebuggerStepThrough]
			get
			{
				if( this.Owner == null || this.Owner.ModuleID == null )
					return this.SaveInfo;
				return this.GetCustomDefinitionData( this.Owner.ModuleID );
			}
		}

		public override IConnection Connection
		{
			get
			{
				// A data object that is not yet attached to a node has no connection, so callers
				// must expect null.
				if( this.Node.IsNull() )
					return null;
				return this.Node.Connection;
			}
		}

		/// <summary>
		/// A disposed object gets an error result with the disposed causes; otherwise the node
		/// decides through CanReadWrite using this object's translator. CanWrite applies exactly
		/// the same check.
		/// </summary>
		public override CanWorkResult CanRead()
		{
			if( this.IsDisposed )
				return new CanWorkResult(
					new ResultInfoErrorText( string.Empty,
						Resources.ReadDisposed, new string[] { Resources.RWDisposed_Cause1, Resources.RWDisposed_Cause2 }, null ) );
			return ( (Node)this.Node ).CanReadWrite( this.Translator );
		}

		public override CanWorkResult CanWrite()
		{
			if( this.IsDisposed )
				return new CanWorkResult(
					new ResultInfoErrorText( string.Empty,
						Resources.WriteDisposed, new string[] { Resources.RWDisposed_Cause1, Resources.RWDisposed_Cause2 }, null ) );
			return ( (Node)this.Node ).CanReadWrite( this.Translator );
		}
#endregion State Properties

#region Relationships
		/// <summary>
		/// These relationship properties return null whenever the underlying object is not a
		/// ModuleData or Module.
		/// </summary>
		public Module Owner
		{
			[DebuggerStepThrough]
			get { return this.InternalOwner as Module; }
		}

		public IModuleData BaseCache
		{
			[DebuggerStepThrough]
			get { return this.InternalBaseCache as ModuleData; }
		}

		public IModuleData ChildCache
		{
			[DebuggerStepThrough]
			get { return this.InternalChildCache as ModuleData; }
		}

		public IModuleData CompatibleBaseCache
		{
			[DebuggerStepThrough]
			get { return this.InternalCompatibleBaseCache as ModuleData; }
		}

		public IModuleData CompatibleChildCache
		{
			[DebuggerStepThrough]
			get { return this.InternalCompatibleChildCache as ModuleData; }
		}
#endregion Relationships

#region Initialization
		/// <summary>
		/// Works out which sources are available, lets the derived class initialize from them, and
		/// then, when wholly offline, overlays configuration data from the base cache. Exceptions
		/// from either stage are caught and reported as a failed result instead of escaping.
		/// </summary>
		internal override InitResult InternalInitialize()
		{
			InitializeFrom fromWhere = InitializeFrom.None;
			InitializeFrom funcInitFrom = InitializeFrom.None;
			MelvizaModuleDataStore loadObject = null;
			ResultInfo readyResult;
			//can work check.
			CanWorkResult canWork = this.CanRead();
			// The connection counts as a source only when reading is allowed and the connection
			// can supply database data.
			if( ( canWork.CanWork == CanWork.Yes )
				&& this.Connection.CanGetDatabaseData )
				fromWhere |= InitializeFrom.Connection;

			ProgressTask myTask;
			try
			{
				// This may increment a shared cache reference and set DefinitionData, so it must
				// run at most once per instance before disposal.
				loadObject = this.GetStoredData();
				if( loadObject.IsNotNull() )
					fromWhere |= InitializeFrom.SavedObject;

				myTask = this.ProgressTask;
				// Without a task supplied by the caller, a detached task is used so Initialize
				// always gets a non-null one.
				if( myTask == null )//see TreeImport.PasteSingle for where. Allows derived implementation to have custom control over where output goes.
					myTask = new ProgressTask( null, null );
				// An invalid connection skips the derived Initialize entirely and reports that
				// nothing was loaded.
				if( Translator.IsValidConnection( this.Connection ) )
					readyResult = this.Initialize( loadObject, this.XmlData, myTask, fromWhere, out funcInitFrom );
				else
				{
					readyResult = new ResultInfo( new ResultInfoErrorText( Resources.BadConnection_Header, Resources.BadConnection_Message ) );
					funcInitFrom = InitializeFrom.None;
				}
				if( readyResult.IsSuccess )
					myTask.UpdateCompletion( 1, string.Empty );
			}
			catch( Exception x )
			{
				funcInitFrom = InitializeFrom.None;
				readyResult = new ExceptionResult( x );
			}

			// With no stored data, Version0 is passed as the loaded version; it only matters when
			// funcInitFrom claims SavedObject.
			InitResult theResult = GetInitAmount( loadObject.IsNotNull() ? loadObject.SavedVersion : Math2.Version0,
				readyResult,
				funcInitFrom );

			if( theResult.IsSuccess == false )
				return theResult;


			//We have base cache for created nodes. and we intially use all config data from the
			//cache when running completely offline, rather than loading files.
			try
			{
				// Offline objects that have a base cache take their configuration from it; a
				// failure here replaces the result and resets the initialized version to Version0.
				if( this.BaseCache != null
					&& this.Connection.IsWhollyOffline() )
				{
					LoadConfigOptions options = LoadConfigOptions.None;
					readyResult = this.FillConfigData( this.BaseCache as ModuleData, options );
					if( readyResult.IsSuccess == false )
						return new InitResult( readyResult, Math2.Version0, InitializeFrom.None );
				}
			}
			catch( Exception x )
			{
				funcInitFrom = InitializeFrom.None;
				theResult = new InitResult(
					new ExceptionResult( x ),
					theResult.InitializedTo,
					funcInitFrom );
			}

			return theResult;
		}//Initialize

		/// <summary>
		/// Computes the version reached from the sources the derived class reports having used,
		/// capped at ObjectVersion. Example: sources SavedObject and Connection, saved version 1.2,
		/// data source version 1.5, ObjectVersion 1.4: max(1.2, 1.5) = 1.5, then min(1.5, 1.4) =
		/// 1.4. A failed result always yields Version0.
		/// </summary>
		protected InitResult GetInitAmount( Version loadDataVersion, ResultInfo result, InitializeFrom didInitFrom )
		{
			Version initializedTo = Math2.Version0;
			if( result.IsSuccess )
			{
				if( didInitFrom.IsBitSetUInt32( InitializeFrom.SavedObject ) )
					initializedTo = loadDataVersion;
				if( didInitFrom.IsBitSetUInt32( InitializeFrom.Connection ) && this.Translator.IsNotNull() )
					initializedTo = Math2.Max( initializedTo, this.Translator.DataSourceVersion );
				if( didInitFrom.IsBitSetUInt32( InitializeFrom.Self ) )
					initializedTo = Math2.Max( initializedTo, this.ObjectVersion );

				initializedTo = Math2.Min( initializedTo, this.ObjectVersion );
			}
			return new InitResult( result, initializedTo, didInitFrom );
		}

		internal override InitResult BaseInitialize()
		{
			// Checked before the base call so that only a call made while still Unstarted saves
			// definition data and notifies the owner.
			bool storeDbData = this.InitResult.InitAmount == InitializedAmount.Unstarted;

			InitResult res = base.BaseInitialize();
			if( storeDbData )
			{
				this.SaveDbData();
				this.Owner.ModuleDatumInitialized( this );
			}
			return res;
		}

		/// <summary>
		/// Copies configuration from another cache by saving it to a store and loading that store
		/// here. It reports success, doing nothing, when either side lacks IConfigModuleData or the
		/// source saves nothing.
		/// </summary>
		internal override ResultInfo FillConfigData( CacheableObject cacheToCopy, LoadConfigOptions options )
		{
			IConfigModuleData thisObj = this as IConfigModuleData;
			IConfigModuleData baseCache = cacheToCopy as IConfigModuleData;
			if( thisObj.IsNull() || baseCache.IsNull() )
				return ResultInfo.GetSuccessResult();

			MelvizaModuleDataStore store = baseCache.SaveConfigData( SaveConfigOptions.None );
			if( store.IsNull() )
				return ResultInfo.GetSuccessResult();

			// The store is stamped with the source cache's guid, module id and version, so the
			// loader sees the base cache as the data's origin.
			store.DataGuid = baseCache.DataGuid;
			// This may take more processing than necessary but it doesn't get used too heavily
			// Plus, we don't want this path to be cached since the combination of parts might change because
			// BaseCache is dynamic. 
			store.ModuleID = new UnknownId( baseCache.Owner.ModuleID.AllIdParts );
			store.SavedVersion = ( (ModuleData)baseCache ).ObjectVersion;
			thisObj.LoadConfigData( store, options );

			return ResultInfo.GetSuccessResult();
		}

		/// <summary>
		/// Returns null when this object has no configuration data; otherwise the store is stamped
		/// with this object's guid, owner id and ObjectVersion.
		/// </summary>
		internal MelvizaModuleDataStore SaveConfigurationData( SaveConfigOptions options )
		{
			IConfigModuleData thisObj = this as IConfigModuleData;
			if( thisObj.IsNull() )
				return null;

			MelvizaModuleDataStore dataStore = thisObj.SaveConfigData( options );
			if( dataStore.IsNull() )
				return null;
			dataStore.DataGuid = this.DataGuid;
			// This may take more processing than necessary but it doesn't get used too heavily
			dataStore.ModuleID = new UnknownId( this.Owner.ModuleID.AllIdParts );
			dataStore.SavedVersion = this.ObjectVersion;

			return dataStore;
		}

		public void PushConfigDataToBaseCache( LoadConfigOptions options )
		{
			// Without a base cache, pushing only goes ahead when compatible-module data is
			// requested.
			if( this.BaseCache.IsNull() && !options.IsBitSetUInt32( LoadConfigOptions.LoadCompatibleModulesData ) )
				return;
			this.InternalPushDataToBaseCache( options );
		}//PushConfiguration

		[DebuggerStepThrough]
		public void ResetConfigDataFromBaseCache( LoadConfigOptions options )
		{
			this.InternalResetDataFromBaseCache( options );
		}

		/// <summary>
		/// Empty hook that derived classes may override; this class never calls it.
		/// </summary>
		protected internal virtual void ModulesInitialized( IList<ModuleData> moduleData )
		{ }

		protected internal virtual void AllModulesInitialized()
		{ }
#endregion Initialization

		/// <summary>
		/// Releases this instance's reference on the shared definition cache entry after the base
		/// disposal has run.
		/// </summary>
		internal override void InternalVirtDispose( bool disposing )
		{
			base.InternalVirtDispose( disposing );

			this.RemoveCachedDbData( this.DefinitionData );
			this.DefinitionData = null;
		}

		#region Database Data Cache
		/// <summary>
		/// The same DbCacheDataId serves as key and value, so a lookup with a new id holding only
		/// guid and module id finds the stored entry with its data and count. A DbCacheDataId
		/// instance also serves as the comparer, matching on module id and guid. All access is
		/// under a lock on this dictionary.
		/// </summary>
		private static Dictionary<DbCacheDataId, DbCacheDataId> s_cachedDbData =
			new Dictionary<DbCacheDataId, DbCacheDataId>( new DbCacheDataId() );

		/// <summary>
		/// Decrements the reference count and drops the entry at zero or below. The lock is
		/// reentrant, so SaveDbData can call this while already holding it.
		/// </summary>
		private void RemoveCachedDbData( DbCacheDataId dataId )
		{
			if( dataId.IsNull() )
				return;
			lock( s_cachedDbData )
			{
				dataId.ModDataCount--;
				if( dataId.ModDataCount <= 0 )
					s_cachedDbData.Remove( dataId );
			}
		}

		/// <summary>
		/// Like the lookup in GetStoredData but without the fallback to the owner's store: a hit
		/// takes a reference and a miss returns null. It does not set DefinitionData.
		/// </summary>
		private DbCacheDataId GetCachedDbData()
		{
			lock( s_cachedDbData )
			{
				if( this.DefinitionData.IsNotNull() )
					throw new InvalidOperationException( "Can only get data if not retrieved yet" );

				DbCacheDataId dataId = new DbCacheDataId() { Guid = this.DataGuid, ModuleId = this.Owner.ModuleID };
				DbCacheDataId builtId;
				if( s_cachedDbData.TryGetValue( dataId, out builtId ) )
				{
					builtId.ModDataCount++;
					return builtId;
				}
				else
					return null;
			}
		}

		/// <summary>
		/// Stores definition data read from the connection in the shared cache so later objects
		/// with the same owner id and guid can load it without the database.
		/// </summary>
		private void SaveDbData()
		{
			IDefinitionModuleData theObj = this as IDefinitionModuleData;
			// Nothing is cached unless the object can save definition data, reached a version
			// above Version0, and actually read from the connection.
			if( theObj.IsNull() || this.InitResult.InitializedTo == Math2.Version0
				|| !this.InitResult.DidInitializeFrom.IsBitSetUInt32( InitializeFrom.Connection ) )
				return;

			DbCacheDataId dataId = new DbCacheDataId() { Guid = this.DataGuid, ModuleId = this.Owner.ModuleID };
			DbCacheDataId builtId;
			lock( s_cachedDbData )
			{
				// An existing entry with data gains a reference unless its data is newer than
				// ours, in which case it is left untouched. A missing entry, or one without data,
				// is replaced by a new entry with a count of 1.
				if( s_cachedDbData.TryGetValue( dataId, out builtId )
					&& builtId.Data.IsNotNull() )
				{
					if( builtId.Data.SavedVersion > this.InitResult.InitializedTo )
						return;
					builtId.ModDataCount++;
				}
				else
				{
					builtId = dataId;
					builtId.ModDataCount = 1;
					s_cachedDbData[builtId] = builtId;
				}
				try
				{
					// The saved data is also written into the owner's module store under this
					// guid, which is where GetStoredData falls back on a cache miss.
					MelvizaModuleDataStore data = theObj.SaveDefinitionData();
					if( data.IsNotNull() )
					{
						data.DataGuid = this.DataGuid;
						data.ModuleID = new UnknownId( this.Owner.ModuleID.AllIdParts );
						data.SavedVersion = this.InitResult.InitializedTo;
						builtId.Data = data;
						this.DefinitionData = builtId;
						this.Owner.m_initInfo.ModuleStore.ModuleData[this.DataGuid] = builtId.Data;
					}
				}
				catch
				{
					// On failure the reference taken above is released before the exception
					// continues up.
					this.RemoveCachedDbData( dataId );
					throw;
				}
			}
		}

		/// <summary>
		/// Returns definition data saved earlier, taking a cache reference. Returns null when a
		/// full reload is forced, the object has no definition data, or nothing is stored.
		/// </summary>
		private MelvizaModuleDataStore GetStoredData()
		{
			IDefinitionModuleData theObj = this as IDefinitionModuleData;
			if( this.InternalNode.ForceReload == ForceReloadOptions.All || theObj.IsNull() )
				return null;

			lock( s_cachedDbData )
			{
				if( this.DefinitionData.IsNotNull() )
					throw new InvalidOperationException( "Can only get data if not retrieved yet" );

				DbCacheDataId dataId = new DbCacheDataId() { Guid = this.DataGuid, ModuleId = this.Owner.ModuleID };
				DbCacheDataId builtId;
				// A hit shares the cached data and adds one reference for this instance.
				if( s_cachedDbData.TryGetValue( dataId, out builtId ) )
				{
					builtId.ModDataCount++;
					this.DefinitionData = builtId;
					return builtId.Data;
				}

				MelvizaModuleDataStore outData;
				// On a miss the data comes from the owner's module store and seeds a new cache
				// entry with a count of 1.
				this.Owner.m_initInfo.ModuleStore.ModuleData.TryGetValue( this.DataGuid, out outData );
				if( outData.IsNull() )
					return null;

				builtId = dataId;
				builtId.Data = outData;
				builtId.ModDataCount = 1;
				s_cachedDbData[builtId] = builtId;

				this.DefinitionData = builtId;
				return outData;
			}
		}
		#endregion Database Data Cache
	}//class ModuleData

	/// <summary>
	/// Acts both as the cache entry, holding the reference count and data, and as the equality
	/// comparer for the cache dictionary. Identity is the module id plus the guid only.
	/// </summary>
	internal class DbCacheDataId : IEqualityComparer<DbCacheDataId>
	{
		public ModuleId ModuleId;
		public Guid Guid;
		public int ModDataCount;
		public MelvizaModuleDataStore Data;

		#region IEqualityComparer<DbCacheDataId> Members
		public bool Equals( DbCacheDataId x, DbCacheDataId y )
		{
			// Two nulls are equal and one null is unequal, so the comparer never dereferences a
			// null entry.
			if( x.IsNull() && y.IsNull() )
				return true;
			if( x.IsNull() || y.IsNull() )
				return false;
			return x.ModuleId.Equals( y.ModuleId )
				&& x.Guid.Equals( y.Guid );
		}

		public int GetHashCode( DbCacheDataId obj )
		{
			return IntHashAlgorithm.GetHashCode(
				obj.ModuleId,
				obj.Guid );
		}
		#endregion
	}//class DbCacheDataId
}
