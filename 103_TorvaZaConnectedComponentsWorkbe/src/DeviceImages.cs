/*
 * Loads the embedded DeviceImages XML once into a singleton and builds two lookups from it:
 * catalog ID to image resource name, and image name to its overlay-region element. Catalog IDs are
 * then turned into images or icons through the resource manager. The XML is parsed by a field
 * initializer before the private constructor runs both loaders, so a malformed document or a
 * missing map element fails while the type is initialized.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using SELDALOR.Micro800.Globalization;
using System.Xml.Linq;

namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata
{
    /// <summary>
    /// Singleton to provide access to embedded device images.
    /// </summary>
    internal class DeviceImages
    {
        #region Constructor

        static DeviceImages()
        {
            // Runs once, on first use of the type; an exception thrown by either loader surfaces
            // as a TypeInitializationException, and the type stays unusable for the rest of the
            // process.
            Instance = new DeviceImages();
        }

        public static DeviceImages Instance { get; private set; }

        #endregion

        #region Private members

        private Dictionary<string, string> deviceImageMap = new Dictionary<string, string>();

        private Dictionary<string, XElement> overlayRegions = new Dictionary<string, XElement>();

        /// <summary>
        /// Field initializers run before the constructor body, so the XML is already parsed when
        /// LoadDeviceImageMap and LoadOverlayRegions read it.
        /// </summary>
        private XElement root = XElement.Parse(DataAndMetadataRes.DeviceImages);

        #endregion

        #region Constructor

        private DeviceImages()
        {
            this.LoadDeviceImageMap();
            this.LoadOverlayRegions();
        }

        #endregion

        #region Public members

        public IDictionary<string, string> DeviceImageMap
        {
            get { return this.deviceImageMap; }
        }

        public IDictionary<string, XElement> OverlayRegions
        {
            get { return this.overlayRegions; }
        }

        public Image GetDeviceImage(string catalogID)
        {
            return this.LoadImage(catalogID, false);
        }

        public Image GetDeviceIcon(string catalogID)
        {
            // Falls back to the full-size image when no icon resource exists for the catalog ID.
            return this.LoadImage(catalogID, true) ?? this.LoadImage(catalogID, false);
        }

        #endregion

        #region Private methods

        private void LoadDeviceImageMap()
        {
            // Read all device image maps
            XElement deviceImageMaps = this.root.Element("DeviceImageMaps");
            if (deviceImageMaps != null)
            {
                IEnumerable<XElement> allMaps = deviceImageMaps.Descendants("DeviceImageMap");
                foreach (XElement map in allMaps)
                {
                    XAttribute catalogAttr = map.Attribute("catalogID");
                    XAttribute imageAttr = map.Attribute("image");
                    if (catalogAttr == null || imageAttr == null)
                    {
                        // Every map entry needs both attributes. A repeated catalogID also throws,
                        // because Dictionary.Add rejects duplicate keys.
                        throw new System.ApplicationException("Missing 'catalogID' or 'image' attribute in DeviceImageMap element.");
                    }
                    this.DeviceImageMap.Add(catalogAttr.Value, imageAttr.Value);
                }
            }
            else
            {
                throw new System.ApplicationException("Could not find DeviceImageMaps element in DeviceImages.xml.");
            }
        }

        private void LoadOverlayRegions()
        {
            // Descendants finds region elements at any depth. An element without an image
            // attribute throws on .Value, and two elements with the same image make Add throw.
            IEnumerable<XElement> allRegions = this.root.Descendants("ImageOverlayRegions");
            foreach (XElement reg in allRegions)
            {
                this.OverlayRegions.Add(reg.Attribute("image").Value, reg);
            }
        }

        private Image LoadImage(string catalogID, bool isIcon)
        {
            if (string.IsNullOrWhiteSpace(catalogID))
            {
                // Null, empty or whitespace IDs return null without a lookup, as do IDs missing
                // from the map.
                return null;
            }

            Image image = null;
            if (this.DeviceImageMap.ContainsKey(catalogID))
            {
                string resName = this.DeviceImageMap[catalogID];
                if (isIcon)
                {
                    // Icons are stored under the mapped name plus _ICO: a catalog ID mapped to IMG
                    // is looked up as IMG_ICO.
                    resName += "_ICO";
                }
                // A missing resource, or one that is not an Image, yields null through the as
                // cast.
                image = DataAndMetadataRes.ResourceManager.GetObject(resName) as Image;
                if (image != null)
                {
                    // The Tag records both keys for tracing, e.g. "X (IMG_ICO)" for catalog X.
                    image.Tag = string.Format("{0} ({1})", catalogID, resName);
                }
            }
            return image;
        }

        #endregion Private methods
    }
}
