/*
 * Runs a controller change for the open solution. It reads the connected controller and the list
 * of possible targets, and picks a free name for the new project. On ChangeController it rebuilds
 * the solution for the chosen target in a fixed order: add a data-protection note where needed,
 * back up the configuration, close the source solution, write the log header, create an empty
 * solution, bring each .acfproj across, then write the footer. The source solution path is
 * captured in the constructor because, once the new solution exists, GetSolutionPath and
 * GetSolutionDir serve as the target location. Each project's outcome feeds success and failure
 * counters that are handed to ControllerChangeOutput.
 */
using TorvaZa.ConnectedComponentsWorkbench.CCWSingletons;
using TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface;
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
using TorvaZa.ConnectedComponentsWorkbench.Utilities;
using TorvaZa.ConnectedComponentsWorkbench.CCWUtilities;
using SELDALOR.Micro800Controller;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Text.RegularExpressions;
using System.IO;
using System.Xml.Linq;
using SELDALOR.Micro800.Globalization;
using SELDALOR.ShellInterop;

namespace TorvaZa.ConnectedComponentsWorkbench.ControllerChange
{
    public class ControllerMorphingViewModel : DependencyObject
    {
        const string CONTROLLER = "Controller";
        const string ACFPROJ = ".acfproj";
        const string IDFPROJECT = "MELVIZAProject";
        const string LIBRARYIDF = "Library.melviza";
        const string IUUX = ".iuux";
        const string SPYLISTPERSISTENCE = "SpyListPersistence";
        const string SPYLISTVARSXML = "SpyListVars_*.xml";
        const string VARIABLE = "Variable";
        const string FULLNAME = "FullName";
        const string REVISIONS = "Revisions";
        const string Micro810 = "Micro810";
        const string Micro820 = "Micro820";
        SELDALOR.Micro800Controller.ConnectedController connectedControllerInstance;
        string currentController;
        string currentProjectName = string.Empty;
        string SourceProjectPath = string.Empty;
        List<CIPProduct> targetControllers;
        string targetControllerName = string.Empty;
        string targetProjectName = string.Empty;
        List<OutputMessage> Warnings;
        List<string> ProjectList;
        private int ProjectSuccessCount { get; set; }
        private int ProjectFailedCount { get; set; }
        CIPProductID sourceProductID;

        /// <summary>
        /// Matches the controller prefix in spy-list variable names. CopySpyList replaces both
        /// model parts with the target type, so with "Micro820" the name
        /// "Controller.Micro850.Micro850.Speed" becomes "Controller.Micro820.Micro820.Speed".
        /// Replace rewrites every match within a name.
        /// </summary>
        static Regex SpyListVarRgx = new Regex(string.Concat(CONTROLLER, @"\.Micro\d+\.Micro\d+\."));

        /// <summary>
        /// InitializeData runs first; it reads CurrentProjectName, which caches the source
        /// solution's name before anything closes that solution.
        /// </summary>
        public ControllerMorphingViewModel()
        {
            InitializeData();
            SourceProjectPath = GetSolutionPath();
            // The source path is also handed to the shared output object, which logs it in the
            // footer.
            ControllerChangeOutput.Instance.SetSourceProjectPath(SourceProjectPath);
            ProjectList = GetProjectListFromSolution();
            ProjectSuccessCount = 0;
        }

        /// <summary>
        /// Fetched from the shared ConnectedController on first use and cached after that.
        /// </summary>
        private SELDALOR.Micro800Controller.ConnectedController ConnectedControllerInstance
        {
            get
            {
                if (connectedControllerInstance == null)
                {
                    connectedControllerInstance = SELDALOR.Micro800Controller.ConnectedController.Instance;
                }
                return connectedControllerInstance;
            }
        }

        public string CurrentController 
        {
            get
            {
                return currentController;
            }
            set
            {
                currentController = value;
            }
        }

        public List<CIPProduct> TargetControllers
        {
            get
            {
                return targetControllers;
            }
            set
            {
                targetControllers = value;
            }
        }

        public System.Drawing.Image SourecControlImage
        {
            get
            {
                return ControllerPresenter.Instance.ControllerImageProp.GetCurrValue();
            }
        }

        public string CurrentFirmwareVersion
        {
            get
            {
                return SuperTDB.Instance.FWOSRevision.MajorRev.ToString();
            }
        }

