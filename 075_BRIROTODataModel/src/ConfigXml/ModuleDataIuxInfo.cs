/*
 * Reads one module configuration XML element into two lookups of versioned cached object data. The
 * first lookup holds module data keyed by object ID, and the second holds translators keyed by an
 * (object ID, connection ID) pair. TryParse sends each Data child to TryParseModuleData and each
 * Translator child to TryParseTranslator. Both of these read their ID attributes and then share
 * ParseRevisions, which builds a version-sorted list from the element's Revision children. The
 * first failing child stops the whole parse, and the partly filled instance is discarded.
 */
using System;
using System.CodeDom;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Xml;
using log4net;
using BRIROTO.BasicObjects;
using BRIROTO.GUI.Utilities;
using ElnoVan;

namespace BRIROTO.DataModel.ConfigXml
{
    internal class ModuleDataIuxInfo
    {
        /// <summary>
        /// XmlTag Translator
        /// </summary>
        private const string m_strXmlTag_Translator = "Translator";

        /// <summary>
        /// XmlTag Version
        /// </summary>
        internal const string m_strXmlTag_Ver = "Ver";

        /// <summary>
        /// XmlTag Revision
        /// </summary>
        private const string m_strXmlTag_Revision = "Revision";

        /// <summary>
        /// XmlTag True
        /// </summary>
        private const string m_strXmlTag_True = "True";

        /// <summary>
        /// XmlTag Data
        /// </summary>
        internal const string m_strXmlTag_Data = "Data";

        /// <summary>
        /// Try getting the config info from XML
        /// </summary>
        /// <param name="xmlNode"></param>
        /// <returns></returns>
        public static ResponseMessage<ModuleDataIuxInfo> TryParse(XmlNode xmlNode)
        {
            // The instance is filled in place by the per-child methods, so both dictionaries grow
            // as the children are walked in document order.
            ModuleDataIuxInfo parseData = new ModuleDataIuxInfo();

            //iterate thru each module_data_info node
            ResultInfo resultInfo = ResultInfo.GetSuccessResult();
            // Enumerating an XmlNode visits only its direct children, so nested elements are
            // reached only through the per-child parsers.
            foreach (XmlNode childNode in xmlNode)
            {
                // Children with any other name, such as comments or unknown tags, fall through and
                // leave resultInfo at its last value, which is still success here.
                switch (childNode.Name)
                {
                    case m_strXmlTag_Data:
                        resultInfo = parseData.TryParseModuleData(childNode);
                        break;
                    case m_strXmlTag_Translator:
                        resultInfo = parseData.TryParseTranslator(childNode);
                        break;
                }
                // The first error ends the parse, so nothing parsed before it is returned.
                if (resultInfo.IsSuccess == false)
                    return new ResponseMessage<ModuleDataIuxInfo>(resultInfo);
            }
            return new ResponseMessage<ModuleDataIuxInfo>(parseData, DateTime.UtcNow);
        }

        /// <summary>
        /// the ModuleData
        /// </summary>
        public Dictionary<Guid, SortedList<Version, CacheableObjectData>> ModuleData = new Dictionary<Guid, SortedList<Version, CacheableObjectData>>();

        /// <summary>
        /// Try parsing the module_data info
        /// </summary>
        /// <returns></returns>
        private ResultInfo TryParseModuleData(XmlNode xmlNode)
        {
            //get module info
            Guid objectGuid;
            // The out GUID is only meaningful when the response succeeds.
            ResponseMessage<SortedList<Version, CacheableObjectData>> response = ParseModuleData(xmlNode, out objectGuid);
            if (response.ResultInfo.IsSuccess == false)
                return response.ResultInfo;

            //save the info
            if (response.ResponseData != null)
            {
                // Each object ID may appear in at most one Data element, and revisions are not
                // merged across elements.
                if (ModuleData.ContainsKey(objectGuid))
                {
                    if (ObjectCatalog.logger.IsErrorEnabled)
                        ObjectCatalog.logger.Error("ModuleData's object appears more than once in XML file");
                    return new ExceptionResult(new Exception("ModuleData's object appears more than once in XML file"));
                }
                ModuleData.Add(objectGuid, response.ResponseData);
            }

            return ResultInfo.GetSuccessResult();
        }

