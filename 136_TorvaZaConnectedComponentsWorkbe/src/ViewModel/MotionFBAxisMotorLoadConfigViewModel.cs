/*
 * Backs the Motor and Load tab, exposing the position-unit choices and the steps and travel per
 * revolution. Errors for these properties come from FBAxisValidator under the names
 * StepsPerRevolution and TravelPerRevolution, which also drive the steps-per-travel ratio used by
 * the soft-limit checks.
 */
namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.ViewModel
{
    #region UsingDirectives

    using SELDALOR.Micro800.Globalization;
    using Collection = System.Collections.ObjectModel.Collection<string>;

    #endregion

    public class MotionFBAxisMotorLoadConfigViewModel : MotionFBAxisConfigViewModel
    {
        #region Constructor

        public MotionFBAxisMotorLoadConfigViewModel()
        {
            // The choices are localized captions, so the stored unit is the display text of the
            // selected entry.
            this.UserPositionItems = new Collection
             {
                 PresentationAndUIRes.PositionUnitMmCaption,
                 PresentationAndUIRes.PositionUnitCmCaption,
                 PresentationAndUIRes.PositionUnitInchesCaption,
                 PresentationAndUIRes.PositionUnitRevsCaption
             };
            // Dirty monitoring is enabled at construction, before any axis is attached.
            this.SetEnableDirtyMonitor(true);
        }

        #endregion

        #region Public properties

        public Collection UserPositionItems
        {
            get;
            private set;
        }

        public float StepsPerRevolution
        {
            get
            {
                return this.currentFBAxis.StepsPerRev;
            }

            set
            {
                // Exact float comparison means only a changed value raises a notification and
                // triggers revalidation.
                if (this.currentFBAxis.StepsPerRev != value)
                {
                    this.currentFBAxis.StepsPerRev = value;
                    this.OnPropertyChanged("StepsPerRevolution");
                }
            }
        }

        public float TravelPerRevolution
        {
            get
            {
                return this.currentFBAxis.TravelPerRev;
            }

            set
            {
                if (this.currentFBAxis.TravelPerRev != value)
                {
                    this.currentFBAxis.TravelPerRev = value;
                    this.OnPropertyChanged("TravelPerRevolution");
                }
            }
        }
        #endregion

        #region Overrides

        public override void CleanUp()
        {
            try
            {
                // The list is cleared before base cleanup; the finally block ensures base.CleanUp
                // still runs if clearing fails.
                this.UserPositionItems.Clear();
            }
            finally
            {
                base.CleanUp();
            }
        }

        #endregion            
    }
}
