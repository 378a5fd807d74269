using System;
using TORLELIX.ExtensionModules.Modules;
using TORLELIX.ModuleExtensionInterface;
using TORLELIX.ServicesProvider;
using Xunit;

namespace SafetyEditor.Tests
{
    /// <summary>
    /// Joins the collection whose definition disables parallel runs: every test here replaces
    /// services on the shared BelmemexServicesProvider.Instance, and parallel tests would overwrite
    /// each other's registrations.
    /// </summary>
    [Collection("Belmemex services")]
    public class PluginViewTests
    {
        private class EthernetModule : IEthernetModule
        {
            public ModuleIOInfo ModuleIOInfo { get { return new ModuleIOInfo(0, 0); } }
            public ModuleIdentity Identity { get { return new ModuleIdentity("V", "ENET", "1.1"); } }
            public bool IsEthernetModule() { return true; }
            public string IPAddress { get; set; }
            public string SubnetMask { get; set; }
            public string Gateway { get; set; }
        }

        /// <summary>
        /// One object serves as both the manager and its active configuration, and only slot 1
        /// holds a module; any other slot gives null.
        /// </summary>
        private class PluginConfiguration : IPluginConfiguration, IModuleExtensionManager
        {
            public IModule Module { get; set; }
            public IPluginConfiguration ActiveConfig { get { return this; } }
            public IModule GetModule(int slotIndex) { return slotIndex == 1 ? Module : null; }
            public ushort GetDebounceValue(int slotIndex, int terminalNumber) { return 0; }
            public void SetDebounceValue(int slotIndex, int terminalNumber, ushort value) { }
            public event EventHandler<PluginEventArgs> ModuleAddedEvent { add { } remove { } }
            public event EventHandler<PluginEventArgs> ModuleRemovedEvent { add { } remove { } }
        }

        [Fact]
        public void DeletingTheEthernetPlugInViewResetsTheModulesIPSettings()
        {
            var module = new EthernetModule { IPAddress = "192.168.1.5", SubnetMask = "255.255.255.0", Gateway = "192.168.1.1" };
            BelmemexServicesProvider.Instance.AddService(typeof(IModuleExtensionManager), new PluginConfiguration { Module = module });
            try
            {
                // Slot 1 is the only slot for which the fake manager returns the module.
                new EthernetConfigViewCreator(1).Delete();

                Assert.Equal("0.0.0.0", module.IPAddress);
                Assert.Equal("0.0.0.0", module.SubnetMask);
                Assert.Equal("0.0.0.0", module.Gateway);
            }
            finally
            {
                // Clears the registration even when an assertion fails, so later tests in the
                // collection never pick up this fake manager.
                BelmemexServicesProvider.Instance.AddService(typeof(IModuleExtensionManager), null);
            }
        }
    }
}
