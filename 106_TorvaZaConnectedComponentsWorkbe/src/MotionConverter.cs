using System;
using System.Collections.Generic;
using System.Linq;

using TorvaZa.ConnectedComponentsWorkbench.CCWUtilities;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
using TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface;
using CIPMotionClass = SELDALOR.Micro800.Motion.CIPMotion;

namespace TorvaZa.ConnectedComponentsWorkbench.ControllerChange
{
    public class MotionConverter : FeatureConverterBase
    {
        #region Public Method

        public MotionConverter()
        {
        }

        public override List<OutputMessage> Convert(ControllerFeature feature, ControllerConfiguration srcConfig, ref ControllerConfiguration destConfig)
        {
            //Clear the message list
            outputMsgs.Clear();

            CIPMotionClass CIPMotionConfig = srcConfig.GetConfigObject(SuperTDBConstants.GUID_CIPMotion) as CIPMotionClass;
            if (null == CIPMotionConfig)
            {
                return outputMsgs;
            }

            int supportedAxisCount = MotionConfigPresenter.Instance.NumAxisSupported;
            // The order in which axes are created follows priority group, not LogicalAxisId; their
            // ids come from GetLogicalAxisIdForTargetAxis.
            List<CIPMotionClass.Axis> targetAxisList = GetTargetAxisList(CIPMotionConfig.ConfiguredAxis, ref outputMsgs);

            foreach (var axis in targetAxisList)
            {
                ushort LogicalAxisId = GetLogicalAxisIdForTargetAxis(targetAxisList, axis);

                CIPMotionClass.Axis newAxis = MotionConfigPresenter.Instance.CreateAxis(axis.Name, LogicalAxisId);
                CIPMotionClass.PTO pto = axis.Pto;
                // Channel ids 0 to NumAxisSupported-1 are valid on the new controller; an
                // out-of-range channel keeps the channel chosen by CreateAxis, then the PTO
                // settings are still copied over.
                if (pto.MotionPtoId < supportedAxisCount)
                {
                    newAxis.ChangePTOChannel(pto.MotionPtoId.ToString());
                }
                newAxis.Pto.Copy(pto);

                // Keep the axis unassigned if it was unassigned before
                if (axis.IsAxisUnAssigned)
                {
                    newAxis.IsAxisUnAssigned = true;
                }

            }

            // The interval is written into the working configuration rather than destConfig.
            CIPMotionClass target = ControllerChangeHelper.GetWorkingConfigObject(SuperTDBConstants.GUID_CIPMotion) as CIPMotionClass;
            if (null != target)
            {
                target.McEngInterval = CIPMotionConfig.McEngInterval;
            }

            //Need to select an axis node on tree, or it will lead to popup error when clicking on output window
            MotionConfigPresenter.Instance.ReloadMotionNode();

            return outputMsgs;
        }

        #endregion
        #region Private Methods

        /// <summary>
        /// Returns the axis's position when the list is sorted by LogicalAxisId, renumbering ids
        /// into a compact range; for example, ids 3, 7, 9 become 0, 1, 2.
        /// </summary>
        private ushort GetLogicalAxisIdForTargetAxis(List<CIPMotionClass.Axis> targetAxisList, CIPMotionClass.Axis targetAxis)
        {
            //make a copy
            List<CIPMotionClass.Axis> srcList = targetAxisList.ConvertAll(new Converter<CIPMotionClass.Axis, CIPMotionClass.Axis>((axis) => { return axis.DeepCopy(); }));
            //sort by LogicalAxisId
            List<CIPMotionClass.Axis> axisList = srcList.OrderBy(o => o.LogicalAxisId).ToList();

            ushort index = 0;
            foreach (CIPMotionClass.Axis axis in axisList)
            {
                if (axis.LogicalAxisId == targetAxis.LogicalAxisId)
                {
                    return index;
                }
                ++index;
            }

            // Reached only if targetAxis is not in the list, which falls back to 0.
            return 0;
        }

