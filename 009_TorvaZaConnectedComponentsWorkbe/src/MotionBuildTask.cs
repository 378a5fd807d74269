/*
 * Serves as a base for motion build tasks. The constructor fetches the motion CIP object through
 * BuildTaskHelper into the shared cipObject field, and the protected helpers pass motion-support
 * queries on to BuildTaskHelper. Execute is not overridden, so it returns the base class's null.
 */
using SELDALOR.Micro800.Motion;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;

namespace TorvaZa.ConnectedComponentsWorkbench.BuildTask
{
    public class MotionBuildTask : Micro800BuildTask
    {
        /// <summary>
        /// Null when the fetched object is not a CIPMotion.
        /// </summary>
        protected CIPMotion CIPMotion { get { return this.cipObject as CIPMotion; } }

        public MotionBuildTask()
        {
            this.cipObject = BuildTaskHelper.GetCIPObject(SuperTDBConstants.GUID_CIPMotion);
        }

        protected bool IsMotionSupported()
        {
            return BuildTaskHelper.IsMotionSupported();
        }

        protected bool IsFeedbackMotionSupported()
        {
            return BuildTaskHelper.IsFeedbackMotionSupported();
        }
    }
}
