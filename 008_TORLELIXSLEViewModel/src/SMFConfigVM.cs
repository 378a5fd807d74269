using System;
using System.Collections.Generic;
using System.Linq;
using TORLELIX.SLE.Interfaces;
using TORLELIX.SLE.Globalization;

namespace TORLELIX.SLE.ViewModel
{
    /// <summary>
    /// View Model for Input type function.
    /// </summary>
    public class SMFParamsConfigVM : FBParamsConfigVMBase
    {
        #region Constructors

        /// <summary>
        /// PulseTesting defaults to 8; InputFilter starts at 0 until AssignParameters reads it from
        /// the IO config.
        /// </summary>
        public SMFParamsConfigVM(FunctionBlockVM parent)
            : base(parent)
        {
            SmfParams = new SMFParams();
            PulseTesting = 8;
        }
        #endregion Constructors

        #region Public Properties

        public IOListVM IOVM
        {
            get { return EditorVM.IOVm; }
        }

        /// <summary>
        /// Gets the DiscripencyTime.
        /// </summary>
        public byte DiscrepencyTimeMin
        {
            // The discrepancy time range is 0 to 60, and the input filter range is 0 to 40, which
            // subclasses may override.
            get { return 0; }
        }

        /// <summary>
        /// Gets the Max Discripency Time.
        /// </summary>
        public byte DiscrepencyTimeMax
        {
            get { return 60; }
        }

        /// <summary>
        /// Gets the Min InputFilter.
        /// </summary>
        public byte InputFilterMin
        {
            get { return 0; }
        }

        /// <summary>
        /// Gets the Max InputFilter.
        /// </summary>
        public virtual byte InputFilterMax
        {
            get { return 40; }
        }

        #endregion Public Properties

        #region Private Members
        // Used by InputFilter property
        private byte inputFilter_;
        #endregion Private Members

        #region Protected Properties

        /// <summary>
        /// Gets or sets SmfParams.
        /// </summary>
        protected SMFParams SmfParams { get; set; }

        #endregion Private Properties

        #region Methods

        /// <summary>
        /// Collect the parameters from the respective properites for the specific 
        /// SMF Configuration parameters.
        /// </summary>
        protected virtual void CollectParameters()
        {
            // Terminals are written into the shared SmfParams and cleared again after
            // GetConfigData clones them.
            SmfParams.SetInputTerminals(FunctionBlockVm.InputsConfigs);
        }

        /// <summary>
        /// Gets the configuration data as SMFParams object.
        /// </summary>
        /// <returns>the gotten data.</returns>
        public override SafetyParams GetConfigData()
        {
            CollectParameters();
            SmfParams.Type = FunctionBlockVm.Type;
            // The clone is returned because the terminals are cleared straight after, so the
            // returned object must not share them.
            var clonedParams = SmfParams.Clone();
            SmfParams.ClearInputTerminals(FunctionBlockVm.InputsConfigs.Count());

            return clonedParams;
        }

        /// <summary>
        /// Assigns the input safetyParams to this configuration view model.
        /// </summary>
        /// <param name="safetyParams">the input SafetyParams object.</param>
        public override void SetConfigData(SafetyParams safetyParams)
        {
            SMFParams smfParams = safetyParams as SMFParams;
            if (smfParams != null)
            {
                // Terminal ids sit in Param4 downward. Pin 1 is Param4, pin 2 is Param3, and so
                // on, as AssignParameters reads them.
                Param4 = smfParams.Param4;
                Param3 = smfParams.Param3;
                Param2 = smfParams.Param2;
                Param1 = smfParams.Param1;
                Param0 = smfParams.Param0;

                AssignParameters();

                // Clear the Input Terminals.
                SmfParams.ClearInputTerminals(FunctionBlockVm.InputsConfigs.Count());
            }
        }

        /// <summary>
        /// Assigns the configurable parameters.
        /// </summary>
        protected virtual void AssignParameters()
        {
            List<byte?> inputsConfigList = new List<byte?>();
            // Pin counts outside 1 to 4 give an empty InputsConfigs array.
            switch (FunctionBlockVm.InputPinCount)
            {
                case 1:
                    inputsConfigList.Add(Param4);
                    break;
                case 2:
                    inputsConfigList.Add(Param4);
                    inputsConfigList.Add(Param3);
                    break;
                case 3:
                    inputsConfigList.Add(Param4);
                    inputsConfigList.Add(Param3);
                    inputsConfigList.Add(Param2);
                    break;
                case 4:
                    inputsConfigList.Add(Param4);
                    inputsConfigList.Add(Param3);
                    inputsConfigList.Add(Param2);
                    inputsConfigList.Add(Param1);
                    break;
            }

            FunctionBlockVm.InputsConfigs = inputsConfigList.ToArray();
            SetInputFilterParameter(FunctionBlockVm.InputsConfigs);
        }