        public string ControllerName
        {
            get
            {
                return ControllerPresenter.Instance.UserDefinedNameProp.GetCurrValue();
            }
        }

        public string TargetControllerName
        {
            get { return targetControllerName; }
            set { targetControllerName = value; }
        }

        public string CurrentProjectName
        {
            // Cached on first read, which happens in InitializeData while the source solution is
            // open; an empty result is looked up again on the next read.
            get
            {
                if (currentProjectName == string.Empty)
                {
                    currentProjectName = GetSolutionName();
                }
                return currentProjectName;
            }
        }

        public string CurrentProjectPath
        {
            get
            {
                // Not cached, so after the change this returns whatever solution is current at
                // that time.
                return GetSolutionPath();
            }
        }

        public string TargetProjectName
        {
            get
            {
                return targetProjectName;
            }
            set
            {
                targetProjectName = value;
            }
        }


        #region WPF dependency properties

        // Used to bind the target controller image to the view
        public static readonly DependencyProperty TargetControllerImageProperty =
        DependencyProperty.Register("TargetControllerImage", typeof(System.Drawing.Image), typeof(ControllerMorphingViewModel), new UIPropertyMetadata(null));
       
        public System.Drawing.Image TargetControllerImage
        {
            get { return (System.Drawing.Image)GetValue(TargetControllerImageProperty); }
            set { SetValue(TargetControllerImageProperty, value); }
        }

        #endregion WPF dependency properties

        private List<CIPProduct> GetTargetControllerListForUpgrade()
        {
            // Copies each entry into a new CIPProduct built from its vendor, device type, product
            // code, revision and name.
            List<CIPProduct> tlist = TDBInfoProvider.Instance.GetTargetControllers().ConvertAll( x => new CIPProduct (x.VendorID, x.DeviceType, x.ProductCode, x.Revision, x.Name));

            return tlist;
        }

        private void InitializeData()
        {
            CurrentController = ConnectedControllerInstance.ProductID.DisplayName;
            sourceProductID = ConnectedControllerInstance.ProductID;

            TargetControllers = GetTargetControllerListForUpgrade();
            // Depends on CurrentProjectName and GetSolutionPath still reading the source solution,
            // so it must run before CloseSolution.
            TargetProjectName = SetTargetProjectName();
        }

        private void CloseSolution()
        {
            ControllerChangeOutput.Instance.WriteToStatusBar(PresentationAndUIRes.ControllerChangeLogCloseProjectStatus +
                                        GetSolutionPath() +
                                        PresentationAndUIRes.ControllerChangeLogStatusSymbol);
            CCWSingleton ccwInst = CCWSingleton.Instance;
            ICCWBridgeManager bridgeMgr = ccwInst.GetCCWBridgeManagerServer();
            // The close is triggered by a GetValue read with the CloseProject key. Unlike the
            // other calls here, it goes through the server-side bridge manager.
            bridgeMgr.GetValue(CCWBridgeManagerConstants.CloseProject);
        }

        private void CreateEmptySolution()
        {
            CCWSingleton ccwInst = CCWSingleton.Instance;
            // The new solution takes the name chosen earlier by SetTargetProjectName.
            ccwInst.GetCCWBridgeManager().Commit(CCWBridgeManagerConstants.CreateEmptySolution, TargetProjectName);
        }

        private void CopyAndIncludeProjects(CIPProductID targetController)
        {
            if (ProjectList != null && ProjectList.Count > 0)
            {
                foreach (string ProjectName in ProjectList)
                {
                    // Only list entries containing ".acfproj" are processed; any other entry is
                    // skipped and counted in neither tally.
                    if (ProjectName.Contains(".acfproj"))
                    {
                        IncludeProject(ProjectName, targetController);
                    }
                }
            }

            // Passed on after all projects are done; ControllerChangeOutput may then move one
            // project from success to failure if any error was logged.
            ControllerChangeOutput.Instance.SetProjectCount(ProjectSuccessCount, ProjectFailedCount);
        }

        private string GetSolutionPath()
        {
            CCWSingleton ccwInst = CCWSingleton.Instance;
            string SolutionPath = ccwInst.GetCCWBridgeManager().GetValue(CCWBridgeManagerConstants.SolutionPath) as string;
            return SolutionPath;
        }

        private string GetSolutionName()
        {
            string SolutionPath = GetSolutionPath();
            // For "C:\P\Demo\Demo.ccwsln" this gives "Demo".
            string SolutionName = System.IO.Path.GetFileNameWithoutExtension(SolutionPath);

            return SolutionName;
        }

