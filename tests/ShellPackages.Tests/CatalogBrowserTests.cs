using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using BelmemexRelaySimulator;
using Microsoft.VisualStudio.Shell.Interop;
using SELDALOR.CatalogPackage;
using SELDALOR.CatalogService;
using SELDALOR.DeviceManager;
using TORLELIX.ModelInterface;
using TORLELIX.Vsx;
using TORLELIX.Vsx.Globalization;
using VsShellHost;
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
        private const string Relay = "440C-CR30-22BBB";

        /// <summary>
        /// The shell: a solution open with an empty relay project, the host's relay profiles, the device manager's, the
        /// relay's and the panel's packages registered, and the relay package sited.
        /// </summary>
        private static IAcfTreeNode OpenShell()
        {
            Dte dte = new Dte();
            dte.Solution.Open(Path.Combine(Path.GetTempPath(), "catalog-tests", "Project1.sln"));
            ShellHost.Instance.Add(typeof(EnvDTE.DTE), dte);
            AcfSolution solution = new AcfSolution(dte.Solution.FullName);
            AcfProject project = new AcfProject(new BELMEMEXLibrary());
            solution.Projects.Add(project);
            ShellHost.Instance.Add(typeof(IAcfSolution), solution);
            ShellHost.Instance.Add(typeof(IDeviceProfileManager), new DeviceProfileManager(new DeviceMetaData()));
            foreach (Type package in new[] { typeof(SeldaLorDeviceManagerPackage), typeof(BELMEMEXPackage), typeof(SELDALOR.PVC.vsx.PvcVsxPackage) })
                LocalRegistry.Register(package);
            ((IVsPackage)new BELMEMEXPackage()).SetSite(ShellHost.Instance);
            return project.FindTreeNode(project.CamProject);
        }

        /// <summary>The user, when the relay's revision dialog opens: OK on the revision it offers, or Cancel.</summary>
        private static void AnswerRevisionDialog(bool ok)
        {
            EventHandler answer = null;
            answer = (s, e) =>
            {
                BELMEMEXRevisionSelectionWindow dialog = Application.OpenForms.OfType<BELMEMEXRevisionSelectionWindow>().SingleOrDefault();
                if (dialog != null)
                {
                    Application.Idle -= answer;
                    (ok ? dialog.AcceptButton : dialog.CancelButton).PerformClick();
                }
            };
            Application.Idle += answer;
        }

        [Fact]
        public void ListsTheRegisteredCatalogsAndCreatesTheChosenItem()
        {
            IAcfTreeNode project = OpenShell();
            using (Form form = new Form { Size = new Size(300, 500) })
            {
                DeviceBrowserControl browser = new DeviceBrowserControl(new CcwCatalogManager()) { Dock = DockStyle.Fill };
                form.Controls.Add(browser);
                form.Show();
                Application.DoEvents();

                TreeView tree = browser.Controls.Find("TreeView_Catalog", true).OfType<TreeView>().Single();
                TreeNode relay = tree.Nodes.Cast<TreeNode>().Single(n => n.Text == GeneralRes.BELMEMEXCatalogName).Nodes.Cast<TreeNode>().Single();
                Assert.Equal(Relay, relay.Text);
                tree.SelectedNode = relay;
                AnswerRevisionDialog(true);
                typeof(Control).GetMethod("OnDoubleClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(tree, new object[] { EventArgs.Empty });
                Assert.Equal(Relay, project.Nodes.Single().Caption);
            }
        }

        [Fact]
        public void TheRelayCatalogAddsOneRelayOnceItsRevisionIsChosen()
        {
            IAcfTreeNode project = OpenShell();
            IDeviceCatalog catalog = new CcwCatalogManager().CatalogProviders.Single(c => c.CamType == typeof(BELMEMEXLibrary));
            IDeviceCatalogItem item = catalog.GetCatalogItems().Single();
            Assert.Equal(GeneralRes.BELMEMEXCatalogName, item.Category);
            Assert.Equal(Relay, item.Name);

            AnswerRevisionDialog(false);
            catalog.CreateFromCatalogItem(item);
            Assert.Empty(project.Nodes);

            AnswerRevisionDialog(true);
            catalog.CreateFromCatalogItem(item);
            Assert.Equal(Relay, project.Nodes.Single().Caption);

            // one relay project a solution: a second relay is refused
            catalog.CreateFromCatalogItem(item);
            Assert.Single(project.Nodes);
        }
    }
}
