/*
 * Loads the G_ XML file of one configuration directory level into a GuiFileData, and answers GUI
 * queries for a ModuleId. GetGuiFileData reads and checks the file through
 * ConfigFileData.GetConfigFileData. It then hands the Information node to the inherited TryParse,
 * with GuiIuxInfo.TryParse as the parser for each node. A failure is not thrown; it is stored in
 * the ParseResult of an otherwise empty object. GetActionButtons and GetMainPage take the
 * GuiIuxInfo list from the inherited GetAllTypeInfo and turn the stored type data into live
 * objects through TypeInfo.GetObject.
 */
using System;
using System.Collections.Generic;
using BRIROTO.BasicObjects;
using System.Xml;
using ElnoVan;

namespace BRIROTO.DataModel.ConfigXml
{
	internal class GuiFileData:FullLevelInfo<GuiIuxInfo>
    {
        /// <summary>
        /// The Prefix for the File Name that identifies a GUI XML File
        /// </summary>
        internal const string m_strGuiPrefix = "G_";

        /// <summary>
        /// Points the inherited GetInfoFromFull selector at the GuiData member of a
        /// ConfigDbLevelInfo. The static constructor runs before any static method of GuiFileData
        /// is first called, so the selector is set before those methods run.
        /// </summary>
        static GuiFileData()
        {
            GetInfoFromFull = (ConfigDbLevelInfo info) =>
            {
                return info.GuiData;
            };
        }
        public GuiFileData( ConfigDbLevelInfo allData )
            : base( allData )
        {
        }

        public static GuiFileData GetGuiFileData(ConfigDbLevelInfo allData)
        {
            ResponseMessage<ConfigFileData> rm = ConfigFileData.GetConfigFileData(allData.DirectoryPath.GetXmlPath(m_strGuiPrefix));

            // A read, XML or ParserRev failure comes back as a non-null GuiFileData whose
            // ParseResult holds the error, so callers can tell a broken file from a missing one.
            if (!rm.ResultInfo.IsSuccess)
            {
                GuiFileData rdg = new GuiFileData(allData);
                rdg.ParseResult = rm.ResultInfo;
                return rdg;
            }
            else if (rm.ResponseData.IsNull())
            {
                // GetConfigFileData gives null data when the path doesn't exist, so a level
                // without a G_ file yields null here.
                return null;
            }
            else
            {
                ResponseMessage<GuiFileData> rmParse = TryParse(rm.ResponseData,allData);
                if (!rmParse.ResultInfo.IsSuccess)
                {
                    GuiFileData rdg = new GuiFileData(allData);
                    rdg.ParseResult = rmParse.ResultInfo;
                    return rdg;
                }
                return rmParse.ResponseData;
            }
        }

        /// <summary>
        /// Returns null data for null input. Otherwise it parses the Information node with
        /// GuiIuxInfo.TryParse and wraps the filled object, or passes on the error.
        /// </summary>
        private static ResponseMessage<GuiFileData> TryParse(ConfigFileData fileData, ConfigDbLevelInfo allData)
        {
            if (fileData.IsNull())
            {
                return new ResponseMessage<GuiFileData>(null,DateTime.UtcNow);
            }
            else
            {
                GuiFileData gd = new GuiFileData(allData);
                ResultInfo ri = gd.TryParse(fileData.XmlNode, GuiIuxInfo.TryParse);

                if (!ri.IsSuccess)
                {
                    return new ResponseMessage<GuiFileData>(ri);
                }
                else
                {
                    return new ResponseMessage<GuiFileData>(gd,DateTime.UtcNow);
                }
            }
        }

        internal static ResponseMessage<List<object>> GetActionButtons(ModuleId id)
        { // Iterate through the files and build a list of action buttons;
            ResponseMessage<List<GuiIuxInfo>> rmGuiXmlFileData = GetAllTypeInfo(id);

            if (!rmGuiXmlFileData.ResultInfo.IsSuccess)
            {
                return new ResponseMessage<List<object>>(rmGuiXmlFileData.ResultInfo);
            }
            else
            {
                // Keyed by GUID, so when two entries in the list define the same button, the later
                // one replaces the earlier. Button objects are built only after this merge.
                Dictionary<Guid, CacheableObjectData> dictParsedList = new Dictionary<Guid, CacheableObjectData>();
                foreach ( GuiIuxInfo gf in rmGuiXmlFileData.ResponseData )
                {
                    foreach (KeyValuePair<Guid, CacheableObjectData> kvp in gf.ActionButtons)
                    {
                        dictParsedList[kvp.Key] = kvp.Value;
                    }
                }

                List<object> listActionButtons = new List<object>();
                foreach (KeyValuePair<Guid, CacheableObjectData> kvpActionButton in dictParsedList)
                {
                    // If any button's object can't be built, the whole call fails and no partial
                    // list is returned.
                    ResponseMessage<object> rmActionButton = new TypeInfo(kvpActionButton.Value.CacheableObject).GetObject();
                    if (!rmActionButton.ResultInfo.IsSuccess)
                    {
                        return new ResponseMessage<List<object>>(rmActionButton.ResultInfo);
                    }
                    else
                    {
                        listActionButtons.Add(rmActionButton.ResponseData);
                    }
                }
                return new ResponseMessage<List<object>>(listActionButtons, DateTime.UtcNow);
            }
        }

        /// <summary>
        /// Returns the main page from the last GuiIuxInfo in the list that has one. If none has
        /// one, the result carries null data rather than an error.
        /// </summary>
        internal static ResponseMessage<object> GetMainPage(ModuleId id)
        {
            // find main page information
            ResponseMessage<List<GuiIuxInfo>> rmGuiXmlFileData = GetAllTypeInfo(id);

            if (!rmGuiXmlFileData.ResultInfo.IsSuccess)
            {
                return new ResponseMessage<object>(rmGuiXmlFileData.ResultInfo);
            }

            CacheableObjectData mainPageData = null;
            foreach (GuiIuxInfo gf in rmGuiXmlFileData.ResponseData)
            {
                if (gf.MainPage.IsNotNull())
                {
                    mainPageData = gf.MainPage;
                }
            }
            if (mainPageData.IsNull())
            {
                return new ResponseMessage<object>( (object)null, DateTime.UtcNow);
            }

            return new TypeInfo(mainPageData.CacheableObject).GetObject();
        }
    } // End Class GuiFileData 
}
