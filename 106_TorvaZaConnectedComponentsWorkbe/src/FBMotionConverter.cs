#region

using System.Collections.Generic;
using System.Linq;
using TorvaZa.ConnectedComponentsWorkbench.CCWUtilities;
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
using SELDALOR.Micro800.Motion;
using System;

#endregion

namespace TorvaZa.ConnectedComponentsWorkbench.ControllerChange
{
    /// <summary>
    /// This class is the converter for Motion function block.
    /// When an 845/855 controller with FB Axis configured exists, converting FB motion will cause confusion when
    /// converting to a controller that supports Feedback only because the target controller now has HSC Feedback mode configurable.
    /// To remove ambiguity, we simply discard FB Axes for all controller conversion.
    /// </summary>
    public class FBMotionConverter : FeatureConverterBase
    {
        /// <summary>
        /// Convert the configuration for the whole destination configuration object according to the conversion rules.
        /// </summary>
        /// <returns> The string that error and warning conversion messages. </returns>
        public override List<OutputMessage> Convert(ControllerFeature feature, ControllerConfiguration srcConfig, ref ControllerConfiguration destConfig)
        {
            // outputMsgs is an instance field returned by reference, so it is cleared per call and
            // a later call empties an earlier result.
            outputMsgs.Clear();

            // Without an FB motion object in the source there is nothing to carry over and no
            // messages.
            CIPFBMotion srcCIPFBMotionCopy = srcConfig.CIPObjects.FirstOrDefault(obj => obj.GetGuid() == SuperTDBConstants.GUID_CIPFBMotion) as CIPFBMotion;

            // Cannot find the FB Motion cip object.
            if (srcCIPFBMotionCopy == null)
            {
                return outputMsgs;
            }

            // Destination motion is looked up in the live device model (instance 0xFFFF) instead
            // of in destConfig.
            CIPMotion destMotion = DeviceInfo.Instance.FindObject(SuperTDBConstants.GUID_CIPMotion, 0xFFFF) as CIPMotion;
            CIPMotion srcMotion = srcConfig.CIPObjects.FirstOrDefault(obj => obj.GetGuid() == SuperTDBConstants.GUID_CIPMotion) as CIPMotion;

            // Copy McEngInterval from the source FB motion to destMotion when the source has no motion object.
            if (srcMotion == null && destMotion != null)
            {
                // The engine interval is kept only when the source had no plain motion object
                // whose own interval would apply.
                destMotion.McEngInterval = srcCIPFBMotionCopy.McEngInterval;
            }

            // Deep copy so clearing axes does not change the cached source configuration.
            srcCIPFBMotionCopy = srcCIPFBMotionCopy.DeepCopy() as CIPFBMotion;
            srcCIPFBMotionCopy.ClearFBAxis();
            destConfig.CIPObjects.Add(srcCIPFBMotionCopy);

            return outputMsgs;
        }
    }
}
