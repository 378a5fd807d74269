namespace SELDALOR.CatalogService
{
    /// <summary>
    /// Optional text a catalog item supplies for its details view.
    /// </summary>
    public interface IDeviceCatalogDescriptionItem
    {
        /// <summary>
        /// this is what catalogdetailsviewcontrol's will get
        /// </summary>
        string Description { get; }
    }
}
