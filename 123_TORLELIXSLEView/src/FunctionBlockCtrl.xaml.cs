using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.ComponentModel;
using TORLELIX.SLE.ViewModel;
using TORLELIX.SLE.View.Helpers;
using System.Collections.Generic;
using System.Linq;
using TORLELIX.SLE.Interfaces;
using System.Reflection;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace TORLELIX.SLE.View
{
    /// <summary>
    /// Interaction logic for FunctionBlockCtrl.xaml
    /// </summary>
    public partial class FunctionBlockCtrl : UserControl
    {
        /// <summary>
        /// The input pins list
        /// </summary>
        /// <value>
        /// The input pins list
        /// </value>
        public List<FBInputPinCtrl> InputPinsList
        {
            get { return inputPinsList_; }
        }

        /// <summary>
        /// The output pins list
        /// </summary>
        /// <value>
        /// The output pins list
        /// </value>
        public List<FBOutputPinCtrl> OutputPinsList
        {
            get { return outputPinsList_; }
        }

        /// <summary>
        /// Bottom margin only, so consecutive pins in a container are spaced 20 units apart
        /// vertically.
        /// </summary>
        private readonly Thickness PinCtrlMargin = new Thickness(0, 0, 0, 20);
        private List<FBInputPinCtrl> inputPinsList_ = new List<FBInputPinCtrl>();
        private List<FBOutputPinCtrl> outputPinsList_ = new List<FBOutputPinCtrl>();
        private SafetyEditorCtrl editor_;
        private FunctionBlockVM vm_;


        /// <summary>
        /// Gets or sets the parameters config control.
        /// </summary>
        /// <value>
        /// The parameters config control.
        /// </value>
        private ParamsConfigUIBase ParamsConfigCtrl { get; set; }

        private string paramsConfigUIDesc_ = string.Empty;

        #region Construtors
        /// <summary>
        /// Chains through the single-argument constructor with a null view model;
        /// InjectDependencies dereferences it, so this path throws unless that changes.
        /// </summary>
        private FunctionBlockCtrl() : this(null) { }
        /// <summary>
        /// Initializes a new instance of the <see cref="FunctionBlockCtrl"/> class.
        /// </summary>
        public FunctionBlockCtrl(FunctionBlockVM vm)
            : this(vm, null)
        {
            
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FunctionBlockCtrl"/> class.
        /// </summary>
        /// <param name="vm">The vm.</param>
        /// <param name="editorCtrl">The editor control.</param>
        public FunctionBlockCtrl(FunctionBlockVM vm, SafetyEditorCtrl editorCtrl)
        {
            InitializeComponent();

            // Initialize notify event listeners.
            editor_ = editorCtrl;
            // Must run after InitializeComponent, because setting the pin counts adds controls to
            // FbHeaderCtrl's containers.
            InjectDependencies(vm);
        }
        #endregion

        /// <summary>
        /// Gets the safety editor CTRL.
        /// </summary>
        /// <value>
        /// The safety editor CTRL.
        /// </value>
        private SafetyEditorCtrl Editor
        {
            get
            {
                if (editor_ == null)
                {
                    // Found lazily from the visual tree when no editor was passed in; stays null
                    // until the control is placed under a SafetyEditorCtrl.
                    editor_ = UIHelper.FindVisualParent<SafetyEditorCtrl>(this);
                }

                return editor_;
            }
        }

        /// <summary>
        /// Initializes the dependencies and assignes the required data to the VM.
        /// </summary>
        /// <param name="fbVM">The fb vm.</param>
        public void InjectDependencies(FunctionBlockVM fbVM)
        {
            // Only InstanceIndex is guarded; the lines below dereference fbVM, so a null view
            // model throws there.
            if (fbVM != null)
            {
                InstanceIndex = fbVM.InstanceID;
            }
            
            DataContext = fbVM;
            vm_ = fbVM;
            // Handlers are added without removal, so calling this twice with the same view model
            // subscribes them twice.
            vm_.DeleteEvent += FunctionBlockVM_DeleteFunctionBlockEvent;
            vm_.RenameEvent += FunctionBlockVM_RenameFunctionBlockEvent;

            // Setting InputPinCount fires ChangeInputPinCount, which builds pins from
            // vm_.InputPinVMs; vm_ must be assigned first.
            InputPinCount = fbVM.InputPinCount;
            OutputPinCount = fbVM.OutputPinCount;
            ParamsConfigUIDesc = fbVM.ParamsConfigUIDesc;

            // The binding source is the DataContext set above, so later changes to the view
            // model's InputPinCount add or remove pins here.
            Binding binding = new Binding()
            {
                Path = new PropertyPath(nameof(InputPinCount)),
                Mode = BindingMode.TwoWay
            };
            SetBinding(InputPinCountProperty, binding);
        }

        /// <summary>
        /// Gets the safety function vm.
        /// </summary>
        /// <value>
        /// The safety function vm.
        /// </value>
        public FunctionBlockVM ViewModel
        {
            get { return vm_; }
        }

        #region Properties

        // These properties are handled by the dependency properties as from the editor.

        #region InputPinCount
        public static readonly DependencyProperty InputPinCountProperty = DependencyProperty.Register(nameof(InputPinCount), typeof(int), typeof(FunctionBlockCtrl), new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, InputPinCountPropertyChanged));

        /// <summary>
        /// Gets or sets the input pin count.
        /// </summary>
        /// <value>
        /// The input pin count.
        /// </value>
        public int InputPinCount
        {
            get { return (int)GetValue(InputPinCountProperty); }
            set { SetValue(InputPinCountProperty, value); }
        }

        private static void InputPinCountPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs arg)
        {
            // The is-check already rejects null; the callback only forwards the new count to the
            // instance.
            if (sender != null && sender is FunctionBlockCtrl)
            {
                FunctionBlockCtrl fbCtrl = sender as FunctionBlockCtrl;
                int newValue = (int)arg.NewValue;
                fbCtrl.ChangeInputPinCount(newValue);
            }
        }

        /// <summary>
        /// Changes the input pin count.
        /// </summary>
        /// <param name="newCount">The new input pin count.</param>
        private void ChangeInputPinCount(int newCount)
        {
            // Equal counts do nothing; otherwise pins are trimmed from the end or appended from
            // the view model.
            if (InputPinsList.Count != newCount)
            {
                if (InputPinsList.Count > newCount)
                {
                    DecreaseInputCount(newCount);
                }

                else
                {
                    IncreaseInputCount(newCount);
                }

                // Refresh the control layout.
                UpdateLayout();
            }
        }

        /// <summary>
        /// Increases the input pin on the logic block by the specified count.
        /// </summary>
        /// <param name="newValue">The new value.</param>
        private void IncreaseInputCount(int newValue)
        {
            int currentCount = InputPinsList.Count;
            // Example: 2 existing pins and a new value of 5 add pins for view model indexes 2, 3
            // and 4.
            int toBeAdded = newValue - currentCount;

            for (int i = 0; i < toBeAdded; i++)
            {
                // Requires vm_.InputPinVMs to hold at least newValue entries, or the indexer
                // throws.
                InputPinVM inputPinVM = vm_.InputPinVMs[i + currentCount];
                FBInputPinCtrl pin = new FBInputPinCtrl(inputPinVM);
                pin.Margin = PinCtrlMargin;
                FbHeaderCtrl.inputPinContainer.Children.Add(pin);
                InputPinsList.Add(pin);

                // Anchor points are recomputed after each added pin, only for the standard lane,
                // and only once the control is loaded under an editor.
                if (FunctionLane == SafetyFunctionLane.Standard && IsLoaded && Editor != null)
                {
                    UpdateAnchorPoints(Editor);
                }
            }

            // Re-applies the block name so the new pins receive their indexed names.
            SetName(Name);
        }

        /// <summary>
        /// Decreases the input pin on the logic block by the specified count.
        /// </summary>
        /// <param name="newValue">The new value.</param>
        private void DecreaseInputCount(int newValue)
        {
            int currentCount = InputPinsList.Count;
            // Keeps the first newValue pins; example: 5 pins and a new value of 2 remove indexes 2
            // to 4.
            List<FBInputPinCtrl> pinsToBeRemoved = InputPinsList.GetRange(newValue, currentCount - newValue);

            int inputCount = InputPinsList.Count;
            for (int i = 0; i < inputCount - newValue; i++)
            {
                InputPinsList.Remove(pinsToBeRemoved[i]);
                FbHeaderCtrl.inputPinContainer.Children.Remove(pinsToBeRemoved[i]);
                pinsToBeRemoved[i] = null;
            }
        }

        /// <summary>
        /// Bounds are checked against InputPinCount rather than the list length; a negative index
        /// is not checked.
        /// </summary>
        public FBInputPinCtrl GetInputPinCtrl(int index)
        {
            FBInputPinCtrl inputPinCtrl = null;

            if (InputPinCount > index)
            {
                inputPinCtrl = InputPinsList[index];
            }

            return inputPinCtrl;
        }

        public FBOutputPinCtrl GetOutputPinCtrl(int index)
        {
            FBOutputPinCtrl outputPinCtrl = null;

            if (OutputPinCount > index)
            {
                outputPinCtrl = OutputPinsList[index];
            }

            return outputPinCtrl;
        }
        #endregion

        #region OutputPinCount
        /// <summary>
        /// Sets the output pin count.
        /// </summary>
        /// <value>
        /// The output pin count.
        /// </value>
        public int OutputPinCount
        {
            get { return OutputPinsList.Count; }

            // Only appends pins for view model indexes 0 to value-1 and never removes any, so it
            // expects an empty list and is only called once from InjectDependencies.
            private set
            {
                for (int i = 0; i < value; i++)
                {
                    // Get the corresponding output pin view model.
                    OutputPinVM outputPinVM = vm_.OutputPinVMs[i];

                    FBOutputPinCtrl pin = new FBOutputPinCtrl(outputPinVM);
                    pin.Margin = PinCtrlMargin;

                    FbHeaderCtrl.outputPinContainer.Children.Add(pin);
                    OutputPinsList.Add(pin);
                }

                SetName(Name);
            }
        }
        #endregion

        #region ParamsConfigUIDesc
        /// <summary>
        /// Sets the parameters configuration user controls description.
        /// </summary>
        /// <value>
        /// The parameters configuration user controls description.
        /// </value>
        private string ParamsConfigUIDesc
        {
            get { return paramsConfigUIDesc_; }

            set
            {
                // Equals is called on the stored value, which starts empty, so a null description
                // skips loading and only reaches the collapse check.
                if (!paramsConfigUIDesc_.Equals(value))
                {
                    paramsConfigUIDesc_ = value;
                    if (!string.IsNullOrWhiteSpace(value))
                    {
                        LoadParamsConfigUI(value);
                    }
                }

                // Runs even when the value is unchanged, so an empty or whitespace description
                // always keeps the parameter panel collapsed.
                if(string.IsNullOrWhiteSpace(value))
                {
                    ParamsConfigExpander.Visibility = Visibility.Collapsed;
                }
            }
        }
        #endregion
        
        #region InstanceIndex
        /// <summary>
        /// Gets or sets the index.
        /// </summary>
        /// <value>
        /// The index.
        /// </value>
        public int InstanceIndex { get; set; }
        #endregion

        #region BranchLengthPercent
        /// <summary>
        /// Pushed to every output pin view model when it changes; the equality check avoids
        /// redundant updates.
        /// </summary>
        private float branchLengthPercent_;

        /// <summary>
        /// Gets or sets the branch length percent.
        /// </summary>
        /// <value>
        /// The branch length percent.
        /// </value>
        public float BranchLengthPercent
        {
            get { return branchLengthPercent_; }

            set
            {
                if (branchLengthPercent_ != value)
                {
                    branchLengthPercent_ = value;
                    vm_.OutputPinVMs.ForEach(pin =>
                    {
                        pin.BranchLengthPercent = branchLengthPercent_;
                    });
                }
            }
        }
        #endregion

        #region FunctionLane
        /// <summary>
        /// Gets the function lane.
        /// </summary>
        /// <value>
        /// The function lane.
        /// </value>
        public SafetyFunctionLane FunctionLane
        {
            get { return vm_.FunctionLane; }
        }
        #endregion

        #region EditorVM
        private SafetyEditorVM editorVM_;

        /// <summary>
        /// Gets the editor vm.
        /// </summary>
        /// <value>
        /// The editor vm.
        /// </value>
        private SafetyEditorVM EditorVM
        {
            get
            {
                // Resolved once from the view model's parent and cached; stays null while the
                // parent is not a SafetyEditorVM.
                if (editorVM_ == null && vm_ != null)
                {
                    editorVM_ = vm_.VMParent as SafetyEditorVM;
                }

                return editorVM_;
            }
        }
        #endregion
        #endregion

        /// <summary>
        /// Loads the parameters configuration UI.
        /// </summary>
        /// <param name="paramsUIClassName">Class name of the parameters UI.</param>
        /// <exception cref="System.ArgumentException">The specified parameters configuration description is not correct - {paramsUIClassName}</exception>
        private void LoadParamsConfigUI(string paramsUIClassName)
        {
            // Find the params config UI type.
            Type paramsConfigUIType = Assembly.GetExecutingAssembly().GetType(paramsUIClassName);

            if (paramsConfigUIType == null)
            {
                throw new ArgumentException(string.Format("The specified parameters configuration description is not correct - {0}", paramsUIClassName));
            }

            // Create the parameters configuration control.
            object[] paramters = new object[] { this };

            // The type needs a constructor taking this control; a type that is not a
            // ParamsConfigUIBase yields null and leaves the panel unchanged.
            ParamsConfigCtrl = Activator.CreateInstance(paramsConfigUIType, paramters) as ParamsConfigUIBase;

            if (ParamsConfigCtrl != null)
            {
                ParamsConfigCtrl.InjectDependencies(this.ViewModel.ParamsConfigVM);
                paramsConfigUIStackPnl.Children.Add(ParamsConfigCtrl);
                ParamsConfigExpander.Visibility = Visibility.Visible;
                // A successfully loaded parameter panel is shown and marked expanded in the view
                // model.
                vm_.IsExpand = true;
            }
        }

        #region Icon
        public static readonly DependencyProperty IconProperty = DependencyProperty.Register(nameof(Icon), typeof(ImageSource), typeof(FunctionBlockCtrl), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender, IconPropertyChangedCallback));

        /// <summary>
        /// Gets or sets the icon.
        /// </summary>
        /// <value>
        /// The icon.
        /// </value>
        public ImageSource Icon
        {
            get { return (ImageSource)GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }

        private static void IconPropertyChangedCallback(DependencyObject sender, DependencyPropertyChangedEventArgs arg)
        {
            if (sender != null && sender is FunctionBlockCtrl)
            {
                FunctionBlockCtrl fbCtrl = sender as FunctionBlockCtrl;
                // Forwards the icon to the header image so it tracks the property.
                fbCtrl.FbHeaderCtrl.fbImage.Source = (arg.NewValue as ImageSource);
            }
        }
        #endregion

        #region Event Handlers

        /// <summary>
        /// Handles the Collapsed event of the Expander control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void Expander_Collapsed(object sender, RoutedEventArgs e)
        {
            if (EditorVM != null)
            {
                EditorVM.SelectedVM = vm_;
            }
        }

        /// <summary>
        /// Handles the Expanded event of the Expander control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void Expander_Expanded(object sender, RoutedEventArgs e)
        {
            if (EditorVM != null)
            {
                EditorVM.SelectedVM = vm_;
            }
        }

        /// <summary>
        /// Handles the MouseUp event of the userControl control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="MouseButtonEventArgs"/> instance containing the event data.</param>
        private void UserControl_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // EditorVM is not null-checked here, unlike the expander handlers.
            EditorVM.SelectedVM = vm_;

            // A right click with editing enabled stays unhandled so the event can continue
            // routing, which lets the context menu open; every other click is marked handled.
            if (e.ChangedButton == MouseButton.Right && vm_.IsEditEnabled)
            {

            }
            else
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Handles the Click event of the rename menu item control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void RenameMenuItem_Click(object sender, RoutedEventArgs e)
        {
            FbHeaderCtrl.fbCategoryTextBlock.IsInEditMode = true;
        }
        #endregion

        /// <summary>
        /// Delete this function block.
        /// </summary>
        /// <param name="sender">The sender.</param>
        public void FunctionBlockVM_DeleteFunctionBlockEvent(VMBase sender)
        {
            // Removes the control from the editor canvas first, then the view model from the
            // editor view model; both Editor and EditorVM must be available.
            Editor.RemoveFunctionBlock(this);
            EditorVM.RemoveFunctionBlockVM(vm_);
        }

        public void FunctionBlockVM_RenameFunctionBlockEvent(VMBase sender)
        {
            // Open up the editor window to allow the user to edit the text.
            FbHeaderCtrl.fbCategoryTextBlock.IsInEditMode = true;
        }

        /// <summary>
        /// Updates the anchor points'[es].
        /// </summary>
        /// <param name="editor">The editor.</param>
        public void UpdateAnchorPoints(SafetyEditorCtrl editor)
        {
            // Anchors are in editor coordinates, so they have to be recomputed whenever the block
            // moves or its pins change.
            BranchLengthPercent = editor.GetBranchLengthPercent(this);
            foreach (FBInputPinCtrl inputPinCtrl in InputPinsList)
            {
                Point inputPinPoint = inputPinCtrl.TranslatePoint(inputPinCtrl.GetConnectPoint(), editor);
                inputPinCtrl.AnchorPoint = inputPinPoint;
            }

            foreach (FBOutputPinCtrl outputPinCtrl in OutputPinsList)
            {
                Point outputPinPoint = outputPinCtrl.TranslatePoint(outputPinCtrl.GetConnectPoint(), editor);
                outputPinCtrl.AnchorPoint = outputPinPoint;
            }

            foreach (OutputPinVM pinVM in vm_.OutputPinVMs)
            {
                EditorVM.UpdateBranchPoint(pinVM);
            }

            // Branch points are refreshed after all anchor points are set, outputs first, then
            // inputs.
            foreach (InputPinVM pinVM in vm_.InputPinVMs)
            {
                EditorVM.UpdateBranchPoint(pinVM);
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Anchors can only be translated once the control is loaded into the editor's visual
            // tree.
            UpdateAnchorPoints(Editor);
        }

        /// <summary>
        /// Sets the name of the SAFE block and set name for all of its pin(s).
        /// </summary>
        /// <param name="name">The name to be set for the SAFE block.</param>
        public void SetName(string name)
        {
            // Set logic block's name
            Name = name;

            // Set name for logic block's input pins
            foreach (FBInputPinCtrl pin in InputPinsList)
            {
                // Example: block "R1_C2", input index 0, state S1 gives "R1_C2_P0_S1". Input and
                // output pins share this format, so their names can coincide.
                pin.Name = string.Format(AutoTestHelper.FBPinNameFormat, Name, InputPinsList.IndexOf(pin), AutoTestHelper.GetIOPinStateString(pin.State));
            }

            // Set name for logic block's output pins
            foreach (FBOutputPinCtrl pin in this.OutputPinsList)
            {
                pin.Name = string.Format(AutoTestHelper.FBPinNameFormat, Name, OutputPinsList.IndexOf(pin), AutoTestHelper.GetIOPinStateString(pin.State));
            }
        }
    }
}
