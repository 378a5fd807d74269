using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;

using TORLELIX.Logger;
using TORLELIX.Utility;

using TORLELIX.SLE.Interfaces;
using TORLELIX.SLE.Globalization;
using System.Reflection;

namespace TORLELIX.SLE.ViewModel
{
    /// <summary>
    /// Applies online monitoring values from the device to the editor view models; unknown
    /// instances or terminals are ignored.
    /// </summary>
    public class OnlineMonitorManager
    {
        #region Private variables

        private static BELMEMEXLogger logger_;

        #endregion

        #region Properties

        /// <summary>
        /// Gets logger.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        protected static BELMEMEXLogger Logger
        {
            get
            {
                if (logger_ == null)
                {
                    // Created on first use and kept static for all instances.
                    logger_ = BELMEMEXLogger.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
                }

                return logger_;
            }
        }

        /// <summary>
        /// Gets editor view model.
        /// </summary>
        public SafetyEditorVM EditorVM { get; private set; }

        #endregion

        #region Constructor

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="editorVM">The editor view model.</param>
        public OnlineMonitorManager(SafetyEditorVM editorVM)
        {
            EditorVM = editorVM;
        }

        #endregion
        
        #region Public methods

        /// <summary>
        /// Sets Modbus input state.
        /// </summary>
        /// <param name="addressNumber">the address number.</param>
        /// <param name="isHigh">Indicating whether or not the high level signal is on.</param>
        public void SetModbusInputState(byte addressNumber, bool isHigh)
        {
            // Only the first terminal view bound to that Modbus address is updated.
            TerminalVMBase terminalVm = EditorVM.TerminalVMList.Find(e => (e.SelectedItem != null) && (e.SelectedItem.Source == IOSource.Modbus) && (e.SelectedItem.Number == addressNumber));
            if (terminalVm != null)
            {
                terminalVm.IsHighLevel = isHigh;
            }
        }

        /// <summary>
        /// Sets embedded terminal DC input state.
        /// </summary>
        /// <param name="terminalNumberOnUI">The terminal number on UI (1-based).</param>
        /// <param name="isHigh">Indicating whether or not the high level signal is on.</param>
        public void SetEmbeddedTerminalState(byte terminalNumberOnUI, bool isHigh)
        {
            // Only the first terminal view with that embedded number is updated.
            TerminalVMBase terminalVm = EditorVM.TerminalVMList.Find(e => (e.SelectedItem is EmbeddedTerminalItemVM) && (e.SelectedItem.Number == terminalNumberOnUI));
            if (terminalVm != null)
            {
                terminalVm.IsHighLevel = isHigh;
            }
        }

        /// <summary>
        /// Sets plugin terminals state.
        /// </summary>
        /// <param name="source">IO source.</param>
        /// <param name="pinType">IO pin type.</param>
        /// <param name="terminalNumberOnUI">The terminal number on UI.</param>
        /// <param name="isHigh">Indicating whether or not the high level signal is on.</param>
        public void SetPlugInTerminalsState(IOSource source, IOPinType pinType, byte terminalNumberOnUI, bool isHigh)
        {
            TerminalVMBase terminalVm = EditorVM.TerminalVMList.Find(e => (e.SelectedItem is PluginTerminalItemVM) && (e.SelectedItem.Source == source)
                && (e.SelectedItem.Type == pinType) && (e.SelectedItem.Number == terminalNumberOnUI));
            if (terminalVm != null)
            {
                terminalVm.IsHighLevel = isHigh;
            }
        }

        /// <summary>
        /// Sets function block state.
        /// </summary>
        /// <param name="lane">The safety function lane.</param>
        /// <param name="instanceId">The function instance ID.</param>
        /// <param name="isHigh">Indicating whether or not the high level signal is on.</param>
        public void SetFunctionBlockState(SafetyFunctionLane lane, byte instanceId, bool isHigh)
        {
            FunctionBlockVM fbVm = EditorVM.GetFunctionBlockVm(lane, instanceId);
            if (fbVm != null)
            {
                fbVm.IsHighLevel = isHigh;
            }
        }

