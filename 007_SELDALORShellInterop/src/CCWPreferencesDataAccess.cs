/*
 * Exposes each stored preference as a static property that goes through a preferences dialog
 * object from CCWPreferencesDialogUtility.GetPreferencesDialog. Every getter obtains a dialog,
 * reads one property and disposes the dialog when the using block ends. Every setter obtains a
 * dialog, assigns one property, calls SaveSettingsToStorage and then disposes it. No state is kept
 * between calls, so reading three preferences creates and disposes three dialogs, and each set is
 * saved at once.
 */
namespace SELDALOR.ShellInterop
{
    /// <summary>
    /// The class has no fields, so callers may read and write properties in any order without setup
    /// or teardown calls.
    /// </summary>
    public static class CCWPreferencesDataAccess
    {
        /// <summary>
        /// Automatically check for latest firmware revision
        /// </summary>
        public static bool LatestFirmwareRevision
        {
            get
            {
                // The value is read and returned inside the using block, so the dialog is still
                // undisposed when its property is accessed.
                using (CCWPreferencesDialog dlg = CCWPreferencesDialogUtility.GetPreferencesDialog())
                {
                    return dlg.LatestFirmwareRevision;
                }
            }
            set
            {
                using (CCWPreferencesDialog dlg = CCWPreferencesDialogUtility.GetPreferencesDialog())
                {
                    dlg.LatestFirmwareRevision = value;
                    // Saving happens after the assignment and before disposal, so the call that
                    // writes the settings sees the new value. Only this one property is changed on
                    // the dialog before the save.
                    dlg.SaveSettingsToStorage();
                }
            }
        }

        /// <summary>
        /// Sets the default path for new projects.
        /// </summary>
        public static string DefaultProjectFolder
        {
            get
            {
                using (CCWPreferencesDialog dlg = CCWPreferencesDialogUtility.GetPreferencesDialog())
                {
                    return dlg.DefaultProjectFolder;
                }
            }
            set
            {
                using (CCWPreferencesDialog dlg = CCWPreferencesDialogUtility.GetPreferencesDialog())
                {
                    // The string is handed to the dialog unchanged. No check for null, empty or
                    // nonexistent folders happens in this class.
                    dlg.DefaultProjectFolder = value;
                    dlg.SaveSettingsToStorage();
                }
            }
        }

        /// <summary>
        /// Display quick-start project on CCW start up
        /// </summary>
        public static bool ShowQuickStart
        {
            get
            {
                using (CCWPreferencesDialog dlg = CCWPreferencesDialogUtility.GetPreferencesDialog())
                {
                    return dlg.ShowQuickStart;
                }
            }
            set
            {
                using (CCWPreferencesDialog dlg = CCWPreferencesDialogUtility.GetPreferencesDialog())
                {
                    dlg.ShowQuickStart = value;
                    dlg.SaveSettingsToStorage();
                }
            }
        }
        /// <summary>
        /// Same get, set and save pattern as the documented properties above, with no summary of
        /// its own.
        /// </summary>
        public static bool UploadDatalogFilesToProject
        {
            get
            {
                using (CCWPreferencesDialog dlg = CCWPreferencesDialogUtility.GetPreferencesDialog())
                {
                    return dlg.UploadDatalogFilesToProject;
                }
            }
            set
            {
                using (CCWPreferencesDialog dlg = CCWPreferencesDialogUtility.GetPreferencesDialog())
                {
                    dlg.UploadDatalogFilesToProject = value;
                    dlg.SaveSettingsToStorage();
                }
            }
        }
        /// <summary>
        /// Like the other path properties, this getter returns whatever string the dialog holds,
        /// with no change or check in this class.
        /// </summary>
        public static string DatalogFolderPath
        {
            get
            {
                using (CCWPreferencesDialog dlg = CCWPreferencesDialogUtility.GetPreferencesDialog())
                {
                    return dlg.DatalogFolderPath;
                }
            }
            set
            {
                using (CCWPreferencesDialog dlg = CCWPreferencesDialogUtility.GetPreferencesDialog())
                {
                    dlg.DatalogFolderPath = value;
                    dlg.SaveSettingsToStorage();
                }
            }
        }
        /// <summary>
        /// The name is spelled this way on both this property and the dialog member it forwards to,
        /// so callers must use this exact spelling.
        /// </summary>
        public static bool UploadReceipeFilesToProject
        {
            get
            {
                using (CCWPreferencesDialog dlg = CCWPreferencesDialogUtility.GetPreferencesDialog())
                {
                    return dlg.UploadReceipeFilesToProject;
                }
            }
            set
            {
                using (CCWPreferencesDialog dlg = CCWPreferencesDialogUtility.GetPreferencesDialog())
                {
                    dlg.UploadReceipeFilesToProject = value;
                    dlg.SaveSettingsToStorage();
                }
            }
        }
        public static string RecipeFolderPath
        {
            get
            {
                using (CCWPreferencesDialog dlg = CCWPreferencesDialogUtility.GetPreferencesDialog())
                {
                    return dlg.RecipeFolderPath;
                }
            }
            set
            {
                using (CCWPreferencesDialog dlg = CCWPreferencesDialogUtility.GetPreferencesDialog())
                {
                    dlg.RecipeFolderPath = value;
                    dlg.SaveSettingsToStorage();
                }
            }
        }
        /// <summary>
        /// Show the device graphics in the device configuration header
        /// </summary>
        public static bool ShowDeviceGraphics
        {
            get
            {
                using (CCWPreferencesDialog dlg = CCWPreferencesDialogUtility.GetPreferencesDialog())
                {
                    return dlg.ShowDeviceGraphics;
                }
            }
            set
            {
                // Setting a value equal to the current one still calls SaveSettingsToStorage,
                // because the setter does not compare old and new values.
                using (CCWPreferencesDialog dlg = CCWPreferencesDialogUtility.GetPreferencesDialog())
                {
                    dlg.ShowDeviceGraphics = value;
                    dlg.SaveSettingsToStorage();
                }
            }
        }
    }
}
