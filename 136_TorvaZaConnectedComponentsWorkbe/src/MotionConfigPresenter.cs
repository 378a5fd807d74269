using System;
using System.Windows.Forms;
using SELDALOR.Micro800Controller;
using SELDALOR.Micro800.Motion;
using static SELDALOR.Micro800.Motion.CIPMotion;
using SELDALOR.UI.Framework;
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
using TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.Motion;
using TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.ViewModel;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
using TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.ViewModel.Motion;


namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface
{
    /// <summary>
    /// The singleton presenter for motion driver configuration.
    /// </summary>
    public sealed class MotionConfigPresenter : ConfigPresenter
    {
        #region Members
        /// <summary>
        /// Tree node the axes hang under; null until InitializeMotionNode runs, and set back to
        /// null when the last feedback axis removal hides motion.
        /// </summary>
        private TreeNode motionNode;
        #endregion

        #region Constructor

        /// <summary>
        /// Private, so the static constructor's Instance is the only object; the two handlers are
        /// created by field initializers before this body runs.
        /// </summary>
        private MotionConfigPresenter()
        {
            AxisLogicalIdProp = new PropDescriptor<ushort>(this);
            // Name changes from either axis kind are reported through the same Axis ID property.
            ptoAxisHandler.AxisNameChanged += OnAxisIdPropertyChanged;
            fbAxisHandler.AxisNameChanged += OnAxisIdPropertyChanged;
        }
        
        static MotionConfigPresenter()
        {
            // Runs once per AppDomain, on first use of the type.
            Instance = new MotionConfigPresenter();
        }

        #endregion

        #region Members
        PTOAxisHandler ptoAxisHandler = new PTOAxisHandler();
        FBAxisHandler fbAxisHandler = new FBAxisHandler();
        #endregion

        #region Property

        public static MotionConfigPresenter Instance
        {
            get;
            private set;
        }

        public int NumAxisSupported
        {
            get { return ptoAxisHandler.NumAxisSupported; }
        }

        /// <summary>
        /// Number of configured PTO axes.
        /// </summary>
        public int NumAxisConfigured
        {
            get { return ptoAxisHandler.NumAxisConfigured; }
        }
        /// <summary>
        /// Number of configured axes 
        /// </summary>
        public int NumOfConfiguredAxis
        {
            get
            {
                // Feedback axes add to the count only when the device supports feedback motion;
                // otherwise PTO assignments alone count.
                return SuperTDB.Instance.IsFeedbackMotionSupported
                            ? ptoAxisHandler.NumOfAssignedAxis + fbAxisHandler.NumOfConfiguredAxis
                            : ptoAxisHandler.NumOfAssignedAxis;
            }
        }

        public bool IsViewEditable
        {
            get
            {
                // With no controller connected the view is always editable; once connected it
                // follows IsEditable.
                return ConnectedController.Instance == null || IsEditable;
            }
        }

        #region AxisID Property

        /// <summary>
        /// The Axis ID property descriptor
        /// </summary>
        /// <value>The property descriptor</value>
        public PropDescriptor<UInt16> AxisLogicalIdProp;

        #endregion

        #endregion

        #region Overrides
        /// <summary>
        /// Handlers are cleared before the base, so the base runs after axis state is already
        /// reset.
        /// </summary>
        protected override void ResetConfigObjects()
        {
            ptoAxisHandler.ResetConfigObjects();
            fbAxisHandler.ResetConfigObjects();
            base.ResetConfigObjects();
        }

        #endregion

        #region Axis Apis

        /// <summary>
        /// Create a feedback axis in the specified slot and show it under the motion node.
        /// </summary>
        public FBAxis CreateFBAxis(ushort slot, string variableName="")
        {
            // Null when the handler creates no axis; then the tree is left untouched.
            FBAxis fbAxis = fbAxisHandler.CreateAxis(slot, variableName);
            if (fbAxis != null)
            {
                // Nodes are only added in place when the motion node exists and is shown;
                // otherwise a full refresh is raised so the tree is rebuilt.
                if (motionNode != null && motionNode.IsVisible)
                {
                    TreeNode axisNode = fbAxisHandler.CreateAxisTreeNode(motionNode, fbAxis);
                    fbAxisHandler.AddAxisChildNodes(axisNode);
                    // Naming comes after the child nodes are added.
                    fbAxisHandler.UpdateAxisNodeName(axisNode, fbAxis.Name);
                }
                else
                {
                    OnDataRefreshed(EventArgs.Empty);
                }
            }
            return fbAxis;
        }

        

        /// <summary>
        /// Create a axis with specified name and logical id.
        /// </summary>
        /// <param name="name">The specified name.</param>
        /// <param name="logicalId">The specified logical id.</param>
        /// <returns>The new created axis.</returns>
        public Axis CreateAxis(string name, ushort logicalId)
        {
            return ptoAxisHandler.CreateAxis(name, logicalId);
        }

        /// <summary>
        /// Update the node label
        /// </summary>
        /// <param name="target">The specified tree node</param>
        /// <param name="name">The specified tree node text</param>
        /// <returns>Return the validated node text</returns>
        public String UpdateAxisName(TreeNode target, String name)
        {
            return ptoAxisHandler.UpdateAxisName(target, name);
        }

        /// <summary>
        /// Get the device specific default axis name.
        /// </summary>
        /// <returns>The default axis name.</returns>
        public String GetDefaultAxisName()
        {
            return ptoAxisHandler.GetDefaultAxisName();
        }

        #endregion

        #region Apis

        /// <summary>
        /// Inital motion node in tree view.
        /// </summary>
        /// <param name="node">The motion node of the tree view.</param>
        public void InitializeMotionNode(TreeNode node)
        {
            motionNode = node;
            
            // The empty PTO placeholder is set up before configured axes load, so loading sees the
            // node already prepared.
            ptoAxisHandler.InitializeEmptyAxisNode(motionNode);

            // Update the tree view if there are pre-configured motion axes
            LoadConfiguredAxis();
        }
        
        /// <summary>
        /// Load all the configured axes and update the tree view.
        /// </summary>
        private void LoadConfiguredAxis()
        {
            // PTO axes load before feedback axes, which fixes their order under the motion node.
            ptoAxisHandler.LoadConfiguredAxis(motionNode);
            fbAxisHandler.LoadConfiguredAxis(motionNode);
        }

        /// <summary>
        /// Reset the tree view under the motion node.
        /// </summary>
        public void ReloadMotionNode()
        {
            // Nothing to rebuild before InitializeMotionNode has been called.
            if (motionNode == null)
            {
                return;
            }

            // Remove all the tree nodes under the motion node
            motionNode.Nodes.Clear();

            // Update the tree view if there are pre-configured motion axes
            LoadConfiguredAxis();
        }

        /// <summary>
        /// Remove a axis with specified logical id and tree node label.
        /// </summary>
        /// <param name="logicalId">The logical id need to be removed.</param>
        /// <returns>True if remove successful, otherwise false.</returns>
        public bool RemoveAxis(TreeNode axisNode, ushort logicalId)
        {
            // A feedback axis paired with the removed PTO axis keeps existing but loses its
            // pairing flag; nothing changes if PTO removal fails.
            if (ptoAxisHandler.RemoveAxis(axisNode, logicalId))
            {
                FBAxis fbAxis = fbAxisHandler.GetPairedFBAxis(logicalId);
                if (fbAxis != null)
                {
                    fbAxis.ResetPairingFlag();
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Remove a FBaxis in the specified slot.
        /// </summary>
        /// <param name="slot">The slot of the axis need to be removed.</param>
        /// <returns>True if remove successful, otherwise false.</returns>
        public bool RemoveFBAxis(ushort slot)
        {
            // Filled by the handler with the removed axis's number, used to find its tree node.
            ushort axisNumber = 0;
            if (fbAxisHandler.RemoveAxis(slot, ref axisNumber))
            {
                // The motion node stays while some motion HSC is in CCW mode or the device
                // supports motion; otherwise motion is dropped from the tree and its engine
                // interval goes back to default.
                if (DeviceInfo.Instance.FindObject<MotionHSCApplicationCIP>(SuperTDBConstants.GUID_MotionHSCApplicationCIP).ConfiguredMotionHSC.Exists(motHSCInfo => motHSCInfo.MotionHSCApplicationMode == eMotionHscMode.CCW)
                   || SuperTDB.Instance.IsMotionSupported)
                {
                    fbAxisHandler.RemoveAxisTreeNode(motionNode, axisNumber);
                }
                else
                {
                    // Clearing the node means later node updates through this presenter act on
                    // null until InitializeMotionNode runs again.
                    motionNode = null;
                    CIPFBMotion cipFBMotion = DeviceInfo.Instance.FindObject<CIPFBMotion>(SuperTDBConstants.GUID_CIPFBMotion);
                    if(cipFBMotion != null)
                    {
                        // Convert.ToUInt16 throws OverflowException if the stored default is
                        // outside 0 to 65535.
                        cipFBMotion.McEngInterval = Convert.ToUInt16(SuperTDB.Instance.FBMotion._McEngInterval.Def);
                    }
                    OnDataRefreshed(EventArgs.Empty);
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Update the tree view node under motion node.
        /// </summary>
        /// <param name="logicalId">The Logical Id of the corresponding axis.</param>
        /// <returns>true if update node successful, otherwise false.</returns>
        public bool UpdateAxisNodeLabel(int logicalId)
        {
            return ptoAxisHandler.UpdateAxisNodeLabel(motionNode, logicalId);
        }

        /// <summary>
        /// Update the FBAxis pairing specified logical id.
        /// </summary>
        /// <param name="logicalID">The Logical Id of the corresponding axis.</param>
        public void UpdateFBAxisPairingInfo(ushort logicalID)
        {
            // Pairing is updated only for a configured PTO axis; an unknown id is ignored.
            Axis ptoAxis = ptoAxisHandler.GetConfiguredAxis(logicalID);
            if (ptoAxis != null)
            {
                fbAxisHandler.UpdateFBAxisPairingInfo(ptoAxis);
            }
            
        }

        /// <summary>
        /// Update the node label again incase if it is changed by Missed Data processing
        /// </summary>
        public bool UpdateFBAxisNodeLabel(int logicalId)
        {
            return fbAxisHandler.UpdateFBAxisNodeLabel(motionNode, logicalId);
        }
        /// <summary>
        /// Get the axis with specified logical id.
        /// </summary>
        /// <param name="logicalAxisId">The logical id of the axis.</param>
        /// <returns>The corresponding axis if the axis is registered, otherwise null.</returns>
        public Axis GetAxis(ushort logicalAxisId)
        {
            return ptoAxisHandler.GetConfiguredAxis(logicalAxisId);
        }

        /// <summary>
        /// Get the FBAxis with specified logical id.
        /// </summary>
        /// <param name="logicalAxisId">The logical id of the axis.</param>
        /// <returns>The corresponding axis if the axis is registered, otherwise null.</returns>
        public FBAxis GetFBAxis(ushort logicalAxisId)
        {
            return fbAxisHandler.GetConfiguredFBAxis(logicalAxisId);
        }

        /// <summary>
        /// Checks if given PTO is paired or not
        /// </summary>
        public bool IsFBAxisPaired(ushort logicalID)
        {
            return fbAxisHandler.IsFBAxisPaired(logicalID);
        }

        /// <summary>
        /// Get the FB axis paired with the PTO of the given logical id.
        /// </summary>
        /// <param name="axisLogicalID">The logical id of the PTO axis.</param>
        /// <returns>Return the matching FB motion object, otherwise null.</returns>
        public FBAxis GetPairedFBAxis(ushort axisLogicalID)
        {
            return fbAxisHandler.GetPairedFBAxis(axisLogicalID);
        }

        /// <summary>
        /// Return the available PTOs by checking output only configuration
        /// </summary>
        public string[] GetAvailablePTOs()
        {
            return ptoAxisHandler.GetAvailablePTOs();
        }

        /// <summary>
        /// Create compact IO feedabck variable for the given fbAxis
        /// </summary>
        public ZalveLia_RESULT CreateFeedbackAxisVariable(FBAxis fbAxis)
        {
            return fbAxisHandler.CreateFeedbackAxisVariable(fbAxis);
        }

        /// <summary>
        /// Delete compact IO feedabck variable for the given fbAxis
        /// </summary>
        public bool DeleteFeedbackAxisVariable(FBAxis fbAxis)
        {
            return fbAxisHandler.DeleteFeedbackAxisVariable(fbAxis);
        }
        #endregion

        #region Private Members
        private void OnAxisIdPropertyChanged(ushort logicalId)
        {
            // Notify the view that the Axis ID property has changed.
            ChangeValue(AxisLogicalIdProp.GetWrappedValue(logicalId, PropDescriptor.GetWrappedValueOption.Updated), this);
        }
        #endregion
    }
}
