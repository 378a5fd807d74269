// Plays the part of the shell at start-up for the activation package (119): the activation client is
// initialized, the licence is checked (the licence stand-in refuses it) and the feature matrix falls back to
// the standard edition, whose name the product then shows. Then, with a Micro850 of firmware 8 open (it has
// the run-mode feature), run-mode change (115, its package 070) stays off behind the refused licence.
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.IO;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Runtime.Serialization;
using Microsoft.VisualStudio.Shell;
using SELDALOR.ActivationPkg;
using SELDALOR.RunModeDownload;
using SELDALOR.RunModeDownload.Vsx;
using TorvaZa.ConnectedComponentsWorkbench.CCWSingletons;
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
using ZalveLia.Acf.Core.Rights;
using ZalveLia.VisualStudio.Util;

namespace ActivationExample
{
    internal static class Program
    {
        private static void Main()
        {
            var service = new ActivationService(null);
            object loader;
            string errMsg;
            Console.WriteLine("FTAInit: {0} {1}", service.FTAInit(out loader, null, out errMsg), errMsg);
            Console.WriteLine("Personalized: {0}", service.IsPersonalized());

            bool licensed = service.CheckActivation();
            Console.WriteLine("CheckActivation: {0}", licensed);

            var matrix = new AcfFeatureMatrix();
            if (!licensed)
            {
                FeatureMatrix.ChangeLicenseToStandard(matrix);
            }
            var global = matrix.GetGlobalFeatureMatrix();
            var licence = global.GetLocalFeatureMatrix(global.New(new Guid("2851E0AB-0586-44b9-9200-3D41406E1E06")));
            Console.WriteLine("Licence features: {0}, access {1}, developer edition: {2}", licence.Count,
                licence.FeaturePermissionAccess, FeatureMatrix.IsDeveloperEditionInstall);
            Console.WriteLine("Product: {0}", service.GetProductName());
            Activation.FTADispose(loader);

            RunModeChange();
        }

        private static void RunModeChange()
        {
            string folder = Path.Combine(Path.GetTempPath(), "ActivationExample");
            Directory.CreateDirectory(folder);
            CCWSingleton.Instance.AddServiceProvider(CCWSingleton.Provider_CCWBridgeManager, CCWBridgeManager.Instance);
            CCWBridgeManager.Instance.SetValue(CCWBridgeManagerConstants.MapfilePath, folder);
            ((DeviceInfo)DeviceInfo.Instance).Initialize(CIPProductID.ABPLCProductID("2080-LC50-24QWB", 136, new MajorMinorRevision("8.1")),
                "Controller", Path.Combine(folder, "Controller.cfg"));
            Console.WriteLine("Micro850 8.1 has the run-mode feature: {0}", RmdFacade.IsRmdFeatureExistingInDevice());
            Console.WriteLine("RmdFacade.IsDeveloperEdition: {0}, IsRmcSupported: {1}", RmdFacade.IsDeveloperEdition(),
                RmdFacade.GetRmdStatusQuerier().IsRmcSupported());

            // The shell's global services as the host hands them in: the command bars it proffers.
            var toolbar = new ShellObject();
            toolbar.Values["Visible"] = true;
            var proffer = new ShellObject();
            proffer.Values["FindCommandBar"] = toolbar.GetTransparentProxy();
            var services = new ServiceContainer();
            services.AddService(typeof(EnvDTE.IVsProfferCommands), (c, t) => proffer.GetTransparentProxy());
            VsServiceUtils.GlobalProvider = services;
            RmdFacade.UpdateRmdModeButtonStatus(null);
            Console.WriteLine("Run-mode buttons visible: {0}", toolbar.Values["Visible"]);
            VsServiceUtils.GlobalProvider = null;

            // 070's status handlers, as the shell queries them. The package's icons need ActiveX, which Mono
            // lacks, so it is not constructed; its status handlers read no field it sets up.
            var package = FormatterServices.GetUninitializedObject(typeof(RunModeDownloadVsxPackage));
            foreach (string handler in new[] { "QueryEnterRMDMode", "QueryEnterAccept", "QueryEnterCancel" })
            {
                var command = new OleMenuCommand((s, e) => { }, new CommandID(Guid.Empty, 0));
                command.BeforeQueryStatus += (EventHandler)Delegate.CreateDelegate(typeof(EventHandler), package,
                    typeof(RunModeDownloadVsxPackage).GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic));
                _ = command.OleStatus; // the shell's status query
                Console.WriteLine("{0}: visible {1}", handler, command.Visible);
            }
        }

        // A shell COM object (a command bar, the proffered command bars): a property set is kept, a
        // property or method read gives what is kept under its name.
        private sealed class ShellObject : RealProxy, IRemotingTypeInfo
        {
            public readonly Dictionary<string, object> Values = new Dictionary<string, object>();

            public ShellObject() : base(typeof(MarshalByRefObject))
            {
            }

            public string TypeName { get; set; }

            public bool CanCastTo(Type fromType, object o)
            {
                return true;
            }

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                string name = call.MethodName.StartsWith("get_") || call.MethodName.StartsWith("set_") ? call.MethodName.Substring(4) : call.MethodName;
                object value = null;
                if (call.MethodName.StartsWith("set_"))
                    Values[name] = call.Args[0];
                else
                    Values.TryGetValue(name, out value);
                return new ReturnMessage(value, call.Args, call.ArgCount, call.LogicalCallContext, call);
            }
        }
    }
}
