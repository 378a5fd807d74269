using System;
using System.ComponentModel.Design;
using System.IO;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.Serialization;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using Microsoft.VisualStudio.Shell;
using SELDALOR.RunModeDownload;
using SELDALOR.RunModeDownload.Vsx;
using TorvaZa.ConnectedComponentsWorkbench.CCWSingletons;
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
using Xunit;
using ZalveLia.VisualStudio.Util;

namespace Activation.Tests
{
    /// <summary>
    /// The run-mode toolbar and commands behind the refusing licence, with a Micro850 of firmware 8
    /// open, which has the run-mode feature: only the licence keeps them away.
    /// </summary>
    public class RunModeButtonsTests
    {
        public RunModeButtonsTests()
        {
            string folder = Path.Combine(Path.GetTempPath(), "Activation.Tests");
            Directory.CreateDirectory(folder);
            CCWSingleton.Instance.AddServiceProvider(CCWSingleton.Provider_CCWBridgeManager, CCWBridgeManager.Instance);
            CCWBridgeManager.Instance.SetValue(CCWBridgeManagerConstants.MapfilePath, folder);
            ((DeviceInfo)DeviceInfo.Instance).Initialize(CIPProductID.ABPLCProductID("2080-LC50-24QWB", 136, new MajorMinorRevision("8.1")),
                "Controller", Path.Combine(folder, "Controller.cfg"));
            Assert.True(RmdFacade.IsRmdFeatureExistingInDevice());
        }

        [Fact]
        public void TheRunModeToolbarIsHidden()
        {
            var toolbar = new ShellObject();
            toolbar.Values["Visible"] = true;
            var proffer = new ShellObject();
            proffer.Values["FindCommandBar"] = toolbar.GetTransparentProxy();
            // The shell's global services as the host hands them in: the command bars it proffers.
            VsServiceUtils.GlobalProvider = new ServiceContainer();
            ((ServiceContainer)VsServiceUtils.GlobalProvider).AddService(typeof(EnvDTE.IVsProfferCommands), (c, t) => proffer.GetTransparentProxy());
            try
            {
                RmdFacade.UpdateRmdModeButtonStatus(null);
                Assert.Equal(false, toolbar.Values["Visible"]);
            }
            finally
            {
                VsServiceUtils.GlobalProvider = null;
            }
        }

        [Theory]
        [InlineData("QueryEnterRMDMode")]
        [InlineData("QueryEnterAccept")]
        [InlineData("QueryEnterCancel")]
        public void TheEnterAcceptAndCancelCommandsAreNotVisible(string statusHandler)
        {
            // The package's icons need ActiveX, which Mono lacks, so it is not constructed; its
            // status handlers read no field it sets up.
            var package = FormatterServices.GetUninitializedObject(typeof(RunModeDownloadVsxPackage));
            var command = new OleMenuCommand((s, e) => { }, new CommandID(Guid.Empty, 0));
            command.BeforeQueryStatus += (EventHandler)Delegate.CreateDelegate(typeof(EventHandler), package,
                typeof(RunModeDownloadVsxPackage).GetMethod(statusHandler, BindingFlags.Instance | BindingFlags.NonPublic));
            Assert.True(command.Visible);
            _ = command.OleStatus; // the shell's status query
            Assert.False(command.Visible);
        }

        // A shell COM object (a command bar, the proffered command bars): a property set is kept, a
        // property or method read gives what is kept under its name.
        private sealed class ShellObject : RealProxy, IRemotingTypeInfo
        {
            public readonly System.Collections.Generic.Dictionary<string, object> Values = new System.Collections.Generic.Dictionary<string, object>();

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
