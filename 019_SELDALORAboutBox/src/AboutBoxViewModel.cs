/*
 * Builds the read-only data an about window shows and copies it as text. Product name, title and
 * edition come from the shell's registry root, and the version from the product version helper.
 * User and company come from a fixed registry key, and the serial number from a native export.
 * Catalog providers supply a component tree, which is flattened into one list. Each constructor
 * sets product info, then license info, then components. The copy command exists only if component
 * gathering finished without an exception.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using Microsoft.Win32;
using SELDALOR.ActivationPkg;
using SELDALOR.CatalogPackage;
using SELDALOR.CatalogService;
using SELDALOR.Core.Globalization;
using SELDALOR.Logger;
using SELDALOR.ProductVersion;
using TorvaZa.ConnectedComponentsWorkbench.CCWUtilities;
using ZalveLia.Acf.Core.Shell;

namespace SELDALOR.AboutBox
{
    internal class AboutBoxViewModel : INotifyPropertyChanged
    {
        #region Private Fields

        /// <summary>
        /// Holds the component tree flattened depth-first, with each entry's depth kept in
        /// ComponentLevel.
        /// </summary>
        private ObservableCollection<Component> componentInfo = new ObservableCollection<Component>();
        /// <summary>
        /// Subkey under the local machine hive that holds the installed user name and company.
        /// </summary>
        private const string UserInfoBase = @"SOFTWARE\Fenlevio Automation\CCW\UserInfo";
        /// <summary>
        /// Product web address that CopyInfo writes into the copied text, after the version line.
        /// </summary>
        private const string CCWProductWebsite = @"http://products.example/programmable-controllers/connected-components-workbench-software";
        private const string DefaultLongTitle = "Connected Components Workbench";

        /// <summary>
        /// MethodInfo.GetCurrentMethod() runs in the static initializer, so its DeclaringType is
        /// this class and the logger is keyed to it.
        /// </summary>
        private static CCWLogger logger = CCWLogger.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        #endregion

        #region DllImports

        /// <summary>
        /// Returns a pointer to an ANSI string; SetLicenseInfo converts it and frees it.
        /// </summary>
        [DllImport("FTASecurityClient.dll")]
        static extern IntPtr GetSerialNumber();

        #endregion

        #region Constructor/Destructor

        /// <summary>
        /// Never reads the product registry, so Version and ProductEdition stay null and only the
        /// name and title use the built-in default.
        /// </summary>
        public AboutBoxViewModel()
        {
            this.ProductName = DefaultLongTitle;
            this.WindowTitle = string.Format(AboutBoxRes.AboutBoxTitleCaption, DefaultLongTitle);
            this.SetLicenseInfo();
            this.SetComponentInfo();
        }

        /// <summary>
        /// If the registry gives no AppName, WindowTitle, ProductName, ProductEdition and Version
        /// all stay null.
        /// </summary>
        public AboutBoxViewModel(IAcfShell shellService)
        {
            this.SetProductInfo(shellService);
            this.SetLicenseInfo();
            this.SetComponentInfo();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Assigned only at the end of a successful SetComponentInfo, and stays null if gathering
        /// threw.
        /// </summary>
        public System.Windows.Input.ICommand CopyInfoCommand { get; set; }
        
        public string WindowTitle { get; private set; }

        public string ProductName { get; private set; }

        public string ProductEdition { get; private set; }

        public string Version { get; private set; }

        public string LicensedUserName { get; private set; }

        public string LicensedOrganizationName { get; private set; }

        public string SerialNumber { get; private set; }

        public Uri SupportURL
        {
            get
            {
                // A new Uri is built from the resource on every read, and it throws if that text
                // is not an absolute URI.
                return new Uri(AboutBoxRes.AboutBoxSupportLinkCaption, UriKind.Absolute);
            }
        }

        public bool IsDeveloperEdition
        {
            get
            {
                // Read on every access, and also used by SetProductInfo to pick the edition
                // caption.
                return FeatureMatrix.IsDeveloperEditionInstall;
            }
        }

        public ObservableCollection<Component> ComponentInfo
        {
            get
            {
                return componentInfo;
            }
        }

        #endregion

        #region INPC Implementation

        /// <summary>
        /// PropertyChanged event handler for clients to register with to get notified when a property of this
        /// instance changed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Notifies clients registered with PropertyChanged event.
        /// </summary>
        /// <param name="propertyName"></param>
        protected void NotifyPropertyChanged(string propertyName)
        {
            // The handler is copied to a local first, so an unsubscribe between the null check and
            // the call cannot leave a null delegate to invoke.
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                PropertyChangedEventArgs args = new PropertyChangedEventArgs(propertyName);
                handler(this, args);
            }
        }

        #endregion


        public void CopyInfo()
        {
            StringBuilder buffer = new StringBuilder();

            #region Product information

            buffer.AppendLine(this.ProductName);

            // String concatenation turns a null Version or ProductEdition into empty text, so with
            // the parameterless constructor the line ends in " - ".
            string versionInfo = AboutBoxRes.AboutBoxVersionCaption + " " + this.Version + " - " + this.ProductEdition;

            buffer.AppendLine(versionInfo);

            buffer.AppendLine(CCWProductWebsite);

            buffer.AppendLine(AboutBoxRes.AboutBoxCopyRightCaption);

            buffer.AppendLine(AboutBoxRes.AboutBoxAllrightsCaption);

            buffer.AppendLine();

            #endregion

            #region Component information

            buffer.AppendLine(AboutBoxRes.AboutBoxInstalledComponentsCaption);

            foreach (Component item in this.ComponentInfo)
            {
                // Component.ToString already ends with a newline, so AppendLine adds a blank line
                // between components.
                buffer.AppendLine(item.ToString());
            }

            System.Windows.Clipboard.SetText(buffer.ToString(), System.Windows.TextDataFormat.UnicodeText);
            #endregion
        }

        private void SetProductInfo(IAcfShell shellService)
        {
            // A missing key leaves every product field unset, and the using block disposes the key
            // when done.
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(shellService.LocalRegistryRoot))
            {
                if (key != null)
                {
                    // Window title should be taken from AppName key from product registry
                    string productName = key.GetValue(@"AppName") as string;

                    // AppName key should not be empty, and then only we set other information field.
                    if (!string.IsNullOrEmpty(productName))
                    {
                        // Overall it is product name: <Connected Components Workbench>.
                        this.WindowTitle = string.Format(AboutBoxRes.AboutBoxTitleCaption, productName);

                        // Product name
                        this.ProductName = productName;


                        // Edition and Platform
                        if (this.IsDeveloperEdition)
                        {
                            // The edition caption is chosen only when AppName is present.
                            this.ProductEdition = AboutBoxRes.AboutBoxDeveloperEditionCaption;
                        }
                        else
                        {
                            this.ProductEdition = AboutBoxRes.AboutBoxStandardEditionCaption;
                        }
                    }

                    // Version
                    if (!string.IsNullOrEmpty(productName))
                    {
                        this.Version = CCWProductVersion.GetVersion();
                    }
                }
            }
        }

        private void SetLicenseInfo()
        {
            // Get License Information

            const string UserNameKeyName = "Name";
            const string CompanyKeyName = "Company";

            // This key is not in a using block; it is closed only on the branch where it was
            // found.
            RegistryKey licenseInfoKey = Registry.LocalMachine.OpenSubKey(UserInfoBase);
            if (licenseInfoKey != null)
            {
                this.LicensedUserName = licenseInfoKey.GetValue(UserNameKeyName).ToString();
                this.LicensedOrganizationName = licenseInfoKey.GetValue(CompanyKeyName).ToString();
                licenseInfoKey.Close();
            }

            // Grab the serial number for the license file
            IntPtr serialPtr = GetSerialNumber();
            // The string is copied into managed memory before the native buffer is released with
            // the COM task allocator.
            this.SerialNumber = Marshal.PtrToStringAnsi(serialPtr);
            Marshal.FreeCoTaskMem(serialPtr);
        }

        private void SetComponentInfo()
        {
            // Any exception is logged with its message and swallowed. Components already added
            // stay in the list, and CopyInfoCommand stays null.
            try
            {
                // Gather component details.
                CcwCatalogManager catalogManager = new CcwCatalogManager();

                IHelpAbout o;

                // Only providers that implement IHelpAbout contribute, and each item they return
                // becomes a root at level 0.
                foreach (var catalog in from c in catalogManager.CatalogProviders
                                        where c is IHelpAbout
                                        select c)
                {
                    o = (IHelpAbout)catalog;

                    foreach (var item in o.GetHelpAboutInformation())
                    {
                        this.AddComponent(0, item);
                    }
                }

                this.CopyInfoCommand = new CopyInfoCommand(this);
            }
            catch (Exception es)
            {
                logger.ErrorFormat("Error while gathering IHelpAboutInformation from CcwCatalogManager {0}.", es.Message);
                return;
            }
        }

        /// <summary>
        /// Adds the item, then recurses into its subcomponents. Example: root A with children B and
        /// C, where B has child D, gives the list A(0), B(1), D(2), C(1).
        /// </summary>
        private void AddComponent(int componentLevel, IHelpAboutInformation item)
        {
            this.componentInfo.Add(new Component()
            {
                Name = item.Name,
                ComponentLevel = componentLevel,
                Url = item.Url,
                Copyright = item.Copyright,
                FullVersion = item.Version
            });

            foreach (var subItem in item.SubcomponentHelpAboutInformation)
            {
                AddComponent(componentLevel + 1, subItem);
            }
        }
    }
}
