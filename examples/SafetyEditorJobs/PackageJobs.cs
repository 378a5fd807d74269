using System;
using System.Collections.Generic;
using BelmemexRelaySimulator;
using TORLELIX.ModelInterface;
using TORLELIX.ModelInterface.Common;
using TORLELIX.ModelInterface.Comms;
using TORLELIX.SLE.Interfaces;
using TORLELIX.Vsx;
using TORLELIX.Vsx.Nodes;
using ZalveLia.Acf.Core.Authoring;

namespace SafetyEditorJobs
{
    /// <summary>
    /// Plays the shell around the safety editor's package: hands it the device data layer as
    /// services, adds a relay node to a 440C_CR30 project and opens it, saves and reloads the
    /// project, then runs the package's connect, download and upload commands against the relay.
    /// </summary>
    internal static class PackageJobs
    {
        private class HostServices : Dictionary<Type, object>, IServiceProvider
        {
            public object GetService(Type serviceType)
            {
                object service;
                return TryGetValue(serviceType, out service) ? service : null;
            }
        }

        public static void Run()
        {
            DeviceConfiguration deviceConfig = new DeviceConfiguration();
            SimulatedRelay relay = new SimulatedRelay();
            BELMEMEXPackage.RegisterEditorServices(new HostServices
            {
                { typeof(IDeviceDataManager), new DeviceDataManager(deviceConfig, new DeviceMetaData()) },
                { typeof(IOnlineSession), new OnlineSession(new Dictionary<string, SimulatedRelay> { { "USB\\CR30", relay } }, deviceConfig, "USB\\CR30") }
            });

            BELMEMEXLibrary library = new BELMEMEXLibrary();
            AcfProject project = new AcfProject(library);
            string nodeId;
            new BELMEMEXNodeType().AddBELMEMEXViaCatalog(project.FindTreeNode(library), "440C-CR30-22BBB", out nodeId);
            BELMEMEXNode node = (BELMEMEXNode)project.FindTreeNode(library).Nodes[0];
            ISafetyLogicEditorModelV7 model = (ISafetyLogicEditorModelV7)node.Open();
            Console.WriteLine("package: node {0} ({1}) opened, model {2}", node.Caption, nodeId, model.GetType().Name);

            model.AppConfigPart1.SetSMFParams(new SMFParams { Type = 2, Param0 = FWMatrixHelper.ConvertTestSourcesToSMFParam0(12, 0, 0) }, 0);
            model.FBAliasConfig.SetSMFAlias(0, "EStop_1");
            library.Save();
            ((ISLEDataManager)TORLELIX.ServicesProvider.BelmemexServicesProvider.Instance.GetServiceProvider(typeof(ISLEDataManager))).CleanUp();
            model = (ISafetyLogicEditorModelV7)node.Open();
            Console.WriteLine("package: reloaded SMF 0 type {0}, alias {1}", model.AppConfigPart1.GetSMFParams(0).Type, model.FBAliasConfig.GetSMFAlias(0));

            OnlineCommandHandlers commands = new OnlineCommandHandlers();
            commands.OnConnect(null, EventArgs.Empty);
            Console.WriteLine("package: connect {0}", commands.LastActionSucceeded);
            commands.OnDownload(null, EventArgs.Empty);
            Console.WriteLine("package: download {0}, relay SMF 0 type {1}", commands.LastActionSucceeded,
                relay.Read(CIPDefConsts.CIP_APPConfigPart1FileA).ConfigUserData[0]);
            model.AppConfigPart1.SetSMFParams(null, 0);
            commands.OnUpload(null, EventArgs.Empty);
            Console.WriteLine("package: upload {0}, SMF 0 type {1}", commands.LastActionSucceeded, model.AppConfigPart1.GetSMFParams(0).Type);
        }
    }
}
