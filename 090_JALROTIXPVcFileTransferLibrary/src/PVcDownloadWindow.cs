namespace JALROTIX.PVcFileTransferLibrary
{
    #region Using
    using System;
    using System.Globalization;
    using System.Threading;
    using Microsoft.VisualStudio.Shell.Interop;
    using Microsoft.Win32;
    using BRIROTO.Comm;
    using BRIROTO.BasicObjects;
    using System.Collections.ObjectModel;
    #endregion Using

    /// <summary>
    /// PVcDownloadWindow class provide methods for downloading application to pvc device
    /// </summary>
    public class PVcDownloadWindow
    {
        private string m_IPAddress;
        private string m_ApplicationSourcePath;
        private string m_ApplicationName;
        private IVsOutputWindow m_iVsOutputWindow;

        /// <summary>
        /// ucmm driver
        /// </summary>
        private CommConnection commDriverUcmm;

        /// <summary>
        /// Initializes a new instance of the <see cref="PVcDownloadWindow"/> class.
        /// </summary>
        public PVcDownloadWindow()
        {
        }    

        /// <summary>
        /// Gets or sets IP address of the controller
        /// </summary>
        public string IPAddress
        {
            get { return m_IPAddress; }
            set { m_IPAddress = value; }
        }
        
        /// <summary>
        /// Gets or sets pvc device application path
        /// </summary>
        public string ApplicationSourcePath
        {
            get { return m_ApplicationSourcePath; }
            set { m_ApplicationSourcePath = value; }
        }
        
        /// <summary>
        /// Gets or sets pvc device application name
        /// </summary>
        public string ApplicationName
        {
            get { return m_ApplicationName; }
            set { m_ApplicationName = value; }
        }

        /// <summary>
        /// Gets or sets OutputWindow 
        /// </summary>
        public IVsOutputWindow iVsOutputWindow
        {
            get { return m_iVsOutputWindow; }
            set { m_iVsOutputWindow = value; }
        }

        /// <summary>
        /// Invokes the Download window
        /// </summary>
        /// <param name="sApplicationSourcePath">release path</param>
        /// <param name="sApplicationName">solution name</param>
        /// <param name="iOutputWindow">IVsOutputWindow</param>
        /// <returns>true or false</returns>
        public bool DisplayWindow(string sApplicationSourcePath, string sApplicationName, IVsOutputWindow iOutputWindow)
        {
            // Get the device ip address, application source path, application name, and output window
            Window1 window = new Window1();
            // Assigns the thread's own culture back to itself, so the dialog and its resource
            // strings keep the caller's UI culture.
            Thread.CurrentThread.CurrentUICulture = CultureInfo.CurrentUICulture;
            
            // Set the default ip address of the controller by retrieving last device ip address
            string deviceIpAddress = GetDeviceIPAddress();
            
            // With no address stored for this user, the dialog opens on this fixed default, which
            // the user can still edit before downloading.
            window.IPAddress = deviceIpAddress !=  string.Empty ? deviceIpAddress : "169.254.254.2";
            ApplicationSourcePath = sApplicationSourcePath;
            ApplicationName = sApplicationName;
            iVsOutputWindow = iOutputWindow;

            try
            {
                bool? dialogResult = window.ShowDialog();
                // Only an explicit true counts as confirmation; false or null (dialog closed
                // without accepting) leaves the previous address and starts nothing.
                if (dialogResult.GetValueOrDefault() && dialogResult.HasValue)
                {
                    IPAddress = window.IPAddress;
                    // The download runs on its own thread so the shell stays responsive; the
                    // thread is given the caller's UI culture so its output pane messages are
                    // localized the same way.
                    new Thread(Download) { CurrentUICulture = CultureInfo.CurrentUICulture }.Start();
                }
            }
            catch (Exception)
            {
            }

            // Always true, even when the user cancels or the dialog throws, so callers cannot tell
            // whether a download was started.
            return true;
        }

            /// <summary>
        /// Invokes the Fenlero Browser Window
        /// </summary>
        /// <param name="sApplicationSourcePath">release path</param>
        /// <param name="sApplicationName">solution name</param>
        /// <param name="iOutputWindow">IVsOutputWindow</param>
        public void DisplayFenleRoWindow(string sApplicationSourcePath, string sApplicationName, IVsOutputWindow iOutputWindow, System.Windows.Forms.IWin32Window parentWindow)
        {
            // Get the device ip address, application source path, application name, and output window
            ApplicationSourcePath = sApplicationSourcePath;
            ApplicationName = sApplicationName;
            iVsOutputWindow = iOutputWindow;

            try
            {
                // Get the Fenlero Communication driver and browser
                CommBrowser browser = GetFenleRoBrowser();
                if (browser == null)
                {
                    // Thrown only to reach the catch below, which falls back to the manual address
                    // dialog when the browser is not available.
                    throw new NullReferenceException(PVcFileTransferLibrary.UnableToFindFenleRoBrowser);
                }

                string ipAddressToLoad = null;

                // Load the FenleRo COMM Driver and show the Browser
                System.Windows.Forms.IWin32Window owner = (parentWindow == null) ? null : parentWindow;
                ResponseMessage<string> selectedValue = browser.Browse(owner);
                if (selectedValue != null && selectedValue.ResponseData != null)
                {
                    ipAddressToLoad = selectedValue.ResponseData.ToString();
                    
                    // Get the ip address from the path selected by the user since it is a serial connection
                    IPAddress = ipAddressToLoad.Substring(ipAddressToLoad.LastIndexOf("\\")+1);
                    new Thread(Download) { CurrentUICulture = CultureInfo.CurrentUICulture }.Start();
                }
            }
            catch
            {
                // Display the download window for any exceptions
                DisplayWindow(sApplicationSourcePath, sApplicationName, iOutputWindow);
            }
        }

        /// <summary>
        /// Initializes the CommBrowser to get FenleRo communications to get device on the network.
        /// </summary>
        /// <returns></returns>
        private CommBrowser GetFenleRoBrowser()
        {
            // Browsers are matched by the type name their ToString returns; if that text ever
            // differs, no browser is found and the caller falls back to the manual dialog.
            ReadOnlyCollection<CommBrowser> list = CommBrowser.GetBrowserList();

            foreach (CommBrowser browser in list)
            {
                // Look and create the FenleRo communications to get device on the network.
                if (browser.ToString() == "BRIROTO.Comm.FenleRo.FenleRoCommBrowser")
                {
                    // The connection created here is stored as a side effect of finding the
                    // browser, before Browse is called.
                    commDriverUcmm = browser.CreateComm();
                    return browser;
                }
            }

            return null;
        }

        /// <summary>
        /// Download application to the pvc device
        /// </summary>
        private void Download()
        {
            // Runs on a worker thread, so every exception is caught here; an escaping one would
            // end the process. Failures only reach the user through the output pane.
            PVcFileTransfer fileTransfer = new PVcFileTransfer();
            try
            {
                // Execute the download process
                fileTransfer.DownloadAppToPVc(IPAddress, ApplicationSourcePath, ApplicationName, iVsOutputWindow);
            }
            catch (Exception)
            {
                // Treat any exception as a failure.
                fileTransfer.WriteToOutputWindowGeneralPane(iVsOutputWindow, PVcFileTransferLibrary.Failed, false);
            }
        }

        /// <summary>
        /// Gets the device ip address
        /// </summary>
        /// <returns>device ip address</returns>
        private string GetDeviceIPAddress()
        {
            string deviceIPAddress = string.Empty;

            // The key is opened read-only; a missing key or value yields an empty string, which
            // makes the caller use its default address.
            RegistryKey configReg = Registry.CurrentUser.OpenSubKey(@"Software\IXSANO\MVR\ApplicationConfigInfo");

            if (configReg != null)
            {
                deviceIPAddress = (string)configReg.GetValue("DeviceIPAddress", string.Empty);
            }

            // Trimmed so a stored value of only whitespace also counts as empty.
            return deviceIPAddress.Trim();
        }

    }
}
