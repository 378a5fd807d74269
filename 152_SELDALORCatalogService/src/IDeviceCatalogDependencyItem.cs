/*
 * Pairs a dependency key string with a browser item dependency.
 */
using BRIROTO.Comm;

namespace SELDALOR.CatalogService
{
    public interface IDeviceCatalogDependencyItem
    {
        string ItemDependencyKey { get; }

        BrowserItemDependency BrowserItemDependency { get; }
    }
}
