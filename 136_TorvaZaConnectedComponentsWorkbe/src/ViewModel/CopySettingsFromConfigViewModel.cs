using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using SELDALOR.Micro800.Globalization;
using SELDALOR.Micro800.Motion;
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;

namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.ViewModel
{
    public class CopySettingsFromConfigViewModel : CCWViewModelBase
    {
        /// <summary>
        /// Real value of the placeholder entry that heads AvailableAxes; it is never a logical axis
        /// id.
        /// </summary>
        private const string defaultValue = "-1";

        /// <summary>
        /// keep the value for the logic ID string
        /// </summary>
        private string axisLogicalID = string.Empty;

        /// <summary>
        /// available axies list
        /// </summary>
        private List<DisplayValue> availableAxes;

        /// <summary>
        /// currentFBAxis info
        /// </summary>
        private FBAxis currentFBAxis;

        /// <summary>
        /// current logicalAxis ID
        /// </summary>
        private readonly ushort currentLogicalAxisID;

        /// <summary>
        /// motion object
        /// </summary>
        private CIPMotion motionObj;

        /// <summary>
        /// fb motion object
        /// </summary>
        private CIPFBMotion fbMotionObj;

        private ICommand okCommand;

        private IAxisBase sourceAxis;

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="logicalAxisID">logical axis id</param>
        public CopySettingsFromConfigViewModel(ushort logicalAxisID)
        {
            this.currentLogicalAxisID = logicalAxisID;
            // Dirty monitoring is switched on so that configuration changes made through this
            // dialog are tracked.
            this.SetEnableDirtyMonitor(true);
        }

        /// <summary>
        /// MotionObj
        /// </summary>
        public CIPMotion MotionObj
        {
            get
            {
                if (this.motionObj == null)
                {
                    // The motion object is looked up once and cached. If it is not found, the
                    // lookup runs again on the next read.
                    this.motionObj = this.GetDeviceInfo().FindObject<CIPMotion>(SuperTDBConstants.GUID_CIPMotion);
                }

                return this.motionObj;
            }
        }
        public virtual IDeviceInfo GetDeviceInfo()
        {
            return this.DeviceInfoInstance;
        }


        /// <summary>
        /// FBMotionObj
        /// </summary>
        public CIPFBMotion FBMotionObj
        {
            get
            {
                if (this.fbMotionObj == null)
                {
                    // Cached like MotionObj; a missing object is searched for again on each read.
                    this.fbMotionObj = this.GetDeviceInfo().FindObject<CIPFBMotion>(SuperTDBConstants.GUID_CIPFBMotion);
                }

                return this.fbMotionObj;
            }
        }

        /// <summary>
        /// the currentFBAxis
        /// </summary>
        public FBAxis CurrentFBAxis
        {
            get
            {
                if (this.currentFBAxis == null)
                {
                    // The edited axis is looked up once by logical id and cached; it stays null if
                    // no configured feedback axis has that id.
                    this.currentFBAxis = this.FBMotionObj.ConfiguredFBAxis
                        .FirstOrDefault(axis => axis.LogicalAxisId == this.currentLogicalAxisID);
                }

                return this.currentFBAxis;
            }
        }

        /// <summary>
        /// used to store local copied value
        /// after MotorLimits command is applied, copy values from selected axis(SampledPlantAxis/EmbeddedPTO/FBAxis) object
        /// </summary>
        public IAxisBase SourceAxis
        {
            get
            {
                // A null source axis, whether never set or set to null by a failed lookup, is
                // replaced on the next read by a new FBAxis built from FBMotionObj.
                if (this.sourceAxis == null)
                {
                    this.InitilizeSourceAxis();
                }

                return this.sourceAxis;
            }

            set
            {
                this.sourceAxis = value;
            }
        }

        /// <summary>
        /// available axies list
        /// for example, the axis under CIPMotion node, SampledPlantAxis and EmbeddedPTO
        /// </summary>
        public List<DisplayValue> AvailableAxes
        {
            get
            {
                if (this.availableAxes == null)
                {
                    this.availableAxes = new List<DisplayValue>();
                    // The first entry is always the placeholder with real value "-1"; choosing it
                    // makes GetSourceAxis return a new FBAxis built from FBMotionObj instead of a
                    // configured axis.
                    DisplayValue dValue = new DisplayValue(PresentationAndUIRes.EmbeddedIOInputFilterDefaultRangeValue, defaultValue);
                    this.availableAxes.Add(dValue);
                    if (this.MotionObj != null)
                    {
                        for (int i = 0; i < this.MotionObj.ConfiguredAxis.Count; i++)
                        {
                            dValue = new DisplayValue(this.MotionObj.ConfiguredAxis[i].Name, this.MotionObj.ConfiguredAxis[i].LogicalAxisId.ToString());
                            this.availableAxes.Add(dValue);
                        }
                    }

                    if (this.FBMotionObj != null)
                    {
                        for (int j = 0; j < this.FBMotionObj.ConfiguredFBAxis.Count; j++)
                        {
                            //to prevent copy from the axis itself
                            if (this.FBMotionObj.ConfiguredFBAxis[j].LogicalAxisId != this.CurrentFBAxis.LogicalAxisId
                                && this.FBMotionObj.ConfiguredFBAxis[j].AxisActivationFlag)
                            {
                                dValue = new DisplayValue(this.FBMotionObj.ConfiguredFBAxis[j].Name, this.FBMotionObj.ConfiguredFBAxis[j].LogicalAxisId.ToString());
                                this.availableAxes.Add(dValue);
                            }
                        }
                    }
                }

                // Every read of this list resets the selection to the first entry, the "-1"
                // placeholder, through the setter, so SourceAxis is rebuilt and a change
                // notification is raised when the selection differs.
                this.AxisLogicalID = this.availableAxes[0].RealValue;
                return this.availableAxes;
            }
        }

        /// <summary>
        /// get the current selected logical id string from combobox
        /// </summary>
        public string AxisLogicalID
        {
            get
            {
                return this.axisLogicalID;
            }

            set
            {
                // Setting the same id again does nothing, so the source axis is looked up only
                // when the selection really changes.
                if (this.axisLogicalID != value)
                {
                    this.axisLogicalID = value;
                    this.SourceAxis = this.GetSourceAxis(value);
                    NotifyPropertyChanged("AxisLogicalID");
                }
            }
        }

        /// <summary>
        /// ok command
        /// </summary>
        public ICommand OKCommand
        {
            get
            {
                if (this.okCommand == null)
                {
                    // The command can always run; it applies whatever SourceAxis holds at the
                    // moment it is confirmed.
                    this.okCommand = new RelayCommand(param =>
                    {
                        this.UpdataCurrentFBAxisInfo();
                    }, param =>
                    {
                        return true;
                    });
                }

                return this.okCommand;
            }
        }

        /// <summary>
        /// update FBAxis info by CopyMotorLimitsInfoFrom function
        /// </summary>
        private void UpdataCurrentFBAxisInfo()
        {
            bool isChanged = false;
            // The copy reports through isChanged whether any value differed, so confirming with
            // identical settings raises no configuration change.
            this.CurrentFBAxis.CopyMotorLimitsInfoFrom(this.SourceAxis, ref isChanged);

            if (isChanged)
            {
                this.NotifyConfigurationChanged();
            }
        }

        /// <summary>
        /// get source axis by logicalID
        /// </summary>
        private IAxisBase GetSourceAxis(string logicalID)
        {
            IAxisBase returnAxis = null;
            if (logicalID.Equals(defaultValue, StringComparison.Ordinal))
            {
                return new FBAxis(this.FBMotionObj);
            }

            ushort axisLogicalID;
            try
            {
                // Text that is not a number, or is outside 0 to 65535, ends up in the catch and
                // returns null, so SourceAxis becomes null.
                axisLogicalID = Convert.ToUInt16(logicalID);
            }
            catch (Exception)
            {
                return null;
            }

            // Feedback ids resolve to a feedback axis; any other numeric id is looked up among the
            // motion axes. An id with no matching configured axis gives null from
            // FirstOrDefault.
            if (PPICDConstants.IsFeedbackAxis(axisLogicalID))
            {
                returnAxis = this.FBMotionObj.ConfiguredFBAxis.FirstOrDefault(axis => axis.LogicalAxisId == axisLogicalID);
            }
            else
            {
                returnAxis = this.MotionObj.ConfiguredAxis.FirstOrDefault(axis => axis.LogicalAxisId == axisLogicalID);
            }

            return returnAxis;
        }

        /// <summary>
        /// initial the source axis
        /// </summary>
        private void InitilizeSourceAxis()
        {
            this.sourceAxis = new FBAxis(this.FBMotionObj);
        }
    }

    /// <summary>
    /// Pairs the text shown in the list with the value handed back as the selection; ToString gives
    /// the display text so the list shows names.
    /// </summary>
    public class DisplayValue
    {
        public DisplayValue(string displayText, string value)
        {
            this.DisplayText = displayText;
            this.RealValue = value;
        }

        public string DisplayText { get; set; }

        public string RealValue { get; set; }

        public override string ToString()
        {
            return DisplayText;
        }
    }
}
