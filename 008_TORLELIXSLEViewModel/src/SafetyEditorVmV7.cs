using System;
using System.Linq;

using TORLELIX.Logger;
using TORLELIX.Utility;

using TORLELIX.SLE.Interfaces;

namespace TORLELIX.SLE.ViewModel
{
    /// <summary>
    /// Editor view model for the V7 device: picks V7-specific block and terminal view models and
    /// stores block aliases through the V7 model.
    /// </summary>
    public class SafetyEditorVmV7 : SafetyEditorVM
    {
        #region Private variables

        /// <summary>
        /// Function type inside the latch lane that gets a pass-through view model instead of a
        /// regular LLB block.
        /// </summary>
        private const byte passThroughFunctionType_ = 4;

        #endregion

        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="editorView">Provides a way for the view model to call methods defined in interface, which is actually implemented by
        /// a view or windows class in the view lib.</param>
        public SafetyEditorVmV7(ISafetyEditorView editorView)
            : base(editorView)
        {
        }

        #endregion

        #region Private properties

        /// <summary>
        /// Gets V7 safety logic editor model.
        /// </summary>
        private ISafetyLogicEditorModelV7 SafetyConfigDataModelV7
        {
            get
            {
                // Null when the active model does not implement the V7 interface; the alias
                // methods below dereference it without a check.
                return SafetyConfigDataModel as ISafetyLogicEditorModelV7;
            }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Creates the function block view model for the given toolbox item.
        /// </summary>
        /// <param name="data">The toolbox item data.</param>
        /// <param name="instanceId">The instance ID.</param>
        /// <returns>The function block view model.</returns>
        public override FunctionBlockVM CreateFunctionBlockVm(ToolboxItemData data, int instanceId)
        {
            // Input lane order matters: mute and standard-input categories are tested first, and
            // anything else in that lane falls back to the V7 SMF block.
            switch (data.FunctionGroup)
            {
                case SafetyFunctionLane.InputLane:
                    if (data.FBCategory == FunctionBlockCategory.Mute)
                    {
                        return new MuteFunctionBlockVmV7(data, instanceId, this);
                    }

                    if (data.FBCategory == FunctionBlockCategory.StandardInput)
                    {
                        return new StandardInputFBVM(data, instanceId, this);
                    }

                    return new SMFFunctionBlockVmV7(data, instanceId, this);
                case SafetyFunctionLane.LogicLane:
                    return new LLAFunctionBlockVM(data, instanceId, this);
                case SafetyFunctionLane.OutputLane:
                    return new SOFFunctionBlockVmV7(data, instanceId, this);
                case SafetyFunctionLane.LatchLane:
                    // The pass-through block is built from the instance ID alone; the toolbox data
                    // is not handed to it.
                    if (data.FunctionType == passThroughFunctionType_)
                    {
                        return new LLBPassThroughVM(instanceId, this);
                    }

                    return new LLBFunctionBlockVM(data, instanceId, this);
                default:
                    // Any lane not listed above is logged and raised as an exception, so a newly
                    // added lane must get its own case here.
                    string msg = string.Format("Unknown safety function group '{0}'", data.FunctionGroup);
                    Logger.Debug(msg);
                    throw new Exception(msg);
            }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Auto assigns configured output terminal.
        /// </summary>
        /// <param name="fbVm">The function block view model.</param>
        /// <param name="outputVM">The output terminal view model.</param>
        /// <param name="isAdditionalTerminal">IsAdditionalTerminal flag</param>
        protected override void AutoAssignOutputTerminal(FunctionBlockVM fbVm, OutputTerminalVM outputVM, bool isAdditionalTerminal)
        {
            // Only mute lamp blocks follow the multi-functional, then embedded, then other
            // terminal order; all other blocks use the common assignment.
            if (fbVm.Type == (byte)SmfType.MuteLamp)
            {
                AutoAssignOutputTerminalForMuteLamp(outputVM);
            }
            else
            {
                AutoAssignOutputTerminalForCommonBlock(outputVM);
            }
        }

        /// <summary>
        /// Auto assigns configured output terminal for Mute Lamp.
        /// </summary>
        /// <param name="outputVM">The output terminal view model.</param>
        protected void AutoAssignOutputTerminalForMuteLamp(OutputTerminalVM outputVM)
        {
            // Terminal preference for a mute lamp: a multi-functional terminal first, then an
            // embedded terminal, then any other terminal.
            bool isMultiFunctionalTerminalAssigned = AutoAssignMultiFunctionalTerminal(outputVM);

            if (isMultiFunctionalTerminalAssigned)
            {
                // A mute lamp on a multi-functional terminal is switched to the no-pulse output
                // configuration; the embedded and other paths leave the configuration as it is.
                outputVM.ChangeSelectedOutputConfigItemToNoPulseType();
            }
            else
            {
                bool isEmbeddedTerminalAssigned = AutoAssignEmbeddedTerminal(outputVM);

                if (isEmbeddedTerminalAssigned)
                {
                    return;
                }

                AutoAssignOtherTerminal(outputVM);
            }
        }

        /// <summary>
        /// Creates the output terminal view model for the given function type.
        /// </summary>
        /// <param name="functionType">The function type.</param>
        /// <returns>The output terminal view model.</returns>
        protected override OutputTerminalVM CreateOutputTerminalVm(byte functionType)
        {
            // Mute lamp outputs get their own V7 terminal view model; every other function type
            // shares the plain one.
            if (functionType == (byte)SmfType.MuteLamp)
            {
                return new MuteLampOutputTerminalVmV7(this);
            }

            return new OutputTerminalVM(this);
        }

        /// <summary>
        /// Saves the alias of the function block to the model.
        /// </summary>
        /// <param name="fbVm">The function block view model.</param>
        protected override void SaveFunctionBlockAlias(FunctionBlockVM fbVm)
        {
            // Only input (SMF) and output (SOF) blocks carry aliases in the model; other lanes are
            // not saved.
            switch (fbVm.FunctionLane)
            {
                case SafetyFunctionLane.InputLane:
                    SafetyConfigDataModelV7.FBAliasConfig.SetSMFAlias(fbVm.InstanceID, fbVm.Alias);
                    break;
                case SafetyFunctionLane.OutputLane:
                    SafetyConfigDataModelV7.FBAliasConfig.SetSOFAlias(fbVm.InstanceID, fbVm.Alias);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Restores the alias of the function block from the model.
        /// </summary>
        /// <param name="fbVm">The function block view model.</param>
        protected override void RestoreFunctionBlockAlias(FunctionBlockVM fbVm)
        {
            // Defaults to the current alias so lanes without model storage keep their name after a
            // restore.
            string alias = fbVm.Alias;
            switch (fbVm.FunctionLane)
            {
                case SafetyFunctionLane.InputLane:
                    alias = SafetyConfigDataModelV7.FBAliasConfig.GetSMFAlias(fbVm.InstanceID);
                    break;
                case SafetyFunctionLane.OutputLane:
                    alias = SafetyConfigDataModelV7.FBAliasConfig.GetSOFAlias(fbVm.InstanceID);
                    break;
                default:
                    break;
            }

            fbVm.Alias = alias;
        }

        #endregion
    }
}
