namespace SELDALOR.DeviceManager
{
	using System;
	using System.Collections.Generic;
	using System.Diagnostics;
	using System.Drawing;
	using System.IO;
	using System.Runtime.InteropServices;
	using System.Windows.Forms;
	using EnvDTE;
	using ZalveLia.Acf.Core.Authoring;
	using log4net;
	using Microsoft.VisualStudio.Shell.Interop;
	using Microsoft.Win32;
	using SELDALOR.CatalogService;
	using SELDALOR.ShellInterop;
	using BRIROTO.BasicObjects;
	using BRIROTO.Comm;
	using BRIROTO.DataModel;
	using BRIROTO.DataModel.UseComm;
	using BRIROTO.DataModel.UseFile;
	using BRIROTO.GUI.Utilities;
	using ElnoVan;

	/// <summary>
	/// Provides support for the DeviceCatalogService extension point
	/// </summary>
	[Guid("0A5F790F-0CB5-4f88-B012-1C3E0F01C6DB")]
	public class UdcCatalogService : IDeviceCatalog2, IDeviceCatalog, IDeviceCatalogDragEvents, IHelpAbout
	{
		/// <summary>
		/// The logger object
		/// </summary>
		private static ILog logger = LogManager.GetLogger(typeof(UdcCatalogService));

		/// <summary>
		/// The task manager used for connecting to devices
		/// </summary>
		private TaskManager m_taskManager;

		/// <summary>
		/// The most recently provided catalog data
		/// </summary>
		private List<IDeviceCatalogItem> m_lastProvidedData;

		/// <summary>
		/// Provides a throttle access to the main thread
		/// </summary>
		private ThreadInvoker m_mainInvoker = ThreadInvoker.Current;

		/// <summary>
		/// Provides support for the CatalogUpdated event
		/// </summary>		
		private WeakEvent<EventArgs> m_catalogUpdated = new WeakEvent<EventArgs>();

		/// <summary>
		/// Initializes a new instance of the <see cref="UdcCatalogService"/> class.
		/// </summary>
		public UdcCatalogService()
		{
			// The handler is attached to a static event and never detached, so the static catalog
			// keeps this instance alive.
			ObjectCatalog.CatalogUpdated += new EventHandler<EventArgs>(ObjectCatalog_CatalogUpdated);
		}

		/// <summary>
		/// Event handler invoked when the catalog gets updated
		/// </summary>
		/// <param name="sender">The sender of the event</param>
		/// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
		void ObjectCatalog_CatalogUpdated(object sender, EventArgs e)
		{
			// Taken so the comparison against m_lastProvidedData does not mix with a concurrent
			// change to it.
			lock (this)
			{
				// get the current catalog data and compare it to what we provided last time.  If they are
				//  the same, we don't need to raise the event.
				List<IDeviceCatalogItem> currentCatalogData = GetCatalogDataFromDataModel();

				bool catalogDataDifferent = true;
				// Only a same-length pair of lists can count as unchanged; a null list on either
				// side or a length difference always raises the event.
				if (!currentCatalogData.IsNull() && !m_lastProvidedData.IsNull() && (m_lastProvidedData.Count == currentCatalogData.Count))
				{
					catalogDataDifferent = false;
					for (int i = 0; i < m_lastProvidedData.Count; i++)
					{
						// Compares by position and name only, so a reorder counts as a change
						// while a changed image or classification does not.
						if (m_lastProvidedData[i].Name != currentCatalogData[i].Name)
						{
							catalogDataDifferent = true;
							break;
						}
					}
				}

				// same data --> don't notify
				if (catalogDataDifferent)
				{
					m_catalogUpdated.Invoke(this, new EventArgs());
				}
			}
		}

		/// <summary>
		/// Gets the catalog items.
		/// </summary>
		/// <returns>A collection of catalog items</returns>
		public List<IDeviceCatalogItem> GetCatalogItems()
		{
			// This snapshot is what later catalog-update notifications compare against.
			this.m_lastProvidedData = this.GetCatalogDataFromDataModel();
			return this.m_lastProvidedData;
		}

