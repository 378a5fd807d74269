using System;
using System.Text.RegularExpressions;
using System.ComponentModel;
using System.Windows.Forms;
using System.Diagnostics;
using System.Globalization;
using System.Resources;

using JALROTIX.PVcGlobalDataService.Interfaces;
using JALROTIX.CommonLibrary.Runtime.SystemInfo;

namespace JALROTIX.CommonLibrary.Runtime.ApplicationManager
{
    /// <summary>
    /// Design-time model of one application. Changes to NewApplicationName and Validity raise
    /// PropertyChanged; other properties raise nothing.
    /// </summary>
    public class PVcApplication : INotifyPropertyChanged
    {
        /// <summary>Longest application or screen name the terminal takes.</summary>
        public const int MaxAppNameLength = 50;

        private IPVcGlobalDataService m_dataSvc;
        /// <summary>
        /// Shared by every instance and overwritten by each constructor call, so all temp paths
        /// follow the most recently constructed application.
        /// </summary>
        public static int MvRTEProcessNo = 0;
        
        public int Id           { get; set; }
        public string Name      { get; set; }
        public Platform Platform       { get; set; }
        public string Path      { get; set; }
        public int MonitorWidth { get; set; }
        public int MonitorHeight{ get; set; }
        public long LastModified{ get; set; }
        public bool SecuredDesign { get; set; }
        public event PropertyChangedEventHandler PropertyChanged;
        private string m_NewApplicationName;

        public string NewApplicationName 
        {
            get
            {
                // An empty value means no new name has been entered, so the current Name is
                // returned. A null value is returned as null, because only the empty string is
                // tested.
                if (m_NewApplicationName == string.Empty)
                {
                    return Name;
                }
                else
                {
                    return m_NewApplicationName;
                }
                
            }
            set 
            { 
                m_NewApplicationName = value;
                OnPropertyChanged("NewApplicationName");
            }
        }

        private void OnPropertyChanged(string info)
        {
            // Copying the handler first means a subscriber leaving between the null test and the
            // call cannot cause a null dereference.
            PropertyChangedEventHandler tmp = PropertyChanged;
            if (tmp != null)
            {
                tmp(this, new PropertyChangedEventArgs(info));
            }
        }

        public string Version   { get; set; }

        private bool m_bValid;
        public bool Validity 
        {
            get
            {
                return m_bValid;
            }
            set
            {
                m_bValid = value;
                OnPropertyChanged("Validity");
            }
        }

        public int StartupScreen { get; set; }
        public PlatformOrientation Orientation = PlatformOrientation.Landscape;
        
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="svc"></param>
        public PVcApplication(IPVcGlobalDataService svc)
        {
            this.m_dataSvc = svc;

            Id = 0;
            Name = string.Empty;
            m_NewApplicationName = string.Empty;
            // Platform starts null, so callers must assign it before reading its members.
            Platform = null;
            Path = string.Empty;
            Version = string.Empty;
            SecuredDesign = false;

            // Note that when the application.cs were calling GetMvRTEProcessNumber,
            // an assumption were made that there were only one MVRTE Process available,
            // or this process always will execute second in the creation order before any content been loaded.
            MvRTEProcessNo = svc.GetMvRTEProcessNumber();
        }

        /// <summary>
        /// To get the temp path used by AppController to Pack/Unpack applications.
        /// </summary>
        /// <returns>The per-process applications folder under the user's documents folder.</returns>
        public static String GetApplicationTempPath()
        {
            // Built with the CHMI_01 folder, which AppendPathID then swaps for this process's
            // number; the path ends with a backslash so a name can be appended directly.
            String strApplicationTempPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + @"\CHMI_01\Applications\";
            strApplicationTempPath = AppendPathID(MvRTEProcessNo, strApplicationTempPath);
            return strApplicationTempPath;
        }

