using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface;
using TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.ViewModel;
using System.Collections.Generic;
using System.Linq;
using SELDALOR.IOFramework;
using SELDALOR.Micro800Controller;
using TorvaZa.ConnectedComponentsWorkbench.Micro800Controller;
using System.Diagnostics;
using SELDALOR.UI.Framework;
using SELDALOR.UI.Framework.Components;
using SELDALOR.RunModeDownload;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsFeaturePages;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
using TorvaZa.ConnectedComponentsWorkbench.CCWHelpContext;
using SELDALOR.Micro800.Globalization;
using TorvaZa.ConnectedComponentsWorkbench.Utilities.WinForms;
using System.Runtime.InteropServices;
using System.Windows.Interop;
using TorvaZa.ConnectedComponentsWorkbench.CCWUtilities;
using SELDALOR.CatalogService;
using SELDALOR.Logger;

namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsWinFormGUI
 {
    /// <summary>
    /// This control houses the Device Configuration tree and the feature page
    /// panel. This control is required on the Micro800 device details editor.
    /// </summary>
    public partial class Micro800ConfigPropertiesCtrl : CCWUserControl
    {
        protected const string ValidAxisNameCharSet = "[a-zA-Z0-9_\b]";

        protected const int TV_FIRST = 0x1100;
        protected const int TVM_GETEDITCONTROL = TV_FIRST + 15; // Finds the handle of the edit control that is being used to edit item label
        protected const int TOOLTIP_DURATION = 5000;   // tooltip validation duration. milliseconds
        protected const int TOOLTIP_OFFSET_POINT = 5;
        [DllImport("user32.dll", SetLastError = true)]
        public static extern IntPtr SendMessage(HandleRef hWnd, int Msg, IntPtr wParam, IntPtr lParam);

        private bool showFeaturePageInProgress = false;
        private Boolean LastdebugginStatus = false;
        private Nullable<bool> isAdvSettingsOpen = null;
        private DeviceInfoTree devInfoPresenter = new DeviceInfoTree();
        protected CustomEditControl customEditControl;
        protected ToolTip toolTipService;
        private UserControl featurePageCtrl ;
        private CCWUserControl advSettingsCtrl = null;
        private String currentTopic_ = null;
        #region Constructor(s), Properties & Events
        
        public Micro800ConfigPropertiesCtrl()
        {
            InitializeComponent();
            toolTipService = new ToolTip();
            toolTipService.Active = true;
            toolTipService.SetToolTip(this.configPropsTree, "");

            ConnectedController.Instance.IsDebugModeChanged += new EventHandler(Instance_IsDebugModeChanged);
            ConnectedController.Instance.IsOnlineChanged += Instance_IsOnlineChanged;
            ConnectedController.Instance.ControllerStateChanged += new EventHandler(Instance_ControllerStateChanged);
            SELDALOR.RunModeDownload.RmdFacade.Subscribe<InfoModelBase.RmdModeChangedEventArgs>(InfoModelBase.RmdEventTypes.ModeChange, Instance_RmdModeChanged);
            FeaturePagesUIFactory.evtInvokeSpecificView += FeaturePagesUIFactory_evtInvokeSpecificView;
        }


        /// <summary>
        /// FeaturePage is a UI control that shows the properties of the selected
        /// configuration node.
        /// </summary>
        [Browsable(false)]
        public UserControl FeaturePageCtrl
        {
            get
            {
                return featurePageCtrl;
            }
            set
            {
                if (value != featurePageCtrl)
                {
                    // release existing control & its adv. settings
                    if (featurePageCtrl is IHasAdvancedSettings)
                        ((IHasAdvancedSettings)featurePageCtrl).AdvancedSettingsUIChanged -= CtrlWithAdvSettings_AdvancedSettingsUIChanged;

                    featurePageCtrl = value;

                    // Every child of the panel is removed and disposed, including featurePageCtrl
                    // when the value is null. Callers must not reuse a page after replacing it.
                    while (featurePagePnl.Controls.Count > 0)
                    {
                        Control disposable = featurePagePnl.Controls[0];
                        featurePagePnl.Controls.RemoveAt(0);
                        disposable.Dispose();
                    }

                    // Advanced settings belong to the outgoing page, so they are cleared before
                    // the new page is asked for its own.
                    AdvSettingsCtrl = null;

                    // assign the new control & look for its adv. settings
                    if (featurePageCtrl != null)
                    {
                        featurePagePnl.Controls.Add(featurePageCtrl);
                        featurePageCtrl.Dock = DockStyle.Fill;

                        IHasAdvancedSettings ctrlWithAdvSettings = featurePageCtrl as IHasAdvancedSettings;
                        if (ctrlWithAdvSettings != null)
                        {
                            AdvSettingsCtrl = ctrlWithAdvSettings.GetAdvancedSettingsUI();
                            ctrlWithAdvSettings.AdvancedSettingsUIChanged += CtrlWithAdvSettings_AdvancedSettingsUIChanged;
                        }
                    }
                }
            }
        }

        [Browsable(false)]
        public CCWUserControl AdvSettingsCtrl
        {
            get
            {
                return advSettingsCtrl;
            }
            set
            {
                if (value != advSettingsCtrl)
                {
                    while (advSettingsPnl.Controls.Count > 0)
                    {
                        Control disposable = advSettingsPnl.Controls[0];
                        advSettingsPnl.Controls.RemoveAt(0);
                        disposable.Dispose();
                    }

                    // The previous advanced-settings control is disposed even when it was not
                    // parented to the panel, so a control handed to this setter becomes owned
                    // here.
                    if (advSettingsCtrl != null)
                        advSettingsCtrl.Dispose();

                    advSettingsCtrl = value;

                    if (advSettingsCtrl != null)
                    {
                        advSettingsPnl.Controls.Add(advSettingsCtrl);
                        advSettingsCtrl.Dock = DockStyle.Fill;

                        // A newly attached advanced-settings control opens only when the open
                        // state is undetermined. A state the user set to collapsed is kept.
                        if (IsAdvSettingsOpen == null)
                            IsAdvSettingsOpen = true;
                    }
                    else
                        IsAdvSettingsOpen = null;
                }
            }
        }

        [Description("Indicates whether the Advanced Settings panel is displayed or collapsed.")]
        [Category("Behavior")]
        public bool? IsAdvSettingsOpen
        {
            get
            {
                return isAdvSettingsOpen;
            }
            set
            {
                if (value != isAdvSettingsOpen)
                {
                    // Outside the designer, the panel cannot be marked open or closed while there
                    // is no advanced-settings control; any value then becomes null, which
                    // collapses Panel2.
                    if (DesignMode)
                        this.isAdvSettingsOpen = value;
                    else
                        this.isAdvSettingsOpen = ((this.AdvSettingsCtrl == null) ? null : value);

                    if (isAdvSettingsOpen == null)
                        this.featurePageSpCn.Panel2Collapsed = true;
                    else
                        this.featurePageSpCn.Panel2Collapsed = !isAdvSettingsOpen.Value;
                }
            }
        }
        #endregion

        #region Events

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (!DesignMode)
            {
                if (featurePageCtrl != null)
                {
                    IHasAdvancedSettings adv = featurePageCtrl as IHasAdvancedSettings;
                    if (adv != null)
                    {
                        IsAdvSettingsOpen = true;
                    }
                    else
                    {
                        IsAdvSettingsOpen = null;
                    }
                }
                else
                {
                    IsAdvSettingsOpen = null;
                }
            }
        }

        private void CtrlWithAdvSettings_AdvancedSettingsUIChanged(object sender, EventArgs e)
        {
            // The page reports that it replaced its advanced UI, and the new one is taken from the
            // page through this setter, which disposes the old one.
            AdvSettingsCtrl = ((IHasAdvancedSettings)sender).GetAdvancedSettingsUI();
        }

        #endregion
        #region Device Configuration Tree Treeview handlers

        private void configPropsTree_MouseClick(Object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                TreeNode node = configPropsTree.GetNodeAt(e.Location);
                if (node != null)
                {
                    configPropsTree.SelectedNode = node;
                    InitializeContextMenu(e.Location);
                    configCtxtMenu.Show(configPropsTree, e.Location);
                }
            }
        }

        private void configPropsTree_AfterSelect(Object sender, TreeViewEventArgs e)
        {
            toolTipService.SetToolTip(this.configPropsTree, "");

            TreeNode selectedNode = configPropsTree.SelectedNode;
            var tag = selectedNode.Tag as DeviceInfoTreeTag;
            if (!string.IsNullOrEmpty(selectedNode.Name))
            {
                SelectionPresenter.ChangeValue(SelectionPresenter.FeatureSelectionProp, selectedNode.Name, this);
            }

            ShowFeaturePage(tag);

            configPropsTree.Focus();

        }

        private void configPropsTree_KeyPress(object sender, KeyPressEventArgs e)
        {
            TreeNode selectedNode = configPropsTree.SelectedNode;
            // Enter toggles a node that has children.
            if (e.KeyChar == '\r' && selectedNode != null && selectedNode.Nodes.Count > 0)
            {
                if (selectedNode.IsExpanded)
                    selectedNode.Collapse();
                else
                    selectedNode.Expand();
            }
        }

        private void configPropsTree_KeyDown(object sender, KeyEventArgs e)
        {

            TreeNode selectedNode = configPropsTree.SelectedNode;
            if (selectedNode == null)
            {
                return;
            }

            switch (e.KeyCode)
            {
                case Keys.Delete:
                    {
                        configPropsTree_OnDelete(sender, e);

                    }
                    break;
                case Keys.F2:
                    {
                        configPropsTree_BeginEdit(sender, e);

                    }
                    break;
                case Keys.Escape:
                    {
                        // Escape turns off label editing so that a later click does not begin a
                        // rename.
                        configPropsTree.LabelEdit = false;
                    }
                    break;

            }
        }
        private void OnMouseEnter(object sender, EventArgs e)
        {       
                if (configPropsTree.SelectedNode != null)
                {
                    var tag = configPropsTree.SelectedNode.Tag as DeviceInfoTreeTag;
                    string topic = null;
                    if (tag != null)
                    {                       
                        topic = tag.HelpTopic;
                        if (tag.Category == SuperTDBConstants.CAT_Serial && ConnectionPresenter.Instance.IsRemoteLCDConfigProp.GetCurrValue())
                        {
                            topic = HelpTopicProvider.Instance.GetTopic("SerialForm_DF1_RemoteLCD");                           
                        }
                    }
                    if (topic != null)
                    {
                        SetHelpTopic(topic);
                    }
                    else
                    {
                        // When the selection has no topic, the last topic shown is set again as
                        // the help keyword.
                        CCWHelpContextProvider.Instance.SetKeyword(currentTopic_);
                    }
                }
            
        }

        private void configPropsTree_BeforeLabelEdit(Object sender, NodeLabelEditEventArgs e)
        {
            TreeNode selectedNode = configPropsTree.SelectedNode;
            if (selectedNode != null)
            {
                DeviceInfoTreeTag tag = selectedNode.Tag as DeviceInfoTreeTag;

                toolTipService.SetToolTip(configPropsTree, string.Empty);
                if (tag is DeviceInfoTreeTagAxis)
                {
                    // The tree's native edit box is subclassed only for axis nodes, so that typed
                    // characters are checked against ValidAxisNameCharSet. The pattern includes \b
                    // so that Backspace is not rejected.
                    IntPtr hwndEdit = SendMessage(new HandleRef(configPropsTree, configPropsTree.Handle), TVM_GETEDITCONTROL, IntPtr.Zero, IntPtr.Zero);
                    
                    customEditControl = new CustomEditControl(ValidAxisNameCharSet);
                    customEditControl.ValidationEvent += new CustomEditControl.ValidationEventHandler(CustomEditValidationEvent);
                    customEditControl.AssignHandle(hwndEdit);
                }
            }
        }

        private void configPropsTree_AfterLabelEdit(Object sender, NodeLabelEditEventArgs e)
        {
            configPropsTree.LabelEdit = false;

            if (customEditControl != null)
            {
                // The native edit window is released after editing so that a later edit can attach
                // a fresh CustomEditControl.
                customEditControl.ReleaseHandle();
                customEditControl = null;
            }
        }

        /// <summary>
        /// Addes and updates the axis name.
        /// </summary>
        /// <param name="selectedNode">The selected node.</param>
        /// <param name="AxisName">Name of the axis.</param>
        /// <param name="tagAxis">The tag.</param>
        private void AddorUpdateAxisName(TreeNode selectedNode, string AxisName, DeviceInfoTreeTagAxis tagAxis)
        {
            string errorMessage = MotionConfigPresenter.Instance.UpdateAxisName(selectedNode, AxisName);
            if (errorMessage != null)
            {
                Point point = new Point(selectedNode.Bounds.Left + TOOLTIP_OFFSET_POINT, selectedNode.Bounds.Bottom + TOOLTIP_OFFSET_POINT);
                toolTipService.Show(errorMessage, configPropsTree, point, TOOLTIP_DURATION);
                configPropsTree.LabelEdit = false;
                // On a rejected name, the edit is cancelled so the node keeps its previous text,
                // and the error is shown below the node for TOOLTIP_DURATION milliseconds.
                selectedNode.EndEdit(true);
            }
            else
            {
                selectedNode.Text = AxisName;
                SelectionPresenter.ChangeValue(SelectionPresenter.FeatureSelectionProp, selectedNode.Name, this);
                ShowFeaturePage(tagAxis);

            }

        }

        /// <summary>
        /// Handles the BeginEdit event of the configPropsTree control.
        /// It will change the lable of TreeView
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void configPropsTree_BeginEdit(object sender, EventArgs e)
        {
            if (MotionConfigPresenter.Instance.IsViewEditable == false)
            {
                return;
            }

            TreeNode selectedNode = configPropsTree.SelectedNode;
            if (selectedNode != null)
            {
                DeviceInfoTreeTag tag = selectedNode.Tag as DeviceInfoTreeTag;

                if (tag is DeviceInfoTreeTagAxis)
                {
                    DeviceInfoTreeTagAxis tagAxis = selectedNode.Tag as DeviceInfoTreeTagAxis;
                    if (tagAxis != null)
                    {
                        // Pressing F2 on an axis ends any edit and does not start a rename. Only
                        // the Add menu item assigns the default axis name.
                        if (e is KeyEventArgs)
                        {
                            configPropsTree.LabelEdit = false;
                            selectedNode.EndEdit(true);
                        }
                        else if (sender is ToolStripDropDownItem && string.Equals(((ToolStripDropDownItem)sender).Text, PresentationAndUIRes.PresentationAndUIAddCaption))
                        {
                            AddorUpdateAxisName(selectedNode, MotionConfigPresenter.Instance.GetDefaultAxisName(), tagAxis);
                        }
                    }
                }
            }
        }

        private void configPropsTree_OnDelete(object sender, EventArgs e)
        {
            if (MotionConfigPresenter.Instance.IsViewEditable == false)
            {
                return;
            }
            TreeNode selectedNode = configPropsTree.SelectedNode;
            if (selectedNode != null)
            {
                // In the tag's PhysicalID, the values 65535 and 0 are excluded, so deletion is
                // never attempted for those values.
                if (selectedNode.Tag is DeviceInfoTreeTagUP && ((DeviceInfoTreeTagUP)selectedNode.Tag).PhysicalID != 65535
                    && ((DeviceInfoTreeTagUP)selectedNode.Tag).PhysicalID != 0)
                {
                    DeviceInfoTreeTagUP tag = selectedNode.Tag as DeviceInfoTreeTagUP;
                    if (tag != null)
                    {
                        if (PPICDConstants.IsUPHSC(tag.PhysicalID))
                        {
                            string exsitingFDAxisNodes = string.Empty;

                            // When deleting a plug-in high-speed counter that feedback axes depend
                            // on, the user can cancel. OK goes on to remove the module from its
                            // slot.
                            if (UPConfigPresenterExtensions.ExistFBAxisNode(tag.Slot, ref exsitingFDAxisNodes))
                            {
                                DialogResult DlgResult = CCWMessageBox.Show(exsitingFDAxisNodes,
                                    PresentationAndUIRes.ConnectedComponentsCaption,
                                    MessageBoxButtons.OKCancel, MessageBoxIcon.Warning);
                                if (DlgResult == System.Windows.Forms.DialogResult.Cancel)
                                {
                                    return;
                                }
                            }
                        }
                        UPConfigPresenter.Instance.ChangeUPModule(null, tag.Slot);
                    }
                }

                if (selectedNode.Tag is DeviceInfoTreeTagNEO || selectedNode.Tag is DeviceInfoTreeTagNEOPage)
                {
                    int slotIndex;
                    if (selectedNode.Tag is DeviceInfoTreeTagNEO)
                    {
                        DeviceInfoTreeTagNEO tag = selectedNode.Tag as DeviceInfoTreeTagNEO;
                        slotIndex = tag.Index;
                    }
                    else
                    {
                        DeviceInfoTreeTagNEOPage tag = selectedNode.Tag as DeviceInfoTreeTagNEOPage;
                        slotIndex = tag.Index;
                    }

                    string catalogId = ExpansionIOPresenter.Instance.ExpansionIOCatalogIDProp.GetCurrValue(slotIndex);
                    if (!string.IsNullOrEmpty(catalogId))
                    {
                        ExpansionIOChangedEventArgs expansionEventArgs = new ExpansionIOChangedEventArgs();
                        expansionEventArgs.Index = slotIndex;
                        expansionEventArgs.CatalogID = catalogId;
                        ExpansionIOPresenter.Instance.OnExpansionIODeleting(expansionEventArgs);
                    }
                }
                if (selectedNode.Tag is DeviceInfoTreeTagAxis)
                {
                    DeviceInfoTreeTagAxis devTag = selectedNode.Tag as DeviceInfoTreeTagAxis;
                    if (devTag == null)
                    {
                        return;
                    }
                    if (PPICDConstants.IsEmbededPTOAxis(devTag.AxisLogicalId) && devTag.AxisNodeConfigured == true)
                    {
                        string dlgMessage = string.Format(PresentationAndUIRes.MotionAxisDeletionCaption, selectedNode.Text) + "\t\t";
                        DialogResult DlgResult = MessageBox.Show(dlgMessage,
                            PresentationAndUIRes.ConnectedComponentsCaption,
                            MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                        if (DlgResult == System.Windows.Forms.DialogResult.Yes)
                        {
                            MotionConfigPresenter.Instance.RemoveAxis(selectedNode, devTag.AxisLogicalId);
                            ShowFeaturePage(devTag);
                        }
                    }
                    else if (PPICDConstants.IsFeedbackAxis(devTag.AxisLogicalId))
                    {
                        FBAxisHandler fbAxisHanlder = new FBAxisHandler();
                        ushort fbSlotNum = 0;
                        if (fbAxisHanlder.GetFBAxisSlot(devTag.AxisLogicalId, ref fbSlotNum))
                        {
                            string dlgMessage = string.Format(PresentationAndUIRes.MotionHSCDeleteAssociatePluginMessage, selectedNode.Text, fbSlotNum);
                            DialogResult DlgResult = CCWMessageBox.Show(dlgMessage,
                                PresentationAndUIRes.ConnectedComponentsCaption,
                                MessageBoxButtons.OKCancel, MessageBoxIcon.Warning);
                            if (DlgResult == System.Windows.Forms.DialogResult.OK)
                            {
                                // The feedback-axis slot number is 1-based; the plug-in slot index
                                // is 0-based. For example, slot number 2 is index 1.
                                ushort slotIndex = (ushort)(fbSlotNum - 1);
                                TreeNode targetTreeNode = SearchTree(configPropsTree.Nodes, SuperTDBConstants.CAT_UPInstance, slotIndex);
                                if (targetTreeNode != null)
                                {
                                    // The plug-in node is selected before its module is removed so
                                    // that the following tree updates act on that slot.
                                    configPropsTree.SelectNode(n => n.Name.ToLower() == targetTreeNode.Name.ToLower());
                                }
                                UPConfigPresenter.Instance.ChangeUPModule(null, slotIndex);
                            }
                        }
                    }
                }
            }
        }

        private void configPropsTree_OnCopySettingsFrom(object sender, EventArgs e)
        {
            if (MotionConfigPresenter.Instance.IsViewEditable == false)
            {
                return;
            }
            TreeNode selectedNode = configPropsTree.SelectedNode;
            if (selectedNode != null)
            {
                if (selectedNode.Tag is DeviceInfoTreeTagAxis)
                {
                    DeviceInfoTreeTagAxis tag = selectedNode.Tag as DeviceInfoTreeTagAxis;
                    if (tag == null)
                    {
                        return;
                    }
                    System.Windows.Window copyWindow = null;
                    if (PPICDConstants.IsFeedbackAxis(tag.AxisLogicalId))
                    {
                        copyWindow = new CopySettingsFromWindow(tag.AxisLogicalId);
                    }
                    else if(PPICDConstants.IsEmbededPTOAxis(tag.AxisLogicalId))
                    {
                        copyWindow = new PTOCopySettingsFromWindow(tag.AxisLogicalId);
                    }
                    // Setting the main window as owner makes the WPF dialog modal over the host
                    // window. Only feedback and embedded PTO axes create a window here.
                    WindowInteropHelper helper = new WindowInteropHelper(copyWindow);
                    helper.Owner = MainWindowWrapper.GetMainWindow().Handle;
                    copyWindow.ShowDialog();
                }
            }
        }
        #endregion

        #region Private Properties
        /// <summary>
        /// Convenience property to get the UPConfigPresenter
        /// </summary>
        private UPConfigPresenter UPConfigPresenter
        {
            [DebuggerStepThrough]
            get { return GetPresenter<UPConfigPresenter>(); }
        }

        /// <summary>
        /// Convenience accessor to SelectionPresenter
        /// </summary>
        private SelectionPresenter SelectionPresenter
        {
            [DebuggerStepThrough]
            get { return GetPresenter<SelectionPresenter>(); }
        }

        private ExpansionIOPresenter ExpansionIOPresenter
        {
            [DebuggerStepThrough]
            get { return GetPresenter<ExpansionIOPresenter>(); }
        }

        #endregion

        #region Presenter management overrides

        protected override IEnumerable<PresenterBase> GetPresenters()
        {
            List<PresenterBase> presenters = base.GetPresenters().ToList();

            // add the presenters that this editor requires
            presenters.Add(UPConfigPresenter.Instance);
            presenters.Add(SelectionPresenter.Instance);
            presenters.Add(MotionConfigPresenter.Instance);
            presenters.Add(ExpansionIOPresenter.Instance);
            presenters.Add(ConnectionPresenter.Instance);
            return presenters;
        }

        protected override void ResetPresenterInfo()
        {
            AdvSettingsCtrl = null;
            FeaturePageCtrl = null;

            if (configPropsTree != null)
                configPropsTree.SelectedNode = null;
            base.ResetPresenterInfo();
        }

        protected override void UpdatePresenterInfo()
        {
            base.UpdatePresenterInfo();

            devInfoPresenter.Refresh(this.configPropsTree);

            // After the tree is rebuilt, the node whose name matches the current selection is
            // reselected, ignoring case. If no node matches, the selection is reset and the
            // default node is looked up again.
            TreeNode selectedNode = this.configPropsTree.SelectNode(n => string.Equals(n.Name, SelectionPresenter.FeatureSelectionProp.GetCurrValue(), StringComparison.OrdinalIgnoreCase));

            // If nothing is selected, then we don't want to display the default device properties in property grid.
            // So reset the selection presenter to reset the selection property is "".
            if (selectedNode == null)
            {
                SelectionPresenter.ResetSelection();
                 selectedNode = this.configPropsTree.SelectNode(n => string.Equals(n.Name, SelectionPresenter.FeatureSelectionProp.GetCurrValue(), StringComparison.OrdinalIgnoreCase));
            }
            // The handler is removed before it is added so that repeated UpdatePresenterInfo calls
            // keep exactly one subscription to ModuleSeleted.
            ExpansionIOPresenter.IOModuleManager.ModuleSeleted -= CatalogViewSelected;
            ExpansionIOPresenter.IOModuleManager.ModuleSeleted += CatalogViewSelected;
        }

        protected override void HandleValueChanged(PresenterBase presenter, ValueChangedEventArgs e)
        {
            if (e.NewValue.PropDesc == ConnectionPresenter.Instance.ConfigTargetProp)
            {
                if (configPropsTree.Nodes.Count > 0)
                {
                    SelectionPresenter.ResetSelection();
                    this.configPropsTree.SelectNode(n => string.Equals(n.Name, SelectionPresenter.FeatureSelectionProp.GetCurrValue(), StringComparison.OrdinalIgnoreCase));
                    UpdatePropertiesGrpBoxCaption();
                }
            }
            else
            {
                if (e.NewValue.PropDesc == UPConfigPresenter.Instance.PluginCatalogIDProp)
                {
                    int slot = e.NewValue.Index;
                    string pluginCatalogID = (string)e.NewValue.Value;
                    UpdateTreeNodeForUP(slot, pluginCatalogID);
                }
                else if (e.NewValue.PropDesc == ExpansionIOPresenter.Instance.ExpansionIOCatalogIDProp)
                {
                    int slot = e.NewValue.Index;
                    UpdateTreeNodeForExpansionIO(slot);
                }
                else if (e.NewValue.PropDesc == SelectionPresenter.FeatureSelectionProp)
                {
                    string selectName = (string)e.NewValue.Value;

                    if (this.IsPluginSelectedNode(e, selectName) || this.IsExpansionSelelctedNode(e, selectName))
                    {
                        int keyWordLen;
                        if (this.IsPluginSelectedNode(e, selectName))
                        {
                            keyWordLen = "Slot".Length;
                        }
                        else
                        {
                            keyWordLen = "ExpansionIO".Length;
                        }
                        // Module selection names carry the slot as the single digit right after
                        // the keyword, so "Slot2" gives slot 2 and "ExpansionIO3" gives slot 3.
                        // Only one character is parsed, so a two-digit slot would be read as its
                        // first digit.
                        int slot = int.Parse(selectName.Substring(keyWordLen, 1));
                        TreeNode parentTreeNode;
                        if (this.IsPluginSelectedNode(e, selectName))
                        {
                            parentTreeNode = devInfoPresenter.GetUPModuleNode(slot);
                        }
                        else
                        {
                            parentTreeNode = devInfoPresenter.GetExpanionIOModuleNode(slot);
                        }
                        // When a module node has pages, the selection moves to its first page,
                        // because the module node itself shows no feature page of its own.
                        if (parentTreeNode.Nodes.Count > 0)
                        {
                            selectName = parentTreeNode.FirstNode.Name;
                            //Need to adjust selected node from module node to page node
                        }
                    }

                    // This block repeats the check with the adjusted name. It only moves the
                    // selection further when the first page name still matches the module-name
                    // pattern and that node has its own children.
                    if (this.IsPluginSelectedNode(e, selectName) || this.IsExpansionSelelctedNode(e, selectName))
                    {
                        int keyWordLen;
                        if (this.IsPluginSelectedNode(e, selectName))
                        {
                            keyWordLen = "Slot".Length;
                        }
                        else
                        {
                            keyWordLen = "ExpansionIO".Length;
                        }
                        int slot = int.Parse(selectName.Substring(keyWordLen, 1));
                        TreeNode parentTreeNode;
                        if (this.IsPluginSelectedNode(e, selectName))
                        {
                            parentTreeNode = devInfoPresenter.GetUPModuleNode(slot);
                        }
                        else
                        {
                            parentTreeNode = devInfoPresenter.GetExpanionIOModuleNode(slot);
                        }
                        if (parentTreeNode.Nodes.Count > 0)
                        {
                            selectName = parentTreeNode.FirstNode.Name;
                            //Need to adjust selected node from module node to page node
                        }
                    }

                    this.configPropsTree.SelectNode(n => string.Equals(n.Name, selectName, StringComparison.OrdinalIgnoreCase));
                }
                else if (e.NewValue.PropDesc == MotionConfigPresenter.Instance.AxisLogicalIdProp)
                {
                    UpdatePropertiesGrpBoxCaption();
                }
                else
                {
                    base.HandleValueChanged(presenter, e);
                }
            }
        }

        private bool IsExpansionSelelctedNode(ValueChangedEventArgs e, string selectName)
        {
            object initiator = e.Initiator;

            return ExpansionEventFromBuildTask(selectName, initiator) == true
                   || ExpansionEventFromControllerOverview(selectName, initiator) == true;
        }

        private bool ExpansionEventFromControllerOverview(string selectName, object initiator)
        {
            if (initiator == null)
            {
                return false;
            }
            return (initiator.GetType().Equals(typeof (Micro800ConfigOverview)) &&
                    selectName.StartsWith("ExpansionIO") == true
                    && selectName.Equals("ExpansionIO") == false);
        }

        private bool ExpansionEventFromBuildTask(string selectName, object initiator)
        {
            return (SelectionPresenter.InitiatorBuildTask.Equals(initiator) &&
                    selectName.StartsWith("ExpansionIO") == true);
        }

        private bool IsPluginSelectedNode(ValueChangedEventArgs e, string selectName)
        {
            object initiator = e.Initiator;
            return UPEventFromBuildTask(selectName, initiator) == true
                   || UPEventFromControllerOverview(selectName, initiator) == true;
        }

        private bool UPEventFromControllerOverview(string selectName, object initiator)
        {
            if (initiator == null)
            {
                return false;
            }
            return ((initiator.GetType().Equals(typeof(Micro800ConfigOverview)) &&
                    selectName.StartsWith("Slot") == true
                    && selectName.Equals("Slot") == false));
        }

        private bool UPEventFromBuildTask(string selectName, object initiator)
        {
            return (SelectionPresenter.InitiatorBuildTask.Equals(initiator) &&
                    selectName.StartsWith("Slot") == true);
        }

        /// <summary>
        /// The Device Config tree mode to show the correct icon for plugin modules
        /// </summary>
        /// <param name="slotId">the plugin module slot number</param>
        /// <param name="catalogId">the new catalog ID of the plugin module</param>
        private void UpdateTreeNodeForUP(int slotId, string catalogId)
        {
            ushort venderID = GetUPVenderID(slotId);
            ushort physicalID = GetUPPhysicalID(slotId);
            ushort UPRev = GetUPRevsion(slotId);
            TreeNode moduleNode = devInfoPresenter.GetUPModuleNode(slotId);
            //reset text of the plugin module node w/ new catalog ID
            moduleNode.Text = string.IsNullOrEmpty(catalogId) ? UPConfigPresenter.Instance.EmptyStr : catalogId;
            if (string.IsNullOrWhiteSpace(catalogId))
            {
                moduleNode.Nodes.Clear();
                DeviceInfoTreeTagUP presetTag = new DeviceInfoTreeTagUP(slotId, venderID, physicalID, UPRev,
                    "Coll_RACD_acf.ctrlcfg_CCW.plug_in_module_parameters", SuperTDBConstants.CAT_UPInstance);
                moduleNode.Tag = presetTag;
            }
            else
            {
                devInfoPresenter.AddUPModuleSubnodes(moduleNode, slotId, venderID, physicalID, UPRev);
                moduleNode.Expand();
            }
            devInfoPresenter.IsUpmNodeExpanded = true;
            if (moduleNode.Nodes.Count > 0)
            {
                TreeNode firstNode = moduleNode.FirstNode;
                configPropsTree.SelectedNode = firstNode;
            }
            else
            {
                configPropsTree.SelectedNode = moduleNode;
                ShowFeaturePage(moduleNode.Tag as DeviceInfoTreeTagUP);
            }
            configPropsTree.Focus();
        }

        private ushort GetUPRevsion(int slotId)
        {
            return UPConfigPresenter.Instance.GetValue<ushort>(UPConfigPresenter.Instance.PluginRevisionProp, slotId, 0);
        }

        private ushort GetUPPhysicalID(int slotId)
        {
            return UPConfigPresenter.Instance.GetValue<ushort>(UPConfigPresenter.Instance.PluginPhysicalIDProp, slotId, 0);
        }

        private ushort GetUPVenderID(int slotId)
        {
            return UPConfigPresenter.Instance.GetValue<ushort>(UPConfigPresenter.Instance.PluginVenderIDProp, slotId, 0);
        }

        /// <summary>
        /// The Device Config tree mode to show the correct icon for expansion I/O modules
        /// </summary>
        /// <param name="slot">the expansion I/O slot number</param>
        private void UpdateTreeNodeForExpansionIO(int slot)
        {
            for (int i = 0; i < ExpansionIOPresenter.NumSlotsProp.GetCurrValue(); i++)
            {
                TreeNode moduleNode = devInfoPresenter.GetExpanionIOModuleNode(i);
                string catalogId = ExpansionIOPresenter.Instance.ExpansionIOCatalogIDProp.GetCurrValue(i);
                moduleNode.Text = string.IsNullOrEmpty(catalogId) ? ExpansionIOPresenter.Instance.EmptyStr : catalogId;
                devInfoPresenter.UpdateExpansionSubNodesOnSlot(i, moduleNode);
            }

            SetSelectedDefaultNodeWhenExpansionIOAddOrReplace(slot);
        }

        private void SetSelectedDefaultNodeWhenExpansionIOAddOrReplace(int slot)
        {
            if (IsAddOrReplaceExpansionIOModule(slot))
            {
                TreeNode moduleNode = devInfoPresenter.GetExpanionIOModuleNode(slot);
                TreeNode selectedNode = moduleNode;
                if (moduleNode.Tag is DeviceInfoTreeTagNEOPage)
                {
                    DeviceInfoTreeTagNEOPage pageTag;
                    foreach (TreeNode pageNode in moduleNode.Nodes)
                    {
                        pageTag = pageNode.Tag as DeviceInfoTreeTagNEOPage;
                        if (pageTag.IsDefaultPage)
                        {
                            selectedNode = pageNode;
                            break;
                        }
                    }
                }
                configPropsTree.SelectedNode = selectedNode;
            }
        }

        private bool IsAddOrReplaceExpansionIOModule(int slot)
        {
            var name = ExpansionIOPresenter.Instance.ExpansionIOCatalogIDProp.GetCurrValue(slot);
            return !string.IsNullOrEmpty(name);
        }

        private void CatalogViewSelected(object sender, ModuleSelectedEventArgs e)
        {

            if (ExpansionIOPresenter.IsSupport && ExpansionIOPresenter.IsAvailable &&
                ((uint)e.Module.Category & ((uint)IOModuleCategory.Expansion)) > 0)
            {

                if (ControllerPresenter.Instance.IsOnlineProp.GetCurrValue() || RmdFacade.GetRmdStatusQuerier().IsInRmd())
                {
                    return;
                }

                int? emptyIOModuleIndex;
                // On a revision change, the module in the current slot is replaced, so its index
                // is taken from the selected node or from its default page. Otherwise the first
                // empty slot is used, and nothing happens if none is free.
                if (e.RevisionChange)
                {
                    TreeNode moduleNode = configPropsTree.SelectedNode;
                    if (moduleNode.Tag is DeviceInfoTreeTagNEO)
                    {
                        foreach (TreeNode pageNode in moduleNode.Nodes)
                        {
                            DeviceInfoTreeTagNEOPage pageTag = pageNode.Tag as DeviceInfoTreeTagNEOPage;
                            if (pageTag != null && pageTag.IsDefaultPage)
                            {
                                moduleNode = pageNode;
                                break;
                            }
                        }
                    }
                    DeviceInfoTreeTagNEOPage tag = moduleNode.Tag as DeviceInfoTreeTagNEOPage;
                    emptyIOModuleIndex = tag.Index;
                }
                else
                {
                    emptyIOModuleIndex = ExpansionIOPresenter.GetEmptyModuleIndex();
                }

                if (emptyIOModuleIndex != null)
                {
                    // The selection is cleared before the module changes so that the tree refresh
                    // does not reselect a page of the outgoing module.
                    SelectionPresenter.ChangeValue(SelectionPresenter.FeatureSelectionProp, string.Empty, this); 
                    IdentifiedValue idValue = ExpansionIOPresenter.ExpansionIOCatalogIDProp.GetValueFromString(e.CatalogName);
                    idValue.Index = emptyIOModuleIndex.Value;
                    // The configuration data takes a 1-based slot number; index 0 becomes slot 1.
                    IDictionary<string, object> initValue = ExpansionIOPresenter.FormatExpasnionIOConfigData(e, (uint)(emptyIOModuleIndex.Value + 1));
                    ExpansionIOPresenter.AddOrReplaceExpansionIO(idValue, sender, initValue);
                }
            }
            else if (UPConfigPresenter.IsUpmSupported && UPConfigPresenter.IsAvailable &&
                ((uint)e.Module.Category & ((uint)IOModuleCategory.UPM)) > 0)
            {
                if (ControllerPresenter.Instance.IsOnlineProp.GetCurrValue() || RmdFacade.GetRmdStatusQuerier().IsInRmd())
                {
                    return;
                }

                int? emptyModuleSlot=null;
                if (e.RevisionChange)
                {
                    TreeNode selectNode = configPropsTree.SelectedNode;
                    if (selectNode.Tag is DeviceInfoTreeTagUP)
                    {
                        DeviceInfoTreeTagUP tag = selectNode.Tag as DeviceInfoTreeTagUP;
                        emptyModuleSlot = tag.Slot;
                    }
                }
                else
                {
                    emptyModuleSlot = UPConfigPresenter.GetEmptyModuleSlot();
                }

                if (emptyModuleSlot != null)
                {
                    string errorMsg;
                    if (UPConfigPresenter.Instance.AllowAddOrReplacePlugin(false, e.Module, emptyModuleSlot.Value, null, out errorMsg) == true)
                    {
                        SelectionPresenter.ChangeValue(SelectionPresenter.FeatureSelectionProp, string.Empty, this);
                        UPConfigPresenter.Instance.ChangeUPModuleByIOModule(e.Module, emptyModuleSlot.Value);
                    }
                    else
                    {
                        if (string.IsNullOrWhiteSpace(errorMsg))
                        {
                            errorMsg = string.Format(PresentationAndUIRes.PlugInNotSupportInSlotMessage,
                                        e.CatalogName, emptyModuleSlot + 1); // use user friendly slot id
                        }
                        MessageBox.Show(errorMsg, PresentationAndUIRes.ConnectedComponentsCaption,
                            MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            }
        }

        private void FeaturePagesUIFactory_evtInvokeSpecificView(Guid guid, ushort? slot)
        {
            TreeNode node = SearchTree(configPropsTree.Nodes, guid, slot);
            if (node != null)
            {
                configPropsTree.SelectNode(n => n.Name.ToLower() == node.Name.ToLower());
            }
        }

        private TreeNode SearchTree(TreeNodeCollection nodes, Guid guid, ushort? slot)
        {
            TreeNode selectedNode = null;
            bool isSelected = false;
            foreach (TreeNode node in nodes)
            {
                DeviceInfoTreeTag tag = node.Tag as DeviceInfoTreeTag;
                if (tag != null && tag.Category == guid)
                {
                    if (tag.Category == SuperTDBConstants.CAT_UPInstance)
                    {
                        DeviceInfoTreeTagUP modulTag = (DeviceInfoTreeTagUP)tag;
                        // A null slot matches any plug-in instance. Feedback-axis and motion-axis
                        // config nodes always compare against the slot, which for those nodes
                        // carries an axis logical id.
                        if ((int?)slot != null && modulTag.Slot != slot.Value)
                        {
                            continue;
                        }
                    }
                    else if (tag.Category == SuperTDBConstants.CAT_FBAxis)
                    {
                        DeviceInfoTreeTagAxis motionAxisTag = (DeviceInfoTreeTagAxis)tag;
                        if (motionAxisTag.AxisLogicalId != slot)
                        {
                            continue;
                        }
                    }
                    else if (tag.Category == SuperTDBConstants.CAT_MotionAxisMotorLoad||
                        tag.Category == SuperTDBConstants.CAT_MotionAxisLimits)
                    {
                       DeviceInfoTreeTagAxisConfig motionAxisTag = (DeviceInfoTreeTagAxisConfig)tag;
                       if (motionAxisTag.Parent.AxisLogicalId != slot)
                       {
                           continue;
                       }
                    }

                    isSelected = true;
                    selectedNode = node;
                    break;
                }
                // The search is depth first and returns the first match in tree order.
                if (!isSelected && node.Nodes.Count > 0)
                {
                    TreeNode subSelectedNode = SearchTree(node.Nodes, guid, slot);
                    if (subSelectedNode != null)
                    {
                        selectedNode = subSelectedNode;
                        break;
                    }
                }
            }

            return selectedNode;
        }

        #endregion
       
        #region Private Methods

        private void InitializeContextMenu(Point location)
        {          
            TreeNode node = configPropsTree.SelectedNode;
            if (node != null)
            {
                if (node.Tag is DeviceInfoTreeTagUP)
                {
                    DeviceInfoTreeTagUP tag = node.Tag as DeviceInfoTreeTagUP;
                    // Replace and delete entries for plug-ins are offered only on the module's
                    // root node; its page nodes get an empty menu.
                    if (tag != null && tag.Slot >= 0 && tag.IsModuleRootTag)
                    {
                        UPConfigPresenterExtensions.PopulateWithUPCategories(configCtxtMenu, tag.Slot);
                        return;
                    }
                    else
                    {
                        configCtxtMenu.Items.Clear();
                        return;
                    }
                }
                else if (node.Tag is DeviceInfoTreeTagNEO)
                {
                    DeviceInfoTreeTagNEO tag = node.Tag as DeviceInfoTreeTagNEO;
                    if (tag != null && tag.Index >= 0)
                    {
                        ExpansionIOPresenterExtensions.PopulateWithExpnCategories(configCtxtMenu, tag.Index);

                        // Expansion-module menus are shown here as well as by the caller, so the
                        // menu can be shown twice.
                        configCtxtMenu.Show(configPropsTree, location);
                    }
                    return;
                }
                else if (node.Tag is DeviceInfoTreeTagNEOPage)
                {
                    DeviceInfoTreeTagNEOPage tag = node.Tag as DeviceInfoTreeTagNEOPage;
                    if (tag != null && tag.Index >= 0 && tag.IsModuleRootNode)
                    {
                        ExpansionIOPresenterExtensions.PopulateWithExpnCategories(configCtxtMenu, tag.Index);

                        configCtxtMenu.Show(configPropsTree, location);

                    }
                    else
                    {
                        configCtxtMenu.Items.Clear();
                        return;
                    }
                }
                else if (node.Tag is DeviceInfoTreeTagAxis)
                {
                    DeviceInfoTreeTagAxis tagAxis = node.Tag as DeviceInfoTreeTagAxis;
                    if (tagAxis != null)
                    {
                        InitializeMotionAxisContentMenu(tagAxis);
                        return;
                    }
                }
                else
                {
                    configCtxtMenu.Items.Clear();
                }
            }
        }

        private void InitializeMotionAxisContentMenu(DeviceInfoTreeTagAxis tagAxis)
        {
            configCtxtMenu.Items.Clear();

            if (PPICDConstants.IsFeedbackAxis(tagAxis.AxisLogicalId))
            {
                ToolStripMenuItem copyAxisMenuItem = new ToolStripMenuItem(PresentationAndUIRes.PresentationAndUICopySettingFromCaption, null,
                    configPropsTree_OnCopySettingsFrom);
                copyAxisMenuItem.Enabled = !MotionConfigPresenter.Instance.IsFBAxisPaired(tagAxis.AxisLogicalId);
                configCtxtMenu.Items.Add(copyAxisMenuItem);

                ToolStripMenuItem deletAxisMenuItem = new ToolStripMenuItem(PresentationAndUIRes.PresentationAndUIDeleteCaption, null,
                        configPropsTree_OnDelete);
                configCtxtMenu.Items.Add(deletAxisMenuItem);

            }
            else if (PPICDConstants.IsEmbededPTOAxis(tagAxis.AxisLogicalId))
            {
                if (tagAxis.AxisNodeConfigured == false)
                {
                    ToolStripMenuItem addNodeMenuItem = new ToolStripMenuItem(PresentationAndUIRes.PresentationAndUIAddCaption, null,
                                                     configPropsTree_BeginEdit);
                    configCtxtMenu.Items.Add(addNodeMenuItem);
                }
                else
                {
                    ToolStripMenuItem copyAxisMenuItem = new ToolStripMenuItem(PresentationAndUIRes.PresentationAndUICopySettingFromCaption, null,
                    configPropsTree_OnCopySettingsFrom);
                    configCtxtMenu.Items.Add(copyAxisMenuItem);

                    ToolStripMenuItem deleteNodeMenuItem = new ToolStripMenuItem(PresentationAndUIRes.PresentationAndUIDeleteCaption, null,
                                                 configPropsTree_OnDelete);
                     configCtxtMenu.Items.Add(deleteNodeMenuItem);
                }
               
            }
            // The motion menu is built in full but disabled as a whole while the motion view is
            // not editable.
            configCtxtMenu.Enabled = MotionConfigPresenter.Instance.IsViewEditable;
        }

        #endregion

        protected override void InitializeControlText()
        {
            advSettingsGpBx.Text = PresentationAndUIRes.Micro800ConfigPropertiesCtrladvSettingsOpenCaption;
            UpdatePropertiesGrpBoxCaption();
        }

        private void ShowFeaturePage(DeviceInfoTreeTag tag)
        {
            // Setting FeaturePageCtrl can cause a reentrant selection change that calls back into
            // this method. The nested call is queued with BeginInvoke so that it runs after the
            // current page swap finishes, instead of running inside it.
            if (showFeaturePageInProgress)
            {
                BeginInvoke(new Action<DeviceInfoTreeTag>(ShowFeaturePage), tag);
                return;
            }

            showFeaturePageInProgress = true;
            try
            {
                String topic = null;
                if (tag != null)
                {
                    // The old page is released and disposed before CreateEditor builds the new
                    // one, so two editors for the tag never exist at once.
                    FeaturePageCtrl = null;
                    UserControl newPageCtrl = this.CIPGuiObject.CreateEditor(tag);
                    FeaturePageCtrl = newPageCtrl ;
                    SetFeaturePageState(newPageCtrl);
                    SetAdvSettingsPageState();
                    // For module nodes the help topic comes from the tree tag; for other nodes the
                    // page's own topic is used first.
                    if (IsModuleTag(tag) == true)
                    {
                        topic = tag.HelpTopic;
                    }
                    else
                    {
                        topic = newPageCtrl != null ? newPageCtrl.GetHelpTopic() : tag.HelpTopic;
                    }
                    SetHelpTopic(topic);
                    UpdatePropertiesGrpBoxCaption();
                }
            }
            finally
            {
                showFeaturePageInProgress = false;
            }
        }

        private bool IsModuleTag(DeviceInfoTreeTag tag)
        {
            return (tag is DeviceInfoTreeTagNEO || tag is DeviceInfoTreeTagNEOPage
                    || tag is DeviceInfoTreeTagUP);
        }

        private void Instance_IsOnlineChanged(object sender, EventArgs e)
        {
            // The page is locked again only when the online status has actually changed.
            if (ConnectedController.Instance.LastOnlineStatus != ConnectedController.Instance.IsOnline)
            {
                SetFeaturePageState(this.featurePageCtrl);
                SetAdvSettingsPageState();
            }
        }
        private void Instance_ControllerStateChanged(object sender, EventArgs e)
        {
            SetFeaturePageState(this.featurePageCtrl);
            SetAdvSettingsPageState();
        }

        private void Instance_IsDebugModeChanged(object sender, EventArgs e)
        {
            if (LastdebugginStatus != ConnectedController.Instance.Debugging)
            {
                SetFeaturePageState(this.featurePageCtrl);
                SetAdvSettingsPageState();
                // The last debugging status is stored so that repeated events with the same state
                // do nothing.
                LastdebugginStatus = ConnectedController.Instance.Debugging;
            }
        }

        private void Instance_RmdModeChanged(object sender, InfoModelBase.RmdModeChangedEventArgs eventArgs)
        {
            SetFeaturePageState(this.featurePageCtrl);
            SetAdvSettingsPageState();
        }

        private void SetFeaturePageState(UserControl fCtrl)
        { 
            if (fCtrl != null)
            {
                // Invoke is used only when the page has a live handle on another thread; otherwise
                // the state is set directly.
                if ((IsHandleCreated == true) && (fCtrl.IsDisposed == false) && (fCtrl.IsHandleCreated == true) && (fCtrl.InvokeRequired == true))
                {
                    fCtrl.Invoke(new MethodInvoker(() => SetUserControlState(fCtrl)));
                }
                else
                    SetUserControlState(fCtrl);
            }
        }

        private void SetAdvSettingsPageState()
        {
            if (advSettingsCtrl != null)
            {
                if ((IsHandleCreated == true) && (advSettingsCtrl.IsHandleCreated == true) 
                    && (advSettingsCtrl.InvokeRequired == true))
                {
                    advSettingsCtrl.Invoke(new MethodInvoker(() => SetUserControlState(advSettingsCtrl)));
                }
                else
                    SetUserControlState(advSettingsCtrl);
            }
        }

        private void SetUserControlState(UserControl ctrl)
        {
            //skip WPFControlContainer state setting to avoid double independent code from WPF direct hosting
            if (ctrl != null && !IsWpfControlContainer(ctrl))
            {
                if (IsInRmdMode())
                {
                    SetRmdMode(ctrl);
                }
                else if (ControllerMode.Run == ConnectedController.Instance.GetCurrentControllerMode())
                {
                    //For Micro800, RUN mode should have higher priority.
                    SetRunMode(ctrl);
                }
                else if (ConnectedController.Instance.Debugging || ConnectedController.Instance.IsOnline)
                {
                    SetConnectedMode(ctrl);
                }
                else
                {
                    SetDisconnectedMode(ctrl);
                }

            }
        }

        private void SetRmdMode(UserControl ctrl)
        {
            if (IsExpansionControl(ctrl))
            {
                return;
            }

            SetEnableDisable(ctrl, false, null, null);
        }

        private static bool IsInRmdMode()
        {
            return SELDALOR.RunModeDownload.RmdFacade.GetRmdStatusQuerier().IsInRmd();
        }

        private void SetDisconnectedMode(UserControl ctrl)
        {
            if (IsExpansionControl(ctrl))
            {
                return;
            }

            SetEnableDisable(ctrl, true, null, null);

        }

        private void SetConnectedMode(UserControl ctrl)
        {
            if (IsExpansionControl(ctrl))
            {
                return;
            }

            SetEnableDisable(ctrl, false, null, null);

        }

        private void SetRunMode(UserControl ctrl)
        {
            if (!IsExpansionControl(ctrl))
            {
                SetEnableDisable(ctrl, false, null, null);
            }            
        }

        /// <summary>
        /// Controls from the IOFramework assembly are left alone in every mode, so they keep their
        /// own enabled state.
        /// </summary>
        private bool IsExpansionControl(UserControl ctrl)
        {
            return ctrl.GetType().Assembly.GetName().Name.Equals(@"SELDALOR.IOFramework");
        }

        private void SetEnableDisable(UserControl Usrctrl, bool IsEnable, List<Type> NoChangeControls, List<Type> depedentControls)
        {
            Control.ControlCollection control = Usrctrl.Controls;
            SetChildControlState(control, IsEnable, NoChangeControls, depedentControls);
        }

        private void SetChildControlState(Control.ControlCollection ctrlCollection, bool IsEnable, List<Type> NoChangeControls, List<Type> depedentControls)
        {
            foreach (Control ctrl in ctrlCollection)
            {
                if (IsControlContainer(ctrl))
                {
                    // Flow panels and labels, scroll bars and expandable group boxes stay enabled
                    // so that a locked page can still be scrolled and read. Only leaf inputs are
                    // switched.
                    if (ctrl is SelectableFlowLayoutPanel)
                    {
                        ctrl.Enabled = true;
                    }
                    SetChildControlState(ctrl.Controls, IsEnable, NoChangeControls, depedentControls);
                }
                else
                {
                    if (ctrl is Label || ctrl is ScrollBar || ctrl is ExpandableGroupBox)
                    {
                        ctrl.Enabled = true;
                    }
                    else
                    {
                        // Types in NoChangeControls get the opposite state, and types in
                        // depedentControls are left as they are. All callers here pass null for
                        // both lists.
                        if (NoChangeControls != null && NoChangeControls.Contains(ctrl.GetType()))
                        {
                            ctrl.Enabled = !IsEnable;
                        }
                        else
                        {
                            if (depedentControls == null || !(depedentControls.Contains(ctrl.GetType())))
                            {
                                ctrl.Enabled = IsEnable;
                            }
                        }
                    }
                }
            }
        }

        private bool IsControlContainer(Control ctrl)
        {
            // Trim-pot channel controls and expandable group boxes are treated as leaves even
            // though they have children, so they are enabled or disabled as one unit.
            if (!(ctrl is TrimPotChannelCtrl)  && ctrl.Controls.Count > 0 && !(ctrl is ExpandableGroupBox))
                return true;
            return false;
        }

        private void UpdatePropertiesGrpBoxCaption()
        {
            TreeNode node = this.configPropsTree.SelectedNode;
            if (node != null)
            {
                // Placeholder texts shaped like "<...>" show the generic Properties caption. Root
                // nodes show their own text, and child nodes show "Parent - Child".
                if (node.Text.StartsWith("<") && node.Text.EndsWith(">"))
                {
                    this.featurePageGpBx.Text = PresentationAndUIRes.PresentationAndUIPropertiesCaption;
                }
                else if(this.configPropsTree.SelectedNode.Parent == null)
                {
                    this.featurePageGpBx.Text = node.Text;
                }
                else if (node.Tag is DeviceInfoTreeTagAxis && node.FirstNode != null)
                {
                    this.featurePageGpBx.Text = node.Text+" - "+ node.FirstNode.Text;
                }
                else if (node.Tag is DeviceInfoTreeTagNEO)
                {
                    string strOption = string.Empty;
                    foreach(TreeNode pageNode in node.Nodes)
                    {
                        if (pageNode.Tag is DeviceInfoTreeTagNEOPage)
                        {
                            var pageTag = pageNode.Tag as DeviceInfoTreeTagNEOPage;
                            if (pageTag != null && pageTag.IsDefaultPage)
                            {
                                strOption = pageNode.Text;
                                break;
                            }
                        }
                    }
                    this.featurePageGpBx.Text = node.Text + " - " + strOption; // display NEO[x] - Type A/Type B
                }
                else
                {
                    this.featurePageGpBx.Text = node.Parent.Text + " - " + node.Text;
                }
            }
        }

        private void SetHelpTopic(string topic)
        {
            // An empty topic falls back to the controller tree topic, so that help always has a
            // keyword.
            if (string.IsNullOrWhiteSpace(topic))
            {
                currentTopic_ = CCWHelpContext.HelpTopicProvider.Instance.GetTopic("ControllerTree");
            }
            else
            {
                currentTopic_ = topic;
            }

            CCWHelpContextProvider.Instance.SetKeyword(currentTopic_);

            SelectionPresenter.CurrHelpTopic = currentTopic_;
        }

        protected void CustomEditValidationEvent(object sender, CustomEditControl.ValidationEventArgs args)
        {
            if (!args.ValidationResult && configPropsTree.SelectedNode != null)
            {
                Point point = new Point(configPropsTree.SelectedNode.Bounds.Left + TOOLTIP_OFFSET_POINT, configPropsTree.SelectedNode.Bounds.Bottom + TOOLTIP_OFFSET_POINT);
                toolTipService.Show(PresentationAndUIRes.MotionAxisConfigNameInvalidChars, configPropsTree, point, TOOLTIP_DURATION);
            }
        }

        public void ChangeConnectBtnFocus()
        {
            configPropsTree.Focus();
        }
    }
}