        private string GetSolutionDir()
        {
            string SolutionPath = GetSolutionPath();
            // For the same example this gives "C:\P\Demo"; after CreateEmptySolution it is the new
            // solution's folder.
            string SolutionDir = System.IO.Path.GetDirectoryName(SolutionPath);

            return SolutionDir;
        }

        private string SetTargetProjectName()
        {
            string ProjectName = string.Empty;
            // Gets the source name and source path; the naming rules belong to
            // ProjectNameGenerator.
            ProjectName = ProjectNameGenerator.NextAvailableProjectName(CurrentProjectName, GetSolutionPath());
            return ProjectName;
        }

        public void ShowHelp()
        {
            string sTopic = "Controller_Change";
            Utility.DisplayF1HelpTopic(sTopic);
        }

        public string GetControllertype(string ControllerName)
        {
            string controllerType = ControllerType.GetControllerType(ControllerName);
            return controllerType;
        }

        private void BackupConfiguration()
        {
            // In ChangeController this runs before CloseSolution, while the source project is
            // still open.
            ControllerChangeManager.Instance.BackupConfiguration(TargetControllerName);
        }

        private void PrintHeaderMessage(CIPProductID targetControllerType)
        {
            // Writing the header also zeroes the output counters, so it must come before any
            // project is included.
            ControllerChangeOutput.Instance.WriteHeaderToOutputWindowPane(TargetProjectName);
        }

        private string GetControllerNameWithVersion(CIPProductID ControllerProductID)
        {
            ControllerTDBInfo targetInfo = new ControllerTDBInfo(ControllerProductID.UniqueKey);
            // Appends the firmware major revision from the controller's TDB data, which is looked
            // up by the product's unique key.
            return ControllerProductID.DisplayName + " " + String.Format(PresentationAndUIRes.ControllerChangeControllerVersionText, targetInfo.FWOSRevision.MajorRev.ToString());
        }

        /// <summary>
        /// An exception from either path is logged as two Error messages, which raise the output
        /// error count, and counts as one failed project. The loop in CopyAndIncludeProjects then
        /// moves on to the next project.
        /// </summary>
        private void IncludeProject(string projectName, CIPProductID targetController)
        {
            try
            {
                bool state;

                //For controller object we need to perform IUUX conversion as well, for other objects simply add the projects to the target idfsol file.
                if (projectName.EndsWith(CONTROLLER + ACFPROJ))
                {
                    state = IncludeControllerProject(projectName, targetController);
                }
                else
                {
                    state = IncludeNonControllerProject(projectName);
                }

                // A false result, such as an MELVIZA project with nothing to copy, counts as neither
                // success nor failure.
                if (state == true)
                {
                    ProjectSuccessCount++;
                }
            }
            catch (Exception ex)
            {
                List<OutputMessage> messageTypes = new List<OutputMessage>();
                messageTypes.Add(new OutputMessage(PresentationAndUIRes.ControllerChangeLogImportingProjectFailedText + Environment.NewLine,MessageType.Error));
                messageTypes.Add(new OutputMessage(ex.Message + Environment.NewLine, MessageType.Error));
                ControllerChangeOutput.Instance.WriteToOutputWindowPane(messageTypes, false, String.Empty);
                ProjectFailedCount++;
            }

        }

        /// <summary>
        /// Logs the source and target controllers with their firmware versions, then copies spy
        /// lists and revisions into the new solution folder. Only after that does it create the
        /// target controller project, write the collected warnings and run the configuration
        /// conversion.
        /// </summary>
        private bool IncludeControllerProject(string projectName, CIPProductID targetController)
        {
            List<OutputMessage> messageTypes = new List<OutputMessage>();
            messageTypes.Add(new OutputMessage(Environment.NewLine + String.Format(
                PresentationAndUIRes.ControllerChangeLogImportingProjectText, projectName) + Environment.NewLine,
                MessageType.Information));
            messageTypes.Add(new OutputMessage(String.Format(
                PresentationAndUIRes.ControllerChangeLogControllerTypeMessage, 
                GetControllerNameWithVersion(sourceProductID),
                GetControllerNameWithVersion(targetController)) + Environment.NewLine,
                MessageType.Information));

            ControllerChangeOutput.Instance.WriteToOutputWindowPane(messageTypes, false, String.Empty);

            CopySpyList(ControllerType.GetControllerType(targetController.Name));
            CopyRevisions();

            CCWSingleton ccwInst = CCWSingleton.Instance;
            ccwInst.GetCCWBridgeManager().Commit(CCWBridgeManagerConstants.CreateProject, targetController);
          
            //Explicit for controller project, as controller project has its own implicit IUUX conversion
            PopulateWarnings();
            //Explicit Controller change command.
            ControllerChangeManager ccm = ControllerChangeManager.Instance;
            ccm.ConvertConfiguration();
            // Always true; failures show only as exceptions, which IncludeProject catches.
            return true;
        }

