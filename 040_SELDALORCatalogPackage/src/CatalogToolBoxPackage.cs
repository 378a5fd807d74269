using System;
using System.ComponentModel.Design;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using SELDALOR.Logger;
using System.Reflection;

namespace SELDALOR.CatalogPackage
{
    /// <summary>
    /// This is the class that implements the package exposed by this assembly.
    ///
    /// The minimum requirement for a class to be considered a valid package for Visual Studio
    /// is to implement the IVsPackage interface and register itself with the shell.
    /// This package uses the helper classes defined inside the Managed Package Framework (MPF)
    /// to do it: it derives from the Package class that provides the implementation of the
    /// IVsPackage interface and uses the registration attributes defined in the framework to
    /// register itself and its components with the shell.
    /// </summary>
    /// <remarks>
    /// This attribute is used to register the information needed to show the this package
    /// in the Help/About dialog of Visual Studio.
    /// <![CDATA[[InstalledProductRegistration("#110", "#112", "1.0", IconResourceID = 400)]]]>
    /// ProvideAutoLoad can be used to do just that - exactly specify under what context the
    /// package will automatically loaded, for the context defined
    /// by the guid "ADFC4E65-0397-11D1-9F4E-00A0C911004F" this means : when there is no
    /// solution loaded.
    /// This attribute registers a tool window exposed by this package.
    /// <![CDATA[[ProvideToolWindow]]]><para>
    /// - The first parameter is the name of the type implementing the window pane. This
    /// type must derive from the ToolWindowPane class provided
    /// in the MPF.
    /// </para>
    /// <para>
    /// - The Orientation parameter defines the initial placement of the window frame
    /// when it is shown for the first time.
    /// </para>
    /// <para>
    /// - Style = VsDockStyle.Tabbed specifies that this window frame will be docked as a tab
    /// together with other windows and will share the same space.
    /// </para>
    /// <para>
    /// - The MultiInstances parameter specify that the shell can create several instances of the
    /// specified window type (up to CreateToolWindow additional instances which
    /// might be specified).
    /// </para>
    /// <para>
    /// - The Transient parameter specifies if the content of the pane should be preserved when the
    /// window frame is hidden.
    /// </para>
    /// </remarks>
    [Guid("35cc301c-5007-4d71-a8e6-81698cfa26b8")]
    [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "CCW", Justification = "CCW is an acronym.")]
    [ProvideMenuResource("VSPackage.ctmenu", 1)]
    [ProvideAutoLoad("{ADFC4E65-0397-11D1-9F4E-00A0C911004F}")]
    [PackageRegistration(UseManagedResourcesOnly = true)]
    [InstalledProductRegistration("#110", "#112", "1.0", IconResourceID = 400)]
    [ProvideToolWindow(typeof(CatalogToolWindow), Width=200, MultiInstances = false, Orientation = ToolWindowOrientation.Right, Style = VsDockStyle.Tabbed, Transient = false)]

    // Service provider is inherited from Microsoft.VisualStudio.Shell.Package; check documentation for MPF
    [SuppressMessage("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable")]
    public sealed class CatalogToolBoxPackage : Package
	{
		/// <summary>
        /// Default constructor of the package.
        /// Inside this method you can place any initialization code that does not require
        /// any Visual Studio service because at this point the package object is created but
        /// not sited yet inside Visual Studio environment. The place to do all the other
        /// initialization is the Initialize method.
        /// </summary>
        public CatalogToolBoxPackage()
	    {
	    }

	    /////////////////////////////////////////////////////////////////////////////
	    // Overridden Package Implementation

        /// <summary>
        /// This function is the callback used to execute a command when the a menu item is clicked.
        /// See the Initialize method to see how the menu item is associated to this function using
        /// the OleMenuCommandService service and the MenuCommand class.
        /// </summary>
        private void ShowToolWindow(object sender, EventArgs e) {
            // Get the toolbox tool window.
            ToolWindowPane window = FindToolWindow(typeof(CatalogToolWindow), 0, true);

            // FindToolWindow is asked to create the window when needed (id 0, create true). A null
            // window or frame therefore means creation failed.
            if (null == window || null == window.Frame) {
                throw new NotSupportedException(Resources.CanNotCreateWindow);
            }

            IVsWindowFrame windowFrame = (IVsWindowFrame)window.Frame;

            // Show returns an HRESULT instead of throwing.
            int hr = windowFrame.Show();

            // Any nonzero result is logged and rethrown, so the command invocation reports the
            // failure.
            if (hr != 0) {
                Exception exc = Marshal.GetExceptionForHR(hr);
                logger.ErrorFormat("Exception thrown when attempting to show window : {0}", exc.StackTrace);
                throw exc;
            }
        }

        #region Package Members

        /// <summary>
        /// Initialization of the package; this method is here for extensibility purposes.
        /// </summary>
        protected override void Initialize() {
            // The base package setup runs before any service is queried or command added.
            base.Initialize();

            // Add our command handlers for menu (commands must exist in the .vsct file).
            OleMenuCommandService mcs = GetService(typeof(IMenuCommandService)) as OleMenuCommandService;

			// Without the menu command service the package still loads, but this command gets no
			// handler from it.
			if (mcs != null)
			{
				// Register the DeviceToolbox command.
				CommandID menuCommandID = new CommandID(GuidList.GuidCatalogToolBoxCmdSet, (int)PkgCmdIDList.CmdIdDeviceToolbox);
				// ShowToolWindow runs on every click. With MultiInstances false and id 0, repeated
				// clicks show the same window.
				MenuCommand menuItem = new MenuCommand(new EventHandler(ShowToolWindow), menuCommandID );

				// The command set GUID and id must match a command defined in the VSPackage.ctmenu
				// resource, or the handler is never reached.
				mcs.AddCommand( menuItem );
			}
		}

        #endregion

        /// <summary>
        /// Keyed by reflection on the declaring type, as in CatalogToolWindow.
        /// </summary>
        private static CCWLogger logger =
          CCWLogger.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
    }
}
