/*
 * Defines the tree node type for PVC application nodes under a project node. It supplies the
 * context-menu identifiers, creates PvcNode instances, and wires five context-menu commands and a
 * double-click handler. The command handlers each fetch the global IPVcPrjOrgService and stop when
 * it is missing or no application is open. Double-click runs EnsurePvcApplicationLoaded, which
 * opens or creates the application through OpenApplication and then fills the node with tag,
 * alarm, recipe and screen children. OnParentBuild rebuilds child nodes from a semicolon-separated
 * file named by the library's Moniker, and AddPvcViaCatalog adds a node with a unique generated
 * name; the handlers fire only after InitCommands has subscribed them.
 */
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using MS.Internal.Xml.XPath;
using JALROTIX.PVcPrjOrgPackage.Interfaces;
using SELDALOR.CatalogService;
using SELDALOR.PVC.Globalization;
using SELDALOR.PVC.Interfaces;
using SELDALOR.PVC.vsx;
using SELDALOR.PVCWizard;
using BRIROTO.Comm;
using TELVEVIO.PVC;
using JALROTIX.PVcPrjOrgPackage.Interfaces;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Design;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Forms;
using System.Xml;
using System.Xml.XPath;
using ZalveLia.Acf;
using ZalveLia.Acf.Core.Authoring;
using ZalveLia.Acf.Core.Authoring.SuperNodePackaging;
using ZalveLia.Acf.Core.Staticlibrary;
using ZalveLia.Acf.ProjectType;
using ZalveLia.Acf.ProjectType.Concrete;
using EnvDTE;

namespace SELDALOR.PVC.vsx.Nodes
{
    [Guid("F541B815-6384-4706-9EF0-9FF1E73DE2B4")]
    public class PvcNodeType : AcfTreeNodeType
    {
      #region Fields
      /// <summary>
      /// Window counter; the constructor sets it to 1.
      /// </summary>
      private int m_nNextWindowID;
      /// <summary>
      /// Each command ID pairs the shared command-set Guid with one command number; InitCommands
      /// uses these IDs to look up the handler objects it subscribes to.
      /// </summary>
      private static readonly CommandID PanelViewComponent_ExportApplicationCommand    = new CommandID(VSCT.GuidPvcVsxCmdSet, VSCT.CMD_ExportApplicationCommand);
      private static readonly CommandID PanelViewComponent_ValidateApplicationCommand    = new CommandID(VSCT.GuidPvcVsxCmdSet, VSCT.CMD_ValidateApplicationCommand);
      private static readonly CommandID PanelViewComponent_GenerateReportCommand     = new CommandID(VSCT.GuidPvcVsxCmdSet, VSCT.CMD_GenerateReportCommand);
      private static readonly CommandID PanelViewComponent_DownloadApplicationCommand = new CommandID(VSCT.GuidPvcVsxCmdSet, VSCT.CMD_DownloadApplicationCommand);
      private static readonly CommandID PanelViewComponent_ChangeCatalogCommand      = new CommandID(VSCT.GuidPvcVsxCmdSet, VSCT.CMD_ChangeCatalogCommand);
      #endregion Fields

      #region Constructor
      /// <summary>
      /// Starts the window counter at 1 rather than 0.
      /// </summary>
      public PvcNodeType()
      {
        m_nNextWindowID = 1;
      }
      #endregion Constructor

      #region Properties

      /// <summary>
      /// Gets the node context menu Guid on the node.
      /// </summary>
      public override Guid ContextMenuGuid
      {
        // Uses the same command-set Guid as the command IDs, so the context menu and its commands
        // resolve within one command set.
        get { return VSCT.GuidPvcVsxCmdSet; }
      }

      /// <summary>
      /// Gets the node context menu ID on the node.
      /// </summary>
      /// <value>The context menu id.</value>
      public override int ContextMenuId
      {
        // Selects which menu inside that command set is shown when the node is right-clicked.
        get { return VSCT.IDMX_PanelViewComponent_Node; }
      }

      #endregion Properties

      #region IAcfTreeNodeType 成员

