/*
 * Holds the action buttons and main page read from the children of one GUI Information node. Each
 * is kept as its resolved stored type together with its XML node. TryParse walks the children in
 * document order and passes ActionButton and MainPage elements to the two private parsers; it
 * skips other element names.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using BRIROTO.BasicObjects;

namespace BRIROTO.DataModel.ConfigXml
{
	internal class GuiIuxInfo
	{
        private const string XmlActionButton = "ActionButton";
        private const string XmlMainPage = "MainPage";
        
        /// <summary>
        /// Keyed by the GUID attribute; a repeated GUID within the same node replaces the earlier
        /// entry.
        /// </summary>
        public Dictionary<Guid, CacheableObjectData> ActionButtons = new Dictionary<Guid, CacheableObjectData>();
        /// <summary>
        /// Stays null until a MainPage element parses. If there are several, the last one that
        /// parses wins.
        /// </summary>
        public CacheableObjectData MainPage;

        public static ResponseMessage<GuiIuxInfo> TryParse(XmlNode xmlNode)
        {
            GuiIuxInfo parsedModuleData = new GuiIuxInfo();

            ResultInfo ri = ResultInfo.GetSuccessResult();
            foreach (XmlNode childNode in xmlNode)
            {
                switch (childNode.Name)
                {
                    case XmlActionButton:
                        ri = parsedModuleData.TryParseActionButton(childNode);
                        // A bad action button is logged and dropped, and ri is reset to success so
                        // parsing goes on. A bad MainPage, by contrast, stops the parse with its
                        // error.
                        if( !ri.IsSuccess ){
                            ObjectCatalog.logger.Error("Unable to create action button: "+ri.ErrorMessage.WholeMessage);
                            ri = ResultInfo.GetSuccessResult();
                        }
                        break;
                    case XmlMainPage:
                        ri = parsedModuleData.TryParseMainPage(childNode);
                        break;
                }
                if (!ri.IsSuccess)
                {
                    return new ResponseMessage<GuiIuxInfo>(ri);
                }
            }
            return new ResponseMessage<GuiIuxInfo>(parsedModuleData,DateTime.UtcNow);
        }

        private ResultInfo TryParseMainPage(XmlNode xmlNode)
        {
            ResponseMessage<Type> rmGetAssemblyInfo = new TypeInfo(xmlNode).GetStoredType();
            if (!rmGetAssemblyInfo.ResultInfo.IsSuccess)
            {
                return rmGetAssemblyInfo.ResultInfo;
            }

            MainPage = new CacheableObjectData(rmGetAssemblyInfo.ResponseData, xmlNode);
            return ResultInfo.GetSuccessResult();
        }

        private ResultInfo TryParseActionButton(XmlNode xmlNode)
        {
            Guid idActionButton;
            // The GUID attribute is required; without it the button is rejected before its stored
            // type is looked up.
            if (!ObjectCatalog.GetGuidAttribute(xmlNode, "GUID", out idActionButton))
            {
                if (ObjectCatalog.logger.IsErrorEnabled)
                {
                    ObjectCatalog.logger.Error("Unable to get GUID for ActionButton.");
                }
                return new ExceptionResult(new Exception("Unable to get ID for ModuleData."));
            }

            ResponseMessage<Type> rmGetAssemblyInfo = new TypeInfo(xmlNode).GetStoredType();
            if (!rmGetAssemblyInfo.ResultInfo.IsSuccess)
            {
                return rmGetAssemblyInfo.ResultInfo;
            }
            ActionButtons[idActionButton] = new CacheableObjectData(rmGetAssemblyInfo.ResponseData, xmlNode);
            return ResultInfo.GetSuccessResult();
        }
	} // End class GuiIuxInfo 
}
