using System;
using System.ComponentModel.Design;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using SELDALOR.ShellInterop;
using SELDALOR.Logger;
using System.Reflection;
using System.Diagnostics;

namespace SELDALOR.QuickStart
{
	/// <summary>
	/// The minimum requirement for a class to be considered a valid package for Visual Studio
	/// is to implement the IVsPackage interface and register itself with the shell.
	/// This package uses the helper classes defined inside the Managed Package Framework (MPF)
	/// to do it: it derives from the Package class that provides the implementation of the 
	/// IVsPackage interface and uses the registration attributes defined in the framework to
	/// register itself and its components with the shell.
	/// </summary>
	[InstalledProductRegistration("#110", "#112", "1.0", IconResourceID = 400)]
	// This attribute registers a tool window exposed by this package.
	[ProvideToolWindow(typeof(SELDALOR.QuickStart.QuickStartToolWindow), MultiInstances = false, Style = VsDockStyle.MDI, Transient = true)]
	// Register custom menu shortcuts
	[ProvideMenuResource("Menus.ctmenu", 1)]
	[Guid(GuidList.guidSELDALOR_QuickStartPkgString)]
	[PackageRegistration(UseManagedResourcesOnly = true)]
	[ProvideAutoLoad(UIContextGuids80.NoSolution)]
	public sealed class SELDALOR_QuickStartPackage : Package, IVsShellPropertyEvents, IVsSolutionEvents
	{
		#region Import DLL's
	[DllImport("user32.dll", EntryPoint = "SetWindowText")]
    static extern int SetWindowText(IntPtr hWnd, string text);

    [DllImport("user32.dll", EntryPoint = "SetWinEventHook")]
    static extern IntPtr SetWinEventHook(uint eventMin, uint eventMax, IntPtr
                homdWinEventProc, WinEventDelegate lpfnWinEventProc,uint idProcess,
                uint idThread, uint dwFlags);

    [DllImport("user32.dll", EntryPoint = "UnhookWinEvent")]
    static extern bool UnhookWinEvent(IntPtr hWinEventHook);
		#endregion

		#region delegate function and variable
    private delegate void WinEventDelegate(IntPtr hWinEventHook, uint eventType,
                           IntPtr hwnd, int idObject, int idChild, uint dwEventThread,
                           uint dwmsEventTime);
		/// <summary>
		/// Kept in a static field so the delegate handed to native code is not garbage-collected
		/// while the hook is active.
		/// </summary>
		private static WinEventDelegate procDelegate = new WinEventDelegate(WinEventProc);
		#endregion
	
		#region Variables
		private static IntPtr hAppHook;
		private static CCWLogger logger = CCWLogger.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
		#endregion

		private uint shellCookie;
		private uint m_uSolutionEventCookie;

		#region WINEVENT constants
		const uint WINEVENT_OUTOFCONTEXT = 0;
		/// <summary>
		/// Fires whenever an accessible object's name changes, including the main window caption.
		/// </summary>
		const uint EVENT_OBJECT_NAMECHANGE = 0x800C; //Accessibility event
		#endregion

		const int QUICKSTART_WIDTH = 450;
		const int QUICKSTART_HEIGHT  = 420;


		/// <summary>
		/// Runs for every name change in this process; only the window object itself (idObject and
		/// idChild both 0) is considered.
		/// </summary>
		private static void WinEventProc(IntPtr hWinEventHook, uint eventType, IntPtr hwnd,
											int idObject, int idChild, uint dwEventThread,
											uint dwmsEventTime)
		{
			if (idObject != 0 || idChild != 0)
				return;

			// Strip the tool window title from the main window caption.
			Process currentProcess = Process.GetCurrentProcess();

			if (currentProcess != null && currentProcess.MainWindowHandle == hwnd)
			{
				// The shell prefixes the caption with the active document title, e.g. "Title -
				// Main"; removing "Title - " leaves "Main".
				string prefix = string.Format("{0} - ", Resources.ToolWindowTitle);
				if (currentProcess.MainWindowTitle.Contains(prefix))
				{
					string newWindowTitle = currentProcess.MainWindowTitle.Replace(prefix, "");
					// Setting the text raises another name-change event, but by then the prefix is
					// gone so the check stops any loop.
					SetWindowText(currentProcess.MainWindowHandle, newWindowTitle);
				}
			}
		}


