/*
 * Base view for a function block pin. It adds a filled circle to whatever content panel the
 * control receives and binds the circle's fill and the control's cursor to the pin view model. The
 * view model is held both in vm_ and as the DataContext, and subscribing to its state changes
 * renames the control for automated testing. Clicks and anchor updates take the connect point from
 * GetConnectPoint, translate it into editor coordinates and hand it to the view model, so a
 * derived pin only needs to override that method.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Input;
using TORLELIX.SLE.View.Helpers;
using TORLELIX.SLE.ViewModel;
using TORLELIX.SLE.Interfaces;
using System.Windows.Controls;

namespace TORLELIX.SLE.View
{
    /// <summary>
    /// Pin user control
    /// </summary>
    public class FBPinCtrl : UserControl
    {
        #region private members

        /// <summary>
        /// Used for the circle's width and height, and by derived pins to size their labels.
        /// </summary>
        protected const int PinDiameterPixels = 10;
        private Ellipse ellipse_ = null;
        private SafetyEditorCtrl editor_ = null;
        protected IOPinVMBase vm_ = null;

        #endregion

        #region constructor

        /// <summary>
        /// Constructor, inject dependency
        /// </summary>
        /// <param name="vm"></param>
        public FBPinCtrl()
            : this(null)
        {
        }

        public FBPinCtrl(IOPinVMBase vm)
        {
            InjectDependencies(vm);
        }

        #endregion

        #region private properties

        private SafetyEditorCtrl Editor
        {
            get
            {
                // The editor is found by walking up the visual tree on first use and then cached.
                // If none is found the field stays null and the search runs again next time.
                if (editor_ == null)
                {
                    editor_ = UIHelper.FindVisualParent<SafetyEditorCtrl>(this);
                }
                return editor_;
            }
        }
        #endregion

        #region public properties
        /// <summary>
        /// Property: AnchorPoint
        /// </summary>
        public Point AnchorPoint
        {
            get
            {
                return _anchorPoint;
            }
            set
            {
                _anchorPoint = value;
                // The point is copied into the view model as well, so a view model must be
                // injected before this is set.
                vm_.AnchorPointX = value.X;
                vm_.AnchorPointY = value.Y;
            }
        }
        private Point _anchorPoint;

        #endregion

        #region Overrides

        protected override void OnContentChanged(object oldContent, object newContent)
        {
            base.OnContentChanged(oldContent, newContent);

            // This fixed blue is only the first fill; the PinBackground binding set just after
            // replaces it.
            Color c = (Color)ColorConverter.ConvertFromString("#007DFF");
            SolidColorBrush scb = new SolidColorBrush(c);
            ellipse_ = new Ellipse
            {
                Width = PinDiameterPixels,
                Height = PinDiameterPixels,
                Stroke = Brushes.Transparent,
                Fill = scb
            };
            (newContent as IAddChild).AddChild(ellipse_);
            // The bindings need ellipse_ to exist, so they can only be applied after this override
            // has created it.
            SetDataBindings();
        }

        public void InjectDependencies(IOPinVMBase pinVM)
        {
            // DataContext is assigned even when the view model is null. The state-change
            // subscription is made only for a non-null view model.
            this.DataContext = pinVM;
            vm_ = pinVM;
            if (vm_ != null)
            {
                vm_.StateChangedEventHandler += VM_StateChanged;
            }
        }

        public IOPinVMBase ViewModel
        {
            get
            {
                return vm_;
            }
        }

        public IOPinState State
        {
            get
            {
                // Reads straight from the view model, so it needs one to be injected.
                return vm_.State;
            }
        }
        
        protected override void OnMouseUp(MouseButtonEventArgs e)
        {
            OnSelected();
            // The bindings are re-applied on every mouse release, as well as on hover.
            SetDataBindings();

            base.OnMouseUp(e);
            // Only left-button releases are marked handled, which keeps them from bubbling to
            // parent controls. Other buttons continue to propagate.
            if(e.ChangedButton == MouseButton.Left)
                e.Handled = true;
        }

        #endregion

        /// <summary>
        /// Called when the control has been selected
        /// </summary>
        public void OnSelected()
        {
            // The connect point is in the pin's own coordinates; translating it against the editor
            // gives the position the view model receives.
            Point pt = this.TranslatePoint(GetConnectPoint(), Editor);
            vm_.OnClicked(pt.X, pt.Y);
        }

        /// <summary>
        /// Child UI control should override if needed.
        /// </summary>
        /// <returns></returns>
        public virtual Point GetConnectPoint()
        {
            // The default is (0, 0), the control's top-left corner.
            Point pt = new Point();
            return pt;
        }

        public void UpdateAnchorPoint(SafetyEditorCtrl safetyEditorCtrl)
        {
            // Uses the same translation as OnSelected, but against the editor passed in rather
            // than the cached one.
            Point pt = this.TranslatePoint(GetConnectPoint(), safetyEditorCtrl);
            AnchorPoint = pt;
        }
        public void SetDataBindings()
        {

            // Pin colour
            Binding binding = new Binding("PinBackground");
            // Replaces the initial fill, so the colour then follows the view model's
            // PinBackground.
            ellipse_.SetBinding(Ellipse.FillProperty, binding);

           // Mouse Cursor
            Binding cursorbinding = new Binding("IsValidPin");
            // The converter turns IsValidPin into the cursor shown over the pin.
            cursorbinding.Converter = new CursorStyleConverter();
            this.SetBinding(UserControl.CursorProperty,cursorbinding);
        }

       protected override void OnMouseEnter(MouseEventArgs e)
        {
            SetDataBindings();

            base.OnMouseEnter(e);
        }

        public void VM_StateChanged(object sender, EventArgs e)
        {
            if (!String.IsNullOrWhiteSpace(this.Name))
            {
                // Only names that contain the prefix are renamed. The text before the prefix is
                // kept, and the prefix and everything after it are replaced by the string for the
                // current state.
                int index = this.Name.IndexOf(AutoTestHelper.FBPinStatePropertyPrefix);
                if (index != -1)
                {
                    string perfixName = this.Name.Substring(0, index);
                    perfixName += AutoTestHelper.GetIOPinStateString(this.State);
                    this.Name = perfixName;
                }
            }
        }
    }   
}