		/// <summary>
		/// Gets the catalog data from data model.
		/// </summary>
		/// <returns>A collection of IDeviceCatalogItems containing all the new devices registered in melviza</returns>
		private List<IDeviceCatalogItem> GetCatalogDataFromDataModel()
		{
			List<IDeviceCatalogItem> catalogData = new List<IDeviceCatalogItem>();
			try
			{
				IList<INewDeviceData> deviceData = ObjectCatalog.GetAllNewDevices();
				foreach (INewDeviceData device in deviceData)
				{
					// Every item is tagged with MelvizaCamLibrary; the create methods turn away items
					// carrying any other CAM type.
					catalogData.Add(new DeviceCatalogItem(device.Classification, device.Name, device.Image, device, typeof(MelvizaCamLibrary)));
				}
			}
			catch
			{
			}
			// If reading the catalog throws, the items gathered so far are returned, possibly
			// none, and no error is raised.
			return catalogData;
		}

		/// <summary>
		/// Performs the action to integrate the item into the rest of the application.
		/// </summary>
		/// <param name="catalogItem">The catalog item being activated.</param>
		public void CreateFromCatalogItem(IDeviceCatalogItem catalogItem)
		{
			// Items from other catalog providers may be routed here; they are turned away with a
			// dialog rather than an exception.
			if (catalogItem.CamType != typeof(MelvizaCamLibrary))
			{
				if (logger.IsErrorEnabled)
				{
					logger.Error("UdcCatalogService.CreateFromCatalogItem was passed an invalid item.  The CAM types did not match.");
				}
				ResultInfo ri = new ResultInfo(new ResultInfoErrorText(Resources.ErrMelvizaCatalog, Resources.ErrInvalidCatalogItem));
				ResultInfoForm form = new ResultInfoForm(ri);
				form.ShowDialog(Win32WindowWrapper.CurrentProcessWindow);
				return;
			}

			string errorText = string.Empty;
			// This may create a solution and project as a side effect when none exist yet.
			IAcfProject project = this.GetProjectToUse(catalogItem.CamType, out errorText);

			if (null == project)
			{
				ResultInfo ri;
				// Specific creation text is preferred; the generic project error is the fallback.
				if (errorText != string.Empty)
				{
					ri = new ResultInfo(new ResultInfoErrorText(Resources.ErrMelvizaCatalog, errorText));
				}
				else
				{
					ri = new ResultInfo(new ResultInfoErrorText(Resources.ErrMelvizaCatalog, Resources.ErrProject));
				}
				ResultInfoForm form = new ResultInfoForm(ri);
				form.ShowDialog(Win32WindowWrapper.CurrentProcessWindow);
				return;
			}

			// New devices are added under the node of the project's CAM root.
			IAcfTreeNode projectNode = project.FindTreeNode(project.CamProject);

			RADeviceNodeType newDevice = new RADeviceNodeType();
			// Work on the device is marshalled back to the thread that constructed this service.
			newDevice.SetThreadInvoker(this.m_mainInvoker);
			newDevice.AddOfflineViaCatalog(projectNode, catalogItem.CatalogItemData);
		}

		/// <summary>
		/// Determines whether this cam can create a new CAM node from a comm response.
		/// </summary>
		public bool CanCreateFromCommResponse(CommConnection commResponseData)
		{
			CommNodeCreator creator = new CommNodeCreator();
			// Only the response flag is returned; an error in the ResultInfo is ignored.
			return creator.CanCreateNode(commResponseData).ResponseData;
		}

		/// <summary>
		/// Creates a new CAM node from comm response.
		/// </summary>
		/// <param name="commResponseData">The comm response data.</param>
		public void CreateFromCommResponse(CommConnection commResponseData)
		{
			string errorText = string.Empty;
			IAcfProject project = this.GetProjectToUse(typeof(MelvizaCamLibrary), out errorText);

			if (null == project)
			{
				ResultInfo ri;
				if (errorText != string.Empty)
				{
					ri = new ResultInfo(new ResultInfoErrorText(Resources.ErrConnection, errorText));
				}
				else
				{
					ri = new ResultInfo(new ResultInfoErrorText(Resources.ErrConnection, Resources.ErrProject));
				}
				ResultInfoForm form = new ResultInfoForm(ri);
				form.ShowDialog(Win32WindowWrapper.CurrentProcessWindow);
				return;
			}

			IAcfTreeNode projectNode = project.FindTreeNode(project.CamProject);

			// The task manager is created lazily once and then shared by all later connections.
			lock (this)
			{
				if (null == this.m_taskManager)
				{
					this.m_taskManager = new TaskManager(Win32WindowWrapper.CurrentProcessWindow, this.m_mainInvoker, LongTaskOptions.ShowModalDialogOnDelay | LongTaskOptions.ShowProgress, CommonStrings.ConnectingTitle);
				}
			}

			RADeviceNodeType newDevice = new RADeviceNodeType();
			newDevice.SetThreadInvoker(this.m_mainInvoker);
			newDevice.AddOnlineViaCommResponse(projectNode, commResponseData, this.m_taskManager);
		}

