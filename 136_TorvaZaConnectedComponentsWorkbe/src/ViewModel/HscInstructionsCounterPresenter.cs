namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.ViewModel
{
    using System;
    using System.Linq;
    using System.Windows.Forms;
    using expRes = SELDALOR.Micro800.Globalization.PresentationAndUIRes;
    using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
    using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
    using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
    using Utilities = TorvaZa.ConnectedComponentsWorkbench.Utilities.WinForms.Controls;

    /// <summary>
    /// Has method to cater the configuration page / handle the user Interactions
    /// </summary>
    public class HscInstructionsCounterPresenter : ConfigPresenter
    {
        /// <summary>
        /// Describes the current HscInstruction node
        /// </summary>
        private TreeNode currentHscNode;

        /// <summary>
        /// Refers the Counter one number
        /// </summary>
        private const int CounterOne = 1;

        /// <summary>
        /// Refers the Counter zero number
        /// </summary>
        private const int Counterzero = 0;

        #region "Local Constants"

        /// <summary>
        /// Help topic for Counter0
        /// </summary>
        private const string HscCounterZeroPageHelpTopic = "Coll_RACD_acf.ctrlcfg_CCW.2080_MOT_HSC_parameters_CounterZero";

        /// <summary>
        /// Help topic for Counter1
        /// </summary>
        private const string HscCounterOnePageHelpTopic = "Coll_RACD_acf.ctrlcfg_CCW.2080_MOT_HSC_parameters_CounterOne";

        #endregion

        /// <summary>
        /// Returns the event id information from the CCWOneClickTDB
        /// </summary>
        private HSCInstructionsCIP HSCInstructionCip
        {
            // The lookup runs on every access, so the property can return null, or a different
            // object, between two reads.
            get { return DeviceInfo.Instance.FindObject<HSCInstructionsCIP>(SuperTDBConstants.GUID_HSCInstructionCIP); }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="HscInstructionsCounterPresenter"/> class.
        /// </summary>
        private HscInstructionsCounterPresenter()
        {
        }

        /// <summary>
        /// Gets the Counter node path
        /// </summary>
        /// <param name="slot">The axis id.</param>
        /// <param name="counterId">The counter id.</param>
        /// <returns>Returns the counter control path.</returns>
        public string GetCounterNodePath(int slot, int counterId)
        {
            // The result has the form "Plug-In
            // Modules\2080-MOT-HSC\Slot{slot}-Counter{counterId}", e.g. slot 2 and counter 1 give
            // "Plug-In Modules\2080-MOT-HSC\Slot2-Counter1". This path is the node key used for
            // lookup and removal.
            return string.Format("{0}\\{1}\\{2}", "Plug-In Modules", "2080-MOT-HSC", "Slot" + slot + "-" + "Counter" + counterId);
        }

        /// <summary>
        /// Gets the instance of HscInstructionPresenter
        /// </summary>
        public static HscInstructionsCounterPresenter Instance { get; private set; }

        /// <summary>
        /// Initializes the <see cref="HscInstructionsCounterPresenter" /> class.
        /// </summary>
        static HscInstructionsCounterPresenter()
        {
            // The single shared instance is created in the static constructor, because the
            // instance constructor is private.
            Instance = new HscInstructionsCounterPresenter();
        }

        /// <summary>
        /// Initializes the hsc node.
        /// </summary>
        /// <param name="node">Currently selected node</param>
        public void InitializeHscNode(TreeNode node)
        {
            this.currentHscNode = node;
        }

        /// <summary>
        /// Loads configured Hsc counters
        /// </summary>
        /// <param name="node">Selected node</param>
        /// <param name="slot">Slot number</param>
        public void LoadConfiguredHscCounters(TreeNode node, int slot)
        {
            HSCInstructionInfo hscInstructionCip = this.GetConfiguredHscInstructionsCip(slot);

            // DataRefreshing is raised before the null check, so when no info exists for the slot,
            // DataRefreshed is never raised to match it.
            this.OnDataRefreshing(EventArgs.Empty);

            if (hscInstructionCip == null)
            {
                return;
            }

            // Counter nodes exist only in SingleRingCounter mode. Every other application mode
            // removes them.
            if (hscInstructionCip.HSCApplicationMode == eMotionHscMode.SingleRingCounter)
            {
                this.CreateCounterNode(node, slot);
            }
            else
            {
                this.RemoveCounterNode(node, slot);
            }

            this.OnDataRefreshed(EventArgs.Empty);
        }

        /// <summary>
        /// Gets the configured hsc instruction cip rails.
        /// </summary>
        /// <param name="slot">The axis number.</param>
        /// <returns>Returns the hsc instruction cip rails</returns>
        public HSCInstructionInfo GetConfiguredHscInstructionsCip(int slot)
        {
            // The configuration stores 1-based slot IDs, so slot 0 matches SlotID 1.
            ushort axisId = Convert.ToUInt16(slot + 1);

            if (this.HSCInstructionCip != null)
            {
                return this.HSCInstructionCip.HscInstructionInfos.FirstOrDefault(x => x.SlotID == axisId);
            }

            return null;
        }

        /// <summary>
        /// Gets the configured device detail.
        /// </summary>
        /// <param name="slot">Slot number</param>
        public void UpdateHscInstructionsInfo(int slot)
        {
            if (this.currentHscNode == null)
            {
                return;
            }

            // The parent node is searched for a sibling tagged with the given slot, which
            // re-targets currentHscNode. If there is no match, the current node is left unchanged.
            var existingNodeCollection = this.currentHscNode.Parent;

            if (existingNodeCollection == null)
            {
                return;
            }

            foreach (TreeNode node in existingNodeCollection.Nodes)
            {
                var tag = node.Tag as DeviceInfoTreeTagUP;

                if (tag == null || tag.Slot != slot)
                {
                    continue;
                }

                currentHscNode = node;
                return;
            }
        }

        /// <summary>
        /// Creates the counters.
        /// </summary>
        /// <param name="slot">The slot.</param>
        public void CreateCounters(int slot)
        {
            // Nodes are added only while the current node is visible. DataRefreshed is raised
            // either way.
            if ((this.currentHscNode != null) && this.currentHscNode.IsVisible)
            {
                this.CreateCounterNode(this.currentHscNode, slot);
            }

            this.OnDataRefreshed(EventArgs.Empty);
        }

        /// <summary>
        /// Removes the counters.
        /// </summary>
        /// <param name="slot">The slot.</param>
        public void RemoveCounters(int slot)
        {
            this.RemoveCounterNode(this.currentHscNode, slot);
            this.OnDataRefreshed(EventArgs.Empty);
        }

        /// <summary>
        /// Creates the counter nodes.
        /// </summary>
        /// <param name="counterNode">The counter node.</param>
        /// <param name="slot">The axis id.</param>
        private void CreateCounterNode(TreeNode counterNode, int slot)
        {
            if (counterNode == null)
            {
                return;
            }

            // Counter 0 is added before counter 1, so the children appear in that order.
            this.AddCounterNode(counterNode, slot, Counterzero, expRes.CounterZeroNodeText, HscCounterZeroPageHelpTopic);
            this.AddCounterNode(counterNode, slot, CounterOne, expRes.CounterOneNodeText, HscCounterOnePageHelpTopic);
        }

        /// <summary>
        /// Adds the counter node.
        /// </summary>
        /// <param name="treeNode">The tree node.</param>
        /// <param name="slot">The slot.</param>
        /// <param name="counterId">The counter id.</param>
        /// <param name="text">The counter text.</param>
        /// <param name="helptopic">The help topic.</param>
        private void AddCounterNode(TreeNode treeNode, int slot, int counterId, string text, string helptopic)
        {
            if (treeNode == null)
            {
                return;
            }

            string strName = this.GetCounterNodePath(slot, counterId);
            var exitingNode = this.GetCounterNode(treeNode, strName);
            // The node is added only when its path is not already present, so repeated calls do
            // not create duplicates.
            if (exitingNode == null)
            {
                // This dereferences HSCInstructionCip without a null check, unlike
                // GetConfiguredHscInstructionsCip.
                DeviceInfoTreeTagCounters treeNodeTag = new DeviceInfoTreeTagCounters(this.HSCInstructionCip.CIPInstance(), helptopic, SuperTDBConstants.CAT_HscInstructionCounters)
                {
                    CounterName = text,
                    SlotId = slot,
                    Name = strName
                };
                Utilities.AddChild(treeNode, treeNodeTag.Name, treeNodeTag.CounterName, treeNodeTag);
            }
        }

        /// <summary>
        /// Gets the counter node.
        /// </summary>
        /// <param name="treeNode">The tree node.</param>
        /// <param name="name">The name.</param>
        /// <returns>Returns the counter node.</returns>
        private TreeNode GetCounterNode(TreeNode treeNode, string name)
        {
            if (treeNode == null)
            {
                return null;
            }

            // The match is by node name, ignoring case, and the name is the path built by
            // GetCounterNodePath.
            return Utilities.FindNode(treeNode, x => x.Name.Equals(name, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Removes the counter node.
        /// </summary>
        /// <param name="countNode">The count node.</param>
        /// <param name="slot">The slot.</param>
        private void RemoveCounterNode(TreeNode countNode, int slot)
        {
            if (countNode == null)
            {
                return;
            }

            this.RemoveCounterNode(countNode, slot, Counterzero);
            this.RemoveCounterNode(countNode, slot, CounterOne);
        }

        /// <summary>
        /// Removes the counter node.
        /// </summary>
        /// <param name="treeNode">The tree node.</param>
        /// <param name="slot">The slot.</param>
        /// <param name="counterId">The counter id.</param>
        private void RemoveCounterNode(TreeNode treeNode, int slot, int counterId)
        {
            if (treeNode == null)
            {
                return;
            }

            string strName = this.GetCounterNodePath(slot, counterId);
            var exitingNode = this.GetCounterNode(treeNode, strName);
            if (exitingNode == null)
            {
                return;
            }

            // The node is removed only from the given node's direct Nodes collection.
            treeNode.Nodes.Remove(exitingNode);
        }
    }
}
