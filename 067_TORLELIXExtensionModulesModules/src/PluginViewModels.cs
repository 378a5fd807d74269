using System.ComponentModel;
using TORLELIX.ModuleExtensionInterface;
using TORLELIX.ServicesProvider;

namespace TORLELIX.ExtensionModules.Modules
{
    /// <summary>
    /// View model of a plug-in slot: the module the active configuration holds there.
    /// </summary>
    public abstract class PluginViewModelBase : INotifyPropertyChanged
    {
        protected PluginViewModelBase(int slotIndex)
        {
            SlotIndex = slotIndex;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public int SlotIndex { get; private set; }

        /// <summary>
        /// The module in the slot, or null when no configuration is registered or the slot is empty.
        /// </summary>
        public IModule Module
        {
            get
            {
                // The module is looked up on every get, so a change of active configuration shows
                // at once. Vendor, CatalogNumber and FirmwareRevision each look it up twice.
                var manager = BelmemexServicesProvider.Instance.GetServiceProvider(typeof(IModuleExtensionManager)) as IModuleExtensionManager;
                // Null when the service is missing or not an IModuleExtensionManager, or when no
                // configuration is active.
                return manager == null || manager.ActiveConfig == null ? null : manager.ActiveConfig.GetModule(SlotIndex);
            }
        }

        public string Vendor
        {
            // Identity is read without a null check once a module is present.
            get { return Module == null ? string.Empty : Module.Identity.Vendor; }
        }

        public string CatalogNumber
        {
            get { return Module == null ? string.Empty : Module.Identity.CatalogNumber; }
        }

        public string FirmwareRevision
        {
            get { return Module == null ? string.Empty : Module.Identity.FirmwareRevision; }
        }

        /// <summary>
        /// Puts the slot's settings back to their defaults.
        /// </summary>
        public virtual void ResetConfig()
        {
        }

        protected void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
    }

    public class DigitalPluginViewModel : PluginViewModelBase
    {
        public DigitalPluginViewModel(int slotIndex)
            : base(slotIndex)
        {
        }
    }
}

namespace TORLELIX.ExtensionModules.Modules.Ethernet
{
    /// <summary>
    /// View model of an Ethernet plug-in: its IP settings, read-only when the page only shows them.
    /// </summary>
    public class EthernetPluginViewModel : PluginViewModelBase
    {
        public const string DefaultAddress = "0.0.0.0";

        public EthernetPluginViewModel(int slotIndex)
            : base(slotIndex)
        {
        }

        /// <summary>
        /// The setters never check IsReadOnly.
        /// </summary>
        public bool IsReadOnly { get; set; }

        private IEthernetModule EthernetModule
        {
            // Null also when the slot holds a module that is not an IEthernetModule.
            get { return Module as IEthernetModule; }
        }

        public string IPAddress
        {
            get { return EthernetModule == null ? DefaultAddress : EthernetModule.IPAddress; }
            set { SetValue(value, (m, v) => m.IPAddress = v, "IPAddress"); }
        }

        public string SubnetMask
        {
            get { return EthernetModule == null ? DefaultAddress : EthernetModule.SubnetMask; }
            set { SetValue(value, (m, v) => m.SubnetMask = v, "SubnetMask"); }
        }

        public string Gateway
        {
            get { return EthernetModule == null ? DefaultAddress : EthernetModule.Gateway; }
            set { SetValue(value, (m, v) => m.Gateway = v, "Gateway"); }
        }

        /// <summary>
        /// This goes through the setters, so each change raises PropertyChanged. Without an
        /// Ethernet module, it does nothing.
        /// </summary>
        public override void ResetConfig()
        {
            IPAddress = DefaultAddress;
            SubnetMask = DefaultAddress;
            Gateway = DefaultAddress;
        }

        private void SetValue(string value, System.Action<IEthernetModule, string> set, string name)
        {
            var module = EthernetModule;
            // Without an Ethernet module the value is dropped and no change is raised. The getter
            // keeps returning DefaultAddress.
            if (module != null)
            {
                set(module, value);
                // This is raised after the module is updated, so bindings read the new value.
                OnPropertyChanged(name);
            }
        }
    }
}
