using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace SELDALOR.CatalogService
{
    public class HelpAboutInformation : IHelpAboutInformation
    {
        private ReadOnlyCollection<IHelpAboutInformation> m_roHelpAboutInformation;
        private List<String> m_details = new List<String>();
        private List<IHelpAboutInformation> m_helpAboutInformation = new List<IHelpAboutInformation>();

        public HelpAboutInformation(string name, string copyright, Version version, Uri url)
        {
            if (string.IsNullOrEmpty(name))
            {
                string m = "name must have valid text";
                throw new ArgumentException(m);
            }

            if (copyright == null) 
            {
                copyright = string.Empty;
            }

            if (version == null) 
            {
                throw new ArgumentNullException("version");
            }

            this.Name = name;
            this.Copyright = copyright;
            this.Version = version;
            this.Url = url;
          
            // The wrapper is a live view over the list, so entries added later by Add or AddRange
            // show up through SubcomponentHelpAboutInformation without exposing the list itself.
            this.m_roHelpAboutInformation = new ReadOnlyCollection<IHelpAboutInformation>(this.m_helpAboutInformation);
        }

        #region Methods
        public string Name { get; private set; }

        public string Copyright { get; private set; }

        public Version Version { get; private set; }

        public Uri Url { get; private set; }

        public IEnumerable<IHelpAboutInformation> SubcomponentHelpAboutInformation
        {
            get { return this.m_roHelpAboutInformation; }
        }

        public void Add(IHelpAboutInformation subcomponentHelpAbout)
        {
            this.m_helpAboutInformation.Add(subcomponentHelpAbout);
        }

        public void AddRange(IEnumerable<IHelpAboutInformation> subcomponentHelpAbouts)
        {
            this.m_helpAboutInformation.AddRange(subcomponentHelpAbouts);
        }
        #endregion
    }
}
