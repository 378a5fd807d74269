/*
 * Shows one task's progress as a single WPF list row and follows the task's start/stop, progress,
 * cancel and error events. These events may arrive on any thread, so each handler moves its
 * control updates onto m_mainContext, which is the task manager's MainContext or else a GUI-thread
 * invoker. A reported error is kept in m_replyResponse until it is answered through the info
 * button, Cancel, AbortError or RetryError. ErrorEncounteredEnd then writes the answer, clears the
 * field and tells the task data that the user handled it. After each start/stop event the owning
 * ProgressWindowWpf is told, so it can relabel its close button and auto-close.
 */
using System;
using System.Drawing.Imaging;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using BRIROTO.BasicObjects;
using ElnoVan;
using BRIROTO.GUI.Utilities.Properties;
namespace BRIROTO.GUI.Utilities
{
    /// <summary>
    /// Interaction logic for ProgressItem.xaml
    /// </summary>
    public partial class ProgressItem : UserControl
    {
        /// <summary>
        /// Context that runs every control update; the constructor replaces it with the task
        /// manager's MainContext when a task manager exists.
        /// </summary>
        ThreadInvoker m_mainContext;

        public ITask Task { get; private set; }
        public bool ShowOnlyOneLineDescription { get; set; }

        public ResultInfo CurrentResult { get; private set; }
        internal string ErrorQuestion { get; set; }
        internal ProgressWindowWpf Owner { get; set; }
        /// <summary>
        /// Error reply that is waiting for the user's answer; it is null when no error is pending.
        /// </summary>
        ReplyResponseMessage m_replyResponse;

        /// <summary>
        /// Captures the invoker of the constructing thread as the default main context.
        /// </summary>
        internal ProgressItem()
        {
            InitializeComponent();
            m_mainContext = ThreadInvoker.Current;
        }

        /// <summary>
        /// Subscribes to the task's error, start/stop, progress and cancel events, then chooses the
        /// main context and draws the initial state.
        /// </summary>
        public ProgressItem(ITask task)
            : this()
        {
            Task = task;

            // allow task to notify us of a I exception
            task.TaskData.ErrorOccurred += ErrorEncountered;
            CurrentResult = ResultInfo.GetSuccessResult();
            progressTitle.Text = task.Title;
            deviceImage.Source = task.Image.GetImageSource( ImageFormat.Png);
            task.StartStop += task_StartStop;
            task.TaskData.ProgressTask.Update += TaskUpdate;
            task.TaskData.ProgressTask.CancelEvent += Task_CancelEvent;

            // A task without an image takes no space in the row.
            if (deviceImage.Source.IsNull())
                deviceImage.Visibility = Visibility.Collapsed;

            if (task.TaskManager.IsNotNull())
                m_mainContext = task.TaskManager.MainContext;

            // When the task manager has no context, the invoker of the current thread is used, and
            // it must be able to invoke or the constructor throws.
            if (m_mainContext.IsNull())
            {
                var current = ThreadInvoker.Current;
                if (!current.CanInvoke)
                    throw new InvalidOperationException("Constructor must be called on GUI thread.");
                m_mainContext = current; // just grab normal system context
            }

            // Replays the task's last start/stop event, so a row created for a task that is
            // already running or finished shows its current state at once.
            task_StartStop(null, task.LastEvent);
        }

        private void info_Click(object sender, RoutedEventArgs e)
        {
            ShowError_GUI();
        }

        /// <summary>
        /// Answers a pending error through the reply dialog; with no pending error, it shows
        /// CurrentResult if that result is an error.
        /// </summary>
        private void ShowError_GUI()
        {
            // Read into a local because the abort, retry and cancel paths can clear the field
            // while the dialog is open.
            var replyResponse = m_replyResponse;
            if (replyResponse.IsNotNull())
            {
                if (Task.TaskManager.IsNotNull())
                    Task.TaskManager.ShowReplyError(replyResponse, Task.ErrorQuestion
                        , Task.AllowIgnoreError, Task.RetryAbortTask);
                else
                    TaskManager.ShowReplyError(replyResponse, Task.ErrorQuestion
                        , Task.AllowIgnoreError, null);
                
                // A reply that is still a NonResult leaves the row and the pending reply
                // unchanged.
                if (replyResponse.Reply is NonResult)
                    return; // user had response, or auto-response handled

                // Colours the bar by the chosen reply before ending the error: green for success,
                // reset to zero for cancel, red otherwise.
                if (replyResponse.Reply.IsSuccess)
                    progressBar1.Foreground = Brushes.Green;
                else if (replyResponse.Reply.IsCanceled)
                    progressBar1.Value = 0;
                else
                    progressBar1.Foreground = Brushes.Red;

                ErrorEncounteredEnd(replyResponse.Reply);
                return;
            }
            if (Task.TaskManager.IsNotNull())
                Task.TaskManager.ShowIfError(CurrentResult, true);
            else
                TaskManager.ShowIfError(CurrentResult, null, true);
        }

