/*
 * Builds the embedded I/O view for controllers whose data element holds input filter and input
 * latch settings. UpdateDataObjects finds the IOConfig object and keeps its config element and
 * 830-style data element. Initialize clears and refills the filter and latch collections, then
 * PostInitialization gives each filter row its list of choices based on the controller's input
 * type. Filter rows take their labels from a fixed table of input ranges, and each latch row owns
 * one bit position in masks shared by all latches. Analog input and output rows edit calibration
 * elements and expose stored bytes as signed offsets.
 */
using TorvaZa.ConnectedComponentsWorkbench.CCWUtilities;
using static TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.ConfigPresenter;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
using TorvaZa.ConnectedComponentsWorkbench.Utilities;
using System.Collections.Generic;
using System.Linq;
using System;
using System.Collections.ObjectModel;
using System.Collections;
using SELDALOR.Micro800Controller;
using SELDALOR.Micro800.Globalization;
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
using System.Globalization;

namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.EmbeddedIO
{
    public class EmbeddedIOViewModel830 : EmbeddedIOViewModel
    {
        public EmbeddedIOViewModel830(IDeviceInfo deviceInfo, ConnectedController connectedController)
            : base(deviceInfo, connectedController)
        {
            // Created once and afterwards only cleared and refilled, so bindings keep the same
            // collection instances.
            _inputFilters = new ObservableCollection<InputFilter>();
            _latches = new ObservableCollection<InputLatch>();
        }

        /// <summary>
        /// Input ranges covered by each filter group, in data order: eight pairs from 0-1 to 14-15,
        /// then 16-23 and 24-27. FetchFilters labels the nth filter element with the nth span.
        /// </summary>
        private static readonly List<ValueSpan<int>> FilterGroups = new List<ValueSpan<int>>
        {
            new ValueSpan<int>(0, 1),
            new ValueSpan<int>(2, 3),
            new ValueSpan<int>(4, 5),
            new ValueSpan<int>(6, 7),
            new ValueSpan<int>(8, 9),
            new ValueSpan<int>(10, 11),
            new ValueSpan<int>(12, 13),
            new ValueSpan<int>(14, 15),
            new ValueSpan<int>(16, 23),
            new ValueSpan<int>(24, 27)
        };

        protected EmbeddedIODataElement830 m_embeddedIODataElement;
        protected List<InputDebounceConfigurationElement> m_inputDebounces;
        private ObservableCollection<InputFilter> _inputFilters;
        private ObservableCollection<InputLatch> _latches;

        public ObservableCollection<InputFilter> InputFilters
        {
            get { return _inputFilters; }
        }

        public ObservableCollection<InputLatch> InputLatches
        {
            get { return _latches; }
        }

        public override void UpdateDataObjects()
        {
            GetConfigObjects();
            // If nothing is found, the element fields keep the values from an earlier call, and
            // Initialize rebuilds from them.
            IOConfig modelEmbeddedIOCfg = DeviceInfoInstance.FindObject(SuperTDBConstants.GUID_IOConfig, 0xffff) as IOConfig;
            if (modelEmbeddedIOCfg != null)
            {
                m_embeddedIOObj = modelEmbeddedIOCfg.EmbeddedIO;
                m_embeddedIOConfigElement = m_embeddedIOObj.ConfigElement;
                // The as-cast gives null when the data element is of another kind, and both fetch
                // methods then add nothing.
                m_embeddedIODataElement = m_embeddedIOObj.DataElement as EmbeddedIODataElement830;
            }
            Initialize();
        }

        /// <summary>
        /// Builds the choice list for every filter row. Returns false without touching the rows
        /// when no device or controller is known, leaving each ValueRange as it was before.
        /// </summary>
        private bool PostInitialization()
        {
            if (DeviceInfoInstance == null || DeviceInfoInstance.Controller == null)
            {
                return false;
            }

            foreach (InputFilter item in InputFilters)
            {
                if (DeviceInfoInstance != null && DeviceInfoInstance.Controller != null)
                {
                    // A fresh culture built from the current culture's name formats the times, so
                    // 12.5 shows with that culture's decimal separator, such as 12,5 where a comma
                    // is used.
                    CultureInfo culture = new CultureInfo(CultureInfo.CurrentCulture.Name);

                    // Dictionary for AC filter items.
                    Dictionary<float, InputFilterConfigurationElement.eInputFilter> dicAcItems = InitializeAcItems();

                    // AC-input controllers get the default plus three AC times. Every other type
                    // gets the default, thirteen DC times, then the same three AC times: seventeen
                    // entries in all.
                    if (DeviceInfoInstance.Controller.InputType == ControllerInputType.AC_INPUTS || DeviceInfoInstance.Controller.InputType == ControllerInputType.AC_INPUTS)
                    {
                        // Each row gets its own new list, so rows never share choice lists.
                        item.ValueRange = new List<InputDebounceColumnValue>();
                        item.ValueRange.Add(new InputDebounceColumnValue(PresentationAndUIRes.InputDebounceFilter__default, 0));
                        FormatAcItems(culture, item.ValueRange, dicAcItems);
                    }
                    else
                    {
                        // Dictionary for DC filter items.
                        Dictionary<float, InputFilterConfigurationElement.eInputFilter> dicDcItems = InitializeDcItems();
                        item.ValueRange = new List<InputDebounceColumnValue>();

                        // Format and add item entries. Default value is always first in the list.
                        item.ValueRange.Add(new InputDebounceColumnValue(PresentationAndUIRes.InputDebounceFilter__default, 0));

                        // Add items to UI collection.
                        FormatDcItems(culture, item.ValueRange, dicDcItems);
                        FormatAcItems(culture, item.ValueRange, dicAcItems);
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Format DC Items
        /// </summary>
        private void FormatDcItems(CultureInfo culture, IList<InputDebounceColumnValue> valueRange, Dictionary<float, InputFilterConfigurationElement.eInputFilter> dicDc)
        {
            // Entries are appended in the dictionary's enumeration order, each carrying its enum
            // value as the byte code that Filter is compared with.
            foreach (KeyValuePair<float, InputFilterConfigurationElement.eInputFilter> kvp in dicDc)
            {
                string displayStr = string.Empty;
                // The DC choices from 1 ms up are the millisecond ones. Their names have aliases, so
                // the enum text does not tell the unit.
                if (kvp.Value >= InputFilterConfigurationElement.eInputFilter.e1ms_DC)
                {
                    // Example: key 2 maps to e2ms_DC, at or above e1ms_DC, so it gets the
                    // millisecond text; key 12.5 maps to e12p5us_DC and gets the microsecond text.
                    // The split holds only while every millisecond member sorts at or above
                    // e1ms_DC and every microsecond member below it.
                    displayStr = string.Format(PresentationAndUIRes.InputDebounceFilter_DC_ms, string.Format(culture, "{0}", kvp.Key));
                }
                else
                {
                    displayStr = string.Format(PresentationAndUIRes.InputDebounceFilter_DC_us, string.Format(culture, "{0}", kvp.Key));
                }
                valueRange.Add(new InputDebounceColumnValue(displayStr, (byte)kvp.Value));
            }
        }

        /// <summary>
        /// Format AC Items
        /// </summary>
        private void FormatAcItems(CultureInfo culture, IList<InputDebounceColumnValue> valueRange, Dictionary<float, InputFilterConfigurationElement.eInputFilter> dicAc)
        {
            foreach (KeyValuePair<float, InputFilterConfigurationElement.eInputFilter> kvp in dicAc)
            {
                // Every AC choice uses the millisecond AC text.
                string displayStr = string.Format(PresentationAndUIRes.InputDebounceFilter_AC_ms, string.Format(culture, "{0}", kvp.Key));
                valueRange.Add(new InputDebounceColumnValue(displayStr, (byte)kvp.Value));
            }
        }

        /// <summary>
        /// Initialize AC Items
        /// </summary>
        private Dictionary<float, InputFilterConfigurationElement.eInputFilter> InitializeAcItems()
        {
            // Keys are the times shown to the user; values are the codes stored in the filter
            // element.
            return new Dictionary<float, InputFilterConfigurationElement.eInputFilter>
            {
                { 8, InputFilterConfigurationElement.eInputFilter.e8ms_AC },
                { 16, InputFilterConfigurationElement.eInputFilter.e16ms_AC },
                { 28, InputFilterConfigurationElement.eInputFilter.e28ms_AC }
            };
        }

        /// <summary>
        /// Initialize DC Items
        /// </summary>
        private Dictionary<float, InputFilterConfigurationElement.eInputFilter> InitializeDcItems()
        {
            // Keys mix units: 5 to 500 are microseconds and 1 to 32 are milliseconds.
            // FormatDcItems tells them apart by the enum value, not the key.
            return new Dictionary<float, InputFilterConfigurationElement.eInputFilter>
            {
                { 5,InputFilterConfigurationElement.eInputFilter.e5us_DC},
                { 12.5f, InputFilterConfigurationElement.eInputFilter.e12p5us_DC },
                { 25,InputFilterConfigurationElement.eInputFilter.e25us_DC},
                { 75,InputFilterConfigurationElement.eInputFilter.e75us_DC},
                { 100,InputFilterConfigurationElement.eInputFilter.e100us_DC},
                { 250,InputFilterConfigurationElement.eInputFilter.e250us_DC},
                { 500,InputFilterConfigurationElement.eInputFilter.e500us_DC},
                { 1,InputFilterConfigurationElement.eInputFilter.e1ms_DC},
                { 2,InputFilterConfigurationElement.eInputFilter.e2ms_DC},
                { 4,InputFilterConfigurationElement.eInputFilter.e4ms_DC},
                { 8,InputFilterConfigurationElement.eInputFilter.e8ms_DC},
                { 16,InputFilterConfigurationElement.eInputFilter.e16ms_DC},
                { 32,InputFilterConfigurationElement.eInputFilter.e32ms_DC}
            };
        }

        private bool Initialize()
        {
            // Order matters: rows must exist before PostInitialization assigns their choice lists,
            // and the whole rebuild runs between the two SetEnableDirtyMonitor calls.
            SetEnableDirtyMonitor(false);

            _inputFilters.Clear();
            _latches.Clear();
            FetchFilters();
            FetchLatches();
            PostInitialization();

            SetEnableDirtyMonitor(true);
            return true;
        }

        private bool FetchFilters()
        {
            int group = 0;
            // Returns false and adds nothing when there is no 830-style data element.
            if (m_embeddedIODataElement != null)
            {
                foreach (InputFilterConfigurationElement inputFilterConfiguration in m_embeddedIODataElement.InputFilters)
                {
                    EnsureFilterGroupExists(group);

                    var input = new InputFilter(this, inputFilterConfiguration);
                    // Example: the ninth element, group index 8, is labelled 16-23, and the tenth
                    // 24-27.
                    input.Group = string.Format("{0}-{1}", FilterGroups[group].Min, FilterGroups[group].Max);

                    _inputFilters.Add(input);
                    group++;
                }
                return true;
            }
            return false;
        }

        private bool FetchLatches()
        {
            if (m_embeddedIODataElement != null)
            {
                // At most sixteen latches: a controller with 24 embedded inputs gets 16, one with
                // 10 gets 10, and no controller gives none.
                int numberOfLatches = DeviceInfoInstance.Controller != null ? Math.Min(DeviceInfoInstance.Controller.NumberOfEmbeddedInputs, 16) : 0;

                for (int index = 0; index < numberOfLatches; index++)
                {
                    // Every latch shares the same config and data elements and differs only in
                    // Index, the bit it reads and writes.
                    var latch = new InputLatch(this, m_embeddedIOConfigElement, m_embeddedIODataElement);
                    latch.Index = index;
                    latch.Group = string.Format("{0}", index);
                    // These assignments go through the property setters, so the first Mask
                    // assignment runs EnsureLatchGroupExists even when the data had no latch
                    // element. A missing element reads as false here.
                    latch.Mask = m_embeddedIODataElement.InputLatch != null ? BitMath.BitIsSet(m_embeddedIODataElement.InputLatch.Mask, index) : false;
                    latch.State = m_embeddedIODataElement.InputLatch != null ? BitMath.BitIsSet(m_embeddedIODataElement.InputLatch.State, index) : false;
                    latch.EIIEdgeConfigure = BitMath.BitIsSet(m_embeddedIOConfigElement.EIIEdgeConfigure, index) ? true : false;
                    _latches.Add(latch);
                }
                return true;
            }
            return false;
        }

        private void EnsureFilterGroupExists(int indexNeeded)
        {
            // Example: index 3 with three filter elements raises the group count to 4.
            if (indexNeeded >= m_embeddedIODataElement.InputFilters.Count)
            {
                m_embeddedIODataElement.NumberOfInputFilterConfigurationGroups = ((byte)(indexNeeded + 1));
            }
        }
    }

    /// <summary>
    /// One editable filter group row. Filter holds the code of the chosen filter time, and
    /// ValueIndex maps that code to a row of ValueRange.
    /// </summary>
    public class InputFilter : IOInputBase
    {
        private InputFilterConfigurationElement Model;

        public InputFilter(EmbeddedIOViewModel parent, InputFilterConfigurationElement model)
            : base(parent)
        {
            Model = model;
        }

        public string Group { get; set; }

        public byte Filter
        {
            get
            {
                return Convert.ToByte(Model.InputFilter);
            }

            set
            {
                if (value != Model.InputFilter)
                {
                    Model.InputFilter = value;
                    NotifyPropertyChanged("Filter");
                }
            }
        }

        /// <summary>
        /// Filled by PostInitialization with the default entry first; ValueIndex expects it to be
        /// set before it is read.
        /// </summary>
        public IList<InputDebounceColumnValue> ValueRange { get; set; }

        public int ValueIndex
        {
            get
            {
                // Linear scan for the first choice whose code equals Filter; no match gives 0, the
                // default entry. With an AC controller the list holds the default and three AC
                // times, so the 28 ms code gives 3.
                var index = 0; ;
                foreach (InputDebounceColumnValue ItemElement in this.ValueRange)
                {
                    if (ItemElement.Value == Filter)
                    {
                        return index;
                    }
                    index++;
                }
                return 0;
            }
        }
    }

    /// <summary>
    /// One latch row per embedded input bit, up to sixteen. Mask and State live in the data
    /// element's shared latch object, and EIIEdgeConfigure lives in the config element.
    /// </summary>
    public class InputLatch : IOInputBase
    {
        private EmbeddedIODataElement830 EmbeddedIODataElement;
        private EmbeddedIOConfigElement ConfigElement;

        public InputLatch(EmbeddedIOViewModel parent, EmbeddedIOConfigElement configElement, EmbeddedIODataElement830 m_embeddedIODataElement)
            : base(parent)
        {
            EmbeddedIODataElement = m_embeddedIODataElement;
            ConfigElement = configElement;
        }

        public string Group { get; set; }

        public int Index { get; set; }

        public bool Mask
        {
            get
            {
                // Throws NullReferenceException if the latch element does not exist; only the
                // Mask and State setters create it.
                return BitMath.BitIsSet(EmbeddedIODataElement.InputLatch.Mask, Index);
            }

            // Unlike the analog rows, these setters write and notify even when the bit already has
            // the given value.
            set
            {
                EnsureLatchGroupExists();
                EmbeddedIODataElement.InputLatch.Mask = BitMath.SetBit(EmbeddedIODataElement.InputLatch.Mask, Index, value);
                NotifyPropertyChanged("Mask");
            }
        }

        public bool State
        {
            get
            {
                return BitMath.BitIsSet(EmbeddedIODataElement.InputLatch.State, Index);
            }

            set
            {
                EnsureLatchGroupExists();
                EmbeddedIODataElement.InputLatch.State = BitMath.SetBit(EmbeddedIODataElement.InputLatch.State, Index, value);
                NotifyPropertyChanged("State");
            }
        }

        public bool EIIEdgeConfigure
        {
            get
            {
                return BitMath.BitIsSet(ConfigElement.EIIEdgeConfigure, Index);
            }

            set
            {
                // This bit lives in the config element, so no latch element is needed before
                // writing it.
                ConfigElement.EIIEdgeConfigure = BitMath.SetBit(ConfigElement.EIIEdgeConfigure, Index, value);
                NotifyPropertyChanged("EIIEdgeConfigure");
            }
        }

        private void EnsureLatchGroupExists()
        {
            if (EmbeddedIODataElement.InputLatch == null)
            {
                // The Mask and State setters use InputLatch right after this call, so they rely on
                // a group count of 1 providing it.
                EmbeddedIODataElement.NumberOfInputLatchConfigurationGroups = 1;
            }
        }
    }

    /// <summary>
    /// Calibration row for one analog input; Multiplier and Offset read and write the wrapped
    /// element directly.
    /// </summary>
    public class AnalogIOInput : IOInputBase
    {
        private InputCalibrationConfigurationElement Model;

        public AnalogIOInput(EmbeddedIOViewModel parent, InputCalibrationConfigurationElement model)
            : base(parent)
        {
            this.Model = model;
        }

        public string Group { get; set; }

        public byte Multiplier
        {
            get
            {
                return Model.Multiplier;
            }

            set
            {
                if (Model.Multiplier != value)
                {
                    Model.Multiplier = value;
                    NotifyPropertyChanged("Multiplier");
                }
            }
        }

        /// <summary>
        /// The element stores the offset as a byte and this property reinterprets it as signed: a
        /// stored 250 reads as -6, and setting -6 stores 250.
        /// </summary>
        public sbyte Offset
        {
            get
            {
                return (sbyte)(Model.OffsetValue);
            }

            set
            {
                if (Model.OffsetValue != value)
                {
                    Model.OffsetValue = (byte)value;
                    NotifyPropertyChanged("Offset");
                }
            }
        }
    }

    /// <summary>
    /// Same shape as AnalogIOInput, but for an output calibration element;
    /// AnalogInputMultiplierValidateRule also checks its Multiplier.
    /// </summary>
    public class AnalogOutput : IOInputBase
    {
        private OutputCalibrationconfigurationElement Model;

        public AnalogOutput(EmbeddedIOViewModel parent, OutputCalibrationconfigurationElement model)
            : base(parent)
        {
            Model = model;
        }

        public string Group { get; set; }

        public byte Multiplier
        {
            get
            {
                return Model.Multiplier;
            }

            set
            {
                if (Model.Multiplier != value)
                {
                    Model.Multiplier = value;
                    NotifyPropertyChanged("Multiplier");
                }
            }
        }

        /// <summary>
        /// Same signed reinterpretation of the stored byte as AnalogIOInput.Offset.
        /// </summary>
        public sbyte Offset
        {
            get
            {
                return (sbyte)Model.OffsetValue;
            }

            set
            {
                if (Model.OffsetValue != value)
                {
                    Model.OffsetValue = (byte)value;
                    NotifyPropertyChanged("Offset");
                }
            }
        }
    }
}
