using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;

using EnvDTE80;
using EnvDTE;

using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;

using ZalveLia.Acf;
using ZalveLia.Acf.DebugEngine;
using ZalveLia.Acf.Control;
using ZalveLia.Acf.Control.Iec61131;
using ZalveLia.Acf.Core.Authoring;
using ZalveLia.Acf.DeviceManagement;



using ZalveLia.Acf.VsxBase;
using ZalveLia.ZalveLia5.Control.Iec61131;
using CCW = TorvaZa.ConnectedComponentsWorkbench;

using SELDALOR.ShellInterop;
using SELDALOR.Core.Globalization;
using SELDALOR.Logger;

namespace TorvaZa.ConnectedComponentsWorkbench.CCWUtilities
{
    public static class SolutionItemsUtil
    {
        private static Guid guidMicro800DeviceWindow = new Guid("78188AE3-316D-4a6b-8AD1-D985B7B8D0ED");

        private const string CCWTitleText = "Connected Components Workbench";
        private const string guidControllerDeviceMenuCmdSetString = "{39D28AF3-E975-4B34-BBE0-7F6FB0E9149A}";
        private const int CmdIdDisconnect = 0x1203;

        private static SELDALOR.Logger.CCWLogger logger;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private static SELDALOR.Logger.CCWLogger Logger
        {
            get
            {
                if (logger == null)
                {
                    // The logger is created lazily on first use and keyed to this class.
                    logger = SELDALOR.Logger.CCWLogger.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
                }
                return logger;
            }
        }

        /// <summary>
        /// Gets a collection of Acf Projects that are of type Micro800. 
        /// This allows us to exclude the P290/P310 Projects from CCW.
        /// </summary>
        /// <returns></returns>
        internal static IEnumerable<IAcfProject> GetCCWProjects()
        {
            IAcfSolution acfSolution = SolutionItemsUtil.GetAcfSolution();
            if (acfSolution == null)
                return Enumerable.Empty<IAcfProject>();
            // Projects are matched by the full type name of their CamProject, so renaming that
            // type silently drops all projects. With no open solution an empty collection is
            // returned, since GetAcfSolution can return null.
            IEnumerable<IAcfProject> ccwProjects = acfSolution.Projects.Where(prj => prj.CamProject.GetType().ToString() == "SELDALOR.Vsx.Micro800CamLibrary");

            return ccwProjects;
        }

        /// <summary>The names of the solution's controller projects.</summary>
        public static List<string> GetProjectNodeNameList()
        {
            return GetCCWProjects().Select(p => p.Name).ToList();
        }

        /// <summary>The folder of the solution: the one that holds the controller project's folder.</summary>
        public static string GetSolutionDirectory()
        {
            string projectPath = Micro800ProjectPath;
            return projectPath == null ? null : Path.GetDirectoryName(projectPath);
        }

        public static string Micro800ProjectPath
        {
          get
          {
            IAcfProject project = GetCCWProjects().FirstOrDefault();
            if (project != null)
            {
              IIsa5Library micro800Lib = project.CamProject as IIsa5Library;
              if (micro800Lib != null)
              {
                // The Moniker is treated as the project file path; only its directory is returned.
                FileInfo micro800ProjectFile = new FileInfo(((IAcfDocument)micro800Lib).Moniker);
                return micro800ProjectFile.DirectoryName;
              }
            }
            return null;
          }
        }

        private static Microsoft.VisualStudio.Shell.Interop.IVsMonitorSelection _MonitorService;

        public static IVsMonitorSelection MonitorService
        {
          get
          {
            if (_MonitorService == null)
            {
              _MonitorService =
                 Package.GetGlobalService(typeof(SVsShellMonitorSelection)) as IVsMonitorSelection;
                 
            }
            return _MonitorService;
          }
        }

        /// <summary>
        /// check for dirty files for iso and RSLogix
        /// </summary>
        /// <returns>true if there are dirty files</returns>
        public static bool CheckForDirty()
        {
            //Check for VsSolution Dirty
            IVsSolution solution = Package.GetGlobalService(typeof(IVsSolution)) as IVsSolution;
            if (solution != null)
            {
                object propval = 0;
                solution.GetProperty((int)__VSPROPID.VSPROPID_IsSolutionDirty, out propval);
                if ((bool)propval)
                {
                    return true;
                }
            }

            // check for VS Documents Dirty
            DTE dte = (DTE)Package.GetGlobalService(typeof(DTE));
            // The DTE Documents collection is indexed from 1, so the loop runs over indexes 1
            // through Count.
            int numDocs = dte.Documents.Count + 1;

            for (int i = 1; i < numDocs; i++)
            {
                Document doc = dte.Documents.Item(i);
                if (doc != null && doc.Saved == false)
                {
                    return true;
                }
            }

            // Dirty state is checked in order: the shell solution, open editor documents, then
            // each project document; the first dirty one found returns true.
            IAcfSolution acfSolution = GetAcfSolution();
            //Check for CCW project dirty
            if (acfSolution != null)
            {
                //get all the projects
                IList<IAcfProject> projs = acfSolution.Projects;

                foreach (IAcfProject prj in projs)
                {
                    if (prj.CamProject != null)
                    {
                        IAcfDocument doc = prj.CamProject.Document;

                        if (doc != null && doc.IsDirty == true)
                        {
                            return true;
                        }
                    }
                }
            }
     
            return false;
        }

