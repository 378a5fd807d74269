/*
 * Decides whether a page manager's module instance GUID appears in an embedded package list and
 * accepts each GUID only once. On first use the list is read from an XML resource: the guid
 * attribute of every MSPGuid child of the root is converted to a Guid. Validate needs a page
 * manager with a non-empty instance id that is in the list and not yet registered. Registration
 * goes into a static list, so once a GUID is accepted, every later validation of it by any
 * instance fails.
 */
using SELDALOR.Logger;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
namespace SELDALOR.IOFramework
{
    using SELDALOR.IOFramework.Properties;

    /// <summary>
    /// Validate the Guid as per the package's internal GUID list.
    /// </summary>
    internal class ModulePackageValidator
        : IMSPValidator
    {
        private const string MSPGuidNode = "MSPGuid";

        private const string GuidAttribute = "guid";

        private static CCWLogger logger = null;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private static CCWLogger Logger
        {
            get
            {
                if (logger == null)
                {
                    // The logger is created on first use.
                    logger = CCWLogger.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
                }
                return logger;
            }
        }
        private List<Guid> validMSPGuidList = null;
        private List<Guid> ValidMSPGuidList
        {
            get
            {
                if (validMSPGuidList == null)
                {
                    // Parsed once per instance, on the first Validate call.
                    validMSPGuidList = LoadModulePackageGuids();
                }
                return validMSPGuidList;
            }
        }
        private List<Guid> LoadModulePackageGuids()
        {
            List<Guid> guids = new List<Guid>();

            List<string> guidsInStr = LoadGuidStrings();

            if (guidsInStr != null && guidsInStr.Count > 0)
            {
                Guid guid;
                foreach (var guidStr in guidsInStr)
                {
                    // The Guid constructor throws FormatException on a malformed string, which
                    // stops the whole load.
                    guid = new Guid(guidStr);
                    guids.Add(guid);
                }
            }
            return guids;
        }

        /// <summary>
        /// load guids from xml, build a guid string list and return it
        /// </summary>
        /// <returns></returns>
        private List<string> LoadGuidStrings()
        {
            List<string> guidsInStr = new List<string>();
            IEnumerable<XElement> mspGuids = GetGuidElemensFromXml();
            // The out parameter replaces the list created just above.
            BuildGuidStringList(out guidsInStr, mspGuids);
            return guidsInStr;
        }
        private static void BuildGuidStringList(out List<string> GuidsInStr, IEnumerable<XElement> mspGuids)
        {
            GuidsInStr = new List<string>();
            if (mspGuids == null)
            {
                return;
            }

            XAttribute guidAttr;
            foreach (XElement mspGuid in mspGuids)
            {
                guidAttr = mspGuid.Attribute(GuidAttribute);
                // Elements without the attribute, or with an empty value, are skipped.
                if (guidAttr != null && string.IsNullOrEmpty(guidAttr.Value) == false)
                {
                    GuidsInStr.Add(guidAttr.Value);
                }
            }
        }

        private static IEnumerable<XElement> GetGuidElemensFromXml()
        {
            XElement root = InitXMLObj();
            if (root == null)
            {
                return null;
            }
            // Only direct children of the root are read.
            IEnumerable<XElement> guidNodeEnum = root.Elements(MSPGuidNode);
            return guidNodeEnum;
        }

        private static XElement InitXMLObj()
        {
            string xmlFromResource = SELDALOR.IOFramework.Properties.Resources.ModulePackageGuids;
            // XElement.Parse throws on malformed XML.
            XElement xeRoot = XElement.Parse(xmlFromResource);
            return xeRoot;

        }
        private bool RegisterGuid(Guid guid)
        {
            if (registeredGuids == null)
            {
                registeredGuids = new List<Guid>();
            }

            if (guid == Guid.Empty)
            {
                return false;
            }

            // A GUID that is already registered is logged and rejected, so a second call with the
            // same value returns false.
            if (registeredGuids.Exists(x => x == guid))
            {
                Logger.InfoFormat("Package GUID {0} has been registered", guid.ToString());
                return false;
            }
            else
            {
                registeredGuids.Add(guid);
                return true;
            }
        }
        private static List<Guid> registeredGuids = null;

        #region IMSPValidator Members

        public bool Validate(object obj)
        {
            IModuleConfigPageMgr ioPageMgr = obj as IModuleConfigPageMgr;
            if (ioPageMgr == null)
            {
                return false;
            }

            Guid moduleInstanceId = ioPageMgr.ModuleInstanceID;
            if (Guid.Empty == moduleInstanceId)
            {
                return false;
            }

            bool isValid = ValidMSPGuidList.Exists(guid => guid == moduleInstanceId);

            // Short-circuit evaluation means only a GUID found in the list gets registered.
            return isValid && RegisterGuid(moduleInstanceId);
        }

        #endregion
    }
}
