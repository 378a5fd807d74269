/*
 * Module built by the XAML loader: the base info parts plus the feature page definitions and a
 * product description ID.
 */
using System.Collections.Generic;
using SELDALOR.MSP.ModuleProfileLoader.Base.ModuleInfoInterface;
using SELDALOR.MSP.ModuleProfileLoader.Base;

namespace SELDALOR.MSP.ModuleProfileLoader.ModuleInfo
{
    class XamlModule : ModuleBase, 
        IXamlModule
    {
        #region IXamlModule Members

        public List<IFeaturePageDef> FeaturePages
        {
            get;
            internal set;
        }

        public string ProductDescriptionId
        {
            get;
            internal set;
        }

        #endregion
    }
}
