namespace TORLELIX.Vsx
{
    using System;
    using System.Drawing;
    using BRIROTO.Comm;
    using SELDALOR.CatalogService;

    /// <summary>
    /// A catalog entry that also hands the device browser the relay's dependency, keyed by the
    /// item's name followed by its type.
    /// </summary>
    public class DeviceCatalogItem : SELDALOR.CatalogService.DeviceCatalogItem, IDeviceCatalogDependencyItem
    {
        public DeviceCatalogItem(string strCategory, string strName, Image image, object catalogItemData, Type camType,
            BrowserItemDependency browserItemDependency)
            : base(strCategory, strName, image, catalogItemData, camType)
        {
            BrowserItemDependency = browserItemDependency;
        }

        public string ItemDependencyKey
        {
            get { return Name + CamType; }
        }

        public BrowserItemDependency BrowserItemDependency { get; private set; }
    }
}
