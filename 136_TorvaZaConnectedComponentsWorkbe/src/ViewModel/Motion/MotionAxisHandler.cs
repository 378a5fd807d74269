/*
 * Serves as the base for motion axis handlers. It produces unique default axis names, checks
 * whether a variable may be created, renames axis tree nodes and relays configuration and rename
 * notifications. Device info is fetched on first use through an overridable hook and then reused.
 * Axis names from both the standard and function-block motion objects are collected in lowercase
 * for the name checks. Subclasses supply the name format and the axis loading, since the base
 * versions throw.
 */
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Diagnostics;
using SELDALOR.Micro800.Motion;
using SELDALOR.Logger;
using System.Resources;
using SELDALOR.Micro800.Globalization;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;

namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.ViewModel.Motion
{
    public  abstract class MotionAxisHandler
    {
        private IDeviceInfo deviceInfo_;
        /// <summary>
        /// Calls GetDeviceInfo only while the cached value is null, so an override of that method
        /// is normally consulted once per instance.
        /// </summary>
        private IDeviceInfo DeviceInfoInstance
        {
            get
            {
                if (this.deviceInfo_ == null)
                {
                    this.deviceInfo_ = GetDeviceInfo();
                }

                return this.deviceInfo_;
            }
        }

        private static CCWLogger logger;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        protected static CCWLogger Logger
        {
            get
            {
                if (logger == null)
                {
                    logger = CCWLogger.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
                }
                return logger;
            }
        }

        protected CIPFile cipObject = null;
        public void ResetConfigObjects()
        {
            this.cipObject = null;
        }

        /// <summary>
        /// Finds the smallest number, starting at 1, whose formatted name collides with no
        /// configured name. Any collision bumps the number and restarts the scan, because i = -1
        /// becomes 0 after ++i. For example, a format like "Axis{0}" with names "axis1" and "axis2"
        /// moves from 1 to 2 to 3 and returns "Axis3". An empty list returns the name for 1.
        /// </summary>
        public string GetDefaultAxisName()
        {
            int startNum = 1;
            string format = GetDefaultAxisNameFormat();

            List<string> axisNameList = GetAxisNameList();
            for (int i = 0; i < axisNameList.Count; ++i)
            {
                if (IsAxisNameAvailable(axisNameList[i], string.Format(format, startNum)))
                {
                    continue;
                }

                ++startNum;
                i = -1;
            }
            return string.Format(format, startNum);
        }

        /// <summary>
        /// The base rule treats names as colliding when they match ignoring case; overrides can
        /// change what counts as a clash.
        /// </summary>
        protected virtual bool IsAxisNameAvailable(string configuredName, string axisName)
        {
            return String.Equals(configuredName, axisName, StringComparison.OrdinalIgnoreCase) == false;
        }

        /// <summary>
        /// Returns true only when the utility reports TRUE with an empty message and the name
        /// differs from the motion engine diagnostic variable. A message that comes with TRUE is
        /// logged as a warning and still blocks creation; any other result logs the message as an
        /// error.
        /// </summary>
        protected bool ValidateVariablesCanCreate(string varName, ICCWShellUtilities utils, string varDataType)
        {
            string msg;
            if (SELDALOR.CCWShellUtilities.Micro800Utility.ValidateVariableCreation(varName, varDataType, out msg) == ZalveLia_RESULT.TRUE)
            {
                if (string.IsNullOrEmpty(msg) == false)
                {
                    Logger.Warn(msg);
                    return false;
                }
                else if (varName == utils.MotionUtils.Motion_Engine_Diag_Variable_Name)
                {
                    return false;
                }
            }
            else
            {
                Logger.Error(msg);
                return false;
            }
            return true;
        }

        public event AxisNameChangedEventHandler AxisNameChanged;

        /// <summary>
        /// A null node is ignored. The node's Name becomes a backslash path built from the parent's
        /// Name, and only direct children get their Name rebuilt from their Text, so deeper
        /// descendants keep their previous prefixes.
        /// </summary>
        public void UpdateAxisNodeName(TreeNode node, string name)
        {
            if (null != node)
            {
                DeviceInfoTreeTagAxis tagAxis = node.Tag as DeviceInfoTreeTagAxis;
                if (tagAxis != null)
                {
                    tagAxis.AxisName = name;
                    tagAxis.HelpTopic = this.GetGeneralPageHelpTopic();
                }
                

                if (node.Parent != null)
                {
                    node.Name = node.Parent.Name + "\\" + name;
                }
                else
                {
                    node.Name = name;
                }
                
                foreach (TreeNode child in node.Nodes)
                {
                    child.Name = node.Name + "\\" + child.Text;
                }
            }
        }

        protected virtual string GetGeneralPageHelpTopic()
        { 
            return string.Empty;
        }

        protected void NotifyConfigurationChange(ICIPConfigObject cfgObject)
        {
            DeviceInfoInstance.EditedConfiguationChanged(cfgObject);
        }

        /// <summary>
        /// Raised only when at least one handler is subscribed.
        /// </summary>
        protected void OnAxisNameChanged(ushort axisId)
        {
            if (AxisNameChanged != null)
                AxisNameChanged(axisId);
        }

        /// <summary>
        /// Either motion object may be absent and then adds no names; lowercasing matches the
        /// case-insensitive comparison used when checking names.
        /// </summary>
        protected virtual List<string> GetAxisNameList()
        {
            List<string> axisNameList = new List<string>();
            CIPMotion cipMotion = DeviceInfoInstance.FindObject<CIPMotion>(SuperTDBConstants.GUID_CIPMotion);
            if (cipMotion != null)
            {
                axisNameList.AddRange(cipMotion.ConfiguredAxis.Select(axis => axis.Name.ToLowerInvariant()).ToList());
            }

            CIPFBMotion cipFBMotion = DeviceInfoInstance.FindObject<CIPFBMotion>(SuperTDBConstants.GUID_CIPFBMotion);
            if (cipFBMotion != null)
            {
                axisNameList.AddRange(cipFBMotion.ConfiguredFBAxis.Select(axis => axis.Name.ToLowerInvariant()).ToList());
            }

            return axisNameList;
        }

        protected virtual IDeviceInfo GetDeviceInfo()
        {
            return DeviceInfo.Instance;
        }
        /// <summary>
        /// Returns true when neither motion object holds a configured axis, which includes the case
        /// where both objects are missing.
        /// </summary>
        protected bool ShouldDeleteMotionEngineDiagVariable()
        {
            int count = 0;

            CIPFBMotion cipFbMotion = DeviceInfo.Instance.FindObject<CIPFBMotion>(SuperTDBConstants.GUID_CIPFBMotion);
            if (cipFbMotion != null)
            {
                count += cipFbMotion.ConfiguredFBAxis.Count;
            }

            CIPMotion cipMotion = DeviceInfo.Instance.FindObject<CIPMotion>(SuperTDBConstants.GUID_CIPMotion);
            if (cipMotion != null)
            {
                count += cipMotion.ConfiguredAxis.Count;
            }

            return (count == 0);
        }

        /// <summary>
        /// Must be overridden with a composite format string that takes the number as argument {0}.
        /// </summary>
        protected virtual string GetDefaultAxisNameFormat()
        {
            throw new System.NotImplementedException();
        }
        public virtual void LoadConfiguredAxis(TreeNode node)
        {
            throw new System.NotImplementedException();
        }
    }
}
