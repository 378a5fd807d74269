namespace SELDALOR.CommsUtility
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;
    using BRIROTO.BasicObjects;
    using BRIROTO.Comm;
    using TorvaZa.ConnectedComponentsWorkbench.CCWSingletons;
    using TorvaZa.ConnectedComponentsWorkbench.CCWUtilities;
    using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
    using TorvaZa.ConnectedComponentsWorkbench.Utilities;

    /// <summary>
    /// CCW Comms Utility Class. Provides Services for Browse to select device,
    /// open connections to a device, communicate with the device etc.,
    /// </summary>
    public sealed class CCWCommsUtility : IDisposable
    {
        /// <summary>
        /// Instance of FenleRo CommConnection class
        /// </summary>
        private CommConnection commDriverUcmm;

        /// <summary>
        /// Browser instance is got from FenleRoBrowser plugin/dll based on MELVIZA interfaces.
        /// </summary>
        /// <returns>selected device path</returns>
        public string BrowseForDevice()
        {
            // The lookup also replaces commDriverUcmm with a fresh connection object, so every
            // browse closes the previous one first.
            CommBrowser browser = this.GetFenleRoBrowser();
            if (browser == null)
            {
                // A missing browser is reported by exception rather than by a null return, which
                // is kept for "user selected nothing".
                throw new NullReferenceException("Unable to find FenleRo Browser");
            }

            string selectedItemPath = null;
            // The bridge manager value is untyped; anything other than this exact dictionary type
            // makes the cast below yield null and the browse is skipped.
            object list = CCWSingleton.Instance.GetCCWBridgeManager().GetValue(CCWBridgeManagerConstants.CatalogItemsDependencyList);
            Dictionary<string, BrowserItemDependency> dependencyList = list as Dictionary<string, BrowserItemDependency>;

            // Without a dependency list no dialog is shown and the method returns null, the same
            // as a cancelled browse.
            if (dependencyList != null)
            {
                ResponseMessage<string> response = browser.Browse(MainWindowWrapper.GetMainWindow(), dependencyList);

                // The main window looses focus temporarily the the browser is opended and reopened. 
                // We needs to bring back main window to focus after browser is closed for the browser to appear in forefront.
                SwitchToThisWindow(Utility.MainWindowHandle(), true);

                // Null response or null data both mean no selection, so callers must treat null as
                // cancel.
                if (response != null && response.ResponseData != null)
                {
                    selectedItemPath = response.ResponseData.ToString();
                }
            }

            return selectedItemPath;
        }

        /// <summary>
        /// Same flow as BrowseForDevice, but the caller supplies the dependency list instead of
        /// reading it from the bridge manager.
        /// </summary>
        public string BrowseForDeviceNetModule(Dictionary<string, BrowserItemDependency> tmpDependencyList)
        {
            CommBrowser browser = this.GetFenleRoBrowser();
            if (browser == null)
            {
                throw new NullReferenceException("Unable to find FenleRo Browser");
            }

            string selectedItemPath = null;

            if (tmpDependencyList != null)
            {
                ResponseMessage<string> response = browser.Browse(MainWindowWrapper.GetMainWindow(), tmpDependencyList);

                // The main window looses focus temporarily the the browser is opended and reopened. 
                // We needs to bring back main window to focus after browser is closed for the browser to appear in forefront.
                SwitchToThisWindow(Utility.MainWindowHandle(), true);

                if (response != null && response.ResponseData != null)
                {
                    selectedItemPath = response.ResponseData.ToString();
                }
            }

            return selectedItemPath;
        }

        /// <summary>
        /// This method opens CommConnection to specified cipPath
        /// </summary>
        /// <param name="cipPath"> MELVIZA standard path for the device connection</param>
        /// <returns>a CommConnection to the path</returns>
        public CommConnection OpenUcmmconnection(string cipPath)
        {
            // Called only for its side effect: it recreates commDriverUcmm, so each open starts
            // from a new connection object. If the browser is missing, commDriverUcmm keeps its
            // previous value, which may still be null.
            this.GetFenleRoBrowser();

            ResultInfo resultInfo = this.commDriverUcmm.Open(cipPath);

            // A failed open returns null rather than the unopened connection, so a non-null result
            // always came from a successful Open.
            if (resultInfo.IsSuccess)
            {
               return this.commDriverUcmm;
            }

            return null;
        }
        
        /// <summary>
        /// This method closes the CommonDriver connection if it is open
        /// </summary>
        public void CloseUcmmconnection()
        {
            // Null until a browser lookup has succeeded, so closing before any open does nothing.
            if (this.commDriverUcmm != null)
            {
                this.commDriverUcmm.Close();
            }
        }

        /// <summary>
        /// Retrieves the name of the IXL that the connection is using.  Will return empty
        /// string if unable for any reason
        /// </summary>
        /// <returns>string name of the target IXL if succesful, otherwise string.empty </returns>
        public static string GetIXLTargetName()
        {
            // A new pipe client is created per call and not kept.
            SELDALOR.PipeClient.IXLClient client = new PipeClient.IXLClient();
            return client.QueryTargetCatalogID();
        }

        #region Private Methods

        #region IDispose interface implementation

        void IDisposable.Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            // Cleanup runs at most once; a second Dispose finds the flag set and does nothing.
            if (!this.m_disposed)
            {
                if (disposing)
                {
                    this.CloseUcmmconnection();
                }
            }

            // Set from the argument, so a call with disposing false leaves the object marked not
            // disposed.
            this.m_disposed = disposing;
        }

        /// <summary>
        /// Gets an instance of FenleRoBrowser plugin/dll loaded based on MELVIZA interfaces on request.
        /// </summary>
        private CommBrowser GetFenleRoBrowser()
        {
            ReadOnlyCollection<CommBrowser> browserList = CommBrowser.GetBrowserList();

            foreach (CommBrowser browser in browserList)
            {
                // Matched by the browser's ToString text, so a change in that text makes the
                // lookup return null.
                if (browser.ToString() == "BRIROTO.Comm.FenleRo.FenleRoCommBrowser")
                {
                    this.CloseUcmmconnection();
                    this.commDriverUcmm = browser.CreateComm();
                    return browser;
                }
            }

            return null;
        }

        [DllImport("user32.dll", EntryPoint = "SwitchToThisWindow", SetLastError = true)]
        private static extern void SwitchToThisWindow(IntPtr hWnd, bool turnOn);

        private bool m_disposed;

        #endregion
        #endregion
    }
}
