using System;
using System.Drawing;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using SELDALOR.Expansion.IFx;
using SELDALOR.Expansion.IQx;
using SELDALOR.Expansion.IRT4;
using SELDALOR.Expansion.OF4;
using SELDALOR.IOFramework;
using TorvaZa.ConnectedComponentsWorkbench.CCWUIAutoProvider;
using Xunit;

namespace IOFramework.Tests
{
    public class ExpansionPageTests
    {
        // The shell is there first, as in the workbench: it hands the SDK its stand-in for WPF before anything asks.
        private readonly VsShellHost.ShellHost shell = VsShellHost.ShellHost.Instance;

        /// <summary>
        /// The IQ16 page manager loads its module profile, lists its pages and shows its input page in
        /// a form; a new off-to-on time lands in the configuration data its module's accessor holds.
        /// </summary>
        [Fact]
        public void IQ16PageMgr_InputTimeIsWrittenToTheModuleConfigData()
        {
            IIOModule module = new IQ16PageMgr().Modules.Single();
            var mgr = new IQ16PageMgr(IOModuleManagerCreator.GetIOModuleManagerInstance(), module);

            Assert.Equal("2085-IQ16", mgr.CatalogName);
            Assert.Equal(2, mgr.PageInfoInstances.Count);
            var page = (ConfigPageBase)mgr.GetConfigPage(mgr.DefaultPageID, mgr.CatalogName, new Version(1, 0));
            using (var form = new Form { ClientSize = new Size(600, 300) })
            {
                page.Dock = DockStyle.Fill;
                form.Controls.Add(page);
                form.Show();
                Application.DoEvents();
                var offToOn = (ComboBox)page.Controls.Find("cbOffToOn0", true).Single();
                offToOn.SelectedIndex = 3;
                Application.DoEvents();
            }

            var written = (byte[])module.DataAccessor.GetConfigItemValue(Definitions.IOConfigDataName);
            Assert.Equal(3, written[0] & 0x0F);
            Assert.True(mgr.IsDirty);
        }

        /// <summary>
        /// The IRT4 page manager shows its channel 0 page; a new sensor type lands in channel 0's
        /// configuration word of its module's data.
        /// </summary>
        [Fact]
        public void IRT4PageMgr_Channel0SensorTypeIsWrittenToTheModuleConfigData()
        {
            IIOModule module = new IRT4PageMgr().Modules.Single();
            var mgr = new IRT4PageMgr(IOModuleManagerCreator.GetIOModuleManagerInstance(), module);

            Assert.Equal(5, mgr.PageInfoInstances.Count);
            var page = (ConfigPageBase)mgr.GetConfigPage(mgr.DefaultPageID, mgr.CatalogName, new Version(1, 0));
            using (var form = new Form { ClientSize = new Size(700, 500) })
            {
                form.Controls.Add(page);
                form.Show();
                Application.DoEvents();
                var sensor = (ComboBox)page.Controls.Find("cmbSensor", true).Single();
                sensor.SelectedIndex = sensor.Items.Count - 1;
                Application.DoEvents();
            }

            var written = (byte[])module.DataAccessor.GetConfigItemValue(Definitions.IOConfigDataName);
            Assert.NotEqual(0u, BitConverter.ToUInt32(written, 0));
        }

        /// <summary>
        /// The IF4 page manager shows its channel 0 page (its custom controls are UI Automation
        /// providers: the stand-in answers for UI Automation under Mono); a new input range lands in
        /// the high nibble of channel 0's configuration word of its module's data.
        /// </summary>
        [Fact]
        public void IF4PageMgr_Channel0InputRangeIsWrittenToTheModuleConfigData()
        {
            UIAutomation.UIAutomationHost.Install();
            IIOModule module = new IF4PageMgr().Modules.Single();
            // The module's stored configuration (the profile's is all zeros, no range): channel 0 enabled at
            // 4-20mA, raw data, with that range's default alarms HH, H, LL and L.
            var stored = (byte[])module.DataAccessor.GetConfigItemValue(Definitions.IOConfigDataName);
            stored[0] = 0x20;
            stored[1] = 0x80;
            BitConverter.GetBytes((short)32767).CopyTo(stored, 10);
            BitConverter.GetBytes((short)29086).CopyTo(stored, 18);
            BitConverter.GetBytes((short)-32768).CopyTo(stored, 26);
            BitConverter.GetBytes((short)-29822).CopyTo(stored, 34);
            var mgr = new IF4PageMgr(IOModuleManagerCreator.GetIOModuleManagerInstance(), module);

            var page = (ConfigPageBase)mgr.GetConfigPage(mgr.DefaultPageID, mgr.CatalogName, new Version(1, 0));
            using (var form = new Form { ClientSize = new Size(700, 500) })
            {
                form.Controls.Add(page);
                form.Show();
                Application.DoEvents();
                var range = (ComboBox)page.Controls.Find("cmbInputRange", true).Single();
                Assert.Equal(1, range.SelectedIndex);
                Assert.True(range.Enabled);
                range.SelectedIndex = 3;
                Application.DoEvents();
            }

            var written = (byte[])module.DataAccessor.GetConfigItemValue(Definitions.IOConfigDataName);
            Assert.Equal(0x4, written[0] >> 4);
            Assert.True(mgr.IsDirty);
        }

