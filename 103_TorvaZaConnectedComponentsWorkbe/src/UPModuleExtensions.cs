/*
 * Maps plug-in module IDs to module classes and fills module objects from their element in the
 * SuperTDB. A physical ID picks the class in GetUPModuleType; InitializeFromTDB then sends an
 * instance to the Init overload for its most specific type. Each Init looks up the element only
 * when the module is valid for the firmware, fills the shared base fields, then adds type-specific
 * fields. PluginImage keeps a per-catalog-ID cache of images for known plug-ins and the
 * unknown-plug-in placeholder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
using TorvaZa.ConnectedComponentsWorkbench.Utilities;
using SELDALOR.Micro800.Globalization;
using System.Xml.Linq;

namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata
{
    using BB_PPICDConstants = PPICDConstants;

    //
    // This class hides the differences between the different types of UPModules in the SuperTDB
    // while keeping the individual UP module classes cleaner.
    //
    public static class UPModuleExtensions
    {
        /// <summary>
        /// The kind of a plug-in module by its CIP device type: 7 discrete I/O, 10 analog I/O,
        /// 12 communications adapter; any other is Unknown.
        /// </summary>
        public static InfoModelBase.UPModuleProductType GetUPModuleProductType(int productType)
        {
            // A productType of 0, which InitUPModuleBase writes for modules missing from the
            // SuperTDB, maps to Unknown.
            switch (productType)
            {
                case 7:
                    return InfoModelBase.UPModuleProductType.Digital;
                case 10:
                    return InfoModelBase.UPModuleProductType.Analog;
                case 12:
                    return InfoModelBase.UPModuleProductType.Communications;
                default:
                    return InfoModelBase.UPModuleProductType.Unknown;
            }
        }

        public static Type GetUPModuleType(ushort physicalID)
        {
            // Non-UP physical IDs return null. The I/O test comes before the trim-pot test, so an
            // ID passing both resolves to UPIOModule.
            if (BB_PPICDConstants.IsUPModule(physicalID))
            {
                if (BB_PPICDConstants.IsUPIO(physicalID))
                {
                    return typeof(UPIOModule);
                }
                else if (BB_PPICDConstants.IsUPTrimPot(physicalID))
                {
                    return typeof(UPTrimPot);
                }
                else
                {
                    return typeof(UPModule);
                }
            }

            return null;
        }

        public static void InitializeFromTDB(ushort venderID, ushort physicalID, ushort revision, Object o)
        {
            // The subclasses are tested before UPModule, because UPIOModule and UPTrimPot also
            // convert to UPModule, and testing the base first would skip their channel setup. A
            // null o throws on GetType, and an object of any other type is left untouched.
            if (typeof(UPIOModule).IsAssignableFrom(o.GetType()))
            {
                ((UPIOModule)o).Init(venderID, physicalID, revision);
            }
            else if (typeof(UPTrimPot).IsAssignableFrom(o.GetType()))
            {
                ((UPTrimPot)o).Init(venderID, physicalID, revision);
            }else  if (typeof(UPModule).IsAssignableFrom(o.GetType()))
            {
                ((UPModule)o).Init(venderID, physicalID, revision);
            }
        }


        public static void Init(this UPModule up, ushort venderID, ushort physicalID, ushort revision)
        {
            // A module that is not valid for the firmware gets a null element, so InitUPModuleBase
            // writes the unknown-module fallback values.
            XElement upElement = SuperTDB.Instance.IsValidUPModuleForFWOS(venderID, physicalID, revision) ? SuperTDB.Instance.GetUPElement(venderID, physicalID, revision) : null;
            InitUPModuleBase(up, venderID, physicalID, revision, upElement);
        }

        public static void Init(this UPIOModule up, ushort venderID, ushort physicalID, ushort revision)
        {
            XElement xEl = SuperTDB.Instance.IsValidUPModuleForFWOS(venderID, physicalID, revision) ? SuperTDB.Instance.GetUPElement(venderID, physicalID, revision) : null;
            // The base fields must be filled first, because the Type choice below reads
            // ProductType.
            InitUPModuleBase(up, venderID, physicalID, revision, xEl);
            if (xEl != null)
            {
                up.NumInputChan = xEl.GetAttributeValue("NumInputChan", "0");
                up.NumOutputChan = xEl.GetAttributeValue("NumOutputChan", "0");
                up.NumInputConfigChan = xEl.GetAttributeValue("NumInputConfigChan", "0");
                up.NumOutputConfigChan = xEl.GetAttributeValue("NumOutputConfigChan", "0");
                up.NumOfConfigByte = xEl.GetAttributeValue("NumOfConfigByte", "0");
                up.UISupport = xEl.GetAttributeValue("UISupport", "0");
                // Only ProductType 10 gives analog; every other value, including 12 for
                // communications, gives digital.
                up.Type = up.ProductType == 10 ? eUPIOAnalogDigital.analog : eUPIOAnalogDigital.digital;

                // Unlike the attributes read with defaults above, DefConfData has no default, and
                // a missing attribute throws on .Value.
                string defConfDataStr = xEl.Attribute("DefConfData").Value;

                up.InitDefConfData(defConfDataStr);
            }
        }

        public static void Init(this UPTrimPot up, ushort venderID, ushort physicalID, ushort revision)
        {
            XElement xEl = SuperTDB.Instance.IsValidUPModuleForFWOS(venderID, physicalID, revision) ? SuperTDB.Instance.GetUPElement(venderID, physicalID, revision) : null;
            InitUPModuleBase(up, venderID, physicalID, revision, xEl);
            if (xEl != null)
            {
                // Only the input channel count is read for trim pots.
                up.NumInputChan = xEl.GetAttributeValue("NumInputChan", "0");
            }
        }
        
        private static void InitUPModuleBase(UPModule up, ushort venderID, ushort physicalID, ushort revision, XElement xEl)
        {
            if (xEl != null)
            {
                // name is required here, while the other attributes default to "0"; FWOSVersion
                // defaults to "0.1".
                up.Name = xEl.Attribute("name").Value;
                up.VendorID = xEl.GetAttributeValue("VendorID", "0");
                up.ProductType = xEl.GetAttributeValue("ProductType", "0");
                up.ProductCode = xEl.GetAttributeValue("ProductCode", "0");
                up.PhysicalID = xEl.GetAttributeValue("ModuleID", "0");
                up.ModuleRev = xEl.GetAttributeValue("ModuleRev", "0");

                up.FWOSRevision = new MajorMinorRevision(xEl.AttributeOrDefault("FWOSVersion", "0.1"));
                // Returns early so that the fallback below does not overwrite the values taken
                // from the element.
                return;
            }

            // The fallback keeps the caller's vendor ID, physical ID and revision, and zeroes the
            // product type and code, so GetUPModuleProductType reports Unknown for the module.
            up.Name = PresentationAndUIRes.UPM2080Unknown;
            up.VendorID = venderID;
            up.ProductType = 0;
            up.ProductCode = 0;
            up.PhysicalID = physicalID;
            up.ModuleRev = revision;
            up.FWOSRevision = new MajorMinorRevision("0.1");
        }
    }

/// <summary>
/// Class to represent UP module plugin image.
/// </summary>
public class PluginImage : DeviceImage
{
    #region Public members

    /// <summary>
    /// Represents unknown plugin image name.
    /// </summary>
    public static readonly string UnknownModuleImageName = "UNKNOWN_PLUGIN";

    /// <summary>
    /// Gets an instance of PluginImage for the specified plugin catalog ID.
    /// </summary>
    /// <param name="catalogID">Plugin catalog ID to get the image for.</param>
    /// <returns>PluginImage instance.</returns>
    public static PluginImage Get(string catalogID)
    {
        // Null or empty IDs return null. A cached ID returns the same instance every time, while
        // an ID that is neither cached nor valid returns null without being cached, so it is
        // checked again on every call.
        PluginImage image = null;
        if (!string.IsNullOrEmpty(catalogID))
        {
            if (PluginImage.PluginImages.ContainsKey(catalogID))
            {
                image = PluginImage.PluginImages[catalogID];
            }
            else if (IsValidCatalogID(catalogID))
            {
                image = new PluginImage(catalogID);
                PluginImage.PluginImages.Add(catalogID, image);
            }
        }
        return image;
    }

    /// <summary>
    /// Checks whether the specified catalog ID is a known plugin catalog ID
    /// or the unknown plugin image name.
    /// </summary>
    /// <param name="catalogID">Catalog ID of the plugin to check if it's valid.</param>
    /// <returns>True if it's valid catalog ID, false otherwise.</returns>
    private static bool IsValidCatalogID(string catalogID)
    {
        // Valid means listed in SuperTDB.Instance.Plugins or equal to UnknownModuleImageName, so
        // the placeholder can be cached like any catalog ID.
        return SuperTDB.Instance.Plugins.Contains(catalogID) || catalogID == UnknownModuleImageName;
    }

    #endregion

    #region Private members

    /// <summary>
    /// Cached UP module images.
    /// </summary>
    private static Dictionary<string, PluginImage> PluginImages = new Dictionary<string, PluginImage>();

    /// <summary>
    /// Constructor.
    /// </summary>
    private PluginImage(string catalogID)
        : base(catalogID)
    {
        // The base constructor has already run by the time this check throws. Get calls
        // IsValidCatalogID beforehand, so through Get this throw is not reached.
        if (!IsValidCatalogID(catalogID))
        {
            throw new System.ArgumentException(string.Format("'{0}' is not a valid plugin catalog ID.", catalogID));
        }
    }

    #endregion
}
}