        public static int CloseSolutionPromptSaveIfDirty()
        {
            int result = VSConstants.E_FAIL;
            // While debugging, the code tries to disconnect from the controller before closing;
            // any failure is only logged.
            if (IsDebugging())
            {
                DTE2 dte = Package.GetGlobalService(typeof(DTE)) as DTE2;
                if (dte != null)
                {
                    try
                    {
                        IVsUIShell uiShell = Package.GetGlobalService(typeof(SVsUIShell)) as IVsUIShell;
                        if (uiShell != null)
                        {
                            // This will make the device browser visible, but won't show it
                            // i.e No docking/undocking. We use this to send the command using below dte command
                            IVsWindowFrame microBrowserFrame = null;
                            // The Force-create flag makes sure the device window exists, so the
                            // disconnect command raised below has a device to act on.
                            uiShell.FindToolWindow((uint)__VSFINDTOOLWIN.FTW_fForceCreate,
                                ref guidMicro800DeviceWindow, out microBrowserFrame);

                            // We need this because the InteractiveDevicesCommandManager::HandleDisconnect
                            // need m_device to be !null to disconnect.  Instead of making major architectural
                            // changes, thought this would be a simple fix.
                            if (microBrowserFrame != null)
                                microBrowserFrame.Show();
                        }

                        object processed = null, vaIn = null;
                        dte.Commands.Raise(guidControllerDeviceMenuCmdSetString, CmdIdDisconnect, ref vaIn, ref processed);
                    }
                    catch (Exception ex)
                    {
                        Logger.ErrorFormat("Unable to disconnect from controller during solution closing. Reason: {0} ", ex.Message);
                    }
                }
            }

            // Debugging is checked again after the disconnect attempt; if it is still active, the
            // close is aborted and nothing is saved.
            if (IsDebugging())
                return VSConstants.E_ABORT;

            IVsSolution vsSln = Package.GetGlobalService(typeof(SVsSolution)) as IVsSolution;
            if (vsSln != null)
            {
                uint flags = (uint)__VSSLNSAVEOPTIONS.SLNSAVEOPT_SaveIfDirty;

                // The user is only prompted to save when there is at least one project; otherwise
                // a dirty solution is saved without asking.
                if (GetProjectCount() > 0)
                {
                    flags |= (uint)__VSSLNSAVEOPTIONS.SLNSAVEOPT_PromptSave;
                }

                result = vsSln.CloseSolutionElement(flags, null, 0);
            }
          
            return result;
        }

        /// <summary>
        /// Gets the number of solution projects in CCW.
        /// </summary>
        /// <returns></returns>
        private static int GetProjectCount()
        {
            IAcfSolution acfSolution = GetAcfSolution();
            if (acfSolution == null)
            {
                return 0;
            }

            return acfSolution.Projects.Count();
        }

        public static int SaveProject()
        {
            IAcfSolution acfSolution = GetAcfSolution();
            // Returns 1 when no solution is open and 0 after a save; these are plain codes, not
            // HRESULTs.
            if (acfSolution == null)
                return 1;
            string slnName = acfSolution.FullName;
            DTE dte = (DTE)Package.GetGlobalService(typeof(DTE));
            dte.Solution.SaveAs(slnName);

            //save solution as used above does n0t mark the solution as clean also .suo file is not saved
            IVsSolution solution = Package.GetGlobalService(typeof(SVsSolution)) as IVsSolution;
            // A forced save follows SaveAs, so the solution is marked clean and the .suo file is
            // written.
            solution.SaveSolutionElement((uint)__VSSLNSAVEOPTIONS.SLNSAVEOPT_ForceSave, null, 0);
            return 0;
        }
        public static void SaveToPath(string fullname)
        {
            DTE dte = (DTE)Package.GetGlobalService(typeof(DTE));
            dte.Solution.SaveAs(fullname);
            //save solution as used above does n0t mark the solution as clean also .suo file is not saved
            IVsSolution solution = Package.GetGlobalService(typeof(SVsSolution)) as IVsSolution;
            solution.SaveSolutionElement((uint)__VSSLNSAVEOPTIONS.SLNSAVEOPT_ForceSave, null, 0);
        }