      /// <summary>
      /// 创建 PanelViewComponentNode .
      /// </summary>
      public override AcfTreeNode CreateAcfTreeNode()
      {
        // The node factory calls this to get the concrete node, so nodes of this type are PvcNode
        // instances that the handlers can cast to.
        return new PvcNode();
      }

      /// <summary>
      /// 初始化命令
      /// </summary>
      public override void InitCommands()
      {
        // Handlers are attached to the node type that Service returns for VSCT.GuidPvcNode, the
        // same Guid StyleDefault reports, so every node of that type shares these subscriptions.
        IAcfTreeNodeType nodeType = Service.GetNodeType(VSCT.GuidPvcNode);

        IAcfTreeNodeCommand commandExportApplication = nodeType.GetCommandHandler(PanelViewComponent_ExportApplicationCommand);
        commandExportApplication.Query += cmdPanelViewComponent_ExportApplicationCommand_Query;
        commandExportApplication.Invoke += cmdPanelViewComponent_ExportApplicationCommand_Invoke;

        IAcfTreeNodeCommand commandValidateApplication = nodeType.GetCommandHandler(PanelViewComponent_ValidateApplicationCommand);
        commandValidateApplication.Query += cmdPanelViewComponent_ValidateApplicationCommand_Query;
        commandValidateApplication.Invoke += cmdPanelViewComponent_ValidateApplicationCommand_Invoke;

        IAcfTreeNodeCommand commandGenerateReport = nodeType.GetCommandHandler(PanelViewComponent_GenerateReportCommand);
        commandGenerateReport.Query += cmdPanelViewComponent_GenerateReportCommand_Query;
        commandGenerateReport.Invoke += cmdPanelViewComponent_GenerateReportCommand_Invoke;

        IAcfTreeNodeCommand commandDownloadApplication = nodeType.GetCommandHandler(PanelViewComponent_DownloadApplicationCommand);
        commandDownloadApplication.Query += cmdPanelViewComponent_DownloadApplicationCommand_Query;
        commandDownloadApplication.Invoke += cmdPanelViewComponent_DownloadApplicationCommand_Invoke;

        IAcfTreeNodeCommand commandChangeCatalog = nodeType.GetCommandHandler(PanelViewComponent_ChangeCatalogCommand);
        commandChangeCatalog.Query += cmdPanelViewComponent_ChangeCatalogCommand_Query;
        commandChangeCatalog.Invoke += cmdPanelViewComponent_ChangeCatalogCommand_Invoke;

        // Double-click loads the application if needed and then opens the settings editor.
        OnDoubleClick += PanelViewComponentNodeType_OnDoubleClick;        
      }

      /// <summary>
      /// Status starts as SupportedAndEnabled, so when the service is missing or no application is
      /// open the command stays enabled and the caption is left unchanged. Once an application is
      /// open, a node with any children hides the command; for example, a node with 3 children gets
      /// SupportedAndInvisible. The caption is set only on this last path. The other four Query
      /// handlers follow the same steps.
      /// </summary>
      private void cmdPanelViewComponent_ValidateApplicationCommand_Query(IAcfTreeNode node,
                                                 ref AcfCommandStatus status,
                                                 ref string text)
      {
        status = AcfCommandStatus.SupportedAndEnabled;

        IPVcPrjOrgService prjOrgService = Package.GetGlobalService(typeof(SPVcPrjOrgService)) as IPVcPrjOrgService;
        if (prjOrgService == null)
          return;

        if (!prjOrgService.IsApplicationOpen())
          return;

        if (node.Nodes != null && node.Nodes.Count > 0)
          status = AcfCommandStatus.SupportedAndInvisible;

        text = "Validate Application";
      }

      /// <summary>
      /// Runs validation only when the service exists and an application is already open; it does
      /// not try to open one.
      /// </summary>
      private void cmdPanelViewComponent_ValidateApplicationCommand_Invoke(IAcfTreeNode acfNode)
      {
        IPVcPrjOrgService prjOrgService = Package.GetGlobalService(typeof(SPVcPrjOrgService)) as IPVcPrjOrgService;
        if (prjOrgService == null)
          return;

        if (!prjOrgService.IsApplicationOpen())
          return;

        bool persuccess = prjOrgService.ValidateApplication();
      }

