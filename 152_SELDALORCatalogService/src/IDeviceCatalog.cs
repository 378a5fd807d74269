/*
 * Contract for a catalog source that lists its items. It builds content from a chosen item, from a
 * communication connection once CanCreateFromCommResponse accepts it, or from any object and type.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using BRIROTO.Comm;

namespace SELDALOR.CatalogService
{
    public interface IDeviceCatalog
    {
        #region Commands

        #endregion

        #region Methods

        List<IDeviceCatalogItem> GetCatalogItems();

        void CreateFromCatalogItem(IDeviceCatalogItem catalogItem);

        bool CanCreateFromCommResponse(BRIROTO.Comm.CommConnection commResponseData);

        void CreateFromCommResponse(BRIROTO.Comm.CommConnection commResponseData);

        void CreateFromObject(Object o, Type type);
        #endregion

        #region Properties

        Type CamType { get; }

        #endregion
    }
}
