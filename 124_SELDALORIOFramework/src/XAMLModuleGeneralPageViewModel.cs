/*
 * Supplies the read-only strings, visibility flags and link commands that a module's general
 * information page binds to. Every value is computed again on each read from the
 * IModuleConfigPageMgr passed to the constructor. Captions come from the shared Resource strings
 * or from the manager's own resource manager, and company details come from its CompanyInfo. The
 * link commands open the support, contact or website entry through Process.Start and log failures
 * instead of throwing. When the vendor ID equals GalveTraID, every link, separator, logo and
 * company-name flag is false, and a fixed caption replaces the vendor name.
 */
using System;
using System.Text;
using System.Windows.Input;
using System.Diagnostics;
using System.IO;
using System.Threading;
using log4net;
using SELDALOR.IOFramework.Globalization;

namespace SELDALOR.IOFramework
{
    public class XAMLModuleGeneralPageViewModel
    {
        #region Fields
        private static readonly ILog logger_ = LogManager.GetLogger(typeof(XAMLModuleGeneralPageViewModel));
        /// <summary>
        /// Vendor ID that hides all company links and branding on the page and swaps the vendor
        /// name for the VendorNameJaltaTroCaption resource.
        /// </summary>
        private const int GalveTraID = 1;
        /// <summary>
        /// Source of every value on the page. Most members check it for null and fall back to an
        /// empty string or false.
        /// </summary>
        private IModuleConfigPageMgr moduleConfigPageMgr;
        #endregion

        #region Constructor
        public XAMLModuleGeneralPageViewModel(IModuleConfigPageMgr mgr)
        {
            moduleConfigPageMgr = mgr;
        }
        #endregion

        #region Propterties

        public string ModuleTypeValue
        {
            get
            {
                return this.FormatModuleTypeInfo();
            }
        }

        public string ModuleVendorValue
        {
            get
            {
                return GetVendorName();
            }
        }

        public string ModuleDesValue
        {
            get
            {
                return this.GetModuleDes();
            }
        }
        public string DisplayModuleSlotValue
        {
            get
            {
                return GetDisplayModuleSlotValue();
            }
        }
        public string ModuleRevValue
        {
            get
            {
                return GetModuleRevsionValue();
            }
        }

        public string ModuleImage
        {
            get
            {
                return GetModuleImage();
            }
        }

        public bool IsWebsiteLinkShown
        {
            get
            {
                return CanWebsiteLinkCommandExecute() && !IsGalveTra();
            }
        }

        public bool IsContactLinkShown
        {
            get
            {
                return CanContactLinkCommandExecute() && !IsGalveTra();
            }
        }

        public bool IsSupportLinkShown
        {
            get
            {
                return CanSupportLinkCommandExecute() && !IsGalveTra();
            }
        }

        /// <summary>
        /// Shown only when both the website and the contact link are available. For example, a
        /// website with a blank contact gives false.
        /// </summary>
        public bool IsWebLinkSeperatorShown
        {
            get
            {
                return CanWebsiteLinkCommandExecute() && CanContactLinkCommandExecute() && !IsGalveTra();
            }
        }

        /// <summary>
        /// Shown only when support is available together with contact or website. Support plus
        /// website gives true, while support alone gives false.
        /// </summary>
        public bool IsContactSeperatorShown
        {
            get
            {
                if (CanSupportLinkCommandExecute())
                {
                    return (CanContactLinkCommandExecute() || CanWebsiteLinkCommandExecute()) && !IsGalveTra();
                }
                return false;
            }
        }

        public bool IsCompanyLogoShown
        {
            get
            {
                return CanCompanyLogoShown() && !IsGalveTra();
            }
        }

        /// <summary>
        /// Logo and name work as alternatives: the name shows whenever the logo can't, such as when
        /// no path is set or the file is missing. For GalveTraID both are false.
        /// </summary>
        public bool IsCompanyNameShown
        {
            get
            {
                return !CanCompanyLogoShown() && !IsGalveTra();
            }
        }

        /// <summary>
        /// Each read creates a new LinkCommand that pairs the open action with its matching
        /// availability check.
        /// </summary>
        public ICommand SupportLinkClicked
        {
            get
            {
                return new LinkCommand(SupportLinkCommandExecute, CanSupportLinkCommandExecute);
            }
        }

