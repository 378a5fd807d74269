/*
 * Converts module data between the V1 binary layout and MelvizaModuleStoreSection objects. Every
 * V1 blob starts with a four-byte Int32 of 1, followed by a VersionedSavingData<Guid> keyed by
 * each module data's DataGuid. Its entries hold DefaultFormatter output from
 * IStoredDataNativeV1.SaveData, and custom data nests a VersionedSavingData<string> keyed by file
 * name inside each entry. The Save methods build these blobs and the Load methods read them back
 * into store sections. The SaveV1...ToDb methods push converted data through a temporary module on
 * a TempNode, and ConvertV1DbToV2Db moves a V1 database file into a V2 package.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using JetBrains.Annotations;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel.ConfigXml;
using BRIROTO.DataModel.Package;
using BRIROTO.DataModel.Package.Db;
using BRIROTO.DataModel.Storage;
using static BRIROTO.DataModel.TempNode;
using ElnoVan;

#endregion Using Directives
namespace BRIROTO.DataModel.V1Files
{
    /// <summary>
    /// EditorBrowsable(Never) hides the class from IntelliSense listings; it stays public and
    /// callable.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class StoreInfoV1
    {
        public static void SaveDefinitionData([NotNull]Module module, [NotNull]Stream stream)
        {
            SaveDefinitionData(module, stream, null);
        }

        /// <summary>
        /// The public overload passes null here for a plain save; a non-null importedData is merged
        /// in after the module's own entries, so an imported entry wins only when its key is
        /// missing or its Version is newer.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1804:RemoveUnusedLocals", MessageId = "importedData")]
        static void SaveDefinitionData([NotNull]Module module, [NotNull]Stream saveStream, 
            VersionedSavingData<Guid> importedData)
        {
            var newData = new VersionedSavingData<Guid>();
            using(var s = new MemoryStream())
            {
                // Entries that are not IStoredDataNativeV1, that yield null data, or whose
                // serialization throws are skipped, so one such entry does not stop the others
                // from being saved.
                var store = module.SaveDefinitionData();
                foreach (var moduleDataStore in store.ModuleData.Values)
                {
                    var moduleDataNative = moduleDataStore as IStoredDataNativeV1;
                    if (moduleDataNative.IsNull())
                        continue;

                    object data;
                    Version version;
                    moduleDataNative.SaveData(out data, out version);
                    if (data.IsNull())
                        continue;

                    // The one MemoryStream is reset before each entry; ToArray copies its bytes
                    // out, so the next reset does not alter data already handed to SetData.
                    s.Position = 0;
                    s.SetLength(0);
                    try
                    {
                        DefaultFormatter.Serialize(s, data);
                    }
                    catch
                    {
                        continue;
                    }

                    newData.SetData(moduleDataStore.DataGuid, version, s.ToArray());
                }
            }

            if (!ReferenceEquals(importedData, null))
                newData.MergeIn(importedData);

            // This leading Int32 of 1 comes before VersionedSavingData's own version number; the
            // readers in this class skip it with ReadInt32 before calling
            // VersionedSavingData.Load.
            saveStream.Write(BitConverter.GetBytes(1), 0, 4);
            newData.Save(saveStream);
        }

        /// <summary>
        /// Writes only module data that is initialized (InitializedTo is not Version0), has a
        /// SaveInfo and implements IModuleDataCustomDefV1. Each outer entry is tagged Version0 and
        /// holds an Int32 1 plus a VersionedSavingData&lt;string&gt; mapping Value1 of each
        /// SaveAllCustomData pair to that item's version and bytes.
        /// </summary>
        public static void SaveCustomDataToStream([NotNull]Module module, [NotNull]Stream saveStream)
        {
            var newData = new VersionedSavingData<Guid>();
            var localDataVersion = Math2.Version0;
            using (var s = new MemoryStream())
            {
                foreach (var moduleData in module.Data)
                {
                    if (moduleData.Value.InitResult.InitializedTo == Math2.Version0)
                        continue;

                    //only export data if there is some to export
                    if (moduleData.Value.SaveInfo.IsNull())
                        continue;

                    var cast = moduleData.Value as IModuleDataCustomDefV1;
                    //objects have to save themselves if they can save
                    if (moduleData.Value is IModuleDataCustomDefV1)
                    {
                        var saved = moduleData.Value.SaveInfo.SaveAllCustomData();

                        var newDataSave = new VersionedSavingData<string>();
                        foreach (var dataPair in saved)
                        {
                            Version dataVersion;
                            object toSave;
                            cast.SaveV1(dataPair.Value2, out toSave, out dataVersion);
                            // Each inner item is a StreamHelper-written version 1.0 followed by
                            // the DefaultFormatter payload of SaveV1's result; the stream overload
                            // of SaveV1CustomDataToDb reads them in that order.
                            s.SetLength(0);
                            s.Position = 0;
                            var writer = new BinaryWriter(s);
                            StreamHelper.Write(writer, new Version(1, 0));
                            DefaultFormatter.Serialize(s, toSave);
                            s.Position = 0;
                            newDataSave[dataPair.Value1] = new DataToSave(dataVersion, s.ToArray());
                        }
                        // Reset only after the inner loop, since every inner ToArray has already
                        // taken its copy; the same buffer then holds this module's whole inner
                        // blob.
                        s.SetLength(0);
                        s.Position = 0;
                        s.Write(BitConverter.GetBytes(1), 0, 4);
                        newDataSave.Save(s);
                        newData.SetData(moduleData.Key, localDataVersion, s.ToArray());
                    }
                }
            }
            saveStream.Write(BitConverter.GetBytes(1), 0, 4);
            newData.Save(saveStream);
        }

        /// <summary>
        /// The first Int32 is the outer prefix and is read without being checked;
        /// VersionedSavingData.Load then reads its own version and the dictionary.
        /// </summary>
        internal static VersionedSavingData<Guid> LoadDefinitionData(Stream loadStream)
        {
            var reader = new BinaryReader(loadStream);
            var ver = reader.ReadInt32();
            var returnValue = VersionedSavingData<Guid>.Load(loadStream);
            return returnValue;
        }

        /// <summary>
        /// Reverses SaveCustomDataToStream: for each outer entry it skips the Int32 prefix and
        /// loads the inner file-name map, then hands each inner item to the other overload with its
        /// file name. Entries whose Guid has no module data on the temporary module, or whose
        /// module data is not IModuleDataCustomDefV1, are skipped.
        /// </summary>
        public static void SaveV1CustomDataToDb(ModuleId id, [NotNull] Stream customStream)
        {
            var reader = new BinaryReader(customStream);
            var ver = reader.ReadInt32();
            new UnknownId(id.AllIdParts);

            var savedData = VersionedSavingData<Guid>.Load(customStream);
            using (var aNode = new TempNode())
            {
                // The module is created on a TempNode and set on it with index -1; the using block
                // disposes the node when conversion ends.
                var res = Module.Create(id, aNode);

                var tmpMod = res.ResponseData;
                aNode.SetModule(-1, tmpMod);
                foreach (var moduleDataSave in savedData)
                {
                    using (var s = new MemoryStream(moduleDataSave.Value.Data))
                    {
                        reader = new BinaryReader(s);
                        ver = reader.ReadInt32();
                        var data = VersionedSavingData<string>.Load(reader.BaseStream);
                        ModuleData tmpData;
                        IModuleDataCustomDefV1 newDefData;
                        if (!tmpMod.Data.TryGetValue_NoInitialize(moduleDataSave.Key, out tmpData) || 
                            (newDefData = tmpData as IModuleDataCustomDefV1)
                                .IsNull())
                            continue;

                        foreach (var module in data)
                        {
                            using (var s1 = new MemoryStream(module.Value.Data))
                            {
                                SaveV1CustomDataToDb(newDefData, module.Key, s1);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A null moduleData ends the call before the stream is read. Otherwise SaveV2 turns the
        /// StreamHelper version and DefaultFormatter payload into a new file. Its header gets
        /// moduleData's DataGuid, each contained store gets its own key as DataGuid, and all get
        /// the UnknownId and the V1 version before UpdateCustomFile stores the file under fileName.
        /// </summary>
        public static void SaveV1CustomDataToDb([CanBeNull] IModuleDataCustomDefV1 moduleData, 
            [NotNull] string fileName,
            [NotNull] Stream v1Stream)
        {
            if (moduleData.IsNull())
                return;

            var reader = new BinaryReader(v1Stream);
            var v1Version = StreamHelper.ReadVersion(reader);
            var v1Data = DefaultFormatter.Deserialize(v1Stream);
            var id = new UnknownId(moduleData.Owner.ModuleID.AllIdParts);
            var newFile = moduleData.SaveV2(v1Data, v1Version, fileName);
            newFile.ModuleDataHeader.DataGuid = moduleData.DataGuid;
            newFile.ModuleDataHeader.ModuleID = id;
            newFile.ModuleDataHeader.SavedVersion = v1Version;
            foreach (var moduleDataStore in newFile.ModuleData)
            {
                moduleDataStore.Value.DataGuid = moduleDataStore.Key;
                moduleDataStore.Value.ModuleID = id;
                moduleDataStore.Value.SavedVersion = v1Version;
            }
            moduleData.Owner.UpdateCustomFile(moduleData.DataGuid, fileName, newFile, true);
        }

        /// <summary>
        /// Does nothing when a V2 database already exists for the id, so V1 data never overwrites
        /// it. Otherwise each saved entry whose Guid maps to IDefinitionModuleData with an
        /// IStoredDataNativeV1 definition object is deserialized, loaded with its stored version,
        /// stamped and collected, and the section is written through UpdateDatabase.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static void SaveV1DefinitionDataToDb(ModuleId id, [NotNull]Stream definitionStream)
        {
            if (DatabasesV2.DoesDatabaseExist(id))
                return;

            var savedData = LoadDefinitionData(definitionStream);
            var unknownId = new UnknownId(id.AllIdParts);
            using (var aNode = new TempNode())
            {
                var res = Module.Create(id, aNode);

                var tmpMod = res.ResponseData;
                aNode.SetModule(-1, tmpMod);
                var storageSection = new MelvizaModuleStoreSection();
                foreach (var newData in savedData)
                {
                    ModuleData tmpData;
                    IDefinitionModuleData newDefData;
                    if (!tmpMod.Data.TryGetValue_NoInitialize(newData.Key, out tmpData) ||
                        (newDefData = tmpData as IDefinitionModuleData).IsNull())
                        continue;

                    MelvizaModuleDataStore toStore;
                    IStoredDataNativeV1 nativeStore;
                    if ((toStore = newDefData.GetNewDefinitionObj()).IsNull() ||
                        (nativeStore = toStore as IStoredDataNativeV1).IsNull())
                        continue;

                    using (MemoryStream s = new MemoryStream(newData.Value.Data))
                    {
                        var data = DefaultFormatter.Deserialize(s);
                        nativeStore.LoadData(data, newData.Value.Version);
                    }
                    toStore.DataGuid = newData.Key;
                    toStore.ModuleID = unknownId;
                    toStore.SavedVersion = newData.Value.Version;
                    // Keys come from the dictionary loaded above, so Add cannot meet a duplicate
                    // Guid.
                    storageSection.ModuleData.Add(newData.Key, toStore);
                }
                tmpMod.UpdateDatabase(storageSection, true);
            }
        }

        /// <summary>
        /// Returns null when no V1 database file exists at the path built from the module's id
        /// parts; ConvertV1DbToV2Db treats null as nothing to convert.
        /// </summary>
        public static MelvizaModuleStoreSection LoadDefDataFromDb(Module module)
        {
            var packageOrder = module.ModuleID.AllIdParts;
            var modulePath = DatabasesV1.PathForDatabase(packageOrder, true);
            if (!File.Exists(modulePath))
                return null;

            using (var stream = DatabasesV1.GetDatabaseStream(packageOrder, FileAccess.Read))
                return LoadDefData(stream, module);
        }

        /// <summary>
        /// Driven by the module's definition data, not by the saved entries: saved entries without
        /// matching module data are ignored. Module data without a saved entry, with null bytes or
        /// without IStoredDataNativeV1 is left out. The header is fixed at version 1.0.
        /// </summary>
        public static MelvizaModuleStoreSection LoadDefData(Stream stream, Module module)
        {
            var unknownId = new UnknownId(module.ModuleID.AllIdParts);
            var savedData = LoadDefinitionData(stream);
            //Create moduleDataStore
            var header = new MelvizaModuleStore { ModuleID = unknownId, SavedVersion = new Version(1, 0) };
            var moduleDataStore = new MelvizaModuleStoreSection { Header = header };

            List<IDefinitionModuleData> definitionModuleDatas;
            module.Data_GetAllOfInterface_NoInitialize(out definitionModuleDatas);
            using (var s = new MemoryStream())
            {
                foreach (var moduleData in definitionModuleDatas)
                {
                    MelvizaModuleDataStore newData = moduleData.GetNewDefinitionObj();
                    var newDataN = newData as IStoredDataNativeV1;
                    DataToSave toLoad;
                    if (!newDataN.IsNull() &&
                        savedData.TryGetValue(moduleData.DataGuid, out toLoad) && 
                        !toLoad.Data.IsNull())
                    {
                        // The shared buffer is cleared, refilled with this entry's bytes and
                        // rewound, so Deserialize starts at the first byte.
                        s.SetLength(0);
                        s.Write(toLoad.Data, 0, toLoad.Data.Length);
                        s.Position = 0;
                        var toSave = DefaultFormatter.Deserialize(s);
                        newDataN.LoadData(toSave, toLoad.Version);

                        newData.DataGuid = moduleData.DataGuid;
                        newData.ModuleID = unknownId;
                        newData.SavedVersion = toLoad.Version;
                        moduleDataStore.ModuleData.Add(moduleData.DataGuid, newData);
                    }
                }
            }
            return moduleDataStore;
        }

        /// <summary>
        /// With no V1 data the using block ends without Save. Otherwise the V1 section is loaded
        /// into a ModuleStoreSectionV2 and the package is saved. The section's factory builds a
        /// fresh definition object per Guid and returns null for unknown Guids or data that is not
        /// IDefinitionModuleData.
        /// </summary>
        internal static void ConvertV1DbToV2Db([NotNull]Module module)
        {
            MelvizaModuleStoreSection data;
            using (var newStore = DatabasesV2.GetModuleDbPackage(module.ModuleID, false))
            {
                data = LoadDefDataFromDb(module);
                if(data.IsNull())
                    return;
                var packPath = string.Empty;

                var loadedData = new ModuleStoreSectionV2(packPath, newStore, 
                        delegate(Guid g)
                              {
                                  ModuleData temp;
                                  if (!module.Data.TryGetValue_NoInitialize(g, out temp))
                                      return null;

                                  var oTemp = temp as IDefinitionModuleData;
                                  return oTemp.IsNull() ? null : oTemp.GetNewDefinitionObj();
                              }
                    );

                loadedData.LoadData(data, module, true);

                newStore.Save();
            }
            // Reached only after the V2 package was saved and disposed; if Save throws, the V1
            // file stays.
            try
            {
                
                var order = module.ModuleID.AllIdParts;
                var path = DatabasesV1.PathForDatabase(order, true);
                File.Delete(path);
            }
            catch (Exception)
            {
                //eat this... it isn't that important if the old V1 database is deleted or is a left over
            }
        }

        /// <summary>
        /// Unlike SaveDefinitionData, a serialization exception is not caught; it leaves the method
        /// before anything is written to saveStream, which is flushed only on success.
        /// </summary>
        public static void SaveDataAsV1([NotNull]MelvizaModuleStoreSection store, Stream saveStream)
        {
            var newData = new VersionedSavingData<Guid>();
            using (var s = new MemoryStream())
            {
                foreach (var moduleStore in store.ModuleData.Values)
                {
                    IStoredDataNativeV1 isNativeModuleStore = moduleStore as IStoredDataNativeV1;
                    if (isNativeModuleStore.IsNull())
                        continue;

                    object data;
                    Version version;
                    isNativeModuleStore.SaveData(out data, out version);
                    s.Position = 0;
                    s.SetLength(0);
                    DefaultFormatter.Serialize(s, data);

                    newData.SetData(moduleStore.DataGuid, version, s.ToArray());
                }
            }

            saveStream.Write(BitConverter.GetBytes(1), 0, 4);
            newData.Save(saveStream);
            saveStream.Flush();
        }

        /// <summary>
        /// Returns an empty section with no Header when the module data for id cannot be obtained.
        /// Otherwise each IConfigModuleData whose new config object is IStoredDataNativeV1 and has
        /// a saved non-null entry is deserialized, loaded with the stored version and added.
        /// </summary>
        public static MelvizaModuleStoreSection LoadConfigDataFromV1(ModuleId id, Stream configData)
        {
            var moduleStoreSection = new MelvizaModuleStoreSection();

            var reader = new BinaryReader(configData);
            var ver = reader.ReadInt32();
            var data = VersionedSavingData<Guid>.Load(configData);
            var response = ModuleDataFileData.GetModuleData(id);
            if (!response.ResultInfo.IsSuccess)
                return moduleStoreSection;

            var truId = new UnknownId(id.AllIdParts);
            var header = new MelvizaModuleStore();
            header.ModuleID = truId;
            header.SavedVersion = new Version(1, 0);
            moduleStoreSection.Header = header;
            using (var s = new MemoryStream())
            {
                foreach (var moduleData in response.ResponseData)
                {
                    var configModuleData = moduleData as IConfigModuleData;
                    if (configModuleData.IsNull())
                        continue;

                    var toSave = configModuleData.GetNewConfigObj() as IStoredDataNativeV1;
                    DataToSave temp;
                    if (toSave.IsNull() ||
                        !data.TryGetValue(moduleData.DataGuid, out temp) ||
                        temp.Data.IsNull())
                        continue;

                    s.SetLength(0);
                    s.Write(temp.Data, 0, temp.Data.Length);
                    s.Position = 0;
                    var dataObj = DefaultFormatter.Deserialize(s);
                    toSave.LoadData(dataObj, temp.Version);

                    // The cast holds because the object came from GetNewConfigObj, which returns
                    // MelvizaModuleDataStore.
                    var castToStore = (MelvizaModuleDataStore)toSave;
                    castToStore.DataGuid = moduleData.DataGuid;
                    castToStore.ModuleID = truId;
                    castToStore.SavedVersion = temp.Version;
                    moduleStoreSection.ModuleData.Add(moduleData.DataGuid, castToStore);
                }
            }
            return moduleStoreSection;
        }
    }
}
