/*
 * A Visual Studio package that publishes an activation service and initializes the activation
 * client when it loads. Once the shell leaves its zombie state, it decides whether the feature
 * matrix runs as developer or standard edition. Initialize registers SActivationService with a
 * creator callback that lazily builds one shared ActivationService under a lock. It also
 * subscribes to shell property events and calls FTAInit to fill ftaLoader. OnShellPropertyChange
 * unsubscribes, registers the main window handle, runs CheckActivation when the record allows it,
 * and rewrites the window title from the product name that check selects. Dispose releases
 * ftaLoader once.
 */
using System;
using System.Runtime.InteropServices;
using System.ComponentModel.Design;
using Microsoft.Win32;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.Shell;
using System.Diagnostics;
using Process = System.Diagnostics.Process;

using EnvDTE;
using ZalveLia.Acf.Core.Rights;

namespace SELDALOR.ActivationPkg
{
    /// <summary>
    /// Holds the package GUID used by the Guid attribute and the command-set GUID, kept both as a
    /// string constant and as a parsed Guid.
    /// </summary>
    public static class GuidList
    {
        public const string guidActivationPkgString = "f9ce2a95-587b-4c44-b10d-f91daf88d35e";
        internal const string guidSELDALOR_ActivationPkgCmdSetString = "e1b30b3f-dcf7-4a6d-83fa-898942c97e62";
        internal static readonly Guid guidSELDALOR_ActivationPkgCmdSet = new Guid(guidSELDALOR_ActivationPkgCmdSetString);
    }

    /// <summary>
    /// ProvideAutoLoad loads the package when the UI context with that GUID becomes active, so
    /// Initialize runs without any command being invoked, and ProvideService lets other packages
    /// ask the shell for SActivationService.
    /// </summary>
    [PackageRegistration(UseManagedResourcesOnly = true)]
    [Guid(GuidList.guidActivationPkgString)]
    [ProvideAutoLoad("{ADFC4E64-0397-11D1-9F4E-00A0C911004F}")]
    [InstalledProductRegistration("#110", "#112", "1.0", IconResourceID = 400)]
    [ProvideService(typeof(SActivationService))]

    public sealed class ActivationPackage : Package, IVsShellPropertyEvents
    {
        /// <summary>
        /// Lock object for the lazy creation in ActivationSrv, so concurrent service requests all
        /// receive the same ActivationService instance.
        /// </summary>
        private object m_syncroObj;
        // IVsShellPropertyEvents cookie
        private uint m_pwdCookie;

        /// <summary>
        /// Set by FTAInit in Initialize and passed to Activation.FTADispose in Dispose;
        /// OnShellPropertyChange treats a null value as a failed initialization.
        /// </summary>
        private object ftaLoader;
        private IActivationService activationSrv;

        public ActivationPackage()
        {
            m_pwdCookie = 0;
            activationSrv = null;

            m_syncroObj = new object();
            ftaLoader = null;
            isDisposed = false;
        }

        private IActivationService ActivationSrv
        {
            get
            {
                lock (m_syncroObj)
                {
                    if (activationSrv == null)
                    {
                        activationSrv = new ActivationService(this);
                    }
                    return activationSrv;
                }
            }
        }

        /// <summary>
        /// Creator callback registered in Initialize. It answers only requests made against this
        /// package's own container and only for SActivationService, returning the shared
        /// ActivationSrv; any other request gets null.
        /// </summary>
        private Object CreateService(IServiceContainer container, Type serviceType)
        {
            if (container != this)
                return null;

            if (typeof(SActivationService) == serviceType)
            {
                return ActivationSrv;
            }

            return null;
        }

        [System.Runtime.InteropServices.DllImport("user32.dll", CharSet = CharSet.Auto)]
        static extern bool ShowWindow(IntPtr hwnd, int nCmdShow);

        /// <summary>
        /// Rebuilds the main window title. If appName is not already present, it keeps the prefix
        /// through the last "- " and appends appName, so "MySln - Old" becomes "MySln - " +
        /// appName. A title without "- " becomes appName alone.
        /// </summary>
        private void RefreshAppTitle(String appName)
        {
            string strTitle = string.Empty;
            Process process = Process.GetCurrentProcess();
            if (process != null)
            {
                // VS already write ccw name to title. We don't need to add again.
                if (!process.MainWindowTitle.Contains(appName))
                {
                    strTitle = GetSlnName(process.MainWindowTitle) + appName;
                }
                else
                {
                    strTitle = process.MainWindowTitle;
                }

                // Writes the title directly to the process main window through user32
                // SetWindowText.
                SetWindowText(process.MainWindowHandle, strTitle);
            }
        }

        [DllImport("user32.dll")]
        static extern int SetWindowText(IntPtr hWnd, string text);