        public ICommand ContactLinkClicked
        {
            get
            {
                return new LinkCommand(ContactLinkCommandExecute, CanContactLinkCommandExecute);
            }
        }

        public ICommand WebsiteLinkClicked
        {
            get
            {
                return new LinkCommand(WebsiteLinkCommandExecute,CanWebsiteLinkCommandExecute);
            }
        }

        #endregion

        #region Private Functions
        /// <summary>
        /// Returns the configured logo path as it stands, without the file-exists test that
        /// CanCompanyLogoShown applies.
        /// </summary>
        private string GetModuleImage()
        {
            if (moduleConfigPageMgr == null)
            {
                return string.Empty;
            }

            if (moduleConfigPageMgr.CompanyInfo == null)
            {
                return string.Empty;
            }

            return moduleConfigPageMgr.CompanyInfo.CompanyLogo;
        }

        private bool IsGalveTra()
        {
            if (moduleConfigPageMgr.VendorID == GalveTraID)
                return true;
            return false;
        }

        /// <summary>
        /// Does nothing without a manager or CompanyInfo. Otherwise it hands the support string to
        /// Process.Start to open, and any exception, such as a blank value or a target that can't
        /// be opened, is logged.
        /// </summary>
        private void SupportLinkCommandExecute()
        {
            if (moduleConfigPageMgr == null)
            {
                return;
            }

            if (moduleConfigPageMgr.CompanyInfo == null)
            {
                return;
            }

            try
            {
                Process.Start(moduleConfigPageMgr.CompanyInfo.CompanySupportInfo);
            }
            catch(Exception e)
            {
                logger_.ErrorFormat("Support link can not be shown: {0}", e.Message);
            }
        }

        /// <summary>
        /// The null checks in CanLinkCommandExecute run first, so CompanyInfo is only read when it
        /// exists. Null, empty or whitespace text makes the link unavailable.
        /// </summary>
        private bool CanSupportLinkCommandExecute()
        {
            return CanLinkCommandExecute() && !string.IsNullOrWhiteSpace(moduleConfigPageMgr.CompanyInfo.CompanySupportInfo);
        }

        private void ContactLinkCommandExecute()
        {
            if (moduleConfigPageMgr == null)
            {
                return;
            }

            if (moduleConfigPageMgr.CompanyInfo == null)
            {
                return;
            }

            try
            {
                Process.Start(moduleConfigPageMgr.CompanyInfo.CompanyContactInfo);
            }
            catch (Exception e)
            {
                logger_.ErrorFormat("Contact link can not be shown: {0}", e.Message);
            }
        }

        private bool CanContactLinkCommandExecute()
        {
            return CanLinkCommandExecute() && !string.IsNullOrWhiteSpace(moduleConfigPageMgr.CompanyInfo.CompanyContactInfo);
        }

        private void WebsiteLinkCommandExecute()
        {
            if (moduleConfigPageMgr == null)
            {
                return;
            }

            if (moduleConfigPageMgr.CompanyInfo == null)
            {
                return;
            }

            try
            {

                Process.Start(moduleConfigPageMgr.CompanyInfo.CompanyWebsite);
            }
            catch (Exception e)
            {
                logger_.ErrorFormat("Website link can not be shown: {0}", e.Message);
            }
        }

        private bool CanWebsiteLinkCommandExecute()
        {
            return CanLinkCommandExecute() && !string.IsNullOrWhiteSpace(moduleConfigPageMgr.CompanyInfo.CompanyWebsite);
        }

        /// <summary>
        /// Also requires the logo path to name an existing file, so a configured but missing logo
        /// falls back to showing the company name.
        /// </summary>
        private bool CanCompanyLogoShown()
        {
            return CanLinkCommandExecute() && !string.IsNullOrWhiteSpace(moduleConfigPageMgr.CompanyInfo.CompanyLogo) && File.Exists(moduleConfigPageMgr.CompanyInfo.CompanyLogo);
        }

        /// <summary>
        /// Shared guard behind every availability check and the logo check.
        /// </summary>
        private bool CanLinkCommandExecute()
        {
            return moduleConfigPageMgr != null && moduleConfigPageMgr.CompanyInfo != null;
        }

