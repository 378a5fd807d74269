/*
 * Manages motion axes as tree nodes and as the matching AXIS_REF variables.
 * InitializeEmptyAxisNode first builds one placeholder node per supported axis and records them in
 * ptoAxisNodeList, where the list index equals the logical axis id. LoadConfiguredAxis then ties
 * each configured axis to its node through that list. UpdateAxisName creates an axis on an
 * unconfigured node or renames one on a configured node, and RemoveAxis resets a node back to a
 * placeholder. Each change edits the CIPMotion object from CIPConfig, the MOTION_ENGINE_DIAG and
 * AXIS_REF variables through the shell utilities service, and the tree, then calls
 * NotifyConfigurationChange.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using System.Diagnostics;
using TorvaZa.ConnectedComponentsWorkbench.CCWSingletons;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
using TreeNode = System.Windows.Forms.TreeNode;
using static TorvaZa.ConnectedComponentsWorkbench.Utilities.WinForms.Controls;
using TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.ViewModel.Motion;
using SELDALOR.Micro800.Motion;
using SELDALOR.Micro800.Globalization;
using SELDALOR.CCWShellUtilities;


namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.Motion
{
  /// <summary>
  /// This class contains the PTOAxis implementation
  /// </summary>
  public class PTOAxisHandler : MotionAxisHandler
  {
    /// <summary>
    /// Key prefix for placeholder axis nodes; the logical id is appended, so axis 1 gets the key
    /// "PTOAxis1".
    /// </summary>
    private const string PTOAxis = "PTOAxis";

    /// <summary>
    /// Looks up the CIPMotion object on first use and caches it in cipObject. While the lookup
    /// finds nothing, every access tries again and returns null, so each caller checks for null.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private CIPMotion CIPConfig
    {
      get
      {
        if (cipObject == null)
        {
          cipObject = DeviceInfo.Instance.FindObject<CIPMotion>(SuperTDBConstants.GUID_CIPMotion);
        }

        return cipObject as CIPMotion;
      }
    }

    // This will be useful to create the PTO axes treenodes
    private List<TreeNode> ptoAxisNodeList = new List<TreeNode>();

    /// <summary>
    /// The number of axis supported by the Micro850
    /// </summary> 
    public int NumAxisSupported
    {
        get
        {
          // Stays 0 when no CIPMotion object is found.
          int supported = 0; 
          if (CIPConfig != null)
          {
            supported = CIPConfig.NumAxisSupported;
          }

          return supported;
        }
    }

    /// <summary>
    /// Number of axes in the CIPMotion configured list, or 0 without a CIPMotion object.
    /// </summary>
    public int NumAxisConfigured
    {
      get
      {
        int num = 0;
        if (CIPConfig != null)
        {
          num = CIPConfig.ConfiguredAxis.Count;
        }

        return num;
      }
    }

    /// <summary>
    /// Number of entries in the CIPMotion assigned list, or 0 without a CIPMotion object.
    /// </summary>
    public int NumOfAssignedAxis
    {
      get
      {
        int num = 0;
        if (CIPConfig != null)
        {
          num = CIPConfig.AssignedAxis.Count;
        }

        return num;
      }
    }

    /// <summary>
    /// Create an axis with the specified name and its AXIS_REF variable.
    /// </summary>
    /// <param name="target">The target tree node</param>
    /// <param name="name">The name of the new axis</param>
    /// <returns>The axis object is create is successful. Return null if failed</returns>
    public IAxisBase CreateAxis(TreeNode target, string name)
    {
      if (CIPConfig == null)
      {
        return null;
      }

      // The node's tag supplies the logical id, so only nodes built by InitializeEmptyAxisNode can
      // take an axis.
      DeviceInfoTreeTagAxis tn = target.Tag as DeviceInfoTreeTagAxis;
      if (tn == null)
      {
        return null;
      }

      CIPMotion.Axis axis = CIPConfig.AddAxis(name, tn.AxisLogicalId);
      ZalveLia_RESULT result = ZalveLia_RESULT.IsgResOk;
      if (axis != null)
      {
        // Create the AXIS_REF variable 
        ICCWShellUtilities utils = CCWSingleton.Instance.GetServiceProvider(CCWSingleton.Provider_CCWShellUtilities) as ICCWShellUtilities;
        if (utils != null)
        {
          // First of all, we have to create the MOTION_ENGINE_DIAG variable 
          result = utils.MotionUtils.CreateMotionEngineDiagVariable();
          // Now, create the axis variable
          if (result == ZalveLia_RESULT.IsgResAlreadyExist || result == ZalveLia_RESULT.IsgResOk)
          {
            result = utils.MotionUtils.CreateAxisVariable(name, axis.LogicalAxisId);
          }
        }

        // Only Error and CommError count as failure. Any other result keeps the axis, and so does
        // a missing utilities service, because result then stays Ok.
        if(result == ZalveLia_RESULT.IsgResError || result == ZalveLia_RESULT.IsgResCommError)
        {
          Logger.Error("CreateAxis failed!");
          // Rolls back through RemoveAxis, which drops the axis from CIPMotion and resets the node
          // to a placeholder.
          RemoveAxis(target, axis.LogicalAxisId);
          return null;
        }

        // On success the node gets its five configuration children, and its key becomes the axis
        // name.
        AddAxisChildNodes(target);
        UpdateAxisNodeName(target, axis.Name);

        NotifyConfigurationChange(CIPConfig);

        return axis;
      }

      return null;
    }

    /// <summary>
    /// Does the same work as the tree-node overload but touches no tree. On failure it only removes
    /// the axis from CIPMotion.
    /// </summary>
    public CIPMotion.Axis CreateAxis(string name, ushort logicalId)
    {
      if (CIPConfig == null)
      {
        return null;
      }

      CIPMotion.Axis axis = CIPConfig.AddAxis(name, logicalId);
      ZalveLia_RESULT result = ZalveLia_RESULT.IsgResOk;
      if (axis != null)
      {
        // Create the AXIS_REF variable 
        ICCWShellUtilities utils = CCWSingleton.Instance.GetServiceProvider(CCWSingleton.Provider_CCWShellUtilities) as ICCWShellUtilities;
        if (utils != null)
        {
          // First of all, we have to create the MOTION_ENGINE_DIAG variable 
          result = utils.MotionUtils.CreateMotionEngineDiagVariable();
          // Now, create the axis variable
          if (result == ZalveLia_RESULT.IsgResAlreadyExist || result == ZalveLia_RESULT.IsgResOk)
          {
            result = utils.MotionUtils.CreateAxisVariable(name, axis.LogicalAxisId);
          }
        }

        if (result == ZalveLia_RESULT.IsgResError || result == ZalveLia_RESULT.IsgResCommError)
        {
          Logger.Error("CreateAxis failed!");
          CIPConfig.RemoveAxis(axis.LogicalAxisId);
          return null;
        }

        return axis;
      }

      return null;
    }

    public override void LoadConfiguredAxis(TreeNode node)
    {
      if (CIPConfig == null)
      {
        return;
      }

      // Needs InitializeEmptyAxisNode to have filled ptoAxisNodeList first. Otherwise no axis
      // passes the index check below.
      for (ushort i = 0; i < CIPConfig.ConfiguredAxis.Count; i++)
      {
        // First of all, we have to check the FW rev
        if (SuperTDB.Instance.FWOSRevision.MajorRev < 6)
        {
          // When the firmware major revision is below 6, ids are renumbered by list position. With
          // three configured axes they become 0, 1 and 2.
          CIPConfig.ConfiguredAxis[i].LogicalAxisId = i;
        }

        // Skips axes whose id has no placeholder node. With 2 supported nodes, an axis with id 3
        // is not shown.
        if (CIPConfig.ConfiguredAxis[i].LogicalAxisId < ptoAxisNodeList.Count)
        {
          CIPMotion.Axis axis = CIPConfig.ConfiguredAxis[i];
          TreeNode treenode = ptoAxisNodeList[CIPConfig.ConfiguredAxis[i].LogicalAxisId];
          if (axis != null && treenode != null)
          {
            DeviceInfoTreeTagAxis tag = treenode.Tag as DeviceInfoTreeTagAxis;
            if (tag != null)
            {
              tag.AxisNodeConfigured = true;
            }

            // An axis without a name takes the name of its existing AXIS_REF variable. If no such
            // variable exists, it gets a default name and a new variable.
            if (axis.Name == null || axis.Name.Length == 0)
            {
              // Get the AXIS_REF variable name
              ICCWShellUtilities utils = CCWSingleton.Instance.GetServiceProvider(CCWSingleton.Provider_CCWShellUtilities) as ICCWShellUtilities;
              if (utils != null)
              {
                string name = utils.MotionUtils.GetAxisName(axis.LogicalAxisId);
                if (name != null)
                {
                  axis.Name = name;
                }
                else
                {
                  // For logical id 2 this gives "Axis_2". The invariant culture keeps the digits
                  // independent of locale.
                  axis.Name = "Axis_" + axis.LogicalAxisId.ToString(CultureInfo.InvariantCulture);
                  utils.MotionUtils.CreateAxisVariable(axis.Name, axis.LogicalAxisId);
                }
              }
            }
            treenode.Text = axis.Name;
            AddAxisChildNodes(treenode);
            UpdateAxisNodeName(treenode, axis.Name);
          }
        }
      }
    }

    public bool RemoveAxis(TreeNode axisNode, ushort logicalId)
    {
      // The axis is read before removal so that its name is still known when the AXIS_REF variable
      // is deleted below.
      CIPMotion.Axis axisToRemove = CIPConfig.GetConfiguredAxis(logicalId);

      if (axisToRemove != null)
      {              
        // The axis leaves CIPMotion and the node is reset before the variable is deleted. A later
        // false return leaves those two changes in place.
        if (CIPConfig.RemoveAxis(logicalId))
        {
          DeviceInfoTreeTagAxis axis = axisNode.Tag as DeviceInfoTreeTagAxis;
          axisNode.Nodes.Clear();

          // The node's children are cleared and it shows the new-axis caption again, as
          // InitializeEmptyAxisNode set it up.
          axisNode.Text = PresentationAndUIRes.DeviceInfoTreeNewAxisCaption;
          if (axis != null)
          {
            // Restores the placeholder key, for example "PTOAxis1" for id 1.
            UpdateAxisNodeName(axisNode, PTOAxis + axis.AxisLogicalId);
            axis.AxisNodeConfigured = false;
            axis.AxisName = string.Empty;
          }
        }
        else
        {
          return false;
        }
        // Remove the corresponding AXIS_REF variable
        ICCWShellUtilities utils = CCWSingleton.Instance.GetServiceProvider(CCWSingleton.Provider_CCWShellUtilities) as ICCWShellUtilities;
      
        if (utils == null)
        {
          return false;
        }

        // Any result other than Ok stops the method before the diag variable check and before the
        // change notification.
        if (utils.MotionUtils.DeleteAxisVariable(axisToRemove.Name) != ZalveLia_RESULT.IsgResOk)
        {
          Logger.Error("RemoveAxis failed to remove AXIS_REF variable!");
          return false;
        }

        // The diag variable is removed only when the base class reports it is no longer needed.
        if (ShouldDeleteMotionEngineDiagVariable())
        {
          utils.MotionUtils.DeleteMotionEngineDiagVariable();
        }

        // Notify the config is dirty
        NotifyConfigurationChange(CIPConfig);
        return true;
      }
      return false;
    }

    public void InitializeEmptyAxisNode(TreeNode motionNode)
    {
      // Rebuilding starts from an empty list so that list index and logical id stay equal.
      ptoAxisNodeList.Clear();
      string label = PresentationAndUIRes.DeviceInfoTreeNewAxisCaption;
      
      // The count comes from MotionConfigPresenter, not from this class's NumAxisSupported
      // property.
      for (ushort i = 0; i < MotionConfigPresenter.Instance.NumAxisSupported; i++)
      {
        string name = PTOAxis + i;
        DeviceInfoTreeTagAxis tag = new DeviceInfoTreeTagAxis(CIPConfig.CIPInstance(), "Coll_RACD_acf.ctrlcfg_CCW.ctrl_motion", SuperTDBConstants.CAT_Axis);
        tag.AxisLogicalId = i;
        // Each node has the key "PTOAxis" plus its index, the new-axis caption as its label, and a
        // tag carrying its logical id.
        TreeNode axisNode = motionNode.AddChild(name, label, tag);
        ptoAxisNodeList.Add(axisNode);
      }
    }

    /// <summary>
    /// Update the axis name
    /// </summary>
    /// <param name="target">The axis tree node</param>
    /// <param name="name">The new name</param>
    /// <returns>A string contains the error message if any</returns>
    public string UpdateAxisName(TreeNode target, string name)
    {
      string message = null;

      // If two nodes have the same text, don't do anything
      if (target.Text == name)
      {
        // An unchanged name returns null at once, so renaming to the current text never fails
        // validation as a duplicate.
        return null;
      }

      // A non-null message means the name is rejected, and it is passed back to the caller as is.
      message = ValidateAxisName(name);

      if (message != null)
      {
        return message;
      }
      DeviceInfoTreeTagAxis axis = target.Tag as DeviceInfoTreeTagAxis;
      if (axis != null)
      {
        if (!axis.AxisNodeConfigured)
        {
          // A failed create also returns null from this method. In that case AxisNodeConfigured
          // stays false.
          if (CreateAxis(target, name) is CIPMotion.Axis)
          {
            axis.AxisNodeConfigured = true;
          }
        }
        else
        {
          RenameAxis(target, name);
        }
      }

      return message;
    }

    /// <summary>
    /// Update the axis node label only
    /// </summary>
    /// <param name="motionNode">The motion tree node that's the parent to all axes</param>
    /// <param name="logicalId">The logical id of the axis</param>
    public bool UpdateAxisNodeLabel(TreeNode motionNode, int logicalId)
    {
      // Only the first configured node with a matching id whose variable rename succeeds returns
      // true. A failed rename lets the loop go on.
      foreach (TreeNode treenode in motionNode.Nodes)
      {
        DeviceInfoTreeTagAxis tag = treenode.Tag as DeviceInfoTreeTagAxis;
        if (tag != null)
        {
          if (tag.AxisNodeConfigured && tag.AxisLogicalId == logicalId)
          {
            // Locate the actual CIPMotion.Axis
            CIPMotion.Axis axisTo2Validate = CIPConfig.ConfiguredAxis.Find(delegate(CIPMotion.Axis a)
            {
              return a.LogicalAxisId == logicalId;
            });

            if (axisTo2Validate != null)
            {
              ICCWShellUtilities utils = CCWSingleton.Instance.GetServiceProvider(CCWSingleton.Provider_CCWShellUtilities) as ICCWShellUtilities;
              if (utils != null)
              {
                // The node text holds the old variable name and CIPMotion holds the new one. The
                // tree changes only after the variable rename succeeds.
                if (utils.MotionUtils.ChangeAxisVariableName(treenode.Text, axisTo2Validate.Name) == ZalveLia_RESULT.IsgResOk)
                {
                  treenode.Text = axisTo2Validate.Name;
                  UpdateAxisNodeName(treenode, axisTo2Validate.Name);

                  NotifyConfigurationChange(this.CIPConfig);
                  // Raises the name-changed notification with the logical id of the renamed axis.
                  OnAxisNameChanged(axisTo2Validate.LogicalAxisId);

                  return true;
                }
              }
            }
          }
        }
      }
      return false;
    }

    public CIPMotion.Axis GetConfiguredAxis(ushort logicalAxisId)
    {
      return CIPConfig.GetConfiguredAxis(logicalAxisId);
    }

    public string[] GetAvailablePTOs()
    {
      return CIPConfig.GetAvailablePTOs();
    }

    #region helper functions

    /// <summary>
    /// Rename an axis that has already been created: both the AXIS_REF variable and the axis under Device Info
    /// </summary>
    /// <param name="target">The axis tree node</param>
    /// <param name="name">The new name</param>
    private void RenameAxis(TreeNode target, string name)
    {
      if (CIPConfig == null)
      {
        return;
      }

      DeviceInfoTreeTagAxis axis = target.Tag as DeviceInfoTreeTagAxis;
      // Locate the actual CIPMotion.Axis
      if (axis != null && axis.AxisNodeConfigured)
      {
        CIPMotion.Axis axisToRenam = CIPConfig.GetConfiguredAxis(axis.AxisLogicalId);

        if (axisToRenam != null)  // has been created
        {
          //Modify the AXIS_REF variable name
          ZalveLia_RESULT result = ZalveLia_RESULT.IsgResOk;
          ICCWShellUtilities utils = CCWSingleton.Instance.GetServiceProvider(CCWSingleton.Provider_CCWShellUtilities) as ICCWShellUtilities;

          if (utils != null)
          {
            result = utils.MotionUtils.ChangeAxisVariableName(axisToRenam.Name, name);
          }

          // With AlreadyExist the variable stays as it was, and the axis name, node and dirty flag
          // are left untouched. Only Ok applies the change. Without the utilities service, result
          // stays Ok and only the local name changes.
          if (result == ZalveLia_RESULT.IsgResOk || result == ZalveLia_RESULT.IsgResAlreadyExist)
          {
            if (result != ZalveLia_RESULT.IsgResAlreadyExist)
            {
              axisToRenam.Name = name;
              UpdateAxisNodeName(target, name);

              // Notify the config is dirty
              NotifyConfigurationChange(CIPConfig);
            }
          }
        }
      }
    }

    private void AddAxisChildNodes(TreeNode axisnode)
    {
      // This direct cast throws if the tag is of another type.
      DeviceInfoTreeTagAxis parentTag = (DeviceInfoTreeTagAxis)axisnode.Tag;

      // Adds five children in a fixed order: General, Motor, Limits, Dynamics and Homing. Each is
      // keyed by its name and labelled with its resource text.
      string description = PresentationAndUIRes.MotionAxisConfigNodeGeneral;
      DeviceInfoTreeTagAxisConfig TagGeneral = new DeviceInfoTreeTagAxisConfig(parentTag, "Coll_RACD_acf.ctrlcfg_CCW.ctrl_motion_general", SuperTDBConstants.CAT_MotionAxisGeneral, "General", description);
      axisnode.AddChild(TagGeneral.Name, TagGeneral.Description, TagGeneral);

      description = PresentationAndUIRes.MotionAxisConfigNodeMotor;
      DeviceInfoTreeTagAxisConfig TagMotor = new DeviceInfoTreeTagAxisConfig(parentTag, "Coll_RACD_acf.ctrlcfg_CCW.ctrl_motion_load", SuperTDBConstants.CAT_MotionAxisMotorLoad, "Motor", description);
      axisnode.AddChild(TagMotor.Name, TagMotor.Description, TagMotor);

      description = PresentationAndUIRes.MotionAxisConfigNodeLimits;
      DeviceInfoTreeTagAxisConfig TagLimit = new DeviceInfoTreeTagAxisConfig(parentTag, "Coll_RACD_acf.ctrlcfg_CCW.ctrl_motion_limit", SuperTDBConstants.CAT_MotionAxisLimits, "Limits", description);
      axisnode.AddChild(TagLimit.Name, TagLimit.Description, TagLimit);

      description = PresentationAndUIRes.MotionAxisConfigNodeDynamics;
      DeviceInfoTreeTagAxisConfig TagDynamics = new DeviceInfoTreeTagAxisConfig(parentTag, "Coll_RACD_acf.ctrlcfg_CCW.ctrl_motion_dynamic", SuperTDBConstants.CAT_MotionAxisDynamics, "Dynamics", description);
      axisnode.AddChild(TagDynamics.Name, TagDynamics.Description, TagDynamics);

      description = PresentationAndUIRes.MotionAxisConfigNodeHoming;
      DeviceInfoTreeTagAxisConfig TagHomming = new DeviceInfoTreeTagAxisConfig(parentTag, "Coll_RACD_acf.ctrlcfg_CCW.ctrl_motion_homing", SuperTDBConstants.CAT_MotionAxisHoming, "Homing", description);
      axisnode.AddChild(TagHomming.Name, TagHomming.Description, TagHomming);
    }

    private string ValidateAxisName(string name)
    {
      // The IEC 61131 syntax check runs first. The duplicate checks below run only for a
      // syntactically valid name.
      string message = MotionValidators.ValidateIEC61131Name(name);

      if (message == null)
      {
        bool varExists = false;
        CIPMotion.Axis axisTo2Validate = CIPConfig.GetConfiguredAxis(name);

        // We must check whether a Global_Var has already been created using this name in \Settings\Variables
        ICCWShellUtilities utils = CCWSingleton.Instance.GetServiceProvider(CCWSingleton.Provider_CCWShellUtilities) as ICCWShellUtilities;
        if (utils != null)
        {
          // Finds a same-named variable in the resource, apart from configured axes.
          varExists = Micro800Utility.VariableExistsInResource(name);

          // Also rejects the name when the shell reports that a variable of the axis data type
          // cannot be created under it.
          if(!ValidateVariablesCanCreate(name, utils, utils.MotionUtils.Axis_DataType_Name))
          {
            message = PresentationAndUIRes.MotionAxisConfigNameAlreadyExists;
          }
        }
        else
        {
          Logger.Error("Failed to get ICCWShellUtilities for validation!");
        }

        // A name already used by a configured axis or an existing variable is rejected. Without
        // the utilities service, only the configured-axis check applies.
        if (axisTo2Validate != null || varExists)
        {
          message = PresentationAndUIRes.MotionAxisConfigNameAlreadyExists;
        }
      }

      return message;
    }

    #endregion

    /// <summary>
    /// The format text for default axis names comes from the resources.
    /// </summary>
    protected override string GetDefaultAxisNameFormat()
    {
      return PresentationAndUIRes.MotionDefaultAxisName;
    }

    protected override string GetGeneralPageHelpTopic()
    {
      // Gives the same help topic that AddAxisChildNodes assigns to the General child node.
      return "Coll_RACD_acf.ctrlcfg_CCW.ctrl_motion_general";
    }
  }

  /// <summary>
  /// Carries the logical id of the axis whose name changed.
  /// </summary>
  public class AxisNameChangedEventArgs : EventArgs
  {
    public int LogicalId;

    public AxisNameChangedEventArgs()
      :base()
    {
      // Starts at -1. Logical ids are ushort values, so -1 never matches a real axis.
      this.LogicalId = -1;
    }
  }
}