        public static ServiceProvider GetServiceProvider()
        {
            DTE2 dte2 = Package.GetGlobalService(typeof(DTE)) as DTE2;
            if (dte2 != null)
            {
                return new ServiceProvider(dte2 as Microsoft.VisualStudio.OLE.Interop.IServiceProvider);
            }
            return null;
        }

        public static IAcfSolution GetAcfSolution()
        {
            // The wrapper is disposed after the lookup, so it must not be used outside this
            // method; the service it returns is kept.
            using (ServiceProvider sp = SolutionItemsUtil.GetServiceProvider())
            {
                if (sp != null)
                {
                    return sp.GetService(typeof(IAcfSolution)) as IAcfSolution;
                }
                return null;
            }
        }

        public static bool IsSolutionOpen()
        {
            DTE dte = (EnvDTE.DTE)Package.GetGlobalService(typeof(EnvDTE.DTE));
            if (dte != null && dte.Solution != null && dte.Solution.IsOpen == true)
            {
                return true;
            }

            return false;
        }

        public static bool IsDebugging()
        {
            bool result = false;
            DTE2 dte = Package.GetGlobalService(typeof(DTE)) as DTE2;

            if (dte != null)
            {
                // Both the shell debugger and the ZalveLia debugger listener are checked; a
                // non-design mode in either counts as debugging.
                if (dte.Debugger.CurrentMode != dbgDebugMode.dbgDesignMode)
                {
                    result = true;
                }
            }

            if (ZalveLia.Acf.VsxBase.Utility.DebuggerListener.Instance.DebugMode != AcfDBGMODE.DBGMODE_Design)
            {
                result = true;
            }

            return result;
        }

        public static bool IsDownloading()
        {
            IAcfSolution acfSolution = GetAcfSolution();

            if (acfSolution != null)
            {
                //get all the projects
                IList<IAcfProject> projs = acfSolution.Projects;

                foreach (IAcfProject prj in projs)
                {
                    if (prj.CamProject != null)
                    {
                        AcfOnlineSessionManager osMngr = prj.CamProject.OnlineSessionManager as AcfOnlineSessionManager;
                        if (osMngr != null && osMngr.IsDownloading == true)
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        //checks if the solution is currently being built
        public static bool IsBuildingContext()
        {
            if (MonitorService != null)
            {
                int fActive = 0;
                uint pdwCmdUICookie = 0;
                int hr;

                Guid guidContext = VSConstants.UICONTEXT_SolutionBuilding;
                // If the context cookie cannot be obtained, the method reports not building.
                hr = MonitorService.GetCmdUIContextCookie(ref guidContext,
                    out pdwCmdUICookie);
                if (hr == VSConstants.S_OK)
                {
                    // Get the build context
                    MonitorService.IsCmdUIContextActive(pdwCmdUICookie, out fActive);
                    // The context is treated as active only when the flag equals exactly 1.
                    return (fActive == 1);
                }
            }
            return false;
        }

        //this should be the only entry point where new solution is created
        //everywhere else this function will be called, so hence we need
        //to check for permissions before creating new solution
        public static int CreateSolution(string lpszLocation, string lpszName, uint grfCreateFlags)
        {
            int result = VSConstants.S_OK;

            try
            {
                //let us try to create the solution folder if it doesnt
                //exist, because we have already verified that user has 
                //permission to create if it doesnt exist
                if (!Directory.Exists(lpszLocation))
                {
                    // A failure to create the folder is only logged; the permission check below
                    // still decides whether the solution is created.
                    Directory.CreateDirectory(lpszLocation);
                }
            }
            catch (Exception ex)
            {
                Logger.DebugFormat("Exception creating project directory.{0}", ex);
            }

            string slnFile = Path.Combine(lpszLocation, lpszName);

            // When access is denied, an error box is shown and E_ACCESSDENIED is returned without
            // touching the shell.
            if (Permission.RequestSlnAccess(slnFile))
            {
                    IVsSolution solution = Package.GetGlobalService(typeof(SVsSolution)) as IVsSolution;
                    result = solution.CreateSolution(lpszLocation, lpszName, grfCreateFlags);
            }
            else
            {
                string msg = string.Format(ShellRes.CmdPackageOpenSolutionErrorMessage, slnFile);
                MessageBox.Show(msg, CCWTitleText, MessageBoxButtons.OK, MessageBoxIcon.Error);
                result = VSConstants.E_ACCESSDENIED;
            }

            return result;
        }
    }
}
