/*
 * Represents a function block in the LLA lane whose inputs are wired to outputs of blocks in the
 * LF lane. SetConfiguredInput turns a configured input into a line drawn across the lanes.
 * GetConnectionData and SetConnectionData convert between InputsConfigs and
 * LogicFunctionConnectionData, with 0xFE marking a pin that has no connection.
 */
using System;

using TORLELIX.SLE.Interfaces;

namespace TORLELIX.SLE.ViewModel
{
    public class LLAFunctionBlockVM : FunctionBlockVM
    {
        public LLAFunctionBlockVM(ToolboxItemData data, int instanceID, VMBase parent)
            : base(data, SafetyFunctionLane.LLA, instanceID, parent)
        {
        }

        /// <summary>
        /// A configured value is the instance ID of an LF-lane block, and the line goes to that
        /// block's first output pin; a null value leaves the pin without a line.
        /// </summary>
        protected override void SetConfiguredInput(InputPinVM inputPinVm, byte? configuredInput)
        {
            if (configuredInput.HasValue)
            {
                byte functionBlockID = (byte)configuredInput;
                FunctionBlockVM connectedFBVm = EditorVM.GetFunctionBlockVm(SafetyFunctionLane.LFLane, functionBlockID);
                OutputPinVM outputPinVm = connectedFBVm.OutputPinVMs[0];
                EditorVM.DrawConnectionBetweenNeighborLane(inputPinVm, outputPinVm);
            }
        }

        /// <summary>
        /// Left empty, so input configurations do not change the pin count here; SetConnectionData
        /// sets the count directly.
        /// </summary>
        protected override void UpdateInputPinCount(byte?[] inputConfigs)
        {
        }

        public LogicFunctionConnectionData GetConnectionData()
        {
            // Instance ID and pin count are stored as bytes in the connection data.
            LogicFunctionConnectionData connectionData = new LogicFunctionConnectionData((byte)this.InstanceID, (byte)this.InputPinCount);

            for (int index = 0; index < InputPinCount; index++)
            {
                // Every pin is recorded as pointing to an LF block output. Example: InputsConfigs
                // {5, null} produces entries 5 and 0xFE.
                byte connectfbInstanceID = 0xFE;
                if (false == this.InputsConfigs[index].HasValue) // means the pin has NOT been connected
                {
                    connectfbInstanceID = 0xFE;
                }
                else
                {
                    connectfbInstanceID = (byte)this.InputsConfigs[index];
                }

                PinConnectionInformation pinconnect = new PinConnectionInformation(
                    ConnectedFunctionType.LFFunctionBlockOutput, connectfbInstanceID);
                connectionData.SetPinConnectInformation(pinconnect, index);
            }

            return connectionData;
        }

        public void SetConnectionData(LogicFunctionConnectionData connectionData)
        {
            if (connectionData == null)
            {
                throw new ArgumentNullException("connectionData");
            }

            // The pin count is set first so that the array and loop below use the new count. The
            // params view model must be an LFParamsConfigVMBase, otherwise an exception is thrown
            // after InputPinCount has already changed.
            this.InputPinCount = connectionData.InputCount;
            LFParamsConfigVMBase lFParamsConfigVmBase = ParamsConfigVM as LFParamsConfigVMBase;
            string message;

            if (lFParamsConfigVmBase == null)
            {
                message = "The ParamsConfigVM is not the type of LFParamsConfigVMBase";
                Logger.Debug(message);
                throw new Exception(message);
            }

            lFParamsConfigVmBase.SelectedInputNumber = this.InputPinCount;

            byte?[] inputConfigs = new byte?[InputPinCount];
            for (int index = 0; index < InputPinCount; index++)
            {
                PinConnectionInformation pinconnect = connectionData.GetPinConnectInformation(index);
                byte connectfbInstanceID = pinconnect.InstanceID;
                // Entries equal to 0xFE stay null, the reverse of GetConnectionData.
                if (connectfbInstanceID != 0xFE)
                {
                    inputConfigs[index] = connectfbInstanceID;
                }
            }

            // The whole array is assigned at once rather than element by element.
            this.InputsConfigs = inputConfigs;
        }
    }
}
