/*
 * Holds a device's catalog ID, picture and overlay regions, all resolved through the DeviceImages
 * singleton at construction. The constructor maps the catalog ID to an image name, loads the
 * image, and parses each OverlayRegion element under that name's regions element. A missing image
 * mapping is logged as an error and thrown, while a missing regions element is only logged at
 * debug level. The static GetDeviceIcon forwards to the singleton without creating an instance.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Reflection;
using System.Xml.Linq;
using SELDALOR.Logger;
using SELDALOR.UI.Framework;
using TorvaZa.ConnectedComponentsWorkbench.Utilities;


namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata
{
    public class DeviceImage
    {   
        #region Public Members

        public string CatalogID {get; private set;}
        public Image Image {get; private set;}
        /// <summary>
        /// Stays null, not empty, when the image name has no overlay-regions element, so callers
        /// must check for null before use.
        /// </summary>
        public IList<OverlayRegion> OverlayRegions {get; private set;}

        /// <summary>
        /// Get a flattened, photo-realistic icon for the specified CIP catalog ID.
        /// </summary>
        public static Image GetDeviceIcon(string catalogID)
        {
            return DeviceImages.Instance.GetDeviceIcon(catalogID);
        }
        #endregion

        #region Protected and Private Members
        /// <summary>
        /// Links the catalog ID to its overlay-regions entry, since several IDs may share one image
        /// name.
        /// </summary>
        protected string ImageName {get; private set;}

        private static CCWLogger logger;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private static CCWLogger Logger
        {
            get
            {
                // Created lazily on first use; the getter's declaring type is DeviceImage, so
                // entries are attributed to DeviceImage even when a ControllerImage is being
                // built.
                if (null == logger)
                    logger = CCWLogger.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);
                return logger;
            }
        }

        protected DeviceImage(string catalogID)
        {
            Utility.VerifyParamNotNullOrEmpty(catalogID, "catalogID");
            CatalogID = catalogID;

            // An ID absent from DeviceImageMap skips all loading and ends in an exception, so no
            // instance exists with a null ImageName.
            if (DeviceImages.Instance.DeviceImageMap.ContainsKey(catalogID))
            {
                ImageName = DeviceImages.Instance.DeviceImageMap[catalogID];
                Image = DeviceImages.Instance.GetDeviceImage(catalogID);

                // A key whose value is null is treated the same as a missing key by the null check
                // below.
                XElement overlayRegionsElement = null;
                if (DeviceImages.Instance.OverlayRegions.ContainsKey(ImageName))
                    overlayRegionsElement = DeviceImages.Instance.OverlayRegions[ImageName];
                if (null != overlayRegionsElement)
                {
                    OverlayRegions = new List<OverlayRegion>();
                    // Descendants searches every depth, so nested OverlayRegion elements are
                    // included, in document order.
                    foreach (XElement element in overlayRegionsElement.Descendants("OverlayRegion"))
                    {
                        var region = new OverlayRegion(element);
                        OverlayRegions.Add(region);
                    }
                }
                else
                {
                    var noRegionsMsg = string.Format("No overlay regions defined for image name '{0}'.  (Missing ImageOverlayRegion element?)", ImageName);
                    Logger.DebugFormat(noRegionsMsg);
                }
            }
            else
            {
                var msg = string.Format("No device-to-image mapping defined for catalog ID '{0}'.  (Missing DeviceImageMap element?)", catalogID);
                Logger.ErrorFormat(msg);
                // The message is logged before throwing, so the failure is recorded even if the
                // caller swallows the exception.
                throw new ApplicationException(msg);
            }
        }
        #endregion
    }
}
