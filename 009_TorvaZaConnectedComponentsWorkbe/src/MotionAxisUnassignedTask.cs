/*
 * Build task that warns about each configured motion axis that is not assigned. Execute returns
 * null when motion is unsupported. Otherwise it builds one MotionBuildError warning per unassigned
 * axis, pointed at that axis's general configuration node.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
using static SELDALOR.Micro800.Motion.CIPMotion;
using SELDALOR.Micro800.Globalization;

namespace TorvaZa.ConnectedComponentsWorkbench.BuildTask
{
    /// <summary>
    /// Axis unassigned warning build task
    /// </summary>
    [Export(typeof(ICCWBuildTask))]
    public class MotionAxisUnassignedTask : MotionBuildTask
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public MotionAxisUnassignedTask()
            : base()
        {
        }

        /// <summary>
        /// Execute the build task for unassigned axis warnings
        /// </summary>
        /// <returns>the build warnings, or null if motion is not supported</returns>
        public override List<CCWBuildError> Execute()
        {
            // Returns null here but an empty list when motion is supported and no axis is
            // unassigned.
            if (!IsMotionSupported())
            {
                return null;
            }

            List<CCWBuildError> errList = new List<CCWBuildError>();

            foreach (Axis axis in CIPMotion.ConfiguredAxis)
            {
                // Assigned axes add nothing.
                if (axis.IsAxisUnAssigned)
                {
                    MotionBuildError error = new MotionBuildError();
                    error.AxisName = axis.Name;
                    error.NodeName = PresentationAndUIRes.MotionAxisConfigNodeGeneral;
                    error.Description = string.Format(PresentationAndUIRes.MotionAxisUnassignedWarningMessage, axis.Name);
                    error.Type = CCWBuildErrorType.BUILD_WARNING;
                    error.Navigate += new EventHandler(this.NavigateError);
                    // For an axis named "Axis1" the path is Motion, then Axis1, then the general
                    // node name, joined by backslashes. BuildTaskHelper.NavigateError passes a
                    // non-empty ErrorPath to the selection presenter for errors that do not
                    // navigate through a command.
                    error.ErrorPath = string.Format(@"{0}\{1}\{2}", "Motion", error.AxisName, error.NodeName);
                    errList.Add(error);
                }
            }
            return errList;
        }
    }
}
