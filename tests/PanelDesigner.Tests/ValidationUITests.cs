using System;
using System.Data;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using JALROTIX.CommonLibrary.Runtime.TagManager;
using JALROTIX.PVcBridgePackage.Interfaces;
using JALROTIX.PVcBridgePackage.Interfaces.PVcTagManager;
using JALROTIX.PVcSettingsPackage;
using JALROTIX.PVcValidationUIPackage;
using JALROTIX.PVcValidationUIPackage.Interfaces;
using Microsoft.VisualStudio.Shell.Interop;
using VsShellHost;
using Xunit;

namespace PanelDesigner.Tests
{
    /// <summary>The validation package sited in the shell stand-in, over the bridge and the settings package.</summary>
    [Collection("Shell")]
    public class ValidationUITests
    {
        [Fact]
        public void ApplicationWithABadTagAddressListsTheError()
        {
            ShellHost shell = ShellHost.Instance;
            var bridge = BridgeTests.StartBridge();
            shell.Add(typeof(SPVcBridgeServices), bridge);
            // The settings package is sited first so that the settings service exists for the
            // comms call below.
            var settingsPackage = new PVcSettingsPackagePackage();
            ((IVsPackage)settingsPackage).SetSite(shell);
            ((ISettingsService)Microsoft.VisualStudio.Shell.Package.GetGlobalService(typeof(SSettingsService))).InitializeDefaultComms("df1");
            // Both tags get the same data type; only the second address is one the DF1 rules
            // reject.
            int good, bad;
            ((IPVcTagManager)bridge).AddExternalTag(new ExternalTag { DataType = 3 }, out good);
            ((IPVcTagManager)bridge).SetExternalTagProperty(good, "Address", "N7:0");
            ((IPVcTagManager)bridge).AddExternalTag(new ExternalTag { DataType = 3 }, out bad);
            ((IPVcTagManager)bridge).SetExternalTagProperty(bad, "Address", "X9:0");

            var package = new PVcValidationUIPackagePackage();
            ((IVsPackage)package).SetSite(shell);
            var validation = (IValidationUIService)Microsoft.VisualStudio.Shell.Package.GetGlobalService(typeof(SValidationUIService));
            var complete = new ManualResetEvent(false);
            // The handler is added before Validate so that a quick completion is not missed.
            validation.SubscribePVcValidationEvent<EventArgs>(PVcValidationUIPackageEventType.ValidationComplete, (s, e) => complete.Set());
            validation.Validate();
            // Validation finishes on another thread; the wait gives up after 10 seconds.
            Assert.True(complete.WaitOne(10000));
            // The results reach the window's grid through its UI thread's message queue.
            Application.DoEvents();

            var window = (ValidationToolWindow)package.FindToolWindow(typeof(ValidationToolWindow), 0, false);
            DataGridView grid = Find<DataGridView>((Control)window.Window);
            // Single: the good tag must not add a row.
            DataRow error = ((DataTable)grid.DataSource).Rows.Cast<DataRow>().Single();
            Assert.Equal("Tags", error["Location"]);
            // The bad tag was the second one added, hence "Tag2".
            Assert.Equal("Tag2: the address X9:0 is not valid", error["Description"]);
            Assert.Equal("Error", error["Type"]);
        }

        /// <summary>
        /// Depth-first search of the child controls, returning the first match or null. The parent
        /// itself is never tested.
        /// </summary>
        internal static T Find<T>(Control parent) where T : Control
        {
            foreach (Control child in parent.Controls)
            {
                T found = child as T ?? Find<T>(child);
                if (found != null)
                    return found;
            }
            return null;
        }
    }
}