        /// <summary>
        /// Parse the revisions list from the XmlNode
        /// </summary>
        /// <param name="xmlNode"></param>
        /// <returns></returns>
        private static ResponseMessage<SortedList<Version, CacheableObjectData>> ParseRevisions(XmlNode xmlNode)
        {
            //create a sorted list of the different revisions
            Version ver = new Version();
            // SortedList keeps revisions in ascending Version order regardless of their order in
            // the file.
            SortedList<Version, CacheableObjectData> parseData = new SortedList<Version, CacheableObjectData>();

            //iterate thru all revisions
            foreach (XmlNode node in xmlNode)
            {
                // Non-Revision children, including whitespace or comment nodes, are ignored.
                if (node.Name != m_strXmlTag_Revision)
                    continue;

                //get and check version
                XmlAttribute xmlAttrib = node.Attributes[m_strXmlTag_Ver];
                if (xmlAttrib == null)
                {
                    if (ObjectCatalog.logger.IsErrorEnabled)
                        ObjectCatalog.logger.Error("Revision of object has no version");
                    return new ResponseMessage<SortedList<Version, CacheableObjectData>>(new ExceptionResult(new Exception("Revision of object has no version")));
                }
                // Both a missing and an unparsable Ver attribute fail the entire module element,
                // not just this revision.
                if (!Math2.TryParseVersion(xmlAttrib.Value, out ver))
                {
                    if (ObjectCatalog.logger.IsErrorEnabled)
                        ObjectCatalog.logger.Error("Version of Revision is invalid");
                    return new ResponseMessage<SortedList<Version, CacheableObjectData>>(new ExceptionResult(new Exception("Version of Revision is invalid")));
                }

                //get the object type for that revision
                ResponseMessage<Type> typeResult = new TypeInfo(node).GetStoredType();
                // The stored type is resolved from the Revision element itself, so each revision
                // can name a different type.
                if (typeResult.ResultInfo.IsSuccess == false)
                    return new ResponseMessage<SortedList<Version, CacheableObjectData>>(typeResult);

                //save the parsed data
                CacheableObjectData cacheableObjectData = new CacheableObjectData(typeResult.ResponseData, node);
                // The indexer overwrites, so two revisions whose versions parse equal keep only
                // the later one, with no error.
                parseData[ver] = cacheableObjectData;
            }
            // An element with no usable revisions gives success with null data rather than an
            // empty list, and callers test for null to skip storing it.
            if (parseData.Count == 0)
                return new ResponseMessage<SortedList<Version, CacheableObjectData>>(null, DateTime.MinValue);
            return new ResponseMessage<SortedList<Version, CacheableObjectData>>(parseData, DateTime.MinValue);
        }

        /// <summary>
        /// Parse module_data
        /// </summary>
        /// <returns></returns>
        private static ResponseMessage<SortedList<Version, CacheableObjectData>>
            ParseModuleData(XmlNode xmlNode, out Guid objectID)
        {
            // The ID attribute is mandatory, and without it no revisions are read.
            objectID = Guid.Empty;

            //If no ID specified, throw exception
            if (!ObjectCatalog.GetGuidAttribute(xmlNode, "ID", out objectID))
            {
                if (ObjectCatalog.logger.IsErrorEnabled)
                    ObjectCatalog.logger.Error("Unable to get ID for ModuleData.");
                return new ResponseMessage<SortedList<Version, CacheableObjectData>>(new ExceptionResult(new Exception("Unable to get ID for ModuleData.")));
            }

            // The ID is only read from this element's attribute, and the revisions come from the
            // same element's children.
            return ParseRevisions(xmlNode);
        }


        /// <summary>
        /// the ObjectTranslators
        /// </summary>
        public Dictionary<ValuePair<Guid, Guid>, SortedList<Version, CacheableObjectData>> ObjectTranslators = new Dictionary<ValuePair<Guid, Guid>, SortedList<Version, CacheableObjectData>>();

        /// <summary>
        /// Try parsing the Translator info
        /// </summary>
        /// <returns></returns>
        private ResultInfo TryParseTranslator(XmlNode xmlNode)
        {
            //get connection and object id's
            Guid objectGuid, connectionGuid;
            // Both IDs come back through out parameters and form the translator key below.
            ResponseMessage<SortedList<Version, CacheableObjectData>> response = ParseTranslator(xmlNode, out objectGuid, out connectionGuid);
            if (response.ResultInfo.IsSuccess == false)
                return response.ResultInfo;

            //save the info
            if (response.ResponseData != null)
            {
                //get the translator id
                ValuePair<Guid, Guid> translatorId = new ValuePair<Guid, Guid>(objectGuid, connectionGuid);

                //see if the translator already exists
                if (ObjectTranslators.ContainsKey(translatorId))
                {
                    if (ObjectCatalog.logger.IsErrorEnabled)
                        ObjectCatalog.logger.Error("Translator's object appears more than once in XML file");
                    return new ExceptionResult(new Exception("Translator's object appears more than once in XML file"));
                }
                ObjectTranslators.Add(translatorId, response.ResponseData);
            }

            return ResultInfo.GetSuccessResult();
        }

        /// <summary>
        /// Parse Translator
        /// </summary>
        /// <returns></returns>
        private static ResponseMessage<SortedList<Version, CacheableObjectData>>
            ParseTranslator(XmlNode xmlNode, out Guid objectID, out Guid connectionID)
        {
            objectID = Guid.Empty;
            connectionID = Guid.Empty;

            //If no ID specified, throw exception
            if (!ObjectCatalog.GetGuidAttribute(xmlNode, "Connection", out connectionID) ||
                !ObjectCatalog.GetGuidAttribute(xmlNode, m_strXmlTag_Data, out objectID))
            {
                if (ObjectCatalog.logger.IsErrorEnabled)
                    ObjectCatalog.logger.Error("Unable to get IDs for translator.");
                return new ResponseMessage<SortedList<Version, CacheableObjectData>>(new ExceptionResult(new Exception("Unable to get IDs for translator.")));
            }

            // Translators share the revision format with module data, so the same Ver rules,
            // overwrite on equal versions and null-on-empty result apply.
            return ParseRevisions(xmlNode);
        }
    }
}
