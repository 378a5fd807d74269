using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using SELDALOR.CatalogPackage;
using SELDALOR.CatalogService;
using TORLELIX.Vsx;
using TORLELIX.Vsx.Globalization;
using ZalveLia.Acf.Core.Authoring;
using Xunit;

namespace ShellPackages.Tests
{
    /// <summary>
    /// The device toolbox (040) over the catalog providers that their packages registered with the shell, created as
    /// the catalog manager creates them, and the relay catalog (078): a relay chosen there is added to the solution's
    /// relay project once its firmware revision is chosen.
    /// </summary>
    [Collection("Shell")]
    public class CatalogBrowserTests
    {
        /// <summary>
        /// The name the catalog item carries and the caption the added relay node gets.
        /// </summary>
        private const string Relay = "440C-CR30-22BBB";

        [Fact]
        public void ListsTheRegisteredCatalogsAndCreatesTheChosenItem()
        {
            AcfProject relayProject = ShellPackagesHost.OpenRelaySolution();
            IAcfTreeNode project = relayProject.FindTreeNode(relayProject.CamProject);
            using (Form form = new Form { Size = new Size(300, 500) })
            {
                DeviceBrowserControl browser = new DeviceBrowserControl(new CcwCatalogManager()) { Dock = DockStyle.Fill };
                form.Controls.Add(browser);
                form.Show();
                // Processes pending window messages after Show, before the tree is searched.
                Application.DoEvents();

                TreeView tree = browser.Controls.Find("TreeView_Catalog", true).OfType<TreeView>().Single();
                // Single throws unless there is exactly one BELMEMEX category with exactly one
                // relay under it.
                TreeNode relay = tree.Nodes.Cast<TreeNode>().Single(n => n.Text == GeneralRes.BELMEMEXCatalogName).Nodes.Cast<TreeNode>().Single();
                Assert.Equal(Relay, relay.Text);
                tree.SelectedNode = relay;
                // The answer has to be set before the double click, because the relay is added
                // only once a revision is chosen.
                ShellPackagesHost.AnswerRevisionDialog(true);
                // OnDoubleClick is protected on Control, so reflection raises it as a user's
                // double click would.
                typeof(Control).GetMethod("OnDoubleClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(tree, new object[] { EventArgs.Empty });
                Assert.Equal(Relay, project.Nodes.Single().Caption);
            }
        }

        [Fact]
        public void TheRelayCatalogAddsOneRelayOnceItsRevisionIsChosen()
        {
            AcfProject relayProject = ShellPackagesHost.OpenRelaySolution();
            IAcfTreeNode project = relayProject.FindTreeNode(relayProject.CamProject);
            IDeviceCatalog catalog = new CcwCatalogManager().CatalogProviders.Single(c => c.CamType == typeof(BELMEMEXLibrary));
            IDeviceCatalogItem item = catalog.GetCatalogItems().Single();
            Assert.Equal(GeneralRes.BELMEMEXCatalogName, item.Category);
            Assert.Equal(Relay, item.Name);

            // Declining the revision dialog adds nothing to the project.
            ShellPackagesHost.AnswerRevisionDialog(false);
            catalog.CreateFromCatalogItem(item);
            Assert.Empty(project.Nodes);

            ShellPackagesHost.AnswerRevisionDialog(true);
            catalog.CreateFromCatalogItem(item);
            Assert.Equal(Relay, project.Nodes.Single().Caption);

            // one relay project a solution: a second relay is refused
            catalog.CreateFromCatalogItem(item);
            Assert.Single(project.Nodes);
        }
    }
}
