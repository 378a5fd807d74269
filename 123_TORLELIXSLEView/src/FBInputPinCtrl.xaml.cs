/*
 * Input pin view for a function block, built on the base pin that draws a filled circle. When the
 * pin's view model is an SMFInputPinVM, it adds a text label bound to InputPinLabel beside the
 * circle. It reports its connect point at the left edge, near the vertical middle. The base
 * override runs first and adds the circle, so the label goes into the second of two new grid
 * columns.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Markup;
using System.Windows.Data;
using TORLELIX.SLE.ViewModel;

namespace TORLELIX.SLE.View
{
    /// <summary>
    /// Interaction logic for FBInputPinCtrl.xaml
    /// </summary>
    public partial class FBInputPinCtrl : FBPinCtrl
    {
        #region constructors

        /// <summary>
        /// Constructor
        /// </summary>
        public FBInputPinCtrl()
            : this(null)
        {
        
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="vm">IOPinVMBase</param>
        public FBInputPinCtrl(IOPinVMBase vm) : base(vm)
        {
            InitializeComponent();
        }

        #endregion

        #region public methods

        /// <summary>
        /// Get connect point        
        /// </summary>
        /// <returns>Point</returns>
        public override Point GetConnectPoint()
        {
            if (this.ActualHeight == 0)
            {
                // A zero ActualHeight means no layout pass has run yet. Forcing one here stops the
                // point from collapsing to (1, -1).
                UpdateLayout();
            }
            // One pixel in from the left and one pixel above the middle: an ActualHeight of 10
            // gives (1, 4).
            Point pt = new Point(1, this.ActualHeight / 2 - 1);
            return pt;
        }

        #endregion

        #region overrides

        protected override void OnContentChanged(object oldContent, object newContent)
        {
            // The base adds the circle and its bindings before the label is placed.
            base.OnContentChanged(oldContent, newContent);

            InputPinVM pinVM = vm_ as InputPinVM;
            // The view model is read as InputPinVM and then tested for SMFInputPinVM. Only SMF
            // input pins get the label; every other pin, or a null view model, shows just the
            // circle.
            if (pinVM as SMFInputPinVM != null)
            {
                Grid panel = (newContent as Grid);
                panel.ColumnDefinitions.Add(new ColumnDefinition());
                panel.ColumnDefinitions.Add(new ColumnDefinition());

                // FB label 
                inputType_ = new TextBlock();
                // Matches the label height to the circle diameter so the two line up in the row.
                inputType_.Height = PinDiameterPixels;
                Grid.SetColumn(inputType_, 1);
                inputType_.FontFamily = new FontFamily("Segoe UI");
                inputType_.FontSize = 10.0;
                inputType_.Margin = new Thickness(0, 0, 0, 0);
                (newContent as IAddChild).AddChild(inputType_);

                // The path is resolved against the DataContext, which the base constructor set to
                // the view model.
                SetDataBindings();
            }
            
        }
        #endregion

        #region private methods
        private void SetDataBindings()
        {
            Binding textBinding = new Binding("InputPinLabel");
            inputType_.SetBinding(TextBlock.TextProperty, textBinding);
        }
        #endregion
        /// <summary>
        /// Created only for SMF input pins; it stays null otherwise.
        /// </summary>
        private TextBlock inputType_;
    }
}