		/// <summary>
		/// Creates a new CAM node or reads an existing CAM Node from the data object passed.
		/// </summary>
		/// <param name="o">The object</param>
		/// <param name="type">The type of the object</param>
		public void CreateFromObject(object o, Type type)
		{
			if (type != typeof(MelvizaCamLibrary))
			{
				if (logger.IsErrorEnabled)
				{
					logger.Error("UdcCatalogService.CreateFromObject was passed an invalid type.  The CAM types did not match.");
				}
				ResultInfo ri = new ResultInfo(new ResultInfoErrorText(Resources.ErrMelvizaCatalog, Resources.ErrInvalidCatalogItem));
				ResultInfoForm form = new ResultInfoForm(ri);
				form.ShowDialog(Win32WindowWrapper.CurrentProcessWindow);
				return;
			}

			Stream dataObject = null;
			bool isFileObject = false;

			// A FileInfo is checked and imported by path; anything else must be a Stream, which is
			// copied.
			FileInfo fileObject = o as FileInfo;
			if (null != fileObject)
			{
				FileNodeCreator creator = new FileNodeCreator();
				ResponseMessage<bool> result = creator.CanCreateNode(fileObject.FullName);

				// A failed check shows its own error; a successful check that answers false gets
				// the generic invalid-data dialog.
				if (!result.ResultInfo.IsSuccess)
				{
					TaskManager.ShowIfError(result.ResultInfo, Win32WindowWrapper.CurrentProcessWindow);
					return;
				}

				if (!result.ResponseData)
				{
					if (logger.IsErrorEnabled)
					{
						logger.Error("UdcCatalogService.CreateFromObject was passed an invalid data object.  The object is not a Stream.");
					}
					ResultInfo ri = new ResultInfo(new ResultInfoErrorText(Resources.ErrMelvizaCatalog, Resources.ErrInvalidOjectData));
					ResultInfoForm form = new ResultInfoForm(ri);
					form.ShowDialog(Win32WindowWrapper.CurrentProcessWindow);
					return;
				}
				isFileObject = true;
			}
			else
			{
				dataObject = o as Stream;
				if (null == dataObject)
				{
					if (logger.IsErrorEnabled)
					{
						logger.Error("UdcCatalogService.CreateFromObject was passed an invalid data object.  The object is not a Stream.");
					}
					ResultInfo ri = new ResultInfo(new ResultInfoErrorText(Resources.ErrMelvizaCatalog, Resources.ErrInvalidOjectData));
					ResultInfoForm form = new ResultInfoForm(ri);
					form.ShowDialog(Win32WindowWrapper.CurrentProcessWindow);
					return;
				}
			}
			
			// The project is resolved only after the input is validated, so bad input never
			// creates a project.
			string errorText = string.Empty;
			IAcfProject project = this.GetProjectToUse(type, out errorText);

			if (null == project)
			{
				ResultInfo ri;
				if (errorText != string.Empty)
				{
					ri = new ResultInfo(new ResultInfoErrorText(Resources.ErrMelvizaCatalog, errorText));
				}
				else
				{
					ri = new ResultInfo(new ResultInfoErrorText(Resources.ErrMelvizaCatalog, Resources.ErrProject));
				}
				ResultInfoForm form = new ResultInfoForm(ri);
				form.ShowDialog(Win32WindowWrapper.CurrentProcessWindow);
				return;
			}
			
			IAcfTreeNode projectNode = project.FindTreeNode(project.CamProject);

			RADeviceNodeType newDevice = new RADeviceNodeType();
			newDevice.SetThreadInvoker(this.m_mainInvoker);
			
			if (isFileObject)
			{
				newDevice.AddOfflineViaFileImport(projectNode, fileObject.FullName);
			}
			else
			{
				newDevice.CopyOfflineViaStream(projectNode, dataObject);
			}
		}

