/*
 * Lets the user pick the online DSI node for a project node, checks it, and returns the choice
 * once the user confirms the entire device. GetChoice sets m_node and gets an online node from the
 * saved connection path or by browsing. It then passes that node to SetSelectedOnlineNode, which
 * verifies it and stores it in m_selectionData before the dialog opens. While the dialog is open,
 * the Change button repeats browse-and-select. The entire device button sets success, and Cancel
 * or any other close keeps the canceled result that m_result starts with. A node that fails a
 * check is disposed at once, and a replaced selection's node is disposed when a different one is
 * stored.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.GUI.Correlation.DsiScreens.Properties;
using BRIROTO.GUI.Correlation.SelectDevice;
using BRIROTO.GUI.IBaseUserControl;
using BRIROTO.GUI.Utilities;
using BRIROTO.StdDrive;
using BRIROTO.StdDrive.DSI;
using ElnoVan;

namespace BRIROTO.GUI.Correlation.DsiScreens
{
	/// <summary>
	/// Asks for the online DSI node that a project node is loaded from or to, as the DPI screens' SelectForm does:
	/// the saved path is reopened (or the user browses), the chosen drive is verified against the project node and
	/// the user confirms the whole device.
	/// </summary>
	public class SelectForm : Form
	{
		public string HelpContext { get; protected set; }

		public IUDCHost UDCHost { get; private set; }

		protected IDsiNode m_node;

		/// <summary>
		/// This starts with no node. GetChoice returns it even when the user cancels, so the caller
		/// receives whatever node was last selected.
		/// </summary>
		protected SelectionData m_selectionData = new SelectionData(null, false);

		/// <summary>
		/// In this class only entireDeviceImage_Click sets success here.
		/// </summary>
		private ResultInfo m_result = ResultInfo.GetCanceledResult();
		private Image m_entireDeviceImage;

		protected Label InstructionLabel;
		protected TextBox PathTextBox;
		protected Label EntireDeviceCaption;
		protected Button entireDeviceButton;
		protected CheckBox errorCheckLoadCK;
		private Button ChangeButton;
		private Button CancelButton2;

		public SelectForm()
		{
			InitializeComponent();
		}

		public SelectForm(IUDCHost host)
			: this()
		{
			UDCHost = host;
		}

		/// <summary>The image of the entire device button.</summary>
		protected Image EntireDeviceImage
		{
			get { return m_entireDeviceImage; }
			// The button's image is set together with the field, so the getter always returns what
			// the button shows.
			set
			{
				m_entireDeviceImage = value;
				entireDeviceButton.Image = value;
			}
		}

		/// <summary>What the online node reloads when it is created.</summary>
		protected virtual ForceReloadOptions ReloadOptions
		{
			get { return ForceReloadOptions.None; }
		}

		protected virtual string MismatchMessage(string sideCacheDesc, string primaryCacheDesc)
		{
			return String.Format(Resources.DeviceDoesNotMatch_Message2, sideCacheDesc, primaryCacheDesc);
		}

		protected virtual string GetBootModeError(Int32 port)
		{
			return String.Format(Resources.BootUpload_Message, port);
		}

		/// <summary>
		/// Opens the project node's saved path, or lets the user browse when there is none, then shows the choice.
		/// </summary>
		public virtual ResponseMessage<SelectionData> GetChoice(ModalProcessModuleInfo moduleInfo, IWin32Window owner)
		{
			// This must be set before any verification, because VerifyUserChosenDrive compares the
			// online node's modules with m_node.
			m_node = (IDsiNode)moduleInfo.Node;
			ResponseMessage<IDsiNode> online;
			ConnectionInfo saved = m_node.SavedConnection.LastConnection;
			if (saved.IsNotNull())
			{
				// A saved path that fails validation ends the choice with that result; the user is
				// not offered a browse instead.
				ResponseMessage<ConnectionInfo> path = ScreenHelpers.ValidatePath(owner, saved);
				if (!path.ResultInfo.IsSuccess)
					return new ResponseMessage<SelectionData>(path.ResultInfo);
				online = ToDsiNode(m_node, ScreenHelpers.CreateNode(owner, null, path.ResponseData, ReloadOptions));
			}
			else
			{
				online = BrowseAndCreateNode(m_node, owner, true);
			}
			if (!online.ResultInfo.IsSuccess)
				return new ResponseMessage<SelectionData>(online.ResultInfo);
			ResultInfo result = SetSelectedOnlineNode(online.ResponseData);
			if (!result.IsSuccess)
				return new ResponseMessage<SelectionData>(result);
			// The form's DialogResult is not used; m_result alone tells the caller whether the
			// user accepted.
			ShowDialog(owner);
			return new ResponseMessage<SelectionData>(null, m_result, m_selectionData, DateTime.MinValue);
		}

		/// <summary>
		/// Lets the user browse for a drive and creates its node; a node that is no DSI node, or (with verify) that
		/// doesn't match the project node, is disposed and refused.
		/// </summary>
		public ResponseMessage<IDsiNode> BrowseAndCreateNode(IDsiNode offlineNode, IWin32Window owner, bool verify)
		{
			m_node = offlineNode;
			ResponseMessage<IDsiNode> online = ToDsiNode(offlineNode, ScreenHelpers.BrowseAndCreateNode(owner, null, ReloadOptions));
			// Without verify the caller must check the node itself, as ChangeButton_Click does
			// through SetSelectedOnlineNode.
			if (!online.ResultInfo.IsSuccess || !verify)
				return online;
			ResultInfo result = VerifyUserChosenDrive(online.ResponseData);
			if (result.IsSuccess)
				return online;
			online.ResponseData.Dispose();
			return new ResponseMessage<IDsiNode>(result);
		}

		private ResponseMessage<IDsiNode> ToDsiNode(IDsiNode offlineNode, ResponseMessage<INode> created)
		{
			if (!created.ResultInfo.IsSuccess)
				return new ResponseMessage<IDsiNode>(created.ResultInfo);
			if (created.ResponseData is IDsiNode)
				return new ResponseMessage<IDsiNode>((IDsiNode)created.ResponseData, created.ReceiveTimeStamp);
			// A created node of another type is disposed here, so callers only ever receive DSI
			// nodes or a failure.
			ResultInfo result = new ResultInfo(new ResultInfoErrorText(Resources.DeviceTypeMismatch, MismatchMessage(created.ResponseData.Description, offlineNode.Description)));
			created.ResponseData.Dispose();
			return new ResponseMessage<IDsiNode>(result);
		}

		/// <summary>
		/// The chosen drive must hold modules compatible with the project node and no port may be in boot mode.
		/// </summary>
		protected virtual ResultInfo VerifyUserChosenDrive(INode onlineNode)
		{
			if (!(onlineNode is IDsiNode) || !m_node.AreModulesCompatible(m_node.PrimaryModule, onlineNode.PrimaryModule))
				return new ResultInfo(new ResultInfoErrorText(Resources.DeviceDoesNotMatchTitle, MismatchMessage(onlineNode.Description, m_node.Description)));
			IDsiNode dsiNode = (IDsiNode)onlineNode;
			// The first port found in boot program mode stops the loop, and its port number, taken
			// from GetPort, goes into the error text.
			foreach (Module module in dsiNode.Ports.Values)
			{
				IDsiDeviceInfo info;
				if (module.Data_TryGetValue<IDsiDeviceInfo>(out info) && info.SupportBits.LastRead.Value_Data.IsBitSetUInt16(DsiSupportBits.BootProgramMode))
					return new ResultInfo(new ResultInfoErrorText(Resources.BootMode, GetBootModeError(dsiNode.GetPort(module))));
			}
			return ResultInfo.GetSuccessResult();
		}

		/// <summary>Verifies the drive and makes it the selection; the node it replaces is disposed.</summary>
		private ResultInfo SetSelectedOnlineNode(IDsiNode onlineNode)
		{
			ResultInfo result = VerifyUserChosenDrive(onlineNode);
			if (!result.IsSuccess)
			{
				onlineNode.Dispose();
				return result;
			}
			// The previous node is disposed only when a different node replaces it, so selecting
			// the same node again never disposes the node being stored.
			if (!ReferenceEquals(m_selectionData.OnlineNode, null) && !ReferenceEquals(m_selectionData.OnlineNode, onlineNode))
				m_selectionData.OnlineNode.Dispose();
			// The checkbox state is captured here and again on accept, because the user may change
			// it while the dialog is open.
			m_selectionData = new SelectionData(onlineNode, errorCheckLoadCK.Checked);
			PathTextBox.Text = onlineNode.Connection.ConnectionPath;
			return result;
		}

		private void ChangeButton_Click(object sender, EventArgs e)
		{
			ResponseMessage<IDsiNode> online = BrowseAndCreateNode(m_node, this, false);
			// If the browse or the verification fails, the error is shown and the current
			// selection stays unchanged.
			ResultInfo result = online.ResultInfo.IsSuccess ? SetSelectedOnlineNode(online.ResponseData) : online.ResultInfo;
			TaskManager.ShowIfError(result, this);
		}

		protected virtual void entireDeviceImage_Click(object sender, EventArgs e)
		{
			// The selection is rebuilt so that it carries the checkbox state at the moment of
			// accepting.
			m_selectionData = new SelectionData(m_selectionData.OnlineNode, errorCheckLoadCK.Checked);
			m_result = ResultInfo.GetSuccessResult();
			DialogResult = DialogResult.OK;
		}

		private void CancelButton2_Click(object sender, EventArgs e)
		{
			m_result = ResultInfo.GetCanceledResult();
			DialogResult = DialogResult.Cancel;
		}

		protected override void OnHelpRequested(HelpEventArgs hevent)
		{
			// Without a host the request is dropped, and the base handler is not called.
			if (UDCHost.IsNotNull())
				UDCHost.DisplayHelpTopic(HelpContext);
		}

		/// <summary>
		/// The layout is built in code. Setting CancelButton makes Escape click CancelButton2,
		/// which also gives the canceled result.
		/// </summary>
		private void InitializeComponent()
		{
			InstructionLabel = new Label { Dock = DockStyle.Top, Height = 30 };
			PathTextBox = new TextBox { ReadOnly = true, Dock = DockStyle.Fill };
			ChangeButton = new Button { Text = "...", Dock = DockStyle.Right, Width = 30 };
			var pathPanel = new Panel { Dock = DockStyle.Top, Height = 24 };
			pathPanel.Controls.Add(PathTextBox);
			pathPanel.Controls.Add(ChangeButton);
			entireDeviceButton = new Button { Dock = DockStyle.Left, Width = 64 };
			EntireDeviceCaption = new Label { Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleLeft };
			var entirePanel = new Panel { Dock = DockStyle.Top, Height = 64 };
			entirePanel.Controls.Add(EntireDeviceCaption);
			entirePanel.Controls.Add(entireDeviceButton);
			errorCheckLoadCK = new CheckBox { Dock = DockStyle.Bottom, Checked = true };
			CancelButton2 = new Button { Text = Resources.Cancel, Dock = DockStyle.Bottom };
			ChangeButton.Click += ChangeButton_Click;
			entireDeviceButton.Click += entireDeviceImage_Click;
			CancelButton2.Click += CancelButton2_Click;
			Controls.Add(entirePanel);
			Controls.Add(pathPanel);
			Controls.Add(InstructionLabel);
			Controls.Add(errorCheckLoadCK);
			Controls.Add(CancelButton2);
			CancelButton = CancelButton2;
			ClientSize = new Size(400, 200);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterParent;
			MinimizeBox = MaximizeBox = false;
		}
	}
}
