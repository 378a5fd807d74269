/*
 * Holds one feature-page definition: a catalog name, a firmware OS version range given as a
 * minimum and a maximum Version, and the page layouts that belong to it. All four values are set
 * once in the constructor and are exposed only through read-only properties.
 */
using System;
using System.Collections.Generic;
using SELDALOR.MSP.ModuleProfileLoader.Base;

namespace SELDALOR.MSP.ModuleProfileLoader
{
    public class FeaturePageDef : IFeaturePageDef
    {
        public FeaturePageDef(string catalogName, Version fwOSMin, Version fwOSMax, IList<IPageLayoutDef> featurePages)
        {
            this.catalogName_ = catalogName;
            this.fwOSMin_ = fwOSMin;
            this.fwOSMax_ = fwOSMax;
            // The list reference is stored as given, so later changes the caller makes to that
            // list show through FeaturePages.
            this.featurePages_ = featurePages;
        }
        #region IFeaturePageDef Members

        public string CatalogName
        {
            get { return this.catalogName_; }
        }

        public Version FWOSMin
        {
            get { return this.fwOSMin_; }
        }

        public Version FWOSMax
        {
            get { return this.fwOSMax_; }
        }

        public IList<IPageLayoutDef> FeaturePages
        {
            get { return this.featurePages_; }
        }

        #endregion

        #region Members

        private string catalogName_;
        private Version fwOSMin_;
        private Version fwOSMax_;
        private IList<IPageLayoutDef> featurePages_;
        
        #endregion
    }
}
