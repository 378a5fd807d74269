/*
 * Holds one device catalog entry: category, name, image, associated data and a type. All are set
 * once by the public constructor and exposed only through read-only getters, returned exactly as
 * passed in.
 */
using System;
using System.Drawing;

namespace SELDALOR.CatalogService
{
    public class DeviceCatalogItem:IDeviceCatalogItem
    {
        string _strCategory = null;
        string _strName = null;
        Image _image = null;
        object _catalogItemData = null;
        Type _camType = null;

        public DeviceCatalogItem(string strCategory, string strName, Image image, object catalogItemData, Type camType)
        {
            _strCategory = strCategory;
            _strName = strName;
            _image = image;
            _catalogItemData = catalogItemData;
            _camType = camType;
        }

        /// <summary>
        /// For derived types; the fields are private, so every property stays null.
        /// </summary>
        protected DeviceCatalogItem()
        {
        }

        public string Category
        {
            get
            {
                return _strCategory;
            }
        }

        public string Name
        {
            get
            {
                return _strName;
            }
        }

        public Image Image
        {
            get
            {
                return _image;
            }
        }

        public object CatalogItemData
        {
            get
            {
                return _catalogItemData;
            }
        }

        public Type CamType
        {
            get
            {
                return _camType; 
            }
        }
    }
}
