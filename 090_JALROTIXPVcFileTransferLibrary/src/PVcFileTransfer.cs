namespace JALROTIX.PVcFileTransferLibrary
{
    #region Using
    using System;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;
    using EnvDTE;
    using EnvDTE80;
    using Microsoft.VisualStudio;
    using Microsoft.VisualStudio.Shell;
    using Microsoft.VisualStudio.Shell.Interop;
    using Microsoft.Win32;
    using JALROTIX.PVcFileTransferLibrary.Enumerations;
    using JALROTIX.PVcFileTransferLibrary;
    using JALROTIX.CommonLibrary.Runtime;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Threading;
    #endregion using

    /// <summary>
    /// Class for file transfer to PVc device
    /// </summary>
    public class PVcFileTransfer
    {
        /// <summary>
        /// The PVcWebRequest
        /// </summary>
        private PVcWebRequest pvcWebRequest;

        /// <summary>
        /// Initializes a new instance of the PVcFileTransfer class.
        /// </summary>
        public PVcFileTransfer()
        {
        }

        /// <summary>
        /// Download application to PVc device.
        /// </summary>
        /// <param name="ip_address">device ip address</param>
        /// <param name="application_source_path">application file and path</param>
        /// <param name="application_name">application name</param>
        /// <param name="iVsOutputWindow">the handle for vsOutput window</param>
        /// <returns>true or false</returns>
        public bool DownloadAppToPVc(string ip_address, string application_source_path, string application_name, IVsOutputWindow iVsOutputWindow)
        {
            bool result = false;
            int status = 0;

            // Get the cultureInfo
            System.Threading.Thread.CurrentThread.CurrentUICulture = CultureInfo.CurrentUICulture;
          
            // Create the pvc web request
            this.pvcWebRequest = new PVcWebRequest();

            // Set the culture info
            this.pvcWebRequest.CultureInfoString = CultureInfo.CurrentUICulture.ToString();

            // Connect to the device
            WriteToOutputWindowGeneralPane(iVsOutputWindow, PVcFileTransferLibrary.ConnectToTerminal, true);
            // status is set by the connect call and is read only on the failure path below to pick
            // a more specific message.
            result = this.pvcWebRequest.ConnectPVcTerminal(ip_address, out status);
            if (result)
            {
                WriteToOutputWindowGeneralPane(iVsOutputWindow, PVcFileTransferLibrary.Succeeded, false);
                // The address is saved as soon as the connection succeeds, so the next dialog
                // offers it even if the later steps fail. The result is overwritten by the next
                // call and never checked.
                result = SetDeviceIPAddress(ip_address);

                // The terminal is connected, download the application
                WriteToOutputWindowGeneralPane(iVsOutputWindow, PVcFileTransferLibrary.PrepareForDownload, false);
                result = this.pvcWebRequest.InitializePVcVFS(ip_address);
                if (result)
                {
                    WriteToOutputWindowGeneralPane(iVsOutputWindow, PVcFileTransferLibrary.Succeeded, false);

                    // Get the list of loaded apps
                    List<Device> apps;
                    // apps is assumed non-null after this call; the Count check below would throw
                    // otherwise.
                    this.pvcWebRequest.GetAppList(ip_address, out apps);
                    string loadedAppName = string.Empty;
                    string loadedAppDirectoryName = string.Empty;

                    // If there are loaded apps, get the name of the app to be overwritten
                    if (apps.Count > 0)
                    {
                        // With no loaded apps, loadedAppName stays empty and so never equals a
                        // non-empty application name, so the download goes ahead.
                        this.pvcWebRequest.GetLoadedAppName(ip_address, apps, out loadedAppName, out loadedAppDirectoryName);
                    }

                    // Do the overwrite if the app to be download is not the one loaded
                    if (loadedAppName != application_name)
                    {
                        // These properties are set before DownloadAppFromPCToDevice, presumably
                        // read by it while reporting; keep them assigned before the download call.
                        this.pvcWebRequest.WebRequestVsOutputWindow = iVsOutputWindow;
                        this.pvcWebRequest.WebRequestIPAddress = ip_address;
                        this.pvcWebRequest.WebRequestApplicationSourcePath = application_source_path;
                        this.pvcWebRequest.WebRequestApplicationName = application_name;
                        WriteToOutputWindowGeneralPane(iVsOutputWindow, PVcFileTransferLibrary.DownloadingApplication, false);
                        
                        // Do the download
                        status = this.pvcWebRequest.DownloadAppFromPCToDevice(ip_address, application_source_path, application_name, false);
                    }
                    else
                    {
                        // There is a same app loaded in the device, display a same name warning.                        
                        WriteToOutputWindowGeneralPane(iVsOutputWindow, PVcFileTransferLibrary.CannotOverwriteLoadedApplication, false);
                        string msg = PVcFileTransferLibrary.StopApplication;
                        string msgBoxTitle = PVcFileTransferLibrary.Confirm;

                        // This is a fix for XSD.
                        // Gives the device window the handle to render the popUp on top.
                        NativeWindow nw = new NativeWindow();
                        // Using the process main window as owner makes the question appear over
                        // the shell window instead of behind it, since this runs on a worker
                        // thread.
                        nw.AssignHandle(System.Diagnostics.Process.GetCurrentProcess().MainWindowHandle);
                        if (MessageBox.Show(nw, msg, msgBoxTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                        {
                            // Stopping the loaded app does not restart the download here; in both
                            // answers the terminal is then disconnected.
                            this.pvcWebRequest.StopLoadApplication(ip_address, loadedAppDirectoryName);
                        }

                        result = this.pvcWebRequest.DisconnectPVcTerminal(ip_address);
                        if (!result)
                        {
                            WriteToOutputWindowGeneralPane(iVsOutputWindow, PVcFileTransferLibrary.UnableToDisconnect, false);
                        }
                    }
                }
                else
                {
                    WriteToOutputWindowGeneralPane(iVsOutputWindow, PVcFileTransferLibrary.Failed, false);
                   
                    // Disconnect before leaving
                    this.pvcWebRequest.DisconnectPVcTerminal(ip_address);
                }
            }
            else
            {
                WriteToOutputWindowGeneralPane(iVsOutputWindow, PVcFileTransferLibrary.Failed, false);
                // This status has its own message with a hint about the PC's connection settings,
                // written after the generic failure line.
                if (status == -2147219199)
                {
                    WriteToOutputWindowGeneralPane(iVsOutputWindow, PVcFileTransferLibrary.SessionKeyFailed, false);
                }
            }

            // Reflects only the last step that assigned it, not the overall success of the
            // download.
            return result;
        }

        /// <summary>
        /// Sets device ip address
        /// </summary>
        /// <param name="deviceIPAddress">Device IP Address to be set</param>
        /// <returns>bool</returns>
        public static bool SetDeviceIPAddress(string deviceIPAddress)
        {
            // Empty input writes nothing and returns false; a null address passes this check and
            // is written as-is.
            if (deviceIPAddress != string.Empty)
            {
                RegistryKey configReg = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\IXSANO\MVR\ApplicationConfigInfo");

                if (configReg == null)
                {
                    // CreateSubKey also creates any missing parent keys; SetValue below would
                    // create them as well, so this step only makes the path explicit.
                    Registry.CurrentUser.CreateSubKey(@"SOFTWARE\IXSANO\MVR\ApplicationConfigInfo");
                }

                // Written under HKEY_CURRENT_USER so the remembered address is per Windows user.
                Registry.SetValue(@"HKEY_CURRENT_USER\SOFTWARE\IXSANO\MVR\ApplicationConfigInfo", "DeviceIPAddress", deviceIPAddress, RegistryValueKind.String);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Shows the output window.
        /// </summary>
        public void BringUpOutputWindow()
        {
            // UIShell service provides access to methods to get Output Window.  
            // Before you can use UIShell you need to get an instance of the service through GetService with the SDTE tag.
            // SDTE is the automation object for the top-level Visual Studio (DTE) object tree.
            // Documentation : ms-help://MS.VSCC.v90/MS.msdn.v90/MS.VisualStudio.v90.en/dv_vspkginvs/html/a945119c-3b19-4d51-8302-db71ea88cd22.htm
            DTE2 dte2 = (DTE2)Package.GetGlobalService(typeof(SDTE));
            // GetGlobalService returns null when no shell service is available, so the output
            // window is simply not shown.
            if (dte2 != null)
            {
                try
                {
                    EnvDTE.OutputWindow vsOutputWindow = dte2.ToolWindows.OutputWindow;
                    if (vsOutputWindow != null)
                    {
                        // This should show the output window. It has been tested.
                        // Documentation : ms-help://MS.VSCC.v80/MS.VSIPCC.v80/MS.VisualStudio.v80.en/dv_debuggeraddin/html/3094b233-acf2-456c-adb8-ea58de68017a.htm
                        vsOutputWindow.Parent.Activate();
                    }
                }
                catch (COMException)
                {
                    // If there were an error while calling methods of any of the Visual Studio COM objects, it throws COM Exception.
                    // In this case we just do not bring out the Output Window. This error was observed when 
                    // there were no instances of Visual Studio to be affected.
                }
            }
        }

        /// <summary>
        /// Writes the string to Download Output Window
        /// </summary>
        /// <param name="iVsOutputWindow">Output window</param>
        /// <param name="localizedStringToOutput">String to write</param>
        /// <param name="clearWindow">whether to clear or not</param>
        public void WriteToOutputWindowGeneralPane(IVsOutputWindow iVsOutputWindow, string localizedStringToOutput, bool clearWindow)
        {
            OutputToWindowPane(PVcGuid.GuidPVcDownloadOutputWindowPane, iVsOutputWindow, localizedStringToOutput, clearWindow);
        }

        /// <summary>
        /// Writes the content to the specified Output Window.
        /// </summary>
        /// <param name="guid">Guid of the Pane</param>
        /// <param name="vsOutputWindow">The Output Window where content will be displayed</param>
        /// <param name="localizedStringToOutput">The text to Output.</param>
        /// <param name="clearWindow">true - clear, false - not clear</param>
        internal static void OutputToWindowPane(Guid guid, IVsOutputWindow vsOutputWindow, string localizedStringToOutput, bool clearWindow)
        {
            if (vsOutputWindow == null)
            {
                return;
            }
            IVsOutputWindowPane pane = null;
            
            // GetPane fails when the pane has not been made yet in this session; it is created
            // once with the shared pane guid and then fetched again.
            if (ErrorHandler.Failed(vsOutputWindow.GetPane(ref guid, out pane)))
            {
                // Couldn't get the pane, so try creating it
                if (ErrorHandler.Succeeded(vsOutputWindow.CreatePane(ref guid, PVcFileTransferLibrary.GraphicTerminal, 1, 1)))
                {
                    // Then try getting the pane again
                    vsOutputWindow.GetPane(ref guid, out pane);
                }
            }

            // Both lookups and the creation can fail; writing is then skipped silently rather than
            // throwing.
            if (pane == null)
            {
                return;
            }

            // Force the active pane to the front
            pane.Activate();

            // Clear the pane
            if (clearWindow)
            {
                pane.Clear();
            }

            // Write to the pane
            if (localizedStringToOutput == null)
            {
                return;
            }

            // No newline is added, so each resource string must carry its own line ending if lines
            // are to be separated.
            pane.OutputString(localizedStringToOutput);
        }
    }
}
