// Plays the controller's part for the expansion module pages: the page manager of the IQ16 digital
// input module lists its pages, shows its input page in a form (saved as a picture when a file is
// given), sets an input's off-to-on time and prints the module's configuration data; the IF4
// analog input manager's validator checks a channel whose high-high alarm lies out of range.
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using SELDALOR.Expansion.IFx;
using SELDALOR.Expansion.IQx;
using SELDALOR.IOFramework;

namespace ExpansionPages
{
    internal static class Program
    {
        [STAThread]
        private static int Main(string[] args)
        {
            IIOModule module = new IQ16PageMgr().Modules.Single();
            var mgr = new IQ16PageMgr(null, module);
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

            var if4 = new IF4PageMgr();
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
