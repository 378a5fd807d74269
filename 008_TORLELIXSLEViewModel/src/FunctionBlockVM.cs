using System;
using System.Collections.Generic;
using System.Linq;
using TORLELIX.SLE.Interfaces;
using TORLELIX.Utility;

namespace TORLELIX.SLE.ViewModel
{
    /// <summary>
    /// Base view model of a function block on the canvas: its definition, lane and instance, its
    /// input and output pins, its parameter view model, name and state.
    /// </summary>
    public abstract class FunctionBlockVM : VMBase, IFunctionBlockVM
    {
        private const string DefaultNormalBackgroundColor = "#FFFFFF";
        private const string DefaultSelectedBackgroundColor = "#FFE8A6";

        protected ToolboxItemData toolboxItem_;

        private readonly List<InputPinVM> inputPinVMs_ = new List<InputPinVM>();
        private readonly List<OutputPinVM> outputPinVMs_ = new List<OutputPinVM>();
        private string alias_;
        private bool nameIsValid_ = true;
        private bool isHighLevel_;
        private bool isFault_;
        private bool isExpand_;
        private string toolTipMessage_;
        private string paramsConfigUIDesc_;

        /// <summary>
        /// A block made from a toolbox definition: its pins and its parameter view model follow the
        /// definition.
        /// </summary>
        public FunctionBlockVM(ToolboxItemData data, SafetyFunctionLane lane, int instanceID, VMBase parent)
            : base(parent)
        {
            toolboxItem_ = data;
            FunctionLane = lane;
            InstanceID = instanceID;
            IsRenameEnabled = false;
            if (data != null && data.Definition != null)
            {
                IFunctionBlock definition = data.Definition;
                Type = data.FunctionType;
                AllowManualConnect = definition.AllowManualConnect;
                OutputPinCount = definition.OutputCount;
                InputPinCount = definition.InputCount;
                CreateParamsConfigVM(definition);
            }
        }

        /// <summary>
        /// A block known only by its firmware type and pin counts.
        /// </summary>
        public FunctionBlockVM(byte type, int inputPinCount, int outputPinCount, SafetyFunctionLane lane, int instanceID, VMBase parent)
            : base(parent)
        {
            Type = type;
            FunctionLane = lane;
            InstanceID = instanceID;
            OutputPinCount = outputPinCount;
            InputPinCount = inputPinCount;
        }

        /// <summary>
        /// Raised when the block's alias changes.
        /// </summary>
        public event DeleteEventHandler RenameEvent;

        #region Properties

        public int InstanceID { get; set; }

        /// <summary>
        /// The firmware type of the block.
        /// </summary>
        public byte Type { get; set; }

        public SafetyFunctionLane FunctionLane { get; private set; }

        public ToolboxItemData ToolboxItem
        {
            get { return toolboxItem_; }
        }

        public FunctionBlockCategory Category
        {
            get { return toolboxItem_ == null ? default(FunctionBlockCategory) : toolboxItem_.FBCategory; }
        }

        /// <summary>
        /// The unique id of the block's definition; 0 without one.
        /// </summary>
        public byte UniqueId
        {
            get { return toolboxItem_ == null || toolboxItem_.Definition == null ? (byte)0 : toolboxItem_.Definition.UniqueId; }
        }

        public string ShortName
        {
            get { return toolboxItem_ == null || toolboxItem_.Definition == null ? string.Empty : toolboxItem_.Definition.ShortName; }
        }

        /// <summary>
        /// The text that names the block in lists: its alias, or its short name and instance.
        /// </summary>
        public string DisplayedInstanceID
        {
            get
            {
                if (!string.IsNullOrEmpty(Alias))
                {
                    return Alias;
                }
                return string.Format("{0} {1}", ShortName, InstanceID);
            }
        }

        public bool AllowManualConnect { get; protected set; }

        public bool IsRenameEnabled { get; protected set; }

        public List<InputPinVM> InputPinVMs
        {
            get { return inputPinVMs_; }
        }

        public List<OutputPinVM> OutputPinVMs
        {
            get { return outputPinVMs_; }
        }