        /// <summary>
        /// Sets ready to start state.
        /// </summary>
        /// <param name="instanceId">The SOF instance ID.</param>
        /// <param name="isReadyToStart">Ready to start flag.</param>
        public void SetReadyToStart(byte instanceId, bool isReadyToStart)
        {
            SOFFunctionBlockVM sofFbVm = EditorVM.GetFunctionBlockVm(SafetyFunctionLane.OutputLane, instanceId) as SOFFunctionBlockVM;
            if (sofFbVm != null)
            {
                sofFbVm.IsReadyToStart = isReadyToStart;
            }
        }

        /// <summary>
        /// Sets SMF function block fault code.
        /// </summary>
        /// <param name="instanceId">The instance ID.</param>
        /// <param name="faultCode">The fault code.</param>
        public void SetSMFFunctionBlockFault(byte instanceId, byte faultCode)
        {
            FunctionBlockVM fbVm = EditorVM.GetFunctionBlockVm(SafetyFunctionLane.InputLane, instanceId);
            if (fbVm != null)
            {
                // Any nonzero code is a fault; a zero code clears the fault but leaves the last
                // tooltip text.
                fbVm.IsFault = (faultCode != 0);

                // Generates the tooltip message for fault code on SMF function block
                if (fbVm.IsFault)
                {
                    byte functionTypeId = GetFunctionTypeId(fbVm);
                    fbVm.ToolTipMessage = SMFFaultMatrix.GetSMFFaultMessage(functionTypeId, faultCode, string.Empty);
                }
            }
        }

        /// <summary>
        /// Sets Mute function block fault code.
        /// </summary>
        /// <param name="instanceId">The instance ID.</param>
        /// <param name="faultCodes">The SMF fault codes.</param>
        public void SetMuteFunctionBlockFault(byte instanceId, List<byte> faultCodes)
        {
            MuteFunctionBlockVM fbVm = EditorVM.GetFunctionBlockVm(SafetyFunctionLane.InputLane, instanceId) as MuteFunctionBlockVM;

            if (fbVm != null)
            {
                // Starts cleared, and any nonzero sub-code sets it, so the block is faulted if any
                // part is.
                fbVm.IsFault = false;

                // Get function type Ids
                List<byte> functionTypeIDs = GetMuteTypeIDs(fbVm);

                // Generate the message prefix based on override option
                List<string> messagePrefixs = GetMuteMessagePrefixs(fbVm);

                // Applies each fault code on Mute FB respectively.
                StringBuilder sb = new StringBuilder();
                // Codes pair with type IDs by position: mute, then light curtain, then override if
                // present; faultCodes must have at least that many entries.
                for (int i = 0; i < functionTypeIDs.Count; i++)
                {
                    byte faultCode = faultCodes[i];
                    fbVm.IsFault |= (faultCode != 0);

                    string messagePrefix = messagePrefixs[i];
                    string msg = SMFFaultMatrix.GetSMFFaultMessage(functionTypeIDs[i], faultCode, messagePrefix);
                    if (!string.IsNullOrWhiteSpace(msg))
                    {
                        // Adds an empty line between 2 sub messages
                        if ((i > 0) && (sb.Length > 0))
                        {
                            sb.AppendLine();
                            sb.AppendLine();
                        }
                        sb.Append(msg);
                    }
                }

                if (fbVm.IsFault)
                {
                    fbVm.ToolTipMessage = sb.ToString();
                }
            }
        }

        /// <summary>
        /// Sets SOF function block retrigger fault code in signature mode
        /// </summary>
        /// <param name="instanceId">The instance ID.</param>
        /// <param name="retriggerFault">Retrigger fault flag in signature mode.</param>
        public void SetSOFRetriggerFault(byte instanceId, bool retriggerFault)
        {
            FunctionBlockVM fbVm = EditorVM.GetFunctionBlockVm(SafetyFunctionLane.OutputLane, instanceId);

            if (fbVm != null)
            {
                // The flag follows the retrigger bit directly, and the tooltip is set only on a
                // fault.
                fbVm.IsFault = retriggerFault;

                if (retriggerFault)
                {
                    fbVm.ToolTipMessage = SafetyLogicEditorVMRes.SOFOffDelayFaultBit0TooltipMsg;
                }
            }
        }

