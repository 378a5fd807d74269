/*
 * Slider that raises one ValueFinishedChange routed event per finished change. The event fires
 * once at the end of a thumb drag, and right away for any change made without dragging, such as
 * keyboard, track clicks or code setting Value.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace BRIROTO.GUI.InfoControls.DsiInfoControls {
    /// <summary>
    /// Interaction logic for SliderEx.xaml
    /// </summary>
    public partial class SliderEx : Slider {
        public static readonly RoutedEvent ValueChangeFinishedEvent;
        double m_oldValue;
        bool m_dragging;

        static SliderEx() {
            // Registered as a bubbling event under the same name as the CLR event below, so
            // ancestors can handle it.
            ValueChangeFinishedEvent = EventManager.RegisterRoutedEvent("ValueFinishedChange", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<Double>), typeof(SliderEx));            
        }

        public SliderEx() {
            InitializeComponent();        
        }

        public event RoutedPropertyChangedEventHandler<double> ValueFinishedChange {
            add {
                AddHandler(ValueChangeFinishedEvent, value);
            }
            remove {
                RemoveHandler(ValueChangeFinishedEvent, value);
            }
        }

        protected override void OnThumbDragStarted(DragStartedEventArgs e) {
            // Set before the base call, so value changes during the drag are held back by
            // OnValueChanged.
            m_dragging = true;
            m_oldValue = Value;

            base.OnThumbDragStarted(e);
        }

        protected override void OnThumbDragCompleted(DragCompletedEventArgs e) {
            base.OnThumbDragCompleted(e);

            m_dragging = false;

            // The old value is the one from drag start, so dragging from 10 through 12 to 15 gives
            // one event with 10 and 15. A drag that ends where it began still raises it, with both
            // values equal.
            RoutedPropertyChangedEventArgs<double> args = new RoutedPropertyChangedEventArgs<double>(m_oldValue, Value, ValueChangeFinishedEvent);
            args.Source = this;
            RaiseEvent(args);
        }

        protected override void OnValueChanged(double oldValue, double newValue) {            
            base.OnValueChanged(oldValue, newValue);

            if (!m_dragging) {
                RoutedPropertyChangedEventArgs<double> args = new RoutedPropertyChangedEventArgs<double>(oldValue, newValue, ValueChangeFinishedEvent);
                args.Source = this;
                RaiseEvent(args);
            }
        }
    }
}