		/// <summary>
		/// Gets the type of the CAM.
		/// </summary>
		/// <value>The type of the CAM.</value>
		public Type CamType
		{
			get { return typeof(MelvizaCamLibrary); }
		}

		/// <summary>
		/// Notifies the DeviceCatalogService that an item in the tree starts a drag
		/// </summary>
		/// <param name="e">Information about the event</param>
		public void BeginDragEventRaised(ItemDragEventArgs e)
		{
			return;
		}

		/// <summary>
		/// Notifies the DeviceCatalogService that an item in the tree completes a drag
		/// </summary>
		/// <param name="e">Information about the event</param>
		public void EndDragEventRaised(ItemDragEventArgs e)
		{
			return;
		}

		#region IDeviceCatalogStatusNotification Members

		/// <summary>
		/// Items the after select event raised.
		/// </summary>
		/// <param name="e">The <see cref="TreeViewEventArgs"/> instance containing the event data.</param>
		public void ItemAfterSelectEventRaised(TreeViewEventArgs e)
		{
			
			return;
		}
		#endregion

		/// <summary>
		/// Gets the project to use.  It may need to create it.
		/// </summary>
		/// <param name="camType">Type of the cam.</param>
		/// <param name="errorText">The error text to show to the user.</param>
		/// <returns>the project</returns>
		private IAcfProject GetProjectToUse(Type camType, out string errorText)
		{
			errorText = string.Empty;
			object globalService = Microsoft.VisualStudio.Shell.Package.GetGlobalService(typeof(IAcfSolution));
			IAcfSolution solution = globalService as IAcfSolution;
			if (null == solution)
			{
				if (logger.IsErrorEnabled)
				{
					logger.Error("UdcCatalogService.GetProjectToUse could not get the IAcfSolution");
				}
				return null;
			}

			IList<IAcfProject> projectCollection = solution.Projects;
			foreach (IAcfProject asProject in projectCollection)
			{
				// An existing project whose CAM root has exactly this runtime type is reused
				// first.
				if (asProject.CamProject.GetType() == camType)
				{
					return asProject;
				}
			}

			try
			{
				DTE dte = (DTE)Microsoft.VisualStudio.Shell.Package.GetGlobalService(typeof(DTE));
				// Each branch below may create a project, and the catch also creates one, so a
				// single call can add more than one.
				if (null == dte.Solution)
				{
					this.CreateNewProject(null, out errorText);
				}

				if (!dte.Solution.IsOpen)
				{
					this.MakeNewSolution();
				}

				string fullName = dte.Solution.FullName;
				if (string.IsNullOrEmpty(fullName))
				{
					// For a solution not saved yet, FullName is empty and its Path property is
					// used instead.
					fullName = dte.Solution.Properties.Item("Path").Value.ToString();
				}

				// Only the directory of this path is used, as the base for the new project.
				FileInfo solutionFileInfo = new FileInfo(fullName);
				this.CreateNewProject(solutionFileInfo, out errorText);
			}
			catch
			{
				this.CreateNewProject(null, out errorText);
			}

			// The list is read again because project creation changes it.
			projectCollection = solution.Projects;
			foreach (IAcfProject asProject in projectCollection)
			{
				if (asProject.CamProject.GetType() == camType)
				{
					return asProject;
				}
			}

			if (logger.IsErrorEnabled)
			{
				logger.Error("UdcCatalogService.GetProjectToUse completed without successfully finding or creating a project");
			}
			return null;
		}