        /// <summary>
        /// The IF4/OF4 pages' numeric box takes a value before it is added to a page.
        /// </summary>
        [Fact]
        public void CommonNumericUpDown_TakesAValueBeforeItHasAParent()
        {
            UIAutomation.UIAutomationHost.Install();
            using (NumericUpDown box = NewCommonNumericUpDown())
            {
                box.Value = 5;
                Assert.Equal(5, box.Value);
            }
        }

        /// <summary>
        /// The IF4/OF4 pages' numeric box takes a text before it is added to a page.
        /// </summary>
        [Fact]
        public void CommonNumericUpDown_TakesATextBeforeItHasAParent()
        {
            UIAutomation.UIAutomationHost.Install();
            using (NumericUpDown box = NewCommonNumericUpDown())
            {
                box.Text = "7";
                Assert.Equal("7", box.Text);
            }
        }

        /// <summary>
        /// An emptied numeric box whose Minimum lies above zero takes its Minimum, the allowed value
        /// nearest zero, when it loses focus.
        /// </summary>
        [Fact]
        public void CommonNumericUpDown_EmptiedBoxTakesItsMinimumAboveZeroOnLeaving()
        {
            UIAutomation.UIAutomationHost.Install();
            using (var form = new Form())
            {
                NumericUpDown box = NewCommonNumericUpDown();
                var next = new TextBox { Top = 40 };
                form.Controls.Add(box);
                form.Controls.Add(next);
                box.Minimum = 1;
                box.Value = 5;
                form.Show();
                Application.DoEvents();
                box.Focus();
                box.Text = "";
                next.Focus();
                Application.DoEvents();
                Assert.Equal(1, box.Value);
            }
        }

        // Made outside the test methods: the box's type loads only once the stand-in answers for UI Automation.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static NumericUpDown NewCommonNumericUpDown()
        {
            return new CommonNumericUpDown();
        }

        /// <summary>
        /// The IF4 page manager lists its channel pages; an enabled channel whose high-high alarm lies
        /// above its range is reported by the validator, a disabled one is not checked.
        /// </summary>
        [Fact]
        public void IF4PageMgr_ValidatorReportsAnAlarmOutOfRange()
        {
            var mgr = new IF4PageMgr();
            Assert.Equal(5, mgr.PageInfoInstances.Count);
            var data = (byte[])mgr.DefaultConfigData.Clone();
            BitConverter.GetBytes((short)30000).CopyTo(data, 10);
            Assert.Empty(mgr.ValidateConfigData(data));

            data[0] = 0x10;
            data[1] = 0x81;
            var errors = mgr.ValidateConfigData(data);

            Assert.Contains(errors, e => e.Contains("HH Alarm Out Max Range"));
        }

        /// <summary>
        /// The OF4 page manager loads its module profile and lists its channel pages; an enabled
        /// channel whose high clamp lies above its engineering-unit range is reported by the
        /// validator, a disabled one is not checked.
        /// </summary>
        [Fact]
        public void OF4PageMgr_ValidatorReportsAClampOutOfRange()
        {
            var mgr = new OF4PageMgr();
            Assert.Equal("2085-OF4", mgr.CatalogName);
            Assert.Equal(5, mgr.PageInfoInstances.Count);
            var data = (byte[])mgr.DefaultConfigData.Clone();
            data[0] = 0x80;
            BitConverter.GetBytes((short)30000).CopyTo(data, 8);
            Assert.Empty(mgr.ValidateConfigData(data));

            data[1] = 0x91;
            var errors = mgr.ValidateConfigData(data);

            Assert.Contains(errors, e => e.Contains("H Clamp Out Max Range"));
        }

        /// <summary>
        /// An enabled OF4 channel with its high clamp on, and an enabled IF4 channel, whose range code is 0
        /// (none of the four ranges) have no bounds to be checked against: the validators report nothing.
        /// </summary>
        [Fact]
        public void ExpansionValidators_PassAnEnabledChannelWithoutARange()
        {
            var of4 = new OF4PageMgr();
            var output = (byte[])of4.DefaultConfigData.Clone();
            output[0] = 0x80;
            output[1] = 0x90;
            Assert.Empty(of4.ValidateConfigData(output));

            var if4 = new IF4PageMgr();
            var input = (byte[])if4.DefaultConfigData.Clone();
            input[1] = 0x81;
            Assert.Empty(if4.ValidateConfigData(input));
        }
    }
}