        /// <summary>
        /// Description serves as a resource key, looked up in the current thread's UI culture. A
        /// ResourceMgr that isn't an IXAMLModuleResourceMgr gives an empty description.
        /// </summary>
        private string GetModuleDes()
        {
            if (moduleConfigPageMgr == null)
            {
                return string.Empty;
            }
            var mgr = moduleConfigPageMgr.ResourceMgr as IXAMLModuleResourceMgr;
            
            if (mgr == null)
            {
                return string.Empty;
            }

            return mgr.GetString(moduleConfigPageMgr.Description, Thread.CurrentThread.CurrentUICulture);
        }

        private string GetVendorName()
        {
            if (moduleConfigPageMgr == null)
            {
                return string.Empty;
            }

            // The fixed caption takes precedence over whatever VendorName the manager reports.
            if (moduleConfigPageMgr.VendorID == GalveTraID)
            {
                return Resource.VendorNameJaltaTroCaption;
            }

            return moduleConfigPageMgr.VendorName;
        }

        /// <summary>
        /// Module types not listed return an empty string, which makes FormatModuleTypeInfo fall
        /// back to the unknown-module caption.
        /// </summary>
        private string GetModuleTypeName()
        {
            if (moduleConfigPageMgr == null)
            {
                return string.Empty;
            }

            switch ((ModuleType)moduleConfigPageMgr.ModuleType)
            {
                case ModuleType.EMBEDDED_DEVICE:
                    return SELDALOR.IOFramework.Globalization.Resource.ModuleCatalogEmbTypeCaption;

                case ModuleType.EXPANSION_DEVICE:
                    return SELDALOR.IOFramework.Globalization.Resource.ModuleCatalogExpTypeCaption;

                case ModuleType.UMP_REMOTE_DEVICE: // UPM
                    return SELDALOR.IOFramework.Globalization.Resource.ModuleCatalogUPMTypeCaption;

                default:
                    return string.Empty;
            }
        }

        private string GetProductTypeName()
        {
            if (moduleConfigPageMgr == null)
            {
                return string.Empty;
            }

            switch ((ProductType)moduleConfigPageMgr.ProdType)
            {
                case ProductType.PRODUCT_TYPE_GENERIC:
                    return SELDALOR.IOFramework.Globalization.Resource.ModuleCategoryGeneric;

                case ProductType.PRODUCT_TYPE_DIGITAL:
                    return SELDALOR.IOFramework.Globalization.Resource.ModuleCategoryDigital;

                case ProductType.PRODUCT_TYPE_ANALOG:
                    return SELDALOR.IOFramework.Globalization.Resource.ModuleCategoryAnalog;

                case ProductType.PRODUCT_TYPE_COMMS:
                    return SELDALOR.IOFramework.Globalization.Resource.ModuleCategoryComms;

                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Puts the product caption before the module caption. For example, captions P and M give
        /// "P M", and if either is blank the whole value becomes CatalogMgrUnknownModule.
        /// </summary>
        private string FormatModuleTypeInfo()
        {
            string moduleTypeName = GetModuleTypeName();
            string productTypeName = GetProductTypeName();

            if (!string.IsNullOrWhiteSpace(moduleTypeName) && !string.IsNullOrWhiteSpace(productTypeName))
            {
                return string.Format("{0} {1}", productTypeName, moduleTypeName);
            }


            return SELDALOR.IOFramework.Globalization.Resource.CatalogMgrUnknownModule;
        }

        /// <summary>
        /// Only the major part of CurrentRevision is shown, as produced by
        /// Utilities.GetMajorRevsionValue.
        /// </summary>
        private string GetModuleRevsionValue()
        {
            if (moduleConfigPageMgr == null)
            {
                return string.Empty;
            }

            return Utilities.GetMajorRevsionValue(moduleConfigPageMgr.CurrentRevision);
        }

        /// <summary>
        /// Adds one to the slot ID for display, so ID 0 shows as "1".
        /// </summary>
        private string GetDisplayModuleSlotValue()
        {
            return (moduleConfigPageMgr.GetModuleSlotId() + 1).ToString();
        }

        #endregion
    }
}
