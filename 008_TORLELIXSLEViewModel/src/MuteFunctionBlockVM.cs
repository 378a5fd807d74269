/*
 * Keeps the override input terminals of a muting block on the right pins when its mute type
 * switches to or from FourSensor. UpdateDefinition saves the tail of InputsConfigs before the base
 * redefinition. ReAssignInputTerminals then writes those saved values onto their pins in the new
 * layout through SetInputTerminal, which passes each value to SetConfiguredInput.
 */
using System.Collections.Generic;
using System.Linq;
using TORLELIX.ModelInterface.Common;
using TORLELIX.SLE.Interfaces;

namespace TORLELIX.SLE.ViewModel
{
    public class MuteFunctionBlockVM : SMFFunctionBlockVM
    {

        /// <summary>
        /// Passing false stops the base constructor from assigning InputsType, so it is set here
        /// only after the override option is applied. The setter raises InputsTypeChanged only when
        /// the value differs.
        /// </summary>
        public MuteFunctionBlockVM(ToolboxItemData data, int instanceID, VMBase parent)
            : base(data, instanceID, parent, false)
        {
            if (data.OverrideStatus != null)
            {
                this.MutingConfigVm.SelectedOverrideOption = (OverrideOptions)data.OverrideStatus;
            }

            InputsType = data.InputsType;
        }

        public MutingConfigVM MutingConfigVm { get; set; }
        
        internal void UpdateDefinition(IFunctionBlock mutingFb, MuteType? oldMuteType, MuteType? newMuteType, OverrideOptions overrideOption,
                                        MuteOverrideVM overrideVm)
        {
            VMBase.Logger.DebugFormat("Old Mute type is '{0}', New Mute type is '{1}', Override option is '{2}'", oldMuteType, newMuteType, overrideOption.ToString());

            // With the override disabled or either mute type unknown there is nothing to carry
            // over, so only the base redefinition runs.
            if (overrideOption == OverrideOptions.Disabled || oldMuteType == null || newMuteType == null)
            {
                UpdateDefinition(mutingFb);
                return;
            }

            bool twoSensorToFourSensor = false;
            bool fourSensorToTwoSensor = false;
            // Any change whose new type is FourSensor counts as 2 to 4. Failing that, an old
            // FourSensor type counts as 4 to 2, and any other pair moves no terminals.
            if (newMuteType == MuteType.FourSensor && newMuteType != null)
            {
                //2 Sensor ==> 4 Sensor
                twoSensorToFourSensor = true;
            }
            else if (oldMuteType == MuteType.FourSensor && oldMuteType != null)
            {
                //4 Sensor ==> 2 Sensor
                fourSensorToTwoSensor = true;
            }
            else
            {
                //Do nothing
            }

            // The backup is read before UpdateDefinition, so it comes from the pin layout in
            // effect before the change. An empty list leaves the override pins untouched later.
            var backupOverrideInputs = new List<byte?>();
            if ((twoSensorToFourSensor || fourSensorToTwoSensor))
            {
                if (overrideVm != null && overrideVm.SelectedInputsType != null)
                {
                    backupOverrideInputs = GetOverrideInputSettings(overrideVm.SelectedInputsType.Value);
                }
            }

            UpdateDefinition(mutingFb);
            ReAssignInputTerminals(twoSensorToFourSensor, fourSensorToTwoSensor, backupOverrideInputs);
        }

        private void ReAssignInputTerminals(bool twoSensorToFourSensor, bool fourSensorToTwoSensor, List<byte?> backupOverrideInputs)
        {
            if (twoSensorToFourSensor)
            {
                //2 Sensor ==> 4 Sensor
                byte?[] originalInputsConfig = this.InputsConfigs;
                // Saved override values go to pins 6 and up: a double-input backup fills pins 6
                // and 7. Then the array entries at InputPinCount - 2 and InputPinCount - 1, read
                // above, go to pins 4 and 5.
                for (var index = 0; index < backupOverrideInputs.Count; index++)
                {
                    SetInputTerminal(6 + index, backupOverrideInputs[index]);
                }
                SetInputTerminal(4, originalInputsConfig[(this.InputPinCount - 2)]);
                SetInputTerminal(5, originalInputsConfig[(this.InputPinCount - 1)]);
            }
            else if (fourSensorToTwoSensor)
            {
                //4 Sensor ==> 2 Sensor
                for (var index = 0; index < backupOverrideInputs.Count; index++)
                {
                    // In the two-sensor layout the saved override values start at pin 4, so a
                    // double-input backup fills pins 4 and 5.
                    SetInputTerminal(4 + index, backupOverrideInputs[index]);
                }
            }
            else
            {
                //Do nothing
            }
        }

        /// <summary>
        /// SingleInput yields the last InputsConfigs entry, DoubleInput the last two in pin order,
        /// and any other type an empty list.
        /// </summary>
        private List<byte?> GetOverrideInputSettings(InputsType overrideInputType)
        {
            var originalInputsConfig = this.InputsConfigs;
            var savedOverrideInputs = new List<byte?>();
            switch (overrideInputType)
            {
                case Interfaces.InputsType.SingleInput:
                    savedOverrideInputs.Add(originalInputsConfig[originalInputsConfig.Count() - 1]);
                    break;
                case Interfaces.InputsType.DoubleInput:
                    savedOverrideInputs.Add(originalInputsConfig[originalInputsConfig.Count() - 2]);
                    savedOverrideInputs.Add(originalInputsConfig[originalInputsConfig.Count() - 1]);
                    break;
                default:
                    break;
            }

            return savedOverrideInputs;
        }

        private void SetInputTerminal(int index, byte? inputValue)
        {
            // An index outside InputPinVMs is rejected with ArgumentOutOfRangeException before any
            // pin is touched.
            if (index < 0 || index >= InputPinVMs.Count)
            {
                string errMsg = string.Format("The specified index '{0}' is out of range {{0, {1}}}", index, InputPinVMs.Count);
                VMBase.Logger.Debug(errMsg);
                throw new System.ArgumentOutOfRangeException("index", errMsg);
            }

            var inputPinToSet = InputPinVMs[index];
            this.SetConfiguredInput(inputPinToSet, inputValue);
            // A null value is logged as 0, but SetConfiguredInput still receives null.
            VMBase.Logger.DebugFormat("Set the input terminal whose index is {0} with the value '{1}'", index, inputValue != null ? (byte)inputValue : (byte)0);
        }
    }
}
