/*
 * Builds the device page's toolbar row and hosts the device content panel beneath it. Setting
 * CurrentModulePort runs LoadActions, which rebuilds the help, universal and action strips from
 * the module's manuals and the catalog's action buttons, reusing earlier button instances of the
 * same type, and sets up an optional control bar. Win32Window, ViewGroupID and DeviceName are
 * copied into newly created buttons during that rebuild, so they should be set before the port.
 * Host and owner events for closing, deleting and disconnecting all go through TryCloseControlBar,
 * which lets the user cancel while the control bar is active.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Reflection;
using System.Diagnostics;

using BRIROTO.ActionButton;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.GUI.IBaseUserControl;
using BRIROTO.GUI.Utilities;
using ElnoVan;
using BRIROTO.GUI.MainPage.IMainPage;
using BRIROTO.DataModel.AddIns;

namespace BRIROTO.GUI.MainPage.MainPage
{
	public partial class Device_Main : UserControl, IDeviceMain, IModuleControl
	{
		#region Fields
		#region Private

		private IUDCHost m_udcHost = null;
		private ModulePort m_currentModulePort = null;
		private string m_deviceName = null;
		/// <summary>
		/// Created by the owner page in LoadActions only when the host supports a control bar;
		/// stays null otherwise, and every use checks for null first.
		/// </summary>
		private ControlBarWpf m_controlBarToolStrip = null;
		private Gradient m_backgroundGradient = null;
		/// <summary>
		/// Brush used by tableLayoutPanel1_CellPaint for the toolbar row; it stays null, and
		/// nothing is painted, until BackgroundGradient is set.
		/// </summary>
		private Brush m_actionBarBackground = null;
		private ThreadInvoker m_mainInvoker = ThreadInvoker.Current;
		private MainPage m_owner = null;
		/// <summary>
		/// Non-empty, so the device help button built in LoadActions is always enabled and opens
		/// this topic through the host.
		/// </summary>
		private string _devDetailsHelpTopic = "DeviceDetails";
		#endregion

		#endregion

		#region <Constructors>
		/// <summary>
		/// udcHost must be non-null because its events are subscribed here; owner supplies the
		/// module lookup and control bar factory that LoadActions needs.
		/// </summary>
		public Device_Main(IUDCHost udcHost, MainPage owner)
		{
			InitializeComponent();
			m_udcHost = udcHost;
			m_udcHost.OnMainWindowClosing += new BRIROTO.GUI.IBaseUserControl.UDCHostHandler(m_udcHost_OnMainWindowClosing);
			m_udcHost.OnDeviceDeleting += new BRIROTO.GUI.IBaseUserControl.UDCHostHandler(m_udcHost_OnDeviceDeleting);
			m_owner = owner;

		}

		/// <summary>
		/// Runs before the device is deleted: a canceled result from the control bar prompt is
		/// returned at once so the deletion can stop; otherwise this view group's action views are
		/// closed.
		/// </summary>
		private ResultInfo m_udcHost_OnDeviceDeleting(object sender, EventArgs e)
		{
			ResultInfo result = TryCloseControlBar();
			if (result.IsCanceled)
			{
				return result;
			}
			if (m_udcHost != null)
			{
				result = m_udcHost.CloseAllActionViews(ViewGroupID, true);
			}
			return result;
		}

		/// <summary>
		/// Same sequence as the delete handler, differing only in the false flag passed to
		/// CloseAllActionViews.
		/// </summary>
		private ResultInfo m_udcHost_OnMainWindowClosing(object sender, EventArgs e)
		{
			ResultInfo result = TryCloseControlBar();
			if (result.IsCanceled)
			{
				return result;
			}
			if (m_udcHost != null)
			{
				result = m_udcHost.CloseAllActionViews(ViewGroupID, false);
			}
			return result;
		}

		/// <summary>
		/// Prompts only when a control bar exists and is running; answering No returns a canceled
		/// result and leaves it running, Yes stops and hides it. With no control bar, or an idle
		/// one, it returns success without any dialog.
		/// </summary>
		private ResultInfo TryCloseControlBar()
		{
			if (m_controlBarToolStrip.IsNotNull() && m_controlBarToolStrip.ControlActive)
			{
				if (MessageBoxLocalized.Show(Properties.Resources.ControlBarCloseWarning, DeviceName, MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2) == System.Windows.Forms.DialogResult.No)
				{
					return ResultInfo.GetCanceledResult();
				}
				m_controlBarToolStrip.StopControl();
				m_controlBarToolStrip.Visible = false;
			}
			return ResultInfo.GetSuccessResult();
		}

		private ResultInfo m_udcHost_OnApplicationClosing(object sender, EventArgs e)
		{
			return ResultInfo.GetCanceledResult();
		}

		#endregion <Constructors>

		#region IDeviceMain 
		#region Properties

		public IWin32Window Win32Window
		{
			get;
			set;
		}

		/// <summary>
		/// The setter pushes the name into action buttons already on the actions and universal
		/// strips; buttons created later pick it up in LoadActions.
		/// </summary>
		public string DeviceName
		{
			get
			{
				return m_deviceName;
			}
			set
			{
				m_deviceName = value;
				foreach (ToolStripItem item in toolStripActions.Items)
				{
					if (item is ActionButton.ActionButton)
					{
						(item as ActionButton.ActionButton).DeviceName = m_deviceName;
					}
				}
				foreach (ToolStripItem item in toolStripUniversal.Items)
				{
					if (item is ActionButton.ActionButton)
					{
						(item as ActionButton.ActionButton).DeviceName = m_deviceName;
					}
				}
			}
		}

		/// <summary>
		/// The setter expects a non-null gradient, since its begin colour becomes the cell
		/// background brush; each strip gets a new professional renderer built from it.
		/// </summary>
		public Gradient BackgroundGradient
		{
			get
			{
				return m_backgroundGradient;
			}
			set
			{
				m_backgroundGradient = value;
				m_actionBarBackground = new SolidBrush(m_backgroundGradient.ToolStripContentPanelGradientBegin);
                if (toolStripUniversal.IsNotNull())
				{
					toolStripUniversal.Renderer = new ToolStripProfessionalRenderer(m_backgroundGradient);
				}
                if (toolStripActions.IsNotNull())
				{
					toolStripActions.Renderer = new ToolStripProfessionalRenderer(m_backgroundGradient);
				}
                if (toolStripHelp.IsNotNull())
				{
					toolStripHelp.Renderer = new ToolStripProfessionalRenderer(m_backgroundGradient);
				}
			}
		}
		#endregion Properties

		public ModulePort CurrentModulePort
		{
			get
			{
				return m_currentModulePort;
			}
			// Every assignment, even of the same port, clears and rebuilds all three strips.
			set
			{
				m_currentModulePort = value;
				LoadActions();
			}
		}

		public int ViewGroupID
		{
			get;
			set;
		}

		#region Helpers

		private void HostAppHelpButton_Click(object sender, System.EventArgs e)
		{
			m_udcHost.DisplayHelpTopic(_devDetailsHelpTopic);
		}

		/// <summary>
		/// Acts only when the main part of the split button is pressed, not the drop-down arrow;
		/// its Tag holds the first manual's path, set in LoadActions.
		/// </summary>
		private void UserManual_Click(object sender, EventArgs e)
		{
			ToolStripSplitButton button = (ToolStripSplitButton)sender;
			if (button.ButtonPressed == true)
			{
				string urlPath = (string)((ToolStripSplitButton)sender).Tag;
				if ((System.IO.File.Exists(urlPath) == true))
				{
					try
					{
						// Opens the file with the application associated with it; any exception is
						// shown as an error dialog owned by the top-level form.
						System.Diagnostics.Process.Start(urlPath);
					}
					catch (Exception ex)
					{
						ExceptionResult er = new ExceptionResult(ex);
						er.ErrorMessage.Header = Properties.Resources.ErrorOpeningPDF;
						er.ErrorMessage.Causes.Add(Properties.Resources.AdobeReaderNotInstalled);
						er.ErrorMessage.Solutions.Insert(0, Properties.Resources.InstallAdobeReader);
						new ResultInfoForm(er).ShowDialog(TopLevelControl);
					}
				}
				else
				{
					// Missing file: the dialog message is built from the file name alone, without
					// its folder.
					ResultInfoErrorText re = new ResultInfoErrorText();
					re.Caption = Properties.Resources.CannotFindPdfFileCaption;
					re.Message = String.Format(Properties.Resources.CannotFindPdfFile, System.IO.Path.GetFileName(urlPath));
					re.Causes.Add(Properties.Resources.PdfFileNotInstalled);
					re.Solutions.Insert(0, Properties.Resources.InstallMissingPdfFile);
					ResultInfo result = new ResultInfo(re);
					new ResultInfoForm(result).ShowDialog(TopLevelControl);
				}
			}
		}

		/// <summary>
		/// Each drop-down item carries its own manual path in Tag, so this repeats the main
		/// button's open-or-report logic for the chosen manual.
		/// </summary>
		private void userManualSplitButton_DropDownItemClicked(object sender, ToolStripItemClickedEventArgs e)
		{
			string urlPath = (string)e.ClickedItem.Tag;
			if ((File.Exists(urlPath) == true))
			{
				try
				{
					System.Diagnostics.Process.Start(urlPath);
				}
				catch (Exception ex)
				{
					ExceptionResult er = new ExceptionResult(ex);
					er.ErrorMessage.Header = Properties.Resources.ErrorOpeningPDF;
					er.ErrorMessage.Causes.Add(Properties.Resources.AdobeReaderNotInstalled);
					er.ErrorMessage.Solutions.Insert(0, Properties.Resources.InstallAdobeReader);
					new ResultInfoForm(er).ShowDialog(TopLevelControl);
				}
			}
			else
			{
				ResultInfoErrorText re = new ResultInfoErrorText();
				re.Caption = Properties.Resources.CannotFindPdfFileCaption;
				re.Message = string.Format(Properties.Resources.CannotFindPdfFile, Path.GetFileName(urlPath));
				re.Causes.Add(Properties.Resources.PdfFileNotInstalled);
				re.Solutions.Insert(0, Properties.Resources.InstallMissingPdfFile);
				ResultInfo result = new ResultInfo(re);
				new ResultInfoForm(result).ShowDialog(TopLevelControl);
			}
		}

		/// <summary>
		/// Toggles the control bar. Starting asks OK/Cancel with Cancel as default; the bar stays
		/// hidden until StartControl succeeds, and on failure StopControl is still called before
		/// the warning.
		/// </summary>
		private void ControlBar_Click(object sender, EventArgs e)
		{
			if (m_controlBarToolStrip == null)
			{
				return;
			}
			if (m_controlBarToolStrip.ControlActive == false)
			{
				if (MessageBoxLocalized.Show(Properties.Resources.ControlBarLaunchWarning, DeviceName, MessageBoxButtons.OKCancel, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2) == System.Windows.Forms.DialogResult.Cancel)
				{
					return;
				}
				m_controlBarToolStrip.Visible = false;
				if (!m_controlBarToolStrip.StartControl().ResultInfo.IsSuccess)
				{
					m_controlBarToolStrip.StopControl();
					MessageBoxLocalized.Show(Properties.Resources.ControlBarLaunchFailureMsg, DeviceName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
					return;
				}
				m_controlBarToolStrip.Visible = true;
			}
			else
			{
				if (MessageBoxLocalized.Show(Properties.Resources.ControlBarCloseWarning, DeviceName, MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2) == System.Windows.Forms.DialogResult.No)
				{
					return;
				}
				m_controlBarToolStrip.StopControl();
				m_controlBarToolStrip.Visible = false;
			}
		}

		/// <summary>
		/// Buttons with OfflineAndOnline true sort before those without it, then by SortText.
		/// Example: a true button with SortText "Z" comes before a false button with SortText "A".
		/// </summary>
		static int CompareActionItems(ActionButton.ActionButton x, ActionButton.ActionButton y)
		{
			if (x.OfflineAndOnline == false && y.OfflineAndOnline == true)
			{
				return 1;
			}
			if (x.OfflineAndOnline == true && y.OfflineAndOnline == false)
			{
				return -1;
			}
			return String.Compare(x.SortText, y.SortText);
		}

		/// <summary>
		/// LoadFrom loads the file into the running process as a side effect. Only bad-image and
		/// type-load failures yield false; other exceptions, such as a missing file, propagate to
		/// the caller.
		/// </summary>
		public static bool IsAssembly(string strFilePath)
		{

			Assembly assembly = null;
			try
			{
				assembly = System.Reflection.Assembly.LoadFrom(strFilePath);
			}
			//file not valid .NET Assembly, probably not a .NET Library
			catch (ReflectionTypeLoadException ex)
			{
				ex.ToString();
				return false;
			}
			//file not valid .NET Assembly, probably not a .NET Library
			catch (BadImageFormatException bex)
			{
				bex.ToString();
				return false;
			}
			if (assembly != null)
			{

				return true;
			}
			return false;
		}

		private void ResetUniversalToolStrip()
		{
			toolStripUniversal.Items.Clear();
		}

		private void ResetActionsToolStrip()
		{
			toolStripActions.Items.Clear();
		}

		private void ResetHelpToolStrip()
		{
			toolStripHelp.Items.Clear();
		}


		private void LoadActions()
		{
			// Unsubscribing first keeps the handler from being attached twice across rebuilds; it
			// is attached again below only if a control bar is created.
			m_owner.OnBeforeDisconnect -= m_owner_OnBeforeDisconnect;
			// Old items are snapshotted before the strips are cleared so that existing button
			// instances, with their state, can be reused by runtime type.
			List<ToolStripItem> oldActionsList = new List<ToolStripItem>();
			foreach (ToolStripItem item in toolStripActions.Items)
			{
				oldActionsList.Add(item);
			}
			List<ToolStripItem> oldUniversalList = new List<ToolStripItem>();
			foreach (ToolStripItem item in toolStripUniversal.Items)
			{
				oldUniversalList.Add(item);
			}
			ResetUniversalToolStrip();
			ResetActionsToolStrip();
			ResetHelpToolStrip();
			BRIROTO.DataModel.Module module = m_owner.m_MainPage.GetModuleForModulePort(CurrentModulePort);
			ModuleId mId = module.ModuleID;
			#region HelpButton
			List<string> manualMenuText = new List<string>();
			List<string> manualPath = new List<string>();
			// The manual lists stay empty when the module has no manuals entry, which leads to a
			// disabled manual button below.
			if (module != null && module.Data_ContainsKey<IManualsClass>())
			{
				IManualsClass manuals = module.Data_GetValue<IManualsClass>();
				if (manuals != null)
				{
					for (int i = 0; i < manuals.NumberOfManuals; i++)
					{
						manualMenuText.Add(manuals.GetMenuText(i));
						manualPath.Add(manuals.GetFilepath(i));
					}
				}
			}
			ToolStripSplitButton userManualSplitButton;
			userManualSplitButton = new ToolStripSplitButton(Properties.Resources.UserManual, Properties.Resources.HelpManual, UserManual_Click);
			userManualSplitButton.DropDownItemClicked += userManualSplitButton_DropDownItemClicked;
			userManualSplitButton.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
			userManualSplitButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.ImageAndText;
			toolStripHelp.Items.Add(userManualSplitButton);
			// With no manuals the button remains on the strip but disabled, with a tooltip
			// explaining why.
			if (manualPath.Count > 0)
			{
				userManualSplitButton.Tag = manualPath[0];
			}
			else
			{
				userManualSplitButton.Enabled = false;
				string toolTipText = Properties.Resources.UserManual + " - " + Properties.Resources.CannotFindPdfFileCaption;
				userManualSplitButton.ToolTipText = toolTipText;
			}
			for (int i = 0; i < manualMenuText.Count; i++)
			{
				ToolStripItem item = userManualSplitButton.DropDownItems.Add(manualMenuText[i]);
				item.Tag = manualPath[i];
			}
		#endregion HelpButton
			// The device help button is omitted only for hosts implementing IUDCHost2 that report
			// the DeviceHelpFromULIN bit; other hosts always get it.
			bool showMELVIZAHelpButton = true;
			if (m_udcHost is IUDCHost2)
			{
				showMELVIZAHelpButton = !EnumHelper.IsBitSetUInt32((m_udcHost as IUDCHost2).SupportBits, UDCHostSupportBits.DeviceHelpFromULIN);
			}
			#region HelpFileButton

			if (showMELVIZAHelpButton)
			{
				ToolStripButton Help = new ToolStripButton(Properties.Resources.DeviceHelp, Properties.Resources.HelpFileIcon, HostAppHelpButton_Click);
				Help.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
				Help.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.ImageAndText;
				toolStripHelp.Items.Add(Help);
				if (!string.IsNullOrEmpty(_devDetailsHelpTopic))
				{
					Help.Enabled = true;
				}
				else
				{
					Help.Enabled = false;
					string toolTipText = Properties.Resources.DeviceHelp + " - " + Properties.Resources.NoDeviceHelp;
					Help.ToolTipText = toolTipText;
				}
			}
			#endregion
			bool controlBarFound = false;
			#region Control Bar
			
			// A new control bar replaces whatever the panel held; it starts hidden and is shown
			// only by ControlBar_Click after a successful start.
			if (EnumHelper.IsBitSetUInt32(m_udcHost.SupportBits, UDCHostSupportBits.ControlBar))
			{
				ControlBarWpf cb = m_owner.m_MainPage.CreateControlBar(CurrentModulePort);
				if (cb.IsNotNull())
				{
					m_controlBarToolStrip = cb;
					m_controlBarToolStrip.Visible = false;
					m_controlBarToolStrip.Dock = DockStyle.Top;
					m_controlBarToolStrip.Margin = new Padding(0, 3, 0, 3);
					controlBarPanel.Controls.Clear();
					controlBarPanel.Controls.Add(m_controlBarToolStrip);
					controlBarFound = true;
					m_owner.OnBeforeDisconnect += m_owner_OnBeforeDisconnect;
				}
			}
			#endregion Control Bar
			ResponseMessage<List<object>> buttons = ObjectCatalog.GetActionButtons(mId);
			#region Load Action Buttons
			if (buttons.ResultInfo.IsSuccess)
			{
				List<ActionButton.ActionButton> buttonsOrder = new List<ActionButton.ActionButton>();
				// Catalog entries that are not ActionButton instances are skipped.
				foreach (object obj in buttons.ResponseData)
				{
					if (obj is ActionButton.ActionButton)
					{
						Type objectType = obj.GetType();
						ActionButton.ActionButton copyButton = null;
						foreach (ToolStripItem item in oldActionsList)
						{
							if (item.GetType() == objectType)
							{
								copyButton = item as ActionButton.ActionButton;
								copyButton.CurrentModulePort = CurrentModulePort;
								// Removing the match from the snapshot means each old instance is
								// reused at most once; the break keeps the enumeration from
								// continuing over the changed list.
								oldActionsList.Remove(item);
								break;
							}
						}
						foreach (ToolStripItem item in oldUniversalList)
						{
							if (item.GetType() == objectType)
							{
								copyButton = item as ActionButton.ActionButton;
								copyButton.CurrentModulePort = CurrentModulePort;
								oldUniversalList.Remove(item);
								break;
							}
						}
						// Only a button not reused from either snapshot is wired with host,
						// window, port and name; reused ones keep their earlier settings except
						// the port.
						if (copyButton == null)
						{
							copyButton = (ActionButton.ActionButton)obj;
							copyButton.UDCHost = m_udcHost;
							copyButton.Win32Window = Win32Window;
							copyButton.CurrentModulePort = CurrentModulePort;
							copyButton.DeviceName = DeviceName;
						}
						if (copyButton.Supported)
						{
							copyButton.ViewGroupID = ViewGroupID;
							if (copyButton.Universal)
							{
								toolStripUniversal.Items.Add(copyButton);
							}
							else
							{
								buttonsOrder.Add(copyButton);
							}
						}
						else
						{
							// An unsupported button is left off every strip and its host action
							// view is closed.
							copyButton.UDCHost.CloseActionView(copyButton.HostActionViewID);
						}
					}
				}
				buttonsOrder.Sort(CompareActionItems);
				// Cleared again so the strip holds exactly the sorted list plus the control bar
				// button.
				ResetActionsToolStrip();
				bool controlBarDisplayed = false;
				foreach (ActionButton.ActionButton item in buttonsOrder)
				{
					// The launch button goes before the first online-only button whose Text sorts
					// after the control bar title. Example: with sorted online-only buttons whose
					// texts sort before, after, after the title, it lands between the first and
					// second.
					if (controlBarFound && string.Compare(item.Text, Properties.Resources.ControlBarTitle) > 0 && item.OfflineAndOnline == false && !controlBarDisplayed)
					{
						ToolStripButton ControlBar = new ToolStripButton(Properties.Resources.ControlBarTitle, Properties.Resources.ControlBar, ControlBar_Click);
						ControlBar.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
						ControlBar.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.ImageAndText;
						ControlBar.ToolTipText = Properties.Resources.ControlBarToolTipText;
						toolStripActions.Items.Add(ControlBar);
						m_controlBarToolStrip.SetLaunchButton(ControlBar);
						controlBarDisplayed = true;
					}
					toolStripActions.Items.Add(item);
				}
				// If no button sorted after the title, the launch button is appended at the end.
				if (controlBarFound && controlBarDisplayed == false)
				{
					ToolStripButton ControlBar = new ToolStripButton(Properties.Resources.ControlBarTitle, Properties.Resources.ControlBar, ControlBar_Click);
					ControlBar.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
					ControlBar.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.ImageAndText;
					ControlBar.ToolTipText = Properties.Resources.ControlBarToolTipText;
					toolStripActions.Items.Add(ControlBar);
					m_controlBarToolStrip.SetLaunchButton(ControlBar);
				}
				// Under EXMODE0 the universal strip is hidden and adds no width; otherwise its
				// width plus 12 counts. Example: help 80 and universal 150 give a minimum width of
				// 80 + 162 = 242.
				int universalWidth = 0;
				if (m_udcHost.IsNotNull() && EnumHelper.HasBit(m_udcHost.SupportBits, UDCHostSupportBits.EXMODE0))
				{
					toolStripUniversal.Visible = false;
				}
				else
				{
					toolStripUniversal.Visible = true;
					universalWidth = toolStripUniversal.Width + 12;
				}
				
				int minWidth = toolStripHelp.Width + universalWidth;
				tableLayoutPanel1.MinimumSize = new Size(minWidth, 0);
			}
			#endregion Load Action Buttons
		}

		/// <summary>
		/// Lets a running control bar veto the disconnect through the same prompt used for closing.
		/// </summary>
		private ResultInfo m_owner_OnBeforeDisconnect(object sender, EventArgs e)
		{
			return TryCloseControlBar();
		}

		/// <summary>
		/// Adds alongside, not in place of, any control already in the panel.
		/// </summary>
		public void SetContentControl(UserControl userControl)
		{
			panelDeviceMain.Controls.Add(userControl);
		}

		/// <summary>
		/// Fills only the three toolbar cells of row 0 so the strips share one background.
		/// </summary>
		private void tableLayoutPanel1_CellPaint(object sender, TableLayoutCellPaintEventArgs e)
		{
			if (e.Row == 0 && m_actionBarBackground.IsNotNull())
			{
				if (e.Column == 0 || e.Column == 1 || e.Column == 2)
				{
					e.Graphics.FillRectangle(m_actionBarBackground, e.CellBounds);
				}
			}
		}

        /// <summary>
        /// Toggling AutoSize and Dock off and back on forces the action strip and content panel to
        /// recompute their layout after a resize.
        /// </summary>
        public void MainResized()
		{
			toolStripActions.SuspendLayout();
			panelDeviceMain.SuspendLayout();
			toolStripActions.AutoSize = false;
			toolStripActions.AutoSize = true;
			panelDeviceMain.Dock = DockStyle.None;
			panelDeviceMain.Dock = DockStyle.Fill;
			toolStripActions.ResumeLayout();
			panelDeviceMain.ResumeLayout();
		}

		/// <summary>
		/// Clicks every matching button on the universal strip by type; commands other than Upload
		/// and Download do nothing.
		/// </summary>
		public void ExecuteCommand(GeneralCommandTypes command)
		{
			switch (command)
			{
				case GeneralCommandTypes.Upload:
					foreach (ToolStripItem item in toolStripUniversal.Items)
					{
						if (item is UploadActionButton)
						{
							item.PerformClick();
						}
					}
					break;
				case GeneralCommandTypes.Download:
					foreach (ToolStripItem item in toolStripUniversal.Items)
					{
						if (item is DownloadActionButton)
						{
							item.PerformClick();
						}
					}
					break;

			}
		}

		/// <summary>
		/// Matches by button Text equal to the command name, such as Upload, and returns the first
		/// match's Enabled state; no match or another command gives false.
		/// </summary>
		public bool QueryCommand(GeneralCommandTypes command)
		{
			switch (command)
			{
				case GeneralCommandTypes.Upload:
				case GeneralCommandTypes.Download:
					foreach (ToolStripItem item in toolStripUniversal.Items)
					{
						if (item.Text == command.ToString())
						{
							return item.Enabled;
						}
					}
					break;
			}
			return false;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && m_udcHost != null)
			{
				// Action views of this group are closed before the base dispose, on an explicit
				// Dispose only: the finalizer path leaves the host alone.
				m_udcHost.CloseAllActionViews(ViewGroupID, true);
			}
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#endregion Helpers
		#endregion
	}
}
