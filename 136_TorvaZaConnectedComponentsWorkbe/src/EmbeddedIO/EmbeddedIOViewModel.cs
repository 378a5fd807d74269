/*
 * View models that load a Micro820 controller's embedded I/O configuration into three observable
 * collections for the UI. UpdateDataObjects finds the IOConfig object and keeps its embedded I/O
 * elements in fields. When a Micro820 data element is present, Initialize clears the collections
 * and wraps each input debounce, input calibration and output calibration entry in a row object.
 * It then gives each digital input group a list of debounce choices chosen by catalog ID. Rows
 * keep this view model as their parent and call SetDirty when they change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
using SELDALOR.Micro800Controller;
using TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.EmbeddedIO;

namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.EmbeddedIO
{
    /// <summary>
    /// Base class holding the embedded I/O objects that the model-specific view models share.
    /// </summary>
    public class EmbeddedIOViewModel : CCWViewModelBase
    {
		/// <summary>
		/// Set by the derived UpdateDataObjects after a successful IOConfig lookup; null until
		/// then.
		/// </summary>
		protected IOObjectEmbedded m_embeddedIOObj = null;
		protected EmbeddedIOConfigElement m_embeddedIOConfigElement = null;
		/// <summary>
		/// Filled only by GetConfigObjects.
		/// </summary>
		protected IdentityObject IdentityObject { get; set; }
		/// <summary>
		/// constructor for the Viewmodel
		/// </summary>
		/// <param name="deviceInfo"></param>
		/// <param name="connectedController"></param>
		public EmbeddedIOViewModel(IDeviceInfo deviceInfo, ConnectedController connectedController)
			: base(deviceInfo, connectedController)
		{ }


		/// <summary>
		/// Does nothing here; EmbeddedIOViewModel820 overrides it to load the controller data.
		/// </summary>
		public virtual void UpdateDataObjects()
		{
		}

		public void SetDirty()
		{
			// Passes an empty property name, which by the INotifyPropertyChanged convention means
			// every property changed; IOInputBase calls this on each row change.
			this.OnPropertyChanged("");
		}

		public void GetConfigObjects()
		{
			// Looks up the identity object by its GUID and stores it in IdentityObject.
			IdentityObject = DeviceInfoInstance.FindObject<IdentityObject>(SuperTDBConstants.GUID_Identify);
		}
    }

	 /// <summary>
	 /// Micro820 view model that exposes digital inputs, analog inputs and analog outputs as rows.
	 /// </summary>
	 public class EmbeddedIOViewModel820 : EmbeddedIOViewModel
	 {
		 #region member variables

		 /// <summary>
		 /// Taken from the embedded I/O object's DataElement; null when that element is not the 820
		 /// type, and then Initialize does not run.
		 /// </summary>
		 protected EmbeddedIODataElement820 m_embeddedIODataElement = null;
		 protected List<InputDebounceConfigurationElement> m_inputDebounces = null;
		 protected List<InputCalibrationConfigurationElement> m_inputCalibrations = null;
		 private System.Collections.ObjectModel.ObservableCollection<DigitalIOInput> _digitalInputs = null;
		 public bool HasDigitalInputs
		 {
			 get
			 {
				 // The collection is created in the constructor and never replaced, so it is never
				 // null here.
				 return _digitalInputs.Count > 0;
			 }
		 }
		 private System.Collections.ObjectModel.ObservableCollection<AnalogIOInput> _analogInputs = null;
		 public bool HasAnalogInputs
		 {
			 get
			 {
				 return _analogInputs.Count > 0;
			 }
		 }
		 private System.Collections.ObjectModel.ObservableCollection<AnalogOutput> _analogOutputs = null;
		 public bool HasAnalogOutputs
		 {
			 get
			 {
				 return _analogOutputs.Count > 0;
			 }
		 }

		 #endregion member variables

		 #region constructors

		 /// <summary>
		 /// constructor for the Viewmodel
		 /// </summary>
		 /// <param name="deviceInfo"></param>
		 /// <param name="connectedController"></param>
		 public EmbeddedIOViewModel820(IDeviceInfo deviceInfo, ConnectedController connectedController)
			 : base(deviceInfo, connectedController)
		 {
			 // The collections are created once and are only cleared and refilled later, so
			 // bindings to them stay attached.
			 _digitalInputs = new System.Collections.ObjectModel.ObservableCollection<DigitalIOInput>();
			 _analogInputs = new System.Collections.ObjectModel.ObservableCollection<AnalogIOInput>();
			 _analogOutputs = new System.Collections.ObjectModel.ObservableCollection<AnalogOutput>();
		 }

		 #endregion constructors

		 #region public properties

		 /// <summary>
		 /// Collection of Digital Input Items
		 /// </summary>
		 public System.Collections.ObjectModel.ObservableCollection<DigitalIOInput> DigitalInputs
		 {
			 get { return _digitalInputs; }
		 }

		 /// <summary>
		 /// Collection of Analog Input Items
		 /// </summary>
		 public System.Collections.ObjectModel.ObservableCollection<AnalogIOInput> AnalogInputs
		 {
			 get { return _analogInputs; }
		 }

		 /// <summary>
		 /// Collection of Analog Output Items
		 /// </summary>
		 public System.Collections.ObjectModel.ObservableCollection<AnalogOutput> AnalogOutputs
		 {
			 get { return _analogOutputs; }
		 }

		 #endregion public properties

		 #region Virtual Methods

		 /// <summary>
		 /// Overriden function to get the error string for the specific property.
		 /// </summary>
		 /// <param name="propertyName"></param>
		 /// <returns></returns>
		 protected override string GetValidationError(string propertyName)
		 {
			 // No property of this view model reports a validation error.
			 return null;
		 }

		 /// <summary>
		 /// Overriden function to load the data objects of the controller into the UI
		 /// </summary>
		 public override void UpdateDataObjects()
		 {
			 // Does nothing unless the controller is a Micro820; in that case the collections keep
			 // whatever they held before.
			 if (DeviceInfoInstance != null && DeviceInfoInstance.Controller.IsMicro820())
			 {
				 // 0xFFFF is passed through as the instance argument of FindObject. If the lookup
				 // fails, the element fields keep their previous values, and Initialize runs with
				 // them only when a data element is present.
				 IOConfig ioConfig = DeviceInfo.Instance.FindObject(SuperTDBConstants.GUID_IOConfig, 0xFFFF) as IOConfig;
				 if (ioConfig != null)
				 {
					 m_embeddedIOObj = ioConfig.EmbeddedIO;
					 m_embeddedIOConfigElement = m_embeddedIOObj.ConfigElement;
					 // The "as" cast gives null for a data element that is not the 820 type, and
					 // that skips Initialize.
					 m_embeddedIODataElement = m_embeddedIOObj.DataElement as EmbeddedIODataElement820;
				 }

				if (m_embeddedIODataElement != null)
					Initialize();
			 }
		 }


		 #endregion Virtual Methods

		 #region non-public

		 /// <summary>
		 /// Static access to the full combined choice list, whatever list PostInitialization gave
		 /// each group.
		 /// </summary>
		 public static System.Collections.Generic.IList<InputDebounceColumnValue> InputDebounceColumnValues
		 {
			 get
			 {
				 return _InputDebounceColumnValues_AC_DC;
			 }
		 }

		 /// <summary>
		 /// function to initialize all the embedded I/O items
		 /// </summary>
		 private bool Initialize()
		 {
			 if (DeviceInfoInstance != null)
			 {
				 TorvaZa.ConnectedComponentsWorkbench.InfoModelBase.IMicro800Controller controller = DeviceInfoInstance.Controller;
			 }

			 // Clearing first lets repeated UpdateDataObjects calls rebuild the rows without
			 // duplicates.
			 _digitalInputs.Clear();
			 _analogInputs.Clear();
			 _analogOutputs.Clear();

			 FetchDigitalInputs();
			 FetchAnalogInputs();
			 FetchAnalogOutputs();

			 // Must run after FetchDigitalInputs, because it reads DigitalInputs by index.
			 PostInitialization();

			 this.SetEnableDirtyMonitor(true);

			 return true;
		 }


		 /// <summary>
		 /// function to get the Digital Input data for the UI
		 /// </summary>
		 /// <returns></returns>
		private bool FetchDigitalInputs()
		{
			// Each debounce element covers a pair of inputs, so the groups are labeled "0-1",
			// "2-3", "4-5" and so on.
			int digitalIOIndex = 0;

			foreach (InputDebounceConfigurationElement inputDebounce in m_embeddedIODataElement.InputDebounces)
			{
				DigitalIOInput digitalInput = new DigitalIOInput(this, inputDebounce);
				digitalInput.Group = string.Format("{0}-{1}", digitalIOIndex, digitalIOIndex + 1);
				_digitalInputs.Add(digitalInput);
				digitalIOIndex += 2;
			}

			return true;
		}

		 /// <summary>
		 /// function to get the Analog Input data for the UI
		 /// </summary>
		 /// <returns></returns>
		private bool FetchAnalogInputs()
		{
			int index = 0;

			foreach (InputCalibrationConfigurationElement inputCalibration in m_embeddedIODataElement.InputCalibrations)
			{
				AnalogIOInput analogInput = new AnalogIOInput(this, inputCalibration);
				// Analog input groups are single indices: "0", "1" and so on.
				analogInput.Group = string.Format("{0}", index);
				index += 1;

				_analogInputs.Add(analogInput);
			}

			return true;
		}

		 /// <summary>
		 /// function to get the Analog Output data for the UI
		 /// </summary>
		 /// <returns></returns>
		private bool FetchAnalogOutputs()
		{
			// collect all analog outputs
			if(m_embeddedIODataElement.OutputCalibrations == null 
				|| m_embeddedIODataElement.OutputCalibrations.Count == 0)
				return false;

			// Past the guard there is at least one output calibration, and each one gets a
			// single-index group like the analog inputs. When there is none, the collection stays
			// empty and HasAnalogOutputs is false.
			int index = 0;

			foreach (OutputCalibrationconfigurationElement outputCalibration in m_embeddedIODataElement.OutputCalibrations)
			{
				AnalogOutput analogOutput = new AnalogOutput(this, outputCalibration);
				analogOutput.Group = string.Format("{0}", index);
				_analogOutputs.Add(analogOutput);
				index += 1;
			}

			return true;
		}
		 /// <summary>
		 /// function to make post-initializations
		 /// </summary>
		private bool PostInitialization()
		{
			// Without a controller, no choice lists are assigned.
			if ((DeviceInfoInstance == null) || (DeviceInfoInstance.Controller == null))
			{
				return false;
			}


			// The count must equal the Micro820 group count, because the code below reads groups 0
			// to 5 directly. With any other count, every ValueRange is left unset.
			if (DigitalInputs.Count != PPICDConstants.MICRO820_INPUT_DEBOUNCE_GROUP_NUMBER)
			{
				return false;
			}


			// The first two groups (inputs 0-1 and 2-3) offer only the DC list, for every catalog.
			DigitalInputs[0].ValueRange = _InputDebounceColumnValues_DC_Only;
			DigitalInputs[1].ValueRange = _InputDebounceColumnValues_DC_Only;

			// The catalog ID picks the list for groups 2 to 5. "AWB" gets the AC-only list, and
			// "QBB" or "QWB" gets the combined list. "AWB" is tested first, and any other catalog
			// leaves these groups unset.
			if (DeviceInfoInstance.Controller.CatalogID.Contains("AWB"))
			{
				DigitalInputs[2].ValueRange = _InputDebounceColumnValues_AC_Only;
				DigitalInputs[3].ValueRange = _InputDebounceColumnValues_AC_Only;
				DigitalInputs[4].ValueRange = _InputDebounceColumnValues_AC_Only;
				DigitalInputs[5].ValueRange = _InputDebounceColumnValues_AC_Only;
			}
			else if (DeviceInfoInstance.Controller.CatalogID.Contains("QBB") || DeviceInfoInstance.Controller.CatalogID.Contains("QWB"))
			{
				DigitalInputs[2].ValueRange = _InputDebounceColumnValues_AC_DC;
				DigitalInputs[3].ValueRange = _InputDebounceColumnValues_AC_DC;
				DigitalInputs[4].ValueRange = _InputDebounceColumnValues_AC_DC;
				DigitalInputs[5].ValueRange = _InputDebounceColumnValues_AC_DC;
			}

			return true;
		}
		 #endregion

		 #region Static variables
		/// <summary>
		/// Each choice pairs a localized label with the stored filter value. This list holds values
		/// 0 to 7, which is the union of the two lists below, and it uses the AC label for value 0.
		/// </summary>
		static InputDebounceColumnValue[] _InputDebounceColumnValues_AC_DC = new InputDebounceColumnValue[]  
		  {new InputDebounceColumnValue(SELDALOR.Micro800.Globalization.PresentationAndUIRes.MICRO820_InputDebounceFilter__default_AC, 0),
		   new InputDebounceColumnValue(SELDALOR.Micro800.Globalization.PresentationAndUIRes.MICRO820_InputDebounceFilter__0ms,       1)
		  ,new InputDebounceColumnValue(SELDALOR.Micro800.Globalization.PresentationAndUIRes.MICRO820_InputDebounceFilter__8ms,       2)
		  ,new InputDebounceColumnValue(SELDALOR.Micro800.Globalization.PresentationAndUIRes.MICRO820_InputDebounceFilter__16ms,      3)
		  ,new InputDebounceColumnValue(SELDALOR.Micro800.Globalization.PresentationAndUIRes.MICRO820_InputDebounceFilter__32ms,      4) 
		  ,new InputDebounceColumnValue(SELDALOR.Micro800.Globalization.PresentationAndUIRes.MICRO820_InputDebounceFilter_AC_8ms,   5)
		  ,new InputDebounceColumnValue(SELDALOR.Micro800.Globalization.PresentationAndUIRes.MICRO820_InputDebounceFilter_AC_16ms,   6)
		  ,new InputDebounceColumnValue(SELDALOR.Micro800.Globalization.PresentationAndUIRes.MICRO820_InputDebounceFilter_AC_28ms,   7)
		  };
		/// <summary>
		/// Values 0 to 4, using the DC label for value 0.
		/// </summary>
		static InputDebounceColumnValue[] _InputDebounceColumnValues_DC_Only = new InputDebounceColumnValue[]  
		  {new InputDebounceColumnValue(SELDALOR.Micro800.Globalization.PresentationAndUIRes.MICRO820_InputDebounceFilter__default_DC, 0),
		   new InputDebounceColumnValue(SELDALOR.Micro800.Globalization.PresentationAndUIRes.MICRO820_InputDebounceFilter__0ms,       1)
		  ,new InputDebounceColumnValue(SELDALOR.Micro800.Globalization.PresentationAndUIRes.MICRO820_InputDebounceFilter__8ms,       2)
		  ,new InputDebounceColumnValue(SELDALOR.Micro800.Globalization.PresentationAndUIRes.MICRO820_InputDebounceFilter__16ms,      3)
		  ,new InputDebounceColumnValue(SELDALOR.Micro800.Globalization.PresentationAndUIRes.MICRO820_InputDebounceFilter__32ms,      4) 
		  };
		/// <summary>
		/// Values 0 and 5 to 7; values 1 to 4 are not offered to these groups.
		/// </summary>
		static InputDebounceColumnValue[] _InputDebounceColumnValues_AC_Only = new InputDebounceColumnValue[]
		  {new InputDebounceColumnValue(SELDALOR.Micro800.Globalization.PresentationAndUIRes.MICRO820_InputDebounceFilter__default_AC, 0),
		   new InputDebounceColumnValue(SELDALOR.Micro800.Globalization.PresentationAndUIRes.MICRO820_InputDebounceFilter_AC_8ms,       5)
		  ,new InputDebounceColumnValue(SELDALOR.Micro800.Globalization.PresentationAndUIRes.MICRO820_InputDebounceFilter_AC_16ms,      6)
		  ,new InputDebounceColumnValue(SELDALOR.Micro800.Globalization.PresentationAndUIRes.MICRO820_InputDebounceFilter_AC_28ms,      7)
		  };
		#endregion


	}
}
