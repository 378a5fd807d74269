using System;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.Globalization;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using EnvDTE80;

namespace SELDALOR.FeatureMatrix
{
    /// <summary>
    /// This is the class that implements the package exposed by this assembly.
    /// The minimum requirement for a class to be considered a valid package for Visual Studio
    /// is to implement the IVsPackage interface and register itself with the shell.
    /// This package uses the helper classes defined inside the Managed Package Framework (MPF)
    /// to do it: it derives from the Package class that provides the implementation of the
    /// IVsPackage interface and uses the registration attributes defined in the framework to
    /// register itself and its components with the shell.
    /// </summary>
    // PackageRegistration
    // This attribute tells the registration utility that this class is a package.
    [PackageRegistration(UseManagedResourcesOnly = true)]
    // Feature matrix service provider
    [ProvideServiceAttribute(typeof(ICcwFeatureMatrixService))]
    // InstalledProductRegistration
    // This attribute is used to register the informations needed to show the this package
    // in the Help/About dialog of Visual Studio.
	[InstalledProductRegistration("#110", "#112", "1.0", IconResourceID = 400)]
	[Guid(GuidList.guidSELDALOR_FeatureMatrixPkgString)]
	// Cause the package be loaded as soon as the shell runs without a solution.
	[ProvideAutoLoad("{ADFC4E64-0397-11D1-9F4E-00A0C911004F}")]
    public sealed class FeatureMatrixPackage : Package, IDisposable
    {
        #region Fields

        /// <summary>
        /// The syncrometer.
        /// </summary>
        private readonly object _syncroObj;

        /// <summary>
        /// The solution listener.
        /// </summary>
        private SolutionListener _solutionListener;
        
        /// <summary>
        /// The singleton ICcwFeatureMatrixService service.
        /// </summary>
        private static ICcwFeatureMatrixService _ccwFeatureMatrixService;
        
        /// <summary>
        /// Set only by Dispose; keeps the solution listener from being disposed a second time.
        /// </summary>
        private bool _disposed = false;

        #endregion
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="FeatureMatrixPackage"/> class. 
        /// </summary>
        public FeatureMatrixPackage()
        {
            Trace.WriteLine(String.Format(CultureInfo.CurrentCulture, "Entering constructor for: {0}",
                                          this.ToString()));
            // Created here so the CcwFeatureMatrixService getter has a lock object even if it is
            // read before Initialize runs.
            _syncroObj = new Object();
        }

        #endregion
        #region Overriden Package Implementation

        /// <summary>
        /// Initialization of the package: registers the feature matrix service
        /// and starts listening to solution events.
        /// </summary>
        protected override void Initialize()
        {
            // The MPF base initialization runs before this package adds its own service and
            // listener.
            base.Initialize();

            // Add Features services provider
            ((IServiceContainer)this).AddService(typeof(ICcwFeatureMatrixService),
                new ServiceCreatorCallback(this.CreateService), true);

            // Started after the service callback is registered. Promote is true in that call, so
            // other packages can also query ICcwFeatureMatrixService through the shell.
            InitializeSolutionListener();            
        }

        /// <summary>
        /// Returns services requested by the service container
        /// </summary>
        /// <param name="container"></param>
        /// <param name="serviceType"></param>
        /// <returns>serviceType</returns>
        private object CreateService(IServiceContainer container, Type serviceType)
        {
            // Answers only requests that come through this package's own container.
            if ((this != container))
            {
                return null;
            }

            // Any other requested type gets null.
            if (typeof(ICcwFeatureMatrixService) == serviceType)
            {
                return this.CcwFeatureMatrixService;
            }

            return null;
        }
        /// <summary>
        /// Property facade definition for Ccw Features Service
        /// </summary>
        public ICcwFeatureMatrixService CcwFeatureMatrixService
        {
            get
            {
                lock (_syncroObj)
                {
                    // Lazy creation under _syncroObj. The field is static, so the instance built
                    // here is the one every later call returns.
                    return _ccwFeatureMatrixService ??
                           (_ccwFeatureMatrixService = new CcwFeatureMatrixService());
                }
            }
        }
        #endregion

        #region Private methods

        /// <summary>
        /// Initializes the solution listener.
        /// </summary>
        private void InitializeSolutionListener()
        {
            // Without a DTE2 object no listener is created, and solution events never trigger a
            // refresh.
            var applicationObject = GetGlobalService(typeof(SDTE)) as DTE2;
            if (applicationObject != null)
            {
                _solutionListener = new SolutionListener(this, applicationObject);
                // Until Advise runs, the shell sends no solution events to the listener.
                _solutionListener.Advise();
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is disposed.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is disposed; otherwise, <c>false</c>.
        /// </value>
        private bool IsDisposed
        {
            get
            {
                lock (this)
                    return _disposed;
            }
        }

        #endregion

        #region IDisposable

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or
        /// resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            // The listener is null when no DTE2 object was found at initialization.
            if (!_disposed && _solutionListener != null)
            {
                _solutionListener.Dispose();
            }
            _disposed = true;
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
