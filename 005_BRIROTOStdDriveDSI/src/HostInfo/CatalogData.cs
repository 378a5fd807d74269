/*
 * Catalog entry with a name, a multidrive flag and an icon chosen from embedded resources by a
 * reference string.
 */
using System;
using System.Drawing;


namespace BRIROTO.StdDrive.DSI.HostInfo
{
    public class CatalogData
    {
        #region Properties
        public string Name { get; private set; }
        public Image Icon { get; private set; }
        public Boolean IsMultidrive { get; private set; }
        #endregion


        #region Constructor
        public CatalogData(string name, string iconRef, Boolean isMultidrive)
        {
            this.Name = name;
            this.IsMultidrive = isMultidrive;

            // Only the two known references map to a resource image; any other string, including
            // null, leaves Icon null.
            switch (iconRef)
            {
                case "22CommMultiDrive":
                    this.Icon = BRIROTO.StdDrive.DSI.Properties.Resources.MultiDrive;
                    break;
                case "520MultiDrive":
                    this.Icon = BRIROTO.StdDrive.DSI.Properties.Resources.MultiDrive_520;
                    break;
                default:
                    this.Icon = null;
                    break;
            }
        }
        #endregion
    }
}
