using Microsoft.VisualStudio.Shell;
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Text;
using System.Windows.Forms.Design;
using System.Resources;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Linq;

namespace SELDALOR.ShellInterop
{
    /// <summary>
    /// Returns Localized category based on resource and key, otherwise returns the English category
    /// </summary>
    class LocalizedCategoryAttribute : CategoryAttribute
    {
        public LocalizedCategoryAttribute(string value)
            : base(value)
        {
        }

        /// <summary>
        /// The base class calls this once per category name. An empty result from the preferences
        /// resources falls back to the key text itself as the category.
        /// </summary>
        protected override string GetLocalizedString(string value)
        {
            String localizedCategory = CCWPreferencesDialog.LocalizedString(value);
            if (String.IsNullOrEmpty(localizedCategory))
            {
                //return english
                return base.GetLocalizedString(value);
            }
            return localizedCategory;
        }
    }

    /// <summary>
    /// Mapper class for generating descriptions and names for preferences properties
    /// </summary>
    public class LocalizedPropertyDescriptor : PropertyDescriptor
    {
        private PropertyDescriptor basePropertyDescriptor;
        private string localizedName = "";
        private string localizedDescription = "";

        /// <summary>
        /// Wraps an existing descriptor. Everything except the display name and description is
        /// forwarded to it unchanged.
        /// </summary>
        public LocalizedPropertyDescriptor(PropertyDescriptor basePropertyDescriptor)
            : base(basePropertyDescriptor)
        {
            this.basePropertyDescriptor = basePropertyDescriptor;
        }

        /// <summary>
        /// Returns true if property value can be reset
        /// </summary>
        public override bool CanResetValue(object component)
        {
            return basePropertyDescriptor.CanResetValue(component);
        }

        /// <summary>
        /// Returns base component type
        /// </summary>
        public override Type ComponentType
        {
            get
            {
                return basePropertyDescriptor.ComponentType;
            }
        }

        /// <summary>
        /// Returns display name, triggers loading localized name from resource if originally empty
        /// </summary>
        public override string DisplayName
        {
            get
            {
                // An empty string means "not yet localized". A lookup that yields empty text is
                // retried on every read, because Localize fills both fields at once.
                if (String.IsNullOrEmpty(localizedName))
                {
                    // If first time trying to reference display name localize it, since they are
                    // 2 separate properties and we've already handled precaching the descriptions
                    // this should trigger localization of both.
                    Localize(ref localizedDescription, ref localizedName);
                }

                if (!String.IsNullOrEmpty(localizedName))
                {
                    return localizedName;
                }
                else
                {
                    // return empty display name if it couldn't be localized
                    return String.Empty;
                }
            }
        }

        /// <summary>
        /// Returns display description, triggers loading localized name from resource if originally empty
        /// </summary>
        public override string Description
        {
            get
            {
                // Same lazy rule as DisplayName: one Localize call fills both the name and the
                // description.
                if (String.IsNullOrEmpty(localizedDescription))
                {
                    // If first time trying to reference display description localize it, since they are
                    // 2 separate properties and we've already handled precaching the display names
                    // this should trigger localization of both.
                    Localize(ref localizedDescription, ref localizedName);
                }

                if (!String.IsNullOrEmpty(localizedDescription))
                {
                    return localizedDescription;
                }
                else
                {
                    // return empty description if it couldn't be localized
                    return String.Empty;
                }

            }
        }

        /// <summary>
        /// Returns property value
        /// </summary>
        public override object GetValue(object component)
        {
            return basePropertyDescriptor.GetValue(component);
        }

        /// <summary>
        /// States if property is readonly or read/write
        /// </summary>
        public override bool IsReadOnly
        {
            get
            {
                return basePropertyDescriptor.IsReadOnly;
            }
        }

        /// <summary>
        /// Returns name of the property
        /// </summary>
        public override string Name
        {
            get
            {
                return basePropertyDescriptor.Name;
            }
        }

        /// <summary>
        /// Returns the type of the property
        /// </summary>
        public override Type PropertyType
        {
            get
            {
                return basePropertyDescriptor.PropertyType;
            }
        }

        /// <summary>
        /// Resets the property value
        /// </summary>
        public override void ResetValue(object component)
        {
            basePropertyDescriptor.ResetValue(component);
        }

