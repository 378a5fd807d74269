/*
 * Supplies the device catalog for PvcLibrary projects and a Help-About entry. GetCatalogItems
 * turns the project organizer service's platform list into catalog items. CreateFromCatalogItem
 * then finds or creates an ACF project of that type, adds a single PVC node through PvcNodeType,
 * and gives that node tag, alarm, recipe and screens child nodes in that order. When no matching
 * project exists, GetProjectToUse may first create a solution, then a project from a template,
 * placed either in a new "ProjectN" folder or next to the solution file. Creating from a comm
 * response or from an arbitrary object throws NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;

using SELDALOR.CatalogService;
using BRIROTO.Comm;
using ZalveLia.Acf;
using ZalveLia.Acf.Core.Authoring;
using SELDALOR.PVC.vsx.Nodes;
using PVcPrjOrgPackage = JALROTIX.PVcPrjOrgPackage;

namespace SELDALOR.PVC.vsx
{
    /// <summary>
    /// Catalog and Help-About provider whose catalog items all create PvcLibrary projects.
    /// </summary>
    class PvcCatalogService : IDeviceCatalog, IHelpAbout
    {
        System.Version PvcVersion;
        string PvcCopyRight = String.Empty;
        string PvcProductName = string.Empty;
        /// <summary>
        /// Filled once by the constructor with a single entry and returned unchanged by
        /// GetHelpAboutInformation.
        /// </summary>
        List<IHelpAboutInformation> m_helpAboutInformation = new List<IHelpAboutInformation>();
        
        public PvcCatalogService() : base()
        {
            PvcCopyRight = Globalization.ShellAndIFRes.PvcCopyright;
            PvcProductName = Globalization.ShellAndIFRes.PvcDesignStation; 
            // The version is null when the organizer service is unavailable, and it is passed on
            // as is.
            PvcVersion = GetPvcDesignStationVersion();

            HelpAboutInformation helpAboutInformation = new HelpAboutInformation(PvcProductName, PvcCopyRight, PvcVersion, null);
            m_helpAboutInformation.Add(helpAboutInformation);
        }

        /// <summary>
        /// PvcDesignStation version could be different from the AssemblyVersion value
        /// get the PvcDesignStation version from the project organizer service
        /// </summary>
        private System.Version GetPvcDesignStationVersion()
        {
            // Returns null when there is no service; otherwise any string that System.Version
            // cannot parse falls back to 0.0.0.0.
            PVcPrjOrgPackage.Interfaces.IPVcPrjOrgService service = Package.GetGlobalService(typeof(PVcPrjOrgPackage.Interfaces.SPVcPrjOrgService)) as PVcPrjOrgPackage.Interfaces.IPVcPrjOrgService;
            if (null == service)
            {
                return null;
            }

            String softwareVersion = String.Empty;
            service.GetSoftwareVersion(out softwareVersion);

            Version x;
            // For example, "6.1" parses to version 6.1, while "5" or an empty or null string fails
            // TryParse, which needs two to four numeric parts, and leads to 0.0.0.0.
            bool bIsVersion = System.Version.TryParse(softwareVersion, out x);
            if (!bIsVersion)
            {
                softwareVersion = "0.0.0.0";
                x = System.Version.Parse(softwareVersion);
            }

            return x;
        }

        //----------------------------------------------------------------------
        public Type CamType
        {
            get
            {
                return typeof(PvcLibrary);
            }
        }

        public bool CanCreateFromCommResponse(CommConnection commResponseData)
        {
            // No communication response is accepted, which matches CreateFromCommResponse
            // throwing.
            return false;
        }

        public void CreateFromCatalogItem(IDeviceCatalogItem catalogItem)
        {
            // Items for any other model type are ignored.
            if (catalogItem.CamType != typeof(PvcLibrary))
            {
                return;
            }

            IAcfProject acfProject = GetProjectToUse(catalogItem);
            if (null == acfProject)
            {
                return;
            }

            IAcfTreeNode acfProjectNode = acfProject.FindTreeNode(acfProject.CamProject);
            // Only one PVC component is allowed per project: if the project node already has any
            // child, the method shows a warning and stops.
            if (acfProjectNode.Nodes.Count > 0)
            {
                //Display warning that one project component is already added
                ZalveLia.Acf.VsxBase.Utility.VSMessageBox.Show(Globalization.ShellAndIFRes.PvcOnlyOneProjectSupportedMessage);
                return;
            }

            string uniqueId = string.Empty;

            PvcNodeType vmeBrokerType = new PvcNodeType();
            // On success, uniqueId holds the identifier of the new PVC node, which the loop below
            // matches against captions.
            if(!vmeBrokerType.AddPvcViaCatalog(acfProjectNode, catalogItem, out uniqueId))
            {
                return;
            }

            IAcfTreeNode acfVmeNode = null;
            // If any child of the project already has children, the method returns before adding
            // anything, so the standard child nodes are added only beneath a new, empty PVC node.
            foreach (IAcfTreeNode tagPropNode in acfProjectNode.Nodes)
            {
                if (tagPropNode.Nodes.Count > 0)
                {
                    return;
                }

                if (tagPropNode.Caption == uniqueId)
                {
                    acfVmeNode = tagPropNode;
                }
            }
            if (null == acfVmeNode)
            {
                return;
            }

            // The four child nodes are added in tag, alarm, recipe, screens order. Their boolean
            // results are not checked, so one that fails does not stop the rest.
            PvcTagNodeType tagsType = new PvcTagNodeType();
            tagsType.AddPvcTagNode(acfVmeNode);

            //create alarms node underneath the selection node
            PvcAlarmNodeType alarmsType = new PvcAlarmNodeType();
            alarmsType.AddPvcAlarmNode(acfVmeNode);

            //create recipe node underneath the selection node
            PvcRecipeNodeType recipeType = new PvcRecipeNodeType();
            recipeType.AddPvcRecipeNode(acfVmeNode);

            //create screens node underneath the selection node
            PvcScreensNodeType screensType = new PvcScreensNodeType();
            screensType.AddPvcScreensNode(acfVmeNode);
        }

        public void CreateFromCommResponse(CommConnection commResponseData)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Returns null, not an empty list, when the install-location registry value or the
        /// organizer service is missing.
        /// </summary>
        public List<IDeviceCatalogItem> GetCatalogItems()
        {
            //check to see if PanelView directory is installed
            Object objectValue = Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\AB\MVR\ApplicationConfigInfo", "InstallLocation", null);
            if (null == objectValue)
            {
                return null;
            }

            List<IDeviceCatalogItem> catalogItems = new List<IDeviceCatalogItem>();
            List<PVcPrjOrgPackage.Interfaces.PlatformInfo> platformInfoList;

            PVcPrjOrgPackage.Interfaces.IPVcPrjOrgService service = Package.GetGlobalService(typeof(PVcPrjOrgPackage.Interfaces.SPVcPrjOrgService)) as PVcPrjOrgPackage.Interfaces.IPVcPrjOrgService;
            if (null == service)
            {
                return null;
            }

            // The shell environment is set before the platform list is requested.
            service.SetPVcShellEnvironment(PVcPrjOrgPackage.Interfaces.PVcShellEnvironment.DesignStation);
            service.GetPlatformInfoList(out platformInfoList);
            
            IDeviceCatalogItem item;
            foreach (PVcPrjOrgPackage.Interfaces.PlatformInfo pInfo in platformInfoList)
            {
                // Series 0 platforms get one catalog caption and every other series gets the
                // refresh caption; every item creates a PvcLibrary.
                if (pInfo.Series == 0)
                {
                    item = new DeviceCatalogItem(Globalization.ShellAndIFRes.PvcHMICatalogCaption, pInfo.PlatformDisplayName,
                            pInfo.PlatformImageSmall, null, typeof(PvcLibrary));
                }
                else
                {
                    item = new DeviceCatalogItem(Globalization.ShellAndIFRes.PvcRefreshHMICatalogCaption, pInfo.PlatformDisplayName,
                            pInfo.PlatformImageSmall, null, typeof(PvcLibrary));
                }
                catalogItems.Add(item);
            }
            return catalogItems;
        }

        public void CreateFromObject(Object o, Type type)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// GetProjectToUse
        /// </summary>
        /// <param name="item">IDeviceCatalogItem</param>
        /// <returns>IAcfProject</returns>
        private IAcfProject GetProjectToUse(IDeviceCatalogItem item)
        {
            // Resolves the project in three stages: an existing project whose CamProject type
            // equals the item's type, otherwise a newly created solution and project, otherwise
            // null.
            Object objectValue = Package.GetGlobalService(typeof(IAcfSolution));
            if ((objectValue as IAcfSolution) == null)
            {
                return null;
            }

            IAcfSolution acfSolution = objectValue as IAcfSolution;

            // Enumerate the list of projects to see if it contains one already.
            IList<IAcfProject> acfProjects = acfSolution.Projects;
            // The first matching project is used.
            foreach (IAcfProject acfProject in acfProjects)
            {
                // Taking the Get First for now.
                if ((acfProject.CamProject).GetType() == item.CamType)
                {
                    return acfProject;
                }
            }

            try
            {
                // If Solution is still null after the project creation below, the next check
                // throws, and the catch creates another project in a fresh folder.
                var m_objDTE = (EnvDTE.DTE)Package.GetGlobalService(typeof(EnvDTE.DTE));
                if (null == m_objDTE.Solution)
                {
                    CreateNewProject(null);
                }
                // When no solution is open, a new one is created in a fresh ProjectN folder before
                // the project is added.
                if (false == m_objDTE.Solution.IsOpen)
                {
                    MakeNewSolution();
                }

                string theFullName = m_objDTE.Solution.FullName;
                // A new, unsaved solution has no FullName yet, so its folder comes from the "Path"
                // solution property instead.
                if (string.IsNullOrEmpty(theFullName))
                {
                    //Currently, new solution is created but still not saved yet.
                    //Get through the solution property.
                    theFullName = m_objDTE.Solution.Properties.Item("Path").Value.ToString();
                }

                System.IO.FileInfo fSlnFileInfo = new System.IO.FileInfo(theFullName);
                // The project is placed in the folder that holds the solution file.
                CreateNewProject(fSlnFileInfo);
            }
            catch
            {
                // Any failure along the path above falls back to creating the project in a new
                // ProjectN folder.
                CreateNewProject(null);
            }

            // Reads the project list again so that a project created above can be found.
            acfProjects = acfSolution.Projects;
            foreach (IAcfProject acfProject in acfProjects)
            {
                // Taking the Get First for now.
                if ((acfProject.CamProject).GetType() == item.CamType)
                {
                    return acfProject;
                }
            }

            return null;
        }

        /// <summary>
        /// Create ZalveLia project under a solution.
        /// </summary>
        /// <param name="solutionFileInfo">The solution file to be used. If it is null, create a new temporary solution.</param>
        /// <returns></returns>
        private bool CreateNewProject(System.IO.FileInfo solutionFileInfo)
        {
            // Picks a base folder, creates a "PVc Project" subfolder in it and adds the template
            // project there. Any SystemException yields false, and GetProjectToUse does not look
            // at the result.
            string fd = String.Empty;
            try
            {
                //get the default directory path
                if (null == solutionFileInfo)
                {
                    // Without a solution file, the base folder is a new ProjectN folder under the
                    // user's default new-project location, or under a fixed fallback when that
                    // setting is empty.
                    using (RegistryKey key = VSRegistry.RegistryRoot(Microsoft.VisualStudio.Shell.Interop.__VsLocalRegistryType.RegType_UserSettings))
                    {
                        fd = (String)key.GetValue("DefaultNewProjectLocation");
                    }
                    if (String.IsNullOrEmpty(fd))
                    {
                        fd = @"C:\Documents and Settings\All Users\Documents\TestFolder";
                    }

                    //create any directory
                    int lpCount = 1;
                    string projectPath = String.Empty;

                    // Takes the lowest free number, starting at 1: if Project1 and Project2 exist,
                    // Project3 is created and used.
                    while (true)
                    {
                        projectPath = "";
                        string projectName = "Project" + lpCount;
                        if (projectPath != null && projectName != null) projectPath = System.IO.Path.Combine(fd, projectName);
                        if (System.IO.Directory.Exists(projectPath) == false)
                        {
                            System.IO.Directory.CreateDirectory(projectPath);
                            break;
                        }
                        lpCount++;
                    }
                    fd = projectPath;
                }
                else
                {
                    // With a solution file, the base folder is the directory that contains it.
                    fd = solutionFileInfo.Directory.FullName;
                }

                //get the full path name
                String prFolder = "PVc Project";
                String prDestFolder = fd + "\\" + prFolder;

                //create the directory the specified dir if it doesn't yet exist
                if (!(System.IO.Directory.Exists(prDestFolder)))
                {
                    System.IO.Directory.CreateDirectory(prDestFolder);
                }

                //call template wizard
                EnvDTE.DTE dte = Package.GetGlobalService(typeof(EnvDTE.DTE)) as EnvDTE.DTE; 
                // The first GetParent gives the folder of the executing assembly's first module
                // and the second gives that folder's parent, where the template cache is looked
                // up.
                var asmLocation = System.IO.Directory.GetParent(System.IO.Directory.GetParent(System.Reflection.Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName).FullName).FullName;
                string tempPath = String.Empty;
                string tempDir = String.Empty;

                tempPath = System.IO.Path.Combine(asmLocation, @"Templates\ProjectTemplatesCache\Fenlevio Automation\EmptyPvcProject.zip\Project.vstemplate");
                tempDir = "PVc Project";
                // Passing false for the exclusive flag adds the project to the open solution
                // instead of closing that solution first.
                dte.Solution.AddFromTemplate(tempPath, prDestFolder, tempDir, false);
            }
            catch (SystemException)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Creates a solution inside a new ProjectN folder and names it after that folder, using
        /// the same numbering as CreateNewProject. The solution is created only if the permission
        /// check passes, and any exception is caught so that GetProjectToUse carries on.
        /// </summary>
        private void MakeNewSolution()
        {
            try
            {
                using (RegistryKey key = VSRegistry.RegistryRoot(Microsoft.VisualStudio.Shell.Interop.__VsLocalRegistryType.RegType_UserSettings))
                {
                    string fd = String.Empty;
                    fd = (String)key.GetValue("DefaultNewProjectLocation");

                    if (String.IsNullOrEmpty(fd))
                    {
                        fd = @"C:\Documents and Settings\All Users\Documents\TestFolder";
                    }

                    //select the directory where you want to save the directory
                    int lpCount = 1;
                    string projectPath = String.Empty;
                    string projectName = String.Empty;
                    while (true)
                    {
                        projectPath = "";
                        projectName = "Project" + lpCount;
                        if (projectPath != null && projectName != null) projectPath = System.IO.Path.Combine(fd, projectName);
                        if (System.IO.Directory.Exists(projectPath) == false)
                        {
                            System.IO.Directory.CreateDirectory(projectPath);
                            break;
                        }
                        lpCount++;
                    }

                    // The folder combined with its own name, for example ...\Project3\Project3, is
                    // used only for the permission check.
                    string projectFile = new System.IO.FileInfo(System.IO.Path.Combine(projectPath, projectName)).FullName;
                    if (ShellInterop.Permission.RequestSlnAccess(projectFile))
                    {
                        IVsSolution solution = Package.GetGlobalService(typeof(SVsSolution)) as IVsSolution;
                        solution.CreateSolution(projectPath, projectName, 0);
                    }
                }
            }
            catch
            { }
        }

        //--------------IHelpAbout--------------------------
        public IEnumerable<IHelpAboutInformation> GetHelpAboutInformation()
        {
            // Returns the same single-entry list on every call.
            return m_helpAboutInformation;
        }
    }
}