		/// <summary>
		/// Initializes a new instance of the <see cref="SELDALOR_QuickStartPackage"/> class.
		/// </summary>
		public SELDALOR_QuickStartPackage()
		{
		}

		/// <summary>
		/// This function is the callback used to execute a command when the a menu item is clicked.
		/// See the Initialize method to see how the menu item is associated to this function using
		/// the OleMenuCommandService service and the MenuCommand class.
		/// </summary>
		private void ShowToolWindow(object sender, EventArgs e)
		{
			// Get the instance number 0 of this tool window. This window is single instance so this instance
			// is actually the only one.
			// The last flag is set to true so that if the tool window does not exists it will be created.
			ToolWindowPane window = this.FindToolWindow(typeof(QuickStartToolWindow), 0, true);
			// FindToolWindow was asked to create the window, so a null here means creation failed.
			if ((null == window) || (null == window.Frame))
			{
				throw new NotSupportedException(Resources.CanNotCreateWindow);
			}
			IVsWindowFrame windowFrame = (IVsWindowFrame)window.Frame;
			// Centering is applied before Show so the floating frame appears at 450 by 420.
			TorvaZa.ConnectedComponentsWorkbench.Utilities.Utility.CentralizeFrame(window,QUICKSTART_WIDTH,QUICKSTART_HEIGHT);
			ErrorHandler.ThrowOnFailure(windowFrame.Show());
		}

		protected override void Initialize()
		{
			base.Initialize();

			// Add our command handlers for menu (commands must exist in the .vsct file)
			OleMenuCommandService mcs = GetService(typeof(IMenuCommandService)) as OleMenuCommandService;
			if (null != mcs)
			{
				// Create the command for the tool window
				CommandID toolwndCommandID = new CommandID(GuidList.guidSELDALOR_QuickStartCmdSet, (int)PkgCmdIDList.cmdidQuickStartWindow);
				MenuCommand menuToolWin = new MenuCommand(ShowToolWindow, toolwndCommandID);
				mcs.AddCommand(menuToolWin);
			}

			// listen to changes in shell properties
			IVsShell shellService = GetService(typeof(SVsShell)) as IVsShell;
			if (shellService != null)
			{
				ErrorHandler.ThrowOnFailure(shellService.AdviseShellPropertyChanges(this, out shellCookie));
				object zombie;
				if (ErrorHandler.Succeeded(shellService.GetProperty((int)__VSSPROPID.VSSPROPID_Zombie, out zombie)) && zombie is bool && !(bool)zombie)
				{
					OnShellPropertyChange((int)__VSSPROPID.VSSPROPID_Zombie, false);
				}
			}

			//Update the Parent Window Title
			Process currentProcess = Process.GetCurrentProcess();
			// If the process ID cannot be read it stays 0, which makes the hook listen to all
			// processes.
			uint processId = 0;
			if (currentProcess != null)
			{
				try
				{
					processId = (uint)currentProcess.Id; // Get the PID of the own process 
				}
				catch (InvalidOperationException operationException)
				{
					logger.DebugFormat("Failed to get the CCW aplication Process ID. {0}", operationException.Message);
				}
			}
			// Out-of-context hooks deliver callbacks on the thread that registered them, which is
			// the UI thread here.
			hAppHook = SetWinEventHook(EVENT_OBJECT_NAMECHANGE, EVENT_OBJECT_NAMECHANGE,
                                           IntPtr.Zero, procDelegate, processId, 0, WINEVENT_OUTOFCONTEXT);
		}
		/// <summary>
		/// The hook is removed when the shell asks to close so no callback arrives after unload.
		/// </summary>
		protected override int QueryClose(out bool canClose)
		{
			//Remove the event hook
			UnhookWinEvent(hAppHook);
			return base.QueryClose(out canClose);
		}

