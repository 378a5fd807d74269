using System.Collections.Generic;
using System.Linq;
using TORLELIX.SLE.Interfaces;

namespace TORLELIX.SLE.ViewModel
{
    /// <summary>
    /// Parameters of a muting block. The block takes three consecutive SMF instances: the muting
    /// sensors, the light curtain and the override. Its input pins are the sensors (2 or 4), then
    /// the light curtain (2), then the override inputs.
    /// </summary>
    public class MutingConfigVM : FBParamsConfigVMBase
    {
        private const int LightCurtainPinCount = 2;

        private MuteType? selectedMuteType_;
        private OverrideOptions? selectedOverrideOption_;
        private byte inputFilter_;

        /// <summary>
        /// Created by reflection from the definition's view model name; it hands itself to its
        /// muting block.
        /// </summary>
        public MutingConfigVM(FunctionBlockVM parent)
            : base(parent)
        {
            MuteFbVm = parent as MuteFunctionBlockVM;
            if (MuteFbVm != null)
            {
                MuteFbVm.MutingConfigVm = this;
            }
            TwoSensorVm = new TwoSensorTTypeMutingVM(this);
            FourSensorVm = new FourSensorMutingVM(this);
            LTypeVm = new MutingLTypeConfigVM(this);
            if (parent != null && parent.ToolboxItem != null && parent.ToolboxItem.Definition != null)
            {
                selectedMuteType_ = parent.ToolboxItem.Definition.MutingType;
            }
        }

        public MuteFunctionBlockVM MuteFbVm { get; private set; }

        public TwoSensorTTypeMutingVM TwoSensorVm { get; private set; }

        public FourSensorMutingVM FourSensorVm { get; private set; }

        public MutingLTypeConfigVM LTypeVm { get; private set; }

        /// <summary>
        /// The override settings; null while the override is disabled.
        /// </summary>
        public MuteOverrideVM OverrideVm { get; set; }

        /// <summary>
        /// Changing the type moves the block to the muting definition of the new type.
        /// </summary>
        public MuteType? SelectedMuteType
        {
            get { return selectedMuteType_; }
            set
            {
                if (selectedMuteType_ == value)
                {
                    return;
                }
                MuteType? oldType = selectedMuteType_;
                selectedMuteType_ = value;
                UpdateMutingDefinition(oldType);
                OnPropertyChangedAndTriggerDirty("SelectedMuteType");
            }
        }

        public OverrideOptions SelectedOverrideOption
        {
            get { return selectedOverrideOption_ ?? OverrideOptions.Disabled; }
            set
            {
                if (selectedOverrideOption_ == value)
                {
                    return;
                }
                bool isFirstSetting = selectedOverrideOption_ == null;
                selectedOverrideOption_ = value;
                if (value == OverrideOptions.Disabled)
                {
                    OverrideVm = null;
                }
                else if (OverrideVm == null && MuteFbVm != null)
                {
                    OverrideVm = new MuteOverrideVM(MuteFbVm, this);
                }
                if (!isFirstSetting)
                {
                    UpdateMutingDefinition(selectedMuteType_);
                }
                OnPropertyChangedAndTriggerDirty("SelectedOverrideOption");
                OnPropertyChanged("IsOverrideEnabled");
                OnPropertyChanged("OverrideVm");
            }
        }

        public bool IsOverrideEnabled
        {
            get { return SelectedOverrideOption != OverrideOptions.Disabled; }
        }

        /// <summary>
        /// Input filter of the sensor and light curtain terminals.
        /// </summary>
        public byte InputFilter
        {
            get { return inputFilter_; }
            set
            {
                if (inputFilter_ != value)
                {
                    inputFilter_ = value;
                    OnPropertyChangedAndTriggerDirty("InputFilter");
                }
            }
        }

        private int SensorCount
        {
            get { return SelectedMuteType == MuteType.FourSensor ? 4 : 2; }
        }

        /// <summary>
        /// The firmware type of the sensors' SMF instance: the type of the chosen muting option.
        /// </summary>
        public byte GetMuteTypeId()
        {
            switch (SelectedMuteType)
            {
                case MuteType.TwoSensorTType:
                    return TwoSensorVm.TypeNumber;
                case MuteType.TwoSensorLType:
                    return LTypeVm.TypeNumber;
                case MuteType.FourSensor:
                    return FourSensorVm.TypeNumber;
                default:
                    return ConstDefines.NotUsedTypeId;
            }
        }

