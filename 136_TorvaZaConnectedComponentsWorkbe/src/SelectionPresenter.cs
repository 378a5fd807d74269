using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
using TorvaZa.ConnectedComponentsWorkbench.Utilities;
using SELDALOR.UI.Framework;

namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface {
    /// <summary>
    /// Presenter allowing the device tree, ribbon, and other components to be aware
    /// of the current feature selection
    /// </summary>
    public class SelectionPresenter : PresenterBase {

        public static string InitiatorBuildTask;
        //This is the initial selection.
        private const string InitialFeatureSelection = "General";

        /// <summary>
        /// The instance is created in the static constructor, so it exists before Instance is first
        /// read, and it is created only once.
        /// </summary>
        static SelectionPresenter() {
            InitiatorBuildTask = "BuildTask";
            Instance = new SelectionPresenter();
        }

        public static SelectionPresenter Instance { get; private set; }


        private PropDescriptor<string> featureSelectionProp;


        /// <summary>
        /// Instantiates the singleton instance
        /// </summary>
        private SelectionPresenter() {
            // The descriptor must be registered before the initial selection is set, so the
            // property is known to the base presenter.
            this.SupportedProperties.Add(this.FeatureSelectionProp);
            CurrSelection = InitialFeatureSelection;
        }

        public void ResetSelection() {
            CurrSelection = InitialFeatureSelection;
        }

        /// <summary>
        /// Currently selected feature
        /// </summary>
        public PropDescriptor<string> FeatureSelectionProp {
            get {
                if(featureSelectionProp == null) {
                    featureSelectionProp = new PropDescriptor<string>(this) {
                        Text = "Feature Selection"
                    };
                }
                return featureSelectionProp;
            }
        }

        private string CurrSelection { get; set; }
        public string CurrHelpTopic { get; set; }

        protected override object GetRawValue(PropDescriptor propDesc) {
            object result = null;
            bool resultSet = false;

            // Reference comparison is used here. FeatureSelectionProp is created once, so the same
            // descriptor instance is always returned.
            if(propDesc == this.FeatureSelectionProp) {
                result = CurrSelection;
                resultSet = true;
            }

            if(!resultSet) {
                result = base.GetRawValue(propDesc);
            }

            return result;

        }

        protected override bool OkToUpdateGui()
        {
            // The presenter holds back GUI updates while DeviceInfo state is still loading after
            // an online or offline switch.
            if(!DeviceInfo.Instance.IsDevInfoStateDataReady)
            {
                //data may still be loading with online/offline mode changes, as we will need to refesh our state
                //so we will be unable to OkToUpdateGUI
                return false;
            }
            return true;
        }

        public override void ChangeValue(IdentifiedValue value, object initiator) {

            // The base ChangeValue is called even for the feature property and even when the value
            // is unchanged, so the base behaviour still runs for every change.
            Utility.VerifyParamNotNull(value, "value");

            if(value.PropDesc == this.FeatureSelectionProp) {
                // The cast requires a string or null. Any other type throws InvalidCastException.
                string feature = (string)value.Value;
                if(feature != CurrSelection) {
                    CurrSelection = feature;
                }
            }

            base.ChangeValue(value, initiator);
        }



    }
}
