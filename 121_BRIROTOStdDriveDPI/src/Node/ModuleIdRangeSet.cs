/*
 * Groups the ModuleIdentity ranges of one identity set under the set's ID and a localized group
 * name, and reports whether an ID falls in any of them. GetRangeSet builds a set from XML, and
 * IsIdInRange tests the ranges in order and stops at the first match.
 */
using System;
using System.Xml;
using System.Collections.Generic;

using ElnoVan;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;

namespace BRIROTO.StdDrive.DPI.Node
{
    internal class ModuleIdRangeSet
    {
        public List<ModuleIdRange> Ranges
        {
            get;
            private set;
        }

        public string IdName
        {
            get;
            private set;
        }

        public string GroupName
        {
            get;
            private set;
        }
  
        /// <summary>
        /// Returns null when the ID attribute is missing or empty; child elements other than
        /// ModuleIdentity are ignored.
        /// </summary>
        public static ModuleIdRangeSet GetRangeSet(XmlNode identitySet, string identitySetString, LocalizedStrings textStrings, RaStdDrvBrandCode brand)
        {
            XmlAttribute idAttr;
            var retVal = new ModuleIdRangeSet();
            idAttr = identitySet.Attributes["ID"];
            if (idAttr == null)
            {
                if (DpiNodeXml.logger.IsWarnEnabled)
                {
                    DpiNodeXml.logger.Warn("No ID for Module Identity Set");
                }
                return null;
            }
            retVal.IdName = idAttr.Value;
            if (String.IsNullOrEmpty(retVal.IdName))
            {
                if (DpiNodeXml.logger.IsWarnEnabled)
                {
                    DpiNodeXml.logger.Warn("ID for Module Identity Set is empty");
                }
                return null;
            }

            string tempString;
            // Looked up with identitySetString as For and the set's ID as ID; the result flag is
            // ignored, so GroupName is empty when no text exists.
            textStrings.GetText(identitySetString, retVal.IdName, out tempString);
            retVal.GroupName = tempString;

            foreach (XmlNode oneNode in identitySet.ChildNodes)
            {
                if (oneNode.Name == "ModuleIdentity")
                {
                    retVal.Ranges.Add(new ModuleIdRange(oneNode, brand));
                }
            }

            return retVal;
        }

        public ModuleIdRangeSet()
        {
            IdName = String.Empty;
            Ranges = new List<ModuleIdRange>();
        }

        /// <summary>
        /// A set with no ranges matches no ID.
        /// </summary>
        public bool IsIdInRange(DpiId id)
        {
            foreach (ModuleIdRange oneRange in Ranges)
            {
                if (oneRange.IsInRange(id))
                {
                     return true;
                }
            }

            return false;
        }
    }
}
