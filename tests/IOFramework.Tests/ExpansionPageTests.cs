using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using SELDALOR.Expansion.IFx;
using SELDALOR.Expansion.IQx;
using SELDALOR.Expansion.IRT4;
using SELDALOR.IOFramework;
using Xunit;

namespace IOFramework.Tests
{
    public class ExpansionPageTests
    {
        /// <summary>
        /// The IQ16 page manager loads its module profile, lists its pages and shows its input page in
        /// a form; a new off-to-on time lands in the configuration data its module's accessor holds.
        /// </summary>
        [Fact]
        public void IQ16PageMgr_InputTimeIsWrittenToTheModuleConfigData()
        {
            IIOModule module = new IQ16PageMgr().Modules.Single();
            var mgr = new IQ16PageMgr(null, module);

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
            var mgr = new IRT4PageMgr(null, module);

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
    }
}
