/*
 * Builds the module list from plugin XML elements: each element's attributes become one IOModule,
 * with a fallback product type, a category and an icon. The list is sorted, and then the lowest
 * revision in each vendor and module-ID group is flagged as the default. GetModules clears the
 * list held in the field and rebuilds it on each call, then returns that same list instance, so a
 * later call changes a list an earlier caller still holds. The default flag matters to
 * CCWModuleCatalog.AddModule, which never replaces a catalog entry whose module is flagged as
 * default.
 */
using SELDALOR.IOFramework.Globalization;
using SELDALOR.MSP.ModuleProfileLoader;
using SELDALOR.MSP.Utilities;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
using TorvaZa.ConnectedComponentsWorkbench.Utilities;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Xml.Linq;

namespace SELDALOR.IOFramework
{
    public class TDBModuleCatalogParser : IModuleCatalogParser
    {
        /// <summary>
        /// This is passed to every IOModule as its minimum version. It is distinct from the
        /// per-element ControlOSMin value held in the local minCCWversion.
        /// </summary>
        private const string minCCWVersion = "2.0";

        /// <summary>
        /// This list is reused across calls instead of being reallocated.
        /// </summary>
        private List<IIOModule> moduleProfiles = new List<IIOModule>();

        public TDBModuleCatalogParser()
        {
        }

        public List<IIOModule> GetModules()
        {
            // Clearing first stops a second GetModules call from doubling the entries.
            this.moduleProfiles.Clear();

            // Default revisions can only be worked out once every module from the plugin elements
            // has been collected.
            GetExistingUPMFromSuperTDB();

            // set the default revision
            SetDefalutRevision(this.moduleProfiles);

            return this.moduleProfiles;
        }

        /// <summary>
        /// This is virtual so that a subclass can supply elements other than
        /// SuperTDB.PluginElements.
        /// </summary>
        protected virtual IEnumerable<XElement> GetPluginElements()
        {
            return SuperTDB.PluginElements;
        }

        /// <summary>
        /// This is virtual so that a subclass can supply icons instead of DeviceImage.
        /// </summary>
        protected virtual Image GetImageByCatalogName(string catalogName)
        {
            return DeviceImage.GetDeviceIcon(catalogName);
        }
        /// <summary>
        /// This supplies a product type when the element has none. A comms module ID takes priority
        /// over the analog and digital product-type checks, and anything unmatched gets 0.
        /// </summary>
        private ushort GetProdType(ushort moduleID, ushort productType)
        {
            ushort prodType = 0;
            if (PPICDConstants.IsUPComms(moduleID))
            {
                // UP Comms
                prodType = 12;
            }
            else if (PPICDConstants.IsUPAnalogIO(productType))
            {
                //Upm AnalogIO
                prodType = 10;
            }
            else if (PPICDConstants.IsUPDigitalIO(productType))
            {
                //Upm digital
                prodType = 7;
            }
            else
            {
                prodType = 0;
            }
            return prodType;
        }
        /// <summary>
        /// Gets the existing UPM from super TDB.
        /// </summary>
        private void GetExistingUPMFromSuperTDB()
        {
            var pluginElements = GetPluginElements();
            if (pluginElements == null)
            {
                return;
            }

            // loop create modules
            foreach (XElement pluginElement in pluginElements)
            {
                // name attribute
                string catalogName = pluginElement.AttributeOrDefault(MetaDataXMLConstants.ModuleName, "");

                // control os min version attribute
                string minCCWversion = pluginElement.AttributeOrDefault(MetaDataXMLConstants.ControlOSMin, "0.0");

                //ModuleType attribute
                ushort moduleType = (ushort)pluginElement.GetAttributeValue(MetaDataXMLConstants.ModuleType, "0");

                //ModuleID attribute
                ushort moduleID = (ushort)pluginElement.GetAttributeValue(MetaDataXMLConstants.ModuleID, "0");

                //VendorID attribute
                ushort vendorID = (ushort)pluginElement.GetAttributeValue(MetaDataXMLConstants.VendorID, "0");

                //Productentrytype attribute
                ushort productType = (ushort)pluginElement.GetAttributeValue(MetaDataXMLConstants.ProductType, "0");
                // Only a missing or zero ProductType is replaced. GetProdType receives that zero
                // as productType.
                if (productType == 0)
                {
                    productType = GetProdType(moduleID, productType);
                }

                //Productcode attribute
                ushort productCode = (ushort)pluginElement.GetAttributeValue(MetaDataXMLConstants.ProductCode, "0");

                //Modulerev attribute
                ushort moduleRev = (ushort)pluginElement.GetAttributeValue(MetaDataXMLConstants.ModuleRev, "0");

                //UISupport attribute
                ushort uiSupport = (ushort)pluginElement.GetAttributeValue(MetaDataXMLConstants.UISupport, "0");

                //NumInputChan attribute
                ushort numInput = (ushort)pluginElement.GetAttributeValue(MetaDataXMLConstants.NumInputChan, "0");

                //NumOutputChan attribute
                ushort numOutput = (ushort)pluginElement.GetAttributeValue(MetaDataXMLConstants.NumOutputChan, "0");

                // The category comes from the numeric attributes, each of which defaults to 0 when
                // absent.
                Categories category = ModuleProfileUtility.GetCategory(moduleType, productType, numInput, numOutput);
                Image icon = GetImageByCatalogName(catalogName);

                // get control osversion
                Version osVer = new Version(minCCWversion);
                // The Version constructor throws on text it cannot parse. A malformed ControlOSMin
                // on any element therefore ends the loop and propagates out of GetModules.
                Version minVersion = new Version(minCCWVersion);

                // frist create IModuleCatalogInfo object
                IModuleCatalogInfo catalogInfo = new ModuleCatalogInfo(catalogName, category, null, icon);
                // then create IIOModule object
                IIOModule ioModule = new IOModule(catalogInfo, minVersion, osVer, moduleType, moduleID,
                    vendorID, productType, productCode, moduleRev, uiSupport);

                // add to our module package lists
                moduleProfiles.Add(ioModule);
            }

            // sort them
            moduleProfiles.Sort((x, y) => (x.CompareTo(y)));
        }

