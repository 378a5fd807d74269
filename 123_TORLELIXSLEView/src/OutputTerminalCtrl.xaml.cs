using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using TORLELIX.SLE.ViewModel;
using TORLELIX.SLE.View.Helpers;
using System.Windows.Controls.Primitives;

namespace TORLELIX.SLE.View
{
    /// <summary>
    /// Interaction logic for OutputTerminalCtrl.xaml
    /// </summary>
    public partial class OutputTerminalCtrl : UserControl
    {
        #region constructors

        /// <summary>
        /// Constructor
        /// </summary>
        public OutputTerminalCtrl()
        {
            InitializeComponent();
            // AddHandler on the inner combo box catches every selection change of the output
            // selector.
            outputSelectorCtrl.ioComboBox.AddHandler(Selector.SelectionChangedEvent,
                                                     new SelectionChangedEventHandler(OnSelectionChanged));
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="vm">OutputTerminalVM</param>
        /// <param name="editorCtrl">SafetyEditorCtrl on which the ctrl resides</param>
        public OutputTerminalCtrl(OutputTerminalVM vm, SafetyEditorCtrl editorCtrl)
            : this()
        {
            // Dependencies are injected before Editor is set. Editor stays null here until the
            // next line runs.
            InjectDependencies(vm);
            Editor = editorCtrl;
        }
        #endregion

       #region #properties 

        // Find valid input pin inside this shape
        private FBInputPinCtrl InputPinCtrl
        {
            get
            {
                return inputPinCtrl;
            }
        }

        /// <summary>
        /// Editor control on which this FB Ctrl resides
        /// </summary>
        private SafetyEditorCtrl Editor { get; set; }

        private SafetyEditorVM editorVM_ = null;
        /// <summary>
        /// Resolved lazily from the view model's parent and cached. This needs vm_ to be injected
        /// first.
        /// </summary>
        private SafetyEditorVM EditorVM
        {
            get {
                if (editorVM_ == null)
                {
                    editorVM_ = (vm_.VMParent as SafetyEditorVM);
                }
                return editorVM_; 
            }
        }

        /// <summary>
        /// Function block control associated with this terminal
        /// </summary>
        public FunctionBlockCtrl AssociatedFBCtrl { get; set; }

        /// <summary>
        /// Safety logic editor hosting this terminal
        /// </summary>
        public SafetyEditorCtrl SafetyLogicEditor { get; set; }

        private TerminalVMBase vm_ = null;
        
        #endregion

        #region public methods
        /// <summary>
        /// Init the view based on passed in view model for this control
        /// </summary>
        /// <param name="vm"></param>
        public void InjectDependencies(OutputTerminalVM vm)
        {
            vm_ = vm;
            DataContext = vm;
            // The handler is removed again in OnOutputTerminalVMDeleted.
            vm_.DeleteEvent += OnOutputTerminalVMDeleted;
            outputSelectorCtrl.InjectDependencies(vm);
            InputPinCtrl.InjectDependencies(vm.PinVM);
        }
        #endregion

        #region public methods

        /// <summary>
        /// Ctrl has been selected by the mouse. Inform vm.
        /// </summary>
        public void OnSelected()
        {
            InputPinCtrl.OnSelected();
        }

        /// <summary>
        /// Update the anchor point of the child pin
        /// </summary>
        /// <param name="safetyEditorCtrl"></param>
        public void UpdateAnchorPoint(SafetyEditorCtrl safetyEditorCtrl)
        {
            InputPinCtrl.UpdateAnchorPoint(safetyEditorCtrl);
        }
        #endregion
            
        #region private methods
        /// <summary>
        /// Nothing happens unless SafetyLogicEditor is set. A null SelectedItem on the view model
        /// counts as a placeholder and adds no extra terminal. A real selection asks the editor to
        /// add another output terminal for the associated block.
        /// </summary>
        private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (SafetyLogicEditor != null)
            {
                bool IsPlaceHolder = false;
                if (vm_ != null)
                {
                    IsPlaceHolder = (vm_.SelectedItem == null);
                }
                if (!IsPlaceHolder)
                {
                    SafetyLogicEditor.AddAdditionalOutputTerminal(inputPinCtrl, AssociatedFBCtrl);
                }
            }
        }

        /// <summary>
        /// Anchor point is computed only after load, once layout gives the pin its real position.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            UpdateAnchorPoint(Editor);
        }

        private void UserControl_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // set selected control in editor 
            EditorVM.SelectedVM = vm_;
            // Marked handled so the mouse-up does not bubble to parent controls.
            e.Handled = true;
        }

        /// <summary>
        /// Called when Output terminal VM is deleted
        /// </summary>
        /// <param name="sender">Deleted VM</param>
        private void OnOutputTerminalVMDeleted(VMBase sender)
        {
            // Unsubscribes first, so a repeated delete event does not run removal twice.
            if (vm_ != null)
            {
                vm_.DeleteEvent -= OnOutputTerminalVMDeleted;
            }

            if (Editor != null)
            {
                Editor.RemoveTerminalIOConfig(this);
            }
        }
        #endregion
    }   
}
