/*
 * Models a block in the LLA-base lane whose input pins take lines from other blocks, and turns
 * that wiring into LogicFunctionConnectionData and back. Each read of SMFInstanceList or
 * LLAInstanceList rebuilds its list from the current lines by following each input pin's first
 * connect line to its source output pin. When a pass-through owns the source, the code follows it
 * one step further to the block that feeds it (SMF list). Any other FunctionBlockVM source is
 * counted directly (LLA list). GetConnectionData records what kind of block feeds each pin, and
 * SetConnectionData replays such a record by setting the pin count first and then redrawing lines
 * through EditorVM.
 */
using System;
using System.Collections.Generic;
using TORLELIX.Logger;
using TORLELIX.SLE.Interfaces;

namespace TORLELIX.SLE.ViewModel
{
    public class LLBFunctionBlockVM : FunctionBlockVM
    {
        #region Constants
        /// <summary>
        /// Instance ID stored in a pin record to mean the pin had no connection;
        /// RestorePinInfomation leaves such pins unwired.
        /// </summary>
        private const byte UnassignedInstanceID = 254;
        #endregion // Constants

        #region Data members
        /// <summary>
        /// The getter clears and refills this list object itself, so a reference a caller kept from
        /// an earlier read changes on the next read.
        /// </summary>
        private List<byte> smfInstanceList_ = new List<byte>();
        /// <summary>
        /// Refilled in place on every LLAInstanceList read, the same way as the SMF list.
        /// </summary>
        private List<byte> llaInstanceList_ = new List<byte>();
        #endregion // Data members

        #region Constructor
        public LLBFunctionBlockVM(ToolboxItemData data, int instanceID, VMBase parent)
            : base(data, SafetyFunctionLane.LLABase, instanceID, parent)
        {
        }
        #endregion // Constructor

        #region Properties
        /// <summary>
        /// Nothing is cached. Each get walks all input pins again, and no duplicates are removed:
        /// if pins 0 and 2 both reach SMF instance 3 through pass-throughs, the list is [3, 3].
        /// </summary>
        public List<byte> SMFInstanceList
        {
            get
            {
                GetConnectedSMFInstanceList();

                return smfInstanceList_;
            }

            private set
            {
                smfInstanceList_ = value;
            }
        }

        public List<byte> LLAInstanceList
        {
            get
            {
                GetConnectedLLAInstanceList();

                return llaInstanceList_;
            }

            private set
            {
                llaInstanceList_ = value;
            }
        }

        /// <summary>
        /// Only pins fed by an LLAPassThroughVM count here. The pass-through's single input line
        /// leads to the block whose instance ID is recorded, narrowed to a byte. A pass-through
        /// with no input line is skipped. One with two or more lines is logged as an error and
        /// throws, so one bad pass-through aborts the whole read.
        /// </summary>
        private void GetConnectedSMFInstanceList()
        {
            smfInstanceList_.Clear();

            for (int i = 0; i < InputPinCount; i++)
            {
                InputPinVM inputPinVm = InputPinVMs[i];
                OutputPinVM connectedOutput = GetConnectedOutputPinVM(inputPinVm);

                if (connectedOutput == null)
                {
                    continue;
                }

                VMBase parent = connectedOutput.VMParent;
                if (parent is LLAPassThroughVM)
                {
                    LLAPassThroughVM llaPassThroughVm = parent as LLAPassThroughVM;
                    int inputLineCount = llaPassThroughVm.InputLines.Count;

                    switch (inputLineCount)
                    {
                        case 0:
                            {
                                continue;
                            }

                        case 1:
                            {
                                FunctionBlockVM smfVm = llaPassThroughVm.InputLines[0].VMOutput.VMParent as FunctionBlockVM;
                                smfInstanceList_.Add((byte)smfVm.InstanceID);

                                break;
                            }

                        default:
                            {
                                string errorMessage = string.Format(
                                    "There are too much input lines for the Pass through function block which is connected with the {0} input pin of LLB function block (instance Id={1})",
                                    i, InstanceID);
                                Logger.Error(errorMessage);
                                throw new System.Exception(errorMessage);
                            }
                    }
                }
            }
        }

