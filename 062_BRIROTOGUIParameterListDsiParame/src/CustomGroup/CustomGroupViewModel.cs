/*
 * Lets the user edit a device group's list of custom element numbers. Initialize loads the group's
 * stored numbers into a sorted local set and builds the source tree: an "all parameters" entry,
 * then one entry per file holding every other group's parameters. The UI picks a source through
 * SelectedFileGroup and narrows it with FilterText to produce AllFilteredItems. The add and remove
 * commands call AddGroupItem and RemoveGroupItem, which set the change flag and raise
 * notifications. IsOkToWriteChanges needs both a change and a valid group name, and WriteChanges
 * sends the local numbers to the device. Initialize must run before WriteChanges or before reading
 * Parameters.
 */
namespace BRIROTO.GUI.ParameterList.DsiParameterList.CustomGroup
{
	using ElnoVan;
	using BRIROTO.BasicObjects;
	using BRIROTO.DataModel;
	using BRIROTO.GUI.Utilities;
	using BRIROTO.GUI.IBaseUserControl;
	using BRIROTO.StdDrive.DSI;
	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.ComponentModel;
	using System.Globalization;
	using System.Linq;

	public class CustomGroupViewModel : INotifyPropertyChanged, IDataErrorInfo
	{
		/// <summary>
		/// The group being edited, set by Initialize; until then ValidateGroupName reports no
		/// error.
		/// </summary>
		IDsiGroup m_group = null;
		IUDCHost m_host = null;
		string m_filterText = string.Empty;
		string m_groupName = null;
		/// <summary>
		/// Set by name edits and by adding or removing items, and cleared at the end of Initialize,
		/// so freshly loaded data cannot be written until something changes.
		/// </summary>
		bool m_changesMade = false;

		/// <summary>
		/// Keyed by parameter number, so Values and Keys come out ascending and a number can appear
		/// only once; for example, a device list {12, 0, 5, 12} becomes keys 5 and 12.
		/// </summary>
		SortedList<int, GroupInfo> m_groupElements = new SortedList<int, GroupInfo>();

		FileGroupInfo m_selectedFileGroup = null;

		string m_customGroupHelp = "DsiCustomGroupEditor";

		/// <summary>
		/// Gets the max number of group elements that can be in a custom group on the device
		/// </summary>
		public Int32 MaxGroupElements { private set; get; }
				
		public IDsiParameters Parameters { private set; get; }
		
		public CustomGroupAddCommand AddCommand { private set; get; }

		public CustomGroupRemoveCommand RemoveCommand { private set; get; }

		public IEnumerable<FileGroupInfo> FileGroupInfo { get; private set; }
		
		public CustomGroupViewModel()
		{
			AddCommand = new CustomGroupAddCommand(this);

			RemoveCommand = new CustomGroupRemoveCommand(this);

			FileGroupInfo = new List<FileGroupInfo>();
		}
		
