using System;

using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
using PPICDConstants = TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata.PPICDConstants;

namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel
{
    /// <summary>
    /// Consumes IUPModule to create a related MotionHSCApplicationCIP object.
    /// </summary>
    internal class UPMotionHSCApplicationCIPCreator : IUPCIPCreator
    {
        /// <summary>
        /// Check if the given module does meet the condition that can create MotionHSCApplicationCIP object.
        /// </summary>
        /// <param name="upModule">unversal ported module</param>
        /// <returns>true if the upModule does meet the condition, otherwise false</returns>
        public bool VerifyCondition(IUPModule upModule)
        {
            // Both the module must be a counter type and the controller must support the counter
            // config page.
            return PPICDConstants.IsUPHSC((ushort)upModule.PhysicalID)
                   && SuperTDB.Instance.IsHSCConfigPageSupported;
        }

        /// <summary>
        /// Adds an axis to MotionHscApplication CIP Object according to the HSC mode that the controller supports.
        /// </summary>
        /// <param name="iUp">The univial port module</param>
        /// <param name="slot">The slot</param>
        public void AddCIPObject(IUPModule iUp, int slot)
        {
            // AddCIPObject does not call VerifyCondition, so callers must check the module first.
            MotionHSCApplicationCIP motionHSCApplicationCIPObject = GetMotionHSCApplicationCIPObject();
            if (motionHSCApplicationCIPObject == null)
            {
                // Open old project, this cip object may not be found.
                motionHSCApplicationCIPObject = new MotionHSCApplicationCIP();

                // Don't forget to add the cip object to device information,in the old version, it's a fault when opening the project.
                GetDeviceInfo().SetObject(motionHSCApplicationCIPObject);
            }

            // Get working mode, HSC or FB
            eMotionHscMode workMode = this.GetHscWorkingMode(motionHSCApplicationCIPObject);
            // The axis is added with a mode chosen from what the controller supports and whether
            // another FB axis fits.
            motionHSCApplicationCIPObject.AddHscAxis(slot, workMode);

            // The HSC instruction counters of the slot are kept beside its axis.
            if (SuperTDB.Instance.IsHscInstructionModeSupported)
            {
                HSCInstructionsCIP hscInstructions = GetDeviceInfo().FindObject<HSCInstructionsCIP>(SuperTDBConstants.GUID_HSCInstructionCIP);
                if (hscInstructions == null)
                {
                    hscInstructions = new HSCInstructionsCIP();
                    GetDeviceInfo().SetObject(hscInstructions);
                }

                hscInstructions.AddHscInstruction(slot, workMode);
            }
        }

        /// <summary>
        /// Remove the specified axis from Motion Control Application CIP instance.
        /// </summary>
        /// <param name="iUp">The UPort module</param>
        /// <param name="slot">The slot</param>
        public void RemoveCIPObject(IUPModule iUp, int slot)
        {
            // Modules that fail the check never got an axis, so there is nothing to remove.
            if (!VerifyCondition(iUp))
            {
                return;
            }

            RemoveHSCAxis(slot);
        }

        /// <summary>
        /// Gets the device information for the controller.
        /// </summary>
        /// <returns>The device information</returns>
        protected virtual IDeviceInfo GetDeviceInfo()
        {
            // Virtual so a subclass can supply another device information source.
            return DeviceInfo.Instance;
        }

        /// <summary>
        /// Remove HSC Axis from Hsc application.
        /// </summary>
        /// <param name="slot">The slot</param>
        protected virtual void RemoveHSCAxis(int slot)
        {
            MotionHSCApplicationCIP motionHSCApplicationCIP = this.GetMotionHSCApplicationCIPObject();
            // Removal does nothing if the object is absent, unlike adding, which creates it.
            if (motionHSCApplicationCIP != null)
            {
                motionHSCApplicationCIP.RemoveHscAxis(slot);
            }

            HSCInstructionsCIP hscInstructions = GetDeviceInfo().FindObject<HSCInstructionsCIP>(SuperTDBConstants.GUID_HSCInstructionCIP);
            if (hscInstructions != null)
            {
                hscInstructions.RemoveHscInstruction(slot);
            }
        }

        /// <summary>
        /// Gets HSC working mode.
        /// </summary>
        private eMotionHscMode GetHscWorkingMode(MotionHSCApplicationCIP motionModeConfig)
        {
            eMotionHscMode workMode = eMotionHscMode.FBMotion;

            eControllerSupportHSCMode controllerHSCMode = SuperTDB.Instance.CurrentControllerSupportHSCMode;
            // A controller that supports only identification always gets that mode, even if FB
            // axes have room.
            if (controllerHSCMode == eControllerSupportHSCMode.Identification)
            {
                return eMotionHscMode.Identification;
            }

            // FB motion is used while the object can still take an FB axis.
            if (motionModeConfig.CanAddFBAxis)
            {
                return workMode;
            }

            // When FB axes are full, a simple-mode controller falls back to identification; any
            // other controller mode throws.
            if (controllerHSCMode == eControllerSupportHSCMode.Simple)
            {
                return eMotionHscMode.Identification;
            }

            throw new Exception("Other mode is not implemented.");
        }

        /// <summary>
        /// Gets Motion HSC Application CIP Object from device information.
        /// </summary>
        /// <returns>The instance of MotionHSCApplicationCIP</returns>
        private MotionHSCApplicationCIP GetMotionHSCApplicationCIPObject()
        {
            // find the MotionHSCApplicationCIP Object to get the hsc mode is FB or not
            MotionHSCApplicationCIP motionHSCApplicationCIPObject = this.GetDeviceInfo().FindObject<MotionHSCApplicationCIP>(SuperTDBConstants.GUID_MotionHSCApplicationCIP);
            return motionHSCApplicationCIPObject;
        }
    }
}
