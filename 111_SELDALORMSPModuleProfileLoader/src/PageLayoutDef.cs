/*
 * One feature page's layout definition: layout, config data definition, page name, help topic, an
 * ID, and whether it is embedded in the general page. All six values are set once in the
 * constructor and held in readonly fields, so they cannot change after construction.
 */
using System;
using SELDALOR.MSP.ModuleProfileLoader.Base;

namespace SELDALOR.MSP.ModuleProfileLoader
{
    class PageLayoutDef : IPageLayoutDef
    {
        /// <summary>
        /// Values are stored exactly as given; no argument is checked for null or empty.
        /// </summary>
        public PageLayoutDef(string featurePageLayout, string configDataDef, 
            bool embededInGeneralPage, string featurePageName, string helpTopic, Guid featurePageId)
        {
            this.featurePageLayout = featurePageLayout;
            this.configDataDef = configDataDef;
            this.embededInGeneralPage = embededInGeneralPage;
            this.featurePageName = featurePageName;
            this.helpTopic = helpTopic;
            this.featurePageId = featurePageId;
        }

        #region IPageLayoutDef Members

        public string FeaturePageLayout
        {
            get { return featurePageLayout; }
        }

        public string ConfigDataDef
        {
            get { return configDataDef; }
        }

        public bool EmbededInGeneralPage
        {
            get { return embededInGeneralPage; }
        }

        public string FeaturePageName
        {
            get { return featurePageName; }
        }

        public string HelpTopic
        {
            get { return helpTopic; }
        }

        public Guid FeaturePageID
        {
            get { return featurePageId; }
        }

        #endregion

        #region Private members

        private readonly string featurePageLayout;
        private readonly string configDataDef;
        private readonly bool embededInGeneralPage;
        private readonly string featurePageName;
        private readonly string helpTopic;
        /// <summary>
        /// Guid is a value type, so FeaturePageID returns a copy of this value.
        /// </summary>
        private readonly Guid featurePageId;
        #endregion
    }
}
