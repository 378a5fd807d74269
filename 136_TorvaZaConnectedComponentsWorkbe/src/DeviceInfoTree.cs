namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Globalization;
    using System.Linq;
    using System.Text;
    using System.Windows.Forms;
    using System.Xml.Linq;
    using TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.ViewModel;
    using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
    using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
    using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
    using SELDALOR.UI.Framework;
    using TorvaZa.ConnectedComponentsWorkbench.Utilities.WinForms;
    using SELDALOR.IOFramework;
    using SELDALOR.Logger;
    using SELDALOR.Micro800.Globalization;

    /// <summary>
    /// Defines a treeview for the device info.
    /// </summary>
    public class DeviceInfoTree
    {
        #region Data Members

        /// <summary>
        /// Holds the logger instance
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private static CCWLogger logger = CCWLogger.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Naming convention used for module tree nodes i.e. [slot id].[page guid]
        /// </summary>
        private const string PluginModuleTreeNodeNameFormat = "{0}.{1}";

        /// <summary>
        /// The xml structure for creating the tree.
        /// </summary>
        private XElement xmlRoot;

        /// <summary>
        /// The deivce info object.
        /// </summary>
        private IDeviceInfo devInfo;

        /// <summary>
        /// The controller subtree.
        /// </summary>
        private TreeNode controllerNode;

        /// <summary>
        /// The UPM subtree.
        /// </summary>
        private TreeNode upmNode;

        /// <summary>
        /// The Expansion I/O subtree.
        /// </summary>
        private TreeNode expansionIONode;

        /// <summary>
        /// The Ethernet node.
        /// </summary>
        private TreeNode ethernetNode;

        /// <summary>
        /// The Motion node.
        /// </summary>
        private TreeNode motionNode;

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        public DeviceInfoTree()
        {
            Initialize();
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets a value that indicates whether the UPM node is expanded.
        /// </summary>
        public bool IsUpmNodeExpanded
        {
            get
            {
                return this.UpmNode != null && this.UpmNode.IsExpanded;
            }
            set
            {
                if (this.UpmNode != null)
                {
                    if (value)
                    {
                        this.UpmNode.Expand();
                    }
                    else
                    {
                        this.UpmNode.Collapse();
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets a value that indicates whether the Expansion IO node is expanded.
        /// </summary>
        public bool IsExpansionIONodeExpanded
        {
            get
            {
                return this.ExpansionIONode != null && this.ExpansionIONode.IsExpanded;
            }
            set
            {
                if (this.ExpansionIONode != null)
                {
                    if (value)
                    {
                        this.ExpansionIONode.Expand();
                    }
                    else
                    {
                        this.ExpansionIONode.Collapse();
                    }
                }
            }
        }

        /// <summary>
        /// gets the upmNodes node
        /// </summary>
        public TreeNode UpmNode
        {
            get { return this.upmNode; }
        }

        /// <summary>
        /// Gets the expansionIONode node
        /// </summary>
        public TreeNode ExpansionIONode
        {
            get { return this.expansionIONode; }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Manually initialize the treeview.
        /// </summary>
        public void Initialize()
        {
            this.devInfo = null;

            string deviceInfoLayout = ConfigPresenterRes.deviceInfoLayout;
            this.xmlRoot = XElement.Parse(deviceInfoLayout);
        }

        /// <summary>
        /// Refreshes the tree on an existing controller tab.
        /// </summary>
        /// <param name="treeView">treeview to be refreshed</param>
        public void Refresh(TreeView treeView)
        {
            // A missing node counts as expanded, so on the first Refresh every main branch opens
            // after the merge.
            bool isControllerExpanded = this.controllerNode == null || this.controllerNode.IsExpanded;
            bool isEthernetExpanded = this.ethernetNode == null || this.ethernetNode.IsExpanded;
            bool isUpmExpanded = this.UpmNode == null || this.UpmNode.IsExpanded;
            bool isMotionExpanded = this.motionNode == null || this.motionNode.IsExpanded;
            bool isExpansionIOExpanded = this.ExpansionIONode == null || this.ExpansionIONode.IsExpanded;

            if (this.devInfo == null)
            {
                this.devInfo = DeviceInfo.Instance;
            }

            TreeNode newRoot = new TreeNode();
            BuildTreeRecursive(newRoot, this.xmlRoot);

            // Clear up the selected node which may be deleted during merging.
            treeView.SelectedNode = null;

            // The merge reuses existing top-level nodes where it can, so the cached node fields
            // may still point at the old nodes, which keep their expanded state.
            MergeTreeNodes(treeView, newRoot);

            // These calls assume the layout yields a Controller node with an Ethernet child, a UP,
            // a Motion and an Expansion I/O node; if any is filtered out or never cached, this
            // throws a NullReferenceException.
            this.controllerNode.SetExpanded(isControllerExpanded);
            this.ethernetNode.SetExpanded(isEthernetExpanded);
            this.UpmNode.SetExpanded(isUpmExpanded);
            this.motionNode.SetExpanded(isMotionExpanded);
            this.ExpansionIONode.SetExpanded(isExpansionIOExpanded);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Merges the new root into the treeview, reusing what nodes it can and substituting the new node if necessary.
        /// </summary>
        /// <param name="treeView">The treeview to merge (update) with.</param>
        /// <param name="root">The new content (in treeview format)</param>
        private void MergeTreeNodes(TreeView treeView, TreeNode root)
        {
            if (treeView == null || root == null)
            {
                // Invaild input.
                return;
            }

            // Walks the new top-level nodes by position and makes the tree view match them one
            // index at a time; nodes in the tree view that precede a name match are discarded.
            for (int idx = 0; idx < root.Nodes.Count; idx++)
            {
                bool isCacheTreeNodeChanged = false;
                TreeNode newNode = root.Nodes[idx];
                DeviceInfoTreeTag deviceInfoTag = newNode.Tag as DeviceInfoTreeTag;
                if (deviceInfoTag != null)
                {
                    // Module and motion children are added to the new node before it is compared,
                    // so a reused node is judged against fully populated content.
                    this.PostProcessNode(deviceInfoTag.Category, newNode);
                    if (idx < treeView.Nodes.Count)
                    {
                        TreeNode currentNode = treeView.Nodes[idx];
                        // Only direct children of the tree view are searched, by node name; if
                        // names repeat, the first match wins.
                        TreeNode[] tcNodes = treeView.Nodes.Find(newNode.Name, false);

                        // Found same node.
                        if (tcNodes.Any())
                        {
                            TreeNode tcNode = tcNodes.FirstOrDefault();

                            // Found same node, but not the first.
                            for (; currentNode != null && currentNode != tcNode; )
                            {
                                TreeNode tmpDelNode = currentNode.NextNode;
                                treeView.Nodes.Remove(currentNode);
                                currentNode = tmpDelNode;
                                // Running off the end means the match lay before idx, which the
                                // in-order merge cannot handle, so the refresh aborts.
                                if (currentNode == null && tcNode != null)
                                {
                                    String message = String.Format("Refresh(): TreeNode({0}) is in wrong position", tcNode.Name);
                                    logger.Error(message);
                                    throw new System.InvalidOperationException(message);
                                }
                            }

                            // Dont remove already existing node if it is of the same category
                            if (currentNode == null || !currentNode.IsSameNode(newNode))
                            {
                                // Substituting different node.
                                treeView.Nodes.RemoveAt(idx);
                                treeView.Nodes.Insert(idx, newNode);
                                isCacheTreeNodeChanged = true;
                            }
                        }
                        else
                        {
                            // Inserting deleted node back.
                            treeView.Nodes.Insert(idx, newNode);
                            isCacheTreeNodeChanged = true;
                        }
                    }
                    else
                    {
                        // Append new node.
                        treeView.Nodes.Add(newNode);
                        isCacheTreeNodeChanged = true;
                    }

                    // Update cache complex node if the complex node is changed.
                    if (isCacheTreeNodeChanged)
                    {
                        // The cached branch fields are re-pointed only when a new node actually
                        // entered the tree; a reused node is already the cached one.
                        this.UpdateCachedComplexNodes(deviceInfoTag.Category, newNode);
                    }
                }

                // Runs on every pass of the loop, so HSC nodes under the UP branch are
                // re-registered after each insertion or substitution.
                UpdateCachedComplexHSCNodes(treeView);
            }

            // Remove trailing nodes.
            while (treeView.Nodes.Count > root.Nodes.Count)
            {
                treeView.Nodes.RemoveAt(treeView.Nodes.Count - 1);
            }
        }

        /// <summary>
        /// Re-registers each UP module node whose text is "2080-MOT-HSC" with the HSC presenter,
        /// because the merge may have swapped that node object for a new one.
        /// </summary>
        private void UpdateCachedComplexHSCNodes(TreeView treeView)
        {
            if (treeView == null)
            {
                return;
            }

            foreach (TreeNode nodeChild in treeView.Nodes)
            {
                DeviceInfoTreeTag deviceInfoTag = nodeChild.Tag as DeviceInfoTreeTag;
                if ((deviceInfoTag != null) && (deviceInfoTag.Category == SuperTDBConstants.CAT_UP))
                {
                    foreach (TreeNode upGrandChild in nodeChild.Nodes)
                    {
                        // Matches the display text, not the name, ignoring case.
                        if (upGrandChild.Text.Equals("2080-MOT-HSC", StringComparison.OrdinalIgnoreCase))
                        {
                            // Need to update cache reference
                            HscInstructionsCounterPresenter.Instance.InitializeHscNode(upGrandChild);
                        }
                    }
                }                
            }
        }

        /// <summary>
        /// Create the tree nodes using the xml layout describing the deviceinfo tree.
        /// </summary>
        /// <param name="node">The TreeeNode to be filled.</param>
        /// <param name="xEl">The xml document.</param>
        private void BuildTreeRecursive(TreeNode node, XElement xEl)
        {
            // Only "Element" children become nodes; an unsupported element drops its whole
            // subtree, because recursion happens only for supported ones.
            foreach (XElement nodeEl in xEl.Elements("Element"))
            {
                if (IsFeatureSupported(nodeEl))
                {
                    string categoryIdStr = null;
                    XAttribute categoryIdAttri = nodeEl.Attribute("categoryID");
                    if (categoryIdAttri != null)
                    {
                        categoryIdStr = categoryIdAttri.Value;
                    }

                    string attrNameStr = null;
                    XAttribute attrNameAttri = nodeEl.Attribute("name");
                    if (attrNameAttri != null)
                    {
                        attrNameStr = attrNameAttri.Value;
                    }

                    string textAttrValue = null;
                    if (nodeEl.Attribute("text") != null)
                    {
                        var resKeyAppendix = attrNameStr;
                        // When hard fault handling is supported, the "Startup" node uses the
                        // caption key "DeviceInfoTreeStartupFaultsCaption" instead of
                        // "DeviceInfoTreeStartupCaption".
                        if (SuperTDB.Instance.IsHardFaultOccureSupported && String.Equals(attrNameStr, "Startup", StringComparison.OrdinalIgnoreCase))
                        {
                            resKeyAppendix = attrNameStr + "Faults";
                        }
                        // The caption comes from a resource key built from the name; the value of
                        // the text attribute itself is never read.
                        textAttrValue = SELDALOR.Micro800.Globalization.PresentationAndUIRes.ResourceManager.GetString("DeviceInfoTree" + resKeyAppendix + "Caption", SELDALOR.Micro800.Globalization.PresentationAndUIRes.Culture);
                    }

                    string helpTopicStr = null;
                    XAttribute helpTopicAttr = nodeEl.Attribute("helptopic");
                    if (helpTopicAttr != null)
                    {
                        helpTopicStr = helpTopicAttr.Value;
                    }

                    // ImageIndex 1 is used for every layout node.
                    TreeNode subNode = new TreeNode(textAttrValue)
                    {
                        Name = attrNameStr,
                        ImageIndex = 1,
                        Tag = DeviceInfoTreeTag.Create(new Guid(categoryIdStr), helpTopicStr)
                    };
                    node.Nodes.Add(subNode);

                    this.BuildTreeRecursive(subNode, nodeEl);
                }
            }
        }

        /// <summary>
        /// Tells whether the feature is supported by the TDB.
        /// </summary>
        /// <param name="x">The XElement object the feature on.</param>
        /// <returns>true it's supported otherwise false.</returns>
        private bool IsFeatureSupported(XElement x)
        {
            bool featureSupported = true;

            // family filter
            XAttribute attribute = x.Attribute("family");
            if (attribute != null)
            {
                // The family attribute is a comma-separated list such as "820,not850". An entry
                // fails if the controller does not match a plain family or does match a "not"
                // family; every entry must pass.
                string[] familyElements = attribute.Value.Split(new char[] { ',' });
                if (null != familyElements)
                {
                    for (int i = 0; i < familyElements.Length; i++)
                    {
                        string familyElement = familyElements[i];
                        // Matching is case-sensitive with no trimming, so " 820" or "Not820"
                        // matches no case and is ignored.
                        bool negotiate = familyElement.StartsWith("not");
                        if (negotiate)
                        {
                            familyElement = familyElements[i].Substring("not".Length);
                        }

                        // Unknown family codes are skipped and leave the result unchanged.
                        switch (familyElement)
                        {
                            case "810":
                                if (devInfo.Controller.IsMicro810() == negotiate)
                                {
                                    featureSupported = false;
                                }

                                break;
                            case "820":
                                if (devInfo.Controller.IsMicro820() == negotiate)
                                {
                                    featureSupported = false;
                                }

                                break;
                            case "830":
                                if (devInfo.Controller.IsMicro830() == negotiate)
                                {
                                    featureSupported = false;
                                }

                                break;
                            case "850":
                                if (devInfo.Controller.IsMicro850() == negotiate)
                                {
                                    featureSupported = false;
                                }

                                break;
                            case "870":
                                if (devInfo.Controller.IsMicro870() == negotiate)
                                {
                                    featureSupported = false;
                                }

                                break;
                        }
                    }
                }
            }
            
            XAttribute categoryIdAttri = x.Attribute("categoryID");
            if (categoryIdAttri != null)
            {
                string categoryIdStr = categoryIdAttri.Value;
                Guid categoryId = new Guid(categoryIdStr);
                if (categoryId == SuperTDBConstants.CAT_Motion)
                {
                    // For the Motion category this overwrites the family result, so a family entry
                    // cannot hide Motion once motion support is present.
                    featureSupported = SuperTDB.Instance.IsMotionSupported;
                    if (!featureSupported)
                    {
                        // it maybe is a HSC configuration.
                        // the Motion category only display when HSC configuration pages were configured
                        // and the HSC configurations's MotionHSCApplicationMode is MotionHSCApplicationMode.NonBufferMode
                        MotionHSCApplicationCIP motionIOMode = DeviceInfo.Instance.FindObject<MotionHSCApplicationCIP>(SuperTDBConstants.GUID_MotionHSCApplicationCIP);
                        if (null == motionIOMode)
                        {
                            // Without the motion/HSC configuration object, Motion is hidden,
                            // bypassing the SD-card and feature-strategy checks.
                            return false;
                        }

                        // Motion is also shown when feedback motion is supported and at least one
                        // configured HSC is in NonBufferMode.
                        bool exists = motionIOMode.ConfiguredMotionHSC.Exists((MotionHSCInfo motHscInfo) => { return motHscInfo.MotionHSCApplicationMode == eMotionHscMode.NonBufferMode; });
                        featureSupported = SuperTDB.Instance.IsFeedbackMotionSupported && exists;
                    }
                }

                // Datalog, Recipe and RTC are forced visible when an SD card plug-in is supported,
                // even if the family filter excluded them.
                featureSupported = (featureSupported || IsControllerTreeNodeSupportedBySdCardPlugIn(categoryId));
            }

            // The feature strategy can still hide a node that passed every earlier check.
            featureSupported = this.IsControllerTreeNodeSupported(x, featureSupported);

            return featureSupported;
        }

        /// <summary>
        /// True only for Datalog, Recipe or RTC categories, and only while the SD card plug-in is
        /// supported.
        /// </summary>
        private bool IsControllerTreeNodeSupportedBySdCardPlugIn(Guid featureId)
        {
            if ((featureId == SuperTDBConstants.CAT_Datalog) || (featureId == SuperTDBConstants.CAT_Recipe) || (featureId == SuperTDBConstants.CAT_RTC))
            {
                if (SuperTDB.Instance.IsSdCardPlugInSupported)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns false for a null element, a missing name or a name the feature strategy reports
        /// as unsupported; otherwise it passes isSupported through.
        /// </summary>
        private bool IsControllerTreeNodeSupported(XElement element, bool isSupported)
        {
            if (element == null)
            {
                return false;
            }

            XAttribute nameType = element.Attribute("name");
            if (nameType == null)
            {
                return false;
            }

            if (FeatureStrategyManager.Instance.IsFeatureFoundUnsupported(nameType.Value, SuperTDB.Instance.UniqueKey))
            {
                return false;
            }

            return isSupported;
        }

        /// <summary>
        /// Post process node.
        /// </summary>
        /// <param name="category">Category of TreeNode.</param>
        /// <param name="node">Node need post process.</param>
        private void PostProcessNode(Guid category, TreeNode node)
        {
            // Need update UP/ExpansionIO nodes.
            if (category == SuperTDBConstants.CAT_UP)
            {
                this.AddUPModuleNodes(node);
            }
            else if (category == SuperTDBConstants.CAT_ExpansionIO)
            {
                this.AddExpansionIONodes(node);
            }
            else if (category == SuperTDBConstants.CAT_Motion)
            {
                MotionConfigPresenter.Instance.InitializeMotionNode(node);
            }
        }

        /// <summary>
        /// Update cache nodes if it is necessary.
        /// </summary>
        /// <param name="category">Category of TreeNode</param>
        /// <param name="node">TreeNode need to check.</param>
        private void UpdateCachedComplexNodes(Guid category, TreeNode node)
        {
            if (category == SuperTDBConstants.CAT_Controller)
            {
                this.controllerNode = node;
                foreach (TreeNode currentNode in node.Nodes)
                {
                    DeviceInfoTreeTag deviceInfoTag = currentNode.Tag as DeviceInfoTreeTag;
                    if ((deviceInfoTag != null) && (deviceInfoTag.Category == SuperTDBConstants.CAT_Ethernet))
                    {
                        this.ethernetNode = currentNode;
                    }
                }
            }
            else if (category == SuperTDBConstants.CAT_UP)
            {
                this.upmNode = node;
            }
            else if (category == SuperTDBConstants.CAT_ExpansionIO)
            {
                this.expansionIONode = node;
            }
            else if (category == SuperTDBConstants.CAT_Motion)
            {
                this.motionNode = node;
            }
        }

        /// <summary>
        /// Add nodes for all UP module on UPModuleRootNode.
        /// </summary>
        /// <param name="upNode">UP Parent Node. </param>
        private void AddUPModuleNodes(TreeNode upNode)
        {
            // The slot count defaults to 0, so a missing value yields an empty UP branch.
            int numSlots = UPConfigPresenter.Instance.GetValue<int>(UPConfigPresenter.Instance.NumSlotsProp, 0);

            // add plugin module nodes
            for (int slot = 0; slot < numSlots; slot++)
            {
                this.AddUPModuleNode(upNode, slot);
            }
        }

        /// <summary>
        /// Add UP module node for UPModuleRootNode by set id.
        /// </summary>
        /// <param name="upNode">UP root node.</param>
        /// <param name="slotId">Specified slot id.</param>
        private void AddUPModuleNode(TreeNode upNode, int slotId)
        {
            string selectionName = this.GetUPSelectionNameBySlot(slotId);
            string catalogId = this.GetUPCatalogIDBySlot(slotId);

            ushort venderId = this.GetUPVenderIDBySlot(slotId);
            ushort physicalId = this.GetUPPhysicalIDBySlot(slotId);
            ushort revision = this.GetUPRevisionBySlot(slotId);

            DeviceInfoTreeTag upNodeTag = upNode.Tag as DeviceInfoTreeTag;
            string defaultHelpTopic = this.GetUPNodeDefaultHelpTopic(upNodeTag);
            string helpTopic = this.GetUPNodeHelpTopic(catalogId, defaultHelpTopic);

            DeviceInfoTreeTagUP nodeTag = this.CreateUPDeviceInfoTreeTagUP(slotId, venderId, physicalId, revision, helpTopic, catalogId);
            // The node is named by the catalog ID and shown as "Slot" plus the index, e.g. slot 1
            // shows "Slot1".
            TreeNode module = upNode.AddChild(selectionName, catalogId, nodeTag);

            // Despite its name, this is true when the slot holds a module, and only then are sub
            // nodes built.
            if (this.IsUPEmptyNode(catalogId))
            {
                // update UP module sub nodes.
                this.AddUPModuleSubnodes(module, slotId, venderId, physicalId, revision);  
            }
        }

        /// <summary>
        /// Check if the UP node is empty.
        /// </summary>
        /// <param name="catalogId">UP node catalog ID</param>
        /// <returns>true if the node is not empty; otherwise, false.</returns>
        private bool IsUPEmptyNode(string catalogId)
        {
            // Returns true when the catalog ID differs from the empty marker, ignoring case; the
            // name reads the other way round.
            return !string.Equals(catalogId, UPConfigPresenter.Instance.EmptyStr, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Create device info for plugin module.
        /// </summary>
        /// <param name="slotId">UP slot value.</param>
        /// <param name="venderID">UP plug-in module vender ID.</param>
        /// <param name="physicalId">UP plug-in module physical ID.</param>
        /// <param name="revision">UP plug-in module revision.</param>
        /// <param name="helpTopic">Help topic.</param>
        /// <param name="catalogId">UP module catalog id</param>
        /// <returns>DeviceInfoTreeTagUP object.</returns>
        private DeviceInfoTreeTagUP CreateUPDeviceInfoTreeTagUP(int slotId, ushort venderID, ushort physicalId, ushort revision, string helpTopic, string catalogId)
        {
            return new DeviceInfoTreeTagUP(slotId, venderID, physicalId, revision, helpTopic, SuperTDBConstants.CAT_UPInstance) { Name = catalogId };
        }

        /// <summary>
        /// Get help topic URL.
        /// </summary>
        /// <param name="catalogId">Catalog ID.</param>
        /// <param name="defaultHelpTopic">Default help topic.</param>
        /// <returns>Help topic URL.</returns>
        private string GetUPNodeHelpTopic(string catalogId, string defaultHelpTopic)
        {
            // We need to get help topic from UP module device info and set as UP tree node helptopic
            // when we initialize UP module tree node after power cycle.
            return CCWHelpContext.HelpTopicProvider.Instance.GetTopicOrDefault(catalogId, defaultHelpTopic);
        }

        /// <summary>
        /// Get UP help topic URL by UP tree node tag.
        /// </summary>
        /// <param name="upNodeTag">UP tree node tag</param>
        /// <returns>UP tree node help topic URL</returns>
        private string GetUPNodeDefaultHelpTopic(DeviceInfoTreeTag upNodeTag)
        {
            if (null == upNodeTag)
            {
                return "Coll_RACD_acf.ctrlcfg_CCW.plug_in_module_parameters";
            }

            return upNodeTag.HelpTopic;
        }

        /// <summary>
        /// Get revision value.
        /// </summary>
        /// <param name="slotId">Current slot id.</param>
        /// <returns>Current revision value.</returns>
        private ushort GetUPRevisionBySlot(int slotId)
        {
            return UPConfigPresenter.Instance.GetValue<ushort>(UPConfigPresenter.Instance.PluginRevisionProp, slotId, 0);
        }

        /// <summary>
        /// Get physical ID value.
        /// </summary>
        /// <param name="slotId">Current slot id.</param>
        /// <returns>Current physical ID value.</returns>
        private ushort GetUPPhysicalIDBySlot(int slotId)
        {
            // A missing physical ID defaults to ushort.MaxValue while vendor and revision default
            // to 0.
            return UPConfigPresenter.Instance.GetValue<ushort>(UPConfigPresenter.Instance.PluginPhysicalIDProp, slotId, ushort.MaxValue);
        }

        /// <summary>
        /// Get vender ID.
        /// </summary>
        /// <param name="slotId">Current slot id.</param>
        /// <returns>Vender ID.</returns>
        private ushort GetUPVenderIDBySlot(int slotId)
        {
            return UPConfigPresenter.Instance.GetValue<ushort>(UPConfigPresenter.Instance.PluginVenderIDProp, slotId, 0);
        }

        /// <summary>
        /// Get catalog ID.
        /// </summary>
        /// <param name="slotId">Current slot id.</param>
        /// <returns>Current name of catalog.</returns>
        private string GetUPCatalogIDBySlot(int slotId)
        {
            return UPConfigPresenter.Instance.GetValue<string>(UPConfigPresenter.Instance.PluginCatalogIDProp, slotId, UPConfigPresenter.Instance.EmptyStr);
        }

        /// <summary>
        /// Get selection name.
        /// </summary>
        /// <param name="slotId">Current slot id.</param>
        /// <returns>Selection name.</returns>
        private string GetUPSelectionNameBySlot(int slotId)
        {
            string selectionName = "Slot" + slotId;
            return selectionName;
        }

        /// <summary>
        /// Update UP module sub nodes.
        /// </summary>
        /// <param name="moduleRootNode">Module root node.</param>
        /// <param name="slotId">Slot value for current module.</param>
        /// <param name="venderID">Venders ID of the module on specified slot.</param>
        /// <param name="physicalId">Physical ID of the module on specified slot.</param>
        /// <param name="revision">Revision of the module on specified slot.</param>
        public void AddUPModuleSubnodes(TreeNode moduleRootNode, int slotId, ushort venderID, ushort physicalId, ushort revision)
        {
            moduleRootNode.Nodes.Clear();

            if (SuperTDB.Instance.IsSupportedUPM(venderID, physicalId, revision))
            {
                this.AddUPSubTreeNodeForTdb(moduleRootNode, slotId, venderID, physicalId, revision);
            }
            else
            {
                this.AddUPSubTreeNodeForMsp(moduleRootNode, slotId, venderID, physicalId, revision);
            }
        }

        /// <summary>
        /// Add UP sub tree node for TDB UPM module.
        /// </summary>
        /// <param name="moduelRootNode">Module root node.</param>
        /// <param name="slot">Slot value of current module.</param>
        /// <param name="venderID">Vender ID.</param>
        /// <param name="physicalId">Physical ID.</param>
        /// <param name="revision">Revision</param>
        private void AddUPSubTreeNodeForTdb(TreeNode moduelRootNode, int slot, ushort venderID, ushort physicalId, ushort revision)
        {
            // A missing or non-UP tag on the module node stops the TDB build, leaving the node
            // with no children.
            if (!this.ResetUpRootTreeNode(moduelRootNode, slot, venderID, physicalId, revision))
            {
                return;
            }
             
            UPModulePageType uPModulePageType = this.GetUPModulePageType(physicalId);

            this.AddConfigurationSubTreeNodeForPluginModule(uPModulePageType, moduelRootNode, physicalId);
            this.AddSpecialSubTreeNode(uPModulePageType, moduelRootNode, slot);
        }

        /// <summary>
        /// Get UP Page Type
        /// </summary>
        /// <param name="physicalId">Physical Id of the UP</param>
        /// <returns>UPModulePageType value</returns>
        private UPModulePageType GetUPModulePageType(ushort physicalId)
        {
            // The dictionary names only the modules with a page of their own; any other plug-in
            // module (an ID not in it) has the plug-in module page.
            UPModulePageType uPModulePageType;
            if (!UPTDBPageCreatorMetadata.UPTDBSubTreeNodeDefineDict.TryGetValue((UPModulePhysicalIds)physicalId, out uPModulePageType))
            {
                uPModulePageType = UPModulePageType.PluginModule;
            }
            if (this.IsHscWithoutConfigurationSubTreeNode(physicalId))
            {
                // An HSC module gets no configuration or counter sub node when the HSC
                // configuration page is unsupported.
                uPModulePageType = UPModulePageType.NONE;
            }

            return uPModulePageType;
        }

        /// <summary>
        /// Reset up root tree ndoe.
        /// </summary>
        /// <param name="moduelRootNode">Module root node.</param>
        /// <param name="slot">Slot value of current module.</param>
        /// <param name="venderID">Vender ID.</param>
        /// <param name="physicalId">Physical ID.</param>
        /// <param name="revision">Revision</param>
        /// <returns>true if succeed; otherwise false.</returns>
        private bool ResetUpRootTreeNode(TreeNode moduelRootNode, int slot, ushort venderID, ushort physicalId, ushort revision)
        {
            if (moduelRootNode == null)
            {
                return false;
            }

            DeviceInfoTreeTagUP rootUPNodeTreeNodeTag = moduelRootNode.Tag as DeviceInfoTreeTagUP;
            if (rootUPNodeTreeNodeTag == null)
            {
                return false;
            }

            string catalogId = this.GetUPCatalogIDBySlot(slot);

            rootUPNodeTreeNodeTag.VenderID = venderID;
            rootUPNodeTreeNodeTag.HelpTopic = CCWHelpContext.HelpTopicProvider.Instance.GetTopicOrDefault(catalogId, "Coll_RACD_acf.ctrlcfg_CCW.plug_in_module_parameters");
            rootUPNodeTreeNodeTag.PhysicalID = physicalId;
            rootUPNodeTreeNodeTag.Revision = revision;
                        
            // The root tag becomes a General-category root tag only for modules the controller
            // supports and accepts; otherwise the updated instance tag is kept.
            if (DeviceInfo.Instance.Controller.SupportUPM(rootUPNodeTreeNodeTag.VenderID, rootUPNodeTreeNodeTag.PhysicalID, rootUPNodeTreeNodeTag.Revision)
                && DeviceInfo.Instance.Controller.IsValidForCurrentController(rootUPNodeTreeNodeTag.VenderID, rootUPNodeTreeNodeTag.PhysicalID, rootUPNodeTreeNodeTag.Revision))
            {
                DeviceInfoTreeTagUP changedrootTreeNodeTag = this.GetUPDeviceInfoTreeTag(rootUPNodeTreeNodeTag, SuperTDBConstants.CAT_UPGeneral, true);

                this.ResetUPRootNodeTag(moduelRootNode, changedrootTreeNodeTag);
            }

            return true;
        }

        /// <summary>
        /// Add UP configuration sub node for TDB UPM module.
        /// </summary>
        /// <param name="tdbUPPageType">TDB UP page type.</param>
        /// <param name="moduelRootNode">Module root node.</param>
        /// <param name="physicalId">Physical ID.</param>
        private void AddConfigurationSubTreeNodeForPluginModule(UPModulePageType tdbUPPageType, TreeNode moduelRootNode, ushort physicalId)
        {
            if (moduelRootNode == null)
            {
                return;
            }

            DeviceInfoTreeTagUP rootUPNodeTreeNodeTag = moduelRootNode.Tag as DeviceInfoTreeTagUP;
            if (rootUPNodeTreeNodeTag == null)
            {
                return;
            }

            if (tdbUPPageType == UPModulePageType.PluginModule)
            {
                TreeNode upConfigurationNode = this.GetUPConfigurationTreeNode(moduelRootNode, rootUPNodeTreeNodeTag);

                moduelRootNode.Nodes.Add(upConfigurationNode);
            }
        }

        /// <summary>
        /// Add special sub tree node for TDB UPM module.
        /// </summary>
        /// <param name="tdbUpPageType">TDB UP page type.</param>
        /// <param name="moduelRootNode">Module root node.</param>
        /// <param name="slot">Slot value of current module.</param>
        private void AddSpecialSubTreeNode(UPModulePageType tdbUpPageType, TreeNode moduelRootNode, int slot)
        {
            this.AddHscCounterSubTreeNode(tdbUpPageType, moduelRootNode, slot);
        }

        /// <summary>
        /// Add HSC configuration sub tree node for TDB UPM module.
        /// </summary>
        /// <param name="tdbUPPageType">TDB UP page type.</param>
        /// <param name="moduelRootNode">Module root node.</param>
        /// <param name="slot">Slot value of current module.</param>
        private void AddHscCounterSubTreeNode(UPModulePageType tdbUPPageType, TreeNode moduelRootNode, int slot)
        {
            if ((tdbUPPageType == UPModulePageType.PluginModule)
                && SuperTDB.Instance.IsHscInstructionModeSupported
                && this.HasCountersPage(slot))
            {
                // Registration happens before loading, because the counters load under the node
                // that the HSC presenter holds.
                HscInstructionsCounterPresenter.Instance.InitializeHscNode(moduelRootNode);
                HscInstructionsCounterPresenter.Instance.LoadConfiguredHscCounters(moduelRootNode, slot);
            }
        }

        /// <summary>
        /// Verify the node is HSC without configuration subtreenode.
        /// </summary>
        /// <param name="physicalId">Physical Id.</param>
        /// <returns>true if the node is HSC without configuration subtreenode; otherwise false.</returns>
        private bool IsHscWithoutConfigurationSubTreeNode(ushort physicalId)
        {
            return PPICDConstants.IsUPHSC(physicalId) && !SuperTDB.Instance.IsHSCConfigPageSupported;
        }

        /// <summary>
        /// To add HSC node on UP module device tree.
        /// </summary>
        /// <param name="slot">HSC UP module slot value.</param>
        /// <returns>true if configuration &  counts exists.</returns>
        private bool HasCountersPage(int slot)
        {
            MotionHSCApplicationCIP motionIOMode = devInfo.FindObject<MotionHSCApplicationCIP>(SuperTDBConstants.GUID_MotionHSCApplicationCIP);
            if (null != motionIOMode)
            {
                // Configured HSC entries use 1-based slot IDs while tree slots are 0-based; for
                // example, tree slot 0 matches SlotID 1.
                MotionHSCInfo motionHscInfo = motionIOMode.ConfiguredMotionHSC.FirstOrDefault(x => x.SlotID == slot + 1);
                if (null != motionHscInfo)
                {
                    return (motionHscInfo.MotionHSCApplicationMode == eMotionHscMode.InstructionsMode) 
                        && SuperTDB.Instance.IsHscInstructionModeSupported;
                }
            }
            else
            {
                return (HscInstructionsCounterPresenter.Instance.GetConfiguredHscInstructionsCip(slot).HSCApplicationMode == eMotionHscMode.InstructionsMode)
                    && SuperTDB.Instance.IsHscInstructionModeSupported;
            }

            return false;
        }

        /// <summary>
        /// Reset UP root node.
        /// </summary>
        /// <param name="rootNode">Root node.</param>
        /// <param name="changedrootTreeNodeTag">New tag of the root node.</param>
        private void ResetUPRootNodeTag(TreeNode rootNode, DeviceInfoTreeTagUP changedrootTreeNodeTag)
        {
            rootNode.Tag = changedrootTreeNodeTag;
        }

        /// <summary>
        /// Get UP configurationtree node.
        /// </summary>
        /// <param name="rootNode">Root tree node.</param>
        /// <param name="tag">Tree node tag.</param>
        /// <returns>Configuration tree node.</returns>
        private TreeNode GetUPConfigurationTreeNode(TreeNode rootNode, DeviceInfoTreeTagUP tag)
        {
            TreeNode upConfigurationNode = new TreeNode()
            {
                Name = string.Format(PluginModuleTreeNodeNameFormat, rootNode.Name, SuperTDBConstants.CAT_UPInstance),
                Tag = this.GetUPDeviceInfoTreeTag(tag, SuperTDBConstants.CAT_UPInstance, false),
                Text = this.GetPluginModuleConfigurationTreeNodeText(tag),
            };

            return upConfigurationNode;
        }

        /// <summary>
        /// Get PluginModuleConfigurationTreeNodeText
        /// </summary>
        /// <param name="tag">Tag of DeviceInfoTreeTagUP</param>
        /// <returns>TreeNodeText</returns>
        private string GetPluginModuleConfigurationTreeNodeText(DeviceInfoTreeTagUP tag)
        {
            if (null == tag)
            {
                return String.Empty;
            }

            if (PPICDConstants.IsUpSdCard(tag.VenderID, tag.PhysicalID))
            {
                return PresentationAndUIRes.DeviceInfoTreeSDCardCaption;
            }

            return PresentationAndUIRes.UpConfiguration;
        }

        /// <summary>
        /// Get UP device info tree tag.
        /// </summary>
        /// <param name="tag">Orginal device info tree tag.</param>
        /// <param name="guid">GUID value of node.</param>
        /// <param name="isRootNode">Flag value for root node.</param>
        /// <returns>Device info tree tag.</returns>
        private DeviceInfoTreeTagUP GetUPDeviceInfoTreeTag(DeviceInfoTreeTagUP tag, Guid guid, bool isRootNode)
        {
            // A fresh tag is built from the source tag's values; the module root flag is set only
            // for the root node.
            DeviceInfoTreeTagUP newTag = new DeviceInfoTreeTagUP(tag.Slot, tag.VenderID, tag.PhysicalID, tag.Revision, tag.HelpTopic, guid) { IsModuleRootTag = isRootNode };
            return newTag;
        }

        /// <summary>
        /// add UP tree node for MSP unsupported module.
        /// </summary>
        /// <param name="moduleRootNode">Module root node.</param>
        /// <param name="slotId">Slot value for current module.</param>
        /// <param name="venderID">Venders ID of the module on specified slot.</param>
        /// <param name="physicalId">Physical ID of the module on specified slot.</param>
        /// <param name="revision">Revision of the module on specified slot.</param>
        private void AddUPSubTreeNodeForMsp(TreeNode moduleRootNode, int slotId, ushort venderID, ushort physicalId, ushort revision)
        {
            string catalogId = this.GetUPCatalogIDBySlot(slotId);

            DeviceInfoTreeTagUP rootUPNodeTreeNodeTag = moduleRootNode.Tag as DeviceInfoTreeTagUP;
            if (rootUPNodeTreeNodeTag == null)
            {
                return;
            }

            rootUPNodeTreeNodeTag.VenderID = venderID;
            rootUPNodeTreeNodeTag.HelpTopic = CCWHelpContext.HelpTopicProvider.Instance.GetTopicOrDefault(catalogId, "Coll_RACD_acf.ctrlcfg_CCW.plug_in_module_parameters");
            rootUPNodeTreeNodeTag.PhysicalID = physicalId;
            rootUPNodeTreeNodeTag.Revision = revision;
            // The MSP path always replaces the root tag with a General root tag and adds a
            // configuration node, with no controller compatibility check.
            DeviceInfoTreeTagUP changedrootTreeNodeTag = this.GetUPDeviceInfoTreeTag(rootUPNodeTreeNodeTag, SuperTDBConstants.CAT_UPGeneral, true);

            this.ResetUPRootNodeTag(moduleRootNode, changedrootTreeNodeTag);

            // The configuration node is built from the earlier instance tag, not from the General
            // root tag that just replaced it.
            moduleRootNode.Nodes.Add(this.GetUPConfigurationTreeNode(moduleRootNode, rootUPNodeTreeNodeTag));
        }

        /// <summary>
        /// Get module tree node selection name.
        /// </summary>
        /// <param name="slotId">Slot Id of the module.</param>
        /// <param name="pageId">Page Id of the module.</param>
        /// <returns>Module tree node selection name.</returns>
        public string GetUPTreeNodeSelectionName(int slotId, Guid pageId)
        {
            StringBuilder selectionName = new StringBuilder();
            selectionName.Append("Slot");
            selectionName.Append(slotId.ToString(CultureInfo.InvariantCulture));
            selectionName.Append(".");
            selectionName.Append(pageId.ToString());

            return selectionName.ToString();
        }

        /// <summary>
        /// Adds the expansion I/O module nodes of all slots to the expansion I/O root node.
        /// </summary>
        /// <param name="expansionIORootNode">Expansion IO root node.</param>
        private void AddExpansionIONodes(TreeNode expansionIORootNode)
        {
            int numSlots = ExpansionIOPresenter.Instance.GetValue<int>(ExpansionIOPresenter.Instance.NumSlotsProp, 0);
            for (int slot = 0; slot < numSlots; slot++)
            {
                this.AddExpansionIONodeBySlot(expansionIORootNode, slot);
            }
        }

        /// <summary>
        /// Add expansion IO nodes by slot.
        /// </summary>
        /// <param name="expansionIORootNode">Expansion IO root node.</param>
        /// <param name="slot">Slot value.</param>
        private void AddExpansionIONodeBySlot(TreeNode expansionIORootNode, int slot)
        {
            string selectionName = this.GetExpansionSelectName(slot);
            string catalogID = this.GetCatalogIDBySlot(slot);

            DeviceInfoTreeTag expnNodeTag = (expansionIORootNode.Tag as DeviceInfoTreeTag);
            TreeNode moduleRootNode = this.AddModuleRootNode(expansionIORootNode, slot, selectionName, catalogID, expnNodeTag);

            if (this.IsNotExpansionEmtpyNode(catalogID))
            {
                this.UpdateExpansionSubNodesOnSlot(slot, moduleRootNode);
            }
        }

        /// <summary>
        /// Check if catalog ID is not empty.
        /// </summary>
        /// <param name="catalogID">Catalog ID</param>
        /// <returns>True if the ID is not empty; otherwise, false.</returns>
        private bool IsNotExpansionEmtpyNode(string catalogID)
        {
            // Unlike the UP check, this comparison is ordinal and case-sensitive.
            return catalogID != ExpansionIOPresenter.Instance.EmptyStr;
        }

        /// <summary>
        /// Update sub nodes of the expansion module on specified slot.
        /// </summary>
        /// <param name="slot">I/O Expansion slot number.</param>
        /// <param name="moduleRootNode">Module root node.</param>
        public void UpdateExpansionSubNodesOnSlot(int slot, TreeNode moduleRootNode)
        {
            moduleRootNode.Nodes.Clear();

            SortedList<int, ModulePageInfo> modulePageInfos = ExpansionIOPresenter.Instance.GetPageList(slot);
            if (modulePageInfos.Count > 0)
            {
                bool hasGeneralPage = this.HasGeneralPage(modulePageInfos);
                this.UpdateExpansionModuleRootNode(slot, moduleRootNode, modulePageInfos, hasGeneralPage);
                this.AddExpansionModuleSubNodes(slot, moduleRootNode, modulePageInfos);
            }
            else
            {
                this.UpdateExpansionModuleRootNodeToEmpty(slot, moduleRootNode);
            }
        }

        /// <summary>
        /// Reset module root node to expansion empty node.
        /// </summary>
        /// <param name="slot">Expansion module slot.</param>
        /// <param name="moduleRootNode">Module root node.</param>
        private void UpdateExpansionModuleRootNodeToEmpty(int slot, TreeNode moduleRootNode)
        {
            // The module root node hangs under the expansion I/O node it is built on, which during
            // a refresh is not cached yet.
            DeviceInfoTreeTag expnNodeTag = (moduleRootNode.Parent.Tag as DeviceInfoTreeTag);
            if ((moduleRootNode.Tag is DeviceInfoTreeTagNEOPage)
                && (expnNodeTag != null))
            {
                DeviceInfoTreeTagNEO modulePageInfo = new DeviceInfoTreeTagNEO(slot, expnNodeTag.HelpTopic, SuperTDBConstants.CAT_ExpansionIOInstance);
                moduleRootNode.Tag = modulePageInfo;
            }
        }

        /// <summary>
        /// Add subnodes for the expansion module.
        /// </summary>
        /// <param name="slot">Expansion module slot.</param>
        /// <param name="moduleRootNode">Module root node.</param>
        /// <param name="modulePageInfos">List of module pages.</param>
        private void AddExpansionModuleSubNodes(int slot, TreeNode moduleRootNode, SortedList<int, ModulePageInfo> modulePageInfos)
        {
            DeviceInfoTreeTagNEOPage moduleRootNodeTag = moduleRootNode.Tag as DeviceInfoTreeTagNEOPage;
            foreach (KeyValuePair<int, ModulePageInfo> modulePageInfo in modulePageInfos)
            {
                this.AddExpansionSubNodeBySlot(slot, moduleRootNode, modulePageInfo, moduleRootNodeTag);
            }
        }

        /// <summary>
        /// Add expansion sub node by slot.
        /// </summary>
        /// <param name="slot">Expansion module slot.</param>
        /// <param name="moduleRootNode">Module root node.</param>
        /// <param name="modulePageInfo">List of module pages.</param>
        /// <param name="moduleRootNodeTag">Tag of root node.</param>
        private void AddExpansionSubNodeBySlot(int slot, TreeNode moduleRootNode, KeyValuePair<int, ModulePageInfo> modulePageInfo, DeviceInfoTreeTagNEOPage moduleRootNodeTag)
        {
            ModulePageInfo pageInfo = modulePageInfo.Value;
            // The page whose ID matches the root node's tag becomes the root node itself and is
            // not repeated as a child.
            if (moduleRootNodeTag.PageID != pageInfo.PageID)
            {
                DeviceInfoTreeTagNEOPage subNodePageTag = this.CreateSubNodePageTag(slot, pageInfo);
                TreeNode node = this.CreateExpansionSubnode(moduleRootNode, pageInfo, subNodePageTag);
                moduleRootNode.Nodes.Add(node);
            }
        }

        /// <summary>
        /// Create expansion sub node.
        /// </summary>
        /// <param name="moduleRootNode">Root node.</param>
        /// <param name="pageInfo">Module page info.</param>
        /// <param name="subNodePageTag">Node tag</param>
        /// <returns>Tree node.</returns>
        private TreeNode CreateExpansionSubnode(TreeNode moduleRootNode, ModulePageInfo pageInfo, DeviceInfoTreeTagNEOPage subNodePageTag)
        {
            TreeNode node = new TreeNode()
            {
                Name = moduleRootNode.Name + "." + pageInfo.PageID.ToString(),
                Text = pageInfo.DisplayName,
                Tag = subNodePageTag,
            };

            return node;
        }

        /// <summary>
        /// Create sub node for expansion tag.
        /// </summary>
        /// <param name="slot">Expansion module slot.</param>
        /// <param name="pageInfo">Module page info.</param>
        /// <returns>DeviceInfoTreeTagNEOPage object.</returns>
        private DeviceInfoTreeTagNEOPage CreateSubNodePageTag(int slot, ModulePageInfo pageInfo)
        {
            DeviceInfoTreeTagNEOPage newTag = new DeviceInfoTreeTagNEOPage(slot, pageInfo.HelpTopic, SuperTDBConstants.CAT_ExpansionIOInstance, pageInfo.PageID, pageInfo.IsDefaultPage);
            return newTag;
        }

        /// <summary>
        /// Update expansion module root node.
        /// </summary>
        /// <param name="slot">Expansion module slot.</param>
        /// <param name="moduleRootNode">Module root node.</param>
        /// <param name="modulePageInfos">List of module pages.</param>
        /// <param name="hasGeneralPage">Flag to check if contains general page.</param>
        private void UpdateExpansionModuleRootNode(int slot, TreeNode moduleRootNode, SortedList<int, ModulePageInfo> modulePageInfos, bool hasGeneralPage)
        {
            foreach (KeyValuePair<int, ModulePageInfo> modulePageInfo in modulePageInfos)
            {
                ModulePageInfo pageInfo = modulePageInfo.Value;
                // The general page, when present, represents the module on the root node;
                // otherwise default pages do, and the last matching page in key order wins.
                if (hasGeneralPage && (CommDefs.GeneralPageID == pageInfo.PageID))
                {
                    this.UpdateModuleRootNodeTag(slot, moduleRootNode, pageInfo);
                }
                else if (!hasGeneralPage && pageInfo.IsDefaultPage)
                {
                    this.UpdateModuleRootNodeTag(slot, moduleRootNode, pageInfo);
                }
            }
        }

        /// <summary>
        /// Update module root node tag.
        /// </summary>
        /// <param name="slot">Expansion module slot.</param>
        /// <param name="moduleRootNode">Module root node.</param>
        /// <param name="pageInfo">Module page info.</param>
        private void UpdateModuleRootNodeTag(int slot, TreeNode moduleRootNode, ModulePageInfo pageInfo)
        {
            DeviceInfoTreeTagNEOPage changedTag = new DeviceInfoTreeTagNEOPage(slot, pageInfo.HelpTopic, SuperTDBConstants.CAT_ExpansionIOInstance, pageInfo.PageID, pageInfo.IsDefaultPage);
            changedTag.IsModuleRootNode = true;
            moduleRootNode.Tag = changedTag;
        }

        /// <summary>
        /// Check if the pages contain general page.
        /// </summary>
        /// <param name="pageInfos">List of module pages.</param>
        /// <returns>True if contains general page; otherwise, false.</returns>
        private bool HasGeneralPage(SortedList<int, ModulePageInfo> pageInfos)
        {
            if (pageInfos == null)
            {
                return false;
            }

            foreach (KeyValuePair<int, ModulePageInfo> modulePageInfo in pageInfos)
            {
                ModulePageInfo pageInfo = modulePageInfo.Value;
                if (CommDefs.GeneralPageID == pageInfo.PageID)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Add module root node.
        /// </summary>
        /// <param name="expansionIORootNode">Expansion I/O root node.</param>
        /// <param name="slot">Module slot.</param>
        /// <param name="selectionName">Selection name.</param>
        /// <param name="catalogID">Catalog Id.</param>
        /// <param name="expnNodeTag">Expansion node tag.</param>
        /// <returns>Module root node.</returns>
        private TreeNode AddModuleRootNode(TreeNode expansionIORootNode, int slot, string selectionName, string catalogID, DeviceInfoTreeTag expnNodeTag)
        {
            TreeNode node = expansionIORootNode.AddChild(
                selectionName,
                catalogID,
                new DeviceInfoTreeTagNEO(slot, (expnNodeTag == null) ? string.Empty : expnNodeTag.HelpTopic, SuperTDBConstants.CAT_ExpansionIOInstance));

            return node;
        }

        /// <summary>
        /// Get the neo module catalog ID by slot.
        /// </summary>
        /// <param name="slot"> I/O expansion module slot.</param>
        /// <returns>Expansion module catalog ID.</returns>
        private string GetCatalogIDBySlot(int slot)
        {
            return ExpansionIOPresenter.Instance.GetValue<string>(ExpansionIOPresenter.Instance.ExpansionIOCatalogIDProp, slot, ExpansionIOPresenter.Instance.EmptyStr);
        }

        /// <summary>
        /// Get the module selection name.
        /// </summary>
        /// <param name="slot">I/O expansion module slot id.</param>
        /// <returns>Module selection name.</returns>
        private string GetExpansionSelectName(int slot)
        {
            return "ExpansionIO" + slot;
        }

        /// <summary>
        /// Get UP module node at specified slot
        /// </summary>
        /// <param name="slot">Hardware slot index</param>
        /// <returns>The module's node</returns>
        public TreeNode GetUPModuleNode(int slot)
        {
            TreeNode upModuleNode = null;
            if (null != this.UpmNode)
            {
                // Slot numbers map directly to child positions, which holds only because
                // AddUPModuleNodes adds one child per slot in order.
                if ((0 <= slot) && (slot < UpmNode.Nodes.Count))
                {
                    upModuleNode = UpmNode.Nodes[slot];
                }
            }

            return upModuleNode;
        }

        /// <summary>
        /// Get expansion I/O module node at specified index
        /// </summary>
        /// <param name="index">Hardware index</param>
        /// <returns>The module's node</returns>
        public TreeNode GetExpanionIOModuleNode(int index)
        {
            TreeNode upModuleNode = null;
            if (null != this.ExpansionIONode)
            {
                if ((0 <= index) && (index < ExpansionIONode.Nodes.Count))
                {
                    upModuleNode = ExpansionIONode.Nodes[index];
                }
            }

            return upModuleNode;
        }

        #endregion
    }
}
