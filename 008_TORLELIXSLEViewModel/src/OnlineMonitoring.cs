/*
 * Refreshes the safety editor's online-monitoring display from a diagnostic file. The constructor
 * builds an OnlineMonitorManager over the editor view model and registers a fixed, ordered list of
 * refresh handlers. RefreshSafetyEditorState wraps the file in one DiagnosticData and passes it to
 * every handler in registration order. Each handler reads values for terminals or function-block
 * instances and writes them into the manager. ClearSafetyEditorState hands off to the manager to
 * disable monitoring, and muting blocks in the SMF lane are treated as spanning three consecutive
 * instance slots.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

using TORLELIX.ModelInterface.Common;
using TORLELIX.SLE.Interfaces;
using TORLELIX.SLE.Model;

using BELMEMEXLogger = TORLELIX.Logger.BELMEMEXLogger;

namespace TORLELIX.SLE.ViewModel
{
    public class OnlineMonitoring
    {
        #region Fields
        /// <summary>
        /// Common signature of all refresh handlers, so they can be stored and invoked uniformly
        /// from one list.
        /// </summary>
        private delegate void RefreshMethod(IDiagnosticData diagnosticData);
        private OnlineMonitorManager onlineMonitorMgr_;
        /// <summary>
        /// Filled once by the constructor; the order of entries is the order in which handlers run
        /// on each refresh.
        /// </summary>
        private List<RefreshMethod> refreshMethodsList = new List<RefreshMethod>();
        private SafetyEditorVM safetyEditorVm_;

        /// <summary>
        /// Number of consecutive SMF instance slots one muting block occupies; used both to read
        /// its sub-values and to skip past its extra slots.
        /// </summary>
        private static readonly byte MuteInstanceCounts = 3;

        /// <summary>
        /// The logger for this class.
        /// </summary>
        private static BELMEMEXLogger logger_;
        #endregion

        #region Constructors
        public OnlineMonitoring(SafetyEditorVM editorVm)
        {
            safetyEditorVm_ = editorVm;

            // Every handler writes its results through this manager, which is built on the same
            // editor view model.
            onlineMonitorMgr_ = new OnlineMonitorManager(safetyEditorVm_);

            InitRefreshMethodsList();

        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Update the state of safety editor to display the latest status from SGDIAG.zip file
        /// </summary>
        /// <param name="diagnosticFile">ICIP file SGDIAG.zip</param>
        /// <exception cref="ArgumentNullException"/>
        public void RefreshSafetyEditorState(ICIPFile diagnosticFile)
        {
            // The check runs before any handler, so a null file is logged and rejected without any
            // partial update of the display.
            if (diagnosticFile == null)
            {
                string errInfo = "The diagnostic file should not be null!";
                Logger.Error(errInfo);
                throw new ArgumentNullException("diagnosticFile", errInfo);
            }

            // A single diagnostic object per refresh is shared by all handlers.
            IDiagnosticData diagnosticData = new DiagnosticData(diagnosticFile);

            // If a handler throws, List.ForEach stops and the handlers registered after it do not
            // run for this refresh.
            refreshMethodsList.ForEach(method => method(diagnosticData));
        }

        public void ClearSafetyEditorState()
        {
            // Only the manager is affected; the handler list stays registered, so a later
            // RefreshSafetyEditorState still works.
            onlineMonitorMgr_.DisableOnlineMonitor();
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Called once from the constructor; calling it again would register every handler a second
        /// time and run each twice per refresh.
        /// </summary>
        private void InitRefreshMethodsList()
        {
            refreshMethodsList.Add(RefreshEmbeddedTerminalState);

            refreshMethodsList.Add(RefreshSafetyPluginTerminalState);

            refreshMethodsList.Add(RefreshSMFState);

            refreshMethodsList.Add(RefreshLLAState);

            refreshMethodsList.Add(RefreshLLBState);

            refreshMethodsList.Add(RefreshSOFState);

            refreshMethodsList.Add(RefreshSOFReadyToStartState);

            refreshMethodsList.Add(RefreshSMFFault);

            refreshMethodsList.Add(RefreshSOFFault);

            refreshMethodsList.Add(RefreshCrossLoopState);

            refreshMethodsList.Add(RefreshHostPluginTerminalState);

            refreshMethodsList.Add(RefreshModbusInputsState);
        }

        private void RefreshModbusInputsState(IDiagnosticData diagnosticData)
        {
            foreach (TerminalVMBase terminalVm in safetyEditorVm_.TerminalVMList)
            {
                TerminalItemVM terminal = terminalVm.SelectedItem;

                // Terminals with no selected item, or whose item is not sourced from Modbus, are
                // skipped.
                if (terminal == null || terminal.Source != IOSource.Modbus) continue;

                bool state = diagnosticData.GetModbusState(terminal.Number);

                onlineMonitorMgr_.SetModbusInputState(terminal.Number, state);
            }
        }

        private void RefreshHostPluginTerminalState(IDiagnosticData diagnosticData)
        {
            foreach (TerminalVMBase terminalVm in safetyEditorVm_.TerminalVMList)
            {
                TerminalItemVM terminal = terminalVm.SelectedItem;

                if (terminal == null || terminal.Source != IOSource.HostPlugin) continue;

                // Host plugin terminals are read with plugin index 0, while safety plugin
                // terminals use index 1.
                const byte hostIndex = 0;
                bool state = diagnosticData.GetPluginTerminalState(hostIndex, terminal.Type, terminal.Number);

                onlineMonitorMgr_.SetPlugInTerminalsState(IOSource.HostPlugin, terminal.Type, terminal.Number, state);
            }
        }

        private void RefreshCrossLoopState(IDiagnosticData diagnosticData)
        {
            // Cross terminals come from the IO view model filtered by pin type rather than from
            // the selected items of TerminalVMList.
            foreach (TerminalItemVM terminal in safetyEditorVm_.IOVm.GetTerminalsByType(IOPinType.Cross))
            {
                bool state = diagnosticData.GetCrossTerminalState(terminal.Number);

                onlineMonitorMgr_.SetTestSourceCrossLoopState(terminal.Number, state);
            }
        }

        private void RefreshSOFFault(IDiagnosticData diagnosticData)
        {
            // Always reports all 16 SOF retrigger slots, whether or not a block is configured in
            // each.
            for (byte i = 0; i < 16; ++i)
            {
                bool fault = diagnosticData.GetSOFRetriggerFault(i);

                onlineMonitorMgr_.SetSOFRetriggerFault(i, fault);
            }
        }

        private void RefreshSMFFault(IDiagnosticData diagnosticData)
        {
            // The loop index is also advanced inside the body when a muting block is found.
            for (byte i = 0; i < 24; ++i)
            {
                MuteFunctionBlockVM muteVm = safetyEditorVm_.GetFunctionBlockVm(SafetyFunctionLane.SMF, i) as MuteFunctionBlockVM;

                if (muteVm != null)
                {
                    // Handle the Muting function blocks
                    List<byte> muteSubFaultCodes = new List<byte>();
                    for (byte subIndex = 0; subIndex < MuteInstanceCounts; ++subIndex)
                    {
                        // For a muting block at slot 4, this collects the fault codes of slots 4,
                        // 5 and 6 in that order.
                        muteSubFaultCodes.Add(diagnosticData.GetSMFFaultCode((byte)(i + subIndex)));                        
                    }

                    onlineMonitorMgr_.SetMuteFunctionBlockFault(i, muteSubFaultCodes);
                    // Together with the loop's ++i, this moves i by three, so after a block at
                    // slot 4 the next slot examined is 7.
                    i += (byte)(MuteInstanceCounts - 1);
                }
                else
                {
                    // Slots holding any other block type, or none, report their own single fault
                    // code.
                    byte fault = diagnosticData.GetSMFFaultCode(i);

                    onlineMonitorMgr_.SetSMFFunctionBlockFault(i, fault);
                }
            }
        }

        private void RefreshSOFReadyToStartState(IDiagnosticData diagnosticData)
        {
            // Only SOF blocks that exist in the editor are refreshed, each using its InstanceID as
            // the slot number.
            List<FunctionBlockVM> SOFFBList = safetyEditorVm_.FBVMList.FindAll(fb => fb is SOFFunctionBlockVM);

            foreach (FunctionBlockVM sofFbVm in SOFFBList)
            {
                byte instance = (byte)sofFbVm.InstanceID;
                bool state = diagnosticData.GetSOFReadyToStartState(instance);

                onlineMonitorMgr_.SetReadyToStart(instance, state);
            }
        }

        private void RefreshSOFState(IDiagnosticData diagnosticData)
        {
            RefreshFunctionBlockState(diagnosticData, SafetyFunctionLane.SOF, 16);
        }

        private void RefreshLLBState(IDiagnosticData diagnosticData)
        {
            RefreshFunctionBlockState(diagnosticData, SafetyFunctionLane.LLB, 16);
        }

        private void RefreshLLAState(IDiagnosticData diagnosticData)
        {
            RefreshFunctionBlockState(diagnosticData, SafetyFunctionLane.LLA, 16);
        }

        private void RefreshSMFState(IDiagnosticData diagnosticData)
        {
            // Walks the 24 SMF slots; muting blocks advance the index themselves, as in
            // RefreshSMFFault.
            for (byte i = 0; i < 24; ++i)
            {
                // Handle the Muting function blocks, the instance will use 3 consequence space
                bool state = false;
                
                MuteFunctionBlockVM muteVm = safetyEditorVm_.GetFunctionBlockVm(SafetyFunctionLane.SMF, i) as MuteFunctionBlockVM;

                if (muteVm != null)
                {
                    for (byte muteInstance = 0; muteInstance < MuteInstanceCounts; ++muteInstance)
                    {// Handle the Muting function blocks
                        // The muting block is shown active if any of its three slots is active;
                        // for slots false, true, false the result is true.
                        state |= diagnosticData.GetFunctionBlockInstanceState(SafetyFunctionLane.SMF, (byte)(i + muteInstance));
                    }

                    onlineMonitorMgr_.SetFunctionBlockState(SafetyFunctionLane.SMF, i, state);

                    // Skips the two remaining slots of the muting block, since they were already
                    // read above.
                    i += (byte)(MuteInstanceCounts - 1);
                }
                else
                {
                    state = diagnosticData.GetFunctionBlockInstanceState(SafetyFunctionLane.SMF, i);

                    onlineMonitorMgr_.SetFunctionBlockState(SafetyFunctionLane.SMF, i, state);
                }
            }
        }

        /// <summary>
        /// Reads and writes every slot from 0 to maxInstanceCount - 1 in one lane; SOF, LLA and LLB
        /// all use 16.
        /// </summary>
        private void RefreshFunctionBlockState(IDiagnosticData diagnosticData, SafetyFunctionLane lane, byte maxInstanceCount)
        {
            for (byte i = 0; i < maxInstanceCount; ++i)
            {
                bool state = diagnosticData.GetFunctionBlockInstanceState(lane, i);

                onlineMonitorMgr_.SetFunctionBlockState(lane, i, state);
            }
        }

        private void RefreshSafetyPluginTerminalState(IDiagnosticData diagnosticData)
        {
            foreach (TerminalVMBase terminalVm in safetyEditorVm_.TerminalVMList)
            {
                TerminalItemVM terminal = terminalVm.SelectedItem;

                if (terminal == null || terminal.Source != IOSource.SafetyPlugin) continue;

                const byte safetyIndex = 1;
                bool state = diagnosticData.GetPluginTerminalState(safetyIndex, terminal.Type, terminal.Number);

                onlineMonitorMgr_.SetPlugInTerminalsState(IOSource.SafetyPlugin, terminal.Type, terminal.Number, state);
            }
        }

        private void RefreshEmbeddedTerminalState(IDiagnosticData diagnosticData)
        {
            foreach (TerminalVMBase terminalVm in safetyEditorVm_.TerminalVMList)
            {
                // The cast drops both unselected terminals and items that are not embedded
                // terminals.
                EmbeddedTerminalItemVM terminal = terminalVm.SelectedItem as EmbeddedTerminalItemVM;

                if (terminal == null) continue;

                bool state = diagnosticData.GetEmbeddedTerminalState(terminal.Number);

                onlineMonitorMgr_.SetEmbeddedTerminalState(terminal.Number, state);
            }
        }
        #endregion

        #region Properties

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        protected static BELMEMEXLogger Logger
        {
            get
            {
                // The logger is created lazily on first access and then reused; in this getter,
                // DeclaringType is OnlineMonitoring.
                if (logger_ == null)
                {
                    logger_ = BELMEMEXLogger.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
                }

                return logger_;
            }
        }

        #endregion

    }
}