      private void cmdPanelViewComponent_DownloadApplicationCommand_Query(IAcfTreeNode node,
                                           ref AcfCommandStatus status,
                                           ref string text)
      {
        status = AcfCommandStatus.SupportedAndEnabled;

        IPVcPrjOrgService prjOrgService = Package.GetGlobalService(typeof(SPVcPrjOrgService)) as IPVcPrjOrgService;
        if (prjOrgService == null)
          return;

        if (!prjOrgService.IsApplicationOpen())
          return;

        if (node.Nodes != null && node.Nodes.Count > 0)
          status = AcfCommandStatus.SupportedAndInvisible;

        text = "Download...";
      }

      /// <summary>
      /// Like the other Invoke handlers, this does nothing unless an application is already open.
      /// </summary>
      private void cmdPanelViewComponent_DownloadApplicationCommand_Invoke(IAcfTreeNode acfNode)
      {

        IPVcPrjOrgService prjOrgService = Package.GetGlobalService(typeof(SPVcPrjOrgService)) as IPVcPrjOrgService;
        if (prjOrgService == null)
          return;

        if (!prjOrgService.IsApplicationOpen())
          return;
        // Download needs the node's project folder, so it only runs when the node is a PvcNode;
        // the second argument is passed as null.
        PvcNode pvcNode = acfNode as PvcNode;
        if ( pvcNode!=null )
        {
          string pvcProjectPath = pvcNode.PVcProjectPath;
          prjOrgService.DownloadApplicationToPvc(pvcProjectPath, null);
        }
      }

      private void cmdPanelViewComponent_ExportApplicationCommand_Query(IAcfTreeNode node,
                                                         ref AcfCommandStatus status,
                                                         ref string text)
      {
        status = AcfCommandStatus.SupportedAndEnabled;

        IPVcPrjOrgService prjOrgService = Package.GetGlobalService(typeof (SPVcPrjOrgService)) as IPVcPrjOrgService;
        if (prjOrgService == null)
          return;

        if (!prjOrgService.IsApplicationOpen())
          return;

        if (node.Nodes != null && node.Nodes.Count > 0)
          status = AcfCommandStatus.SupportedAndInvisible;

        // The caption comes from the localized resource class, unlike the literal captions in the
        // Validate and Download queries.
        text = ShellAndIFRes.PvcAppNodeExportApplicationCaption;
      }

      private void cmdPanelViewComponent_ExportApplicationCommand_Invoke(IAcfTreeNode acfNode)
      {
        IPVcPrjOrgService prjOrgService = Package.GetGlobalService(typeof(SPVcPrjOrgService)) as IPVcPrjOrgService;
        if (prjOrgService == null)
          return;

        if (!prjOrgService.IsApplicationOpen())
          return;

        // Export works on whichever application the service currently has open, not on a path
        // taken from the node.
        bool success = prjOrgService.ExportApplication();
      }

      private void cmdPanelViewComponent_GenerateReportCommand_Query(IAcfTreeNode node,
                                                         ref AcfCommandStatus status,
                                                         ref string text)
      {
        status = AcfCommandStatus.SupportedAndEnabled;

        IPVcPrjOrgService prjOrgService = Package.GetGlobalService(typeof(SPVcPrjOrgService)) as IPVcPrjOrgService;
        if (prjOrgService == null)
          return;

        if (!prjOrgService.IsApplicationOpen())
          return;

        if (node.Nodes != null && node.Nodes.Count > 0)
          status = AcfCommandStatus.SupportedAndInvisible;

        text = ShellAndIFRes.PvcAppNodeGenerateReportCaption;
      }