        /// <summary>
        /// Lets IDE know if property value needs to be sent locally or if IDE should handle it
        /// </summary>
        public override bool ShouldSerializeValue(object component)
        {
            return basePropertyDescriptor.ShouldSerializeValue(component);
        }

        /// <summary>
        /// Sets the property value
        /// </summary>
        public override void SetValue(object component, object value)
        {
            basePropertyDescriptor.SetValue(component, value);
        }


        /// <summary>
        /// Uses the resource properties to find the localized values for name and desc in the attributes of this property
        /// </summary>
        /// <param name="desc">Description, if it gets localized set, otherwise unchanged</param>
        /// <param name="name">Name, if it gets localized set, otherwise unchanged</param>
        private void Localize(ref string desc, ref string name)
        {
            // These are the indexing parameters 
            // for looking up the resource in the table  
            Type tableProvider = null;
            string nameProp = "";
            string descProp = "";
            // Both outputs are cleared first, so a failed lookup never leaves stale text from an
            // earlier call.
            desc = name = "";

            // Inspect the attributes.  
            foreach (Attribute attr in basePropertyDescriptor.Attributes)
            {
                if (attr.GetType().Equals(typeof(LocalizedPropertyAttribute)))
                {
                    // Found a LocalizedPropertyAttribute 
                    // Remember the table name provided by the attribute.  
                    nameProp = ((LocalizedPropertyAttribute)attr).Name;
                    descProp = ((LocalizedPropertyAttribute)attr).Description;
                    tableProvider = ((LocalizedPropertyAttribute)attr).Table;
                }
            }

            // Check to see that the resource information was obtained.  
            if ((tableProvider == null) ||
                (String.IsNullOrEmpty(nameProp)) ||
                (String.IsNullOrEmpty(descProp)))
            {
                throw new ArgumentNullException("Preferences Property Error");
            }

            // Ready to use the properties to get the localized values.  
            ResourceManager rm = new ResourceManager(tableProvider.FullName.ToString(),
                basePropertyDescriptor.ComponentType.Assembly);

            // If localized string is missing comeback to the original value.  
            try
            {
                string localized = rm.GetString(nameProp);
                name = localized != null ? localized : basePropertyDescriptor.DisplayName;
            }
            catch (MissingManifestResourceException)
            {
                string localized = null;
                name = localized != null ? localized : basePropertyDescriptor.DisplayName;
            }

            try
            {
                string localized = rm.GetString(descProp);
                desc = localized != null ? localized : basePropertyDescriptor.Description;
            }
            catch (MissingManifestResourceException)
            {
                string localized = null;
                desc = localized != null ? localized : basePropertyDescriptor.Description;
            }
        }
    }

    /// <summary>
    /// Attributes for properties indicating which resource to localize description from
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class LocalizedPropertyAttribute : Attribute
    {
        /// <summary>
        /// Basic constructor
        /// </summary>
        public LocalizedPropertyAttribute(string name)
        {
            Name = name;
        }

        /// <summary>
        /// Name of variable in resource table
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Description of variable in resource table
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Resource table where values are kept
        /// </summary>
        public Type Table { get; set; }
    }

