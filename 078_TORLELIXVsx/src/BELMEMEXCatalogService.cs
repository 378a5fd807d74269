/*
 * Exposes a device catalog that lists each supported device as a catalog item and turns a chosen
 * item into a device in a Visual Studio solution. GetCatalogItems builds one item per device key
 * from the device profile manager. CreateFromCatalogItem checks the item type, refuses a second
 * non-empty BELMEMEX project, and asks for a firmware revision, which is recorded with the
 * services provider. It then finds or creates the project through DTE (making a new solution and
 * numbered folders when needed) and adds device nodes. Help-about data is collected into an
 * instance list when the object is constructed, and a lazily created static logger is shared.
 */
namespace TORLELIX.Vsx
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Drawing;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Resources;
    using System.Windows;
    using Microsoft.VisualStudio.Shell;
    using Microsoft.VisualStudio.Shell.Interop;
    using EnvDTE;
    using EnvDTE80;
    using Microsoft.Win32;
    using ZalveLia.Acf.Core.Authoring;
    using SELDALOR.CatalogService;
    using TORLELIX.CommonDialog;
    using TORLELIX.Communication;
    using TORLELIX.Logger;
    using TORLELIX.ModelInterface;
    using TORLELIX.ModelInterface.Common;
    using TORLELIX.ServicesProvider;
    using TORLELIX.Utility;
    using TORLELIX.Vsx.Nodes;
    using BRIROTO.Comm;
    using TORLELIX.Vsx.Globalization;
    using ZalveLia.Acf.VsxBase.Utility;


    class BELMEMEXCatalogService : IDeviceCatalog, IHelpAbout
    {
       #region Member Variables

        /// <summary>
        /// Plain carrier filled by GetNodeList: name holds the device's catalog ID and bitmap its
        /// icon, both copied into a DeviceCatalogItem by GetCatalogItems.
        /// </summary>
        public struct NodeInfo
        {
            public Bitmap bitmap;
            public string name;
        }
        private const string DefaultNewProjectLocation = "DefaultNewProjectLocation";
        /// <summary>
        /// Leading backslash is needed because it is joined to the Documents path by string
        /// concatenation, not Path.Combine.
        /// </summary>
        private const string CCWSubFolder = @"\CCW";
        private const string DefaultCCWProjectName = "Project";
        private const string DefaultBELMEMEXProjectFolderName = "Safety Components";
        /// <summary>
        /// Relative path, combined with the folder two levels above this assembly's module in
        /// CreateNewProject.
        /// </summary>
        private const string TemplateFilePath = @"Templates\ProjectTemplatesCache\Fenlevio Automation\EmptyBELMEMEXProject.zip\Project.vstemplate";
        private const string CamProjectName = "440C_CR30";

        private static BELMEMEXLogger logger_;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private static BELMEMEXLogger Logger
        {
            get
            {
                // Created on first access only; GetCurrentMethod here is the getter, so
                // DeclaringType names this class as the logger source.
                if (logger_ == null)
                {
                    logger_ = BELMEMEXLogger.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);
                }
                return logger_;
            }
        }
        private List<IHelpAboutInformation> helpAboutInformationList_ = new List<IHelpAboutInformation>();

        #endregion

        #region Constructor

        public BELMEMEXCatalogService()
        {
            // Each call to SetHelpAboutInfo appends another entry, so the constructor's single
            // call gives one entry per instance.
            SetHelpAboutInfo();
        }
        
        #endregion

        #region IDeviceCatalog implementation
        
        #region IHelpAbout implementation

        public void SetHelpAboutInfo()
        {
            string projectName = GeneralRes.HelpAboutName;
            string projCopyright = GeneralRes.HelpAboutCopyright;
            Version projectVersion = Assembly.GetExecutingAssembly().GetName().Version;
            HelpAboutInformation cTHelpAboutInfo = new HelpAboutInformation(projectName, projCopyright, projectVersion, null);
            helpAboutInformationList_.Add(cTHelpAboutInfo);
        }

        public IEnumerable<IHelpAboutInformation> GetHelpAboutInformation()
        {
            // Returns the instance's own list rather than a copy.
            return helpAboutInformationList_;
        }
        #endregion

        public Type CamType
        {
            get { return typeof(BELMEMEXLibrary); }
        }

        public bool CanCreateFromCommResponse(BRIROTO.Comm.CommConnection commResponseData)
        {
            // Reports that this catalog cannot build a device from a communication response.
            return false;
        }

        private IDeviceProfileManager DeviceProfileMgr
        {
            get
            {
                // Resolved again on every access; the as-cast yields null if the returned provider
                // does not implement IDeviceProfileManager.
                return TORLELIX.ServicesProvider.BelmemexServicesProvider.Instance.GetServiceProvider(typeof(IDeviceProfileManager)) as IDeviceProfileManager;
            }
        }

        public void CreateFromCatalogItem(IDeviceCatalogItem catalogItem)
        {
            // Only catalog items whose CamType is BELMEMEXLibrary are handled; anything else is logged
            // and dropped, so later casts to BELMEMEXLibrary can rely on this check.
            if (catalogItem.CamType != typeof(BELMEMEXLibrary))
            {
                // CamType is read again here, so a null CamType would throw rather than log.
                Logger.ErrorFormat("CreateFromCatalogItem - the passed in Cam type ({0}) is not BELMEMEXLibrary",
                    catalogItem.CamType.ToString());
                return;
            }

            IAcfSolution soltuion = GetAcfSolution();
            if (soltuion == null)
            {
                return;
            }

            // Only one BELMEMEX project per solution is allowed. A matching project with no child nodes
            // under its tree node does not count, so an empty project can still receive a device.
            if (IsBelmemexProjectExisting(soltuion, catalogItem))
            {
                VSMessageBox.Show(GeneralRes.OneBELMEMEXProjectSupportedMessage);
                return;
            }

            // A null revision means the user cancelled the dialog, so nothing is created.
            MajorMinorRevision selectedRevision = SelectRevision(catalogItem.Name);
            if (selectedRevision == null)
            {
                return;
            }
            ushort major = selectedRevision.MajorRev;
            ushort minor = selectedRevision.MinorRev;
            // The catalog name and chosen major/minor pair are recorded before the project exists
            // and before any node is added.
            BelmemexServicesProvider.Instance.AddCatalogIdAndRevision(catalogItem.Name, major, minor);

            // Returns the existing BELMEMEX project when there is one, otherwise creates the
            // solution and project as needed.
            IAcfProject acfProject = CreateCamProject(catalogItem, soltuion);
            if (acfProject == null)
            {
                Logger.ErrorFormat("CreateFromCatalogItem - failed to find or create a project");
                return;
            }
            IAcfTreeNode projectTreeNode = acfProject.FindTreeNode(acfProject.CamProject);
            if (projectTreeNode == null)
            {
                return;
            }

            // The type check at the top and the type-matched project lookup make the cast of
            // CamProject to BELMEMEXLibrary line up; the project is marked dirty after the nodes
            // are added.
            AddBELMEMEXNodes(projectTreeNode, catalogItem);
            (projectTreeNode.Selection.CamProject as BELMEMEXLibrary).IsDirty = true;
        }


        /// <summary>
        /// True only when a project of the item's CamType exists and its tree node already has at
        /// least one child; a missing tree node or zero children gives false.
        /// </summary>
        private bool IsBelmemexProjectExisting(IAcfSolution solution, IDeviceCatalogItem catalogItem)
        {
            if (solution == null || catalogItem == null)
                return false;

            IAcfProject existProject = this.GetExistAcfProject(catalogItem, solution);
            if (existProject == null)
            {
                return false;
            }
            else
            {
                IAcfTreeNode projectTreeNode = existProject.FindTreeNode(existProject.CamProject);
                if (projectTreeNode != null
                    && projectTreeNode.Nodes.Count > 0)
                {
                    return true;
                }
            }
            return false;
        }

        private MajorMinorRevision SelectRevision(string catalogItemName)
        {
            // The device profile is looked up by the catalog item's name, which GetNodeList filled
            // from the device's CatalogID.
            IDeviceProfile device = DeviceProfileMgr.GetDeviceProfile(catalogItemName);
            List<MajorMinorRevision> supportedRevs = device.SupportedFirmwareRevisions;
            BELMEMEXRevisionWindowVM vm = new BELMEMEXRevisionWindowVM(catalogItemName, supportedRevs);
            BELMEMEXRevisionSelectionWindow dialog = new BELMEMEXRevisionSelectionWindow(vm);

            // When the view model's always-latest flag is set, the latest revision is taken
            // without showing the dialog.
            if (vm.IsFirmwareRevisionAlawaysLatest == true)  
            {
                vm.SelectedRevision = vm.LatestRevision;
            }
            else
            {
                dialog.ShowDialog();
                // Any result other than ChosenAProfile counts as a cancel; the always-latest flag
                // is cleared and null is returned so the caller stops.
                if (dialog.Result != SelectionWinDialogResult.ChosenAProfile)
                {
                    vm.IsFirmwareRevisionAlawaysLatest = false;
                    return null;
                }
            }

            return vm.SelectedRevision;
        }

        private void AddBELMEMEXNodes(IAcfTreeNode projectTreeNode, IDeviceCatalogItem catalogItem)
        {
            string assignId;
            BELMEMEXNodeType nodeType = new BELMEMEXNodeType();
            // The ID assigned to the new node is received but not used.
            nodeType.AddBELMEMEXViaCatalog(projectTreeNode, catalogItem.Name, out assignId);
        }

        /// <summary>
        /// Get IAcfSolution service from ACF
        /// </summary>
        /// <returns></returns>
        private IAcfSolution GetAcfSolution()
        {
            Object solutionService = Package.GetGlobalService(typeof(IAcfSolution));
            IAcfSolution solution = solutionService as IAcfSolution;

            if (solution == null)
            {
                Logger.ErrorFormat("GetAcfSolution could not get the IAcfSolution");

            }
            return solution;
        }

        /// <summary>
        /// Try get the current IAcfProject.
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        private IAcfProject GetExistAcfProject(IDeviceCatalogItem item, IAcfSolution solution)
        {
            if (item == null || solution == null)
                return null;

            IList<IAcfProject> existProjects = solution.Projects;
            foreach (IAcfProject existProject in existProjects)
            {
                // Exact runtime type match, so a subclass of the item's CamType is not found; the
                // first match in the solution's order wins.
                if (existProject.CamProject.GetType() == item.CamType)
                {
                    return existProject;
                }
            }
            return null;
        }


        /// <summary>
        /// This method returns a matching project already in the solution; otherwise it calls
        /// CreateNewProject() to create an actual 440C_CR30 project
        /// and then returns the matching IAcfProject found in the current solution.
        /// 
        /// </summary>
        /// <param name="item"></param>
        /// <param name="solution"></param>
        /// <returns></returns>
        private IAcfProject CreateCamProject(IDeviceCatalogItem item, IAcfSolution solution)
        {
            if (item == null || solution == null)
                return null;

            IAcfProject matchingProject = GetExistAcfProject(item, solution);
            if (matchingProject != null)
            {
                return matchingProject;
            }

            // Any exception in DTE access or project creation is logged and yields null, which
            // CreateFromCatalogItem treats as failure.
            try
            {
                DTE dte = Package.GetGlobalService(typeof(DTE)) as DTE;
                if (dte == null)
                {
                    return null;
                }
                if (dte.Solution == null)
                {
                    // No solution object: a project is created in a fresh numbered folder under
                    // the default location.
                    CreateNewProject(null);
                }
                if (!dte.Solution.IsOpen)
                {
                    // With no open solution, an empty one is created in a new ProjectN folder
                    // before the project is added.
                    MakeNewSolution();
                }

                string solutionName = dte.Solution.FullName;
                if (string.IsNullOrEmpty(solutionName))
                {
                    // An unsaved solution has an empty FullName, so the solution's Path property
                    // supplies the location; only its directory is used later.
                    solutionName = ((Solution2)dte.Solution).Properties.Item("Path").Value.ToString();
                }
                FileInfo solutionFileInfo = new FileInfo(solutionName);
                // The bool result is not checked; success is judged by finding the project in the
                // solution afterward.
                CreateNewProject(solutionFileInfo);
            }
            catch (Exception e)
            {
                Logger.Error(e);
                return null;
            }

            // Find the IAcfProject in the current solution.
            IList<IAcfProject> existtProjects = solution.Projects;
            foreach (IAcfProject existProject in existtProjects)
            {
                if (existProject.CamProject.GetType() == item.CamType)
                {
                    return existProject;
                }
            }
            Logger.ErrorFormat("CreateCamProject can not successfully create a project");

            return null;
        }

        public void CreateFromObject(object o, Type type)
        {
        }

        public void CreateFromCommResponse(CommConnection commResponseData)
        {
        }

        public List<IDeviceCatalogItem> GetCatalogItems()
        {
            // Every item gets the same catalog name, this.CamType and one shared dependency
            // object; only name and icon differ per device.
            List<IDeviceCatalogItem> cat = new List<IDeviceCatalogItem>();
            List<NodeInfo> nodeInfoList = GetNodeList();
            BELMEMEXBrowserItemDependency BrowserItemDependency = new BELMEMEXBrowserItemDependency();

            foreach (NodeInfo info in nodeInfoList)
            {
                DeviceCatalogItem treeNode = new DeviceCatalogItem(GeneralRes.BELMEMEXCatalogName, info.name, info.bitmap, null,
                    this.CamType, BrowserItemDependency);
                cat.Add(treeNode);
            }
            return cat;
        }

        #endregion

        private List<NodeInfo> GetNodeList()
        {
            List<NodeInfo> nodeInfoList = new List<NodeInfo>();
            // Order of the catalog follows the order of the supported-device list.
            List<DeviceUniqueKey> deviceList = DeviceProfileMgr.GetSupportedDevices();
            foreach (DeviceUniqueKey device in deviceList)
            {
                NodeInfo info = new NodeInfo();
                info.name = device.CatalogID;
                info.bitmap = device.Icon;
                nodeInfoList.Add(info);
            }
            return nodeInfoList;
        }

        private static string DefaultNewProjectFolder
        {
            get
            {
                string defaultProjectLocation = string.Empty;

                // Reads the Visual Studio user-settings registry root; the key is disposed once
                // the value is read.
                using (RegistryKey AcfLocalRegistry = VSRegistry.RegistryRoot(__VsLocalRegistryType.RegType_UserSettings))
                {
                    defaultProjectLocation = (string)AcfLocalRegistry.GetValue(DefaultNewProjectLocation);

                    // Missing or empty registry value falls back to the user's Documents folder
                    // plus \CCW, e.g. <Documents>\CCW.
                    if (string.IsNullOrEmpty(defaultProjectLocation))
                    {
                        defaultProjectLocation = Environment.GetFolderPath(Environment.SpecialFolder.Personal);

                        defaultProjectLocation += CCWSubFolder;
                    }
                }
                return defaultProjectLocation;
            }
        }

        private static string CreateSolutionDirectory()
        {
            string searchDirectory = DefaultNewProjectFolder;

            int projectIndex = 1;

            string solutionDirectory = string.Empty;
            string solutionName = string.Empty;
            // Counts up from Project1 until a name with no existing directory is found, creates it
            // and stops; if Project1 and Project2 exist, Project3 is created and returned.
            while (true)
            {
                solutionDirectory = string.Empty;
                solutionName = DefaultCCWProjectName + projectIndex.ToString();
                // An empty base folder leaves solutionDirectory empty; the error is logged and the
                // Directory.Exists check still runs on that empty path.
                if (!String.IsNullOrEmpty(searchDirectory) && !String.IsNullOrEmpty(solutionName))
                {
                    solutionDirectory = System.IO.Path.Combine(searchDirectory, solutionName);

                }
                else
                {
                    Logger.ErrorFormat("CreateNewProject - Error occurred, the solution path is [{0}], the solution name is [{1}]",
                        solutionDirectory, solutionName);
                }
                if (!Directory.Exists(solutionDirectory))
                {
                    Directory.CreateDirectory(solutionDirectory);
                    break;
                }
                else
                {
                    projectIndex++;
                }
            }
            return solutionDirectory;
        }

        /// <summary>
        /// If the solution does not exist, this method will create a new one. No matter how,
        /// it will always create a new BELMEMEX project into the current solution and then active
        /// it in Visual Studio.
        /// </summary>
        private bool CreateNewProject(FileInfo solutionFileInfo)
        {
            // When creating a new project, the file name of the project will be the same
            // as that of its parent folder. Therefore, we create a parent folder to house
            // the solution and name the parent folder the same.
            try
            {
                string solutionDirectory = string.Empty;
                // No solution file means no location, so a fresh ProjectN directory is made;
                // otherwise the project goes beside the existing solution file.
                if (solutionFileInfo == null)
                {
                    solutionDirectory = CreateSolutionDirectory();
                }
                else
                {
                    solutionDirectory = solutionFileInfo.Directory.FullName;
                }
                // The project goes in its own "Safety Components" subfolder, numbered if taken.
                string projectPath = CreateProjectFolder(solutionDirectory);

                DTE dte = Package.GetGlobalService(typeof(DTE)) as DTE;

                // The inner GetDirectoryName gives the module's folder, the outer its parent,
                // which is the base for the template path.
                string rootPath = Path.GetDirectoryName(Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName));
                string templatePath = string.Empty;
                string projName = string.Empty;
                {
                    templatePath = Path.Combine(rootPath, TemplateFilePath);
                    projName = CamProjectName;
                }
                // Exclusive is false, so the 440C_CR30 project from the template is added to the
                // open solution instead of replacing it.
                dte.Solution.AddFromTemplate(templatePath, projectPath, projName, false);
            }
            catch (Exception e)
            {
                Logger.ErrorFormat("CreateNewProject - Exception during project creation. {0}", e.ToString());
                return false;
            }

            return true;
        }

        private void MakeNewSolution()
        {
            try
            {
                // The new solution is named after its folder, e.g. a folder ending in Project3
                // gives a solution called Project3.
                IVsSolution solution = Package.GetGlobalService(typeof(SVsSolution)) as IVsSolution;
                string solutionFldrName = CreateSolutionDirectory();
                string solutionName = Path.GetFileName(solutionFldrName);
                solution.CreateSolution(solutionFldrName, solutionName, 0);
            }
            catch (Exception e)
            {
                Logger.ErrorFormat("MakeNewSolution - Exception during solution creation. {0}", e.ToString());
            }
        }

        private string CreateProjectFolder(string solutionPath)
        {
            string projectFilderForNew = solutionPath + "\\" + DefaultBELMEMEXProjectFolderName;
            string projectFolderNameForNew = projectFilderForNew;
            // The base name is used as is when free; otherwise suffixes .1, .2, and so on are
            // tried, e.g. with "Safety Components" and "Safety Components.1" present, "Safety
            // Components.2" is created.
            if (Directory.Exists(projectFilderForNew))
            {
                int projectFolderIndex = 1;
                while (true)
                {
                    projectFolderNameForNew = projectFilderForNew + "." + projectFolderIndex;
                    if (!Directory.Exists(projectFolderNameForNew))
                    {
                        break;
                    }
                    else
                    {
                        projectFolderIndex++;
                    }
                }
            }
            Directory.CreateDirectory(projectFolderNameForNew);
            return projectFolderNameForNew;
        }
    }
}
