using System;

namespace TORLELIX.ModuleExtensionInterface
{
    /// <summary>
    /// The plug-in slots of the relay.
    /// </summary>
    public enum PluginSlotIndex
    {
        Slot0 = 0,
        Slot1 = 1
    }

    /// <summary>
    /// Terminals of one direction of a module.
    /// </summary>
    public class ModuleTerminalInfo
    {
        public ModuleTerminalInfo(int terminalNumber)
        {
            TerminalNumber = terminalNumber;
        }

        /// <summary>
        /// Number of usable terminals.
        /// </summary>
        public int TerminalNumber { get; private set; }
    }

    /// <summary>
    /// The usable inputs and outputs of a module.
    /// </summary>
    public class ModuleIOInfo
    {
        public ModuleIOInfo(int inputCount, int outputCount)
        {
            UsableInputInfo = new ModuleTerminalInfo(inputCount);
            UsableOutputInfo = new ModuleTerminalInfo(outputCount);
        }

        public ModuleTerminalInfo UsableInputInfo { get; private set; }

        public ModuleTerminalInfo UsableOutputInfo { get; private set; }
    }

    /// <summary>
    /// Who made a module, what it is and its firmware.
    /// </summary>
    public class ModuleIdentity
    {
        public ModuleIdentity(string vendor, string catalogNumber, string firmwareRevision)
        {
            Vendor = vendor;
            CatalogNumber = catalogNumber;
            FirmwareRevision = firmwareRevision;
        }

        public string Vendor { get; private set; }

        public string CatalogNumber { get; private set; }

        public string FirmwareRevision { get; private set; }
    }

    /// <summary>
    /// A plug-in module in a slot.
    /// </summary>
    public interface IModule
    {
        ModuleIOInfo ModuleIOInfo { get; }

        ModuleIdentity Identity { get; }

        bool IsEthernetModule();
    }

    /// <summary>
    /// An Ethernet plug-in module and its IP settings.
    /// </summary>
    public interface IEthernetModule : IModule
    {
        string IPAddress { get; set; }

        string SubnetMask { get; set; }

        string Gateway { get; set; }
    }

    public class PluginEventArgs : EventArgs
    {
        public PluginEventArgs(int slotIndex)
        {
            SlotIndex = slotIndex;
        }

        public int SlotIndex { get; private set; }
    }

    /// <summary>
    /// The modules plugged into the active device and their input debounce settings.
    /// </summary>
    public interface IPluginConfiguration
    {
        /// <summary>
        /// The module in the slot, or null when the slot is empty.
        /// </summary>
        IModule GetModule(int slotIndex);

        ushort GetDebounceValue(int slotIndex, int terminalNumber);

        void SetDebounceValue(int slotIndex, int terminalNumber, ushort value);

        event EventHandler<PluginEventArgs> ModuleAddedEvent;

        event EventHandler<PluginEventArgs> ModuleRemovedEvent;
    }

    public interface IModuleExtensionManager
    {
        IPluginConfiguration ActiveConfig { get; }
    }

    public static class ModuleUtil
    {
        public static bool IsEthernetModule(IModule module)
        {
            return module != null && module.IsEthernetModule();
        }
    }

    public static class FeatureMatrixHelper
    {
        /// <summary>
        /// Whether the active device supports Ethernet plug-ins; false when no device is registered.
        /// </summary>
        public static bool IsEthernetFeatureSupported
        {
            get
            {
                var dataManager = TORLELIX.ServicesProvider.BelmemexServicesProvider.Instance.GetServiceProvider(
                    typeof(TORLELIX.ModelInterface.IDeviceDataManager)) as TORLELIX.ModelInterface.IDeviceDataManager;
                return dataManager != null && dataManager.ActiveDeviceMetaData != null
                    && dataManager.ActiveDeviceMetaData.IsFeatureSupported(TORLELIX.ModelInterface.Common.FeatureMatrix.EthernetSupport);
            }
        }
    }
}
