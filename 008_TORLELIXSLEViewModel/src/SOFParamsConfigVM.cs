/*
 * Holds the shared settings of an SOF block: a time delay, a reset configuration mode, a
 * retriggerable mode and the linked feedback and reset blocks. CollectParameters packs the delay
 * and the first input into the Param bytes. AssignParameters unpacks them and restores the
 * feedback and reset links found by the editor. Selecting a feedback or reset block writes this
 * block's instance ID into that block's configuration and hooks its DeleteEvent, and replacing the
 * selection undoes both. Derived classes react to mode changes through UpdateFunctionType and
 * UpdateConfigureMode.
 */
using TORLELIX.SLE.Globalization;
using TORLELIX.SLE.Interfaces;
using TORLELIX.Utility;
using System;
using System.Collections.Generic;
using System.Windows.Data;

namespace TORLELIX.SLE.ViewModel
{
    public abstract class SOFParamsConfigVM : SOFParamsConfigVMBase
    {
        #region Fields

        private FunctionBlockItemVm selectedFeedbackVm_;
        private FunctionBlockItemVm selectedResetVm_;
        private List<ListItem<ResetConfigMode>> sofConfigModeList_;
        private ListItem<ResetConfigMode> selectedConfigModeItem_;

        private ushort timeDelay_;

        private List<ListItem<OFFDelayRetriggerableMode>> retriggerableModeList_;
        private ListItem<OFFDelayRetriggerableMode> selectedRetriggerableModeItem_;

        #endregion Fields

        /// <summary>
        /// Delay set by the constructor; CollectParameters stores twice the delay.
        /// </summary>
        private static readonly ushort TimeDelayDefaultValue = 2;

        public int TimeDelayMin
        {
            get
            {
                return 1;
            }
        }
        /// <summary>
        /// At this maximum the doubled value, 12000, still fits the ushort used by
        /// CollectParameters.
        /// </summary>
        public int TimeDelayMax
        {
            get
            {
                return 6000;
            }
        }

        /// <summary>
        /// Empty feedback choice with no block behind it, so selecting it changes no other block's
        /// settings.
        /// </summary>
        private FunctionBlockItemVm noneItem_ = new FunctionBlockItemVm(null, SafetyLogicEditorVMRes.ConfiguredFeedbacksGroupTitle);

        #region Constructors

        /// <summary>
        /// The mode setter already runs UpdateFunctionType when the item changes, and the explicit
        /// call runs it once more with the mode in place.
        /// </summary>
        public SOFParamsConfigVM(FunctionBlockVM parent)
            : base(parent)
        {
            TimeDelay = TimeDelayDefaultValue;
            SelectedConfigMode = ResetConfigMode.ManualReset;
            UpdateFunctionType();
            SelectedFeedback = NoneItem;
        }

        #endregion Constructors
        /// <summary>
        /// Clearing both selections sets the feedback block's Param0 to 255, removes this instance
        /// from the reset block's list and unhooks both delete handlers.
        /// </summary>
        protected override void OnFunctionBlockDelete(VMBase sender)
        {
            base.OnFunctionBlockDelete(sender);
            SelectedFeedback = null;
            SelectedReset = null;
        }

        protected override void CollectParameters()
        {
            // The delay is doubled and split, high byte to Param2 and low byte to Param1, matching
            // AssignParameters. For example, 6000 becomes 12000, giving Param2 46 and Param1 224.
            ushort ConvertedTimeDelay = (ushort)(TimeDelay * 2);
            byte[] bytes = ConvertUtil.ToBigEndianBytes(ConvertedTimeDelay);
            this.Param2 = bytes[0];
            this.Param1 = bytes[1];

            // The first input's terminal goes to Param0, with null stored as 255; a block without
            // input pins leaves it as it was.
            if (this.FunctionBlockVm.InputPinCount > 0)
                this.SofParams.Param0 = this.FunctionBlockVm.InputsConfigs[0] ?? 255;
        }