        private void Success_Click(object sender, RoutedEventArgs e)
        {
            if (Owner.IsNotNull())
                Owner.RemoveItem_GUI( this);
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            // While the task is still running, the row switches to its canceling state; once the
            // task has ended, the click only removes the row. In both cases the task is asked to
            // cancel.
            if (!Task.LastEvent.IsEnding)
                Cancel_GUI();
            else if (Owner.IsNotNull())
                Owner.RemoveItem_GUI( this);

            Task.CancelTask();
        }

        public void Cancel()
        {
            Task.CancelTask();
            // Cancels the task first, then updates the row on the main context with a 30-second
            // timeout; CancelAll_GUI in the owner window calls this for every row.
            m_mainContext.TryThreadInvoke(TimeSpan.FromSeconds(30), new Action(Cancel_GUI)); // wait for cancel
        }

        private void Cancel_GUI()
        {
            cancelActionButton.IsEnabled = false;
            progressDescription.Text = Properties.Resources.cancelingLabel;

            // Also answers any pending error reply with a canceled result.
            ErrorEncounteredEnd(ResultInfo.GetCanceledResult());
        }

        private void Task_RetryAbort(object sender, RetryAbortEventArgs e)
        {
            if (e.Retry)
                RetryError();
            else
                AbortError(e.AbortResult);
        }

        private void ErrorEncountered(object sender, EventArgs<TaskErrorInfo> response)
        {
            // Stored before switching threads, so ShowError_GUI and the abort and retry methods
            // can answer this reply.
            m_replyResponse = response.Value.ErrorReply;
            response.Value.UserWillHandle = true; // let them know the user sees the problem
            response.Value.ErrorReply.ResultInfo.ErrorMessage.UserInformedOfError = true;

            // Queued with BeginThreadInvoke rather than the waiting TryThreadInvoke, so this
            // handler does not wait for the GUI thread.
            m_mainContext.BeginThreadInvoke( new Action<TaskErrorInfo>(ErrorEncountered_GUI), response.Value);
        }

        private void ErrorEncountered_GUI(TaskErrorInfo response)
        {
            CurrentResult = response.ErrorReply.ResultInfo;

            progressBar1.Foreground = Brushes.Yellow;
            // For example, with Maximum 100 the threshold is 5, so a value of 3 is raised to 50.
            if (progressBar1.Value < progressBar1.Maximum / 20)
                progressBar1.Value = progressBar1.Maximum / 2; // short progress bar looks confusing: "ok, it's pretty much done" vs. if user can TELL no update in a long time.

            infoButton.IsEnabled = true;
            // Header is preferred; Message is shown only when Header is null or empty.
            string errorMessage = response.ErrorReply.ResultInfo.ErrorMessage.Header;
            if (string.IsNullOrEmpty(errorMessage))
                errorMessage = response.ErrorReply.ResultInfo.ErrorMessage.Message;
            progressDescription.Text = errorMessage;
        }

        /// <summary>
        /// Finishes error handling: writes result into the pending reply, clears the pending state
        /// and disables the info button on the main context.
        /// </summary>
        private void ErrorEncounteredEnd(ResultInfo result)
        {
            // The field is cleared after the reply is written, so a later call cannot answer the
            // same reply twice.
            var replyResponse = m_replyResponse;
            if (replyResponse.IsNotNull())
            {
                replyResponse.Reply = result;
                m_replyResponse = null;
            }
            // Reset to success so that, once the error has been answered, ShowError_GUI no longer
            // reports it.
            CurrentResult = ResultInfo.GetSuccessResult();
            Task.TaskData.UserHandledError();
            m_mainContext.TryThreadInvoke(TimeSpan.FromSeconds(20), new Action(ErrorEncounteredEnd_GUI));
        }

        private void ErrorEncounteredEnd_GUI()
        {
            infoButton.IsEnabled = false;
        }

        /// <summary>
        /// Start/stop events may come from the task's thread, so the row update runs on the main
        /// context with a 30-second timeout.
        /// </summary>
        private void task_StartStop(object sender, TaskEventArgs e)
        {
            m_mainContext.TryThreadInvoke(TimeSpan.FromSeconds(30), new Action<TaskEventArgs>(Task_StartStop_GUI), e);
        }

