/*
 * Shows the open application as a tree inside a Windows Forms control hosted in a Visual Studio
 * tool window: an application root node with fixed Settings, Tags, Alarms, Recipes and Screens
 * children, and one child per screen under Screens. The control never edits application data
 * itself. It fetches IPVcPrjOrgService from the global service provider each time it needs it, and
 * sends user actions from the toolbar, context menus, keys, double-clicks, label edits and
 * drag-drop to that service. The service reports changes back through events subscribed in the
 * constructor, and those handlers rebuild or patch the tree. Node Name strings act as kind tags
 * and node Tag holds the ApplicationInfo or ScreenInfo, so most handlers dispatch on them. After a
 * rebuild, node icons, toolbar enabled states and the Properties-window selection are recomputed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.Shell;
using JALROTIX.CommonLibrary.Runtime.ApplicationManager;
using JALROTIX.PVcPrjOrgPackage.Interfaces;
using JALROTIX.PVcPrjOrgPackage.Interfaces.Events;
using JALROTIX.PVcGlobalDataService.Interfaces;
using JALROTIX.PVcValidationUIPackage.Interfaces;
using System.Text.RegularExpressions;
using System.Reflection;
using JALROTIX.PVcScreenEditorPackage;

namespace JALROTIX.PVcPrjOrgPackage
{
    /// <summary>
    /// The six category TreeNode fields are created once, in the constructor, and the same objects
    /// are attached under each new application root. Screen nodes, by contrast, are thrown away and
    /// rebuilt from the service's list on every screen refresh.
    /// </summary>
    public class ProjectOrganizer : UserControl
    {
        /// <summary>
        /// The order of steps matters. InitializeComponent creates the controls that the later
        /// steps touch. The image list must be filled before nodes use indexes into it. The
        /// category nodes must exist before ClearProjectOrganizer, because RefreshToolStripButtons
        /// reads m_ScreensNode.Nodes when an application is open.
        /// </summary>
        public ProjectOrganizer(ProjectOrganizerToolWindow parentToolWnd)
        {
            InitializeComponent();
            m_ParentToolWnd = parentToolWnd;

            // Enable double-buffering for smooth repainting
            DoubleBuffered = true;

            // Initialize the tree image list
            InitPrjOrgImgList();

            //Populate the tree
            InitPrjOrgTreeNodes();

            // The tree starts empty. It is filled only when a NewApplicationCreated or
            // ApplicationSaved event calls RefreshProjectOrganizer, or when a caller invokes
            // RefreshProjectOrganizer directly.
            ClearProjectOrganizer();

            // Event subscriptions
            IPVcPrjOrgService PrjOrgService = Package.GetGlobalService(typeof(SPVcPrjOrgService)) as IPVcPrjOrgService;
            // If the service cannot be found here, no project events are subscribed and no
            // platform entries are added to the new-application drop-down. The control then stays
            // empty.
            if (PrjOrgService != null)
            {
                EventHandler<PVcScreenEventArgs> screenNumberChangedEvtHandler = new EventHandler<PVcScreenEventArgs>(OnScreenNumberChanged);
                EventHandler<PVcScreenEventArgs> screenNameChangedEvtHandler = new EventHandler<PVcScreenEventArgs>(OnScreenNameChanged);
                EventHandler<EventArgs> newAppCreatedEvtHandler = new EventHandler<EventArgs>(OnNewApplicationCreated);
                EventHandler<PVcScreenEventArgs> screenDeletedEvtHandler = new EventHandler<PVcScreenEventArgs>(OnScreenDeleted);
                EventHandler<EventArgs> appClosedEvtHandler = new EventHandler<EventArgs>(OnApplicationClosed);
                EventHandler<EventArgs> appSavedEvtHandler = new EventHandler<EventArgs>(OnApplicationSaved);
                EventHandler<PVcScreenEventArgs> screeAddedEvtHandler = new EventHandler<PVcScreenEventArgs>(OnScreenAdded);

                // Each subscribed handler is in the Event Handlers region. Add and delete events
                // rebuild the Screens subtree, rename and renumber events patch one node in place,
                // and application events refresh or clear the whole tree.
                PrjOrgService.SubscribePVcProjectOrganizerEvent(PVcProjectOrganizerEventType.ScreenNameChanged, screenNameChangedEvtHandler);
                PrjOrgService.SubscribePVcProjectOrganizerEvent(PVcProjectOrganizerEventType.ScreenNumberChanged, screenNumberChangedEvtHandler);
                PrjOrgService.SubscribePVcProjectOrganizerEvent(PVcProjectOrganizerEventType.NewApplicationCreated, newAppCreatedEvtHandler);
                PrjOrgService.SubscribePVcProjectOrganizerEvent(PVcProjectOrganizerEventType.ScreenDeleted, screenDeletedEvtHandler);
                PrjOrgService.SubscribePVcProjectOrganizerEvent(PVcProjectOrganizerEventType.ApplicationClosed, appClosedEvtHandler);
                PrjOrgService.SubscribePVcProjectOrganizerEvent(PVcProjectOrganizerEventType.ApplicationSaved, appSavedEvtHandler);
                PrjOrgService.SubscribePVcProjectOrganizerEvent(PVcProjectOrganizerEventType.ScreenAdded, screeAddedEvtHandler);
            }

            // When validation starts, OnValidationStarted brings this tool window forward and
            // selects the application root.
            IValidationUIService validationUIService = Package.GetGlobalService(typeof(SValidationUIService)) as IValidationUIService;
            if (validationUIService != null)
            {
                EventHandler<EventArgs> startValidationEvtHandler = new EventHandler<EventArgs>(OnValidationStarted);
                validationUIService.SubscribePVcValidationEvent(PVcValidationUIPackageEventType.StartValidation, startValidationEvtHandler);
            }

            //Event subscription
            m_PrjOrgTree.NodeMouseDoubleClick += m_PrjOrgTree_NodeMouseDoubleClick;
            // Handler wiring is split between here and InitializeComponent. The designer wires
            // AfterSelect, DragDrop, DragEnter, the toolbar button clicks and several menu clicks,
            // and these lines wire the rest. Attach a handler in one place only, or it will run
            // twice per event.
            m_PrjOrgTree.MouseUp += m_PrjOrgTree_MouseUp;
            contextMenuStripScreen.Opening += contextMenuStripScreen_Opening;
            mnuScreenDelete.Click += mnuScreenDelete_Click;
            mnuScreenEdit.Click += mnuScreenEdit_Click;
            mnuScreenStartup.Click += mnuScreenStartup_Click;
            mnuScreenRename.Click += mnuScreenRename_Click;
            mnuAppRename.Click += mnuAppRename_Click;
            mnuAppSave.Click += mnuAppSave_Click;
            mnuAppClose.Click += mnuAppClose_Click;
            mnuAppProperties.Click += mnuAppProperties_Click;
            // A rename runs through BeforeLabelEdit, which swaps in the bare name, then
            // ValidateLabelEdit, which rejects bad labels, then AfterLabelEdit, which calls the
            // service and rolls back on failure.
            m_PrjOrgTree.BeforeLabelEdit += m_PrjOrgTree_BeforeLabelEdit;
            m_PrjOrgTree.KeyDown += m_PrjOrgTree_KeyDown;
            m_PrjOrgTree.AfterLabelEdit += m_PrjOrgTree_AfterLabelEdit;
            m_PrjOrgTree.ValidateLabelEdit += m_PrjOrgTree_ValidateLabelEdit;
            // Collapsing is blocked so the category and screen nodes stay reachable. This works
            // together with ShowPlusMinus being off and ExpandAll in RefreshProjectOrganizer.
            m_PrjOrgTree.BeforeCollapse +=new TreeViewCancelEventHandler(m_PrjOrgTree_BeforeCollapse);

            //Populate the Available Platforms
            if (PrjOrgService != null)
            {
                List<PlatformInfo> listOfAvailablePlatforms;
                // A false return leaves the drop-down without platform entries, and the service is
                // not asked again later.
                bool isOk = PrjOrgService.GetPlatformInfoList(out listOfAvailablePlatforms);
                if (isOk)
                {
                    foreach (PlatformInfo pltfrm in listOfAvailablePlatforms)
                    {
                        // The item text is the platform's display name, and
                        // m_NewCatalogTSButton_Click passes that same text back to
                        // CreateNewApplication. Changing the displayed text therefore changes what
                        // the service receives.
                        ToolStripItem tsItem = m_NewCatalogTSButton.DropDown.Items.Add(pltfrm.PlatformDisplayName, pltfrm.PlatformImageSmall, m_NewCatalogTSButton_Click);
                        tsItem.ImageTransparentColor = Color.Magenta;
                    }
                }
            }

            Name = "ProjectOrganizer_Control"; 
            m_PrjOrgTree.Name = "ProjectOrganizer_Tree";
            // This value replaces the ItemHeight of 18 set in InitializeComponent, because the
            // constructor runs after the designer code.
            m_PrjOrgTree.ItemHeight = 36;
            m_PrjOrgTree.ShowPlusMinus = false;
        }

        #region Init functions

        /// <summary>
        /// The category nodes get fixed Name values, which the double-click and right-click
        /// handlers compare against to decide what to open or which menu to show. Their texts come
        /// from localized string resources, so only Name is safe for dispatch.
        /// </summary>
        private void InitPrjOrgTreeNodes()
        {            
            m_SettingsNode = new TreeNode(PVcPrjOrgPkgStrRes.Settings);
            m_SettingsNode.SelectedImageIndex = (int)PrjOrgImgEnum.Settings;
            m_SettingsNode.ImageIndex = (int)PrjOrgImgEnum.Settings;
            // "Settings", "Tags", "Alarms", "Recipes" and "Screens" must stay in step with the
            // literal case labels in m_PrjOrgTree_MouseUp.
            m_SettingsNode.Name = "Settings";
        
            m_TagsNode = new TreeNode(PVcPrjOrgPkgStrRes.Tags);
            m_TagsNode.SelectedImageIndex = (int)PrjOrgImgEnum.Tags;
            m_TagsNode.ImageIndex = (int)PrjOrgImgEnum.Tags;
            m_TagsNode.Name = "Tags";
        
            m_AlarmsNode = new TreeNode(PVcPrjOrgPkgStrRes.Alarms);
            m_AlarmsNode.SelectedImageIndex = (int)PrjOrgImgEnum.Alarms;
            m_AlarmsNode.ImageIndex = (int)PrjOrgImgEnum.Alarms;
            m_AlarmsNode.Name = "Alarms";
        
            m_RecipesNode = new TreeNode(PVcPrjOrgPkgStrRes.Recipes);
            m_RecipesNode.SelectedImageIndex = (int)PrjOrgImgEnum.Recipes;
            m_RecipesNode.ImageIndex = (int)PrjOrgImgEnum.Recipes;
            m_RecipesNode.Name = "Recipes";
        
            m_ScreensNode = new TreeNode(PVcPrjOrgPkgStrRes.Screens);
            m_ScreensNode.SelectedImageIndex = (int)PrjOrgImgEnum.Screens;
            m_ScreensNode.ImageIndex = (int)PrjOrgImgEnum.Screens;
            m_ScreensNode.Name = "Screens";
        }

        /// <summary>
        /// A null currentAppInfo does nothing and leaves the tree as it was. Otherwise the whole
        /// tree is cleared and a fresh root is built around the reused category nodes.
        /// </summary>
        public void InitApplicationNode(ApplicationInfo currentAppInfo)
        {
            if (currentAppInfo != null)
            {
                m_PrjOrgTree.Nodes.Clear();

                m_ApplicationNode = new TreeNode();
                m_ApplicationNode.Text = currentAppInfo.Name;
                m_ApplicationNode.Tag = currentAppInfo;
                // The root icon index is the StartupScreen enum value 7 plus the integer value of
                // the platform type. For example, a platform type with value 1 gives index 8,
                // which is the first platform icon added in InitPrjOrgImgList.
                m_ApplicationNode.SelectedImageIndex = (int)PrjOrgImgEnum.StartupScreen + (int)currentAppInfo.PlatformInfo.PlatformType;
                m_ApplicationNode.ImageIndex = (int)PrjOrgImgEnum.StartupScreen + (int)currentAppInfo.PlatformInfo.PlatformType;
                m_ApplicationNode.Name = "Application";

                m_PrjOrgTree.Nodes.Add(m_ApplicationNode);

                // Because m_ScreensNode is reused, it still carries the screen nodes from the last
                // InitScreenNode call until the next screen rebuild clears them.
                m_ApplicationNode.Nodes.AddRange(new TreeNode[] { m_SettingsNode, m_TagsNode,  m_AlarmsNode, m_RecipesNode, m_ScreensNode });

            }
        }

        /// <summary>
        /// Every existing screen node is discarded first, so any selected screen node is lost. An
        /// empty list leaves Screens with no children. The list must not be null, because the
        /// foreach would throw.
        /// </summary>
        public void InitScreenNode(List<ScreenInfo> screenInfos)
        {
            m_ScreensNode.Nodes.Clear();

            TreeNode screenNode;
            foreach (ScreenInfo screenInfo in screenInfos)
            {
                //Initialize the screen tree node

                screenNode = new TreeNode(screenInfo.DisplayName);
                screenNode.Tag = screenInfo;
                // Every screen node gets the same Name, "Screen", which marks its kind for the
                // handlers. Individual screens are told apart only through the ScreenInfo in Tag.
                screenNode.Name = "Screen";
                m_ScreensNode.Nodes.Add(screenNode);
            }
        }

        /// <summary>
        /// Nodes pick icons by casting PrjOrgImgEnum to an index, so the first eight images must be
        /// added in exactly the enum's order. The list is cleared first so that calling this again
        /// does not append duplicates.
        /// </summary>
        private void InitPrjOrgImgList()
        {
            m_PrjOrgImgList.Images.Clear();

            //The tree node icons, in the order of PrjOrgImgEnum
            m_PrjOrgImgList.Images.Add(PVcPrjOrgResources.prjorg_application);
            m_PrjOrgImgList.Images.Add(PVcPrjOrgResources.prjorg_settings);
            m_PrjOrgImgList.Images.Add(PVcPrjOrgResources.prjorg_tags);
            m_PrjOrgImgList.Images.Add(PVcPrjOrgResources.prjorg_alarms);
            m_PrjOrgImgList.Images.Add(PVcPrjOrgResources.prjorg_recipes);
            m_PrjOrgImgList.Images.Add(PVcPrjOrgResources.prjorg_screens);
            m_PrjOrgImgList.Images.Add(PVcPrjOrgResources.prjorg_screen);
            m_PrjOrgImgList.Images.Add(PVcPrjOrgResources.prjorg_startupscreen);

            //The platform icons
            m_PrjOrgImgList.Images.Add(PVcPrjOrgResources.devtoolbox_c1000);
            m_PrjOrgImgList.Images.Add(PVcPrjOrgResources.devtoolbox_c600);
            m_PrjOrgImgList.Images.Add(PVcPrjOrgResources.devtoolbox_c600);
            m_PrjOrgImgList.Images.Add(PVcPrjOrgResources.devtoolbox_c600);
            m_PrjOrgImgList.Images.Add(PVcPrjOrgResources.devtoolbox_c400);
            m_PrjOrgImgList.Images.Add(PVcPrjOrgResources.devtoolbox_c300);
            m_PrjOrgImgList.Images.Add(PVcPrjOrgResources.devtoolbox_c300n);
            m_PrjOrgImgList.Images.Add(PVcPrjOrgResources.devtoolbox_c200);
            m_PrjOrgImgList.Images.Add(PVcPrjOrgResources.devtoolbox_c200n);
            m_PrjOrgImgList.Images.Add(PVcPrjOrgResources.devtoolbox_c1000);
            m_PrjOrgImgList.Images.Add(PVcPrjOrgResources.devtoolbox_c600);
            m_PrjOrgImgList.Images.Add(PVcPrjOrgResources.devtoolbox_c400);
        }
        #endregion

        #region ToolStrip Buttons Handlers
        private void m_NewScreenTSButton_Click(object sender, EventArgs e)
        {
            CreateNewScreen();
        }

        /// <summary>
        /// Only a selected screen node acts. Any other selection, or none, makes the click do
        /// nothing. The banner and minimum-count checks are done inside DeleteScreen.
        /// </summary>
        private void m_DeleteScreenTSButton_Click(object sender, EventArgs e)
        {
            TreeNode selectedScreenNode = m_PrjOrgTree.SelectedNode;
            if (selectedScreenNode != null)
            {
                if (selectedScreenNode.Name == "Screen")
                {
                    ScreenInfo screenInfo = (ScreenInfo)selectedScreenNode.Tag;
                    DeleteScreen(screenInfo.ScreenNum, screenInfo.Name);
                }
            }
        }

        /// <summary>
        /// SetAsStartupScreen silently ignores banner screens, so this button needs no separate
        /// check.
        /// </summary>
        private void m_StartupScreenTSButton_Click(object sender, EventArgs e)
        {
            TreeNode selectedScreenNode = m_PrjOrgTree.SelectedNode;
            if (selectedScreenNode != null)
            {
                if (selectedScreenNode.Name == "Screen")
                {
                    ScreenInfo screenInfo = (ScreenInfo)selectedScreenNode.Tag;
                    SetAsStartupScreen(screenInfo.ScreenNum);
                }
            }
        }

        /// <summary>
        /// Only the platform items added in the constructor use this handler, so sender's text is a
        /// platform display name. The new tree arrives later through the NewApplicationCreated
        /// event.
        /// </summary>
        private void m_NewCatalogTSButton_Click(object sender, EventArgs e)
        {
            ToolStripMenuItem tsMenuItem = sender as ToolStripMenuItem;
            if (tsMenuItem != null)
            {
                IPVcPrjOrgService PrjOrgService = Package.GetGlobalService(typeof(SPVcPrjOrgService)) as IPVcPrjOrgService;
                if (PrjOrgService == null)
                    return;

                PrjOrgService.CreateNewApplication(tsMenuItem.Text);
            }
        }

        /// <summary>
        /// The service is asked first, so clicking with no application open does nothing. The tree
        /// is cleared by the ApplicationClosed event, not here.
        /// </summary>
        private void m_UnloadAppTSButton_Click(object sender, EventArgs e)
        {
            IPVcPrjOrgService PrjOrgService = Package.GetGlobalService(typeof(SPVcPrjOrgService)) as IPVcPrjOrgService;
            if (PrjOrgService == null)
                return;

            if (PrjOrgService.IsApplicationOpen())
            {
                PrjOrgService.CloseApplication();
            }
        }

        private void m_NewCatalogTSButton_DropDownClosed(object sender, EventArgs e)
        {
            m_NewCatalogTSButton.DropDown.Close();
        }

        /// <summary>
        /// Validation runs in the service. If the validation UI raises StartValidation,
        /// OnValidationStarted then selects the application root.
        /// </summary>
        private void m_ValidateAppTSButton_Click(object sender, EventArgs e)
        {
            IPVcPrjOrgService PrjOrgService = Package.GetGlobalService(typeof(SPVcPrjOrgService)) as IPVcPrjOrgService;
            if (PrjOrgService == null)
                return;
            PrjOrgService.ValidateApplication();

        }

        #endregion

        #region Tool Menu Handlers

        /// <summary>
        /// The Properties window content comes from TrackSelection, which puts the ApplicationInfo
        /// into the selection when the root node is selected.
        /// </summary>
        private void mnuAppProperties_Click(object sender, EventArgs e)
        {
            IPVcPrjOrgService PrjOrgService = Package.GetGlobalService(typeof(SPVcPrjOrgService)) as IPVcPrjOrgService;
            if (PrjOrgService != null)
            {
                PrjOrgService.ShowPropertyBrowser();
            }
        }

        /// <summary>
        /// BeginEdit puts the selected node into label edit, which starts the rename sequence. The
        /// actual rename happens in m_PrjOrgTree_AfterLabelEdit.
        /// </summary>
        private void mnuAppRename_Click(object sender, EventArgs e)
        {
            TreeNode selectedAppNode = m_PrjOrgTree.SelectedNode;
            if (selectedAppNode != null)
            {
                if (selectedAppNode.Name == "Application")
                {
                    m_PrjOrgTree.BeginEdit();
                }
            }
        }

        /// <summary>
        /// The save is done by the service. Its ApplicationSaved event then triggers a full
        /// RefreshProjectOrganizer.
        /// </summary>
        private void mnuAppSave_Click(object sender, EventArgs e)
        {
            TreeNode selectedAppNode = m_PrjOrgTree.SelectedNode;
            if (selectedAppNode != null)
            {
                if (selectedAppNode.Name == "Application")
                {
                    IPVcPrjOrgService PrjOrgService = Package.GetGlobalService(typeof(SPVcPrjOrgService)) as IPVcPrjOrgService;
                    if (PrjOrgService == null)
                        return;
                    PrjOrgService.SaveApplication();
                }
            }
        }

        /// <summary>
        /// Closing goes through the service. The tree is emptied by OnApplicationClosed when the
        /// service raises ApplicationClosed.
        /// </summary>
        private void mnuAppClose_Click(object sender, EventArgs e)
        {
            TreeNode selectedAppNode = m_PrjOrgTree.SelectedNode;
            if (selectedAppNode != null)
            {
                if (selectedAppNode.Name == "Application")
                {
                    IPVcPrjOrgService PrjOrgService = Package.GetGlobalService(typeof(SPVcPrjOrgService)) as IPVcPrjOrgService;
                    if (PrjOrgService == null)
                        return;

                    PrjOrgService.CloseApplication();
                }
            }
        }

        private void mnuAppValidate_Click(object sender, EventArgs e)
        {
            IPVcPrjOrgService PrjOrgService = Package.GetGlobalService(typeof(SPVcPrjOrgService)) as IPVcPrjOrgService;
            if (PrjOrgService == null)
                return;
            PrjOrgService.ValidateApplication();
        }

        /// <summary>
        /// This takes the same path as the toolbar delete button and the Delete key: all three call
        /// DeleteScreen with the number and bare name from the node's ScreenInfo.
        /// </summary>
        private void mnuScreenDelete_Click(object sender, EventArgs e)
        {
            TreeNode selectedScreenNode = m_PrjOrgTree.SelectedNode;
            if (selectedScreenNode != null)
            {
                if (selectedScreenNode.Name == "Screen")
                {
                    ScreenInfo screenInfo = (ScreenInfo)selectedScreenNode.Tag;
                    DeleteScreen(screenInfo.ScreenNum, screenInfo.Name);
                }
            }
        }

        /// <summary>
        /// This is reached from the context menu, and OpenScreen also serves double-click and
        /// Enter.
        /// </summary>
        private void mnuScreenEdit_Click(object sender, EventArgs e)
        {
            TreeNode selectedScreenNode = m_PrjOrgTree.SelectedNode;
            if (selectedScreenNode != null)
            {
                if (selectedScreenNode.Name == "Screen")
                {
                    ScreenInfo screenInfo = (ScreenInfo)selectedScreenNode.Tag;
                    OpenScreen(screenInfo.ScreenNum);
                }
            }
        }

        private void mnuScreenStartup_Click(object sender, EventArgs e)
        {
            TreeNode selectedScreenNode = m_PrjOrgTree.SelectedNode;
            if (selectedScreenNode != null)
            {
                if (selectedScreenNode.Name == "Screen")
                {
                    ScreenInfo screenInfo = (ScreenInfo)selectedScreenNode.Tag;
                    SetAsStartupScreen(screenInfo.ScreenNum);
                }
            }
        }

        /// <summary>
        /// The banner check here runs before BeginEdit, so the edit box never opens for screens
        /// 1001 and 1002.
        /// </summary>
        private void mnuScreenRename_Click(object sender, EventArgs e)
        {
            TreeNode selectedScreenNode = m_PrjOrgTree.SelectedNode;
            if (selectedScreenNode != null)
            {
                if (selectedScreenNode.Name == "Screen")
                {
                    ScreenInfo screenInfo = (ScreenInfo)selectedScreenNode.Tag;
                    //The Banner Screens 1001 and 1002 cannot be renamed
                    if( screenInfo.ScreenNum == 1001 || screenInfo.ScreenNum == 1002)
                    {
                        MessageBox.Show(PVcPrjOrgPkgStrRes.ChangeBannerScreensNameMessage,
                        PVcPrjOrgPkgStrRes.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    }
                    m_PrjOrgTree.BeginEdit();
                }
            }
        }

        /// <summary>
        /// One menu instance serves every screen node, so all four items are re-enabled first.
        /// Without that, items disabled while a banner screen was selected would stay disabled for
        /// normal screens.
        /// </summary>
        private void contextMenuStripScreen_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            contextMenuStripScreen.Items["mnuScreenEdit"].Enabled = true;
            contextMenuStripScreen.Items["mnuScreenStartup"].Enabled = true;
            contextMenuStripScreen.Items["mnuScreenDelete"].Enabled = true;
            contextMenuStripScreen.Items["mnuScreenRename"].Enabled = true;

            TreeNode selectedScreenNode = m_PrjOrgTree.SelectedNode;
            if (selectedScreenNode != null)
            {
                if (selectedScreenNode.Name == "Screen")
                {
                    // This handler runs after m_PrjOrgTree_MouseUp has made the right-clicked node
                    // the selection, so SelectedNode is the node under the cursor.
                    ScreenInfo screenInfo = (ScreenInfo)selectedScreenNode.Tag;

                    //The Banner Screens 1001 and 1002 cannot be deleted
                    if (screenInfo.ScreenNum == 1001 || screenInfo.ScreenNum == 1002)
                    {
                        contextMenuStripScreen.Items["mnuScreenStartup"].Enabled = false;
                        contextMenuStripScreen.Items["mnuScreenDelete"].Enabled = false;
                        contextMenuStripScreen.Items["mnuScreenRename"].Enabled = false;
                        return;
                    }

                    //There must be at least one normal screen
                    if (m_ScreensNode.Nodes.Count == 3)
                    {
                        contextMenuStripScreen.Items["mnuScreenDelete"].Enabled = false;
                    }
                }
            }
        }

        /// <summary>
        /// Adding a screen is offered only while the Screens node has fewer than 101 children. For
        /// example, at 100 it is enabled and at 101 it is disabled, the same limit
        /// RefreshToolStripButtons applies to the toolbar.
        /// </summary>
        private void contextMenuStripScreens_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (m_ScreensNode.Nodes.Count >= 101)
                contextMenuStripScreens.Items["mnuScreensAdd"].Enabled = false;
            else
                contextMenuStripScreens.Items["mnuScreensAdd"].Enabled = true;

        }

        /// <summary>
        /// The new screen node appears when the service raises ScreenAdded, which rebuilds the
        /// Screens subtree.
        /// </summary>
        private void mnuScreensAdd_Click(object sender, EventArgs e)
        {
            CreateNewScreen();
        }

        private void mnuAppGenerateReport_Click(object sender, EventArgs e)
        {
            IPVcPrjOrgService PrjOrgService = Package.GetGlobalService(typeof(SPVcPrjOrgService)) as IPVcPrjOrgService;
            if (PrjOrgService == null)
                return;

            PrjOrgService.GenerateApplicationReport();
        }

        /// <summary>
        /// An empty string and this control are passed to the service as the call's two arguments.
        /// </summary>
        private void mnuDownloadApplicationToPvc_Click(object sender, EventArgs e)
        {
            IPVcPrjOrgService PrjOrgService = Package.GetGlobalService(typeof(SPVcPrjOrgService)) as IPVcPrjOrgService;
            if (PrjOrgService == null)
                return;

            PrjOrgService.DownloadApplicationToPvc(string.Empty, this);
        }

        /// <summary>
        /// An empty string is passed as the catalog argument, and the choice is left to the
        /// service.
        /// </summary>
        private void OnChangeCatalogClick(object sender, EventArgs e)
        {
            IPVcPrjOrgService PrjOrgService = Package.GetGlobalService(typeof(SPVcPrjOrgService)) as IPVcPrjOrgService;
            if (PrjOrgService != null)
            {
                PrjOrgService.ChangePVcCatalog(String.Empty);
            }
        }


        private void contextMenuStripApp_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {

        }
        #endregion

        #region Project Organizer Treeview functions
        /// <summary>
        /// Named category nodes are matched by comparing against the fields' Name values. Screen
        /// nodes are matched by the shared literal "Screen", because they are not held in fields.
        /// Both the Settings node and the application root open the settings editor.
        /// </summary>
        private void m_PrjOrgTree_NodeMouseDoubleClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            IPVcPrjOrgService PrjOrgService = Package.GetGlobalService(typeof(SPVcPrjOrgService)) as IPVcPrjOrgService;
            if (PrjOrgService == null)
            {
                return;
            }

            if (e.Node.Name == m_TagsNode.Name)
            {
                PrjOrgService.OpenTagEditor();
            }
            else if (e.Node.Name == m_AlarmsNode.Name)
            {
                PrjOrgService.OpenAlarmEditor();
            }
            else if (e.Node.Name == m_RecipesNode.Name)
            {
                PrjOrgService.OpenRecipeEditor();
            }
            else if (e.Node.Name == m_SettingsNode.Name)
            {
                PrjOrgService.OpenSettingsEditor();
            }
            else if (e.Node.Name == "Screen")
            {
                ScreenInfo screenInfo = (ScreenInfo)e.Node.Tag;
                OpenScreen(screenInfo.ScreenNum);
            }
            else if (e.Node.Name == m_ScreensNode.Name)
            {
                PrjOrgService.OpenScreenSettingsEditor();
            }
            else if (e.Node.Name == "Application")
            {
                if (PrjOrgService == null)
                    return;
                PrjOrgService.OpenSettingsEditor();
            }
        }

        /// <summary>
        /// Only right-clicks on a node do anything. Selecting the node first matters: the menu
        /// handlers and Opening events read SelectedNode, and the assignment also raises
        /// AfterSelect, which refreshes the buttons and selection.
        /// </summary>
        private void m_PrjOrgTree_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                // Point where the mouse is clicked.
                Point p = new Point(e.X, e.Y);

                TreeNode selectedNode = m_PrjOrgTree.GetNodeAt(p);
                if (selectedNode != null)
                {
                    m_PrjOrgTree.SelectedNode = selectedNode;
                    // Settings, Tags, Alarms and Recipes have empty cases and show no menu. Only
                    // screens, the Screens node and the application root have context menus.
                    switch (selectedNode.Name)
                    {
                        case "Screen":
                            contextMenuStripScreen.Show(m_PrjOrgTree, p);
                            break;
                        case "Settings":
                            break;
                        case "Tags":
                            break;
                        case "Alarms":
                            break;
                        case "Recipes":
                            break;
                        case "Screens":
                            contextMenuStripScreens.Show(m_PrjOrgTree, p);
                            break;
                        case "Application":
                            contextMenuStripApp.Show(m_PrjOrgTree, p);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Before editing, the node text is replaced with the bare name from its Tag. This way the
        /// user edits only the name, and AfterLabelEdit can rebuild the display text from
        /// DisplayName afterwards.
        /// </summary>
        private void m_PrjOrgTree_BeforeLabelEdit(object sender, NodeLabelEditEventArgs e)
        {
            TreeNode selectedNode = m_PrjOrgTree.SelectedNode;
            if (selectedNode != null)
            {
                if (selectedNode.Name == "Screen")
                {
                    ScreenInfo screenInfo = (ScreenInfo)selectedNode.Tag;
                    selectedNode.Text = screenInfo.Name;
                }
                else if (selectedNode.Name == "Application")
                {
                    ApplicationInfo appInfo = (ApplicationInfo)selectedNode.Tag;
                    selectedNode.Text = appInfo.Name;
                }
            }
        }

        /// <summary>
        /// The local ScreenInfo is changed before the service call and restored if the service
        /// refuses. Application renames change the node text only after the service accepts. isOk
        /// starts false, so an application node with no service or a null label keeps its text.
        /// </summary>
        private void m_PrjOrgTree_AfterLabelEdit(object sender, NodeLabelEditEventArgs e)
        {
            bool isOk = false;
            TreeNode selectedNode = m_PrjOrgTree.SelectedNode;
            if (selectedNode != null)
            {
                if (selectedNode.Name == "Screen")
                {
                    ScreenInfo screenInfo = (ScreenInfo)selectedNode.Tag;
                    IPVcPrjOrgService PrjOrgService = Package.GetGlobalService(typeof(SPVcPrjOrgService)) as IPVcPrjOrgService;
                    if (PrjOrgService != null)
                    {
                        // A label that is empty after trimming, or made only of underscores, gives
                        // equal counts. For example, "__" has 2 matches and a length of 2. The
                        // rename is then dropped without calling the service, as is a cancelled edit
                        // (null label), and the node shows its number and name again.
                        if (e.Label == null || Regex.Matches(e.Label.Trim(), "_").Count == e.Label.Trim().Length)
                        {
                            selectedNode.Text = screenInfo.DisplayName;
                            e.CancelEdit = true;
                            return;
                        }
                        // The old name is kept so the local ScreenInfo can be restored if
                        // SetScreenName returns false. On failure, the node text goes back to
                        // DisplayName built from that old name.
                        string oldScreenName = screenInfo.Name;
                        screenInfo.Name = e.Label;
                        selectedNode.Text = screenInfo.DisplayName;
                        isOk = PrjOrgService.SetScreenName(screenInfo.ScreenNum, e.Label);
                        if (isOk == false)
                        {
                            screenInfo.Name = oldScreenName;
                            selectedNode.Text = screenInfo.DisplayName;
                            e.CancelEdit = true;
                            return;
                        }
                        // The service receives the full label, but the locally stored name is cut
                        // to 50 characters. For example, a 60-character label is sent whole while
                        // the node shows a DisplayName built from its first 50 characters.
                        if (screenInfo.Name.Length > 50)
                            screenInfo.Name = screenInfo.Name.Substring(0, 50);
                        selectedNode.Text = screenInfo.DisplayName;
                    }
                }
                else if (selectedNode.Name == "Application")
                {
                    ApplicationInfo appInfo = (ApplicationInfo)selectedNode.Tag;
                    IPVcPrjOrgService PrjOrgService = Package.GetGlobalService(typeof(SPVcPrjOrgService)) as IPVcPrjOrgService;
                    // A cancelled edit gives a null label and skips the service. The label is
                    // trimmed before sending, so "  Line1  " is sent as "Line1".
                    if (PrjOrgService != null && e.Label != null)
                    {
                        isOk = PrjOrgService.RenameApplication(e.Label.Trim());
                    }
                    if (isOk)
                    {
                        selectedNode.Text = e.Label.Trim();
                        // Like screen names, the shown text is capped at 50 characters after a
                        // successful rename, while the service received the whole trimmed label.
                        if (selectedNode.Text.Length > 50)
                            selectedNode.Text = selectedNode.Text.Substring(0, 50);
                    }

                }
            }
        }

        /// <summary>
        /// The early returns limit key handling to screen and application nodes, or no selection.
        /// Category nodes ignore Enter, F2 and Delete. A node of the right kind whose Tag is null
        /// also ignores all keys.
        /// </summary>
        private void m_PrjOrgTree_KeyDown(object sender, KeyEventArgs e)
        {
            TreeNode selectedNode = m_PrjOrgTree.SelectedNode;
            ScreenInfo screenInfo = null;
            ApplicationInfo appInfo = null;
            if (selectedNode != null)
            {
                if (selectedNode.Name == "Screen")
                {
                    screenInfo = (ScreenInfo)selectedNode.Tag;
                    if(screenInfo == null)
                        return;
                }
                else if (selectedNode.Name == "Application")
                {
                    appInfo = (ApplicationInfo)selectedNode.Tag;
                    if (appInfo == null)
                        return;
                }
                else
                {
                    return;
                }
            }

            // Enter and Delete act only on screen nodes. F2 starts a label edit for either a
            // screen or the application root.
            if (e.KeyCode == Keys.Enter)
            {
                if (selectedNode != null && selectedNode.Name == "Screen")
                {
                    OpenScreen(screenInfo.ScreenNum);
                }
            }
            if (e.KeyCode == Keys.F2)
            {
                m_PrjOrgTree.BeginEdit();
            }
            if (e.KeyCode == Keys.Delete)
            {
                if (selectedNode != null && selectedNode.Name == "Screen")
                {
                    DeleteScreen(screenInfo.ScreenNum, screenInfo.Name);
                }
            }
        }

        /// <summary>
        /// This checks a label before AfterLabelEdit runs. It shows a message and sets e.Cancel
        /// when the label is rejected. It reads SelectedNode, so it relies on the edited node being
        /// the selected one, which the rename paths ensure by calling BeginEdit on the selection.
        /// </summary>
        private void m_PrjOrgTree_ValidateLabelEdit(object sender, ValidateLabelEditEventArgs e)
        {
            if (m_PrjOrgTree.SelectedNode.Name == "Screen")
            {
                // A whitespace-only label such as "   " trims to empty and is rejected here with
                // its own message.
                if (e.Label.Trim() == "")
                {
                    MessageBox.Show(PVcPrjOrgPkgStrRes.EmptyScreenNameMessage,
                            PVcPrjOrgPkgStrRes.LabelEditError, 
                            MessageBoxButtons.OK, 
                            MessageBoxIcon.Error);

                    e.Cancel = true;
                    return;
                }

                // A screen name containing any of these nine characters is refused. For example,
                // "Main/Menu" fails on '/', while "Main_Menu" passes this check.
                char[] invalidScreenNameChar = { '\\', '/', ':', '*', '?', '"', '<', '>', '|' };
                if (e.Label.IndexOfAny(invalidScreenNameChar) != -1)
                {
                    MessageBox.Show(PVcPrjOrgPkgStrRes.InvalidScreenNameMessage,
                        PVcPrjOrgPkgStrRes.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    e.Cancel = true;
                    return;
                }
            }
            else if (m_PrjOrgTree.SelectedNode.Name == "Application")
            {
                // Application name rules are not defined here. The trimmed label is judged by
                // PVcApplication.IsValidAppName, so " App1 " is checked as "App1".
                if (!PVcApplication.IsValidAppName(e.Label.Trim()))
                {
                    MessageBox.Show(PVcPrjOrgPkgStrRes.InvalidAppNameMessage,
                        PVcPrjOrgPkgStrRes.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    e.Cancel = true;
                    return;
                }
            }
        }

        /// <summary>
        /// Any change of selection, including programmatic ones in RefreshProjectOrganizer and
        /// m_PrjOrgTree_MouseUp, recomputes the toolbar states, the startup and active screen
        /// icons, and the Properties-window selection.
        /// </summary>
        private void m_PrjOrgTree_AfterSelect(object sender, TreeViewEventArgs e)
        {
            RefreshToolStripButtons();
            RefreshScreenNodeIcons();
            TrackSelection();
        }

        /// <summary>
        /// Only drags carrying a PlatformInfo are accepted. The effect is set to whatever the
        /// source allows, so the drop is not refused for a mismatched effect.
        /// </summary>
        private void m_PrjOrgTree_DragEnter(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(typeof(PlatformInfo)))
            {
                PlatformInfo platformInfo = e.Data.GetData(typeof(PlatformInfo)) as PlatformInfo;
                if (platformInfo != null)
                {
                    //Make sure we are HIJACKING the Allowed Effect
                    e.Effect = e.AllowedEffect;
                }
            }
        }

        /// <summary>
        /// Dropping a platform has the same effect as choosing it from the new-application
        /// drop-down: CreateNewApplication receives its display name.
        /// </summary>
        private void m_PrjOrgTree_DragDrop(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(typeof(PlatformInfo)))
            {
                PlatformInfo platformInfo = e.Data.GetData(typeof(PlatformInfo)) as PlatformInfo;
                if (platformInfo != null)
                {
                    IPVcPrjOrgService PrjOrgService = Package.GetGlobalService(typeof(SPVcPrjOrgService)) as IPVcPrjOrgService;
                    if (PrjOrgService == null)
                    { 
                        return;
                    }

                    PrjOrgService.CreateNewApplication(platformInfo.PlatformDisplayName);
                }
            }
        }

        /// <summary>
        /// The cancel applies to every node, not only the root, so no part of the tree can be
        /// folded away.
        /// </summary>
        private void m_PrjOrgTree_BeforeCollapse(object sender, TreeViewCancelEventArgs  e)
        { 
            //Dont Collapse the Application Root
            e.Cancel = true;
            
        }
        #endregion

        #region Project Organizer Handlers

        /// <summary>
        /// A new list is built on every call, and the shared SelectionContainer is reused. Only an
        /// ApplicationInfo tag is put in the list, so with any other node selected, or none, the
        /// Properties window receives an empty selection.
        /// </summary>
        private void TrackSelection()
        {
            if (m_SelContainer == null)
                m_SelContainer = new SelectionContainer();

            m_SelItems = new ArrayList();

            if (m_PrjOrgTree.SelectedNode != null && m_PrjOrgTree.SelectedNode.Tag != null
                && m_PrjOrgTree.SelectedNode.Tag is ApplicationInfo)
                m_SelItems.Add(m_PrjOrgTree.SelectedNode.Tag);

            m_SelContainer.SelectedObjects = m_SelItems;

            // This uses the overridden GetService, so the parent tool window's services are tried
            // first. If no ITrackSelection is found, the selection is built but not published.
            ITrackSelection trackSel = GetService(typeof(STrackSelection)) as ITrackSelection;
            if (trackSel != null)
            {
                trackSel.OnSelectChange(m_SelContainer);
            }
        }

        /// <summary>
        /// Services are resolved through the parent tool window first, and the control's own site
        /// is used only when that yields null. A null parent goes straight to the base lookup.
        /// </summary>
        protected override object GetService(Type service)
        {
            object obj = null;

            if (m_ParentToolWnd != null)
            {
                obj = m_ParentToolWnd.GetVsService(service);
            }

            if (obj == null)
            {
                obj = base.GetService(service);
            }
            return obj;
        }

        /// <summary>
        /// No node is added here. The Screens subtree is rebuilt when the service raises
        /// ScreenAdded.
        /// </summary>
        private void CreateNewScreen()
        {
            IPVcPrjOrgService PrjOrgService = Package.GetGlobalService(typeof(SPVcPrjOrgService)) as IPVcPrjOrgService;
            if (PrjOrgService == null)
                return;

            PrjOrgService.CreateNewScreen();
        }

        /// <summary>
        /// The checks run in order: service present, not a banner screen, not the last normal
        /// screen, then a Yes/No confirmation. Any failed check returns without asking. The tree is
        /// updated afterwards through the ScreenDeleted event.
        /// </summary>
        private void DeleteScreen(int screenNum, string screenName)
        {
            IPVcPrjOrgService PrjOrgService = Package.GetGlobalService(typeof(SPVcPrjOrgService)) as IPVcPrjOrgService;
            if (PrjOrgService == null)
                return;

            if (screenNum == 1001 || screenNum == 1002)
            {
                MessageBox.Show(PVcPrjOrgPkgStrRes.DeleteBannerScreensMessage,
                    PVcPrjOrgPkgStrRes.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            //There must be at least one normal screen
            if (m_ScreensNode.Nodes.Count == 3)
            { 
                MessageBox.Show(PVcPrjOrgPkgStrRes.MinimumOneNormalScreenForAppMessage,
                    PVcPrjOrgPkgStrRes.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // The screen's bare name is placed into the localized confirmation text, and only a
            // Yes answer reaches the service.
            string message = string.Format(PVcPrjOrgPkgStrRes.GeneralDelete, screenName);
            if (MessageBox.Show(message, PVcPrjOrgPkgStrRes.Confirm,
                MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                PrjOrgService.DeleteScreen(screenNum);
            }
        }

        /// <summary>
        /// Icons are refreshed only when ShowScreen succeeds. That moves the bold font to the
        /// screen the service now reports as current.
        /// </summary>
        private void OpenScreen(int screenNum)
        {
            bool isOk = false;
            IPVcPrjOrgService PrjOrgService = Package.GetGlobalService(typeof(SPVcPrjOrgService)) as IPVcPrjOrgService;
            if (PrjOrgService == null)
                return;

            isOk = PrjOrgService.ShowScreen(screenNum);
            if (isOk)
            {
                RefreshScreenNodeIcons();
            }
        }

        /// <summary>
        /// Each step depends on the one before it. The list rebuild replaces all screen nodes, the
        /// icon pass marks the startup and active screens, the buttons use the new count, and the
        /// selection is republished because a selected screen node may have been removed.
        /// </summary>
        private void RefreshScreenNode()
        {
            bool isOk;
            IPVcPrjOrgService PrjOrgService = Package.GetGlobalService(typeof(SPVcPrjOrgService)) as IPVcPrjOrgService;
            if (PrjOrgService == null)
                return;

            List<ScreenInfo> listOfScreenInfo;
            isOk = PrjOrgService.GetScreenInfoList(out listOfScreenInfo);
            if (!isOk)
                return;

            InitScreenNode(listOfScreenInfo);
            RefreshScreenNodeIcons();
            RefreshToolStripButtons();
            TrackSelection();
        }

        /// <summary>
        /// The application info is fetched and the root rebuilt. The Screens node keeps its
        /// previous children until RefreshScreenNode runs, which RefreshProjectOrganizer does next.
        /// </summary>
        private void RefreshApplicationNode()
        {
            bool isOk;
            IPVcPrjOrgService PrjOrgService = Package.GetGlobalService(typeof(SPVcPrjOrgService)) as IPVcPrjOrgService;
            if (PrjOrgService == null)
                return;

            ApplicationInfo appInfo = null;
            isOk = PrjOrgService.GetCurrentApplicationInfo(out appInfo);
            if (!isOk)
                return;

            InitApplicationNode(appInfo);
            RefreshScreenNodeIcons();
            RefreshToolStripButtons();
            TrackSelection();
        }
        /// <summary>
        /// For every screen node, the startup and current screen numbers are fetched again inside
        /// the loop. Nodes are compared by ScreenNum: a match with the startup number gets the
        /// startup icon, and a match with the current number gets bold text.
        /// </summary>
        private void RefreshScreenNodeIcons()
        {
            int startupScreenNum;
            int activeScreenNum;
            foreach (TreeNode node in m_ScreensNode.Nodes)
            {
                //Set Startup Screen Icon

                startupScreenNum = 0;
                activeScreenNum = 0;
                IPVcPrjOrgService PrjOrgService = Package.GetGlobalService(typeof(SPVcPrjOrgService)) as IPVcPrjOrgService;
                
                if (PrjOrgService != null)
                {
                    PrjOrgService.GetStartupScreenNumber(out startupScreenNum);
                    PrjOrgService.GetCurrentScreenNumber(out activeScreenNum);

                    if (node.Tag is ScreenInfo)
                    {
                        ScreenInfo screenInfo = (ScreenInfo)node.Tag;
                        if (screenInfo.ScreenNum == startupScreenNum)
                        {
                            node.SelectedImageIndex = (int)PrjOrgImgEnum.StartupScreen;
                            node.ImageIndex = (int)PrjOrgImgEnum.StartupScreen;
                        }
                        else
                        {
                            node.SelectedImageIndex = (int)PrjOrgImgEnum.Screen;
                            node.ImageIndex = (int)PrjOrgImgEnum.Screen;
                        }

                        //Hilite the node being viewed(active screen)
                        if (screenInfo.ScreenNum == activeScreenNum)
                        {
                            // A new bold or regular Font is built from the tree's font for each
                            // node on every pass, so changes to the tree font carry through on the
                            // next refresh.
                            Font boldTreeFont = new Font(m_PrjOrgTree.Font, FontStyle.Bold);
                            node.NodeFont = boldTreeFont;
                            node.Text = node.Text; //Force a repaint since changing the font doesnt work
                        }
                        else
                        {
                            Font normalTreeFont = new Font(m_PrjOrgTree.Font, FontStyle.Regular);
                            node.NodeFont = normalTreeFont;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Banner screens are ignored silently. On success the icons are updated locally by screen
        /// number, without asking the service again, so exactly the matching node gets the startup
        /// icon.
        /// </summary>
        private void SetAsStartupScreen(int screenNum)
        {
            bool isOk = false;
            if (screenNum == 1001 || screenNum == 1002)
                return;

            IPVcPrjOrgService PrjOrgService = Package.GetGlobalService(typeof(SPVcPrjOrgService)) as IPVcPrjOrgService;
            if (PrjOrgService != null)
                isOk = PrjOrgService.SetStartupScreen(screenNum);

            if (isOk)
            {
                foreach (TreeNode node in m_ScreensNode.Nodes)
                {
                    ScreenInfo screenInfo = (ScreenInfo)node.Tag;
                    if (screenInfo.ScreenNum == screenNum)
                    {
                        node.SelectedImageIndex = (int)PrjOrgImgEnum.StartupScreen;
                        node.ImageIndex = (int)PrjOrgImgEnum.StartupScreen;
                    }
                    else
                    {
                        node.SelectedImageIndex = (int)PrjOrgImgEnum.Screen;
                        node.ImageIndex = (int)PrjOrgImgEnum.Screen;
                    }
                }
            }
        }

        /// <summary>
        /// Only the nodes are removed from the tree. The category node fields keep their objects
        /// for the next InitApplicationNode. With no application open, the toolbar states are then
        /// recomputed and the Properties selection emptied.
        /// </summary>
        public void ClearProjectOrganizer()
        {
            m_PrjOrgTree.Nodes.Clear();
            RefreshToolStripButtons();
            TrackSelection();
        }

        /// <summary>
        /// The application root is rebuilt before the screens, because InitApplicationNode clears
        /// the tree and reattaches m_ScreensNode, which RefreshScreenNode then refills. Layout is
        /// suspended and a wait cursor shown during both steps.
        /// </summary>
        public void RefreshProjectOrganizer()
        {
            //Refresh the project organizer
            m_PrjOrgTree.SuspendLayout();
            Cursor oldCursor = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;

            RefreshApplicationNode();
            RefreshScreenNode();

            m_PrjOrgTree.ExpandAll();
            // Selecting the root raises AfterSelect, which refreshes the buttons, icons and
            // selection. TrackSelection is then called once more explicitly.
            m_PrjOrgTree.SelectedNode = m_ApplicationNode;
            TrackSelection();

            Cursor.Current = oldCursor;
            m_PrjOrgTree.ResumeLayout();
        }

        /// <summary>
        /// With no application open, every button is disabled. With one open, validate and unload
        /// are enabled, new-screen depends on the Screens count, and delete and startup depend on
        /// the selected node.
        /// </summary>
        private void RefreshToolStripButtons()
        {
            IPVcPrjOrgService PrjOrgService = Package.GetGlobalService(typeof(SPVcPrjOrgService)) as IPVcPrjOrgService;
            if (PrjOrgService == null)
                return;

            if (PrjOrgService.IsApplicationOpen())
            {
                //Enable the validate app button at all times when an app is open
                m_ValidateAppTSButton.Enabled = true;

                //Enable/Disable the new/delete screen button
                if (m_ScreensNode.Nodes.Count >= 101)
                    m_NewScreenTSButton.Enabled = false;
                else
                    m_NewScreenTSButton.Enabled = true;

                //Enable/Disable the unload app button
                m_UnloadAppTSButton.Enabled = true;

                // If no node is selected, the delete and startup buttons keep whatever state they
                // had before.
                TreeNode selectedScreenNode = m_PrjOrgTree.SelectedNode;
                if (selectedScreenNode != null)
                {
                    //Enable/Disable the delete/startup screen button
                    if (selectedScreenNode.Name == "Screen")
                    {
                        ScreenInfo screenInfo = (ScreenInfo)selectedScreenNode.Tag;

                        //The Banner Screens 1001 and 1002 cannot be deleted or made as the startup screen
                        if (screenInfo.ScreenNum == 1001 || screenInfo.ScreenNum == 1002)
                        {
                            m_StartupScreenTSButton.Enabled = false;
                            m_DeleteScreenTSButton.Enabled = false;
                            return;
                        }

                        //There must be at least one normal screen
                        if (m_ScreensNode.Nodes.Count != 3)
                        {
                            m_DeleteScreenTSButton.Enabled = true;
                        }
                        else
                        {
                            m_DeleteScreenTSButton.Enabled = false;
                        }

                        m_StartupScreenTSButton.Enabled = true;
                    }
                    else
                    {
                        m_StartupScreenTSButton.Enabled = false;
                        m_DeleteScreenTSButton.Enabled = false;
                    }
                }
            }
            else
            {
                m_NewScreenTSButton.Enabled = false;
                m_UnloadAppTSButton.Enabled = false;
                m_DeleteScreenTSButton.Enabled = false;
                m_StartupScreenTSButton.Enabled = false;
                m_ValidateAppTSButton.Enabled = false;
            }
        }

        /// <summary>
        /// Returns true if platform editor is open.
        /// Returns false if no platform editor is open.
        /// </summary>
        /// <returns></returns>
        private bool IsEditorOpen()
        {
            // The shell's document window frames are walked one at a time, and the result is true
            // at the first frame whose document view is an EditorPane. With no such frame, the
            // loop ends when Next returns fewer than one frame, and the result is false.
            bool bFound = false;
            IVsUIShell shell = (IVsUIShell)Package.GetGlobalService(typeof(SVsUIShell));

            //Get a enumeration of all windows frames open
            IEnumWindowFrames enumeration;
            shell.GetDocumentWindowEnum(out enumeration);

            //For each window frame, check if is the platform editor
            IVsWindowFrame[] frames = new IVsWindowFrame[1];
            uint nFetched;
            while (enumeration.Next(1, frames, out nFetched) == Microsoft.VisualStudio.VSConstants.S_OK && nFetched == 1)
            {
                IVsWindowFrame frame = frames[0];
                object value;
                frame.GetProperty((int)__VSFPROPID.VSFPROPID_DocView, out value);

                //Check if it is an PVc application
                EditorPane editor = value as EditorPane ;
                if (editor != null)
                {
                    bFound = true;
                    break;
                }
            }

            frames = null;
            return bFound;
        }

        //Sometimes the Winform main UI thread can be busy
        //and cant run the next piece of code waiting execution
        //so we enable/disable the control via Invoke
        public void EnableWindow(bool bEnable)
        {
            // When called off the UI thread, the call is queued to the UI thread with BeginInvoke
            // and returns at once. The Enabled change therefore happens later, not before this
            // method returns.
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new EnableWindowDelegate(EnableWindow),
                    new object[] { bEnable });
                return;
            }

            this.Enabled = bEnable;          
        }

        #endregion

        #region Event Handlers
        /// <summary>
        /// The tool window frame is shown, and the root is selected so the application's properties
        /// are on display while validation runs.
        /// </summary>
        private void OnValidationStarted(object sender, EventArgs args)
        {
            IVsWindowFrame VsWindowFrame = (IVsWindowFrame)GetService(typeof(SVsWindowFrame));
            if (VsWindowFrame != null)
            {
                VsWindowFrame.Show();
            }
            m_PrjOrgTree.SelectedNode = m_ApplicationNode;
            TrackSelection();
        }

        /// <summary>
        /// The screen is found by Id because its number is what changed. Only the first matching
        /// node is updated, and the icon pass then runs because startup and active markings compare
        /// ScreenNum.
        /// </summary>
        private void OnScreenNumberChanged(object sender, PVcScreenEventArgs args)
        {
            foreach (TreeNode node in m_ScreensNode.Nodes)
            {
                // Every child of the Screens node is built by InitScreenNode with a ScreenInfo
                // tag, so the cast is expected to succeed.
                ScreenInfo screenInfo = node.Tag as ScreenInfo;
                if (screenInfo.Id == args.Id)
                {
                    screenInfo.ScreenNum = args.Number;
                    node.Text = screenInfo.DisplayName;
                    break;
                }
            }

            RefreshScreenNodeIcons();
        }

        /// <summary>
        /// The ScreenInfo is patched in place and the text rebuilt from DisplayName. Icons are not
        /// refreshed, because they do not depend on the name.
        /// </summary>
        private void OnScreenNameChanged(object sender, PVcScreenEventArgs args)
        {
            foreach (TreeNode node in m_ScreensNode.Nodes)
            {
                ScreenInfo screenInfo = node.Tag as ScreenInfo;
                if (screenInfo.Id == args.Id)
                {
                    screenInfo.Name = args.Name;
                    node.Text = screenInfo.DisplayName;
                    break;
                }
            }
        }

        /// <summary>
        /// Adding or deleting a screen rebuilds the whole Screens subtree from the service's
        /// current list rather than inserting or removing a single node.
        /// </summary>
        private void OnScreenAdded(object sender, PVcScreenEventArgs args)
        {
            RefreshScreenNode();
        }

        private void OnScreenDeleted(object sender, PVcScreenEventArgs args)
        {
            RefreshScreenNode();
        }

        /// <summary>
        /// Both creation and saving rebuild the whole tree, expand it and select the root.
        /// </summary>
        private void OnNewApplicationCreated(object sender, EventArgs args)
        {
            RefreshProjectOrganizer();
        }

        /// <summary>
        /// Closing only empties the tree. The category nodes are kept for the next application.
        /// </summary>
        private void OnApplicationClosed(object sender, EventArgs args)
        {
            ClearProjectOrganizer();
        }

        private void OnApplicationSaved(object sender, EventArgs args)
        {
            RefreshProjectOrganizer();
        }
        #endregion                


        #region Constants

        //Constants for keyboard input
        const int WM_KEYDOWN = 0x0100;
        const int WM_KEYUP = 0x0101;
        const int WM_SYSKEYDOWN = 0x0104;
        const int WM_SYSKEYUP = 0x0105;

        //The Project Organizer Tree Icon

        private enum PrjOrgImgEnum
        {
            /// <summary>
            /// Each member's integer value is used as an index into m_PrjOrgImgList. Reordering
            /// members without reordering the Images.Add calls in InitPrjOrgImgList puts the wrong
            /// icons on nodes.
            /// </summary>
            Application,
            Settings,
            Tags,
            Alarms,
            Recipes,
            Screens,
            Screen,
            StartupScreen,
            /// <summary>
            /// These members take indexes 8 and up, which matches the start of the platform icons
            /// in the image list.
            /// </summary>
            PVc_2711C_T10C,
            PVc_2711C_T6C,
            PVc_2711C_T6T,
            PVc_2711C_T6M,
            PVc_2711C_T4T,
            PVc_2711C_T3M,
            PVc_2711C_K3M,
            PVc_2711C_F2M,
            PVc_2711C_K2M,
        };

        #endregion       

        #region Data Members

        /// <summary>
        /// This is set once in the constructor and used by GetService, so service lookups go
        /// through the hosting tool window before the control's own site.
        /// </summary>
        private ProjectOrganizerToolWindow m_ParentToolWnd;
        /// <summary>
        /// This is created on the first TrackSelection call and reused afterwards. Only its
        /// SelectedObjects list is replaced on each call.
        /// </summary>
        private SelectionContainer m_SelContainer;
        private ArrayList m_SelItems;

        //The TreeView Nodes
        TreeNode m_ApplicationNode;
        TreeNode m_SettingsNode;
        TreeNode m_TagsNode;
        TreeNode m_AlarmsNode;
        TreeNode m_RecipesNode;
        /// <summary>
        /// The child count of this node drives the limits: 101 for adding, and 3 as the floor for
        /// deleting, in both the toolbar and the context menus.
        /// </summary>
        TreeNode m_ScreensNode;
        #endregion

        #region Delegates
        /// <summary>
        /// This matches EnableWindow's signature, so BeginInvoke can re-enter that method on the UI
        /// thread.
        /// </summary>
        private delegate void EnableWindowDelegate(bool bEnable);

        #endregion

        #region Component Designer generated code

        /// <summary>
        /// The image list and the three context menus are created with this container, so disposing
        /// it in Dispose also releases them.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// The custom tree type supplies the ValidateLabelEdit event handled in
        /// m_PrjOrgTree_ValidateLabelEdit.
        /// </summary>
        private ProjectOrganizerTree m_PrjOrgTree;
        private System.Windows.Forms.ImageList m_PrjOrgImgList;
        private System.Windows.Forms.ToolStripContainer m_ToolStripContainer;
        private System.Windows.Forms.ToolStrip m_ToolStrip;
        private System.Windows.Forms.ToolStripButton m_NewScreenTSButton;
        private System.Windows.Forms.ToolStripButton toolStripButton1;
        private System.Windows.Forms.ToolStripButton toolStripButton2;
        private System.Windows.Forms.ContextMenuStrip contextMenuStripScreen;
        private System.Windows.Forms.ToolStripMenuItem mnuScreenEdit;
        private System.Windows.Forms.ToolStripMenuItem mnuScreenDelete;
        private System.Windows.Forms.ToolStripMenuItem mnuScreenRename;
        private System.Windows.Forms.ToolStripMenuItem mnuScreenStartup;
        private System.Windows.Forms.ToolStripButton m_DeleteScreenTSButton;
        private System.Windows.Forms.ToolStripButton m_StartupScreenTSButton;
        private System.Windows.Forms.ToolStripDropDownButton m_NewCatalogTSButton;
        private System.Windows.Forms.ToolStripButton m_UnloadAppTSButton;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ContextMenuStrip contextMenuStripApp;
        private System.Windows.Forms.ToolStripMenuItem mnuAppSave;
        private System.Windows.Forms.ToolStripMenuItem mnuAppClose;
        private System.Windows.Forms.ToolStripMenuItem mnuAppRename;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
        private System.Windows.Forms.ToolStripMenuItem mnuAppProperties;
        private System.Windows.Forms.ContextMenuStrip contextMenuStripScreens;
        private System.Windows.Forms.ToolStripMenuItem mnuScreensAdd;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolStripMenuItem mnuAppValidate;
        private System.Windows.Forms.ToolStripButton m_ValidateAppTSButton;
        private System.Windows.Forms.ToolStripMenuItem mnuAppGenerateReport;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator6;
        private System.Windows.Forms.ToolStripMenuItem mnuAppChangeCatalog;
        private System.Windows.Forms.ToolStripMenuItem downloadApplicationToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator5;

        /// <summary>
        /// The container is disposed only when disposing is true and it was created. Base disposal
        /// then handles the child controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Texts, images and layout are loaded from the control's resources by key. The menu item
        /// Name values set here are the keys that contextMenuStripScreen_Opening and
        /// contextMenuStripScreens_Opening use with Items[...], so renaming an item breaks those
        /// lookups.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ProjectOrganizer));
            this.m_ToolStripContainer = new System.Windows.Forms.ToolStripContainer();
            this.m_PrjOrgTree = new ProjectOrganizerTree();
            this.m_PrjOrgImgList = new System.Windows.Forms.ImageList(this.components);
            this.m_ToolStrip = new System.Windows.Forms.ToolStrip();
            this.m_NewCatalogTSButton = new System.Windows.Forms.ToolStripDropDownButton();
            this.m_UnloadAppTSButton = new System.Windows.Forms.ToolStripButton();
            this.m_ValidateAppTSButton = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.m_NewScreenTSButton = new System.Windows.Forms.ToolStripButton();
            this.m_DeleteScreenTSButton = new System.Windows.Forms.ToolStripButton();
            this.m_StartupScreenTSButton = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton1 = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton2 = new System.Windows.Forms.ToolStripButton();
            this.contextMenuStripScreen = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.mnuScreenEdit = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuScreenRename = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuScreenDelete = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.mnuScreenStartup = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuStripApp = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.mnuAppRename = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuAppSave = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuAppClose = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.downloadApplicationToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuAppValidate = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.mnuAppChangeCatalog = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator6 = new System.Windows.Forms.ToolStripSeparator();
            this.mnuAppGenerateReport = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
            this.mnuAppProperties = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuStripScreens = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.mnuScreensAdd = new System.Windows.Forms.ToolStripMenuItem();
            this.m_ToolStripContainer.ContentPanel.SuspendLayout();
            this.m_ToolStripContainer.TopToolStripPanel.SuspendLayout();
            this.m_ToolStripContainer.SuspendLayout();
            this.m_ToolStrip.SuspendLayout();
            this.contextMenuStripScreen.SuspendLayout();
            this.contextMenuStripApp.SuspendLayout();
            this.contextMenuStripScreens.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_ToolStripContainer
            // 
            this.m_ToolStripContainer.BottomToolStripPanelVisible = false;
            resources.ApplyResources(this.m_ToolStripContainer.ContentPanel, "m_ToolStripContainer.ContentPanel");
            this.m_ToolStripContainer.ContentPanel.Controls.Add(this.m_PrjOrgTree);
            resources.ApplyResources(this.m_ToolStripContainer, "m_ToolStripContainer");
            this.m_ToolStripContainer.LeftToolStripPanelVisible = false;
            this.m_ToolStripContainer.Name = "m_ToolStripContainer";
            this.m_ToolStripContainer.RightToolStripPanelVisible = false;
            this.m_ToolStripContainer.TopToolStripPanel.Controls.Add(this.m_ToolStrip);
            this.m_ToolStripContainer.TopToolStripPanel.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            // 
            // m_PrjOrgTree
            // 
            this.m_PrjOrgTree.AllowDrop = true;
            resources.ApplyResources(this.m_PrjOrgTree, "m_PrjOrgTree");
            this.m_PrjOrgTree.HideSelection = false;
            this.m_PrjOrgTree.ImageList = this.m_PrjOrgImgList;
            this.m_PrjOrgTree.ItemHeight = 18;
            this.m_PrjOrgTree.Name = "m_PrjOrgTree";
            this.m_PrjOrgTree.ShowRootLines = false;
            this.m_PrjOrgTree.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.m_PrjOrgTree_AfterSelect);
            this.m_PrjOrgTree.DragDrop += new System.Windows.Forms.DragEventHandler(this.m_PrjOrgTree_DragDrop);
            this.m_PrjOrgTree.DragEnter += new System.Windows.Forms.DragEventHandler(this.m_PrjOrgTree_DragEnter);
            // 
            // m_PrjOrgImgList
            // 
            this.m_PrjOrgImgList.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            resources.ApplyResources(this.m_PrjOrgImgList, "m_PrjOrgImgList");
            this.m_PrjOrgImgList.TransparentColor = System.Drawing.Color.Magenta;
            // 
            // m_ToolStrip
            // 
            resources.ApplyResources(this.m_ToolStrip, "m_ToolStrip");
            this.m_ToolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.m_ToolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_NewCatalogTSButton,
            this.m_UnloadAppTSButton,
            this.m_ValidateAppTSButton,
            this.toolStripSeparator1,
            this.m_NewScreenTSButton,
            this.m_DeleteScreenTSButton,
            this.m_StartupScreenTSButton});
            this.m_ToolStrip.Name = "m_ToolStrip";
            this.m_ToolStrip.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            // 
            // m_NewCatalogTSButton
            // 
            this.m_NewCatalogTSButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.m_NewCatalogTSButton, "m_NewCatalogTSButton");
            this.m_NewCatalogTSButton.Name = "m_NewCatalogTSButton";
            this.m_NewCatalogTSButton.DropDownClosed += new System.EventHandler(this.m_NewCatalogTSButton_DropDownClosed);
            // 
            // m_UnloadAppTSButton
            // 
            this.m_UnloadAppTSButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.m_UnloadAppTSButton, "m_UnloadAppTSButton");
            this.m_UnloadAppTSButton.Name = "m_UnloadAppTSButton";
            this.m_UnloadAppTSButton.Click += new System.EventHandler(this.m_UnloadAppTSButton_Click);
            // 
            // m_ValidateAppTSButton
            // 
            this.m_ValidateAppTSButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.m_ValidateAppTSButton, "m_ValidateAppTSButton");
            this.m_ValidateAppTSButton.Name = "m_ValidateAppTSButton";
            this.m_ValidateAppTSButton.Click += new System.EventHandler(this.m_ValidateAppTSButton_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            // 
            // m_NewScreenTSButton
            // 
            this.m_NewScreenTSButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.m_NewScreenTSButton, "m_NewScreenTSButton");
            this.m_NewScreenTSButton.Name = "m_NewScreenTSButton";
            this.m_NewScreenTSButton.Click += new System.EventHandler(this.m_NewScreenTSButton_Click);
            // 
            // m_DeleteScreenTSButton
            // 
            this.m_DeleteScreenTSButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.m_DeleteScreenTSButton, "m_DeleteScreenTSButton");
            this.m_DeleteScreenTSButton.Name = "m_DeleteScreenTSButton";
            this.m_DeleteScreenTSButton.Click += new System.EventHandler(this.m_DeleteScreenTSButton_Click);
            // 
            // m_StartupScreenTSButton
            // 
            this.m_StartupScreenTSButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.m_StartupScreenTSButton, "m_StartupScreenTSButton");
            this.m_StartupScreenTSButton.Name = "m_StartupScreenTSButton";
            this.m_StartupScreenTSButton.Click += new System.EventHandler(this.m_StartupScreenTSButton_Click);
            // 
            // toolStripButton1
            // 
            this.toolStripButton1.Name = "toolStripButton1";
            resources.ApplyResources(this.toolStripButton1, "toolStripButton1");
            // 
            // toolStripButton2
            // 
            this.toolStripButton2.Name = "toolStripButton2";
            resources.ApplyResources(this.toolStripButton2, "toolStripButton2");
            // 
            // contextMenuStripScreen
            // 
            this.contextMenuStripScreen.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuScreenEdit,
            this.mnuScreenRename,
            this.mnuScreenDelete,
            this.toolStripSeparator2,
            this.mnuScreenStartup});
            this.contextMenuStripScreen.Name = "contextMenuStripScreen";
            resources.ApplyResources(this.contextMenuStripScreen, "contextMenuStripScreen");
            // 
            // mnuScreenEdit
            // 
            resources.ApplyResources(this.mnuScreenEdit, "mnuScreenEdit");
            this.mnuScreenEdit.Name = "mnuScreenEdit";
            // 
            // mnuScreenRename
            // 
            this.mnuScreenRename.Name = "mnuScreenRename";
            resources.ApplyResources(this.mnuScreenRename, "mnuScreenRename");
            // 
            // mnuScreenDelete
            // 
            resources.ApplyResources(this.mnuScreenDelete, "mnuScreenDelete");
            this.mnuScreenDelete.Name = "mnuScreenDelete";
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
            // 
            // mnuScreenStartup
            // 
            resources.ApplyResources(this.mnuScreenStartup, "mnuScreenStartup");
            this.mnuScreenStartup.Name = "mnuScreenStartup";
            // 
            // contextMenuStripApp
            // 
            this.contextMenuStripApp.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuAppRename,
            this.mnuAppSave,
            this.mnuAppClose,
            this.toolStripSeparator3,
            this.downloadApplicationToolStripMenuItem,
            this.mnuAppValidate,
            this.toolStripSeparator4,
            this.mnuAppChangeCatalog,
            this.toolStripSeparator6,
            this.mnuAppGenerateReport,
            this.toolStripSeparator5,
            this.mnuAppProperties});
            this.contextMenuStripApp.Name = "contextMenuStripScreen";
            resources.ApplyResources(this.contextMenuStripApp, "contextMenuStripApp");
            this.contextMenuStripApp.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStripApp_Opening);
            // 
            // mnuAppRename
            // 
            this.mnuAppRename.Name = "mnuAppRename";
            resources.ApplyResources(this.mnuAppRename, "mnuAppRename");
            // 
            // mnuAppSave
            // 
            resources.ApplyResources(this.mnuAppSave, "mnuAppSave");
            this.mnuAppSave.Name = "mnuAppSave";
            // 
            // mnuAppClose
            // 
            this.mnuAppClose.Name = "mnuAppClose";
            resources.ApplyResources(this.mnuAppClose, "mnuAppClose");
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            resources.ApplyResources(this.toolStripSeparator3, "toolStripSeparator3");
            // 
            // downloadApplicationToolStripMenuItem
            // 
            this.downloadApplicationToolStripMenuItem.Name = "downloadApplicationToolStripMenuItem";
            resources.ApplyResources(this.downloadApplicationToolStripMenuItem, "downloadApplicationToolStripMenuItem");
            this.downloadApplicationToolStripMenuItem.Click += new System.EventHandler(this.mnuDownloadApplicationToPvc_Click);
            // 
            // mnuAppValidate
            // 
            resources.ApplyResources(this.mnuAppValidate, "mnuAppValidate");
            this.mnuAppValidate.Name = "mnuAppValidate";
            this.mnuAppValidate.Click += new System.EventHandler(this.mnuAppValidate_Click);
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            resources.ApplyResources(this.toolStripSeparator4, "toolStripSeparator4");
            // 
            // mnuAppChangeCatalog
            // 
            this.mnuAppChangeCatalog.Name = "mnuAppChangeCatalog";
            resources.ApplyResources(this.mnuAppChangeCatalog, "mnuAppChangeCatalog");
            this.mnuAppChangeCatalog.Click += new System.EventHandler(this.OnChangeCatalogClick);
            // 
            // toolStripSeparator6
            // 
            this.toolStripSeparator6.Name = "toolStripSeparator6";
            resources.ApplyResources(this.toolStripSeparator6, "toolStripSeparator6");
            // 
            // mnuAppGenerateReport
            // 
            this.mnuAppGenerateReport.Name = "mnuAppGenerateReport";
            resources.ApplyResources(this.mnuAppGenerateReport, "mnuAppGenerateReport");
            this.mnuAppGenerateReport.Click += new System.EventHandler(this.mnuAppGenerateReport_Click);
            // 
            // toolStripSeparator5
            // 
            this.toolStripSeparator5.Name = "toolStripSeparator5";
            resources.ApplyResources(this.toolStripSeparator5, "toolStripSeparator5");
            // 
            // mnuAppProperties
            // 
            resources.ApplyResources(this.mnuAppProperties, "mnuAppProperties");
            this.mnuAppProperties.Name = "mnuAppProperties";
            // 
            // contextMenuStripScreens
            // 
            this.contextMenuStripScreens.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuScreensAdd});
            this.contextMenuStripScreens.Name = "contextMenuStripScreen";
            resources.ApplyResources(this.contextMenuStripScreens, "contextMenuStripScreens");
            this.contextMenuStripScreens.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStripScreens_Opening);
            // 
            // mnuScreensAdd
            // 
            resources.ApplyResources(this.mnuScreensAdd, "mnuScreensAdd");
            this.mnuScreensAdd.Name = "mnuScreensAdd";
            this.mnuScreensAdd.Click += new System.EventHandler(this.mnuScreensAdd_Click);
            // 
            // ProjectOrganizer
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_ToolStripContainer);
            this.Name = "ProjectOrganizer";
            this.m_ToolStripContainer.ContentPanel.ResumeLayout(false);
            this.m_ToolStripContainer.TopToolStripPanel.ResumeLayout(false);
            this.m_ToolStripContainer.TopToolStripPanel.PerformLayout();
            this.m_ToolStripContainer.ResumeLayout(false);
            this.m_ToolStripContainer.PerformLayout();
            this.m_ToolStrip.ResumeLayout(false);
            this.m_ToolStrip.PerformLayout();
            this.contextMenuStripScreen.ResumeLayout(false);
            this.contextMenuStripApp.ResumeLayout(false);
            this.contextMenuStripScreens.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
