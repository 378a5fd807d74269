/*
 * A slider that raises the bubbling ValueFinishedChange routed event once per finished change.
 * During a thumb drag the event is held back and raised when the drag completes, with the value
 * from the start of the drag as the old value. Any other change, including one set from code,
 * raises it at once. For example, dragging from 10 through many values to 40 gives a single event
 * with old 10 and new 40.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace BRIROTO.GUI.InfoControls.DpiInfoControls
{
    /// <summary>
    /// Interaction logic for SliderEx.xaml
    /// </summary>
    public partial class SliderEx : Slider
    {
        #region --- Events handling ---
        /// <summary>
        /// Fires after value changed is finished, like toggling reverse control, etc.
        /// Useful for scenarios where multiple same operations occur one after another.
        /// </summary>
        public event RoutedPropertyChangedEventHandler<double> ValueFinishedChange
        {
            add { AddHandler(ValueChangeFinishedEvent, value); }
            remove { RemoveHandler(ValueChangeFinishedEvent, value); }
        }
        public static readonly RoutedEvent ValueChangeFinishedEvent =
            EventManager.RegisterRoutedEvent("ValueFinishedChange", RoutingStrategy.Bubble,
            typeof(RoutedPropertyChangedEventHandler<double>), typeof(SliderEx));
        #endregion --- Events handling ---

        /// <summary>
        /// True from thumb drag start until completion; OnValueChanged checks it to suppress
        /// intermediate events.
        /// </summary>
        private bool m_dragging;
        private double m_oldValue;

        public SliderEx()
        {
            InitializeComponent();
        }

        #region --- Overrides ---

        /// <summary>
        /// Remembers the value at the start of a thumb drag.
        /// </summary>
        protected override void OnThumbDragStarted(DragStartedEventArgs e)
        {
            // Set before the base call so that value changes during the drag are suppressed.
            m_dragging = true;
            m_oldValue = Value;
            base.OnThumbDragStarted(e);
        }

        protected override void OnThumbDragCompleted(DragCompletedEventArgs e)
        {
            // The flag is cleared after the base handler, so a value change raised inside that
            // handler is not reported on its own.
            base.OnThumbDragCompleted(e);
            m_dragging = false;
            RoutedPropertyChangedEventArgs<double> arg = new RoutedPropertyChangedEventArgs<double>(m_oldValue, Value, ValueChangeFinishedEvent);
            arg.Source = this;
            RaiseEvent(arg);
        }

        protected override void OnValueChanged(double oldValue, double newValue)
        {
            base.OnValueChanged(oldValue, newValue);
            if (!m_dragging)
            {
                RoutedPropertyChangedEventArgs<double> arg = new RoutedPropertyChangedEventArgs<double>(oldValue, newValue, ValueChangeFinishedEvent);
                arg.Source = this;
                RaiseEvent(arg);
            }
        }

        #endregion --- Overrides ---
    }
}
