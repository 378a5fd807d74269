using System;
using System.Windows.Forms;
using BRIROTO.ActionButton;
using BRIROTO.GUI.IBaseUserControl;
using Xunit;

namespace DriveGui1.Tests
{
    // J029: a toolbar button bound to a port opens its view as a modal form, or asks the host for it.
    public class ActionButtonTests
    {
        /// <summary>
        /// The smallest view the button can open; it keeps the port it is given.
        /// </summary>
        public class PortView : UserControl, IBaseUserControl
        {
            public ModulePort CurrentModulePort { get; set; }
            public string DisplayTitle { get { return "View"; } }
            public string DisplayCaption { get; set; }
            public bool isOKToClose() { return true; }
            public string HelpContext { get { return string.Empty; } }
            public event EventHandler OnHelpContextChanged { add { } remove { } }
        }

        // A Properties button as a device part derives it: supported, opening PortView.
        class ViewButton : PropertiesActionButton
        {
            public ViewButton() { Supported = true; m_typeofUserControl = typeof(PortView); }
            public override bool WindowHasApplyButton { get { return true; } }
        }

        [Fact]
        public void ClickOpensModalFormTitledWithDeviceNameOnThePort()
        {
            var host = new TestHost();
            var port = new ModulePort(0, true, null, null, host);
            var button = new ViewButton { UDCHost = host, CurrentModulePort = port, DeviceName = "Drive1" };
            string title = null;
            ModulePort shownPort = null;
            // PerformClick blocks in the modal loop. This WinForms timer ticks inside that loop,
            // reads the form and closes it, which lets PerformClick return.
            var timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                foreach (Form f in Application.OpenForms)
                {
                    // The modal form holds the view as its only control.
                    if (f.Controls.Count == 1 && f.Controls[0] is PortView)
                    {
                        timer.Stop();
                        title = f.Text;
                        shownPort = ((PortView)f.Controls[0]).CurrentModulePort;
                        f.Close();
                        return;
                    }
                }
            };
            timer.Start();
            button.PerformClick();
            timer.Dispose();

            Assert.Equal("Properties - Drive1", title);
            Assert.Same(port, shownPort);
            // Without host support bits the host is never asked for a view.
            Assert.Empty(host.Views);
        }

        // A button supported only while it has a port, as a device part derives its support from the port.
        class PortButton : PropertiesActionButton
        {
            public PortButton() { m_typeofUserControl = typeof(PortView); }
            public override ModulePort CurrentModulePort
            {
                get { return base.CurrentModulePort; }
                // Dropping the port turns support off.
                set { Supported = value != null; base.CurrentModulePort = value; }
            }
        }

        [Fact]
        public void ADeviceNameSetAfterThePortWentUnsupportedWithTheFormOpenIsTaken()
        {
            var host = new TestHost();
            var button = new PortButton { UDCHost = host, CurrentModulePort = new ModulePort(0, true, null, null, host), DeviceName = "Drive1" };
            var timer = new Timer { Interval = 50 };
            // the port goes unsupported while the modal form is open, which closes it
            timer.Tick += (s, e) => { timer.Stop(); button.CurrentModulePort = null; };
            timer.Start();
            button.PerformClick();
            timer.Dispose();

            // After the form closed because support dropped, the button still accepts a new name.
            button.DeviceName = "Drive2";
            Assert.Equal("Drive2", button.DeviceName);
        }

        [Fact]
        public void HostManagedViewIsAskedFromHostWithPersistenceFlag()
        {
            // With both bits set the host shows the view and is told it persists.
            var host = new TestHost { SupportBits = UDCHostSupportBits.HostManagesActionView | UDCHostSupportBits.OnScreenManagerHostIsPersistant };
            var port = new ModulePort(1, false, null, null, host);
            var button = new ViewButton { UDCHost = host, CurrentModulePort = port, DeviceName = "Drive1" };

            button.PerformClick();

            var view = Assert.Single(host.Views);
            Assert.Equal(typeof(PortView), view.Item1);
            Assert.Same(port, view.Item2);
            Assert.Equal("Drive1", view.Item3);
            Assert.True(view.Item4);
            // The button keeps the view ID that the host returns.
            Assert.Equal(1, button.HostActionViewID);
        }
    }
}