        /// <summary>
        /// Sets test source cross loop state for SMF function blocks.
        /// </summary>
        /// <param name="terminalNumber">The terminal number.</param>
        /// <param name="crossState">The cross state.</param>
        public void SetTestSourceCrossLoopState(byte terminalNumber, bool crossState)
        {
            // Each SMF block checks its own test sources, since one terminal can feed several
            // blocks.
            IEnumerable<FunctionBlockVM> smfBlockVms = EditorVM.FBVMList.Where(e => e is SMFFunctionBlockVM);
            foreach (FunctionBlockVM fbVm in smfBlockVms)
            {
                TestSrcsWithAdvSettingsVM testSrcVM = GetTestSourceConfigVmForSMFBlock(fbVm as SMFFunctionBlockVM);
                if (testSrcVM != null)
                {
                    SetCrossLoopStates(testSrcVM, terminalNumber, crossState);
                }
            }
        }

        /// <summary>
        /// Disable online monitor.
        /// </summary>
        public void DisableOnlineMonitor()
        {
            // Blocks are cleared before terminals; both reset every monitored flag to its offline
            // state.
            ClearFunctionBlockState();
            ClearTerminalIOState();
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Get test source configration view model for SMF function block.
        /// </summary>
        /// <param name="fbVm">SMF function block view model</param>
        /// <returns>Test source configuration view model</returns>
        private TestSrcsWithAdvSettingsVM GetTestSourceConfigVmForSMFBlock(SMFFunctionBlockVM fbVm)
        {
            TestSrcsWithAdvSettingsVM testSrcVM = null;
            // Mute blocks report test sources only through the override config, and only when
            // override is enabled; otherwise null is returned.
            if (fbVm is MuteFunctionBlockVM)
            {
                MuteFunctionBlockVM muteFBVm = fbVm as MuteFunctionBlockVM;
                // Mute function
                MutingConfigVM muteVm = muteFBVm.MutingConfigVm;

                if (muteVm.IsOverrideEnabled)
                {
                    // if override is enabled, use the override configuration view model.
                    testSrcVM = muteVm.OverrideVm;
                }
            }
            else if (fbVm != null)
            {
                testSrcVM = fbVm.ParamsConfigVM as TestSrcsWithAdvSettingsVM;
            }

            return testSrcVM;
        }

        /// <summary>
        /// Set cross loop states for test sources on SMF function block.
        /// </summary>
        /// <param name="testSrcVM">Test source configuration view model.</param>
        /// <param name="terminalNumber">Terminal number.</param>
        /// <param name="crossState">The cross state.</param>
        private void SetCrossLoopStates(TestSrcsWithAdvSettingsVM testSrcVM, byte terminalNumber, bool crossState)
        {
            if (testSrcVM != null)
            {
                // Only the first test source that matches the terminal is updated.
                if (testSrcVM.TestSourceA == terminalNumber)
                {
                    testSrcVM.IsTestSourceACrossLoop = crossState;
                }
                else if (testSrcVM.TestSourceB == terminalNumber)
                {
                    testSrcVM.IsTestSourceBCrossLoop = crossState;
                }
                else if (testSrcVM.TestSourceC == terminalNumber)
                {
                    testSrcVM.IsTestSourceCCrossLoop = crossState;
                }
            }
        }

        /// <summary>
        /// Clears function block state
        /// </summary>
        private void ClearFunctionBlockState()
        {
            foreach (FunctionBlockVM fbVm in EditorVM.FBVMList)
            {
                fbVm.IsFault = false;
                fbVm.IsHighLevel = false;

                switch (fbVm.FunctionLane)
                {
                    case SafetyFunctionLane.InputLane:
                        {
                            // A non-SMF block in the input lane is passed as null here.
                            TestSrcsWithAdvSettingsVM testSrcVM = GetTestSourceConfigVmForSMFBlock(fbVm as SMFFunctionBlockVM);
                            if (testSrcVM != null)
                            {
                                testSrcVM.IsTestSourceACrossLoop = false;
                                testSrcVM.IsTestSourceBCrossLoop = false;
                                testSrcVM.IsTestSourceCCrossLoop = false;
                            }
                        }
                        break;
                    case SafetyFunctionLane.OutputLane:
                        SOFFunctionBlockVM sofFbVm = fbVm as SOFFunctionBlockVM;
                        if (sofFbVm != null)
                        {
                            sofFbVm.IsReadyToStart = false;
                        }
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Clears terminal IO state
        /// </summary>
        private void ClearTerminalIOState()
        {
            foreach (TerminalVMBase terminalVm in EditorVM.TerminalVMList)
            {
                terminalVm.IsHighLevel = false;
            }
        }

        /// <summary>
        /// Gets mute function type IDs
        /// </summary>
        /// <param name="fbVm">The function block VM.</param>
        /// <returns>Mute function type ID list.</returns>
        private static List<byte> GetMuteTypeIDs(MuteFunctionBlockVM fbVm)
        {
            List<byte> functionTypeIDs = new List<byte>();
            byte functionTypeId = GetFunctionTypeId(fbVm);

            functionTypeIDs.Add(functionTypeId);
            // The second entry is always the light curtain type, matching the second message
            // prefix.
            functionTypeIDs.Add((byte)SmfType.LightCurtain);

            // Adds the override function type, if DC override is selected.
            if (fbVm.MutingConfigVm.SelectedOverrideOption == OverrideOptions.DCOverride)
            {
                // Only momentary single and paired DC inputs add an override type; other input
                // types leave the list at two entries.
                switch (fbVm.MutingConfigVm.OverrideVm.SelectedInputsType)
                {
                    case InputsType.MomentarySingleDC:
                        functionTypeIDs.Add((byte)SmfType.DCOverrideChannelA);
                        break;
                    case InputsType.PairedDC:
                        functionTypeIDs.Add((byte)SmfType.DCOverrideChannelB);
                        break;
                    default:
                        break;
                }
            }

            return functionTypeIDs;
        }

        /// <summary>
        /// Gets function type string
        /// </summary>
        /// <param name="fbVm">The function block view model</param>
        /// <returns>Function type ID</returns>
        private static byte GetFunctionTypeId(FunctionBlockVM fbVm)
        {
            // Returns 0 for a null block or a mute block without a muting config.
            byte functionTypeID = 0;

            if (fbVm != null)
            {
                if (fbVm is MuteFunctionBlockVM)
                {
                    MuteFunctionBlockVM muteFBVm = fbVm as MuteFunctionBlockVM;
                    if (muteFBVm.MutingConfigVm != null)
                    {
                        functionTypeID = muteFBVm.MutingConfigVm.GetMuteTypeId();
                    }
                }
                else
                {
                    functionTypeID = fbVm.Type;
                }
            }

            return functionTypeID;
        }

        /// <summary>
        /// Gets mute message prefixs
        /// </summary>
        /// <param name="fbVm">The function block view model.</param>
        /// <returns>Mute message prefix list.</returns>
        private static List<string> GetMuteMessagePrefixs(MuteFunctionBlockVM fbVm)
        {
            // The prefixes line up with the type IDs: none for the mute itself, then light
            // curtain, then override.
            List<string> messagePrefixs = new List<string>() { string.Empty, string.Format("{0} - ", SafetyLogicEditorViewRes.LightCurtainCaption),
                string.Format("{0} - ", SafetyLogicEditorViewRes.OverrideLabel) };
            return messagePrefixs;
        }

        #endregion
    }
}
