using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using BRIROTO.Comm;
using SELDALOR.CatalogPackage;
using SELDALOR.CatalogService;
using Xunit;

namespace ShellPackages.Tests
{
    /// <summary>
    /// The device toolbox (040) in a Form: the tree of the catalog items a provider gives, and an item
    /// chosen there created by that provider.
    /// </summary>
    [Collection("Shell")]
    public class CatalogBrowserTests
    {
        /// <summary>Plays a registered catalog provider: its items, and what it was asked to create.</summary>
        public class Catalog : IDeviceCatalog2
        {
            public readonly List<IDeviceCatalogItem> Created = new List<IDeviceCatalogItem>();

            public event EventHandler<EventArgs> CatalogUpdated;

            public List<IDeviceCatalogItem> GetCatalogItems()
            {
                return new List<IDeviceCatalogItem>
                {
                    new DeviceCatalogItem("Controllers/Micro830", "2080-LC30-24QWB", new Bitmap(16, 16), null, null),
                    new DeviceCatalogItem("Controllers/Micro850", "2080-LC50-24QWB", null, null, null),
                    new DeviceCatalogItem("Drives", "PowerFlex 525", null, null, null)
                };
            }

            public void CreateFromCatalogItem(IDeviceCatalogItem catalogItem) { Created.Add(catalogItem); }
            public bool CanCreateFromCommResponse(CommConnection commResponseData) { return false; }
            public void CreateFromCommResponse(CommConnection commResponseData) { }
            public void CreateFromObject(object o, Type type) { }
            public Type CamType { get { return null; } }
            public bool CanUseClipboardData(IDataObject clipboardData) { return false; }
            public void SetClipboardData(IDataObject clipboardData) { }
            public void BeginDragEventRaised(ItemDragEventArgs e) { }
            public void EndDragEventRaised(ItemDragEventArgs e) { }
            public void ItemAfterSelectEventRaised(TreeViewEventArgs e) { }
        }

        [Fact]
        public void ListsTheCatalogAndCreatesTheChosenItem()
        {
            Catalog catalog = new Catalog();
            using (Form form = new Form { Size = new Size(300, 500) })
            {
                DeviceBrowserControl browser = new DeviceBrowserControl(catalog) { Dock = DockStyle.Fill };
                form.Controls.Add(browser);
                form.Show();
                Application.DoEvents();

                TreeView tree = browser.Controls.Find("TreeView_Catalog", true).OfType<TreeView>().Single();
                Assert.True(tree.Visible);
                Assert.Equal(new[] { "Controllers", "Drives" }, tree.Nodes.Cast<TreeNode>().Select(n => n.Text));
                TreeNode micro830 = tree.Nodes[0].Nodes[0].Nodes[0];
                Assert.Equal("2080-LC30-24QWB", micro830.Text);
                Assert.Equal("PowerFlex 525", tree.Nodes[1].Nodes[0].Text);

                tree.SelectedNode = micro830;
                typeof(Control).GetMethod("OnDoubleClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(tree, new object[] { EventArgs.Empty });
                Assert.Equal("2080-LC30-24QWB", catalog.Created.Single().Name);
            }
        }
    }
}
