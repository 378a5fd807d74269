using System.Globalization;
using SELDALOR.MSP.XamlConfig.Base;

namespace SELDALOR.IOFramework
{
    /// <summary>
    /// Enhanced implementation of IModuleResourceMgr specific for
    /// XAML-based plugins.
    /// </summary>
    public interface IXAMLModuleResourceMgr : IModuleResourceMgr
    {
        /// <summary>
        /// Gets the string resource with the specified resource identification
        /// and the given resource used for specified locale.
        /// </summary>
        /// <param name="id">The identification consists of resource
        /// name prefixed by profile GUID
        /// e.g. "ModuleInfo_Description",
        /// "{d40deac9-4f14-4504-95ec-62ed55d349c6}_ModuleInfo_Description"</param>
        /// <param name="ci">The ClutureInfo pointer.</param>
        /// <returns>string resource if existed, null otherwise.</returns>
        string GetString(string id, CultureInfo ci);

        /// <summary>
        /// Gets the embedded resources.
        /// </summary>
        /// <returns>The embedded resoruces.</returns>
        IPkgResMgr GetPkgResManager();
    }
}