        private string GetSlnName(string applicationTitle)
        {
            if (string.IsNullOrWhiteSpace(applicationTitle))
            {
                return string.Empty;
            }

            string keyWord = "- ";
            if (!applicationTitle.Contains(keyWord))
            {
                return string.Empty;
            }

            // For "MySln - Old", LastIndexOf finds "- " at index 6, adding its length gives 8, and
            // Substring(0, 8) yields "MySln - ", trailing space included.
            int i = applicationTitle.LastIndexOf(keyWord, StringComparison.OrdinalIgnoreCase) + keyWord.Length;

            return applicationTitle.Substring(0, i);
        }
        protected override void Initialize()
        {
            base.Initialize();
            
            IServiceContainer container = this;
            ServiceCreatorCallback callback = new ServiceCreatorCallback(CreateService);
            // Registering before anything else lets CreateService answer requests immediately; the
            // promote flag true also adds the service to the parent container so it is visible
            // outside this package.
            container.AddService(typeof(SActivationService), callback, true);

            // advise the shell that we are interested in its property changes.
            var shell = GetService(typeof(SVsShell)) as IVsShell;
            if (shell != null)
            {
                // The cookie is kept so OnShellPropertyChange can unadvise after the first
                // zombie-state change.
                shell.AdviseShellPropertyChanges(this, out m_pwdCookie);
            }

            string errMsg = string.Empty;

            // Only the loader is kept from FTAInit; its null-ness is what later decides between
            // the failure message and the license check.
            ActivationSrv.FTAInit(out ftaLoader, null, out errMsg);
        }

        /// <summary>
        /// Never blocks shutdown: closing is always allowed with S_OK.
        /// </summary>
        protected override int QueryClose(out bool canClose)
        {
            canClose = true;
            return VSConstants.S_OK;
        }

        private bool isDisposed;

        /// <summary>
        /// The isDisposed flag makes repeated Dispose calls no-ops. The loader is released only on
        /// the explicit disposing path, before the base class tears the package down.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (isDisposed)
            {
                return;
            }
            
            if (disposing)
            {
                Activation.FTADispose(ftaLoader);
            }

            base.Dispose(disposing);
            isDisposed = true;
        }

        #region IVsShellPropertyEvents

        /// <summary>
        /// Once the shell leaves its zombie state, checks the license, switches the feature matrix
        /// to the developer or standard edition and refreshes the application title.
        /// </summary>
        /// <param name="propid"></param>
        /// <param name="var"></param>
        /// <returns></returns>
        public int OnShellPropertyChange(int propid, object var)
        {
            // when property changed
            if ((int)__VSSPROPID.VSSPROPID_Zombie == propid && (bool)var == false)
            {
                var shell = GetService(typeof(SVsShell)) as IVsShell;
                if (shell != null)
                {
                    // Unadvising here makes the activation work below run once per session, on the
                    // first transition out of the zombie state.
                    shell.UnadviseShellPropertyChanges(m_pwdCookie);
                }

                ActivationRecord rec = new ActivationRecord();
                IAcfFeatureMatrix featureMatrix = GetService(typeof(SAcfFeatureMatrix)) as IAcfFeatureMatrix;
                // When IsStandEdition returns true, no license check is made and the standard
                // branch is taken directly.
                if (rec != null && !rec.IsStandEdition())
                {
                    DTE dte = (DTE)GetService(typeof(DTE));

                    if (dte == null)
                    {
                        // Without the DTE object there is no main window handle to register, so
                        // the whole handler aborts with an exception.
                        throw new ApplicationException("Can't locate the main application!");
                    }

                    IntPtr hwnd = dte.MainWindow.HWnd;

                    const int SW_RESTORE = 9;
                    // Restores the main window with ShowWindow before its handle is registered,
                    // using the SW_RESTORE value 9.
                    ShowWindow(hwnd, SW_RESTORE);

                    int err = Activation.Flex_GraceRegHwnd(hwnd);
                    // A nonzero Flex_GraceRegHwnd result or a null loader shows a warning and
                    // falls back to standard without calling CheckActivation. In that case
                    // isDeveloperEdition stays false and the title gets the standard string.
                    if (ftaLoader == null || err != 0)
                    {
                        System.Windows.Forms.MessageBox.Show(ActivationRes.ActivationFactoryTalkInitFailedMessage, "Connected Components Workbench",
                            System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
                        FeatureMatrix.ChangeLicenseToStandard(featureMatrix);
                    }
                    else if (ActivationSrv.CheckActivation())
                    {
                        // Reached only when CheckActivation returned true, which also set the
                        // service's isDeveloperEdition, so the title reflects the developer
                        // edition.
                        FeatureMatrix.ChangeLicenseToDeveloper(featureMatrix);
                    }
                    else
                    {
                        System.Windows.Forms.MessageBox.Show(ActivationRes.ActivationFactoryTalkLicenceCheckFailedMessage, "Connected Components Workbench",
                            System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
                        FeatureMatrix.ChangeLicenseToStandard(featureMatrix);
                    }
                }
                else
                {
                    FeatureMatrix.ChangeLicenseToStandard(featureMatrix);
                }

                // Update application title insert developer/standard edition string.
                RefreshAppTitle(ActivationSrv.GetProductName());
            }

            // Always returns S_OK, including for property changes this handler ignores.
            return VSConstants.S_OK;
        }
        #endregion
    }  // end class
}   // end namespace