        /// <summary>
        /// Assign the input filter parameter.
        /// </summary>
        /// <param name="InputsConfigs">the inputs configuration.</param>
        protected void SetInputFilterParameter(byte?[] InputsConfigs)
        {
            // Only the first input whose terminal attributes resolve sets InputFilter. An onboard
            // terminal takes its param, and extension modules 1 and 2 take their debounce value.
            // Other sources stop the search without a change.
            IIOConfiguration ioConfig = EditorVM.SafetyConfigDataModel.IOConfig;
            if (InputsConfigs != null)
            {
                // When no entry resolves, or the array is null or empty, InputFilter keeps its
                // previous value.
                foreach (var instanceId in InputsConfigs)
                {
                    IOSource source;
                    IOPinType pinType;
                    byte? index;
                    if (InputTerminalVM.GetTerminalItemAttributes(instanceId, out source, out pinType, out index))
                    {
                        switch (source)
                        {
                            case IOSource.OnboardIO:
                                // index is assumed non-null whenever GetTerminalItemAttributes
                                // returns true.
                                InputFilter = ioConfig.GetTerminalParam(index.Value).Parameter;
                                return;
                            case IOSource.ExtensionIO1:
                                InputFilter = (byte)VMBase.BELMEMEXActivePluginConfig.GetDebounceValue(0, index.Value);
                                return;
                            case IOSource.ExtensionIO2:
                                InputFilter = (byte)VMBase.BELMEMEXActivePluginConfig.GetDebounceValue(1, index.Value);
                                return;
                            default:
                                return;
                        }
                    }
                }
            }
            return;
        }

        #endregion Methods

        #region Configuration Parameters

        /// <summary>
        /// Gets or sets the 5th parameter of the configuration parameters.
        /// </summary>
        public virtual byte Param4
        {
            get { return SmfParams.Param4; }
            set
            {
                if (SmfParams.Param4 != value)
                {
                    SmfParams.Param4 = value;
                    OnPropertyChanged("Param4");
                }
            }
        }

        /// <summary>
        /// Gets or sets the 4th parameter of the configuration parameters.
        /// </summary>
        public virtual byte Param3
        {
            get { return SmfParams.Param3; }
            set
            {
                if (SmfParams.Param3 != value)
                {
                    SmfParams.Param3 = value;
                    OnPropertyChanged("Param3");
                }
            }
        }

        /// <summary>
        /// Gets or sets the 3rd parameter of the configuration parameters.
        /// </summary>
        public virtual byte Param2
        {
            get { return SmfParams.Param2; }
            set
            {
                if (SmfParams.Param2 != value)
                {
                    SmfParams.Param2 = value;
                    OnPropertyChanged("Param2");
                }
            }
        }

        /// <summary>
        /// Gets or sets the 2nd parameter of the configuration parameters.
        /// </summary>
        public virtual byte Param1
        {
            get { return SmfParams.Param1; }
            set
            {
                if (SmfParams.Param1 != value)
                {
                    SmfParams.Param1 = value;
                    // Of the five params, only Param1 marks the model dirty.
                    OnPropertyChangedAndTriggerDirty("Param1");
                }
            }
        }

        /// <summary>
        /// Gets or sets the 1st parameter of the configuration parameters.
        /// </summary>
        public virtual byte Param0
        {
            get { return SmfParams.Param0; }
            set
            {
                if (SmfParams.Param0 != value)
                {
                    SmfParams.Param0 = value;
                    OnPropertyChanged("Param0");
                }
            }
        }

        /// <summary>
        /// Gets or sets the Input Filter parameter.
        /// </summary>
        public byte InputFilter
        {
            get
            {
                return this.inputFilter_;
            }
            set
            {
                if (this.inputFilter_ != value)
                {
                    this.inputFilter_ = value;
                    OnPropertyChangedAndTriggerDirty("InputFilter");
                }
            }
        }

        /// <summary>
        /// Gets or sets the PulseTesting parameter.
        /// </summary>
        public virtual byte PulseTesting { get; set; }

        #endregion Properties
    }