        /// <summary>
        /// The number of input pins; setting it adds pins at the end or deletes the last ones.
        /// </summary>
        public int InputPinCount
        {
            get { return inputPinVMs_.Count; }
            set
            {
                int count = Math.Max(0, value);
                if (count == inputPinVMs_.Count)
                {
                    return;
                }
                while (inputPinVMs_.Count > count)
                {
                    InputPinVM pin = inputPinVMs_[inputPinVMs_.Count - 1];
                    inputPinVMs_.RemoveAt(inputPinVMs_.Count - 1);
                    DeletePinLines(pin);
                    pin.Delete();
                }
                for (int index = inputPinVMs_.Count; index < count; index++)
                {
                    AddNewInputPinVm(count, index);
                }
                OnPropertyChanged("InputPinCount");
            }
        }

        public int OutputPinCount
        {
            get { return outputPinVMs_.Count; }
            protected set
            {
                int count = Math.Max(0, value);
                while (outputPinVMs_.Count > count)
                {
                    OutputPinVM pin = outputPinVMs_[outputPinVMs_.Count - 1];
                    outputPinVMs_.RemoveAt(outputPinVMs_.Count - 1);
                    DeletePinLines(pin);
                    pin.Delete();
                }
                while (outputPinVMs_.Count < count)
                {
                    outputPinVMs_.Add(new OutputPinVM(this));
                }
                OnPropertyChanged("OutputPinCount");
            }
        }

        /// <summary>
        /// The lines that end on the block's input pins.
        /// </summary>
        public List<ConnectLineVM> InputLines
        {
            get { return Lines.FindAll(line => inputPinVMs_.Contains(line.VMInput)); }
        }

        /// <summary>
        /// The lines that start from the block's output pins.
        /// </summary>
        public List<ConnectLineVM> OutputLines
        {
            get { return Lines.FindAll(line => outputPinVMs_.Contains(line.VMOutput)); }
        }

        private List<ConnectLineVM> Lines
        {
            get { return EditorVM == null ? new List<ConnectLineVM>() : EditorVM.ConnectLineVMList; }
        }

        /// <summary>
        /// What each input pin is connected to: the terminal number of an input terminal, or the
        /// instance id of the block that feeds it; null for an unconnected pin. Setting it sets the
        /// pin count, then connects each pin.
        /// </summary>
        public byte?[] InputsConfigs
        {
            get
            {
                var configs = new byte?[inputPinVMs_.Count];
                for (int index = 0; index < inputPinVMs_.Count; index++)
                {
                    List<ConnectLineVM> lines = inputPinVMs_[index].ConnectLines;
                    if (lines.Count == 0 || lines[0].VMOutput == null)
                    {
                        continue;
                    }
                    VMBase source = lines[0].VMOutput.VMParent;
                    if (source is InputTerminalVM)
                    {
                        configs[index] = (source as InputTerminalVM).TerminalNumber;
                    }
                    else if (source is FunctionBlockVM)
                    {
                        configs[index] = (byte)(source as FunctionBlockVM).InstanceID;
                    }
                }
                return configs;
            }
            set
            {
                byte?[] configs = value ?? new byte?[0];
                UpdateInputPinCount(configs);
                for (int index = 0; index < configs.Length && index < inputPinVMs_.Count; index++)
                {
                    SetConfiguredInput(inputPinVMs_[index], configs[index]);
                }
            }
        }

        public FBParamsConfigVMBase ParamsConfigVM { get; protected set; }

        /// <summary>
        /// The class name of the view that edits the parameters (from the definition).
        /// </summary>
        public string ParamsConfigUIDesc
        {
            get { return paramsConfigUIDesc_; }
            protected set
            {
                paramsConfigUIDesc_ = value;
                OnPropertyChanged("ParamsConfigUIDesc");
            }
        }

