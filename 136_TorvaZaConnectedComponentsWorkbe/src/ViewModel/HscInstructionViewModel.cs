namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.ViewModel
{
    using System;
    using System.Linq;
    using SELDALOR.Micro800.Globalization;
    using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
    using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
    using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;

    /// <summary>
    /// This class defines the view model for the HSC instruction.
    /// </summary>
    public class HscInstructionViewModel : CCWViewModelBase
    {
        /// <summary>
        /// HSC Counter 0.
        /// </summary>
        private HSCInstructionModeCounter hscInstructionModeCounterZero;

        /// <summary>
        /// HSC Counter 1.
        /// </summary>
        private HSCInstructionModeCounter hscInstructionModeCounterOne;        

        /// <summary>
        /// Counter 0.
        /// </summary>
        private const int CounterZero = 0;

        /// <summary>
        /// Counter 1.
        /// </summary>
        private const int CounterOne = 1;

        /// <summary>
        /// The minimum value for the device details
        /// </summary>
        private static uint minValue;

        /// <summary>
        /// The maximum value for the device details
        /// </summary>
        private static uint maxValue;

        /// <summary>
        /// The static wrapper for communication.
        /// </summary>
        private static IStaticWrapper wrapper = new StaticWrapper();

        /// <summary>
        /// HSC instruction info.
        /// </summary>
        private HSCInstructionInfo hscInstructionInfo;

        /// <summary>
        /// Revision of HSC.
        /// </summary>
        private int revision;

        /// <summary>
        /// Initializes a new instance of the HscInstructionViewModel class.
        /// </summary>
        public HscInstructionViewModel(int slot)
            : base()
        {
            // The revision is read in both constructors.
            UpdateHscInstructionInfo(slot);
            UpdateUPRevision(slot);
            SetEnableDirtyMonitor(true);
        }

        /// <summary>
        /// Initializes a new instance of the HscInstructionViewModel class.
        /// </summary>
        /// <param name="slot">The slot number</param>
        /// <param name="deviceInfo">Device info</param>
        /// <param name="connectedController">The connected controller</param>
        public HscInstructionViewModel(int slot, IDeviceInfo deviceInfo, SELDALOR.Micro800Controller.ConnectedController connectedController)
            : base()
        {
            // A device info that is not a DeviceInfo becomes null here, and the later lookups
            // would then fail.
            DeviceInfoInstance = deviceInfo as DeviceInfo;
            ConnectedControllerInstance = connectedController;
            UpdateHscInstructionInfo(slot);
            UpdateUPRevision(slot);
        }

        #region public property

        /// <summary>
        /// Gets current HSC instruction mode.
        /// </summary>
        public HSCInstructionInfo CurrentHscInstructionInfo
        {
            get
            {
                return hscInstructionInfo;
            }
        }

        /// <summary>
        /// Gets HSC Counter 0.
        /// </summary>
        public HSCInstructionModeCounter HscInstructionModeCounterZero
        {
            get
            {
                return hscInstructionModeCounterZero;
            }
        }

        /// <summary>
        /// Gets HSC Counter 1.
        /// </summary>
        public HSCInstructionModeCounter HscInstructionModeCounterOne
        {
            get
            {
                return hscInstructionModeCounterOne;
            }
        }

        /// <summary>
        /// Gets the working mode of current HSC instruction.
        /// </summary>
        public eMotionHscMode WorkingMode
        {
            get
            {
                // Throws when no instruction record exists for the slot.
                return CurrentHscInstructionInfo.HSCApplicationMode;
            }
        }

        #endregion

        /// <summary>
        /// Gets hscInstructionsCIP object on the tag configuration interface.
        /// </summary>
        public HSCInstructionsCIP HscInstructionsFile
        {
            get
            {
                return GetDeviceInfo().FindObject<HSCInstructionsCIP>(SuperTDBConstants.GUID_HSCInstructionCIP);
            }
        }

        /// <summary>
        /// Gets the Universal Port config object.
        /// </summary>
        private UniversalPortConfig UniversalPortConfigObject
        {
            get
            {
                return DeviceInfoInstance.FindObject<UniversalPortConfig>(SuperTDBConstants.GUID_UPConfig);
            }
        }

        /// <summary>
        /// Gets a value indicating whether the revision is two or not.
        /// </summary>
        public bool IsRevisionTwo
        {
            get
            {
                return revision == 2;
            }
        }

        #region protected methods

        /// <summary>
        /// Get the CIP device info for this controller.
        /// </summary>
        protected virtual IDeviceInfo GetDeviceInfo()
        {
            return DeviceInfoInstance;
        }

        /// <summary>
        /// The default set for the hsc instructions.
        /// </summary>
        /// <param name="sender">This event's sender.</param>
        /// <param name="e">Arguments of this event.</param>
        protected virtual void DefaultSetup(object sender, EventArgs e)
        {
        }

        #endregion

        #region public methods

        /// <summary>
        /// Get the HSCCounter with a specific counter Id.
        /// </summary>
        /// <param name="id">The hscInstructionMode counter's Id.</param>
        /// <returns>The required HSCInstructionModeCounter or null.</returns>
        public HSCInstructionModeCounter GetHscInstructionModeCounter(int id)
        {
            HSCInstructionModeCounter result = null;
            if (CurrentHscInstructionInfo != null)
            {
                // Returns null when there is no record for the slot or no counter with this id.
                result = CurrentHscInstructionInfo.HscInstructionModeCounters.FirstOrDefault(x => x.Id == id);
            }

            return result;
        }

        /// <summary>
        /// Update the hscInstruction info.
        /// </summary>
        /// <param name="slot">The slot number.</param>
        private void UpdateHscInstructionInfo(int slot)
        {
            if (HscInstructionsFile != null)
            {
                hscInstructionInfo = HscInstructionsFile.HscInstructionInfos.FirstOrDefault(xHsc => xHsc.SlotID == slot);
                hscInstructionModeCounterZero = GetHscInstructionModeCounter(CounterZero);
                hscInstructionModeCounterOne = GetHscInstructionModeCounter(CounterOne);
            }
        }

        /// <summary>
        /// Update the HSC revision.
        /// </summary>
        /// <param name="slot">The slot number.</param>
        private void UpdateUPRevision(int slot)
        {
            // Dirty tracking is paused so reading the revision does not mark the configuration as
            // changed.
            SetEnableDirtyMonitor(false);

            if (UniversalPortConfigObject != null)
            {
                try
                {
                    // The high byte of the module revision is the major revision; for example
                    // 0x0203 gives 2.
                    revision = UniversalPortConfigObject.Modules[slot - 1].Revision >> 8;
                }
                catch
                {
                    Logger.Error("The Index is out of the range");
                    // The exception is logged and rethrown, so dirty tracking is not switched back
                    // on when the read fails.
                    throw;
                }
            }

            SetEnableDirtyMonitor(true);
        }

        /// <summary>
        /// Resets the hsc instruction data to default factory value.
        /// </summary>
        public void ResetHscInstructionData()
        {
            if (hscInstructionModeCounterZero != null)
            {
                hscInstructionModeCounterZero.DefaultSet();
            }

            if (hscInstructionModeCounterOne != null)
            {
                hscInstructionModeCounterOne.DefaultSet();
            }
        }

        /// <summary>
        /// Disable the hsc instruction counters when they are no need any more.
        /// </summary>
        public void DisableHsccounters()
        {
            if (hscInstructionModeCounterZero != null)
            {
                hscInstructionModeCounterZero.Mode = PPICDConstants.HscInstructionDisabledCounterMode;
            }

            if (hscInstructionModeCounterOne != null)
            {
                hscInstructionModeCounterOne.Mode = PPICDConstants.HscInstructionDisabledCounterMode;
            }
        }

        /// <summary>
        /// Update the HSC Counter status
        /// </summary>
        public void UpdateHscCounterStatus()
        {
            // The presenter uses zero-based indexes, so slot 1 becomes 0.
            int slot = CurrentHscInstructionInfo.SlotID - 1;
            HscInstructionsCounterPresenter.Instance.UpdateHscInstructionsInfo(slot);
            // Counters are created for the instruction mode and removed for both pulse train
            // modes; other modes leave them as they are.
            if (WorkingMode == eMotionHscMode.HSCInstructionMode)
            {
                HscInstructionsCounterPresenter.Instance.CreateCounters(slot);
            }
            else if (WorkingMode == eMotionHscMode.MotionHSCModeWithPulseTrain
                || WorkingMode == eMotionHscMode.UserDefineFBModeWithPulseTrain)
            {
                HscInstructionsCounterPresenter.Instance.RemoveCounters(slot);
            }
        }
        #endregion

        #region static methods

        /// <summary>
        /// Validate the number of pulses for the HSC instructions
        /// </summary>
        /// <param name="value">The given value.</param>
        /// <param name="counterId">The id of the counter.</param>
        /// <returns>The validated value.</returns>
        public static string ValidateInstructionsNumberOfPulse(uint value, int counterId)
        {
            // The limits are kept in shared static fields, so each validation sets them again
            // before use.
            minValue = PPICDConstants.HscNumberOfPulseLowLimit;
            maxValue = PPICDConstants.HscNumberOfPulseUpperLimit;

            // The check goes through the wrapper so tests can replace the static validator.
            if (!wrapper.ValidateDataRange(minValue, maxValue, value))
            {
                return string.Format(DataAndMetadataRes.HscInstructionRateOutOfRangeMessage, counterId, DataAndMetadataRes.HscNumberOfPulse, minValue, maxValue);
            }

            return null;
        }

        /// <summary>
        /// Validate the time period for the HSC instructions
        /// </summary>
        /// <param name="value">The given value.</param>
        /// <param name="counterId">The counter ID.</param>
        /// <returns>The validated value.</returns>
        public static string ValidateInstructionsTimePeriod(uint value, int counterId)
        {
            minValue = PPICDConstants.HscTimePeriodLowLimit;
            maxValue = PPICDConstants.HscTimePeriodUpperLimit;
            if (!wrapper.ValidateDataRange(minValue, maxValue, value))
            {
                return string.Format(DataAndMetadataRes.HscInstructionRateOutOfRangeMessage, counterId, DataAndMetadataRes.HscTimePeriod, minValue, maxValue);
            }

            return null;
        }

        /// <summary>
        /// Validate the pulse per user unit.
        /// </summary>
        /// <param name="value">The given value.</param>
        /// <param name="counterId">The counter ID.</param>
        /// <returns>The validated value.</returns>
        public static string ValidateInstructionsPulsePerUserUnit(uint value, int counterId)
        {
            minValue = PPICDConstants.HscPulsePerUserUnitLowLimit;
            maxValue = PPICDConstants.HscPulsePerUserUnitUpperLimit;
            if (!wrapper.ValidateDataRange(minValue, maxValue, value))
            {
                return string.Format(DataAndMetadataRes.HscInstructionRateOutOfRangeMessage, counterId, DataAndMetadataRes.HscPulsePerUserUnit, minValue, maxValue);
            }

            return null;
        }

        #endregion
    }
}
