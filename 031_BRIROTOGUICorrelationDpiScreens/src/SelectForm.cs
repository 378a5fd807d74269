/*
 * Shows a modal dialog that picks what to load from an online device into a project device: the
 * whole device, the project's current port, or several ports. GetChoice gets a candidate online
 * node in one of three ways: it uploads configuration into a clone of an already connected project
 * node, it opens a saved connection path, or it lets the user browse. Every candidate goes through
 * SetSelectedOnlineNode, which compares ports and lets OnSelectedNodeChanging accept or reject the
 * node. The resulting port differences decide which choice buttons are enabled, and the button
 * handlers record the SelectionData and ResultInfo that GetChoice returns once the dialog closes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.GUI.IBaseUserControl;
using BRIROTO.GUI.Utilities;
using BRIROTO.StdDrive;
using BRIROTO.StdDrive.DPI;
using BRIROTO.StdDrive.DPI.Node;
using ElnoVan;
using System.Collections.ObjectModel;
using BRIROTO.StdDrive.DPI.DeviceInfo;

namespace BRIROTO.GUI.Correlation.DpiScreens
{
	public class SelectForm : Form
	{
		public string HelpContext { get; protected set; }

		protected IDpiNode m_node;

		private string m_projectText;

		protected DpiPort m_port;

		private IUDCHost _udcHost;

		/// <summary>
		/// Port comparison keyed by port number; key 0 describes the whole device, as CanLoadNode
		/// reads it. SetSelectedOnlineNode refills it before OnSelectedNodeChanging and the CanLoad
		/// methods read it.
		/// </summary>
		protected SortedList<Byte, DpiPortDifference> m_portDifferences;

		private System.ComponentModel.IContainer components;
		protected Label InstructionLabel;
		private Panel panel1;
		protected TextBox PathTextBox;
		private Button ChangeButton;
		private Button CancelButton2;
		private TableLayoutPanel tableLayoutPanel2;
		private Panel portPanel;
		private Panel entireDevicePanel;
		protected Label EntireDeviceCaption;
		protected Button entireDeviceButton;
		protected Button portButton;
		protected Label PortCaption;
		protected TableLayoutPanel tableLayoutPanel1;
		private Panel panel2;
		protected CheckBox errorCheckLoadCK;
		private TableLayoutPanel tableLayoutPanel3;
		private Button multiPortButton2;

		public ReadOnlyCollection<Byte> MultiPortsToLoad
		{
			get { return m_selectionData.MultiPortsToLoad; }
		}

		protected IDpiNode SelectedOnlineNode
		{
			get { return m_selectionData.OnlineNode; }
		}

		/// <summary>
		/// Starts as a whole-device selection with no node and no ports; replaced whenever a
		/// candidate is accepted or a choice button is clicked.
		/// </summary>
		private SelectionData m_selectionData = new SelectionData(SelectType.Entire, null, null, false);

		/// <summary>
		/// Stays canceled unless a choice button records success, so closing the dialog any other
		/// way yields a canceled result.
		/// </summary>
		private ResultInfo m_result = ResultInfo.GetCanceledResult();

		/// <summary>
		/// Callers must dispose the candidate when this fails; on success the form takes ownership
		/// and the selection resets to whole device with the current checkbox state.
		/// </summary>
		private ResultInfo SetSelectedOnlineNode(IDpiNode onlineNode)
		{
			lock (this)
			{
				// When the candidate shares the project node's connection, the project node is
				// still compared with the candidate, whose configuration was uploaded.
				if (ReferenceEquals(m_node.Connection, onlineNode.Connection))
				{
					m_portDifferences = m_node.ComparePorts(onlineNode);
				}
				else
				{
					m_portDifferences = m_node.ComparePorts(onlineNode);
				}
				ResultInfo result = OnSelectedNodeChanging(onlineNode);
				if (!result.IsSuccess)
				{
					return result;
				}
				// The previously held online node is owned by the form and is released before it
				// is replaced.
				if (!ReferenceEquals(m_selectionData.OnlineNode, null))
				{
					(m_selectionData.OnlineNode).Dispose();
				}
				m_selectionData = new SelectionData(SelectType.Entire, onlineNode, null, errorCheckLoadCK.Checked);
			}
			return ResultInfo.GetSuccessResult();
		}

		public SelectForm()
			: base()
		{
			this.InitializeComponent();
		}

		public SelectForm(IUDCHost host)
			: this()
		{
			_udcHost = host;
		}

		/// <summary>
		/// Returns early, without showing the dialog, when path validation, the configuration
		/// upload, node creation or the first browse fails or is canceled.
		/// </summary>
		public virtual ResponseMessage<SelectionData> GetChoice(DpiPort port, IWin32Window owner, String projectText)
		{
			m_port = port;
			m_node = port.Node;
			m_projectText = projectText;

			ResultInfo result;

			ResponseMessage<ConnectionInfo> message = null;
			// A remembered connection is validated up front; its path is reused by both branches
			// below.
			if (m_node.SavedConnection.LastConnection.IsNotNull())
			{
				message = DpiScreenHelpers.ValidatePath(owner, m_node.SavedConnection.LastConnection);
				if (!message.ResultInfo.IsSuccess)
				{
					return new ResponseMessage<SelectionData>(message.ResultInfo);
				}
			}

			// The project node is live: Change is disabled and Enter no longer triggers it, and a
			// clone uploads configuration in a cancelable long task so the project node itself is
			// not overwritten.
			if (!ReferenceEquals(m_node.Connection, Connection_Unconnected.Instance))
			{
				ChangeButton.Enabled = false;
				AcceptButton = null;
				PathTextBox.Text = message.ResponseData.ConnectionPath;
				PathTextBox.Select(PathTextBox.Text.Length, 0);
				IDpiNode cloneNode = (IDpiNode)m_node.CloneAndInit();
				TaskManager taskMger = new TaskManager(owner, LongTaskOptions.AllowCancel, CommonStrings.ConnectingTitle);
				Task runner = taskMger.CreateTask<ForceReloadOptions>(cloneNode.UploadConfigData, ForceReloadOptions.None, null, port.Node.LargeImage, message.ResponseData.ConnectionPath, null);
				result = runner.Run().ResultInfo;
				if (!result.IsSuccess)
				{
					cloneNode.Dispose();
					return new ResponseMessage<SelectionData>(result);
				}
				result = SetSelectedOnlineNode(cloneNode);
				if (!result.IsSuccess)
				{
					cloneNode.Dispose();
					return new ResponseMessage<SelectionData>(result);
				}
			}
			else if (message.IsNotNull())
			{
				// Offline project with a valid saved path: a node is created from that path and
				// must be an IDpiNode, otherwise it is disposed and a mismatch error is returned.
				PathTextBox.Text = message.ResponseData.ConnectionPath;
				PathTextBox.Select(PathTextBox.Text.Length, 0);
				ResponseMessage<INode> newNode = DpiScreenHelpers.CreateNode(owner, message.ResponseData);
				if (!newNode.ResultInfo.IsSuccess)
				{
					return new ResponseMessage<SelectionData>(newNode.ResultInfo);
				}
				if (!(newNode.ResponseData is IDpiNode))
				{
					result = new ResultInfo(new ResultInfoErrorText(BRIROTO.GUI.Correlation.DpiScreens.Properties.Resources.Mismatch_Header, String.Format(BRIROTO.GUI.Correlation.DpiScreens.Properties.Resources.Mismatch_Message, newNode.ResponseData.Description, m_node.Description)));
					newNode.ResponseData.Dispose();
					return new ResponseMessage<SelectionData>(result);

				}
				result = SetSelectedOnlineNode((IDpiNode)newNode.ResponseData);
				if (!result.IsSuccess)
				{
					newNode.ResponseData.Dispose();
					return new ResponseMessage<SelectionData>(result);
				}
			}
			// An empty path means no candidate was set above, so the user must browse before the
			// dialog appears.
			if (String.IsNullOrEmpty(PathTextBox.Text))
			{
				ResponseMessage<IDpiNode> choiceMessage = BrowseAndCreateNode2(owner);
				if (!choiceMessage.ResultInfo.IsSuccess)
				{
					return new ResponseMessage<SelectionData>(choiceMessage);
				}
			}
			// Blocks until a button handler or Cancel closes the dialog; m_result and
			// m_selectionData then hold the outcome.
			ShowDialog(owner);
			return new ResponseMessage<SelectionData>(null, m_result, m_selectionData, DateTime.MinValue);
		}

		/// <summary>
		/// Rejects the node only when both the whole device and the current port are incompatible,
		/// with a separate boot-mode message. Otherwise the two choice panels are enabled by
		/// compatibility, multi-port is enabled if any port fits, and the path box shows the node's
		/// connection.
		/// </summary>
		protected virtual ResultInfo OnSelectedNodeChanging(IDpiNode onlineNode)
		{
			DpiPortDifference nodeDifference = CanLoadNode(onlineNode);
			DpiPortDifference portDifference = CanLoadPort(onlineNode);
			bool allowMultiPort = CanLoadMultiPort(onlineNode);
			if (!DpiInterpreter.IsCompatible(nodeDifference) && !DpiInterpreter.IsCompatible(portDifference))
			{
				if (nodeDifference == DpiPortDifference.BootModeProgramMissing)
				{
					return new ResultInfo(new ResultInfoErrorText(BRIROTO.GUI.Correlation.DpiScreens.Properties.Resources.BootMode, BRIROTO.GUI.Correlation.DpiScreens.Properties.Resources.BootModeLoad));
				}
				else
				{
					return new ResultInfo(new ResultInfoErrorText(BRIROTO.GUI.Correlation.DpiScreens.Properties.Resources.Mismatch_Header, String.Format(BRIROTO.GUI.Correlation.DpiScreens.Properties.Resources.Mismatch2_Message, onlineNode.Description, m_node.Description)));
				}
			}
			UpdateImage(entireDeviceButton, EntireDeviceImage, DpiInterpreter.IsCompatible(nodeDifference));
			UpdateImage(portButton, PortImage, DpiInterpreter.IsCompatible(portDifference));
			multiPortButton2.Enabled = allowMultiPort;
			PathTextBox.Text = onlineNode.Connection.ConnectionPath;
			PathTextBox.Select(PathTextBox.Text.Length, 0);
			return ResultInfo.GetSuccessResult();
		}

		protected virtual Image EntireDeviceImage
		{
			get { return null; }
		}

		protected virtual Image PortImage
		{
			get { return null; }
		}

		protected virtual Boolean ShowDownloadWarning
		{
			get { return false; }
		}

		/// <summary>
		/// Disabling the parent panel greys the caption and button together; the image is a fresh
		/// copy, greyed when disabled.
		/// </summary>
		private void UpdateImage(Button button, Image image, Boolean enabled)
		{
			var backgroundImage = button.Image;
			if (!ReferenceEquals(backgroundImage, null))
			{
				button.Image = null;
				backgroundImage.Dispose();
			}

			button.BackgroundImage = GetImageCopy(image, enabled);
			button.Parent.Enabled = enabled;
		}

		/// <summary>
		/// True as soon as any entry is compatible, including the whole-device entry under key 0
		/// when present.
		/// </summary>
		protected virtual Boolean CanLoadMultiPort(IDpiNode onlineNode)
		{
			foreach (DpiPortDifference portDiff in m_portDifferences.Values)
			{
				if (DpiInterpreter.IsCompatible(portDiff))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// A port number absent from the comparison, e.g. port 3 with only keys 0 and 1 present,
		/// counts as PortNotSupported.
		/// </summary>
		protected virtual DpiPortDifference CanLoadPort(IDpiNode onlineNode)
		{
			DpiPortDifference portDifference;
			if (!m_portDifferences.TryGetValue(m_port.Number, out portDifference))
			{
				return DpiPortDifference.PortNotSupported;
			}
			return portDifference;
		}

		protected virtual DpiPortDifference CanLoadNode(IDpiNode onlineNode)
		{
			DpiPortDifference portDiff;
			if (!m_portDifferences.TryGetValue(0, out portDiff))
			{
				return DpiPortDifference.PortNotSupported;
			}
			return portDiff;
		}

		private void ChangeButton_Click(object sender, EventArgs e)
		{
			ResponseMessage<IDpiNode> message = BrowseAndCreateNode2(this);
			TaskManager.ShowIfError(message.ResultInfo, this);
		}

		/// <summary>
		/// When the form rejects the node it is disposed, yet it is still returned alongside the
		/// failure result, so callers must check ResultInfo before using it.
		/// </summary>
		private ResponseMessage<IDpiNode> BrowseAndCreateNode2(IWin32Window owner)
		{
			ResponseMessage<IDpiNode> choiceMessage = BrowseAndCreateNode(m_node, owner);
			if (!choiceMessage.ResultInfo.IsSuccess)
			{
				return choiceMessage;
			}
			ResultInfo result = SetSelectedOnlineNode(choiceMessage.ResponseData);
			if (!result.IsSuccess)
			{
				choiceMessage.ResponseData.Dispose();
			}
			return new ResponseMessage<IDpiNode>(null, result, choiceMessage.ResponseData, DateTime.MinValue);
		}

		/// <summary>
		/// Static so it works without a form instance; projectNode only supplies its description
		/// for the mismatch message.
		/// </summary>
		public static ResponseMessage<IDpiNode> BrowseAndCreateNode(IDpiNode projectNode, IWin32Window owner)
		{
			var sourceMessage = DpiScreenHelpers.BrowseAndCreateNode(owner);
			if (!sourceMessage.ResultInfo.IsSuccess)
			{
				return new ResponseMessage<IDpiNode>(sourceMessage.ResultInfo);
			}
			if (!(sourceMessage.ResponseData is IDpiNode))
			{
				ResultInfo result = new ResultInfo(new ResultInfoErrorText(BRIROTO.GUI.Correlation.DpiScreens.Properties.Resources.Mismatch_Header, String.Format(BRIROTO.GUI.Correlation.DpiScreens.Properties.Resources.Mismatch_Message, sourceMessage.ResponseData.Description, projectNode.Description)));
				sourceMessage.ResponseData.Dispose();
				return new ResponseMessage<IDpiNode>(result);
			}
			return new ResponseMessage<IDpiNode>((IDpiNode)(sourceMessage.ResponseData), sourceMessage.ReceiveTimeStamp);
		}

		/// <summary>
		/// Returns a new image owned by the caller, or null for no image; the disabled version is
		/// drawn greyed against the form's BackColor.
		/// </summary>
		protected Image GetImageCopy(Image image, Boolean enabled)
		{
			if (ReferenceEquals(image, null))
			{
				return null;
			}
			if (enabled)
			{
				return (Image)image.Clone();
			}
			Bitmap bitmap = new Bitmap(image.Width, image.Height);
			using (Graphics g = Graphics.FromImage(bitmap))
			{
				ControlPaint.DrawImageDisabled(g, image, 0, 0, BackColor);
			}
			return bitmap;
		}

		/// <summary>
		/// Shows help only when a host was supplied; the base handler is not called.
		/// </summary>
		protected override void OnHelpRequested(HelpEventArgs hevent)
		{
			if (_udcHost.IsNotNull())
			{
				_udcHost.DisplayHelpTopic(HelpContext);
			}
		}

		/// <summary>
		/// Explicitly resets m_result to canceled before closing.
		/// </summary>
		private void CancelButton2_Click(object sender, EventArgs e)
		{
			m_result = ResultInfo.GetCanceledResult();
			DialogResult = DialogResult.Cancel;
			Close();
		}

		/// <summary>
		/// Keeps the held online node, stores the error-check checkbox state, and setting
		/// DialogResult closes the modal dialog.
		/// </summary>
		protected virtual void entireDeviceButton_Click(object sender, EventArgs e)
		{
			m_selectionData = new SelectionData(SelectType.Entire, m_selectionData.OnlineNode, null, errorCheckLoadCK.Checked);
			m_result = ResultInfo.GetSuccessResult();
			DialogResult = DialogResult.OK;
		}

		protected virtual void portButton_Click(object sender, EventArgs e)
		{
			m_selectionData = new SelectionData(SelectType.Port, m_selectionData.OnlineNode, null, errorCheckLoadCK.Checked);
			m_result = ResultInfo.GetSuccessResult();
			DialogResult = DialogResult.OK;
		}

		/// <summary>
		/// The label text is the device's trimmed user text, then its family text if that is empty,
		/// or "----" when the primary module has no device info. Canceling the sub-dialog leaves
		/// this dialog open with its selection unchanged.
		/// </summary>
		protected virtual void multiPortButton_Click(object sender, EventArgs e)
		{
			List<Byte> m_selectedPorts;
			String userText = "----";
			IDpiDeviceInfoClass info;
			if (SelectedOnlineNode.PrimaryModule.Data_TryGetValue<IDpiDeviceInfoClass>(out info))
			{
				userText = info.UserText.LastRead.Value_Data.Trim();
				if (String.IsNullOrEmpty(userText))
				{
					userText = info.FamilyText;
				}
			}
			using (SelectMultiPort form = new SelectMultiPort())
			{
				form.Initialize(m_node, m_projectText, SelectedOnlineNode, userText, MultiPortTitle, MultiPortOkText, m_portDifferences, ShowDownloadWarning);
				DialogResult result = form.ShowDialog(this);
				if (result != DialogResult.OK)
				{
					return;
				}
				m_selectedPorts = form.GetSelectedPorts();
			}
			m_selectionData = new SelectionData(SelectType.MultiPort, m_selectionData.OnlineNode, m_selectedPorts, errorCheckLoadCK.Checked);
			m_result = ResultInfo.GetSuccessResult();
			DialogResult = DialogResult.OK;
		}

		/// <summary>
		/// Empty by default; subclasses provide the multi-port dialog's title and OK text.
		/// </summary>
		protected virtual String MultiPortTitle { get { return String.Empty; } }

		protected virtual String MultiPortOkText { get { return String.Empty; } }

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Builds the layout from resources; Enter triggers ChangeButton and Escape triggers
		/// CancelButton2 until GetChoice clears AcceptButton.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectForm));
			this.PortCaption = new Label();
			this.tableLayoutPanel1 = new TableLayoutPanel();
			this.panel1 = new Panel();
			this.PathTextBox = new TextBox();
			this.ChangeButton = new Button();
			this.tableLayoutPanel2 = new TableLayoutPanel();
			this.entireDevicePanel = new Panel();
			this.EntireDeviceCaption = new Label();
			this.entireDeviceButton = new Button();
			this.portPanel = new Panel();
			this.portButton = new Button();
			this.panel2 = new Panel();
			this.InstructionLabel = new Label();
			this.tableLayoutPanel3 = new TableLayoutPanel();
			this.errorCheckLoadCK = new CheckBox();
			this.CancelButton2 = new Button();
			this.multiPortButton2 = new Button();
			this.tableLayoutPanel1.SuspendLayout();
			this.panel1.SuspendLayout();
			this.tableLayoutPanel2.SuspendLayout();
			this.entireDevicePanel.SuspendLayout();
			this.portPanel.SuspendLayout();
			this.panel2.SuspendLayout();
			this.tableLayoutPanel3.SuspendLayout();
			this.SuspendLayout();
			// 
			// PortCaption
			// 
			resources.ApplyResources(this.PortCaption, "PortCaption");
			this.PortCaption.Name = "PortCaption";
			// 
			// tableLayoutPanel1
			// 
			resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
			this.tableLayoutPanel1.Controls.Add(this.panel1, 0, 0);
			this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel2, 0, 2);
			this.tableLayoutPanel1.Controls.Add(this.panel2, 0, 1);
			this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel3, 0, 3);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			// 
			// panel1
			// 
			resources.ApplyResources(this.panel1, "panel1");
			this.panel1.Controls.Add(this.PathTextBox);
			this.panel1.Controls.Add(this.ChangeButton);
			this.panel1.Name = "panel1";
			// 
			// PathTextBox
			// 
			resources.ApplyResources(this.PathTextBox, "PathTextBox");
			this.PathTextBox.Name = "PathTextBox";
			this.PathTextBox.ReadOnly = true;
			// 
			// ChangeButton
			// 
			resources.ApplyResources(this.ChangeButton, "ChangeButton");
			this.ChangeButton.BackColor = SystemColors.Control;
			this.ChangeButton.ForeColor = SystemColors.ControlText;
			this.ChangeButton.Name = "ChangeButton";
			this.ChangeButton.UseVisualStyleBackColor = false;
			this.ChangeButton.Click += new EventHandler(this.ChangeButton_Click);
			// 
			// tableLayoutPanel2
			// 
			resources.ApplyResources(this.tableLayoutPanel2, "tableLayoutPanel2");
			this.tableLayoutPanel2.Controls.Add(this.entireDevicePanel, 0, 0);
			this.tableLayoutPanel2.Controls.Add(this.portPanel, 1, 0);
			this.tableLayoutPanel2.Name = "tableLayoutPanel2";
			// 
			// entireDevicePanel
			// 
			resources.ApplyResources(this.entireDevicePanel, "entireDevicePanel");
			this.entireDevicePanel.Controls.Add(this.EntireDeviceCaption);
			this.entireDevicePanel.Controls.Add(this.entireDeviceButton);
			this.entireDevicePanel.Name = "entireDevicePanel";
			// 
			// EntireDeviceCaption
			// 
			resources.ApplyResources(this.EntireDeviceCaption, "EntireDeviceCaption");
			this.EntireDeviceCaption.Name = "EntireDeviceCaption";
			// 
			// entireDeviceButton
			// 
			resources.ApplyResources(this.entireDeviceButton, "entireDeviceButton");
			this.entireDeviceButton.BackColor = SystemColors.Control;
			this.entireDeviceButton.ForeColor = SystemColors.ControlText;
			this.entireDeviceButton.Name = "entireDeviceButton";
			this.entireDeviceButton.UseVisualStyleBackColor = false;
			this.entireDeviceButton.Click += new EventHandler(this.entireDeviceButton_Click);
			// 
			// portPanel
			// 
			resources.ApplyResources(this.portPanel, "portPanel");
			this.portPanel.Controls.Add(this.PortCaption);
			this.portPanel.Controls.Add(this.portButton);
			this.portPanel.Name = "portPanel";
			// 
			// portButton
			// 
			resources.ApplyResources(this.portButton, "portButton");
			this.portButton.BackColor = SystemColors.Control;
			this.portButton.ForeColor = SystemColors.ControlText;
			this.portButton.Name = "portButton";
			this.portButton.UseVisualStyleBackColor = false;
			this.portButton.Click += new EventHandler(this.portButton_Click);
			// 
			// panel2
			// 
			resources.ApplyResources(this.panel2, "panel2");
			this.panel2.Controls.Add(this.InstructionLabel);
			this.panel2.Name = "panel2";
			// 
			// InstructionLabel
			// 
			resources.ApplyResources(this.InstructionLabel, "InstructionLabel");
			this.InstructionLabel.Name = "InstructionLabel";
			// 
			// tableLayoutPanel3
			// 
			resources.ApplyResources(this.tableLayoutPanel3, "tableLayoutPanel3");
			this.tableLayoutPanel3.Controls.Add(this.errorCheckLoadCK, 1, 0);
			this.tableLayoutPanel3.Controls.Add(this.CancelButton2, 2, 0);
			this.tableLayoutPanel3.Controls.Add(this.multiPortButton2, 0, 0);
			this.tableLayoutPanel3.Name = "tableLayoutPanel3";
			// 
			// errorCheckLoadCK
			// 
			resources.ApplyResources(this.errorCheckLoadCK, "errorCheckLoadCK");
			this.errorCheckLoadCK.Name = "errorCheckLoadCK";
			this.errorCheckLoadCK.UseVisualStyleBackColor = true;
			// 
			// CancelButton2
			// 
			resources.ApplyResources(this.CancelButton2, "CancelButton2");
			this.CancelButton2.BackColor = SystemColors.Control;
			this.CancelButton2.DialogResult = DialogResult.Cancel;
			this.CancelButton2.ForeColor = SystemColors.ControlText;
			this.CancelButton2.Name = "CancelButton2";
			this.CancelButton2.UseVisualStyleBackColor = false;
			this.CancelButton2.Click += new EventHandler(this.CancelButton2_Click);
			// 
			// multiPortButton2
			// 
			this.multiPortButton2.BackColor = SystemColors.Control;
			this.multiPortButton2.ForeColor = SystemColors.ControlText;
			resources.ApplyResources(this.multiPortButton2, "multiPortButton2");
			this.multiPortButton2.Name = "multiPortButton2";
			this.multiPortButton2.UseVisualStyleBackColor = false;
			this.multiPortButton2.Click += new EventHandler(this.multiPortButton_Click);
			// 
			// SelectForm
			// 
			this.AcceptButton = this.ChangeButton;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = AutoScaleMode.Font;
			this.BackColor = SystemColors.Window;
			this.CancelButton = this.CancelButton2;
			this.ControlBox = false;
			this.Controls.Add(this.tableLayoutPanel1);
			this.ForeColor = SystemColors.WindowText;
			this.FormBorderStyle = FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SelectForm";
			this.ShowInTaskbar = false;
			this.SizeGripStyle = SizeGripStyle.Hide;
			this.tableLayoutPanel1.ResumeLayout(false);
			this.tableLayoutPanel1.PerformLayout();
			this.panel1.ResumeLayout(false);
			this.panel1.PerformLayout();
			this.tableLayoutPanel2.ResumeLayout(false);
			this.entireDevicePanel.ResumeLayout(false);
			this.portPanel.ResumeLayout(false);
			this.panel2.ResumeLayout(false);
			this.tableLayoutPanel3.ResumeLayout(false);
			this.tableLayoutPanel3.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