        public string Alias
        {
            get { return alias_; }
            set
            {
                if (alias_.EqualsOrdinal(value))
                {
                    return;
                }
                string oldAlias = alias_;
                alias_ = value;
                var editor = EditorVM;
                if (editor != null && oldAlias != null)
                {
                    editor.ChangeFbValidationStatusAsRemoveName(oldAlias);
                }
                ValidateFbName();
                if (editor != null && value != null)
                {
                    editor.ChangeFbValidationStatusAsAddName(value);
                }
                OnPropertyChangedAndTriggerDirty("Alias");
                OnPropertyChanged("DisplayedInstanceID");
                if (RenameEvent != null)
                {
                    RenameEvent(this);
                }
            }
        }

        /// <summary>
        /// False when the alias is empty where a name is needed, or another SMF or SOF block
        /// carries the same alias (ignoring case).
        /// </summary>
        public bool NameIsValid
        {
            get { return nameIsValid_; }
            private set
            {
                if (nameIsValid_ != value)
                {
                    nameIsValid_ = value;
                    OnPropertyChanged("NameIsValid");
                }
            }
        }

        public bool IsHighLevel
        {
            get { return isHighLevel_; }
            set
            {
                if (isHighLevel_ != value)
                {
                    isHighLevel_ = value;
                    OnFunctionHighLevelChanged();
                    OnPropertyChanged("IsHighLevel");
                }
            }
        }

        public bool IsFault
        {
            get { return isFault_; }
            set
            {
                if (isFault_ != value)
                {
                    isFault_ = value;
                    OnPropertyChanged("IsFault");
                }
            }
        }

        public string ToolTipMessage
        {
            get { return toolTipMessage_; }
            set
            {
                toolTipMessage_ = value;
                OnPropertyChanged("ToolTipMessage");
            }
        }

        public bool IsExpand
        {
            get { return isExpand_; }
            set
            {
                if (isExpand_ != value)
                {
                    isExpand_ = value;
                    OnPropertyChanged("IsExpand");
                }
            }
        }

        /// <summary>
        /// The background the view shows: the selected colour while selected.
        /// </summary>
        public string ViewBackgroundColor
        {
            get { return IsSelected || IsHighLevel ? SelectedBackgroundColor : NormalBackgroundColor; }
        }

        protected virtual string SelectedBackgroundColor
        {
            get { return DefaultSelectedBackgroundColor; }
        }

