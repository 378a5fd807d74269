/*
 * Runs the screen that resolves a correlation mismatch between an offline and an online node. Init
 * hands its inputs to the view model, hides the GUI and starts an upload attempt in the
 * background; if that attempt returns true, success is reported at once. Otherwise the buttons
 * drive upload, download or show-diff. A canceled upload or download, or a finished diff, restarts
 * the GUI. Other results go through SendComplete, which hides the compare view and raises
 * OnActionComplete.
 */
using BRIROTO.BasicObjects;
using BRIROTO.GUI.Utilities;
using BRIROTO.StdDrive.DSI;
using ElnoVan;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace BRIROTO.GUI.Correlation.DsiScreens
{
	/// <summary>
	/// Interaction logic for CorrelationMismatchCtrl.xaml
	/// </summary>
	public partial class CorrelationMismatchCtrl : UserControl, INotifyPropertyChanged
	{
		public event EventHandler<EventArgs<ResultInfo>> OnActionComplete;

		/// <summary>
		/// Read from the XAML resources on each access, so it is usable only after
		/// InitializeComponent has loaded them.
		/// </summary>
		public CorrelationMismatch_VM ViewModel { get { return (CorrelationMismatch_VM)this.Resources["viewModel"]; } }

		public CorrelationMismatchCtrl()
		{
			InitializeComponent();
		}

		public void Init(LongTaskData correlateTask, IDsiNode offlineNode, IDsiNode onlineNode, IBaseUserControl.IUDCHost2 udcHost, IList<byte> mismatchedPorts)
		{
			ViewModel.Init(correlateTask, offlineNode, onlineNode, udcHost, mismatchedPorts);
			ViewModel.GuiVisible = false;
			// Called directly to set the upload image for the button's initial enabled state; the
			// handler does not use the event args.
			UploadBtn_IsEnabledChanged(this.uploadButton, default(DependencyPropertyChangedEventArgs));
			ThreadInvoker.BeginLongInvoke(() =>
			{
				if (ViewModel.Action_InitUpload() == true)
				{
					SendComplete(ResultInfo.GetSuccessResult());
				}
			});
		}
	
		#region INotifyPropertyChanged
		public event PropertyChangedEventHandler PropertyChanged;

		private void OnPropertyChanged(params string[] properties)
		{
			PropertyChangedEventHandler propChanged;
			// The handler is copied under the lock so that the null check and the calls all use
			// one snapshot.
			lock (this)
			{
				propChanged = PropertyChanged;
			}
			if (propChanged.IsNotNull())
			{
				foreach (var property in properties)
				{
					propChanged(this, new PropertyChangedEventArgs(property));
				}
			}
		}
		#endregion

		#region Events
		private void Upload_Click(object sender, RoutedEventArgs e)
		{
			ViewModel.GuiVisible = false;
			// Runs on the click's thread, unlike download and show-diff, which run through
			// BeginLongInvoke.
			var result = ViewModel.Action_Upload();
			if(result.IsCanceled == true)
			{
				ViewModel.RestartGui();
				return;
			}
			SendComplete(result);
		}
		private void Download_Click(object sender, RoutedEventArgs e)
		{
			ViewModel.GuiVisible = false;
			ThreadInvoker.BeginLongInvoke(() =>
			{
				var result = ViewModel.Action_Download();
				if (result.IsCanceled == true)
				{
					ViewModel.RestartGui();
					return;
				}
				SendComplete(result);
			});
		}
		private void ShowDiff_Click(object sender, RoutedEventArgs e)
		{
			ThreadInvoker.BeginLongInvoke(() =>
			{
				var result = ViewModel.Action_ShowDiff();
				TaskManager.ShowIfError(result, Win32WindowWrapper.CurrentProcessWindow, ViewModel.MainContext);
				ViewModel.RestartGui();
			});
		}

		private void SendComplete(ResultInfo result)
		{
			// The compare view is hidden before listeners are told, on both the Init success path
			// and the button paths.
			ViewModel.HideCompare();
			var actionComplete = OnActionComplete;
			if(actionComplete.IsNotNull())
			{
				actionComplete(this, new EventArgs<ResultInfo>(result));
			}
		}

		private void UploadBtn_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			var button = (Button)sender;
			// If the image element does not exist yet, nothing is set.
			if(this.uploadBtnImage.IsNull())
			{
				return;
			}
			if(button.IsEnabled == true)
			{
				this.uploadBtnImage.Source = Properties.Resources.upload.GetImageSource();
			}
			else
			{
				this.uploadBtnImage.Source = Properties.Resources.upload_disabled.GetImageSource();
			}
		}

		#endregion
	}
}
