using System.Collections.Generic;
using TORLELIX.SLE.Interfaces;

namespace TORLELIX.SLE.ViewModel
{
    /// <summary>
    /// SMF parameters with test sources: the three test source terminals are packed into Param0;
    /// the inputs type chooses among the block's alternative definitions.
    /// </summary>
    public abstract class TestSrcsWithAdvSettingsVM : SMFParamsConfigVM
    {
        private byte testSourceA_;
        private byte testSourceB_;
        private byte testSourceC_;
        private bool isTestSourceACrossLoop_;
        private bool isTestSourceBCrossLoop_;
        private bool isTestSourceCCrossLoop_;
        private InputsType? selectedInputsType_;

        public TestSrcsWithAdvSettingsVM(FunctionBlockVM parent)
            : base(parent)
        {
            UpdateInputsTypeList();
        }

        public byte TestSourceA
        {
            get { return testSourceA_; }
            set { SetTestSources(value, testSourceB_, testSourceC_); }
        }

        public byte TestSourceB
        {
            get { return testSourceB_; }
            set { SetTestSources(testSourceA_, value, testSourceC_); }
        }

        public byte TestSourceC
        {
            get { return testSourceC_; }
            set { SetTestSources(testSourceA_, testSourceB_, value); }
        }

        /// <summary>
        /// Online: the test source A signal is seen on another input than its own (a cross loop).
        /// </summary>
        public bool IsTestSourceACrossLoop
        {
            get { return isTestSourceACrossLoop_; }
            set { isTestSourceACrossLoop_ = value; OnPropertyChanged("IsTestSourceACrossLoop"); }
        }

        public bool IsTestSourceBCrossLoop
        {
            get { return isTestSourceBCrossLoop_; }
            set { isTestSourceBCrossLoop_ = value; OnPropertyChanged("IsTestSourceBCrossLoop"); }
        }

        public bool IsTestSourceCCrossLoop
        {
            get { return isTestSourceCCrossLoop_; }
            set { isTestSourceCCrossLoop_ = value; OnPropertyChanged("IsTestSourceCCrossLoop"); }
        }

        /// <summary>
        /// The inputs type of the block; changing it moves the block to the matching definition.
        /// </summary>
        public InputsType? SelectedInputsType
        {
            get { return selectedInputsType_; }
            set
            {
                if (selectedInputsType_ != value)
                {
                    selectedInputsType_ = value;
                    UpdateFunctionSkin();
                    OnPropertyChangedAndTriggerDirty("SelectedInputsType");
                }
            }
        }

        public List<ListItem<InputsType>> InputsTypeList { get; protected set; }

        /// <summary>
        /// The inputs types of the block's definition and of the definitions bound to it.
        /// </summary>
        protected virtual void UpdateInputsTypeList()
        {
            InputsTypeList = new List<ListItem<InputsType>>();
            var definition = FunctionBlockVm == null || FunctionBlockVm.ToolboxItem == null ? null : FunctionBlockVm.ToolboxItem.Definition;
            if (definition == null)
            {
                return;
            }
            var types = new List<InputsType> { definition.InputsType };
            if (definition.BindingFunctionBlocks != null)
            {
                foreach (IFunctionBlock bound in definition.BindingFunctionBlocks)
                {
                    if (!types.Contains(bound.InputsType))
                    {
                        types.Add(bound.InputsType);
                    }
                }
            }
            foreach (InputsType type in types)
            {
                if (type != InputsType.None)
                {
                    InputsTypeList.Add(new ListItem<InputsType>(type));
                }
            }
        }

        /// <summary>
        /// Moves the block to the definition of the selected inputs type.
        /// </summary>
        protected virtual void UpdateFunctionSkin()
        {
        }

        protected override void AssignParameters()
        {
            base.AssignParameters();
            byte a, b, c;
            FWMatrixHelper.ConvertSMFParam0ToTestSourcesByKind(Param0, out a, out b, out c);
            SetTestSources(a, b, c);
        }

        private void SetTestSources(byte a, byte b, byte c)
        {
            if (a == testSourceA_ && b == testSourceB_ && c == testSourceC_)
            {
                return;
            }
            testSourceA_ = a;
            testSourceB_ = b;
            testSourceC_ = c;
            Param0 = FWMatrixHelper.ConvertTestSourcesToSMFParam0(a, b, c);
            OnPropertyChangedAndTriggerDirty("TestSourceA");
            OnPropertyChanged("TestSourceB");
            OnPropertyChanged("TestSourceC");
        }
    }
}
