using System;
using System.Collections.Generic;

namespace SELDALOR.CatalogService
{
    /// <summary>
    /// Interface describing help about information
    /// </summary>
    public interface IHelpAboutInformation
    {
        /// <summary>
        /// Name of item being displayed
        /// </summary>
        string Name { get; }
        
        /// <summary>
        /// Copyright of item being displayed
        /// </summary>
        string Copyright { get; }
        
        /// <summary>
        /// version of this object being displayed.
        /// NOT THE VERSION OF THE ACTUAL LIBRARY asking this mehtod.
        /// for that use reflection to get that informaiton, we will provide library storing this object version via another method that we can override.
        /// </summary>
        Version Version { get; }
        
        /// <summary>
        /// url which should be navigated to when being clicked on.
        /// </summary>
        Uri Url { get; }
        
        ///<summary> 
        /// used for recursive listing of objects update informaitons.
        /// The heirarchy of how we recursive call looks like this:
        ///  BasicExpansionNodeGroup --> IEnumerable<DeviceCataglogitem> --> IEnumerable<DeviceCatalogNode> ---> IEnumerable<HelpAboutInformation>
        /// |
        /// V
        /// IEnumerable<DeviceCatalogItem>--> IEnumerable<DeviceCatalogNode> ---> IEnumerable<HelpAboutInformation>
        /// |
        /// V
        /// IEnumerable<BasicExpansionNodeGroup>--> IEnumerable<DeviceCataglogitem> --> IEnumerable<DeviceCatalogNode> ---> IEnumerable<HelpAboutInformation> --> etc...
        ///</summary>
        IEnumerable<IHelpAboutInformation> SubcomponentHelpAboutInformation { get; }
    }
}
