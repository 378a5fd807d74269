/*
 * Builds and caches the presenters for each universal plug-in slot and supplies the values a plain
 * module presenter shows. GetUPModulePresenters reads the slot's module ID from the
 * UniversalPortConfig object. It compares that ID with the cached one, disposes and rebuilds the
 * slot's presenters through CreatePresenters when the ID has changed, and refreshes their config
 * objects on every fetch. A configuration refresh on DeviceInfo clears the whole cache. Each
 * instance finds its IOConfig, IOObjectUP and UPModule by slot, and GetRawValue answers its own
 * properties from them before passing anything else to the base presenter.
 */
namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Drawing;
    using System.Linq;
    using System.Reflection;
    using InfoModelBase;
    using Micro800DeviceDetailsDataModel;
    using Micro800DeviceDetailsMetadata;
    using SELDALOR.Logger;
    using SELDALOR.Micro800.Globalization;
    using SELDALOR.Micro800Controller;
    using SELDALOR.UI.Framework;

    /// <summary>
    /// Brief tag description for UPModulePresenters
    /// </summary>
    public class UPModulePresenter : ConfigPresenter
    {
        /// <summary>
        /// Logger
        /// </summary>
        private static CCWLogger logger;
        /// <summary>
        /// Indexed by slot, with ushort.MaxValue meaning no module ID is cached. These initializers
        /// run before the static constructor body, so both arrays exist when ResetUPPresenterCache
        /// first runs.
        /// </summary>
        private static ushort[] ModuleIDs = Enumerable.Repeat(ushort.MaxValue, PPICDConstants.UPPlugIn_SLOT_MAX + 1).ToArray();
        private static IList<UPModulePresenter>[] UPPresenters = new IList<UPModulePresenter>[PPICDConstants.UPPlugIn_SLOT_MAX + 1];

        static UPModulePresenter()
        {
            // The cache is static and shared by every slot, so it is cleared once here and again
            // on every configuration refresh. The event subscription is static, so it stays in
            // place for the life of the type.
            ResetUPPresenterCache();
            // need to reset base class caching when template is refreshed
            DeviceInfo.Instance.ConfigurationRefreshing += new EventHandler(DeviceInfo_ConfigurationRefreshing);
        }

        private static void DeviceInfo_ConfigurationRefreshing(object sender, EventArgs e)
        {
            ResetUPPresenterCache();
        }

        /// <summary>Gets the logger.</summary>
        /// <value>The logger.</value>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private static CCWLogger Logger
        {
            get
            {
                if (logger == null)
                {
                    // The type is found lazily on the first log call. GetCurrentMethod inside this
                    // accessor resolves to UPModulePresenter.
                    logger = CCWLogger.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);
                }
                return logger;
            }
        }

        /// <summary>
        /// Gets the UP presenters for a particular slot
        /// </summary>
        /// <param name="slot">slot to get presenters for</param>
        /// <returns>list of UP presenters (ICulture, etc.) for that slot</returns>
        public static IEnumerable<UPModulePresenter> GetUPModulePresenters(int slot)
        {
            var presenters = default(IEnumerable<UPModulePresenter>);
            var uSB  = DeviceInfo.Instance.FindObject<UniversalPortConfig>(
                obj => obj.GetGuid() == SuperTDBConstants.GUID_UPConfig);
            // A missing port config or an out-of-range slot skips the cache entirely and returns
            // null.
            if (uSB  != null && 0 <= slot && slot < uSB .NumberOfUniversalPort)
            {
                var moduleID = uSB .Modules[slot].ModuleID;
                // Presenters are rebuilt only when the module ID differs from the cached one. For
                // example, after a reset the cache holds 0xFFFF, so an empty slot reporting 0xFFFF
                // is not rebuilt and simply returns null.
                if (moduleID != ModuleIDs[slot])
                {
                    if (UPPresenters[slot] != null)
                    {
                        // module changed, dispose of old presenters
                        foreach (var p in UPPresenters[slot])
                        {
                            // Old presenters are disposed before their list is replaced, so none
                            // stay alive after their module is gone.
                            p.Dispose();
                        }
                    }
                    UPPresenters[slot] = CreatePresenters(slot, moduleID);
                    ModuleIDs[slot] = moduleID;
                }
                else if (UPPresenters[slot] != null)
                {
                    Logger.DebugFormat("Fetching cached UP presenter(s) ({0})", string.Join("; ", UPPresenters[slot].Select(p => p.GetType().Name).ToArray()));
                }
                if (UPPresenters[slot] != null)
                {
                    foreach (var presenter in UPPresenters[slot])
                    {
                        // Cached and new presenters alike reread their config objects here, so
                        // they always point at the current data model objects.
                        presenter.GetConfigObjects();
                    }
                }
                presenters = UPPresenters[slot];
            }
            return presenters;
        }

        private static IList<UPModulePresenter> CreatePresenters(int slot, UInt16 moduleID)
        {
            var presenters = new List<UPModulePresenter>();

            // Each module ID picks the presenter types for the slot. The listed IDs in the first
            // group get a TrimPotsChannelsPresenter, while the second group and unknown IDs get a
            // plain UPModulePresenter. An empty slot gives null, and ID 0x0002 gives an empty
            // list, so callers must handle both null and no presenters.
            switch (moduleID)
            {
                case 0x0048:
                case 0x0060:
                case 0x0062:
                case 0x0064:
                case 0x0066:
                case 0x0068:
                    presenters.Add(new TrimPotsChannelsPresenter(slot));
                    break;

                case 0x0022:
                case 0x00C0:
                case 0x00C1:
                case 0x00C2:
                case 0x00C3:
                case 0x00C4:
                case 0x00C5:
                    presenters.Add(new UPModulePresenter(slot));
                    break;

                case ushort.MaxValue:    // 0xFFFF - Empty slot
                    presenters = null;
                    break;

                case 0x0002:
                    break;

                default:
                    presenters.Add(new UPModulePresenter(slot));
                    break;
            }
            return presenters;
        }

        /// <summary>
        /// Every slot returns to the sentinel and loses its presenters after disposal. As a result,
        /// the next GetUPModulePresenters call for any occupied slot builds new ones.
        /// </summary>
        private static void ResetUPPresenterCache()
        {
            Logger.DebugFormat("Resetting UP presenter cache.");
            for (int i = 0; i < ModuleIDs.Length; ++i)
            {
                ModuleIDs[i] = ushort.MaxValue;
            }
            for (int i = 0; i < UPPresenters.Length; ++i)
            {
                if (UPPresenters[i] != null)
                {
                    foreach (var p in UPPresenters[i])
                    {
                        p.Dispose();
                    }
                    UPPresenters[i] = null;
                }
            }
        }

       /// <summary>
        /// prop ID for the module revision
        /// </summary>
        public const string RevisionPropID = "Revision";

        /// <summary>
        /// slot number of module
        /// </summary>
        protected int? slot;


        /// <summary>
        /// Constructor for UPModulePresenter
        /// </summary>
        public UPModulePresenter( int? slot)
        {
            // The slot must be set before GetConfigObjects, which reads it. Derived constructors
            // run after this one, so they can rely on IOObjectUP and UPModule already being looked
            // up.
            this.slot = slot;
            this.GetConfigObjects();
            this.IsEmptySlotProp = new PropDescriptor<bool>(this) { ID = "IsEmptySlot" };
            this.SupportedProperties.Add(this.IsEmptySlotProp);
            this.RevisionProp = new PropDescriptor<Version>(this) { ID = RevisionPropID, Text = PresentationAndUIRes.UPModuleRevisionCaption, Format = ConfigPresenter.CCWVersionFormat };
            this.SupportedProperties.Add(this.RevisionProp);
            this.PluginImageProp = new PropDescriptor<Image>(this) { ID = "PluginImage" };
            this.SupportedProperties.Add(this.PluginImageProp);
        }

        /// <summary> Gets the is empty slot property. This is a a Read-only property. </summary>
        /// <value>The is empty slot property.</value>
        public PropDescriptor<bool> IsEmptySlotProp { get; private set; }

        /// <summary> Gets the pluginversion property. This is a a Read-only property. </summary>
        /// <value>The pluginversion property.</value>
        public PropDescriptor<Version> RevisionProp { get; private set; }

        /// <summary>Gets a value indicating whether plugin image property.</summary>
        public PropDescriptor<Image> PluginImageProp { get; private set; }

        protected IOConfig IOConfig { get; private set; }

        protected IOObjectUP IOObjectUP { get; private set; }

        protected IUPModule UPModule { get; set; }

        /// <summary>
        /// With no module this returns ushort.MaxValue, the same value CreatePresenters treats as
        /// an empty slot.
        /// </summary>
        private ushort PhysicalID
        {
            get
            {
                if (UPModule == null)
                {
                    return ushort.MaxValue;
                }

                return (ushort)UPModule.PhysicalID;
            }
        }

        /// <summary>
        /// The ID from IOObjectUP's config element takes priority over the module's own. When
        /// neither object exists, the result is 0.
        /// </summary>
        private ushort VendorID
        {
            get
            {
                var vendorId = (ushort)0;
                if (IOObjectUP != null)
                {
                    vendorId = IOObjectUP.ConfigElement.VendorID;
                }
                else if (UPModule != null)
                {
                    vendorId = (ushort)UPModule.VendorID;
                }
                return vendorId;
            }
        }

        private string CatalogID
        {
            get
            {
                if (UPModule == null)
                {
                    return PresentationAndUIRes.PresentationAndUIEmptyCaption;
                }
                return UPModule.Name;
            }
        }

        /// <summary>
        /// Get the configobjects for the module.
        /// </summary>
        protected override void GetConfigObjects()
        {
            base.GetConfigObjects();
            // With a null or invalid slot, the three lookups below are skipped and the properties
            // keep their previous values.
            if (this.slot != null && PPICDConstants.IsValidUPSlot((ushort)this.slot))
            {
                this.IOConfig = DeviceInfo.Instance.FindObject<IOConfig>(
                    cfgObj => cfgObj.GetGuid() == SuperTDBConstants.GUID_IOConfig);

                if (this.IOConfig != null)
                {
                    // The cast yields null when the module found at this slot is not an
                    // IOObjectUP.
                    this.IOObjectUP = this.IOConfig.FindModule(IOObjectStructureElement.eIOType.IOType_UP, this.slot.Value) as IOObjectUP;
                }
                var uSB  = DeviceInfo.Instance.FindObject<UniversalPortConfig>(
                    obj => obj.GetGuid() == SuperTDBConstants.GUID_UPConfig);
                // The slot is checked against the array length before indexing. If the module
                // table is missing or too short, UPModule is cleared.
                if (uSB  != null && uSB .Modules != null && (this.slot.Value < uSB .Modules.Length))
                {
                    this.UPModule = uSB .Modules[this.slot.Value].UPModule;
                }
                else
                {
                    this.UPModule = null;
                }
            }
        }

        /// <summary>
        /// Fetches the raw value for the specified prop name
        /// from the data model. This value is not converted to a displayable
        /// value.
        /// </summary>
        /// <param name="propDesc">PropDescriptor to use</param>
        /// <returns>the raw value</returns>
        protected override object GetRawValue(PropDescriptor propDesc)
        {
            var val = default(object);
            var handled = false;

            // A presenter without a slot answers nothing itself, so every property goes to the
            // base presenter.
            if (this.slot != null)
            {
                if (propDesc == this.VendorNameProp)
                {
                    // Only vendor ID 1 maps to a named vendor; any other ID, including 0, shows
                    // the unknown-value text.
                    val = this.VendorID == 0x0001
                      ? PPICDConstants.Vender_Name_RA
                      : PresentationAndUIRes.PresentationAndUIUnknownValue;

                    handled = true;
                }
                else if (propDesc == this.CatalogIDProp)
                {
                    if (this.CatalogID == PresentationAndUIRes.UPM2080Unknown)
                    {
                        // An unrecognised module is shown by its physical ID as four hex digits,
                        // for example 26 becomes "0x001A". UPModule is non-null here, because
                        // CatalogID returns the empty caption when it is null.
                        val = string.Format("0x{0:X4}", this.UPModule.PhysicalID);
                    }
                    else
                    {
                        val = this.CatalogID;
                    }
                    handled = true;
                }
                else if (propDesc == this.FWOSRevProp && this.UPModule != null)
                {
                    // When UPModule is null, this property and Revision fall through to the base
                    // presenter.
                    val = new Version(this.UPModule.FWOSRevision.MajorRev, this.UPModule.FWOSRevision.MinorRev);
                    handled = true;
                }
                else if (propDesc == this.RevisionProp && this.UPModule != null)
                {
                    // The shift runs before the mask, so the high byte is the major and the low
                    // byte the minor revision. For example, 0x0305 gives Version 3.5.
                    var majorRev = this.UPModule.ModuleRev >> 8 & 0xff;
                    var minorRev = this.UPModule.ModuleRev & 0xff;
                    val = new Version(majorRev, minorRev);
                    handled = true;
                }
                else if (propDesc == this.IsEmptySlotProp)
                {
                    val = PPICDConstants.IsUPEmptySlot(this.PhysicalID);
                    handled = true;
                }
                else if (propDesc == this.PluginImageProp)
                {
                    val = PPICDConstants.IsUPEmptySlot(this.PhysicalID)
                           ? (Image)null : null;
                    handled = true;
                }
            }

            // Any property not answered above, or one whose module was missing, is resolved by
            // ConfigPresenter.
            if (!handled)
            {
                val = base.GetRawValue(propDesc);
            }

            return val;
        }
    }
}