		public void Initialize(IDsiGroup group, IUDCHost host)
		{
			m_group = group;

			m_host = host;

			Parameters = group.Owner.Owner.Owner.Data_GetValue<IDsiParameters>();

			List<IDsiParameterItem> items = null;

			if (Parameters.HideHidden == true)
			{
				items = new List<IDsiParameterItem>(Parameters.Parameters.Values.Where(item => item.Descriptor.Hidden == false));
			}
			else
			{
				items = new List<IDsiParameterItem>(Parameters.Parameters.Values);
			}
			
			// Get the device's copy of the group
			IList<UInt16> numbers = group.CustomElements.LastRead.Value_Data;

			// Counts every slot the device returned, empty zero slots included; eight slots with
			// three in use still gives 8.
			MaxGroupElements = numbers.Count;

			m_groupName = group.GroupName.LastRead.Value_Data.Trim();

			// Initialize the dictionary for the groups custom data from what we read off of the device

			foreach (UInt16 number in numbers)
			{
				// For zero or duplicates, don't add to this local copy
				if (number == 0 || m_groupElements.ContainsKey(number))
				{
					continue;
				}

				GroupInfo groupInfo = new GroupInfo();

				groupInfo.Name = string.Empty;

				groupInfo.Number = number;

				// If the number is not among the listed items (for example, a hidden parameter
				// while HideHidden is on), the element keeps an empty name.
				IDsiParameterItem item = items.SingleOrDefault(param => param.Number == number);

				if (item != null)
				{
					groupInfo.Name = item.Name;
				}

				m_groupElements.Add(number, groupInfo);
			}

			// Add all the Parameters to All Parameters fileinfo list			
			List<GroupInfo> allParametersInfo = new List<GroupInfo>();

			foreach (IDsiParameterItem item in items)
			{
				GroupInfo groupInfo = new GroupInfo { Number = item.Number, Name = item.Name };

				lock (this)
				{
					allParametersInfo.Add(groupInfo);
				}
			}

			// FileGroupInfo is set only once
			List<BRIROTO.GUI.ParameterList.DsiParameterList.CustomGroup.FileGroupInfo> fileInfoList = (List<BRIROTO.GUI.ParameterList.DsiParameterList.CustomGroup.FileGroupInfo>)FileGroupInfo;

			fileInfoList.Clear();

			fileInfoList.Add(new BRIROTO.GUI.ParameterList.DsiParameterList.CustomGroup.FileGroupInfo
			{
				Name = CustomGroupEditRes.AllParameters,
				Parameters = allParametersInfo
			});

			// Populate the FileGroupInfo list of file-group pairs
			foreach (var file in m_group.Owner.Owner.Files.Values)
			{
				List<BRIROTO.GUI.ParameterList.DsiParameterList.CustomGroup.FileGroupInfo> fileChildren = new List<BRIROTO.GUI.ParameterList.DsiParameterList.CustomGroup.FileGroupInfo>();

				List<GroupInfo> childParameters = null;

				foreach (IDsiGroup group2 in file.Groups.Values)
				{
					// The group being edited is left out of its own source lists.
					if (group2.RefEquals(m_group) == false)
					{
						if (Parameters.HideHidden == true)
						{
							childParameters = group2.GroupParamters.Where(param => param.Descriptor.Hidden == false).Select(itemBuf =>
								new GroupInfo
								{
									Name = itemBuf.Name,
									Number = itemBuf.Number
								}).ToList();
						}
						else
						{
							childParameters = group2.GroupParamters.Select(itemBuf =>
								new GroupInfo
								{
									Name = itemBuf.Name,
									Number = itemBuf.Number
								}).ToList();
						}

						fileChildren.Add(new BRIROTO.GUI.ParameterList.DsiParameterList.CustomGroup.FileGroupInfo
						{
							Name = group2.Name,

							Parameters = childParameters
						});
					}
				}

				// Files with no other groups are skipped; file entries have null Parameters and
				// act only as parent nodes for their groups.
				if (fileChildren.Count > 0)
				{
					fileInfoList.Add(new BRIROTO.GUI.ParameterList.DsiParameterList.CustomGroup.FileGroupInfo
					{
						Name = file.Name,
						
						Parameters = null,

						ChildInfo = fileChildren
					});
				}
			}

			// We set the SelectedFileGroup for the ComboBox
			m_selectedFileGroup = fileInfoList[0];

			m_changesMade = false;

			OnPropertyChanged(nameof(FilterText), nameof(AllFilteredItems), nameof(GroupElements), nameof(GroupName), "FileGroupInfo", "SelectedFileGroup");
		}
		
		public void HelpRequested()
		{
			if (m_host.IsNotNull())
			{
				m_host.DisplayHelpTopic(m_customGroupHelp);
			}
		}

		/// <summary>
		/// Narrows the list's int keys back to device numbers; the keys came from UInt16 values, so
		/// the cast keeps them intact.
		/// </summary>
		static UInt16 ToUInt16(Int32 i)
		{
			return (UInt16)i;
		}

		public string GroupName
		{
			get
			{
				return m_groupName;
			}
			set
			{
				m_groupName = value;
				m_changesMade = true;
				OnPropertyChanged(new string[] { "GroupName", "IsOkToWriteChanges"});
			}
		}

