/*
 * Provides a function-block view model on the common safety lane whose input pins carry a terminal
 * type and a label. These are parsed from semicolon-separated strings in the block's toolbox item.
 * A pin's terminal number is held by the InputTerminalVM on its first connection line.
 * GetInputInformation reads these numbers and SetInputInformation and SetConfiguredInput write
 * them, with 254 standing for no number. UpdateDefinition swaps the toolbox item and reapplies pin
 * types and labels before and after the base redefinition, and changes to InputsType are published
 * through InputsTypeChanged.
 */
using TORLELIX.Logger;
using TORLELIX.SLE.Interfaces;
using TORLELIX.Utility;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TORLELIX.SLE.ViewModel
{
    public class SMFFunctionBlockVM : FunctionBlockVM
    {
        /// <summary>
        /// Defaults setInputType to true, so InputsType is taken from the toolbox data.
        /// </summary>
        public SMFFunctionBlockVM(ToolboxItemData data, int instanceID, VMBase parent)
            : this(data, instanceID, parent, true)
        {
        }

        public SMFFunctionBlockVM(ToolboxItemData data, int instanceID, VMBase parent, bool setInputType)
            : base(data, SafetyFunctionLane.Common, instanceID, parent)
        {
            if (setInputType)
            {
                InputsType = data.InputsType;
            }
            // Renaming is enabled only when the active device reports the NameLabelParamConfig
            // feature.
            IsRenameEnabled = BELMEMEXActiveDeviceMetaData.IsFeatureSupported(ModelInterface.Common.FeatureMatrix.NameLabelParamConfig);
        }

        /// <summary>
        /// Builds a block from a raw type and pin counts; InputsType and IsRenameEnabled are not
        /// set here.
        /// </summary>
        public SMFFunctionBlockVM(byte type, int inputPinCount, int outputPinCount, int instanceID, VMBase parent)
            : base(type, inputPinCount, outputPinCount, SafetyFunctionLane.Common, instanceID, parent)
        {
        }

        /// <summary>
        /// Occurs when input combination type is changed.
        /// </summary>
        public event EventHandler<InputsTypeChangedEventArgs> InputsTypeChanged;

        /// <summary>
        /// Raises the <see cref="InputsTypeChanged"/> event.
        /// </summary>
        private void OnInputsTypeChanged()
        {
            if (InputsTypeChanged != null)
            {
                InputsTypeChanged(this, new InputsTypeChangedEventArgs(InputsType));
            }
        }

        private InputsType inputsType_;

        /// <summary>
        /// Gets or sets selected input type.
        /// </summary>
        public InputsType InputsType
        {
            get
            {
                return inputsType_;
            }
            protected set
            {
                // Assigning the current value again raises no InputsTypeChanged event.
                if (inputsType_ != value)
                {
                    inputsType_ = value;
                    OnInputsTypeChanged();
                }
            }
        }

        public string InputTerminalTypes
        {
            get
            {
                // Without a toolbox item both strings are null, which the parsers turn into Sensor
                // types and empty labels.
                if (toolboxItem_ != null)
                    return toolboxItem_.InputTerminalTypes;
                return null;
            }
        }
        public string InputPinLabels
        {
            get
            {
                if (toolboxItem_ != null)
                    return toolboxItem_.InputPinLabels;
                return null;
            }
        }
        protected override void AddNewInputPinVm(int inputPinCount, int inputPinIndex)
        {
            // Each call parses the full strings to inputPinCount entries and picks the one at
            // inputPinIndex. An index of inputPinCount or more therefore throws, and missing
            // entries fall back to Sensor and an empty label.
            List<SMFInputTerminalType> smfInputTypes = ParseInputTerminalTypesString(this.InputTerminalTypes, inputPinCount);
            List<string> smfInputPinLabels = ParseInputPinLabelsString(this.InputPinLabels, inputPinCount);
            var smfInputPinVm = new SMFInputPinVM(smfInputTypes[inputPinIndex], smfInputPinLabels[inputPinIndex], this);
            InputPinVMs.Add(smfInputPinVm);
            EditorVM.AddInputTerminal(smfInputPinVm, InstanceID);
        }

        public virtual InputTerminalVM CreateInputTerminal()
        {
            return new InputTerminalVM(EditorVM);
        }

        /// <summary>
        /// Only the pin's first connection line is used. An unconnected pin, or one fed by
        /// something other than an InputTerminalVM, is left unchanged. A line without an output pin
        /// throws.
        /// </summary>
        protected override void SetConfiguredInput(InputPinVM inputPinVm, byte? configuredInput)
        {
            if (inputPinVm.ConnectLines.Count > 0)
            {
                var connectedOutputPinVm = inputPinVm.ConnectLines[0].VMOutput;
                if (connectedOutputPinVm == null)
                {
                    string errMsg = string.Format("The connected OutputPinVM for input pin {0} is null.",
                        InputPinVMs.IndexOf(inputPinVm));
                    Logger.Debug(errMsg);
                    throw new Exception(errMsg);
                }

                var parent = connectedOutputPinVm.VMParent;
                if (parent is InputTerminalVM)
                {
                    var inputTerminalVm = parent as InputTerminalVM;
                    inputTerminalVm.TerminalNumber = configuredInput;
                }
            }
        }

        /// <summary>
        /// Only SMFInputPinVM pins are updated, and both lists need at least InputPinVMs.Count
        /// entries or indexing throws.
        /// </summary>
        private void UpdateInputTerminals(
            List<SMFInputTerminalType> types,
            List<string> lables)
        {
            for (int i = 0; i < InputPinVMs.Count; i++)
            {
                var temp = InputPinVMs[i] as SMFInputPinVM;
                if (temp != null)
                {
                    temp.InputTerminalTypes = types[i];
                    temp.InputPinLabel = lables[i];
                }
            }
        }

        public override void UpdateDefinition(IFunctionBlock fbDefines)
        {
            // Replacing the toolbox item first makes InputTerminalTypes and InputPinLabels return
            // the new definition's strings.
            toolboxItem_ = new ToolboxItemData(
                BELMEMEXActiveDeviceMetaData.CatalogId,
                BELMEMEXActiveDeviceMetaData.BelmemexFWRevision,
                fbDefines);


            int pinCountFromParent = fbDefines.InputCount;
            int existingPinCount = this.InputPinCount;
            // Sizing to the larger count covers the pins both before and after the base call. For
            // example, 6 existing pins and a new count of 4 give lists of 6, the last two filled
            // with Sensor and an empty label.
            int pinCount = Math.Max(pinCountFromParent, existingPinCount);

            var TransferredInputTerminalTypes = ParseInputTerminalTypesString(InputTerminalTypes, pinCount);
            var TransferredInputPinLabels = ParseInputPinLabelsString(InputPinLabels, pinCount);
            UpdateInputTerminals(TransferredInputTerminalTypes, TransferredInputPinLabels);

            //Make sure UpdateDefinition happens before set InputsType here
            base.UpdateDefinition(fbDefines);

            InputsType = fbDefines.InputsType;

            // Applied again so that the pins in InputPinVMs after the base redefinition also get
            // their type and label.
            UpdateInputTerminals(TransferredInputTerminalTypes, TransferredInputPinLabels);
        }

        private delegate T ConvertToType<T>(string s);

        public static List<SMFInputTerminalType> ParseInputTerminalTypesString(
            string inputTypes, int inputPinCount)
        {
            return ParseSegmentedString(
                inputTypes, ';', inputPinCount,
                s => {

                    // The number StringToNumber writes to x is cast straight to
                    // SMFInputTerminalType.
                    int x;
                    ConvertUtil.StringToNumber(s, out x);
                    return (SMFInputTerminalType)x;
                },
                SMFInputTerminalType.Sensor);
        }

        public static List<string> ParseInputPinLabelsString(
            string inputLables, int inputPinCount)
        {
            return ParseSegmentedString(
                inputLables, ';', inputPinCount,
                s => s,
                string.Empty);
        }

        /// <summary>
        /// Splits on the separator, converts the first count segments and pads with defaultValue up
        /// to count. For example, "1;2" with count 4 gives 1, 2, default, default, and "1;2;3;4;5"
        /// with count 3 gives 1, 2, 3. A failing conversion is rethrown as a plain Exception
        /// carrying the string, the count and the original message.
        /// </summary>
        private static List<T> ParseSegmentedString<T>(
            string segmentedString, char separator, int count,
            ConvertToType<T> convertor, T defaultValue)
        {
            var items = new List<T>();

            if (!string.IsNullOrWhiteSpace(segmentedString)) { 
                try
                {
                    string[] segments = segmentedString.Split(separator);
                    var parsedSegments = segments.Take(count);
                    foreach (var parsedSegment in parsedSegments)
                    {
                        items.Add(convertor(parsedSegment));
                    }
                    if (items.Count < count)
                    {
                        for (int i = items.Count; i < count; i++)
                        {
                            items.Add(defaultValue);
                        }
                    }
                }
                catch (Exception ex)
                {
                    string errMsg = string.Format("Failed to parse the string, Segmented String={0}, Count={1}, exception information: {2}",
                        segmentedString, count, ex.Message);
                    VMBase.Logger.Debug(errMsg);
                    throw new Exception(errMsg);
                }
            }

            // This branch handles a null or blank string, which left the list empty, producing
            // count defaults; a count of 0 gives an empty list.
            if (items == null || items.Count <= 0)
            {
                items = new List<T>();
                for (int i = 0; i < count; i++)
                {
                    items.Add(defaultValue);
                }
            }

            return items;
        }

        public FunctionBlockTerminalInformation GetInputInformation()
        {
            // InstanceID and InputPinCount are cast to byte, and every pin must resolve to
            // terminal information or the whole call throws.
            FunctionBlockTerminalInformation smfInputInfo =
                new FunctionBlockTerminalInformation((byte)this.InstanceID, (byte)InputPinCount);
            for (int index = 0; index < InputPinCount; index++)
            {
                IOInformation ioInfo = GetInputTerminalInfo(InputPinVMs[index]);
                if(ioInfo == null)
                {
                    string errMsg = string.Format(
                        "There is something wrong in input pin {0}: connected OutputPinVM is null or ConnectLines.Count==0",
                         index);
                    Logger.Debug(errMsg);
                    throw new Exception(errMsg);
                }

                smfInputInfo.SetIOInformation(ioInfo, index);
            }

            return smfInputInfo;
        }
        /// <summary>
        /// Returns null unless the pin's first line comes from an InputTerminalVM. An unset
        /// terminal number is encoded as 254, which SetInputInformation turns back into null.
        /// </summary>
        private IOInformation GetInputTerminalInfo(InputPinVM inputPinVm)
        {
            byte? terminalNumber = null;
            IOInformation ioInfo = null;

            if (inputPinVm.ConnectLines.Count > 0)
            {
                var connectedOutputPinVm = inputPinVm.ConnectLines[0].VMOutput;
                if (connectedOutputPinVm != null)
                {
                    var parent = connectedOutputPinVm.VMParent;
                    InputTerminalVM inputTerminalVm = parent as InputTerminalVM;
                    if (inputTerminalVm != null)
                    {
                        terminalNumber = inputTerminalVm.TerminalNumber;
                        if (!((int?)terminalNumber).HasValue)
                        {
                            ioInfo = new IOInformation(IOSource.None, 254);
                        }
                        else
                        {
                            ioInfo = new IOInformation(IOSource.None, terminalNumber.Value);
                        }
                    }
                }
            }

            return ioInfo;
        }

        public void SetInputInformation(FunctionBlockTerminalInformation smfTerminalInformation)
        {
            // Null information is accepted and leaves the block unchanged.
            if (smfTerminalInformation == null)
            {
                Logger.Debug("SMF output information does not exist, as the current version is old.");
                return;
            }

            // The pin count comes from the stored information and is copied to SelectedInputNumber
            // when the parameter view model is a FeedbackConfigVM. InputPinVMs is then indexed up
            // to that new count.
            InputPinCount = smfTerminalInformation.TerminalsCount;
            FeedbackConfigVM config = this.ParamsConfigVM as FeedbackConfigVM;
            if (config != null)
            {
                config.SelectedInputNumber = InputPinCount;
            }
            for (int index = 0; index < InputPinCount; index++)
            {
                var ioInfo = smfTerminalInformation.GetIOInformation(index);

                if (ioInfo.TerminalNumber == 254)
                {
                    SetConfiguredInput(InputPinVMs[index], null);
                }
                else
                {
                    SetConfiguredInput(InputPinVMs[index], ioInfo.TerminalNumber);
                }
            }
        }

        #region Event handler method

        protected override void OnFunctionHighLevelChanged()
        {
            // After the base handling, IsHighLevel is copied to each LLAPassThroughVM fed by one
            // of this block's output lines.
            base.OnFunctionHighLevelChanged();

            // Update LLA Pass-Throughs connected to this function block, if any
            foreach (var outputLine in OutputLines)
            {
                LLAPassThroughVM llaPassThrough = outputLine.VMInput.VMParent as LLAPassThroughVM;
                if (llaPassThrough != null)
                {
                    llaPassThrough.IsHighLevel = this.IsHighLevel;
                }
            }
        }

        #endregion
    }
}
