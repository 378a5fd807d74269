namespace JALROTIX.PVcScreenEditorPackage
{
	partial class UDOWindowControl
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		private System.Windows.Forms.ToolStrip m_toolStrip;
		private System.Windows.Forms.ToolStripButton m_AddUDOTSButton;
		private System.Windows.Forms.ToolStripButton m_DelUDOTSButton;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
		private System.Windows.Forms.ToolStripButton m_ImportUDOTSButton;
		private System.Windows.Forms.ToolStripButton m_ExportUDOTSButton;
		private System.Windows.Forms.ImageList m_UDOImageList;
		private System.Windows.Forms.ToolStripPanel BottomToolStripPanel;
		private System.Windows.Forms.ToolStripPanel TopToolStripPanel;
		private System.Windows.Forms.ToolStripPanel RightToolStripPanel;
		private System.Windows.Forms.ToolStripPanel LeftToolStripPanel;
		private System.Windows.Forms.ToolStripContentPanel ContentPanel;
		private System.Windows.Forms.ListView m_UDOListView;
		private System.Windows.Forms.ToolStripContainer m_toolStripContainer;
		private System.Windows.Forms.ContextMenuStrip menuUDOContext;
		private System.Windows.Forms.ToolStripMenuItem m_AddToScreenMenu;
		private System.Windows.Forms.ToolStripMenuItem m_DeleteMenu;
		private System.Windows.Forms.ToolStripMenuItem m_ExportMenu;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
		private System.Windows.Forms.ToolStripButton m_RefreshUDOTSButton;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose( bool disposing )
		{
			if( disposing && ( components != null ) )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager( typeof( UDOWindowControl ) );
			this.m_toolStripContainer = new System.Windows.Forms.ToolStripContainer();
			this.m_UDOListView = new System.Windows.Forms.ListView();
			this.m_UDOImageList = new System.Windows.Forms.ImageList( this.components );
			this.m_toolStrip = new System.Windows.Forms.ToolStrip();
			this.m_AddUDOTSButton = new System.Windows.Forms.ToolStripButton();
			this.m_DelUDOTSButton = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
			this.m_ImportUDOTSButton = new System.Windows.Forms.ToolStripButton();
			this.m_ExportUDOTSButton = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.m_RefreshUDOTSButton = new System.Windows.Forms.ToolStripButton();
			this.BottomToolStripPanel = new System.Windows.Forms.ToolStripPanel();
			this.TopToolStripPanel = new System.Windows.Forms.ToolStripPanel();
			this.RightToolStripPanel = new System.Windows.Forms.ToolStripPanel();
			this.LeftToolStripPanel = new System.Windows.Forms.ToolStripPanel();
			this.ContentPanel = new System.Windows.Forms.ToolStripContentPanel();
			this.menuUDOContext = new System.Windows.Forms.ContextMenuStrip( this.components );
			this.m_AddToScreenMenu = new System.Windows.Forms.ToolStripMenuItem();
			this.m_DeleteMenu = new System.Windows.Forms.ToolStripMenuItem();
			this.m_ExportMenu = new System.Windows.Forms.ToolStripMenuItem();
			this.m_toolStripContainer.ContentPanel.SuspendLayout();
			this.m_toolStripContainer.TopToolStripPanel.SuspendLayout();
			this.m_toolStripContainer.SuspendLayout();
			this.m_toolStrip.SuspendLayout();
			this.menuUDOContext.SuspendLayout();
			this.SuspendLayout();
			// 
			// m_toolStripContainer
			// 
			resources.ApplyResources( this.m_toolStripContainer, "m_toolStripContainer" );
			// 
			// m_toolStripContainer.BottomToolStripPanel
			// 
			resources.ApplyResources( this.m_toolStripContainer.BottomToolStripPanel, "m_toolStripContainer.BottomToolStripPanel" );
			this.m_toolStripContainer.BottomToolStripPanelVisible = false;
			// 
			// m_toolStripContainer.ContentPanel
			// 
			resources.ApplyResources( this.m_toolStripContainer.ContentPanel, "m_toolStripContainer.ContentPanel" );
			this.m_toolStripContainer.ContentPanel.Controls.Add( this.m_UDOListView );
			// 
			// m_toolStripContainer.LeftToolStripPanel
			// 
			resources.ApplyResources( this.m_toolStripContainer.LeftToolStripPanel, "m_toolStripContainer.LeftToolStripPanel" );
			this.m_toolStripContainer.LeftToolStripPanelVisible = false;
			this.m_toolStripContainer.Name = "m_toolStripContainer";
			// 
			// m_toolStripContainer.RightToolStripPanel
			// 
			resources.ApplyResources( this.m_toolStripContainer.RightToolStripPanel, "m_toolStripContainer.RightToolStripPanel" );
			this.m_toolStripContainer.RightToolStripPanelVisible = false;
			// 
			// m_toolStripContainer.TopToolStripPanel
			// 
			resources.ApplyResources( this.m_toolStripContainer.TopToolStripPanel, "m_toolStripContainer.TopToolStripPanel" );
			this.m_toolStripContainer.TopToolStripPanel.Controls.Add( this.m_toolStrip );
			this.m_toolStripContainer.TopToolStripPanel.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
			// 
			// m_UDOListView
			// 
			resources.ApplyResources( this.m_UDOListView, "m_UDOListView" );
			this.m_UDOListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
			this.m_UDOListView.HideSelection = false;
			this.m_UDOListView.LargeImageList = this.m_UDOImageList;
			this.m_UDOListView.MultiSelect = false;
			this.m_UDOListView.Name = "m_UDOListView";
			this.m_UDOListView.ShowGroups = false;
			this.m_UDOListView.UseCompatibleStateImageBehavior = false;
			this.m_UDOListView.ItemDrag += new System.Windows.Forms.ItemDragEventHandler( this.m_UDOListView_ItemDrag );
			this.m_UDOListView.ItemSelectionChanged += new System.Windows.Forms.ListViewItemSelectionChangedEventHandler( this.m_UDOListView_ItemSelectionChanged );
			this.m_UDOListView.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler( this.m_UDOListView_MouseDoubleClick );
			this.m_UDOListView.MouseUp += new System.Windows.Forms.MouseEventHandler( this.m_UDOListView_MouseUp );
			// 
			// m_UDOImageList
			// 
			this.m_UDOImageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth24Bit;
			resources.ApplyResources( this.m_UDOImageList, "m_UDOImageList" );
			this.m_UDOImageList.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// m_toolStrip
			// 
			resources.ApplyResources( this.m_toolStrip, "m_toolStrip" );
			this.m_toolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
			this.m_toolStrip.Items.AddRange( new System.Windows.Forms.ToolStripItem[] {
			this.m_AddUDOTSButton,
			this.m_DelUDOTSButton,
			this.toolStripSeparator2,
			this.m_ImportUDOTSButton,
			this.m_ExportUDOTSButton,
			this.toolStripSeparator1,
			this.m_RefreshUDOTSButton} );
			this.m_toolStrip.Name = "m_toolStrip";
			this.m_toolStrip.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
			this.m_toolStrip.Stretch = true;
			// 
			// m_AddUDOTSButton
			// 
			resources.ApplyResources( this.m_AddUDOTSButton, "m_AddUDOTSButton" );
			this.m_AddUDOTSButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.m_AddUDOTSButton.Name = "m_AddUDOTSButton";
			this.m_AddUDOTSButton.Click += new System.EventHandler( this.m_AddUDOTSButton_Click );
			// 
			// m_DelUDOTSButton
			// 
			resources.ApplyResources( this.m_DelUDOTSButton, "m_DelUDOTSButton" );
			this.m_DelUDOTSButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.m_DelUDOTSButton.Name = "m_DelUDOTSButton";
			this.m_DelUDOTSButton.Click += new System.EventHandler( this.m_DelUDOTSButton_Click );
			// 
			// toolStripSeparator2
			// 
			resources.ApplyResources( this.toolStripSeparator2, "toolStripSeparator2" );
			this.toolStripSeparator2.Name = "toolStripSeparator2";
			// 
			// m_ImportUDOTSButton
			// 
			resources.ApplyResources( this.m_ImportUDOTSButton, "m_ImportUDOTSButton" );
			this.m_ImportUDOTSButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.m_ImportUDOTSButton.Name = "m_ImportUDOTSButton";
			this.m_ImportUDOTSButton.Click += new System.EventHandler( this.m_ImportUDOTSButton_Click );
			// 
			// m_ExportUDOTSButton
			// 
			resources.ApplyResources( this.m_ExportUDOTSButton, "m_ExportUDOTSButton" );
			this.m_ExportUDOTSButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.m_ExportUDOTSButton.Name = "m_ExportUDOTSButton";
			this.m_ExportUDOTSButton.Click += new System.EventHandler( this.m_ExportUDOTSButton_Click );
			// 
			// toolStripSeparator1
			// 
			resources.ApplyResources( this.toolStripSeparator1, "toolStripSeparator1" );
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			// 
			// m_RefreshUDOTSButton
			// 
			resources.ApplyResources( this.m_RefreshUDOTSButton, "m_RefreshUDOTSButton" );
			this.m_RefreshUDOTSButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.m_RefreshUDOTSButton.Name = "m_RefreshUDOTSButton";
			this.m_RefreshUDOTSButton.Click += new System.EventHandler( this.m_RefreshUDOTSButton_Click );
			// 
			// BottomToolStripPanel
			// 
			resources.ApplyResources( this.BottomToolStripPanel, "BottomToolStripPanel" );
			this.BottomToolStripPanel.Name = "BottomToolStripPanel";
			this.BottomToolStripPanel.Orientation = System.Windows.Forms.Orientation.Horizontal;
			this.BottomToolStripPanel.RowMargin = new System.Windows.Forms.Padding( 3, 0, 0, 0 );
			// 
			// TopToolStripPanel
			// 
			resources.ApplyResources( this.TopToolStripPanel, "TopToolStripPanel" );
			this.TopToolStripPanel.Name = "TopToolStripPanel";
			this.TopToolStripPanel.Orientation = System.Windows.Forms.Orientation.Horizontal;
			this.TopToolStripPanel.RowMargin = new System.Windows.Forms.Padding( 3, 0, 0, 0 );
			// 
			// RightToolStripPanel
			// 
			resources.ApplyResources( this.RightToolStripPanel, "RightToolStripPanel" );
			this.RightToolStripPanel.Name = "RightToolStripPanel";
			this.RightToolStripPanel.Orientation = System.Windows.Forms.Orientation.Horizontal;
			this.RightToolStripPanel.RowMargin = new System.Windows.Forms.Padding( 3, 0, 0, 0 );
			// 
			// LeftToolStripPanel
			// 
			resources.ApplyResources( this.LeftToolStripPanel, "LeftToolStripPanel" );
			this.LeftToolStripPanel.Name = "LeftToolStripPanel";
			this.LeftToolStripPanel.Orientation = System.Windows.Forms.Orientation.Horizontal;
			this.LeftToolStripPanel.RowMargin = new System.Windows.Forms.Padding( 3, 0, 0, 0 );
			// 
			// ContentPanel
			// 
			resources.ApplyResources( this.ContentPanel, "ContentPanel" );
			// 
			// menuUDOContext
			// 
			resources.ApplyResources( this.menuUDOContext, "menuUDOContext" );
			this.menuUDOContext.Items.AddRange( new System.Windows.Forms.ToolStripItem[] {
			this.m_AddToScreenMenu,
			this.m_DeleteMenu,
			this.m_ExportMenu} );
			this.menuUDOContext.Name = "menuUDOContext";
			// 
			// m_AddToScreenMenu
			// 
			resources.ApplyResources( this.m_AddToScreenMenu, "m_AddToScreenMenu" );
			this.m_AddToScreenMenu.Name = "m_AddToScreenMenu";
			this.m_AddToScreenMenu.Click += new System.EventHandler( this.m_AddToScreenMenu_Click );
			// 
			// m_DeleteMenu
			// 
			resources.ApplyResources( this.m_DeleteMenu, "m_DeleteMenu" );
			this.m_DeleteMenu.Name = "m_DeleteMenu";
			this.m_DeleteMenu.Click += new System.EventHandler( this.m_DeleteMenu_Click );
			// 
			// m_ExportMenu
			// 
			resources.ApplyResources( this.m_ExportMenu, "m_ExportMenu" );
			this.m_ExportMenu.Name = "m_ExportMenu";
			this.m_ExportMenu.Click += new System.EventHandler( this.m_ExportMenu_Click );
			// 
			// UDOWindowControl
			// 
			resources.ApplyResources( this, "$this" );
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add( this.m_toolStripContainer );
			this.Name = "UDOWindowControl";
			this.m_toolStripContainer.ContentPanel.ResumeLayout( false );
			this.m_toolStripContainer.TopToolStripPanel.ResumeLayout( false );
			this.m_toolStripContainer.TopToolStripPanel.PerformLayout();
			this.m_toolStripContainer.ResumeLayout( false );
			this.m_toolStripContainer.PerformLayout();
			this.m_toolStrip.ResumeLayout( false );
			this.m_toolStrip.PerformLayout();
			this.menuUDOContext.ResumeLayout( false );
			this.ResumeLayout( false );
		}

		#endregion
	}
}
