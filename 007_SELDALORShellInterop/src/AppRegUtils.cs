namespace SELDALOR.ShellInterop
{
    using System;
    using Microsoft.VisualStudio.Shell;
    using Microsoft.VisualStudio.Shell.Interop;
    using Microsoft.Win32;

    /// <summary>
    /// Access to the application settings stored in the registry
    /// </summary>
    public static class AppRegUtils
    {
        #region Constants

        /// <summary>
        /// Default projects location path name
        /// </summary>
        private const string DefaultProjectsLocation = "DefaultProjectsLocation";

        /// <summary>
        /// Postfix to main documents path (%AllUserProfile%) to set default open folder 
        /// </summary>
        private const string OpenfolderLocationPostfix = @"\CCW";

        /// <summary>
        /// New project default location
        /// </summary>
        private const string DefaultNewProjectLocation = "DefaultNewProjectLocation";

        /// <summary>
        /// Data log location
        /// </summary>
        private const string DatalogLocation = "DatalogLocation";

        /// <summary>
        /// Postfix to main documents path (%AllUserProfile%) to set default open folder 
        /// </summary>
        private const string DatalogFolderPathPostfix = @"\CCW\Datalog";

        /// <summary>
        /// Upload datalog files to project property location
        /// </summary>
        private const string UploadDatalogFilesToProjectLocation = "UploadDatalogFilesToProject";

        /// <summary>
        /// Upload recipe files to project property location
        /// </summary>
        private const string UploadRecipeFilesToProjectLocation = "UploadRecipeFilesToProject";

        /// <summary>
        /// Recipe location
        /// </summary>
        private const string RecipeLocation = "RecipeLocation";

        /// <summary>
        /// Postfix to main documents path (%AllUserProfile%) to set default open folder 
        /// </summary>
        private const string RecipeFolderPathPostfix = @"\CCW\Recipe";

        /// <summary>
        /// Data log folder hierarchy
        /// </summary>
        private const string DatalogFolderHierarchyLocation = "DatalogFolderHierarchy";

        /// <summary>
        /// Last opened projects mru property
        /// </summary>
        private const string ProjectMru = "ProjectMRU";

        /// <summary>
        /// Target entry property
        /// </summary>
        private const string TargetEntry = "Entry0";

        /// <summary>
        /// RSLogix Enterprise Integration (AKA CIP Symbolic) disable registry key name
        /// </summary>
        private const string NoExportCipSymbolic = @"NoExportCIPSymbolic";

        /// <summary>
        /// Communication timeout registry key name in milliseconds
        /// </summary>
        private const string CommunicationTimeoutValue = @"CommunicationTimeout";

        /// <summary>
        /// Communication timeout minimum value in milliseconds
        /// </summary>
        private const int COMMUNICATION_TIMEOUT_MIN = 300;

        /// <summary>
        /// Communication timeout maximum value in milliseconds
        /// </summary>
        private const int COMMUNICATION_TIMEOUT_MAX = 15000;

        /// <summary>
        /// Last folders of the datalog, recipe and Modbus map file dialogs
        /// </summary>
        private const string CCWDatalogFolderLocation = "CCWDatalogFolder";
        private const string CCWRecipeFolderLocation = "CCWRecipeFolder";
        private const string CCWModbusFolderLocation = "CCWModbusFolder";

        #endregion

        /// <summary>
        /// Layout of uploaded datalog files: NESTED keeps the controller's year\month\day\group
        /// folders, FLAT puts every file in one folder.
        /// </summary>
        public enum DatalogHierarchyStructurePreference
        {
            NESTED,
            FLAT
        }

        /// <summary>
        /// Gets the datalog folder hierarchy preference as a value: the stored text is the
        /// "preserve hierarchy" text for NESTED, any other text is FLAT.
        /// </summary>
        public static DatalogHierarchyStructurePreference DatalogFolderHierarchyStructure
        {
            get
            {
                return DatalogFolderHierarchy == PreferencesDialogResources.PreferencesHierarchyPreserve
                    ? DatalogHierarchyStructurePreference.NESTED
                    : DatalogHierarchyStructurePreference.FLAT;
            }
        }

        /// <summary>
        /// Gets/sets the last folder of the datalog file dialogs (default: the datalog folder)
        /// </summary>
        public static string CCWDatalogFolderPath
        {
            get { return GetFolder(CCWDatalogFolderLocation) ?? DatalogFolderPath; }
            set { SetFolder(CCWDatalogFolderLocation, value); }
        }

        /// <summary>
        /// Gets/sets the last folder of the recipe file dialogs (default: the recipe folder)
        /// </summary>
        public static string CCWRecipeFolderPath
        {
            get { return GetFolder(CCWRecipeFolderLocation) ?? RecipeFolderPath; }
            set { SetFolder(CCWRecipeFolderLocation, value); }
        }

        /// <summary>
        /// Gets/sets the last folder of the Modbus map file dialogs (default: the default open folder)
        /// </summary>
        public static string CCWModbusFolderPath
        {
            get { return GetFolder(CCWModbusFolderLocation) ?? DefaultOpenFolder; }
            set { SetFolder(CCWModbusFolderLocation, value); }
        }

        private static string GetFolder(string name)
        {
            using (RegistryKey key = VSRegistry.RegistryRoot(__VsLocalRegistryType.RegType_UserSettings))
            {
                string retValue = key == null ? null : key.GetValue(name) as string;
                return String.IsNullOrEmpty(retValue) ? null : retValue;
            }
        }

        private static void SetFolder(string name, string value)
        {
            using (RegistryKey key = VSRegistry.RegistryRoot(__VsLocalRegistryType.RegType_UserSettings, true))
            {
                if (key != null)
                {
                    key.SetValue(name, value);
                }
            }
        }

        /// <summary>
        /// Gets default open folder
        /// </summary>
		public static string DefaultOpenFolder
        {
            // Falls back in order: the parent of the last project's folder, the user's new-project
            // folder, the environment's configured projects location, then Personal plus \CCW.
            // Each step only runs when the previous one gave null or empty.
            get
            {
                string retValue;
                if (!String.IsNullOrEmpty(LastLoadedProjectFullPath))
                {
                    // The trailing ".\..\" goes one level above the folder holding the project
                    // file. For example, C:\Work\Line1\Line1.ccwsln gives C:\Work\. A malformed
                    // MRU path makes GetFullPath or GetDirectoryName throw here rather than fall
                    // through.
                    retValue = System.IO.Path.GetFullPath(System.IO.Path.GetDirectoryName(LastLoadedProjectFullPath) + @".\..\");
                    if (!String.IsNullOrEmpty(retValue))
                    {
                        return retValue;
                    }
                }

                // DefaultNewProjectFolder already substitutes Personal plus \CCW when its own
                // value is empty. Because of that, the configuration-root lookup below is reached
                // only when the user-settings root could not be opened.
                retValue = DefaultNewProjectFolder;
                if (!String.IsNullOrEmpty(retValue))
                {
                    return retValue;
                }

                using (RegistryKey key = VSRegistry.RegistryRoot(__VsLocalRegistryType.RegType_Configuration))
                {
                    if (key != null)
                    {
                        // This reads from the configuration root, not user settings. The cast
                        // throws if the value is stored as something other than a string.
                        retValue = (string)key.GetValue(DefaultProjectsLocation);
                    }
                }

                if (!String.IsNullOrEmpty(retValue))
                {
                    return retValue;
                }

                retValue = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                retValue += OpenfolderLocationPostfix;
                return retValue;
            }
        }

        /// <summary>
        /// Gets/sets default project creation path
        /// </summary>
        public static string DefaultNewProjectFolder
        {
            get
            {
                string retValue = null;
                using (RegistryKey key = VSRegistry.RegistryRoot(__VsLocalRegistryType.RegType_UserSettings))
                {
                    if (key != null)
                    {
                        // The cast assumes a string value; a non-string registry value throws
                        // InvalidCastException instead of falling back.
                        retValue = (string)key.GetValue(DefaultNewProjectLocation);
                        if (String.IsNullOrEmpty(retValue))
                        {
                            retValue = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                            retValue += OpenfolderLocationPostfix;
                        }
                    }
                }

                // Returns null, not the Personal-based default, when the user-settings root cannot
                // be opened.
                return retValue;              
            }

            set
            {
                using (RegistryKey key = VSRegistry.RegistryRoot(__VsLocalRegistryType.RegType_UserSettings, true))
                {
                    if (key != null)
                    {
                        // A null value makes SetValue throw, so an empty setting cannot be cleared
                        // through this setter.
                        key.SetValue(DefaultNewProjectLocation, value);
                    }
                }
            }
        }

        /// <summary>
        /// Gets/sets data log files path
        /// </summary>
        public static string DatalogFolderPath
        {
            get
            {
                string retValue = null;
                using (RegistryKey key = VSRegistry.RegistryRoot(__VsLocalRegistryType.RegType_UserSettings))
                {
                    if (key != null)
                    {
                        // Same fallback rule as DefaultNewProjectFolder, but the default folder is
                        // Personal plus \CCW\Datalog.
                        retValue = (string)key.GetValue(DatalogLocation);
                        if (String.IsNullOrEmpty(retValue))
                        {
                            retValue = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                            retValue += DatalogFolderPathPostfix;
                        }
                    }
                }

                return retValue;
            }

            set
            {
                using (RegistryKey key = VSRegistry.RegistryRoot(__VsLocalRegistryType.RegType_UserSettings, true))
                {
                    if (key != null)
                    {
                        key.SetValue(DatalogLocation, value);
                    }
                }
            }
        }

        /// <summary>
        /// Gets/sets upload datalog files to the project option
        /// </summary>
        public static bool UploadDatalogFilesToProject
        {
            get
            {
                // Defaults to true when the value is absent or empty.
                bool retValue = true;
                using (RegistryKey key = VSRegistry.RegistryRoot(__VsLocalRegistryType.RegType_UserSettings))
                {
                    if (key != null)
                    {
                        string checkStr = (string)key.GetValue(UploadDatalogFilesToProjectLocation);
                        if (!String.IsNullOrEmpty(checkStr))
                        {
                            // The setter writes a bool, which the registry stores as the string
                            // "True" or "False", and bool.Parse reads that back. Any other
                            // non-empty text throws FormatException out of this getter.
                            retValue = bool.Parse(checkStr);
                        }
                    }
                }

                return retValue;
            }

            set
            {
                using (RegistryKey key = VSRegistry.RegistryRoot(__VsLocalRegistryType.RegType_UserSettings, true))
                {
                    if (key != null)
                    {
                        key.SetValue(UploadDatalogFilesToProjectLocation, value);
                    }
                }
            }
        }

        /// <summary>
        /// Gets/sets upload recipe files to the project option
        /// </summary>
        public static bool UploadRecipeFilesToProject
        {
            get
            {
                // Same rules as UploadDatalogFilesToProject: true when absent or empty, and
                // bool.Parse throws on any other text.
                bool retValue = true;
                using (RegistryKey key = VSRegistry.RegistryRoot(__VsLocalRegistryType.RegType_UserSettings))
                {
                    if (key != null)
                    {
                        string checkStr = (string)key.GetValue(UploadRecipeFilesToProjectLocation);
                        if (!String.IsNullOrEmpty(checkStr))
                        {
                            retValue = bool.Parse(checkStr);
                        }
                    }
                }

                return retValue;
            }

            set
            {
                using (RegistryKey key = VSRegistry.RegistryRoot(__VsLocalRegistryType.RegType_UserSettings, true))
                {
                    if (key != null)
                    {
                        key.SetValue(UploadRecipeFilesToProjectLocation, value);
                    }
                }
            }
        }

        /// <summary>
        /// Gets/sets recipe files path
        /// </summary>
        public static string RecipeFolderPath
        {
            get
            {
                string retValue = null;
                using (RegistryKey key = VSRegistry.RegistryRoot(__VsLocalRegistryType.RegType_UserSettings))
                {
                    if (key != null)
                    {
                        // Falls back to Personal plus \CCW\Recipe when unset or empty.
                        retValue = (string)key.GetValue(RecipeLocation);
                        if (String.IsNullOrEmpty(retValue))
                        {
                            retValue = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                            retValue += RecipeFolderPathPostfix;
                        }
                    }
                }

                return retValue;
            }

            set
            {
                using (RegistryKey key = VSRegistry.RegistryRoot(__VsLocalRegistryType.RegType_UserSettings, true))
                {
                    if (key != null)
                    {
                        key.SetValue(RecipeLocation, value);
                    }
                }
            }
        }

        /// <summary>
        /// Gets/sets datalog folder hierarchy
        /// </summary>
        public static string DatalogFolderHierarchy
        {
            get
            {
                string retValue = null;
                using (RegistryKey key = VSRegistry.RegistryRoot(__VsLocalRegistryType.RegType_UserSettings))
                {
                    if (key != null)
                    {
                        retValue = (string)key.GetValue(DatalogFolderHierarchyLocation);
                        if (String.IsNullOrEmpty(retValue))
                        {
                            // The default is the localized "preserve hierarchy" text, so the
                            // stored value is compared as display text and depends on the UI
                            // culture.
                            retValue = PreferencesDialogResources.PreferencesHierarchyPreserve;
                        }
                    }
                }

                return retValue;
            }

            set
            {
                using (RegistryKey key = VSRegistry.RegistryRoot(__VsLocalRegistryType.RegType_UserSettings, true))
                {
                    if (key != null)
                    {
                        key.SetValue(DatalogFolderHierarchyLocation, value);
                    }
                }
            }
        }

        /// <summary>
        /// Gets/sets communication timeout in milliseconds
        /// </summary>
        public static int CommunicationTimeout
        {
            get
            {
                // Starts at the minimum of 300 ms. This value is kept when the entry is missing,
                // since GetValueKind then throws and is caught.
                int retVal = COMMUNICATION_TIMEOUT_MIN;
                using (RegistryKey key = VSRegistry.RegistryRoot(__VsLocalRegistryType.RegType_UserSettings))
                {
                    if (key != null)
                    {
                        try
                        {

                            RegistryValueKind kind = key.GetValueKind(CommunicationTimeoutValue);
                            // Only a DWord is accepted; a string such as "5000" leaves the 300 ms
                            // default in place.
                            if (kind == RegistryValueKind.DWord)
                            {                                
                                retVal = (int)key.GetValue(CommunicationTimeoutValue);
                            }
                        }
                        catch (System.Exception)
                        {
                            retVal = COMMUNICATION_TIMEOUT_MIN;
                        }
                    }
                }

                // Out-of-range values reset to the minimum rather than clamping to the nearest
                // bound. For example, 20000 becomes 300, not 15000, and 0 also becomes 300.
                if (retVal > COMMUNICATION_TIMEOUT_MAX || retVal < COMMUNICATION_TIMEOUT_MIN)
                {
                    retVal = COMMUNICATION_TIMEOUT_MIN;
                }

                return retVal;
            }

            set
            {
                using (RegistryKey key = VSRegistry.RegistryRoot(__VsLocalRegistryType.RegType_UserSettings, true))
                {
                    if (key != null)
                    {
                        // Writes the value unchecked, since SetValue with an int stores a DWord.
                        // Range enforcement happens only on read.
                        key.SetValue(CommunicationTimeoutValue, value);
                    }
                }
            }
        }

        /// <summary>
        /// Gets last loaded project path  
        /// </summary>
        public static string LastLoadedProjectFullPath
        {
            get
            {
                using (RegistryKey key = VSRegistry.RegistryRoot(__VsLocalRegistryType.RegType_UserSettings))
                {
                    if (key != null)
                    {
                        using (RegistryKey mruKey = key.OpenSubKey(ProjectMru))
                        {
                            // Only Entry0 under ProjectMRU is read and taken as the most recent
                            // project. A missing subkey or a non-string value yields null.
                            return mruKey?.GetValue(TargetEntry) as string;
                        }
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// Gets state of RSLogix Enterprise Integration (AKA CIP Symbolic) functionality
        /// </summary>
        /// <returns>true, if the RSLogix Enterprise Integration (AKA CIP Symbolic) functionality is disabled in the system, false - otherwise</returns>
        public static bool NoExportCIPSymbolic
        {
            get
            {
                bool retValue = false;
                using (RegistryKey subKey = VSRegistry.RegistryRoot(__VsLocalRegistryType.RegType_UserSettings))
                {
                    if (subKey != null)
                    {
                        // Any non-empty string, even "0" or "false", reports the export as
                        // disabled. Only an absent or empty value means enabled, and a non-string
                        // value throws on the cast.
                        string value = (string)subKey.GetValue(NoExportCipSymbolic);
                        if (!String.IsNullOrEmpty(value))
                        {
                            retValue = true;
                        }
                    }
                }

                return retValue;
            }
        }
    }
}
