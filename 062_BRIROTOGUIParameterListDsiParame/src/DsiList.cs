/*
 * Shows DSI drive parameters in a grid and builds a group tree for them from the drive's file and
 * group data. The constructor starts a 500 ms timed-update source. Initialize loads the parameters
 * and adds the grid to the panel, then builds the groups. Each drive-changeable group is recorded
 * in three lookup maps and registered with that update source. When updates arrive,
 * _timedUpdates_Update posts tree-name and element refreshes to the thread that built the control.
 * The base list calls FullList, FilterList, RefreshList and GetNonDefaults to fill and filter the
 * grid, and column widths are kept in settings that are written when the process exits.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using BRIROTO.ActionButton;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.GUI.Utilities;
using BRIROTO.StdDrive.DPI.FileGroups;
using BRIROTO.StdDrive.DSI;
using BRIROTO.StdDrive.DSI.CommIo;
using BRIROTO.StdDrive.DSI.MultiDrive_Modbus;
using ElnoVan;

using MELVIZAParameterList = BRIROTO.GUI.ParameterList.ParameterList;

namespace BRIROTO.GUI.ParameterList.DsiParameterList
{
	/// <summary>
	/// Class to view and edit DSI parameters.
	/// </summary>
	[SuppressMessage("Microsoft.Design", "CA1063:ImplementIDisposableCorrectly", Justification = "Managed by host")]
	public partial class DsiList : MELVIZAParameterList
	{
		/// <summary>
		/// Source collection; also supplies the device image shown as ProgressImage.
		/// </summary>
		private IDsiParameters m_parameters;
		/// <summary>
		/// Parameters shown under the all-parameters group and returned by FullList; hidden items
		/// are left out when the collection's HideHidden is set.
		/// </summary>
		private List<IDsiParameterItem> m_allParameters;
		private bool m_isDiagnostic;
		private CustomGroup.CustomGroupEdit m_customGroupEditWindow;
		/// <summary>
		/// Captured on the constructing thread so timed-update callbacks can post UI work back to
		/// it.
		/// </summary>
		private ThreadInvoker m_mainInvoker;
		private TimedUpdates _timedUpdates;
		/// <summary>
		/// These three maps are filled together, and only for groups whose descriptor has the Ram
		/// bit; the first two route update sources to tree nodes, the third maps a node back to its
		/// group.
		/// </summary>
		private Dictionary<IDsiGroupElements, MelvizaParameterListGroupInfo> _customGroups;
		private Dictionary<IDsiGroupName, MelvizaParameterListGroupInfo> _customNames;
		private Dictionary<MelvizaParameterListGroupInfo, IDsiGroup> _groups;

		/// <summary>
		/// Runs once per application domain, so the settings save is hooked a single time however
		/// many lists are created.
		/// </summary>
		static DsiList()
		{
			AppDomain.CurrentDomain.ProcessExit += new EventHandler(CurrentDomain_ProcessExit);
		}

		/// <summary>
		/// Constructs a DsiList with the given data grid, it sets the grid as the main
		/// data grid for the list.
		/// </summary>
		/// <param name="grid">The grid to be the main data grid for this list.</param>
		public DsiList(DsiParameterDataGridView grid)
			: this()
		{
			// The grid created by the field initializer is replaced here; this must happen before
			// Initialize, which is what adds dsiParameterDataGridView1 to the panel.
			dsiParameterDataGridView1 = grid;
		}

		/// <summary>
		/// The main visibile DsiParameterDataGridView object.
		/// </summary>
		protected DsiParameterDataGridView dsiParameterDataGridView1 = new DsiParameterDataGridView();

		//***************************************************************************************
		/// <summary>
		/// Constructor
		/// </summary>
		public DsiList()
		{
			InitializeComponent();

			this._customGroups = new Dictionary<IDsiGroupElements, MelvizaParameterListGroupInfo>();
			this._customNames = new Dictionary<IDsiGroupName, MelvizaParameterListGroupInfo>();
			this._groups = new Dictionary<MelvizaParameterListGroupInfo, IDsiGroup>();

			this.m_mainInvoker = ThreadInvoker.Current;

			// Polls every 500 ms; its listen set stays empty until Initialize registers changeable
			// groups, so early ticks find nothing to route.
			this._timedUpdates = new TimedUpdates(new TimeSpan(0, 0, 0, 0, 500), MessagePriority.Normal, DataInvalidation.Main,
													CallbackData.Save, CallbackFrequency.Each);
			this._timedUpdates.Update += this._timedUpdates_Update;
			// Disposed in Dispose along with the designer components.
			this._timedUpdates.StartUpdates();
		}

		//***************************************************************************************
		// Keep track of column widths as they change
		private void DataGridView_ColumnWidthChanged(object sender, DataGridViewColumnEventArgs e)
		{
			// Only columns 0 to 8 have settings slots; widths of any further columns are not kept.
			switch (e.Column.Index)
			{
				case 0:
					Properties.Settings.Default.Column0Width = dsiParameterDataGridView1.Columns[0].Width;
					break;
				case 1:
					Properties.Settings.Default.Column1Width = dsiParameterDataGridView1.Columns[1].Width;
					break;
				case 2:
					Properties.Settings.Default.Column2Width = dsiParameterDataGridView1.Columns[2].Width;
					break;
				case 3:
					Properties.Settings.Default.Column3Width = dsiParameterDataGridView1.Columns[3].Width;
					break;
				case 4:
					Properties.Settings.Default.Column4Width = dsiParameterDataGridView1.Columns[4].Width;
					break;
				case 5:
					Properties.Settings.Default.Column5Width = dsiParameterDataGridView1.Columns[5].Width;
					break;
				case 6:
					Properties.Settings.Default.Column6Width = dsiParameterDataGridView1.Columns[6].Width;
					break;
				case 7:
					Properties.Settings.Default.Column7Width = dsiParameterDataGridView1.Columns[7].Width;
					break;
				case 8:
					Properties.Settings.Default.Column8Width = dsiParameterDataGridView1.Columns[8].Width;
					break;
			}
		}

		/// <summary>
		/// Subscribes to the grid's EndEditWithError for its lifetime so a caller can learn whether
		/// committing an edit raised an error; Dispose unsubscribes.
		/// </summary>
		private class EndChecking : IDisposable
		{
			private DsiParameterDataGridView m_grid;
			public bool ShowedError { get; private set; }

			public EndChecking(DsiParameterDataGridView grid)
			{
				m_grid = grid;
				m_grid.EndEditWithError += this.grid_EndEditWithError;
			}

			private void grid_EndEditWithError(object sender, EventArgs e)
			{
				ShowedError = true;
			}

			public void Dispose()
			{
				m_grid.EndEditWithError -= grid_EndEditWithError;
			}
		}

		/// <summary>
		/// Carries the drive group so UpdateEditGroupButtonEnable can reach its GroupName from the
		/// tree node.
		/// </summary>
		private class DsiGroupInfo : MelvizaParameterListGroupInfo
		{
			public IDsiGroup Group { get; set; }
		}

		/// <summary>
		/// Determines whether pending edits are okay to close.
		/// </summary>
		/// <returns>If there are no pending edits, and it is okay to close, then true.
		/// If there are pending edits that cannot be committed the check will inform the user and return
		/// false.
		/// </returns>
		public bool IsOkToClose()
		{
			// Only a dirty cell needs committing; otherwise there is nothing that could fail.
			if (dsiParameterDataGridView1.IsCurrentCellDirty)
			{
				using (var endChecker = new EndChecking(dsiParameterDataGridView1))
				{
					dsiParameterDataGridView1.EndEdit();
					// The result is read inside the using block, so the error flag is taken before
					// the handler is detached.
					return !endChecker.ShowedError;
				}
			}

			return true;
		}

		//***************************************************************************************
		/// <summary>
		/// Intializes the control with DSI parameter data.
		/// </summary>
		/// <param name="parameters">DSI parameter collection</param>
		/// <param name="isDiagnostics"></param>
		public void Initialize(IDsiParameters parameters, bool isDiagnostics)
		{
			dsiParameterDataGridView1.UDCHost = this.UDCHost;

			panelDataGridViewHost.Controls.Add(dsiParameterDataGridView1);
			dsiParameterDataGridView1.Dock = DockStyle.Fill;

			dsiParameterDataGridView1.ColumnWidthChanged += DataGridView_ColumnWidthChanged;

			m_parameters = parameters;
			m_isDiagnostic = isDiagnostics;

			// With HideHidden set, items whose descriptor is marked Hidden are dropped from the
			// full list.
			if (parameters.HideHidden)
			{
				this.m_allParameters = new List<IDsiParameterItem>(parameters.Parameters.Values.Where(item => !item.Descriptor.Hidden));
			}
			else
			{
				this.m_allParameters = new List<IDsiParameterItem>(parameters.Parameters.Values);
			}

			MelvizaParameterListGroupInfo selectedGroup = null;
			IDsiFileGroups fileGroups;
			// Groups are built only outside diagnostics, when the owner has file-group data, both
			// that data and its display-language data are fully initialized, and at least one file
			// exists; otherwise selectedGroup stays null and the compare button is reset instead.
			if (!isDiagnostics &&
				parameters.Owner.Data_TryGetValue<IDsiFileGroups>(out fileGroups) &&
				fileGroups.InitResult.InitAmount == InitializedAmount.Full &&
				((DsiLangModuleData)fileGroups).DisplayLangInit.InitAmount == InitializedAmount.Full &&
				fileGroups.Files.Count > 0)
			{
				// The all-parameters group is added first and becomes the selection at the end of
				// Initialize.
				selectedGroup = this.AddGroup(Properties.Resources.AllParameters, this.m_allParameters, null);

				bool allowCustomGroups = this.AllowCustomGroups(this.UDCHost, fileGroups);

				foreach (var file in fileGroups.Files.Values)
				{
					// Files with an empty name are skipped together with all their groups.
					if (!string.IsNullOrEmpty(file.Name))
					{
						var mainGroupInfo = this.AddGroup(file.Name, null, null);

						// Get custom groups
						foreach (var group in file.Groups.Values)
						{
							// A group is shown if custom groups are allowed or if its descriptor
							// has neither the Ram nor the Flash bit, so without permission every
							// Ram or Flash group is hidden.
							if (allowCustomGroups || (!group.Descriptor.IsBitSetUInt08(DpiFileGroupDescriptor.Ram) &&
														!group.Descriptor.IsBitSetUInt08(DpiFileGroupDescriptor.Flash)))
							{
								// Flash vs. Ram descriptor, level 2 groups 
								// can be changed by the drive.
								bool changableGroups = group.Descriptor.IsBitSetUInt08(DpiFileGroupDescriptor.Ram);

								if (!string.IsNullOrEmpty(group.Name))
								{
									// Groups with an empty name get no node.
									var groupInfo = this.AddGroup(mainGroupInfo, new DsiGroupInfo() { Text = group.Name, Group = group, Parameters = group.GroupParamters, IsGroupEditable = changableGroups });

									if (changableGroups)
									{
										// Dictionary.Add throws ArgumentException if the same
										// elements or name object is already a key.
										this._customGroups.Add(group.CustomElements, groupInfo);
										this._customNames.Add(group.GroupName, groupInfo);
										this._groups.Add(groupInfo, group);

										// Registering both sources makes changes to the group's
										// members or name arrive in _timedUpdates_Update.
										this._timedUpdates.ListenUpdates.Add(group.CustomElements);
										this._timedUpdates.ListenUpdates.Add(group.GroupName);
									}
								}
							}
						}
					}
				}
			}

			// Assign saved column widths
			if (Properties.Settings.Default.Column0Width > 0)
				dsiParameterDataGridView1.Columns[0].Width = Properties.Settings.Default.Column0Width;
			// A stored width of zero or less means no width was saved, so the grid's default is
			// kept.
			if (Properties.Settings.Default.Column1Width > 0)
				dsiParameterDataGridView1.Columns[1].Width = Properties.Settings.Default.Column1Width;
			if (Properties.Settings.Default.Column2Width > 0)
				dsiParameterDataGridView1.Columns[2].Width = Properties.Settings.Default.Column2Width;
			if (Properties.Settings.Default.Column3Width > 0)
				dsiParameterDataGridView1.Columns[3].Width = Properties.Settings.Default.Column3Width;
			if (Properties.Settings.Default.Column4Width > 0)
				dsiParameterDataGridView1.Columns[4].Width = Properties.Settings.Default.Column4Width;
			if (Properties.Settings.Default.Column5Width > 0)
				dsiParameterDataGridView1.Columns[5].Width = Properties.Settings.Default.Column5Width;
			if (Properties.Settings.Default.Column6Width > 0)
				dsiParameterDataGridView1.Columns[6].Width = Properties.Settings.Default.Column6Width;
			if (Properties.Settings.Default.Column7Width > 0)
				dsiParameterDataGridView1.Columns[7].Width = Properties.Settings.Default.Column7Width;
			if (Properties.Settings.Default.Column8Width > 0)
				dsiParameterDataGridView1.Columns[8].Width = Properties.Settings.Default.Column8Width;

			// If group is set, then select it
			if (selectedGroup.IsNotNull())
			{
				// Selecting the group fills the grid with the all-parameters list.
				this.SelectGroup(selectedGroup);
			}
			else
			{
				this.ResetCompareButton();
			}
		}

		/// <summary>
		/// Returns false unless the drive reports the CstmGpsAdj support bit. It returns true when
		/// the connection is wholly offline and there is either no host or a host that allows node
		/// selection, or when there is no connected module, or when that module reports
		/// NVAccessRestriction.
		/// </summary>
		private bool AllowCustomGroups(IBaseUserControl.IUDCHost host, IDsiFileGroups fileGroups)
		{
			if (!fileGroups.DeviceInfo.SupportBits.LastRead.Value_Data.IsBitSetUInt32(DsiSupportBits.CstmGpsAdj))
			{
				// Drive does not support custom groups
				return false;
			}

			if ((host.IsNull() || host.SupportBits.HasBit(IBaseUserControl.UDCHostSupportBits.NodeSelectable)) &&
				fileGroups.Node.Connection.IsWhollyOffline())
			{
				return true;
			}

			if (fileGroups.Node.ConnectedModule.IsNull() ||
				fileGroups.Node.ConnectedModule.Data_GetValue<IDsiDeviceInfo>().ExtendedSupportBits.LastRead.Value_Data.HasBit(DsiExtendedSupportBits.NVAccessRestriction))
			{
				return true;
			}

			return false;
		}

		//***************************************************************************************
		/// <summary>
		/// Initializes control with extra communication objects.
		/// </summary>
		/// <param name="parameters">DSI parameter collection</param>
		/// <param name="isDiagnostics"></param>
		/// <param name="commIO"></param>
		/// <param name="modbusMaster"></param>
		/// <param name="driveModbus"></param>
		/// <param name="dsidpiExtensions"></param>
		internal void Initialize(IDsiParameters parameters, bool isDiagnostics, IHsDsiCommIoClass commIO,
			IDsiModbusMaster modbusMaster, IDsiDriveModbus driveModbus, IDsiDpiExtensions dsidpiExtensions)
		{
			// The communication objects are set on the grid before the shared Initialize runs.
			dsiParameterDataGridView1.CommIo = commIO;
			dsiParameterDataGridView1.ModbusMaster = modbusMaster;
			dsiParameterDataGridView1.DriveModbus = driveModbus;
			dsiParameterDataGridView1.DsiDpiExtensions = dsidpiExtensions;

			Initialize(parameters, isDiagnostics);
		}

		/// <summary>
		/// Updates whose source is not a registered group name or element set are ignored; matches
		/// are posted with BeginThreadInvoke to the thread captured in the constructor, so tree
		/// changes happen there.
		/// </summary>
		private void _timedUpdates_Update(object sender, TimedUpdateEventArgs e)
		{
			MelvizaParameterListGroupInfo group;
			foreach (var update in e.CurrentUpdates)
			{
				if (update.DataSource is IDsiGroupName)
				{
					if (this._customNames.TryGetValue((IDsiGroupName)update.DataSource, out group))
					{
						this.m_mainInvoker.BeginThreadInvoke(new Action<KindredData<string>, MelvizaParameterListGroupInfo>(this.UpdateGroupName), new object[] { update.Data, group });
					}
				}
				else if (update.DataSource is IDsiGroupElements)
				{
					if (this._customGroups.TryGetValue((IDsiGroupElements)update.DataSource, out group))
					{
						this.m_mainInvoker.BeginThreadInvoke(new Action<KindredData<ReadOnlyCollection<ushort>>, MelvizaParameterListGroupInfo>(this.UpdateGroupElements), new object[] { update.Data, group });
					}
				}
			}
		}

		/// <summary>
		/// The posted value is not used; the name is read again from the group when the call runs.
		/// </summary>
		private void UpdateGroupName(KindredData<string> lastRead, MelvizaParameterListGroupInfo node)
		{
			IDsiGroup group;
			if (this._groups.TryGetValue(node, out group))
			{
				this.UpdateTreeNodeName(node, group.Name);
			}
		}

		/// <summary>
		/// Likewise reloads the members from the group's GroupParamters instead of using the posted
		/// list.
		/// </summary>
		private void UpdateGroupElements(KindredData<ReadOnlyCollection<ushort>> lastRead, MelvizaParameterListGroupInfo node)
		{
			IDsiGroup group;
			if (this._groups.TryGetValue(node, out group))
			{
				this.UpdateGroupElements(node, group.GroupParamters);
			}
		}

		/// <summary>
		/// String to be printed on top of the print.
		/// </summary>
		public string PrintHeader { get; set; }

		/// <summary>
		/// Table to be printed.
		/// </summary>
		public DataGridView PrintTable { get { return dsiParameterDataGridView1;} }

		//***************************************************************************************
		/// <summary>
		/// MELVIZAParameterList implementation.
		/// </summary>
		protected override IList FullList
		{
			get { return this.m_allParameters; }
		}

		protected override Image ProgressImage
		{
			get { return this.m_parameters.DeviceInfo.Image; }
		}

		/// <summary>
		/// An item counts as non-default when its last read internal value differs from its default
		/// internal value; the result is stamped with the current UTC time.
		/// </summary>
		protected override BasicObjects.ResponseMessage<IList> GetNonDefaults(IList toCompare)
		{
			var items = new List<IDsiParameterItem>();

			foreach (IDsiParameterItem item in toCompare)
			{
				if (item.InternalValue.LastRead.Value_Data != item.DefaultInternalData.Value_Data)
				{
					items.Add(item);
				}
			}

			return new BasicObjects.ResponseMessage<IList>(items, DateTime.UtcNow);
		}

		/// <summary>
		/// Matches the filter text box's text, ignoring case, against name, units or the number's
		/// digits; for example "53" matches parameter 535 and "acc" matches a name containing
		/// "Accel".
		/// </summary>
		protected override IList FilterList(IList data, string filter)
		{
			IList<IDsiParameterItem> allParameters = (IList<IDsiParameterItem>)data;
			return allParameters.Where(param =>
			{
				bool found = param.Name.ToUpper(CultureInfo.CurrentCulture).Contains(this.FilterValueTextBox.Text.ToUpper(CultureInfo.CurrentCulture));
				found |= param.Units.ToUpper(CultureInfo.CurrentCulture).Contains(this.FilterValueTextBox.Text.ToUpper(CultureInfo.CurrentCulture));
				found |= param.Number.ToString(CultureInfo.CurrentCulture).Contains(this.FilterValueTextBox.Text.ToUpper(CultureInfo.CurrentCulture));
				return found;
			}).ToList();
		}

		protected override void RefreshList(IList items)
		{
			IList<IDsiParameterItem> parameters = (IList<IDsiParameterItem>)items;
			if (parameters.IsNull())
				parameters = new List<IDsiParameterItem>();

			// Selection is only carried over when there was a selected row and the new list is not
			// empty.
			if (parameters.Count() > 0 && dsiParameterDataGridView1.SelectedRows.Count > 0)
			{
				// We are refreshing the list before the selected
				// item is gone.  If the parameter is still in the
				// new list, try to select it and move the scroll
				// bar so that the parameter will be at the same 
				// placement.
				ushort selectedNumber = (ushort)dsiParameterDataGridView1.SelectedRows[0].Cells[0].Value;
				// Offset of the selected row from the top visible row; if row 20 is selected and
				// row 15 is first shown, this is 5.
				int oldFocusLevel = dsiParameterDataGridView1.SelectedRows[0].Index - dsiParameterDataGridView1.FirstDisplayedScrollingRowIndex;

				dsiParameterDataGridView1.Parameters = parameters;

				int newFocusIndex = -1;
				foreach (DataGridViewRow row in dsiParameterDataGridView1.Rows)
				{
					// Column 0 must hold the parameter number as a ushort for this cast.
					ushort number = (ushort)row.Cells[0].Value;
					if (number == selectedNumber)
					{
						newFocusIndex = row.Index;
						break;
					}
				}

				if (newFocusIndex >= 0)
				{
					dsiParameterDataGridView1.ClearSelection();
					dsiParameterDataGridView1.Rows[newFocusIndex].Selected = true;
				}

				// Keeps the same offset: if the parameter now sits at row 8, row 3 becomes the
				// first shown; if it was not found the index is -1 and with a non-negative offset
				// no scroll happens.
				if ((newFocusIndex - oldFocusLevel >= 0) && (newFocusIndex - oldFocusLevel < dsiParameterDataGridView1.Rows.Count))
				{
					dsiParameterDataGridView1.FirstDisplayedScrollingRowIndex = newFocusIndex - oldFocusLevel;
				}
			}
			else
			{
				dsiParameterDataGridView1.Parameters = parameters;
			}
		}

		protected override void UpdateEditGroupButtonEnable(MelvizaParameterListGroupInfo groupInfo)
		{
			base.UpdateEditGroupButtonEnable(groupInfo);

			// Without a host the group name counts as editable; with one, only if it allows node
			// selection.
			bool groupNameEditable = true;
			if (this.UDCHost.IsNotNull())
			{
				groupNameEditable = this.UDCHost.SupportBits.HasBit(IBaseUserControl.UDCHostSupportBits.NodeSelectable);
			}

			// The cast holds for editable groups, which Initialize always creates as DsiGroupInfo.
			this.editGroupButton.Enabled = groupInfo.IsGroupEditable && ((DsiList.DsiGroupInfo)groupInfo).Group.GroupName.CanUse(groupNameEditable);
		}

		private static void CurrentDomain_ProcessExit(object sender, EventArgs e)
		{
			Properties.Settings.Default.Save();
		}

		protected override void MoveFocusToGrid()
		{
			// Moving focus to cell will cause values to be read
			// directly from (first) cell.
			dsiParameterDataGridView1.Focus();

			// Focusing the grid alone leaves no current cell, so the first cell of the selected
			// row is selected.
			if (dsiParameterDataGridView1.SelectedRows.Count > 0)
			{
				dsiParameterDataGridView1.SelectedRows[0].Cells[0].Selected = true;
			}
		}

		/// <summary>
		/// Determines whether the custom group editor is open (active).
		/// </summary>
		public bool CustomGroupEditorOpen
		{
			// False when no editor window has been set, otherwise whether that window is active.
			get { return this.m_customGroupEditWindow != null && this.m_customGroupEditWindow.IsActive; }
		}
	}
}
