/*
 * Caches one controller image per catalog ID, created on first request only when the ID matches a
 * name in SuperTDB.ControllerProductIDs. Get checks the cache, then the product list, and only
 * then constructs and stores a new instance; the base constructor loads the picture and overlay
 * regions before this class repeats the product check. The public accessors pick overlay regions
 * by category and, for ports, by subcategory.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorvaZa.ConnectedComponentsWorkbench.Utilities;
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
using SELDALOR.UI.Framework;

namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata
{
    public class ControllerImage : DeviceImage
    {
        #region Public Members

        /// <summary>
        /// Returns null for a null or empty ID and for an ID outside the controller product list;
        /// otherwise returns the cached instance, so repeated calls with the same ID give the same
        /// object.
        /// </summary>
        public static ControllerImage Get(string catalogID)
        {        
            ControllerImage controllerImg = null;
            if (!String.IsNullOrEmpty( catalogID ))
            {
                if (ControllerImages.ContainsKey(catalogID))
                {
                    controllerImg = ControllerImages[catalogID];
                }
                else if (SuperTDB.ControllerProductIDs.Any<CIPProductID>(c => c.Name == catalogID))
                {
                    controllerImg = new ControllerImage(catalogID);
                    ControllerImages.Add(catalogID, controllerImg);
                }
            }
           return controllerImg;  
        }
        
        /// <summary>
        /// Each access filters OverlayRegions again; the results are not stored.
        /// </summary>
        public IList<OverlayRegion> PluginOverlays {get {return OverlayRegions.OfCategory("plugin");}}
        public IList<OverlayRegion> LEDOverlays {get {return OverlayRegions.OfCategory("LED"); }}
        public OverlayRegion SerialPortOverlay {get {return OverlayRegions.FirstOfCategory("port", "serial");}}
        public OverlayRegion USBPortOverlay { get { return OverlayRegions.FirstOfCategory("port", "USB"); } }
        public OverlayRegion EthernetPortOverlay { get { return OverlayRegions.FirstOfCategory("port", "Ethernet"); } }
        public OverlayRegion LCDOverlay { get { return OverlayRegions.FirstOfCategory("LCD"); } }
        #endregion

        #region Protected and Private Members
        /// <summary>
        /// Private, so instances come only from Get. The base constructor runs first, so an ID with
        /// no image mapping fails there with ApplicationException before this check.
        /// </summary>
        private ControllerImage(string catalogID) : base(catalogID)
        {
            if (!SuperTDB.ControllerProductIDs.Any<CIPProductID>(c => c.Name == catalogID))
                throw new ArgumentException(string.Format("'{0}' is not a valid controller catalog ID.", catalogID));

        }
        /// <summary>
        /// Static and shared by every caller; the default string comparer is case-sensitive, so IDs
        /// that differ only in case get separate entries.
        /// </summary>
        private static Dictionary<string, ControllerImage> ControllerImages = new Dictionary<string,ControllerImage>();
        #endregion
    }
}
