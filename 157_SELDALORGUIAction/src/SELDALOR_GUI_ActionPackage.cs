using System;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;

namespace SELDALOR.GUI.Action
{
  [PackageRegistration(UseManagedResourcesOnly = true)]
  [ProvideMenuResource(1000, 1)]
  // Use localized resources so that tool window title shows up nicely
  //   (visible in Extensions and Update manager option pages)
  [InstalledProductRegistration("#110", "#112", "1.0", IconResourceID = 400)]
  // This attribute registers the tool window exposed by this package.
  [ProvideToolWindow(typeof(ActionToolWindow), MultiInstances = false, Transient = true)]
  [Guid(GuidList.GuidActionPkgString)]

  public sealed class SELDALOR_GUI_ActionPackage : Package
  {
    /// <summary>
    /// Default constructor of the package.
    /// Inside this method you can place any initialization code that does not require 
    /// any Visual Studio service because at this point the package object is created but 
    /// not sited yet inside Visual Studio environment. The place to do all the other 
    /// initialization is the Initialize method.
    /// </summary>
    public SELDALOR_GUI_ActionPackage()
    {
      Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "Entering constructor for: {0}", ToString()));
      // The package is exposed statically so other code can reach the one sited instance.
      ThePackage = this;
    }

    public static SELDALOR_GUI_ActionPackage ThePackage
    {
      get;
      private set;
    }

    #region Command Handler

    /// <summary>
    /// This function is the callback used to execute a command when the a menu item is clicked.
    /// See the Initialize method to see how the menu item is associated to this function using
    /// the OleMenuCommandService service and the MenuCommand class.
    /// </summary>
    private void ShowToolWindow(object sender, EventArgs e)
    {
      // Get the instance number 0 of this tool window. This window is single instance so this instances
      // is actually the only one.
      // This call will show the window if it is created or it calls create if the window does not exist.
      ToolWindowPane window = base.FindToolWindow(typeof(ActionToolWindow), 0, true);
      // With create set to true, a null result means creation failed.
      if ((null == window) || (null == window.Frame))
      {
        throw new NotSupportedException(Resources.CanNotCreateWindow);
      }

      IVsWindowFrame windowFrame = (IVsWindowFrame)window.Frame;
      ErrorHandler.ThrowOnFailure(windowFrame.Show());
    }

    #endregion

    #region Package Members
    /// <summary>
    /// Initialization of the package; this method is called right after the package is sited, so this is the place
    /// where you can put all the initialization code that rely on services provided by VisualStudio.
    /// </summary>
    protected override void Initialize()
    {
      Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "Entering Initialize() of: {0}", ToString()));
      base.Initialize();

      // Add our command handlers for menu (commands must exist in the .vsct file)
      OleMenuCommandService mcs = GetService(typeof(IMenuCommandService)) as OleMenuCommandService;
      // The service can be missing, and then no menu command is added.
      if (null != mcs)
      {
        // Create the command for the tool window
        CommandID toolwndCommandID = new CommandID(GuidList.GuidActionCmdSet, (int)PkgCmdIDList.CmdidAction);
        MenuCommand menuToolWin = new MenuCommand(new EventHandler(ShowToolWindow), toolwndCommandID);
        mcs.AddCommand(menuToolWin);
      }
    }
    #endregion
  }
}
