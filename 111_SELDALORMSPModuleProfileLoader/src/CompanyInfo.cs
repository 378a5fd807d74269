/*
 * Keeps four company strings, passed to the constructor, in private backing fields. Only
 * CompanyLogo can be changed afterwards; the website, contact and support values stay as
 * constructed.
 */
using SELDALOR.MSP.ModuleProfileLoader.Base;

namespace SELDALOR.MSP.ModuleProfileLoader
{
    internal class CompanyInfo : ICompanyInfo
    {
        private string companyLogo;

        private string companyWebsite;

        private string companyContactInfo;

        private string companySupportInfo;

        public CompanyInfo(string companyLogo, string companyWebsite, string companyContactInfo, string companySupportInfo)
        {
            this.companyLogo = companyLogo;
            this.companyWebsite = companyWebsite;
            this.companyContactInfo = companyContactInfo;
            this.companySupportInfo = companySupportInfo;
        }

        /// <summary>
        /// This is the one writable property. Assigning it replaces the field its getter returns.
        /// </summary>
        public string CompanyLogo 
        {
            get
            {
                return companyLogo;
            }

            set
            {
                companyLogo = value;
            }
        }

        /// <summary>
        /// These getters have no setter, so the values fixed in the constructor are the only ones
        /// ever returned.
        /// </summary>
        public string CompanyWebsite 
        {
            get
            {
                return companyWebsite;
            }
        }

        public string CompanyContactInfo 
        {
            get
            {
                return companyContactInfo;
            }
        }

        public string CompanySupportInfo 
        {
            get
            {
                return companySupportInfo;
            }
        }
    }
}
