/*
 * Declares the contracts that module data, module sets, database search levels and reconnection
 * managers expose to the rest of the data model. Config, definition and custom module data share
 * IModuleData and IEventSource as a base. They differ in which MelvizaModuleDataStore objects they
 * create, save or load. Only declarations appear here, so behaviour such as call order lives in
 * the implementing classes.
 */
#region Using Directives

using System;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel.Storage;

#endregion Using Directives
namespace BRIROTO.DataModel
{
    /// <summary>
    /// Used for nested sets of node/module data harnesses
    /// </summary>
    /// <remarks>
    /// The Module Index Field is removed from associated storage classes as well as the Owner Node
    /// </remarks>
    public interface IModuleSet
    {
        ObjectCollection<int, SubElement> SubElements { get; }
        /// <summary>
        /// Owner has type IModuleSet, so a set can refer to the set that contains it.
        /// </summary>
        IModuleSet Owner { get; }
        INode Node { get; }
        int Index { get; }
    }

    /// <summary>
    /// Internal, so only code in this assembly can implement or see it; the spelling SecondayKeys
    /// is part of the contract that implementers must match.
    /// </summary>
    internal interface IMultiKeyEntry<TKey>
    {
        System.Collections.Generic.IEnumerable<TKey> SecondayKeys { get; }
        TKey BaseCacheKeyUsed { get; }
    }

    

    public interface ICustomDefModuleData : IModuleData, IEventSource
    {
        MelvizaModuleDataStore GetStoreForModule(IModuleData moduleData);
        MelvizaModuleDataStore GetNewCustomObj();
        MelvizaModuleDataStore SaveCustomData();
        System.Collections.Generic.List<string> GetAllCustomFiles();
    }

    public interface IConfigModuleData : IModuleData, IEventSource
    {
        void PushConfigDataToBaseCache(LoadConfigOptions options);
        void ResetConfigDataFromBaseCache(LoadConfigOptions options);
        void LoadConfigData(MelvizaModuleDataStore loadObject, LoadConfigOptions options);
        /// <summary>
        /// Passing false to Obsolete makes calls to this overload a compiler warning rather than an
        /// error, so existing callers still build while the SaveConfigOptions overload is
        /// preferred.
        /// </summary>
        [Obsolete("Use SaveConfigData(SaveConfigOptions options) method instead", false)]
        MelvizaModuleDataStore SaveConfigData();
        MelvizaModuleDataStore GetNewConfigObj();
        void ResetInternalValues(DateTime utcTimeStamp);
        MelvizaModuleDataStore SaveConfigData(SaveConfigOptions options);
    }

    public interface IDefinitionModuleData : IModuleData, IEventSource
    {
        MelvizaModuleDataStore SaveDefinitionData();
        uint DefinitionLoadRatio { get; }
        MelvizaModuleDataStore GetNewDefinitionObj();
    }

    // ReSharper disable once InconsistentNaming
    public interface IModuleData : IEventSource
    {
        Guid DataGuid { get; }
        Module Owner { get; }
        INode Node { get; }
        Translator Translator { get; }
        IModuleData BaseCache { get; }
        IModuleData ChildCache { get; }
        InitResult InitResult { get; }
        Boolean IsDisposed { get; }
        Boolean Disposing { get; }
        Version ConfigDataVersion { get; }
    }

    public interface IDatabaseSearcher
    {
        ModuleCatalogIdPart CurrentLevel { get; }
        Boolean HasDatabase { get; }
        Boolean HasPrimaryDatabase { get; }
        ElnoVan.ReadOnlySortedList<ModuleCatalogIdPart, IDatabaseSearcher> SubLevels { get; }
        IDatabaseSearcher ParentLevel { get; }
        Boolean DataUpdatedSinceLastRead { get; }
        void InvalidateLevel(Boolean invalidateChildren);
        String XmlPath { get; }
    }

    public interface IManageConnection
    {
        INode Node { get; }
        BRIROTO.GUI.Utilities.Task ReconnectTask { get; }
        void DelayReconnectUntilSuccess(Func<ResultInfo> toCall, TimeSpan maxDelay);

        event EventHandler<ReconnectReply> ReconnectFinishing;

        Boolean Reconnecting { get; }
        /// <summary>
        /// Its (object, ReconnectReply) signature matches EventHandler&lt;ReconnectReply&gt;, so it
        /// can be attached directly to ReconnectFinishing.
        /// </summary>
        void ReconnectFinishing_ExactNeeded(object sender, ReconnectReply e);
        void ForceReconnect();
        ForceReloadOptions ReloadOptions { get; set; }
    }
}
