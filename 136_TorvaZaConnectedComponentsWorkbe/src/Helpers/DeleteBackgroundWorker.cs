/*
 * Deletes the checked files in the file search result from the device's memory card on a
 * background thread. It reports progress and a final status to ManageFactoryViewModel. The
 * constructor wires the three BackgroundWorker events, so a caller only needs to call
 * RunWorkerAsync. Do_Work mounts a file management object over a CIP pipe transport and deletes
 * each checked file while the device is online, a memory card is present and no cancel is pending.
 * It counts each successful delete. RunWorker_Completed turns a cancel, an exception or the
 * success count into a message, then disposes the worker, which unhooks the events and disposes
 * the file management object.
 */
using System;
using System.Linq;
using System.ComponentModel;
using System.Reflection;

namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.Helpers
{
  /// <summary>
  /// This is the background-worker for deleting the checked files from the device's memory card
  /// This class inherits from the background worker class and it always runs on a seperate thread away from the UI thread.
  /// </summary>
  public class DeleteBackgroundWorker : BackgroundWorker
  {
    /// <summary>
    /// Created on each run in Do_Work and disposed in Dispose; null if the run never got that far.
    /// </summary>
    private TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel.FileManagementObject _fileManagementObject;
	private ManageFactoryViewModel ViewModel;
    /// <summary>
    /// Count of successful deletes, also passed to ReportStatus when the run completes.
    /// </summary>
    private int CurrentDeleteFileCount;
    private int TotalDeleteFileCount;
    /// <summary>
    /// Holds the latest status text, used both for progress messages and for the final message.
    /// </summary>
    private string UploadDeleteProgress;

	#region constructor

		public DeleteBackgroundWorker(ManageFactoryViewModel vm)
		{
			this.ViewModel = vm;
			this.WorkerReportsProgress = true;
			this.WorkerSupportsCancellation = true;
			this.DoWork += new DoWorkEventHandler(Do_Work);
			this.ProgressChanged += new ProgressChangedEventHandler(Progress_Changed);
			this.RunWorkerCompleted += new RunWorkerCompletedEventHandler(RunWorker_Completed);
		}

	#endregion constructor

	#region loggers

    static SELDALOR.Logger.CCWLogger logger;
    protected static SELDALOR.Logger.CCWLogger Logger
    {
      get
      {
        if (logger == null)
          logger = SELDALOR.Logger.CCWLogger.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        return logger;
      }
    }

	 #endregion loggers

	 #region background worker

	 /// <summary>
	 /// This method will delete the checked files from the device
	 /// </summary>
	 /// <param name="sender"></param>
	 /// <param name="e"></param>
    private void Do_Work(object sender, DoWorkEventArgs e)
    {
      System.Collections.ObjectModel.ObservableCollection<DLGRCPFileViewModel> nested = ViewModel.GetFileSearchResult();
      
      // If the device is offline or the result is null, nothing runs, and completion reports full
      // success for 0 of 0 because 0 < 0 is false.
      if (ViewModel.IsOnline &&
        ( (nested != null)))
      {
        try
        {

          // Resets the progress bar to 0 before any delete.
          this.ReportProgress(0);
          
          this.CurrentDeleteFileCount = 0;

          _fileManagementObject = new TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel.FileManagementObject(new TELVEVIO.Protocol.CIP.PipeTransportDriver());
          _fileManagementObject.Mount();
          
          // The total is the number of checked files; for example, 3 checked out of 10 listed
          // gives 3.
          this.TotalDeleteFileCount =  nested.Where(x => x.IsChecked == true).ToList().Count;

          var filteredItems = nested.Where(x => x.IsChecked == true).ToList();

          foreach (DLGRCPFileViewModel DLGRCPFileViewModel in filteredItems)
          {
              // Checked before every file. A cancel, going offline or removing the card stops the
              // deletes, but the loop still visits the remaining files and sets Cancel for each
              // one.
              if (this.CancellationPending == false && ViewModel.IsOnline && ViewModel.IsMemoryCardPresent)
              {
                // Sets this worker thread's UI culture so the localized message below uses the
                // application's language.
                System.Threading.Thread.CurrentThread.CurrentUICulture = CCWUtilities.ThreadCultureUtil.CurrentThreadCulture.GetCurrentUICultureInfo();
                
                // Shows the count already deleted, so the first message reads 0 of the total.
                UploadDeleteProgress = string.Format(SELDALOR.Micro800.Globalization.PresentationAndUIRes.ManageDatalog_DeletingMessage, CurrentDeleteFileCount, TotalDeleteFileCount);

                ViewModel.ReportStatus(UploadDeleteProgress, false, 0);

                // When DeleteFile returns false, the count and progress are skipped and the file
                // is not added to the delete collection, so the run ends as a partial delete.
                if (_fileManagementObject.DeleteFile(DLGRCPFileViewModel.File))
                {
                  this.CurrentDeleteFileCount++;
                  ViewModel.AddFileInDeleteCollection(DLGRCPFileViewModel);

                  // Percent done by successful deletes; for example, 2 of 3 gives (int)66.67 = 66.
                  // The total is at least 1 here because a file was just deleted.
                  int progressPercentage = (int)((this.CurrentDeleteFileCount * 100.0) / this.TotalDeleteFileCount);
                  this.ReportProgress(progressPercentage);
                }
              }
              else
              {
                e.Cancel = true;
              }
            }
        }
        catch (System.Exception ex)
        {
          Logger.Error(ex.Message);
          // An exception stored as Result makes the completion handler report failure.
          e.Result = ex;
          // Only sets CancellationPending; the run ends anyway when this handler returns.
          this.CancelAsync();
        }
      }
    }

	 /// <summary>
	 /// This method will change the progress bar on the UI to show the amount of files deleted from the device.
	 /// </summary>
	 /// <param name="sender"></param>
	 /// <param name="e"></param>
    private void Progress_Changed(object sender, ProgressChangedEventArgs e)
    {
        // Raised through the synchronization context captured when the worker started, and
        // forwards the percentage to the view model.
        ViewModel.ReportProgress(e.ProgressPercentage);
    }

    /// <summary>
    /// This method will display the file delete result.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
	 private void RunWorker_Completed(object sender, RunWorkerCompletedEventArgs e)
    {
      // A cancel takes priority: a run stopped by the checks above shows the cancelled message
      // even if some files were deleted.
      if (e.Cancelled)
      {
        UploadDeleteProgress = string.Format(SELDALOR.Micro800.Globalization.PresentationAndUIRes.ManageDatalog_OperationCancelled, SELDALOR.Micro800.Globalization.PresentationAndUIRes.ManageDatalog_DeleteButtonCaption);
      }
      else
      {
        // Do_Work sets Result only to an exception, so a non-null Result means the run failed.
        if ((e.Result != null) || (e.Error != null))
        {
          UploadDeleteProgress = string.Format(SELDALOR.Micro800.Globalization.PresentationAndUIRes.ManageDatalog_Unsuccessful, SELDALOR.Micro800.Globalization.PresentationAndUIRes.ManageDatalog_DeleteButtonCaption);
          ViewModel.SetProgressBarColor(System.Windows.Media.Brushes.Red);
        }
        else
        {
          if (e.Cancelled == false)
          {
            // Fewer successes than checked files reports a partial delete; for example, 2 of 3
            // when one DeleteFile returned false.
            if (this.CurrentDeleteFileCount < this.TotalDeleteFileCount)
            {
              UploadDeleteProgress = string.Format(SELDALOR.Micro800.Globalization.PresentationAndUIRes.ManageLog_PartialDelete, this.CurrentDeleteFileCount, this.TotalDeleteFileCount);
              ViewModel.SetProgressBarColor(System.Windows.Media.Brushes.Red);
            }
            else
            {
              UploadDeleteProgress = string.Format(SELDALOR.Micro800.Globalization.PresentationAndUIRes.ManageDatalog_Successful, SELDALOR.Micro800.Globalization.PresentationAndUIRes.ManageDatalog_DeleteButtonCaption);
            }
          }
        }
      }

      // Sends the final message and the success count for every outcome, before the worker is
      // disposed.
      ViewModel.ReportStatus(UploadDeleteProgress, true, this.CurrentDeleteFileCount);

     // Free the memory
      base.Dispose();
    }

	 /// <summary>
	 /// Reached through base.Dispose at completion. It unhooks the three handlers and disposes the
	 /// file management object if a run created one.
	 /// </summary>
	 protected override void Dispose(bool disposing)
	 {
		 if (disposing)
		 {
			 // clean the event handler
			 this.DoWork -= new DoWorkEventHandler(Do_Work);
			 this.ProgressChanged -= new ProgressChangedEventHandler(Progress_Changed);
			 this.RunWorkerCompleted -= new RunWorkerCompletedEventHandler(RunWorker_Completed);

			 if (_fileManagementObject != null)
			 {
				 _fileManagementObject.Dispose();
			 }
		 }
		 base.Dispose(disposing);
	 }

	 #endregion background worker
  }
}