		public FileGroupInfo SelectedFileGroup
		{
			get { return m_selectedFileGroup; }

			set 
			{
				// File-level entries have null Parameters, so picking one is ignored and the
				// previous source stays selected.
				if (value.Parameters.IsNull())
				{
					return;
				}

				m_selectedFileGroup = value;
				
				OnPropertyChanged("SelectedFileGroup", "AllFilteredItems");
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;

		public IEnumerable<GroupInfo> AllFilteredItems
		{
			get
			{
				lock (this)
				{
					if (m_selectedFileGroup.IsNull())
					{
						return new List<GroupInfo>();
					}

					// Both sides are upper-cased in the current UI culture, so the match ignores
					// case; filter "12" keeps number 120 and any name containing "12".
					if (string.IsNullOrEmpty(m_filterText) == false)
					{
						return m_selectedFileGroup.Parameters.Where(item =>
						{
							string filter = m_filterText.ToUpper(CultureInfo.CurrentUICulture);

							bool isCandidate = (item.Name.ToUpper(CultureInfo.CurrentUICulture).Contains(filter));

							isCandidate |= (item.Number.ToString(CultureInfo.CurrentUICulture).Contains(filter));

							return isCandidate;
						}).ToList();
					}
					else
					{
						// Returns a copy, so later edits to the source list do not affect what the
						// caller holds.
						return new List<GroupInfo>(m_selectedFileGroup.Parameters);
					}
				}
			}
		}

		public IList<GroupInfo> GroupElements
		{
			get
			{
				IList<GroupInfo> items = null;

				lock (this)
				{
					// Copies the values under the lock, so the caller gets a snapshot taken in
					// ascending number order.
					items = new List<GroupInfo>(m_groupElements.Values);
				}

				return items;
			}
		}

		public string FilterText
		{
			get { return m_filterText; }

			set
			{
				m_filterText = value;

				OnPropertyChanged(nameof(FilterText), nameof(AllFilteredItems));
			}
		}

		/// <summary>
		/// Checks if the number of a parameter is present
		/// in the To Group column
		/// </summary>
		/// <param name="number"></param>
		/// <returns></returns>
		internal Boolean GroupContainsItem(UInt16 number)
		{
			return m_groupElements.ContainsKey(number);
		}

		/// <summary>
		/// SortedList.Add throws on an existing key, so callers must check GroupContainsItem first.
		/// </summary>
		internal void AddGroupItem(UInt16 number, String name)
		{
			lock (this)
			{
				m_groupElements.Add(number, new GroupInfo() { Number = number, Name = name });
			}

			m_changesMade = true;

			OnPropertyChanged(new string[] { "GroupElements", "IsOkToWriteChanges" });
		}

		internal void RemoveGroupItem(UInt16 number)
		{
			lock (this)
			{
				m_groupElements.Remove(number);
			}

			m_changesMade = true;

			OnPropertyChanged(new string[] { "GroupElements", "IsOkToWriteChanges" });
		}
		
		#region IDataErrorInfo Members

		public string Error
		{
			get { return null; }
		}

		/// <summary>
		/// Part of the IDataErrorInfo contract: bindings query each property by name, and only
		/// GroupName can return an error text.
		/// </summary>
		public string this[string columnName]
		{
			get
			{
				return GetValidationError(columnName);
			}
		}

		#endregion // IDataErrorInfo Members

		string GetValidationError(string propertyName)
		{
			switch (propertyName)
			{
				case "GroupName": return ValidateGroupName();

				default:
					return null;
			}
		}

		string ValidateGroupName()
		{
			if (m_group.IsNull())
			{
				return null;
			}

			// The rules for the name belong to the device group's GroupName value, not to this
			// class.
			ValidateResponse<string> message = m_group.GroupName.Validate(GroupName);

			ResultInfo result = message.ResultInfo;

			if (result.IsSuccess == true)
			{
				return null;
			}

			return result.ErrorMessage.Message;
		}

		/// <summary>
		/// The handler is copied under the lock and invoked outside it, raising one PropertyChanged
		/// event per name in the given order.
		/// </summary>
		void OnPropertyChanged(params string[] properties)
		{
			PropertyChangedEventHandler handler = null;

			lock (this)
			{
				handler = PropertyChanged;
			}

			if (handler.IsNotNull())
			{
				foreach (string name in properties)
				{
					handler(this, new PropertyChangedEventArgs(name));
				}
			}
		}

		/// <summary>
		/// Bundles the long-task context with the numbers to send, so one argument can pass through
		/// the delegate.
		/// </summary>
		class DownloadData
		{
			public LongTaskData TaskData;

			public IEnumerable<UInt16> ToWrite;
		}

		/// <summary>
		/// invokes perform download
		/// </summary>
		/// <returns></returns>
		public ResultInfo WriteChanges(IntPtr ownerWindowHandle)
		{
			// The key list is built when the delegate runs, so it reflects the group contents at
			// that moment; only the used numbers are sent, in ascending order.
			Func<LongTaskData, ResponseMessage> download = taskData => PerformDownload(new DownloadData
			{
				TaskData = taskData,
				ToWrite = m_groupElements.Keys.Select(key => ToUInt16(key)).ToList()
			});

			// When wholly offline, the write runs directly on the calling thread with an empty
			// task context and no progress window.
			if (m_group.Owner.Owner.Node.Connection.IsWhollyOffline() == true)
			{
				return download(new LongTaskData(null)).ResultInfo;
			}
			else
			{
				// When online, the write runs as a long task with a cancel button, owned by the
				// given window.
				TaskManager taskManager = new TaskManager(new Win32WindowWrapper(ownerWindowHandle), LongTaskOptions.CancelButton, CustomGroupEditRes.DownloadGroupTitle);

				var task = taskManager.CreateTask(download, null, Parameters.DeviceInfo.Image, CustomGroupEditRes.DownloadGroupTitle);

				return task.Run().ResultInfo;
			}
		}

		ResponseMessage<KindredData<ReadOnlyCollection<UInt16>>> PerformDownload(DownloadData d)
		{
			return m_group.CustomElements.SynchronousWrite(d.TaskData, true, d.ToWrite);
		}

		public Boolean IsOkToWriteChanges
		{
			get
			{
				// Both conditions must hold: an unchanged group, or one with an invalid name,
				// cannot be written.
				return (m_changesMade == true) && (ValidateGroupName().IsNull());
			}
		}
	}

	/// <summary>
	/// Data to distinguish different Groups and its corresponding Custom Group Parameters
	/// </summary>
	public class GroupInfo
	{
		public ushort Number { set; get; }

		public string Name { set; get; }
	}

	/// <summary>
	/// An entry is either a source list with Parameters set, or a file node with ChildInfo set and
	/// Parameters null.
	/// </summary>
	public class FileGroupInfo
	{
		public string Name { get; internal set; }

		public IEnumerable<FileGroupInfo> ChildInfo { get; internal set; }

		public IEnumerable<GroupInfo> Parameters { get; internal set; }

		public FileGroupInfo()
		{
		}
	}
}
