namespace SELDALOR.CatalogPackage
{
    partial class DeviceBrowserControl
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DeviceBrowserControl));
            this.GUI_BrowserPanel = new System.Windows.Forms.Panel();
            this.GUI_BrowserLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.TreeView_Catalog = new System.Windows.Forms.TreeView();
            this.GUI_TableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.Panel_Catalog = new SELDALOR.CatalogPackage.CatalogPanel(this.components);
            this.Panel_Online = new SELDALOR.CatalogPackage.CatalogPanel(this.components);
            this.MRUContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.MRUDeleteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.MRUClearToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.GUI_BrowserPanel.SuspendLayout();
            this.GUI_TableLayoutPanel.SuspendLayout();
            this.MRUContextMenuStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // GUI_BrowserPanel
            // 
            this.GUI_BrowserPanel.Controls.Add(this.GUI_BrowserLayoutPanel);
            resources.ApplyResources(this.GUI_BrowserPanel, "GUI_BrowserPanel");
            this.GUI_BrowserPanel.Name = "GUI_BrowserPanel";
            // 
            // GUI_BrowserLayoutPanel
            // 
            resources.ApplyResources(this.GUI_BrowserLayoutPanel, "GUI_BrowserLayoutPanel");
            this.GUI_BrowserLayoutPanel.Name = "GUI_BrowserLayoutPanel";
            // 
            // TreeView_Catalog
            // 
            resources.ApplyResources(this.TreeView_Catalog, "TreeView_Catalog");
            this.TreeView_Catalog.Name = "TreeView_Catalog";
            this.TreeView_Catalog.BeforeCollapse += new System.Windows.Forms.TreeViewCancelEventHandler(this.TreeView_Catalog_BeforeCollapse);
            this.TreeView_Catalog.BeforeExpand += new System.Windows.Forms.TreeViewCancelEventHandler(this.TreeView_Catalog_BeforeExpand);
            this.TreeView_Catalog.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.ItemDrag_Catalog);
            this.TreeView_Catalog.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.ItemAfterSelect);
            this.TreeView_Catalog.NodeMouseClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.TreeView_Catalog_NodeMouseClick);
            this.TreeView_Catalog.DoubleClick += new System.EventHandler(this.DoubleClick_Catalog);
            this.TreeView_Catalog.KeyDown += new System.Windows.Forms.KeyEventHandler(this.KeyDown_Catalog);
            // 
            // GUI_TableLayoutPanel
            // 
            this.GUI_TableLayoutPanel.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.GUI_TableLayoutPanel, "GUI_TableLayoutPanel");
            this.GUI_TableLayoutPanel.Controls.Add(this.TreeView_Catalog, 0, 5);
            this.GUI_TableLayoutPanel.Controls.Add(this.GUI_BrowserPanel, 0, 3);
            this.GUI_TableLayoutPanel.Controls.Add(this.Panel_Catalog, 0, 4);
            this.GUI_TableLayoutPanel.Controls.Add(this.Panel_Online, 0, 2);
            this.GUI_TableLayoutPanel.Name = "GUI_TableLayoutPanel";
            // 
            // Panel_Catalog
            // 
            resources.ApplyResources(this.Panel_Catalog, "Panel_Catalog");
            this.Panel_Catalog.Name = "Panel_Catalog";
            this.Panel_Catalog.Open = false;
            this.Panel_Catalog.PanelAccentBorderColor = System.Drawing.SystemColors.GradientActiveCaption;
            this.Panel_Catalog.PanelAccentColor = System.Drawing.SystemColors.GradientInactiveCaption;
            this.Panel_Catalog.PanelEndColor = System.Drawing.SystemColors.GradientInactiveCaption;
            this.Panel_Catalog.PanelStartColor = System.Drawing.SystemColors.GradientInactiveCaption;
            this.Panel_Catalog.TabStop = true;
            this.Panel_Catalog.Click += new System.EventHandler(this.Panel_Catalog_Click);
            // 
            // Panel_Online
            // 
            resources.ApplyResources(this.Panel_Online, "Panel_Online");
            this.Panel_Online.Name = "Panel_Online";
            this.Panel_Online.Open = false;
            this.Panel_Online.PanelAccentBorderColor = System.Drawing.SystemColors.GradientActiveCaption;
            this.Panel_Online.PanelAccentColor = System.Drawing.SystemColors.GradientInactiveCaption;
            this.Panel_Online.PanelEndColor = System.Drawing.SystemColors.GradientInactiveCaption;
            this.Panel_Online.PanelStartColor = System.Drawing.SystemColors.GradientInactiveCaption;
            this.Panel_Online.TabStop = true;
            this.Panel_Online.Click += new System.EventHandler(this.Panel_Online_Click);
            // 
            // MRUContextMenuStrip
            // 
            this.MRUContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.MRUDeleteToolStripMenuItem,
            this.MRUClearToolStripMenuItem});
            this.MRUContextMenuStrip.Name = "MRUContextMenuStrip";
            resources.ApplyResources(this.MRUContextMenuStrip, "MRUContextMenuStrip");
            // 
            // MRUDeleteToolStripMenuItem
            // 
            this.MRUDeleteToolStripMenuItem.Name = "MRUDeleteToolStripMenuItem";
            resources.ApplyResources(this.MRUDeleteToolStripMenuItem, "MRUDeleteToolStripMenuItem");
            // 
            // MRUClearToolStripMenuItem
            // 
            this.MRUClearToolStripMenuItem.Name = "MRUClearToolStripMenuItem";
            resources.ApplyResources(this.MRUClearToolStripMenuItem, "MRUClearToolStripMenuItem");
            // 
            // DeviceBrowserControl
            // 
            this.BackColor = System.Drawing.SystemColors.Window;
            this.Controls.Add(this.GUI_TableLayoutPanel);
            this.Name = "DeviceBrowserControl";
            resources.ApplyResources(this, "$this");
            this.Resize += new System.EventHandler(this.MyControl_Resize);
            this.GUI_BrowserPanel.ResumeLayout(false);
            this.GUI_TableLayoutPanel.ResumeLayout(false);
            this.MRUContextMenuStrip.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Panel GUI_BrowserPanel;
        private System.Windows.Forms.TreeView TreeView_Catalog;
        private System.Windows.Forms.TableLayoutPanel GUI_TableLayoutPanel;
        private SELDALOR.CatalogPackage.CatalogPanel Panel_Catalog;
        private System.Windows.Forms.TableLayoutPanel GUI_BrowserLayoutPanel;
        private System.Windows.Forms.ContextMenuStrip MRUContextMenuStrip;
        private System.Windows.Forms.ToolStripMenuItem MRUDeleteToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem MRUClearToolStripMenuItem;
        private SELDALOR.CatalogPackage.CatalogPanel Panel_Online;

        # region Properties

        public bool IsCatalogLoaded
        {
            get
            {
                return m_bCatalogLoaded;
            }
        }

        #region MainButtonStartColor

        public System.Drawing.Color MainButtonStartColor
        {
            get { return m_MainButtonStartColor; }
            set
            {
                m_MainButtonStartColor = value;
                Panel_Catalog.PanelStartColor = value;
                Panel_Online.PanelStartColor = value;
            }
        }
        
        #endregion

        #region MainButtonEndColor

        public System.Drawing.Color MainButtonEndColor
        {
            get { return m_MainButtonEndColor; }
            set
            {
                m_MainButtonEndColor = value;
                Panel_Catalog.PanelEndColor = value;
                Panel_Online.PanelEndColor = value;
            }
        }
        
        #endregion

        #region MainButtonAccentColor

        public System.Drawing.Color MainButtonAccentColor
        {
            get { return m_MainButtonAccentColor; }
            set
            {
                m_MainButtonAccentColor = value;
                Panel_Catalog.PanelAccentColor = value;
                Panel_Online.PanelAccentColor = value;
            }
        }
        
        #endregion

        #region MainButtonAccentBorderColor

        public System.Drawing.Color MainButtonAccentBorderColor
        {
            get { return m_MainButtonAccentBorderColor; }
            set
            {
                m_MainButtonAccentBorderColor = value;
                Panel_Catalog.PanelAccentBorderColor = value;
                Panel_Online.PanelAccentBorderColor = value;
            }
        }
        
        #endregion

        #region SubButtonColor

        public System.Drawing.Color SubButtonColor
        {
            get { return m_SubButtonColor; }
            set
            {
                m_SubButtonColor = value;

                foreach (System.Windows.Forms.Control control in GUI_BrowserPanel.Controls)
                {
                    if (control is System.Windows.Forms.Button)
                    {
                        (control as System.Windows.Forms.Button).BackColor = m_SubButtonColor;
                    }
                }
            }
        }
        
        #endregion

        #region SelectionContext
        public Microsoft.VisualStudio.Shell.Interop.IVsUserContext SelectionContext
        {
            get { return selectionContext; }
            set
            {
                selectionContext = value;
                if (Panel_Catalog.Open && selectionContext != null)
                {
                    selectionContext.AddAttribute(Microsoft.VisualStudio.Shell.Interop.VSUSERCONTEXTATTRIBUTEUSAGE.VSUC_Usage_LookupF1, "keyword", "ccw_device_toolbox_catalog");
                }
            }
        }
        #endregion
        #endregion
    }
}
