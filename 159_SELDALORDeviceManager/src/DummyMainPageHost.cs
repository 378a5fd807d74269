namespace SELDALOR.DeviceManager
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;
	using BRIROTO.BasicObjects;
	using BRIROTO.GUI.IBaseUserControl;
	using BRIROTO.GUI.MainPage.MainPage;

	/// <summary>
	/// Contains the functionality for identifying the variant portions of the 1769 implementation of the UDC host
	/// </summary>
	public class DummyMainPageHost : IUDCHost
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="DummyMainPageHost"/> class.
		/// </summary>
		public DummyMainPageHost()
		{
			// The page is given this host, so its requests to the host land on the stub members
			// below.
			this.MainPage = new MainPage(this);
			this.MainPage.BackColor = Color.White;
			// Anchoring on all four sides makes the page stretch with whatever container it is
			// placed in.
			this.MainPage.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.MainPage.BackgroundGradient = new Gradient();
		}

		/// <summary>
		/// Gets or sets the main page.
		/// </summary>
		/// <value>The main page.</value>
		public BRIROTO.GUI.MainPage.MainPage.MainPage MainPage { get; private set; }

		/// <summary>
		/// Sets the device data.
		/// </summary>
		/// <param name="deviceInfo">The device info.</param>
		public void SetDeviceData(RADeviceNodeInfo deviceInfo)
		{
			// The caption becomes the page title and the root node is what the page shows; a null
			// deviceInfo throws here.
			this.MainPage.ProjectText = deviceInfo.Caption;
			this.MainPage.DeviceRootNode = deviceInfo.RootNode;
		}

		#region IUDCHost Members

		/// <summary>
		/// Determines whether this instance can delete.
		/// </summary>
		/// <returns>
		/// 	<c>true</c> if this instance can delete; otherwise, <c>false</c>.
		/// </returns>
		public bool CanDelete()
		{
			// Deletion is always allowed; DeleteItem below does nothing, so permitting it has no
			// effect in this host.
			return true;
		}

		/// <summary>
		/// Closes the action view.
		/// </summary>
		/// <param name="nViewID">The n view ID.</param>
		/// <returns></returns>
		public int CloseActionView(int nViewID)
		{
			// Action views are not supported here; the return value of 0 carries no view handle.
			return 0;
		}

		/// <summary>
		/// Closes all action views.
		/// </summary>
		/// <param name="nViewGroupID">The n view group ID.</param>
		/// <param name="deleting">if set to <c>true</c> [deleting].</param>
		/// <returns></returns>
		public ResultInfo CloseAllActionViews(int nViewGroupID, bool deleting)
		{
			// Reports success so a caller that closes views before deleting carries on normally.
			return ResultInfo.GetSuccessResult();
		}

		/// <summary>
		/// Creates the action view.
		/// </summary>
		/// <param name="nViewID">The n view ID.</param>
		/// <param name="nViewGroupID">The n view group ID.</param>
		/// <param name="typeOfUserControl">Type of the user control.</param>
		/// <param name="currentModulePort">The current module port.</param>
		/// <param name="strDeviceName">Name of the STR device.</param>
		/// <returns></returns>
		public int CreateActionView(int nViewID, int nViewGroupID, Type typeOfUserControl, ModulePort currentModulePort, string strDeviceName)
		{
			return 0;
		}
		/// <summary>
		/// Deletes the item.
		/// </summary>
		public void DeleteItem()
		{
			return;
		}
		/// <summary>
		/// Displays the help topic.
		/// </summary>
		/// <param name="helpContext">The help context.</param>
		public void DisplayHelpTopic(string helpContext)
		{
			return;
		}
		/// <summary>
		/// Gets a value indicating whether [host manages action view].
		/// </summary>
		/// <value>
		/// 	<c>true</c> if [host manages action view]; otherwise, <c>false</c>.
		/// </value>
		public bool HostManagesActionView
		{
			// False for all three manages flags, so the page handles action views, help and its
			// main view itself.
			get { return false; }
		}

		/// <summary>
		/// Gets a value indicating whether [host manages help].
		/// </summary>
		/// <value><c>true</c> if [host manages help]; otherwise, <c>false</c>.</value>
		public bool HostManagesHelp
		{
			get { return false; }
		}

		/// <summary>
		/// Gets a value indicating whether [host manages main view].
		/// </summary>
		/// <value>
		/// 	<c>true</c> if [host manages main view]; otherwise, <c>false</c>.
		/// </value>
		public bool HostManagesMainView
		{
			get { return false; }
		}

		/// <summary>
		/// Gets the node info.
		/// </summary>
		/// <value>The node info.</value>
		public IHostNodeInfo NodeInfo
		{
			// No node info is supplied; callers must cope with null.
			get { return null; }
		}

		/// <summary>
		/// Occurs when [on device deleting].
		/// </summary>
		public event UDCHostHandler OnDeviceDeleting;

		/// <summary>
		/// Occurs when [on main window closing].
		/// </summary>
		public event UDCHostHandler OnMainWindowClosing;

		/// <summary>
		/// Sets the help context.
		/// </summary>
		/// <param name="helpContext">The help context.</param>
		public void SetHelpContext(string helpContext)
		{
			return;
		}

		/// <summary>
		/// Toggles the screen.
		/// </summary>
		/// <param name="e">The e.</param>
		/// <param name="dialogTitle">The dialog title.</param>
		public void ToggleReconnectionScreen(TaskEventArgs e, string dialogTitle)
		{
			return;
		}

		/// <summary>
		/// Updates the name of the action view device.
		/// </summary>
		/// <param name="nViewID">The n view ID.</param>
		/// <param name="strDeviceName">Name of the STR device.</param>
		/// <returns></returns>
		public int UpdateActionViewDeviceName(int nViewID, string strDeviceName)
		{
			return 0;
		}

		/// <summary>
		/// Updates the module port of the action view.
		/// </summary>
		/// <param name="nViewID">The n view ID.</param>
		/// <param name="currentModulePort">The current module port.</param>
		/// <returns></returns>
		public int UpdateActionViewModulePort(int nViewID, ModulePort currentModulePort)
		{
			return 0;
		}

		/// <summary>
		/// Gets the support bits.
		/// </summary>
		/// <value>The support bits.</value>
		public UDCHostSupportBits SupportBits
		{
			// No optional host features are advertised.
			get { return UDCHostSupportBits.None; }
		}

		/// <summary>
		/// Called when [host read only status changed].
		/// </summary>
		public event EventHandler OnHostReadOnlyStatusChanged;
		#endregion
	}
}
