// Plays the controller's part for the expansion module pages: the page manager of the IQ16 digital
// input module lists its pages, shows its input page in a form (saved as a picture when a file is
// given), sets an input's off-to-on time and prints the module's configuration data; the IRT4
// manager shows its channel 0 page and takes a new sensor type; the IF4 and OF4 analog managers
// list their pages and their validators check a channel whose alarm or clamp lies out of range; the
// IF4 manager shows its channel 0 page (saved as a picture when a second file is given) and takes a
// new input range; the OF4 manager shows its channel 0 page and takes a new output range.
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using SELDALOR.Expansion.IFx;
using SELDALOR.Expansion.IQx;
using SELDALOR.Expansion.IRT4;
using SELDALOR.Expansion.OF4;
using SELDALOR.IOFramework;

namespace ExpansionPages
{
    internal static class Program
    {
        [STAThread]
        private static int Main(string[] args)
        {
            IIOModule module = new IQ16PageMgr().Modules.Single();
            var mgr = new IQ16PageMgr(IOModuleManagerCreator.GetIOModuleManagerInstance(), module);
            foreach (ModulePageInfo info in mgr.PageInfoInstances.Values)
            {
                Console.WriteLine("Page {0}: {1}", info.PageID, info.DisplayName);
            }

            var page = (ConfigPageBase)mgr.GetConfigPage(mgr.DefaultPageID, mgr.CatalogName, new Version(1, 0));
            using (var form = new Form { Text = page.PageName, ClientSize = new Size(600, 300) })
            {
                page.Dock = DockStyle.Fill;
                form.Controls.Add(page);
                form.Show();
                Application.DoEvents();
                ((ComboBox)page.Controls.Find("cbOffToOn0", true).Single()).SelectedIndex = 3;
                Application.DoEvents();
                if (args.Length > 0)
                {
                    using (var bitmap = new Bitmap(form.Width, form.Height))
                    using (var graphics = Graphics.FromImage(bitmap))
                    {
                        graphics.CopyFromScreen(form.Location, Point.Empty, form.Size);
                        bitmap.Save(args[0]);
                    }
                }
            }
            Console.WriteLine("{0} config data: {1}", mgr.CatalogName,
                BitConverter.ToString((byte[])module.DataAccessor.GetConfigItemValue(Definitions.IOConfigDataName)));

            IIOModule rtd = new IRT4PageMgr().Modules.Single();
            var irt4 = new IRT4PageMgr(IOModuleManagerCreator.GetIOModuleManagerInstance(), rtd);
            var channel0 = (ConfigPageBase)irt4.GetConfigPage(irt4.DefaultPageID, irt4.CatalogName, new Version(1, 0));
            using (var form = new Form { Text = channel0.PageName, ClientSize = new Size(700, 500) })
            {
                form.Controls.Add(channel0);
                form.Show();
                Application.DoEvents();
                var sensor = (ComboBox)channel0.Controls.Find("cmbSensor", true).Single();
                sensor.SelectedIndex = sensor.Items.Count - 1;
                Application.DoEvents();
                Console.WriteLine("{0} channel 0 sensor {1}: {2}", irt4.CatalogName, sensor.SelectedItem,
                    BitConverter.ToString((byte[])rtd.DataAccessor.GetConfigItemValue(Definitions.IOConfigDataName), 0, 4));
            }

            // The OF4 channel 0 page (UI Automation providers too). Stored configuration: channel 0 enabled at
            // 4-20mA, raw data, that range's default clamps; the user picks the last output range.
            UIAutomation.UIAutomationHost.Install();
            IIOModule analogOut = new OF4PageMgr().Modules.Single();
            var outStored = (byte[])analogOut.DataAccessor.GetConfigItemValue(Definitions.IOConfigDataName);
            outStored[1] = 0x82;
            BitConverter.GetBytes((short)-29822).CopyTo(outStored, 6);
            BitConverter.GetBytes((short)29086).CopyTo(outStored, 8);
            var of4Mgr = new OF4PageMgr(IOModuleManagerCreator.GetIOModuleManagerInstance(), analogOut);
            var of4Page = (ConfigPageBase)of4Mgr.GetConfigPage(of4Mgr.DefaultPageID, of4Mgr.CatalogName, new Version(1, 0));
            using (var form = new Form { Text = of4Page.PageName, ClientSize = new Size(700, 500) })
            {
                form.Controls.Add(of4Page);
                form.Show();
                Application.DoEvents();
                var range = (ComboBox)of4Page.Controls.Find("cmbMinMaxOutputValue", true).Single();
                if (range.Enabled) // a user picks only in a control that is not greyed
                    range.SelectedIndex = range.Items.Count - 1;
                Application.DoEvents();
                Console.WriteLine("{0} channel 0 output range {1}: {2}", of4Mgr.CatalogName, range.SelectedItem,
                    BitConverter.ToString((byte[])analogOut.DataAccessor.GetConfigItemValue(Definitions.IOConfigDataName), 0, 10));
            }

            var of4 = new OF4PageMgr();
            var output = (byte[])of4.DefaultConfigData.Clone();
            output[0] = 0x80;
            output[1] = 0x91;
            BitConverter.GetBytes((short)30000).CopyTo(output, 8);
            foreach (string error in of4.ValidateConfigData(output))
            {
                Console.WriteLine("{0}: {1}", of4.CatalogName, error);
            }

            var if4 = new IF4PageMgr();
            Console.WriteLine("{0} pages: {1}; {2} pages: {3}", if4.CatalogName, string.Join(", ", if4.PageInfoInstances.Values.Select(p => p.DisplayName)),
                of4.CatalogName, string.Join(", ", of4.PageInfoInstances.Values.Select(p => p.DisplayName)));
            // The IF4 channel pages' custom controls are UI Automation providers: under Mono the
            // stand-in answers for UI Automation. Stored configuration: channel 0 enabled at 4-20mA, raw data,
            // that range's default alarms; the user picks 0-10V.
            UIAutomation.UIAutomationHost.Install();
            IIOModule analog = new IF4PageMgr().Modules.Single();
            var stored = (byte[])analog.DataAccessor.GetConfigItemValue(Definitions.IOConfigDataName);
            stored[0] = 0x20;
            stored[1] = 0x80;
            BitConverter.GetBytes((short)32767).CopyTo(stored, 10);
            BitConverter.GetBytes((short)29086).CopyTo(stored, 18);
            BitConverter.GetBytes((short)-32768).CopyTo(stored, 26);
            BitConverter.GetBytes((short)-29822).CopyTo(stored, 34);
            var if4Mgr = new IF4PageMgr(IOModuleManagerCreator.GetIOModuleManagerInstance(), analog);
            var if4Page = (ConfigPageBase)if4Mgr.GetConfigPage(if4Mgr.DefaultPageID, if4Mgr.CatalogName, new Version(1, 0));
            using (var form = new Form { Text = if4Page.PageName, ClientSize = new Size(700, 500) })
            {
                form.Controls.Add(if4Page);
                form.Show();
                Application.DoEvents();
                var range = (ComboBox)if4Page.Controls.Find("cmbInputRange", true).Single();
                if (range.Enabled)
                    range.SelectedIndex = 3;
                Application.DoEvents();
                if (args.Length > 1)
                {
                    using (var bitmap = new Bitmap(form.Width, form.Height))
                    using (var graphics = Graphics.FromImage(bitmap))
                    {
                        graphics.CopyFromScreen(form.Location, Point.Empty, form.Size);
                        bitmap.Save(args[1]);
                    }
                }
                Console.WriteLine("{0} channel 0 input range {1}: {2}", if4Mgr.CatalogName, range.SelectedItem,
                    BitConverter.ToString((byte[])analog.DataAccessor.GetConfigItemValue(Definitions.IOConfigDataName), 0, 2));
            }

            var data = (byte[])if4.DefaultConfigData.Clone();
            data[0] = 0x10;
            data[1] = 0x81;
            BitConverter.GetBytes((short)30000).CopyTo(data, 10);
            foreach (string error in if4.ValidateConfigData(data))
            {
                Console.WriteLine("{0}: {1}", if4.CatalogName, error);
            }
            return 0;
        }
    }
}