      private void cmdPanelViewComponent_GenerateReportCommand_Invoke(IAcfTreeNode acfNode)
      {
        IPVcPrjOrgService prjOrgService = Package.GetGlobalService(typeof(SPVcPrjOrgService)) as IPVcPrjOrgService;
        if (prjOrgService == null)
          return;

        if (!prjOrgService.IsApplicationOpen())
          return;        

        // The report is generated for the currently open application.
        prjOrgService.GenerateApplicationReport();
      }
      private void cmdPanelViewComponent_ChangeCatalogCommand_Query(IAcfTreeNode node,
                                                                ref AcfCommandStatus status,
                                                                ref string text)
      {
        status = AcfCommandStatus.SupportedAndEnabled;

        IPVcPrjOrgService prjOrgService = Package.GetGlobalService(typeof(SPVcPrjOrgService)) as IPVcPrjOrgService;
        if (prjOrgService == null)
          return;

        if (!prjOrgService.IsApplicationOpen())
          return;

        if (node.Nodes != null && node.Nodes.Count > 0)
          status = AcfCommandStatus.SupportedAndInvisible;

        text = ShellAndIFRes.PvcAppNodeChangeCatalog;
      }

      /// <summary>
      /// Changes the catalog of the node's project, then copies the resulting application info back
      /// onto the node and saves the library.
      /// </summary>
      private void cmdPanelViewComponent_ChangeCatalogCommand_Invoke(IAcfTreeNode acfNode)
      {
        IPVcPrjOrgService prjOrgService = Package.GetGlobalService(typeof(SPVcPrjOrgService)) as IPVcPrjOrgService;
        if (prjOrgService == null)
          return;

        if (!prjOrgService.IsApplicationOpen())
          return;

        PvcNode pvcNode = acfNode as PvcNode;
        if (pvcNode != null)
        {
          string pvcProjectPath = pvcNode.PVcProjectPath;
          prjOrgService.ChangePVcCatalog(pvcProjectPath);
        }

        // Reads the application info after the catalog change, so the node shows the new platform
        // display name and the application name.
        ApplicationInfo appInfo;
        prjOrgService.GetCurrentApplicationInfo(out appInfo);

        if (appInfo != null)
        {
          pvcNode.CatalogName = appInfo.PlatformDisplayName;
          pvcNode.Name = appInfo.Name;
        }

        //update the project file with the equivalent .xml with the given PVc application
        PvcLibrary pvcLibrary = pvcNode.Selection.Library as PvcLibrary;
        if (pvcLibrary != null)
        {
            // Saving writes the library's project file, so the new catalog name persists on disk.
            pvcLibrary.Save();
        }
      }

      /// <summary>
      /// The settings editor opens only if the application was already open or was opened or
      /// created successfully.
      /// </summary>
      private void PanelViewComponentNodeType_OnDoubleClick(IAcfTreeNode acfNode)
      {
        IPVcPrjOrgService prjOrgService = Package.GetGlobalService(typeof(SPVcPrjOrgService)) as IPVcPrjOrgService;
        if (prjOrgService == null)
          return;

        bool success = EnsurePvcApplicationLoaded(acfNode);
        if (success)
          prjOrgService.OpenSettingsEditor();
      }

      /// <summary>
      /// Sets the shell environment to PVc before checking whether an application is open. Returns
      /// true at once if one is open; otherwise it defers to OpenApplication. Returns false when
      /// the service is unavailable.
      /// </summary>
      public bool EnsurePvcApplicationLoaded(IAcfTreeNode acfNode)
      {
        bool ret = false;

        IPVcPrjOrgService prjOrgService = Package.GetGlobalService(typeof(SPVcPrjOrgService)) as IPVcPrjOrgService;
        if (prjOrgService == null)
          return ret;

        prjOrgService.SetPVcShellEnvironment(PVcShellEnvironment.PVc);

        ret = prjOrgService.IsApplicationOpen();

        if (!ret)
          ret = OpenApplication(acfNode);

        return ret;

      }

