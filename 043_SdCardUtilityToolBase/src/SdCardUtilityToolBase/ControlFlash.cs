namespace SdCardUtilityToolBase
{
    using Microsoft.Win32;
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.IO;
    using System.Windows;
        
    /// <summary>
    /// ControlFlash infomation
    /// </summary>
    public class ControlFlash
    {
        /// <summary>
        /// 1. Search ControlFlash Path in registery.
        /// 2. Show Dialog for user to install control flash package if ControlFlash Path is not exists.
        /// </summary>
        public void IsControlFlashInstalled()
        {            
            // 1. if control flash is installed.
            // 2. if the folders(x8) is corrupted
            if (GetControlFlashPath() == false || IsCorrupted())
            {
                // 1. you must install control flash package in your PC;
                // 2. install ControlFlash into your PC folowed by default installation folder 
                //   (the installation path will be: Your search Control  Flash
                //   \...\ Uninstall \ ControlFlash Library);                
                ShowUninstallationdMessage();
            }	
        }
        
        private void ShowUninstallationdMessage()
        {
            // Shows the install instructions and then ends the process; this method never returns
            // to its caller.
            MessageBox.Show(SdCardUtilityToolBaseResx.Message,
                   SdCardUtilityToolBaseResx.Caption,
                   MessageBoxButton.OK, MessageBoxImage.Hand );

            Environment.Exit(0);
        }
        
        private bool GetControlFlashPath()
        {
            string KeyName = "ControlFLASH";
            string pathKey = "Path";
            const string userRoot = @"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\";
            RegistryKey ckey = Registry.LocalMachine;
            // Reads the App Paths entry for ControlFLASH.exe under HKLM, read-only.
            RegistryKey sk2 = ckey.OpenSubKey(userRoot + KeyName + ".exe", false);
            if (sk2 == null)
            {
                //Registery key is corrupted, or ControlFlash is not installed.                
                return false;
            }
            object obj = sk2.GetValue(pathKey);
            if (obj == null)
            {
                // Registery key is corrupted.
                return false;
            }
            // Stored as found; catalog folders are appended without a separator, so this value
            // must end in a path separator.
            ControlFlashPath = obj.ToString();
            
            return true;
        }

        /// <summary>
        /// Control Flash path
        /// </summary>
        public string ControlFlashPath { get; private set; }

        /// <summary>
        /// Check if control flash pacakge is corrupted. 
        /// </summary>
        /// <returns></returns>
        private bool IsCorrupted()
        {
            //First level folder is not exists.
            foreach (string filePath in FirmwareInfo.Catalog_Paths.Keys)
            {
                // Any missing catalog folder counts as corrupted and ends the check.
                DirectoryInfo di = new DirectoryInfo(ControlFlashPath + FirmwareInfo.Catalog_Paths[filePath]);
                if (!di.Exists)
                {
                    return true;
                }
            }            
            return false;
        }       
    }
}
