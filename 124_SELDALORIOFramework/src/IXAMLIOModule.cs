namespace SELDALOR.IOFramework
{
    using System.Collections.Generic;
    using SELDALOR.MSP.ModuleProfileLoader.Base;

    /// <summary>
    /// Implemented by XAML Plugin module.
    /// </summary>
    public interface IXAMLIOModule : IIOModuleEx
    {
        /// <summary>
        /// Gets the location where the module profile is located.
        /// </summary>
        string ModuleProfilePath
        {
            // Folder or file location from which the XAML module profile was loaded.
            get;
        }

        /// <summary>
        /// Gets the feature pages if supported.
        /// </summary>
        List<IFeaturePageDef> FeaturePages
        {
            // Extra feature pages declared by the profile.
            get;
        }
    }
}
