/*
 * A WPF control for viewing and setting a device's network reference value. It has two faces held
 * by flipper: a slider and a typed-entry box. Initialize must run first; it resolves the network
 * I/O data and creates timed updates that listen to the scaled feedback value. UpdateRanges then
 * starts those updates and loads the slider's minimum, maximum and preload value. Feedback changes
 * are handed to the UI thread and drawn as the slider's selection band. A right-click on the
 * control switches faces. The slider writes the reference when a change finishes, and the typed
 * value is written through applyButton.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using BRIROTO.StdDrive.DPI;

using ElnoVan;

using BRIROTO.GUI.Utilities;

using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.StdDrive.DPI.NetworkIo;
using BRIROTO.StdDrive.DPI.BasicParameters;

namespace BRIROTO.GUI.InfoControls.DpiInfoControls
{
    /// <summary>
    /// Interaction logic for ReferenceSelect.xaml
    /// </summary>
    public partial class ReferenceSelect : UserControl, IDisposable
    {
        private IDpiControlBar m_controlBar;
        private IDpiNetworkIo m_networkIo;
        /// <summary>
        /// The field initializer runs on the constructing thread, so UI work from timed and write
        /// callbacks is posted through this invoker.
        /// </summary>
        private ThreadInvoker m_mainInvoker = ThreadInvoker.Current;

        private TimedUpdates m_updates;
        /// <summary>
        /// Set on right-button down and cleared by the text box's right-button-up handler;
        /// OnMouseRightButtonUp flips only while it is still set.
        /// </summary>
        private bool m_handleMouseUpToSwitch;


        public ReferenceSelect()
        {
            InitializeComponent();
            Background = Brushes.Transparent;
        }

        public void Initialize(Module module)
        {
            // Uses Data_GetValue rather than a try-get. Every other member reads m_networkIo or
            // m_updates, so they all depend on this call having run.
            m_networkIo = module.Data_GetValue<IDpiNetworkIo>();
            m_controlBar = m_networkIo.ControlBar;

            m_updates = new TimedUpdates(ThreadInvoker.InfiniteTimeout, 
                                         MessagePriority.HighExpediteUi, 
                                         DataInvalidation.Invalidates, 
                                         CallbackData.MultiThreadedData, 
                                         CallbackFrequency.HalfOfTimeout);

            m_updates.ListenUpdates.Add(m_networkIo.Feedback.ScaledValue);
            // Updates are only registered here; they start in UpdateRanges and stop in Close.
            m_updates.Update += m_updates_Update;
        }

        /// <summary>
        /// Updates the ranges of the control.
        /// </summary>
        public void UpdateRanges()
        {
            flipper.Flip(FlipType.InstantSideASmallerToLargerSize);

            m_updates.StartUpdates();

            var data = m_networkIo.Reference.MinimumScaledData.LastRead;
            minLabel.Content = data.Value_String;
            refSlider.Minimum = data.Value_Real;

            data = m_networkIo.Reference.MaximumScaledData.LastRead;
            maxLabel.Content = data.Value_String;
            refSlider.Maximum = data.Value_Real;

            data = m_networkIo.Reference.PreloadScaledData.LastRead;
            // The slider starts at the preload value, not at the current reference.
            refSlider.Value = data.Value_Real;
            refSlider.ToolTip = data.Value_String;
        }

        public void Close()
        {
            m_updates.StopUpdates();
        }

        #region --- Events ---

        /// <summary>
        /// Handles the Update event of the m_updates control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="BRIROTO.DataModel.TimedUpdateEventArgs"/> instance containing the event data.</param>
        void m_updates_Update(object sender, TimedUpdateEventArgs e)
        {
            foreach (var update in e.CurrentUpdates)
            {
                // Can only be the scaled feedback value change event
                if (update.DataSource.RefEquals(m_networkIo.Feedback.ScaledValue))
                {
                    m_mainInvoker.BeginThreadInvoke(UpdateFeedbackValue, update);
                }
            }
        }

        private void UpdateFeedbackValue(TimedUpdateInfo update)
        {
            double newValue = update.Data.Value_Real;
            var sliderMin = refSlider.Minimum;
            // With a non-negative range, a negative feedback is mirrored so the band stays inside
            // the slider. For example, minimum 0 and feedback -30 gives a band from 0 to 30, while
            // minimum -100 and feedback -30 gives -30 to 0.
            if (sliderMin >= 0)
                newValue = Math.Abs(newValue);
            // The band always runs between zero and the feedback value, on whichever side of zero
            // that value lies.
            double leftEquivalent = Math.Min(newValue, 0);
            double rightEquivalent = Math.Max(newValue, 0);
            refSlider.SelectionStart = leftEquivalent;
            refSlider.SelectionEnd = rightEquivalent;
        }

        private void UpdateSliderValue()
        {
            // Reads the last value this client wrote rather than a fresh device read, so the
            // slider shows the entry just accepted.
            var refData = (KindredData)m_networkIo.Reference.ScaledValue.LastWritten;
            refSlider.Value = refData.Value_Real;
            refSlider.ToolTip = refData.Value_String;
        }

        private void typeValueTextBox_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            // When this runs before the release reaches OnMouseRightButtonUp, clearing the flag
            // keeps a right-click inside the text box from flipping the control.
            m_handleMouseUpToSwitch = false;
        }

        protected override void OnMouseRightButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseRightButtonDown(e);

            m_handleMouseUpToSwitch = true;
        }

        protected override void OnMouseRightButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseRightButtonUp(e);

            if (m_handleMouseUpToSwitch)
            {
                // While side A is showing, the text box is filled with the last written reference
                // before the flip.
                if (flipper.ShowingSideA)
                {
                    typeValueTextBox.Text = m_networkIo.Reference.ScaledValue.LastWritten.Value_String;
                }

                flipper.Flip();
            }
        }

        private void refSlider_ValueChangeFinished(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // A disabled control sends no write for a finished slider change.
            if (!IsEnabled) return;

            // Written through the control bar's owner with no callback. The tooltip is then
            // rebuilt locally from the slider value instead of from a device reply.
            m_controlBar.Owner.Reference.ScaledValue.BeginWrite(refSlider.Value, MessagePriority.CommandRequest, null, null);
            refSlider.ToolTip = m_networkIo.Reference.GetFullScaledData(new DpiReal((float) refSlider.Value), false, DateTime.UtcNow).Value_String;
        }

        public void Dispose()
        {
            // Skips disposal when Initialize never created the updates.
            if (m_updates.IsNotNull())
            {
                m_updates.Dispose();
            }
        }

        private void typeValueTextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            
        }

        private void applyButton_Click(object sender, RoutedEventArgs e)
        {
            // The button stays disabled until ApplyCallback runs, so the typed text cannot be sent
            // twice while a write is pending.
            applyButton.IsEnabled = false;
            m_networkIo.Reference.ScaledValue.BeginWrite(typeValueTextBox.Text, null, MessagePriority.CommandRequest, typeValueTextBox.Text, ApplyCallback);
        }

        private void ApplyCallback(ResponseMessage<KindredData<DpiParameterData>> response)
        {
            // The response may arrive off the UI thread, so the button and flipper changes are
            // posted through the main invoker.
            m_mainInvoker.BeginThreadInvoke
                (new Response<KindredData<DpiParameterData>>
                     (
                         r =>
                         {
                             applyButton.IsEnabled = true;
                             if (r.ResultInfo.IsSuccess)
                             {
                                 // On success the slider picks up the newly written value and the
                                 // control cross-fades back. On failure the error is shown and the
                                 // typed text stays for correction.
                                 UpdateSliderValue();
                                 flipper.Flip(FlipType.CrossFadeSideAToSideB);
                             }
                             else
                                 TaskManager.ShowIfError(r.ResultInfo,
                                                         Win32WindowWrapper.CurrentProcessWindow);
                         }
                     )
                     , response);
        }

        private void cancelButton_Click(object sender, RoutedEventArgs e)
        {
            // Discards the typed text by reloading the last written value into the slider and
            // flipping back.
            UpdateSliderValue();
            flipper.Flip(FlipType.CrossFadeSideAToSideB);
        }

        #endregion
    }
}