        /// <summary>
        /// An ending event chooses the canceled, success or error layout from the ending result;
        /// any other event resets the row to a fresh running state.
        /// </summary>
        private void Task_StartStop_GUI(TaskEventArgs e)
        {
            // must be on GUI thread if it has UI control.
            if (e.IsEnding) // if second Ending, is still ended.
            {
                var responseMessage = e.EndingResponse;
                var result = responseMessage.ResultInfo;
                CurrentResult = result;
                string label;

                if (result.IsCanceled)
                {
                    label = Properties.Resources.Canceled;
                    progressBar1.Value = 0;
                    successButton.Visibility = Visibility.Hidden;
                    cancelActionButton.Visibility = Visibility.Visible;
                    infoButton.Visibility = Visibility.Visible;
                    cancelActionButton.IsEnabled = true;
                    infoButton.IsEnabled = false;
                    // A canceled row is removed from the owner at once, while success and error
                    // rows stay until the user clicks them.
                    if (Owner.IsNotNull())
                        Owner.RemoveItem_GUI( this);
                }
                else if (result.IsSuccess)
                {
                    label = Properties.Resources.Success;
                    progressBar1.Foreground = Brushes.Green;
                    progressBar1.Value = progressBar1.Maximum;
                    successButton.Visibility = Visibility.Visible;
                    infoButton.Visibility = Visibility.Hidden;
                    cancelActionButton.Visibility = Visibility.Hidden;
                }
                else//must be error
                {
                    progressBar1.Foreground = Brushes.Red;
                    // The same rule as in ErrorEncountered_GUI: with Maximum 100, a value under 5
                    // is raised to 50.
                    if (progressBar1.Value < progressBar1.Maximum / 20)
                        progressBar1.Value = progressBar1.Maximum / 2; // short progress bar looks confusing: "ok, it's pretty much done" vs. if user can TELL no update in a long time.

                    label = result.ErrorMessage.Header;
                    if (string.IsNullOrEmpty(label))
                        label = result.ErrorMessage.Message;

                    successButton.Visibility = Visibility.Hidden;
                    cancelActionButton.Visibility = Visibility.Visible;
                    infoButton.Visibility = Visibility.Visible;
                    cancelActionButton.IsEnabled = true;
                    infoButton.IsEnabled = true;
                    // Marks the error as shown to the user, as ErrorEncountered does for errors
                    // reported while the task runs.
                    result.ErrorMessage.UserInformedOfError = true;
                }

                progressDescription.Text = label;
            }
            else
            {
                // A start clears any earlier result, so a restarted task does not keep old error
                // or success state.
                CurrentResult = ResultInfo.GetSuccessResult();
                successButton.Visibility = Visibility.Hidden;
                cancelActionButton.IsEnabled = true;
                infoButton.IsEnabled = false;
                cancelActionButton.Visibility = Visibility.Visible;
                infoButton.Visibility = Visibility.Visible;
                progressBar1.Value = 0;
                progressBar1.Foreground = Brushes.Green;
                progressDescription.Text = string.Empty;
            }
            // Lets the owner relabel its Cancel/Close button and try auto-closing after every
            // start/stop.
            if (Owner.IsNotNull())
                Owner.Item_TaskUpdated_GUI(e);
        }

        private void TaskUpdate(object sender, ProgressUpdateInfo updateInfo)
        {
            // When the caller is already on the main context, the row updates directly instead of
            // queuing an invoke.
            if (m_mainContext.RefEquals(SynchronizationContext.Current))
            {
                UpdateProgress_GUI(updateInfo);
                return;
            }
            m_mainContext.BeginThreadInvoke(new Action<ProgressUpdateInfo>(UpdateProgress_GUI), updateInfo);
        }

        private void Task_CancelEvent(object sender, EventArgs<bool> e)
        {
            // Only a false value re-enables the cancel button that Cancel_GUI disabled.
            if (!e.Value)
                m_mainContext.TryThreadInvoke(  TimeSpan.FromSeconds(20), new Action(() => cancelActionButton.IsEnabled = true));
        }

        public void UpdateProgress_GUI(ProgressUpdateInfo info)
        {
            // The info button is disabled on every update, even when the text and bar below are
            // left unchanged.
            infoButton.IsEnabled = false;
            if (Task.LastEvent.IsStarting && !Task.TaskData.ProgressTask.Cancel) // if progress bar of ended task comes in after ended info btn, do not clear it
            {
                if (ShowOnlyOneLineDescription)
                    progressDescription.Text = info.TopLevelTask;
                else
                    progressDescription.Text = info.CurrentTask;

                progressBar1.Foreground = Brushes.Green;
                // PercentDone is used as a fraction; for example, 0.42 with Maximum 100 sets the
                // bar to 42.
                progressBar1.Value = (int)(info.PercentDone * progressBar1.Maximum);
            }
        }

        #region Actions taken by custom error dialog.

        /// <summary>
        /// Can be called synchronously from callback to cause callback to return
        /// abort Reply.
        /// </summary>
        public void AbortError()
        {
            var constReplyResponse = m_replyResponse;
            if( constReplyResponse.IsNotNull() ) // if close sooner than expected this can be null
                AbortError(constReplyResponse.ResultInfo);
        }

        /// <summary>
        /// Ends the pending error with the given result on the main context.
        /// </summary>
        public void AbortError(ResultInfo result)
        {
            m_mainContext.TryThreadInvoke(TimeSpan.FromSeconds(10), new Action<ResultInfo>(AbortError_GUI), result); // wait at most 10 seconds
        }

        private void AbortError_GUI(ResultInfo result)
        {
            ErrorEncounteredEnd(result);
        }


        /// <summary>
        /// Answers the pending error with a RetryResult on the main context, with a 10-second
        /// timeout.
        /// </summary>
        public void RetryError()
        {
            m_mainContext.TryThreadInvoke(TimeSpan.FromSeconds(10), new Action(RetryError_GUI));
        }

        private void RetryError_GUI()
        {
            ErrorEncounteredEnd(new RetryResult());
        }
        #endregion
    }
}