    /// <summary>
    /// Feedback input function with 1 to 4 inputs. The chosen count drives the block's pin count,
    /// and only the input filter is shown.
    /// </summary>
    public class FeedbackConfigVM : SMFParamsConfigVM
    {
        #region Constructors

        public FeedbackConfigVM(FunctionBlockVM parent)
            : base(parent)
        {
            // The input numbers run from 1 to 4 inclusive. This uses instance fields, which are
            // set before the constructor body runs.
            for (int i = this.FeedbackMinInputNumber; i <= this.FeedbackMaxInputNumber; i++)
            {
                this.inputsNumbers_.Add(i);
            }

            // Setting this to 1 also sets the block's InputPinCount to 1.
            this.SelectedInputNumber = this.FeedbackMinInputNumber;
            // Written directly to avoid change notification during construction.
            this.SmfParams.Param0 = 255;
        }
        #endregion Constructors

        #region Private Constants

        private readonly int FeedbackMinInputNumber = 1;

        private readonly int FeedbackMaxInputNumber = 4;

        #endregion Private Constants

        #region Private Members

        /// <summary>
        /// List of selectable input numbers.
        /// </summary>
        private List<int> inputsNumbers_ = new List<int>();

        /// <summary>
        /// Selected input number.
        /// </summary>
        private int selectedInputNumber_ = 0;
        #endregion Private Members

        #region Methods

        /// <summary>
        /// Collect the parameters from the respective properites for the specific 
        /// SMF Configuration parameters.
        /// </summary>
        protected override void CollectParameters()
        {
            // Connected inputs are packed first and then padded with nulls up to 4, so exactly
            // four terminal slots are always written. Gaps between connected pins are closed up.
            var inputConfigs = FunctionBlockVm.InputsConfigs.Where(e => e.HasValue).ToList();

            for (int i = inputConfigs.Count; i < FeedbackMaxInputNumber; i++)
            {
                inputConfigs.Add(null);
            }

            SmfParams.SetInputTerminals(inputConfigs.ToArray());
        }

        /// <summary>
        /// Assigns the configurable parameters.
        /// </summary>
        protected override void AssignParameters()
        {
            // Param4 is always counted as an input. Param3 to Param1 count only when non-zero, so
            // 0 means unused. A zero in a middle slot drops it and shifts the later ones up.
            List<byte?> inputsConfigList = new List<byte?>();
            inputsConfigList.Add(Param4);
            if (Param3 > 0)
            {
                inputsConfigList.Add(Param3);
            }
            if (Param2 > 0)
            {
                inputsConfigList.Add(Param2);
            }
            if (Param1 > 0)
            {
                inputsConfigList.Add(Param1);
            }

            // The input count is derived from how many params are used. For example, Param4,
            // Param3 and Param2 set with Param1 at 0 gives 3.
            var selectedInputNumber = inputsConfigList.Count;
            // Set before InputsConfigs, because changing the count updates InputPinCount on the
            // block.
            SelectedInputNumber = selectedInputNumber;
            FunctionBlockVm.InputsConfigs = inputsConfigList.ToArray();
            SetInputFilterParameter(FunctionBlockVm.InputsConfigs);
        }
        #endregion Methods

        #region Public Properties

        /// <summary>
        /// Gets the input number options.
        /// </summary>
        public List<int> InputsNumbers
        {
            get
            {
                return this.inputsNumbers_;
            }
        }

        /// <summary>
        /// Gets or sets the number of the input.
        /// </summary>
        public int SelectedInputNumber
        {
            get
            {
                return this.selectedInputNumber_;
            }
            set
            {
                if (this.selectedInputNumber_ != value)
                {
                    this.selectedInputNumber_ = value;
                    // Setting this also resizes the block's input pins.
                    FunctionBlockVm.InputPinCount = value;
                    OnPropertyChangedAndTriggerDirty("SelectedInputNumber");
                }
            }
        }

        /// <summary>
        /// Inputs visible is false.
        /// </summary>
        public bool InputsVisible
        {
            get { return false; }
        }

        /// <summary>
        /// PulseTesting visible is false.
        /// </summary>
        public bool PulseTestingVisible
        {
            get { return false; }
        }

        /// <summary>
        /// DiscepencyTime visible is false.
        /// </summary>
        public bool DiscepencyTimeVisible
        {
            get { return false; }
        }

        /// <summary>
        /// InputFilter visible is true.
        /// </summary>
        public bool InputFilterVisible
        {
            get { return true; }
        }

        #endregion Properties
    }
}
