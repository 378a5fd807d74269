/*
 * Copies motor limit settings onto one PTO axis from a source the user picks: the default PTO for
 * that axis or another configured embedded PTO axis. The constructor finds the current axis by
 * logical ID, subscribes to its pairing changes and starts with the default source.
 * AvailablePTOAxies offers the choices. AxisLogicalID turns a selection into sourceAxis through
 * GetSourceAxis, and OKCommand copies from sourceAxis, raising a configuration change only when a
 * value changed. CleanUp removes the pairing handler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
using Micro800CommunicationWrapper;
using System.Windows.Input;
using System.Windows.Documents;
using SELDALOR.Micro800.Globalization;
using SELDALOR.Micro800.Motion;

namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.ViewModel
{
    public class PTOCopySettingsFromConfigViewModel : CCWViewModelBase
    {
        /// <summary>
        /// Selection value of the Default entry; GetSourceAxis compares against it ordinally.
        /// </summary>
        private const string defaultValue = "-1";
        #region Properties

        private IAxisBase sourceAxis;
        private List<DisplayValue> availablePTOAxies;
        private CIPMotion.Axis currentPTOAxis;
        private RelayCommand okCommand;
        private CIPMotion motionObj;

        /// <summary>
        /// Starts empty rather than at defaultValue, so the first selection of the default entry
        /// still passes the change check in the setter and rebuilds sourceAxis.
        /// </summary>
        private string axisLogicalID = string.Empty;

        #endregion

        public PTOCopySettingsFromConfigViewModel(ushort logicalAxisID)
        {
            // Initialize all data model
            this.currentPTOAxis = this.MotionObj.ConfiguredAxis.FirstOrDefault(axis => axis.LogicalAxisId == logicalAxisID);
            if (this.currentPTOAxis != null)
            {
                // Pairing changes on this axis are forwarded to the presenter until CleanUp
                // detaches the handler.
                this.currentPTOAxis.PairingInfoChanged += new EventHandler(UpdateFBAxisParingInfo);
            }
            this.sourceAxis = this.currentPTOAxis != null ? CreateDefaultAxis() : null;
        }

        public PTOCopySettingsFromConfigViewModel(IDeviceInfo deviceInfo, SELDALOR.Micro800Controller.ConnectedController connectedController
            , ushort logicalAxisID)
            : base(deviceInfo, connectedController)
        {                                   
            this.currentPTOAxis = this.MotionObj.ConfiguredAxis.FirstOrDefault(axis => axis.LogicalAxisId == logicalAxisID);
            if (this.currentPTOAxis != null)
            {
                this.currentPTOAxis.PairingInfoChanged += new EventHandler(UpdateFBAxisParingInfo);
            }
            // Without a current axis there is nothing to copy into, so no source is built.
            this.sourceAxis = this.currentPTOAxis != null ? CreateDefaultAxis() : null;
        }

        public List<DisplayValue> AvailablePTOAxies
        {
            get
            {
                if (this.availablePTOAxies == null)
                {
                    this.availablePTOAxies = new List<DisplayValue>();
                    DisplayValue defaultDsipValue = new DisplayValue(
                        PresentationAndUIRes.EmbeddedIOInputFilterDefaultRangeValue, defaultValue);
                    this.availablePTOAxies.Add(defaultDsipValue);

                    if (this.MotionObj != null)
                    {
                        for (int index = 0; index < this.MotionObj.ConfiguredAxis.Count; ++index)
                        {
                            // The current axis is left out so it cannot be picked as its own
                            // source; this reads currentPTOAxis, which must be non-null whenever
                            // any axis is configured.
                            if (this.MotionObj.ConfiguredAxis[index].LogicalAxisId != this.currentPTOAxis.LogicalAxisId)
                            {
                                defaultDsipValue = new DisplayValue(this.MotionObj.ConfiguredAxis[index].Name,
                                this.MotionObj.ConfiguredAxis[index].LogicalAxisId.ToString());
                                this.availablePTOAxies.Add(defaultDsipValue);
                            }
                        }
                    }
                }
                // Every read of the list resets the selection to the default entry, through the
                // setter, so the source axis is rebuilt when the selection differs.
                this.AxisLogicalID = this.availablePTOAxies[0].RealValue;
                return this.availablePTOAxies;
            }
        }

        // axisLogicalID = -1: default
        // axisLogicalID >=0: other axes
        public string AxisLogicalID
        {
            get
            {
                return axisLogicalID;
            }

            set
            {
                if (axisLogicalID != value)
                {
                    axisLogicalID = value;
                    // sourceAxis is rebuilt only on an actual change, so selecting the same value
                    // again keeps the existing source object.
                    this.sourceAxis = this.GetSourceAxis(value);
                    this.OnPropertyChanged("AxisLogicalID");
                }
            }
        }

        public ICommand OKCommand
        {
            get
            {
                if (this.okCommand == null)
                {
                    this.okCommand = new RelayCommand(
                        param =>
                        {
                            this.UpdateCurrentPTOAxisInfo();
                        },
                        param =>
                        {
                            // Always executable; a missing current axis is handled inside
                            // UpdateCurrentPTOAxisInfo.
                            return true;
                        }
                    );
                }
                return this.okCommand;
            }
        }

        public CIPMotion MotionObj
        {
            get
            {
                // Cached once found; a null lookup is tried again on the next read.
                if (this.motionObj == null)
                {
                    this.motionObj = this.DeviceInfoInstance.FindObject<CIPMotion>(
                        SuperTDBConstants.GUID_CIPMotion);
                }
                return this.motionObj;
            }
        }

        #region Private methods

        private void UpdateCurrentPTOAxisInfo()
        {
            bool configChanged = false;
            if (this.currentPTOAxis == null)
            {
                return;
            }

            // tune parameters
            this.currentPTOAxis.CopyMotorLimitsInfoFrom(this.sourceAxis, ref configChanged);
            if (configChanged)
            {
                this.NotifyConfigurationChanged();
            }
        }

        private void UpdateFBAxisParingInfo(object sender, EventArgs args)
        {
            // Passes the current axis's logical ID to the presenter whenever the axis raises
            // PairingInfoChanged.
            MotionConfigPresenter.Instance.UpdateFBAxisPairingInfo(this.currentPTOAxis.LogicalAxisId);
        }

        /// <summary>
        /// Create Axis object from current PTO info for "Default" option
        /// </summary>
        /// <returns></returns>
        private IAxisBase CreateDefaultAxis()
        {
            var axisPTO = CreateDefaultPto();
            return new CIPMotion.Axis(this.MotionObj, axisPTO);
        }

        private CIPMotion.PTO CreateDefaultPto()
        {
            // Defaults are taken from a new CIPMotion built over SuperTDB.Instance.Motion, not
            // from MotionObj, indexed by the current axis's PTO ID; callers reach this only with a
            // non-null currentPTOAxis.
            CIPMotion motionObj = new CIPMotion(SuperTDB.Instance.Motion);
            return motionObj.DefaultPtos[currentPTOAxis.Pto.MotionPtoId];
        }

        private IAxisBase GetSourceAxis(string logicalID)
        {
            IAxisBase tempAxisBase = null;
            if (logicalID.Equals(PTOCopySettingsFromConfigViewModel.defaultValue, StringComparison.Ordinal))
            {
                // Each call builds a new default axis object.
                return this.currentPTOAxis != null ? this.CreateDefaultAxis() : null;
            }

            ushort axisLogicalID;
            try
            {
                // Text that is non-numeric or too large for ushort, such as "abc" or "70000",
                // makes ushort.Parse throw and gives a null source.
                axisLogicalID = ushort.Parse(logicalID);
            }
            catch (Exception)
            {
                return null;
            }

            // Only embedded PTO axis IDs are looked up; any other number returns null.
            if (PPICDConstants.IsEmbededPTOAxis(axisLogicalID))
            {
                tempAxisBase = this.MotionObj.ConfiguredAxis.FirstOrDefault(axis => axis.LogicalAxisId == axisLogicalID);
            }
            return tempAxisBase;
        }
        #endregion

        #region IDisposable Pattern
        public override void CleanUp()
        {
            try
            {
                if (this.currentPTOAxis != null)
                {
                    // A new delegate removes the handler because delegates compare equal by target
                    // and method; the finally block makes base cleanup run even if this throws.
                    this.currentPTOAxis.PairingInfoChanged -= new EventHandler(UpdateFBAxisParingInfo);
                }
            }
            finally
            {
                base.CleanUp();
            }
        }        
        #endregion
    }
}
