/*
 * Manages feedback axes for a Micro800 device: it keeps the CIPFBMotion list of configured FBAxis
 * entries, the project variables for each axis, and the axis nodes in the configuration tree in
 * step with each other. Creating an axis adds it to the device config and then creates the motion
 * engine diagnostic variable and the axis variable. If variable creation fails, the axis is rolled
 * back. Removing an axis reverses these steps. Loading rebuilds the tree from the stored config
 * and drops axes whose HSC slot is missing or not in Motion mode. FBAxisNameValidator checks a
 * proposed axis name against IEC 61131 rules, other feedback axes and the project's variables.
 */
using SELDALOR.CCWShellUtilities;
using SELDALOR.Micro800;
using SELDALOR.Micro800.Globalization;
using SELDALOR.Micro800.Motion;
using static SELDALOR.Micro800.Motion.CIPMotion;
using TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.Motion;
using TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.ViewModel.Motion;
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
using TorvaZa.ConnectedComponentsWorkbench.Utilities.WinForms;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;

namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.ViewModel
{
    public class FBAxisHandler : MotionAxisHandler
    {
        /// <summary>
        /// Filled on first use by CCWSingletonInstance. It stays null, and the lookup is retried,
        /// while the service provider returns nothing.
        /// </summary>
        private ICCWShellUtilities ccwShellUtilities_;

        private const string FBMotionHelpTopic = "Coll_RACD_acf.ctrlcfg_CCW.ctrl_FBmotion_general";
        private const string FBMotionGeneralPageHelpTopic = "Coll_RACD_acf.ctrlcfg_CCW.ctrl_FBmotion_general";
        private const string FBMotionMotorPageHelpTopic = "Coll_RACD_acf.ctrlcfg_CCW.ctrl_FBmotion_load";
        private const string FBMotionLimitsPageHelpTopic = "Coll_RACD_acf.ctrlcfg_CCW.ctrl_FBmotion_limit";

        private const string FeedbackAxisDatatypeName = "FB_AXIS_REF";

        /// <summary>
        /// Base physical id. CreateAxis ORs the one-based slot number, shifted into the high byte,
        /// onto this value.
        /// </summary>
        private const ushort FeedbackMotionAxisId = 0x4010;

        /// <summary>
        /// Looked up in the device info on every access rather than cached, so each use sees the
        /// current object. It may be null, and most public methods check for that first.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private CIPFBMotion FBMotionConfig => GetDeviceInfo().FindObject<CIPFBMotion>(SuperTDBConstants.GUID_CIPFBMotion);
        private MotionHSCApplicationCIP MotionHSCApplicationConfig => GetDeviceInfo().FindObject<MotionHSCApplicationCIP>(SuperTDBConstants.GUID_MotionHSCApplicationCIP);

        private ICCWShellUtilities CCWSingletonInstance
        {
            get
            {
                if (ccwShellUtilities_ == null)
                {
                    ccwShellUtilities_ =
                        CCWSingletons.CCWSingleton.Instance.GetServiceProvider(
                            CCWSingletons.CCWSingleton.Provider_CCWShellUtilities) as ICCWShellUtilities;
                }

                return ccwShellUtilities_;
            }
        }

        public int NumOfConfiguredAxis
        {
            get { return FBMotionConfig.ConfiguredFBAxis.Count; }
        }

        /// <summary>
        /// Replaces any axis already holding this slot's physical id, so a slot never has two axes.
        /// A blank name is replaced by the base class default. Returns null when the FB motion
        /// object is absent or variable creation fails.
        /// </summary>
        public FBAxis CreateAxis(ushort slot, string variableName)
        {
            if (FBMotionConfig == null)
                return null;

            var temp = variableName;

            if (string.IsNullOrWhiteSpace(temp))
            {
                temp = GetDefaultAxisName();
            }

            // The id is 0x4010 with slot+1 in the high byte. For slot 0 that gives 0x4010 | 0x0100
            // = 0x4110, and for slot 2 it gives 0x4310. From slot 255 up, the value exceeds 0xFFFF
            // and Convert.ToUInt16 throws OverflowException.
            var motionAxisId = Convert.ToUInt16(FeedbackMotionAxisId | ((slot + 1) << 8));
            var axis = FBMotionConfig.ConfiguredFBAxis.FirstOrDefault(a => a.PhysicalId.ID == motionAxisId);
            if (axis != null)
                FBMotionConfig.RemoveFBAxis(axis);


            axis = new FBAxis(FBMotionConfig)
            {
                PhysicalId = { ID = motionAxisId },
                Name = temp
            };

            FBMotionConfig.AddFBAxis(axis);


            if (axis != null)
            {
                // The axis is already in the config at this point, so a failed variable creation
                // must remove it again.
                ZalveLia_RESULT result = CreateFeedbackAxisVariable(axis);
                if (result == ZalveLia_RESULT.Not_Valid ||
                    result == ZalveLia_RESULT.Failure)
                {
                    Logger.Error("CreateAxis failed!");
                    ushort logicalId = 0;
                    // The rollback finds the axis by SlotID == slot+1, and the logical id it
                    // reports back is discarded.
                    RemoveAxis(slot, ref logicalId);
                    return null;
                }
                
            }

            return axis;
        }

        /// <summary>
        /// Returns Success without doing anything when the shell utilities are unavailable. The
        /// motion engine diagnostic variable is created first. The axis variable is only attempted
        /// when that step returns Success or Warning, so a Warning from the first step can be
        /// replaced by the second step's result.
        /// </summary>
        public ZalveLia_RESULT CreateFeedbackAxisVariable(FBAxis fbAxis)
        {
            ZalveLia_RESULT result = ZalveLia_RESULT.Success;

            var ccwSingletonUtils = GetCcwSingletonUtils();
            if (ccwSingletonUtils != null)
            {
                result = ccwSingletonUtils.MotionUtils.CreateMotionEngineDiagVariable();

                if (result == ZalveLia_RESULT.Success ||
                    result == ZalveLia_RESULT.Warning)
                {
                    result = ccwSingletonUtils.MotionUtils.CreateFeedbackAxisVariable(fbAxis.Name,
                        fbAxis.LogicalAxisId);
                }
            }

            return result;
        }

        /// <summary>
        /// Returns false only when the shell utilities are unavailable. The results of the delete
        /// calls themselves are not checked.
        /// </summary>
        public bool DeleteFeedbackAxisVariable(FBAxis fbAxis)
        {
            var name = fbAxis.Name;
            var ccwSingletonUtils = GetCcwSingletonUtils();
            if (ccwSingletonUtils == null)
            {
                return false;
            }
            if (string.IsNullOrWhiteSpace(name))
            {
                // An unnamed axis falls back to the name the motion utilities hold for its logical
                // id.
                name = ccwSingletonUtils.MotionUtils.GetFBAxisName(fbAxis.LogicalAxisId);
            }

            ccwSingletonUtils.MotionUtils.DeleteFeedbackAxisVariable(name);

            // The shared diagnostic variable is deleted only when the inherited check says it is
            // no longer needed.
            if (ShouldDeleteMotionEngineDiagVariable())
            {
                ccwSingletonUtils.MotionUtils.DeleteMotionEngineDiagVariable();
            }

            return true;
        }

        /// <summary>
        /// axisLogicalId is written only when an axis occupies slot+1. It keeps the caller's value
        /// otherwise, and the method then returns false.
        /// </summary>
        public bool RemoveAxis(ushort slot, ref ushort axisLogicalId)
        {
            if (FBMotionConfig == null)
                return false;

            var fbAxis = FBMotionConfig.ConfiguredFBAxis.FirstOrDefault(axis => axis.SlotID == slot + 1);
            if (fbAxis != null)
                axisLogicalId = fbAxis.LogicalAxisId;

            return RemoveFBAxis(fbAxis);
        }

        /// <summary>
        /// The tree node's current text is taken as the old variable name. It is renamed to the
        /// axis's new Name, and the tree, the config-change notification and the name-changed event
        /// are updated only if the rename returns Success. Stops at the first node whose tag
        /// matches logicalId.
        /// </summary>
        public bool UpdateFBAxisNodeLabel(TreeNode motionNode, int logicalId)
        {
            
            foreach (TreeNode node in motionNode.Nodes)
            {
                DeviceInfoTreeTagAxis tag = node.Tag as DeviceInfoTreeTagAxis;
                if (tag != null && tag.AxisLogicalId == logicalId)
                {
                    var fbAxis = FBMotionConfig.ConfiguredFBAxis.Find(a => a.LogicalAxisId == logicalId);
                    if (fbAxis != null)
                    {
                        var ccwUtils = GetCcwSingletonUtils();
                        if (ccwUtils != null && ccwUtils.MotionUtils.ChangeFBAxisVariableName(node.Text, fbAxis.Name) ==
                            ZalveLia_RESULT.Success)
                        {
                            node.Text = fbAxis.Name;
                            UpdateAxisNodeName(node, fbAxis.Name);
                            NotifyConfigurationChange(FBMotionConfig);
                            OnAxisNameChanged(fbAxis.LogicalAxisId);
                            return true;
                }
                    }
                }           
            }

            return false;
        }

        /// <summary>
        /// Throws if the FB motion object is absent, because FBMotionConfig is dereferenced without
        /// a null check.
        /// </summary>
        public FBAxis GetConfiguredFBAxis(ushort logicalAxisId)
        {
            return FBMotionConfig.GetConfiguredFBAxis(logicalAxisId);
        }


        /// <summary>
        /// slotId is left unchanged when no axis has this logical id.
        /// </summary>
        public bool GetFBAxisSlot(ushort logicalAxisId, ref ushort slotId)
        {
            var fbAxis = FBMotionConfig.GetConfiguredFBAxis(logicalAxisId);
            if (fbAxis == null)
                return false;

            slotId = fbAxis.SlotID;
            return true;
        }


        /// <summary>
        /// Adds one node, with General, Motor and Limits children, for each active axis. Inactive
        /// axes stay in the config but get no node.
        /// </summary>
        public override void LoadConfiguredAxis(TreeNode motionNode)
        {
            if (FBMotionConfig == null)
            {
                return;
            }
            // Stale axes are collected and removed after the loop, because RemoveFBAxis changes
            // ConfiguredFBAxis while the foreach is still enumerating it.
            List<FBAxis> removedFbAxis = new List<FBAxis>();
            foreach (FBAxis fbAxis in FBMotionConfig.ConfiguredFBAxis)
            {
                var motionHSCInfo = GetConfiguredMotionHSCByLogicalAxisId(fbAxis.LogicalAxisId);
                if (motionHSCInfo == null)
                {
                    //HSC is not configured for radio button, it's stale configuration, remove the fb axis config.
                    removedFbAxis.Add(fbAxis);
                    continue;
                }

                // An HSC on the same slot that is not in Motion mode cannot back a feedback axis,
                // so the axis is removed too.
                if ( motionHSCInfo.MotionHSCApplicationMode != eMotionHscMode.Motion )
                {
                    removedFbAxis.Add( fbAxis );
                    continue;
                }

                if (fbAxis.AxisActivationFlag)
                {
                    DeviceInfoTreeTagAxis axis = new DeviceInfoTreeTagAxis(FBMotionConfig.CIPInstance(), FBMotionHelpTopic, SuperTDBConstants.CAT_FBAxis);

                    axis.AxisLogicalId = fbAxis.LogicalAxisId;
                    axis.AxisNodeConfigured = true;

                    // A stored axis without a name takes the name held by the motion utilities. If
                    // that name is null, it becomes "FBAxis_" plus the logical id (id 3 gives
                    // "FBAxis_3"), and a variable is created for it; the result of that creation
                    // is ignored.
                    if (string.IsNullOrWhiteSpace(fbAxis.Name))
                    {
                        //Use the default name.
                        var ccwUtils = GetCcwSingletonUtils();
                        if (ccwUtils != null)
                        {
                            var acfNameInDef = ccwUtils.MotionUtils.GetFBAxisName(fbAxis.LogicalAxisId);
                            if (acfNameInDef != null)
                            {
                                fbAxis.Name = acfNameInDef;
                            }
                            else
                            {
                                fbAxis.Name = "FBAxis_" + fbAxis.LogicalAxisId.ToString(CultureInfo.InvariantCulture);
                                ccwUtils.MotionUtils.CreateFeedbackAxisVariable(fbAxis.Name, fbAxis.LogicalAxisId);
                            }
                        }
                    }

                    // The node key and the text are both the axis name. UpdateFBAxisNodeLabel
                    // later reads node.Text as the old variable name.
                    var node = motionNode.AddChild(fbAxis.Name, fbAxis.Name, axis);
                    node.Text = fbAxis.Name;
                    AddAxisChildNodes(node);
                    UpdateAxisNodeName(node, fbAxis.Name);

                }
            }

            RemoveFBAxisWhenHSCNotExist(removedFbAxis);
        }

        public bool IsFBAxisPaired(ushort logicalId)
        {
            FBAxis fbAxis = GetConfiguredFBAxis(logicalId);
            return fbAxis != null && fbAxis.PairingFlag;
        }

        /// <summary>
        /// Copies motor and limit settings from sourceAxis into every FB axis paired to it. The
        /// update flag returned by the copy is ignored.
        /// </summary>
        public void UpdateFBAxisPairingInfo(Axis sourceAxis)
        {
            if (FBMotionConfig == null)
            {
                return;
            }
            foreach (FBAxis fbAxis in FBMotionConfig.ConfiguredFBAxis)
            {
                if (fbAxis.PairingFlag && fbAxis.PairedPtoID == sourceAxis.LogicalAxisId)
                {
                    bool updateResult = false;
                    fbAxis.CopyMotorLimitsInfoFrom(sourceAxis, ref updateResult);
                }
            }
        }

        /// <summary>
        /// Returns the first FB axis whose pairing points to this axis. Further matches are not
        /// reported.
        /// </summary>
        public FBAxis GetPairedFBAxis(ushort axisLogicalId)
        {
            if (FBMotionConfig == null)
            {
                return null;
            }
            for (int i = 0; i < FBMotionConfig.ConfiguredFBAxis.Count; ++i)
            {
                FBAxis fbAxis = FBMotionConfig.ConfiguredFBAxis[i];
                if (fbAxis.PairingFlag && fbAxis.PairedPtoID == axisLogicalId)
                {
                    return fbAxis;
                }
            }
            return null;
        }

        /// <summary>
        /// The node's Tag must be a DeviceInfoTreeTagAxis, or the direct cast throws
        /// InvalidCastException. Each child page shares that tag and gets its own help topic and
        /// category.
        /// </summary>
        public void AddAxisChildNodes(TreeNode fbAxisNode)
        {
            var tag = (DeviceInfoTreeTagAxis)fbAxisNode.Tag;
            var name = PresentationAndUIRes.MotionAxisConfigNodeGeneral;
            var generalNode = new DeviceInfoTreeTagAxisConfig(tag,
                FBMotionGeneralPageHelpTopic,
                SuperTDBConstants.CAT_FBMotionAxisGeneral,
                "General", name);
            fbAxisNode.AddChild(generalNode.Name, generalNode.Description, generalNode);

            name = PresentationAndUIRes.MotionAxisConfigNodeMotor;
            var loadNode = new DeviceInfoTreeTagAxisConfig(tag,
                FBMotionMotorPageHelpTopic,
                SuperTDBConstants.CAT_FBMotionAxisMotorLoad,
                "Motor", name);
            fbAxisNode.AddChild(loadNode.Name, loadNode.Description, loadNode);

            name = PresentationAndUIRes.MotionAxisConfigNodeLimits;
            var limitsNode = new DeviceInfoTreeTagAxisConfig(tag,
                FBMotionLimitsPageHelpTopic,
                SuperTDBConstants.CAT_FBMotionAxisLimits,
                "Limits", name);
            fbAxisNode.AddChild(limitsNode.Name, limitsNode.Description, limitsNode);
        }

        /// <summary>
        /// Unlike LoadConfiguredAxis, this adds no child pages and does not set AxisNodeConfigured.
        /// A caller that needs the pages must call AddAxisChildNodes.
        /// </summary>
        public TreeNode CreateAxisTreeNode(TreeNode motionNode, FBAxis axis)
        {
            DeviceInfoTreeTagAxis axisTag = new DeviceInfoTreeTagAxis(FBMotionConfig.CIPInstance(), FBMotionHelpTopic, SuperTDBConstants.CAT_FBAxis);

            axisTag.AxisLogicalId = axis.LogicalAxisId;
            axisTag.AxisName = axis.Name;

            var axisNode = motionNode.AddChild(axis.Name, axis.Name, axisTag);
            
            return axisNode;
        }

        /// <summary>
        /// Removes only the first child whose tag has this logical id. Nothing happens if none
        /// matches.
        /// </summary>
        public void RemoveAxisTreeNode(TreeNode motionNode, ushort logicalAxisId)
        {
            for (int i = 0; i < motionNode.Nodes.Count; i++)
            {
                DeviceInfoTreeTagAxis tag = motionNode.Nodes[i].Tag as DeviceInfoTreeTagAxis;
                if (tag != null && tag.AxisLogicalId == logicalAxisId)
                {
                    motionNode.Nodes[i].Remove();
                    return;
                }
            }
        }

        private void RemoveFBAxisWhenHSCNotExist(IEnumerable<FBAxis> removedFbAxis)
        {
            foreach (var fbAxis in removedFbAxis)
            {
                RemoveFBAxis(fbAxis);
            }
        }

        /// <summary>
        /// If no axis has this logical id, slotId stays 0 and the HSC search runs with slot 0.
        /// Returns null when no configured HSC matches.
        /// </summary>
        private MotionHSCInfo GetConfiguredMotionHSCByLogicalAxisId(ushort logicalAxisId)
        {
            ushort slotId = 0;
            GetFBAxisSlot(logicalAxisId, ref slotId);
            var hscInfo = MotionHSCApplicationConfig.ConfiguredMotionHSC.FirstOrDefault(cip => cip.SlotID == slotId);
            return hscInfo;
        }

        /// <summary>
        /// The axis leaves the config before its variable is deleted. If deletion reports false,
        /// the config has still changed, but no change notification is sent.
        /// </summary>
        private bool RemoveFBAxis(FBAxis fbAxis)
        {
            if (fbAxis == null)
                return false;

            FBMotionConfig.RemoveFBAxis(fbAxis);
            if (!DeleteFeedbackAxisVariable(fbAxis))
                return false;
            NotifyConfigurationChange(FBMotionConfig);

            return true;
        }

        protected override string GetDefaultAxisNameFormat()
        {
            return PresentationAndUIRes.MotionDefaultFBAxisNameFormat;
        }

        protected override string GetGeneralPageHelpTopic()
        {
            return FBMotionGeneralPageHelpTopic;
        }

        /// <summary>
        /// Adds every variable name in the Micro800 resource to the base list, so default names
        /// avoid existing project variables.
        /// </summary>
        protected override List<string> GetAxisNameList()
        {
            var list = base.GetAxisNameList();
            var micro800Resource = Micro800Utility.GetMicro800Resource() as ZalveLia.Acf.Control.IAcfVariableCollectionProvider;

            if (micro800Resource != null)
            {
                list.AddRange(micro800Resource.Variables.Select(variable => variable.Name));
            }

            return list;
        }


        /// <summary>
        /// Throws ApplicationException when the FB_AXIS_REF type is missing. The variable-creation
        /// check is skipped when the shell utilities cannot be obtained, and the base class check
        /// runs last.
        /// </summary>
        protected override bool IsAxisNameAvailable(string configuredName, string axisName)
        {
            CheckFBAxisDataTypeValid();

            // check if it's already been used in other feedback axes in the list
            if (CCWSingletonInstance != null)
            {
                if (!ValidateVariablesCanCreate(axisName, CCWSingletonInstance, FeedbackAxisDatatypeName))
                    return false;
            }

            return base.IsAxisNameAvailable(configuredName, axisName);
        }

        private static void CheckFBAxisDataTypeValid()
        {
            var fbAxisDataType = Micro800Utility.GetAcfDataType(FeedbackAxisDatatypeName);
            if (fbAxisDataType == null)
            {
                throw new ApplicationException(string.Format("Data type {0} cannot be found in CAM project!", FeedbackAxisDatatypeName));
            }
        }

        /// <summary>
        /// Fetches the service on every call, unlike the cached CCWSingletonInstance. It is virtual
        /// so a subclass can supply its own utilities.
        /// </summary>
        protected virtual ICCWShellUtilities GetCcwSingletonUtils()
        {
            return
                CCWSingletons.CCWSingleton.Instance.GetServiceProvider(
                    CCWSingletons.CCWSingleton.Provider_CCWShellUtilities) as ICCWShellUtilities;
        }
    }

    /// <summary>
    /// A validation rule for an axis name entered in the WPF UI. A null ValidationResult message
    /// means the name is valid.
    /// </summary>
    public class FBAxisNameValidator : System.Windows.Controls.ValidationRule
    {
        public override System.Windows.Controls.ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            string newAxisName = GetBoundValue(value) as string;

            // Keeping the axis's own current name, in any letter case, is always accepted before
            // any other check runs.
            if (GetCurrentAxis(newAxisName))
            {
                return new System.Windows.Controls.ValidationResult(true, null);
            }

            // A non-null result is the error text from the IEC 61131 name check.
            var iec61131NameValidateResult = MotionValidators.ValidateIEC61131Name(newAxisName);
            if (iec61131NameValidateResult == null)
            {

                // When the singleton or the shell utilities are unavailable, the project checks
                // are skipped and the name is accepted.
                if (CCWSingletons.CCWSingleton.Instance != null)
                {
                    var ccwUtils = GetCCWShellUtilities();

                    if (ccwUtils != null)
                    {
                        // check if its already been used in the device info DB
                        var variableExistsInResource = Micro800Utility.VariableExistsInResource(newAxisName);

                        // Rejected if another feedback axis already uses the name
                        // (case-insensitive) or a variable with that name exists in the resource.
                        if (IsFBAxisNameAssigned(newAxisName) || variableExistsInResource)
                        {
                            return new System.Windows.Controls.ValidationResult(false, PresentationAndUIRes.MotionAxisConfigNameAlreadyExists);
                        }

                        //Can create the variable in current project?
                        string diagVariableName;
                        // Creation must return Success with an empty diagVariableName. Any other
                        // result is reported as the name already existing.
                        ZalveLia_RESULT sResult = Micro800Utility.ValidateVariableCreation(newAxisName, ccwUtils.MotionUtils.Axis_DataType_Name, out diagVariableName);
                        if (sResult == ZalveLia_RESULT.Success)
                        {
                            if (!string.IsNullOrEmpty(diagVariableName))
                            {
                                return new System.Windows.Controls.ValidationResult(false, PresentationAndUIRes.MotionAxisConfigNameAlreadyExists);
                            }

                            //Validate motion engine diag variable to FB axis name.
                            if (newAxisName == ccwUtils.MotionUtils.Motion_Engine_Diag_Variable_Name)
                            {
                                return new System.Windows.Controls.ValidationResult(false, PresentationAndUIRes.MotionAxisConfigNameAlreadyExists);
                            }
                        }
                        else
                        {
                            return new System.Windows.Controls.ValidationResult(false, PresentationAndUIRes.MotionAxisConfigNameAlreadyExists);
                        }
                    }
                }
            }
            else
            {
                return new System.Windows.Controls.ValidationResult(false, iec61131NameValidateResult);
            }
           


            return new System.Windows.Controls.ValidationResult(true, null);
        }

        protected virtual ICCWShellUtilities GetCCWShellUtilities()
        {
           return  CCWSingletons.CCWSingleton.Instance.GetServiceProvider(
                CCWSingletons.CCWSingleton.Provider_CCWShellUtilities) as ICCWShellUtilities;
        }

        /// <summary>
        /// Uses string.Compare with ignoreCase true, which is culture-sensitive. Returns false when
        /// the device has no FB motion object.
        /// </summary>
        public bool IsFBAxisNameAssigned(string name)
        {
            CIPFBMotion fbMotion = GetDeviceInfo().FindObject<CIPFBMotion>(SuperTDBConstants.GUID_CIPFBMotion);
            return fbMotion != null && fbMotion.ConfiguredFBAxis.Exists(axis => string.Compare(axis.Name, name, true) == 0);
        }

        /// <summary>
        /// Virtual so a subclass can supply the device info source.
        /// </summary>
        protected virtual IDeviceInfo GetDeviceInfo()
        {
            return DeviceInfo.Instance;
        }

        /// <summary>
        /// Both the current FB axis and name must be non-null, because the comparison calls
        /// ToLowerInvariant on each.
        /// </summary>
        public bool GetCurrentAxis(string name)
        {
            if (GetCurrentFbAxis().Name.ToLowerInvariant() == name.ToLowerInvariant())
            {
                return true;
            }

            return false;
        }

        protected virtual FBAxis GetCurrentFbAxis()
        {
            return FBAxisValidator.GetCurrentFBAxis();
        }

        /// <summary>
        /// When the rule runs after the binding is updated, it receives a BindingExpression instead
        /// of the raw text. The value is then read by reflection from the data item, using the
        /// binding path as a property name. This only works for a single, directly named property.
        /// </summary>
        private object GetBoundValue(object value)
        {
            if (value is System.Windows.Data.BindingExpression)
            {
                // get the bound object and name of the bound property  
                System.Windows.Data.BindingExpression be = (System.Windows.Data.BindingExpression)value;
                object dataItem = be.DataItem;
                string propertyName = be.ParentBinding.Path.Path;

                // extract the value of the property using reflection  
                return dataItem.GetType().GetProperty(propertyName).GetValue(dataItem, null);
            }
            else
            {
                return value;
            }
        }
    }
}