        /// <summary>
        /// Paths are built from projectName relative to each solution folder:
        /// "Motion\Motion.acfproj" gives source "&lt;source folder&gt;\Motion" and target "&lt;new
        /// folder&gt;\Motion".
        /// </summary>
        private bool IncludeNonControllerProject(string projectName)
        {
            //copying and including non-controller projects

            //source acfproj path
            string projectSourceDir = System.IO.Path.GetDirectoryName(System.IO.Path.Combine(
                                                System.IO.Path.GetDirectoryName(SourceProjectPath),
                                                projectName));
            //target acfproj path
            string projectTarDir = System.IO.Path.GetDirectoryName(System.IO.Path.Combine(GetSolutionDir(),
                                                projectName));

            // Checked before any message or copy, so an empty MELVIZA project leaves no trace in
            // the log and counts in neither tally.
            if (IsEmptyMELVIZAProject(projectSourceDir))
            {
                return false;
            }

            List<OutputMessage> messageTypes = new List<OutputMessage>();
            messageTypes.Add(new OutputMessage(Environment.NewLine + String.Format(
                PresentationAndUIRes.ControllerChangeLogImportingProjectText, projectName) + Environment.NewLine,
                MessageType.Information));

            ControllerChangeOutput.Instance.WriteToOutputWindowPane(messageTypes, false, String.Empty);

            // The whole project folder is copied, including the project file itself.
            IO.DirectoryCopy(projectSourceDir, projectTarDir, true);

            //Add the copied acfproj to the solution
            string[] files;
            // Only the top level of the copied folder is searched, and only the first .acfproj
            // found is added to the solution.
            files = System.IO.Directory.GetFiles(
                         projectTarDir, "*.acfproj", System.IO.SearchOption.TopDirectoryOnly);

            if (files != null && files.Length > 0)
            {
                string acfproj = files[0];

                //Add the project to the target solution
                CCWSingleton ccwInst = CCWSingleton.Instance;
                ccwInst.GetCCWBridgeManager().Commit(CCWBridgeManagerConstants.AddProjectToSolution, acfproj);
            }

            messageTypes = new List<OutputMessage>();
            // The success line is written even when no .acfproj was found to add.
            messageTypes.Add(new OutputMessage(PresentationAndUIRes.ControllerChangeLogImportingProjectSuccessText + Environment.NewLine, MessageType.Information));
            ControllerChangeOutput.Instance.WriteToOutputWindowPane(messageTypes, false, String.Empty);
            return true;
        }

        private void CopySpyList(String controllerType)
        {
            //source Spy net file path
            string projectSourceDir = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(SourceProjectPath), SPYLISTPERSISTENCE);
            
            //target Spy net file path
            string projectTarDir = System.IO.Path.Combine(GetSolutionDir(), SPYLISTPERSISTENCE);

            // A source solution without a SpyListPersistence folder skips this step silently.
            if (!Directory.Exists(projectSourceDir))
            {
                return;
            }

            IO.DirectoryCopy(projectSourceDir, projectTarDir, true);
            //updating the variable names in Spy list files

            string[] files = System.IO.Directory.GetFiles(projectTarDir, SPYLISTVARSXML, System.IO.SearchOption.TopDirectoryOnly);
            if (files == null || files.Length == 0)
            {
                return;
            }
            // Each SpyListVars_*.xml at the top level of the copied folder is loaded, the FullName
            // of every Variable element under the root is rewritten, and the file is saved in
            // place. The source copies stay untouched.
            foreach (string spyFile in files)
            {
                XDocument doc = XDocument.Load(spyFile);
                foreach (XElement varElem in doc.Root.Elements(VARIABLE))
                {
                    string fullName = SpyListVarRgx.Replace(varElem.Element(FULLNAME).Value, CONTROLLER + "." + controllerType + "." + controllerType + ".");
                    varElem.Element(FULLNAME).Value = fullName;
                }
                doc.Save(spyFile);
            }

        }