        public String GetCurrentApplicationTempPath()
        {
            // No separator is added, because the temp path already ends with a backslash.
            String strCurrentApplicationTempPath = GetApplicationTempPath() + this.Name;
            return strCurrentApplicationTempPath;
        }

        /// <summary>
        /// To get the CommonResource Path.
        /// <returns></returns>
        public static String GetCommonResourcePath()
        {
            String strCommonResourcePath = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + @"\CHMI\";
            return strCommonResourcePath;
        }

        /// <summary>
        /// To get the UDO path.
        /// <returns></returns>
        public static String GetUDOPath()
        {
            // The user-object folder is a fixed subfolder of the shared CHMI folder.
            String strUDOPath = GetCommonResourcePath() + @"UserObjs\";
            return strUDOPath;
        }

        /// <summary>
        /// To determine whether the AppName contains only allowed characters.
        /// <param name="appName">Target AppName</param>
        /// <returns>true if the AppName is not empty and contains only allowed characters, otherwise return false;</returns>
        public static bool IsValidAppName(String appName)
        {
            // Only the empty string is rejected here; a null argument reaches IsMatch, which
            // throws ArgumentNullException.
            if (appName == String.Empty)
                return false;

            // identify appName contains only alphanumeric characters, spaces, underscores and dashes
            // refer to http://msdn2.microsoft.com/en-us/library/ms225440.aspx
            Regex rgx = new Regex(@"^[ a-zA-Z0-9_-]*$");
            if (!rgx.IsMatch(appName))
                return false;

            return true;
        }

        /// <summary>
        /// Invoke CHMI online help
        /// <returns></returns>
        public static void InvokeHelp()
        {
            String strHelpPath = Designtime.SystemInfo.GetInstallFolder();
            // If no install folder is found, no help is opened and nothing is reported.
            if(strHelpPath != String.Empty)
            {
                CultureInfo currentCultureInfo = CultureInfo.CurrentUICulture;
                string shortLanguage = currentCultureInfo.TwoLetterISOLanguageName; //ISO Language Name
                // Picks the help folder for the UI language, for example WebHelp\de\ under a
                // German culture.
                strHelpPath = strHelpPath + @"\WebHelp\" + shortLanguage + "\\"; 
                strHelpPath = strHelpPath + "PanelView_Explorer.htm";

                try
                {
                    Process.Start(strHelpPath);
                }
                catch (Win32Exception wex)
                {
                    // Only Win32 errors with this code show a message; any other Win32Exception is
                    // caught and dropped silently.
                    if (wex.ErrorCode == -2147467259)
                    {
                        MessageBox.Show(wex.Message);
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
            }
        }

        /// <summary>
        /// This method performs the process of creating the given path name prefixed with the CHMI_0X directory based on the process count that is passed.
        /// If the processCount < 10 then directory name would be CHMI_0X , Example for processcount = 2 ,the directory name would be CHMI_02.
        /// If the processCount >= 10 then directory name would be CHMI_X , Example for processcount = 10 , the directory name would be CHMI_10.
        /// The parameter defaultPath the default path used in the method is CHMI_01, the method replaces CHMI_01 with CHMI_0X or CHMI_X
        /// </summary>
        /// <param name="processCount"></param>
        /// <param name="defaultPath"></param>
        /// <returns></returns>
        private static String AppendPathID(int processCount, String defaultPath)
        {
            String pathPrefix = string.Empty;
            String path = string.Empty;
            if(processCount < 10)
            {
                // Process numbers below 10 get a leading zero: 2 gives CHMI_02 and 10 gives
                // CHMI_10.
                pathPrefix = @"\CHMI_0" + processCount + @"\";
            }
            else
            {
                pathPrefix = @"\CHMI_" + processCount + @"\";
            }
            // Only the backslash-delimited CHMI_01 segment is replaced; a path without that
            // segment is returned unchanged.
            path = defaultPath.Replace(@"\CHMI_01\", pathPrefix);
            return path;
        }
    }
}
