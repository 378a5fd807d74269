/*
 * Contract for reading a module profile held as an XElement tree. Most members take a node and
 * return child elements, ID lists or strings. The Load members instead return a bool and hand
 * their typed values back through out parameters. DllModuleProfileLoader first calls
 * InitModuleDesList on the profile root and keeps the result. Later it passes that sequence,
 * together with the node from GetIdentityNode, to GetModuleDescription. ModuleProfileUtilities
 * reaches most of the remaining members through a fresh ModuleProfileCommParser for each call.
 */
using SELDALOR.MSP.ModuleProfileLoader.Base;
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace SELDALOR.MSP.ModuleProfileLoader
{
    internal interface IModuleProfileParser
    {
        IEnumerable<XElement> InitModuleDesList(XElement moduleRoot);

        /// <summary>
        /// The three versions come back through out parameters next to the bool result.
        /// DllModuleProfileLoader keeps only moduleProfileVer and does not test the bool.
        /// </summary>
        bool LoadVersionInfo(XElement moduleProfile, out Version moduleProfileVer, out Version minFWOSVer, out Version minCCWVer);

        /// <summary>
        /// upModuleID is the only nullable identity value. The other numeric identity fields are
        /// plain ushort.
        /// </summary>
        bool LoadIdentity(XElement moduleProfile, out ushort? upModuleID, out ushort vendorID, out ushort prodType, out ushort prodCode, out ushort moduleType, out string catalogName, out string vendorName);

        ICompanyInfo GetCompanyInfo(XElement moduleProfileNode);

        /// <summary>
        /// moduleProfileDes is the sequence that InitModuleDesList produced for the same profile
        /// root.
        /// </summary>
        string GetModuleDescription(XElement elementRoot, IEnumerable<XElement> moduleProfileDes);

        XElement GetIdentityNode(XElement moduleProfileNode);

        XElement GetInstanceRoot(XElement moduleInfoRoot);

        bool LoadModuleInstance(XElement instance, bool formatRev, out ModuleInstance moduleInstance);

        IEnumerable<XElement> GetInstances(XElement instanceRoot);

        IEnumerable<XElement> GetFeaturePageLayouts(XElement moduleInfoRoot);

        IEnumerable<XElement> GetConfigDataDef(XElement moduleInfoRoot);

        IEnumerable<XElement> GetHelpTopics(XElement moduleInfoRoot);

        string GetHelpTopic(string helpId, IEnumerable<XElement> helpTopicIds);

        List<IFeaturePageDef> GetFeaturePageDefs(XElement moduleInstanceRoot, IEnumerable<XElement> moduleFeaturePageLayouts, IEnumerable<XElement> configDataDefinitions, IEnumerable<XElement> helpTopics);

        string GetModuleDescriptionID(XElement elementRoot);

        IEnumerable<XElement> GetModuleTypes(XElement moduleInfoRoot);

        string GetProfileFileVersion(XElement moduleInfoRoot);

        bool IsModuleProfile(XElement rootNode);

        List<string> GetFeaturePageDefIDs(XElement moduleInfoRoot);

        List<string> GetConfigDataDefIDs(XElement moduleInfoRoot);

        List<string> GetHelpTopicIDs(XElement moduleInfoRoot);
    }
}
