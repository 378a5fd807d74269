using SELDALOR.CatalogService;
using SELDALOR.IOFramework.Properties;
using System;
using System.Drawing;
using SELDALOR.IOFramework.Globalization;
using SELDALOR.Micro800.Globalization;

namespace SELDALOR.IOFramework
{
    /// <summary>
    /// Stores relevant user's product module information
    /// </summary>
    public class CCWModuleCatalogItem : IDeviceCatalogItem, IComparable<CCWModuleCatalogItem>
    {
        /// <summary>
        /// Specifies the category path separator.
        /// </summary>
        private const string categorySeparator = "/";
        /// <summary>
        /// Initializes a new instance of the <see cref="SELDALOR.IOFramework.CCWModuleCatalogItem"/> class.
        /// </summary>
        public CCWModuleCatalogItem(IModuleCatalogInfo module)
        {
            Name = module.CatalogName;
            Image = module.ModuleIcon;
            string category = ShellAndIFRes.DeviceCatalogControllersCaption;
            // Expansion is tested before Proprietary, so a module carrying both flags is filed
            // under expansion I/O. Within each branch, the order of the tests decides which flag
            // wins; for example, Analog beats Digital.
            if ((module.Category & Categories.Expansion) == Categories.Expansion)
            {
                category = category + categorySeparator + Resource.ModuleCatalogExpIO;
                if ((module.Category & Categories.AnalogIO) == Categories.AnalogIO)
                {
                    category = category + categorySeparator + Resource.ModuleCategoryAnalog;
                }
                else if ((module.Category & Categories.DigitalIO) == Categories.DigitalIO)
                {
                    category = category + categorySeparator + Resource.ModuleCategoryDigital;
                }
                else
                {
                    category = category + categorySeparator + Resource.ModuleCategoryOther;
                }
            }
            else if((module.Category & Categories.Proprietary) == Categories.Proprietary)
            {
                category = category + categorySeparator + Resource.ModuleCatalogUPM;
                if ((module.Category & Categories.AnalogIO) == Categories.AnalogIO)
                {
                    category = category + categorySeparator + Resource.ModuleCategoryAnalog;
                }
                else if ((module.Category & Categories.Network) == Categories.Network)
                {
                    category = category + categorySeparator + Resource.ModuleCategoryComms;
                }
                else if ((module.Category & Categories.DigitalIO) == Categories.DigitalIO)
                {
                    category = category + categorySeparator + Resource.ModuleCategoryDigital;
                }
                else if ((module.Category & Categories.Specialty) == Categories.Specialty)
                {
                    category = category + categorySeparator + Resource.ModuleCategorySpecialty;
                }
                else
                {
                    category = category + categorySeparator + Resource.ModuleCategoryOther;
                }
            }
            else
            {
                // Any category without the Expansion or Proprietary flag is rejected. The
                // catalog's item builder catches this and leaves the module out.
                throw new InvalidProgramException("Unsupported catalog item: module.Category");
            }

            Category = category;
            catalogItemData_ = module;
            // FullName joins the path with "/". For example, category "A/B/C" and name "N" give
            // "A/B/C/N". The catalog sorts items on this value.
            FullName = Category + categorySeparator + Name;
        }
        /// <summary>
        /// Gets or sets the name of the full.
        /// </summary>
        /// <value>
        /// The name of the full.
        /// </value>
        public string FullName { get; set; }

        #region IDeviceCatalogItem Members

        /// <summary>
        /// Gets the type of the CAM.
        /// </summary>
        /// <value>The type of the cam.</value>
        public Type CamType
        {
            get { return typeof(CCWModuleCatalog); }
        }
        /// <summary>
        /// store catalog item data
        /// </summary>
        private IModuleCatalogInfo catalogItemData_;

        /// <summary>
        /// Gets the catalog item data.
        /// </summary>
        /// <value>The catalog item data.</value>
        public Object CatalogItemData
        {
            get
            {
                return catalogItemData_;
            }
            private set
            {
                // A value that is not an IModuleCatalogInfo is stored as null.
                catalogItemData_ = value as IModuleCatalogInfo;
            }
        }

        /// <summary>
        /// Gets the category.
        /// </summary>
        /// <value>The category.</value>
        public String Category { get; private set; }
        /// <summary>
        /// Gets the image associated with the device type in this catalog item.
        /// 16 * 16
        /// </summary>
        /// <value>The image.</value>
        public Image Image { get; private set; }
        /// <summary>
        /// Gets the name of this catalog item.
        /// </summary>
        /// <value>The name.</value>
        public String Name { get; private set; }

        #endregion

        #region IComparable Members

        public int CompareTo(CCWModuleCatalogItem other)
        {
            // A null item sorts before every non-null item.
            if (other == null)
                return 1;
            if (Object.ReferenceEquals(this, other))
                return 0;
            // The comparison ignores case and culture, so "a/x" and "A/X" compare equal.
            return string.Compare(this.FullName, other.FullName,
               StringComparison.InvariantCultureIgnoreCase);
        }

        #endregion
    }
}
