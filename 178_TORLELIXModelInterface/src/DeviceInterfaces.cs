using System;
using System.Collections.Generic;
using System.Drawing;
using TORLELIX.ModelInterface.Common;
using TORLELIX.Utility;

namespace TORLELIX.ModelInterface
{
    /// <summary>
    /// The device the editor works on: its configuration and its metadata.
    /// </summary>
    public interface IDeviceDataManager
    {
        IDeviceConfiguration ActiveDeviceConfiguration { get; }

        IDeviceMetaData ActiveDeviceMetaData { get; }
    }

    /// <summary>
    /// The CIP objects that make up one device's configuration.
    /// </summary>
    public interface IDeviceConfiguration
    {
        /// <summary>
        /// Every configuration object of the device.
        /// </summary>
        List<IConfigObject> DeviceConfig { get; }

        /// <summary>
        /// The safety configuration files among them.
        /// </summary>
        List<IConfigObject> SafetyConfig { get; }

        /// <summary>
        /// The object stored under a CIP key (see CIPDefConsts), or null.
        /// </summary>
        IConfigObject GetCIPObj(string key);

        /// <summary>
        /// Writes the safety configuration to the connected device.
        /// </summary>
        bool DownloadSafetyConfig();

        /// <summary>
        /// Tells listeners that the configuration objects were replaced (e.g. after an upload).
        /// </summary>
        void OnConfigurationChanged(object sender, EventArgs e);
    }

    /// <summary>
    /// Facts about the device type and firmware revision.
    /// </summary>
    public interface IDeviceMetaData
    {
        string CatalogId { get; }

        MajorMinorRevision BelmemexFWRevision { get; }

        /// <summary>
        /// Resource key of the function block definitions for this revision.
        /// </summary>
        string FunctionBlockDefinitionFileName { get; }

        uint SMFMaxInstanceCount { get; }

        uint SOFMaxInstanceCount { get; }

        int SlotCount { get; }

        /// <summary>
        /// The plug-in slots, in slot order.
        /// </summary>
        IList<ISlotMetaData> Slots { get; }

        bool IsFeatureSupported(FeatureMatrix feature);
    }

    /// <summary>
    /// A plug-in slot: where its terminals start in the device's terminal numbering.
    /// </summary>
    public interface ISlotMetaData
    {
        int InputStartIndex { get; }
    }

    /// <summary>
    /// Identifies a supported device type.
    /// </summary>
    public class DeviceUniqueKey
    {
        public DeviceUniqueKey(string catalogId, Bitmap icon)
        {
            CatalogID = catalogId;
            Icon = icon;
        }

        public string CatalogID { get; private set; }

        public Bitmap Icon { get; private set; }
    }

    public interface IDeviceProfile
    {
        List<MajorMinorRevision> SupportedFirmwareRevisions { get; }
    }

    /// <summary>
    /// The host's device profiles, a service of the shell; the GUID names it to the shell's service lookup (Mono gives
    /// none to a type without one).
    /// </summary>
    [System.Runtime.InteropServices.Guid("e0b19a8b-f702-4f1e-bb17-78081b3bcf3b")]
    public interface IDeviceProfileManager
    {
        List<DeviceUniqueKey> GetSupportedDevices();

        IDeviceProfile GetDeviceProfile(string catalogId);

        List<string> GetDependencyKeys(string catalogId);
    }

    /// <summary>
    /// Marks an error task reported by the editor.
    /// </summary>
    public interface IErrorTask
    {
    }
}
