/*
 * Builds module objects from a module profile XML element, but only when that profile has a
 * ModuleType whose identity matches the requested one. The constructor rejects a null element and
 * then checks the match. On success it delegates to IOModuleFactory.GetIOModules; both failure
 * cases throw FileNotFoundException. ModuleProfiles exposes the resulting list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.IO;
namespace SELDALOR.IOFramework
{
    using SELDALOR.Logger;
    using SELDALOR.MSP.ModuleProfileLoader;
    using SELDALOR.MSP.ModuleProfileLoader.Base;
    using SELDALOR.MSP.Utilities;
    using SELDALOR.MSP.XamlConfig;

    public class ModuleProfileManager
        : IModuleProfileMgr
    {
        /// <summary>
        /// Module profile loader
        /// </summary>
        private IModuleProfileLoader moduleProfileLoader;

        private List<IIOModule> moduleProfiles;

        public ModuleProfileManager(
            XElement xeModuleProfile,
            UInt16? upModuleID,
            UInt16 productCode,
            UInt16 productType,
            UInt16 vendorID,
            IModuleConfigPageMgr configMgr,
            IDllModuleProfileProvider profileProvider
            )
        {
            if (xeModuleProfile == null)
            {
                logger_.ErrorFormat("ModuleProfileMgr construction: Module Profile file isn't found!");
                // A null profile and a non-matching profile both raise the same exception, so
                // callers cannot tell them apart.
                throw new FileNotFoundException("Module Profile file isn't found!");
            }

            if (IsMatchedModuleProfile(
                    xeModuleProfile,
                    upModuleID,
                    productCode,
                    productType,
                    vendorID
                    ))
            {
                moduleProfiles = IOModuleFactory.GetIOModules(
                    xeModuleProfile,
                    configMgr,
                    profileProvider
                    );
            }
            else
            {
                logger_.ErrorFormat("ModuleProfileMgr construction: Module Profile file isn't found!");
                throw new FileNotFoundException("Module Profile file isn't found!");
            }
        }

        public List<IIOModule> ModuleProfiles
        {
            get
            {
                return this.moduleProfiles;
            }
        }

        /// <summary>
        /// The root must be recognised as a profile and must contain ModuleType entries. The first
        /// entry whose identity matches returns true.
        /// </summary>
        private bool IsMatchedModuleProfile(
            XElement root,
            UInt16? upModuleID,
            UInt16 productCode,
            UInt16 productType,
            UInt16 vendorID)
        {
            if (ModuleProfileUtilities.IsModuleProfile(logger_, root) == false)
            {
                return false;
            }
            IEnumerable<XElement> eleModuleTypes = ModuleProfileUtilities.GetModuleTypes(logger_, root);
            if (eleModuleTypes == null || !eleModuleTypes.Any<XElement>())
            {
                return false;
            }

            foreach (XElement moduleTypeNode in eleModuleTypes)
            {
                if (IsSameIdentity(upModuleID, productCode, productType, vendorID, moduleTypeNode))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// A non-zero UpModuleID in the profile decides the result alone. Example: profile 5 and
        /// caller 5 is true, profile 5 and caller null is false. A missing or zero value falls back
        /// to requiring equal product code, product type and vendor id.
        /// </summary>
        private static bool IsSameIdentity(
            UInt16? upModuleID,
            UInt16 productCode,
            UInt16 productType,
            UInt16 vendorID,
            XElement moduleTypeNode)
        {
            UInt16? tempUpModuleID;
            UInt16 tempVendorID;
            UInt16 tempProductType;
            UInt16 tempProductCode;

            if (LoadIdentity(
                moduleTypeNode,
                out tempUpModuleID,
                out tempVendorID,
                out tempProductType,
                out tempProductCode))
            {
                // if the module profile doesn't contain a UpModuleID, but the module corresponding
                // to the editing window owns one, in this case we have to keep the UpModuleID in
                // the deserialized module, so we ignore the check for mismatch between the UpModuleIDs.
                if (tempUpModuleID != null && tempUpModuleID != 0)
                {
                    // A nullable comparison, so a null caller UpModuleID never equals a non-zero
                    // profile value.
                    return tempUpModuleID == upModuleID;
                }
                if (tempProductCode == productCode && tempProductType == productType
                    && tempVendorID == vendorID)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Wraps the shared identity loader and discards the revision outputs, which matching does
        /// not use.
        /// </summary>
        private static bool LoadIdentity(
            XElement moduleTypeNode,
            out UInt16? tempUpModuleID,
            out UInt16 tempVendorID,
            out UInt16 tempProductType,
            out UInt16 tempProductCode)
        {
            UInt16 tempMajorRevision;
            string tempMinorRevision;
            string tempInterimRevision;
            return ModuleProfileUtilities.LoadIdentity(logger_, moduleTypeNode,
                out tempUpModuleID, out tempVendorID, out tempProductType, out tempProductCode,
                out tempMajorRevision, out tempMinorRevision, out tempInterimRevision); 
        }

        /// <summary>
        /// Static and initialised with the type, so it is ready before the constructor logs.
        /// </summary>
        static CCWLogger logger_ = CCWLogger.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
    }
}
