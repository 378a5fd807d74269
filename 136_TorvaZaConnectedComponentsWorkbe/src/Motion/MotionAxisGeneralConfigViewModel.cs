/*
 * Presents one motion axis's general settings to a data-bound view: the axis name, the pulse-train
 * output channel, and the drive enable, drive ready, in-position and touch-probe signals. Almost
 * every property reads and writes straight through to `currentAxis` and its `Pto` object. Setters
 * raise change notifications for their own property and for related port properties. A switch from
 * one assigned PTO channel to another must first be confirmed in a dialog that lists the affected
 * settings; on cancel the old channel is restored. The owner supplies the channel lists through
 * `SetDeviceProperties` and calls `RegisterPTOPropertyChangedEvent` so that edits made on the
 * `Pto` refresh every bound property; `CleanUp` detaches that handler.
 */
using SELDALOR.CustomControls;
using SELDALOR.Micro800;
using SELDALOR.Micro800.Globalization;
using SELDALOR.Micro800.Motion;
using static SELDALOR.Micro800.Motion.CIPMotion;
using SELDALOR.Micro800Controller;
using Micro800CommunicationWrapper;
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Threading;

namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.Motion
{
    public sealed class MotionAxisGeneralConfigViewModel : MotionConfigViewModel
    {
        /// <summary>
        /// Returned by `GetValidationError` for "AxisName". Every read or write of `AxisName`
        /// clears it to null.
        /// </summary>
        string axisNameError;
        string[] allPTOChannels;
        /// <summary>
        /// Cached channel text. Null means it has not been computed yet, and "-1" stands for an
        /// unassigned axis. The `PTOChannel` getter fills it lazily, and
        /// `NotifyPTOPropertiesChanged` recomputes it.
        /// </summary>
        string ptoChannel;

        /// <summary>
        /// These two arrays stay null until `SetDeviceProperties` is called.
        /// </summary>
        ushort[] allOutputChannels;
        ushort[] allInputChannels;

        public MotionAxisGeneralConfigViewModel()
        {
        }

        public MotionAxisGeneralConfigViewModel(IDeviceInfo deviceInfo, ConnectedController connectedController)
            : base(deviceInfo, connectedController)
        {
        }

        #region Public Properties

        public string AxisName
        {
            get
            {
                axisNameError = null;
                return this.currentAxis.Name;
            }
            set
            {
                axisNameError = null;
                // Only a different name is stored, so writing back the same text raises neither
                // `PropertyChanged` nor `AxisNameChanged`.
                if (value != this.currentAxis.Name)
                {
                    this.currentAxis.Name = value;
                    OnPropertyChanged("AxisName");
                    OnAxisNameChanged(value);
                }
            }
        }

        public string[] AllPTOChannels
        {
            get
            {
                return this.allPTOChannels;
            }
        }

        public string PTOChannel
        {
            get
            {
                // The value is computed from the axis only once. After that the cached string is
                // returned until `NotifyPTOPropertiesChanged` or the setter replaces it.
                if (ptoChannel == null)
                {
                    if (!currentAxis.IsAxisUnAssigned)
                    {
                        ptoChannel = currentAxis.Pto.MotionPtoId.ToString();
                    }
                    else
                    {
                        ptoChannel = "-1";
                    }
                }
                return ptoChannel;
            }
            set
            {
                string origValue = ptoChannel;

                // Null, empty or unchanged selections are ignored, so nothing is sent to the axis
                // and no event is raised.
                if (string.IsNullOrEmpty(value) || value == ptoChannel)
                {
                    return;
                }

                // The dialog appears only when moving between two assigned channels. Assigning
                // from "-1" or unassigning to "-1" skips it, because the && short-circuits before
                // `ShowConfirmationDialog` runs. For example, changing "0" to "1" asks the user,
                // while changing "-1" to "1" does not.
                if (value != "-1" &&
                    ptoChannel != "-1" &&
                    ShowConfirmationDialog(value).Result != AdvancedDialogSimpleResult.Ok)
                {
                    // On cancel the field still holds the old value, but the view may already show
                    // the new choice. The deferred call at `ContextIdle` priority re-raises
                    // `PTOChannel` and reapplies the original channel to the axis after the
                    // current dispatcher work finishes. The dirty monitor is switched off around
                    // the call so this restore is not counted as a user edit.
                    Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.ContextIdle,
                                                             new Action(
                                                                 delegate()
                                                                 {
                                                                     SetEnableDirtyMonitor(false);
                                                                     ptoChannel = origValue;
                                                                     OnPropertyChanged("PTOChannel");

                                                                     // Set the Pto channel to the previous one
                                                                     currentAxis.ChangePTOChannel(ptoChannel);
                                                                     OnPTOChannelChanged(ptoChannel);
                                                                     SetEnableDirtyMonitor(true);
                                                                     return;
                                                                 }
                                                                 ));
                    // Leaves `ptoChannel` untouched. The revert is done only by the queued
                    // delegate.
                    return;
                }

                // The order is: store the field, notify the view, apply the channel to the axis,
                // then tell `PTOChannelChanged` listeners.
                ptoChannel = value;
                OnPropertyChanged("PTOChannel");

                currentAxis.ChangePTOChannel(ptoChannel);
                OnPTOChannelChanged(ptoChannel);
            }
        }

        /// <summary>
        /// This property and `DirectionOutput` are read-only. The view sees new values only when
        /// `NotifyPTOPropertiesChanged` raises their names.
        /// </summary>
        public ushort PulseOutput
        {
            get
            {
                return this.currentAxis.Pto.PTOPort;
            }
        }

        public ushort DirectionOutput
        {
            get
            {
                return this.currentAxis.Pto.PTODirPort;
            }
        }

        public UseSelection DriveEnable
        {
            get
            {
                return this.currentAxis.Pto.ServoOnEn;
            }
            set
            {
                // Enabling or disabling the signal also raises `DriveEnableOutput`, so bindings on
                // that port are re-read.
                this.currentAxis.Pto.ServoOnEn = value;
                OnPropertyChanged("DriveEnable");
                OnPropertyChanged("DriveEnableOutput");
            }
        }

        public ushort[] AllOutputChannels
        {
            get
            {
                return this.allOutputChannels;
            }
        }

        public ushort DriveEnableOutput
        {
            get
            {
                return this.currentAxis.Pto.ServoOnPort;
            }
            set
            {
                this.currentAxis.Pto.ServoOnPort = value;
                OnPropertyChanged("DriveEnableOutput");
            }
        }

        public ActiveLevel DriveEnableActiveLevel
        {
            get
            {
                return this.currentAxis.Pto.ActivationLevelServoOn;
            }
            set
            {
                this.currentAxis.Pto.ActivationLevelServoOn = value;
                OnPropertyChanged("DriveEnableActiveLevel");
            }
        }

        public UseSelection DriveReady
        {
            get
            {
                return this.currentAxis.Pto.ServoReadyEn;
            }
            set
            {
                // Raises the ready and in-position input ports as well, so their bindings and
                // validation are evaluated again whenever this selection changes.
                this.currentAxis.Pto.ServoReadyEn = value;
                OnPropertyChanged("DriveReady");
                OnPropertyChanged("DriveReadyInput");
                OnPropertyChanged("InPositionInputInput");
            }
        }

        public ushort[] AllInputChannels
        {
            get
            {
                return this.allInputChannels;
            }
        }

        public ushort DriveReadyInput
        {
            get
            {
                return this.currentAxis.Pto.ServoReadyPort;
            }
            set
            {
                // Changing this port re-raises `InPositionInputInput`, and changing that port
                // re-raises this one, so the two are always re-evaluated together.
                this.currentAxis.Pto.ServoReadyPort = value;
                OnPropertyChanged("DriveReadyInput");
                OnPropertyChanged("InPositionInputInput");
            }
        }

        public ActiveLevel DriveReadyActiveLevel
        {
            get
            {
                return this.currentAxis.Pto.ActivationLevelServoReady;
            }
            set
            {
                this.currentAxis.Pto.ActivationLevelServoReady = value;
                OnPropertyChanged("DriveReadyActiveLevel");
            }
        }

        public UseSelection InPositionInput
        {
            get
            {
                return this.currentAxis.Pto.InPosEn;
            }
            set
            {
                this.currentAxis.Pto.InPosEn = value;
                OnPropertyChanged("InPositionInput");
                OnPropertyChanged("DriveReadyInput");
                OnPropertyChanged("InPositionInputInput");
            }
        }

        public ushort InPositionInputInput
        {
            get
            {
                return this.currentAxis.Pto.InPosPort;
            }
            set
            {
                this.currentAxis.Pto.InPosPort = value;
                OnPropertyChanged("InPositionInputInput");
                OnPropertyChanged("DriveReadyInput");
            }
        }

        public ActiveLevel InPositionInputActiveLevel
        {
            get
            {
                return this.currentAxis.Pto.ActivationLevelInPosition;
            }
            set
            {
                this.currentAxis.Pto.ActivationLevelInPosition = value;
                OnPropertyChanged("InPositionInputActiveLevel");
            }
        }

        public UseSelection TouchProbeInput
        {
            get
            {
                return this.currentAxis.Pto.TouchProEn;
            }
            set
            {
                // Raises the drive-ready and in-position ports as well, but not
                // `TouchProbeInputInput`.
                this.currentAxis.Pto.TouchProEn = value;
                OnPropertyChanged("TouchProbeInput");
                OnPropertyChanged("DriveReadyInput");
                OnPropertyChanged("InPositionInputInput");
            }
        }

        public ushort TouchProbeInputInput
        {
            get
            {
                return this.currentAxis.Pto.TouchProPort;
            }
            set
            {
                this.currentAxis.Pto.TouchProPort = value;
                OnPropertyChanged("TouchProbeInputInput");
            }
        }

        public ActiveLevel TouchProbeInputActiveLevel
        {
            get
            {
                return this.currentAxis.Pto.ActivationLevelTouchProb;
            }
            set
            {
                this.currentAxis.Pto.ActivationLevelTouchProb = value;
                OnPropertyChanged("TouchProbeInputActiveLevel");
            }
        }

        public CIPFBMotion FBMotionObj
        {
            // The object is looked up through `DeviceInfoInstance` on every access and is not
            // cached.
            get { return DeviceInfoInstance.FindObject<CIPFBMotion>(SuperTDBConstants.GUID_CIPFBMotion); }
        }

        /// <summary>
        /// Scans the configured feedback axes for the first one flagged as paired whose
        /// `PairedPtoID` equals this axis's `LogicalAxisId`. As a side effect it sets
        /// `FeedbackPairingName` and `LogicalFBAxisId`. For example, a feedback axis with
        /// `PairingFlag` true and `PairedPtoID` 2 matches axis 2 and sets those two values to its
        /// own. With no match, both are reset to empty and null. When no feedback object exists, it
        /// returns false and leaves both values as they were.
        /// </summary>
        public bool IsFeedbackParied
        {
            get
            {
                if (FBMotionObj == null)
                    return false;

                foreach (var feedback in FBMotionObj.ConfiguredFBAxis)
                {
                    if (feedback.PairingFlag && feedback.PairedPtoID == currentAxis.LogicalAxisId)
                    {
                        FeedbackPairingName = feedback.Name;
                        LogicalFBAxisId = feedback.LogicalAxisId;
                        return true;
                    }
                }
                FeedbackPairingName = string.Empty;
                LogicalFBAxisId = null;
                return false;
            }
        }

        /// <summary>
        /// This property and `LogicalFBAxisId` are only updated as a side effect of reading
        /// `IsFeedbackParied`, so read that property first.
        /// </summary>
        public string FeedbackPairingName
        {
            get;
            private set;
        }

        public ushort? LogicalFBAxisId
        {
            get;
            private set;
        }

        #endregion Public Properties

        protected override string GetValidationError(string propertyName)
        {
            switch (propertyName)
            {
                // Only the axis name is validated here. Every other property falls back to the
                // base class.
                case "AxisName":
                    return axisNameError;
                default:
                    return base.GetValidationError(propertyName);
            }
        }

        public override void CleanUp()
        {
            // The finally block makes sure base cleanup runs even if detaching the `Pto` handler
            // throws.
            try
            {
                if (currentAxis != null)
                {
                    currentAxis.Pto.PropertyChanged -= OnPTOPropertyChanged;
                }
            }
            finally
            {
                base.CleanUp();
            }
        }

        /// <summary>
        /// Handler attached by `RegisterPTOPropertyChangedEvent`. Any `Pto` property change,
        /// whatever its name, refreshes the whole set of bound properties.
        /// </summary>
        public void OnPTOPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            NotifyPTOPropertiesChanged();
        }

        protected override void NotifyPTOPropertiesChanged()
        {
            // Unlike the lazy getter, this always recomputes the cached channel from the axis, so
            // the view reads the current assignment.
            if (currentAxis.IsAxisUnAssigned)
            {
                ptoChannel = "-1";
            }
            else
            {
                ptoChannel = currentAxis.Pto.MotionPtoId.ToString();
            }
            OnPropertyChanged("PTOChannel");
            OnPropertyChanged("PulseOutput");
            OnPropertyChanged("DirectionOutput");
            OnPropertyChanged("DriveEnable");
            OnPropertyChanged("DriveEnableOutput");
            OnPropertyChanged("DriveEnableActiveLevel");
            OnPropertyChanged("DriveReady");
            OnPropertyChanged("DriveReadyInput");
            OnPropertyChanged("DriveReadyActiveLevel");
            OnPropertyChanged("InPositionInput");
            OnPropertyChanged("InPositionInputInput");
            OnPropertyChanged("InPositionInputActiveLevel");
            OnPropertyChanged("TouchProbeInput");
            OnPropertyChanged("TouchProbeInputInput");
            OnPropertyChanged("TouchProbeInputActiveLevel");
            OnPropertyChanged("IsAxisAssigned");
        }


        /// <summary>
        /// Win32 call that returns the active window attached to the calling thread's message
        /// queue. It is used as the dialog's owner.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto, ExactSpelling = true)]
        public static extern IntPtr GetActiveWindow();

        /// <summary>
        /// Builds a Cancel/Ok dialog with its details shown by default. The details are a
        /// three-column table: property, current value, new value. There is one row per entry from
        /// `GetPTOChangeInfo` for the proposed channel, labelled with its friendly name. The caller
        /// compares the result against `Ok`.
        /// </summary>
        private CCWAdvancedDialogResult ShowConfirmationDialog(string newPto)
        {
            CCWAdvancedDialogOptions dialogOption = new CCWAdvancedDialogOptions();
            dialogOption.OwnerPtr = GetActiveWindow();
            dialogOption.Title = PresentationAndUIRes.ConnectedComponentsCaption;
            dialogOption.ShowDetailButtonText = PresentationAndUIRes.MotionAxisGeneralPTOChannelShowWiringInfo;
            dialogOption.HideDetailButtonText = PresentationAndUIRes.MotionAxisGeneralPTOChannelHideWiringInfo;
            dialogOption.Content = string.Format(PresentationAndUIRes.MotionAxisGeneralPTOChannelWarningMessage, AxisName);
            dialogOption.MainIcon = VistaAdvancedDialogIcon.None;
            dialogOption.CommonButtons = AdvancedDialogCommonButtons.CancelOk;
            dialogOption.ExpandedByDefault = true;

            DataMatrix dataMatrix = new DataMatrix();
            dataMatrix.Columns = new List<DataColumn>();
            dataMatrix.Columns.Add(new DataColumn() { Name = PresentationAndUIRes.MotionAxisGeneralPTOChannelWarningProperty });
            dataMatrix.Columns.Add(new DataColumn() { Name = PresentationAndUIRes.MotionAxisGeneralPTOChannelWarningCurrentValue });
            dataMatrix.Columns.Add(new DataColumn() { Name = PresentationAndUIRes.MotionAxisGeneralPTOChannelWarningNewValue });
            List<object[]> rows = new List<object[]>();
            Axis.PTOChangeInfo[] changedItemList = currentAxis.GetPTOChangeInfo(newPto).ToArray();
            foreach (var item in changedItemList)
            {
                rows.Add(new string[] { Validators.GetFriendlyLabelName(item.PropertyName), item.CurrentValue, item.NewValue });
            }

            // Rows are ordered by their friendly property label, using `CompareIOSetting`.
            rows.Sort(CompareIOSetting);

            dataMatrix.Rows = rows;

            dialogOption.DetailInfoMatrix = dataMatrix;

            return CCWAdvancedDialog.Show(dialogOption);
        }

        /// <summary>
        /// Null rows sort first, then empty rows. Otherwise rows are ordered by `CompareTo` on the
        /// text of their first cell. For example, rows starting "A" and "B" compare negative, so
        /// "A" comes first.
        /// </summary>
        private static int CompareIOSetting(object[] x, object[] y)
        {
            if (x == null)
            {
                if (y == null)
                {
                    return 0;
                }
                else
                {
                    return -1;
                }
            }
            else
            {
                if (y == null)
                {
                    return 1;
                }
                else
                {
                    if (x.Count() > 0)
                    {
                        if (y.Count() > 0)
                        {
                            return x[0].ToString().CompareTo(y[0].ToString());
                        }
                        else
                        {
                            return 1;
                        }
                    }
                    else
                    {
                        if (y.Count() > 0)
                        {
                            return -1;
                        }
                        else
                        {
                            return 0;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Listeners receive the axis itself, not the channel string.
        /// </summary>
        public event Action<Axis> PTOChannelChanged;

        private void OnPTOChannelChanged(string ptoChannel)
        {
            if (PTOChannelChanged != null)
            {
                PTOChannelChanged(currentAxis);
            }
        }

        public event AxisNameChangedEventHandler AxisNameChanged;

        private void OnAxisNameChanged(string newAxisName)
        {
            if (AxisNameChanged != null)
            {
                // The event arguments carry only the axis's logical id. Handlers must read the new
                // name from the axis.
                AxisNameChangedEventArgs evnt = new AxisNameChangedEventArgs();
                evnt.LogicalId = currentAxis.LogicalAxisId;
                AxisNameChanged(this, evnt);
            }
        }

        /// <summary>
        /// Does nothing when there is no axis or no `Pto`. Each call adds another subscription, and
        /// `CleanUp` removes one, so call it once per axis.
        /// </summary>
        public void RegisterPTOPropertyChangedEvent()
        {
            if (this.currentAxis != null && this.currentAxis.Pto != null)
            {
                this.currentAxis.Pto.PropertyChanged += OnPTOPropertyChanged;
            }
        }

        /// <summary>
        /// Note the parameter order: PTO channels, then inputs, then outputs. The arrays are stored
        /// by reference as passed.
        /// </summary>
        public void SetDeviceProperties(string[] _allPTOChannels, ushort[] _allInputChannels, ushort[] _allOutputChannels)
        {
            allPTOChannels = _allPTOChannels;
            allOutputChannels = _allOutputChannels;
            allInputChannels = _allInputChannels;
        }
    }
}