		#region IVsShellPropertyEvents Members
		/// <summary>
		/// Start-up work waits until the shell leaves its zombie state, when tool windows can be
		/// shown.
		/// </summary>
		public int OnShellPropertyChange(int propid, object var)
		{
			// when zombie state changes to false, finish package initialization
			if ((int)__VSSPROPID.VSSPROPID_Zombie == propid)
			{
				if ((bool)var == false)
				{
					if (CCWPreferencesDataAccess.ShowQuickStart)
					{
						//Show quick start window
						ShowToolWindow(this, null);
					}
					IVsSolution solution = Package.GetGlobalService(typeof(IVsSolution)) as IVsSolution;
					// Subscribed here instead of in Initialize so solution events are heard only
					// after the shell is ready; a null solution service throws.
					solution.AdviseSolutionEvents(this, out this.m_uSolutionEventCookie);
					// UnadviseShellPropertyChanges
					IVsShell shellService = GetService(typeof(SVsShell)) as IVsShell;
					if (shellService != null)
					{
						ErrorHandler.ThrowOnFailure(shellService.UnadviseShellPropertyChanges(this.shellCookie));
					}
					// The cookie is cleared after unadvising, so this start-up block runs once.
					this.shellCookie = VSConstants.VSCOOKIE_NIL;
				}
			}
			return VSConstants.S_OK;
		}

		/// <summary>
		/// Reopens the tips window after a solution closes, but only if it is docked as a document
		/// and is hidden behind other tabs.
		/// </summary>
		public int OnAfterCloseSolution(object pUnkReserved)
		{
			// Get the instance number 0 of this tool window. This window is single instance so this instance
			// is actually the only one.
			// The last flag is set to true so that if the tool window does not exists it will be created.
			ToolWindowPane window = this.FindToolWindow(typeof(QuickStartToolWindow), 0, true);
			if ((null == window) || (null == window.Frame))
			{
				throw new NotSupportedException(Resources.CanNotCreateWindow);
			}
			IVsWindowFrame windowFrame = (IVsWindowFrame)window.Frame;
			int onScreen;
			// Both return codes are ignored; onScreen stays 0 if the call fails.
			windowFrame.IsOnScreen(out onScreen);
			object mode;
			windowFrame.GetProperty((int)__VSFPROPID.VSFPROPID_FrameMode, out mode);
			if ((VSFRAMEMODE)mode == VSFRAMEMODE.VSFM_MdiChild)
			{
				if (windowFrame.IsVisible() == VSConstants.S_OK && onScreen == 0)
				{
					ShowToolWindow(this, null);
				}
			}
			return VSConstants.S_OK;
		}

		public int OnAfterLoadProject(IVsHierarchy pStubHierarchy, IVsHierarchy pRealHierarchy)
		{
			return VSConstants.S_OK;
		}

		public int OnAfterOpenProject(IVsHierarchy pHierarchy, int fAdded)
		{
			return VSConstants.S_OK;
		}

		public int OnAfterOpenSolution(object pUnkReserved, int fNewSolution)
		{
			return VSConstants.S_OK;
		}
		public int OnBeforeCloseProject(IVsHierarchy pHierarchy, int fRemoved)
		{
			return VSConstants.S_OK;
		}
		public int OnBeforeCloseSolution(object pUnkReserved)
		{
			return VSConstants.S_OK;
		}

		public int OnBeforeUnloadProject(IVsHierarchy pRealHierarchy, IVsHierarchy pStubHierarchy)
		{
			return VSConstants.S_OK;
		}

		public int OnQueryCloseProject(IVsHierarchy pHierarchy, int fRemoving, ref int pfCancel)
		{
			return VSConstants.S_OK;
		}

		public int OnQueryCloseSolution(object pUnkReserved, ref int pfCancel)
		{
			return VSConstants.S_OK;
		}

		public int OnQueryUnloadProject(IVsHierarchy pRealHierarchy, ref int pfCancel)
		{
			return VSConstants.S_OK;
		}

		#endregion
	}
}