        protected override void AssignParameters()
        {
            // 255 means no configured input; any other Param0 becomes the only entry of
            // InputsConfigs.
            if (this.Param0 == 255)
                this.FunctionBlockVm.InputsConfigs = null;
            else
                this.FunctionBlockVm.InputsConfigs = new [] {(Param0 as byte?)};

            // Rebuilds the doubled delay and halves it with integer division. Param2 46 and Param1
            // 224 give 12000 and a delay of 6000, while an odd stored value such as 5 gives 2.
            ushort ConvertedTimeDelay = (ushort)((Param2 * 256) + Param1);
            TimeDelay = (ushort)(ConvertedTimeDelay / 2);

            // The configure-mode hook runs before the feedback and reset links are looked up.
            UpdateConfigureMode();

            UpdateFeedbackAndResetSettings();
        }

        /// <summary>
        /// Wraps the blocks the editor reports as configured for this instance; when one is not
        /// found, the current selection is kept.
        /// </summary>
        protected void UpdateFeedbackAndResetSettings()
        {
            var feedbackVm = EditorVM.FindConfiguredFeedback(FunctionBlockVm.InstanceID);
            if (feedbackVm != null)
            {
                SelectedFeedback = new FunctionBlockItemVm(feedbackVm, SafetyLogicEditorVMRes.ConfiguredFeedbacksGroupTitle);
            }

            var resetVm = EditorVM.FindConfiguredReset(FunctionBlockVm.InstanceID);
            if (resetVm != null)
            {
                SelectedReset = new FunctionBlockItemVm(resetVm, SafetyLogicEditorVMRes.ConfiguredResetsGroupTitle);
            }
        }

        protected FunctionBlockItemVm NoneItem
        {
            get
            {
                return noneItem_;
            }
        }

        public ListCollectionView FeedbackList
        {
            get
            {
                // Rebuilt from the editor on every read, with NoneItem as the empty choice;
                // ResetList offers no such item.
                var feedbackList = EditorVM.FindAvailableFeedbackList(FunctionBlockVm.InstanceID);
                return GetNullableGroupedFunctionList(SelectedFeedback, feedbackList, SafetyLogicEditorVMRes.ConfiguredFeedbacksGroupTitle, NoneItem);
            }
        }

        public FunctionBlockItemVm SelectedFeedback
        {
            get
            {
                return selectedFeedbackVm_;
            }
            set
            {
                // The old feedback block gets 255 in its Param0 and loses the handler, and the new
                // one receives this block's instance ID cast to byte. Removing the handler before
                // adding it keeps a single subscription if the same block is chosen again.
                if (selectedFeedbackVm_ != value)
                {
                    //RESTORE OLD
                    if (selectedFeedbackVm_ != null && selectedFeedbackVm_.FunctionBlockVm != null)
                    {
                        UpdateFeedbackSetting(selectedFeedbackVm_.FunctionBlockVm, 255);
                        selectedFeedbackVm_.FunctionBlockVm.DeleteEvent -= FeedbackFunctionBlockVm_DeleteEvent;
                    }

                    //SET NEW
                    selectedFeedbackVm_ = value;
                    if (selectedFeedbackVm_ != null && selectedFeedbackVm_.FunctionBlockVm != null)
                    {
                        UpdateFeedbackSetting(selectedFeedbackVm_.FunctionBlockVm, (byte)FunctionBlockVm.InstanceID);
                        selectedFeedbackVm_.FunctionBlockVm.DeleteEvent -= FeedbackFunctionBlockVm_DeleteEvent;
                        selectedFeedbackVm_.FunctionBlockVm.DeleteEvent += FeedbackFunctionBlockVm_DeleteEvent;
                    }

                    OnPropertyChangedAndTriggerDirty("SelectedFeedback");
                }
            }
        }

        private void FeedbackFunctionBlockVm_DeleteEvent(VMBase sender)
        {
            // A deleted feedback block falls back to NoneItem rather than null, so the list still
            // shows the empty choice.
            SelectedFeedback = NoneItem;
        }