    /// <summary>
    /// Custom options page for the application preferences.
    /// </summary>
    [ComVisible(true)]
    [Guid("22013780-A22F-4492-ACB9-C445D51E6F2B")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class CCWPreferencesDialog : DialogPage, ICustomTypeDescriptor
    {

        public const string CategoryName = "CCWApp";

        public const string Page1Name = "CCWPreferences";

        private PreferencesCtrl page;
        private string defaultProjectFolder_;

        /// <summary>
        /// Retrieves the singleton instance of the options page object
        /// </summary>
        private static CCWPreferencesDialog Instance { get; set; }
        static CCWPreferencesDialog()
        {
        }

        #region Private members

        private bool _uploadDatalogFilesToProjectPath = true;
        private bool _uploadRecipeFilesToProjectPath = true;
        /// <summary>
        /// Bounds for the communication timeout entered on the page, checked inclusively in
        /// OnDeactivate.
        /// </summary>
        private int CommunicationTimeoutMinRange = 300;
        private int CommunicationTimeoutMaxRange = 15000;
        #endregion

        /// <summary>
        /// CCW Preferences Options Mapper
        /// Used for presentation by Preferences control class 
        /// </summary>
        public CCWPreferencesDialog()
        {
            // Initialize here
            LatestFirmwareRevision = false;
            CipSymbolicGlobalVariables = true;
            CipSymbolicIOVariables = true;
            ShowQuickStart = true;
            ShowDeviceGraphics = true;
        }

        #region PreferencesWindow

        /// <summary>
        /// UI for custom window.
        /// </summary>
        [Editor(typeof(FolderNameEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [LocalizedProperty("ProjectFolder", Description = "PreferencesDescFolders", Table = typeof(PreferencesDialogResources))]
        [LocalizedCategory("PreferencesCatFolders")]
        #region DefaultProjectFolder
        public string DefaultProjectFolder
        {           
            get
            {
                // Null means not loaded. The registry is read once, and the setter keeps the field
                // and registry in step afterwards.
                if (defaultProjectFolder_ == null)
                {
                    defaultProjectFolder_ = AppRegUtils.DefaultNewProjectFolder;
                }
                return defaultProjectFolder_;
            }
            set
            {             
                // Need to replace special folders if present, otherwise file name will be invalid
                string correctedFileName = CCWPreferencesDialogUtility.ReplaceSpecialFolder(value);
                // Check if returned folder is writable
                if (FolderIsWriteable(correctedFileName))
                {
                    defaultProjectFolder_ = correctedFileName;
                    // Set the value to new folder path as registry value
                    AppRegUtils.DefaultNewProjectFolder = correctedFileName;
                }
                else
                {
                    string dialogText = String.Format(PreferencesDialogResources.PreferencesUnableToWrite,value);
                    System.Windows.Forms.MessageBox.Show(dialogText, "Connected Components Workbench", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                }

            }
        }
        #endregion

        [LocalizedProperty("LatestFirmwareRevision", Description = "PreferencesDescLatestRevision", Table = typeof(PreferencesDialogResources))]
        [LocalizedCategory("PreferencesCatLatestRevision")]
        /// <summary>
        /// UI for custom window.
        /// </summary>
        public bool LatestFirmwareRevision
        {
            get;
            set;
        }

        [LocalizedCategory("PreferencesShowQuickStart")]
        [LocalizedProperty("PreferencesShowQuickStartCaption", Description = "PreferencesShowQuickStartCaption", Table = typeof(PreferencesDialogResources))]
        public bool ShowQuickStart
        {
            get;
            set;
        }


        /// <summary>
        /// Device graphics shown in the device configuration header; set from that header.
        /// </summary>
        [Browsable(false)]
        public bool ShowDeviceGraphics
        {
            get;
            set;
        }
        
        /// <summary>
        /// UI for custom window.
        /// </summary>

        [LocalizedProperty("CipSymbolicGlobalVariables", Description = "PreferencesDescCipSymbolicGlobalVariables", Table = typeof(PreferencesDialogResources))]
        [System.ComponentModel.Browsable(false)]
        [LocalizedCategory("PreferencesCatCipSymbolic")]
        public bool CipSymbolicGlobalVariables
        {
            get;
            set;
        }

        /// <summary>
        /// UI for custom window.
        /// </summary>
        [Browsable(false)]
        [LocalizedCategory("PreferencesCatCipSymbolic")]
        [LocalizedProperty("CipSymbolicIOVariables", Description = "PreferencesDescCipSymbolicIOVariables", Table = typeof(PreferencesDialogResources))]
        public bool CipSymbolicIOVariables
        {
            get;
            set;
        }
        #endregion

        /// <summary>
        /// UI for custom window.
        /// </summary>
        [LocalizedProperty("PreferencesUploadFileCaption", Description="PreferencesUploadFileCaption", Table = typeof(PreferencesDialogResources))]
        [LocalizedCategory("PreferencesDatalog")]
        public bool UploadDatalogFilesToProject
        {
            // Each read reloads from the registry, so the field only mirrors the last value read
            // or written.
            get
            {
                _uploadDatalogFilesToProjectPath = AppRegUtils.UploadDatalogFilesToProject;
                return _uploadDatalogFilesToProjectPath;
            }
            set
            {
                _uploadDatalogFilesToProjectPath = value;
                // Set the value of upload to project as registry value
                AppRegUtils.UploadDatalogFilesToProject = value;
            }

        }

        private string defaultDatalogFolder_;
        private string defaultRecipeFolder_;
        private string datalogfolderHierarchy_;
        private int communicationTimeout_;

        /// <summary>
        /// UI for custom window.
        /// </summary>
        [LocalizedCategory("PreferencesDatalog")]
        [LocalizedProperty("PreferencesCustomPath", Description = "PreferencesCustomPath", Table = typeof(PreferencesDialogResources))]
        [Editor(typeof(FolderNameEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string DatalogFolderPath
        {
            get
            {
                // Loaded from the registry on first read only. Later registry changes made
                // elsewhere are not seen.
                if (defaultDatalogFolder_ == null)
                {
                    defaultDatalogFolder_ = AppRegUtils.DatalogFolderPath;
                }
                return defaultDatalogFolder_;
            }
            set
            {
                // Special folders are expanded and stored without a write check; OnDeactivate
                // validates only when the path box is visible.
                string CorrectedPath = CCWPreferencesDialogUtility.ReplaceSpecialFolder(value);
                defaultDatalogFolder_ = CorrectedPath;
                AppRegUtils.DatalogFolderPath = CorrectedPath;
            }
        }

        /// <summary>
        /// UI for custom window.
        /// </summary>
        [LocalizedProperty("PreferencesUploadFileCaption", Description="PreferencesUploadFileCaption", Table = typeof(PreferencesDialogResources))]
        [LocalizedCategory("PreferencesRecipe")]
        public bool UploadReceipeFilesToProject
        {
            // Like the data-log option, every read reloads the registry value.
            get
            {
                _uploadRecipeFilesToProjectPath = AppRegUtils.UploadRecipeFilesToProject;

                return _uploadRecipeFilesToProjectPath;
            }
            set
            {
                _uploadRecipeFilesToProjectPath = value;
                // Set the value of upload to project as registry value
                AppRegUtils.UploadRecipeFilesToProject = value;

            }

        }

        /// <summary>
        /// UI for custom window.
        /// </summary>
        [LocalizedProperty("PreferencesCustomPath", Description="PreferencesCustomPath", Table = typeof(PreferencesDialogResources))]
        [Editor(typeof(FolderNameEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [LocalizedCategory("PreferencesRecipe")]
        public string RecipeFolderPath
        {
            get
            {
                if (defaultRecipeFolder_ == null)
                {
                    defaultRecipeFolder_ = AppRegUtils.RecipeFolderPath;
                }
                return defaultRecipeFolder_;
            }
            set
            {
                // Stored without a write check, like the data-log path.
                string ValidFolderPath = CCWPreferencesDialogUtility.ReplaceSpecialFolder(value);

                defaultRecipeFolder_ = ValidFolderPath;
                AppRegUtils.RecipeFolderPath = ValidFolderPath;
            }
        }


        public string DatalogfolderHierarchy
        {
            get
            {
                // Null means not loaded. The setter stores the value as given, with no
                // special-folder expansion.
                if (datalogfolderHierarchy_ == null)
                {
                    datalogfolderHierarchy_ = AppRegUtils.DatalogFolderHierarchy;
                }
                return datalogfolderHierarchy_;
            }
            set
            {
                datalogfolderHierarchy_ = value;
                AppRegUtils.DatalogFolderHierarchy = value;
            }
        }

        /// <summary>
        /// Communication timeout maintain at preferences
        /// </summary>
        public int CommunicationTimeout
        {
            get
            {
                // Zero marks "not loaded", so a stored value of 0 makes every read go back to the
                // registry.
                if (communicationTimeout_ == 0)
                {
                    communicationTimeout_ = AppRegUtils.CommunicationTimeout;
                }
                return communicationTimeout_;
            }
            set
            {
                communicationTimeout_ = value;
                AppRegUtils.CommunicationTimeout = value;
            }
        }

        #region Locale support for description resource strings
        /// <summary>
        /// Read a string for to current ui culture.
        /// </summary>
        /// <returns>Localized string or empty string for no localization.</returns>
        public static string LocalizedString(string key)
        {
            // This is the name of the resource file 
            // with the design time properties table, the description 
            // and the display name for the properties.  
            string[] resources =
            {
                typeof(PreferencesDialogResources).FullName.ToString()
            };

            foreach (var resource in resources)
            {
                // Ready to use the properties to get the localized values.  
                ResourceManager rm = new ResourceManager(
                    resource,
                    typeof(PreferencesDialogResources).Assembly);

                string localized = null;
                // A missing resource set is treated like a missing key and yields an empty string
                // instead of an exception.
                try
                {
                    localized = rm.GetString(key);
                }
                catch (MissingManifestResourceException)
                {
                }
                if (!String.IsNullOrEmpty(localized))
                {
                    return localized;
                }
            }

            return String.Empty;
        }
        #endregion

        /// <summary>
        /// Checks if directory is writeable
        /// </summary>      
        /// <param name="fileName">Directory path</param>
        /// <returns>True or faLse</returns>
        private bool FolderIsWriteable(string fileName)
        {
            DirectoryInfo folderInfo = null;
            // Malformed paths, such as ones with invalid characters, make the constructor throw;
            // that counts as not writeable.
            try
            {               
                folderInfo = new DirectoryInfo(fileName); 
            }
            catch (Exception)
            {
                return false;
            }

            if (folderInfo != null && folderInfo.Exists)
            {
                if (Permission.HasWritePermissions(folderInfo.FullName))
                {
                    // Get the security settings of folder specified
                    var AccessRules = File.GetAccessControl(fileName).GetAccessRules(true, true, typeof(SecurityIdentifier)); 
      
                    // Find out roles user is part of
                    var groups = WindowsIdentity.GetCurrent().Groups;
                    string sidCurrentUser = WindowsIdentity.GetCurrent().User.Value;

                    // Loop through the access control rules to see if user is denied permission to alter target folder
                    if (AccessRules.OfType<FileSystemAccessRule>().Any(r => (groups.Contains(r.IdentityReference) ||
                                                                               r.IdentityReference.Value == sidCurrentUser) &&
                                                                               r.AccessControlType == AccessControlType.Deny &&
                                                                               ((r.FileSystemRights & FileSystemRights.WriteData) == FileSystemRights.WriteData)))
                    {
                        return false;
                    }
                    // Check if user is allowed folder write permission
                    return AccessRules.OfType<FileSystemAccessRule>().Any(r => (groups.Contains(r.IdentityReference) ||
                                                                                 r.IdentityReference.Value == sidCurrentUser) &&
                                                                                 r.AccessControlType == AccessControlType.Allow &&
                                                                                 ((r.FileSystemRights & FileSystemRights.WriteData) == FileSystemRights.WriteData));
                }
                return false;
            }
            // Folder doesn't exist, don't allow a user to save path to registry that doesn't exist
           return false;
        }

        #region DialogPage implementation for localization

        /// <summary>
        /// Override binding of dialog page
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        protected override System.Windows.Forms.IWin32Window Window
        {
            // Every read builds a new control bound to this page. page always refers to the most
            // recent one, which OnDeactivate reads from.
            get
            {
                // Here we bind dialog page with the UserControl which we have desgined
                page = new PreferencesCtrl(this);
                return page;
            }
        }

        /// <summary>
        /// This function gets called when user press on Apply button
        /// </summary>
        /// <param name="e"> cancel Event Argument</param>
        protected override void OnDeactivate(CancelEventArgs e)
        {
            base.OnDeactivate(e);

            // page is set only once Window has been read; before the control exists there is
            // nothing to copy.
            if (page != null)
            {
                // Only copy the values to properties when the values are changed by user
                // and not a default value

                //DefaultProjectFolder
                if (!DefaultProjectFolder.Equals(page.DefaultFolderTextBox.Text, StringComparison.OrdinalIgnoreCase))
                {
                    // Validate may create the folder after asking the user. Only then does the
                    // setter's writeability check pass.
                    if (Validate(page.DefaultFolderTextBox.Text) == true)
                    {
                        DefaultProjectFolder = page.DefaultFolderTextBox.Text;
                    }
                    else
                    {
                        page.Focus();
                        page.DefaultFolderTextBox.Focus();
                        page.DefaultFolderTextBox.SelectAll();
                        e.Cancel = true;
                        return;
                    }
                }

                //DatalogFolderPath
                if (!DatalogFolderPath.Equals(page.CustomPathDlTxt.Text, StringComparison.OrdinalIgnoreCase))
                {
                    // A hidden custom-path box skips validation, but its text is still copied when
                    // it differs from the stored path.
                    if (page.CustomPathDlTxt.Visible)
                    {
                        if (Validate(page.CustomPathDlTxt.Text) == false)
                        {
                            page.CustomPathDlTxt.Focus();
                            page.CustomPathDlTxt.SelectAll();
                            e.Cancel = true;
                            return;
                        }
                    }
                    DatalogFolderPath = page.CustomPathDlTxt.Text;
                }

                //RecipeFolderPath
                if (!RecipeFolderPath.Equals(page.CustomPathRcTxt.Text, StringComparison.OrdinalIgnoreCase))
                {
                    if (page.CustomPathRcTxt.Visible)
                    {
                        if (Validate(page.CustomPathRcTxt.Text) == false)
                        {
                            page.CustomPathRcTxt.Focus();
                            page.CustomPathRcTxt.SelectAll();
                            e.Cancel = true;
                            return;
                        }
                    }
                    RecipeFolderPath = page.CustomPathRcTxt.Text;
                }

                string timeoutmessage = null;
                // An empty, non-numeric or out-of-range entry sets a message. Any message cancels
                // deactivation and shows the error.
                if (page.timeoutTxt.Text.Equals(string.Empty))
                {
                    timeoutmessage = PreferencesDialogResources.CommunicationTimeoutEmptyMessage;
                }
                else
                {
                    int communication_timeout;
                    string communication_timeout_text = page.timeoutTxt.Text.ToString();
                    if (int.TryParse(communication_timeout_text, out communication_timeout))
                    {
                        // The allowed range is inclusive: 300 and 15000 are accepted, 299 and
                        // 15001 are not.
                        if (communication_timeout < CommunicationTimeoutMinRange || communication_timeout > CommunicationTimeoutMaxRange)
                        {
                            timeoutmessage = PreferencesDialogResources.CommunicationTimeoutRangeMessage;
                        }
                        else
                        {
                            CommunicationTimeout = communication_timeout;
                        }
                    }
                    else
                    {
                        timeoutmessage = PreferencesDialogResources.CommunicationTimeoutInvalidValue;
                    }
                }

                if(!String.IsNullOrEmpty(timeoutmessage))
                {
                    e.Cancel = true;                    
                    ShowTimeOutErrorMessage(timeoutmessage);
                }
            }
        }
        private void ShowTimeOutErrorMessage(string message)
		{
            // The box has only an OK button, so focus and selection return to the timeout field
            // whenever it closes normally.
            if (System.Windows.Forms.DialogResult.OK == System.Windows.Forms.MessageBox.Show(message, PreferencesDialogResources.ApplicationTitle, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error))
            {
                page.timeoutTxt.Focus();
                page.timeoutTxt.SelectAll();
            }
        }


        /// <summary>
        /// Validates directory path with proper error messges
        /// </summary>
        /// <param name="FileName"> Input Directory path </param>
        /// <returns>true/false</returns>
        private bool Validate(string FileName)
        {
            string ErrorMessage = ValidatePath(FileName);

            if (ErrorMessage != string.Empty)
            {
                // The missing-folder case is recognised by comparing message text, so it depends
                // on ValidatePath returning exactly this resource string.
                if (ErrorMessage.Equals(PreferencesDialogResources.PreferencesFolderNotExistErrorMessage))
                {
                    // If the folder specified doesn't exist, prompt user if they wish to created the specified folder.
                    if (System.Windows.Forms.DialogResult.OK == System.Windows.Forms.MessageBox.Show(ErrorMessage, "Connected Components Workbench", System.Windows.Forms.MessageBoxButtons.OKCancel, System.Windows.Forms.MessageBoxIcon.Warning))
                    {
                        System.IO.DirectoryInfo folderInfo = null;
                        try
                        {
                            // CreateDirectory also creates missing parent folders. An existing
                            // folder is not an error.
                            folderInfo = Directory.CreateDirectory(FileName);

                            if (folderInfo == null)
                            {
                                System.Windows.Forms.MessageBox.Show(String.Format(PreferencesDialogResources.PreferencesFolderCantCreateErrorMessage, FileName), "Connected Components Workbench", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                            }
                        }
                        catch (Exception)
                        {
                            System.Windows.Forms.MessageBox.Show(String.Format(PreferencesDialogResources.PreferencesFolderCantCreateErrorMessage, FileName), "Connected Components Workbench", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                            return false;
                        }
                        // Folder successful created
                        return true;
                    }
                    // Don't create the folder
                    return false;
                }

                System.Windows.Forms.MessageBox.Show(ErrorMessage, "Connected Components Workbench", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                return false;
            }
            return true;
        }


        /// <summary>
        /// Validates directory path with proper error messges
        /// </summary>
        /// <param name="fileName"> Input Directory path </param>
        /// <returns>error message for appropriate error else string Empty</returns>
        private string ValidatePath(string fileName)
        {
            System.IO.DirectoryInfo folderInfo = null;

            // Check if the input file name is not in proper syntax
            if (fileName == string.Empty)
            {
                return PreferencesDialogResources.PreferencesFolderEmptyErrorMessage;
            }
            try
            {
                // A bare name such as "Projects" has an empty directory part and is rejected.
                // Invalid characters throw and get the same message.
                if (Path.GetDirectoryName(fileName) == string.Empty)
                {
                    return PreferencesDialogResources.PreferencesFolderIncorrectFolderErrorMessage;
                }
            }
            catch (Exception)
            {
                return PreferencesDialogResources.PreferencesFolderIncorrectFolderErrorMessage;
            }
            // Get the directory info from the Absolute directory path string
            try
            {
                folderInfo = new DirectoryInfo(fileName);
            }
            catch (Exception)
            {
                return PreferencesDialogResources.PreferencesFolderIncorrectFolderErrorMessage;
            }

            if (folderInfo != null && folderInfo.Exists)
            {
                // Check whether we have write permission for this directory or a file
                if (!Permission.HasWritePermissions(folderInfo.FullName))
                {
                    // Write Protected
                    return PreferencesDialogResources.PreferencesFolderWriteProtectErrorMessage;
                }
            }
            else
            {
                // Check if the directory is on a network Server
                if (Permission.IsDefaultPathOnNetwork(fileName))
                {
                    return PreferencesDialogResources.PreferencesFolderInaccessibleNetworkMessage;
                }

                // The Specified Folder doesn't exist
                return PreferencesDialogResources.PreferencesFolderNotExistErrorMessage;
            }
            return string.Empty;
        }

        #endregion

        #region ICustomTypeDescriptorImplementation

        public String GetClassName()
        {
            return TypeDescriptor.GetClassName(this, true);
        }

        public AttributeCollection GetAttributes()
        {
            return TypeDescriptor.GetAttributes(this, true);
        }

        public String GetComponentName()
        {
            return TypeDescriptor.GetComponentName(this, true);
        }

        public TypeConverter GetConverter()
        {
            return TypeDescriptor.GetConverter(this, true);
        }

        public EventDescriptor GetDefaultEvent()
        {
            return TypeDescriptor.GetDefaultEvent(this, true);
        }

        public PropertyDescriptor GetDefaultProperty()
        {
            return TypeDescriptor.GetDefaultProperty(this, true);
        }

        public object GetEditor(Type editorBaseType)
        {
            return TypeDescriptor.GetEditor(this, editorBaseType, true);
        }

        public EventDescriptorCollection GetEvents(Attribute[] attributes)
        {
            return TypeDescriptor.GetEvents(this, attributes, true);
        }

        public EventDescriptorCollection GetEvents()
        {
            return TypeDescriptor.GetEvents(this, true);
        }
        private PropertyDescriptorCollection localizedProps;

        public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            if (localizedProps == null)
            {
                PropertyDescriptorCollection baseProps = TypeDescriptor.GetProperties(this, attributes, true);
                localizedProps = new PropertyDescriptorCollection(null);

                // The collection is built once and cached, so whichever attribute filter arrives
                // on the first call decides the contents; later calls get the same collection
                // whatever attributes they pass.
                foreach (PropertyDescriptor prop in baseProps)
                {
                    // Every property is wrapped so the property grid asks
                    // LocalizedPropertyDescriptor for names and descriptions. Each wrapped
                    // property therefore needs a LocalizedPropertyAttribute, or reading its
                    // DisplayName or Description throws.
                    localizedProps.Add(new LocalizedPropertyDescriptor(prop));
                }
            }

            return localizedProps;
        }

        public PropertyDescriptorCollection GetProperties()
        {
            if (localizedProps == null)
            {
                PropertyDescriptorCollection baseProps = TypeDescriptor.GetProperties(this, true);
                localizedProps = new PropertyDescriptorCollection(null);

                foreach (PropertyDescriptor prop in baseProps)
                {
                    localizedProps.Add(new LocalizedPropertyDescriptor(prop));
                }
            }

            return localizedProps;
        }

        public object GetPropertyOwner(PropertyDescriptor pd)
        {
            // The page itself owns every wrapped property, so edits reach this instance's setters
            // and the registry.
            return this;
        }
        #endregion
    }
}
