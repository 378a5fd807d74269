/*
 * Two-sided control for viewing and setting a drive's scaled reference. Initialize binds it to a
 * module's network IO and builds a TimedUpdates listener on the feedback value; it must run before
 * UpdateRanges, Close or any handler. Side A holds a slider whose range comes from the reference
 * limits and whose selection band tracks live feedback, and releasing the slider writes the
 * reference. A right click flips sides; the typed value is written with Apply or dropped with
 * Cancel, and both return to side A.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using ElnoVan;
using BRIROTO.GUI.Utilities;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.ActionButton;
using BRIROTO.StdDrive.DSI;

namespace BRIROTO.GUI.InfoControls.DsiInfoControls {
    /// <summary>
    /// Interaction logic for ReferenceSelect.xaml
    /// </summary>
    public partial class ReferenceSelect : UserControl, IDisposable {        
        ThreadInvoker m_mainInvoker = ThreadInvoker.Current;
        IDsiControlBar m_controlBar;
        IDsiDriveNetworkIo m_networkIo;
        TimedUpdates m_updates;
        bool m_handleMouseUpToSwitch;

        public ReferenceSelect() {
           InitializeComponent();

           // Trick to make wpf control count as solid object. Otherwise right click down isn't registered.
           Background = Brushes.Transparent;
        }

        public void Initialize(Module module) {
            m_networkIo = module.Data_GetValue<IDsiDriveNetworkIo>();
            m_controlBar = m_networkIo.ControlBar;
            // The listener waits without a timeout and reports any change from cached data.
            // UpdateRanges starts it and Close stops it.
            m_updates = new TimedUpdates(ThreadInvoker.InfiniteTimeout, MessagePriority.Low, DataInvalidation.MarkedInvalid, CallbackData.CachedOnly, CallbackFrequency.AnyChange);
            m_updates.ListenUpdates.Add(m_networkIo.Feedback.ScaledValue);            
 
            m_updates.Update += m_updates_Update;
        }

        public void UpdateRanges() {
            // Always opens on the slider side. The slider starts at the preload value's last read,
            // not at the live reference.
            flipper.Flip(FlipType.SideA);
            m_updates.StartUpdates();

            KindredData minValue = m_networkIo.Reference.MinimumScaledData;
            minLabel.Content = minValue.Value_String;
            refSlider.Minimum = minValue.Value_Real;

            KindredData maxValue = m_networkIo.Reference.MaximumScaledData;
            maxLabel.Content = maxValue.Value_String;
            refSlider.Maximum = maxValue.Value_Real;

            KindredData currentValue = m_networkIo.Reference.PreloadScaledValue.LastRead;
            refSlider.Value = currentValue.Value_Real;
            refSlider.ToolTip = currentValue.Value_String;
        }

        public void Close() {
            m_updates.StopUpdates();
        }

        void m_updates_Update(object sender, TimedUpdateEventArgs e) {
            foreach (var update in e.CurrentUpdates) {
                // Only updates whose source is the feedback value are forwarded, each in its own
                // invoke onto the UI thread.
                if (update.DataSource.RefEquals(m_networkIo.Feedback.ScaledValue)) {
                    m_mainInvoker.BeginThreadInvoke(UpdateFeedbackValue, update);
                }
            }
        }

        void UpdateFeedbackValue(TimedUpdateInfo e) {
            double value = e.Data.Value_Real;

            // This is a hack to deal with floating point precision issues after conversion.
            if (refSlider.Minimum >= 0)
                value = Math.Abs(value);

            // The selection band spans from zero to the feedback on whichever side it lies: -3.5
            // gives -3.5..0, and 2 gives 0..2.
            double selectionStart = Math.Min(value, 0);
            double selectionEnd = Math.Max(value, 0);
            refSlider.SelectionStart = selectionStart;
            refSlider.SelectionEnd = selectionEnd;
        }

        void UpdateSliderValue() {
            // Uses the last value written rather than a fresh read, so no device request is made.
            var writtenValue = m_networkIo.Reference.ScaledValue.LastWritten;

            refSlider.Value = writtenValue.Value_Real;
            refSlider.ToolTip = writtenValue.Value_String;
        }

        private void typeValueTextBox_MouseRightButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            // Clearing the flag here stops OnMouseRightButtonUp from flipping when this handler
            // runs first.
            m_handleMouseUpToSwitch = false;
        }

        protected override void OnMouseRightButtonDown(MouseButtonEventArgs e) {
            base.OnMouseRightButtonDown(e);
            m_handleMouseUpToSwitch = true;
        }

        protected override void OnMouseRightButtonUp(MouseButtonEventArgs e) {
            base.OnMouseRightButtonUp(e);


            // Flips only when a right button press reached OnMouseRightButtonDown and the flag was
            // not cleared since.
            if (m_handleMouseUpToSwitch) {
                if (flipper.ShowingSideA) {
                    // Before leaving side A, the text box is filled with the last written
                    // reference so editing starts from it.
                    typeValueTextBox.Text = m_networkIo.Reference.ScaledValue.LastWritten.Value_String;
                }

                flipper.Flip();
            }
        }

        private void refSlider_ValueChangeFinished(object sender, RoutedPropertyChangedEventArgs<double> e) {
            // A disabled control ignores slider changes and writes nothing.
            if (!IsEnabled)
                return;

            m_controlBar.Owner.Reference.ScaledValue.BeginWrite(
                new DsiScaledValue(refSlider.Value, m_networkIo.Reference.Descriptor.ParameterType, m_networkIo.Reference.Descriptor.ScaleDivisor),
                MessagePriority.High, null, null);

            // The tooltip text is built locally from the slider value rather than from the write's
            // result.
            var scaledData = (KindredData)((IDsiParameterItem)m_networkIo.Reference).GetFullScaledData(refSlider.Value, DateTime.MinValue);

            refSlider.ToolTip = scaledData.Value_String;
        }

        public void Dispose() {
            if (m_updates.IsNotNull())
                m_updates.Dispose();
        }

        private void typeValueTextBox_PreviewTextInput(object sender, TextCompositionEventArgs e) {
        }

        private void applyButton_Click(object sender, RoutedEventArgs e) {
            // Stays disabled until ApplyCallback runs, so repeated clicks cannot start overlapping
            // writes.
            applyButton.IsEnabled = false;
            m_networkIo.Reference.ScaledValue.BeginWrite(typeValueTextBox.Text, MessagePriority.High, typeValueTextBox.Text, ApplyCallback);
        }

        void ApplyCallback(ResponseMessage<KindredData<DsiScaledValue>> response) {
            // The response is handled on the UI thread. The button is re-enabled whether or not
            // the write succeeded, and only success returns to the slider side.
            m_mainInvoker.BeginThreadInvoke((Response<KindredData<DsiScaledValue>>)(r => {
                applyButton.IsEnabled = true;

                if (r.ResultInfo.IsSuccess) {
                    UpdateSliderValue();
                    flipper.Flip(FlipType.SideA);
                }
                else {
                    TaskManager.ShowIfError(r.ResultInfo, Win32WindowWrapper.CurrentProcessWindow);
                }
            }), response);
        }

        private void cancelButton_Click(object sender, RoutedEventArgs e) {
            // Cancel discards the typed text and resets the slider to the last written value.
            UpdateSliderValue();
            flipper.Flip(FlipType.SideA);
        }
    }
}
