using System;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using System.ComponentModel.Design;
using JALROTIX.PVcPrjOrgPackage.Interfaces;
using JALROTIX.PVcValidationUIPackage.Interfaces;

namespace JALROTIX.PVcValidationUIPackage
{
    /// <summary>
    /// This is the class that implements the package exposed by this assembly.
    /// </summary>
    /// <remarks>
    /// The minimum requirement for a class to be considered a valid package for Visual Studio
    /// is to implement the IVsPackage interface and register itself with the shell.
    /// This package uses the helper classes defined inside the Managed Package Framework (MPF)
    /// to do it: it derives from the Package class that provides the implementation of the
    /// IVsPackage interface and uses the registration attributes defined in the framework to
    /// register itself and its components with the shell.
    /// </remarks>
    [PackageRegistration(UseManagedResourcesOnly = true)]
    // This attribute is needed to let the shell know that this package exposes some menus.
    [ProvideMenuResource("VSPackage.ctmenu", 1)]
    // This attribute registers a tool window exposed by this package.
    [ProvideToolWindow(typeof(ValidationToolWindow), MultiInstances = false, Transient = true, Style = VsDockStyle.Tabbed)]
    [ProvideAutoLoad("ADFC4E64-0397-11D1-9F4E-00A0C911004F")]
    [ProvideService(typeof(SValidationUIService))]
    // This attribute is used to register the information needed to show this package
    // in the Help/About dialog of Visual Studio.
    [InstalledProductRegistration("#110", "#112", "1.0", IconResourceID = 400)]
    // In order to be loaded inside Visual Studio in an efficient way, the package 
    // has to expose a GUID; this attribute defines the GUID used to register the package.
                                                                            // That GUID is in GuidList.cs
    [Guid(GuidList.guidPVcValidationUIPackagePkgString)]
    public sealed class PVcValidationUIPackagePackage : Package
    {
        /// <summary>
        /// Created in the constructor and handed out by CreateService, so every caller of the
        /// service gets this one instance.
        /// </summary>
        ValidationUIService m_ValidationService = null;

        /// <summary>
        /// Initializes a new instance of the <see cref="PVcValidationUIPackagePackage"/> class.
        /// </summary>
        public PVcValidationUIPackagePackage() 
        {
            // Inside this method you can place any initialization code that does not require 
            // any Visual Studio service because at this point the package object is created but 
            // not sited yet inside Visual Studio environment. The place to do all the other 
            // initialization is the Initialize method.

            Trace.WriteLine(string.Format(System.Globalization.CultureInfo.CurrentCulture, "Entering constructor for: {0}", this.ToString()));
            
            // The service object is built before siting, so its constructor runs while the package
            // is not yet sited in the shell.
            m_ValidationService = new ValidationUIService(this);
            ((IServiceContainer)this).AddService(typeof(SValidationUIService), CreateService, true);
        }

        /// <summary>
        /// This function is the callback used to create our ValidationUserService shared global service.
        /// </summary>
        private object CreateService(IServiceContainer container, Type serviceType)
        {
            // Make sure we are being asked to create our service and return it.

            if (typeof(SValidationUIService) == serviceType)
            {
                // Returns the instance built in the constructor instead of creating one on demand.
                return m_ValidationService;
            }

            return null;
        }
        
        /////////////////////////////////////////////////////////////////////////////
        // Overriden Package Implementation

        #region Package Members

        /// <summary>
        /// Initialization of the package; this method is called right after the package is sited.
        /// </summary>
        protected override void Initialize()
        {
            // Menu command registration waits until Initialize because the menu command service
            // can only be reached once the package is sited.
            Trace.WriteLine(string.Format(System.Globalization.CultureInfo.CurrentCulture, "Entering Initialize() of: {0}", this.ToString()));
            base.Initialize();

            // Add our command handlers for menu (commands must exist in the .vsct file)
            OleMenuCommandService mcs = GetService(typeof(IMenuCommandService)) as OleMenuCommandService;

            if (mcs != null)
            {
                // Validation command
                CommandID cmdIdValidationResults = new CommandID(GuidList.guidPVcValidationUIPackageCmdSet, 257);
                // Command ID 257 in the command-set GUID must match the entry in the .vsct file,
                // or the handler is never called.
                OleMenuCommand menuValidationResults = new OleMenuCommand(OnShowValidationResults, cmdIdValidationResults);
                // The query-status handler hides the command and disables it when no application
                // is open.
                menuValidationResults.BeforeQueryStatus += OnShowValidationResultsQueryStatus;
                mcs.AddCommand(menuValidationResults);
            }
        }

        #endregion

        /// <summary>
        /// Goes through the global service rather than m_ValidationService directly, so it does
        /// nothing if the service cannot be resolved.
        /// </summary>
        private void OnShowValidationResults(object sender, EventArgs e)
        {
            IValidationUIService validationUIService = Package.GetGlobalService(typeof(SValidationUIService)) as IValidationUIService;
            if (validationUIService == null)
            {
                return;
            }

            validationUIService.OpenValidationResults();
        }

        private void OnShowValidationResultsQueryStatus(object sender, EventArgs e)
        {
            var myCommand = sender as OleMenuCommand;
            if (null == myCommand)
                return;

            IPVcPrjOrgService projectOrganizerService = Package.GetGlobalService(typeof(SPVcPrjOrgService)) as IPVcPrjOrgService;
            // If the project organizer service is missing, Enabled and Visible keep their last
            // values.
            if (projectOrganizerService != null)
            {
                myCommand.Enabled = (projectOrganizerService.IsApplicationOpen());
                myCommand.Visible = (projectOrganizerService.IsApplicationOpen());
            }
        }
    }
}
