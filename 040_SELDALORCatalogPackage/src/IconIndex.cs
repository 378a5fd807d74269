namespace SELDALOR.CatalogPackage
{
    /// <summary>
    /// Indexes of the folder icons in the catalog tree's image list (LoadCatalog adds them first).
    /// </summary>
    internal enum IconIndex
    {
        ClosedFolderIcon = 0,
        OpenFolderIcon = 1
    }
}
