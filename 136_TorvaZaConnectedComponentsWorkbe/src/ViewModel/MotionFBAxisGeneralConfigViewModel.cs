/*
 * Backs the General tab of an FB axis: its name, its slot, its encoder type and its pairing with a
 * PTO axis. The pairing choice is a string logical id, with UnPairdLogicalAxisID as the "not
 * paired" entry. Selecting an id sets PairingFlag and PairedPtoID, copies motor limits from the
 * matching CIPMotion axis and resets the encoder type. The CIPMotion and CIPFBMotion objects, the
 * pairing id and the list of selectable axes are cached lazily, and ResetVariables clears all four
 * so they are rebuilt from the current device info.
 */
namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.ViewModel
{
    #region UsingDirectives

    using SELDALOR.Micro800.Globalization;
    using SELDALOR.Micro800.Motion;
    using TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.Motion;
    using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
    using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;

    #endregion

    public class MotionFBAxisGeneralConfigViewModel : MotionFBAxisConfigViewModel
    {
        #region Instance Fields

        private string axisNameError;
        private string pairedLogicalAxisID;
        private CIPMotion motionObj;
        private CIPFBMotion fbMotionObj;
        private List<DisplayValue> availableAxes;
        /// <summary>
        /// Sentinel id used both for the "unpaired" list entry and to detect an unpair request in
        /// the setter.
        /// </summary>
        private string UnPairdLogicalAxisID = "-1";

        #endregion

        #region Constructor
        public MotionFBAxisGeneralConfigViewModel()
        {
            this.SetEnableDirtyMonitor(true);
        }
        #endregion

        #region General Tab

        public string FBAxisName
        {
            get
            {
                // Reading the name clears any stored name error.
                this.axisNameError = null;
                return this.currentFBAxis.Name;
            }

            set
            {
                this.axisNameError = null;
                if (value != this.currentFBAxis.Name)
                {
                    this.currentFBAxis.Name = value;
                    this.OnPropertyChanged("FBAxisName");
                    // Raised only when the name actually changes; the event reports the logical
                    // id, not the new name.
                    this.OnFBAxisNameChanged(value);
                }
            }
        }

        public ushort AssociateModule
        {
            get
            {
                return this.currentFBAxis.SlotID;
            }
        }

        public string PairedLogicalAxisID
        {
            get
            {
                // Computed once and then cached, so later model changes to PairedPtoID are not
                // seen until ResetVariables clears the cache.
                if (string.IsNullOrEmpty(this.pairedLogicalAxisID))
                {
                    if (this.currentFBAxis.PairingFlag == false)
                    {
                        this.pairedLogicalAxisID = this.UnPairdLogicalAxisID;
                    }
                    else
                    {
                        this.pairedLogicalAxisID = this.currentFBAxis.PairedPtoID.ToString();
                    }
                }

                return this.pairedLogicalAxisID;
            }

            set
            {
                // Empty input and a repeat of the current selection are ignored, so setting the
                // same value again causes no side effects.
                if (string.IsNullOrEmpty(value) || value.Equals(this.pairedLogicalAxisID, StringComparison.Ordinal))
                {
                    return;
                }

                this.pairedLogicalAxisID = value;

                // Unpairing clears the flag and returns early, so the encoder type and PairedPtoID
                // are left as they were.
                if (value.Equals(UnPairdLogicalAxisID, StringComparison.Ordinal))
                {
                    this.currentFBAxis.PairingFlag = false;
                    this.OnPropertyChanged("PairedLogicalAxisID");

                    // Notify the SetMotionBit to update Configuration Module Tree.
                    this.NotifyPropertyChanged("IsFBAxisNotPaired");
                    return;
                }
                else
                {
                    ushort logicalID;
                    try
                    {
                        // A value that does not parse as a ushort ends the setter quietly, with
                        // the cached string already set to it.
                        logicalID = ushort.Parse(value);
                    }
                    catch (Exception)
                    {
                        return;
                    }

                    this.currentFBAxis.PairingFlag = true;
                    this.currentFBAxis.PairedPtoID = logicalID;
                    this.OnPropertyChanged("PairedLogicalAxisID");

                    // Finds the PTO axis by logical id; its motor limits are then copied onto this
                    // FB axis.
                    CIPMotion.Axis ptoAxis = this.MotionObj.ConfiguredAxis.FirstOrDefault<CIPMotion.Axis>((CIPMotion.Axis axis) =>
                    {
                        return axis.LogicalAxisId == logicalID;
                    });

                    UpdataCurrentFBAxisInfo(ptoAxis);
                }

                //Default value is 6(Quad. A-B) when Paired
                this.EncoderType = CountingMode.FBMotion_00006;

                this.NotifyPropertyChanged("IsFBAxisNotPaired");
            }
        }

        public bool IsFBAxisNotPaired
        {
            get
            {
                // Guarded against a null axis, since this can be read before SetFBAxis runs.
                if (this.currentFBAxis == null)
                {
                    return true;
                }

                return !this.currentFBAxis.PairingFlag;
            }
        }

        public CountingMode EncoderType
        {
            get
            {
                return this.currentFBAxis.CountingMode;
            }

            set
            {
                if (this.currentFBAxis.CountingMode != value)
                {
                    this.currentFBAxis.CountingMode = value;
                    this.OnPropertyChanged("EncoderType");
                }
            }
        }

        public CIPMotion MotionObj
        {
            get
            {
                // Looked up once through GetDeviceInfoInstance; a null result is not cached and is
                // retried on the next read.
                if (motionObj == null)
                {
                    this.motionObj = this.GetDeviceInfoInstance().FindObject<CIPMotion>(SuperTDBConstants.GUID_CIPMotion);
                }

                return this.motionObj;
            }
        }

        public CIPFBMotion FBMotionObj
        {
            get
            {
                if (this.fbMotionObj == null)
                {
                    this.fbMotionObj = this.GetDeviceInfoInstance().FindObject<CIPFBMotion>(SuperTDBConstants.GUID_CIPFBMotion);
                }

                return this.fbMotionObj;
            }
        }

        public List<DisplayValue> AvailableAxes
        {
            get
            {
                // Built once per cache lifetime. It first collects the PTO ids already claimed by
                // any paired FB axis, then lists each PTO axis that is unclaimed or is this axis's
                // own current pairing.
                if (this.availableAxes == null)
                {
                    this.availableAxes = new List<DisplayValue>();
                    List<ushort> pairedAxisID = new List<ushort>();

                    DisplayValue axis;

                    if (this.FBMotionObj != null)
                    {
                        for (int i = 0; i < this.FBMotionObj.ConfiguredFBAxis.Count; i++)
                        {
                            if (this.FBMotionObj.ConfiguredFBAxis[i].PairingFlag == true)
                            {
                                pairedAxisID.Add(this.FBMotionObj.ConfiguredFBAxis[i].PairedPtoID);
                            }
                        }
                    }

                    if (this.MotionObj != null)
                    {
                        for (int i = 0; i < this.MotionObj.ConfiguredAxis.Count; i++)
                        {
                            CIPMotion.Axis ptoAxis = this.MotionObj.ConfiguredAxis[i];

                            // A claimed id is kept only if it equals this axis's current
                            // selection. For example, with PTO ids 1 and 2 both claimed and this
                            // axis on "1", only axis 1 is listed.
                            if (pairedAxisID.Contains(ptoAxis.LogicalAxisId))
                            {
                                if (!this.PairedLogicalAxisID.Equals(ptoAxis.LogicalAxisId.ToString(), StringComparison.Ordinal))
                                {
                                    continue;
                                }
                            }

                            axis = new DisplayValue(ptoAxis.Name, ptoAxis.LogicalAxisId.ToString());
                            this.availableAxes.Add(axis);
                        }
                    }

                    // Sorting by display text happens before the unpaired entry is inserted, so
                    // that entry always stays first.
                    this.availableAxes = this.availableAxes.OrderBy(t => t.DisplayText).ToList();

                    axis = new DisplayValue(PresentationAndUIRes.MotionFBAxisUnPairedCaption, this.UnPairdLogicalAxisID);
                    this.availableAxes.Insert(0, axis);
                }

                return this.availableAxes;
            }
        }
        #endregion

        #region Overrides

        protected override string GetValidationError(string propertyName)
        {
            // This override replaces the base lookup, so none of FBAxisValidator's checks apply on
            // this tab; only "AxisName" can report an error.
            if (propertyName == "AxisName")
            {
                return this.axisNameError;
            }

            return null;
        }

        #endregion

        #region MotionFBAxisNameChangedEventHandler

        /// <summary>
        /// Notifies the Configuration Module Tree to change the name.
        /// </summary>
        public event AxisNameChangedEventHandler FBAxisNameChanged;

        /// <summary>
        /// Update the Configuration Module Tree.
        /// </summary>
        /// <param name="newAxisName">New axis Name</param>
        private void OnFBAxisNameChanged(string newAxisName)
        {
            // With no subscribers, the change is not reported to the tree.
            if (this.FBAxisNameChanged == null)
            {
                return;
            }

            AxisNameChangedEventArgs eventArgs = new AxisNameChangedEventArgs()
            {
                LogicalId = this.currentFBAxis.LogicalAxisId
            };

            this.FBAxisNameChanged(this, eventArgs);
        }

        #endregion
        /// <summary>
        /// Reset the variables while Imorting
        /// </summary>
        public void ResetVariables()
        {
            // Clears every lazy cache so the next reads query the device info again.
            availableAxes = null;
            fbMotionObj = null;
            motionObj = null;
            pairedLogicalAxisID = null;
        }

        #region Internal Methods

        public virtual IDeviceInfo GetDeviceInfoInstance()
        {
            return this.DeviceInfoInstance;
        }
        #endregion

        private void UpdataCurrentFBAxisInfo(CIPMotion.Axis sourceAxis)
        {
            bool isHomeDirChanged = false;

            if (this.currentFBAxis == null)
            {
                return;
            }

            // The copy reports through isHomeDirChanged whether the home direction changed; only
            // then is a configuration change raised.
            this.currentFBAxis.CopyMotorLimitsInfoFrom(sourceAxis, ref isHomeDirChanged);

            if (isHomeDirChanged)
            {
                NotifyConfigurationChanged();
            }
        }
    }
}
