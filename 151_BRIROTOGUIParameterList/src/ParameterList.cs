/*
 * A Windows Forms user control that shows the parameters of a group picked from a tree drop-down,
 * which is hosted through an ElementHost, and lets the user switch between all parameters and a
 * non-default subset and filter them by text. Groups are added with AddGroup into a bindable tree,
 * and selecting one calls ResetCompareButton, which loads that group's parameters into
 * m_nonDefaultList and runs ApplyFilter. ApplyFilter passes that list through the overridable
 * FilterList, stores the result in m_filteredList and hands it to the overridable RefreshList.
 * Subclasses supply the grid, the full list, the non-default comparison and group editing by
 * overriding the virtual members, whose base versions return their input unchanged or do nothing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.GUI.IBaseUserControl;
using BRIROTO.GUI.InfoControls.DpiInfoControls;
using BRIROTO.GUI.Interactions;
using BRIROTO.GUI.Utilities;
using BRIROTO.GUI.Utilities.Controls;
using ElnoVan;

namespace BRIROTO.GUI.ParameterList
{
	/// <summary>
	/// Members for a combo drop-down: set up its interface, hold a callback that closes it, and
	/// expose its display text with a change event.
	/// </summary>
	public interface IEXTCombo
	{
		void SetUserInterface();
		CloseComboHandler CloseComboDelegate
		{ get; set; }
		string DisplayText { get; }
		event System.EventHandler OnDisplayTextChanged;
	}

	public delegate void CloseComboHandler();

	/// <summary>
	/// Each value is a distinct bit so features combine, e.g. Parameters | DataLinks = 0x5; with a
	/// byte base all eight bits are in use.
	/// </summary>
	[Flags]
	public enum ParameterListFeatures : byte
	{
		Parameters = 0x1,
		HostConfig = 0x2,
		DataLinks = 0x4,
		CompareParameters = 0x8,
		CompareHostConfig = 0x10,
		ParameterGroups = 0x20,
		HostConfigGroups = 0x40,
		AccessLevels = 0x80
	}

	public class ParameterList : UserControl
	{
		#region Member Variables
		 readonly FileGroupDropDown                  m_fileGroupDropDown   = new FileGroupDropDown();
		 /// <summary>
		 /// Root nodes of the group tree, bound as the drop-down's TreeItemsSource in the
		 /// constructor, so adding here shows the group in the drop-down.
		 /// </summary>
		 readonly BindingList<MelvizaParameterListGroupInfo> m_treeGroups          = new BindingList<MelvizaParameterListGroupInfo>();
		private BasicParameterDataGridView m_parameterDataGridView;
		/// <summary>
		/// The unfiltered list being shown: the selected group's parameters, or its non-default
		/// subset while comparing; ApplyFilter does nothing while this is null.
		/// </summary>
		private IList m_nonDefaultList;
		/// <summary>
		/// Result of the last ApplyFilter; RefreshList() redraws it without filtering again.
		/// </summary>
		private IList m_filteredList;
	    public event EventHandler<System.EventArgs> PrintRequested;
		/// <summary>
		/// True while non-defaults are shown; CompareButton_Click uses it to pick which way to
		/// toggle.
		/// </summary>
		private bool m_compareNonDefault;
		#endregion

		#region Properties
		public IUDCHost UDCHost { get; set; }

		protected BasicParameterDataGridView ParameterDataGridView
		{
			[System.Diagnostics.DebuggerStepThrough]
			get
			{ return m_parameterDataGridView; }
			// Places the grid at the host panel's top-left, sizes it to the panel and anchors all
			// four sides so it resizes with the panel.
			set
			{
				m_parameterDataGridView = value;
				m_parameterDataGridView.Location = new Point(0, 0);
				m_parameterDataGridView.Size = panelDataGridViewHost.Size;
				m_parameterDataGridView.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
				panelDataGridViewHost.Controls.Add(m_parameterDataGridView);
			}
		}

		protected TextBox FilterValueTextBox
		{
			get
			{ return textBoxParameterFilterValue; }
		}

		protected Image_PortLocked ImagePortLocked
		{
			get
			{ return image_PortLocked1; }
		}
		#endregion

		#region CompareButton_Click

		/// <summary>
		/// Returns to show-all mode for the selected group, or for FullList when nothing is
		/// selected, then refilters and updates the edit button.
		/// </summary>
		protected void ResetCompareButton()
		{
			m_compareNonDefault = false;
			buttonNonDefaults.Text = Resources.ShowNonDefaults;
			m_nonDefaultList = GetGroupInfo().Parameters;
			ApplyFilter();
			UpdateEditGroupButtonEnable(GetGroupInfo());
		}

		private void CompareButton_Click(object sender, System.EventArgs e)
		{
			if (m_compareNonDefault == false)
			{
				ShowNonDefaults_GUI();
				return;
			}
			ResetCompareButton();
		}

		/// <summary>
		/// On a failed or cancelled comparison it falls back to ResetCompareButton, so the button
		/// text and the list stay in show-all mode together.
		/// </summary>
		private void ShowNonDefaults_GUI()
		{
			ResponseMessage<IList> responseMessage = UpdateAllItems();
			{
				UpdateEditGroupButtonEnable(GetGroupInfo());

				if (responseMessage.ResultInfo.IsSuccess == false)
				{
					ResetCompareButton();
					return;
				}

				m_compareNonDefault = true;
				buttonNonDefaults.Text = Resources.ShowAll;
				m_nonDefaultList      = responseMessage.ResponseData;
				ApplyFilter();
			}
			
		}

		/// <summary>
		/// With no node info, or a node whose state is not Child, the comparison runs as a
		/// cancellable long task with a progress image; a Child node calls the synchronous overload
		/// directly.
		/// </summary>
		public ResponseMessage<IList> UpdateAllItems()
		{
			if (UDCHost.NodeInfo.IsNull() || UDCHost.NodeInfo.State != NodeState.Child)
			{
				var taskMgr  = new TaskManager(this, LongTaskOptions.AllowCancel, Resources.UpdatingAllItems);
				var taskMain = taskMgr.CreateTask<IList, IList>(GetNonDefaults, GetGroupInfo().Parameters, null, ProgressImage, Resources.UpdatingAllItems, null);
				return taskMain.Run();
			}

			return GetNonDefaults(GetGroupInfo().Parameters);
		}
		#endregion

		#region FilterBtn_Click
		private void FilterByComboBox_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			ApplyFilter();
		}
		#endregion

		#region FilterValueTextBox_TextChanged
		private void FilterValueTextBox_TextChanged(object sender, System.EventArgs e)
		{
			ApplyFilter();
		}

		/// <summary>
		/// Delete with no selection and the caret before the end selects one character, so clearing
		/// the selection deletes the character after the caret; Escape clears the text, which
		/// refilters through TextChanged, and moves focus to the grid, as Tab does.
		/// </summary>
		private void textBoxParameterFilterValue_PreviewKeyDown(object sender,
			PreviewKeyDownEventArgs e)
		{
			if (e.KeyCode == Keys.Delete)
			{
				var textBox = sender as TextBox;
				if (textBox != null)
				{
					if (string.IsNullOrEmpty(textBox.SelectedText) && textBox.SelectionStart < textBox.Text.Length)
					{
						textBox.SelectionLength = 1;
					}

					textBox.SelectedText = string.Empty;
				}
				return;
			}
			if (e.KeyCode == Keys.Escape)
			{
				var textBox = sender as TextBox;
				if (textBox != null)
				{
					textBox.Text = string.Empty;
				}
				MoveFocusToGrid();
				return;
			}
			if (e.KeyCode == Keys.Tab)
			{
				MoveFocusToGrid();
				return;
			}
		}
		#endregion

		#region Constructor
		/// <summary>
		/// The drop-down stays disabled until SelectGroup enables it.
		/// </summary>
		public ParameterList()
		{
			InitializeComponent();
			elementHost1.Child = m_fileGroupDropDown;
			m_fileGroupDropDown.TreeItemsSource = m_treeGroups;
			m_fileGroupDropDown.SelectedTreeItemChanged += FileDropDown_SelectedTreeItemChanged;
			m_fileGroupDropDown.IsEnabled = false;
		}

		private void FileDropDown_SelectedTreeItemChanged(object sender, ElnoVan.EventArgs<object> e)
		{
			ResetCompareButton();
		}
		#endregion

		#region abstract
		protected virtual Image ProgressImage
		{
			get { return null; }
		}
		protected virtual IList FullList
		{
			// Returns a new empty list on each call, so with no selection and no override the grid
			// shows nothing.
			get { return new List<int>(); }
		}
		/// <summary>
		/// The base comparison returns its input unchanged, stamped with the current UTC time, so
		/// every item counts as non-default.
		/// </summary>
		protected virtual ResponseMessage<IList> GetNonDefaults(LongTaskData taskData, IList toCompare)
		{
			return new ResponseMessage<IList>(toCompare, System.DateTime.UtcNow); 
		}
		protected virtual ResponseMessage<IList> GetNonDefaults(IList toCompare)
		{
			return new ResponseMessage<IList>(toCompare, System.DateTime.UtcNow);
		}

		protected virtual IList FilterList(IList data, string filter)
		{
			return data;
		}

		protected virtual void RefreshList(IList items)
		{ }

		/// <summary>
		/// Selecting the first cell of the first selected row puts keyboard focus on a cell rather
		/// than on the grid as a whole.
		/// </summary>
		protected virtual void MoveFocusToGrid()
		{
			if (!ReferenceEquals(m_parameterDataGridView, null))
			{
				m_parameterDataGridView.Focus();
				if (m_parameterDataGridView.SelectedRows.Count > 0)
				{
					m_parameterDataGridView.SelectedRows[0].Cells[0].Selected = true;
				}
			}
		}

		/// <summary>
		/// Builds a non-editable group; a null baseNode makes it a root of the tree.
		/// </summary>
		public MelvizaParameterListGroupInfo AddGroup(string text, System.Collections.IList groupList, MelvizaParameterListGroupInfo baseNode)
		{
			var moduleInfo = new MelvizaParameterListGroupInfo { Text = text, Parameters = groupList, IsGroupEditable = false};
			return AddGroup(baseNode, moduleInfo);
		}

		public MelvizaParameterListGroupInfo AddGroup(MelvizaParameterListGroupInfo baseNode, MelvizaParameterListGroupInfo groupInfo)
		{
			if (baseNode.IsNull())
			{
				m_treeGroups.Add(groupInfo);
			}
			else
			{
				baseNode.Children.Add(groupInfo);
			}
			return groupInfo;
		}

		protected void SelectGroup(MelvizaParameterListGroupInfo node)
		{
			m_fileGroupDropDown.IsEnabled = true;
			m_fileGroupDropDown.SelectedTreeItem = node;
			ResetCompareButton();
		}

		/// <summary>
		/// Never returns null: with no selection it builds a new, unnamed, non-editable group
		/// around FullList on each call.
		/// </summary>
		private MelvizaParameterListGroupInfo GetGroupInfo()
		{
			var groupInfo = m_fileGroupDropDown.SelectedTreeItem as MelvizaParameterListGroupInfo;
			if (groupInfo.IsNotNull())
			{
				return groupInfo;
			}
			return new MelvizaParameterListGroupInfo { Parameters = FullList };
		}

		public void ApplyFilter()
		{
			var list = m_nonDefaultList;
			if (list.IsNull())
			{
				return;
			}
			list = FilterList(list, textBoxParameterFilterValue.Text);
			m_filteredList = list;
			RefreshList();
		}

		public void RefreshList()
		{
			var filteredList = m_filteredList;
			if (filteredList.IsNull())
			{
				return;
			}
			RefreshList(filteredList);
			
		}
		#endregion

		/// <summary>
		/// Raised through the InvokeEvent extension; printing itself is left to whoever subscribes.
		/// </summary>
		private void buttonPrint_Click(object sender, System.EventArgs e)
		{
			PrintRequested.InvokeEvent(this, System.EventArgs.Empty);
		}

		#region EditGroup
		private void editGroupButton_Click(object sender, System.EventArgs e)
		{
			var groupInfo = GetGroupInfo();
			// Only an editable selected group reaches EditGroup.
			if (groupInfo.IsNull() || groupInfo.IsGroupEditable == false)
			{
				return;
			}
			EditGroup(groupInfo);
		}

		/// <summary>
		/// A hidden button also has its table column set to absolute width 0 so no empty gap stays;
		/// a shown one gets an auto-sized column.
		/// </summary>
		protected virtual void UpdateEditGroupButtonEnable(MelvizaParameterListGroupInfo groupInfo)
		{
		    bool show = false;
			if (groupInfo.IsNotNull())
			{
				show = groupInfo.IsGroupEditable;
			}

			ColumnStyle columnStyle = tableLayoutPanel1.ColumnStyles[tableLayoutPanel1.GetCellPosition(editGroupButton).Column];

			editGroupButton.Visible = show;
			if (show)
			{
				columnStyle.SizeType = SizeType.AutoSize;
			    return;
			}
			columnStyle.SizeType = SizeType.Absolute;
			columnStyle.Width = 0;
		}

		protected virtual void EditGroup(MelvizaParameterListGroupInfo groupInfo)
		{ }

		/// <summary>
		/// Relies on the Text setter raising PropertyChanged so the bound drop-down shows the new
		/// name.
		/// </summary>
		protected void UpdateTreeNodeName(MelvizaParameterListGroupInfo node, string newValue)
		{
			node.Text = newValue;
		}

		/// <summary>
		/// Resetting compare mode makes the new parameter list show at once instead of a stale
		/// non-default result.
		/// </summary>
		protected void UpdateGroupElements(MelvizaParameterListGroupInfo node, IList parameters)
		{
			node.Parameters = parameters;
			ResetCompareButton();
		}
		#endregion

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
				components.Dispose();
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ParameterList));
			this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
			this.panelDataGridViewHost = new System.Windows.Forms.Panel();
			this.labelParameterGroup = new System.Windows.Forms.Label();
			this.textBoxParameterFilterValue = new System.Windows.Forms.TextBox();
			this.labelFilterValue = new System.Windows.Forms.Label();
			this.buttonNonDefaults = new System.Windows.Forms.Button();
			this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
			this.buttonPrint = new System.Windows.Forms.Button();
			this.image_PortLocked1 = new BRIROTO.GUI.InfoControls.DpiInfoControls.Image_PortLocked();
			this.editGroupButton = new System.Windows.Forms.Button();
			this.elementHost1 = new System.Windows.Forms.Integration.ElementHost();
			this.tableLayoutPanel1.SuspendLayout();
			this.flowLayoutPanel1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.image_PortLocked1)).BeginInit();
			this.SuspendLayout();
			// 
			// tableLayoutPanel1
			// 
			resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
			this.tableLayoutPanel1.Controls.Add(this.panelDataGridViewHost, 0, 2);
			this.tableLayoutPanel1.Controls.Add(this.labelParameterGroup, 0, 0);
			this.tableLayoutPanel1.Controls.Add(this.textBoxParameterFilterValue, 2, 1);
			this.tableLayoutPanel1.Controls.Add(this.labelFilterValue, 2, 0);
			this.tableLayoutPanel1.Controls.Add(this.buttonNonDefaults, 1, 0);
			this.tableLayoutPanel1.Controls.Add(this.flowLayoutPanel1, 4, 0);
			this.tableLayoutPanel1.Controls.Add(this.editGroupButton, 3, 1);
			this.tableLayoutPanel1.Controls.Add(this.elementHost1, 0, 1);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			// 
			// panelDataGridViewHost
			// 
			resources.ApplyResources(this.panelDataGridViewHost, "panelDataGridViewHost");
			this.tableLayoutPanel1.SetColumnSpan(this.panelDataGridViewHost, 5);
			this.panelDataGridViewHost.Name = "panelDataGridViewHost";
			// 
			// labelParameterGroup
			// 
			resources.ApplyResources(this.labelParameterGroup, "labelParameterGroup");
			this.labelParameterGroup.Name = "labelParameterGroup";
			// 
			// textBoxParameterFilterValue
			// 
			resources.ApplyResources(this.textBoxParameterFilterValue, "textBoxParameterFilterValue");
			this.textBoxParameterFilterValue.Name = "textBoxParameterFilterValue";
			this.textBoxParameterFilterValue.TextChanged += new System.EventHandler(this.FilterValueTextBox_TextChanged);
			this.textBoxParameterFilterValue.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.textBoxParameterFilterValue_PreviewKeyDown);
			// 
			// labelFilterValue
			// 
			resources.ApplyResources(this.labelFilterValue, "labelFilterValue");
			this.labelFilterValue.Name = "labelFilterValue";
			// 
			// buttonNonDefaults
			// 
			resources.ApplyResources(this.buttonNonDefaults, "buttonNonDefaults");
			this.buttonNonDefaults.Name = "buttonNonDefaults";
			this.tableLayoutPanel1.SetRowSpan(this.buttonNonDefaults, 2);
			this.buttonNonDefaults.UseVisualStyleBackColor = true;
			this.buttonNonDefaults.Click += new System.EventHandler(this.CompareButton_Click);
			// 
			// flowLayoutPanel1
			// 
			resources.ApplyResources(this.flowLayoutPanel1, "flowLayoutPanel1");
			this.flowLayoutPanel1.Controls.Add(this.buttonPrint);
			this.flowLayoutPanel1.Controls.Add(this.image_PortLocked1);
			this.flowLayoutPanel1.Name = "flowLayoutPanel1";
			this.tableLayoutPanel1.SetRowSpan(this.flowLayoutPanel1, 2);
			// 
			// buttonPrint
			// 
			resources.ApplyResources(this.buttonPrint, "buttonPrint");
			this.buttonPrint.Image = global::BRIROTO.GUI.ParameterList.Resources.prntr;
			this.buttonPrint.MinimumSize = new System.Drawing.Size(34, 23);
			this.buttonPrint.Name = "buttonPrint";
			this.buttonPrint.UseVisualStyleBackColor = true;
			this.buttonPrint.Click += new System.EventHandler(this.buttonPrint_Click);
			// 
			// image_PortLocked1
			// 
			resources.ApplyResources(this.image_PortLocked1, "image_PortLocked1");
			this.image_PortLocked1.BackColor = System.Drawing.Color.Transparent;
			this.image_PortLocked1.DeviceRootNode = null;
			this.image_PortLocked1.Name = "image_PortLocked1";
			this.image_PortLocked1.TabStop = false;
			// 
			// editGroupButton
			// 
			resources.ApplyResources(this.editGroupButton, "editGroupButton");
			this.editGroupButton.Name = "editGroupButton";
			this.editGroupButton.UseVisualStyleBackColor = true;
			this.editGroupButton.Click += new System.EventHandler(this.editGroupButton_Click);
			// 
			// elementHost1
			// 
			resources.ApplyResources(this.elementHost1, "elementHost1");
			this.elementHost1.Name = "elementHost1";
			this.elementHost1.Child = null;
			// 
			// ParameterList
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
			this.Controls.Add(this.tableLayoutPanel1);
			this.Name = "ParameterList";
			this.tableLayoutPanel1.ResumeLayout(false);
			this.tableLayoutPanel1.PerformLayout();
			this.flowLayoutPanel1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.image_PortLocked1)).EndInit();
			this.ResumeLayout(false);

		}

		#endregion
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
		protected System.Windows.Forms.Label            labelParameterGroup;
		private System.Windows.Forms.TextBox textBoxParameterFilterValue;
		private System.Windows.Forms.Label   labelFilterValue;
        private System.Windows.Forms.Button buttonPrint;
		private System.Windows.Forms.Button buttonNonDefaults;
		protected  System.Windows.Forms.Panel     panelDataGridViewHost;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
		private Image_PortLocked image_PortLocked1;
        protected System.Windows.Forms.Button editGroupButton;
		private System.Windows.Forms.Integration.ElementHost elementHost1;

	}

	/// <summary>
	/// A node of the group tree: Text raises PropertyChanged for bound views, Children is a single
	/// BindingList kept for the node's lifetime, and ToString returns Text for display.
	/// </summary>
	public class MelvizaParameterListGroupInfo : INotifyPropertyChanged
	{
		#region Fields
		private string m_text=string.Empty;
		private readonly BindingList<MelvizaParameterListGroupInfo> m_children=new BindingList<MelvizaParameterListGroupInfo>();
		#endregion

		#region Properties
		public string Text
		{
			get { return m_text; }
			set
			{
				m_text = value;
				var handler = PropertyChanged;
				if (handler.IsNotNull())
				{
					handler(this, new PropertyChangedEventArgs("Text"));
				}
			}
		}

		public System.Collections.IList Parameters { get; set; }
		public bool IsGroupEditable { get; set; }

		public BindingList<MelvizaParameterListGroupInfo> Children
		{
			get { return m_children; }
		}
		#endregion

		public override string ToString()
		{
			return Text;
		}

		public event PropertyChangedEventHandler PropertyChanged;
	}
}
