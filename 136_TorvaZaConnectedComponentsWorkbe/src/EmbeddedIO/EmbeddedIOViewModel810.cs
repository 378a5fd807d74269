/*
 * Builds the editable embedded I/O view for one controller: a row per digital input debounce
 * element and, when embedded analog is supported, a row per analog calibration entry.
 * UpdateDataObjects locates the IOConfig object and keeps its embedded I/O config and data
 * elements. Initialize then rebuilds the debounce choice list from the controller's input type and
 * repopulates both collections from the data element. The choice list is static, so every instance
 * reads and rewrites the same list, and the last Initialize to run decides its contents. Rows
 * write their edits straight back into the data-model elements they wrap.
 */
using TorvaZa.ConnectedComponentsWorkbench.CCWUtilities;
using static TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.ConfigPresenter;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
using TorvaZa.ConnectedComponentsWorkbench.Utilities;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using SELDALOR.Micro800.Globalization;
using System.Windows.Controls;
using SELDALOR.Micro800Controller;
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;

namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.EmbeddedIO
{
    public class EmbeddedIOViewModel810 : EmbeddedIOViewModel
    {
        public EmbeddedIOViewModel810(IDeviceInfo deviceInfo, ConnectedController connectedController)
            : base(deviceInfo, connectedController)
        {
            // The collections are created once and afterwards only cleared and refilled, so
            // bindings to DigitalInputs and AnalogInputs keep the same instances.
            _digitalInputs = new ObservableCollection<DigitalIOInput810>();
            _analogInputs = new ObservableCollection<AnalogIOInput>();
            InitializeDebounceColumnValues();
        }

        /// <summary>
        /// Initialize DebounceFilter Column Values
        /// </summary>
        private static void InitializeDebounceColumnValues()
        {
            // Seeds all seven choices, codes 0 to 6, replacing the list left by any earlier
            // instance; Initialize later narrows it to the controller's input type.
            _InputDebounceColumnValues = new List<InputDebounceColumnValue>();
            _InputDebounceColumnValues.Add(new InputDebounceColumnValue(PresentationAndUIRes.InputDebounceFilter__default, 0));
            _InputDebounceColumnValues.Add(new InputDebounceColumnValue(PresentationAndUIRes.InputDebounceFilter_DC_8ms, 1));
            _InputDebounceColumnValues.Add(new InputDebounceColumnValue(PresentationAndUIRes.InputDebounceFilter_DC_16ms, 2));
            _InputDebounceColumnValues.Add(new InputDebounceColumnValue(PresentationAndUIRes.InputDebounceFilter_DC_32ms, 3));
            _InputDebounceColumnValues.Add(new InputDebounceColumnValue(PresentationAndUIRes.InputDebounceFilter_AC_8ms, 4));
            _InputDebounceColumnValues.Add(new InputDebounceColumnValue(PresentationAndUIRes.InputDebounceFilter_AC_16ms, 5));
            _InputDebounceColumnValues.Add(new InputDebounceColumnValue(PresentationAndUIRes.InputDebounceFilter_AC_28ms, 6));
        }

        /// <summary>
        /// Null when no IOConfig was found or its data element is not the 810 kind; both fetch
        /// methods then add nothing.
        /// </summary>
        protected EmbeddedIODataElement810 m_embeddedIODataElement;

        public override void UpdateDataObjects()
        {
            GetConfigObjects();
            // If no IOConfig is found, the element fields keep whatever an earlier call stored.
            IOConfig modelEmbeddedIOCfg = DeviceInfoInstance.FindObject(SuperTDBConstants.GUID_IOConfig, 0xffff) as IOConfig;
            if (modelEmbeddedIOCfg != null)
            {
                m_embeddedIOObj = modelEmbeddedIOCfg.EmbeddedIO;
                m_embeddedIOConfigElement = m_embeddedIOObj.ConfigElement;
                m_embeddedIODataElement = m_embeddedIOObj.DataElement as EmbeddedIODataElement810;
            }
            Initialize();
        }

        private ObservableCollection<DigitalIOInput810> _digitalInputs;
        private ObservableCollection<AnalogIOInput> _analogInputs;

        public bool HasDigitalInputs
        {
            get
            {
                return _digitalInputs.Count > 0;
            }
        }

        public bool HasAnalogInputs
        {
            get
            {
                return _analogInputs.Count > 0;
            }
        }

        public ObservableCollection<DigitalIOInput810> DigitalInputs
        {
            get
            {
                return _digitalInputs;
            }
        }

        public ObservableCollection<AnalogIOInput> AnalogInputs
        {
            get
            {
                return _analogInputs;
            }
        }

        /// <summary>
        /// Reports no property-level errors for this view model.
        /// </summary>
        protected override string GetValidationError(string propertyName)
        {
            return null;
        }
        #region InputDebounceColumnValues

        private static IList<InputDebounceColumnValue> _InputDebounceColumnValues;

        public static IList<InputDebounceColumnValue> InputDebounceColumnValues
        {
            get
            {
                return _InputDebounceColumnValues;
            }
        }
        #endregion
        #region Initialize & Refresh


        /// <summary>
        /// Initialize the view model
        /// </summary>
        /// <returns>True if operation is successful, false otherwise. </returns>
        private bool Initialize()
        {
            // The rebuild runs between these two SetEnableDirtyMonitor calls, and monitoring is
            // switched back on only after both collections are refilled.
            SetEnableDirtyMonitor(false);
            // Without a device or controller the choice list is left as it was, such as the
            // constructor's full seven entries.
            if (DeviceInfoInstance != null && DeviceInfoInstance.Controller != null)
            {
                _InputDebounceColumnValues.Clear();
                _InputDebounceColumnValues.Add(new InputDebounceColumnValue(PresentationAndUIRes.InputDebounceFilter__default, 0));
                // DC choices 1 to 3 are offered only when the controller is not an AC-input type;
                // an AC controller ends with codes 0, 4, 5 and 6 in that order.
                if (DeviceInfoInstance.Controller.InputType != ControllerInputType.AC_INPUTS)
                {
                    _InputDebounceColumnValues.Add(new InputDebounceColumnValue(PresentationAndUIRes.InputDebounceFilter_DC_8ms, 1));
                    _InputDebounceColumnValues.Add(new InputDebounceColumnValue(PresentationAndUIRes.InputDebounceFilter_DC_16ms, 2));
                    _InputDebounceColumnValues.Add(new InputDebounceColumnValue(PresentationAndUIRes.InputDebounceFilter_DC_32ms, 3));
                }
                _InputDebounceColumnValues.Add(new InputDebounceColumnValue(PresentationAndUIRes.InputDebounceFilter_AC_8ms, 4));
                _InputDebounceColumnValues.Add(new InputDebounceColumnValue(PresentationAndUIRes.InputDebounceFilter_AC_16ms, 5));
                _InputDebounceColumnValues.Add(new InputDebounceColumnValue(PresentationAndUIRes.InputDebounceFilter_AC_28ms, 6));
            }

            // Clearing first keeps repeated UpdateDataObjects calls from duplicating rows.
            _digitalInputs.Clear();
            _analogInputs.Clear();

            FetchDigitalInputs();
            FetchAnalogInputs();

            SetEnableDirtyMonitor(true);
            return true;
        }
        #endregion
        #region Digital Input

        /// <summary>
        /// Extract and setup Digital Inputs from data model
        /// </summary>
        private bool FetchDigitalInputs()
        {
            // Returns false and adds nothing when the data element is missing.
            if (m_embeddedIODataElement != null)
            {
                int group = 0;
                foreach (InputDebounceConfigurationElement inputDebounceConfiguration in m_embeddedIODataElement.InputDebounces)
                {
                    DigitalIOInput810 input = new DigitalIOInput810(this, inputDebounceConfiguration);
                    // Each debounce element covers two inputs, so labels advance by two: the first
                    // three elements become 0-1, 2-3 and 4-5.
                    input.Group = string.Format("{0}-{1}", group, group + 1);
                    _digitalInputs.Add(input);
                    group = group + 2;
                }
                return true;
            }
            return false;
        }

        #endregion

        #region Analog Input

        /// <summary>
        /// Extract and setup Analog Inputs from data model
        /// </summary>
        private bool FetchAnalogInputs()
        {
            // Analog rows need both the data element and embedded analog support; otherwise the
            // analog collection stays empty and HasAnalogInputs is false.
            if (m_embeddedIODataElement != null && SuperTDB.Instance.IsEmbeddedAnalogSupported)
            {
                int group = 0;
                foreach (InputCalibrationConfigurationElement inputCalibrationConfiguration in m_embeddedIODataElement.InputCalibrations)
                {
                    AnalogIOInput input = new AnalogIOInput(this, inputCalibrationConfiguration);
                    // Analog rows are labelled by position alone: 0, 1, 2 and so on.
                    input.Group = string.Format("{0}", group);
                    group++;
                    _analogInputs.Add(input);
                }
                return true;
            }
            return false;
        }

        #endregion

    }
}