      /// <summary>
      /// Decides between creating a new application and opening an existing one, then populates the
      /// node's children. Returns false when the node's Selection.Tag is not PvcNodeProperties,
      /// when creation fails with no platform to fall back on, when opening fails, or when the
      /// project tree node cannot be found.
      /// </summary>
      private bool OpenApplication(IAcfTreeNode acfNode)
      {
        bool ret = false;

        IPVcPrjOrgService prjOrgService = Package.GetGlobalService(typeof(SPVcPrjOrgService)) as IPVcPrjOrgService;
        if (prjOrgService == null)
          return ret;


        IAcfProject acfProject = acfNode.Selection.Project;
        string projectPath = acfProject.ProjectFolder;

        // Loads the PVC project corresponding with this PVC node in the ZalveLia project
        // If the PVC project does not exist, then create one or get a selection if the 
        // user chooses to cancel the load.
        bool isAddApp = true;

        // The node properties supply the application name and catalog name that the create and
        // open paths below depend on.
        PvcNodeProperties pvcProperties = acfNode.Selection.Tag as PvcNodeProperties;
        if (pvcProperties != null)
        {
          PvcNode pvcnode = acfNode as PvcNode;
          if (pvcnode != null)
          {
            // isAddApp becomes false when the project folder holds a .cha file whose name up to
            // its first dot equals the stored name. For example, with Name "Line1", a file
            // "Line1.v2.cha" gives "Line1", so the existing application is opened instead of
            // creating a new one. A node that is not a PvcNode also takes the open path.
            if (pvcnode.PVcProjectPath != string.Empty && Directory.Exists(pvcnode.PVcProjectPath))
            {
              string[] files = Directory.GetFiles(pvcnode.PVcProjectPath, "*.cha");
              foreach (string file in files)
              {
                FileInfo fi = new FileInfo(file);
                int numPoint = fi.Name.IndexOf(".", 0);
                string name = fi.Name.Substring(0, numPoint);

                if (name == pvcProperties.Name)
                {
                  isAddApp = false;
                  break;
                }
              }
            }
          }
          else
          {
            isAddApp = false;
          }

          // The service is initialized with the project folder before either path; its result is
          // replaced by the create or open result that follows.
          ret = prjOrgService.Initialize(projectPath);

          if (isAddApp)
          {
            // Add a new application                
            ret = prjOrgService.CreateNewApplication(pvcProperties.CatalogName);
            // If creation with the stored catalog fails, the first platform in the service's list
            // is used, and the node takes the new application's name and platform. ret is then
            // forced to true. An empty platform list returns false.
            if (!ret)
            {
              // Fall back to the first available platform
              List<PlatformInfo> platformList;
              prjOrgService.GetPlatformInfoList(out platformList);

              if (platformList.Count > 0)
              {
                ret = prjOrgService.CreateNewApplication(platformList[0].PlatformDisplayName);

                ApplicationInfo newAppInfo;
                prjOrgService.GetCurrentApplicationInfo(out newAppInfo);

                pvcnode.Name = newAppInfo.Name;
                pvcnode.CatalogName = newAppInfo.PlatformDisplayName;
                ret = true;
              }
              else
              {
                return ret;
              }
            }
          }
          else
          {
            // Opening must succeed and the service must then report an application as open;
            // otherwise the method returns false before touching the tree.
            ret = prjOrgService.OpenApplication(pvcProperties.Name, projectPath);
            if (!ret)
              return ret;

            ret = prjOrgService.IsApplicationOpen();
            if (!ret)
              return ret;

            // The legacy placeholder is replaced in both the node and its properties by the
            // platform name the open application reports; ret is true even when no application
            // info is returned.
            if (pvcProperties.CatalogName == "PanelView Component")  // Backward Compatibility - the CatalogName was not stored with previous releases
            {
              ApplicationInfo appInfo;
              prjOrgService.GetCurrentApplicationInfo(out appInfo);

              if (appInfo != null)
              {
                pvcnode.CatalogName = appInfo.PlatformDisplayName;
                pvcProperties.CatalogName = appInfo.PlatformDisplayName;
              }
              ret = true;
            }

          }
        }
        else
        {
          return false;
        }


        // If we have an open PVC application, replace the ZalveLia project places with
        // the screens in the PVC project.
        if (prjOrgService.IsApplicationOpen())
        {
          if (acfProject != null)
          {
            // The project's own tree node is needed for the final refresh; without it the method
            // returns false and adds no children.
            IAcfTreeNode acfProjectTreeNode = acfProject.FindTreeNode(acfProject.CamProject);
            if (acfProjectTreeNode == null)
            {
              ret = false;
              return ret;
            }

            ApplicationInfo appInfo;
            prjOrgService.GetCurrentApplicationInfo(out appInfo);

            // Children are added in a fixed order: tags, alarms, recipes, then the screens
            // container with its startup number. After that, one node is added for each screen, in
            // ascending screen-number order.
            PvcTagNodeType tagNodeType = new PvcTagNodeType();
            tagNodeType.AddPvcTagNode(acfNode);

            PvcAlarmNodeType alarmNodeType = new PvcAlarmNodeType();
            alarmNodeType.AddPvcAlarmNode(acfNode);

            PvcRecipeNodeType recipeNodeType = new PvcRecipeNodeType();
            recipeNodeType.AddPvcRecipeNode(acfNode);

            PvcScreensNodeType screensNodeType = new PvcScreensNodeType();
            screensNodeType.AddPvcScreensNode(acfNode);
            screensNodeType.UpdateStartupScreenNumber(acfNode);

            List<ScreenInfo> screensList;
            prjOrgService.GetScreenInfoList(out screensList);

            screensList.Sort(PvcScreensNodeType.SortScreenByAscendingScreenNum);
            foreach (ScreenInfo scn in screensList)
            {
              PvcScreenNodeType pvcScreenType = new PvcScreenNodeType();
              pvcScreenType.AddPvcScreen(acfNode, scn);
            }

            int startupScreen = 0;

            //Update IAcfTreeNode of startup screen

            prjOrgService.GetStartupScreenNumber(out startupScreen);

            // Single throws if the node has no child of type PvcScreensNode or has more than one;
            // types are compared by their full-name strings.
            var screens = acfNode.Nodes.Single(
                x => x.GetType().ToString() == typeof(PvcScreensNode).ToString());

            // The first screen with the startup number is used. If no screen has it, the screen
            // hierarchy is not updated.
            var startupscreenNode = screens.Nodes.FirstOrDefault(
                x => ((PvcScreenNodeProperties)x.Selection.Tag).ScreenNum == startupScreen);

            // Tells the service which hierarchy item is the startup screen node.
            if (startupscreenNode != null)
              prjOrgService.UpdateNodeHierarchy(PVcNodeHierarchy.PVcScreenNode, startupscreenNode.Hierarchy as IVsHierarchy, startupscreenNode.ItemId);
            // The startup number is stored in the properties even when no screen node matched it.
            pvcProperties.StartupScreen = startupScreen;

            // Refreshing the project node and its children makes the newly added nodes appear in
            // the tree.
            acfProjectTreeNode.Refresh();
            acfProjectTreeNode.RefreshChildren();

            ret = true;
          }
          else
          {
            ret = false;
          }
        }
        return ret;
      }

      