        protected virtual string NormalBackgroundColor
        {
            get { return DefaultNormalBackgroundColor; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Adds the input pin at inputPinIndex while the block grows to inputPinCount pins.
        /// </summary>
        protected virtual void AddNewInputPinVm(int inputPinCount, int inputPinIndex)
        {
            inputPinVMs_.Add(new InputPinVM(this));
        }

        /// <summary>
        /// Connects one input pin to what the saved configuration names.
        /// </summary>
        protected virtual void SetConfiguredInput(InputPinVM inputPinVm, byte? configuredInput)
        {
        }

        protected virtual void UpdateInputPinCount(byte?[] inputConfigs)
        {
            InputPinCount = inputConfigs.Length;
        }

        /// <summary>
        /// Moves the block to another definition of its family: type, pins and parameter view.
        /// </summary>
        public virtual void UpdateDefinition(IFunctionBlock fbDefines)
        {
            if (fbDefines == null)
            {
                return;
            }
            if (toolboxItem_ == null || toolboxItem_.Definition != fbDefines)
            {
                toolboxItem_ = new ToolboxItemData(
                    BELMEMEXActiveDeviceMetaData.CatalogId, BELMEMEXActiveDeviceMetaData.BelmemexFWRevision, fbDefines);
            }
            Type = fbDefines.FirmwareType;
            AllowManualConnect = fbDefines.AllowManualConnect;
            OutputPinCount = fbDefines.OutputCount;
            InputPinCount = fbDefines.InputCount;
            if (ParamsConfigVM != null)
            {
                ParamsConfigVM.UpdateArguments(fbDefines.ViewModelArguments);
            }
            ParamsConfigUIDesc = fbDefines.ParamsEditorDesc;
            OnPropertyChangedAndTriggerDirty("Type");
        }

        private void CreateParamsConfigVM(IFunctionBlock definition)
        {
            if (!string.IsNullOrEmpty(definition.ViewModelDesc))
            {
                ParamsConfigVM = ReflectionHelper.CreateInstance<FBParamsConfigVMBase>(definition.ViewModelDesc, new object[] { this });
                if (ParamsConfigVM != null)
                {
                    ParamsConfigVM.UpdateArguments(definition.ViewModelArguments);
                }
            }
            paramsConfigUIDesc_ = definition.ParamsEditorDesc;
        }

        protected virtual void OnFunctionHighLevelChanged()
        {
            OnPropertyChanged("ViewBackgroundColor");
        }

        /// <summary>
        /// Checks the alias: it must not be empty when renaming is on, and no other SMF or SOF block
        /// may carry it (ignoring case).
        /// </summary>
        public void ValidateFbName()
        {
            bool valid = true;
            if (IsRenameEnabled && string.IsNullOrEmpty(alias_))
            {
                valid = false;
            }
            else if (!string.IsNullOrEmpty(alias_) && EditorVM != null)
            {
                valid = !EditorVM.FBVMList.Any(fb => fb != this && alias_.EqualsOrdinal(fb.Alias, true) &&
                    (fb.FunctionLane == SafetyFunctionLane.SMF || fb.FunctionLane == SafetyFunctionLane.SOF));
            }
            NameIsValid = valid;
        }

        /// <summary>
        /// Whether a line may be drawn between this block and another: not to itself, and only
        /// between different lanes.
        /// </summary>
        public virtual bool CanDrawConnectionWith(FunctionBlockVM other)
        {
            return other != null && other != this && other.FunctionLane != FunctionLane;
        }

        /// <summary>
        /// Whether a line joins this block and the other, in either direction.
        /// </summary>
        public bool IsConnectWithDirectly(FunctionBlockVM other)
        {
            if (other == null)
            {
                return false;
            }
            return InputLines.Any(line => line.VMOutput != null && line.VMOutput.VMParent == other)
                || OutputLines.Any(line => line.VMInput != null && line.VMInput.VMParent == other);
        }

        /// <summary>
        /// Whether the other block is reached from this one through lines, in either direction.
        /// </summary>
        public bool IsConnectWith(FunctionBlockVM other)
        {
            if (other == null)
            {
                return false;
            }
            return other == this || Reaches(this, other, true, new HashSet<FunctionBlockVM>())
                || Reaches(this, other, false, new HashSet<FunctionBlockVM>());
        }

        private static bool Reaches(FunctionBlockVM from, FunctionBlockVM to, bool downstream, HashSet<FunctionBlockVM> visited)
        {
            if (!visited.Add(from))
            {
                return false;
            }
            IEnumerable<FunctionBlockVM> next = downstream
                ? from.OutputLines.Select(line => line.VMInput == null ? null : line.VMInput.VMParent as FunctionBlockVM)
                : from.InputLines.Select(line => line.VMOutput == null ? null : line.VMOutput.VMParent as FunctionBlockVM);
            foreach (FunctionBlockVM fb in next.Where(fb => fb != null))
            {
                if (fb == to || Reaches(fb, to, downstream, visited))
                {
                    return true;
                }
            }
            return false;
        }

        protected override void OnIsSelectedChanged()
        {
            OnPropertyChanged("ViewBackgroundColor");
        }

        private void DeletePinLines(IOPinVMBase pin)
        {
            if (EditorVM == null)
            {
                return;
            }
            foreach (ConnectLineVM line in pin.ConnectLines)
            {
                line.Delete();
            }
        }

        protected override void InternalDelete()
        {
            foreach (IOPinVMBase pin in inputPinVMs_.Cast<IOPinVMBase>().Concat(outputPinVMs_))
            {
                DeletePinLines(pin);
            }
            var editor = EditorVM;
            string alias = alias_;
            if (editor != null && !string.IsNullOrEmpty(alias))
            {
                alias_ = null;
                editor.ChangeFbValidationStatusAsRemoveName(alias);
            }
        }

        protected override void Cleanup()
        {
            base.Cleanup();
            RenameEvent = null;
            if (ParamsConfigVM != null)
            {
                ParamsConfigVM.Dispose();
            }
        }

        #endregion
    }
}