        protected void UpdateFeedbackSetting(FunctionBlockVM feedbackVm, byte configValue)
        {
            // Has no effect unless the feedback block's parameter view model is an
            // SMFParamsConfigVM.
            var feedbackConfigVm = feedbackVm.ParamsConfigVM as SMFParamsConfigVM;
            if (feedbackConfigVm != null)
            {
                feedbackConfigVm.Param0 = configValue;
            }
        }

        public Boolean ResetInputVisible
        {
            get
            {
                return SelectedConfigMode == ResetConfigMode.ManualReset;
            }
        }

        public ListCollectionView ResetList
        {
            get
            {
                var resetList = EditorVM.FindResetList();
                return GetGroupedFunctionList(SelectedReset, resetList, SafetyLogicEditorVMRes.ConfiguredResetsGroupTitle);
            }
        }

        public FunctionBlockItemVm SelectedReset
        {
            get
            {
                return selectedResetVm_;
            }
            set
            {
                // The old reset block drops this instance ID from its ResetConfigVM and the new
                // one adds it; removing the handler before adding it keeps it registered once.
                if (selectedResetVm_ != value)
                {
                    //RESTORE OLD
                    if (selectedResetVm_ != null)
                    {
                        var resetConfigVm = selectedResetVm_.FunctionBlockVm.ParamsConfigVM as ResetConfigVM;
                        if (resetConfigVm != null)
                        {
                            resetConfigVm.RemoveSOFInstance((byte)FunctionBlockVm.InstanceID);
                        }
                        selectedResetVm_.FunctionBlockVm.DeleteEvent -= ResetFunctionBlockVm_DeleteEvent;
                    }

                    //SET NEW
                    selectedResetVm_ = value;
                    if (selectedResetVm_ != null)
                    {
                        var resetConfigVm = selectedResetVm_.FunctionBlockVm.ParamsConfigVM as ResetConfigVM;
                        if (resetConfigVm != null)
                        {
                            resetConfigVm.AddSOFInstance((byte)FunctionBlockVm.InstanceID);
                        }
                        selectedResetVm_.FunctionBlockVm.DeleteEvent -= ResetFunctionBlockVm_DeleteEvent;
                        selectedResetVm_.FunctionBlockVm.DeleteEvent += ResetFunctionBlockVm_DeleteEvent;
                    }

                    OnPropertyChangedAndTriggerDirty("SelectedReset");
                }
            }
        }

        private void ResetFunctionBlockVm_DeleteEvent(VMBase sender)
        {
            // A deleted reset block leaves no reset selected, unlike the feedback, which falls
            // back to NoneItem.
            SelectedReset = null;
        }

        public List<ListItem<ResetConfigMode>> SOFConfigModes
        {
            get
            {
                // Built once from every ResetConfigMode value and cached, so SelectedConfigMode
                // finds the same item objects each time.
                if (sofConfigModeList_ == null)
                {
                    sofConfigModeList_ = new List<ListItem<ResetConfigMode>>();
                    foreach (ResetConfigMode configMode in Enum.GetValues(typeof(ResetConfigMode)))
                    {
                        sofConfigModeList_.Add(new ListItem<ResetConfigMode>(configMode));
                    }
                }
                return sofConfigModeList_;
            }
        }

        public ListItem<ResetConfigMode> SelectedConfigModeItem
        {
            get
            {
                return selectedConfigModeItem_;
            }
            set
            {
                if (selectedConfigModeItem_ != value)
                {
                    // SelectedConfigMode still reports the previous mode here, so leaving
                    // ManualReset clears the reset link before the new item is stored.
                    if ((ResetConfigMode?)SelectedConfigMode == ResetConfigMode.ManualReset)
                    {
                        SelectedReset = null;
                    }

                    selectedConfigModeItem_ = value;
                    UpdateFunctionType();
                    OnPropertyChangedAndTriggerDirty("SelectedConfigModeItem");
                    // ResetInputVisible depends on the mode, so its change is announced as well.
                    OnPropertyChanged("ResetInputVisible");
                }
            }
        }