      /// <summary>
      /// Gets the valid ID for Window.
      /// </summary>
      /// <param name="nWindowID"> Required window ID.</param>
      /// <param name="acfProjectTreeNode">Parent Node.</param>
      private int GetValidWindowID(int nWindowID, IAcfTreeNode acfProjectTreeNode)
      {
        // Returns 0 when there is no parent node to search.
        if (acfProjectTreeNode == null)
          return 0;

        // Checks siblings whose node type string equals this type's full name; when one already
        // has the requested WindowID, the ID is incremented and the whole search restarts from the
        // new value. Example: requested 1 with siblings using 1 and 2 gives 1 → 2 → 3, and 3 is
        // returned.
        int validId = nWindowID;
        ReadOnlyCollection<IAcfTreeNode> allMyPvcs = acfProjectTreeNode.Nodes;

        foreach (IAcfTreeNode eachPvc in allMyPvcs)
        {
          string compareStr = eachPvc.NodeType.ToString();
          if (compareStr == "SELDALOR.PVC.vsx.Nodes.PvcNodeType")
          {
            PvcNode node = eachPvc as PvcNode;
            if (nWindowID == node.WindowID)
            {
              validId++;
              validId = GetValidWindowID(validId, acfProjectTreeNode);
            }
            else
            {
              continue;
            }
          }
          else
          {
            continue;
          }
        }
        return validId;
      }

