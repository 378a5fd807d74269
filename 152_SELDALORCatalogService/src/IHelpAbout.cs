using System.Collections.Generic;

namespace SELDALOR.CatalogService
{
    /// <summary>
    /// Optional contract for a catalog to supply about-box entries; returning null means none
    /// apply.
    /// </summary>
    public interface IHelpAbout
    {
        ///<summary>
        /// Whoever implements this function, if called SHALL return IHelpAboutInformation if i ever cast you to this type (IHelpAbout)
        ///otherwise if it does not apply they shall return null
        ///this only applies to catalog service - now replaces catalog about-info-provider
        ///</summary>
        IEnumerable<IHelpAboutInformation> GetHelpAboutInformation();
    }
}