        public ResetConfigMode? SelectedConfigMode
        {
            get
            {
                if (SelectedConfigModeItem != null)
                {
                    return SelectedConfigModeItem.EnumItemValue;
                }
                return null;
            }
            set
            {
                // A value with no matching item, including null, leaves the selection unchanged.
                foreach (var item in this.SOFConfigModes)
                {
                    if ((ResetConfigMode?)item.EnumItemValue == value)
                    {
                        SelectedConfigModeItem = item;
                        break;
                    }
                }
            }
        }

        public virtual Boolean TimeDelayVisible
        {
            get
            {
                return true;
            }
        }

        public ushort TimeDelay
        {
            get
            {
                return timeDelay_;
            }
            set
            {
                if (timeDelay_ != value)
                {
                    timeDelay_ = value;
                    OnPropertyChangedAndTriggerDirty("TimeDelay");
                }
            }
        }

        public virtual Boolean RetriggerableTypeVisible
        {
            get
            {
                return false;
            }
        }

        public List<ListItem<OFFDelayRetriggerableMode>> RetriggerableModes
        {
            get
            {
                // Built once from all OFFDelayRetriggerableMode values; nothing is selected at
                // first, so SelectedRetriggerableMode reads null until set.
                if (retriggerableModeList_ == null)
                {
                    retriggerableModeList_ = new List<ListItem<OFFDelayRetriggerableMode>>();
                    foreach (OFFDelayRetriggerableMode retriggerableMode in Enum.GetValues(typeof(OFFDelayRetriggerableMode)))
                    {
                        retriggerableModeList_.Add(new ListItem<OFFDelayRetriggerableMode>(retriggerableMode));
                    }
                }
                return retriggerableModeList_;
            }
        }

        public ListItem<OFFDelayRetriggerableMode> SelectedRetriggerableModeItem
        {
            get
            {
                return selectedRetriggerableModeItem_;
            }
            set
            {
                if (selectedRetriggerableModeItem_ != value)
                {
                    selectedRetriggerableModeItem_ = value;
                    // A retriggerable mode change lets derived classes recompute the function
                    // type.
                    UpdateFunctionType();
                    OnPropertyChangedAndTriggerDirty("SelectedRetriggerableModeItem");
                }
            }
        }

        public OFFDelayRetriggerableMode? SelectedRetriggerableMode
        {
            get
            {
                if (SelectedRetriggerableModeItem != null)
                {
                    return SelectedRetriggerableModeItem.EnumItemValue;
                }
                return null;
            }
            set
            {
                foreach (var item in this.RetriggerableModes)
                {
                    if ((OFFDelayRetriggerableMode?)item.EnumItemValue == value)
                    {
                        SelectedRetriggerableModeItem = item;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Empty hook, run from the constructor and after each config-mode or retriggerable-mode
        /// change.
        /// </summary>
        protected virtual void UpdateFunctionType()
        {
        }

        /// <summary>
        /// Empty hook, run by AssignParameters after the delay is restored and before the feedback
        /// and reset links are looked up.
        /// </summary>
        protected virtual void UpdateConfigureMode()
        {
        }

        /// <summary>
        /// Unhooks the delete handlers so removed blocks no longer call back into this object; a
        /// feedback selection whose block is null, such as NoneItem, is skipped.
        /// </summary>
        protected override void Cleanup()
        {
            base.Cleanup();

            if (SelectedFeedback != null && SelectedFeedback.FunctionBlockVm != null)
            {
                SelectedFeedback.FunctionBlockVm.DeleteEvent -= FeedbackFunctionBlockVm_DeleteEvent;
            }

            if (SelectedReset != null)
            {
                SelectedReset.FunctionBlockVm.DeleteEvent -= ResetFunctionBlockVm_DeleteEvent;
            }
        }
    }
}