      /// <summary>
      /// Gets the Parents property.
      /// </summary>
      /// <value>The parent IDs.</value>
      /// <returns>An array of the node types that are the allowed parent nodes of this node.</returns>
      public override Guid[] Parents
      {
        // Nodes of this type can only be children of a project node.
        get { return new Guid[] { NodeTypes.Project }; }
      }

      /// <summary>
      /// Called when this node is going to build children non-recursively.
      /// </summary>
      protected override void OnParentBuild(IAcfTreeNode parentNode, IAcfTreeNodeFactory factory)
      {
        // Reads the file named by the parent library's Moniker, one application per line, and adds
        // a child node per line. Any exception ends the build without error, keeping the nodes
        // added so far.
        try
        {
          // Registering the pvc project path with its corresponding pvc package file.
          string fullName = (parentNode.Selection.CamProject as PvcLibrary).Moniker;
          
          FileInfo fi = new FileInfo(fullName);
          if (!File.Exists(fullName))
          {
            // With no file on disk, no child nodes are built.
            return;
          }
          StreamReader sr = fi.OpenText();
          String input = sr.ReadLine();
          while (input != null)
          {
            string appname = "";
            string catname = "";
            string path = "";
            
            // Field 0 is the application name and field 1 the catalog name. From a fourth field
            // onward, the name is replaced by the part before the first dot of the first .cha file
            // in the file's folder. Example: "App1;CatX" gives App1 with CatX, while
            // "App1;CatX;a;b" beside "Plant.cha" gives Plant.
            string[] appdata = input.Split(';');
            int index = 0;
            foreach (string d in appdata)
            {
              switch (index)
              {
                  case 0:
                    appname = appdata[0];
                    break;
                  case 1:
                    catname = appdata[1];
                    break;
                  case 2:
                    path = fi.DirectoryName;
                    break;
                  case 3:               
                    path = fi.DirectoryName;
                    string[] files =  Directory.GetFiles(path, "*.cha");
                       foreach (string fileName in files)
                      {
                        FileInfo pvcfiles = new FileInfo(fileName);
                        int numPoint = pvcfiles.Name.IndexOf(".", 0);
                        string name = pvcfiles.Name.Substring(0, numPoint);

                        appname = name;
                        // This break leaves the file loop after the first .cha file; the next one
                        // leaves the switch.
                        break;
                       }
                      break;
              }
              index++;
            }

            PvcNodeProperties tag = new PvcNodeProperties();
            tag.Name = appname;
            tag.CatalogName = catname;

            // The factory may return null or a node that is not a PvcNode; either way the line is
            // skipped and the next line is read.
            IAcfTreeNode lRetVal = factory.AddChildNode(null, tag);

            if (lRetVal == null) 
              input = sr.ReadLine();
            else
            {
                PvcNode acfnode = lRetVal as PvcNode;

                if (acfnode == null)
                {
                    input = sr.ReadLine();
                }
                else
                {                
                    acfnode.Name = appname;
                    // The unique ID is set to the application name so that IsNameUnique can detect
                    // later duplicates of it.
                    acfnode.SetUniqueID(appname);
                    acfnode.CatalogName = catname;

                    IPVcPrjOrgService prjOrgService = Package.GetGlobalService(typeof(SPVcPrjOrgService)) as IPVcPrjOrgService;
                    if (prjOrgService != null)
                    {
                      // Registers the new node's hierarchy item with the service when the service
                      // is available.
                      prjOrgService.UpdateNodeHierarchy(PVcNodeHierarchy.PVcNode, acfnode.Hierarchy as IVsHierarchy, acfnode.ItemId);
                    }                    

                    (parentNode.Selection.CamProject as PvcLibrary).PvcNode = acfnode;

                    input = sr.ReadLine();
                }
            }
          }
          // After the loop the library is marked clean, so rebuilding the nodes from the file does
          // not count as a change; the last node added is the one kept as the library's PvcNode.
          sr.Close();
          (parentNode.Selection.CamProject as PvcLibrary).IsDirty = false;
        }
        catch { }
      }