        /// <summary>
        /// The input filter of the terminal connected to one of the block's pins: the override's
        /// for the override inputs, else the muting's own.
        /// </summary>
        public byte GetInputFilter(TerminalVMBase terminalVm)
        {
            ConnectLineVM line = EditorVM.ConnectLineVMList.Find(c => c.VMOutputID == terminalVm.PinVM.VMID);
            int pinIndex = line == null ? -1 : FunctionBlockVm.InputPinVMs.IndexOf(line.VMInput);
            if (OverrideVm != null && pinIndex >= SensorCount + LightCurtainPinCount)
            {
                return OverrideVm.InputFilter;
            }
            return InputFilter;
        }

        /// <summary>
        /// The parameters of the sensors, the light curtain and, with the override enabled, the
        /// override, in instance order.
        /// </summary>
        public List<SMFParams> GetConfigurationData()
        {
            byte?[] inputs = FunctionBlockVm.InputsConfigs;
            int sensorCount = SensorCount;

            var sensors = new SMFParams();
            sensors.Type = GetMuteTypeId();
            sensors.SetInputTerminals(inputs.Take(sensorCount).ToArray());
            if (SelectedMuteType == MuteType.TwoSensorLType)
            {
                sensors.Param0 = LTypeVm.MutingTime;
                sensors.Param1 = LTypeVm.S1S2SynchTime;
                sensors.Param2 = LTypeVm.S2LCSynchTime;
            }

            var lightCurtain = new SMFParams();
            lightCurtain.Type = (byte)SmfType.LightCurtain;
            lightCurtain.SetInputTerminals(inputs.Skip(sensorCount).Take(LightCurtainPinCount).ToArray());

            var list = new List<SMFParams> { sensors, lightCurtain };
            if (OverrideVm != null)
            {
                var overrideParams = new SMFParams();
                overrideParams.Type = OverrideVm.SelectedInputsType == InputsType.PairedDC ? (byte)SmfType.DCOverrideChannelB : (byte)SmfType.DCOverrideChannelA;
                overrideParams.Param0 = FWMatrixHelper.ConvertTestSourcesToSMFParam0(OverrideVm.TestSourceA, OverrideVm.TestSourceB, OverrideVm.TestSourceC);
                overrideParams.Param1 = OverrideVm.Param1;
                overrideParams.Param2 = OverrideVm.Param2;
                overrideParams.SetInputTerminals(inputs.Skip(sensorCount + LightCurtainPinCount).ToArray());
                list.Add(overrideParams);
            }
            return list;
        }

        /// <summary>
        /// Takes back what GetConfigurationData wrote: the muting option from the sensors' type,
        /// the terminals of all pins, and the override settings.
        /// </summary>
        public void SetConfigurationData(List<SMFParams> paramsList, InputsType overrideInputsType, byte overridePulseTesting)
        {
            SMFParams sensors = paramsList[0];
            byte typeId = sensors.Type;
            if (typeId == LTypeVm.TypeNumber)
            {
                selectedMuteType_ = MuteType.TwoSensorLType;
                LTypeVm.MutingTime = sensors.Param0;
                LTypeVm.S1S2SynchTime = sensors.Param1;
                LTypeVm.S2LCSynchTime = sensors.Param2;
            }
            else if (typeId >= ConstDefines.FourMutingStartTypeId && typeId <= ConstDefines.FourMutingEndTypeId)
            {
                selectedMuteType_ = MuteType.FourSensor;
                FourSensorVm.TypeNumber = typeId;
            }
            else if (typeId >= ConstDefines.TwoMutingStartTypeId && typeId <= ConstDefines.TwoMutingEndTypeId)
            {
                selectedMuteType_ = MuteType.TwoSensorTType;
                TwoSensorVm.TypeNumber = typeId;
            }

            var inputs = new List<byte?>();
            inputs.AddRange(GetInputTerminals(sensors, SensorCount));
            inputs.AddRange(GetInputTerminals(paramsList[1], LightCurtainPinCount));
            if (OverrideVm != null && paramsList.Count > 2)
            {
                SMFParams overrideParams = paramsList[2];
                OverrideVm.SelectedInputsType = overrideInputsType;
                byte a, b, c;
                FWMatrixHelper.ConvertSMFParam0ToTestSourcesByKind(overrideParams.Param0, out a, out b, out c);
                OverrideVm.TestSourceA = a;
                OverrideVm.TestSourceB = b;
                OverrideVm.TestSourceC = c;
                OverrideVm.Param1 = overrideParams.Param1;
                OverrideVm.Param2 = overrideParams.Param2;
                OverrideVm.PulseTesting = overridePulseTesting;
                int overrideCount = FunctionBlockVm.InputPinCount - inputs.Count;
                List<byte?> overrideInputs = GetInputTerminals(overrideParams, overrideCount);
                OverrideVm.InputFilter = ReadInputFilter(overrideInputs) ?? OverrideVm.InputFilter;
                inputs.AddRange(overrideInputs);
            }
            InputFilter = ReadInputFilter(inputs) ?? InputFilter;
            FunctionBlockVm.InputsConfigs = inputs.ToArray();
            OnPropertyChanged("SelectedMuteType");
        }

