using System;
using System.Collections.Generic;

namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata
{
    public class NonTDBDeviceImage : DeviceImage
    {
        /// <summary>
        /// One shared cache for the process, keyed by catalogue number. Access is not locked, so
        /// concurrent first calls for the same number can race on Add.
        /// </summary>
        private static Dictionary<String, NonTDBDeviceImage> NonTDBDeviceImages = new Dictionary<string, NonTDBDeviceImage>();

        /// <summary>
        /// This static method will return a DeviceImage object by returning it from 
        /// the dictionary if it exists or creating it if it doesn't
        /// </summary>
        /// <param name="catalogID"></param>
        /// <returns></returns>
        public static NonTDBDeviceImage Get(String catalogID)
        {
            NonTDBDeviceImage di = null;
            // A null or empty catalogue number yields null and is never cached.
            if (!String.IsNullOrEmpty(catalogID))
            {
                if (NonTDBDeviceImages.ContainsKey(catalogID))
                {
                    di = NonTDBDeviceImages[catalogID];
                }
                else
                {
                    // A constructor result is never null, so every new number is added on first
                    // request and later calls return that same instance.
                    di = new NonTDBDeviceImage(catalogID);
                    if (di != null)
                    {
                        NonTDBDeviceImages.Add(catalogID, di);
                    }
                }
            }
            return di;
        }

        /// <summary>
        /// Constructor was made private to prevent the DeviceImage objects 
        /// from being constructed outside of being held in the dictionary.
        /// </summary>
        /// <param name="catalogID"></param>
        private NonTDBDeviceImage(String catalogID) : base(catalogID)
        {
        }
    }
}