      /// <summary>
      /// Adds a PVC application node to the project for a chosen catalog item. Sets pvcAppName to
      /// the final name on success and to an empty string on every false return.
      /// </summary>
      public bool AddPvcViaCatalog(IAcfTreeNode acfProjectNode, IDeviceCatalogItem catalogName, out string pvcAppName)
      {

        // Numbering starts at the child count plus one; with 2 existing children the first
        // candidate is suffix 3.
        int nCount = acfProjectNode.Nodes.Count + 1;

        string prefixAppName = "PVcApplication";
        // Any of these three catalog names switches the prefix to "PV800_App"; all other items use
        // "PVcApplication".
        if (catalogName.Name == "2711R-T10T" ||
            catalogName.Name == "2711R-T7T" ||
            catalogName.Name == "2711R-T4T")
          prefixAppName = "PV800_App";

        // Items whose CatalogItemData is "Import" keep the item's own name; all others get prefix
        // plus number.
        string pvcName = ((catalogName.CatalogItemData as string) != "Import")?prefixAppName + nCount:catalogName.Name;

        string sNodeName = pvcName;

        // The number is bumped until no child has the name as its UniqueId or Caption. Example:
        // with PVcApplication3 taken, the result is PVcApplication4. Any collision switches even
        // an imported name to prefix plus number.
        while (false == IsNameUnique(acfProjectNode, sNodeName))
        {
          nCount++;
          sNodeName = prefixAppName + nCount;
        }

        PvcNodeProperties patterTag = new PvcNodeProperties();
        patterTag.Name = sNodeName;
        // Imported items take the catalog name from Category instead of Name.
        patterTag.CatalogName = ((catalogName.CatalogItemData as string) != "Import")?catalogName.Name:catalogName.Category;

        pvcAppName = string.Empty;

        // Returns false if the project node has no factory for this node type or the factory does
        // not yield a PvcNode.
        IAcfTreeNodeFactory factory = acfProjectNode.GetFactory(VSCT.GuidPvcNode);
        if (factory == null)
          return false;

        IAcfTreeNode lRetVal = factory.AddChildNode(null, patterTag);

        if (lRetVal == null)
          return false;

        PvcNode acfnode = lRetVal as PvcNode;

        if (acfnode == null)
          return false;

        //Assigning the pvc application name to the string reference(pvcAppName).
		pvcAppName = sNodeName;		
        //Set name
        acfnode.Name = sNodeName;
        // The unique ID matches the name, keeping later uniqueness checks consistent.
        acfnode.SetUniqueID(sNodeName);
        acfnode.CatalogName = patterTag.CatalogName;

        (acfProjectNode.Selection.CamProject as PvcLibrary).PvcNode = acfnode;
        (acfProjectNode.Selection.CamProject as PvcLibrary).IsDirty = true;

        // Create a folder if one does not exist already.
        if (!Directory.Exists(acfnode.PVcProjectPath))
        {
          // Makes sure the application's project folder exists before the service is told about
          // the node.
          Directory.CreateDirectory(acfnode.PVcProjectPath);
        }

        // Update project filter
        IPVcPrjOrgService prjOrgService = Package.GetGlobalService(typeof(SPVcPrjOrgService)) as IPVcPrjOrgService;
        if (prjOrgService != null)
        {
          // Registers the new node's hierarchy item with the service so it can follow the node;
          // skipped when the service is unavailable.
          prjOrgService.UpdateNodeHierarchy(PVcNodeHierarchy.PVcNode, acfnode.Hierarchy as IVsHierarchy, acfnode.ItemId);
        }
        return true;
      }

      /// <summary>
      /// Compares only the project node's direct children, using case-sensitive string equality on
      /// both UniqueId and Caption. With no children, every name is unique.
      /// </summary>
      private bool IsNameUnique(IAcfTreeNode acfProjectNode, string name)
      {
        foreach (IAcfTreeNode eachNode in acfProjectNode.Nodes)
        {
          if (eachNode.UniqueId == name || eachNode.Caption == name)
          {
            return false;
          }
        }
        return true;
      }

      /// <summary>
      /// This is the same Guid that InitCommands and AddPvcViaCatalog use to look up the node type
      /// and its factory.
      /// </summary>
      public override Guid StyleDefault
      {
        get { return VSCT.GuidPvcNode; }
      }
      #endregion
    }
}
