using System;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.Globalization;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.Win32;

using Microsoft.VisualStudio.Shell;
using JALROTIX.PVcPrjOrgPackage.Interfaces;
using JALROTIX.PVcValidationUIPackage.Interfaces;
using JALROTIX.PVcSettingsPackage.Interfaces;

namespace JALROTIX.PVcTagEditorPackage
{
    /// <summary>
    /// This is the class that implements the package exposed by this assembly.
    ///
    /// The minimum requirement for a class to be considered a valid package for Visual Studio
    /// is to implement the IVsPackage interface and register itself with the shell.
    /// This package uses the helper classes defined inside the Managed Package Framework (MPF)
    /// to do it: it derives from the Package class that provides the implementation of the IVsPackage
    /// interface and uses the registration attributes defined in the framework to register itself and
    /// its components with the shell.
    /// </summary>
    // This attribute registers a tool window exposed by this package.
    [ProvideToolWindow(typeof(TagEditorToolWindow), MultiInstances = false, Transient = true, Style = VsDockStyle.Linked)]
    [PackageRegistration(UseManagedResourcesOnly = true),
    ProvideMenuResource(1000, 1),
    ProvideService(typeof(STagEditorService)),
    InstalledProductRegistration("#110", "#112", "1.0", IconResourceID = 400),
    Guid(GuidList.guidPVcTagEditorPackagePkgString)]
    public sealed class PVcTagEditorPackagePackage : Package
    {
        /// <summary>
        /// Default constructor of the package.
        /// Inside this method you can place any initialization code that does not require 
        /// any Visual Studio service because at this point the package object is created but 
        /// not sited yet inside Visual Studio environment. The place to do all the other 
        /// initialization is the Initialize method.
        /// </summary>
        public PVcTagEditorPackagePackage()
        {
            Trace.WriteLine(string.Format(CultureInfo.CurrentCulture, "Entering constructor for: {0}", this.ToString()));

            // Built once here; every later request for STagEditorService receives this same
            // instance through CreateService.
            m_TagEditorSvc = new TagEditorService(this);
            // "Register" Service(s)
            IServiceContainer serviceContainer = this;
            // With a callback, the container asks CreateService for the object on first request
            // instead of holding it directly.
            ServiceCreatorCallback svcCallback = new ServiceCreatorCallback(CreateService);
            // Promoting the service makes it reachable through the shell's service provider from
            // other packages, not only from inside this package.
            serviceContainer.AddService(typeof(STagEditorService), svcCallback, true); // true == Global Service
        }

        #region service management - tools menu

        private TagEditorService m_TagEditorSvc;

        #endregion

        #region service management
        /// <summary>
        /// Answers only for STagEditorService. Any other type yields null, which the container
        /// treats as the service not being available.
        /// </summary>
        private object CreateService(IServiceContainer container, Type serviceType)
        {
            if (typeof(STagEditorService) == serviceType)
            {
                return m_TagEditorSvc;
            }
            return null;
        }
        #endregion
        /////////////////////////////////////////////////////////////////////////////
        // Overriden Package Implementation

        protected override void Initialize()
        {

            Trace.WriteLine(string.Format(CultureInfo.CurrentCulture, "Entering Initialize() of: {0}", this.ToString()));
            base.Initialize();
        }
    }
}
