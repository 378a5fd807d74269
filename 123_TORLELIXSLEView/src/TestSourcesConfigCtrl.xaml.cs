/*
 * Parameter view for three test-source selectors, A, B and C. Each selector binds its combo box's
 * SelectedValue two-way to the matching view-model property through ByteToTerminalItemConverter.
 * The bindings are made in code when a view model is injected, with the view model's EditorVM as
 * the converter parameter, so they exist only after InjectDependencies. Opening a drop-down asks
 * the SMF parameters view model to update item status for that selector. Closing any of the three
 * updates status for inputs and outputs.
 */
using System;
using System.Windows.Data;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

using TORLELIX.SLE.ViewModel;
using TORLELIX.SLE.View.Helpers;

namespace TORLELIX.SLE.View
{
    /// <summary>
    /// Interaction logic for TestSourcesConfigCtrl.xaml
    /// </summary>
    public partial class TestSourcesConfigCtrl : ParamsConfigUIBase
    {
        #region constructors

        /// <summary>
        /// Constructor
        /// </summary>
        public TestSourcesConfigCtrl()
            : this(null)
        {

        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="parentCtrl">Parent FunctionBlockCtrl</param>
        public TestSourcesConfigCtrl(FunctionBlockCtrl parentCtrl) : base(parentCtrl)
        {
            InitializeComponent();
            
            // The handlers are wired once, before any view model exists. They read vm_ only when
            // they fire, so they rely on one having been injected by then.
            SubscribeComboboxEvents();

        }
        #endregion

        #region private methods

        private void SetDataBindingsExplicitely()
        {
            // Each string is the view-model property path used for that selector.
            SetDataBindingForTestSourceComboBox("TestSourceA", TestSourceAComboBox.ioComboBox);
            SetDataBindingForTestSourceComboBox("TestSourceB", TestSourceBComboBox.ioComboBox);
            SetDataBindingForTestSourceComboBox("TestSourceC", TestSourceCComboBox.ioComboBox);
        }

        private void SubscribeComboboxEvents()
        {
            TestSourceAComboBox.ioComboBox.DropDownOpened += TestSourceAComboBox_DropDownOpened;
            TestSourceAComboBox.ioComboBox.DropDownClosed += ioComboBox_DropDownClosed;

            TestSourceBComboBox.ioComboBox.DropDownOpened += TestSourceBComboBox_DropDownOpened;
            TestSourceBComboBox.ioComboBox.DropDownClosed += ioComboBox_DropDownClosed;

            TestSourceCComboBox.ioComboBox.DropDownOpened += TestSourceCComboBox_DropDownOpened;
            TestSourceCComboBox.ioComboBox.DropDownClosed += ioComboBox_DropDownClosed;
        }

        private void SetDataBindingForTestSourceComboBox(string bindingPathName, ComboBox bindingTarget)
        {
            Binding b = new Binding();
            b.Path = new System.Windows.PropertyPath(bindingPathName);
            // TwoWay writes the user's pick back to the view model, converted by
            // ByteToTerminalItemConverter.
            b.Mode = BindingMode.TwoWay;
            b.Converter = new ByteToTerminalItemConverter();
            // Without a view model, ConverterParameter is left null.
            if (vm_ != null)
            {
                b.ConverterParameter = vm_.EditorVM;
            }

            bindingTarget.SetBinding(System.Windows.Controls.Primitives.Selector.SelectedValueProperty, 
                                    b);
        }
        #endregion

        #region base class overrides

        /// <summary>
        /// Init the ctrl using the view model
        /// </summary>
        /// <param name="vm">FBParamsConfigVMBase object</param>
        public override void InjectDependencies(FBParamsConfigVMBase vm)
        {
            // The base must run first: it stores vm_, whose EditorVM the bindings read, and sets
            // the DataContext that the binding paths resolve against.
            base.InjectDependencies(vm);

            SetDataBindingsExplicitely();
        }

        #endregion

        #region private event handler

        /// <summary>
        /// Shared by all three selectors: closing any drop-down refreshes status for inputs and
        /// outputs.
        /// </summary>
        private void ioComboBox_DropDownClosed(object sender, EventArgs e)
        {
            (vm_ as SMFParamsConfigVM).IOVM.UpdateItemStatusForInputOrOutput();
        }

        private void TestSourceAComboBox_DropDownOpened(object sender, EventArgs e)
        {
            TestSourceComboBoxOpened(TestSourceAComboBox);
        }


        private void TestSourceBComboBox_DropDownOpened(object sender, EventArgs e)
        {
            TestSourceComboBoxOpened(TestSourceBComboBox);
        }
        private void TestSourceCComboBox_DropDownOpened(object sender, EventArgs e)
        {
            TestSourceComboBoxOpened(TestSourceCComboBox);
        }

        private void TestSourceComboBoxOpened(MultiFunctionTerminalSelectorCtrl ctrl)
        {
            // If the parent is not a FunctionBlockVM, fb is null and opening the drop-down updates
            // nothing.
            FunctionBlockVM fb = vm_.VMParent as FunctionBlockVM;
            if ((ctrl != null) && (fb != null))
            {
                // True only when the parent block's type byte equals FunctionBlockType.SMF. It is
                // passed along with the selector type and the currently selected terminal item.
                bool isSelectedFB = (fb.Type == (byte)TORLELIX.SLE.Interfaces.FunctionBlockType.SMF);
                (vm_ as SMFParamsConfigVM).IOVM.UpdateItemStatusForTestSource(ctrl.SelectorType, ctrl.ioComboBox.SelectedItem as EmbeddedTerminalItemVM, isSelectedFB);
            }
        }
        #endregion
    }
}