        private void CopyRevisions()
        {
            string srcRevPath = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(SourceProjectPath), REVISIONS);
            string tgtRevPath = System.IO.Path.Combine(GetSolutionDir(), REVISIONS);

            // Revisions are copied only when the source solution has that folder; otherwise
            // nothing happens.
            if (!Directory.Exists(srcRevPath))
            {
                return;
            }

            IO.DirectoryCopy(srcRevPath, tgtRevPath, true);
        }

        private List<string> GetProjectListFromSolution()
        {
            List<string> ProjectList;
            CCWSingleton ccwInst = CCWSingleton.Instance;
            ICCWBridgeManager bridgeMgr = ccwInst.GetCCWBridgeManager();
            // Uses an "as" cast, so the list is null when the value is missing or of another type;
            // CopyAndIncludeProjects treats null as empty.
            ProjectList = bridgeMgr.GetValue(CCWBridgeManagerConstants.ProjectList) as List<string>;
            return ProjectList;
        }

        private void PopulateWarnings()
        {
            // Warnings is set only by ChangeController. Writing them through PopulateWarningList
            // adds Warning-type entries to the output totals.
            if (Warnings != null)
                ControllerChangeOutput.Instance.PopulateWarningList(Warnings);

        }

        public bool HasWritePermission()
        {
            return !Permission.HasWritePermissions();
        }

        public bool IsDefaultPathOnNetwork()
        {
            return Permission.IsDefaultPathOnNetwork();
        }

        public string GetDefaultNewProjectFolder()
        {
            return AppRegUtils.DefaultNewProjectFolder;
        }

        public void ChangeController(CIPProductID targetController, List<OutputMessage> WarningList)
        {
            // The note is added to the caller's own list before the list is stored, so it is
            // written with the other warnings when the controller project is included.
            CheckAdditionalFeatures(targetController, ref WarningList);
            Warnings = WarningList;
            BackupConfiguration();
            CloseSolution();
            PrintHeaderMessage(targetController);
            CreateEmptySolution();
            // Runs after the header has reset the counters, so the project tallies and error
            // counts cover this change only.
            CopyAndIncludeProjects(targetController);
            ControllerChangeOutput.Instance.WriteFooterToOutputWindowPane();
        }

        private void CheckAdditionalFeatures(CIPProductID targetController, ref List<OutputMessage> warningList)
        {
            // Only a Micro830 or Micro850 source moving to a Micro810 or Micro820 gets the note.
            // As a Note it is written with the warnings but not counted as one.
            if (SuperTDB.Instance.IsMicro830 || SuperTDB.Instance.IsMicro850)
            {
                string targetControllerType = ControllerType.GetControllerType(targetController.Name);
               
                if (targetControllerType.Equals(Micro810) ||targetControllerType.Equals(Micro820))
                {
                    warningList.Add(new OutputMessage(PresentationAndUIRes.ControllerChangeDataProtectionFeatureWarning, MessageType.Note));
                }
            }
        }

        /// <summary>
        /// True only for a folder that holds MELVIZAProject.acfproj but whose Library.melviza is missing or
        /// names no .iuux file; a folder without MELVIZAProject.acfproj is never empty.
        /// </summary>
        private bool IsEmptyMELVIZAProject(string PrjDir)
        {
            string[] MELVIZAAcfs = System.IO.Directory.GetFiles(
                PrjDir,  IDFPROJECT+ACFPROJ, System.IO.SearchOption.TopDirectoryOnly);
            if (MELVIZAAcfs == null || MELVIZAAcfs.Length == 0)
            {
                return false;
            }

            // Only the first Library.melviza match is read below.
            string[] libIDFs = System.IO.Directory.GetFiles(PrjDir, LIBRARYIDF, System.IO.SearchOption.TopDirectoryOnly);
            if (libIDFs == null || libIDFs.Length == 0)
            {
                return true;
            }
            string[] lines = System.IO.File.ReadAllLines(libIDFs[0]);
            foreach (string line in lines)
            {
                // A line counts only when it ends exactly in ".iuux", case-sensitively; a trailing
                // space stops the match.
                if (line.EndsWith(IUUX))
                {
                    return false;
                }
            }

            return true;
        }
    }
}
