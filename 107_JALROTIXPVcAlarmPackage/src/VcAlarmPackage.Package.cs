/*
 * Registers the package with the shell and proffers SAlarmService. The constructor creates a
 * single AlarmService bound to this package and adds it to the package's service container through
 * a creator callback, so a request for SAlarmService is answered with that same instance.
 * SAlarmService is an empty marker interface whose Guid identifies the service. The attributes
 * also register the alarm tool window as single-instance, transient and MDI-docked.
 */
namespace JALROTIX.PVcAlarmPackage
{
    using Microsoft.VisualStudio.Shell;
    using PVcReportViewerLibrary;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Design;
    using System.Runtime.InteropServices;

    #region Alarm Package Interface

    [Guid("F341CEBA-6F43-48BA-87D7-F02CB4A261C7")]
    public interface SAlarmService
    {
    }
    #endregion

    [PackageRegistration(UseManagedResourcesOnly = true)]
    [InstalledProductRegistration("#110", "#112", "1.0", IconResourceID = 400)]
    [Guid(GuidList.guidPVcAlarmPackagePkgString)]
    [ProvideService(typeof(SAlarmService))]
    [ProvideToolWindow(typeof(AlarmToolWindow), MultiInstances = false, Transient = true, Style = VsDockStyle.MDI)]
    public sealed class PVcAlarmPackagePackage : Package
    {
        #region Attributes

        private AlarmService m_AlarmSvc;

        #endregion

        #region Packge Members

        public PVcAlarmPackagePackage()
        {
            System.Diagnostics.Trace.WriteLine(string.Format(
                System.Globalization.CultureInfo.CurrentCulture, "Entering constructor for: {0}", this.ToString()));

            // Create the alarm service (positioned after componenets are initialized)
            m_AlarmSvc = new AlarmService(this);

            // Proffer the service.
            IServiceContainer serviceContainer = this;
            ServiceCreatorCallback callback = new ServiceCreatorCallback(CreateService);
            // The true argument promotes the service, so it is also added to the parent container
            // and not only to this package's container.
            serviceContainer.AddService(typeof(SAlarmService), callback, true);
        }

        #endregion

        #region Overridden Package Implementation

        protected override void Initialize()
        {
            System.Diagnostics.Trace.WriteLine(string.Format(
                System.Globalization.CultureInfo.CurrentCulture, "Entering Initialize() of: {0}", this.ToString()));
            base.Initialize();
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Answers only SAlarmService, returning the instance made in the constructor; any other
        /// type yields null.
        /// </summary>
        private object CreateService(IServiceContainer container, Type serviceType)
        {
            if (typeof(SAlarmService) == serviceType)
            {
                return m_AlarmSvc;
            }

            return null;
        }
        #endregion
    }
}
