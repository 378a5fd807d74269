/*
 * Immutable holder for one catalog entry's name, category, description and icon, all fixed in the
 * constructor and exposed through read-only properties to satisfy the catalog info interface.
 */
using System.Drawing;

namespace SELDALOR.IOFramework
{
    public class ModuleCatalogInfo : SELDALOR.IOFramework.IModuleCatalogInfo
    {
        private readonly string catalogName;
        private readonly SELDALOR.IOFramework.Categories category;
        private readonly string description;
        private readonly Image icon;

        /// <summary>
        /// Arguments are stored as given with no null checks, so a null name or icon comes back
        /// unchanged from the getters.
        /// </summary>
        public ModuleCatalogInfo(string catalogName, SELDALOR.IOFramework.Categories category, string desc, Image icon)
        {
            this.catalogName = catalogName;
            this.category = category;
            this.description = desc;
            this.icon = icon;
        }

        public string CatalogName
        {
            get { return this.catalogName; }
        }

        public Categories Category
        {
            get { return this.category; }
        }

        public string Description
        {
            get { return this.description; }
        }

        public Image ModuleIcon
        {
            get { return this.icon; }
        }
    }
}
