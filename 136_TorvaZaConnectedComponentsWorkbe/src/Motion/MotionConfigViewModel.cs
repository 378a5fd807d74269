/*
 * Shared base for the per-axis motion configuration view models. It holds the axis being edited in
 * currentAxis and routes validation to MotionValidators. SetAxis must run before any axis property
 * is read, since the getters here and in derived classes dereference currentAxis.Pto.
 * OnPairingInfoChanged raises PairingInfoChanged with the axis's logical ID, and subclasses call
 * it after edits such as the position unit or the soft limits.
 */
#region Using Directives
using SELDALOR.Micro800.Motion;
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
using SELDALOR.Micro800Controller;
using TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.ViewModel;
#endregion Using Directives

namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.Motion
{
    public abstract class MotionConfigViewModel : CCWViewModelBase
    {
        #region Class Variables
        /// <summary>
        /// The axis whose PTO settings every derived property reads and writes. It is null until
        /// SetAxis is called.
        /// </summary>
        protected CIPMotion.Axis currentAxis;
        #endregion Class Variables

        #region Constructor
        protected MotionConfigViewModel()
            : base()
        { 

        }

        protected MotionConfigViewModel(IDeviceInfo deviceInfo, ConnectedController connectedController)
            : base(deviceInfo, connectedController)
        {
       
        }
        
        #endregion Constructor

        #region Destructor
        /// <summary>
        /// Clean up function for MotionConfigViewModel
        /// </summary>
        public override void CleanUp()
        {
            try
            {
            }
            finally
            {
                base.CleanUp();
            }
        }
        #endregion Destructor

        #region Common Properties
        public string UserPositionUnit
        {
            get
            {
                return currentAxis.Pto.UserPositionUnit;
            }
            set
            {
                // Writes only when the unit differs. TravelPerRevolution is raised alongside it,
                // followed by pairing info.
                if (currentAxis.Pto.UserPositionUnit != value)
                {
                    currentAxis.Pto.UserPositionUnit = value;
                    OnPropertyChanged("UserPositionUnit");
                    OnPropertyChanged("TravelPerRevolution");
                    OnPairingInfoChanged();
                }
            }
        }
        #endregion
        
        #region Methods
        public void SetAxis(CIPMotion.Axis axis)
        {
            // Dirty monitoring is switched off while the axis is swapped and notices are raised,
            // then switched back on at the end.
            this.SetEnableDirtyMonitor(false);
            this.currentAxis = axis;
            // The validators are pointed at the new PTO and axis before notices go out. Validate
            // receives only a property name, so it relies on this state.
            MotionValidators.SetPTO(this.currentAxis.Pto);
            MotionValidators.SetCurrentAxis(currentAxis);
            // Lets each subclass raise notices for the properties it shows, so bindings re-read
            // values from the new axis.
            this.NotifyPTOPropertiesChanged();
            this.SetEnableDirtyMonitor(true);
        }

        public bool IsAxisAssigned
        {
            get
            {
                // Inverts the axis's unassigned flag, and like the other properties it needs
                // SetAxis first.
                return !currentAxis.IsAxisUnAssigned;
            }
        }

        #endregion Methods

        #region Events
        public event PairingInfoChangedEventHandler PairingInfoChanged;

        public void OnPairingInfoChanged()
        {
            // With no subscribers, nothing is raised. Otherwise the arguments carry the current
            // axis's logical ID.
            if (PairingInfoChanged != null)
            {
                PairingInfoChangedEventArgs arg = new PairingInfoChangedEventArgs(currentAxis.LogicalAxisId);
                PairingInfoChanged(this, arg);
            }
        }
        #endregion Events

        /// <summary>
        /// Create Notification events that "Force WPF to check the property values"
        /// </summary>
        /// <example>
        /// protected override void NotifyPTOPropertiesChanged()
        ///{
        ///    OnPropertyChanged("PositionConversionFactor");
        ///    OnPropertyChanged("UserPositionUnit");
        ///    base.NotifyPTOPropertiesChanged();
        ///}
        /// </example>
        protected virtual void NotifyPTOPropertiesChanged()
        {
            // Overrides that want the position unit refreshed must call this base method;
            // overrides that do not call it skip this notice.
            OnPropertyChanged("UserPositionUnit");
        }

         protected override string GetValidationError(string propertyName)
        {
            // Every property name goes to MotionValidators.Validate, which checks it against the
            // PTO and axis set in SetAxis.
            return MotionValidators.Validate(propertyName);   
        }
    }
}
