/*
 * Runs the window that copies a firmware package to an SD card. The user picks a card, then a
 * catalog entry, then a revision. Each choice is written into the shared SdCardViewModel, which is
 * the window's DataContext. Transfer first runs ProduceError as a free-space and presence check,
 * then copies the files on a BackgroundWorker that reports progress and status text. Completion or
 * cancellation unlocks the controls again. FirmwareSelectorVisibility switches between the
 * status-message panel and the progress panel.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Xml;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.ComponentModel;
using System.IO;

using Microsoft.VisualBasic.FileIO;

namespace SdCardUtility
{
	/// <summary>
	/// Interaction logic for MainWindow.xaml
	/// </summary>
	internal partial class MainWindow : Window
	{
		private SdCardViewModel sdViewModel = new SdCardViewModel();
		/// <summary>
		/// One worker serves every transfer. Its handlers are attached once in Initialize, and
		/// TransferBtn_Click does not start it while it is busy.
		/// </summary>
		private BackgroundWorker bgw = new BackgroundWorker();
		
		public MainWindow()
		{
			sdViewModel.ControlFlashInfo.IsControlFlashInstalled();
			// Initialize must run after InitializeComponent because it touches named controls such
			// as TransferBtn, which exist only once the XAML is loaded.
			InitializeComponent();
			Initialize();
		}
		#region Event Handler
		public void SDCard_Selected(object sender, RoutedEventArgs e)
		{
			ComboBox sdBox = sender as ComboBox;
			if (sdBox == null || sdBox.SelectedIndex == -1)
			{
				return; 
			}
			// The stored name is later joined directly with "firmware\\" and compared with
			// DriveInfo names, so it is expected to be a drive root such as "E:\".
			sdViewModel.SelectedSdCardName = sdBox.SelectedItem.ToString();
		}

		public void Catalog_Selected(object sender, RoutedEventArgs e)
		{ 
			// Any change of catalog clears the revision and size, so a revision from the previous
			// catalog can never be combined with the new one.
			FirmwareSelectorVisibility(0);
			ClearRevisonAndSize();
			ComboBox catalogBox = sender as ComboBox;
			if (catalogBox == null || catalogBox.SelectedIndex == -1)
			{
				return;
			}
			try
			{
				// Items come from the catalog XmlDataProvider, so each one is a Controller
				// element. If it is not, item is null, and the failure lands in the catch below,
				// as does a missing card selection.
				System.Xml.XmlElement item = catalogBox.SelectedItem as System.Xml.XmlElement;
				sdViewModel.FirmwareInfoObj.CatalogName = item.GetAttribute("CatalogID");
				// Worked example: card "E:\" and catalog "X" give the target "E:\firmware\X".
				sdViewModel.SdCardFirmwareInfoObj.FirmwarePkgPath = SelectSdCardComBox.SelectedItem.ToString() + "firmware\\" + sdViewModel.FirmwareInfoObj.CatalogName;
				var revList = sdViewModel.FirmwareInfoObj.GetRevisions(item.GetAttribute("CatalogID"));
				this.revisionList.ItemsSource = revList;
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, SdCardUtilityRes.MessageBoxTitle, MessageBoxButton.OK, MessageBoxImage.Error);
				FirmwareSelectorVisibility(1);
                sdViewModel.IsShowErrorIconEnable = true;
				sdViewModel.ActionMessage = SdCardUtilityRes.WinExceptionToFwInfo;
				return;
			}
		}

		public void Revision_Selected(object sender, RoutedEventArgs e)
		{
			FirmwareSelectorVisibility(0);
			ComboBox revisonBox = sender as ComboBox;
			if (revisonBox == null || revisonBox.SelectedIndex == -1)
			{
				return;
			}

			sdViewModel.FirmwareInfoObj.Revision = this.revisionList.SelectedItem.ToString();

			// GetFirmwareInfo loads the file list and total size for the catalog and revision.
			// Transfer is enabled only when that succeeds.
			if (!GetFirmwareInfo())
			{
				TransferBtn.IsEnabled = false;
				FirmwareSelectorVisibility(1);
				return;
			}
			TransferBtn.IsEnabled = true;
			CancleBtn.IsEnabled = false;
		}

		#endregion Event Handler
		#region Method
		// init the Ui contol element
		private void Initialize()
		{
			FirmwareSelectorVisibility(0);
			sdViewModel.InitSdCardViewModel();
			// The firmware info is told where the ControlFlash installation is. That location was
			// resolved by the IsControlFlashInstalled call made in the constructor.
			sdViewModel.FirmwareInfoObj.SetControlFlashPath(sdViewModel.ControlFlashInfo.ControlFlashPath);
			this.DataContext = sdViewModel;
			TransferBtn.IsEnabled = false;
			CancleBtn.IsEnabled = false;
			bgw.WorkerSupportsCancellation = true;
			bgw.WorkerReportsProgress = true;
			bgw.DoWork += new DoWorkEventHandler(bgw_DoWork);
			bgw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bgw_RunWorkerCompleted);
			bgw.ProgressChanged += new ProgressChangedEventHandler(bgw_ProgressChanged);
			// With no cards present, the window still opens and shows the missing-card message
			// instead of failing.
			if (sdViewModel.SdCardNameList.Count == 0)
			{
				FirmwareSelectorVisibility(1);
				sdViewModel.IsShowErrorIconEnable = true;
				sdViewModel.ActionMessage = SdCardUtilityRes.SdCardMissing;
			}
			try
			{
				// Creating ControllerFWManager loads the catalog file. Any failure, such as a
				// missing file, is caught here and shown as a status message.
				this.ComboBoxCatalogSelection.DataContext = new ControllerFWManager().ControllersProvider;
			}
			catch (Exception)
			{
				FirmwareSelectorVisibility(1);
                sdViewModel.IsShowErrorIconEnable = true;
				sdViewModel.ActionMessage = SdCardUtilityRes.WinExceptionToFwInfo;
			}
		}

        /// <summary>
        /// Index 0 hides both panels, 1 shows the message, and 2 shows the progress bar. Any other
        /// value leaves both unchanged.
        /// </summary>
        private void FirmwareSelectorVisibility(int index)
        {
            switch (index)
            {
                case 0:
                    ShowMessage.Visibility = Visibility.Hidden;
                    ShowTransferProgress.Visibility = Visibility.Hidden;
                    break;
                case 1:
                    ShowMessage.Visibility = Visibility.Visible;
                    ShowTransferProgress.Visibility = Visibility.Hidden;
                    break;
                case 2:
                    ShowMessage.Visibility = Visibility.Hidden;
                    ShowTransferProgress.Visibility = Visibility.Visible;
                    break;
                default:
                    break;
            }
        }

		/// <summary>
		/// Full reset used when no card is present: it clears the catalog selection, the revision
		/// list, the size and the stored card name.
		/// </summary>
		private void ClearFirmwareInfo()
		{
			sdViewModel.Size = string.Empty;
			this.ComboBoxCatalogSelection.SelectedIndex = -1;
			this.revisionList.ItemsSource = null;
			this.TransferBtn.IsEnabled = false;
			this.CancleBtn.IsEnabled = false;
			sdViewModel.SelectedSdCardName = string.Empty;
		}

		private void ClearRevisonAndSize()
		{
			sdViewModel.Size = string.Empty;
			this.revisionList.SelectedIndex = -1;
			this.TransferBtn.IsEnabled = false;
			this.CancleBtn.IsEnabled = false;
		}

		/// <summary>
		/// Runs on the worker thread. The target path is rebuilt from the stored card name. The
		/// success message is set only when every file was copied; otherwise TransferFWFiles has
		/// already set the error or cancel state.
		/// </summary>
		private void bgw_DoWork(object sender, DoWorkEventArgs e)
		{
			sdViewModel.SdCardFirmwareInfoObj.FirmwarePkgPath = sdViewModel.SelectedSdCardName + "firmware\\" + sdViewModel.FirmwareInfoObj.CatalogName;
			bool result = TransferFWFiles(sdViewModel.FirmwareInfoObj.FirmwarePkgPath, sdViewModel.SdCardFirmwareInfoObj.FirmwarePkgPath, sdViewModel.FirmwareInfoObj.FileNameList, e);
			if (!result)
			{
				return;
			}
			sdViewModel.IsShowErrorIconEnable = false;
			sdViewModel.ActionMessage = SdCardUtilityRes.TransferToSuccess;
		}

		/// <summary>
		/// Runs after the worker ends. e.Error holds exceptions that escaped DoWork. e.Cancelled is
		/// true when TransferFWFiles set e.Cancel. Either way the controls are unlocked and the
		/// message panel is shown.
		/// </summary>
		private void bgw_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			if (e.Error != null)
			{
				MessageBox.Show(e.Error.Message, SdCardUtilityRes.MessageBoxTitle, MessageBoxButton.OK, MessageBoxImage.Error);
			}
			else if (e.Cancelled)
			{
				sdViewModel.IsShowErrorIconEnable = false;
				sdViewModel.ActionMessage = SdCardUtilityRes.CancellInfo;
			}
			else if (e.Result != null)
			{
				MessageBox.Show(e.Result.ToString(), SdCardUtilityRes.MessageBoxTitle, MessageBoxButton.OK, MessageBoxImage.Information);
			}
			FrimwareTransferEnabled(false);
			FirmwareSelectorVisibility(1);
		}

		private void bgw_ProgressChanged(object sender, ProgressChangedEventArgs e)
		{
			progressBar.Value = e.ProgressPercentage;
		}
		// disable/enable the UI for firmware transfer.
		private void FrimwareTransferEnabled(bool enable = true)
		{
			if (enable)
			{
				this.SelectSdCardComBox.IsEnabled = false;
				this.ComboBoxCatalogSelection.IsEnabled = false;
				this.revisionList.IsEnabled = false;
				this.TransferBtn.IsEnabled = false;
				this.CancleBtn.IsEnabled = true;
			}
			else
			{
				this.SelectSdCardComBox.IsEnabled = true;
				this.ComboBoxCatalogSelection.IsEnabled = true;
				this.revisionList.IsEnabled = true;
				this.TransferBtn.IsEnabled = true;
				this.CancleBtn.IsEnabled = false;
			}
		}

		/// <summary>
		/// Returns true when the transfer must not start: not enough space, card not found or not
		/// ready, or any exception. Each of these also sets an error message.
		/// </summary>
		private bool ProduceError(string selectedSdCard)
		{ 
			bool returnValue;
			try
			{
				DriveInfo[] drives = DriveInfo.GetDrives();
				if (drives.Length > 0)
				{
					foreach (DriveInfo d in drives)
					{
						if (d.ToString().Equals(selectedSdCard) && d.IsReady)
						{
							string sizeStr = sdViewModel.FirmwareInfoObj.TotalSize;
							// TotalSize is text such as "1234.5KB". Cutting at "KB" gives 1234.5.
							// If "KB" is absent, IndexOf returns -1, Remove throws, and the catch
							// reports a generic failure.
							double fwSize = Convert.ToDouble(sizeStr.Remove(sizeStr.IndexOf("KB")));
							// Converts free bytes to KB using integer division. For example,
							// 1,048,576 free bytes gives 1024 KB, which is less than 1234.5, so
							// the space error is raised.
							double sdCardFreeSpace = d.TotalFreeSpace / 1024;
							if (sdCardFreeSpace < fwSize)
							{
								FirmwareSelectorVisibility(1);
								sdViewModel.IsShowErrorIconEnable = true;
								sdViewModel.ActionMessage = string.Format(SdCardUtilityRes.Err_NotEnoughSpace, fwSize.ToString());
								return true;
							}
							return false;
						}
					}
				}
				// Reached when no ready drive matches the name. "E:\" is shortened to "E:" for the
				// message.
				string dri = selectedSdCard.Remove(selectedSdCard.IndexOf("\\"));
				FirmwareSelectorVisibility(1);
				sdViewModel.IsShowErrorIconEnable = true;
				sdViewModel.ActionMessage = string.Format(SdCardUtilityRes.Err_SdCardMissing, dri);
				returnValue = true;
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, SdCardUtilityRes.MessageBoxTitle, MessageBoxButton.OK, MessageBoxImage.Error);
				FirmwareSelectorVisibility(1);
                sdViewModel.IsShowErrorIconEnable = true;
				sdViewModel.ActionMessage = SdCardUtilityRes.Err_FailToTransferException;
				returnValue = true;
			}
			return returnValue;
		}

		/// <summary>
		/// Copies each listed file from source to target, overwriting existing files. Null
		/// arguments return false without setting any message. Exceptions are handled here, so
		/// RunWorkerCompleted does not see them in e.Error.
		/// </summary>
		private bool TransferFWFiles(string sourcePath, string targetPath, List<string> fileNameList, DoWorkEventArgs e)
		{
			try
			{
				if (sourcePath == null || targetPath == null || fileNameList == null)
				{
					return false;
				}
				if (!Directory.Exists(targetPath))
				{
					Directory.CreateDirectory(targetPath);
				}
				int percent = 0, count = 0;
				double totalSize = 0.0;
				foreach (string fileName in fileNameList)
				{
					// The card is checked before every file, so removing it mid-transfer stops the
					// loop with the missing-card message.
					DriveInfo sdInfo = FileSystem.GetDriveInfo(sdViewModel.SelectedSdCardName);
					if (!sdInfo.IsReady)
					{
						sdViewModel.IsShowErrorIconEnable = true;
						sdViewModel.ActionMessage = string.Format(SdCardUtilityRes.Err_SdCardMissing, sdViewModel.SelectedSdCardName);
						return false;
					}
					File.Copy(Path.Combine(sourcePath, fileName), Path.Combine(targetPath, fileName), true);
					FileInfo copyFile = new FileInfo(Path.Combine(sourcePath, fileName));
					totalSize += copyFile.Length;
					// Each file adds ceil(100 / count). With 3 files the steps are 34, 68 and 102,
					// so the total can pass 100.
					percent += (int)(Math.Ceiling(100.0 / fileNameList.Count));
					bgw.ReportProgress(percent);
					
					count++;
					// The size counts source bytes shown as KB to one decimal. The path is cut
					// before "firmware", so "E:\firmware\X" is shown as "E:\".
					sdViewModel.ActionMessage = string.Format(SdCardUtilityRes.CopyItems, count.ToString(), Math.Round(totalSize/1024,1).ToString(), targetPath.Remove(targetPath.IndexOf("firmware")));
					// Cancellation is checked only after a file finishes copying, so the current
					// file always completes.
					if (bgw.CancellationPending)
					{
						e.Cancel = true;
						return false;
					}
				}
				return true;
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, SdCardUtilityRes.MessageBoxTitle, MessageBoxButton.OK, MessageBoxImage.Error);
                sdViewModel.IsShowErrorIconEnable = true;
				sdViewModel.ActionMessage = SdCardUtilityRes.Err_FailToTransferException;
				return false;
			}
		}

		private bool GetFirmwareInfo()
		{
			try
			{
				// The displayed size comes from TotalSize only after GetFiles reports success. On
				// failure the size is blanked.
				bool result = sdViewModel.FirmwareInfoObj.GetFiles(sdViewModel.FirmwareInfoObj.CatalogName, sdViewModel.FirmwareInfoObj.Revision);
				if (result == true)
				{
					sdViewModel.Size = sdViewModel.FirmwareInfoObj.TotalSize;
					return true;
				}
				else
				{
					sdViewModel.Size = string.Empty;
					sdViewModel.IsShowErrorIconEnable = true;
					sdViewModel.ActionMessage = SdCardUtilityRes.Err_FwSize;
					return false;
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, SdCardUtilityRes.MessageBoxTitle, MessageBoxButton.OK, MessageBoxImage.Error);
				sdViewModel.IsShowErrorIconEnable = true;
				sdViewModel.ActionMessage = SdCardUtilityRes.WinExceptionToFwSize;
				return false;
			}
		}

		#endregion Method

		private void TransferBtn_Click(object sender, RoutedEventArgs e)
		{
			if (this.ComboBoxCatalogSelection.SelectedIndex == -1 || this.revisionList.SelectedIndex == -1)
			{
				return;
			}
			// Controls are locked before the pre-check and unlocked again if the check fails.
			FrimwareTransferEnabled(true);
			if (ProduceError(SelectSdCardComBox.SelectedItem.ToString()))
			{
				FrimwareTransferEnabled(false);
				FirmwareSelectorVisibility(1);
				return;
			}
			FirmwareSelectorVisibility(2);
			if (!bgw.IsBusy)
			{
				bgw.RunWorkerAsync();
			}
		}

		private void CancleBtn_Click(object sender, RoutedEventArgs e)
		{
			// Controls are unlocked at once, while the worker stops only after its current file.
			FrimwareTransferEnabled(false);
			if (bgw.WorkerSupportsCancellation == true)
			{
				bgw.CancelAsync();
			}
		}

		private void SelectSdCardComBox_DropDownOpened(object sender, EventArgs e)
		{
            // The card list is rebuilt each time the dropdown opens, so inserted or removed cards
            // appear.
            sdViewModel.InitSdCardViewModel();
			FirmwareSelectorVisibility(0);
			if (sdViewModel.SdCardNameList.Count == 0)
			{
				ClearFirmwareInfo();
				FirmwareSelectorVisibility(1);
                sdViewModel.IsShowErrorIconEnable = true;
				sdViewModel.ActionMessage = SdCardUtilityRes.SdCardMissing;
				return;
			}
			int i = 0;
			// Reselects the entry whose caption matches the stored name. If none matches, the
			// index is left as it is.
			foreach (UtilityViewModelBase.ChannelElementViewModel item in sdViewModel.SdCardNameList)
			{
                if (item.ItemCaption.Equals(sdViewModel.SelectedSdCardName))
				{
                    SelectSdCardComBox.SelectedIndex = i; 
				}
				i++;
			}
		}

		private void SDCardWindow_Closing(object sender, CancelEventArgs e)
		{
			MessageBoxResult messageBoxResult = MessageBox.Show(SdCardUtilityRes.ExitInfo, SdCardUtilityRes.MessageBoxTitle, System.Windows.MessageBoxButton.OKCancel, System.Windows.MessageBoxImage.Information);
			if (messageBoxResult == System.Windows.MessageBoxResult.Cancel)
			{
				// Cancelling the confirmation keeps the window open.
				e.Cancel = true;
			}
		}

		private void SDCardWindow_KeyDown(object sender, KeyEventArgs e)
		{
            if (e.Key == Key.F1 && this.DataContext != null)
            {
                var sdCardModel = this.DataContext as SdCardViewModel;
                if (sdCardModel != null)
                {
                    sdCardModel.HelpCommand.Execute(null);
                }
            }
		}
	}
}
