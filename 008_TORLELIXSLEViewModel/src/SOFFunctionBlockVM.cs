/*
 * Models a safe-off function block on the output lane and translates between its drawn connections
 * and the output configuration stored for it. Reading OutputConfigData first rebuilds three lists
 * of terminal numbers, one per source. It does this by walking every output pin's connection lines
 * to the output terminal each line ends at, then packs those lists into four parameter bytes.
 * GetSOFOutputInformation and SetSOFOutputInformation save and restore which terminal each output
 * slot is mapped to, and SetConfiguredInput links an input pin to a latch-lane block.
 * IsReadyToStart is a change-notifying flag used during online monitoring.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using TORLELIX.Logger;
using TORLELIX.Utility;

using TORLELIX.SLE.Interfaces;
using TORLELIX.ModelInterface.Common;
using System.Windows;
using TORLELIX.ModuleExtensionInterface;

namespace TORLELIX.SLE.ViewModel
{
    public class SOFFunctionBlockVM : FunctionBlockVM
    {
        #region Private variables

        /// <summary>
        /// Embedded, plug-in 1 and plug-in 2 terminal numbers gathered by GetConfiguredOutputs.
        /// They are only current right after that call, because it clears and refills them.
        /// </summary>
        private List<byte> embeddedOutput_ = new List<byte>();
        private List<byte> plugin1Outputs_ = new List<byte>();
        private List<byte> plugin2Outputs_ = new List<byte>();
        private bool isReadyToStart_;

        #endregion

        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="data">The toolbox item data</param>
        /// <param name="instanceID">The instance ID</param>
        public SOFFunctionBlockVM(ToolboxItemData data, int instanceID, VMBase parent)
            : base(data, SafetyFunctionLane.OutputLane, instanceID, parent)
        {
            // Renaming is allowed only when the active device supports aliases. The other
            // constructor leaves IsRenameEnabled as the base sets it.
            IsRenameEnabled = BELMEMEXActiveDeviceMetaData.IsFeatureSupported(FeatureMatrix.AliasSupport);
        }

        public SOFFunctionBlockVM(byte type, int inputPinCount, int outputPinCount, int instanceID, VMBase parent)
            : base(type, inputPinCount, outputPinCount, SafetyFunctionLane.OutputLane, instanceID, parent)
        {
        }

        #endregion

        #region Properties

        private List<byte> EmbeddedOutputConfigs
        {
            get { return embeddedOutput_; }
        }

        private List<byte> PlugIn1OutputConfigs
        {
            get { return plugin1Outputs_; }
        }

        private List<byte> PlugIn2OutputConfigs
        {
            get { return plugin2Outputs_; }
        }
        
        #endregion

        #region Override methods

        protected override void SetConfiguredInput(InputPinVM inputPinVm, byte? configuredInput)
        {
            // A null value leaves the pin unconnected. Otherwise the value is taken as the
            // instance ID of a latch-lane block, and the line is always drawn from that block's
            // first output pin.
            if (configuredInput != null)
            {
                // Logic block instance ID
                byte llaBlockInstanceId = (byte)configuredInput;
                // Logic function block views model
                FunctionBlockVM llaBlockVm = EditorVM.GetFunctionBlockVm(SafetyFunctionLane.LatchLane, llaBlockInstanceId);
                // DO point number on logic block
                OutputPinVM llaBlockOutputPinVm = llaBlockVm.OutputPinVMs[0];
                // Draw the connecting line between given logic FB & SOF function block
                EditorVM.DrawConnectionBetweenNeighborLane(inputPinVm, llaBlockOutputPinVm);
            }
        }
        
        #endregion

        #region Public methods

        /// <summary>
        /// Gets SOF output configuration data
        /// </summary>
        public OutputConfigParams OutputConfigData
        {
            get
            {
                // Refreshes the three terminal lists so the parameters match the current
                // connections. Embedded numbers are then shifted down by MaxPluginTerminalCount;
                // for example, if that count were 16, a stored 18 would become 2.
                GetConfiguredOutputs();
                // Embedded terminal number array on UI TO NORMAL
                List<byte> embeddedTerminalNoOnUi = EmbeddedOutputConfigs.ConvertAll((e) => (byte)(e - (byte)SleDataMgr.SleMetaData.MaxPluginTerminalCount));

                OutputConfigParams outputConfigData = new OutputConfigParams();

                // Converts embedded terminals to byte Param2 and Param3
                byte param2;
                byte param3;
                // Embedded terminals are packed into two bytes (Param2 and Param3), while each
                // plug-in list fits into a single byte. The param2 variable is reused below as
                // scratch output for those single-byte conversions.
                FWMatrixHelper.ConvertTerminalListToParams(embeddedTerminalNoOnUi, out param2, out param3);
                outputConfigData.Param3 = param3;
                outputConfigData.Param2 = param2;

                // Converts plugin1 terminals to byte Param1
                FWMatrixHelper.ConvertListToParam(PlugIn1OutputConfigs, out param2);
                outputConfigData.Param1 = param2;

                // Converts plugin2 terminals to byte Param0
                FWMatrixHelper.ConvertListToParam(PlugIn2OutputConfigs, out param2);
                outputConfigData.Param0 = param2;

                return outputConfigData;
            }
        }

        /// <summary>
        /// Gets configured outputs.
        /// </summary>
        private void GetConfiguredOutputs()
        {
            // Clearing first stops repeated reads of OutputConfigData from piling up duplicate
            // numbers.
            EmbeddedOutputConfigs.Clear();
            PlugIn1OutputConfigs.Clear();
            PlugIn2OutputConfigs.Clear();
            foreach (OutputPinVM outputPinVm in OutputPinVMs)
            {
                List<ConnectLineVM> connectLines = outputPinVm.ConnectLines;
                foreach (ConnectLineVM connectLine in connectLines)
                {
                    InputPinVM inputPinVm = connectLine.VMInput;
                    // The line's position within its pin is used only to label the error messages
                    // raised by GetSelectedTerminalItem.
                    int connectionIndex = outputPinVm.ConnectLines.IndexOf(connectLine);
                    TerminalItemVM selectedTerminalItem = GetSelectedTerminalItem(inputPinVm, connectionIndex);
                    if (selectedTerminalItem != null)
                    {
                        // A line ending at a terminal with no selected item, or at a Modbus or
                        // other source, adds nothing to the lists.
                        switch (selectedTerminalItem.Source)
                        {
                            case IOSource.Embedded:
                                embeddedOutput_.Add(selectedTerminalItem.Number);
                                break;
                            case IOSource.PlugIn1:
                                plugin1Outputs_.Add(selectedTerminalItem.Number);
                                break;
                            case IOSource.PlugIn2:
                                plugin2Outputs_.Add(selectedTerminalItem.Number);
                                break;
                            default:
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets selected terminal item
        /// </summary>
        /// <param name="inputPinVm">The input pin VM</param>
        /// <param name="lineIndex">The connection index</param>
        /// <returns>Selected terminal item</returns>
        private TerminalItemVM GetSelectedTerminalItem(InputPinVM inputPinVm, int lineIndex)
        {
            TerminalItemVM selectedItem = null;
            // A line with no input pin, or one whose pin does not belong to an OutputTerminalVM,
            // is logged and thrown as an exception rather than skipped. Only a missing selected
            // item yields null.
            if (inputPinVm == null)
            {
                string msg = string.Format("The view model for input pin {0} is null.", lineIndex);
                Logger.Error(msg);
                throw new Exception(msg);
            }

            OutputTerminalVM parentVm = inputPinVm.VMParent as OutputTerminalVM;
            if (parentVm == null)
            {
                string msg = string.Format("The parent of input pin {0} view model is not OutputTerminalVM", lineIndex);
                Logger.Error(msg);
                throw new Exception(msg);
            }

            // May be null when the output terminal has no terminal chosen yet; both callers check
            // for that case.
            selectedItem = parentVm.SelectedItem;

            return selectedItem;
        }

        /// <summary>
        /// Gets SOF function block output information
        /// </summary>
        public FunctionBlockTerminalInformation GetSOFOutputInformation()
        {
            // Only the first output pin's lines are recorded, and each line's index also serves as
            // its output slot index.
            List<ConnectLineVM> connectLines = OutputPinVMs[0].ConnectLines;
            FunctionBlockTerminalInformation sofInfo = new FunctionBlockTerminalInformation((byte)InstanceID, (byte)connectLines.Count);

            for (int i = 0; i < connectLines.Count; i++)
            {
                ConnectLineVM connectLine = connectLines[i];
                // Gets SOF FB's input pin
                InputPinVM inputPin = connectLine.VMInput;
                // Gets terminal item information
                TerminalItemVM selectedInputConfigItem = GetSelectedTerminalItem(inputPin, i);
                if (selectedInputConfigItem != null)
                {
                    sofInfo.SetIOInformation(new IOInformation(selectedInputConfigItem.Source, selectedInputConfigItem.Number), i);
                }
                else
                {
                    // A slot with no chosen terminal is stored as Embedded with number 254, the
                    // same value that SetSOFOutputInformation skips when restoring.
                    sofInfo.SetIOInformation(new IOInformation(IOSource.Embedded, 254), i);
                }
            }

            return sofInfo;
        }
        
        /// <summary>
        /// Sets the SOF output information to the Safe off function block.
        /// </summary>
        /// <param name="sofOutPutInformation">SOF output information.</param>
        public void SetSOFOutputInformation(FunctionBlockTerminalInformation sofOutPutInformation)
        {
            if (sofOutPutInformation == null)
            {
                // Returns before any output terminal is added, so the block keeps its current
                // wiring.
                Logger.Debug("SOF output information does not exist, as the current version is old.");
                return;
            }

            // Output terminals are created first so that each slot below can be found by its
            // 1-based number.
            int NoOfTerminals = sofOutPutInformation.TerminalsCount;

            // Add terminals to SOF block
            EditorVM.AddOutputTerminals(InstanceID, NoOfTerminals);

            for (int terminalId = 0; terminalId < NoOfTerminals; terminalId++)
            {
                IOInformation ioInformation = sofOutPutInformation.GetIOInformation(terminalId);
                OutputTerminalVM outputTerminalVm = EditorVM.FindOutputTerminal(InstanceID, terminalId + 1); // UI is starting from 1
                if (ioInformation.TerminalNumber != 254) // not a missing map
                {
                    // Skipped slots are left as AddOutputTerminals created them.
                    SetOutputPinInformation(ioInformation, outputTerminalVm);
                }
            }
        }

        /// <summary>
        /// Sets each SOF output pin's information.
        /// </summary>
        /// <param name="outputPinInformation">Output Pin Information</param>
        /// <param name="outputTerminalVm">Output Terminal view model</param>
        private void SetOutputPinInformation(IOInformation outputPinInformation, OutputTerminalVM outputTerminalVm)
        {
            // Embedded numbers are looked up among output terminals first and, if none matches,
            // among multi-purpose terminals.
            if (outputPinInformation.IOTerminalSource == IOSource.Embedded)
            {
                TerminalItemVM terminalVm = EditorVM.IOVm.FindTerminalByNumber(IOSource.Embedded, IOPinType.Output, outputPinInformation.TerminalNumber);
                if (terminalVm == null)
                {
                    terminalVm = EditorVM.IOVm.FindTerminalByNumber(IOSource.Embedded, IOPinType.MultiPurpose, outputPinInformation.TerminalNumber);
                }

                EmbeddedTerminalItemVM embeddedTerminalVM = terminalVm as EmbeddedTerminalItemVM;

                if (embeddedTerminalVM != null)
                {
                    // The output configuration item is matched to the type the embedded terminal
                    // is configured as, before the terminal itself is selected.
                    outputTerminalVm.SelectedOutputConfigItem = outputTerminalVm.GetConfigurationItem(embeddedTerminalVM.ConfiguredType);
                }

                // Assigned even when no embedded terminal was found, which leaves the output
                // terminal with no selection.
                outputTerminalVm.SelectedItem = embeddedTerminalVM;
            }
            else if (outputPinInformation.IOTerminalSource == IOSource.PlugIn1 || outputPinInformation.IOTerminalSource == IOSource.PlugIn2)
            {
                // Plug-in numbers are looked up only among output terminals. Sources other than
                // embedded and the two plug-ins are ignored.
                outputTerminalVm.SelectedItem = EditorVM.IOVm.FindTerminalByNumber(outputPinInformation.IOTerminalSource, IOPinType.Output, outputPinInformation.TerminalNumber);
            }
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Gets/sets IsReadyToStart flag.
        /// </summary>
        public bool IsReadyToStart
        {
            get { return isReadyToStart_; }
            set
            {
                // Notifies only on a real change. OnlineMonitorManager sets this from device state
                // and resets it to false when monitoring is disabled.
                if (isReadyToStart_ != value)
                {
                    isReadyToStart_ = value;
                    OnPropertyChanged("IsReadyToStart");
                }
            }
        }

        #endregion
    }
}