        /// <summary>
        /// Sets the defalut revision.
        /// </summary>
        /// <param name="moduleProfiles">The module profiles.</param>
        private void SetDefalutRevision(List<IIOModule> moduleProfiles)
        {
            // This needs two passes: the lowest revision of a group is only known after every
            // module in the group has been seen.
            IDictionary<string, ushort> defaultRevDict = GetDefalutRevisionDict(moduleProfiles);
            SetDefalutRevision(moduleProfiles, defaultRevDict);
        }

        /// <summary>
        /// Sets the defalut revision.
        /// </summary>
        /// <param name="moduleProfiles">The module profiles.</param>
        /// <param name="defaultRevDict">The default revision dictionary.</param>
        private void SetDefalutRevision(List<IIOModule> moduleProfiles, IDictionary<string, ushort> defaultRevDict)
        {
            // Get Default Revision and Update each ModuleInfo accordingly
            foreach (IIOModule module in moduleProfiles)
            {
                // The key must be built exactly as in GetDefalutRevisionDict, or no module would
                // match its group.
                string keyStr = string.Format("{0},{1}", module.VendorID, module.UpModuleID);
                // check key exighed or not in the default rev list
                if (defaultRevDict.ContainsKey(keyStr))
                {
                    ushort defaultRev = defaultRevDict[keyStr];
                    // Every module that matches the lowest revision is flagged, so two modules
                    // that share it are both defaults. The cast holds because this class creates
                    // only IOModule instances.
                    if (module.ModuleRevision == defaultRev)
                    {
                        ((IOModule)module).IsDefaultRevision = true;
                    }
                }
            }
        }
        /// <summary>
        /// Gets the lowest revision per vendor and module ID.
        /// </summary>
        /// <param name="moduleProfiles">The module profiles.</param>
        /// <returns></returns>
        private IDictionary<string, ushort> GetDefalutRevisionDict(List<IIOModule> moduleProfiles)
        {
            // The key joins VendorID and UpModuleID with a comma, so vendor 1 and module 5 give
            // "1,5". The CatalogName is not part of the key.
            IDictionary<string, ushort> retDictByCatalogName = new Dictionary<string, ushort>();
            foreach (IIOModule module in moduleProfiles)
            {
                string keyStr = string.Format("{0},{1}", module.VendorID, module.UpModuleID);
                if (retDictByCatalogName.ContainsKey(keyStr))
                {
                    // get current lowest rev
                    ushort preLowestRevision = retDictByCatalogName[keyStr];
                    // get current module revision
                    ushort newRevision = module.ModuleRevision;
                    // For example, revisions 3, 1 and 2 under one key leave 1 stored. Equal
                    // revisions keep the first value.
                    if (preLowestRevision > newRevision)
                    {
                        retDictByCatalogName[keyStr] = newRevision;
                    }
                }
                else
                {
                    retDictByCatalogName.Add(keyStr, module.ModuleRevision);
                }
            }

            // This holds one entry per distinct key, and is empty when there are no modules.
            return retDictByCatalogName;
        }
    }
}