        /// <summary>
        /// Counterpart of the SMF walk. Pins fed through a pass-through are skipped, and any other
        /// FunctionBlockVM source adds its own instance ID. A source of any other type adds
        /// nothing.
        /// </summary>
        private void GetConnectedLLAInstanceList()
        {
            llaInstanceList_.Clear();

            for (int i = 0; i < InputPinCount; i++)
            {
                InputPinVM inputPinVm = InputPinVMs[i];
                OutputPinVM connectedOutput = GetConnectedOutputPinVM(inputPinVm);

                if (connectedOutput == null)
                {
                    continue;
                }

                VMBase parent = connectedOutput.VMParent;
                // This test must stay ahead of the FunctionBlockVM test so that a pass-through
                // source never lands in the LLA list.
                if (parent is LLAPassThroughVM)
                {
                    continue;
                }

                if (parent is FunctionBlockVM)
                {
                    FunctionBlockVM functionBlockVm = parent as FunctionBlockVM;
                    llaInstanceList_.Add((byte)functionBlockVm.InstanceID);
                }
            }
        }

        /// <summary>
        /// Only the first connect line of a pin is read. A pin with no line gives null, which every
        /// caller treats as "skip this pin". A line without an output end is logged at Debug level
        /// and throws.
        /// </summary>
        private OutputPinVM GetConnectedOutputPinVM(InputPinVM inputPinVm)
        {
            if (inputPinVm.ConnectLines.Count == 0)
            {
                return null;
            }

            OutputPinVM connectedOutputPin = inputPinVm.ConnectLines[0].VMOutput;
            if (connectedOutputPin == null)
            {
                string errorMessage = string.Format(
                    "The connected OutputPinVM for input pin {0} is null.",
                    InputPinVMs.IndexOf(inputPinVm));
                Logger.Debug(errorMessage);
                throw new Exception(errorMessage);
            }

            return connectedOutputPin;
        }
        #endregion // Properties

        #region Methods
        /// <summary>
        /// Left empty so the base class does not resize the pins from input configs; in this class
        /// the count is set in SetConnectionData.
        /// </summary>
        protected override void UpdateInputPinCount(byte?[] inputConfigs)
        {
            // there is no need to update it
        }

        /// <summary>
        /// Empty on purpose, so the base class cannot apply a configured input to any LLB pin.
        /// </summary>
        protected override void SetConfiguredInput(InputPinVM inputPinVm, byte? configuredInput)
        {
            // the inputs of LLB cannot be configured
        }

        /// <summary>
        /// Restores wiring from a stored record. Null data throws. The pin count is set and copied
        /// into the LFParamsConfigVMBase's SelectedInputNumber, and a params VM of another type
        /// throws before any pin is touched. Each stored pin is then rewired in index order.
        /// </summary>
        public void SetConnectionData(LogicFunctionConnectionData llbConnectionData)
        {
            if (llbConnectionData == null)
            {
                string errorMessage = "The connection data of LLB is null";
                Logger.Debug(errorMessage);
                throw new System.Exception(errorMessage);
            }

            // Must come before the loop, which indexes InputPinVMs from 0 to InputCount - 1 and
            // needs that many pins to exist.
            InputPinCount = llbConnectionData.InputCount;

            LFParamsConfigVMBase paramsConfigVm = ParamsConfigVM as LFParamsConfigVMBase;
            if (paramsConfigVm == null)
            {
                string errorMessage = "The ParamsConfigVM is not the type of LFParamsConfigVMBase";
                Logger.Debug(errorMessage);
                throw new System.Exception(errorMessage);
            }
            paramsConfigVm.SelectedInputNumber = InputPinCount;

            for (int i = 0; i < llbConnectionData.InputCount; i++)
            {
                InputPinVM inputPinVm = InputPinVMs[i];
                PinConnectionInformation pinConnectionInformation = llbConnectionData.GetPinConnectInformation(i);
                RestorePinInfomation(pinConnectionInformation, inputPinVm);
            }
        }

