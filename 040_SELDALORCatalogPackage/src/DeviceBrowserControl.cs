namespace SELDALOR.CatalogPackage
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Drawing.Imaging;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using System.Security;
    using System.Security.Permissions;
    using System.Windows.Forms;

    using Microsoft.VisualStudio.Shell.Interop;

    using SELDALOR.CatalogService;
    using SELDALOR.Logger;
    using BRIROTO.BasicObjects;
    using BRIROTO.Comm;
    using ElnoVan;

    using TorvaZa.ConnectedComponentsWorkbench.CCWUtilities;
    
    public partial class DeviceBrowserControl : UserControl
    {
        #region Constants
        
        private const int GWL_STYLE     = (-16);        // Used with SetWindowLong
        
        private const int TVS_NOTOOLTIPS = (0x0080);    // Used with SetWindowLong to set window attribute

        private const char CategorySeparator = '/';
        private const char UNICODE_ELLIPSIS = '\u2026';
        private readonly string ELLIPSIS = UNICODE_ELLIPSIS.ToString();

        // Rows of the main table layout panel
        private enum LayoutRow
        {
            /// <summary>
            /// These values are row indexes into GUI_TableLayoutPanel's RowStyles. They must match
            /// the designer layout: the catalog panel sits in row 4, the tree in row 5, the online
            /// panel in row 2 and the browser panel in row 3.
            /// </summary>
            Catalog = 1,
            Online = 3,
            TreeView = 5,
            Empty = 6
        }

        #endregion

        #region Fields

        #region Private Fields
        
        private static CCWLogger logger = CCWLogger.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private IDeviceCatalog2 m_hostDeviceCatalogService;

        private ThreadInvoker m_mainInvoker;                        // member is initialized in the constructor. No dt build warning.

        private MruList m_mruList = new MruList("SOFTWARE\\Fenlevio Automation\\CCW\\MRU", 4);

        private bool m_bCatalogLoaded;                              // Boolean value to determine if the catalog has been loaded into the treeview

        private Color m_MainButtonStartColor = SystemColors.GradientInactiveCaption;
        private Color m_MainButtonEndColor = SystemColors.GradientInactiveCaption;
        private Color m_MainButtonAccentColor = SystemColors.GradientInactiveCaption;
        private Color m_MainButtonAccentBorderColor = SystemColors.GradientActiveCaption;
        private Color m_SubButtonColor = SystemColors.InactiveCaptionText;

        // Global variable that stores the current device manager interop context
        private IVsUserContext selectionContext;
        private bool m_bControlsEnabled = true;

        #endregion

        #region Public Field
        
        public Dictionary<string, BrowserItemDependency> m_CatalogItemDependency;
        
        #endregion

        #endregion

        #region Constructor

        public DeviceBrowserControl(IDeviceCatalog2 hostDeviceCatalogService)
        {
            m_mainInvoker = ThreadInvoker.Current;
            this.m_hostDeviceCatalogService = hostDeviceCatalogService;
            this.m_CatalogItemDependency = new Dictionary<string, BrowserItemDependency>();

            this.InitializeComponent();
           
            this.m_hostDeviceCatalogService.CatalogUpdated += this.ObjectCatalog_CatalogUpdated;

            // Set the catalog panel as active.
            this.Panel_Catalog_Click(null, null);

            /* Read in the MRU entries */
            this.m_mruList.LoadFromRegistry();

            // load browser buttons
            LoadBrowserButtons();
        }

        #endregion

        # region ProcessDialogChar

        protected override bool CanEnableIme
        {
            get { return true; }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // The invoker is captured again once the control loads, so BeginThreadInvoke targets
            // the thread that owns the control's handle.
            m_mainInvoker = ThreadInvoker.Current;
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage(
          "Microsoft.Security",
          "CA2122:Do not indirectly expose methods with link demands",
          Justification = "Microsoft bug on conflict between CA2122 and CA2135")]
        [SecuritySafeCritical]        
        protected override bool ProcessDialogChar(char charCode)
        {
            bool result = false;

            // Space is excluded from mnemonic processing so that it still reaches the controls.
            // The tree and the browser buttons treat Space as activation.
            if (charCode != ' ')
            {
                result = this.ProcessMnemonic(charCode);
            }

            if (result)
            {
                return result;
            }

            return base.ProcessDialogChar(charCode);
        }

        #endregion
        
        #region TreeView_Catalog_Before Event Handlers

        private void TreeView_Catalog_BeforeCollapse(object sender, TreeViewCancelEventArgs e)
        {
            e.Node.ImageIndex = (int)IconIndex.ClosedFolderIcon;
            e.Node.SelectedImageIndex = (int)IconIndex.ClosedFolderIcon;
        }

        private void TreeView_Catalog_BeforeExpand(object sender, TreeViewCancelEventArgs e)
        {
            e.Node.ImageIndex = (int)IconIndex.OpenFolderIcon;
            e.Node.SelectedImageIndex = (int)IconIndex.OpenFolderIcon;
        }

        #endregion

        #region CatalogPanel Event Handlers

        // Triggered when the online panel is selected
        private void Panel_Online_Click(object sender, EventArgs e)
        {
            // The catalog section is hidden before the online section toggles, so at most one
            // section is open. The Empty row takes up the spare height when both are closed.
            Panel_Catalog.Open = false;
            this.GUI_TableLayoutPanel.RowStyles[(int)LayoutRow.Catalog].Height = 0f;
            this.GUI_TableLayoutPanel.RowStyles[(int)LayoutRow.TreeView].Height = 0f;
            TreeView_Catalog.Visible = false;
            
            try
            {
                // Clearing the F1 keyword context is best-effort. Any exception from the shell
                // context is ignored so that panel switching still proceeds.
                if (selectionContext != null)
                {
                    selectionContext.RemoveAttribute(null, null);
                }
            }
            catch
            {
            }
            // The row height of 100 doubles as the open flag. Clicking an open section closes it,
            // and clicking a closed one opens it.
            if (this.GUI_TableLayoutPanel.RowStyles[(int)LayoutRow.Online].Height == 100f)
            {
                Panel_Online.Open = false;
                this.GUI_TableLayoutPanel.RowStyles[(int)LayoutRow.Online].Height = 0f;
                this.GUI_TableLayoutPanel.RowStyles[(int)LayoutRow.Empty].Height = 100f;
            }
            else
            {
                Panel_Online.Open = true;
                this.GUI_TableLayoutPanel.RowStyles[(int)LayoutRow.Online].Height = 100f;
                this.GUI_TableLayoutPanel.RowStyles[(int)LayoutRow.Empty].Height = 0f;
                if (selectionContext != null)
                {
                    selectionContext.AddAttribute(VSUSERCONTEXTATTRIBUTEUSAGE.VSUC_Usage_LookupF1, "keyword", "ccw_device_toolbox_discover");
                }
            }
        }

        #region Click_BrowserButton

        // Using the browse to device dialog
        protected void Click_BrowserButton(object sender, EventArgs e)
        {
            CommBrowser browser;
            if (sender.GetType() == typeof(Button)
                && ((Button)sender).Tag is CommBrowser)
            {
                // Get
                browser = (CommBrowser)((Button)sender).Tag;

                // Call the browse and connect method on th browser
                // This method does not block. Instead we pass in a callback that
                // will get called when the browser is all done and has its response
                // available.
                browser.BrowseAndConnect(null,
                    MainWindowWrapper.GetMainWindow(),
                    m_CatalogItemDependency,
                    delegate(ResponseMessage<CommConnection> nawResponse)
                        {
                            // The browse callback can arrive off the UI thread. AddOnlineNode is
                            // queued through the main invoker because it shows message boxes and
                            // updates the MRU list.
                            m_mainInvoker.BeginThreadInvoke(new Response<CommConnection>(this.AddOnlineNode),
                        new object[] { nawResponse });
                });
            }
        }

        #endregion

        // Triggered when the catalog panel is selected
        private void Panel_Catalog_Click(object sender, EventArgs e)
        {
            Panel_Online.Open = false;
            this.GUI_TableLayoutPanel.RowStyles[(int)LayoutRow.Online].Height = 0f;
            this.GUI_TableLayoutPanel.RowStyles[(int)LayoutRow.Catalog].Height = 0f;
            // Clear user context attribute
            try
            {
                if (selectionContext != null)
                {
                    selectionContext.RemoveAttribute(null, null);
                }
            }
            catch
            {
            }

            if (this.GUI_TableLayoutPanel.RowStyles[(int)LayoutRow.TreeView].Height == 100f)
            {
                Panel_Catalog.Open = false;
                TreeView_Catalog.Visible = false;
                this.GUI_TableLayoutPanel.RowStyles[(int)LayoutRow.TreeView].Height = 0f;
                this.GUI_TableLayoutPanel.RowStyles[(int)LayoutRow.Empty].Height = 100f;
            }
            else
            {
                Panel_Catalog.Open = true;
                TreeView_Catalog.Visible = true;
                this.GUI_TableLayoutPanel.RowStyles[(int)LayoutRow.TreeView].Height = 100f;
                this.GUI_TableLayoutPanel.RowStyles[(int)LayoutRow.Empty].Height = 0f;
                if (selectionContext != null)
                {
                    selectionContext.AddAttribute(VSUSERCONTEXTATTRIBUTEUSAGE.VSUC_Usage_LookupF1, "keyword", "ccw_device_toolbox_catalog");
                }
            }
            //To avoid the refresh when the catalog is open again
            if (!IsCatalogLoaded)
            {
                LoadCatalog();
            }
        }

        #endregion

        #region treeView_Catalog Event Handlers
        
        private void DoubleClick_Catalog(object sender, EventArgs e)
        {
            // The check uses the exact type, so a TreeView subclass sending the event is ignored.
            if (sender.GetType() != typeof(TreeView))
            {
                return;
            }

            // Get the treeview which raised this event
            TreeView catalogTreeView = (TreeView)sender;

            // If the node is not null and contains our device reference
            if (catalogTreeView.SelectedNode != null
                && catalogTreeView.SelectedNode.Tag != null
                && catalogTreeView.SelectedNode.Tag is IDeviceCatalogItem)
            {
                // Retrieve the device from the node
                IDeviceCatalogItem data = catalogTreeView.SelectedNode.Tag as IDeviceCatalogItem;

                // Create a new device from that specific device type and add it to the tree view
                this.m_hostDeviceCatalogService.CreateFromCatalogItem(data);
            }
        }

        private void KeyDown_Catalog(object sender, KeyEventArgs e)
        {
            if ((e.KeyCode == Keys.Enter) || (e.KeyCode == Keys.Space))
            {
                this.DoubleClick_Catalog(sender, new System.EventArgs());
            }
        }

        private void ItemDrag_Catalog(object sender, ItemDragEventArgs e)
        {
            // Both drag events are raised with BeginInvoke, so their handlers run asynchronously
            // on pool threads. They are not ordered with DoDragDrop, which blocks until the drop
            // completes.
            RaiseBeginItemDragEvent(e);

            //Commit the Drag and Drop to the Canvas
            DoDragDrop(e.Item, DragDropEffects.Copy | DragDropEffects.Move);
            RaiseEndItemDragEvent(e);
        }

        public delegate void BeginItemDragEventHandler(object obj, ItemDragEventArgs e);

        public event BeginItemDragEventHandler OnBeginItemDragEvent;
        public event BeginItemDragEventHandler OnEndItemDragEvent;

        public void RaiseBeginItemDragEvent(ItemDragEventArgs e)
        {
            if (OnBeginItemDragEvent != null)
            {
                // BeginInvoke on a delegate with more than one subscriber throws. This works only
                // while a single handler is attached.
                OnBeginItemDragEvent.BeginInvoke(this, e, null, null);
            }
        }

        public void RaiseEndItemDragEvent(ItemDragEventArgs e)
        {
            if (OnEndItemDragEvent != null)
            {
                OnEndItemDragEvent.BeginInvoke(this, e, null, null);
            }
        }
        
        public delegate void AfterItemSelectEventHandler(object sender, TreeViewEventArgs e);

        public event AfterItemSelectEventHandler OnAfterItemSelectEvent;
        
        private void ItemAfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
        {
            if (OnAfterItemSelectEvent != null)
            {
                // The handler runs on a pool thread, so subscribers must marshal any UI access
                // themselves.
                OnAfterItemSelectEvent.BeginInvoke(this, e, null, null);
            }
        }

        #endregion

        #region MyControl Event Handlers

        private void MyControl_Resize(object sender, System.EventArgs e)
        {
            int oStyle = 0;

            // The no-tooltips style is set and then the original style is restored on every
            // resize. This toggles the tree's tooltip behavior, leaving the style value itself
            // unchanged.
            try
            {
                oStyle = DeviceBrowserControl.GetWindowLong(this.TreeView_Catalog.Handle, DeviceBrowserControl.GWL_STYLE);
                DeviceBrowserControl.SetWindowLong(this.TreeView_Catalog.Handle, DeviceBrowserControl.GWL_STYLE, oStyle | DeviceBrowserControl.TVS_NOTOOLTIPS);
                DeviceBrowserControl.SetWindowLong(this.TreeView_Catalog.Handle, DeviceBrowserControl.GWL_STYLE, oStyle);
            }
            catch (EntryPointNotFoundException)
            {
                // Mono's user32 has no SetWindowLong: the tree keeps its style.
            }
        }

        #endregion
        #region Api

        [DllImport("User32", CharSet = CharSet.Auto)]
        static protected extern int GetWindowLong(IntPtr hWnd, int Index);

        [DllImport("User32", CharSet = CharSet.Auto)]
        static protected extern int SetWindowLong(IntPtr hWnd, int Index, int Value);

        #endregion
        #region Load Browser Section

        protected void LoadBrowserButtons()
        {
            // Retrieve a read-only collection of all of the installed browsers
            ReadOnlyCollection<CommBrowser> browsers = CommBrowser.GetBrowserList();

            // Create a new button for each of the browser types, and assign an event to them
            int tabIndex = 1;
            foreach (CommBrowser browser in browsers)
            {
                Button btn = new System.Windows.Forms.Button();
                // This browser type is matched by class name, so renaming that class silently
                // changes the button label.
                if (browser.GetType().Name == "FenleRoCommBrowser")
                    btn.Text = Resources.BrowseConnections;
                else
                    btn.Text = browser.MenuText;
                btn.BackColor = m_SubButtonColor;
                btn.FlatStyle = System.Windows.Forms.FlatStyle.Standard;
                btn.AutoSize = true;
                btn.Dock = DockStyle.Top;

                // Assign the actual browser object to the tag for use when the button
                // is clicked.
                btn.Tag = browser;

                // Required for the keyboard accessibility
                btn.TabStop = true;
                // Buttons get tab indexes 1, 2, 3 and so on, in the order the browsers are
                // returned.
                btn.TabIndex = tabIndex++;

                // Assign the methods responsible for the button clicks and keydowns
                btn.Click += new System.EventHandler(this.Click_BrowserButton);
                btn.KeyDown += new System.Windows.Forms.KeyEventHandler(this.KeyDown_BrowserButton);

                // Add the new button to the panel
                GUI_BrowserPanel.Controls.Add(btn);
            }

            // This label is created but never added to any control.
            Label lbl = new Label();
            lbl.Text = Resources.RecentConnections;
        }

        private void KeyDown_BrowserButton(object sender, KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                case System.Windows.Forms.Keys.Enter:
                case System.Windows.Forms.Keys.Space:
                    Click_BrowserButton(sender, new System.EventArgs());
                    break;
            }
        }

        #endregion

        #region Load Catalog

        protected void LoadCatalog()
        {
            try
            {
                // Clearing nodes and replacing the ImageList resets the image indexes. Index 0
                // must be the closed folder and 1 the open folder, matching IconIndex and
                // CreateCategoryNode.
                this.TreeView_Catalog.Nodes.Clear();
                this.TreeView_Catalog.ImageList = new ImageList();
                this.TreeView_Catalog.ImageList.TransparentColor = Color.Magenta;
                this.TreeView_Catalog.ImageList.ImageSize = new Size(32, 32);

                // index 0 => Closed folder
                this.TreeView_Catalog.ImageList.Images.Add(Resources.folder_closed);

                // index 1 => Open folder
                this.TreeView_Catalog.ImageList.Images.Add(Resources.folder_open);

                IList<IDeviceCatalogItem> catalogItems = this.m_hostDeviceCatalogService.GetCatalogItems();
                Dictionary<string, TreeNode> catagoryNodes = new Dictionary<string, TreeNode>();

                foreach (IDeviceCatalogItem data in catalogItems)
                {
                    TreeNode category;

                    // If the category already exists, get it. Otherwise create it
                    if (catagoryNodes.ContainsKey(data.Category))
                    {
                        category = catagoryNodes[data.Category];
                    }
                    else
                    {
                        string[] catagories = data.Category.Split(CategorySeparator);
                        TreeNodeCollection currentNodesCollection = this.TreeView_Catalog.Nodes;

                        for (int i = 0; i < catagories.Length; i++)
                        {
                            // Each segment after the first is prefixed with the full path so far,
                            // e.g. "A/B/C" yields keys "A", "A/B", "A/B/C". The last key therefore
                            // equals data.Category, which the lookup after the loop depends on.
                            if (i != 0)
                            {
                                // Because the catalog category naming convention is not unique here
                                // ex. a/b, b/c there is a need to make the name unique for each level. 
                                // This is why the previous node name is also part of the next node
                                // that will be searched in the dictionary. That also the reason we need
                                // to replace the '/' character
                                // Note: There is no need to check if we have previously a key with a specific name
                                // since those name will consist of unique combination. 
                                // ex. we will not have a/b/c and a/b/b... we can have a/b/c and a/b/c/b            

                                catagories[i] = catagories[i - 1] + CategorySeparator + catagories[i];
                            }
                            TreeNode newNode = CreateCategoryNode(catagories[i], currentNodesCollection, catagoryNodes);
                            currentNodesCollection = newNode.Nodes;
                        }
                        // The indexer throws KeyNotFoundException rather than returning null if
                        // the path loop did not register data.Category. The null check below only
                        // catches a null value stored under that key.
                        category = catagoryNodes[data.Category];

                        if (category == null)
                        {
                            throw new Exception("Failed to create tree node.");
                        }
                    }

                    // An item without an image adds nothing to the list. Its node then reuses
                    // whatever image is last in the list: the previous item's thumbnail, or the
                    // open-folder icon if none was added yet.
                    if (data.Image != null)
                    {
                        TreeView_Catalog.ImageList.Images.Add(getThumb(data.Image));
                    }

                    // Create the new device node for the device
                    TreeNode device = new TreeNode()
                    {
                        Text = data.Name.Contains("LC20") ? data.Name + "(R)" : data.Name,
                        ImageIndex = this.TreeView_Catalog.ImageList.Images.Count - 1,
                        SelectedImageIndex = this.TreeView_Catalog.ImageList.Images.Count - 1,
                        Tag = data  // Keep a reference to the catalog item that this
                        // device node is reprsenting
                    };

                    // Check if the catalog item is a dependency item.
                    // The key of the dictionary is a string that contains the type of item
                    // appended with the name.  This was done in order to handle duplicate 
                    // name of different type of catalog
                    IDeviceCatalogDependencyItem dep = data as IDeviceCatalogDependencyItem;
                    if (dep != null)
                    {
                        if (!m_CatalogItemDependency.ContainsKey(dep.ItemDependencyKey))
                        {
                            m_CatalogItemDependency.Add(dep.ItemDependencyKey, dep.BrowserItemDependency);
                        }
                    }

                    // Add the device node to the category node
                    category.Nodes.Add(device);
                }
                // This is set only when every item loads. After a failure the flag stays false, so
                // the next catalog panel click retries LoadCatalog.
                m_bCatalogLoaded = true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(TopLevelControl, "Error loading Catalog");
                // The exception is passed as a format argument. The message has no placeholder for
                // it.
                logger.ErrorFormat("Error loading Catalog", ex);
            }
        }

        private void ObjectCatalog_CatalogUpdated(object sender, EventArgs e)
        {
            // CatalogUpdated may be raised on another thread. The reload is marshalled through the
            // invoker captured on the UI thread, because LoadCatalog touches the tree view.
            m_mainInvoker.BeginThreadInvoke(new Action(this.LoadCatalog), new object[0]);
        }

        #endregion

        #region Add Connected Device Section


        protected void AddOnlineNode(ResponseMessage<CommConnection> response)
        {
            // A cancelled browse is silent. A failure shows its error message, and only a success
            // is saved to the MRU list and turned into a device.
            if (response.ResultInfo.IsCanceled)
            {
                return;
            }

            if (!response.ResultInfo.IsSuccess)
            {
                MessageBox.Show(response.ResultInfo.ErrorMessage.Caption,
                    response.ResultInfo.ErrorMessage.Header,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
                return;
            }

            // add to MRU
            this.m_mruList.Add(response.ResponseData.ConnectionPath);
            // Each successful connection path is written to the registry immediately. The list is
            // created with the value 4 in its constructor.
            this.m_mruList.SaveToRegistry();
            this.AddOnlineNode2(response);
        }

        private void AddOnlineNode2(ResponseMessage<CommConnection> response)
        {
            m_hostDeviceCatalogService.CreateFromCommResponse(response.ResponseData);
        }

        #endregion

        #region GetThumb
        /// <summary>
        /// Get 32 by 32 thumb
        /// </summary>
        /// <param name="image"></param>
        /// <returns></returns>
        public Image getThumb(Image image)
        {
            // Fits the image into a 32x32 cell, keeping aspect ratio and centering it on a magenta
            // background. Magenta is the ImageList TransparentColor, so the border draws as
            // transparent. Wide example: 64x32 gives ratio 2.0, size 32x14, offset (0,9). Tall
            // example: 32x64 gives ratio 0.5, size 15x30, offset (8,1).
            int displayWidth, displayHeight, X, Y; ;
            int oldImgWidth = image.Width;
            int oldImgHeight = image.Height;
            // An image with zero height would make the ratio infinite or NaN.
            double asepectRatio = oldImgWidth / (double)oldImgHeight;
            if (image.Width >= image.Height)
            {
                displayWidth = 32;
                displayHeight = (int)(displayWidth / asepectRatio) - 2;
            }
            else
            {
                displayHeight = 30;
                displayWidth = (int)(displayHeight * asepectRatio);
            }
            X = (32 - displayWidth) / 2;
            Y = (32 - displayHeight) / 2;
                        
            // The Graphics object created below is not disposed here.
            Bitmap resizedImage = new Bitmap(32, 32, PixelFormat.Format24bppRgb);
            System.Drawing.Graphics gfxResize = Graphics.FromImage(resizedImage);
            gfxResize.Clear(Color.Magenta);
           
            // 32x32 px
            gfxResize.InterpolationMode = InterpolationMode.NearestNeighbor;
            gfxResize.DrawImage(image, new Rectangle(X, Y, displayWidth, displayHeight), new Rectangle(0, 0, oldImgWidth, oldImgHeight), GraphicsUnit.Pixel);
            return resizedImage;
        }
        #endregion
        #region Expandable Panel Functions

        public bool ToolBoxControlsEnabled
        {
            get
            {
                return m_bControlsEnabled;
            }
            set
            {
                // The controls are touched only when the state actually changes. Disabling also
                // collapses every node in the tree.
                if (value != m_bControlsEnabled)
                {
                    ChangeControlsEnabledState(value);
                    m_bControlsEnabled = value;
                }
            }
        }

        private void ChangeControlsEnabledState(bool enable)
        {
            if (enable)
            {
                // Enabling tree view
                this.TreeView_Catalog.Enabled = true;

                // Enabling the buttons
                foreach (Control p in this.GUI_BrowserPanel.Controls)
                {
                    p.Enabled = true;
                }
            }
            else
            {
                // Disabling tree view
                // Collapsing all the nodes
                this.TreeView_Catalog.CollapseAll();
                this.TreeView_Catalog.Enabled = false;

                // Disabling the browse button
                foreach (Control p in this.GUI_BrowserPanel.Controls)
                {
                    p.Enabled = false;
                }
            }
        }

        #endregion

        private void TreeView_Catalog_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            if (TreeView_Catalog.SelectedNode != e.Node)
            {
                // Right-clicks and other clicks do not select by default. The node under the
                // cursor is made the selection so that the double-click and keyboard handlers act
                // on it.
                TreeView_Catalog.SelectedNode = TreeView_Catalog.GetNodeAt(e.X, e.Y);
            }
        }


        /// <summary>
        /// Expects the accumulated path key ("A/B"), not a bare segment. The node text is the last
        /// segment, and the node is cached under the full key so repeated categories reuse one
        /// node.
        /// </summary>
        private TreeNode CreateCategoryNode(string category, TreeNodeCollection parentNodesCollection, Dictionary<string, TreeNode> catagoryNodes)
        {
            // If the node does not exist
            if (!catagoryNodes.ContainsKey(category))
            {
                // Split the category into its parent and child structure
                string[] catagories = category.Split(CategorySeparator);
                string text = catagories[catagories.Length - 1];

                // Create the new category tree node
                TreeNode catagory = new TreeNode()
                {
                    Text = text
                };

                // A freshly constructed node is never expanded, so this always picks index 0.
                // Indexes 0 and 1 are the closed and open folder images added first in
                // LoadCatalog.
                if (catagory.IsExpanded)
                {
                    catagory.ImageIndex = 1;
                    catagory.SelectedImageIndex = 1;
                }
                else
                {
                    catagory.ImageIndex = 0;
                    catagory.SelectedImageIndex = 0;
                }

                parentNodesCollection.Add(catagory);

                // Add this to our cached catalog of catagories
                catagoryNodes.Add(category, catagory);

                return catagory;
            }
            else
            {
                return catagoryNodes[category];
            }
        }
    
    }
}
