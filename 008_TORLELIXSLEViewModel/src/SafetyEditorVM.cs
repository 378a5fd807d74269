/*
 * View model behind a safety logic editor whose blocks sit in four lanes (SMF, LLA, LLB and SOF).
 * It keeps the editor's live state: function-block, connection-line and terminal view models, pins
 * waiting to be joined, and the current selection. Every add or remove marks the logic dirty.
 * DrawConnection routes a link that skips a lane through an automatically created pass-through
 * block. SaveSafetyConfigs writes the blocks into the active ISafetyLogicEditorModel row by row.
 * ReloadSafetyConfigurations rebuilds them in lane order, because later lanes look up blocks
 * already restored in earlier ones. Online session events clear or refresh the monitoring overlay.
 */
using TORLELIX.Logger;
using TORLELIX.ModelInterface;
using TORLELIX.ModelInterface.Common;
using TORLELIX.ModelInterface.Comms;
using TORLELIX.ModuleExtensionInterface;
using TORLELIX.SLE.Interfaces;
using TORLELIX.SLE.Model;
using TORLELIX.Utility;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Windows;

namespace TORLELIX.SLE.ViewModel
{
    public class SafetyEditorVM : VMBase,ISafetyEditorVM
    {
        /// <summary>
        /// Signature for handlers of DrawConnectionEvent, taking the two pins of a requested
        /// connection.
        /// </summary>
        public delegate void DrawConnectionEventHandler(IOPinVMBase first, IOPinVMBase second);

        /// <summary>
        /// Lazily creates one logger shared by the class. GetCurrentMethod runs inside this getter,
        /// so the declaring type is always SafetyEditorVM, even when a derived class reads the
        /// property.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        protected static BELMEMEXLogger Logger
        {
            get
            {
                if (logger_ == null)
                {
                    logger_ = BELMEMEXLogger.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
                }
                return logger_;
            }
        }
        /// <summary>
        /// Backing field for Logger. It stays null until the first read.
        /// </summary>
        private static BELMEMEXLogger logger_;

        /// <summary>
        /// Created once in the constructor with this editor as owner, and disposed in Cleanup.
        /// </summary>
        private IOListVM ioVm_;

        public IOListVM IOVm
        {
            get { return ioVm_; }
        }

        /// <summary>
        /// Public setter, so the view can be replaced after construction. Code below checks it for
        /// null in some places and uses it directly in others.
        /// </summary>
        public ISafetyEditorView EditorView { get; set; }

        public event DrawConnectionEventHandler DrawConnectionEvent;

        /// <summary>
        /// Passes null to the base constructor. Event handlers are attached only if a static online
        /// session already exists at construction time, so a session created later is not observed
        /// by this instance.
        /// </summary>
        public SafetyEditorVM(ISafetyEditorView editorView):base(null)
        {
            // The IO list is created before the header view model, because both take this editor
            // as their owner.
            ioVm_ = new IOListVM(this);
            EditorView = editorView;
            HeaderVM = new SafetyEditorHeaderVM(this);

            if (VMBase.OnlineSession != null)
            {
                OnlineSession.DeviceStateChanged += new EventHandler<StateChangedEventArgs>(OnlineSession_DeviceStateChanged);
                OnlineSession.DiagnosticDataChanged += new EventHandler<DiagnosticDataChangedEventArgs>(OnlineSession_DiagnosticDataChanged);
                OnlineSession.IsOnlineChanged += new EventHandler<OnlineChangeEventArgs>(OnlineSession_OnlineChanged);
            }
        }

        /// <summary>
        /// Tears down in the reverse order of setup: it detaches the session handlers, then
        /// disposes the IO list, every terminal, every function block and every line, and only then
        /// runs the base cleanup.
        /// </summary>
        protected override void Cleanup()
        {
            // Unsubscribing with new delegate instances works because delegate equality compares
            // the target and the method, not the object identity.
            if (VMBase.OnlineSession != null)
            {
                OnlineSession.DeviceStateChanged -= new EventHandler<StateChangedEventArgs>(OnlineSession_DeviceStateChanged);
                OnlineSession.DiagnosticDataChanged -= new EventHandler<DiagnosticDataChangedEventArgs>(OnlineSession_DiagnosticDataChanged);
                OnlineSession.IsOnlineChanged -= new EventHandler<OnlineChangeEventArgs>(OnlineSession_OnlineChanged);
            }

            IOVm.Dispose();
            TerminalVMList.ForEach(t => t.Dispose());
            FBVMList.ForEach(fb => fb.Dispose());
            ConnectLineVMList.ForEach(line => line.Dispose());
            base.Cleanup();
        }

        /// <summary>
        /// Public entry point for disposal. Dispose is inherited from the base class.
        /// </summary>
        public void Clean()
        {
            Dispose();
        }

        public SafetyEditorHeaderVM HeaderVM
        {
            get;
            private set;
        }

        /// <summary>
        /// Joins the first two pins collected through AddPendingPin. If fewer than two are pending,
        /// a null reaches DrawConnection, which throws, and the pending list is then left untouched
        /// because ClearPendingPins is never reached.
        /// </summary>
        public void DrawConnection()
        {
            DrawConnection(GetFirstPendingPin(), GetSecondPendingPin());
            ClearPendingPins();
        }

        /// <summary>
        /// The mode value from the device state is compared as text with the integer Config mode
        /// converted to a string. On a match, the monitoring overlay is cleared.
        /// </summary>
        private void OnlineSession_DeviceStateChanged(object sender, StateChangedEventArgs eventArgs)
        {
            if (eventArgs.CurrentState.GetCIPDataType(SystemStatusFullNames.DeviceMode).Value == ((int)SystemStatusValueConsts.DeviceModes.Config).ToString())
            {
                SLEOnlineMonitoring.ClearSafetyEditorState();
            }
        }

        /// <summary>
        /// Monitoring is cleared and the data is ignored when there is no session, when the device
        /// is in Config mode, or when it is offline. Otherwise the overlay is refreshed, but only
        /// if the event carries a diagnostic file.
        /// </summary>
        private void OnlineSession_DiagnosticDataChanged(object sender, DiagnosticDataChangedEventArgs eventArgs)
        {
            if ((VMBase.OnlineSession == null)
                || VMBase.OnlineSession.IsDeviceInMode(SystemStatusValueConsts.DeviceModes.Config)
                || (VMBase.OnlineSession.IsOnline == false))
            {
                SLEOnlineMonitoring.ClearSafetyEditorState();
                return;
            }

            ICIPFile diagnosticData = eventArgs.DiagnosticFile;
            if (diagnosticData != null)
            {
                SLEOnlineMonitoring.RefreshSafetyEditorState(diagnosticData);
            }
        }

        /// <summary>
        /// Only the transition to offline matters here. Going online does nothing until diagnostic
        /// data arrives.
        /// </summary>
        private void OnlineSession_OnlineChanged(object sender, OnlineChangeEventArgs e)
        {
            if(e.IsOnline == false)
            {
                SLEOnlineMonitoring.ClearSafetyEditorState();
            }
        }

        /// <summary>
        /// Created on first use, so no monitoring object exists until a session event or other
        /// caller needs one.
        /// </summary>
        private OnlineMonitoring SLEOnlineMonitoring
        {
            get 
            {
                if(sleOnlineMonitoring_ == null)
                {
                    sleOnlineMonitoring_ = new OnlineMonitoring(this);
                }
               
                return sleOnlineMonitoring_;
            }
        }

        private OnlineMonitoring sleOnlineMonitoring_;

        #region FBVMList

        /// <summary>
        /// Holds every block on the canvas, including LLA and LLB pass-throughs. Lookups below tell
        /// them apart by lane, InstanceID and runtime type.
        /// </summary>
        public List<FunctionBlockVM> FBVMList
        {
            get { return fbVMList_; }
            private set { fbVMList_ = value; }
        }

        /// <summary>
        /// Each mutation of the block list also calls ChangeSafetyLogicDirty, so callers should use
        /// these methods rather than editing the list directly.
        /// </summary>
        public void AddFunctionBlockVM(FunctionBlockVM functionBlockVM)
        {
            fbVMList_.Add(functionBlockVM);
            ChangeSafetyLogicDirty();
        }

        public void RemoveFunctionBlockVM(FunctionBlockVM functionBlockVM)
        {
            fbVMList_.Remove(functionBlockVM);
            ChangeSafetyLogicDirty();
        }

        private List<FunctionBlockVM> fbVMList_ = new List<FunctionBlockVM>();

        #endregion

        #region Pending Pins

        /// <summary>
        /// Ordered list of pins the user has picked for a connection. Only positions 0 and 1 are
        /// read, by GetFirstPendingPin and GetSecondPendingPin.
        /// </summary>
        private List<IOPinVMBase> PendingConnectPins
        {
            get { return pendingConnectPins_; }
            set{ pendingConnectPins_ = value; }
        }

        /// <summary>
        /// There is no duplicate check, so a pin added twice fills two slots.
        /// </summary>
        public void AddPendingPin(IOPinVMBase pin)
        {
            PendingConnectPins.Add(pin);
        }

        /// <summary>
        /// The pin's state is refreshed only if it was actually pending, and only after it has left
        /// the list.
        /// </summary>
        public void RemovePendingPin(IOPinVMBase pin)
        {
            if (PendingConnectPins.Contains(pin))
            {
                PendingConnectPins.Remove(pin);
                pin.UpdateState();
            }
        }

        /// <summary>
        /// Copies the pins, empties the list, and only then calls UpdateState on each copied pin.
        /// Every refresh therefore runs with the list already empty, and nothing is enumerated
        /// while the list changes.
        /// </summary>
        public void ClearPendingPins()
        {
            List<IOPinVMBase> removeComplete = new List<IOPinVMBase>();
            foreach(var pin in PendingConnectPins)
            {
                removeComplete.Add(pin);
            }

            PendingConnectPins.Clear();
            foreach(var pin in removeComplete)
            {
                pin.UpdateState();
            }
        }

        /// <summary>
        /// Returns null when nothing is pending, rather than throwing.
        /// </summary>
        public IOPinVMBase GetFirstPendingPin()
        {
            if(PendingConnectPins.Count > 0)
            {
                return PendingConnectPins[0];
            }
            return null;
        }

        /// <summary>
        /// Returns null unless at least two pins are pending.
        /// </summary>
        public IOPinVMBase GetSecondPendingPin()
        {
            if(PendingConnectPins.Count > 1)
            {
                return PendingConnectPins[1];
            }
            return null;
        }

