using System.Collections.Generic;
using System.Windows.Data;
using TORLELIX.SLE.Globalization;
using TORLELIX.SLE.Interfaces;

namespace TORLELIX.SLE.ViewModel
{
    /// <summary>
    /// A terminal fed by an output block. On an embedded output it also chooses how the terminal
    /// drives its load (the output configuration), which is written to the terminal's parameters.
    /// </summary>
    public class OutputTerminalVM : TerminalVMBase
    {
        private OutputConfigurationItemVM selectedOutputConfigItem_;

        public OutputTerminalVM(VMBase parent)
            : base(parent)
        {
            PinVM = new InputPinVM(this);
            OutputConfigItems = new List<OutputConfigurationItemVM>();
            foreach (EmbededTerminalType type in new[] { EmbededTerminalType.SingleWireSafetyOutput, EmbededTerminalType.OSSDWithTestpulse, EmbededTerminalType.OSSDWithoutTestPulse })
            {
                OutputConfigItems.Add(new OutputConfigurationItemVM(type, type.ToString(), SafetyLogicEditorVMRes.TerminalOutputConfigurationGroupCaption));
            }
        }

        public override ListCollectionView TerminalList
        {
            get { return IOVM.OutputsList; }
        }

        /// <summary>
        /// The output configurations an embedded output may take.
        /// </summary>
        public List<OutputConfigurationItemVM> OutputConfigItems { get; private set; }

        /// <summary>
        /// The chosen output configuration; it becomes the configured type of the chosen embedded
        /// terminal.
        /// </summary>
        public OutputConfigurationItemVM SelectedOutputConfigItem
        {
            get { return selectedOutputConfigItem_; }
            set
            {
                if (selectedOutputConfigItem_ == value)
                {
                    return;
                }
                selectedOutputConfigItem_ = value;
                var embedded = SelectedItem as EmbeddedTerminalItemVM;
                if (embedded != null && value != null)
                {
                    embedded.ConfiguredType = value.Type;
                }
                OnPropertyChangedAndTriggerDirty("SelectedOutputConfigItem");
            }
        }

        public override EmbededTerminalType ConfiguredEmbeddedType
        {
            get { return SelectedOutputConfigItem == null ? base.ConfiguredEmbeddedType : SelectedOutputConfigItem.Type; }
        }

        /// <summary>
        /// The configuration item of a type; null when the type is no output configuration.
        /// </summary>
        public OutputConfigurationItemVM GetConfigurationItem(EmbededTerminalType type)
        {
            return OutputConfigItems.Find(item => item.Type == type);
        }

        /// <summary>
        /// Switches the output to the configuration without test pulses.
        /// </summary>
        public void ChangeSelectedOutputConfigItemToNoPulseType()
        {
            SelectedOutputConfigItem = GetConfigurationItem(EmbededTerminalType.OSSDWithoutTestPulse);
        }

        /// <summary>
        /// An embedded item brings its configuration along; other items have none.
        /// </summary>
        protected override void OnSelectedItemChanged()
        {
            var embedded = SelectedItem as EmbeddedTerminalItemVM;
            if (embedded == null)
            {
                selectedOutputConfigItem_ = null;
            }
            else if (selectedOutputConfigItem_ == null || selectedOutputConfigItem_.Type != embedded.ConfiguredType)
            {
                SelectedOutputConfigItem = GetConfigurationItem(embedded.ConfiguredType) ?? OutputConfigItems[0];
            }
            OnPropertyChanged("SelectedOutputConfigItem");
        }
    }
}
