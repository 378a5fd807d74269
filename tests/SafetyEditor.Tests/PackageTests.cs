using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using BelmemexRelaySimulator;
using SELDALOR.CatalogService;
using TORLELIX.Communication;
using TORLELIX.ModelInterface;
using TORLELIX.ModelInterface.Common;
using TORLELIX.ModelInterface.Comms;
using TORLELIX.ServicesProvider;
using TORLELIX.SLE.Interfaces;
using TORLELIX.SLE.Model;
using TORLELIX.Vsx;
using TORLELIX.Vsx.Nodes;
using ZalveLia.Acf.Core.Authoring;
using Xunit;

namespace SafetyEditor.Tests
{
    [Collection("Belmemex services")]
    public class PackageTests
    {
        private const string RelayPath = "USB\\CR30";

        /// <summary>
        /// Plays the shell: answers the device data layer's services by type.
        /// </summary>
        private class HostServices : Dictionary<Type, object>, IServiceProvider
        {
            public object GetService(Type serviceType)
            {
                object service;
                return TryGetValue(serviceType, out service) ? service : null;
            }
        }

        private class ProfileManager : IDeviceProfileManager
        {
            public List<DeviceUniqueKey> GetSupportedDevices()
            {
                return new List<DeviceUniqueKey> { new DeviceUniqueKey("440C-CR30-22BBB", new Bitmap(16, 16)), new DeviceUniqueKey("440C-CR30-22BBD", null) };
            }

            public IDeviceProfile GetDeviceProfile(string catalogId)
            {
                return null;
            }

            public List<string> GetDependencyKeys(string catalogId)
            {
                return new List<string>();
            }
        }

        private static DeviceConfiguration RegisterWithHost(SimulatedRelay relay)
        {
            DeviceConfiguration project = new DeviceConfiguration();
            HostServices host = new HostServices
            {
                { typeof(IDeviceDataManager), new DeviceDataManager(project, new DeviceMetaData()) },
                { typeof(IOnlineSession), new OnlineSession(new Dictionary<string, SimulatedRelay> { { RelayPath, relay } }, project, RelayPath) }
            };
            BELMEMEXPackage.RegisterEditorServices(host);
            return project;
        }

        private static BELMEMEXNode AddRelayNode()
        {
            AcfProject project = new AcfProject(new BELMEMEXLibrary());
            IAcfTreeNode projectNode = project.FindTreeNode(project.CamProject);
            string nodeId;
            Assert.True(new BELMEMEXNodeType().AddBELMEMEXViaCatalog(projectNode, "440C-CR30-22BBB", out nodeId));
            BELMEMEXNode node = (BELMEMEXNode)projectNode.Nodes[0];
            Assert.Equal(nodeId, node.UniqueId);
            return node;
        }

        private static ISLEDataManager SleData
        {
            get { return (ISLEDataManager)BelmemexServicesProvider.Instance.GetServiceProvider(typeof(ISLEDataManager)); }
        }

        [Fact]
        public void RegistrationTakesTheHostsDeviceServicesAndAddsTheEditorsDataManager()
        {
            DeviceConfiguration project = RegisterWithHost(new SimulatedRelay());

            Assert.IsType<SLEDataManager>(SleData);
            Assert.Same(project, ((IDeviceDataManager)BelmemexServicesProvider.Instance.GetServiceProvider(typeof(IDeviceDataManager))).ActiveDeviceConfiguration);
            Assert.NotNull(BelmemexServicesProvider.Instance.GetServiceProvider(typeof(IOnlineSession)));
            Assert.Null(BelmemexServicesProvider.Instance.GetServiceProvider(typeof(IDeviceProfileManager)));
        }

        [Fact]
        public void CatalogListsEachSupportedRelayForTheRelayProject()
        {
            BelmemexServicesProvider.Instance.AddService(typeof(IDeviceProfileManager), new ProfileManager());
            try
            {
                Type catalogType = typeof(BELMEMEXPackage).Assembly.GetType("TORLELIX.Vsx.BELMEMEXCatalogService");
                IDeviceCatalog catalog = (IDeviceCatalog)Activator.CreateInstance(catalogType, true);

                List<IDeviceCatalogItem> items = catalog.GetCatalogItems();

                Assert.Equal(new[] { "440C-CR30-22BBB", "440C-CR30-22BBD" }, items.Select(i => i.Name));
                Assert.All(items, i => Assert.Equal(typeof(BELMEMEXLibrary), i.CamType));
                Assert.All(items, i => Assert.Equal("BELMEMEX", i.Category));
                Assert.IsType<BELMEMEXBrowserItemDependency>(((IDeviceCatalogDependencyItem)items[0]).BrowserItemDependency);
                Assert.Single(((IHelpAbout)catalog).GetHelpAboutInformation());
            }
            finally
            {
                BelmemexServicesProvider.Instance.AddService(typeof(IDeviceProfileManager), null);
            }
        }

        [Fact]
        public void RelayNodeOpensTheDevicesLogicAndKeepsItThroughSaveAndReload()
        {
            RegisterWithHost(new SimulatedRelay());
            SafetyLogicEditorModelV7 stored = new SafetyLogicEditorModelV7();
            SafetyLogicSetup.BuildLogic(stored);
            stored.SaveSafetyConfigFiles();
            BELMEMEXNode node = AddRelayNode();

            ISafetyLogicEditorModelV7 model = Assert.IsAssignableFrom<ISafetyLogicEditorModelV7>(node.Open());
            Assert.Equal(2, model.AppConfigPart1.GetSMFParams(0).Type);
            Assert.Same(model, SleData.ActiveModel);

            model.FBAliasConfig.SetSMFAlias(0, "EStop_2");
            BELMEMEXLibrary library = (BELMEMEXLibrary)node.Selection.CamProject;
            library.IsDirty = true;
            library.Save();
            Assert.False(library.IsDirty);
            SleData.CleanUp();

            ISafetyLogicEditorModelV7 reloaded = (ISafetyLogicEditorModelV7)node.Open();
            Assert.NotSame(model, reloaded);
            Assert.Equal("EStop_2", reloaded.FBAliasConfig.GetSMFAlias(0));
        }

        [Fact]
        public void CommandsConnectThenDownloadAndUploadTheLogic()
        {
            SimulatedRelay relay = new SimulatedRelay();
            DeviceConfiguration project = RegisterWithHost(relay);
            BELMEMEXNode node = AddRelayNode();
            ISafetyLogicEditorModelV7 model = (ISafetyLogicEditorModelV7)node.Open();
            SafetyLogicSetup.BuildLogic((SafetyLogicEditorModelV7)model);
            OnlineCommandHandlers commands = new OnlineCommandHandlers();

            commands.OnConnect(null, EventArgs.Empty);
            Assert.True(commands.LastActionSucceeded);
            commands.OnDownload(null, EventArgs.Empty);
            Assert.True(commands.LastActionSucceeded);
            Assert.Equal(((CipFile)project.GetCIPObj(CIPDefConsts.CIP_APPConfigPart1FileA)).ConfigUserData,
                         relay.Read(CIPDefConsts.CIP_APPConfigPart1FileA).ConfigUserData);

            model.AppConfigPart1.SetSMFParams(null, 0);
            commands.OnUpload(null, EventArgs.Empty);
            Assert.True(commands.LastActionSucceeded);
            Assert.Equal(2, model.AppConfigPart1.GetSMFParams(0).Type);
        }
    }
}