        public override SafetyParams GetConfigData()
        {
            return GetConfigurationData()[0];
        }

        public override void SetConfigData(SafetyParams safetyParams)
        {
            var smfParams = safetyParams as SMFParams;
            if (smfParams != null)
            {
                SetConfigurationData(new List<SMFParams> { smfParams, new SMFParams() }, InputsType.None, 0);
            }
        }

        /// <summary>
        /// The terminals of the first pins of an instance, read from Param4 downward; 0 is none.
        /// </summary>
        private static List<byte?> GetInputTerminals(SMFParams smfParams, int pinCount)
        {
            var terminals = new List<byte?>();
            for (int pin = 0; pin < pinCount && pin < SixParamsType.ParametersCount - 1; pin++)
            {
                byte terminal = smfParams[SixParamsType.ParametersCount - 1 - pin];
                terminals.Add(terminal == 0 ? null : terminal);
            }
            return terminals;
        }

        /// <summary>
        /// The input filter stored for the first of the terminals that has one: an embedded
        /// terminal's parameter, or a plug-in's debounce value; null when none has.
        /// </summary>
        private byte? ReadInputFilter(IEnumerable<byte?> terminals)
        {
            foreach (byte? terminal in terminals)
            {
                IOSource source;
                IOPinType pinType;
                byte? index;
                if (!InputTerminalVM.GetTerminalItemAttributes(terminal, out source, out pinType, out index))
                {
                    continue;
                }
                switch (source)
                {
                    case IOSource.Embedded:
                        return EditorVM.SafetyConfigDataModel.IOConfig.GetTerminalParam(index.Value).Parameter;
                    case IOSource.PlugIn1:
                        return (byte)BELMEMEXActivePluginConfig.GetDebounceValue(0, index.Value);
                    case IOSource.PlugIn2:
                        return (byte)BELMEMEXActivePluginConfig.GetDebounceValue(1, index.Value);
                    default:
                        return null;
                }
            }
            return null;
        }

        /// <summary>
        /// Moves the block to the definition of the chosen muting type and override option.
        /// </summary>
        private void UpdateMutingDefinition(MuteType? oldType)
        {
            if (MuteFbVm == null || SleDataMgr == null || selectedMuteType_ == null || BELMEMEXActiveDeviceMetaData == null)
            {
                return;
            }
            InputsType inputsType = OverrideVm != null && OverrideVm.SelectedInputsType != null ? OverrideVm.SelectedInputsType.Value : MuteFbVm.ToolboxItem.InputsType;
            IFunctionBlock definition = SleDataMgr.GetSafetyFunctionDefs(BELMEMEXActiveDeviceMetaData.FunctionBlockDefinitionFileName)
                .GetMutingDefinition(selectedMuteType_.Value, SelectedOverrideOption, inputsType);
            if (definition != null)
            {
                MuteFbVm.UpdateDefinition(definition, oldType, selectedMuteType_, SelectedOverrideOption, OverrideVm);
            }
        }
    }
}
