using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Runtime.InteropServices;
using System.ComponentModel.Design;
using System.Windows;
using System.Windows.Forms.Integration;

using Microsoft.Win32;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Designer.Interfaces;

using JALROTIX.PVcPrjOrgPackage.Interfaces;
using JALROTIX.PVcBridgePackage.Interfaces;

namespace JALROTIX.PVcRecipePackage
{
    /// <summary>
    /// This is the class that implements the package exposed by this assembly.
    ///
    /// The minimum requirement for a class to be considered a valid package for Visual Studio
    /// is to implement the IVsPackage interface and register itself with the shell.
    /// This package uses the helper classes defined inside the Managed Package Framework (MPF) to do it:
    /// it derives from the Package class that provides the implementation of the IVsPackage
    /// interface and uses the registration attributes defined in the framework to register itself and its
    /// components with the shell. These attributes tell the pkgdef creation utility what data to put
    /// into .pkgdef file.
    /// </summary>
    /// <remarks>
    /// To get loads of information about this see VSX "How to: Create a Visual Studio Project with C# and MPF" - http://msdn.microsoft.com/en-us/library/bb164756.aspx
    /// </remarks>
    [ProvideServiceAttribute(typeof(SRecipeService))]
    [InstalledProductRegistration("#110", "#112", "1.0",  IconResourceID = 400)] // Info on this package for Help/About
    [PackageRegistration(UseManagedResourcesOnly = true)]
    [ProvideToolWindow(typeof(RecipeToolWindow), // Package class
    // Registers the tool window in the VS/CCW efnironment by 
    // specifying its style and the layout persistence
        Style = VsDockStyle.MDI, MultiInstances = false, Transient = true)]
    [Guid(GuidList.guidPVcRecipePackagePkgString)]
    public sealed class PVcRecipePackagePackage : Package
    {
        /// <summary>
        /// Default constructor of the package.
        /// Inside this method you can place any initialization code that does not require
        /// any Visual Studio service because at this point the package object is created but
        /// not sited yet inside Visual Studio environment. The place to do all the other
        /// initialization is the Initialize method.
        /// </summary>
        public PVcRecipePackagePackage()
        {
            // The service object is created in the constructor so the callback can return it;
            // promote: true registers it above this package's own container.
            Trace.WriteLine(string.Format(CultureInfo.CurrentCulture, "Entering constructor for: {0}", this.ToString()));

            m_RecipeSvc = new RecipeService(this);
            IServiceContainer serviceContainer = this;
            ServiceCreatorCallback serviceCreatorCCallback = new ServiceCreatorCallback(CreateService);
            serviceContainer.AddService(typeof(SRecipeService), serviceCreatorCCallback, true);
        }

        private RecipeService m_RecipeSvc;

        /// <summary>
        /// Called on the first request for SRecipeService; it always hands back the same instance,
        /// and null for any other type.
        /// </summary>
        private object CreateService(IServiceContainer container, Type serviceType)
        {
            // this method is called when SRecipeService is being used for the first time
            if (typeof(SRecipeService) == serviceType)
            {
                return m_RecipeSvc;
            }
            // when someone asks for different service type
            return null;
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
            ToolWindowPane window = this.FindToolWindow(typeof(RecipeToolWindow), 0, true);
            // FindToolWindow with create set to true should produce the window; a null window or
            // frame means creation failed, so an exception is raised.
            if ((null == window) || (null == window.Frame))
            {
                throw new NotSupportedException(Resources.CanNotCreateWindow);
            }
            IVsWindowFrame windowFrame = (IVsWindowFrame)window.Frame;
            // A failing HRESULT from Show is turned into an exception rather than silently
            // ignored.
            ErrorHandler.ThrowOnFailure(windowFrame.Show());
        }

        /////////////////////////////////////////////////////////////////////////////
        // Overriden Package Implementation

        #region Package Members

        /// <summary>
        /// Initialization of the package; this method is called right after the package is sited, so this is the place
        /// where you can put all the initalization code that rely on services provided by VisualStudio.
        /// </summary>
        protected override void Initialize()
        {
            Trace.WriteLine(string.Format(CultureInfo.CurrentCulture, "Entering Initialize() of: {0}", this.ToString()));
            base.Initialize();
        }
        #endregion
    }
}
