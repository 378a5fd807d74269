using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using TORLELIX.SLE.Interfaces;
using TORLELIX.SLE.View.Helpers;
using TORLELIX.SLE.ViewModel;

namespace TORLELIX.SLE.View
{
    /// <summary>
    /// The empty place of a block on the canvas; highlighted where the next block goes.
    /// </summary>
    public class FunctionTargetCtrl : Border
    {
        private bool highlighted_;

        public FunctionTargetCtrl()
        {
            BorderThickness = new Thickness(1);
            BorderBrush = Brushes.LightGray;
            Background = Brushes.White;
        }

        public bool Highlighted
        {
            get { return highlighted_; }
            set
            {
                highlighted_ = value;
                BorderBrush = value ? Brushes.DodgerBlue : Brushes.LightGray;
                Background = value ? Brushes.AliceBlue : Brushes.White;
            }
        }
    }

    /// <summary>
    /// One row of a lane: shows its target while empty, or the block placed in it.
    /// </summary>
    public class FunctionContainer : UserControl
    {
        private readonly FunctionTargetCtrl target_;
        private readonly Grid grid_ = new Grid();

        public delegate void RemoveFunctionBlockEventHandler(FunctionContainer sender);

        /// <summary>
        /// Raised when the block in the container is removed.
        /// </summary>
        public event RemoveFunctionBlockEventHandler RemoveFunctionBlockEvent;

        public FunctionContainer(SafetyFunctionLane lane, FunctionTargetCtrl target, int instanceIndex)
        {
            SafetyFunctionTag = lane;
            InstanceIndex = instanceIndex;
            target_ = target;
            grid_.Children.Add(target);
            Content = grid_;
        }

        public SafetyFunctionLane SafetyFunctionTag { get; private set; }

        public int InstanceIndex { get; private set; }

        public FunctionBlockCtrl FunctionBlock { get; private set; }

        /// <summary>
        /// Free for a new block: no block in it and not taken by a block of another container.
        /// </summary>
        public bool IsAvailable
        {
            get { return FunctionBlock == null && Visibility == Visibility.Visible; }
        }

        public bool Highlighted
        {
            get { return target_.Highlighted; }
            set { target_.Highlighted = value; }
        }

        public void AddFunctionBlockCtrl(FunctionBlockCtrl fbCtrl)
        {
            FunctionBlock = fbCtrl;
            target_.Visibility = Visibility.Collapsed;
            grid_.Children.Add(fbCtrl);
        }

        public void RemoveFunctionBlockCtrl()
        {
            if (FunctionBlock == null)
            {
                return;
            }
            grid_.Children.Remove(FunctionBlock);
            FunctionBlock = null;
            target_.Visibility = Visibility.Visible;
            if (RemoveFunctionBlockEvent != null)
            {
                RemoveFunctionBlockEvent(this);
            }
        }

        /// <summary>
        /// A container hidden by a block spanning several rows shows again when that block goes.
        /// </summary>
        public void OnAssociatedFBRemoved(FunctionContainer sender)
        {
            Visibility = Visibility.Visible;
            sender.RemoveFunctionBlockEvent -= OnAssociatedFBRemoved;
        }
    }

    /// <summary>
    /// Raised when another target is highlighted: its lane and row.
    /// </summary>
    public class HighlightTargetChangedEventArgs : RoutedEventArgs
    {
        public HighlightTargetChangedEventArgs(RoutedEvent routedEvent, object source, SafetyFunctionLane lane, int instanceIndex)
            : base(routedEvent, source)
        {
            Lane = lane;
            InstanceIndex = instanceIndex;
        }

        public SafetyFunctionLane Lane { get; private set; }

        public int InstanceIndex { get; private set; }
    }

    /// <summary>
    /// An output pin of a block: the connect point is at its right edge.
    /// </summary>
    public class FBOutputPinCtrl : FBPinCtrl
    {
        public FBOutputPinCtrl(IOPinVMBase vm)
            : base(vm)
        {
            Content = new Grid();
        }

        public float BranchLengthPercent
        {
            get { return vm_ is OutputPinVM ? ((OutputPinVM)vm_).BranchLengthPercent : 0; }
            set
            {
                if (vm_ is OutputPinVM)
                {
                    ((OutputPinVM)vm_).BranchLengthPercent = value;
                }
            }
        }

        public override Point GetConnectPoint()
        {
            if (ActualHeight == 0)
            {
                UpdateLayout();
            }
            return new Point(ActualWidth - 1, ActualHeight / 2 - 1);
        }
    }

    /// <summary>
    /// An input terminal beside the SMF lane: the I/O item chooser and the pin its line starts at.
    /// </summary>
    public class InputTerminalCtrl : UserControl
    {
        private readonly InputTerminalVM vm_;
        private readonly FBOutputPinCtrl pinCtrl_;

        public InputTerminalCtrl(InputTerminalVM vm, SafetyEditorCtrl editorCtrl)
        {
            vm_ = vm;
            DataContext = vm;
            var panel = new StackPanel { Orientation = Orientation.Horizontal };
            var selector = new TextCustomizableCombobox { MinWidth = 80 };
            selector.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("TerminalList"));
            selector.SetBinding(Selector.SelectedItemProperty, new Binding("SelectedItem") { Mode = BindingMode.TwoWay });
            panel.Children.Add(selector);
            pinCtrl_ = new FBOutputPinCtrl(vm.PinVM);
            panel.Children.Add(pinCtrl_);
            Content = panel;
            vm.DeleteEvent += sender => editorCtrl.RemoveTerminalIOConfig(this);
        }

