/*
 * Read-only description of one catalog entry: its category and name, an image, an untyped data
 * payload and an associated type.
 */
using System;
using System.Drawing;

namespace SELDALOR.CatalogService
{
    public interface IDeviceCatalogItem
    {
        #region Commands

        #endregion

        #region Properties

        string Category { get; }

        string Name { get; }

        Image Image { get; }

        Object CatalogItemData { get; }

        Type CamType { get; }

        #endregion
    }
}