        /// <summary>
        /// Rebuilds one pin's line from its record. A pass-through is looked up by instance ID and
        /// Index, and a missing one throws. A monitored safety function is looked up by instance ID
        /// in the SafetyBase lane. In both cases the source's first output pin is joined to this
        /// input through DrawConnectionBetweenNeighborLane. A record of any other type leaves the
        /// pin unwired.
        /// </summary>
        private void RestorePinInfomation(PinConnectionInformation pinConnectionInformation, InputPinVM inputPinVm)
        {
            byte connectInstanceID = pinConnectionInformation.InstanceID;

            if (connectInstanceID == UnassignedInstanceID)
            {
                return;
            }

            ConnectedFunctionType connectedFunctionType = pinConnectionInformation.PinDataType;
            if (connectedFunctionType == ConnectedFunctionType.LLAPassThrough)
            {
                FunctionBlockVM llaPassThrough = EditorVM.GetLLAPassThroughVM(
                    connectInstanceID, pinConnectionInformation.Index);
                if (llaPassThrough == null)
                {
                    string errorMessage = "The pass through does not exist";
                    Logger.Debug(errorMessage);
                    throw new System.Exception(errorMessage);
                }

                OutputPinVM connectedOutputPinVm = llaPassThrough.OutputPinVMs[0];
                EditorVM.DrawConnectionBetweenNeighborLane(inputPinVm, connectedOutputPinVm);
            }
            else if (connectedFunctionType == ConnectedFunctionType.MonitoredSafetyFunction)
            {
                FunctionBlockVM monitoredSafetyFunction = EditorVM.GetFunctionBlockVm(
                    SafetyFunctionLane.SafetyBase, connectInstanceID);
                OutputPinVM connectedOutputPinVm = monitoredSafetyFunction.OutputPinVMs[0];
                EditorVM.DrawConnectionBetweenNeighborLane(inputPinVm, connectedOutputPinVm);
            }
        }

        /// <summary>
        /// Inverse of SetConnectionData. The record is sized to the current pin count, and only
        /// connected pins get an entry, stored at the same index as the pin.
        /// </summary>
        public LogicFunctionConnectionData GetConnectionData()
        {
            LogicFunctionConnectionData connectionData = new LogicFunctionConnectionData(
                (byte)InstanceID, (byte)InputPinCount);

            for (int i = 0; i < InputPinCount; i++)
            {
                InputPinVM inputPinVm = InputPinVMs[i];
                OutputPinVM connectedOutput = GetConnectedOutputPinVM(inputPinVm);

                if (connectedOutput == null)
                {
                    continue;
                }

                // get the input pin connection information
                VMBase parent = connectedOutput.VMParent;
                PinConnectionInformation pinConnectionInformation = GetPinConenctionInformation(parent, i);
                connectionData.SetPinConnectInformation(pinConnectionInformation, i);
            }

            return connectionData;
        }

        /// <summary>
        /// Maps a source block to a pin record. A pass-through with zero or one input line is
        /// stored as LLAPassThrough with its instance ID and Index, so an unfed pass-through is
        /// still saved, unlike in the SMF list. For example, pin 1 fed by pass-through 2 at Index 0
        /// gives (LLAPassThrough, 2, 0). Two or more lines throw. Any other FunctionBlockVM is
        /// stored as MonitoredSafetyFunction with only its instance ID. A parent of any other type
        /// returns null.
        /// </summary>
        private PinConnectionInformation GetPinConenctionInformation(VMBase outputPinVmParent, int inputPinIndex)
        {
            PinConnectionInformation pinConnectionInformation = null;

            if (outputPinVmParent is LLAPassThroughVM)
            {
                LLAPassThroughVM llaPassThroughVm = outputPinVmParent as LLAPassThroughVM;
                int inputLineCount = llaPassThroughVm.InputLines.Count;

                switch (inputLineCount)
                {
                    case 0:
                    case 1:
                        {
                            pinConnectionInformation = new PinConnectionInformation(ConnectedFunctionType.LLAPassThrough,
                                (byte)llaPassThroughVm.InstanceID, (byte)llaPassThroughVm.Index);
                            break;
                        }

                    default:
                        {
                            string errorMessage = string.Format(
                                "There are too much input lines for the Pass through function block which is connected with the {0} input pin of LLB function block (instance Id={1})",
                                inputPinIndex, InstanceID);
                            Logger.Error(errorMessage);
                            throw new System.Exception(errorMessage);
                        }
                }
            }
            else if (outputPinVmParent is FunctionBlockVM)
            {
                FunctionBlockVM functionBlockVm = outputPinVmParent as FunctionBlockVM;
                pinConnectionInformation = new PinConnectionInformation(ConnectedFunctionType.MonitoredSafetyFunction,
                    (byte)functionBlockVm.InstanceID);
            }

            return pinConnectionInformation;
        }
        #endregion // Methods
    }
}