        private List<CIPMotionClass.Axis> GetTargetAxisList(List<CIPMotionClass.Axis> AxisList, ref List<OutputMessage> outputMsgs)
        {
            // A null result would make the foreach in Convert throw; Convert always passes a
            // non-null message list, so only a null ConfiguredAxis reaches this.
            if (AxisList == null || outputMsgs == null)
            {
                return null;
            }

            List<CIPMotionClass.Axis> targetAxisList = new List<CIPMotionClass.Axis>();
            var localOutputMsgs = outputMsgs;

            int supportedAxisCount = MotionConfigPresenter.Instance.NumAxisSupported;

            //create a copy
            List<CIPMotionClass.Axis> copyList = AxisList.ConvertAll(new Converter<CIPMotionClass.Axis, CIPMotionClass.Axis>((axis) => { return axis.DeepCopy(); }));

            //if a axis was Assigned,
            //case 1: its PTO is in the supported channel range;
            targetAxisList.AddRange(copyList.FindAll(axis => { return !axis.IsAxisUnAssigned && axis.Pto.MotionPtoId < supportedAxisCount; }));
            //remove those axis from input list
            RemoveSpecificAxisList(copyList, targetAxisList);

            //case 2: its PTO is NOT in the supported channel range
            List<CIPMotionClass.Axis> nonSupportedList = copyList.FindAll(axis => { return !axis.IsAxisUnAssigned && !(axis.Pto.MotionPtoId < supportedAxisCount); });
            // Second priority: assigned axes on unsupported channels fill the remaining slots and
            // are marked unassigned in the copy.
            AddAxisToTarget(nonSupportedList, ref targetAxisList, true);
            //remove those axis from input list
            RemoveSpecificAxisList(copyList, nonSupportedList);
            
            //if a axis was UnAssigned, set it to Unassigned. But for safety reasons, we need to control it total amount
            List<CIPMotionClass.Axis> unAssList = copyList.FindAll(axis => { return axis.IsAxisUnAssigned; });
            // Axes that were already unassigned come last and get only what is left of the count.
            AddAxisToTarget(unAssList, ref targetAxisList, false);

            //axes that will be kept in the new controller
            List<CIPMotionClass.Axis> redundantAxisList = new List<CIPMotionClass.Axis>();

            //compare and find axes that will be deleted
            string undeletableAxis = string.Empty;
            foreach (var axis in AxisList)
            {
                // Matched by Name, because targetAxisList holds deep copies and reference equality
                // with the originals would never succeed.
                if (targetAxisList.Exists(ax => ax.Name == axis.Name))
                {
                    redundantAxisList.Add(axis);
                }
                else
                {
                    // Any source axis whose name is missing from the target list was dropped by
                    // the count cap and is reported in the warning.
                    undeletableAxis += axis.Name + ", ";
                }
            }

            // put out warning messages if found any axis will be deleted in controller change 
            if (!string.IsNullOrEmpty(undeletableAxis))
            {
                char[] charList = new char[] { ',', ' ' };
                localOutputMsgs.Add(new OutputMessage(String.Format(SELDALOR.Micro800.Globalization.PresentationAndUIRes.ControllerChangeDeleteAxisWarningMessage, undeletableAxis.TrimEnd(charList)), MessageType.WarningMessage));
            }

            // This returns the original source axes that survived, not the copies, so Convert
            // reads their untouched Pto and IsAxisUnAssigned; the forced unassign set on copies in
            // AddAxisToTarget does not reach Convert.
            return redundantAxisList;
        }

        private void RemoveSpecificAxisList(List<CIPMotionClass.Axis> sourceAxisList, List<CIPMotionClass.Axis> targetAxisList)
        {
            //set param check
            if (sourceAxisList == null || !sourceAxisList.Any())
            {
                return;
            }

            if (targetAxisList == null || !targetAxisList.Any())
            {
                return;
            }

            foreach (var axis in targetAxisList)
            {
                // List.Remove uses reference equality here; this works because both lists hold the
                // same copy objects.
                sourceAxisList.Remove(axis);
            }
        }

        private void AddAxisToTarget(List<CIPMotionClass.Axis> srcList, ref List<CIPMotionClass.Axis> targetAxisList, bool forceUnassign)
        {
            int supportedAxisCount = MotionConfigPresenter.Instance.NumAxisSupported;

            //sort srclist by logicalID
            List<CIPMotionClass.Axis> axisList = srcList.OrderBy(o => o.LogicalAxisId).ToList();

            //add to target axis list
            foreach (var axis in axisList)
            {
                //do add
                if (targetAxisList.Count < supportedAxisCount)
                {
                    if (forceUnassign && axis.Pto.MotionPtoId >= supportedAxisCount)
                    {
                        //Change unassigned status from assigned to unassigned
                        axis.IsAxisUnAssigned = true;
                    }

                    targetAxisList.Add(axis);
                }            
            }
        }

        #endregion
    }
}