        public void UpdateAnchorPoint(SafetyEditorCtrl editorCtrl)
        {
            pinCtrl_.UpdateAnchorPoint(editorCtrl);
        }
    }

    /// <summary>
    /// A line between two pins, drawn through the points of its view model.
    /// </summary>
    public class ConnectLine : Canvas
    {
        public ConnectLine(ConnectLineVM vm, SafetyEditorCtrl editorCtrl)
        {
            DataContext = vm;
            var line = new Polyline { StrokeThickness = 1 };
            foreach (ConnectLinePointVM point in vm.VMPoints)
            {
                line.Points.Add(new Point(point.XPos, point.YPos));
            }
            line.SetBinding(Shape.StrokeProperty, new Binding("LineColor"));
            Children.Add(line);
            vm.DeleteEvent += sender => editorCtrl.drawingCanvas.Children.Remove(this);
        }
    }

    /// <summary>
    /// A text that turns into a text box for editing while IsInEditMode is set; Enter or leaving
    /// it ends the edit.
    /// </summary>
    public class EditableTextBlock : ContentControl
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(
            "Text", typeof(string), typeof(EditableTextBlock), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static readonly DependencyProperty IsInEditModeProperty = DependencyProperty.Register(
            "IsInEditMode", typeof(bool), typeof(EditableTextBlock), new PropertyMetadata(false, OnIsInEditModeChanged));

        private readonly TextBlock textBlock_ = new TextBlock();

        public EditableTextBlock()
        {
            textBlock_.SetBinding(TextBlock.TextProperty, new Binding("Text") { Source = this });
            Content = textBlock_;
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public bool IsInEditMode
        {
            get { return (bool)GetValue(IsInEditModeProperty); }
            set { SetValue(IsInEditModeProperty, value); }
        }

        private static void OnIsInEditModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (EditableTextBlock)d;
            if (!(bool)e.NewValue)
            {
                control.Content = control.textBlock_;
                return;
            }
            var box = new TextBox { Text = control.Text };
            box.LostFocus += (s, a) => control.EndEdit(box);
            box.KeyDown += (s, a) => { if (a.Key == Key.Enter) { control.EndEdit(box); } };
            control.Content = box;
            box.Focus();
            box.SelectAll();
        }

        private void EndEdit(TextBox box)
        {
            if (IsInEditMode)
            {
                Text = box.Text;
                IsInEditMode = false;
            }
        }
    }

    /// <summary>
    /// An I/O item chooser whose choice can be cleared (the button beside it).
    /// </summary>
    public class NullableSelectorCtrl : UserControl
    {
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(
            "ItemsSource", typeof(System.Collections.IEnumerable), typeof(NullableSelectorCtrl),
            new PropertyMetadata(null, (d, e) => ((NullableSelectorCtrl)d).ioComboBox.ItemsSource = (System.Collections.IEnumerable)e.NewValue));

        public NullableSelectorCtrl()
        {
            var grid = new Grid();
            NameScope.SetNameScope(grid, new NameScope());
            grid.ColumnDefinitions.Add(new ColumnDefinition());
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            ioComboBox = new TextCustomizableCombobox();
            grid.Children.Add(ioComboBox);
            grid.RegisterName("ioComboBox", ioComboBox);
            ClearSelectionButton = new Button { Content = "x" };
            Grid.SetColumn(ClearSelectionButton, 1);
            grid.Children.Add(ClearSelectionButton);
            Content = grid;
        }

        public TextCustomizableCombobox ioComboBox { get; private set; }

        public Button ClearSelectionButton { get; private set; }

        public System.Collections.IEnumerable ItemsSource
        {
            get { return (System.Collections.IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        /// <summary>
        /// Chooses among the terminal's I/O items.
        /// </summary>
        public void InjectDependencies(TerminalVMBase vm)
        {
            DataContext = vm;
            SetBinding(ItemsSourceProperty, new Binding("TerminalList"));
            ioComboBox.SetBinding(Selector.SelectedItemProperty, new Binding("SelectedItem") { Mode = BindingMode.TwoWay });
        }
    }

    /// <summary>
    /// Chooser of a multi-function terminal as test source A, B or C (SelectorType).
    /// </summary>
    public class MultiFunctionTerminalSelectorCtrl : UserControl
    {
        public MultiFunctionTerminalSelectorCtrl()
        {
            ioComboBox = new TextCustomizableCombobox();
            Content = ioComboBox;
        }

        public TextCustomizableCombobox ioComboBox { get; private set; }

        /// <summary>
        /// The test source the chosen terminal serves.
        /// </summary>
        public EmbededTerminalType SelectorType { get; set; }
    }

    /// <summary>
    /// A window for trying the online display without a device: it lists the editor's blocks
    /// and switches the fault state of the chosen one.
    /// </summary>
    public class OnlineMonitorSimulatorWnd : Window
    {
        public OnlineMonitorSimulatorWnd(SafetyEditorVM editorVM)
        {
            Title = "Online monitor simulator";
            Width = 300;
            Height = 300;
            var list = new ListBox { ItemsSource = editorVM.FBVMList, DisplayMemberPath = "DisplayedInstanceID" };
            list.MouseDoubleClick += (s, e) =>
            {
                var fbVm = list.SelectedItem as FunctionBlockVM;
                if (fbVm != null)
                {
                    fbVm.IsFault = !fbVm.IsFault;
                }
            };
            Content = list;
        }
    }
}