		/// <summary>
		/// Creates the new project.
		/// </summary>
		/// <returns></returns>
		private bool CreateNewProject(FileInfo solutionFileInfo, out string errorText)
		{
			errorText = string.Empty;
			// interface to VisualStudio
			try
			{
				string solutionPath;
				if (solutionFileInfo == null)
				{
					// The new solutionPath is in proposed directory
					using (RegistryKey theKey = Microsoft.VisualStudio.Shell.VSRegistry.RegistryRoot(__VsLocalRegistryType.RegType_UserSettings))
					{
						string proposedDirectory = (string)theKey.GetValue("DefaultNewProjectLocation");
						if (string.IsNullOrEmpty(proposedDirectory))
						{
							// Fallback when the shell has no default project location: a CCW
							// folder under the user's documents.
							proposedDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + @"\CCW";
						}
						solutionPath = proposedDirectory;
					}
					int slnExistNameSuffix = 1;
					string currPath;
					// Tries Project1, Project2 and so on, and claims the first name with no
					// existing directory by creating that directory.
					while (true)
					{
						currPath = string.Empty;
						string slnName = "Project" + slnExistNameSuffix.ToString(); 
						if ((currPath != null) && (slnName != null))
						{
							currPath = Path.Combine(solutionPath, slnName);
						}
						else
						{
							if (logger.IsErrorEnabled)
							{
								logger.Error("UdcCatalogService.CreateNewProject: Error with solution Path or solution Name");
							}

							errorText = Resources.ErrSolutionPath;
							return false;
						}

						if (!Directory.Exists(currPath))
						{
							Directory.CreateDirectory(currPath);
							break;
						}
						slnExistNameSuffix++;
					}
					solutionPath = currPath;
				}
				else
				{
					solutionPath = solutionFileInfo.Directory.FullName;
				}

				// The project always goes in a UDCProject subfolder of the solution directory.
				string udcProjPath = solutionPath + @"\" + "UDCProject";
				if (!Directory.Exists(udcProjPath))
				{
					Directory.CreateDirectory(udcProjPath);
				}

				// create a IDC project
				DTE dteObj = (Microsoft.VisualStudio.Shell.Package.GetGlobalService(typeof(DTE)) as DTE);
				// Templates are found two directory levels above this assembly's own module.
				string assemblyPath = Path.GetDirectoryName(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName));
				
				string udcProjTemplateFile = string.Empty;
				string udcProjName = string.Empty;
				udcProjTemplateFile = Path.Combine(assemblyPath, @"Templates\ProjectTemplatesCache\Fenlevio Automation\EmptyMelvizaProject.zip\Project.vstemplate");
				FileInfo udcProjTemplateInfo = new FileInfo(udcProjTemplateFile);
				if (!udcProjTemplateInfo.Exists)
				{
					errorText = Resources.ErrNoTemplate;
					return false;
				}

				udcProjName = "UDCProject";
				// The last argument false asks for a project added to the current solution, not a
				// new solution.
				dteObj.Solution.AddFromTemplate(udcProjTemplateFile, udcProjPath, udcProjName, false);

			}
			catch (System.SystemException exp)
			{
				if (logger.IsErrorEnabled)
				{
					logger.Error("UdcCatalogService.CreateNewProject: Exception during solution/project creation", exp);
				};
				return false;
			}
			return true;
		}

		/// <summary>
		/// Make a new IDC solution.
		/// </summary>
		private void MakeNewSolution()
		{
			// interface to VisualStudio
			try
			{
				// The new solutionPath is in proposed directory
				string solutionPath;
				using (RegistryKey theKey = Microsoft.VisualStudio.Shell.VSRegistry.RegistryRoot(__VsLocalRegistryType.RegType_UserSettings))
				{
					string proposedDirectory = (string)theKey.GetValue("DefaultNewProjectLocation");
					if (string.IsNullOrEmpty(proposedDirectory))
					{
						proposedDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + @"\CCW";
					}
					solutionPath = proposedDirectory;
				}
				int slnExistNameSuffix = 1;
				string currPath;
				string slnName;
				while (true)
				{
					currPath = string.Empty;
					slnName = "Project" + slnExistNameSuffix.ToString();
					if ((currPath != null) && (slnName != null))
					{
						// The generated name is cleaned of invalid file name characters before it
						// becomes a directory name.
						foreach (char c in Path.GetInvalidFileNameChars())
						{
							slnName = slnName.Replace(c.ToString(), "_");
						}
						currPath = Path.Combine(solutionPath, slnName);
					}
					else
					{
						if (logger.IsErrorEnabled)
						{
							logger.Error("UdcCatalogService.CreateNewProject: Error with solution Path or solution Name");
						}
					}

					if (!Directory.Exists(currPath))
					{
						Directory.CreateDirectory(currPath);
						break;
					}
					slnExistNameSuffix++;
				}
				solutionPath = currPath;

				//create a new solution
				if (Permission.RequestSlnAccess(Path.Combine(solutionPath, slnName)))
				{
					IVsSolution solutionManager = Microsoft.VisualStudio.Shell.Package.GetGlobalService(typeof(SVsSolution)) as IVsSolution;
					solutionManager.CreateSolution(solutionPath, slnName, 0);
				}
				
			}
			catch (Exception exp)
			{
				if (logger.IsErrorEnabled)
				{
					logger.Error("UdcCatalogService.CreateNewProject: Exception: ", exp);
				}
			}
		}

