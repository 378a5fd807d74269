namespace TorvaZa.ConnectedComponentsWorkbench.CCWUtilities
{
	using System;
	using System.ComponentModel.Design;
	using System.IO;
	using System.Windows.Forms;
	using Microsoft.VisualStudio;
	using Microsoft.VisualStudio.Shell;
	using Microsoft.VisualStudio.Shell.Interop;
	using Microsoft.Win32;
	using SELDALOR.Core.Globalization;

	/// <summary>
	/// Provides helper methods that serves to show project in MRU menu
	/// </summary>
	public static class MRUItemsUtil
	{
		// 218210f7-9410-4770-a3c4-16a49c525ad0 {Recent Item menu}
		private const string guidCCW_Shell_FileRecentProjectsCmdSet = "218210f7-9410-4770-a3c4-16a49C525ad0";

		// CCW_Shell_FileRecentProjectsCmd: 0x0105 {Recent projects}
		private const uint cmdidFileRecentProjectsCmd = 0x0105;
		/// <summary>
		/// Menu command IDs run from baseMRUID up to baseMRUID + 23, one per list slot.
		/// </summary>
		private const int baseMRUID = 0x0500;
		private const int maxMruItemsToDisplay = 6;

		private static MruList m_mruList;

		/// <summary>
		/// Sets up the MRU menu to remember things we have used before and repopulate in the box
		/// </summary>
		/// <param name="mcs">The OleMenuCommandService for CCW</param>
		public static void InitMRUMenu(OleMenuCommandService mcs)
		{
			InitializeMRUList();
			// State a range of command id (not the real one). These command-id should be declared 
			// in the VSCT. This range support up to 24 items in the Recent Projects list.
			for (int i = 0; i < 24; i++)
			{
				// All 24 slots are registered up front and hidden in OnMRUQueryStatus when unused,
				// because the menu cannot grow at run time.
				CommandID commandID = new CommandID(new Guid(guidCCW_Shell_FileRecentProjectsCmdSet), baseMRUID + i);
				OleMenuCommand recentSolutionMenuCommand = new OleMenuCommand(OnMRUExec, commandID);
				recentSolutionMenuCommand.BeforeQueryStatus += OnMRUQueryStatus;
				mcs.AddCommand(recentSolutionMenuCommand);
			}
		}

		private static void InitializeMRUList()
		{
			if (null == m_mruList)
			{
				RegistryKey root = VSRegistry.RegistryRoot(__VsLocalRegistryType.RegType_UserSettings);
				string mruRegKey = root.Name + "\\" + "ProjectMRU";
				// Remove the "HKEY_CURRENT_USER\" part in key name
				int indexPosBackSlash = mruRegKey.IndexOf('\\');
				// Cuts the text up to the first backslash, the hive name, so the path is relative
				// to the hive.
				mruRegKey = mruRegKey.Substring(indexPosBackSlash + 1);

				// Holds up to 24 entries, the same as the number of registered commands; fewer may
				// be shown.
				m_mruList = new MruList(mruRegKey, 24);
			}
			// Reloads even when the list already exists, so InitMRUMenu picks up changes made to
			// the registry.
			m_mruList.LoadFromRegistry();
		}

		private static int m_MruItemsToDisplay = maxMruItemsToDisplay;
		private static void OnMRUQueryStatus(object sender, EventArgs e)
		{
			// get number of recent items to display
			m_MruItemsToDisplay = maxMruItemsToDisplay;
			using (RegistryKey root = VSRegistry.RegistryRoot(__VsLocalRegistryType.RegType_UserSettings))
			{
				using (RegistryKey key = root.OpenSubKey("General", false))
				{
					// Reads the user's display count on each query; zero or a negative value falls
					// back to six.
					int count = (key != null) ? (int)key.GetValue("MRUListItemCount", maxMruItemsToDisplay) : maxMruItemsToDisplay;
					if (count > 0)
						m_MruItemsToDisplay = count;
				}
			}

			OleMenuCommand recentSolutionMenuCommand = sender as OleMenuCommand;
			if (null != recentSolutionMenuCommand)
			{
				int index = recentSolutionMenuCommand.CommandID.ID - baseMRUID;
				// A slot is shown only if it has an entry and lies within the display count.
				if ((index >= 0) && (index < m_mruList.Count) && (index < m_MruItemsToDisplay))
				{
					recentSolutionMenuCommand.Visible = true;
					recentSolutionMenuCommand.Text = m_mruList[index];
					// Opening another solution during a build, debugging or a download is blocked
					// by disabling the item.
					recentSolutionMenuCommand.Enabled = !SolutionItemsUtil.IsBuildingContext() && !SolutionItemsUtil.IsDebugging() && !SolutionItemsUtil.IsDownloading();
				}
				else
				{
					recentSolutionMenuCommand.Visible = false;
				}
			}
		}

		private static void OnMRUExec(object sender, EventArgs e)
		{

			OleMenuCommand recentSolutionMenuCommand = sender as OleMenuCommand;
			if (null != recentSolutionMenuCommand)
			{
				int index = recentSolutionMenuCommand.CommandID.ID - baseMRUID;

				if ((index >= 0) && (index < m_mruList.Count))
				{
					string solutionPathName = m_mruList[index];
					int hr = VSConstants.E_FAIL;
					FileInfo fileInfo = new FileInfo(solutionPathName);
					if (fileInfo.Exists)
					{
						IVsSolution2 solution2 = Package.GetGlobalService(typeof(IVsSolution)) as IVsSolution2;
						hr = solution2.OpenSolutionFile(0, solutionPathName);
					}

					// An unchanged E_FAIL means the file was missing; a reported success is also
					// treated as a failure when no solution ends up open.
					if (!(VSConstants.S_OK == hr) || SolutionItemsUtil.IsSolutionOpen() == false)
					{
						// if the project could not be opened because it no longer exists in its last known location, 
						// ask user to remove it from the list of MRU
						if (VSConstants.E_ABORT != hr) // no prompt when opening was aborted
						{
							// Only asks about removal; a No answer keeps the entry.
							DialogResult dialogResult = MessageBox.Show(string.Format(ShellRes.CmdPackageRemoveMruItemPromptMessage, solutionPathName),
															"Connected Components Workbench",
															MessageBoxButtons.YesNo,
															MessageBoxIcon.Question);
							if (dialogResult == DialogResult.No)
								return; // don't remove

							m_mruList.Remove(solutionPathName);
							m_mruList.SaveToRegistry();
							// Reloads after saving so the menu matches what was saved.
							m_mruList.LoadFromRegistry();
						}
					}
					//project opened successfully
					else
					{
						// Adding it again moves the solution to the top of the list.
						AddToMRUList(solutionPathName);
					}
				}
			}
		}

		/// <summary>The recent connection paths, newest first, as the connection path page adds them.</summary>
		public static System.Collections.Generic.List<string> GetRecentConnections()
		{
			return new System.Collections.Generic.List<string>(recentConnections);
		}

		/// <summary>Puts a connection path at the top of the recent connections.</summary>
		public static void AddRecentConnection(string path)
		{
			if (!string.IsNullOrEmpty(path))
			{
				recentConnections.Remove(path);
				recentConnections.Insert(0, path);
			}
		}

		private static readonly System.Collections.Generic.List<string> recentConnections = new System.Collections.Generic.List<string>();

		/// <summary>
		/// Adds project name to the MruList
		/// </summary>
		/// <param name="itemToAdd">Name of project</param>
		public static void AddToMRUList(string itemToAdd)
		{
			if (m_mruList != null && !string.IsNullOrEmpty(itemToAdd))
			{
				m_mruList.Add(itemToAdd);
				m_mruList.SaveToRegistry();

                // Important!!! Needed to update item@top of Recent Items list
				m_mruList.LoadFromRegistry();
                    
			}
		}
		/// <summary>
		/// Remove the project from the MruList
		/// </summary>
		/// <param name="itemToRemove">Name of project</param>
		/// <returns>Operation result: project name was removed or not.</returns>
		public static bool RemoveFromMruList(string itemToRemove)
		{
			bool result = false;
			if (m_mruList != null && !string.IsNullOrEmpty(itemToRemove))
			{
				result = m_mruList.Remove(itemToRemove);
				m_mruList.SaveToRegistry();
				m_mruList.LoadFromRegistry();
			}
			return result;
		}
	}
}