        private List<IOPinVMBase> pendingConnectPins_ = new List<IOPinVMBase>();

        #endregion

        #region ConnectLineVMList

        public List<ConnectLineVM> ConnectLineVMList
        {
            get { return connectLineVMList_; }
        }

        public void AddConnectLineVM(ConnectLineVM connectLine)
        {
            connectLineVMList_.Add(connectLine);
            ChangeSafetyLogicDirty();
        }

        /// <summary>
        /// True when any terminal item from the given source has AssignedCount above zero. FindAll
        /// returns an empty list when nothing matches, which yields false.
        /// </summary>
        public bool IsAnyTerminalUsed(IOSource source)
        {
            var terminalItemList = IOVm.TerminalItemList.FindAll(t => (t.Source == source) && (t.AssignedCount > 0));
            if ((terminalItemList != null) && (terminalItemList.Count > 0))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Works on a separate list built by GetVMsInSameGroup, so Delete handlers that remove
        /// items from FBVMList or ConnectLineVMList do not disturb this loop.
        /// </summary>
        public void DeleteGroup(string groupID)
        {
            var vmList = GetVMsInSameGroup(groupID);
            vmList.ForEach(vm => vm.Delete());
        }

        private void SelectGroup(string groupID)
        {
            var vmList = GetVMsInSameGroup(groupID);
            vmList.ForEach(vm => vm.IsSelected = true);
        }

        private void UnSelectGroup(string groupID)
        {
            var vmList = GetVMsInSameGroup(groupID);
            vmList.ForEach(vm => vm.IsSelected = false);
        }

        /// <summary>
        /// Collects function blocks and connection lines whose GroupID equals the argument, blocks
        /// first. Terminals are never included. The string comparison also treats two null GroupIDs
        /// as equal, so a null argument matches every block and line with no group.
        /// </summary>
        private List<VMBase> GetVMsInSameGroup(string groupID)
        {
            List<VMBase> vmList = new List<VMBase>();

            vmList.AddRange(FBVMList.FindAll(vm => vm.GroupID == groupID));
            vmList.AddRange(ConnectLineVMList.FindAll(vm => vm.GroupID == groupID));

            return vmList;
        }

        public void RemoveConnectLineVM(ConnectLineVM connectLine)
        {
            connectLineVMList_.Remove(connectLine);
            ChangeSafetyLogicDirty();
        }

        #endregion

        /// <summary>
        /// Holds both input and output terminals. FBInstanceNumber and Index identify them for the
        /// Find methods near the end of the class.
        /// </summary>
        public List<TerminalVMBase> TerminalVMList
        {
            get { return terminalVMList_; }
        }
        public void AddTerminalVM(TerminalVMBase terminalVM)
        {
            terminalVMList_.Add(terminalVM);
            ChangeSafetyLogicDirty();
        }

        public void RemoveTerminalVM(TerminalVMBase terminalVM)
        {
            terminalVMList_.Remove(terminalVM);
            ChangeSafetyLogicDirty();
        }

        private List<ConnectLineVM> connectLineVMList_ = new List<ConnectLineVM>();

        private List<TerminalVMBase> terminalVMList_ = new List<TerminalVMBase>();

        #region Selected VM

        /// <summary>
        /// The selection changes only when the new value differs and is either null or Selectable.
        /// A non-selectable value is ignored, and the old selection stays in place.
        /// </summary>
        public VMBase SelectedVM
        {
            get 
            { 
                return selectedVM_; 
            }
            set 
            {
                if (selectedVM_ != value)
                {
                    if ((value == null) || value.Selectable)
                    {
                        // The old item and its whole group are deselected before the field
                        // changes, and the new item and its group are selected after it, so
                        // exactly one group is highlighted when the setter finishes.
                        if (selectedVM_ != null)
                        {
                            selectedVM_.IsSelected = false;
                            this.UnSelectGroup(selectedVM_.GroupID);
                        }
                        selectedVM_ = value;

                        if (selectedVM_ != null)
                        {
                            selectedVM_.IsSelected = true;
                            this.SelectGroup(selectedVM_.GroupID);
                        }
                    }
                }
            }
        }

        private VMBase selectedVM_;

        #endregion

        #region Branch Calculate

        /// <summary>
        /// Sets where each line leaving this output splits off and whether that split dot is shown,
        /// using the Y of each line's VMPoints[1] against the pin's AnchorPointY. A single line
        /// never shows a split. Example with anchor 100 and three lines at Y 40, 100 and 160: the
        /// line at 40 is the smallest and lies above the anchor, so it uses VMPoints[2] and is
        /// shown (100 &lt;= 160). The line at 160 uses VMPoints[2] and is shown (40 &lt;= 100). The
        /// line at 100 uses VMPoints[1] and is shown.
        /// </summary>
        public void UpdateBranchPoint(OutputPinVM outputVM)
        {
            // FindAll never returns null, so the null check below always passes. Only the count
            // decides which branch runs.
            List<ConnectLineVM> lines = ConnectLineVMList.FindAll(n =>  n.VMOutputID == outputVM.VMID);
            if (lines != null)
            {
                if (lines.Count == 1)
                {
                    lines[0].BranchPointVisibility = false;
                }
                else if(lines.Count > 1)
                {
                    ConnectLineVM highestLine = GetHighestLine(lines);
                    ConnectLineVM lowestLine = GetLowestLine(lines);

                    // Second example, with anchor 100 and lines at 40 and 70: the line at 40 uses
                    // VMPoints[2] but is hidden, because 100 <= 70 is false. The line at 70 is the
                    // largest but not below the anchor, so it falls through to VMPoints[1] and is
                    // shown.
                    foreach (var item in lines)
                    {
                        if ((item.VMPoints[1].YPos == highestLine.VMPoints[1].YPos) && (item.VMPoints[1].YPos < outputVM.AnchorPointY))
                        {
                            item.BranchPoint = item.VMPoints[2];
                            item.BranchPointVisibility = outputVM.AnchorPointY <= lowestLine.VMPoints[1].YPos;
                        }
                        else if ((item.VMPoints[1].YPos == lowestLine.VMPoints[1].YPos) && (item.VMPoints[1].YPos > outputVM.AnchorPointY))
                        {
                            item.BranchPoint = item.VMPoints[2];
                            item.BranchPointVisibility = highestLine.VMPoints[1].YPos <= outputVM.AnchorPointY;
                        }
                        else
                        {
                            item.BranchPoint = item.VMPoints[1];
                            item.BranchPointVisibility = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Recomputes split points for every output that feeds this input's lines. An output with
        /// several lines is processed once per line.
        /// </summary>
        public void UpdateBranchPoint(InputPinVM inputVM)
        {
            inputVM.ConnectLines.ForEach(line => UpdateBranchPoint(line.VMOutput));
        }

        /// <summary>
        /// Returns the line whose VMPoints[1].YPos is smallest. When several lines tie, the last
        /// one in the list wins, because the running minimum equals each tied value in turn.
        /// Returns null for an empty list.
        /// </summary>
        private ConnectLineVM GetHighestLine(List<ConnectLineVM> lines)
        {
            var highestLine = Double.MaxValue;
            ConnectLineVM currentLine = null;
            foreach (var item in lines)
            {
                highestLine = Math.Min(highestLine, item.VMPoints[1].YPos);
                if (highestLine == item.VMPoints[1].YPos)
                {
                    currentLine = item;
                }
            }

            return currentLine;
        }

        /// <summary>
        /// Mirror of GetHighestLine: returns the line with the largest VMPoints[1].YPos, with the
        /// last one winning ties.
        /// </summary>
        private ConnectLineVM GetLowestLine(List<ConnectLineVM> lines)
        {
            var lowestLine = Double.MinValue;
            ConnectLineVM currentLine = null;
            foreach (var item in lines)
            {
                lowestLine = Math.Max(lowestLine, item.VMPoints[1].YPos);
                if (lowestLine == item.VMPoints[1].YPos)
                {
                    currentLine = item;
                }
            }

            return currentLine;   
        }

        #endregion

        #region Save Safety configration data

        /// <summary>
        /// Returns null when no ISLEDataManager service is registered or when its active model is
        /// not an ISafetyLogicEditorModel. The save and restore code below reads this property
        /// repeatedly and does not check it for null.
        /// </summary>
        public ISafetyLogicEditorModel SafetyConfigDataModel
        {
            get 
            {
                if(DataMgr != null)
                {
                    return DataMgr.ActiveModel as ISafetyLogicEditorModel;
                }
                return null;
            }
        }

        /// <summary>
        /// Looked up from the service provider on every access. It is not cached.
        /// </summary>
        private ISLEDataManager DataMgr
        {
            get
            {
                return ServicesProvider.BelmemexServicesProvider.Instance.GetServiceProvider(typeof(ISLEDataManager)) as ISLEDataManager;
            }
        }

        /// <summary>
        /// identify the project is in restoring, if the property is true, auto assign for the output of the output function blocks will be disable; otherwise it will be enable
        /// </summary>
        public bool IsInProjectRestoreMode { get; set; }

        /// <summary>
        /// whether the auto assign setting is enable or not, the restore and auto assign should not be enabled at the same time
        /// </summary>
        public bool IsAutoAssignTerminalEnabled
        {
            // Restore mode always overrides the header's setting. The result is also false when
            // there is no header.
            get
            {
                bool isAutoAssignEnable = false;
                if (HeaderVM != null)
                {
                    isAutoAssignEnable = HeaderVM.IsAutoAssignEnabled;
                }

                bool isRealAutoAssignEnable = IsInProjectRestoreMode ? false : isAutoAssignEnable;

                return isRealAutoAssignEnable;
            }
        }

        #region Save IOConfig

        /// <summary>
        /// Requires exactly 22 embedded terminal items and throws otherwise, before anything is
        /// written. Each item's configured parameters are stored under its Number. Plug-in debounce
        /// values follow for two sources.
        /// </summary>
        private void SetTerminalIOConfigData()
        {
            var embTerminalItemVmList = IOVm.TerminalItemList.FindAll(item => item is EmbeddedTerminalItemVM);
            if (embTerminalItemVmList.Count != 22)
            {
                string error = string.Format("The embedded terminal count is wrong: {0}",embTerminalItemVmList.Count);
                Logger.Debug(error);
                throw new Exception(error);
            }
            foreach (var terminalItem in embTerminalItemVmList)
            {
                var embTerminalItemVm = terminalItem as EmbeddedTerminalItemVM;
                SafetyConfigDataModel.IOConfig.SetTerminalParam(embTerminalItemVm.ConfiguredParams, embTerminalItemVm.Number);
            }

            SetPluginTerminalIOConfigData(IOSource.Plugin0);
            SetPluginTerminalIOConfigData(IOSource.Plugin1);
        }

        /// <summary>
        /// Maps Plugin0 to Slot0 and Plugin1 to Slot1. Any other source returns without writing
        /// anything.
        /// </summary>
        private void SetPluginTerminalIOConfigData(IOSource source)
        {
            PluginSlotIndex slotIndex;
            if (source == IOSource.Plugin0)
            {
                slotIndex = PluginSlotIndex.Slot0;
            }
            else if (source == TORLELIX.SLE.Interfaces.IOSource.Plugin1)
            {
                slotIndex = PluginSlotIndex.Slot1;
            }
            else
            {
                return;
            }

            var pluginTermianlItemVmList = IOVm.TerminalItemList.FindAll(item => (item is PluginTerminalItemVM) && (item.Source == source));
            // Only Input-type plug-in terminals carry a debounce value. Other types are skipped.
            foreach (PluginTerminalItemVM pluginTermianlItemVm in pluginTermianlItemVmList)
            {
                if (pluginTermianlItemVm.Type == IOPinType.Input)
                {
                    VMBase.BELMEMEXActivePluginConfig.SetDebounceValue((int)slotIndex, pluginTermianlItemVm.Number, (ushort)pluginTermianlItemVm.DebounceValue);
                }
            }
        }

        #endregion

        #region Save AppConfigPart1

        /// <summary>
        /// Writes every SMF-lane block in list order. A muting (override) block fills one parameter
        /// row per entry its muting config returns, starting at its InstanceID, plus three
        /// extra-data rows. Any other block fills a single row at its InstanceID. Blocks of Type 16
        /// must be SMFFunctionBlockVM, or the save throws. SaveFunctionBlockAlias runs once for
        /// each block.
        /// </summary>
        private void SetSMFConfigData()
        {
            int index = 0;
            foreach (FunctionBlockVM fbVM in FBVMList.Where(e => e.FunctionLane == SafetyFunctionLane.SMF))
            {
                MuteFunctionBlockVM muteFB = fbVM as MuteFunctionBlockVM;
                if (muteFB != null)
                {
                    var muteParamsList = muteFB.MutingConfigVm.GetConfigurationData();
                    // Row i of the muting data goes to InstanceID + i. A muting block at instance
                    // 5 with three entries therefore occupies rows 5, 6 and 7, which is the span
                    // RestoreSMF reads back.
                    for (int i = 0; i < muteParamsList.Count; i++)
                    {
                        SafetyConfigDataModel.AppConfigPart1.SetSMFParams(muteParamsList[i], fbVM.InstanceID + i);
                    }

                    SetMuteExtraConfigData(muteFB, ref index);
                }
                else
                {
                    var safetyParams = fbVM.ParamsConfigVM.GetConfigData() as SMFParams;
                    SafetyConfigDataModel.AppConfigPart1.SetSMFParams(safetyParams, fbVM.InstanceID);

                    SetSMFExtraConfigData(fbVM, ref index);
                }

                if (fbVM.Type == 16)
                {
                    SMFFunctionBlockVM feedbackFB = fbVM as SMFFunctionBlockVM;
                    if (feedbackFB == null)
                    {
                        string message = "The fbVM is not the type of SMFFunctionBlockVM";
                        Logger.Debug(message);
                        throw new Exception(message);
                    }

                    SafetyConfigDataModel.ExtraData.SetFeedBackInputInformation(feedbackFB.GetInputInformation());
                }

                SaveFunctionBlockAlias(fbVM);
            }
        }

        /// <summary>
        /// Hook that does nothing here. Derived editors may store block aliases. It is called for
        /// SMF and SOF blocks only.
        /// </summary>
        protected virtual void SaveFunctionBlockAlias(FunctionBlockVM fbVm)
        {
        }

        /// <summary>
        /// Writes three consecutive extra-data rows starting at the block's InstanceID: the first
        /// holds the unique id and the override pulse testing value, the second holds the fixed
        /// pair (11, 8), and the third holds zero and the same pulse testing value. Throws if the
        /// muting config has no override view model.
        /// </summary>
        private void SetMuteExtraConfigData(MuteFunctionBlockVM fbVM, ref int index)
        {
            byte uniqueId = fbVM.UniqueId;

            var muteOverrideVM = fbVM.MutingConfigVm.OverrideVm;
            if (muteOverrideVM == null)
            {
                string message = "fbVM.MutingConfigVm.OverrideVm return null";
                Logger.Debug(message);
                throw new Exception(message);
            }
            byte pulseTesting = muteOverrideVM.PulseTesting;
            SMFExtraParams firstRow = new SMFExtraParams(uniqueId, pulseTesting);
            SafetyConfigDataModel.ExtraData.SetSmfExtraParams(firstRow, fbVM.InstanceID);


            SMFExtraParams secondRow = new SMFExtraParams(11, 8);
            SafetyConfigDataModel.ExtraData.SetSmfExtraParams(secondRow, fbVM.InstanceID + 1);

            SMFExtraParams thirdRow = new SMFExtraParams(0, pulseTesting);
            SafetyConfigDataModel.ExtraData.SetSmfExtraParams(thirdRow, fbVM.InstanceID + 2);

            index += 1;
        }

        /// <summary>
        /// Writes one extra-data row with the block's unique id and pulse testing value. Throws
        /// unless the block's parameter view model is an SMFParamsConfigVM.
        /// </summary>
        private void SetSMFExtraConfigData(FunctionBlockVM fbVM, ref int index)
        {
            byte uniqueId = fbVM.UniqueId;

            var smfParamsConfigVm = fbVM.ParamsConfigVM as SMFParamsConfigVM;
            if (smfParamsConfigVm == null)
            {
                string message = "fbVM.ParamsConfigVM as SMFParamsConfigVM return null";
                Logger.Debug(message);
                throw new Exception(message);
            }

            byte pulseTesting = smfParamsConfigVm.PulseTesting;
            SMFExtraParams extraParams = new SMFExtraParams(uniqueId, pulseTesting);
            SafetyConfigDataModel.ExtraData.SetSmfExtraParams(extraParams, fbVM.InstanceID);

            index += 1;
        }

        #endregion

        #region Save AppConfigPart2

        /// <summary>
        /// LLA pass-through blocks are skipped here and saved separately by
        /// SetLLAPassThroughConfigData. Each other LLA block writes its parameters into
        /// AppConfigPart1 and must be an LLAFunctionBlockVM. Connection data is written for every
        /// such block except one whose UniqueId is 19.
        /// </summary>
        private void SetLLAConfigData()
        {
            var llaVMList = FBVMList.Where(e => e.FunctionLane == SafetyFunctionLane.LLA);
            foreach (FunctionBlockVM fbVM in llaVMList)
            {
                if (fbVM is LLAPassThroughVM)
                {
                    continue;
                }

                var llaParams = fbVM.ParamsConfigVM.GetConfigData() as LLAParams;
                SafetyConfigDataModel.AppConfigPart1.SetLLAParams(llaParams, fbVM.InstanceID);

                var llaFB = fbVM as LLAFunctionBlockVM;
                if (llaFB == null)
                {
                    string message = "The fbVM is not the type of LLAFunctionBlockVM";
                    Logger.Debug(message);
                    throw new Exception(message);
                }

                if (llaFB.UniqueId != 19)
                {
                    SafetyConfigDataModel.ExtraData.SetLLAConnectionData(llaFB.GetConnectionData());
                }
            }
        }

        /// <summary>
        /// For each pass-through row, gathers the pass-through blocks sharing that InstanceID and
        /// records one source byte per block, in Index order. Indices must run 0..n-1 without gaps,
        /// because each position is located with Find. A block with no input line records 0xFE. A
        /// block with one input line records the feeding block's InstanceID. A block with more
        /// lines records nothing. A row is written only if at least one byte was added.
        /// </summary>
        private void SetLLAPassThroughConfigData()
        {
            for (int currentInstanceId = 0; currentInstanceId < SafetyConfigDataModel.ExtraData.LLAPassThroughRowCount; currentInstanceId++)
            {
                PassThroughConnectionData connectData = new PassThroughConnectionData();
                var passThroughVms = new List<LLAPassThroughVM>();
                foreach(LLAPassThroughVM passThroughVm in FBVMList.Where(e => (e is LLAPassThroughVM) && (e.InstanceID == currentInstanceId)))
                {
                    passThroughVms.Add(passThroughVm);
                }
                for (int currentIndex = 0; currentIndex < passThroughVms.Count; currentIndex++)
                {
                    var passThroughVm = passThroughVms.Find(e => e.Index == currentIndex);

                    int count = passThroughVm.InputLines.Count();
                    if (count == 0)
                    {
                        // 0xFE is the same value as the 254 that RestoreLLAPassThrough leaves
                        // unconnected, so an empty pass-through is rebuilt as an empty one.
                        connectData.AddSmfID(0xFE);
                    }
                    else if (count == 1)
                    {
                        var inputFB = passThroughVm.InputLines[0].VMOutput.VMParent as FunctionBlockVM;
                        connectData.AddSmfID((byte)inputFB.InstanceID);
                    }
                }

                if (connectData.PassThroughCount != 0)
                {
                    SafetyConfigDataModel.ExtraData.SetLLAPassThroughConnectionData(currentInstanceId, connectData);
                }
            }
        }

        /// <summary>
        /// Every LLB-lane block writes its parameters and connection data. Any block in this lane
        /// that is not an LLBFunctionBlockVM makes the save throw after its parameters were already
        /// written.
        /// </summary>
        private void SetLLBConfigData()
        {
            var llbVmList = FBVMList.Where(e => e.FunctionLane == SafetyFunctionLane.LLB);
            foreach (FunctionBlockVM fbVM in llbVmList)
            {
                var llbParams = fbVM.ParamsConfigVM.GetConfigData() as LLBParams;
                SafetyConfigDataModel.AppConfigPart2.SetLLBParams(llbParams, fbVM.InstanceID);

                var llbFB = fbVM as LLBFunctionBlockVM;
                if (llbFB == null)
                {
                    string message = "The fbVM is not the type of LLBFunctionBlockVM";
                    Logger.Debug(message);
                    throw new Exception(message);
                }

                SafetyConfigDataModel.ExtraData.SetLLBConnectionData(llbFB.GetConnectionData());
            }
        }

        /// <summary>
        /// Each SOF block writes its parameters, its output configuration and its output
        /// information. The alias hook then runs. The block is cast to SOFFunctionBlockVM without a
        /// check.
        /// </summary>
        private void SetSOFConfigData()
        {
            var sofVMList = FBVMList.Where(e => e.FunctionLane == SafetyFunctionLane.SOF);
            foreach (FunctionBlockVM fbVM in sofVMList)
            {
                var sofParams = fbVM.ParamsConfigVM.GetConfigData() as SOFParams;
                SafetyConfigDataModel.AppConfigPart2.SetSOFParams(sofParams, fbVM.InstanceID);

                var sofFB = fbVM as SOFFunctionBlockVM;
                var outputConfigParams = sofFB.OutputConfigData;
                SafetyConfigDataModel.AppConfigPart2.SetOutputConfigParams(outputConfigParams, fbVM.InstanceID);

                SafetyConfigDataModel.ExtraData.SetSOFOutputInformation(sofFB.GetSOFOutputInformation());

                SaveFunctionBlockAlias(fbVM);
            }
        }

        #endregion

        /// <summary>
        /// Terminal IO first, then the lanes from left to right. LLA pass-throughs come after the
        /// LLA blocks and before LLB. Any exception stops the remaining steps.
        /// </summary>
        private void SetSafetyConfigs()
        {
            SetTerminalIOConfigData();
            SetSMFConfigData();
            SetLLAConfigData();
            SetLLAPassThroughConfigData();
            SetLLBConfigData();
            SetSOFConfigData();
        }

        private void ClearConfigData()
        {
            SafetyConfigDataModel.ClearSafetyConfigFiles();
        }

        /// <summary>
        /// Starts from cleared configuration files, so rows from blocks that no longer exist are
        /// not carried over. Files are written only when every Set step completes without throwing.
        /// </summary>
        public void SaveSafetyConfigs()
        {
            ClearConfigData();

            SetSafetyConfigs();

            SafetyConfigDataModel.SaveSafetyConfigFiles();
        }

        #endregion

        #region Restore

        /// <summary>
        /// Scans 24 SMF rows. A row with no extra data, or with a unique id of zero, creates no
        /// block. When extra data has unique id 23 and pulse testing 2, the value is changed to 4
        /// before use. A definition in the Override category consumes this row and the next two as
        /// a single muting block.
        /// </summary>
        private void RestoreSMF(ISafetyEditorView editor)
        {
            for (int i = 0; i < 24; i++)
            {
                SMFExtraParams extraParams = SafetyConfigDataModel.ExtraData.GetSmfExtraParams(i);
                byte? uniqueId = 0;
                byte settingFromIo = 0;
                if (extraParams != null)
                {
                    uniqueId = extraParams.UniqueId;
                    settingFromIo = extraParams.PulseTestingValue;
                    if (uniqueId == 23 && uniqueId.HasValue && settingFromIo == 2)
                    {
                        settingFromIo = 4;
                    }
                }

                var safetyParams = SafetyConfigDataModel.AppConfigPart1.GetSMFParams(i);

                Logger.DebugFormat("=========== index={0}, Unique Id={1} =============", i, uniqueId);
                if (uniqueId > 0 && uniqueId.HasValue)
                {
                    IFunctionBlock function = VMBase.FunctionDefs.GetSMFDefinition(uniqueId.Value);

                    if (function != null && function.Category == FunctionBlockCategory.Override)
                    {
                        var safetyParams2 = SafetyConfigDataModel.AppConfigPart1.GetSMFParams(i + 1);
                        var safetyParams3 = SafetyConfigDataModel.AppConfigPart1.GetSMFParams(i + 2);

                        List<SMFParams> safetyParamsList = new List<SMFParams>();
                        safetyParamsList.Add(safetyParams);
                        safetyParamsList.Add(safetyParams2);
                        safetyParamsList.Add(safetyParams3);
                        AddMuteFunctionBlockAndSetParams(function, safetyParamsList, settingFromIo, editor, i);

                        // Adding 2 here plus the loop's increment skips the two rows the muting
                        // block consumed. For a muting block at row 5, the next row read is 8.
                        i += 2;
                    }
                    else
                    {
                        var fbVM = AddFunctionBlockAndSetParams(function, safetyParams, editor, SafetyFunctionLane.SMF, i);

                        var smfParamsConfigVM = fbVM.ParamsConfigVM as SMFParamsConfigVM;
                        if(smfParamsConfigVM == null)
                        {
                            string message = "fbVM.ParamsConfigVM as SMFParamsConfigVM return null";
                            Logger.Debug(message);
                            throw new Exception(message);
                        }
                        // Pulse testing comes from the extra-data row, not from the parameter row
                        // applied inside AddFunctionBlockAndSetParams.
                        smfParamsConfigVM.PulseTesting = settingFromIo;

                        if (fbVM.Type == 16)
                        {
                            SMFFunctionBlockVM feedbackFB = fbVM as SMFFunctionBlockVM;
                            if (feedbackFB == null)
                            {
                                string message = "The fbVM is not the type of SMFFunctionBlockVM";
                                Logger.Debug(message);
                                throw new Exception(message);
                            }

                            var information = SafetyConfigDataModel.ExtraData.GetFeedBackInputInformation(i);
                            feedbackFB.SetInputInformation(information);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Scans 16 LLA rows and rebuilds each row whose Type is above zero. A Type 2 row linked to
        /// a muting SMF block is skipped, and that check looks at SMF blocks already on the canvas,
        /// so RestoreSMF must run first.
        /// </summary>
        private void RestoreLLA(ISafetyEditorView editor)
        {
            for (int i = 0; i < 16; i++)
            {
                LLAParams llaParams = SafetyConfigDataModel.AppConfigPart1.GetLLAParams(i);
                if (llaParams != null && llaParams.Type > 0)
                {
                    byte functionType = llaParams.Type;

                    if ((functionType == 2) && IsLLAConnectedWithMute(llaParams))
                    {
                        continue;
                    }

                    IFunctionBlock function = VMBase.FunctionDefs.GetLLADefinition(functionType);
                    var fbVM = AddFunctionBlockAndSetParams(function, llaParams, editor, SafetyFunctionLane.LLA, i);

                    var llaFB = fbVM as LLAFunctionBlockVM;
                    if (llaFB == null)
                    {
                        string message = "The fbVM is not the type of LLAFunctionBlockVM";
                        Logger.Debug(message);
                        throw new Exception(message);
                    }

                    var connectData = SafetyConfigDataModel.ExtraData.GetLLAConnectionData(i);
                    llaFB.SetConnectionData(connectData);
                }
            }
        }

        /// <summary>
        /// Creates one pass-through block for each stored source byte, all sharing the row's
        /// InstanceID. A byte of 254 leaves that block unconnected. Any other byte is taken as an
        /// SMF InstanceID, and that block's first output pin is linked to the pass-through's input.
        /// The SMF block must already exist, or the lookup returns null and the link throws.
        /// </summary>
        private void RestoreLLAPassThrough(ISafetyEditorView editor)
        {
            for (int instanceId = 0; instanceId < SafetyConfigDataModel.ExtraData.LLAPassThroughRowCount; instanceId++) 
            {
                var ptData = SafetyConfigDataModel.ExtraData.GetLLAPassThroughConnectionData(instanceId);               
                if (ptData != null)
                {
                    for (int index = 0; index < ptData.SMFIDList.Count; index++)
                    {
                        LLAPassThroughVM ptVm = new LLAPassThroughVM(instanceId, this);
                        EditorVM.AddFunctionBlockVM(ptVm);
                        EditorView.AddPassThroughBlockCtrlInLLALane(instanceId, ptVm);

                        if (ptData.SMFIDList[index] != 254)
                        {
                            var inputFB = EditorVM.GetFunctionBlockVm(SafetyFunctionLane.SMF, ptData.SMFIDList[index]);                        
                            var outputPin = inputFB.OutputPinVMs[0] as OutputPinVM;
                            EditorVM.DrawConnectionBetweenNeighborLane(ptVm.InputPinVMs[0], outputPin);                          
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same pattern as RestoreLLA for 16 LLB rows, applying the stored connection data after
        /// each block is created.
        /// </summary>
        private void RestoreLLB(ISafetyEditorView editor)
        {
            for (int i = 0; i < 16; i++)
            {
                LLBParams llbParams = SafetyConfigDataModel.AppConfigPart2.GetLLBParams(i);
                if (llbParams != null && llbParams.Type > 0)
                {
                    IFunctionBlock function = VMBase.FunctionDefs.GetLLBDefinition(llbParams.Type);
                    var fbVM = AddFunctionBlockAndSetParams(function, llbParams, editor, SafetyFunctionLane.LLB, i);
                    var llbFB = fbVM as LLBFunctionBlockVM;
                    if (llbFB == null)
                    {
                        string message = "The fbVM does not exist";
                        Logger.Debug(message);
                        throw new Exception(message);
                    }

                    var connectData = SafetyConfigDataModel.ExtraData.GetLLBConnectionData(i);                    
                    llbFB.SetConnectionData(connectData);
                }
            }
        }

        /// <summary>
        /// Scans 16 SOF rows. A nonzero Type with no matching definition throws rather than
        /// skipping the row. Stored output information is applied to each block that was created.
        /// </summary>
        private void RestoreSOF(ISafetyEditorView editor)
        {
            for (int i = 0; i < 16; i++)
            {
                SOFParams sofParams = SafetyConfigDataModel.AppConfigPart2.GetSOFParams(i);
                if (sofParams != null && sofParams.Type > 0)
                {
                    FunctionBlockVM fbVM = null;
                    IFunctionBlock function = VMBase.FunctionDefs.GetSOFDefinition(sofParams.Type);
                    if(function == null)
                    {
                        string message = string.Format("Cannot get the definition for function block with type Id {0}",sofParams.Type);
                        Logger.Error(message);
                        throw new Exception(message);
                    }

                    fbVM = AddFunctionBlockAndSetParams(function, sofParams, editor, SafetyFunctionLane.SOF, i);
                    SafetyConfigDataModel.AppConfigPart2.GetOutputConfigParams(i);

                    if (fbVM != null)
                    {
                        SOFFunctionBlockVM sofFB = fbVM as SOFFunctionBlockVM;
                        var information = SafetyConfigDataModel.ExtraData.GetSOFOutputInformation(i);
                        sofFB.SetSOFOutputInformation(information);
                    }
                }
            }
        }

        /// <summary>
        /// Sets restore mode first, so no terminal is auto-assigned while blocks are rebuilt. The
        /// lane order matters: LLA and pass-through restore look up SMF blocks, and connection data
        /// refers to blocks from earlier lanes. Any failure is logged and rethrown as a new
        /// exception carrying the original message text. The finally block always leaves restore
        /// mode, whether or not an error occurred.
        /// </summary>
        public void ReloadSafetyConfigurations(ISafetyEditorView editor)
        {
            try
            {
                IsInProjectRestoreMode = true;

                Logger.Debug("=========== before the loop =============");

                RestoreSMF(editor);

                RestoreLLA(editor);

                RestoreLLAPassThrough(editor);

                RestoreLLB(editor);

                RestoreSOF(editor);

            }
            catch (Exception ex)
            {
                string message = string.Format("Error occurred while reloading safety configurations, detailed error is '{0}'", ex.Message);
                Logger.Error(message);
                throw new Exception(message);
            }
            finally
            {
                IsInProjectRestoreMode = false;
                Logger.Debug("=========== end the loop =============");
            }
        }

        /// <summary>
        /// Builds toolbox data from the active device's catalog id, firmware revision and the
        /// definition. The function type is taken from the stored parameters. The editor view
        /// creates and places the block, and the stored parameters are then pushed into its config
        /// view model. The result is cast with as and used without a null check.
        /// </summary>
        private FunctionBlockVM AddFunctionBlockAndSetParams(IFunctionBlock fbDefines, SafetyFunctionParams safetyParams, ISafetyEditorView editor, SafetyFunctionLane functionLane, int instanceId)
        {
            ToolboxItemData data = new ToolboxItemData(VMBase.BELMEMEXActiveDeviceMetaData.CatalogId, VMBase.BELMEMEXActiveDeviceMetaData.BelmemexFWRevision, fbDefines);
            data.FunctionType = safetyParams.Type;
            FunctionBlockVM fbVM = editor.AddFunctionBlock(functionLane, instanceId, data) as FunctionBlockVM;
            fbVM.ParamsConfigVM.SetConfigData(safetyParams);

            RestoreFunctionBlockAlias(fbVM);

            return fbVM;
        }

        /// <summary>
        /// Hook that does nothing here, paired with SaveFunctionBlockAlias. It runs after
        /// parameters are applied.
        /// </summary>
        protected virtual void RestoreFunctionBlockAlias(FunctionBlockVM fbVm)
        {
        }

        /// <summary>
        /// The function type comes from the first of the three rows, and all three rows, together
        /// with the definition's input types and the override pulse testing value, go to the muting
        /// config. Throws if the view did not create a MuteFunctionBlockVM.
        /// </summary>
        private FunctionBlockVM AddMuteFunctionBlockAndSetParams(IFunctionBlock fbDefines, List<SMFParams> safetyParamsList, byte overridePulseTesting, ISafetyEditorView editor, int instanceId)
        {
            ToolboxItemData data = new ToolboxItemData(VMBase.BELMEMEXActiveDeviceMetaData.CatalogId, VMBase.BELMEMEXActiveDeviceMetaData.BelmemexFWRevision, fbDefines);
            SMFParams firstParams = safetyParamsList[0];
            data.FunctionType = firstParams.Type;
            MuteFunctionBlockVM muteFbVM = editor.AddFunctionBlock(SafetyFunctionLane.SMF, instanceId, data) as MuteFunctionBlockVM;
            if (muteFbVM == null)
            {
                throw new Exception("The function block view model should be the type MuteFunctionBlockVM and cannot be null.");
            }

            muteFbVM.MutingConfigVm.SetConfigurationData(safetyParamsList, fbDefines.InputsType, overridePulseTesting);

            RestoreFunctionBlockAlias(muteFbVM);

            return muteFbVM;
        }
        #endregion

        /// <summary>
        /// Returns null unless the first block is in the SMF lane. It prefers a pass-through with
        /// the same InstanceID as the SMF block that is directly connected to it, and otherwise
        /// accepts any directly connected pass-through. The second argument does not affect the
        /// search.
        /// </summary>
        public LLAPassThroughVM FindLLAPassthrough(FunctionBlockVM smfFB, FunctionBlockVM llbFB)
        {
            if ((smfFB == null) || (smfFB.FunctionLane != SafetyFunctionLane.SMF))
                return null;

            int index = smfFB.InstanceID;

            FunctionBlockVM fbVM = EditorVM.FBVMList.Find(fb => (fb is LLAPassThroughVM) &&
                                                                              (fb.InstanceID == index) &&
                                                                              (fb.IsConnectWithDirectly(smfFB)));
            if (fbVM == null)
            {
                fbVM = EditorVM.FBVMList.Find(fb => (fb is LLAPassThroughVM) &&
                                                                               (fb.IsConnectWithDirectly(smfFB)));
            }
            return fbVM as LLAPassThroughVM;
        }

        /// <summary>
        /// get the function blocks which is using the same source with the item as the test source
        /// </summary>
        public List<FunctionBlockVM> GetFBVMListUsingSameTestSource(EmbeddedTerminalItemVM item)
        {
            List<FunctionBlockVM> fbList = new List<FunctionBlockVM>();
            foreach (var fbVM in FBVMList.FindAll(fb => fb.FunctionLane == SafetyFunctionLane.SMF))
            {
                TestSrcsWithAdvSettingsVM paramVM = fbVM.ParamsConfigVM as TestSrcsWithAdvSettingsVM;
                if (paramVM != null)
                {
                    byte testSourceNumber = 0;
                    switch (item.ConfiguredType)
                    {
                        case EmbededTerminalType.TestSourceA:
                            testSourceNumber = paramVM.TestSourceA;
                            break;
                        case EmbededTerminalType.TestSourceB:
                            testSourceNumber = paramVM.TestSourceB;
                            break;
                        case EmbededTerminalType.TestSourceC:
                            testSourceNumber = paramVM.TestSourceC;
                            break;
                        default:
                            continue;
                    }

                    var terminalVm = this.IOVm.FindTerminalByNumber(IOSource.Embedded, TORLELIX.SLE.Interfaces.IOPinType.MultiFuncIO, testSourceNumber);
                    if(item == terminalVm)
                    {
                        // Adds the parameter view model's parent, which can differ from the loop
                        // variable only if VMParent is not the owning block. The added entry is
                        // null when the parent is not a FunctionBlockVM.
                        fbList.Add(paramVM.VMParent as FunctionBlockVM);
                    }
                }
            }

            return fbList;
        }

        /// <summary>
        /// Excludes LLA pass-throughs, because each one is created with the InstanceID of the SMF
        /// block it serves and would otherwise collide with real blocks in lookups by id.
        /// </summary>
        internal FunctionBlockVM GetFunctionBlockVm(SafetyFunctionLane functionLane, byte instanceId)
        {
            FunctionBlockVM fbVM = FBVMList.Find(e => ((e.InstanceID == instanceId) &&
                                                       (e.FunctionLane == functionLane) &&
                                                       !(e is LLAPassThroughVM)));
            return fbVM;
        }

        /// <summary>
        /// drawing connection between input pin and output pin 
        /// It will decides what mechanism used to draw the connection line
        /// </summary>
        public List<ConnectLineVM> DrawConnection(IOPinVMBase first, IOPinVMBase second)
        {
            // Pin order does not matter: each pin is classified as input or output. Two inputs,
            // two outputs, or a non-input that is not an OutputPinVM leave one side null and throw
            // below.
            if (first == null || second == null)
            {
                string errMsg = "Less than one pin cannot create a line";
                Logger.Debug(errMsg);
                throw new Exception(errMsg);
            }

            InputPinVM inputPin = null;
            OutputPinVM outputPin = null;
            if (first is InputPinVM)
            {
                inputPin = first as InputPinVM;
            }
            else
            {
                outputPin = first as OutputPinVM;
            }

            if (second is InputPinVM)
            {
                inputPin = second as InputPinVM;
            }
            else
            {
                outputPin = second as OutputPinVM;
            }

            if (inputPin == null || outputPin == null)
            {
                string errMsg = "The input pin or out pin cannot be null when creating a line";
                Logger.Error(errMsg);
                throw new Exception(errMsg);
            }

            FunctionBlockVM inputFb = inputPin.VMParent as FunctionBlockVM;
            FunctionBlockVM outputFb = outputPin.VMParent as FunctionBlockVM;

            // Routing rules. SMF to LLB or SOF skips LLA and goes through an LLA pass-through. LLA
            // to SOF skips LLB and goes through an LLB pass-through. Everything else, including
            // terminals and neighbouring lanes, gets a direct line.
            if (inputFb != null && outputFb != null)
            {

                if ((inputFb.FunctionLane == SafetyFunctionLane.LLB) ||
                          (inputFb.FunctionLane == SafetyFunctionLane.SOF))
                {
                    if (outputFb.FunctionLane == SafetyFunctionLane.SMF)
                    {
                        return DrawConnectionFromSMFToLLBOrSOF(inputPin, outputPin);
                    }
                }

                if ((inputFb.FunctionLane == SafetyFunctionLane.SOF) && (outputFb.FunctionLane == SafetyFunctionLane.LLA))
                {
                    return DrawConnectionFromLLAToSOF(inputPin, outputPin);
                }
            }

            return DrawConnectionBetweenNeighborLane(inputPin, outputPin);
        }

        /// <summary>
        /// Before anything is created, the count of LLBFunctionBlockVM instances is checked for SOF
        /// targets, and the method throws at 16, so a full lane leaves no new pass-through behind.
        /// An existing pass-through for this SMF block is reused. Otherwise a new one is created
        /// with the SMF block's InstanceID and placed in the LLA lane.
        /// </summary>
        public List<ConnectLineVM> DrawConnectionFromSMFToLLBOrSOF(InputPinVM inputPin, OutputPinVM outputPin)
        {
            List<ConnectLineVM> lineList = new List<ConnectLineVM>();

            FunctionBlockVM inputFB = inputPin.VMParent as FunctionBlockVM;
            FunctionBlockVM outputFB = outputPin.VMParent as FunctionBlockVM;
            if (inputFB.FunctionLane == SafetyFunctionLane.SOF)
            {
                int llbCount = FBVMList.Count(e => e is LLBFunctionBlockVM);
                if (llbCount == 16)
                {
                    string message = string.Format("There isn't available function target on Logic Level B lane.");
                    Logger.Error(message);
                    throw new Exception(message);
                }
            }

            var passThroughVM = EditorVM.FindLLAPassthrough(outputFB, inputFB);
            if (passThroughVM == null)
            {
                var index = outputFB.InstanceID;
                passThroughVM = new LLAPassThroughVM(index, this);
                EditorVM.AddFunctionBlockVM(passThroughVM);
                EditorView.AddPassThroughBlockCtrlInLLALane(index, passThroughVM);
            }
 
            // Both legs go back through DrawConnection, so each leg is routed again by lane. A
            // pass-through-to-SOF leg can therefore pick up an LLB pass-through of its own. The
            // returned list holds every line created along the way.
            var smfLines = DrawConnection(outputPin, passThroughVM.InputPinVMs[0]);
            lineList.AddRange(smfLines);

            var llbLines = DrawConnection(passThroughVM.OutputPinVMs[0], inputPin);
            lineList.AddRange(llbLines);

            return lineList;
        }

        /// <summary>
        /// Reuses an LLB pass-through already directly connected to the LLA block, so one LLA block
        /// feeding several SOF blocks shares a single pass-through. A new one is created by the
        /// view from the LLA and SOF instance ids. If the view returns null, no line is drawn and
        /// the list is empty.
        /// </summary>
        public List<ConnectLineVM> DrawConnectionFromLLAToSOF(InputPinVM inputPin, OutputPinVM outputPin)
        {
            List<ConnectLineVM> lineList = new List<ConnectLineVM>();

            var inputFB = inputPin.VMParent as FunctionBlockVM;
            var outputFB = outputPin.VMParent as FunctionBlockVM;

            var passThroughVM = EditorVM.FBVMList.Find(fb => (fb is LLBPassThroughVM) &&
                                                              (fb.IsConnectWithDirectly(outputFB)));
            if (passThroughVM == null)
            {
                passThroughVM = EditorView.AddPassThroughBlockCtrlInLLBLane(outputFB.InstanceID, inputFB.InstanceID) as FunctionBlockVM;
                if (passThroughVM != null)
                {
                    AddFunctionBlockVM(passThroughVM);
                }
            }

            if (passThroughVM != null)
            {
                var llaLines = DrawConnection(outputPin, passThroughVM.InputPinVMs[0]);
                lineList.AddRange(llaLines);

                var sofLines = DrawConnection(passThroughVM.OutputPinVMs[0], inputPin);
                lineList.AddRange(sofLines);
            }

            return lineList;
        }

        /// <summary>
        /// Creates at most one line per input/output pair, matched by VM IDs. When the pair is
        /// already linked, nothing is added and the list is empty, but both pins still refresh
        /// their state.
        /// </summary>
        public List<ConnectLineVM> DrawConnectionBetweenNeighborLane(InputPinVM input, OutputPinVM output)
        {
            List<ConnectLineVM> lineList = new List<ConnectLineVM>();
            //Check if it is already connected.
            ConnectLineVM vmLine = ConnectLineVMList.Find(n => n.VMInputID == input.VMID && n.VMOutputID == output.VMID);
            if (vmLine == null)
            {
                //Add Line.
                var functionBlock = output.VMParent as FunctionBlockVM;
                var terminal = output.VMParent as TerminalVMBase;
                if (functionBlock == null && terminal == null)
                {
                    string message = "The IO pin must be set on a Function Block or Terminal IO control";
                    Logger.Error(message);
                    throw new Exception(message);
                }

                // 0.5 is used when the output belongs to a terminal. For a block output, the view
                // computes the bend position instead.
                float turnningPoint = 0.5f;
                if (functionBlock != null)
                {
                    turnningPoint = EditorView.CalcTurningPercentForFunctionBlock(functionBlock);
                }

                ConnectLineVM vmConnectLine;
                // A line touching a terminal on either end is built as UnselectableConnectLineVM.
                if ((output.VMParent is TerminalVMBase) || (input.VMParent is TerminalVMBase))
                {
                    vmConnectLine = new UnselectableConnectLineVM(input, output, turnningPoint, this);
                }
                else
                {
                    vmConnectLine = new ConnectLineVM(input, output, turnningPoint, this);
                }
                AddConnectLineVM(vmConnectLine);

                lineList.Add(vmConnectLine);
                // The line must already be in ConnectLineVMList here, because UpdateBranchPoint
                // finds the output's lines through that list.
                UpdateBranchPoint(output);

                // Deleting the line notifies both pins, and any pass-through or terminal at either
                // end, so they can drop their references.
                vmConnectLine.DeleteEvent += new VMBase.DeleteEventHandler(input.OnDeleteConnectLine);
                vmConnectLine.DeleteEvent += new VMBase.DeleteEventHandler(output.OnDeleteConnectLine);
                if (input.VMParent is LLAPassThroughVM)
                {
                    vmConnectLine.DeleteEvent += new VMBase.DeleteEventHandler((input.VMParent as LLAPassThroughVM).OnConnectLineDelete);
                }
                else if (input.VMParent is LLBPassThroughVM)
                {
                    vmConnectLine.DeleteEvent += new VMBase.DeleteEventHandler((input.VMParent as LLBPassThroughVM).OnConnectLineDelete);
                }
                else if(input.VMParent is TerminalVMBase)
                {
                    vmConnectLine.DeleteEvent += new VMBase.DeleteEventHandler((input.VMParent as TerminalVMBase).OnConnectLineDelete);
                }

                if (output.VMParent is LLAPassThroughVM)
                {
                    vmConnectLine.DeleteEvent += new VMBase.DeleteEventHandler((output.VMParent as LLAPassThroughVM).OnConnectLineDelete);
                }
                else if (output.VMParent is LLBPassThroughVM)
                {
                    vmConnectLine.DeleteEvent += new VMBase.DeleteEventHandler((output.VMParent as LLBPassThroughVM).OnConnectLineDelete);
                }
                else if (output.VMParent is TerminalVMBase)
                {
                    vmConnectLine.DeleteEvent += new VMBase.DeleteEventHandler((output.VMParent as TerminalVMBase).OnConnectLineDelete);
                }

                // In the other direction, deleting a function block at either end deletes this
                // line through its own DeleteEvent.
                if (input.VMParent is FunctionBlockVM)
                {
                    input.VMParent.DeleteEvent += new VMBase.DeleteEventHandler(sender =>
                    {
                        vmConnectLine.Delete();
                    });
                }

                if (output.VMParent is FunctionBlockVM)
                {
                    output.VMParent.DeleteEvent += new VMBase.DeleteEventHandler(sender =>
                    {
                        vmConnectLine.Delete();
                    });
                }

                if (EditorView != null)
                {
                    EditorView.CreateAndDrawConnectLine(vmConnectLine);
                }
            }

            input.UpdateState();
            output.UpdateState();
            return lineList;
        }

        #region Add Terminal

        /// <summary>
        /// The new terminal's Index is one more than the number of input terminals already tied to
        /// this instance id. With two existing terminals, it gets Index 3. The pin must belong to
        /// an SMFFunctionBlockVM, or the method throws before anything is created. The terminal is
        /// registered and linked before the view is told about it, and auto-assignment comes last.
        /// </summary>
        public void AddInputTerminal(SMFInputPinVM inputPinVm, int fbInstanceId)
        {
            var inputList = FindInputTerminals(fbInstanceId);
            int count = inputList.Count;

            var fbVm = inputPinVm.VMParent as SMFFunctionBlockVM;
            if (fbVm == null)
            {
                string error = "The input pin is not on function block";
                Logger.Error(error);
                throw new Exception(error);
            }

            var inputTerminalVm = fbVm.CreateInputTerminal();
            inputTerminalVm.FBInstanceNumber = fbInstanceId;
            inputTerminalVm.Index = count + 1;
            AddTerminalVM(inputTerminalVm);
            DrawConnection(inputPinVm, inputTerminalVm.PinVM);

            if (EditorView != null)
            {
                EditorView.AddInputTerminal(inputTerminalVm, fbInstanceId);
            }

            if (IsAutoAssignTerminalEnabled)
            {
                inputTerminalVm.SelectFirstAvailableItem();
            }
        }

        /// <summary>
        /// Uses the SOF block's configured default count as the initial number of terminals per
        /// output pin.
        /// </summary>
        public void AddOutputTerminals(int functionBlockInstanceId)
        {
            int defaultCount = GetOutputConfigDefaultCount(functionBlockInstanceId);

            AddOutputTerminals(functionBlockInstanceId, defaultCount);
        }

        /// <summary>
        /// Calls AddOutputTerminal initialTerminalCount times for each output pin.
        /// AddOutputTerminal counts terminals across all pins of the instance, so later calls can
        /// stop early. For example, with two pins and a count of 1, the second pin gets a terminal
        /// only if the first pin's terminal already has a selected item.
        /// </summary>
        public void AddOutputTerminals(int functionBlockInstanceId, int initialTerminalCount)
        {
            FunctionBlockVM fbVM = FBVMList.Find(e => e.InstanceID == functionBlockInstanceId && e.FunctionLane == SafetyFunctionLane.SOF);
            if (fbVM == null)
            {
                string errMsg = string.Format("Cannot find the FunctionBlockVM with instance id {0} in SOF lane.", functionBlockInstanceId);
                Logger.Error(errMsg);
                throw new Exception(errMsg);
            }

            for (int outputPinIndex = 0; outputPinIndex < fbVM.OutputPinCount; outputPinIndex++)
            {
                for (int i = 0; i < initialTerminalCount; i++)
                {
                    AddOutputTerminal(functionBlockInstanceId, outputPinIndex, initialTerminalCount, false);
                }
            }
        }

        /// <summary>
        /// Marked as additional, so the new terminal is never auto-assigned. The default count
        /// still limits it, because the add is refused while any existing terminal is unassigned.
        /// </summary>
        public void AddAdditionalOutputTerminal(int functionBlockInstanceId, int indexOfOutputPin)
        {
            var defaultCount = GetOutputConfigDefaultCount(functionBlockInstanceId);
            AddOutputTerminal(functionBlockInstanceId, indexOfOutputPin, defaultCount, true);
        }

        /// <summary>
        /// Throws if no SOF block has this instance id, or if its parameter view model is not an
        /// SOFParamsConfigVMBase.
        /// </summary>
        private int GetOutputConfigDefaultCount(int sofInstanceId)
        {
            SOFFunctionBlockVM fbVM = FBVMList.Find(e => e.InstanceID == sofInstanceId && e.FunctionLane == SafetyFunctionLane.SOF) as SOFFunctionBlockVM;
            if(fbVM == null)
            {
                string errMsg = string.Format("Cannot find the FunctionBlockVM with instance id {0} in SOF lane.", sofInstanceId);
                Logger.Error(errMsg);
                throw new Exception(errMsg);
            }

            SOFParamsConfigVMBase configVm = fbVM.ParamsConfigVM as SOFParamsConfigVMBase;
            if (configVm == null)
            {
                string errMsg = string.Format("The ParamsConfigVM is null for SOFFunctionBlockVM '{0}'", fbVM.Category);
                Logger.Error(errMsg);
                throw new Exception(errMsg);
            }
            return configVm.OutputConfigDefaultCount;
        }

        /// <summary>
        /// Refuses silently at 10 output terminals per instance. Once the count reaches
        /// initTerminalCount, a new terminal is added only if every existing one already has a
        /// selected item. The new terminal gets Index count + 1, is shown in the view, registered,
        /// and linked to the chosen output pin of the SOF block.
        /// </summary>
        private void AddOutputTerminal(int functionBlockInstanceId, int indexOfOutputPin, int initTerminalCount, bool isAdditionalTerminal)
        {
            var outputList = FindOutputTerminals(functionBlockInstanceId);
            if (outputList.Count >= 10)
            {
                Logger.InfoFormat("The output terminals count for SOF instance {0} already reaches the maximum number {1}", functionBlockInstanceId, 10);
                return;
            }

            if (outputList.Count >= initTerminalCount)
            {
                foreach (var item in outputList)
                {
                    if (item.SelectedItem == null)
                    {
                        return;
                    }
                }
            }

            var fbVM = FBVMList.Find(e => e.InstanceID == functionBlockInstanceId && e.FunctionLane == SafetyFunctionLane.SOF);

            var outputTerminalVm = CreateOutputTerminalVm(fbVM.Type);
            outputTerminalVm.FBInstanceNumber = functionBlockInstanceId;
            outputTerminalVm.Index = outputList.Count + 1;
            EditorView.AddOutputTerminal(outputTerminalVm, functionBlockInstanceId);
            EditorVM.AddTerminalVM(outputTerminalVm);

            if (fbVM == null)
            {
                string errMsg = string.Format("Cannot find the FunctionBlockVM with instance id {0} in SMF lane.", functionBlockInstanceId);
                Logger.Error(errMsg);
                throw new Exception(errMsg);
            }

            DrawConnection(fbVM.OutputPinVMs[indexOfOutputPin], outputTerminalVm.PinVM);

            if (IsAutoAssignTerminalEnabled && !isAdditionalTerminal)
            {
                AutoAssignOutputTerminal(fbVM, outputTerminalVm, isAdditionalTerminal);
            }
        }

        /// <summary>
        /// Factory hook. The base version ignores the function type and always returns a plain
        /// OutputTerminalVM.
        /// </summary>
        protected virtual OutputTerminalVM CreateOutputTerminalVm(byte functionType)
        {
            return new OutputTerminalVM(this);
        }

        /// <summary>
        /// Hook a derived editor can override to assign by block type. The base version applies the
        /// common order.
        /// </summary>
        protected virtual void AutoAssignOutputTerminal(FunctionBlockVM fbVm, OutputTerminalVM outputVM, bool isAdditionalTerminal)
        {
            AutoAssignOutputTerminalForCommonBlock(outputVM);
        }

        /// <summary>
        /// Tries embedded outputs first, then multi-function IO from any source, then outputs from
        /// other sources. It stops at the first step that leaves a selection.
        /// </summary>
        protected void AutoAssignOutputTerminalForCommonBlock(OutputTerminalVM outputVM)
        {
            bool hadAssignEmbeddedTerminal = AutoAssignEmbeddedTerminal(outputVM);
            if (hadAssignEmbeddedTerminal)
            {
                return;
            }

            bool hadAssignMultiFunctionalTerminal = AutoAssignMultiFunctionalTerminal(outputVM);
            if (hadAssignMultiFunctionalTerminal)
            {
                return;
            }

            this.AutoAssignOtherTerminal(outputVM);
        }

        /// <summary>
        /// Picks the first available embedded output in list order. The return value reports
        /// whether any item is selected afterwards, so a terminal that already had a selection
        /// reports true even when nothing matched.
        /// </summary>
        protected bool AutoAssignEmbeddedTerminal(OutputTerminalVM outputVM)
        {
            foreach (TerminalItemVM item in outputVM.TerminalList)
            {
                if ((item.Type == TORLELIX.SLE.Interfaces.IOPinType.Output)
                    && (item.Source == TORLELIX.SLE.Interfaces.IOSource.Embedded)
                    && (item.Available))
                {
                    outputVM.SelectedItem = item;
                    break;
                }
            }

            return outputVM.SelectedItem != null;
        }

        /// <summary>
        /// Picks the first available multi-function item regardless of source. The return value has
        /// the same meaning as in AutoAssignEmbeddedTerminal.
        /// </summary>
        protected bool AutoAssignMultiFunctionalTerminal(OutputTerminalVM outputVM)
        {
            foreach (TerminalItemVM item in outputVM.TerminalList)
            {
                if ((item.Type == TORLELIX.SLE.Interfaces.IOPinType.MultiFuncIO) && (item.Available))
                {
                    outputVM.SelectedItem = item;
                    break;
                }
            }

            return outputVM.SelectedItem != null;
        }

        /// <summary>
        /// Last step of the assignment order: picks the first available output that is not
        /// embedded.
        /// </summary>
        protected bool AutoAssignOtherTerminal(OutputTerminalVM outputVM)
        {
            foreach (TerminalItemVM item in outputVM.TerminalList)
            {
                if ((item.Type == TORLELIX.SLE.Interfaces.IOPinType.Output)
                    && (item.Source != TORLELIX.SLE.Interfaces.IOSource.Embedded)
                    && (item.Available))
                {
                    outputVM.SelectedItem = item;
                    break;
                }
            }

            return outputVM.SelectedItem != null;
        }

        #endregion

        /// <summary>
        /// 10 is the lane code that restart blocks use for LLA targets. It is compared with Param3
        /// in FindAvailableRestartList.
        /// </summary>
        public List<FunctionBlockVM> FindAvailableRestartListForLLA(int lfInstanceId)
        {
            return FindAvailableRestartList(lfInstanceId, 10);
        }

        /// <summary>
        /// 11 is the lane code used for LLB targets.
        /// </summary>
        public List<FunctionBlockVM> FindAvailableRestartListForLLB(int lfInstanceId)
        {
            return FindAvailableRestartList(lfInstanceId, 11);
        }

        /// <summary>
        /// Looks at SMF blocks of Type 21. One is offered when Param3 is 0 and Param1 is 0xFF, or
        /// when Param1 equals the instance id and Param3 equals the lane code. With instance 3 on
        /// LLA, a block with Param1 3 and Param3 10 is offered. Throws if any such block lacks an
        /// SMFParamsConfigVM.
        /// </summary>
        private List<FunctionBlockVM> FindAvailableRestartList(int lfInstanceId, byte lfType)
        {
            List<FunctionBlockVM> availableFBVMList = new List<FunctionBlockVM>();
            foreach (FunctionBlockVM smfVM in FBVMList.Where(e => ((e.FunctionLane == SafetyFunctionLane.SMF) && (e.Type == 21))))
            {
                var configVM = smfVM.ParamsConfigVM as SMFParamsConfigVM;
                if (configVM == null)
                {
                    string message = string.Format("The parameter configuration view model for Restart (instance id is {0}) is not SMFParamsConfigVM type.", smfVM.InstanceID);
                    Logger.Debug(message);
                    throw new Exception(message);
                }

                bool isGeneralResetEnabled = ((configVM.Param3 == 0) && (configVM.Param1 == 0xFF));
                bool isSelectedLLAEnbled = (configVM.Param1 == (byte)lfInstanceId) && (configVM.Param3 == lfType);
                if ( isGeneralResetEnabled || isSelectedLLAEnbled)
                {
                    availableFBVMList.Add(smfVM);
                }
            }

            return availableFBVMList;
        }

        public FunctionBlockVM FindConfiguredRestartForLLA(int instanceId)
        {
            return FindConfiguredRestart(instanceId, 10);
        }

        public FunctionBlockVM FindConfiguredRestartForLLB(int instanceId)
        {
            return FindConfiguredRestart(instanceId, 11);
        }

        /// <summary>
        /// Returns the first Type 21 SMF block tied to exactly this instance and lane code. The
        /// 0xFF form accepted by FindAvailableRestartList does not count here.
        /// </summary>
        private FunctionBlockVM FindConfiguredRestart(int instanceId, byte lfType)
        {
            foreach (FunctionBlockVM fb in FBVMList.Where(e => ((e.FunctionLane == SafetyFunctionLane.SMF)  && (e.Type == 21))))
            {
                var configVM = fb.ParamsConfigVM as SMFParamsConfigVM;
                if (configVM == null)
                {
                    string message = string.Format("The parameter configuration view model for Restart (instance id is {0}) is not SMFParamsConfigVM type.", fb.InstanceID);
                    Logger.Debug(message);
                    throw new Exception(message);
                }

                if (configVM.Param3 == lfType && configVM.Param1 == instanceId)
                {
                    return fb;
                }
            }

            return null;
        }

        /// <summary>
        /// SMF blocks of Type 17's counterpart, Type 16, are offered when Param0 is 0xFF or equals
        /// the SOF instance id.
        /// </summary>
        public List<FunctionBlockVM> FindAvailableFeedbackList(int sofInstanceId)
        {
            List<FunctionBlockVM> availableFBVMList = new List<FunctionBlockVM>();
            foreach (FunctionBlockVM smfVM in FBVMList.Where(e => ((e.FunctionLane == SafetyFunctionLane.SMF) && (e.Type == 16))))
            {
                var configVM = smfVM.ParamsConfigVM as SMFParamsConfigVM;
                if (configVM == null)
                {
                    string message = string.Format("The parameter configuration view model for Feedback (instance id is {0}) is not SMFParamsConfigVM type.", smfVM.InstanceID);
                    Logger.Error(message);
                    throw new Exception(message);
                }

                if (configVM.Param0 == 0xFF || configVM.Param0 == (byte)sofInstanceId)
                {
                    availableFBVMList.Add(smfVM);
                }
            }
            return availableFBVMList;
        }

        /// <summary>
        /// Returns the first Type 16 SMF block whose Param0 equals the SOF instance id exactly, or
        /// null if none does.
        /// </summary>
        public FunctionBlockVM FindConfiguredFeedback(int sofInstanceId)
        {
            FunctionBlockVM fbVM = null;
            foreach (FunctionBlockVM smfVM in FBVMList.Where(e => ((e.FunctionLane == SafetyFunctionLane.SMF) && (e.Type == 16))))
            {
                var configVM = smfVM.ParamsConfigVM as SMFParamsConfigVM;
                if (configVM == null)
                {
                    string message = string.Format("The parameter configuration view model for Feedback (instance id is {0}) is not SMFParamsConfigVM type.", smfVM.InstanceID);
                    Logger.Error(message);
                    throw new Exception(message);
                }

                if (configVM.Param0 == (byte)sofInstanceId)
                {
                    fbVM = smfVM;
                    break;
                }
            }
            return fbVM;
        }

        /// <summary>
        /// Every SMF block of Type 17, with no filtering by target.
        /// </summary>
        public List<FunctionBlockVM> FindResetList()
        {
            return FBVMList.Where(e => ((e.FunctionLane == SafetyFunctionLane.SMF) && (e.Type == 17))).ToList();
        }

        /// <summary>
        /// Returns the first Type 17 SMF block whose Param1 and Param2, expanded into a list of SOF
        /// ids by FWMatrixHelper, include this SOF instance.
        /// </summary>
        public FunctionBlockVM FindConfiguredReset(int sofInstanceId)
        {
            FunctionBlockVM configuredFB = null;
            foreach (FunctionBlockVM smfVM in FBVMList.Where(e => ((e.FunctionLane == SafetyFunctionLane.SMF) && (e.Type == 17))))
            {
                var configVM = smfVM.ParamsConfigVM as SMFParamsConfigVM;
                if (configVM == null)
                {
                    string message = string.Format("The parameter configuration view model for Feedback (instance id is {0}) is not SMFParamsConfigVM type.", smfVM.InstanceID);
                    Logger.Error(message);
                    throw new Exception(message);
                }

                var syncSofForLla = FWMatrixHelper.ConvertResetParamsToSOFList(configVM.Param1, configVM.Param2);
                if (syncSofForLla.Contains((byte)sofInstanceId))
                {
                    configuredFB = smfVM;
                    break;
                }
            }
            return configuredFB;
        }

        /// <summary>
        /// SMF blocks whose Type lies in either inclusive range 33 to 42 or 49 to 58.
        /// </summary>
        public List<FunctionBlockVM> FindMutingList()
        {
            return FBVMList.Where(e => ((e.FunctionLane == SafetyFunctionLane.SMF)
                                        && ((e.Type >= 33)
                                             && (e.Type <= 42)
                                             || ((e.Type >= 49)
                                                  && (e.Type <= 58)))))
                                .ToList();
        }

        /// <summary>
        /// SMF blocks of Type 18 or 19.
        /// </summary>
        public List<FunctionBlockVM> FindOverrideList()
        {
            return FBVMList.Where(e => ((e.FunctionLane == SafetyFunctionLane.SMF) &&
                                        ((e.Type == 18) ||
                                        (e.Type == 19))))
                               .ToList();
        }
        /// <summary>
        /// Filters by instance number and runtime type only, not by lane, so a terminal of the same
        /// type tied to the same number through another block is also included.
        /// </summary>
        public List<TerminalVMBase> FindOutputTerminals(int instanceId)
        {
            var terminalList = TerminalVMList.FindAll(e => e.FBInstanceNumber == instanceId && e is OutputTerminalVM);
            return terminalList;
        }

        public List<TerminalVMBase> FindInputTerminals(int instanceId)
        {
            var terminalList = TerminalVMList.FindAll(e => e.FBInstanceNumber == instanceId && e is InputTerminalVM);
            return terminalList;
        }

        /// <summary>
        /// Returns null when no output terminal has both this instance number and this Index.
        /// </summary>
        public OutputTerminalVM FindOutputTerminal(int instanceId, int index)
        {
            TerminalVMBase tmpTerminalVm = TerminalVMList.Find(e => e.FBInstanceNumber == instanceId && e.Index == index && e is OutputTerminalVM);
            return tmpTerminalVm as OutputTerminalVM;
        }

        /// <summary>
        /// Matches a pass-through by its shared InstanceID and its position Index within that row.
        /// </summary>
        internal FunctionBlockVM GetLLAPassThroughVM(byte instanceId, int index) 
        {
            foreach (var fb in FBVMList.Where(e => e is LLAPassThroughVM))
            {
                var llaPt = fb as LLAPassThroughVM;
                if ((llaPt.InstanceID == instanceId) && (llaPt.Index == index))
                {
                    return llaPt;
                }
            }
            return null;
        }

        /// <summary>
        /// Reads the saved model rather than the canvas. It returns the index of the first LLA row
        /// whose expanded SMF list contains the id. When no row matches, it returns the row count,
        /// one past the last index: with 16 rows and no match, it returns 16. Any lane other than
        /// LLA throws NotImplementedException.
        /// </summary>
        public int FindBindingFunctionInstanceId(byte smfInstanceId, SafetyFunctionLane targetFunctionLane)
        {
            if (targetFunctionLane == SafetyFunctionLane.LLA)
            {
                int lfInstanceId = 0;
                foreach (var lfParam in SafetyConfigDataModel.AppConfigPart1.LLAConfigData)
                {
                    if (lfParam != null)
                    {
                        var smfList = FWMatrixHelper.ConvertLLAParamsToSMFList(lfParam.Param0, lfParam.Param1, lfParam.Param2);
                        if (smfList.Contains(smfInstanceId))
                        {
                            return lfInstanceId;
                        }
                    }
                    lfInstanceId++;
                }
                return lfInstanceId;
            }
            else
            {
                throw new NotImplementedException("For the other function except LLA, it is not support currently.");
            }
        }

        /// <summary>
        /// True when any SMF id decoded from the three LLA parameters maps to a MuteFunctionBlockVM
        /// already on the canvas. It therefore depends on SMF blocks having been restored.
        /// </summary>
        private bool IsLLAConnectedWithMute(LLAParams llaParams)
        {
            if (llaParams == null)
            {
                throw new ArgumentNullException("llaParams");
            }

            var linkedSmfByteCollection = FWMatrixHelper.ConvertLLAParamsToSMFList(llaParams.Param0, llaParams.Param1, llaParams.Param2);

            foreach (var smfInstanceId in linkedSmfByteCollection)
            {
                var fbVm = GetFunctionBlockVm(SafetyFunctionLane.SMF, smfInstanceId);
                if (fbVm is MuteFunctionBlockVM)
                {
                    return true;
                }
            }

            return false;
        }
        #region UTIL
        /// <summary>
        /// Chooses the view-model class from the toolbox data. In the SMF lane, the Override
        /// category becomes a MuteFunctionBlockVM. In the LLB lane, FunctionType 4 becomes an
        /// LLBPassThroughVM, which is built from the instance id alone. An unknown lane throws. It
        /// is virtual so derived editors can substitute classes.
        /// </summary>
        public virtual FunctionBlockVM CreateFunctionBlockVm(ToolboxItemData data, int instanceId)
        {
            switch (data.FunctionGroup)
            {
                case SafetyFunctionLane.SMF:
                    if (data.FBCategory == FunctionBlockCategory.Override)
                    {
                        return new MuteFunctionBlockVM(data, instanceId, this);
                    }
                    else
                    {
                        return new SMFFunctionBlockVM(data, instanceId, this);
                    }
                case SafetyFunctionLane.LLA:
                    return new LLAFunctionBlockVM(data, instanceId, this);
                case SafetyFunctionLane.SOF:
                    return new SOFFunctionBlockVM(data, instanceId, this);
                case SafetyFunctionLane.LLB:
                    if (data.FunctionType == 4)
                    {
                        return new LLBPassThroughVM(instanceId, this);
                    }
                    else
                    {
                        return new LLBFunctionBlockVM(data, instanceId, this);
                    }
                default:
                    string message = string.Format("Unknown safety function group '{0}'", data.FunctionGroup);
                    Logger.Debug(message);
                    throw new Exception(message);
            }
        }

        /// <summary>
        /// Returns null for an empty category or when combining it yields null. Otherwise it tries
        /// suffixes _1, _2 and so on until no block has that alias. If the combined name is A and
        /// A_1 and A_2 exist, it returns A_3. The loop ends because the block list is finite.
        /// </summary>
        public string GenerateUniqueFBAlias(string category)
        {
            if(string.IsNullOrEmpty(category))
            {
                return null;
            }

            string sofAlias = StringExtensions.CombineWithUnderline(category);
            if(sofAlias == null)
            {
                return null;
            }

            int uniqueIndex = 1;
            while (true)
            {
                string sofUniqueAlias = string.Format("{0}_{1}", sofAlias, uniqueIndex);
                var fb = GetFunctionBlock(sofUniqueAlias);
                if (fb == null)
                {
                    return sofUniqueAlias;
                }

                uniqueIndex++;
            }
        }

        /// <summary>
        /// Ordinal match against each block's Alias. It returns the first match or null.
        /// </summary>
        public IFunctionBlockVM GetFunctionBlock(string fbAlias)
        {
            return FBVMList.Find(fb => fbAlias.EqualsOrdinal(fb.Alias));
        }

        /// <summary>
        /// Re-runs name validation on SMF and SOF blocks whose alias matches the added name and
        /// that are currently valid, so a name that has just become a duplicate can flip them to
        /// invalid.
        /// </summary>
        public void ChangeFbValidationStatusAsAddName(string name)
        {
            List<FunctionBlockVM> list = FBVMList.Where(fb => (fb.Alias.EqualsOrdinal(name, true) &&
                                                              (fb.FunctionLane == SafetyFunctionLane.SMF || fb.FunctionLane == SafetyFunctionLane.SOF) &&
                                                              (fb.NameIsValid == true))).ToList();
            
            foreach (var fb in list)
            {
                fb.ValidateFbName();
            }
        }

        /// <summary>
        /// Revalidates only when exactly one matching SMF or SOF block is currently invalid. With
        /// two or more invalid holders of the name, none of them is revalidated here.
        /// </summary>
        public void ChangeFbValidationStatusAsRemoveName(string name)
        {
            List<FunctionBlockVM> list = FBVMList.Where(fb => (fb.Alias.EqualsOrdinal(name, true) &&
                                                              (fb.FunctionLane == SafetyFunctionLane.SMF || fb.FunctionLane == SafetyFunctionLane.SOF) &&
                                                              (fb.NameIsValid == false))).ToList();

            if (list.Count() == 1)
            {
                list.First().ValidateFbName();
            }
        }
        #endregion
    }
}
