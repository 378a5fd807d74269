/*
 * Panel for override settings with two test-source terminal selectors, A and B. The constructor
 * loads the markup and hooks drop-down events on each selector's inner combo box. After the view
 * model is injected, each combo's SelectedValue is bound two-way to OverrideVm.TestSourceA or
 * TestSourceB through a byte-to-terminal-item converter. Opening a drop-down asks the IO view
 * model to update item status for that test source. Closing either drop-down refreshes the
 * input/output status.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using TORLELIX.SLE.ViewModel;
using TORLELIX.SLE.View.Helpers;

namespace TORLELIX.SLE.View
{
    /// <summary>
    /// Interaction logic for OverrideSettingsCtrl.xaml
    /// </summary>
    public partial class OverrideSettingsCtrl : ParamsConfigUIBase
    {
        public OverrideSettingsCtrl() : this(null) { }

        public OverrideSettingsCtrl(FunctionBlockCtrl parentCtrl)
            : base(parentCtrl)
        {
            InitializeComponent();
            SubscribeComboboxEvents();
        }

        /// <summary>
        /// SetDataBindingsExplicitely reads vm_.EditorVM, so it runs only after the base call has
        /// received the view model.
        /// </summary>
        public override void InjectDependencies(FBParamsConfigVMBase vm)
        {
            base.InjectDependencies(vm);
            SetDataBindingsExplicitely();
        }

        private void SetDataBindingsExplicitely()
        {
            SetDataBindingForTestSourceComboBox("OverrideVm.TestSourceA", TestSourceAComboBox.ioComboBox);
            SetDataBindingForTestSourceComboBox("OverrideVm.TestSourceB", TestSourceBComboBox.ioComboBox);
        }

        private void SetDataBindingForTestSourceComboBox(string bindingPathName, ComboBox bindingTarget)
        {
            // With no Source set, the path resolves against the combo box's DataContext.
            Binding binding = new Binding();
            binding.Path = new PropertyPath(bindingPathName);
            binding.Mode = BindingMode.TwoWay;
            binding.Converter = new ByteToTerminalItemConverter(); // Converter will convert emb terminal byte to emb terminal item.
            // The editor view model is read once, when the binding is built; later replacing it
            // does not reach this converter.
            binding.ConverterParameter = vm_.EditorVM;

            bindingTarget.SetBinding(ComboBox.SelectedValueProperty, binding);
        }

        private void SubscribeComboboxEvents()
        {
            TestSourceAComboBox.ioComboBox.DropDownOpened += new EventHandler(TestSourceAComboBox_DropDownOpened);
            TestSourceAComboBox.ioComboBox.DropDownClosed += new EventHandler(TestSourceComboBox_DropDownClosed);

            TestSourceBComboBox.ioComboBox.DropDownOpened += new EventHandler(TestSourceBComboBox_DropDownOpened);
            TestSourceBComboBox.ioComboBox.DropDownClosed += new EventHandler(TestSourceComboBox_DropDownClosed);
        }

        /// <summary>
        /// Shared by both selectors, and it acts only when the injected view model is an
        /// SMFParamsConfigVM.
        /// </summary>
        void TestSourceComboBox_DropDownClosed(object sender, EventArgs e)
        {
            SMFParamsConfigVM vm = vm_ as SMFParamsConfigVM;
            if (vm != null)
                vm.IOVM.UpdateItemStatusForInputOrOutput();
        }

        void TestSourceAComboBox_DropDownOpened(object sender, EventArgs e)
        {
            TestSourceComboBoxOpened(TestSourceAComboBox);
        }

        void TestSourceBComboBox_DropDownOpened(object sender, EventArgs e)
        {
            TestSourceComboBoxOpened(TestSourceBComboBox);
        }

        /// <summary>
        /// Proceeds only when the parent view model is a FunctionBlockVM and vm_ is an
        /// SMFParamsConfigVM. The selected item passes as null when nothing is selected or it is
        /// not an EmbeddedTerminalItemVM.
        /// </summary>
        void TestSourceComboBoxOpened(MultiFunctionTerminalSelectorCtrl ctrl)
        {
            FunctionBlockVM fbVm = vm_.VMParent as FunctionBlockVM;
            if ((ctrl != null) && (fbVm != null))
            {
                SMFParamsConfigVM vm = vm_ as SMFParamsConfigVM;
                if (vm != null)
                {
                    vm.IOVM.UpdateItemStatusForTestSource(ctrl.SelectorType, ctrl.ioComboBox.SelectedItem as EmbeddedTerminalItemVM, false);
                }
            }
        }
    }
}