		#region IDeviceCatalog2 Members

		/// <summary>
		/// Occurs when [catalog updated].
		/// </summary>
		public event EventHandler<EventArgs> CatalogUpdated
		{
			add
			{
				// Subscribers are held in a weak event, so listening alone does not keep a
				// subscriber alive.
				this.m_catalogUpdated.Add(value);
			}
			remove
			{
				this.m_catalogUpdated.Remove(value);
			}
		}

		#endregion

		#region IDeviceCatalogDragEvents Members

		/// <summary>
		/// Returns whether this provider can use the clipboard data from the DragEventArgs
		/// </summary>
		/// <param name="clipboardData">Thedata in the clipboard</param>
		/// <returns>True if this provider can handle the Clipboard data</returns>
		public bool CanUseClipboardData(IDataObject clipboardData)
		{
			try
			{
				string[] formats = clipboardData.GetFormats();
				List<string> dataTypes = new List<string>(formats);
				// Some browsers will crash in GetData
				if (dataTypes.Contains("EnhancedMetafile"))
				{
					return false;
				}
				foreach (string format in formats)
				{
					object obj = clipboardData.GetData(format);
					// obj can be null for some formats; the NullReferenceException is caught and
					// the result is false.
					if (obj.GetType() == typeof(RADeviceDataBox))
					{
						return true;
					}
				}
			}
			catch
			{
				return false;
			}
			
			return false;
		}

		/// <summary>
		/// reads the clipboard data, and copy it to the project
		/// </summary>
		/// <param name="clipboardData">The clipboard data which contains the device data to be copied</param>
		public void SetClipboardData(IDataObject clipboardData)
		{
			try
			{
				string[] formats = clipboardData.GetFormats();
				// Every format holding a device box is imported, so one clipboard object can add
				// more than one device.
				foreach (string format in formats)
				{
					object obj = clipboardData.GetData(format);
					if (obj.GetType() == typeof(RADeviceDataBox))
					{
						RADeviceDataBox deviceBox = obj as RADeviceDataBox;
						// The device's node bytes are wrapped as a stream and go through the same
						// path as a stream drop.
						MemoryStream dataStream = new MemoryStream(deviceBox.MELVIZANodeData);
						this.CreateFromObject(dataStream, typeof(MelvizaCamLibrary));
					}
				}
			}
			catch(Exception exp)
			{
				logger.Debug("SetClipboardData encountered an unhandled exception", exp);
			}
		}

		#endregion

		#region IHelpAbout Members

		/// <summary>
		/// Returns the information to provide to the user for inclusion in the Help->About dialog
		/// </summary>
		/// <returns>The information to display to the user</returns>
		public IEnumerable<IHelpAboutInformation> GetHelpAboutInformation()
		{
			List<IHelpAboutInformation> result = new List<IHelpAboutInformation>();
			HelpAboutInformation rootInfo = GetHelpInfo("Unified Device Configuration", System.Reflection.Assembly.GetAssembly(typeof(BRIROTO.BasicObjects.ResultInfo)).Location, new Uri("http://www.vendor.example/support/webupdate/"));
			result.Add(rootInfo);

			BRIROTO.ActionButton.Wizards.IWizardBrowser wizardBrowser = BRIROTO.ActionButton.Wizards.WizardBrowseReference.GetWizardBrowser();
			if (wizardBrowser.IsNotNull())
			{
				rootInfo.Add(GetHelpInfo("Wizards", wizardBrowser.GetType().Assembly.Location, null));
			}

			// The optional tool is listed only when its DLL is present.
			string donCCWToolPath = System.Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFilesX86) + @"\Rockwell\DeviceLogix\DLXPlugIn_Ver2.dll";
			if (File.Exists(donCCWToolPath))
			{
				rootInfo.Add(GetHelpInfo("DeviceLogix Configuration Tool", donCCWToolPath, null));
			}
			return result;
		}

		private HelpAboutInformation GetHelpInfo(string name, string filepath, Uri uri)
		{
			FileVersionInfo version = FileVersionInfo.GetVersionInfo(filepath);
			return new HelpAboutInformation(name, version.LegalCopyright, new System.Version(version.ProductMajorPart, version.ProductMinorPart, version.ProductBuildPart, version.ProductPrivatePart), uri);
		}
		#endregion
	}
}
