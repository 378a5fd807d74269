/*
 * Loads the D_ XML file of one configuration directory level, and answers module data and
 * translator queries for a ModuleId. Loading follows the GUI file: GetConfigFileData, then the
 * inherited TryParse fed by ModuleDataIuxInfo.TryParse, with any failure kept in ParseResult. The
 * query methods take the ModuleDataIuxInfo list from the inherited GetAllTypeInfo. For each GUID
 * they use GetBestVersion to pick the newest entry whose version is not above the ModuleId's
 * version. Later entries in the list override earlier ones before objects are built through
 * TypeInfo.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BRIROTO.BasicObjects;
using System.Xml;
using ElnoVan;

namespace BRIROTO.DataModel.ConfigXml
{
	internal class ModuleDataFileData:FullLevelInfo<ModuleDataIuxInfo>
    {
        #region members
        /// <summary>
        /// The Prefix for the File Name that identifies a Module Data XML File
        /// </summary>
        internal const string m_strModuleDataPrefix = "D_";
        #endregion //members

        /// <summary>
        /// Sets the inherited GetInfoFromFull selector to read ModuleDataData from a
        /// ConfigDbLevelInfo, before any static method of this class runs.
        /// </summary>
        static ModuleDataFileData()
        {
            GetInfoFromFull = (ConfigDbLevelInfo info) =>
            {
                return info.ModuleDataData;
            };
        }
        public ModuleDataFileData( ConfigDbLevelInfo allData )
            : base( allData )
        {
        }

        /// <summary>
        /// Collects every module data GUID from all entries with no version check, so a GUID whose
        /// versions are all newer than the ModuleId's is still included. The HashSet drops
        /// duplicates across levels.
        /// </summary>
        public static ResponseMessage<HashSet<Guid>> GetModuleDataGuid_NoVer(ModuleId id)
        {
            HashSet<Guid> rtnval = new HashSet<Guid>( );
            ResponseMessage<List<ModuleDataIuxInfo>> rm = GetAllTypeInfo(id);
            if (!rm.ResultInfo.IsSuccess)
            {
                return new ResponseMessage<HashSet<Guid>>(rm.ResultInfo);
            }
            foreach( ModuleDataIuxInfo moduleData in rm.ResponseData )
            {
                rtnval.UnionWith( moduleData.ModuleData.Keys );
            }
            return new ResponseMessage<HashSet<Guid>>(rtnval,DateTime.UtcNow);
        }
        //Returns a HashSet containing all ModuleData that is listed in all of the XML files between the ModuleId and the root
        public static ResponseMessage<HashSet<ModuleData>> GetModuleData(ModuleId id)
        {
            HashSet<ModuleData> setModuleData = new HashSet<ModuleData>( RefEqualityComparer<ModuleData>.Instance );

            ResponseMessage<List<ModuleDataIuxInfo>> rmXmlFileData = GetAllTypeInfo(id);
            if (!rmXmlFileData.ResultInfo.IsSuccess)
            {
                return new ResponseMessage<HashSet<ModuleData>>(rmXmlFileData.ResultInfo);
            }

            // Keyed by GUID, so a pick from an entry later in the list overrides one from an
            // earlier entry.
            Dictionary<Guid, CacheableObjectData> dictParsedList = new Dictionary<Guid, CacheableObjectData>();
            foreach (ModuleDataIuxInfo mdf in rmXmlFileData.ResponseData)
            {
                foreach (KeyValuePair<Guid, SortedList<Version, CacheableObjectData>> kvpModuleData in mdf.ModuleData)
                {
                    CacheableObjectData cod;
                    // GetBestVersion may find no entry at or below the requested version. In that
                    // case this GUID is skipped for this entry, and any earlier pick stays.
                    if (GetBestVersion(id.Version, kvpModuleData.Value, out cod))
                    {
                        dictParsedList[kvpModuleData.Key] = cod;
                    }
                }
            }

            // add the required modules to the list of modules to get
            foreach (ValuePair<Guid, CacheableObjectData> vp in CommonDataFileData.m_RequiredModuleData)
            {
                // Entries from CommonDataFileData.m_RequiredModuleData are applied last, so they
                // replace any pick from the files with the same GUID.
                dictParsedList[vp.Value1] = vp.Value2;
            }

            foreach (KeyValuePair<Guid, CacheableObjectData> kvpModuleData in dictParsedList)
            {
                // Each chosen entry is instantiated. The first build failure, an object that is
                // not ModuleData, or a DataGuid that differs from its key aborts the whole call.
                ResponseMessage<object> rmParsedModule = new TypeInfo(kvpModuleData.Value.CacheableObject).GetObject();
                if (!rmParsedModule.ResultInfo.IsSuccess)
                {
                    return new ResponseMessage<HashSet<ModuleData>>(rmParsedModule.ResultInfo);
                }
                ModuleData md = rmParsedModule.ResponseData as ModuleData;
                if (md.IsNull())
                {
                    if (ObjectCatalog.logger.IsWarnEnabled)
                    {
                        ObjectCatalog.logger.Warn("No ModuleData for object specified in the XML file");
                    }
                    return new ResponseMessage<HashSet<ModuleData>>(new ExceptionResult( new Exception( "No ModuleData for object specified in the XML file" ) ));
                }
                if (md.DataGuid != kvpModuleData.Key)
                {
                    if (ObjectCatalog.logger.IsWarnEnabled)
                    {
                        ObjectCatalog.logger.Warn("ModuleData's GUID doesn't match the GUID in the XML file");
                    }
                    return new ResponseMessage<HashSet<ModuleData>>(new ExceptionResult(new Exception( "ModuleData's GUID doesn't match the GUID in the XML file" )));
                }

                // note the XMLData
                md.XmlData = kvpModuleData.Value.XmlData;

                setModuleData.Add(md);
            }
            // An empty result, such as no files and no required data, is reported as an error
            // rather than as an empty set.
            if (setModuleData.Count == 0)
            {
                return new ResponseMessage<HashSet<ModuleData>>(new ExceptionResult(new Exception( "No Data defined for the provided ID" )));
            }

            return new ResponseMessage<HashSet<ModuleData>>(setModuleData, DateTime.MinValue);
        }

        /// <summary>
        /// Same contract as the GUI loader: null when the D_ file doesn't exist; otherwise an
        /// object whose ParseResult is either success or the first load or parse error.
        /// </summary>
        public static ModuleDataFileData GetModuleDataFileData(ConfigDbLevelInfo allData)
        {
            ResponseMessage<ConfigFileData> rm = ConfigFileData.GetConfigFileData(allData.DirectoryPath.GetXmlPath(m_strModuleDataPrefix));

            if (!rm.ResultInfo.IsSuccess)
            {
                ModuleDataFileData rdg = new ModuleDataFileData(allData);
                rdg.ParseResult = rm.ResultInfo;
                return rdg;
            }
            else if (rm.ResponseData.IsNull())
            {
                return null;
            }
            else
            {
                ResponseMessage<ModuleDataFileData> rmParse = TryParse(rm.ResponseData,allData);

                if (!rmParse.ResultInfo.IsSuccess)
                {
                    ModuleDataFileData rdg = new ModuleDataFileData(allData);
                    rdg.ParseResult = rmParse.ResultInfo;
                    return rdg;
                }
                return rmParse.ResponseData;
            }
        }

        private static ResponseMessage<ModuleDataFileData> TryParse(ConfigFileData fileData, ConfigDbLevelInfo allData)
        {
            if (fileData.IsNull())
            {
                return new ResponseMessage<ModuleDataFileData>(null,DateTime.UtcNow);
            }
            else
            {
                ModuleDataFileData mdd = new ModuleDataFileData( allData );
                ResultInfo ri = mdd.TryParse(fileData.XmlNode, ModuleDataIuxInfo.TryParse);

                if (!ri.IsSuccess)
                {
                    return new ResponseMessage<ModuleDataFileData>(ri);
                }
                else
                {
                    return new ResponseMessage<ModuleDataFileData>(mdd, DateTime.UtcNow);
                }
            }
        }

        #region RetrieveModuleDataFunctionality
        //Gets all of the Module_Data tags in directories from the ID's root level to the ID's current level
        private static ResponseMessage<List<ModuleDataFileData>> GetXmlFileModuleData(ModuleId id)
        {
            // Fails at once, before any level is visited, if the common data file didn't parse.
            if( !CommonDataFileData.ParseResult.IsSuccess )
            {
                return new ResponseMessage<List<ModuleDataFileData>>( CommonDataFileData.ParseResult );
            }
            List<ModuleDataFileData> rtnVal = new List<ModuleDataFileData>();

            List<ModuleCatalogIdPart> allIdParts = id.AllIdParts;

            ConfigDbLevelInfo root = ConfigDbLevelInfo.Root;
            // Walks down from ConfigDbLevelInfo.Root, one child per id part, while holding the
            // lock on Root. The variable root is reused as the cursor, so it always points at the
            // deepest level reached.
            lock (ConfigDbLevelInfo.Root)
            {
                foreach (ModuleCatalogIdPart idPart in allIdParts)
                {
                    // get the next directory information
                    if (!root.Children.TryGetValue(idPart, out root))
                    {
                        // A missing directory ends the walk early with success and the files
                        // gathered above it. For example, with parts A, B, C and no directory for
                        // C, only the D_ data of A and B is returned.
                        return new ResponseMessage<List<ModuleDataFileData>>(rtnVal, DateTime.MinValue);
                    }

                    // if the directory has a ModuleDataData, add it to list
                    if (root.ModuleDataData != null)
                    {
                        if (!root.ModuleDataData.ParseResult.IsSuccess)
                        {
                            // A level whose D_ file failed to load or parse fails the whole walk
                            // with that level's error. Levels without a D_ file are skipped.
                            return new ResponseMessage<List<ModuleDataFileData>>(root.ModuleDataData.ParseResult);
                        }
                        else
                        {
                            rtnVal.Add(root.ModuleDataData);
                        }
                    }
                }
            }
            return new ResponseMessage<List<ModuleDataFileData>>(rtnVal, DateTime.MinValue);
        }//End GetXmlFileModuleData

        /// <summary>
        /// ObjectTranslators is keyed by a pair whose Value2 must equal connectionID. The result is
        /// keyed by the pair's Value1, with the best version chosen per entry.
        /// </summary>
        public static ResponseMessage<Dictionary<Guid,CacheableObjectData>> GetAllTranslators(  ModuleId moduleID
                                                                                                , Guid connectionID
                                                                                                )
        {
            ResponseMessage<List<ModuleDataIuxInfo>> rm = GetAllTypeInfo(moduleID);

            if (!rm.ResultInfo.IsSuccess)
            {
                return new ResponseMessage<Dictionary<Guid, CacheableObjectData>>(rm.ResultInfo);
            }

            Dictionary<Guid, CacheableObjectData> dictInputTranslators = new Dictionary<Guid, CacheableObjectData>();
            foreach (ModuleDataIuxInfo mdf in rm.ResponseData)
            {
                foreach (ValuePair<Guid, Guid> vp in mdf.ObjectTranslators.Keys)
                {
                    CacheableObjectData cod;
                    if (vp.Value2 == connectionID
                        && GetBestVersion(moduleID.Version, mdf.ObjectTranslators[vp], out cod))
                    {
                        // A null best-version entry removes any translator an earlier entry set
                        // for the same key, so a later entry can cancel a translator rather than
                        // replace it.
                        if (cod.IsNull())
                        {
                            dictInputTranslators.Remove(vp.Value1);
                        }
                        else
                        {
                            dictInputTranslators[vp.Value1] = cod;
                        }
                    }
                }
            }

            return new ResponseMessage<Dictionary<Guid, CacheableObjectData>>(dictInputTranslators, DateTime.MinValue);
        }//end GetAllTranslators

        /// <summary>
        /// Finds the entry with the greatest version not above the requested one, treating a
        /// negative search result as the complement of the insertion index. For keys 1.0, 2.0, 3.0:
        /// 2.0 gives index 1. 2.5 gives ~2, so pos becomes 2, steps back to 1 and picks 2.0. 0.5
        /// gives ~0, steps back to -1 and returns false with default data.
        /// </summary>
        private static bool GetBestVersion<TData>(Version version, SortedList<Version, TData> inputdata, out TData objectData)
        {
            // find a translator based on the versions
            int pos = inputdata.Keys.BinarySearch(version);
            // if not found, get array-offset to position of preceeding translator
            if (pos < 0)
            {
                // make absolute
                pos = ~pos;
                // back up a translator
                pos--;
                // get out of jail free card
                if (pos < 0)
                {
                    objectData = default(TData);
                    return false;
                }
            }
            objectData = inputdata.Values[pos];
            return true;
        }//end GetBestVersion
        #endregion //RetrieveModuleDataFunctionality
    }//End Class ModuleDataFileData
}
