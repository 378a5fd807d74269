using System;
using System.Windows.Forms;
using BRIROTO.GUI.Correlation.DsiScreens.Properties;
using BRIROTO.GUI.IBaseUserControl;

namespace BRIROTO.GUI.Correlation.DsiScreens
{
	/// <summary>
	/// Asks for the online DSI node that the project node is downloaded to.
	/// </summary>
	public class SelectDownloadForm : SelectForm
	{
		public SelectDownloadForm()
		{
			Init();
		}

		public SelectDownloadForm(IUDCHost host)
			: base(host)
		{
			Init();
		}

		private void Init()
		{
			HelpContext = "DownloadParameters";
			Text = Resources.DownloadText;
			InstructionLabel.Text = Resources.SelectDownloadType;
			EntireDeviceImage = Resources.download;
			EntireDeviceCaption.Text = Resources.DownloadEntireDeviceText;
		}

		protected override string MismatchMessage(string sideCacheDesc, string primaryCacheDesc)
		{
			return String.Format(Resources.DeviceDoesNotMatchDownload, sideCacheDesc, primaryCacheDesc);
		}

		protected override string GetBootModeError(Int32 port)
		{
			return String.Format(Resources.BootDownload_Message, port);
		}
	}
}
